/*
 * Picks a background colour name for a field control from the flags of its stored TagValue, looked
 * up through its parsed tag. A control with no tag, a missing value or no matching flag gets
 * WHITE.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace PelneRix
{
    public class TagValueBackgroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        { 
            if (value != null)
            {
                Control control = (Control)value;
                if (control.Tag == null)
                {
                    // A tagless control cannot be matched, so it is logged and shown with the
                    // default colour.
                    mg.Log("Invalid: PrilelixBox with no tag");
                    return "WHITE";
                }
                string ctag = control.Tag.ToString();
                string tag = TagValueConverter.ParseTag(ctag);
                // The third argument asks for a TagValue to be created when none exists, so the
                // flag checks below normally run.
                TagValue stored = TagValueConverter.GetTagValue(tag, control, true);
                if (stored != null)
                {
                    // The order of checks sets precedence. A header or row-number cell is light
                    // gray even if it is also live-read, and live-read beats a required read.
                    if (stored.IsHeader || stored.IsRowNum)
                    {
                        return "LIGHTGRAY";
                    }
                    else if (stored.IsLiveRead)
                        return "YELLOW";
                    else if (stored.IsReqPmmRead)
                    {
                        return "BEIGE";
                    }
                }
            }
            return "WHITE";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
