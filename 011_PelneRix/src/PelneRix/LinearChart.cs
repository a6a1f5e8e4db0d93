/*
 * A simple x/y line chart for forms. Each trace has a name, a colour and its points; the chart
 * scales all traces together to fill its area. VbName, when set in the form, is the name under
 * which the chart is given to the form's script (as a VbChart) once it is loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace PelneRix
{
    public class LinearChart : FrameworkElement
    {
        protected class Trace
        {
            public Color m_Color = Colors.Blue;
            public List<Point> m_Points = new List<Point>();
        }

        protected Dictionary<string, Trace> m_Traces = new Dictionary<string, Trace>();

        public string VbName { get; set; } = "";

        public LinearChart()
        {
            Loaded += (s, e) => mg.vbScript?.AddChart(this);
        }

        // Cmds: "Name[,Color]"; starts the trace empty.
        public void NewTrace(string Cmds)
        {
            string[] parts = Cmds.Split(',');
            Trace trace = new Trace();
            if (parts.Length > 1 && !string.IsNullOrWhiteSpace(parts[1]))
                trace.m_Color = mg.ColorFromString(parts[1].Trim());
            m_Traces[parts[0].Trim()] = trace;
            InvalidateVisual();
        }

        public void AddToTrace(string Name, double X, double Y, Color color)
        {
            if (!m_Traces.TryGetValue(Name, out Trace trace))
                m_Traces[Name] = trace = new Trace();
            trace.m_Color = color;
            trace.m_Points.Add(new Point(X, Y));
            InvalidateVisual();
        }

        public void ClearTrace(string Name)
        {
            if (m_Traces.TryGetValue(Name, out Trace trace))
                trace.m_Points.Clear();
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            dc.DrawRectangle(Brushes.White, new Pen(Brushes.Gray, 1), new Rect(RenderSize));
            List<Point> all = m_Traces.Values.SelectMany(t => t.m_Points).ToList();
            if (all.Count == 0)
                return;
            double minX = all.Min(p => p.X), maxX = all.Max(p => p.X);
            double minY = all.Min(p => p.Y), maxY = all.Max(p => p.Y);
            double dx = maxX > minX ? maxX - minX : 1, dy = maxY > minY ? maxY - minY : 1;
            foreach (Trace trace in m_Traces.Values.Where(t => t.m_Points.Count > 1))
            {
                Pen pen = new Pen(new SolidColorBrush(trace.m_Color), 1);
                for (int i = 1; i < trace.m_Points.Count; i++)
                {
                    Point a = trace.m_Points[i - 1], b = trace.m_Points[i];
                    dc.DrawLine(pen, new Point((a.X - minX) / dx * ActualWidth, ActualHeight - (a.Y - minY) / dy * ActualHeight),
                        new Point((b.X - minX) / dx * ActualWidth, ActualHeight - (b.Y - minY) / dy * ActualHeight));
                }
            }
        }
    }
}
