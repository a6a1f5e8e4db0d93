/*
 * Supplies the width, as a string, of the label or the text box in a labelled field, and sets the
 * text box alignment and label text as side effects. The settings come from two sources: the
 * Content and Tag of the ContentControl two levels up, which is also copied onto the control's
 * tag. Each is split on ';' into keyword segments: CENTER, "LABEL text" and "WIDTH label,box". A
 * TextBox gets the box width, a Label gets the label width, and "100" is returned when no positive
 * width applies.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace PelneRix
{
    public class PrilelixLabelBoxWidthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            double LabWidth = 0;
            double BoxWidth = 0;

            bool bCenter = false;
            string PropertyLabel = "";
            List<string> Contents = new List<string>();
            string TagPart = "";
            // A null value casts to null, but any non-Control value throws here.
            Control source_control = (Control)value;
            if (value != null)
            {
                DependencyObject parent = VisualTreeHelper.GetParent((DependencyObject)value);
                if (parent != null)
                {
                    parent = VisualTreeHelper.GetParent(parent);
                    // If the grandparent is not a ContentControl, TagPart stays empty and only the
                    // defaults apply.
                    if (parent is ContentControl)
                    {
                        ContentControl cc = (ContentControl)parent;
                        TagPart = cc.Tag != null ? cc.Tag.ToString() : "";
                        string content = "";
                        if (cc.Content != null)
                        {
                            content = cc.Content.ToString();
                        }
                        if (content != "")
                        {
                            // The content is parsed before the tag. Later LABEL and WIDTH entries
                            // overwrite earlier ones, so the tag's settings win over those in the
                            // content.
                            Contents.Add(content);
                        }
                    }
                }

                ((Control)value).Tag = TagPart;
                // An empty TagPart is still added, but it splits to a single empty segment that
                // matches no keyword.
                Contents.Add(TagPart);

                foreach (string c in Contents)
                {
                    string[] ats = c.Split(';');
                    foreach (string at in ats)
                    {
                        // Keywords are compared case-sensitively and in uppercase, unlike the
                        // lowercase matching of the other converters.
                        string[] param = at.Split(' ');
                        string Param = param[0];
                        if (Param == "CENTER")
                        {
                            bCenter = true;
                        }
                        if (param.Count() > 1)
                        {
                            if (Param == "LABEL")
                            {
                                // Substring(5) strips the five-letter keyword, so "LABEL Serial
                                // No" gives "Serial No". LABEL needs at least one more word to
                                // reach this branch.
                                PropertyLabel = at.Substring(5).Trim();
                            }
                            if (Param == "WIDTH")
                            {
                                // For example, "WIDTH 120,80" gives a label width of 120 and a box
                                // width of 80. With a single number, or with text that does not
                                // parse, the width stays 0 and falls back to "100".
                                string[] widths = at.Substring(5).Trim().Split(',');
                                if (widths.Count() > 1)
                                {
                                    double.TryParse(widths[0], out LabWidth);
                                    double.TryParse(widths[1], out BoxWidth);
                                }
                            }
                        }
                    }
                }
                if (value is TextBox)
                {
                    TextBox TB = (TextBox)value;
                    // Alignment is reset on every conversion, so it is Left unless CENTER appears
                    // in the content or the tag.
                    if (bCenter)
                    {
                        TB.HorizontalContentAlignment = HorizontalAlignment.Center;
                    }
                    else
                    {
                        TB.HorizontalContentAlignment = HorizontalAlignment.Left;
                    }
                    // A zero box width falls through to the default. Because a TextBox is not a
                    // Label, it then receives "100".
                    if (BoxWidth > 0)
                    {
                        return (BoxWidth.ToString());
                    }
                }
                if (value is Label)
                {
                    if (PropertyLabel != "")
                    {
                        ((Label)value).Content = PropertyLabel;
                    }
                    if (LabWidth > 0)
                        return (LabWidth.ToString());

                }
            }

            // This default width is also returned for a null value.
            return ("100");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }


}
