/*
 * Gives COM callers one object whose methods all forward straight to mg.ValueModel. Through it
 * they can read and write values by tag, change the colour, boldness, visibility and font size of
 * tagged items, trigger ReadAll or ReadFields, and refresh the user form control.
 */
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;

namespace PelneRix
{
    [ComVisible(true)]
    public class FormObj
    {
        public object GetVar(string Tag)
        {
            return mg.ValueModel.GetVar(Tag);
        }

        /// <summary>
        /// Parses the tag's string value as a double. If parsing fails, TryParse leaves 0, so a
        /// missing or non-numeric value reads as 0.0.
        /// </summary>
        public double GetdVar(string Tag)
        {
            string sVal = mg.ValueModel.GetVar(Tag);
            double dVal = 0.0;
            double.TryParse(sVal, out dVal);
            return dVal;
        }

        public void Refresh()
        {
            mg.ValueModel.UserFormControl.Refresh();
        }

        public void SetVar(string Tag, object value)
        {
            // Any value is stored as its ToString() text, and a null value throws here before the
            // model is reached.
            mg.ValueModel.SetVar(Tag, value.ToString());
        }

        public void SetFgColor(string Tag, string value)
        {
            mg.ValueModel.SetFgColor(Tag, value);
        }

        public void SetBgColor(string Tag, string value)
        {
            mg.ValueModel.SetBgColor(Tag, value);
        }

        public void SetBold(string Tag, bool Flag)
        {
            mg.ValueModel.SetBold(Tag, Flag);
        }

        public void SetVisible(string Tag, int Flag)
        {
            mg.ValueModel.SetVisible(Tag, Flag);
        }

        public void SetFontSize(string Tag, double Size)
        {
            mg.ValueModel.SetFontSize(Tag, Size);
        }

        public void ReadAll()
        {
            mg.ValueModel.ReadAll();
        }

        public void ReadFields(string list)
        {
            mg.ValueModel.ReadFields(list);
        }
    }
}
