/*
 * Turns a ListBox into the row collection of a FormTable, which the binding then uses as items.
 * The tag is lowercased and split on ';'. The first segment, prefixed with any sub-form prefix,
 * names the table, which is found in mg.ValueModel or else created and registered there. Later
 * segments are options that set flags and append rows, in the order they appear. The result is
 * null only when the value is null.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace PelneRix
{
    public class TableConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ObservableCollection<TableRow> MainTableRow = null;
            if (value != null)
            {
                ListBox control = (ListBox)value;
                // Lowercasing makes table names and option keywords case-insensitive, and names
                // are stored lowercase.
                string[] att = control.Tag.ToString().ToLower().Split(';');

                FormTable Table = null;
                // Split always returns at least one element, so this branch always runs for a
                // non-null tag.
                if (att.Count() > 0)
                {
                    string TableName = att[0];
                    string prefix = TagValueConverter.GetSubformPrefix((Control)control);
                    if (prefix != "")
                    {
                        TableName = prefix + TableName;
                    }
                    Table = mg.ValueModel.GetTable(TableName);
                    bool created = Table == null;
                    if (Table == null)
                    {
                        Table = new FormTable(TableName);
                        mg.ValueModel.Tables.Add(Table);
                    }
                    MainTableRow = Table.TableRows;
                    // For example, "Results;autoheader;numrows 5" selects table "results", adds a
                    // header row and then five rows, for six rows in all. Putting numrows before
                    // autoheader would place the header row last.
                    for (int i = 1; i < att.Count(); i++)
                    {
                        string[] param = att[i].Split(' ');
                        if (param.Count() > 0)
                        {
                            string Param = param[0];
                            if (Param == "autoheader")
                            {
                                Table.AutoHeader = true;
                                // The header row is added at the moment the option is read, so its
                                // position depends on option order.
                                if (created)
                                {
                                    Table.Add();
                                }
                            }
                            if (Param == "autonewrow")
                            {
                                Table.AutoNewRow = true;
                            }
                            if (Param == "numrows" && param.Count() > 1)
                            {
                                int numrows = 0;
                                // A value that does not parse leaves numrows at 0, and zero or
                                // negative counts add no rows.
                                int.TryParse(param[1], out numrows);
                                for (int iRow = 0; created && iRow < numrows; iRow++)
                                {
                                    Table.Add();
                                }
                            }
                        }
                    }
                }
            }
            return MainTableRow;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
