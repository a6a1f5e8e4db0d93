/*
 * Lets COM callers choose from a comma-separated list shown in a modal Picker dialog, returning
 * either the chosen index or the chosen text.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;

namespace PelneRix
{
    [ComVisible(true)]
    public class VbPicker
    {
        public int Select(string list, int Width=200)
        {
            // Stays -1 unless ShowDialog returns exactly true, so a cancelled or closed dialog
            // gives -1.
            int retVal = -1;
            // Split does no trimming, so "a, b" yields the entries "a" and " b".
            var strs = list.Split(',').ToList();
            Picker p = new Picker(strs, Width);
            var res = p.ShowDialog();
            if (res == true) {
                retVal = (int)p.RetVal;
            }
            return retVal;
        }

        public string SelectStr(string list, int Width = 200)
        {
            string retVal = "";
            var strs = list.Split(',').ToList();
            Picker p = new Picker(strs, Width);
            var res = p.ShowDialog();
            if (res == true) {
                retVal = p.RetValStr;
            }
            return retVal;
        }

    }
}
