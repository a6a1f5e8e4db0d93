/*
 * Draws a three-phase phasor diagram of voltage and current vectors on a WPF canvas, and
 * separately finds devices on the network with a UDP search. PolarChart owns the canvas, the angle
 * and colour settings and twelve axis labels. Its model holds three voltage and three current
 * VectorLine objects, loads their amplitudes and angles from live readings or tagged values, and
 * scales each kind to its largest amplitude before VectorLine redraws the line, arrowhead and
 * ChartLabel. Each vector angle passes through TranslatePhase, and the axis label text does too,
 * so the rotation, lead/lag and X-axis settings change both. MsUdpScanner binds one UdpClient per
 * local IPv4 address, sends search packets on demand, and turns each matching reply into a device
 * info object parsed from dash-separated fields.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Imaging;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Net.Sockets;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Linq;
namespace PelneRix
{
    public partial class PolarChart : BaseFormUserControl
    {
        /// <summary>
        /// CW mirrors every angle in TranslatePhase and reverses the rotation arc; CCW leaves both
        /// at their default.
        /// </summary>
        public enum PhaseRotation { CCW = 0, CW };
        /// <summary>
        /// Any value other than LAG mirrors angles in TranslatePhase, so PlusMinus180 draws the
        /// same as LEAD here.
        /// </summary>
        public enum LeadLag { LEAD = 0, LAG, PlusMinus180 };
        /// <summary>
        /// LEFT adds 180 degrees in TranslatePhase so that phase 0 points left; RIGHT leaves phase
        /// 0 pointing right.
        /// </summary>
        public enum XAxisOrientation { LEFT = 0, RIGHT };

        /// <summary>
        /// Holds twelve labels, one per 30 degrees of screen angle, stored in the order 0, 30, ...
        /// 330. UpdateAxisLabels depends on that order.
        /// </summary>
        public List<ChartLabel> m_AxisLabels = new List<ChartLabel>();
        public PolarChartModel m_Model = new PolarChartModel();
        /// <summary>
        /// These class-wide defaults are copied into the instance fields below when each chart is
        /// built, so changing them later only affects charts created afterwards. The phase label
        /// list is shared by reference until a PhaseLabels value replaces it.
        /// </summary>
        public static List<string> s_PhaseLabels = new List<string>() { "A", "B", "C" };
        public static Brush s_IBrush = Brushes.Yellow;
        public static Brush s_VBrush = Brushes.Red;
        public static PhaseRotation s_Rotation = PhaseRotation.CCW;
        public static LeadLag s_LeadLag = LeadLag.LAG;
        public static XAxisOrientation s_XAxisOrientation = XAxisOrientation.LEFT;

        public Brush m_IBrush = s_IBrush;
        public Brush m_VBrush = s_VBrush;
        protected PhaseRotation m_Rotation = s_Rotation;
        public LeadLag m_LeadLag = s_LeadLag;
        public List<string> m_PhaseLabels = s_PhaseLabels;
        public XAxisOrientation m_XAxisOrientation = s_XAxisOrientation;

        /// <summary>
        /// Rebuilt rather than edited whenever the rotation, lead/lag or X-axis mode changes.
        /// </summary>
        protected Polyline m_RotationArc = null;
        protected TextBlock m_LeadLagLabel = null;
        /// <summary>
        /// Order matters. InitializeComponent must create PcCanvas and the legends first. The model
        /// must then add its six lines to the canvas using the current brushes and phase labels.
        /// The axis labels must exist before UpdateAxisLabels writes their text.
        /// </summary>
        public PolarChart()
        {
            InitializeComponent();

            this.DataContext = m_Model;
            mg.ValueModel.UserFormControl.RegisterUserControlModel(m_Model);

            ILegend.Foreground = m_IBrush;
            VLegend.Foreground = m_VBrush;

            m_LeadLagLabel = null;
            m_LeadLagLabel = new TextBlock();
            // Fixed canvas position near the top right, beside the rotation arc, which is centred
            // at (190, 10).
            Canvas.SetLeft(m_LeadLagLabel, 197);
            Canvas.SetTop(m_LeadLagLabel, 11);
            m_LeadLagLabel.Foreground = Brushes.Maroon;
            PcCanvas.Children.Add(m_LeadLagLabel);
            m_Model.Init(this);
            AddAxisLabels();
            AddRotationArc();
            UpdateLeadLagLabel();
            UpdateAxisLabels();
        }
        protected void UpdateLeadLagLabel()
        {
            // Only LAG shows "Lag"; both LEAD and PlusMinus180 show "Lead".
            m_LeadLagLabel.Text = m_LeadLag == LeadLag.LAG ? "Lag" : "Lead";
        }
        /// <summary>
        /// Builds a 90-point quarter circle of radius 15 with an arrowhead showing the phase
        /// rotation direction. GetXY is called untranslated, so its centre (100, 100) shifted by
        /// (+90, -90) puts the arc centre at (190, 10).
        /// </summary>
        protected void AddRotationArc()
        {
            double X = 0, Y = 0;
            m_RotationArc = null;
            m_RotationArc = new Polyline();
            m_RotationArc.Stroke = Brushes.Maroon;
            m_RotationArc.StrokeThickness = 2;
            // Screen Y grows downward, so increasing angles turn clockwise on screen. CW sweeps
            // from 270 (top) up to 359 (right); CCW sweeps from 360 (right) down to 271 (top).
            int a = 270;
            int Dir = 1;
            if (m_Rotation == PhaseRotation.CCW)
            {
                a = 360;
                Dir = -1;
            }
            for (int i = 0; i < 90; i++)
            {
                GetXY(15, a, out X, out Y, true);
                X += 90;
                Y -= 90;
                m_RotationArc.Points.Add(new Point(X, Y));
                a += Dir;
            }
            // p is the last arc point. The two extra points form a barb that returns to p, which
            // draws the arrowhead at the end of the sweep.
            Point p = new Point(X, Y);
            if (m_Rotation == PhaseRotation.CCW)
            {
                X += 6;
                Y += 5;
                m_RotationArc.Points.Add(new Point(X, Y));
                X += 2;
                Y -= 5;
                m_RotationArc.Points.Add(new Point(X, Y));
            }
            else
            {
                X += 1.5;
                Y -= 7;
                m_RotationArc.Points.Add(new Point(X, Y));
                X -= 6;
                Y += 2;
                m_RotationArc.Points.Add(new Point(X, Y));
            }
            m_RotationArc.Points.Add(p);

            PcCanvas.Children.Add(m_RotationArc);
        }
        /// <summary>
        /// Removes the old polyline from the canvas before AddRotationArc adds a new one, so
        /// repeated mode changes do not stack arcs.
        /// </summary>
        protected void UpdateRotationArc()
        {
            PcCanvas.Children.Remove(m_RotationArc);
            m_RotationArc.Points.Clear();
            AddRotationArc();
        }
        /// <summary>
        /// Label i sits at screen angle 30*i and gets the text TranslatePhase(30*i). TranslatePhase
        /// is its own inverse modulo 360 (a mirror and/or a 180-degree shift), so this text is the
        /// phase that GetXY draws at that screen angle. Example with the defaults (CCW, LAG, LEFT):
        /// the label at screen angle 0, on the right, reads 180.
        /// </summary>
        protected void UpdateAxisLabels()
        {
            int Cnt = 0;
            for (int i = 0; i < m_AxisLabels.Count(); i++)
            {
                m_AxisLabels[i].Content = TranslatePhase(Cnt).ToString();
                Cnt += 30;
            }
        }
        /// <summary>
        /// Places the labels at radius 110, just outside the 100-pixel maximum vector length, using
        /// untranslated screen angles. The text written here is replaced by UpdateAxisLabels.
        /// Rotating each label by i + 90 makes it run tangent to the circle.
        /// </summary>
        protected void AddAxisLabels()
        {
            double X = 0, Y = 0;
            for (int i = 0; i < 360; i += 30)
            {
                ChartLabel l = new ChartLabel();
                l.Content = i.ToString();
                m_AxisLabels.Add(l);
                PcCanvas.Children.Add(l);
                GetXY(110, i, out X, out Y, true);
                l.AxisSetPosition(i + 90, X, Y);
            }
        }
        /// <summary>
        /// The six phase properties take "ampTag,angleTag" text. Index 0, 1 or 2 selects phase A, B
        /// or C of the voltage lines (Va-Vc) or current lines (Ia-Ic). SetTags ignores a value that
        /// does not split into exactly two parts.
        /// </summary>
        public string Va
        {
            set
            {
                SetTag(0, value, true);
            }
        }
        public string Vb
        {
            set
            {
                SetTag(1, value, true);
            }
        }
        public string Vc
        {
            set
            {
                SetTag(2, value, true);
            }
        }
        public string Ia
        {
            set
            {
                SetTag(0, value, false);
            }
        }
        public string Ib
        {
            set
            {
                SetTag(1, value, false);
            }
        }
        public string Ic
        {
            set
            {
                SetTag(2, value, false);
            }
        }
        /// <summary>
        /// The colour text is parsed by WPF's BrushConverter, so colour names and hex forms are
        /// accepted; see SetColor.
        /// </summary>
        public string IColor
        {
            set
            {
                SetColor(value, false);
            }
        }
        public string VColor
        {
            set 
            {
                SetColor(value, true);
            }
        }
        /// <summary>
        /// Case-insensitive. An unrecognised value keeps the current mode but still rebuilds the
        /// arc and relabels the axes. Vector lines pick up the new angles only on the next model
        /// Update.
        /// </summary>
        public string LeadLagMode
        {
            set
            {
                value = value.ToUpper();
                if (value == "LEAD")
                    m_LeadLag = LeadLag.LEAD;
                if (value == "LAG")
                    m_LeadLag = LeadLag.LAG;
                if (value == "PLUSMINUS180")
                    m_LeadLag = LeadLag.PlusMinus180;
                UpdateRotationArc();
                UpdateAxisLabels();
                UpdateLeadLagLabel();
            }
        }

        /// <summary>
        /// Any text other than "true", in any case, turns live reading off, and the model then
        /// loads every line from its tags.
        /// </summary>
        public string LiveUpdate
        {
            set
            {
                value = value.ToUpper();
                m_Model.m_bLiveUpdate = value == "TRUE" ? true : false;
            }
        }
        /// <summary>
        /// Follows the same pattern as LeadLagMode: case-insensitive, and unknown text leaves the
        /// orientation unchanged.
        /// </summary>
        public string XAxisMode
        {
            set
            {
                value = value.ToUpper();
                if (value == "LEFT")
                    m_XAxisOrientation = XAxisOrientation.LEFT;
                if (value == "RIGHT")
                    m_XAxisOrientation = XAxisOrientation.RIGHT;
                UpdateRotationArc();
                UpdateAxisLabels();
                UpdateLeadLagLabel();
            }
        }
        public string Rotation // CW - Only supports Clockwise
        {
            set
            {
                // The comparison is case-sensitive, and any other value, including "CCW", leaves
                // the rotation as it is.
                if (value == "CW")
                {
                    m_Rotation = PhaseRotation.CW;
                    UpdateRotationArc();
                    UpdateAxisLabels();
                }
            }
        }
        /// <summary>
        /// Needs exactly three comma-separated names, otherwise the value is ignored. The new list
        /// replaces the reference instead of changing the shared static list. Existing vector
        /// labels show the new names the next time Set runs.
        /// </summary>
        public string PhaseLabels
        {
            set
            {
                string[] l = value.Split(',');
                if (l.Count() == 3)
                    m_PhaseLabels = l.ToList();
            }
        }
        /// <summary>
        /// The as cast yields null if the converted brush is not a SolidColorBrush. After the
        /// legends are reassigned, RefreshLines rebuilds only the lines of the changed kind. The
        /// rebuilt lines stay hidden until the next model Update draws them.
        /// </summary>
        protected void SetColor(string s, bool bVoltage)
        {
            BrushConverter BrushConverter = new BrushConverter();
            SolidColorBrush MyBrush = BrushConverter.ConvertFromString(s) as SolidColorBrush;
            if (bVoltage)
                m_VBrush = MyBrush;
            else
                m_IBrush = MyBrush;
            ILegend.Foreground = m_IBrush;
            VLegend.Foreground = m_VBrush;
            ILine.Stroke = m_IBrush;
            m_Model.RefreshLines(bVoltage);
        }
        /// <summary>
        /// Ndx must be 0 to 2, matching the three lines of each kind that the model creates in
        /// Init.
        /// </summary>
        protected void SetTag(int Ndx, string s, bool bVoltage)
        {
            if (bVoltage)
                m_Model.m_Voltages[Ndx].SetTags(s);
            else
                m_Model.m_Currents[Ndx].SetTags(s);
        }
        /// <summary>
        /// Maps a measured phase in degrees to the screen angle used by GetXY. CW mirrors it (360 -
        /// p), any mode except LAG mirrors it again, LEFT adds 180, and the result is taken % 360.
        /// Example: CW, LAG, LEFT with phase 30 gives 330, then 510, then 150. C# % keeps the
        /// dividend's sign, so a negative result can come back (for example -90 with CCW, LAG and
        /// RIGHT); Sin and Cos still place it correctly.
        /// </summary>
        public double TranslatePhase(double Phase)
        {
            if (m_Rotation == PhaseRotation.CW)
                Phase = 360 - Phase;
            if (m_LeadLag != LeadLag.LAG)
                Phase = 360 - Phase;
            if (m_XAxisOrientation == XAxisOrientation.LEFT)
                Phase += 180;
            Phase = Phase % 360;
            return Phase;
        }
        /// <summary>
        /// Converts polar to canvas coordinates around the centre (100, 100), with Amp in pixels.
        /// Because canvas Y grows downward, positive angles turn clockwise on screen. Example:
        /// GetXY(110, 90, ..., true) gives (100, 210), directly below the centre. Axis labels and
        /// the rotation arc pass true because they already work in screen angles.
        /// </summary>
        public void GetXY(double Amp, double InPhase, out double X, out double Y, bool bNoTranslatePhase = false)
        { // 0 is to the right
            
            double Phase = InPhase;
            if (!bNoTranslatePhase)
                Phase = TranslatePhase(InPhase);
            X = Cos(Phase) * Amp + 100;
            Y = 100 + Sin(Phase) * Amp;
        }
        /// <summary>
        /// These degree-based helpers are used for all chart geometry; aTan returns its result in
        /// degrees.
        /// </summary>
        public static double Sin(double x)
        {
            return Math.Sin(x * 2 * Math.PI / 360);
        }
        public static double Cos(double x)
        {
            return Math.Cos(x * 2 * Math.PI / 360);
        }
        public static double aTan(double x)
        {
            return Math.Atan(x) / 2 / Math.PI * 360;
        }
    }                       
    public class ChartPhaseLabel : TextBlock
    {
        protected PolarChart m_PolarChart = null;
        private ChartPhaseLabel(PolarChart pc)
        {
            m_PolarChart = pc;
        }
        private void Update()
        {
        }
    }
    /// <summary>
    /// Holds the six vector lines and the per-kind scaling maxima. The chart calls Init once from
    /// its constructor, and Refresh or UpdateLiveRead redraws every line.
    /// </summary>
    public class PolarChartModel : BasePropertyChangeModel
    {
        protected PolarChart m_Chart = null;
        /// <summary>
        /// Each holds the largest current or voltage amplitude from the last Update. Every line is
        /// drawn as a percentage of the maximum for its own kind, so the largest vector reaches
        /// radius 100.
        /// </summary>
        public double m_IMax = 100;
        public double m_VMax = 100;
        public List<VectorLine> m_Voltages = new List<VectorLine>();
        public List<VectorLine> m_Currents = new List<VectorLine>();

        /// <summary>
        /// Creates the lines in phase order so that list index equals phase index. Each line adds
        /// its shapes to the chart canvas straight away.
        /// </summary>
        public void Init(PolarChart pc)
        {
            m_Chart = pc;
            for (int ii = 0; ii < 3; ii++)
            {
                m_Voltages.Add(new VectorLine(m_Chart, true, ii));
                m_Currents.Add(new VectorLine(m_Chart, false, ii));
            }
        }
        /// <summary>
        /// Re-running Init on each line removes its old shapes and creates new ones with the
        /// chart's current brush.
        /// </summary>
        public void RefreshLines(bool bVoltage)
        {
            if (bVoltage)
            {
                foreach (VectorLine vl in m_Voltages)
                    vl.Init();
            }
            else
            {
                foreach (VectorLine vl in m_Currents)
                    vl.Init();
            }
        }
        /// <summary>
        /// Needs two passes. The first loads every amplitude and finds the maxima; the second
        /// draws, because each line's length depends on the maximum of all three. Example: voltage
        /// amplitudes 240, 120 and 0 give VMax 240, radii 100 and 50, and a hidden third line.
        /// </summary>
        public void Update()
        {
            m_IMax = 0;
            m_VMax = 0;
            for (int ii = 0; ii < 3; ii++)
            {
                VectorLine v = m_Voltages[ii];
                VectorLine i = m_Currents[ii];
                // A line reads live values only when live update is on and it has no amplitude
                // tag; otherwise it loads from its tags. The live keys use the 1-based phase
                // number, so index 0 reads the V1 Amp and Phase keys.
                if (m_bLiveUpdate && v.m_AmpTag == null)
                {
                    v.m_Amp = mg.DoubleTryParse(mg.ValueModel.GetPmmReading("Pmm.V" + (ii + 1).ToString() + ".Amp"));
                    v.m_Angle = mg.DoubleTryParse(mg.ValueModel.GetPmmReading("Pmm.V" + (ii + 1).ToString() + ".Phase"));
                }
                else
                {
                    v.LoadFromPool();
                }
                if (m_bLiveUpdate && i.m_AmpTag == null)
                {
                    i.m_Amp = mg.DoubleTryParse(mg.ValueModel.GetPmmReading("Pmm.I" + (ii + 1).ToString() + ".Amp"));
                    i.m_Angle = mg.DoubleTryParse(mg.ValueModel.GetPmmReading("Pmm.I" + (ii + 1).ToString() + ".Phase"));
                }
                else
                {
                    i.LoadFromPool();
                }
                // The maxima restart at 0 on each Update. If every amplitude of a kind is zero or
                // negative, the maximum stays 0 and Set hides those lines.
                if (v.m_Amp > m_VMax)
                    m_VMax = v.m_Amp;
                if (i.m_Amp > m_IMax)
                    m_IMax = i.m_Amp;
            }
            for (int ii = 0; ii < 3; ii++)
            {
                m_Voltages[ii].UpdateChart();
                m_Currents[ii].UpdateChart();
            }
        }

        public override void Refresh()
        {
            Update();
        }
        /// <summary>
        /// Both overrides lead into Update, so a live-read tick and an explicit refresh do the same
        /// work.
        /// </summary>
        public override void UpdateLiveRead()
        {
            Refresh();
        }
    }
    /// <summary>
    /// A label of fixed 35 by 24 size that can be rotated and placed so that a chosen point of it
    /// lands on a given canvas point. Axis labels use AxisSetPosition; vector phase labels use
    /// SetPosition.
    /// </summary>
    public class ChartLabel : Label
    {
        double m_DistanceToBottomCenter = 0;
        double m_DistanceToCenter = 0;
        double m_CenterAngle = 0;
        double m_OffsetAngle = 0;
        double m_BottomCenterX = 0;
        double m_BottomCenterY = 0;

        /// <summary>
        /// Precomputes geometry from the fixed size. The distance from the top-left corner to the
        /// bottom centre is sqrt(24^2 + 17.5^2) = 29.7, and to the centre sqrt(12^2 + 17.5^2) =
        /// 21.2. The diagonal angles are atan(24 / 17.5) = 53.9 and atan(12 / 17.5) = 34.4 degrees.
        /// These values are not recomputed if Width or Height change later.
        /// </summary>
        public ChartLabel()
        {
            Width = 35;
            Height = 24;
            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            m_DistanceToBottomCenter = Math.Sqrt(Height * Height + Width / 2 * (Width / 2));
            m_DistanceToCenter = Math.Sqrt(Height / 2 * Height / 2 + Width / 2 * (Width / 2));
            m_OffsetAngle = PolarChart.aTan(Height / (Width / 2));
            m_CenterAngle = PolarChart.aTan(Height / 2 / (Width / 2));
            m_BottomCenterX = Width / 2;
            m_BottomCenterY = Height;
        }
        /// <summary>
        /// Used for vector labels with the translated phase angle. Labels between 90 and 270 are
        /// turned a further 180 degrees so their text does not read upside down, and Dir flips the
        /// offset signs in the lower quadrants. A negative angle matches no quadrant, so both
        /// offsets stay 0 and the label's top-left corner sits on the anchor.
        /// </summary>
        public void SetPosition(double Angle, double x, double y)
        {
            bool Q1 = Angle >= 0 && Angle < 90;
            bool Q2 = Angle >= 90 && Angle < 180;
            bool Q3 = Angle >= 180 && Angle < 270;
            bool Q4 = Angle >= 270;
            double Angle2 = (Q2 || Q3) ? Angle + 180 : Angle;
            double Dir = (Q3 || Q4) ? -1 : 1;
            double xOffset = 0;
            double yOffset = 0;

            if (Q1 || Q3)
            {
                xOffset = PolarChart.Cos(Angle) * Width / 2 * Dir;
                yOffset = PolarChart.Sin(Angle + m_OffsetAngle) * m_DistanceToBottomCenter * Dir;
            }
            if (Q2 || Q4)
            {
                yOffset = PolarChart.Sin(180 - Angle + m_OffsetAngle) * m_DistanceToBottomCenter * Dir;
                xOffset = (PolarChart.Cos(180 - Angle) * Width/2 + PolarChart.Cos(90 - (180 - Angle)) * Height) * Dir;
            }
            LayoutTransform = new RotateTransform(Angle2);
            Canvas.SetLeft(this, x - xOffset);
            Canvas.SetTop(this, y - yOffset);
        }
        /// <summary>
        /// Rotates the label by Angle and shifts its layout box so the box is centred on (x, y).
        /// Here the quadrant bounds include the upper edge, unlike in SetPosition. Example: Angle
        /// 90 (the axis label at screen angle 0) has a 24 by 35 rotated box, and the offsets are
        /// cos(55.6) * 21.2 = 12 and sin(124.4) * 21.2 = 17.5, half of each side. Angle 0 gives
        /// 17.5 and 12 for the unrotated 35 by 24 box.
        /// </summary>
        public void AxisSetPosition(double Angle, double x, double y)
        {
            Angle %= 360;
            bool Q1 = Angle >= 0 && Angle <= 90;
            bool Q2 = Angle > 90 && Angle <= 180;
            bool Q3 = Angle > 180 && Angle <= 270;
            bool Q4 = Angle > 270;
            double Angle2 = Angle;
            double xOffset = 0;
            double yOffset = 0;
            double stage = Angle;
            if (Q1)
            {
                xOffset = PolarChart.Cos(Angle - m_CenterAngle) * m_DistanceToCenter;
                yOffset = PolarChart.Sin(Angle + m_CenterAngle) * m_DistanceToCenter;
            }
            if (Q2)
            {
                stage -= 90;
                xOffset = PolarChart.Sin(stage + m_CenterAngle) * m_DistanceToCenter;
                yOffset = PolarChart.Cos((Angle - m_CenterAngle) - 90) * m_DistanceToCenter;
            }
            if (Q4)
            {
                stage -= 90 * 3;
                xOffset = PolarChart.Cos(stage) * Height / 2 + PolarChart.Cos(90 - stage) * Width / 2;
                yOffset = PolarChart.Sin(90 - stage) * Width / 2 + PolarChart.Sin(stage) * Height / 2;
            }
            if (Q3)
            {
                stage -= 90 * 2;
                xOffset = PolarChart.Sin(90 - stage) * Width / 2 + PolarChart.Cos(90 - stage) * Height / 2;
                yOffset = PolarChart.Sin(stage) * Width / 2 + PolarChart.Cos(stage) * Height / 2;
            }
            
            LayoutTransform = new RotateTransform(Angle2);
            Canvas.SetLeft(this, x - xOffset);
            Canvas.SetTop(this, y - yOffset);
        }
    }
    /// <summary>
    /// One phase vector of one kind: a line from the tip to the centre, a notched arrowhead and a
    /// phase-name label, all on the chart canvas. Amplitude and angle come either from the model's
    /// live read or from the two tags given to SetTags.
    /// </summary>
    public class VectorLine
    {
        protected Line m_Line = null;
        protected Polygon m_Head = null;
        protected PolarChart m_Chart;
        public ChartLabel m_Label = null;
        protected Brush m_Color;
        protected bool m_bVoltage;
        protected int m_PhaseNdx;
        public double m_Amp;
        public double m_Angle;
        public string m_AmpTag = null;
        public string m_AngleTag = null;
        public VectorLine(PolarChart pc, bool bVoltage, int Phase) // 0 is A, 1 is B, 2 is C
        {
            m_bVoltage = bVoltage;
            m_PhaseNdx = Phase;
            m_Chart = pc;
            Init();
        }
        /// <summary>
        /// Can run more than once. Existing shapes are removed from the canvas first, so a rebuild
        /// leaves no stray copies. Only X1 and Y1 move later; X2 and Y2 stay at the centre (100,
        /// 100). The line is added last, so it draws over the arrowhead and label. All shapes start
        /// hidden.
        /// </summary>
        public void Init()
        {
            if (m_Line != null)
            {
                m_Chart.PcCanvas.Children.Remove(m_Line);
                m_Chart.PcCanvas.Children.Remove(m_Head);
                m_Chart.PcCanvas.Children.Remove(m_Label);
                m_Line = null;
                m_Head = null;
                m_Label = null;
            }
            // The brush is read from the chart at this point, which is why SetColor has to re-run
            // Init to change a line's colour.
            m_Color = m_bVoltage ? m_Chart.m_VBrush : m_Chart.m_IBrush;
            m_Line = new Line();
            m_Line.StrokeThickness = 4;
            m_Line.X2 = 100;
            m_Line.Y2 = 100;
            m_Line.X1 = 100;
            m_Line.Y1 = 100;
            DoubleCollection dc = new DoubleCollection();
            dc.Add(2);
            dc.Add(0);
            m_Line.StrokeDashArray = dc;
            m_Label = new ChartLabel();
            m_Label.Content = m_Chart.m_PhaseLabels[m_PhaseNdx];
            Canvas.SetLeft(m_Label, 100);
            Canvas.SetTop(m_Label, 100);
            m_Chart.PcCanvas.Children.Add(m_Label);
            m_Head = new Polygon();
            Visibility v = Visibility.Hidden;
            m_Line.Visibility = v;
            m_Label.Visibility = v;
            m_Head.Visibility = v;
            m_Head.Stroke = m_Color;
            m_Head.Fill = m_Color;
            m_Line.Stroke = m_Color;
            m_Label.Foreground = m_Color;
            m_Chart.PcCanvas.Children.Add(m_Head);
            m_Chart.PcCanvas.Children.Add(m_Line);
        }
        public void LoadFromPool()
        {
            m_Amp = mg.ValueModel.GetDouble(m_AmpTag);
            m_Angle = mg.ValueModel.GetDouble(m_AngleTag);
        }
        public void UpdateChart()
        {
            Set(m_Amp, m_Angle);
        }
        /// <summary>
        /// A tip left at the centre point means there is nothing to draw.
        /// </summary>
        protected bool IsVisible()
        {
            if (m_Line.X1 == 100 && m_Line.Y1 == 100)
                return false;
            return true;
        }
        /// <summary>
        /// Expects "ampTag,angleTag"; any other number of parts leaves both tags unchanged.
        /// </summary>
        public void SetTags(string s)
        {
            string[] l = s.Split(',');
            if (l.Count() == 2)
            {
                m_AmpTag = l[0];
                m_AngleTag = l[1];

            }
        }
        /// <summary>
        /// Declared virtual, so a subclass can override the scale. By default, current lines scale
        /// to IMax and voltage lines to VMax.
        /// </summary>
        protected virtual double GetBase()
        {
            if (!m_bVoltage)
                return m_Chart.m_Model.m_IMax;
            return m_Chart.m_Model.m_VMax;
        }
        /// <summary>
        /// The length in pixels is the amplitude as a percentage of its kind's maximum, so the
        /// largest vector is 100 pixels. The arrowhead tip is the line end. Its two barbs sit 12
        /// pixels back and 10 pixels to either side along the perpendicular (sin, -cos) of the
        /// translated angle, and the notch point sits 7 pixels back. The label sits 20 pixels back.
        /// Example: amplitude 50 of maximum 100 at phase 0 with the defaults draws toward screen
        /// angle 180, with the tip at (50, 100) and the barbs at (62, 110) and (62, 90).
        /// </summary>
        public void Set(double Amp, double Phase)
        {
            double Base = GetBase();
            Visibility v = Visibility.Hidden;
            // A zero or negative value for either the base or the amplitude leaves all three
            // shapes hidden.
            if (Base > 0 && Amp > 0)
            {
                double Percent = Amp / Base * 100;
                double x;
                double y;
                m_Chart.GetXY(Percent, Phase, out x, out y);
                m_Line.X1 = x;
                m_Line.Y1 = y;
                m_Head.Points.Clear();
                m_Head.Points.Add(new Point(m_Line.X1, m_Line.Y1));
                double A = 12;
                double feather = 7;
                double HeadX;
                double HeadY;
                m_Chart.GetXY(Percent - A, Phase, out HeadX, out HeadY);
                double HeadBottomX;
                double HeadBottomY;
                m_Chart.GetXY(Percent - feather, Phase, out HeadBottomX, out HeadBottomY);
                double Width = 10;
                double dPhase = m_Chart.TranslatePhase(Phase);
                double xOffset = PolarChart.Sin(dPhase) * Width;
                double yOffset = PolarChart.Cos(dPhase) * Width;
                m_Head.Points.Add(new Point(HeadX + xOffset, HeadY - yOffset));
                m_Head.Points.Add(new Point(HeadBottomX, HeadBottomY));
                xOffset = PolarChart.Sin(dPhase + 180) * Width;
                yOffset = PolarChart.Cos(dPhase + 180) * Width;
                m_Head.Points.Add(new Point(HeadX + xOffset, HeadY - yOffset));
                A = 20;
                double labelX;
                double labelY;
                m_Chart.GetXY(Percent - A, Phase, out labelX, out labelY);
                // The label text is re-read on every draw, so a PhaseLabels change appears on the
                // next redraw.
                m_Label.Content = m_Chart.m_PhaseLabels[m_PhaseNdx];
                m_Label.SetPosition(dPhase, labelX, labelY);

                v = IsVisible() ? Visibility.Visible : Visibility.Hidden;
            }
            m_Line.Visibility = v;
            m_Label.Visibility = v;
            m_Head.Visibility = v;
        }
    }
    /// <summary>
    /// Parses one reply line of the form "&lt;sender address&gt;  --  &lt;reply&gt;" into its
    /// fields. IsValid is true only when parsing succeeds and the first piece is a valid IP
    /// address.
    /// </summary>
    public class DallenoDeviceInfo
    {
        private string _DeviceType;
        private string _StringIpAddress;
        private string _SN;
        private string _Model;
        private string _FirmwareVer;
        private string _BootloaderVer;
        private bool _IsSimulator;
        private bool _IsBFmode;
        private bool _IsValid;

        public IPAddress IpAddress;

        /// <summary>
        /// Returns the raw text given to the constructor.
        /// </summary>
        public string DisplayString
        {
            get { return _InfoString; }
        }
        public string DeviceType
        {
            get { return _DeviceType; }
        }
        public string StringIpAddress
        {
            get { return _StringIpAddress; }
        }
        public string SN
        {
            get { return _SN; }
        }
        public string Model
        {
            get { return _Model; }
        }
        public string FirmwareVer
        {
            get { return _FirmwareVer; }
        }
        public string BootloaderVer
        {
            get { return _BootloaderVer; }
        }
        public bool IsSimulator
        {
            get { return _IsSimulator; }
        }
        public bool IsBFmode
        {
            get { return _IsBFmode; }
        }
        public bool IsValid
        {
            get { return _IsValid; }
        }

        private string _InfoString = string.Empty;
        /// <summary>
        /// Stays "(0)" unless the reply has a seventh dash-separated piece.
        /// </summary>
        public string TimeSinceBoot = "(0)";

        public DallenoDeviceInfo(string infoString)
        {
            _InfoString = infoString;

            bool test1 = ParseDeviceInfo(infoString);
            // IpAddress is assigned even when parsing failed. TryParse returns false for a null or
            // malformed string, which makes IsValid false.
            bool test2 = IPAddress.TryParse(_StringIpAddress, out IpAddress);

            _IsValid = test1 & test2;
        }

        /// <summary>
        /// Splits on every '-' and drops empty pieces, so the "  --  " separator leaves the address
        /// as piece 0, and any dashes inside the reply split it further. Piece 1 is the device type
        /// and piece 2 the serial. With more than three pieces, a simulator takes piece 3 as its
        /// firmware; other devices take piece 3 as the model, pieces 4 and 5 as firmware and
        /// bootloader when there are at least six, and piece 6 as time since boot.
        /// </summary>
        public bool ParseDeviceInfo(string infoString)
        {
            try
            {
                // Both flag checks scan the whole text case-insensitively. "BF-" is only tested
                // when "Simulator" is absent, so at most one flag is set.
                if (infoString.IndexOf("Simulator", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    _IsSimulator = true;
                }
                else if (infoString.IndexOf("BF-", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    _IsBFmode = true;
                }

                // Parse device infor
                string[] splitted = infoString.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);

                if (splitted.Length < 2)
                    return false;

                _StringIpAddress = splitted[0].Trim();
                _DeviceType = splitted[1].Trim();
                _SN = splitted[2].Trim();

                if (splitted.Length > 3)
                {
                    if (_IsSimulator)
                    {
                        _FirmwareVer = splitted[3].Trim();
                        _BootloaderVer = string.Empty;
                    }
                    else
                    {
                        _Model = splitted[3];
                        if (splitted.Length >= 6)
                        {
                            _FirmwareVer = splitted[4].Trim();
                            _BootloaderVer = splitted[5].Trim();
                        }
                        if(splitted.Length >= 7)
                        {
                            TimeSinceBoot = splitted[6].Trim();
                        }
                    }
                }
                else // For other device, such as BF
                {
                    _Model = string.Empty;
                }
            }
            catch
            {
                // Any exception while parsing, such as indexing a piece that is not present, makes
                // the result false.
                return false;
            }
            return true;
        }
    }
    /// <summary>
    /// Sends a search message from every local IPv4 address and reports replies that contain one of
    /// the filter strings through DeviceDetected. One background task per client blocks in Receive
    /// until Canceled is set, and ShutDown closes the clients to end those tasks.
    /// </summary>
    public class MsUdpScanner
    {
        /// <summary>
        /// Invoked on a background receive thread, under LockDeviceMessage, so calls coming from
        /// different clients never overlap. A handler that touches WPF elements has to dispatch to
        /// the UI thread.
        /// </summary>
        public Action<DallenoDeviceInfo> DeviceDetected;
        public bool Canceled;

        /// <summary>
        /// Counts search rounds. Only sends from client 0 increment it, and after more than 1000
        /// rounds the scanner cancels itself.
        /// </summary>
        private int _TimeoutCounter;

        private readonly object LockDeviceMessage = new object();
        /// <summary>
        /// Every search goes to port 8001 at the address from the application settings, regardless
        /// of the local port passed to the constructor.
        /// </summary>
        private readonly IPEndPoint IPEndPoint_1 = new IPEndPoint(IPAddress.Parse(Properties.Settings.Default.DeviceSearchAddress), 8001);
        private readonly List<UdpClient> UDP_ClientList = new List<UdpClient>();
        private readonly List<string> _FilterList;
        /// <summary>
        /// If binding a client to the given port throws, the clients bound so far are closed and
        /// setup is retried with port 0, which lets the system pick a free port for each address.
        /// Canceled is reset after ShutDown sets it; otherwise the receive loops would end at once.
        /// An exception during the retry propagates to the caller.
        /// </summary>
        public MsUdpScanner(List<string> filterList, int port = 8001)
        {
            _FilterList = filterList;

            try
            {
                SetupUdpClient(port);
            }
            catch
            {
                ShutDown();
                UDP_ClientList.Clear();
                Canceled = false;
                SetupUdpClient(0);
            }

            // index is copied so that each task gets its own value instead of the loop variable
            // shared across iterations.
            for (int i = 0; i < UDP_ClientList.Count; i++)
            {
                int index = i;
                System.Threading.Tasks.Task.Run(() =>
                {
                    ReceiveData(index);
                });
            }
        }
        /// <summary>
        /// Closing a client makes its blocked Receive throw, and because Canceled is already true,
        /// the loop then exits.
        /// </summary>
        public void ShutDown()
        {
            try
            {
                Canceled = true;
                for (int i = 0; i < UDP_ClientList.Count; i++)
                {
                    UDP_ClientList[i]?.Close();
                    UDP_ClientList[i]?.Dispose();
                }
            }
            catch
            {
                // receive task is still working. Drop the exeption.
            }
        }

        /// <summary>
        /// One call is one search round; callers repeat it to keep searching.
        /// </summary>
        public void SendOutSearch()
        {
            for (int i = 0; i < UDP_ClientList.Count; i++)
            {
                SendSearch(i);
            }
        }

        private void SetupUdpClient(int port)
        {
            // GetNetworkCards can return no endpoints, in which case no client exists and searches
            // send nothing.
            foreach (IPEndPoint ep in GetNetworkCards(port))
            {
                UdpClient client = new UdpClient(ep);
                UDP_ClientList.Add(client);
            }
        }

        /// <summary>
        /// Once the scanner is canceled, the next send shuts it down instead of sending.
        /// </summary>
        private void SendSearch(int index)
        {
            if (Canceled)
            {
                ShutDown();
                return;
            }
            try
            {
                Byte[] sendBytes = Encoding.ASCII.GetBytes("DALLENO");
                UDP_ClientList[index].Send(sendBytes, sendBytes.Length, IPEndPoint_1);
                if (index == 0)
                {
                    _TimeoutCounter++;
                    if (_TimeoutCounter > 1000)
                    {
                        Canceled = true;
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception in Sending: " + e.Message);
            }
        }
        /// <summary>
        /// Each reply is checked against the filters in order and reported at most once, for the
        /// first filter it contains. A reply starting with "SP-" becomes "SPI-" before parsing. The
        /// reported text puts the sender address before the "  --  " separator that the parser
        /// splits on.
        /// </summary>
        private void ReceiveData(int index)
        {
            IPEndPoint ep = new IPEndPoint(IPAddress.Any, 0);
            while (!Canceled)
            {
                try
                {
                    Byte[] receiveBytes = UDP_ClientList[index].Receive(ref ep);
                    string returnData = Encoding.ASCII.GetString(receiveBytes);
                    if (!string.IsNullOrEmpty(returnData))
                    {
                        for (int i = 0; i < _FilterList.Count; i++)
                        {
                            if (returnData.Contains(_FilterList[i]))
                            {
                                if (returnData.StartsWith("SP-"))
                                {
                                    returnData = returnData.Insert(2, "I");
                                }
                                DallenoDeviceInfo device = new DallenoDeviceInfo(string.Format("{0}  --  {1}", ep.Address, returnData));
                                lock (LockDeviceMessage)
                                {
                                    DeviceDetected?.Invoke(device);
                                }
                                break;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // After ShutDown, Receive throws as the socket closes; the message is printed
                    // only while the client still has a socket.
                    if (UDP_ClientList[index].Client != null)
                        Console.WriteLine("Exception in Receiving: " + e.Message);
                }
            }
        }

        /// <summary>
        /// If the search address is loopback, only that address is bound; otherwise every address
        /// of this host is used. IPv6 addresses are skipped. A lookup failure cancels the scanner
        /// and returns an empty array.
        /// </summary>
        private IPEndPoint[] GetNetworkCards(int port)
        {
            List<IPEndPoint> ipList = new List<IPEndPoint>();
            try
            {
                IPAddress[] ipAddressList = IPAddress.IsLoopback(IPEndPoint_1.Address) ? new[] { IPEndPoint_1.Address } : Dns.GetHostEntry(Dns.GetHostName()).AddressList;
                foreach (IPAddress hostIp in ipAddressList)
                {
                    if (hostIp.AddressFamily == AddressFamily.InterNetwork)
                    {
                        ipList.Add(new IPEndPoint(hostIp, port));
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(string.Format("Error getting prefixes: {0}", e));
                ipList = null;
                Canceled = true;
            }
            return ipList == null ? new IPEndPoint[0] : ipList.ToArray();
        }
    }
}
