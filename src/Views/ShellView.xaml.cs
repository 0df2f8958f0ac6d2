/*
 * Shell window code-behind that lets the user drag the window by its masthead and logs each
 * creation.
 */
using System.Windows;

using Caliburn.Micro;

namespace HP.UIShell.Views
{
    /// <summary>
    /// Interaction logic for ShellView.xaml
    /// </summary>
    public partial class ShellView
    {
        private static readonly ILog Log = LogManager.GetLog(typeof (ShellView));

        public ShellView()
        {
            InitializeComponent();
            // DragMove works only while the left button is down, so it is hooked to the masthead's
            // left-button press.
            this.Masthead.MouseLeftButtonDown += (sender, e) => this.DragMove();
            Log.Info("Shell View Created");
        }
    }
}
