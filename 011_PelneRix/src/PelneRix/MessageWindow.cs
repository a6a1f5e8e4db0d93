/*
 * The engine's message box, the file explorer's yes/no dialogue shown as soon as it is made. A
 * plain message has OK only; a question (bYesNo) has OK and Cancel and leaves the answer in IsOk.
 * bModal false shows it without waiting. The string form of the second argument is the font size.
 */
using PelneRix.CustomFileExplorer;

namespace PelneRix
{
    public class MessageWindow : YesAnNoDialogue
    {
        public bool IsOk => IsYes;

        public MessageWindow(string Message, string FontSize) : base(mg.GetActiveWindow(), Message, "OK", "", true)
        {
            double size = mg.DoubleTryParse(FontSize);
            if (size > 0)
                TextBlockYesNoQuestion.FontSize = size;
            ShowDialog();
        }

        public MessageWindow(string Message, bool bYesNo = false, bool bModal = true) : base(mg.GetActiveWindow(), Message, "OK", "Cancel", !bYesNo)
        {
            if (bModal)
                ShowDialog();
            else
                Show();
        }
    }
}
