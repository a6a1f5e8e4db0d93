/*
 * Subscribes a Button's Click event to a handler on mg.ValueModel.UserFormControl, chosen by the
 * first word of the button's tag, and so acts as a binding converter used only for its side
 * effect. The tag is trimmed, lowercased and split on single spaces, so keywords match in any
 * case. The bound value is always the constant 1, and ConvertBack returns null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace PelneRix
{
    public class AttachButtonConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // The cast throws InvalidCastException when the binding supplies anything other
                // than a Button.
                Button control = (Button)value;
                if (control.Tag != null)
                {
                    // For example, a tag of " GetWaveform Scope CH1" becomes ["getwaveform",
                    // "scope", "ch1"], so name is "getwaveform". Words after the first are ignored
                    // except by the waveform check below.
                    string[] att = control.Tag.ToString().Trim().ToLower().Split(' ');
                    string name = att[0];
                    // The checks are independent ifs on one name, so at most one matches and one
                    // handler is added per call.
                    if (name == "addrow" )
                    {
                        control.Click += mg.ValueModel.UserFormControl.OnAddRowButton;
                    }
                    if (name == "deleterow")
                    {
                        control.Click += mg.ValueModel.UserFormControl.OnRemoveRowButton;
                    }
                    if (name == "save")
                    {
                        control.Click += mg.ValueModel.UserFormControl.OnSaveButton;
                    }
                    if (name == "savepdf")
                    {
                        control.Click += mg.ValueModel.UserFormControl.OnSavePdfButton;
                    }
                    if (name == "readall")
                    {
                        control.Click += mg.ValueModel.UserFormControl.OnReadAllButton;
                    }
                    if (name == "resetdata")
                    {
                        control.Click += mg.ValueModel.UserFormControl.OnResetDataButton;
                    }
                    if (name == "edit")
                    {
                        control.Click += mg.ValueModel.UserFormControl.OnEditButton;
                    }
                    // Both "chain" and "home" subscribe the same OnChain handler.
                    if (name == "chain")
                    {
                        control.Click += mg.ValueModel.UserFormControl.OnChain;
                    }
                    if (name == "home")
                    {
                        control.Click += mg.ValueModel.UserFormControl.OnChain;
                    }
                    if (name == "open")
                    {
                        control.Click += mg.ValueModel.UserFormControl.OnOpenButton;
                    }
                    if (name == "opendata")
                    {
                        control.Click += mg.ValueModel.UserFormControl.OnOpenDataButton;
                    }
                    if (name == "user")
                    {
                        control.Click += mg.ValueModel.UserFormControl.OnUserButton;
                    }
                    if (name == "help")
                    {
                        control.Click += mg.ValueModel.UserFormControl.OnHelpButton;
                    }
                    // The waveform button is wired only when the tag has at least three words.
                    // "getwaveform scope ch1" qualifies, but "getwaveform scope" leaves the button
                    // unwired.
                    if (name == "getwaveform" && att.Length > 2)
                    {
                        control.Click += mg.ValueModel.UserFormControl.OnGetWaveform;
                    }
                }
            }
            // The return value carries no meaning; the binding only has to be evaluated for the
            // handler to be attached.
            return 1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
