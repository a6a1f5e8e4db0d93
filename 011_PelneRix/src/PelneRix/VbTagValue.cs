/*
 * Exposes one TagValue to COM as a number or a string. Writing Num stores the double's ToString()
 * text in Value, so reading Num back depends on how TagValue parses that text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;

namespace PelneRix
{
    [ComVisible(true)]
    public class VbTagValue
    {
        TagValue _tagValue;

        public VbTagValue(TagValue tagValue)
        {
            _tagValue = tagValue;
        }

        public double Num
        {
            get => _tagValue.Num;
            set => _tagValue.Value = value.ToString();
        }

        public string Str
        {
            get => _tagValue.Value;
            set => _tagValue.Value = value;
        }
    }
}
