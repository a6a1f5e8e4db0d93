/*
 * Holds the values of an on-screen test form and moves them between the WPF controls, the script
 * engine and the saved outputs. Each control's Tag holds a tag name before any ';', and
 * TagValueConverter uses that name to find or create a TagValue in either the shared single-value
 * list or the TableRow bound to the control. The click, check, key and focus handlers write
 * control input back into those TagValues, then run script hooks and refresh the form. GetCsv,
 * GenerateGenerator and PMM2_PdfSaving serialise the collected values, tables, subforms and images
 * into CSV, XML or PDF. TagValueReadOnlyConverter separately marks tagged text boxes as read-only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using PelneRix.PdfUtility;
using Newtonsoft.Json;
using System.Globalization;
using System.Windows.Data;
using System.Threading.Tasks;

namespace PelneRix
{
	public class UserValueModel : INotifyPropertyChanged
	{
		#region events

		public event PropertyChangedEventHandler PropertyChanged;
		#endregion

		#region Singles
		public UserForm UserFormControl;
		public Window UserFormWindow;

		/// <summary>
		/// Values for controls outside any table, looked up by exact, case-sensitive tag match.
		/// </summary>
		public List<TagValue> SingleValues = new List<TagValue>();

		public string SaveButtonText
		{
			get { return Properties.Resources.SaveButtonText; }
		}

		public string OpenButtonText
		{
			get { return Properties.Resources.OpenButtonText; }
		}

		public string EditButtonText
		{
			get { return Properties.Resources.EditButtonText; }
		}

		public string HomeButtonText
		{
			get { return Properties.Resources.HomeButtonText; }
		}

		public string HelpButtonText
		{
			get { return Properties.Resources.HelpButtonText; }
		}

		/// <summary>
		/// Newline-separated messages built up by AddLoadErrMsg; UpdateLiveRead shows them once and
		/// then empties this.
		/// </summary>
		public string LoadErrors = "";
		/// <summary>
		/// Static, so hiding buttons for a PDF affects every instance that binds to
		/// bIdontWantThisToShowUpInThePdfs.
		/// </summary>
		static bool _HideButtonsForPDF;

		public bool HideButtonsFroPDF
			{
				get { return _HideButtonsForPDF; }
				// The change is raised under the static visibility property's name, so bindings
				// re-read that property instead of this bool.
				set { _HideButtonsForPDF = value; OnPropertyChanged("bIdontWantThisToShowUpInThePdfs"); }
			}
		public static Visibility bIdontWantThisToShowUpInThePdfs
		{ 
			get
			{
				return(_HideButtonsForPDF ? Visibility.Hidden : Visibility.Visible);
			}
		}
		public bool IsTouchMode
		{
			get; set;
		}

		#endregion
		public List<FormTable>  Tables { get; set; } = new List<FormTable>(); 
		public List<string> BadForms = new List<string>();
		public List<string> m_FormImages = new List<string>();
		public int RefreshCount { get; set; }

		/// <summary>
		/// Only values, tables and errors are reset; BadForms, m_FormImages and RefreshCount keep
		/// their contents.
		/// </summary>
		public void ClearData()
		{
			SingleValues.Clear();
			Tables.Clear();
			LoadErrors = "";
		}

        public FormTable GetTable(string TableName)
        {
            // The name is lowercased before matching, so only tables whose Name is stored in lower
            // case are found.
            TableName = TableName.ToLower();
            FormTable dataTable = null;

            try
            {
                // Searches mg.ValueModel.Tables rather than this instance's list; First throws
                // when nothing matches, and the empty catch turns that into a null result.
                dataTable = mg.ValueModel.Tables.Where(x => x.Name == TableName).ToList().First();
            }
            catch
            {
            }
            return (dataTable);
        }

		//Sets the current value of the control in the tag to the textBox associated with PrilelixBox
		public void OnPrilelixBoxClick(object sender, RoutedEventArgs e)
		{
			Control control = (Control)sender;
			// Only the part of the Tag before the first ';' is used; with bAdd false, an unknown
			// tag yields null and the click is ignored.
			string tag = TagValueConverter.ParseTag(control.Tag.ToString());
            TagValue tv = TagValueConverter.GetTagValue(tag, control, false);

            if (tv != null)
			{
				if (control is Button)
				{
					tv.IncrementImage();
				}
				if (control is CheckBox)
				{
					// Toggling the checkbox value clears focus so the enter key works as expected
					tv.Value = (tv.Value == "1") ? "0" : "1";
					Keyboard.ClearFocus();

					CheckOnEnter(tv);
				}
				if (tv.IsPmmRead)
				{
					tv.ReadPmm();
					tv.ReadPmmGroup();
				}

				if (tv.PickerList.Length > 0)
				{
					// BeginInvoke at Background priority lets the current click finish before the
					// modal picker opens.
					mg.ValueModel.UserFormControl.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
					new Action(delegate ()
					{
						DisplayPicker(tv);
					}));
				}
				if (tv.ClickMethod.Length > 0)
				{
					mg.ValueModel.UserFormControl.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
					new Action(delegate ()
					{
						// Builds a script call such as Call OnPick("volts"), with quotes in the
						// tag doubled so the literal stays closed.
						mg.vbScript.Exec("Call " + tv.ClickMethod + "(\"" + EscapeVbString(tv.Tag) + "\")");
					}));
				}
				// Numeric fields get the number pad only in touch mode, while string fields get
				// the on-screen keyboard in both modes because that branch does not test
				// IsTouchMode.
				if (mg.ValueModel.IsTouchMode && tv.IsNumericEntryField())
				{
					mg.ValueModel.UserFormControl.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
					new Action(delegate ()
					{
						DoNumberPad(tv);
                        // Focus is cleared after the dialog so the box does not keep an edit caret
                        // over the value the dialog just set.
                        FocusManager.SetFocusedElement(FocusManager.GetFocusScope(tv.PrilelixBox), null);
                        Keyboard.ClearFocus();
                        if (mg.ValueModel.UserFormControl.bHasOnUpdate)
						{
							mg.ValueModel.UserFormControl.Refresh();
						}
					}));
				}
				else if (tv.IsString)
				{
					string current = tv.ValueStr;
					OnScreenKeyBoard osk = new OnScreenKeyBoard(current);

					mg.ValueModel.UserFormControl.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
					new Action(delegate ()
					{
						osk.ShowDialog();
						if (osk.ResultValue != null)
						{
							tv.Value = osk.ResultValue;

							if (tv.PrilelixBox != null)
							{
								TextBox tb = (TextBox)tv.PrilelixBox;
								tb.Text = osk.ResultValue;
							}
						}
                        FocusManager.SetFocusedElement(FocusManager.GetFocusScope(tv.PrilelixBox), null);
                        Keyboard.ClearFocus();
						if (mg.ValueModel.UserFormControl.bHasOnUpdate)
						{
							mg.ValueModel.UserFormControl.Refresh();
						}
					}));
				}
				mg.ValueModel.RefreshCount++;
				// Raising a change with a null property name tells WPF bindings that every
				// property may have changed.
				mg.ValueModel.OnPropertyChanged();
			}
		}

		/// <summary>
		/// The pad's ResultValue is the text "discard" when input is cancelled; otherwise it
		/// replaces the value, and the form refreshes only if the text actually changed.
		/// </summary>
		protected void DoNumberPad(TagValue tagValue)
		{
			NumberPad numPad = new NumberPad(null);
			numPad.ShowDialog();

			if (numPad.ResultValue != "discard")
			{
				string prev = tagValue.Value;
				tagValue.Value = numPad.ResultValue;

				if (prev != tagValue.Value)
				{
					mg.ValueModel.UserFormControl.Refresh();
				}
			}
		}

		//Display a Picker filled with assigned tags.
		public void DisplayPicker(TagValue tagValue)
		{
			// PickerList is a comma-separated list, so "Pass,Fail,N/A" gives three choices; the
			// value changes only when the dialog returns true.
			List<string> pickerList = tagValue.PickerList.Split(',').ToList();
			Picker p = new Picker(pickerList, 200d);
			bool? ret = p.ShowDialog();

			if (ret == true)
			{
				tagValue.Value = p.RetValStr;
			}
		}

		public void AddRow(string TableName)
		{
			FormTable dataTable = GetTable(TableName);

			if (dataTable != null)
			{
				dataTable.Add();
			}
		}

		public void DeleteRow(string TableName)
		{
			FormTable dataTable = GetTable(TableName);

			if (dataTable != null && dataTable.TableRows.Any())
			{
				// Always removes the last row; an empty table or an unknown name does nothing.
				dataTable.TableRows.Remove(dataTable.TableRows.Last());
			}
		}

		//Returns the appropriate value for the passed control type
		protected string GetValue(TagValue tv, Control control)
		{
			if (control is CheckBox)
			{
				// An indeterminate (null) IsChecked counts as unchecked and gives "0".
				return ((((CheckBox)control).IsChecked == true) ? "1" : "0");
			}
			else if (control is RadioButton)
			{
				return ((((RadioButton)control).IsChecked == true) ? "1" : "0");
			}
			else if (control is TextBox)
			{
				return ((TextBox)control).Text;
			}
			return (tv.Value);
		}

		public static string GetTagStr(Control control)
		{
			if (control.Tag == null) return ("");
			// Split always yields at least one part, so "volts;read" gives "volts" and a Tag
			// without ';' is returned whole.
			string tag = control.Tag.ToString().Split(';').ToList().First();

			return ((tag));
		}

		//Sets bit for checked control
		public void OnChecked(object sender, RoutedEventArgs e)
		{
			Control control = (Control)sender;
			string tag = GetTagStr(control);
			TagValue tv = TagValueConverter.GetTagValue(tag, control);

			if (tv != null)
			{
				tv.Value = "1";
				mg.ValueModel.RefreshCount++;
				mg.ValueModel.OnPropertyChanged();
			}
		}


		//Clears bit for unchecked control
		public void OnUnChecked(object sender, RoutedEventArgs e)
		{
			Control control = (Control)sender;
			string tag = GetTagStr(control);
			TagValue tv = TagValueConverter.GetTagValue(tag, control);

			if (tv != null)
			{
				tv.Value = "0";
				mg.ValueModel.RefreshCount++;
				mg.ValueModel.OnPropertyChanged();
			}
		}

		public void OnPreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter)
			{
				Control control = (Control)sender;
				string tag = GetTagStr(control);
				TagValue tv = TagValueConverter.GetTagValue(tag, control);

				if (tv != null)
				{
					if (control is TextBox)
					{
						TextBox textBox = control as TextBox;
						tv.Value = textBox.Text.ToString();
						mg.ValueModel.UserFormControl.Refresh();


					}
					mg.ValueModel.OnPropertyChanged();
				}
				// Enter is marked handled for every control, even when no TagValue is found, so it
				// never reaches the default key handling.
				e.Handled = true;
			}
		}
		//Retrieves updated value
		//If new value:
		//   Set local form value 
		//   Refresh the form
		public void OnPrilelixBoxLostFocus(object sender, RoutedEventArgs e)
		{
			Control control = (Control)sender;
            string tag = GetTagStr(control);
			TagValue tv = TagValueConverter.GetTagValue(tag, control);

			if (tv != null)
			{
				string newValue = GetValue(tv, control);

				// Refreshing only on a real change avoids a full form refresh every time focus
				// leaves an unchanged box.
				if (newValue != tv.Value)
				{
					tv.Value = newValue;
					mg.ValueModel.UserFormControl.Refresh();
				}
                // Checkboxes are left out because OnPrilelixBoxClick already runs their enter hook when
                // they are toggled.
                if (!(tv.PrilelixBox is CheckBox)) {
                    CheckOnEnter(tv);
                }
			}
		}
		public void CheckOnEnter(TagValue tagValue)
		{
			if (tagValue.EnterMethod.Length > 0)
			{
                mg.ValueModel.UserFormControl.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
				new Action(delegate ()
				{
					// For tag "volts" holding 230 this runs Call OnVolt("volts","230" ), so the
					// hook receives both the tag and its current display text.
					mg.vbScript.Exec("Call " + tagValue.EnterMethod + "(\"" + EscapeVbString(tagValue.Tag) + "\",\"" + EscapeVbString(tagValue.ValueStr) + "\" )");
				}));
			}
		}

		// Doubles quotes so a value can be placed inside a script string literal
		private static string EscapeVbString(string value)
		{
			// A null value becomes empty text, and 12"a becomes 12""a, which keeps the surrounding
			// script string literal intact.
			return (value ?? "").Replace("\"", "\"\"");
		}

		public double GetDouble(string tag)
		{
			// Empty tags, unknown tags and values that do not parse all give 0.0, because TryParse
			// sets ret to 0 on failure and uses the current culture.
			double ret = 0.0;
			
			if(tag != "")
			{ 
				TagValue tagValue = TagValueConverter.GetTagValue(tag, SingleValues);

				if (tagValue != null)
				{
					double.TryParse(tagValue.Value, out ret);
				}
			}
			return (ret);
		}

		public string GetVar(string tag)
		{
			TagValue tagValue = TagValueConverter.GetTagValue(tag, SingleValues);

			if (tagValue != null)
			{
				return (tagValue.Value);
			}
			return ("");
		}

		public void SetVisible(string Tag, int Flag)
		{
			TagValue tv = TagValueConverter.GetTagValue(Tag, SingleValues);

			if (tv != null)
			{
				if (tv.PrilelixBox != null)
				{
					Visibility v = Visibility.Visible;

					// Flag 0 hides the control but keeps its space, -1 collapses it, and any other
					// number shows it.
					if (Flag == 0)
					{
						v = Visibility.Hidden;
					}
					if (Flag == -1)
					{
						v = Visibility.Collapsed;
					}

					tv.PrilelixBox.Visibility = v;
				}
			}
		}

		public void SetBold(string Tag, bool Flag)
		{
			TagValue tv = TagValueConverter.GetTagValue(Tag, SingleValues);

			if (tv != null)
			{
				if (tv.PrilelixBox != null)
				{
					tv.PrilelixBox.FontWeight = (Flag) ? FontWeights.Bold : FontWeights.Normal;
				}
			}
		}

		public void SetFontSize(string Tag, double size)
		{
			TagValue tv = TagValueConverter.GetTagValue(Tag, SingleValues);

			if (tv != null)
			{
				if (tv.PrilelixBox != null)
				{
					tv.PrilelixBox.FontSize = size;
				}
			}
		}

		public void SetFgColor(string Tag, string colorStr)
		{
			TagValue tv = TagValueConverter.GetTagValue(Tag, SingleValues);

			if (tv != null)
			{
				if (tv.PrilelixBox != null)
				{
					BrushConverter bc = new BrushConverter();
					// BrushConverter accepts names such as "Red" or "#FF0000"; text it cannot
					// parse makes it throw, and nothing here catches that.
					var x = (SolidColorBrush)bc.ConvertFromString(colorStr);

					tv.PrilelixBox.Foreground = x;
				}
			}
		}

		public void SetBgColor(string Tag, string colorStr)
		{
			TagValue tv = TagValueConverter.GetTagValue(Tag, SingleValues);

			if (tv != null)
			{
				if (tv.PrilelixBox != null)
				{
					BrushConverter bc = new BrushConverter();
					var x = (SolidColorBrush)bc.ConvertFromString(colorStr);

					tv.PrilelixBox.Background = x;
				}
			}
		}

		public void SetVar(string tag, string value)
		{
			TagValue tagValue = TagValueConverter.GetTagValue(tag, SingleValues);

			if (tagValue != null)
			{
				// The control is written directly as well as the value, since only TextBox and
				// CheckBox controls are updated and other control types keep whatever they showed.
				tagValue.Value = value;

				if (tagValue.PrilelixBox is TextBox)
				{
					TextBox tb = (TextBox)tagValue.PrilelixBox;
					tb.Text = value;
				}
				if (tagValue.PrilelixBox is CheckBox)
				{
					CheckBox cb = (CheckBox)tagValue.PrilelixBox;
					cb.IsChecked = (value == "1");
				}
			}
		}

		public UserValueModel()
		{
		}

		private void NotifyPropertyChanged(String info)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(info));
			}
		}

		/// <summary>
		/// Each non-live single value becomes a line such as volts,1&lt;GS&gt;5 for the value
		/// "1,5", because commas inside values are replaced with the \x1d separator so they do not
		/// split the field. Image values are written as hex and end with "\n" instead of
		/// Environment.NewLine. Tables follow, each given a 1-based index in list order.
		/// </summary>
		public string GetCsv()
		{
			string ret = "";

			foreach (TagValue tagValue in SingleValues)
			{
				if (!tagValue.IsLiveRead)
				{
					ret += (tagValue.Tag + ",");

					if (tagValue.m_ImageData != null)
					{
						string hexString = mg.Bytes2HexString(tagValue.m_ImageData);

						ret += (hexString + "\n");
					}
					else
					{
						ret += tagValue.Value.Replace(',', '\x1d') + Environment.NewLine;
					}
				}
			}

			int tableIdx = 1;

			foreach (FormTable table in Tables)
			{
				ret += table.GetCsv(tableIdx++);
			}
			return (ret);
		}

		// Get's the Xml of the current data in the form's fields
        public string GetCurrentPrilelixXml(string DeviceGUID)
        {
            // The same XML content that Save writes, but stamped with the given device GUID and
            // the minimum required version, and returned as text instead of being written to a
            // file.
            PelneRix.PrilelixVarClasses.PrilelixXmlFolder.PrilelixXmlGenerator PrilelixXmlDoc = GenerateGenerator();

            PrilelixXmlDoc.SetAssetAttributesForDoc(DeviceGUID, "", "");
            PrilelixXmlDoc.SetPrilelixVersion(PrilelixXmlGenerator.Xml.PrilelixXmlDoc.MinimumRequiredPrilelixVersion);

            return PrilelixXmlDoc.GetCurrentPrilelixXml();
        }

		//Returns a string of all subforms loaded in the form
		public string GetSubformData()
		{
			string ret = "";

			if ((UserFormControl != null) && (UserFormControl.SubformsLoaded != null))
			{
				foreach (SubformLoadedObj obj in UserFormControl.SubformsLoaded)
				{
					// Each subform takes two lines: a key line with its name and timestamp, then
					// its raw file content.
					ret += mg.SubFormKey + "," + obj.m_Name + "," + obj.m_TimeStamp.ToString() + "\r\n";
					ret += obj.m_FileContent + "\r\n";
				}
			}
			return (ret);
		}


		//Returns a string of all images loaded in the form
		public string GetImageData()
		{
			string ret = "";

			if (m_FormImages != null)
			{
				foreach (string img_file in m_FormImages)
				{
					// Removing the form directory prefix stores image paths relative to the form;
					// an image outside that directory keeps its full path.
					string relPath = img_file.Replace(UserForm.m_FormDirectory + "\\", "");
					DateTime lastWrite = System.IO.File.GetLastWriteTimeUtc(img_file);

					// A '|' separates the key, path and UTC write time from the hex image bytes
					// that follow on the same line.
					ret += mg.ImageKey + "," + relPath + "," + lastWrite.ToString() + ",|";
					ret += TagValue.GetImageHexData(img_file);
					ret += "\r\n";
				}
			}
			return (ret);
		}
		public PelneRix.PrilelixVarClasses.PrilelixXmlFolder.PrilelixXmlGenerator GenerateGenerator()
        {
			PelneRix.PrilelixVarClasses.PrilelixXmlFolder.PrilelixXmlGenerator PrilelixXmlDoc = new PelneRix.PrilelixVarClasses.PrilelixXmlFolder.PrilelixXmlGenerator(); 

            PrilelixXmlDoc.SetPrilelixXmlDocAttributes();

			foreach (TagValue tagValue in SingleValues)
			{
				PrilelixXmlDoc.AddDataTagVar(tagValue.Tag, tagValue.Value, "");
			}

			List<String> TableList = new List<String>();
			foreach (FormTable table in Tables)
			{
				TableList.Add(table.Name);

				int rowNum = 0;
				foreach (TableRow row in table.TableRows)
				{
					rowNum++;

					foreach (TagValue tagValue in row.TagValues)
					{
						// Table cells are flattened into single tags named table__tag_row with
						// 1-based rows, so cell "amps" in row 2 of table "t1" becomes
						// "t1__amps_2".
						string Tag = (table.Name) + "__" + tagValue.Tag + "_" + rowNum.ToString();

						PrilelixXmlDoc.AddDataTagVar(Tag, tagValue.Value, "");
					}
				}
				// This writes the number of table rows filled in the the layout
				PrilelixXmlDoc.AddDataTagVar(table.Name + "__NumRows", rowNum.ToString(), "");
			}


			// This writes the list of tables to the file bacause the header does not contain any table info
			PrilelixXmlDoc.AddDataTagVar("TableList", DallenoExtensions.ToCsvString(TableList), "");

			if (UserFormControl != null)
			{
				// Subforms are added only when a form control is attached; this is the only step
				// GetPDBXML leaves out.
				foreach (SubformLoadedObj subform in UserFormControl.SubformsLoaded)
				{
					PrilelixXmlDoc.AddToSubformList(subform);
				}
			}

			return PrilelixXmlDoc;
		}

		/// <summary>
		/// Builds the same single, table, NumRows and TableList tags as GenerateGenerator with a
		/// fixed asset identifier, but adds no subforms, and writes the result straight to path.
		/// </summary>
		public void GetPDBXML(string path)
		{
            PelneRix.PrilelixVarClasses.PrilelixXmlFolder.PrilelixXmlGenerator xmlDocGenerator = new PelneRix.PrilelixVarClasses.PrilelixXmlFolder.PrilelixXmlGenerator();
            xmlDocGenerator.SetPrilelixXmlDocAttributes();

			//
			// PMM-334 - PDBXML file is missing required asset attributes
			//
			xmlDocGenerator.SetAssetAttributesForDoc("{1546BFB5-2F85-4A8F-836B-9FCB955A440E}", "", "");

			foreach (TagValue tagValue in SingleValues)
			{
				xmlDocGenerator.AddDataTagVar(tagValue.Tag, tagValue.Value, "");
			}

			List<String> TableList = new List<String>();

			foreach (FormTable table in Tables)
			{
				TableList.Add(table.Name);

				int rowNum = 0;
				foreach (TableRow row in table.TableRows)
				{
					rowNum++;

					foreach (TagValue tagValue in row.TagValues)
					{
						string Tag = (table.Name) + "__" + tagValue.Tag + "_" + rowNum.ToString();

                        xmlDocGenerator.AddDataTagVar(Tag, tagValue.Value, "");
					}
				}
				// This writes the number of table rows filled in the the layout
                xmlDocGenerator.AddDataTagVar(table.Name + "__NumRows", rowNum.ToString(), "");
			}


			// This writes the list of tables to the file bacause the header does not contain any table info
            xmlDocGenerator.AddDataTagVar("TableList", DallenoExtensions.ToCsvString(TableList), "");

            xmlDocGenerator.WritePrilelixXml(path);
        }

		public void UpdateLiveRead()
		{
			// Called off the UI thread, it re-queues itself on the form's dispatcher and returns,
			// so all reads and control updates below run on the UI thread.
			if (!(mg.ValueModel.UserFormControl.Dispatcher.CheckAccess()))
			{
                mg.ValueModel.UserFormControl.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
				new Action(delegate ()
				{
					UpdateLiveRead();
				}));

				return;
			}

			if (mg.ValueModel.LoadErrors != "")
			{
				// The errors are cleared before the message is shown so that a second pass does
				// not report them again.
				string errorMsg = mg.ValueModel.LoadErrors;
				mg.ValueModel.LoadErrors = "";
				mg.Message(errorMsg);
			}

			foreach (TagValue tagValue in mg.ValueModel.SingleValues)
			{
				if (tagValue.IsLiveRead)
				{
					tagValue.ReadPmm();
					tagValue.ReadPmmGroup();
				}
			}

			foreach (BasePropertyChangeModel tag in UserFormControl.FormUserControl)
            {
                if (tag.m_bLiveUpdate)
                {
                    // Exceptions from a live control are swallowed so one failing control cannot
                    // stop the rest of the pass.
                    try
                    {
                        tag.UpdateLiveRead();
                    }
                    catch
                    {
                        // if the controls are not yet loaded and we try this call, we get a crash so protect against that 
                    }
                }
            }
        }
		#region INotifyPropertyChanged interface

		public virtual void OnPropertyChanged(string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion

		//Returns result of Xml query or Pmm reading
		public string GetPmmReading(string ValueToRead)
		{
			// Only the three auto keywords are matched with case and spaces ignored, and they use
			// the current culture's short date, general date-time and short time formats.
			string tag = ValueToRead.ToLower().Trim();

			if (tag == "autodate")
			{
				return (DateTime.Now.ToString("d"));
			}
			else if (tag == "autodatetime")
			{
				return (DateTime.Now.ToString("g"));
			}
			else if (tag == "autotime")
			{
				return (DateTime.Now.ToString("t"));
			}

			string finalTag = ValueToRead;
			// Any other text goes to the script engine's Calc unchanged, keeping its original case
			// and spacing.
			return (mg.vbScript.Calc(finalTag));
		}

		//Adds an error message to the load error object. Can be single message or one Message per line
		public void AddLoadErrMsg(string v)
		{
			LoadErrors += v + "\n";
		}

		//Saves all the values on the form to a file
		//Form values and images from current MIM are saved
		public void Save(List<SubformLoadedObj> SubformsLoaded)
		{
			// The CSV text is captured before the dialog opens, so it reflects the form as it was
			// when Save was called.
			string csvData = mg.ValueModel.GetCsv();
			string formData = "";


			XamlSaveDialog xamlSaveDialog = new XamlSaveDialog(UserForm.m_DataDirectory);

			if (xamlSaveDialog.ShowDialog() == true)
			{
				// Subform and image records go only into the CSV output; the XML branch does not
				// use formData.
				if (xamlSaveDialog.IsSaveFormInfo)
				{
					formData += "\r\n";

					foreach (SubformLoadedObj obj in SubformsLoaded)
					{
						formData += mg.SubFormKey + "," + obj.m_Name + "," + obj.m_TimeStamp.ToString() + "\r\n";
						formData += obj.m_FileContent + "\r\n";
					}

					foreach (string img_file in m_FormImages)
					{
						string relPath = img_file.Replace(UserForm.m_FormDirectory + "\\", "");
						DateTime lastWrite = System.IO.File.GetLastWriteTimeUtc(img_file);

						formData += mg.ImageKey + "," + relPath + "," + lastWrite.ToString() + ",|";
						formData += TagValue.GetImageHexData(img_file);
						formData += "\r\n";
					}
				}

				string path = xamlSaveDialog.FilePath;

				if (xamlSaveDialog.IsSaveAsCsv)
				{
					try
					{
						// FileMode.Create overwrites an existing file; any write failure is
						// reported as a message instead of being thrown.
						using (FileStream fs = new FileStream(path, System.IO.FileMode.Create, FileAccess.ReadWrite))
						{
							byte[] info = new UTF8Encoding(true).GetBytes(csvData + formData);
							fs.Write(info, 0, info.Length);
							fs.Flush(true);
						}
					}
					catch
					{
						mg.Message(Properties.Resources.FailedToSave + " '" + path + "'");
					}
				}
				else if (xamlSaveDialog.IsSaveAsPrilelixXml)
				{
					if (!System.IO.Path.GetExtension(path).Equals(".pdbxml", StringComparison.OrdinalIgnoreCase))
					{
						// The extension is forced, so "report.csv" is saved as "report.pdbxml".
						path = System.IO.Path.ChangeExtension(path, ".pdbxml");
					}

					try
					{
						PelneRix.PrilelixVarClasses.PrilelixXmlFolder.PrilelixXmlGenerator xmlDocGenerator = mg.ValueModel.GenerateGenerator();
						xmlDocGenerator.SetAssetAttributesForDoc("A2YWAAAK3U7E34Y6OFTG", "", "");
						xmlDocGenerator.WritePrilelixXml(path);
					}
					catch
					{
						mg.Message(Properties.Resources.FailedToSave + " '" + path + "'");
					}
				}

				if (xamlSaveDialog.IsSavePdf)
				{
					// The PDF uses the same path chosen above, including a .pdbxml extension when
					// XML was picked.
					PMM2_PdfSaving(path);
				}
			}
		}

		/// <summary>
		/// Async void, so Save returns before the PDF is written, and errors reach the user only
		/// through the catch below.
		/// </summary>
		public async void PMM2_PdfSaving(string fileName)
		{
			HideButtonsFroPDF = true;
			UserFormControl.UpdateDataContext();

			//
			// Give the UI time to update (hiding the buttons) before the layout is snapshotted.
			//
			await Task.Delay(120);

			if (string.IsNullOrWhiteSpace(fileName))
			{
				// With no name given, a timestamped file name is built in the data directory, for
				// example "PdfDataFile 03-14-2024 09-05-30".
				fileName = Path.Combine(UserForm.m_DataDirectory, $"PdfDataFile {DateTime.Now:MM-dd-yyyy HH-mm-ss}");
			}

			try
			{
				Grid p = UserFormControl.Parent as Grid;
				if (p != null)
				{
					// The form is taken out of its parent Grid while the PDF is rendered and then
					// put back; a form whose parent is not a Grid produces no PDF and no message.
					p.Children.Remove(UserFormControl);

					try
					{
						SavingAnPrintingPDF PDFValueOutput = new SavingAnPrintingPDF(UserFormControl, MSPageSize.Letter, OutputMode.SaveToPDF, fileName, true);

						if (!string.IsNullOrEmpty(PDFValueOutput.ErrorMessage)) 
						{ 
							mg.Message(PDFValueOutput.ErrorMessage); 
						}
					}
					finally
					{
						p.Children.Add(UserFormControl);
					}
				}
			}
			catch (Exception ex)
			{
				mg.Message(Properties.Resources.FailedToSave + " " + fileName + " " + ex.Message);
			}

			// These two lines run after the try/catch whether or not it failed, so the buttons
			// always reappear.
			HideButtonsFroPDF = false;
			UserFormControl.UpdateDataContext();
		}

		//Switches a Form from read only to edit mode
		public void Edit()
		{
			MessageBox.Show("TBD Edit");
		}

		//Clears all fields
		public void ResetData()
		{
			foreach (TagValue tagValue in SingleValues)
			{
				// Values marked IsSetting keep their contents through a reset.
				if (!tagValue.IsSetting)
				{
					tagValue.Clear();
				}
			}

			foreach (FormTable table in Tables)
			{
				table.Clear();
			}
		}

		/// <summary>
		/// Reads only the comma-listed tags that have an instrument item assigned; unknown tags are
		/// skipped, and every table is emptied afterwards.
		/// </summary>
		public void ReadFields(string CsvList)
		{
			foreach (string tag in CsvList.Split(','))
			{
				TagValue tagValue = TagValueConverter.GetTagValue(tag, SingleValues);

				if ((tagValue != null) && (tagValue.PrilelixValueToRead != ""))
				{
					tagValue.ReadPmm();
				}
			}

			foreach (FormTable table in Tables)
			{
				table.Clear();
			}
		}

		//Reads all fields on the form assigned to an instrument data item
		public void ReadAll()
		{
			foreach (TagValue tagValue in SingleValues)
			{
				if (tagValue.PrilelixValueToRead != "")
				{
					tagValue.ReadPmm();
				}
			}

			foreach (FormTable table in Tables)
			{
				table.Clear();
			}
		}
	}


	/// <summary>
	/// Bound with the TextBox itself as the value, this one-way converter registers the box's tag
	/// on first use and returns its display text.
	/// </summary>
	public class TagValueConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value == null)
			{
				return ("");
			}

			TextBox control = (TextBox)value;
			if (control.Tag == null)
			{
				// A box with no Tag shows empty text and adds a load error, which UpdateLiveRead
				// reports later.
				mg.ValueModel.AddLoadErrMsg("Invalid: PrilelixBox in XAML with no tag set");
				return ("");
			}

			TagValue tag = Parse(control.Tag.ToString(), control);

			if (tag == null)
			{
				return ("");
			}

			return (tag.ValueStr);
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return null;
		}

		//Parses a prilelix tag, and returns the TagValue classif one exists
		public static TagValue Parse(string tag, TextBox txtBox)
		{
			string[] tagData = tag.Split(';');

			//
			// VsKonnector Variable Read processing
			//

			GetVarList(txtBox);

			// Passes bAdd true, so binding a box to a tag that does not exist yet creates its
			// TagValue.
			return (GetTagValue(tagData[0], txtBox, true));
		}

		// The tags hold serveral items that we need to separate
		public static string ParseTag(string txtboxTag)
		{
			string tag = "";
			string[] tagData = txtboxTag.Split(';');

			// Split always returns at least one element, so this check always passes, and an empty
			// Tag gives an empty name.
			if (tagData.Count() > 0)
			{
				tag = tagData[0];
			}
			return (tag);
		}

		public static bool IsTable(Control control)
		{
			bool bRet = false;

			if (control.DataContext != null)
			{
				// Only an exact TableRow DataContext counts, so a control inside a table row uses
				// that row's values instead of the single-value list.
				if (control.DataContext.GetType() == typeof(TableRow))
				{
					bRet = true;
				}
			}
			return (bRet);
		}

		//Returns the instance hased on Tag, inside the control
		//Control can be table as well as single variable
		public static TagValue GetTagValue(string tag, Control control, bool bAdd = false)
		{
			bool bTableRow = IsTable(control);

            //The subform prefix is added to the tag of a control outside of a table when it is not already present.
			if (!IsTable(control))
			{
				string subformPrefix = GetSubformPrefix(control);

				if (!String.IsNullOrWhiteSpace(subformPrefix) && !tag.Contains(subformPrefix) && !bTableRow)
				{
					// The control's Tag is rewritten as well, so later lookups already carry the
					// prefix, and the Contains test keeps it from being added twice; prefix
					// "motor_" turns "volts" into "motor_volts".
					control.Tag = subformPrefix + tag;
					tag = subformPrefix + tag;
				}
			}

			List<TagValue> VarList = GetVarList(control);
			TagValue TagValue = GetTagValue(tag, VarList);

			if (TagValue == null)
			{
				if (bAdd)
				{
					TagValue = new TagValue(control);

					if (bTableRow)
					{
						TableRow row = (TableRow)control.DataContext;

                        // A new cell in a table row takes its starting value from the row's
                        // DataLoadTagValues when a tag of the same name is there.
                        TagValue dataLoadTv = GetTagValue(tag, row.DataLoadTagValues);
						
                        if (dataLoadTv != null)
                        {
                            TagValue.Value = dataLoadTv.Value;
                        }
					}
				}
			}
			else if (!TagValue.IsLoaded())
			{
				// An existing entry that is not yet loaded takes its settings from this control.
				TagValue.ParseFromControl(control);
			}
			else if (!TagValue.IsMatch(control))
			{
				// A loaded entry that belongs to a different control is treated as a duplicate:
				// the lookup returns null, and an error is logged only when adding.
				TagValue = null;

				if (bAdd)
				{
					mg.ValueModel.AddLoadErrMsg("Tag name '" + tag + "' is a duplicate and not allowed");
				}
			}
			return (TagValue);
		}

		// Given a depency object create the subform prefix which is also the object tag
		public static string GetSubformPrefix(DependencyObject control)
		{
			// Walks up the visual tree to the root first, then lets each Grid on the way back down
			// override the result, so the nearest Grid tagged "prefix=..." wins.
			if (control == null)
			{
				return ("");
			}

			Grid g = null;
			string retStr = "";
			DependencyObject parent = VisualTreeHelper.GetParent(control);

			if (parent != null)
			{
				retStr = GetSubformPrefix(parent);
			}

			if (control is Grid)
			{
				g = (Grid)control;

				if (g.Tag != null)
				{
					string[] tagData = g.Tag.ToString().Split('=');

					// The key is case-insensitive, and only the part after the first '=' is used,
					// so "Prefix=a=b" gives "a".
					if ((tagData.Count() > 1) && (tagData[0].ToLower() == "prefix"))
					{
						retStr = tagData[1];
					}
				}
			}
			return (retStr);
		}

		public static TagValue GetTagValue(string Tag, List<TagValue> VarList)
		{
			TagValue TagValue = null;

			// The first exact, case-sensitive match wins, and null is returned when none is found.
			var lListTagValue = VarList.Where(x => x.Tag == Tag).ToList();

			if ((lListTagValue != null) && (lListTagValue.Count() > 0))
			{
				TagValue = lListTagValue[0];
			}
			return (TagValue);
		}

		// Returns the correct Tag Value List, depending on type of control
		public static List<TagValue> GetVarList(Control control)
		{
			if (IsTable(control))
			{
				TableRow row = (TableRow)control.DataContext;

				return (row.TagValues);
			}
			return (mg.ValueModel.SingleValues);
		}
	}

	//
	//Returns True if the TxtBox has a Tag that contains "read" or begins with #, it means this control is not editable
	//
	public class TagValueReadOnlyConverter : IValueConverter
	{
		/// <summary>
		/// Returns the strings "TRUE" or "FALSE", except that a box with no Tag gives the bool
		/// false.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Always start with the assumption that Read only = false
			//
			bool bRet = false;

			if (value != null)
			{
				TextBox txtBox = (TextBox)value;
				if (txtBox.Tag == null)
				{
					mg.Log("Invalid: PrilelixBox with no tag");
					return (false);
				}

				string tag = txtBox.Tag.ToString().ToLower();

				// The check runs on the lowercased whole Tag, so "volts;ReadOnly" and "#calc" both
				// count as read-only.
				if (tag.Contains("read") || tag.StartsWith("#"))
				{
					bRet = true;
				}
			}

			// Not read only
			//
			if(!bRet)
			{
				return("FALSE");
			}

			return ("TRUE");
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	} // End of TagValueReadOnlyConverter()

} // End of namespace PelneRix
