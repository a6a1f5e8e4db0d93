/*
 * Asks for one line of text with the entry box window: ShowDialog is true on OK, and EnterText
 * holds the text. In touch mode the box opens the on-screen keyboard.
 */
namespace PelneRix
{
    public class EnterWindow : EntryBoxAndListOptions
    {
        public string EnterText => TheTextBoxResult;

        public EnterWindow(string Title, string InitText, string FontSize) : base(mg.m_bTouchMode, Title, InitText, false, null, mg.GetActiveWindow())
        {
            this.Title = Title;
            double size = mg.DoubleTryParse(FontSize);
            if (size > 0)
                TextBoxResult.FontSize = size;
        }

        public new bool? ShowDialog()
        {
            base.ShowDialog();
            return OkClicked;
        }
    }
}
