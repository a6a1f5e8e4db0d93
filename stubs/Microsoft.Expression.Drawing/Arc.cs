// Stand-in for the Arc shape of Blend's Microsoft.Expression.Drawing assembly, which no registry
// serves. 025 BelteTec's XAML uses it as ed:Arc (xmlns http://schemas.microsoft.com/expression/2010/drawing)
// with StartAngle, EndAngle, ArcThickness, ArcThicknessUnit and Stretch, and its code treats each arc as
// a Shape (Fill) that takes mouse clicks. Written from those callers: angles in degrees, clockwise from
// the top, the ring drawn inside the element's bounds.
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/drawing", "Microsoft.Expression.Shapes")]

namespace Microsoft.Expression.Shapes
{
    /// <summary>
    /// How ArcThickness is read: in pixels, or as a fraction of the radius.
    /// </summary>
    public enum UnitType { Pixel, Percent }

    /// <summary>
    /// A ring sector from StartAngle to EndAngle, ArcThickness wide, filling the element's bounds.
    /// </summary>
    public class Arc : Shape
    {
        public static readonly DependencyProperty StartAngleProperty = DependencyProperty.Register("StartAngle", typeof(double), typeof(Arc),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty EndAngleProperty = DependencyProperty.Register("EndAngle", typeof(double), typeof(Arc),
            new FrameworkPropertyMetadata(90.0, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty ArcThicknessProperty = DependencyProperty.Register("ArcThickness", typeof(double), typeof(Arc),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty ArcThicknessUnitProperty = DependencyProperty.Register("ArcThicknessUnit", typeof(UnitType), typeof(Arc),
            new FrameworkPropertyMetadata(UnitType.Pixel, FrameworkPropertyMetadataOptions.AffectsRender));

        public double StartAngle { get { return (double)GetValue(StartAngleProperty); } set { SetValue(StartAngleProperty, value); } }
        public double EndAngle { get { return (double)GetValue(EndAngleProperty); } set { SetValue(EndAngleProperty, value); } }
        public double ArcThickness { get { return (double)GetValue(ArcThicknessProperty); } set { SetValue(ArcThicknessProperty, value); } }
        public UnitType ArcThicknessUnit { get { return (UnitType)GetValue(ArcThicknessUnitProperty); } set { SetValue(ArcThicknessUnitProperty, value); } }

        private Size m_Size;

        // The arc takes the size it is given (Width and Height, or the layout slot).
        protected override Size MeasureOverride(Size constraint)
        {
            return new Size(0, 0);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            m_Size = finalSize;
            return finalSize;
        }

        // Drawn here, so the drawn ring is also what takes the clicks.
        protected override void OnRender(DrawingContext dc)
        {
            dc.DrawGeometry(Fill, Stroke == null ? null : new Pen(Stroke, StrokeThickness), DefiningGeometry);
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                double half = Stroke == null ? 0 : StrokeThickness / 2;
                double rx = Math.Max(0, m_Size.Width / 2 - half);
                double ry = Math.Max(0, m_Size.Height / 2 - half);
                double thickness = ArcThicknessUnit == UnitType.Percent ? ArcThickness * Math.Min(rx, ry) : ArcThickness;
                double irx = Math.Max(0, rx - thickness);
                double iry = Math.Max(0, ry - thickness);
                Point center = new Point(m_Size.Width / 2, m_Size.Height / 2);
                double start = Math.Min(StartAngle, EndAngle);
                double end = Math.Max(StartAngle, EndAngle);
                if (end - start >= 360)
                {
                    end = start + 359.99;
                }

                StreamGeometry geometry = new StreamGeometry();
                using (StreamGeometryContext ctx = geometry.Open())
                {
                    bool large = end - start > 180;
                    ctx.BeginFigure(OnEllipse(center, rx, ry, start), true, true);
                    ctx.ArcTo(OnEllipse(center, rx, ry, end), new Size(rx, ry), 0, large, SweepDirection.Clockwise, true, false);
                    ctx.LineTo(OnEllipse(center, irx, iry, end), true, false);
                    ctx.ArcTo(OnEllipse(center, irx, iry, start), new Size(irx, iry), 0, large, SweepDirection.Counterclockwise, true, false);
                }
                geometry.Freeze();
                return geometry;
            }
        }

        // A point on the ellipse at an angle measured clockwise from the top.
        private static Point OnEllipse(Point center, double rx, double ry, double angle)
        {
            double rad = angle * Math.PI / 180;
            return new Point(center.X + rx * Math.Sin(rad), center.Y - ry * Math.Cos(rad));
        }
    }
}
