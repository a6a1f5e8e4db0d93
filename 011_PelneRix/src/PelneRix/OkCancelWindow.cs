/*
 * Asks an OK/Cancel question, with the file explorer's yes/no dialogue, as soon as it is made;
 * IsOk holds the answer.
 */
using PelneRix.CustomFileExplorer;

namespace PelneRix
{
    public class OkCancelWindow : YesAnNoDialogue
    {
        public bool IsOk => IsYes;

        public OkCancelWindow(string Message) : base(mg.GetActiveWindow(), Message, "OK", "Cancel")
        {
            ShowDialog();
        }
    }
}
