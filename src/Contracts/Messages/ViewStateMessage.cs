namespace Contracts.Messages
{
    /// <summary>
    /// A view's state and the user's choice, sent to the shell.
    /// </summary>
    public class ViewStateMessage
    {
        public State CurrentState { get; set; }
        public bool IsDirectPrintEnabled { get; set; }
        public string Passphrase { get; set; }
    }
}
