/*
 * Builds a tag-driven header form for a WPF window and holds the data types that scripts exchange
 * with it. DynamicXamlControl reads a table definition string from the shared tag map under
 * TableDefTag, and ParseFieldDefData turns it into PrilelixTableDef fields. UpdateXaml then writes
 * XAML text row by row, and LoadDynamicXaml parses it into the control's top Grid. Labels and text
 * boxes bind back to tag map records through the Prilelix converters. Clicks and lost focus write
 * user input into those records. An optional script stored under the tag CustomHeaderScript runs
 * when its text changes and again on each Refresh.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PelneRix.Properties;

#nullable disable warnings

namespace PelneRix
{
  /// <summary>
  /// Exposed to COM so script code can read and write curve coordinates. Each point is a plain pair
  /// of doubles, and the properties read and write the same public fields.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(true)] 
  public class CurvePoint
  {
    public double x = 0;
    public double y = 0;

    /// <summary>
    /// Copies the WPF Point's coordinates into the public fields, so later changes to the Point do
    /// not affect this object.
    /// </summary>
    public CurvePoint(Point pt)
    {
      x = pt.X; y = pt.Y;
    }
    public CurvePoint(double x, double y)
    {
      this.x = x; this.y = y;
    }

    public double X { get { return x; } set { x = value; ; } }
    public double Y { get { return y; } set { y = value; } }
  }

  // do not change member names 
  [System.Runtime.InteropServices.ComVisible(true)]  // For script interface
  public class VbScriptParams 
  {
    /// <summary>
    /// Exposed to COM for script access, so the member names form the contract scripts use.
    /// </summary>
    public int NumMinPoints { get; set; }
    public int NumMaxPoints { get; set; }
    public bool IsAirFrame { get; set; } = true;
    public string LtCurveOptions { get; set; }
    public string LtPickupOptions { get; set; }
    public bool LtHasI4t { get; set; } // Class XJ expanded trip
    public bool Lt { get; set; }
    public string StCurveOptions { get; set;  }
    public string StPickupOptions { get; set;  }
    public string GroundCurveOptions { get; set;  }
    public string InstOptions  { get; set;  }
    public string GroundPickupOptions { get; set;  }
    public bool HasGroundSensor { get; set;  }
    public bool HasNeutralTests { get; set; }
    public string LtPickupMode { get; set; }
    public string StPickupMode { get; set;  }
    public string InstPickupMode { get; set;  }
    public string GndPickupMode { get; set;  }
    public bool IsAmpCurve { get; set;  }
    public bool IsGndAmpCurve { get; set; }
    public string Manufacturer  { get; set;  } = "";
    public string Family { get; set;  } = "";
    public string Model { get; set; } = "";
    public string TripUnit { get; set; } = "";
    public string CurveName { get; set; } = "";
    public bool? HasLtPickupTest { get; set; } = true;
     
    /// <summary>
    /// The curve, pickup and delay fields below are filled by UseDefaults from the matching option
    /// strings.
    /// </summary>
    public string LtCurve = "";
    public string StCurve = "";
    public string GfCurve = "";
    public double LtSlope = -2;
    /// <summary>
    /// The tolerance fields start as NaN until a script or caller assigns a number.
    /// </summary>
    public double LtMinPuTol=double.NaN; 
    public double LtMaxPuTol = double.NaN;
    public double StMinPuTol = double.NaN;
    public double StMaxPuTol = double.NaN;
    public double InstMinPuTol = double.NaN;
    public double InstMaxPuTol = double.NaN; 
    public double GndMinPuTol = double.NaN;
    public double GndMaxPuTol = double.NaN;
    public string LtPickup;
    public string StPickup;
    public string InstPickup;
    public string GfPickup;
    /// <summary>
    /// The label defaults come from localized resources, so they follow the UI language.
    /// </summary>
    public string PickupLabel { get; set; } = Resources.PickupLbl;
    public string CurveLabel { get; set; } = Resources.BandLbl; 
    public string SensorRatingLbl = "";
    public string GroundSensorRatingLbl = "";
    public string FrameSizeLabel { get; set; }  = "";
    public string PlugRatingLabel { get; set;  } = "";
    public string LtInTOptions = "none";  // "none", "10-40,40-120", "1.25-2.00,2.25=8.00"
    public string I2tOptions = "0,2";
    public string GndI2tOptions = "0,2";
    /// <summary>
    /// No initializer, so these integers start at 0.
    /// </summary>
    public int I2t_In;
    public int GroundI2t_In;
    public double SensorRating;
    public double GroundSensorRating ;
    public double PlugRating;
    public double FrameSize;
    public bool PlugRatingEnabled;
    public bool FrameAsMultEnabled;
    public bool AllowDelayEntry;
    public bool AllowPickupEntry = true;
    public bool AllowLtDelayEntry;
    public bool AllowStDelayEntry;
    public bool AllowGndDelayEntry;
    public bool AllowLtPickupEntry; // external CSharp can set this true
    public bool AllowStPickupEntry;
    public bool AllowGndPickupEntry;
    public bool IsShortTimePuMultOfLt;
    public bool IsInstPuMultOfLt;
    public string LogLines = "";
    public string PhaseCurveRef;
    public string GroundCurveRef;
    public double LtDelay;
    public double StDelay;
    public double GfDelay;
    /// <summary>
    /// Setter-only with no backing field. Assigning true only shows a message box telling the
    /// script author to use the pickup mode string instead, and assigning false does nothing.
    /// </summary>
    public bool IsPickupInAmps
    {
       set { if(value)MessageBox.Show("Please replace 'IsPickupInAmps' with 'LtPickupMode = \"AMPS\"' "); }
    }
    public bool IsGroundPickupInAmps
    {
      set { if(value)MessageBox.Show("Please replace'IsGroundPickupInAmps' with 'LtPickupMode = \"AMPS\".' "); }
    }

    /// <summary>
    /// Fills the current pickup, delay and curve values from the first entry of each option string.
    /// The short-time values are set only when StPickupOptions is not null. The long-time,
    /// instantaneous and ground values are always overwritten, with "" or the parsed default when
    /// an option string is missing, and LtHasI4t is reset to false.
    /// </summary>
    public void UseDefaults() // * before defaults
    {
      if(StPickupOptions != null)
      {
        StPickup = ParseDefault(StPickupOptions);
        StDelay = ParseDoubleDefault(StCurveOptions);
        StCurve = ParseDefault(StCurveOptions);
      }
      LtPickup = ParseDefault(LtPickupOptions);
      LtDelay = ParseDoubleDefault(LtCurveOptions);
      LtCurve = ParseDefault(LtCurveOptions);

      LtHasI4t = false;
      InstPickup = ParseDefault(InstOptions);
      GfPickup = ParseDefault(GroundPickupOptions);
      GfDelay = ParseDoubleDefault(GroundCurveOptions);
      GfCurve = ParseDefault(GroundCurveOptions);
    }

    /// <summary>
    /// Splits on ',' and returns the text after the first ':' of the first item. For example
    /// "A:x,B:y" gives "x". A null input, or a first item with no ':', gives "", because the
    /// out-of-range index is caught.
    /// </summary>
    public string ParseDefault(string s) // Pick up *default string
    {
      string retValue = "";
      if (s != null)
      {
        try
        {
          string[] parts = s.Split(',');
          retValue = parts[0].Split(':')[1];
        }
        catch
        {
        }
      }
      return retValue;
    }


    /// <summary>
    /// Parses the same first-entry text as a double through mg.DoubleTryParse, so the curve option
    /// string serves both as the delay number and as the curve name.
    /// </summary>
    public double ParseDoubleDefault(string s) // * after the default
    {
      return mg.DoubleTryParse(ParseDefault(s));
    }

    /// <summary>
    /// Clears both lists and refills each with 300 new zero points. Each point is also stored in
    /// the same slot of MinCurve or MaxCurve. Because CurvePoint is a class, the array and the list
    /// hold the same object, so a point written through the array is seen in the list.
    /// </summary>
    public void LoadCsharpPoints(List<CurvePoint> Min, List<CurvePoint> Max)
    {
      Min.Clear(); Max.Clear();
      for (int i = 0; i < 300; ++i)
      {
        CurvePoint pt = new CurvePoint(0,0);
        Min.Add(pt);
        MinCurve[i] = pt;

        pt = new CurvePoint(0,0);
        Max.Add(pt);
        MaxCurve[i] = pt;
      }
    }

    // Set these from Csharp if needed *C
    public object[] MaxCurve = new object[300];  // of point
    /// <summary>
    /// Holds 300 slots, matching the loop count in LoadCsharpPoints, which fills every slot.
    /// </summary>
    public object[] MinCurve = new object[300]; // of point  
  }

  public partial class DynamicXamlControl : System.Windows.Controls.UserControl
  {
    /// <summary>
    /// Holds the last table definition text this instance built, so UpdateFromTag rebuilds only
    /// when the text changes.
    /// </summary>
    protected string m_LastTableDef;
    /// <summary>
    /// Static, so it is shared by every instance. A script is reloaded only when its text differs
    /// from the last one any instance loaded.
    /// </summary>
    protected static string s_LastScriptDef;
    protected int m_RowSpacing = 0;
    /// <summary>
    /// Set only by UpdateXaml, so FindFieldByTag and the click handler depend on UpdateXaml having
    /// run first.
    /// </summary>
    private ObservableCollection<PrilelixTableDef> m_PrilelixFields = null;
		public Action OnLostFocus { get; set; }

		/// <summary>
		/// Sets the map both here and in the converter, because the generated bindings read it
		/// through PrilelixTableConverter. Until this runs, UpdateFromTag returns without building
		/// anything.
		/// </summary>
		public static void SetTagMap(TagMapCollection tagMap)
		{
			s_LocalTagMap = tagMap;
			PrilelixTableConverter.s_LocalTagMap = tagMap;
		}

		/// <summary>
		/// Passed to the script engine under the name "tm", giving scripts access to tag values.
		/// </summary>
		protected static TagMapAccessor s_TagMapAccessor = new TagMapAccessor();
		public static TagMapCollection s_LocalTagMap = null;

    /// <summary>
    /// Returns the control itself so the generated MultiBindings can pass it to
    /// MultiPrilelixTableConverter as a binding value.
    /// </summary>
    public DynamicXamlControl m_DynamicXamlControl 
    {
      get { return this; }
    }
    public string TableDefTag { get; set; }


    private string m_Xaml = "";
    /// <summary>
    /// A binding source for the generated Foreground and Background bindings.
    /// PrilelixColorConverter ignores its value and picks the colour from the converter parameter.
    /// </summary>
    public System.Windows.Media.SolidColorBrush m_Brush { get; set; } = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 0, 255));
    public string m_Dummy { get; set; } = "hello";

    public DynamicXamlControl()
    {
      InitializeComponent();
      Loaded += UserControl_Loaded;
    }
    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
      UpdateFromTag();
    }

    /// <summary>
    /// Rebuilds the form when the table definition record's text has changed, then reloads the
    /// header script when its text has changed. Both checks compare against the last text seen, so
    /// repeated calls with unchanged tags do no work.
    /// </summary>
    public void UpdateFromTag()
    {
			if (mg.IsNullOrWhiteSpace(TableDefTag) || s_LocalTagMap == null)
			{
				return;
			}

			TagMapRecord tmr = s_LocalTagMap.FindTag(TableDefTag, false);
			if(tmr != null && tmr.m_sValue != m_LastTableDef  )
			{
				// RowSpacing is captured before UpdateXaml because AddXamlRow reads m_RowSpacing
				// while it writes each row's height.
				PrilelixTable prilelixTable = ParseFieldDefData(tmr.m_sValue);
				m_RowSpacing = prilelixTable.RowSpacing;
				m_LastTableDef = tmr.m_sValue;
				UpdateXaml(prilelixTable);
			}
			string scriptTag = "CustomHeaderScript";

			tmr = s_LocalTagMap.FindTag(scriptTag, false);
			if (tmr != null && tmr.m_sValue != s_LastScriptDef && !mg.IsNullOrWhiteSpace(tmr.m_sValue) )
			{
			  try
			  {
          // The text is recorded before it runs, so a script that throws is not retried until its
          // text changes.
          s_LastScriptDef = tmr.m_sValue;
          mg.vbScript = new VbScript(new List<ScriptObject> { new ScriptObject("tm", s_TagMapAccessor) });
          // The code is added and run on the UI dispatcher because the script may touch WPF
          // objects. An exception thrown there is caught below and only logged.
          Application.Current.Dispatcher.Invoke(
            () =>
            {
              mg.vbScript.AddCode(s_LastScriptDef);
              if (s_LastScriptDef.Contains("CustomHeaderOnChange"))
                mg.vbScript.Run("CustomHeaderOnChange");
              return;
            }
          );
        }
			  catch
			  {
          mg.Log("Failed to execute script ");
        }
			}
		}
    /// <summary>
    /// Writes the text box's text into the tag record named by the box's Tag, then notifies the
    /// owner through OnLostFocus. A missing record only skips the write.
    /// </summary>
    public void TextBox_LostFocus(object sender, System.Windows.RoutedEventArgs e)
    {
      TextBox tb = (TextBox)sender;
      string sTextValue = tb.Text;
      TagMapRecord tmr = FindTagMapRecordByTag(tb.Tag.ToString());
      if(tmr != null)
      {
        tmr.m_sValue = sTextValue;
      }
      OnLostFocus?.Invoke();
    }
    /// <summary>
    /// Handles clicks on generated labels by field type. PICKER and COMBO fields open a list,
    /// CHECKBOX fields toggle, and in touch mode NUMBER and TEXT fields open a number pad or
    /// keyboard. Each change is written both to the tag record and to the label text, so the label
    /// updates before the next Refresh.
    /// </summary>
    public void OnDynamicPicker_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      if(sender is Label)
      {
        Label lb = sender as Label;
        if (lb.Tag != null)
        {
          string tag = lb.Tag.ToString();
          PrilelixTableDef prilelixTableDef = FindFieldByTag(tag);
          TagMapRecord tmr = FindTagMapRecordByTag(tag);
          if(prilelixTableDef != null)
          {
            if( prilelixTableDef.IsPicker())
            {
              string values = prilelixTableDef.m_Content;
              // A content of the form GetVar(name) takes the comma list from that tag-map variable
              // instead of from the field itself.
              if(prilelixTableDef.m_Content.StartsWith("GetVar("))
              {
                var var = mg.GetSubstringFromParentheses(prilelixTableDef.m_Content);
                values = s_LocalTagMap.GetStrVar(var);
              }
              List<string> items = values.Split(',').ToList();
              // Only COMBO adds the localized "Other" entry, which lets the user type a value
              // outside the list.
              if (prilelixTableDef.IsCombo())
                items.Add(PelneRix.Properties.Resources.Other);
              Picker picker = new Picker(items, 200);
              if (picker.ShowDialog() == true)
              {
                var result = picker.RetValStr;
                if (result == PelneRix.Properties.Resources.Other)
                {
                  EnterWindow ew = new EnterWindow("Other", "", "30");
                  if (ew.ShowDialog() == true)
                  {
                    result = ew.EnterText;
                  }
                  else
                  {
                    // Cancelling the free-text window leaves the record and label unchanged.
                    return;
                  }
                }
                if (tmr != null)
                {
                  tmr.m_sValue = result;
                  lb.Content = result;
                }
              }
            }
            else if(prilelixTableDef.IsCheckBox())
            {
              // Checkbox values are stored as "1" or "0", and any value other than "1" toggles to
              // "1". A checked box is shown as "X".
              tmr.m_sValue = tmr.m_sValue == "1" ? "0" : "1";
              lb.Content = tmr.m_sValue == "1" ? "X" : "";
            }
            else if(prilelixTableDef.IsNumber() && mg.m_bTouchMode)
            {
              NumberPad np = new NumberPad(null);
              np.ShowDialog();
              // "discard" is the NumberPad result that means no value was accepted.
              if(np.ResultValue != "discard")
              {
                tmr.m_sValue = np.ResultValue;
                lb.Content = np.ResultValue;
              }
            }
            else if (prilelixTableDef.IsText() && mg.m_bTouchMode)
            {
              OnScreenKeyBoard osk = new OnScreenKeyBoard(tmr.m_sValue);
              osk.ShowDialog();
              if (osk.ResultValue != null)
              {
                tmr.m_sValue = osk.ResultValue;
                lb.Content = osk.ResultValue;
              }
            }
          }

        }
      }
    }

    public TagMapRecord FindTagMapRecordByTag(string TagName)
    {
      return s_LocalTagMap.FindTag(TagName, false);
    }
    public PrilelixTableDef FindFieldByTag(string TagName)
    {
      return m_PrilelixFields.FirstOrDefault(field => field.m_Tag == TagName);
    }

    /// <summary>
    /// Clearing and resetting DataContext makes every generated binding re-read its source, so
    /// values changed in the tag map appear. The update script runs after the rebuild check, and
    /// only when the script text names that routine.
    /// </summary>
    public void Refresh()
    {
      this.DataContext = null;
      this.DataContext = this;

      UpdateFromTag();
      if (!mg.IsNullOrWhiteSpace(s_LastScriptDef))
      {
        if (s_LastScriptDef.Contains("CustomHeaderOnUpdate"))
          mg.vbScript.Run("CustomHeaderOnUpdate");
      }
    }

    /// <summary>
    /// Writes one outer Grid with converter resources and a StackPanel holding one Grid per row. A
    /// field starts a new row when it has m_bNewRow set, when it follows a divider, or when it is
    /// itself a divider. A divider is emitted alone as its own row. For fields A, B (new row),
    /// divider, C the rows are [A], [B], [divider], [C], with Row numbers 0, 1, 2 and 3.
    /// </summary>
    public void UpdateXaml(ObservableCollection<PrilelixTableDef> prilelixFields)
    {
      m_Xaml = "";
      m_PrilelixFields = prilelixFields;
      AddXaml("<Grid ");
      // The header text supplies the xmlns declarations that the local: and sys: prefixes used
      // below depend on.
      AddXaml(UserScriptResource.UserXamlHeader.ToString());
      AddXaml("<Grid.Resources >");
      AddXaml("<local:PrilelixTableConverter x:Key = \"PrilelixTableConverter\" />");
      AddXaml("<local:PrilelixColorConverter x:Key = \"PrilelixColorConverter\" />");
      AddXaml("<local:MultiPrilelixTableConverter x:Key='MultiPrilelixTableConverter' />");
      AddXaml("</Grid.Resources>");
      AddXaml("<StackPanel>");

      double widthUnits = 0;
      List<PrilelixTableDef> row = new List<PrilelixTableDef>();
      int Column = 0;
      int Row = 0;
      bool newRowDivider = false; 
      foreach (PrilelixTableDef field in prilelixFields)
      {
        // The row is flushed even when it is empty, for example when the first field has m_bNewRow
        // set. That writes a Grid with no columns.
        if (field.m_bNewRow || newRowDivider || field.IsDivider())
        {
          AddXamlRow(row, widthUnits);
          row.Clear();
          widthUnits = 0;
          Column = 0;
          ++Row;
        }
        if (field.IsDivider())
        {
          row.Add(field);
          AddXamlRow(row, 1);  
          newRowDivider = true;
          row.Clear();
        }
        else
        {
          newRowDivider = false; 
					// Column and Row are set only on non-divider fields, and Column restarts at 0
					// on each new row.
					field.m_Col = Column++;
          field.m_Row = Row;
          row.Add(field);
          widthUnits += field.m_dWidthUnit;
        }
      }
      if(row.Count > 0)
      {
        AddXamlRow(row, widthUnits);
      }
      AddXaml("</StackPanel>");
      AddXaml("</Grid>");
      LoadDynamicXaml(m_Xaml);
      try
      {
        // The generated XAML is copied to the clipboard. Clipboard failures are swallowed so they
        // cannot stop the rebuild.
        Clipboard.SetText(m_Xaml);
      }
      catch { }
      Refresh();
    }

    private void AddXaml(string xaml)
    {
      m_Xaml += xaml + "\n";
    }
    /// <summary>
    /// Escapes the XML special characters so field text cannot break the generated markup, and
    /// turns null into "".
    /// </summary>
    private static string XamlText(string value)
    {
      return System.Security.SecurityElement.Escape(value ?? "");
    }
    /// <summary>
    /// Adds the "{}" escape prefix when the value starts with "{", so XAML reads it as a literal
    /// and not as a markup extension. For example "{x}" becomes "{}{x}".
    /// </summary>
    private static string XamlAttr(string value)
    {
      string escaped = XamlText(value);
      return escaped.StartsWith("{") ? "{}" + escaped : escaped;
    }
    /// <summary>
    /// Backslash-escapes the characters that have meaning inside a markup extension, then
    /// XML-escapes the result, for use inside the single-quoted ConverterParameter. For example
    /// "A,B" becomes "A\,B".
    /// </summary>
    private static string XamlMarkupArg(string value)
    {
      var sb = new System.Text.StringBuilder();
      foreach (char c in value ?? "")
      {
        if ("\\'{},=".IndexOf(c) >= 0)
          sb.Append('\\');
        sb.Append(c);
      }
      return XamlText(sb.ToString());
    }
    /// <summary>
    /// Writes one row Grid with a star column for each field, so widths are relative. Widths "1.0"
    /// and "2.0" give the second column two thirds of the row.
    /// </summary>
    private void AddXamlRow(List<PrilelixTableDef> fields, double TotalWidthUnits)
    {
      // With spacing 0 the height is automatic. Otherwise it is 27 plus the spacing, so a spacing
      // of 5 gives 32.
      if (m_RowSpacing == 0)
        AddXaml("<Grid Height = \"Auto\" >");
      else
        AddXaml("<Grid Height = \"" + (27 + m_RowSpacing) + " \"  >");
      AddXaml("<Grid.ColumnDefinitions >");
      foreach(PrilelixTableDef field in fields)
      {
        AddXaml("<ColumnDefinition Width = \"" + XamlAttr(field.m_WidthUnit + "*") + "\" />");
      }
      AddXaml("</Grid.ColumnDefinitions >");
      int ColumnIndex = 0;
      foreach (PrilelixTableDef field in fields)
      {
				// A BLANK field keeps its column slot but writes no element, which leaves an empty
				// cell.
				if (field.IsBlank())
				{
					++ColumnIndex;
					continue;
				}
        string border = field.m_Border;
        // A checkbox with border "0" is given border "1", so checkboxes from a definition always
        // get the framed, fixed-size style below.
        if(field.IsCheckBox() && border != null && border == "0")
        {
          border = "1";
        }
        string sJustification = " HorizontalContentAlignment=\"" + XamlAttr(field._Justification) + "\"";
        string sBorder = border == null || border == "" ? "" :
          " BorderBrush=\"Black\" BorderThickness=\"" + XamlAttr(border) + "\"";
        string sColors = " Foreground = \"{ Binding m_Brush, Mode=OneWay,Converter = { StaticResource PrilelixColorConverter},ConverterParameter='" + XamlMarkupArg(field._FgColor) + "'}\"";
        // The TRANSPARENT background is written as a literal Transparent, because its colour table
        // entry would give an opaque brush.
        if (field._BgColor == "TRANSPARENT")
          sColors += " Background=\"Transparent\" ";
        else
          sColors += " Background= \"{ Binding m_Brush, Mode=OneWay,Converter = { StaticResource PrilelixColorConverter},ConverterParameter='" + XamlMarkupArg(field._BgColor) + "'}\"";
        // A tag that is not yet in the map gets a new "custom" record with an empty value,
        // constructed against s_LocalTagMap. This gives the binding below a record to read and the
        // click handlers a record to write.
        if(!mg.IsNullOrWhiteSpace(field.m_Tag))
        {
          if (s_LocalTagMap.FindTag(field.m_Tag, false) == null)
          {
            new TagMapRecord("custom", field.m_Tag, "", s_LocalTagMap, false, null);
          }
        }
        string sGridColumn = " Grid.Column = \"" + ColumnIndex.ToString() + "\" ";
        ++ColumnIndex;

        // Dividers are written as a thin label with only colours and margin and no Grid.Column, so
        // they land in column 0.
        if(field.IsDivider())
        {
          AddXaml("<Label Height= \"5\" ");
          AddXaml(sColors + "  Margin=\"0,6,0,6\" /> ");
        }
        else if(field.IsLabel() || field.IsPicker() || field.IsCheckBox() || mg.m_bTouchMode)
        {
          AddXaml("<Label ");
          AddXaml(sGridColumn);
          AddXaml(sJustification);
          AddXaml(sBorder);
          if (field.IsCheckBox())
          {
            if(border == "1")
            {
              AddXaml(" Width=\"30\" ");
              AddXaml(" Height=\"25\" ");
              AddXaml(" Padding=\"0,-20,0,0\" ");
              AddXaml(" FontSize=\"20\" ");
              AddXaml(" VerticalAlignment=\"Center\" ");
            }
            AddXaml(" VerticalContentAlignment=\"Top\" ");
            AddXaml(" FontWeight=\"Bold\" ");
          }
          AddXaml(sColors + " >");
					// Untagged labels show their content text as a fixed value. Tagged labels get
					// their text from the tag record through the multi-value converter, with the
					// tag as parameter.
					if (mg.IsNullOrWhiteSpace(field.m_Tag))
					{
						AddXaml("<Label.Content>" + XamlText(field.m_Content) + "</Label.Content>");
					}
					else
					{
						AddXaml("<Label.Content>");
						AddXaml("<MultiBinding Converter=\"{StaticResource MultiPrilelixTableConverter}\" >");
						AddXaml("<Binding Path=\"m_Dummy\" />"); // Used to force refresh
						AddXaml("<Binding RelativeSource=\"{ RelativeSource Self}\" />");
						AddXaml("<Binding Path=\"m_DynamicXamlControl\" />");
						AddXaml("<MultiBinding.ConverterParameter >");
						AddXaml("<sys:String>" + XamlText(field.m_Tag) + "</sys:String>");
						AddXaml("</MultiBinding.ConverterParameter>");
						AddXaml("</MultiBinding>");
						AddXaml("</Label.Content>");
					}

          AddXaml("</Label>");
        }
        else if(field.IsText())
        {
          AddXaml("<TextBox ");
          AddXaml(sGridColumn);
          AddXaml(sJustification);
					AddXaml(sBorder);
					AddXaml(sColors + " >");
					AddXaml("<TextBox.Text>");
					AddXaml("<MultiBinding Converter=\"{StaticResource MultiPrilelixTableConverter}\" >");
					AddXaml("<Binding Path=\"m_Dummy\" Mode=\"OneWay\" />"); // Used to force refresh
					AddXaml("<Binding RelativeSource=\"{ RelativeSource Self}\" Mode=\"OneWay\" />");
					AddXaml("<Binding Path=\"m_DynamicXamlControl\" Mode=\"OneWay\" />");
					AddXaml("<MultiBinding.ConverterParameter >");
					AddXaml("<sys:String>" + XamlText(field.m_Tag) + "</sys:String>");
					AddXaml("</MultiBinding.ConverterParameter>");
					AddXaml("</MultiBinding>");
					AddXaml("</TextBox.Text>");
					AddXaml("</TextBox>");
        }
      }
      AddXaml("</Grid>");
    }
    /// <summary>
    /// Replaces the children of the control's top Grid with the parsed element, so the control's
    /// Content must be a Grid. Only XAML parse errors are caught and shown. Other exceptions reach
    /// the caller.
    /// </summary>
    public void LoadDynamicXaml(string dynamicXaml)
    {
      try
      {
        UIElement uiElement = System.Windows.Markup.XamlReader.Parse(dynamicXaml) as UIElement;
        if (uiElement != null)
        {
          var topGrid = (System.Windows.Controls.Grid)this.Content;
          topGrid.Children.Clear();
          topGrid.Children.Add(uiElement);
        }
      }
      catch (System.Windows.Markup.XamlParseException ex)
      {
        MessageBox.Show("Error parsing XAML: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
      }
    }

    /// <summary>
    /// Reads the definition one line per field. A line containing "Spacing:" sets the row spacing
    /// from the text after the 8-character marker, so "Spacing:4" gives 4. Any other line longer
    /// than 5 characters becomes a field, and shorter lines such as blank ones or a lone "\r" are
    /// skipped.
    /// </summary>
    public PrilelixTable ParseFieldDefData(string Data)
    {
      PrilelixTable prilelixTable = new PrilelixTable();
      string[] lines = Data.Split('\n');  // Get all the lines
      foreach (var parseLine in lines)
      {
        int spIndex = parseLine.IndexOf("Spacing:");
        if (spIndex >= 0)
          prilelixTable.RowSpacing = mg.IntTryParse(parseLine.Substring(spIndex + 8));
        else if (parseLine.Length > 5)
        {
          PrilelixTableDef prilelixTableDef = new PrilelixTableDef(parseLine);  
          prilelixTable.Add(prilelixTableDef);
        }
      }
      return prilelixTable;
    }
  }
  /// <summary>
  /// Returns the value of the tag record named by the converter parameter. It returns "" when the
  /// parameter is empty, the map is not set, or no record exists.
  /// </summary>
  public class PrilelixTableConverter : System.Windows.Data.IValueConverter
  {
    public static TagMapCollection s_LocalTagMap;
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      string s = parameter as string;
      if (s != "" && s_LocalTagMap != null)
      {
        TagMapRecord rec = s_LocalTagMap.FindTag(s, false);
        if (rec != null)
        {
          return rec.m_sValue;
        }
      }
      return "";
    }

    /// <summary>
    /// Writes the edited value back into the record named by the parameter and returns the value
    /// unchanged.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      string s = parameter as string;
      if (s != "")
      {
        TagMapRecord rec = s_LocalTagMap.FindTag(s, false);
        rec.m_sValue = value as string;
      }
      return value;
    }
  }
  /// <summary>
  /// Ignores the bound value and returns the brush named by the converter parameter. An empty
  /// parameter gives "" instead of a brush.
  /// </summary>
  public class PrilelixColorConverter : System.Windows.Data.IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      string inputColor = (string)parameter;
      if (inputColor != "")
      {
        return ColorValues.GetColorBrush(inputColor);
      }
      return "";
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return value;
    }
  }

  /// <summary>
  /// Describes one form field as nine pipe-separated values, read by FromString and written back in
  /// the same order by ToString.
  /// </summary>
  public class PrilelixTableDef
  {

    public DynamicXamlControl m_Parent;
    public bool m_bNewRow;
    public int m_Col;
    public int m_Row;

    public string m_NewRow
    {
      get
      {
        // For a divider this and the other DividerCheck getters return "", so editors show blanks
        // for settings a divider does not use.
        return DividerCheck(m_bNewRow ? Resources.YES : Resources.NO);
      }
    }
    public string _WidthUnit = "1.0";
    public string m_WidthUnit
    {
      get
      {
        return DividerCheck(_WidthUnit);
      }
      set
      {
        _WidthUnit = value;
      }
    }
    /// <summary>
    /// Parses the width through the m_WidthUnit getter, so a divider's width is parsed from "".
    /// </summary>
    public double m_dWidthUnit
    {
      get
      {
        return mg.DoubleTryParse(m_WidthUnit);
      }
    }
    public string m_BaseFieldType = "LABEL";
    public string _Tag = "";
    public string m_Tag
    {
      get
      {
        return DividerCheck(_Tag);
      }
      set
      {
        _Tag = value;
      }
    }

    /// <summary>
    /// FromString assigns this last. Content may contain commas but not '|', because a ninth '|'
    /// would give ten parts and the whole line would be ignored.
    /// </summary>
    public string _Content;   // Either plain text or Resource name
    public string m_Content
    {
      get
      {
        return DividerCheck(_Content);
      }
      set
      {
        _Content = value;
      }
    }

    public string _Border = "";
    public string m_Border
    {
      get
      {
        return DividerCheck(_Border);
      }
      set
      {
        _Border = value;
      }
    }
    public string _BgColor = "WHITE";
    public string _FgColor = "BLACK";
    public string _Justification = "Center";
    /// <summary>
    /// Alternates by row parity: an odd row such as 3 gives Beige, and an even row such as 2 gives
    /// LightCyan.
    /// </summary>
    public string m_RowBackground
    {
      get
      {
        if ((m_Row & 1) != 0)
          return "Beige";
        return "LightCyan";
      }
    }
    public bool IsLabel()
    {
      return m_BaseFieldType == "LABEL";
    }
    public bool IsPicker()
    {
       return m_BaseFieldType == "PICKER" || m_BaseFieldType == "COMBO";
    }
    public bool IsNumber()
    {
			return m_BaseFieldType == "NUMBER";
		}
    public bool IsCombo()
    {
      return m_BaseFieldType == "COMBO";
    }
    public bool IsCheckBox()
    {
      return m_BaseFieldType == "CHECKBOX";
    }
    public bool IsDivider()
    {
      return m_BaseFieldType == "DIVIDER";
    }
		public bool IsBlank()
		{
			return m_BaseFieldType == "BLANK";
		}
		public bool IsText()
    {
			return m_BaseFieldType == "TEXT" || m_BaseFieldType == "NUMBER";
    }
    protected string DividerCheck(string str)
    {
      if (IsDivider())
        return "";
      return str;
    }

    public PrilelixTableDef()
    {
      m_Content = Resources.NewField;
      m_Border = "0";
    }
    /// <summary>
    /// Parses a definition line. A line that does not split into exactly nine parts leaves the
    /// field initializers in place with null content.
    /// </summary>
    public PrilelixTableDef(string Src)
    {
      FromString(Src);
    }
    public void FromString(string str)
    {

      // Note we don't split by , because value text contains the "," splitter ...
      string[] Parts = str.Split('|');
      if (Parts.Length == 9)
      {
        int i = 0;  // Index
        m_bNewRow = Parts[i++] == "YES";
        m_WidthUnit = Parts[i++];
        m_BaseFieldType = Parts[i++];
        m_Tag = Parts[i++];
        m_Border = Parts[i++];
        _BgColor = Parts[i++];
        _FgColor = Parts[i++];
        _Justification = Parts[i++];
        m_Content = Parts[i++];
        // The defaults depend on the field type. An empty justification gives Right for labels and
        // Center otherwise. An empty border gives "0,0,0,1" for TEXT and NUMBER, which draws only
        // a bottom line, and "0" otherwise. An empty background gives TRANSPARENT for labels and
        // WHITE otherwise, and an empty foreground gives BLACK.
        if (mg.IsNullOrWhiteSpace(_Justification) && IsLabel())
        {
          _Justification = "Right";
        }

        if (mg.IsNullOrWhiteSpace(m_Border))
        {
          m_Border = IsText()?"0,0,0,1":"0";
        }

        if (mg.IsNullOrWhiteSpace(_BgColor))
        {
          _BgColor = IsLabel() ? "TRANSPARENT" : "WHITE";
        }

        if (mg.IsNullOrWhiteSpace(_FgColor))
        {
          _FgColor = "BLACK";
        }

        if (mg.IsNullOrWhiteSpace(_Justification))
        {
          _Justification = "Center";
        }

      }
    }
    /// <summary>
    /// Writes the getter values, so a divider round-trips with empty width, tag, border and
    /// content.
    /// </summary>
    public override String ToString()
    {
      return (m_bNewRow ? "YES":"NO") + "|" +
        m_WidthUnit + "|"+
        m_BaseFieldType + "|" +
        m_Tag + "|" +
        m_Border + "|" +
        _BgColor + "|" +
        _FgColor + "|" +
        _Justification + "|" +
        m_Content;
    }

    /// <summary>
    /// These are the labels that are shown in the editting combo boxes
    /// </summary>
    public string m_FieldType
    {
      // Shows the stored type code translated for the editor. The setter maps the translated text
      // back to the code through dxc.FieldTypeValues.
      get
      {
        return mg.Translate(m_BaseFieldType);
      }
      set
      {
        m_BaseFieldType = dxc.FieldTypeValues.Lookup(value);
      }
    }

    public string m_BgColor
    {
      get
      {
        return mg.Translate(_BgColor);
      }
      set
      {
        // Maps a translated colour name back to its table name. An unmatched name is stored as
        // "Black", which GetColorBrush also resolves to black because it is not a table name.
        _BgColor = ColorValues.Lookup(value);
      }
    }
    public string m_FgColor
    {
      get
      {
        return DividerCheck(mg.Translate(_FgColor));
      }
      set
      {
        _FgColor = ColorValues.Lookup(value);
      }
    }
    public string m_Justification
    {
      get
      {
        return DividerCheck(mg.Translate(_Justification));
      }
      set
      {
        _Justification = dxc.JustificationValues.Lookup(value);
      }
    }

  }

  /// <summary>
  /// Parses one "NAME = number" table entry into a name, its translation and a brush.
  /// </summary>
  public class ColorValue
  {
    public string ColorName { get; set; }
    public string TranslatedColor { get; set; }
    public System.Windows.Media.SolidColorBrush m_ColorBrush { get; set; }

    public ColorValue(string parseLine)
    {
      string[] parts = parseLine.Split('=');
      ColorName = parts[0].Trim();
      TranslatedColor = mg.Translate(ColorName);
      int colorInt = mg.IntTryParse(parts[1].Trim());
      byte red = (byte)((colorInt >> 16) & 0xFF);
      byte green = (byte)((colorInt >> 8) & 0xFF);
      byte blue = (byte)((colorInt) & 0xFF);
      // The lowest byte of the number becomes the brush's red channel and the highest becomes
      // blue, so 0x123456 gives red 0x56, green 0x34 and blue 0x12. The brush is always opaque.
      System.Windows.Media.Color color = System.Windows.Media.Color.FromArgb(255, blue, green, red);
      m_ColorBrush = new System.Windows.Media.SolidColorBrush(color);
    }
  }
  public static class ColorValues
  {
    /// <summary>
    /// Lists the translated names in table order, for filling colour pickers.
    /// </summary>
    public static List<string> TransList
    {
      get
      {
        return colorValues.Select(cv => cv.TranslatedColor).ToList();
      }
    }

    /// <summary>
    /// Returns the shared brush for an exact table name. An unknown name gets a new black brush.
    /// </summary>
    public static System.Windows.Media.SolidColorBrush GetColorBrush(string ColorName)
    {
      ColorValue colorValue = colorValues.FirstOrDefault(cv => cv.ColorName == ColorName);
      if (colorValue == null)
      {
        return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
      }
      return colorValue.m_ColorBrush;
    }
    public static string Lookup(string TransColor)
    {
      ColorValue colorValue = colorValues.FirstOrDefault(cv => cv.TranslatedColor == TransColor);
      if (colorValue != null)
        return colorValue.ColorName;
      return "Black";
    }

    /// <summary>
    /// Entry names are the stored field colour codes. TRANSPARENT has the value 0 and so gives an
    /// opaque black brush, which is why AddXamlRow writes that background specially.
    /// </summary>
    public static List<ColorValue> colorValues = new List<ColorValue>
    {
      new ColorValue("WHITE    = 16777215"),
      new ColorValue("BLACK    = 0"),
      new ColorValue("RED      = 255"),
      new ColorValue("LTRED    = 6053119"),
      new ColorValue("CORAL    = 8388863"),
      new ColorValue("MAROON   = 128"),
      new ColorValue("OLIVE    = 32896"),
      new ColorValue("TEAL     = 8421376"),
      new ColorValue("GREEN    = 32768"),
      new ColorValue("SEAGREEN = 8453888"),
      new ColorValue("LIME     = 65280"),
      new ColorValue("LTGREEN  = 65408"),
      new ColorValue("BLUE     = 16711680"),
      new ColorValue("MIDNIGHT = 8388608"),
      new ColorValue("SKY      = 16744448"),
      new ColorValue("PURPLE   = 8388736"),
      new ColorValue("VIOLET   = 16711808"),
      new ColorValue("BEIGE    = 33023"),
      new ColorValue("CYAN     = 16776960"),
      new ColorValue("MAGENTA  = 16711935"),
      new ColorValue("YELLOW   = 65535"),
      new ColorValue("GRAY10   = 15132390"),
      new ColorValue("GRAY20   = 13487565"),
      new ColorValue("GRAY30   = 11776947"),
      new ColorValue("GRAY40   = 10000536"),
      new ColorValue("GRAY50   = 8421504"),
      new ColorValue("GRAY60   = 6710886"),
      new ColorValue("GRAY70   = 5000268"),
      new ColorValue("GRAY80   = 3355443"),
      new ColorValue("GRAY90   = 1644825"),
      new ColorValue("ORANGE   = 26367"),
      new ColorValue("BROWN    = 13209"),
      new ColorValue("TRANSPARENT    = 0"),
    };
  }

  /// <summary>
  /// Pairs an untranslated string with its translation through mg.Translate, taken once at
  /// construction.
  /// </summary>
  public class ReverseTrans
  {
    public string m_NoTrans;
    public string m_Trans;

    public ReverseTrans(string NoTrans)
    {
      m_NoTrans = NoTrans;
      m_Trans = mg.Translate(NoTrans);
    }
  }
}
