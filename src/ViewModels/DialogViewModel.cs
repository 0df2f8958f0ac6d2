namespace HP.UIShell.ViewModels
{
    using System.ComponentModel.Composition;
    using Caliburn.Micro;

    /// <summary>
    /// The shell's overlay. DialogView binds the shell's own properties and actions, so this
    /// model holds none of its own.
    /// </summary>
    [Export(typeof(IScreen))]
    public class DialogViewModel : Screen
    {
    }
}
