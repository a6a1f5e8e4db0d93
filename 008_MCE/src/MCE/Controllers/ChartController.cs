/*
 * Draws the zones of a test object as polylines on a WPF canvas over a polar grid, then lays
 * pixel-space marker lines and labels on top. Draw resets all state, picks the zones that match
 * the selected fault category, and queues each shape in m_Paths while widening the world extents
 * from zero. RefreshToAutozoom then derives the scale and offsets from those extents, and
 * AddGrids, DrawPaths and AddMarkers all read them, so that order must hold. Shapes and grid stay
 * in world units with y negated, and a translate-then-scale transform on each geometry maps them
 * to the canvas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using MCE.Models;

namespace MCE.Controllers
{
    internal class ChartController : _BASE
    {
        /// <summary>
        /// A tenth of this, about 1e9 world units, is the limit: a shape at least that wide or tall
        /// is left out of the extents, and an axis whose span passes it falls back to the defaults.
        /// </summary>
        private static double m_MaxLineLength = 9999999999d;

        private Canvas m_Canvas;
        private Brush m_GridColor;
        private int m_GridThickness;
        private Brush m_MarkersColor;
        private int m_MarkersThickness;
        private int m_DrawingThickness;

        /// <summary>
        /// Fallback world extents, used whenever an axis span is below 1 or above the
        /// m_MaxLineLength limit.
        /// </summary>
        private double m_DefaultMinX;
        private double m_DefaultMinY;
        private double m_DefaultMaxX;
        private double m_DefaultMaxY;
        private int m_Width;
        private int m_Height;
        /// <summary>
        /// Current world extents; Clear sets them to zero, so shapes widen them outward from the
        /// origin.
        /// </summary>
        private double m_MinX;
        private double m_MinY;
        private double m_MaxX;
        private double m_MaxY;
        private double m_MinMaxWidth;
        private double m_MinMaxHeight;
        /// <summary>
        /// Fraction of a shape's width or height added as margin on each side; 0.1 on a shape
        /// spanning x 0 to 20 gives -2 to 22.
        /// </summary>
        private double m_EdgeSpace;

        /// <summary>
        /// Set by RefreshToAutozoom: world (x, y) lands at canvas ((x + m_OffsetX) * m_Scale +
        /// m_CanvasCenterX, (-y + m_OffsetY) * m_Scale + m_CanvasCenterY).
        /// </summary>
        private double m_CanvasCenterX;
        private double m_CanvasCenterY;
        private double m_OffsetX;
        private double m_OffsetY;
        private double m_Scale;
        /// <summary>
        /// World-unit radius bound for the grid rings and the length of each spoke.
        /// </summary>
        private double m_MaxLength;

        /// <summary>
        /// Drawing queue in back-to-front order: the grid goes to index 0 and a selected zone to
        /// the end, and DrawPaths adds them to the canvas in this order.
        /// </summary>
        private List<Path> m_Paths = new List<Path>();
        private TestObjectController MainTestObjectController = new TestObjectController();

        public ChartController(Canvas canvas,
                               int width,
                               int height,
                               double min_x,
                               double min_y,
                               double max_x,
                               double max_y,
                               double edge_space,
                               Brush background,
                               Brush grid_color,
                               int grid_thickness,
                               Brush markers_color,
                               int markers_thickness,
                               int drawing_thickness)
        {
            m_Canvas = canvas;
            m_Canvas.Background = background;
            m_GridColor = grid_color;
            m_GridThickness = grid_thickness;
            m_MarkersColor = markers_color;
            m_MarkersThickness = markers_thickness;
            m_DrawingThickness = drawing_thickness;

            m_Width = width;
            m_Height = height;
            m_DefaultMinX = min_x;
            m_DefaultMinY = min_y;
            m_DefaultMaxX = max_x;
            m_DefaultMaxY = max_y;
            m_MinX = min_x;
            m_MinY = min_y;
            m_MaxX = max_x;
            m_MaxY = max_y;
            m_EdgeSpace = edge_space;

            // Draws once at construction, so the grid and markers appear before any test object is
            // passed in.
            Draw(MainTestObjectController);
        }

        public void Draw(TestObjectController TestObjectController)
        {
            // Clear must run before the assignment below, because Reset inside it replaces
            // MainTestObjectController with a new instance.
            Clear();

            MainTestObjectController = TestObjectController;

            //if Lzg - count how many faults 3PH there are, if not 3PH - depends on the selcted fault type
            var faults12Count = 0;
            // The loop 0 test comes first in the filter, so that value never reaches
            // FaultLoopToCat, where a missing key would throw KeyNotFoundException.
            if (MainTestObjectController.MainTestObject.FaultCat == (int)eFaultCat.FAULT12)
            {
                faults12Count = MainTestObjectController.MainTestObject.Zones.Values.Where(x => x.FaultLoop == 0 || FaultLoopToCat[(eFaultLoops)x.FaultLoop] == eFaultCat.FAULT3PH).Count();
            }

            foreach (var zone in MainTestObjectController.MainTestObject.Zones)
            {
                var zone_id = zone.Key;
                var zone_obj = zone.Value;
                var is_selected = MainTestObjectController.MainTestObject.ActiveZone == zone_id;

                //show non lzg (fault loop 0) OR fault loop matches the selected fault category
                if (zone_obj.FaultLoop == 0)
                {
                    AddZoneShape(zone_obj.ShapeCoordinates, is_selected, zone_id);
                }
                else
                {
                    // Any other zone is drawn only when its loop maps to the selected category; a
                    // loop with no map entry throws here.
                    if ((int)FaultLoopToCat[(eFaultLoops)zone_obj.FaultLoop] == MainTestObjectController.MainTestObject.FaultCat)
                    {
                        AddZoneShape(zone_obj.ShapeCoordinates, is_selected, zone_id);
                    }

                    else if (MainTestObjectController.MainTestObject.FaultCat == (int)eFaultCat.FAULT12 && faults12Count == 0 && FaultLoopToCat[(eFaultLoops)zone_obj.FaultLoop] == eFaultCat.FAULT12)
                    {
                        AddZoneShape(zone_obj.ShapeCoordinates, is_selected, zone_id);
                    }
                }
            }

            // Autozoom sets m_Scale, the offsets and m_MaxLength, which the grid, the path
            // transforms and the markers read; the grid must be queued before DrawPaths puts
            // m_Paths on the canvas.
            RefreshToAutozoom();
            AddGrids();
            DrawPaths();
            AddMarkers();
        }
        /// <summary>
        /// Covers the canvas with a half-transparent black layer and a centred read-only caption;
        /// it stays until the next Draw clears the canvas children.
        /// </summary>
        public void ShowIsLoading()
        {
            var pancel_loading_zone = new Grid()
            {
                Background = Brushes.Black,
                Opacity = 0.5,
                Width = m_Width,
                Height = m_Height
            };
            Canvas.SetTop(pancel_loading_zone, 0);
            Canvas.SetLeft(pancel_loading_zone, 0);
            m_Canvas.Children.Add(pancel_loading_zone);

            var loading = new TextBox()
            {
                Foreground = m_MarkersColor,
                Background = Brushes.Transparent,
                Text = "Loading...",
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                IsReadOnly = true,
                IsHitTestVisible = false,
                Width = m_Width,
                Height = m_Height,
                BorderBrush = Brushes.Transparent,
                Opacity = 1d,
            };
            Canvas.SetTop(loading, 0);
            Canvas.SetLeft(loading, 0);
            m_Canvas.Children.Add(loading);
        }
        /// <summary>
        /// Each geometry is translated and then scaled, and its element is placed at the canvas
        /// centre, so the centre of the extents lands mid-canvas; transforming Data rather than the
        /// element keeps stroke thickness in pixels.
        /// </summary>
        public void DrawPaths()
        {
            foreach (Path element in m_Paths)
            {
                element.Data.Transform = GenerateDefaultOffset();
                Canvas.SetLeft(element, m_CanvasCenterX);
                Canvas.SetTop(element, m_CanvasCenterY);

                m_Canvas.Children.Add(element);
            }
        }

        /// <summary>
        /// Reset restores the defaults, but the extents are then zeroed, so the first shape grows
        /// them from the origin.
        /// </summary>
        private void Clear()
        {
            Reset();

            m_MinX = 0;
            m_MinY = 0;
            m_MaxX = 0;
            m_MaxY = 0;
        }
        /// <summary>
        /// Empties the canvas and the queue, drops the current test object controller and restores
        /// the default extents.
        /// </summary>
        private void Reset()
        {
            m_Canvas.Children.Clear();
            m_Paths.Clear();
            MainTestObjectController = new TestObjectController();
            m_MinX = m_DefaultMinX;
            m_MinY = m_DefaultMinY;
            m_MaxX = m_DefaultMaxX;
            m_MaxY = m_DefaultMaxY;
        }
        /// <summary>
        /// Rings are centred on the world origin at multiples of π, and one is kept each time the
        /// running sum of m_Scale / 10 reaches 1, which keeps them roughly 10π ≈ 31 px or more
        /// apart on screen. At m_Scale 5 every second step is kept, giving radii 2π, 4π, and so on;
        /// the last ring may pass m_MaxLength by up to π.
        /// </summary>
        private void AddGrids()
        {
            GeometryGroup geometries = new GeometryGroup();

            double radius = 0;
            double check_raduis = 0;
            while (radius <= m_MaxLength)
            {
                radius += Math.PI;
                check_raduis += m_Scale / 10;

                if (!(check_raduis < 1))
                {
                    check_raduis = 0;
                    EllipseGeometry ellipse = new EllipseGeometry()
                    {
                        RadiusX = radius,
                        RadiusY = radius,
                        Center = new Point(0, 0),
                    };

                    geometries.Children.Add(ellipse);
                }
            }

            // 24 spokes, one every 15°, each running from the origin out to m_MaxLength and
            // rotated about the origin.
            for (double degree = 0; degree < 360; degree += 15d)
            {
                LineGeometry line = new LineGeometry()
                {
                    StartPoint = new Point(0, 0),
                    EndPoint = new Point(0, m_MaxLength),
                };

                line.Transform = new RotateTransform(degree, 0, 0);

                geometries.Children.Add(line);
            }

            Path element = new Path()
            {
                Fill = Brushes.Transparent,
                Stroke = m_GridColor,
                StrokeThickness = m_GridThickness,
                Data = geometries
            };
            // Index 0 puts the grid beneath every zone path.
            m_Paths.Insert(0, element);
        }
        /// <summary>
        /// Works in canvas pixels, not world units: vertical lines every 40 px out from the centre
        /// with x labels in the bottom row, and horizontal lines with y labels at the left edge.
        /// The Path is added straight to the canvas after DrawPaths, so it lies over the zones at
        /// 0.2 opacity.
        /// </summary>
        private void AddMarkers()
        {
            GeometryGroup geometries = new GeometryGroup();
            int gap = 40;
            int row_height = 20;
            double opacity = 0.5;

            for (int i = 0; i < m_Width / 2; i += gap)
            {
                // Inverts the x mapping: a pixel offset i from the centre is world x = i / m_Scale
                // - m_OffsetX. With m_Scale 10 and m_OffsetX -10, i = 40 gives 14 and -40 gives 6,
                // shown with at most two decimals.
                string x1 = string.Format("{0:0.##}", (i / m_Scale - m_OffsetX));
                string x2 = string.Format("{0:0.##}", (-i / m_Scale - m_OffsetX));
                double left_x1 = m_CanvasCenterX + i;
                double left_x2 = m_CanvasCenterX - i;
                double top = m_Height - row_height;

                AddLabel(left_x1 - gap / 2, top, gap, HorizontalAlignment.Center, VerticalAlignment.Center, opacity, x1, false);

                LineGeometry line_x1 = new LineGeometry()
                {
                    StartPoint = new Point(left_x1, 0),
                    EndPoint = new Point(left_x1, m_Height),
                };
                geometries.Children.Add(line_x1);

                // At i = 0 both sides are the centre line, so the mirrored line and label are
                // skipped.
                if (i == 0)
                {
                    continue;
                }

                AddLabel(left_x2 - gap / 2, top, gap, HorizontalAlignment.Center, VerticalAlignment.Center, opacity, x2, false);

                LineGeometry line_x2 = new LineGeometry()
                {
                    StartPoint = new Point(left_x2, 0),
                    EndPoint = new Point(left_x2, m_Height),
                };
                geometries.Children.Add(line_x2);
            }

            for (int i = 0; i < m_Height / 2; i += gap)
            {
                // The line i px above centre is at world y = i / m_Scale + m_OffsetY; the plus
                // follows from the negated geometry y. With m_Scale 10 and m_OffsetY 5, i = 40
                // gives 9.
                string y1 = string.Format("{0:0.##}", (i / m_Scale + m_OffsetY));
                string y2 = string.Format("{0:0.##}", (-i / m_Scale + m_OffsetY));
                double top1 = m_CanvasCenterY - i;
                double top2 = m_CanvasCenterY + i;

                AddLabel(0, top1 - row_height / 2, gap, HorizontalAlignment.Left, VerticalAlignment.Center, opacity, y1, false);

                LineGeometry line_y1 = new LineGeometry()
                {
                    StartPoint = new Point(0, top1),
                    EndPoint = new Point(m_Width, top1),
                };
                geometries.Children.Add(line_y1);

                // No lower label at i = 0, where it would repeat the upper one, nor within a row
                // height of the bottom, where the x labels sit.
                if (i != 0 && i + row_height < m_Height / 2)
                {
                    AddLabel(0, top2 - row_height / 2, gap, HorizontalAlignment.Left, VerticalAlignment.Center, opacity, y2, false);
                }

                LineGeometry line_y2 = new LineGeometry()
                {
                    StartPoint = new Point(0, top2),
                    EndPoint = new Point(m_Width, top2),
                };
                geometries.Children.Add(line_y2);
            }


            // Direction labels sit on the world axes: 0° at the right and 180° near the left on
            // the y = 0 row, and 90° at the top and 270° two rows above the bottom on the x = 0
            // column.
            AddLabel(m_Width - gap, ConvertYtoActual(0), gap, HorizontalAlignment.Right, VerticalAlignment.Center, opacity, "0°", false);
            AddLabel(gap, ConvertYtoActual(0), gap, HorizontalAlignment.Left, VerticalAlignment.Center, opacity, "180°", false);

            AddLabel(ConvertXtoActual(0) - gap / 2, 0, gap, HorizontalAlignment.Center, VerticalAlignment.Center, opacity, "90°", false);
            AddLabel(ConvertXtoActual(0) - gap / 2, m_Height - 2 * row_height, gap, HorizontalAlignment.Center, VerticalAlignment.Center, opacity, "270°", false);

            Path element = new Path()
            {
                Fill = Brushes.Transparent,
                Stroke = m_MarkersColor,
                StrokeThickness = m_MarkersThickness,
                Opacity = 0.2,
                Data = geometries
            };
            Canvas.SetLeft(element, 0);
            Canvas.SetTop(element, 0);
            m_Canvas.Children.Add(element);
        }
        /// <summary>
        /// With is_with_offset, x and y are mapped from world to canvas as ConvertXtoActual and
        /// ConvertYtoActual do; every call here passes false, so x and y are canvas pixels.
        /// </summary>
        private void AddLabel(double x, double y, int width, HorizontalAlignment horizontal_alignment, VerticalAlignment vertical_alignment, double opacity, string text, bool is_with_offset)
        {
            TextBox label = new TextBox()
            {
                Foreground = m_MarkersColor,
                Background = Brushes.Transparent,
                Text = text,
                HorizontalContentAlignment = horizontal_alignment,
                VerticalContentAlignment = vertical_alignment,
                IsReadOnly = true,
                IsHitTestVisible = false,
                Width = width,
                BorderBrush = Brushes.Transparent,
                Opacity = opacity
            };

            if (is_with_offset)
            {
                Canvas.SetTop(label, (y + m_OffsetY) * m_Scale + m_CanvasCenterY);
                Canvas.SetLeft(label, (x + m_OffsetX) * m_Scale + m_CanvasCenterX);
                m_Canvas.Children.Add(label);
                return;
            }

            Canvas.SetTop(label, y);
            Canvas.SetLeft(label, x);
            m_Canvas.Children.Add(label);
        }
        /// <summary>
        /// The geometry holds negated y, so the world bottom is -Bounds.Bottom and the world top is
        /// -Bounds.Top. Extents only grow here, each by m_EdgeSpace of the shape's size; an axis on
        /// which the shape has zero size, or about 1e9 or more, is skipped.
        /// </summary>
        private void UpdateMinMaxFromGeometry(Geometry geometry)
        {
            double left = geometry.Bounds.Left - geometry.Bounds.Width * m_EdgeSpace;
            double right = geometry.Bounds.Right + geometry.Bounds.Width * m_EdgeSpace;
            double bottom = -geometry.Bounds.Bottom - geometry.Bounds.Height * m_EdgeSpace;
            double top = -geometry.Bounds.Top + geometry.Bounds.Height * m_EdgeSpace;

            if (!geometry.Bounds.IsEmpty)
            {
                //if too large line AND its not a point
                if (geometry.Bounds.Width < m_MaxLineLength / 10)
                {
                    if (geometry.Bounds.Width > 0)
                    {
                        m_MinX = Math.Min(left, m_MinX);
                        m_MaxX = Math.Max(right, m_MaxX);
                    }
                }

                if (geometry.Bounds.Height < m_MaxLineLength / 10)
                {
                    if (geometry.Bounds.Height > 0)
                    {
                        m_MinY = Math.Min(bottom, m_MinY);
                        m_MaxY = Math.Max(top, m_MaxY);
                    }
                }
            }
            //if too large drawing or too small (0 height or width)
            if ((m_MaxX - m_MinX) > m_MaxLineLength / 10 || (m_MaxX - m_MinX) < 1)
            {
                // This check runs after each shape, so an axis still narrower than 1 after the
                // first shape (say x 0 to 0.5) snaps to the defaults, and later shapes widen it
                // from there instead of from zero.
                m_MinX = m_DefaultMinX;
                m_MaxX = m_DefaultMaxX;
            }
            //if too large drawing or too small (0 height or width)
            if ((m_MaxY - m_MinY) > m_MaxLineLength / 10 || (m_MaxY - m_MinY) < 1)
            {
                m_MinY = m_DefaultMinY;
                m_MaxY = m_DefaultMaxY;
            }
        }
        /// <summary>
        /// Offsets move the centre of the extents to mid-canvas, and the tighter axis sets the
        /// scale. For a 400 by 300 canvas with x -10..30 and y -5..15: m_OffsetX -10, m_OffsetY 5,
        /// m_Scale min(10, 15) = 10, so x 30 maps to 400 and y 15 maps to 50.
        /// </summary>
        private void RefreshToAutozoom()
        {
            //if too large drawing or too small (0 height or width)
            if ((m_MaxX - m_MinX) > m_MaxLineLength / 10 || (m_MaxX - m_MinX) < 1)
            {
                // With no zone shapes the extents are still 0 to 0, a span of 0 < 1, so the
                // defaults are shown.
                m_MinX = m_DefaultMinX;
                m_MaxX = m_DefaultMaxX;
            }
            //if too large drawing or too small (0 height or width)
            if ((m_MaxY - m_MinY) > m_MaxLineLength / 10 || (m_MaxY - m_MinY) < 1)
            {
                m_MinY = m_DefaultMinY;
                m_MaxY = m_DefaultMaxY;
            }

            m_MinMaxWidth = m_MaxX - m_MinX;
            m_MinMaxHeight = m_MaxY - m_MinY;

            m_CanvasCenterX = m_Width / 2;
            m_CanvasCenterY = m_Height / 2;
            m_OffsetX = -(m_MaxX + m_MinX) / 2;
            m_OffsetY = +(m_MaxY + m_MinY) / 2;
            m_Scale = Math.Min(m_Width / (m_MaxX - m_MinX), m_Height / (m_MaxY - m_MinY));

            // The bound is √10 ≈ 3.16 times the largest coordinate, more than the √2 needed to
            // reach any corner of the extents from the origin; 30 gives about 94.9.
            double maxValue = (new[] { Math.Abs(m_MaxX), Math.Abs(m_MinX), Math.Abs(m_MaxY), Math.Abs(m_MinY) }).Max();
            m_MaxLength = Math.Sqrt(maxValue * maxValue * 10);
        }
        /// <summary>
        /// Builds an open polyline from [x, y] pairs, negating y because canvas y grows downward.
        /// Each inner list needs at least two items, and an empty list adds nothing.
        /// </summary>
        private void AddZoneShape(List<List<double>> shape_coordinates, bool is_selected, int zone_id)
        {
            if (shape_coordinates.Count > 0)
            {
                PathFigure CurveFigure = new PathFigure();
                CurveFigure.StartPoint = new Point(shape_coordinates[0][0], -shape_coordinates[0][1]);

                if (shape_coordinates.Count > 1)
                {
                    for (int i = 1; i < shape_coordinates.Count; i++)
                    {
                        CurveFigure.Segments.Add(new LineSegment(new Point(shape_coordinates[i][0], -shape_coordinates[i][1]), true));
                    }
                }

                PathGeometry geometry = new PathGeometry();
                geometry.Figures.Add(CurveFigure);
                UpdateMinMaxFromGeometry(geometry);

                Path element = new Path();

                // The stroke colour goes by priority: selected, then inactive, then non-tripping,
                // then default.
                if (is_selected)
                {
                    element.Stroke = ColorsSchema.ChartSelectedColor;
                    element.StrokeThickness = m_DrawingThickness;
                }
                else if (!MainTestObjectController.MainTestObject.GetZone(zone_id).IsActive)
                {
                    element.Stroke = ColorsSchema.ChartInActiveColor;
                    element.StrokeThickness = m_DrawingThickness;
                }
                else if (MainTestObjectController.MainTestObject.GetZone(zone_id).DistanceType == (int)eDistanceTypes.NONTRIPPING)
                {
                    element.Stroke = ColorsSchema.ChartNonTrippingColor;
                    element.StrokeThickness = m_DrawingThickness;
                }
                else
                {
                    element.Stroke = ColorsSchema.ChartDefaultColor;
                    element.StrokeThickness = m_DrawingThickness;
                }

                element.Data = geometry;

                // A selected zone is appended and any other is inserted before the current last
                // path, so the selected one stays on top: zones Z1, Z2 (selected), Z3 give [Z1,
                // Z3, Z2].
                if (is_selected || m_Paths.Count < 1)
                {
                    m_Paths.Add(element);
                    return;
                }

                m_Paths.Insert(m_Paths.Count - 1, element);
            }
        }

        /// <summary>
        /// A TransformGroup applies its children in order, so a point p becomes (p + offset) *
        /// m_Scale; DrawPaths then adds the canvas centre through SetLeft and SetTop.
        /// </summary>
        private Transform GenerateDefaultOffset()
        {
            TransformGroup transform_group = new TransformGroup()
            {
                Children =
                {
                    new TranslateTransform(m_OffsetX, m_OffsetY),
                    new ScaleTransform(m_Scale, m_Scale)
                }
            };

            return transform_group;
        }
        private void SentToDrawingQueue(Path element)
        {
            m_Paths.Add(element);
        }

        private double ConvertXtoActual(double x)
        {
            return (x + m_OffsetX) * m_Scale + m_CanvasCenterX;
        }

        /// <summary>
        /// Takes y as stored in the geometry, that is already negated, so a world y of 5 is passed
        /// as -5.
        /// </summary>
        private double ConvertYtoActual(double y)
        {
            return (y + m_OffsetY) * m_Scale + m_CanvasCenterY;
        }
    }
}
