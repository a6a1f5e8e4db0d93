/*
 * Stand-in for Syncfusion's WPF chart (Syncfusion.UI.Xaml.Charts: SfChart, NumericalAxis, LineSeries,
 * LabelStyle, ChartSelectionChangedEventArgs), with only what 011 PelneRix's WaveformChart uses.
 * The chart is a panel: the secondary (Y) axis runs down the left, the primary (X) axis along the
 * bottom, and each LineSeries draws its ItemsSource (X and Y read through XBindingPath and
 * YBindingPath) as a line over the rest. An axis shows its Minimum to Maximum when they are set, else
 * the range of the data; VisibleRange holds what it shows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.UI.Xaml.Charts")]

namespace Syncfusion.UI.Xaml.Charts
{
    /// <summary>
    /// Draws only what the shown members ask for: ArrangeOverride fixes each axis's VisibleRange
    /// from the series' points before the series render through those ranges.
    /// </summary>
    public struct DoubleRange
    {
        public DoubleRange(double start, double end) { Start = start; End = end; }
        public double Start { get; }
        public double End { get; }
        public double Delta => End - Start;
    }

    public class LabelStyle
    {
        public double FontSize { get; set; } = 12;
        public Brush Foreground { get; set; } = Brushes.Black;
    }

    public class ChartSelectionChangedEventArgs : EventArgs
    {
    }

    public class NumericalAxis : FrameworkElement
    {
        internal bool IsVertical;
        public LabelStyle LabelStyle { get; set; } = new LabelStyle();
        public double? Minimum { get; set; }
        public double? Maximum { get; set; }
        public DoubleRange VisibleRange { get; internal set; } = new DoubleRange(0, 1);

        /// <summary>
        /// Labels only the two ends of VisibleRange, with no ticks, gridlines or interval labels
        /// between them, unlike Syncfusion's NumericalAxis, which labels steps across the range.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            var pen = new Pen(Brushes.Gray, 1);
            if (IsVertical)
                dc.DrawLine(pen, new Point(ActualWidth - 1, 0), new Point(ActualWidth - 1, ActualHeight));
            else
                dc.DrawLine(pen, new Point(0, 0), new Point(ActualWidth, 0));
            var start = Label(VisibleRange.Start);
            var end = Label(VisibleRange.End);
            if (IsVertical)
            {
                dc.DrawText(start, new Point(0, ActualHeight - start.Height));
                dc.DrawText(end, new Point(0, 0));
            }
            else
            {
                dc.DrawText(start, new Point(0, 2));
                dc.DrawText(end, new Point(Math.Max(0, ActualWidth - end.Width), 2));
            }
        }

        FormattedText Label(double value)
        {
            return new FormattedText(value.ToString("G4", CultureInfo.CurrentCulture), CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface("Segoe UI"), LabelStyle.FontSize, LabelStyle.Foreground ?? Brushes.Black, 1.0);
        }
    }

    public class LineSeries : FrameworkElement
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(LineSeries),
            new FrameworkPropertyMetadata(null, (d, e) => ((LineSeries)d).Changed()));

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }
        public string XBindingPath { get; set; }
        public string YBindingPath { get; set; }

        void Changed()
        {
            InvalidateVisual();
            (VisualTreeHelper.GetParent(this) as UIElement)?.InvalidateArrange();
        }

        internal List<Point> Points()
        {
            var points = new List<Point>();
            if (ItemsSource == null)
                return points;
            foreach (object item in ItemsSource)
            {
                if (item == null)
                    continue;
                var x = item.GetType().GetProperty(XBindingPath ?? "")?.GetValue(item);
                var y = item.GetType().GetProperty(YBindingPath ?? "")?.GetValue(item);
                if (x != null && y != null)
                    points.Add(new Point(Convert.ToDouble(x), Convert.ToDouble(y)));
            }
            return points;
        }

        protected override void OnRender(DrawingContext dc)
        {
            var chart = VisualTreeHelper.GetParent(this) as SfChart;
            var points = Points();
            if (chart?.PrimaryAxis == null || chart.SecondaryAxis == null || points.Count < 2)
                return;
            DoubleRange xr = chart.PrimaryAxis.VisibleRange, yr = chart.SecondaryAxis.VisibleRange;
            Point Map(Point p) => new Point((p.X - xr.Start) / (xr.Delta == 0 ? 1 : xr.Delta) * ActualWidth,
                ActualHeight - (p.Y - yr.Start) / (yr.Delta == 0 ? 1 : yr.Delta) * ActualHeight);
            var geometry = new StreamGeometry();
            using (var ctx = geometry.Open())
            {
                ctx.BeginFigure(Map(points[0]), false, false);
                ctx.PolyLineTo(points.Skip(1).Select(Map).ToList(), true, false);
            }
            dc.PushClip(new RectangleGeometry(new Rect(RenderSize)));
            // The line is always blue and one pixel wide here, while Syncfusion's LineSeries takes
            // its colour and width from its Interior and StrokeThickness properties.
            dc.DrawGeometry(null, new Pen(Brushes.Blue, 1), geometry);
            dc.Pop();
        }
    }

    public class SfChart : Panel
    {
        const double AxisWidth = 70, AxisHeight = 30;
        NumericalAxis m_Primary, m_Secondary;

        /// <summary>
        /// Nothing in this stub raises SelectionChanged, unlike Syncfusion's SfChart, which raises
        /// it when a selection behaviour changes the selected segment.
        /// </summary>
        public event EventHandler<ChartSelectionChangedEventArgs> SelectionChanged;

        public SfChart()
        {
            Background = Brushes.Transparent;
        }

        public NumericalAxis PrimaryAxis
        {
            get => m_Primary;
            set { SetAxis(m_Primary, value); m_Primary = value; }
        }

        public NumericalAxis SecondaryAxis
        {
            get => m_Secondary;
            set { SetAxis(m_Secondary, value); m_Secondary = value; if (value != null) value.IsVertical = true; }
        }

        void SetAxis(NumericalAxis old, NumericalAxis axis)
        {
            if (old != null)
                Children.Remove(old);
            if (axis != null)
                Children.Add(axis);
        }

        protected override Size MeasureOverride(Size available)
        {
            foreach (UIElement child in Children)
                child.Measure(available);
            return new Size(double.IsInfinity(available.Width) ? 400 : available.Width,
                double.IsInfinity(available.Height) ? 300 : available.Height);
        }

        protected override Size ArrangeOverride(Size size)
        {
            var points = Children.OfType<LineSeries>().SelectMany(s => s.Points()).ToList();
            SetRange(m_Primary, points.Select(p => p.X));
            SetRange(m_Secondary, points.Select(p => p.Y));
            var plot = new Rect(AxisWidth, 0, Math.Max(0, size.Width - AxisWidth), Math.Max(0, size.Height - AxisHeight));
            foreach (UIElement child in Children)
            {
                if (child == m_Primary)
                    child.Arrange(new Rect(plot.Left, plot.Bottom, plot.Width, AxisHeight));
                else if (child == m_Secondary)
                    child.Arrange(new Rect(0, 0, AxisWidth, plot.Height));
                else
                    child.Arrange(plot);
                child.InvalidateVisual();
            }
            return size;
        }

        static void SetRange(NumericalAxis axis, IEnumerable<double> values)
        {
            if (axis == null)
                return;
            var list = values.ToList();
            double min = axis.Minimum ?? (list.Count > 0 ? list.Min() : 0);
            double max = axis.Maximum ?? (list.Count > 0 ? list.Max() : 1);
            axis.VisibleRange = new DoubleRange(min, max > min ? max : min + 1);
        }
    }
}
