/*
 * Shows a help text, with the file explorer's dialogue and its one button, until it is closed.
 */
using PelneRix.CustomFileExplorer;

namespace PelneRix
{
    public class HelpWindow : YesAnNoDialogue
    {
        public HelpWindow(string Text) : base(mg.GetActiveWindow(), Text, "OK", "", true)
        {
        }
    }
}
