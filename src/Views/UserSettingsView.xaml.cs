namespace HP.UIShell.Views
{
    using System.Windows.Controls;

    public partial class UserSettingsView : UserControl
    {
        public UserSettingsView()
        {
            InitializeComponent();
        }

        private void Passphrase_TextChanged(object sender, TextChangedEventArgs e)
        {
            // As in DialogView: typed spaces become no-break spaces, which the shell turns back.
            int caretIndex = Passphrase.CaretIndex;
            Passphrase.Text = Passphrase.Text.Replace(' ', '\u00A0');
            Passphrase.CaretIndex = caretIndex;
        }
    }
}
