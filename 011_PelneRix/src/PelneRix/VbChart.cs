/*
 * Wraps a LinearChart for COM callers. Trace calls are forwarded unchanged, except that AddToTrace
 * first converts its colour string with mg.ColorFromString.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Runtime.InteropServices;

namespace PelneRix
{
    [ComVisible(true)]
    public class VbChart
    {
        /// <summary>
        /// Set only by the constructor; if it is null, every method throws.
        /// </summary>
        LinearChart _chart;

        public VbChart(LinearChart chart)
        {
            _chart = chart;
        }

        public void AddToTrace(string Name, double X, double Y, string Color)
        {
            _chart.AddToTrace(Name, X, Y, mg.ColorFromString(Color));
        }

        public void NewTrace(string Cmds)
        {
            _chart.NewTrace(Cmds);
        }

        public void ClearTrace(string Name)
        {
            _chart.ClearTrace(Name);
        }
    }
}
