// ReSharper disable InvertIf

using System.Windows.Controls;

namespace HP.UIShell.Views
{
    public partial class DialogView : UserControl
    {
        public DialogView()
        {
            InitializeComponent();
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox txtBox = (TextBox)sender;
            int caretIndex = txtBox.CaretIndex;
            // Typed spaces become U+00A0 no-break spaces, and the caret is restored because
            // assigning Text moves it; the view model converts them back before sending.
            txtBox.Text = txtBox.Text.Replace(' ', '\u00A0'); 
            txtBox.CaretIndex = caretIndex;
        }
    }
}
