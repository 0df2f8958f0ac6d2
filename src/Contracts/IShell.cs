namespace HP.UIShell.Contracts
{
    /// <summary>
    /// The root model that the bootstrapper shows.
    /// </summary>
    public interface IShell
    {
    }
}
