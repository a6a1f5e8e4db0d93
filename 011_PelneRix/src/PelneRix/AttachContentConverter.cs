/*
 * Fills a Grid with a sub-form whose file name comes from a tag, and returns null because the work
 * is the side effect. The tag is taken from the Grid's templated parent ContentControl, or from
 * the Grid itself when there is no templated parent. It is split on ';', and the second word of
 * the second segment is passed to UserFormControl.LoadSubForm. A non-null element that comes back
 * is appended to the Grid's children.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace PelneRix
{
    public class AttachContentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                Grid control = (Grid)value;
                object name = null;
                // The cast throws when the templated parent exists but is not a ContentControl.
                ContentControl parent = (ContentControl)control.TemplatedParent;
                if (parent != null)
                {
                    // When a templated parent exists but has no tag, name stays null and the
                    // Grid's own tag is not consulted.
                    if (parent.Tag != null)
                    {
                        name = parent.Tag;
                    }
                }
                else
                {
                    name = control.Tag;
                }
                if (name != null)
                {
                    string[] att = name.ToString().Split(';');
                    if (att.Count() > 1)
                    {
                        string Tag = att[0];
                        // For example, "Panel1;SUBFORM Header" gives params1 ["SUBFORM", "Header"]
                        // and the file "Header". The first word of that segment is not checked,
                        // and the first segment is not used.
                        string[] params1 = att[1].Split(' ');
                        if (params1.Count() > 1)
                        {
                            string SubFormFile = params1[1];
                            // parent is null here when the tag came from the Grid itself.
                            FrameworkElement subform = mg.ValueModel.UserFormControl.LoadSubForm(SubFormFile, parent);
                            if (subform != null)
                            {
                                control.Children.Add(subform);
                            }
                        }
                    }
                }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
