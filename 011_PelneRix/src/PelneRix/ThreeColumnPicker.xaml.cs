/*
 * Lets the user pick one record from a grid sorted by column 1, then 2, then 3. A column-1 filter,
 * a column-2 filter and a typed search narrow the list in that order. OnSelect on a row sets
 * m_Selection and closes with DialogResult true. With m_bAllowRightClick, a right-click offers
 * rename, duplicate or delete through caller callbacks that return the new full list. Every change
 * ends in Refresh, which rebinds the grid to m_DisplayRecords.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PelneRix
{
  /// <summary>
  /// Interaction logic for ThreeColumnPicker.xaml
  /// </summary>
  public partial class ThreeColumnPicker : Window
  {
    public string m_Header1 { get; set; } = "Header One";
    public string m_Header2 { get; set; } = "Header Two";
    public string m_Header3 { get; set; } = "Header Three";

    public string m_SearchText { get; set; } = "";
    /// <summary>
    /// m_Records is the full sorted list. m_DisplayRecords is what the grid shows and may be the
    /// same list object when no filter applies.
    /// </summary>
    public List<ThreeColumnPickerRecord> m_Records;
    public ThreeColumnPickerRecord m_Selection;
    public List<ThreeColumnPickerRecord> m_DisplayRecords;
    public bool m_bAllowRightClick = false;

    /// <summary>
    /// Each callback gets the chosen record and returns the replacement full list. A missing
    /// callback or an empty list leaves the grid unchanged.
    /// </summary>
    public Func<ThreeColumnPickerRecord, List<ThreeColumnPickerRecord>> CurveRenameCallback;
    public Func<ThreeColumnPickerRecord, List<ThreeColumnPickerRecord>> CurveDeletionCallback;
    public Func<ThreeColumnPickerRecord, List<ThreeColumnPickerRecord>> CurveDuplicationCallback;

    public ThreeColumnPicker(List<ThreeColumnPickerRecord> InRecords, Window parentWindow = null)
    {
      // Strings are compared with the default comparer. Sorting and Owner are set before
      // InitializeComponent, and Refresh must follow it because it uses dataGrid.
      m_Records = InRecords.OrderBy(x => x.m_Col1).ThenBy(x => x.m_Col2).ThenBy(x => x.m_Col3).ToList();
      m_DisplayRecords = m_Records;

      //set parent window
      if (parentWindow != null)
      {
        Owner = parentWindow;
      }
      else
      {
        Owner = System.Windows.Application.Current.MainWindow;
      }

      InitializeComponent();
      Refresh();
    }

    public void Refresh()
    {
      this.DataContext = null;//this nulls the base binding context, in order to re-bind the data we must set it back to null!
      // Clearing ItemsSource first makes the grid reload even when m_DisplayRecords is the same
      // list object as before.
      dataGrid.ItemsSource = null;
      this.DataContext = this;
      dataGrid.ItemsSource = m_DisplayRecords;
    }

    /// <summary>
    /// The filters and search text keep their values, but the grid shows the full new list until
    /// UpdateSearchResults next runs.
    /// </summary>
    private void RefreshRecords(List<ThreeColumnPickerRecord> InRecords)
    {
      m_Records = InRecords.OrderBy(x => x.m_Col1).ThenBy(x => x.m_Col2).ThenBy(x => x.m_Col3).ToList();
      m_DisplayRecords = m_Records;
      Refresh();
    }
    /// <summary>
    /// After mg.AlphaEntryBoxMouseDown returns, the search runs again on whatever SearchBox then
    /// holds.
    /// </summary>
    public void AlphaEntryBoxMouseDown(object sender, RoutedEventArgs e)
    {
      mg.AlphaEntryBoxMouseDown(sender, e);
      UpdateSearchResults();
    }

    private void OnSearch(object sender, RoutedEventArgs e)
    {
      UpdateSearchResults();      
    }

    /// <summary>
    /// Every size doubles when m_bLargeFont is set, and it starts true. Refresh resets DataContext
    /// so bindings to these properties are read again.
    /// </summary>
    public int m_FontSize { get { if (!m_bLargeFont) return 15; else return 30;} }
    public int m_RowHeight { get { if (!m_bLargeFont) return 30; else return 60; } }
    public int m_ScrollBarWidth { get { if (!m_bLargeFont) return 25; else return 50; } }
    public string m_CellMargin { get { if (!m_bLargeFont) return "0,2,0,0"; else return "0,8,0,0"; } }
    public bool m_bLargeFont = true;
    private string m_Col1_Filter = "";
    private string m_Col2_Filter = "";

    /// <summary>
    /// Handles only keys whose converted name is one character (letters), plus minus and space;
    /// others are not marked handled. Example: Key.A gives "A", lowered to "a" unless Shift is the
    /// only modifier; Key.Space gives "Space", replaced by " ". Backspace on an empty box changes
    /// nothing but is still handled.
    /// </summary>
    private void SearchBox_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      Key key = e.Key;
      KeyConverter converter = new KeyConverter();
      string keyChar = converter.ConvertToString(e.Key);
      if (Keyboard.Modifiers != ModifierKeys.Shift)
      {
        keyChar = keyChar.ToLower();
      }
      if (e.Key == Key.OemMinus)
      {
        keyChar = "-";
      }
      if (e.Key == Key.Space)
      {
        keyChar = " ";
      }
      if (keyChar.Length == 1)
      {
        m_SearchText = SearchBox.Text + keyChar;
        SearchBox.Text = m_SearchText;
        e.Handled = true;
      }
      if (e.Key == Key.Back)
      {
        int len = SearchBox.Text.Length - 1;
        if (len >= 0)
        {
          m_SearchText = SearchBox.Text.Substring(0, len);
          SearchBox.Text = m_SearchText;
        }
        e.Handled = true;
      }
      UpdateSearchResults();
    }

    /// <summary>
    /// The lowered search text is matched with case-sensitive Contains against m_Combined, so
    /// m_Combined must be lower case to match. An empty search skips this step. The caret is moved
    /// to the end because the text was set in code.
    /// </summary>
    private void UpdateSearchResults()
    {
      //handle headers
      m_DisplayRecords = m_Records;
      if (m_Col1_Filter != "")
      {
        m_DisplayRecords = m_DisplayRecords.Where(obj => obj.m_Col1 == m_Col1_Filter).ToList();
      }
      if (m_Col2_Filter != "")
      {
        m_DisplayRecords = m_DisplayRecords.Where(obj => obj.m_Col2 == m_Col2_Filter).ToList();
      }
      string searchText = SearchBox.Text.ToLower();
      if (SearchBox.Text != "")
      {
        m_DisplayRecords = m_DisplayRecords.Where(obj => obj.m_Combined.Contains(searchText)).ToList();
      }
      //bind results to data grid
      Refresh();
      //update caret position in search.
      SearchBox.CaretIndex = SearchBox.Text.Length;
    }

    /// <summary>
    /// Values come from all records, not the filtered view, with NoFilter first. Choosing clears
    /// the column-2 filter, since its old value may not occur under the new column 1.
    /// </summary>
    private void FilterCol1_Click(object sender, RoutedEventArgs e)
    {
      List<string> RecTypePickerRecords = m_Records.Select(obj => obj.m_Col1).Distinct().ToList();
      RecTypePickerRecords.Insert(0, PelneRix.Properties.Resources.NoFilter);
      Picker picker = new Picker(RecTypePickerRecords, 200);
      bool? result = picker.ShowDialog();
      if (result == true)
      {
        if (picker.RetValStr == PelneRix.Properties.Resources.NoFilter)
        {
          m_Col1_Filter = "";
        }
        else
        {
          m_Col1_Filter = picker.RetValStr;
        }
        m_Col2_Filter = "";
        UpdateSearchResults();
      }
    }

    /// <summary>
    /// The choices are limited to records that pass the current column-1 filter.
    /// </summary>
    private void FilterCol2_Click(object sender, RoutedEventArgs e)
    {
      List<ThreeColumnPickerRecord> records = m_Records;
      if (m_Col1_Filter != "")
      {
        records = records.Where(obj => obj.m_Col1 == m_Col1_Filter).ToList();
      }
      List<string> RecSubTypePickerRecords = records.Select(obj => obj.m_Col2).Distinct().ToList();
      RecSubTypePickerRecords.Insert(0, PelneRix.Properties.Resources.NoFilter);

      Picker picker = new Picker(RecSubTypePickerRecords, 450);
      bool? result = picker.ShowDialog();
      if (result == true)
      {
        if (picker.RetValStr == PelneRix.Properties.Resources.NoFilter)
        {
          m_Col2_Filter = "";
        }
        else
        {
          m_Col2_Filter = picker.RetValStr;
        }
        UpdateSearchResults();
      }
    }

    /// <summary>
    /// The column filters remain; UpdateSearchResults applies them again to the full list.
    /// </summary>
    private void ClearSearch_Click(object sender, RoutedEventArgs e)
    {
      m_SearchText = "";
      SearchBox.Text = m_SearchText;
      m_DisplayRecords = m_Records;
      UpdateSearchResults();
    }

    private void Exit_Click(object sender, RoutedEventArgs e)
    {
      DialogResult = false;
      Close();
    }


    /// <summary>
    /// Setting DialogResult needs the window to have been opened with ShowDialog.
    /// </summary>
    private void OnSelect(object sender, MouseButtonEventArgs e)
    {
      if (sender is DataGridRow row)
      {
        m_Selection = row.DataContext as ThreeColumnPickerRecord;
        DialogResult = true;
        Close();
      }
    }

    /// <summary>
    /// m_Selection is set even when the action picker is then cancelled.
    /// </summary>
    private void OnRightClick(object sender, MouseButtonEventArgs e)
    {
      if (sender is DataGridRow row && m_bAllowRightClick)
      {
        m_Selection = row.DataContext as ThreeColumnPickerRecord;
        Picker picker = new Picker(new List<string> { Properties.Resources.RenameCurve, Properties.Resources.DuplicateCurve, Properties.Resources.DeleteCurve }, 200);
        bool? result = picker.ShowDialog();
        if (result == true)
        {
          if (picker.RetValStr == Properties.Resources.RenameCurve)
          {
            var records = CurveRenameCallback?.Invoke(m_Selection) ?? new List<ThreeColumnPickerRecord>();
            if (records.Count > 0)
              RefreshRecords(records);
          }
          else if (picker.RetValStr == Properties.Resources.DuplicateCurve)
          {
            var records = CurveDuplicationCallback?.Invoke(m_Selection) ?? new List<ThreeColumnPickerRecord>();
            if (records.Count > 0)
              RefreshRecords(records);
          } 
          else if (picker.RetValStr == Properties.Resources.DeleteCurve)
          {
            var records = CurveDeletionCallback?.Invoke(m_Selection) ?? new List<ThreeColumnPickerRecord>();
            if (records.Count > 0)
              RefreshRecords(records);
          }
        }
      }
    }

    public void DuplicateCurve(ThreeColumnPicker SelectedCurve)
    {
      
    }


    /// <summary>
    /// Only the sizes change; Refresh rebinds the same m_DisplayRecords with its filters.
    /// </summary>
    private void Font_Click(object sender, RoutedEventArgs e)
    {
      //toggle large font;
      m_bLargeFont = m_bLargeFont ? false : true; //toggle boolean
      Refresh();
    }
  }

  /// <summary>
  /// One grid row. m_Combined is the search target, and m_Obj carries a caller object that is not
  /// read here.
  /// </summary>
  public class ThreeColumnPickerRecord
  {
    public string m_Col1 { get; set; }
    public string m_Col2 { get; set; }
    public string m_Col3 { get; set; }

    public string m_Extra { get; set; }

    public int m_Ndx;
    /// <summary>
    /// Rows alternate by parity: m_Ndx 3 gives Beige and 4 gives LightGray.
    /// </summary>
    public string m_BgColor { get { if (((m_Ndx) & 0x1) == 1) return "Beige"; else return "LightGray"; } }
    public string m_FontSize { get; set; } = "20";
    public string m_FgColor { get; set; } = "Maroon";
    public string m_Combined = "";
    public object m_Obj;
  }
}
