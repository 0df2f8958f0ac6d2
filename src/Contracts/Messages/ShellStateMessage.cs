namespace Contracts.Messages
{
    using System.ComponentModel.Composition;

    /// <summary>
    /// The shell's state, sent to the views; one shared instance.
    /// </summary>
    [Export]
    public class ShellStateMessage
    {
        public State CurrentState { get; set; }
        public bool IsDisabled { get; set; }
    }
}
