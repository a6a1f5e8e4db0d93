/*
 * Displays sampled current-versus-time data and lets the user zoom, pan, toggle the peak/sample
 * view and place two cursors. m_Data, a WaveChartModel, holds the samples, the time window and the
 * cursor state. The handlers turn mouse X positions into times with MouseToTime and pass them to
 * model methods such as ZoomTime, SetCursor1 and SetRect. m_Mode decides what mouse events mean:
 * toolbar buttons arm a cursor or point-zoom mode, and a press in normal mode starts a rectangle
 * zoom. Most actions end with Refresh, which rebinds the model and sets the pointer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Syncfusion.UI.Xaml.Charts;

namespace PelneRix
{
    /// <summary>
    /// WaveformChart displays sampled current waveforms against time,
    /// with zoom, pan and two measurement cursors.
    /// </summary>
    public partial class WaveformChart : UserControl
    {
        /// <summary>
        /// Set in ChartLoaded; until then Refresh does nothing, so refreshes requested during
        /// construction are dropped.
        /// </summary>
        bool m_bLoaded;
        public delegate void CallbackEventHandler(object sender, EventArgs e);
        /// <summary>
        /// M_NORMAL is the resting mode. The other modes return to it after a click, a release, a
        /// button-up move or Escape.
        /// </summary>
        protected enum ModeEnum : int { M_NORMAL=0, M_CURSOR1, M_CURSOR2, M_POINT_ZOOM, M_ZOOM_RECT }

        /// <summary>
        /// Assigning the samples replaces the model's list and refreshes the chart straight away.
        /// </summary>
        public List<ISample> m_Samples
        {
            get => m_Data.m_Samples;
            set { m_Data.m_Samples = value; Refresh(); }
        }

        public void PeakVsSampleCheck(int count=-1)
        {
            m_Data.PeakVsSampleCheck(count);
        }

        public bool m_bFullScreen
        {
            get => m_Data.m_bFullScreen;
            set => m_Data.m_bFullScreen = value;
        }

        public void ShowMaxSamples()
        {
            m_Data.ShowMaxSamples();
        }

        /// <summary>
        /// The full-screen button is hidden while already full screen, or when nothing subscribes
        /// to OnFullScreenToggleEvent, since then no listener would be told.
        /// </summary>
        public Visibility FullScreenVis
        {
            get { if (m_bFullScreen || OnFullScreenToggleEvent==null)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        /// <summary>
        /// Mirror of FullScreenVis: this button is visible only while full screen and a listener
        /// exists.
        /// </summary>
        public Visibility ReduceScreenVis
        {
            get
            {
                if (!m_bFullScreen || OnFullScreenToggleEvent == null)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        public event CallbackEventHandler OnFullScreenToggleEvent;
        /// <summary>
        /// Static, so the zoom-in hint is shown once across all WaveformChart instances, not once
        /// per chart.
        /// </summary>
        protected static bool m_bZoom100MsgDisplayed;

        protected ModeEnum m_Mode = ModeEnum.M_NORMAL;
        public WaveChartModel m_Data;
  
        public void Clear()
        {
            m_Data.Clear();
        }

        public WaveformChart()
        {
            InitializeComponent();
            // This wait cursor stays until CurrentSeries_Loaded or UserControl_LayoutUpdated
            // clears Mouse.OverrideCursor.
            Cursor waitCursor = Cursors.Wait;
            Mouse.OverrideCursor = waitCursor;

            System.Windows.Input.Mouse.OverrideCursor = waitCursor;
 
            this.Loaded += ChartLoaded;
            m_Data = new WaveChartModel(this);
            DataContext = null;
            DataContext = m_Data;

            // Format axis labels
            TimeAxis.LabelStyle = new LabelStyle() { FontSize = 20, Foreground = new SolidColorBrush(Colors.Blue) };
            SampleAxis.LabelStyle = new LabelStyle() { FontSize = 20, Foreground = new SolidColorBrush(Colors.Blue) };
   
        }

        private void ChartLoaded(object sender, RoutedEventArgs e)
        {
            m_bLoaded = true;
            ChartView.Focusable = true;
            Refresh();
            ChartView.Focus(); // put the focus here. otherwise the first click into the window
                               // will give the focus to the chart
        }

        void OnSelectionChanged(object sender, ChartSelectionChangedEventArgs e)
        {
        }
        public void Refresh()
        {
            if (m_bLoaded)
            {
                // The wait cursor shows while bindings rebuild; the next layout pass clears it.
                Mouse.OverrideCursor = Cursors.Wait;
                // Assigning the same m_Data again would raise no change, so DataContext is cleared
                // first to force every binding to re-read the model.
                DataContext = null;
                DataContext = m_Data;
                SetCustomCursor();
            }
        }

        void SetCustomCursor()
        {
            // Both cursor modes share the Cursor1 resource. Zoom-rect and normal modes fall to the
            // default branch, which clears the control's own cursor.
            switch(m_Mode)
            {
                case ModeEnum.M_CURSOR1:
                case ModeEnum.M_CURSOR2:
                    var cursor = (Cursor)this.Resources["Cursor1"];
                    this.Cursor = cursor;
                    break;
                case ModeEnum.M_POINT_ZOOM:
                    cursor = (Cursor)this.Resources["ZoomCursor"];
                    this.Cursor = cursor;
                    break;
                default:
                    this.Cursor = null;
                    break;
            }
        }

        private void ViewMode_Click(object sender, RoutedEventArgs e)
        {
            Cursor waitCursor = Cursors.Wait;
            Mouse.OverrideCursor = waitCursor;

            System.Windows.Input.Mouse.OverrideCursor = waitCursor; // change cursor to wait icon

            try
            {
                m_Data.TogglePeakSample();
                Refresh();
            }
            catch (Exception ex)
            {
                // The wait cursor set above is cleared before the error message is shown, so the
                // message does not appear under a busy pointer.
                Mouse.OverrideCursor = null;
                mg.Message(ex.Message, false);
            }
        }

        /// <summary>
        /// Pan left (decrease time)
        /// </summary>
        private void PanLeft_Click(object sender, RoutedEventArgs e)
        {
            // Shifts the window back by one full width, clamping at time 0 while keeping the
            // width. For example, window 2..5 (span 3) gives -1..2, which is clamped to 0..3.
            var timeSpan = m_Data.m_MaxTime - m_Data.m_MinTime;
            var min = m_Data.m_MinTime - timeSpan;
            if (min < 0)
                min = 0;
            m_Data.ZoomTime(min, min + timeSpan);
            Refresh();
        }

        /// <summary>
        /// Pan right (increase time)
        /// </summary>
        private void PanRight_Click(object sender, RoutedEventArgs e)
        {
            // The new window starts at the old right edge but is pulled back so it ends at the
            // last sample. For example, window 2..5 with the last sample at 7 gives 5..8; that
            // passes 7, so it becomes 4..7.
            var timeSpan = m_Data.m_MaxTime - m_Data.m_MinTime;
            var max = m_Data.m_MaxTime;
            if (m_Samples == null || m_Samples.Count == 0)
                return;
            // The last sample's Time is taken as the end of the data.
            var maxSample = m_Samples.Last().Time;
            if (max + timeSpan > maxSample)
                max = maxSample - timeSpan;
            m_Data.ZoomTime(max,  max + timeSpan);
            Refresh();
        }

        private void OnFullScreen(object sender, RoutedEventArgs e)
        {
            // The flag is set before the event fires, so listeners and the visibility properties
            // already see the new state.
            m_bFullScreen = true;
            OnFullScreenToggleEvent?.Invoke(this, e);
            Refresh();
        }

        private void OnReduceScreen(object sender, RoutedEventArgs e)
        {
            m_bFullScreen = false;
            OnFullScreenToggleEvent?.Invoke(this, e);
            Refresh();
        }
        private void Zoom100_Click(object sender, RoutedEventArgs e)
        {
            m_Data.Zoom100();
            Refresh();
        }

        private void ZoomIn_Click(object sender, RoutedEventArgs e)
        {
            if (!m_bZoom100MsgDisplayed)
            {
                m_bZoom100MsgDisplayed = true;
                mg.Message(Properties.Resources.WaveZoomInMsg, false);
            }

            // This only arms point zoom; the zoom itself happens on the next left press, in
            // ChartView_MouseLeftButtonDown.
            m_Mode = ModeEnum.M_POINT_ZOOM;
            Refresh();
        }

        private void ZoomCursor_Click(object sender, RoutedEventArgs e)
        {
            m_Data.ZoomCursor();
            Refresh();
        }

        private void Cursor1_Click(object sender, RoutedEventArgs e)
        {
            m_Mode = ModeEnum.M_CURSOR1;
            ChartView.Focus(); // put the focus here. otherwise the first click into the window
                               // will give the focus to the chart
        }

        private void Cursor2_Click(object sender, RoutedEventArgs e)
        {
            m_Mode = ModeEnum.M_CURSOR2;
        }

        private void ChartView_MouseMove(object sender, MouseEventArgs e)
        {
            var MousePt = e.GetPosition(ChartView);
            var XTime = MouseToTime(MousePt.X);
            switch (m_Mode)
            {
                // In the cursor modes the cursor follows the pointer until a left press fixes it
                // there.
                case ModeEnum.M_CURSOR1:
                    m_Data.SetCursor1(XTime);
                    break;
                case ModeEnum.M_CURSOR2:
                    m_Data.SetCursor2(XTime);
                    break;
                case ModeEnum.M_ZOOM_RECT:
               
                    // While dragging, the model extends the zoom rectangle to the pointer's time.
                    if(e.LeftButton == MouseButtonState.Pressed)
                    {
                        m_Data.SetRect(XTime);
                    }
                    else
                    {
                        // Arriving here with the button up means ChartView_MouseLeftButtonUp never
                        // ended the drag. MouseToTime clamps times left of the data to m_MinTime,
                        // so equality means the pointer is at the left edge, and the zoom runs
                        // from there to the drag start.
                        if(XTime == m_Data.m_MinTime )
                        {
                            m_Data.ZoomTime(XTime, m_Data.m_ZoomRectStart);
                            m_Mode = ModeEnum.M_NORMAL;
                            Refresh();
                        }
                        else
                        {
                            // A time within 0.002 of m_MaxTime counts as the right edge, so the
                            // zoom runs from the drag start to that time.
                            if(XTime >= m_Data.m_MaxTime - 0.002)
                            {
                                m_Data.ZoomTime(m_Data.m_ZoomRectStart, XTime);
                                m_Mode = ModeEnum.M_NORMAL;
                                Refresh();
                            }
                        }
                        // Whatever the position, the unfinished drag is dropped and the mode
                        // returns to normal.
                        m_Data.m_ZoomRectPoints.Clear();
                        m_Mode = ModeEnum.M_NORMAL;
                    }
                    break;
                case ModeEnum.M_POINT_ZOOM:
                    break;
                default:
                    break;
            }
        }

        private void ChartView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var MousePt = e.GetPosition(ChartView);
            var XTime = MouseToTime(MousePt.X);
            switch (m_Mode)
            {
                // A press fixes the cursor where the last mouse move placed it.
                case ModeEnum.M_CURSOR1:
                    m_Mode = ModeEnum.M_NORMAL;
                    Refresh();
                    break;
                case ModeEnum.M_CURSOR2:
                    m_Mode = ModeEnum.M_NORMAL;
                    Refresh();
                    break;
                case ModeEnum.M_POINT_ZOOM:
                    m_Mode = ModeEnum.M_NORMAL;
                    PointZoom(XTime);
                    Refresh();
                    break;
                // In normal mode a press anchors a rectangle zoom at this time. A release, or a
                // later move with the button up, ends it.
                case ModeEnum.M_NORMAL:
                    m_Mode = ModeEnum.M_ZOOM_RECT;
                    m_Data.m_ZoomRectStart = XTime;
                    break;
                default:
                    break;
            }
        }

        private void ChartView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var MousePt = e.GetPosition(ChartView);
            var XTime = MouseToTime(MousePt.X);

            switch (m_Mode)
            {
                case ModeEnum.M_ZOOM_RECT:
                    // Drags wider than 0.005 time units zoom to the dragged range in either
                    // direction; shorter ones count as a click and point-zoom there. For example,
                    // a start of 3.0 and a release at 2.0 gives ZoomTime(2.0, 3.0).
                    var diff = XTime - m_Data.m_ZoomRectStart;
                    if (Math.Abs(diff) > 0.005)
                    {
                        if (diff > 0)
                            m_Data.ZoomTime(m_Data.m_ZoomRectStart, XTime);
                        else
                            m_Data.ZoomTime(XTime, m_Data.m_ZoomRectStart);
                    }
                    else
                    {
                        PointZoom(XTime);
                    }

                    m_Data.m_ZoomRectPoints.Clear();
                    m_Mode = ModeEnum.M_NORMAL;
                    Refresh();

                    break;
                default:
                    break;
            }
            // Restores the pointer for the current mode, which may just have returned to normal.
            SetCustomCursor();
        }

        private void ChartView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                    // Escape leaves any mode, and Refresh then resets the pointer through
                    // SetCustomCursor.
                    m_Mode = ModeEnum.M_NORMAL;
                    Refresh();
                    break;
                case Key.Left:
                    break;
                default:
                    break;
            }
        }

        void PointZoom(double xTime)
        {
            // Halves the visible width around xTime, clamped to 0 on the left and to the current
            // visible end on the right. With 0..8 visible, a click at 1 gives -1..3, clamped to
            // 0..3; a click at 7 gives 5..9, clamped to 5..8.
            var min = TimeAxis.VisibleRange.Start;
            var max = TimeAxis.VisibleRange.End;
            var range = (max - min) / 4;
            var min2 = xTime - range;
            var max2 = xTime + range;
            if (min2 < 0) min2 = 0;
            if (max2 > max) max2 = max;
            m_Data.ZoomTime(min2, max2);

        }

        double MouseToTime(double MouseX)
        {
            // Converts a ChartView X position to a time: subtract the axis origin, divide by the
            // width from that origin to the right margin, then scale onto the visible range. With
            // the axis at X 50, a ChartView 1050 wide, no right margin and range 2..6, X 550 gives
            // 500/1000 = 0.5, so time 4.
            var axisPoint = TimeAxis.TransformToAncestor(ChartView).Transform(new Point(0, 0));
            var margins = ChartView.Margin;

            double dMouseX = MouseX;
            int axisLabelWidth = 0;
            dMouseX -= axisPoint.X;
            dMouseX += axisLabelWidth;

            double axisMin = TimeAxis.VisibleRange.Start;
            double axisMax = TimeAxis.VisibleRange.End;
            double dTotalWidth = ChartView.ActualWidth - margins.Right;
            dTotalWidth -= axisPoint.X;
            double dRange = axisMax - axisMin;
            double fTemp1 = (dMouseX / dTotalWidth);
            // give a margin on the right edge
            if (fTemp1 > 0.999)
                fTemp1 = 1;
            double dTime = axisMin + (fTemp1 * dRange);
            // Times left of the data are clamped to m_MinTime, and the zoom-rect move handler
            // relies on this to detect the left edge.
            if (dTime < m_Data.m_MinTime)
                dTime = m_Data.m_MinTime;
            return dTime;
        }

        private void CurrentSeries_Loaded(object sender, RoutedEventArgs e)
        {
            // Clears the wait cursor set by the constructor, Refresh or ViewMode_Click once the
            // series has loaded.
            Mouse.OverrideCursor = null;
        }

        private void UserControl_LayoutUpdated(object sender, EventArgs e)
        {
            // Runs on every layout pass, so any wait cursor is cleared soon after a refresh.
            Mouse.OverrideCursor = null;
        }
    }

    /// <summary>
    /// Holds one time/current point; PanRight treats the last entry's Time as the end of the data.
    /// </summary>
    public class ISample
    {
        public double Time { get; set; }
        public double Current { get; set; }
    }
}
