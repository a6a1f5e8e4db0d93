using System;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;

namespace PelneRix
{
    [ComVisible(true)]
    public class VbTable
    {
        FormTable _table;

        public VbTable(FormTable table)
        {
            _table = table;
        }

        public double Get(int Ndx, string tag)
        {
            // In VBA we use 1-based, C# uses zero based
            if (Ndx > 0)
                return _table.Get(Ndx - 1, tag);
            else
                return 0;
        }

        public String GetStr(int Ndx, string tag)
        {
            // In VBA we use 1-based, C# uses zero based
            if (Ndx > 0)
                return _table.GetStr(Ndx - 1, tag);
            else
                return "";
        }

        public void Set(int Ndx, string tag, double value)
        {
            // In VBA we use 1-based, C# uses zero based
            if (Ndx > 0)
                _table.Set(Ndx - 1, tag, value);
        }

        public void Set(int Ndx, string tag, string value)
        {
            // In VBA we use 1-based, C# uses zero based
            if (Ndx > 0)
                _table.Set(Ndx - 1, tag, value);
        }
    }
}
