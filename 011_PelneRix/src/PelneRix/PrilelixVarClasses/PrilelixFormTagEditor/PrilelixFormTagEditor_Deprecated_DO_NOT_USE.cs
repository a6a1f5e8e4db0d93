/*
 * Declares a form tag editor whose three public methods, for setting, getting and refreshing form
 * tags, have empty bodies and do nothing when called.
 */
using System.Windows;

using System.Windows.Controls;
using System.Windows.Forms;

namespace PelneRix.PrilelixVarClasses.PrilelixFormTagEditor
{
    public class PrilelixFormTagEditor_Deprecated_DO_NOT_USE
    {
        public void SetTagOnForm(string tagName, object tagValue, bool refreshForm = false)
        {
        }

        public void GetTagOnForm(string tagName)
        {
        }

        public void RefreshActiveForm()
        {
        }

    }
}
