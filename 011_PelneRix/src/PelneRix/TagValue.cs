/*
 * Holds one form value identified by a tag, stored either as text or as a number and optionally
 * bound to a WPF control. ParseFromControl reads the control's semicolon-separated Tag string to
 * set flags, read sources, default, method names, group, file list and format. It then attaches
 * the value to a TableRow when the control is in a table, or registers it with mg.vbScript
 * otherwise, and wires the control's events to mg.ValueModel handlers. Writing Value drops any
 * number and pushes the text to a bound TextBox or CheckBox. ReadPmm fetches readings on the UI
 * thread, and the image members either cycle a picture through a file list or load a file the user
 * picks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using System.Windows.Threading;

namespace PelneRix
{
    public class TagValue
    {
        /// <summary>
        /// Only one form is live at a time: either _dValue holds a number, or it is NaN and _value
        /// holds the text. The Value and Num setters each reset the other field.
        /// </summary>
        private string _value = "";
        private double _dValue = double.NaN;
        /// <summary>
        /// TableRow.Clear skips entries marked as settings.
        /// </summary>
        public bool IsSetting;
        public bool IsCheckbox; // true if this value is from a checkbox
        /// <summary>
        /// Raw bytes of the last image loaded by LoadImageFromData.
        /// </summary>
        public byte[] m_ImageData = null;
        public System.Windows.Controls.Image m_Image = null;
        /// <summary>
        /// Bound control. The Value setter mirrors text into it, and IsMatch compares against it.
        /// </summary>
        public Control PrilelixBox;
        /// <summary>
        /// Owning row when the control sits in a table. ValueStr uses it to number rows.
        /// </summary>
        public TableRow tableRow = null;
        /// <summary>
        /// Value list from TagValueConverter.GetVarList for the control, which includes this value.
        /// ReadPmmGroup looks up group tags in it.
        /// </summary>
        private List<TagValue> VarList = null;
        public bool IsHeader = false;
        public bool IsString = false;
        public bool IsTable = false;

        /// <summary>
        /// Truncates a held number toward zero, so 3.9 gives 3 and -3.9 gives -3. With no number
        /// held, it parses the text through mg.IntTryParse.
        /// </summary>
        public int iValue
        {
            get
            {
                if (!double.IsNaN(_dValue))
                {
                    return (int)_dValue;
                }
                return mg.IntTryParse(_value);
            }
        }

        public string Value
        {
            get
            {
                // When a number is held, its default ToString text is returned, so Num = 2.5 reads
                // back as "2.5".
                if (!double.IsNaN(_dValue))
                {
                    return _dValue.ToString();
                }
                return _value;
            }
            set
            {
                // Storing text drops any number. A TextBox shows the text, and a CheckBox is
                // checked only for exactly "1". A tag containing TouchMode also copies that flag
                // to mg.ValueModel.IsTouchMode.
                _value = value;
                _dValue = double.NaN;

                if (PrilelixBox != null)
                {
                    if (PrilelixBox is TextBox)
                    {
                        ((TextBox)PrilelixBox).Text = _value;
                    }
                    if (PrilelixBox is CheckBox)
                    {
                        ((CheckBox)PrilelixBox).IsChecked = (_value == "1");
                        if (this.Tag.Contains("TouchMode"))
                        {
                            mg.ValueModel.IsTouchMode = (_value == "1");
                        }
                    }
                }
            }
        }
        /// <summary>
        /// True only for a TextBox that has neither read source and is not marked as a string.
        /// </summary>
        public bool IsNumericEntryField()
        {
            bool IsEntryField = false;
            if ((PrilelixBox is TextBox) &&
                (this.PrilelixValueToRead == "") &&
                (this.LivePrilelixValueToRead == "") &&
                (!this.IsString))
            {
                IsEntryField = true;
            }
            return IsEntryField;
        }

        /// <summary>
        /// Truncates the value to an index into the FILE list; an index outside the list gives an
        /// empty string. For example, value 1 with the list a.png,b.png gives the form directory
        /// followed by "\b.png".
        /// </summary>
        public string FileName
        {
            get
            {
                string filename = "";
                int Ndx = (int)dValue;
                if (Ndx >= 0 && Ndx < m_FileNames.Count())
                {
                    filename = UserForm.m_FormDirectory + "\\" + m_FileNames[Ndx];
                }
                return filename;
            }
        }

        /// <summary>
        /// Returns the file's bytes as hex text through mg.Bytes2HexString, or an empty string when
        /// the file does not exist.
        /// </summary>
        public static string GetImageHexData(string fileName)
        {
            if (File.Exists(fileName))
            {
                byte[] hexStream = File.ReadAllBytes(fileName);
                return mg.Bytes2HexString(hexStream);
            }
            return "";
        }

        /// <summary>
        /// With no FILE list, this asks the user for a file and loads its bytes as the image.
        /// Otherwise it advances the index and wraps to 0 past the last name, so with three names,
        /// 2 becomes 0. The new index is stored through Value as text.
        /// </summary>
        public void IncrementImage()
        {
            if (m_FileNames.Count() == 0)
            {
                // allow user to set image to the file
                OpenFileDialog openFileDialog = new OpenFileDialog();
                Nullable<bool> result = openFileDialog.ShowDialog();
                if (result == true)
                {
                    byte [] fileData = File.ReadAllBytes(openFileDialog.FileName);
                    LoadImageFromData(fileData);
                }
            }
            else
            {
                int Ndx = (int)dValue + 1;
                if (Ndx >= m_FileNames.Count())
                {
                    Ndx = 0;
                }
                Value = Ndx.ToString();
                Button button = (Button)PrilelixBox;
                // A missing file leaves the previous picture in place and logs a load error.
                if (File.Exists(FileName))
                {
                    BitmapImage bmp = new BitmapImage();
                    bmp.BeginInit();
                    bmp.UriSource = new Uri(FileName);
                    bmp.EndInit();
                    m_Image.Source = bmp;
                }
                else
                {
                    mg.ValueModel.AddLoadErrMsg("File '" + FileName + "' does not exist!");
                }
            }
        }

        /// <summary>
        /// Keeps the bytes in m_ImageData and decodes them through a memory stream into m_Image,
        /// which must already be set.
        /// </summary>
        public void LoadImageFromData(byte [] data)
        {
            m_ImageData = data;
            var ms = new MemoryStream(data);
            BitmapImage bmp = new BitmapImage();
            bmp.BeginInit();
            bmp.StreamSource = ms;
            bmp.EndInit();
            m_Image.Source = bmp;
        }

        /// <summary>
        /// Returns the held number, or parses the text when no number is held; text that won't
        /// parse gives 0. Setting a number empties the text.
        /// </summary>
        public double Num
        {
            get
            {
                if (double.IsNaN(_dValue))
                {
                    double dValue = 0;
                    double.TryParse(Value, out dValue);
                    return dValue;
                }
                return _dValue;
            }
            set 
            {
                this._dValue = value;
                this._value = "";
            }
        }
        /// <summary>
        /// The tag "#" marks a row-number cell.
        /// </summary>
        public bool IsRowNum
        {
            get
            {
                return (this.Tag == "#");
            }
        }
        /// <summary>
        /// Read-only when the value comes from either read source or is a row number.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                if ((this.LivePrilelixValueToRead != "") ||
                    (this.PrilelixValueToRead != "") ||
                    (this.IsRowNum))
                {
                    return true;
                }
                return false;
            }
        }
        public bool IsMatch(Control control)
        {
            return (control == PrilelixBox);
        }
        public string Tag { get; set; } = "";
        public string PrilelixValueToRead { get; set; } = "";
        public string LivePrilelixValueToRead { get; set; } = "";
        public string PickerList { get; set; } = "";
        public string ClickMethod { get; set; } = "";
        public string EnterMethod { get; set; } = "";
        /// <summary>
        /// Comes from the DEFAULT keyword, and Clear restores it.
        /// </summary>
        private string DefaultValue = "";
        /// <summary>
        /// Comes from the FILE keyword: comma-separated names relative to the form directory.
        /// </summary>
        protected List<string> m_FileNames = new List<string>();
        public string Format { get; set; } = "";
        /// <summary>
        /// Tags listed after the GROUP keyword. ReadPmmGroup reads each of them.
        /// </summary>
        public List<string> Group = new List<string>();

        public TagValue(string tag, string value)
        {
            Tag = tag;
            Value = value;
        }

        public TagValue(string tag, double value)
        {
            Tag = tag;
            Num = value;
        }

        /// <summary>
        /// Parses the control first, then adds itself to the control's value list so group lookups
        /// can find it.
        /// </summary>
        public TagValue(Control control)
        {
            ParseFromControl(control);
            VarList = TagValueConverter.GetVarList(control);
            VarList.Add(this);
        }

        /// <summary>
        /// Splits the control's Tag on ';' and uses the first segment as the tag name. Each
        /// segment's first word, upper-cased, is a keyword. Flag keywords work alone, while
        /// keywords that take an argument need a second word and take the text after the keyword.
        /// For example, "MyTag;READ Volt;FORMAT 0.00" gives Tag "MyTag", PrilelixValueToRead "Volt"
        /// and Format "0.00".
        /// </summary>
        public void ParseFromControl(Control control)
        {
            string[] tags = control.Tag.ToString().Split(';');
            if (control is TextBox)
            {
                // A wrapping TextBox is treated as a string field.
                if ((control as TextBox).TextWrapping.ToString() == "Wrap")
                {
                    this.IsString = true;
                }
            }
            Tag = tags[0];
            PrilelixBox = control;
            string sHeader = "";
            foreach (string s in tags)
            {
                string st = s.Trim();
                var words = st.Split(' ');
                if (words.Count() > 0)
                {
                    string w = words[0].ToUpper();
                    if (w == "AUTODATE")
                    {
                        this.PrilelixValueToRead = "AutoDate";
                    }
                    if (w == "AUTOTIME")
                    {
                        this.PrilelixValueToRead = "AutoTime";
                    }
                    if (w == "SETTING")
                    {
                        this.IsSetting = true;
                    }
                    if (w == "STRING")
                    {
                        this.IsString = true;
                    }
                    if (w == "AUTODATETIME")
                    {
                        this.PrilelixValueToRead = "AutoDateTime";
                    }
                    if (words.Count() > 1)
                    {
                        if (w == "READ")
                        {
                            this.PrilelixValueToRead = st.Substring(5);
                        }
                        if (w == "HEADER")
                        {
                            sHeader = st.Substring(6).Trim();
                        }
                        if (w == "LIVE_READ")
                        {
                            this.LivePrilelixValueToRead = st.Substring(9).Trim();
                        }
                        if (w == "PICKER")
                        {
                            this.PickerList = st.Substring(6).Trim();
                        }
                        if (w == "CLICK")
                        {
                            this.ClickMethod = st.Substring(5).Trim();
                        }
                        if (w == "ONENTER")
                        {
                            this.EnterMethod = st.Substring(7).Trim();
                        }
                        if (w == "DEFAULT")
                        {
                            // Value is first set to the raw default text. For a CheckBox, "true"
                            // or "false" in any case then becomes "1" or "0", while DefaultValue
                            // keeps the lower-cased, trimmed word.
                            this.DefaultValue = st.Substring(7);
                            Value = DefaultValue;
                            if (control is CheckBox)
                            {
                                DefaultValue = DefaultValue.ToLower().Trim();
                                if (DefaultValue == "true")
                                {
                                    this.Value = "1";
                                }
                                if (DefaultValue == "false")
                                {
                                    this.Value = "0";
                                }
                            }
                        }
                        if (w == "GROUP")
                        {
                            // All words after GROUP become group tags, so "GROUP A B" gives A and
                            // B.
                            Group = words.ToList();
                            Group.RemoveAt(0);
                        }
                        if (w == "FILE")
                        {
                            // Only the second word is used, so the file names are split on commas
                            // and cannot contain spaces.
                            this.m_FileNames = words[1].Split(',').ToList();
                        }
                        if (w == "FORMAT")
                        {
                            this.Format = words[1];
                        }
                    }
                }
            }
            // connect PrilelixBox to this value
            PrilelixBox = control;

            // check if contained in table
            IsTable = TagValueConverter.IsTable(control);
            if (IsTable)
            {
                // A table cell's DataContext is its TableRow. A cell is a header only in row 0 of
                // an AutoHeader table, and HEADER text replaces the value only there.
                this.tableRow = (TableRow)control.DataContext;
                this.IsHeader = tableRow.IsHeader;
                if (IsHeader && (sHeader != ""))
                {
                    this.Value = sHeader;
                }
                if (this.IsHeader || this.IsRowNum)
                {
                    control.HorizontalContentAlignment = HorizontalAlignment.Center;
                }
            } else
            {
                // Only values outside tables are registered with mg.vbScript.
                mg.vbScript.AddTagValue(this);
            }
            // Table and non-table controls get the same event wiring. Checkboxes and radio buttons
            // also report Checked and Unchecked.
            control.GotMouseCapture += new MouseEventHandler(mg.ValueModel.OnPrilelixBoxClick);
            control.LostFocus += new RoutedEventHandler(mg.ValueModel.OnPrilelixBoxLostFocus);
            control.PreviewKeyDown += new KeyEventHandler(mg.ValueModel.OnPreviewKeyDown);
            if (control is CheckBox)
            {
                ((CheckBox)control).Checked += new RoutedEventHandler(mg.ValueModel.OnChecked);
                ((CheckBox)control).Unchecked += new RoutedEventHandler(mg.ValueModel.OnUnChecked);
            }
            if (control is RadioButton)
            {
                ((RadioButton)control).Checked += new RoutedEventHandler(mg.ValueModel.OnChecked);
                ((RadioButton)control).Unchecked += new RoutedEventHandler(mg.ValueModel.OnUnChecked);
            }
        }

        /// <summary>
        /// Alias for Num.
        /// </summary>
        public double dValue
        {
            get
            {
                return Num;
            }
            set
            {
                Num = value;
            }
        }

        /// <summary>
        /// Restores DefaultValue unless the bound TextBox is read-only, and a READ source forces
        /// the reset even then. Controls other than a TextBox are always reset.
        /// </summary>
        public void Clear()
        {
            bool IsReadOnly = false;
            if (PrilelixBox is TextBox)
            {
                IsReadOnly = ((TextBox)PrilelixBox).IsReadOnly;
            }
            if (!IsReadOnly || PrilelixValueToRead != "")
            {
                Value = DefaultValue;
            }
        }

        public bool IsLiveRead
        {
            get
            {
                if (LivePrilelixValueToRead != "")
                {
                    return true;
                }
                return false;
            }
        }

        public bool IsReqPmmRead
        {
            get
            {
                if (PrilelixValueToRead != "")
                {
                    return true;
                }
                return false;
            }
        }

        public bool IsPmmRead
        {
            get 
            { 
                return (IsLiveRead || IsReqPmmRead);
            }
        }

        /// <summary>
        /// A header gives the tag name, and a row-number cell gives a 1-based data-row number, so
        /// RowNdx 3 in an AutoHeader table gives 3. A formatted value is parsed and reformatted, so
        /// "2.5" with format "0.00" gives "2.50"; anything else gives the raw text.
        /// </summary>
        public string ValueStr
        {
            get
            {
                if (IsHeader)
                {
                    return Tag;
                }
                if (IsRowNum)
                {
                    int rowNumber = tableRow.RowNdx + 1;
                    if (tableRow.Parent.AutoHeader)
                    {
                        rowNumber--;
                    }
                    return rowNumber.ToString();
                }
                if (Format != "" && Value != "")
                {
                    return dValue.ToString(Format);
                }
                return Value;
            }
        }

        /// <summary>
        /// When called off the UI thread, it queues itself on the form's dispatcher at background
        /// priority and returns at once, so the value changes later. A live read source takes
        /// precedence over a READ source.
        /// </summary>
        public void ReadPmm()
        {
            if (!mg.ValueModel.UserFormControl.Dispatcher.CheckAccess())
            {
                mg.ValueModel.UserFormControl.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)delegate
                {
                    ReadPmm();
                });
                return;
            }
            if (LivePrilelixValueToRead != "")
            {
                Value = mg.ValueModel.GetPmmReading(LivePrilelixValueToRead);
            }
            else
            {
                Value = mg.ValueModel.GetPmmReading(PrilelixValueToRead);
            }
            // With a Format set, the reading is parsed and stored back as formatted text, so
            // "3.14159" with format "0.00" becomes "3.14".
            if (Format != "")
            {
                Value = dValue.ToString(Format);
            }
        }

        /// <summary>
        /// Reads each group tag found in VarList. Tags that are not found are skipped.
        /// </summary>
        public void ReadPmmGroup()
        {
            foreach (string tag in Group)
            {
                TagValue tv = TagValueConverter.GetTagValue(tag, VarList);
                if (tv != null)
                {
                    tv.ReadPmm();
                }
            }
        }

        /// <summary>
        /// True once the value is bound to a control.
        /// </summary>
        public bool IsLoaded()
        {
            return (PrilelixBox != null);
        }
    }
}
