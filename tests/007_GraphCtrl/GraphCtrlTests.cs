/*
 * Drives the GraphCtrl plot control the way a WinForms host would. Each fact places a control in a
 * shown Form and loads traces, then feeds key, mouse and paint events straight into the control's
 * private handlers through reflection. The results are checked through the control's public
 * members and events: cursor positions, zoom and pan moves, annotations, rectangle selection and
 * trace minimum and maximum. Pixel positions come from the control's own ToXPanelCoords, so the
 * assertions follow the plot's scaling rather than fixed pixel values. Paint draws into an
 * off-screen bitmap, optionally clipped, so a partial repaint can be compared pixel by pixel with
 * a full one.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using Graph = GraphCtrl.GraphCtrl;

namespace Tests
{
    /// <summary>The plot control driven as its host does: data loaded, then keys and mouse on its panel.</summary>
    public class GraphCtrlTests
    {
        private static Graph NewGraph(float[] data)
        {
            var g = new Graph { Size = new Size(420, 260), XAxisTickRate = 10 };   // hosts set a tick rate before any paint
            // The form is a little larger than the plot, and showing it creates the window handles
            // before any event is fed in.
            var host = new Form { ClientSize = new Size(440, 280) };
            host.Controls.Add(g);
            host.Show();
            // Every graph starts with the given data as trace 0.
            g.LoadData(data, 0);
            return g;
        }

        private static float[] Ramp(int n)
        {
            var a = new float[n];
            for (int i = 0; i < n; i++) a[i] = i;
            return a;
        }

        private static void Handler(Graph g, string name, System.EventArgs e)
        {
            // The handlers are called with the private panel as the sender, as if the panel had
            // raised the event.
            var panel = typeof(Graph).GetField("panel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(g);
            typeof(Graph).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(g, new[] { panel, e });
        }

        /// <summary>
        /// A left-button event with a click count of 1 and no wheel movement.
        /// </summary>
        private static void Mouse(Graph g, string what, int x, int y) =>
            Handler(g, "panel_Mouse" + what, new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));

        private static void Key(Graph g, Keys k) => Handler(g, "GraphCtrl_KeyDown", new KeyEventArgs(k));

        /// <summary>
        /// The x pixel on the panel of the given data point, measured on trace 0.
        /// </summary>
        private static int XPixel(Graph g, int point) => g.ToXPanelCoords(point, 0);

        private static Bitmap Paint(Graph g, Rectangle? clip = null)
        {
            // The clip rectangle defaults to the whole control.
            var bmp = new Bitmap(g.Width, g.Height);
            using (var gr = Graphics.FromImage(bmp))
                Handler(g, "panel_Paint", new PaintEventArgs(gr, clip ?? new Rectangle(0, 0, g.Width, g.Height)));
            return bmp;
        }

        /// <summary>
        /// Compares pixel by pixel; both bitmaps must be the same size.
        /// </summary>
        private static bool Same(Bitmap a, Bitmap b)
        {
            for (int x = 0; x < a.Width; x++)
                for (int y = 0; y < a.Height; y++)
                    if (a.GetPixel(x, y) != b.GetPixel(x, y)) return false;
            return true;
        }

        [Fact]
        public void TracesAreLoadedAndCleared()
        {
            var g = NewGraph(Ramp(100));
            var second = new float[] { 3, 2, 1 };
            // LoadData returns true for an array and false for null.
            Assert.True(g.LoadData(second, 1));
            Assert.False(g.LoadData(null, 2));
            g.vGet_data(out float[] got, 1);
            // The control keeps the array it was given, not a copy.
            Assert.Same(second, got);
            Assert.True(g.bHaveCurve(0) && g.bHaveCurve(1));

            // Clearing one trace leaves the other in place, while ClearData removes them all.
            g.ClearCurve(1);
            Assert.False(g.bHaveCurve(1));
            Assert.True(g.bHaveCurve(0));
            g.ClearData();
            Assert.False(g.bHaveCurve(0));
        }

        [Fact]
        public void KeysSelectAndMoveTheCursors()
        {
            var g = NewGraph(Ramp(100));
            int changed = 0, tabs = 0;
            g.GraphChangedEvent += (s, e) => changed++;
            g.TabPressed += (s, e) => tabs++;
            g.LeftCurPos = 10;
            g.RightCurPos = 20;

            Key(g, Keys.Return);                // select mode, left cursor selected
            Key(g, Keys.Left);
            Assert.True(g.LeftCurPos < 10);
            Key(g, Keys.Return);                // navigate: select the right cursor
            Key(g, Keys.Right);
            Key(g, Keys.Return);
            int before = g.RightCurPos;
            Key(g, Keys.Right);
            Assert.True(g.RightCurPos > before);

            Key(g, Keys.F12);
            Assert.Equal(6, changed);           // every key but F12 tells the host
            // F12 is the only key that raises TabPressed, and it does not raise GraphChangedEvent.
            Assert.Equal(1, tabs);

            // with no selection, select mode moves nothing
            int right = g.RightCurPos;
            g.CursorSel = Graph.GRSELCURNONE;
            Key(g, Keys.Left);
            Key(g, Keys.Up);
            Assert.Equal(right, g.RightCurPos);
            // Up with no selection must not shift trace 0 vertically either.
            Assert.Equal(0, g.YOffset[0]);
        }

        [Fact]
        public void CursorsFollowTheMouseAndStayInOrder()
        {
            var g = NewGraph(Ramp(200));
            g.LeftCurPos = 20;
            g.RightCurPos = 120;
            var left = new List<int>();
            var right = new List<int>();
            g.OnLeftCursorData += (s, e) => left.Add(e.m_iCursorPos);
            g.OnRightCursorData += (s, e) => right.Add(e.m_iCursorPos);

            // The mouse moves over the cursor before the button goes down, as a real drag would.
            Mouse(g, "Move", XPixel(g, 20), 50);
            Mouse(g, "Down", XPixel(g, 20), 50);
            Mouse(g, "Move", XPixel(g, 60), 50);
            Mouse(g, "Up", XPixel(g, 60), 50);
            // The range allows for rounding between pixels and data points.
            Assert.InRange(left[left.Count - 1], 58, 61);
            Assert.Equal(left[left.Count - 1], g.LeftCurPos);

            // dragged past the left cursor, the right one stops just after it
            Mouse(g, "Move", XPixel(g, 120), 50);
            Mouse(g, "Down", XPixel(g, 120), 50);
            Mouse(g, "Move", XPixel(g, 5), 50);
            Mouse(g, "Up", XPixel(g, 5), 50);
            // The right cursor is dragged to point 5, left of the left cursor at about 60, and is
            // stopped one point to its right.
            Assert.Equal(g.LeftCurPos + 1, right[right.Count - 1]);

            // a vertical scale's left margin: the cursors land under the mouse
            g = NewGraph(Ramp(200));
            g.YAxisTickRate = 20;
            // A paint lays out the vertical scale's margin before any pixel positions are taken.
            Paint(g);
            g.LeftCurPos = 20;
            g.RightCurPos = 120;
            Mouse(g, "Move", XPixel(g, 20), 50);
            Mouse(g, "Down", XPixel(g, 20), 50);
            Mouse(g, "Move", XPixel(g, 60), 50);
            Mouse(g, "Up", XPixel(g, 60), 50);
            Assert.InRange(g.LeftCurPos, 59, 61);
            Mouse(g, "Move", XPixel(g, 120), 50);
            Mouse(g, "Down", XPixel(g, 120), 50);
            Mouse(g, "Move", XPixel(g, 150), 50);
            Mouse(g, "Up", XPixel(g, 150), 50);
            Assert.InRange(g.RightCurPos, 149, 151);
        }

        [Fact]
        public void ACursorStripRepaintsTheTraceWhereTheFullPaintDrewIt()
        {
            // a vertical scale's left margin and a trace raised by a Y offset
            var g = NewGraph(Ramp(200));
            g.YAxisTickRate = 20;
            g.YOffset[0] = 20;
            g.SetColor(0, Color.Blue);
            Paint(g);
            // A 10-pixel-wide strip centred on point 100, running the full height of the control.
            var strip = new Rectangle(XPixel(g, 100) - 5, 0, 10, g.Height);
            // Two separate bitmaps, painted in full and clipped to the strip, then compared only
            // inside the strip.
            Bitmap full = Paint(g), part = Paint(g, strip);
            for (int x = strip.Left; x < strip.Right; x++)
                for (int y = 0; y < g.Height; y++)
                    Assert.Equal(full.GetPixel(x, y), part.GetPixel(x, y));
        }

        [Fact]
        public void ZoomAndPanReportTheirMoves()
        {
            var g = NewGraph(Ramp(200));
            g.ZoomLeft = 40;
            g.ZoomRight = 160;
            var zooms = new List<(int, bool)>();
            var pans = new List<int>();
            g.OnZoomData += (s, e) => zooms.Add((e.m_iPos, e.m_bChangeFromLeft));
            g.OnPanData += (s, e) => pans.Add(e.m_iPos);

            g.Zooming = true;
            // Grabs the zoom window at its left edge, point 40, and drags it 30 pixels to the
            // right.
            int x = XPixel(g, 40);
            Mouse(g, "Move", x, 50);
            Mouse(g, "Down", x, 50);
            Mouse(g, "Move", x + 30, 50);
            Mouse(g, "Up", x + 30, 50);
            Assert.Single(zooms);
            Assert.True(zooms[0].Item2);
            // One zoom event reports the change from the left edge, at a position greater than 0.
            Assert.True(zooms[0].Item1 > 0);

            g.Zooming = false;
            g.Panning = true;
            x = XPixel(g, 100);
            Mouse(g, "Move", x, 50);
            Mouse(g, "Down", x, 50);
            // A 40-pixel drag to the left must give one pan event with a negative position.
            Mouse(g, "Move", x - 40, 50);
            Mouse(g, "Up", x - 40, 50);
            Assert.Single(pans);
            Assert.True(pans[0] < 0);
        }

        [Fact]
        public void AnnotationsAreAddedFoundChangedAndDeleted()
        {
            var g = NewGraph(Ramp(100));
            // Annotations must be initialised before they can be enabled for trace 0.
            g.vInit_annotations(GraphCtrl.eAnnotationSize.NORMAL);
            g.vEnable_annotations(true, 0);
            var clicks = new List<(int, bool, string)>();
            g.OnAnnotationData += (s, e) => clicks.Add((e.m_iXDataPnt, e.m_bAdd, e.m_strDescription));

            g.vAdd_annotation(0, 30, "tap 3");
            Assert.True(g.bFind_annotation(0, 30, out var found));
            Assert.Equal("tap 3", found.strDescription);
            Assert.True(g.bChange_annotation(0, 30, "tap 3b"));
            g.bFind_annotation(0, 30, out found);
            Assert.Equal("tap 3b", found.strDescription);

            // a click on the trace at an annotated point edits it; elsewhere on the trace adds one
            int y = g.iGet_Y_panel_coord(30, 0);
            Mouse(g, "Move", XPixel(g, 30) + 1, y);
            Mouse(g, "Down", XPixel(g, 30) + 1, y);
            Mouse(g, "Up", XPixel(g, 30) + 1, y);
            // The event reports an edit of the existing annotation: m_bAdd is false and the
            // description is the current one.
            Assert.Equal((30, false, "tap 3b"), clicks[0]);

            Assert.True(g.bDelete_annotation(0, 30));
            Assert.False(g.bFind_annotation(0, 30, out found));
        }

        [Fact]
        public void ARectangleDraggedOnEmptyGroundSelectsPoints()
        {
            var g = NewGraph(Ramp(200));
            // Sets the Y scale to 0 to 200; Init applies it.
            g.GraphMin = 0;
            g.GraphMax = 200;
            g.Init();
            // The cursors sit at points 0 and 2, away from the drag that starts at point 50, so
            // the press lands on empty ground.
            g.LeftCurPos = 0;
            g.RightCurPos = 2;
            int x0 = XPixel(g, 50), x1 = XPixel(g, 90);
            Mouse(g, "Move", x0, 40);
            Mouse(g, "Down", x0, 40);
            // A small first move, followed by the move to the far corner.
            Mouse(g, "Move", x0 + 5, 45);
            Mouse(g, "Move", x1, 90);
            Mouse(g, "Up", x1, 90);

            g.vGet_rect_X(out int from, out int to);
            Assert.InRange(from, 49, 51);
            Assert.InRange(to, 89, 91);
            g.vGet_rect_Y(out int top, out int bottom);
            // The bottom must lie below the top, and both must lie within the 0 to 200 scale.
            Assert.InRange(bottom, 1, top - 1);
            Assert.InRange(top, bottom + 1, 200);
        }

        /// <summary>
        /// The first two parts make no assertions; they pass if painting and the mouse handlers run
        /// without throwing.
        /// </summary>
        [Fact]
        public void APlotScaledWiderThanItsDataReadsAndDrawsOnlyItsPoints()
        {
            // a fixed scale without minor ticks and without a maximum tick value
            var g = NewGraph(Ramp(100));
            g.DrawFixedXAxisScale = true;
            g.HaveMinorTicks = false;
            Paint(g);

            // the value readout at the last drawn pixel, beyond the data's last point
            g = NewGraph(Ramp(100));
            Paint(g);
            g.ValueAtCursor = true;
            // The private last-point field is read and used as an x pixel, as the comment above
            // describes.
            int last = (int)typeof(Graph).GetField("m_iLastPoint", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(g);
            Mouse(g, "Move", last, g.iGet_Y_panel_coord(99, 0));

            // the selected trace moved right and grabbed left of its first point
            g.ValueAtCursor = false;
            g.TraceSel = 0;
            Key(g, Keys.Return);
            Key(g, Keys.Right);
            g.VPositioning = true;
            // With VPositioning on, the mouse moves to x = 0, left of the trace's first point
            // after the trace was shifted right.
            Mouse(g, "Move", 0, 50);

            // an annotation near the start of a zoomed view
            g = NewGraph(Ramp(100));
            g.vInit_annotations(GraphCtrl.eAnnotationSize.NORMAL);
            // The view starts at point 10, so the annotation at point 15 sits near its left edge.
            g.ZoomLeft = 10;
            g.vAdd_annotation(0, 15, "tap 1");
            Bitmap without = Paint(g);
            g.vEnable_annotations(true, 0);
            // After annotations are enabled, the paint must differ, which shows the annotation was
            // drawn.
            Assert.False(Same(without, Paint(g)));
        }

        [Fact]
        public void MinAndMaxOfATrace()
        {
            var g = NewGraph(new float[] { 4, 9, 2, 7 });
            // For 4, 9, 2 and 7 the minimum is 2 and the maximum is 9.
            g.vGet_min_max_y(0, out float min, out float max);
            Assert.Equal((2f, 9f), (min, max));

            // a rising trace: its first point is its minimum
            g.LoadData(new float[] { 1, 2, 3, 5 }, 1);
            g.vGet_min_max_y(1, out min, out max);
            Assert.Equal((1f, 5f), (min, max));
        }
    }
}
