/*
 * The data behind a WaveformChart. m_Samples holds the whole recording (time, current). When it has
 * more samples than m_MaxSamples it is shown in peak mode: each stretch of samples is drawn as its
 * lowest and highest value, which keeps the peaks; TogglePeakSample and ShowMaxSamples switch to
 * every sample. Zooming sets the time axis to m_MinTime..m_MaxTime. The two cursors and the zoom
 * rectangle being dragged are drawn as lines through Series2, Series3 and Series4.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace PelneRix
{
    public class WaveChartModel
    {
        protected WaveformChart m_Chart;
        protected List<ISample> m_AllSamples = new List<ISample>();
        protected List<ISample> m_PeakSamples = new List<ISample>();
        protected bool m_bPeakMode;
        public int m_MaxSamples = 2000;
        public bool m_bFullScreen { get; set; }
        public double m_MinTime;
        public double m_MaxTime;
        public double m_ZoomRectStart;
        public List<ISample> m_ZoomRectPoints = new List<ISample>();
        public double m_Cursor1 = double.NaN;
        public double m_Cursor2 = double.NaN;

        public WaveChartModel(WaveformChart chart)
        {
            m_Chart = chart;
        }

        // What the series shows: the peaks, or every sample.
        public List<ISample> m_Samples
        {
            get { return m_bPeakMode ? m_PeakSamples : m_AllSamples; }
            set
            {
                m_AllSamples = value ?? new List<ISample>();
                PeakVsSampleCheck();
                Zoom100();
            }
        }

        public Visibility FullScreenVis => m_Chart.FullScreenVis;
        public Visibility ReduceScreenVis => m_Chart.ReduceScreenVis;

        public void PeakVsSampleCheck(int count = -1)
        {
            if (count > 0)
                m_MaxSamples = count;
            m_bPeakMode = m_AllSamples.Count > m_MaxSamples;
            if (m_bPeakMode)
                MakePeaks();
        }

        public void ShowMaxSamples()
        {
            m_bPeakMode = false;
        }

        public void TogglePeakSample()
        {
            m_bPeakMode = !m_bPeakMode;
            if (m_bPeakMode)
                MakePeaks();
        }

        protected void MakePeaks()
        {
            m_PeakSamples = new List<ISample>();
            int bucket = Math.Max(1, (int)Math.Ceiling(m_AllSamples.Count * 2.0 / m_MaxSamples));
            for (int i = 0; i < m_AllSamples.Count; i += bucket)
            {
                var part = m_AllSamples.Skip(i).Take(bucket).ToList();
                ISample lo = part.OrderBy(s => s.Current).First(), hi = part.OrderBy(s => s.Current).Last();
                m_PeakSamples.AddRange(lo.Time <= hi.Time ? new[] { lo, hi }.Distinct() : new[] { hi, lo });
            }
        }

        public void Clear()
        {
            m_AllSamples = new List<ISample>();
            m_PeakSamples = new List<ISample>();
            m_Cursor1 = m_Cursor2 = double.NaN;
            m_ZoomRectPoints.Clear();
            Zoom100();
        }

        public void ZoomTime(double Min, double Max)
        {
            m_MinTime = Math.Min(Min, Max);
            m_MaxTime = Math.Max(Min, Max);
            m_Chart.TimeAxis.Minimum = m_MinTime;
            m_Chart.TimeAxis.Maximum = m_MaxTime;
            m_Chart.ChartView.InvalidateArrange();
        }

        public void Zoom100()
        {
            if (m_AllSamples.Count == 0)
                ZoomTime(0, 1);
            else
                ZoomTime(m_AllSamples.First().Time, m_AllSamples.Last().Time);
        }

        // Zooms to the time between the two cursors.
        public void ZoomCursor()
        {
            if (!double.IsNaN(m_Cursor1) && !double.IsNaN(m_Cursor2) && m_Cursor1 != m_Cursor2)
                ZoomTime(m_Cursor1, m_Cursor2);
        }

        public void SetCursor1(double Time)
        {
            m_Cursor1 = Time;
            m_Chart.Series2.ItemsSource = VerticalLine(Time);
        }

        public void SetCursor2(double Time)
        {
            m_Cursor2 = Time;
            m_Chart.Series3.ItemsSource = VerticalLine(Time);
        }

        // The zoom rectangle being dragged from m_ZoomRectStart to Time.
        public void SetRect(double Time)
        {
            m_ZoomRectPoints.Clear();
            m_ZoomRectPoints.AddRange(VerticalLine(m_ZoomRectStart));
            m_ZoomRectPoints.AddRange(VerticalLine(Time).AsEnumerable().Reverse());
            m_ZoomRectPoints.Add(m_ZoomRectPoints[0]);
            m_Chart.Series4.ItemsSource = null;
            m_Chart.Series4.ItemsSource = m_ZoomRectPoints;
        }

        protected List<ISample> VerticalLine(double Time)
        {
            double min = m_AllSamples.Count == 0 ? 0 : m_AllSamples.Min(s => s.Current);
            double max = m_AllSamples.Count == 0 ? 1 : m_AllSamples.Max(s => s.Current);
            return new List<ISample> { new ISample { Time = Time, Current = min }, new ISample { Time = Time, Current = max } };
        }
    }
}
