/*
 * Holds a named table of rows, where each row stores its cells as TagValue objects looked up by
 * tag. FormTable owns an observable list of TableRow objects and keeps each row's RowNdx equal to
 * its position through Renumber. It exposes getters and setters that take a row index and a tag.
 * When AutoHeader is on, row 0 is a header, so those accessors shift the caller's index by one and
 * NumDataRows leaves that row out. GetCsv writes a line naming the table and its row count, then
 * one comma-separated line per row.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace PelneRix
{
    public class TableRow
    {
        /// <summary>
        /// Owning table. IsHeader reads AutoHeader through it, and TagValue.ValueStr uses it to
        /// number rows.
        /// </summary>
        public FormTable Parent;
        /// <summary>
        /// Position of this row in Parent.TableRows, kept current by FormTable.Renumber. It is 0
        /// for the header row when AutoHeader is set.
        /// </summary>
        public int RowNdx;

        public TableRow ThisRecord
        {
            get
            {
                return this;
            }
        }

        public bool IsHeader
        {
            get
            {
                return Parent.IsHeader(this);
            }
        }

        /// <summary>
        /// Looks up the tag in TagValues once that list has any entries. Until then it falls back
        /// to DataLoadTagValues, the list that Set fills while TagValues is empty. GetStr and Get
        /// treat a null result as a missing tag.
        /// </summary>
        public TagValue GetTagValue(string tag)
        {
            if (TagValues.Count() == 0)
            {
                return TagValueConverter.GetTagValue(tag, DataLoadTagValues);
            }
            else
            {
                return TagValueConverter.GetTagValue(tag, TagValues);
            }
        }

        public string GetStr(string tag)
        {
            TagValue tv = GetTagValue(tag);
            if (tv != null)
            {
                return tv.Value;
            }
            return "";
        }

        public double Get(string tag)
        {
            TagValue tv = GetTagValue(tag);
            if (tv != null)
            {
                return tv.dValue;
            }
            return 0;
        }

        /// <summary>
        /// Stores the number as its ToString text, so it is held as a string and parsed again on
        /// Get. For example, Set("x", 2.5) stores "2.5" and Get("x") returns 2.5.
        /// </summary>
        public void Set(string tag, double Value)
        {
            Set(tag, Value.ToString());
        }

        /// <summary>
        /// While TagValues is empty, the tag is created in DataLoadTagValues if absent, so values
        /// can be stored before the row's bound entries exist. Once TagValues has entries, only an
        /// existing tag is updated and an unknown tag is ignored.
        /// </summary>
        public void Set(string tag, string Value)
        {
            if (TagValues.Count() == 0)
            {
                TagValue tv = TagValueConverter.GetTagValue(tag, this.DataLoadTagValues);
                if (tv == null)
                {
                    tv = new TagValue(tag, Value);
                    DataLoadTagValues.Add(tv);
                }
                tv.Value = Value;
            }
            else
            {
                TagValue tv = TagValueConverter.GetTagValue(tag, TagValues);
                if (tv != null)
                {
                    tv.Value = Value;
                }
            }
        }

        /// <summary>
        /// Resets every non-setting entry in TagValues to its default through TagValue.Clear.
        /// DataLoadTagValues is left untouched.
        /// </summary>
        public void Clear()
        {
            foreach (TagValue value in TagValues)
            {
                if (!value.IsSetting)
                {
                    value.Clear();
                }
            }
        }

        /// <summary>
        /// Staging list that Get and Set use only while TagValues is empty.
        /// </summary>
        public List<TagValue> DataLoadTagValues = new List<TagValue>();
        /// <summary>
        /// Entries for the row's bound cells. Once this list is non-empty, it replaces
        /// DataLoadTagValues for all lookups.
        /// </summary>
        public List<TagValue> TagValues = new List<TagValue>();

        public TableRow(FormTable parent)
        {
            Parent = parent;
        }

        /// <summary>
        /// Joins the ValueStr of each entry that is not a live read with commas, in list order, and
        /// ends with a newline. For example, entries "a" and "b" plus one live-read entry give
        /// "a,b\n".
        /// </summary>
        public string GetCsv()
        {
            string line = "";
            string delim = "";
            foreach (TagValue tv in TagValues)
            {
                if (!tv.IsLiveRead)
                {
                    line += delim + tv.ValueStr;
                    delim = ",";
                }
            }
            return line + "\n";
        }

        /// <summary>
        /// Appends without checking whether the tag already exists.
        /// </summary>
        public void AddTv(string tag, string value)
        {
            TagValue tv = new TagValue(tag, value);
            TagValues.Add(tv);
        }
        public void AddTv(string tag, double value)
        {
            TagValue tv = new TagValue(tag, value);
            TagValues.Add(tv);
        }
    }

    public class FormTable
    {
        public string Name = "";
        public ObservableCollection<TableRow> TableRows = new ObservableCollection<TableRow>();
        /// <summary>
        /// When true, row 0 is a header: the index-based accessors add one to the caller's index,
        /// and NumDataRows subtracts one.
        /// </summary>
        public bool AutoHeader = false;
        public bool AutoNewRow = false;

        /// <summary>
        /// Form Table - a table on a Dalleno Printer Form
        /// </summary>
        /// <param name="name">The name used within VbScript to access this table.</param>
        public FormTable(string name)
        {
            this.Name = name;
            mg.vbScript.AddTable(this); // so it can be accessed by from the VB scripting
        }

        /// <summary>
        /// Appends a row and renumbers, so the new row's RowNdx matches its position.
        /// </summary>
        public void Add()
        {
            TableRows.Add(new TableRow(this));
            Renumber();
        }

        /// <summary>
        /// Appends blank rows or removes rows from the end until Count equals Size, then renumbers.
        /// For example, 5 rows with Size 3 removes rows 4 and 3 and keeps rows 0–2 with their
        /// values.
        /// </summary>
        public void SetSize(int Size)
        {
            // add rows
            while (TableRows.Count() < Size)
            {
                TableRows.Add(new TableRow(this));
            }
            // remove rows
            while (TableRows.Count() > Size)
            {
                TableRows.RemoveAt(TableRows.Count() - 1);
            }
            Renumber();
        }

        /// <summary>
        /// Gives the row count minus the header row when AutoHeader is set.
        /// </summary>
        public int NumDataRows()
        {
            if (AutoHeader)
            {
                return TableRows.Count() - 1;
            }
            else
            {
                return TableRows.Count();
            }
        }

        /// <summary>
        /// Clears each row. Setting entries keep their values.
        /// </summary>
        public void Clear()
        {
            foreach( TableRow row in TableRows )
            {
                row.Clear();
            }
        }

        /// <summary>
        /// Ndx is a data-row index, so with AutoHeader, 0 maps to TableRows[1]. An out-of-range
        /// index, or any exception from the row, is swallowed and gives an empty string.
        /// </summary>
        public string GetStr(int Ndx, string tag)
        {
            AdjNdx(ref Ndx);
            string retStr = "";
            try
            {
                retStr = this.TableRows[Ndx].GetStr(tag);
            }
            catch
            {

            }
            return retStr;
        }

        /// <summary>
        /// Turns a data-row index into a TableRows index by skipping the header row when AutoHeader
        /// is set.
        /// </summary>
        protected void AdjNdx(ref int Ndx)
        {
            if (this.AutoHeader)
            {
                Ndx++;
            }
        }

        /// <summary>
        /// Uses the same index mapping as GetStr. Any failure gives 0.
        /// </summary>
        public double Get(int Ndx, string tag)
        {
            AdjNdx(ref Ndx);
            double retVal = 0;
            try
            {
                retVal = this.TableRows[Ndx].Get(tag);
            }
            catch
            {

            }
            return retVal;
        }

        /// <summary>
        /// Any failure, including an out-of-range index, is swallowed and nothing is written.
        /// </summary>
        public void Set(int Ndx, string tag, double Value)
        {
            AdjNdx(ref Ndx);
            try
            {
                this.TableRows[Ndx].Set(tag, Value);
            }
            catch
            {

            }
        }

        public void Set(int Ndx, string tag, string Value)
        {
            AdjNdx(ref Ndx);
            try
            {
                this.TableRows[Ndx].Set(tag, Value);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Must run after rows are added or removed, because IsHeader and the row numbers in
        /// TagValue.ValueStr rely on RowNdx.
        /// </summary>
        public void Renumber()
        {
            for (int i = 0; i < TableRows.Count(); i++)
            {
                TableRows[i].RowNdx = i;
            }
        }

        /// <summary>
        /// Only row 0 counts as the header, and only when AutoHeader is on.
        /// </summary>
        public bool IsHeader(TableRow item)
        {
            bool bRetVal = false;
            if (this.AutoHeader && (item.RowNdx == 0))
            {
                bRetVal = true;
            }
            return bRetVal;
        }

        /// <summary>
        /// Gives an empty string for an empty table. Otherwise it writes a line with mg.TableKey,
        /// Name and the full row count, header row included, followed by each row's CSV line.
        /// </summary>
        public string GetCsv(int TableNum)
        {
            string csv = "";
            if (TableRows.Count() > 0)
            {
                csv += mg.TableKey + "," + this.Name + "," + TableRows.Count().ToString() + "\r\n";
                foreach (TableRow row in TableRows)
                {
                    csv += row.GetCsv();
                }
            }
            return csv;
        }
    }
}
