/*
 * An empty UserControl subclass that adds nothing beyond a parameterless constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Printing;
using static PelneRix.mg;
using System.Windows.Threading;

namespace PelneRix
{
    public class BaseFormUserControl : UserControl
    {
        public BaseFormUserControl()
        {
        }
    }
}
