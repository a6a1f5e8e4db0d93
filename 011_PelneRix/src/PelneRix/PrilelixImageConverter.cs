/*
 * Resolves the image for an Image element from the TagValue of the Control that owns it, and
 * returns that TagValue's file name as the bound value, or "" if there is none. The owner is found
 * by climbing four levels up the visual tree. A TagValue that already exists and is not yet loaded
 * gets its image decoded from a hex Value, its control tag is given the sub-form prefix, and it is
 * re-parsed from the control. A TagValue that does not exist is created. Either way, the Image is
 * attached to it, and a file name that exists is recorded in mg.ValueModel.m_FormImages.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace PelneRix
{
    public class PrilelixImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string FromFile = "";
            if (value != null)
            {
                DependencyObject parent = VisualTreeHelper.GetParent((DependencyObject)value);
                if (parent != null)
                {
                    parent = VisualTreeHelper.GetParent(parent);
                    if (parent != null)
                    {
                        parent = VisualTreeHelper.GetParent(parent);
                        // The fourth ancestor is taken to be the owning Control, and the cast
                        // below throws if it is not a Control.
                        parent = parent != null ? VisualTreeHelper.GetParent(parent) : null;
                        if (parent != null)
                        {
                            Control control = (Control)parent;
                            // The tag string is captured here, before the prefix step below, so
                            // both the lookup and the Contains check use the tag as it stood on
                            // entry.
                            string Tag = UserForm.GetTagStr(control);
                            List<TagValue> list = TagValueConverter.GetVarList(control);

                            TagValue ret = TagValueConverter.GetTagValue(Tag, list);
                            if (ret != null)
                            {
                                if (!ret.IsLoaded())
                                {
                                    // Only values longer than 10 characters are treated as hex
                                    // image data. Shorter values leave the image unloaded.
                                    if (ret.Value.Length > 10)
                                    {
                                        ret.m_Image = (Image)value;
                                        ret.LoadImageFromData(mg.HexString2Bytes(ret.Value));
                                        // A null property name tells WPF bindings that every
                                        // property of the model has changed, so all bound values
                                        // are refreshed after the image loads.
                                        mg.ValueModel.OnPropertyChanged(null);
                                    }
                                }
                                string SfPrefix = TagValueConverter.GetSubformPrefix(control);
                                // The prefix is prepended only when the captured tag does not
                                // already contain it. This keeps repeated conversions from
                                // stacking the prefix, so prefix P on tag T gives PT once.
                                if (!string.IsNullOrWhiteSpace(SfPrefix) && !Tag.Contains(SfPrefix))
                                {
                                    control.Tag = SfPrefix + control.Tag.ToString();
                                }
                                ret.ParseFromControl((Control)parent);
                            }
                            else
                            {
                                // The TagValue is created here from the control because none was
                                // found in its variable list.
                                ret = TagValueConverter.GetTagValue(Tag, (Control)parent, bAdd: true);
                            }
                            if (ret != null)
                            {
                                // The Image is assigned again so that a newly created TagValue
                                // also holds the element.
                                ret.m_Image = (Image)value;
                                FromFile = ret.FileName;
                                if (FromFile != "")
                                {
                                    // A missing file is reported as a load error and is not added
                                    // to the image list, but its name is still returned.
                                    if (!File.Exists(FromFile))
                                    {
                                        mg.ValueModel.AddLoadErrMsg("File '" + FromFile + "' does not exist!");
                                    }
                                    else
                                    {
                                        if (FromFile != "")
                                        {
                                            mg.ValueModel.m_FormImages.Add(FromFile);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return FromFile;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
