/*
 * A TextBox that keeps the keyboard focus when Tab is pressed, as the on-screen keyboard's
 * display needs.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace PelneRix
{
    public class TextBoxNoTab : TextBox
    {
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                e.Handled = true;
                return;
            }
            base.OnPreviewKeyDown(e);
        }
    }
}
