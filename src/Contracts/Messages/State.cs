/*
 * Names the states passed between the shell and its views, and the shell's activities.
 */
namespace Contracts.Messages
{
    public enum State
    {
        TransitionForward,
        TransitionBack,
        Busy,
        Error,
        Setup,
        Resume
    }

    public enum Activity
    {
        ConnectToWebsite
    }
}
