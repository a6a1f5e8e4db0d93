/*
 * Plots up to six float arrays as traces on an inner panel, with axes, titles, two measuring
 * cursors, a zoom band, a drag rectangle, annotations and a value readout. Each panel paint first
 * computes the label margins, then XSCALE and YSCALE, then draws scales, traces, annotations,
 * cursors, readout, titles and rectangle in that order. Every pixel and data-point conversion
 * reads those shared scale and margin fields, so a conversion made outside a paint uses the values
 * left by the last paint or Init. Mouse and key handlers change cursor positions, trace offsets,
 * the selection and the rectangle, invalidate the changed areas and raise events so the host can
 * pan, zoom, move curves or edit annotations. LoadData runs Init(iCurve), which counts points
 * through AnalyzeData before any scaling. vInit_annotations must run before the annotation
 * methods, which dereference m_clsAnnotation.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Globalization;

namespace GraphCtrl
{
	/// <summary>
	/// Summary description for GraphCtrl.
	/// </summary>
	///
	public class GraphCtrl : System.Windows.Forms.UserControl
	{
		//Graphctrl.cs

		#region Class Member Declarations

		//Array of traces to plot
		private float[][] ARRDATA = new float[MAXCURVES][];

		//Upper limit on graph
		private float m_fGraphMax = 511;

		//Lower limit on graph
		private float m_fGraphMin;

		//number of curves defined
		private int NUMCURVES;

		//Max points defined
		private int MAXPOINTS;

		//X Coord
		private int XSIZE = 1;

		//Y coordinate
		private int YSIZE = 1;

		//Graph title
		private string m_strTitle = "";

		//Graph subtitle
		private string m_strSubTitle = "";

		//Subtitle color
		private Color m_clrSubTitle = Color.Black;

		//Upper right text
		private string m_strUpperRightText = "";

		//Upper right text color
		private Color m_clrUpperRightText = Color.Black;

		//upper right title font
		private Font m_fontUpperRightText =
			new Font("Arial",14,FontStyle.Bold);


		//Right cursor label
		private string m_strRightCursorLabel = "";		//

		//Left cursor label
		private string m_strLeftCursorLabel = "";		//

		//Display the Left cursor label
		private bool m_bDisplayLeftCursorLabel = false;

		//X Offsets
		private int [] XOFFSET = new int[MAXCURVES];
		/// <summary>
		/// Step size for keyboard moves. KeyDown sets it to 5 when two presses come less than
		/// KEYACCELTRIG ticks apart and to 1 otherwise; at 100 ns per DateTime tick that threshold
		/// is 0.1 s.
		/// </summary>
		private int KEYACCEL = 1;

		//Y Offsets
		private int [] YOFFSET = new int[MAXCURVES];

		//Trace Colors
		private Color [] ARRCOLOR = new Color[MAXCURVES];

		//Default X scale factor
		private float XSCALE = 0.9F;

		//Default Y scale factor
		private float YSCALE = 0.9F;

		//Point distance from ABL points
		private float m_fPointDistance;

		//Enable key input of cursors, gain control
		private bool m_bEnableKeyInput = true;

		//Y size minus 1
		private int m_iYSizeMinus1;

		//Graph Font Title
		private Font m_fontTitle = new Font("Arial",8,FontStyle.Regular);
		/// <summary>
		/// Paints the title and, in normal annotation size, the annotation descriptions.
		/// </summary>
		private SolidBrush m_brushTitle = new SolidBrush(Color.Black);

		//Graph sub-title font
		private Font m_fontSubTitle = new Font("Arial",18,FontStyle.Bold);

		//Pen brushes
		private SolidBrush m_brushBlack = new SolidBrush(Color.Black);


		//Left cursor
		private int CUR1POS;		//

		//Right cursor
		private int CUR2POS;		//

		//Graph mode , 0=Navigate, 1=Select
		private int GRMODE;

		//Graph selection
		private int GRSELECT;

		//Refresh the graph
		private bool m_bRefreshGraph = true;

		//Right cursor label font
		private Font m_fontRightCursor = new Font("Arial",8,FontStyle.Regular);
		/// <summary>
		/// Paints both cursor labels; vSet_right_cursor_font replaces it together with the cursor
		/// font.
		/// </summary>
		private SolidBrush m_brushRightCursor = new SolidBrush(Color.Black);
		/// <summary>
		/// Filled by vDraw_right_cursor_label_region. Its X places the label, and DrawCursors
		/// compares the paint clip with it so that a label-only repaint skips redrawing the cursor
		/// lines.
		/// </summary>
		private Rectangle m_rectRightCursorLabel = new Rectangle();
		private Rectangle m_rectLeftCursorLabel = new Rectangle();

		//Center of the panel along the X axis
		private int XCENTER;

		//Center of the panel along the Y axis
		private int YCENTER;

		//Key press times for key acceleration
		private long KEYTIMEOLD;

		/// <summary>
		/// DateTime ticks of the latest key press; KEYTIMEOLD keeps the previous one for the
		/// acceleration test.
		/// </summary>
		private long KEYTIMENEW;

		//Maximum curves
		public const int MAXCURVES = 6;

		//Graph modes
		public const int GRMODENAV = 0;
		/// <summary>
		/// GRMODE values: in navigate mode the arrow keys cycle the selection, and in select mode
		/// they move the selected item.
		/// </summary>
		public const int GRMODESEL = 1;

		//Graph selections
		public const int GRSELCUR1 = 0;
		/// <summary>
		/// GRSELECT values 0 and 1 pick a cursor, and any value from 2 up picks trace GRSELECT - 2,
		/// which is why TraceSel adds 2.
		/// </summary>
		public const int GRSELCUR2 = 1;
		/// <summary>
		/// Neither 0 nor 1, so DrawCursors falls to its last branch and draws both cursors solid.
		/// </summary>
		public const int GRSELCURNONE = 65535;

		//Key accelerating, make trigger time smaller for less acceleration
		private const long KEYACCELTRIG = 1000000;

		//Title Y offset
		private const int iYTitleOffset = 1;

		//Cursor label offset
		private const int c_iCursorLabelOffset = 5;

		//X label start
		private const int c_iXLabelStart = 5;

		//X major tick width
		private const int c_iXMajorTickWidth = 5;

		//Y tick height
		public const int c_iYTickHeight = 2;

		//Used for Zooming
		private Rectangle m_rectUpdateRegion = new Rectangle();

		//Zoom left
		private int m_iZoomLeft;

		//Zoom Right
		private int m_iZoomRight;

		//Zoom Offset
		private int m_iZoomOffset;

		//Bottom and Top cursor positions
		private int m_iCursorMaxPos;
		/// <summary>
		/// Top and bottom rows of the cursor lines and of the zoom band, both set by
		/// vSet_cursor_y_pos.
		/// </summary>
		private int m_iCursorMinPos;

		//Title rectangle
		private SizeF m_szfTitle = new SizeF();

		//graph scale , increase tick rate readability
		private int m_iMajorTickRate = 1;

		//final scale precision for horizontal axis
		public int m_iHorizontalScalePrecision = 2;

		//Right cursor region
		private int m_iRightCursorRegionStart;
		/// <summary>
		/// Horizontal strip around the right cursor, recorded during DrawCursors and invalidated by
		/// vDraw_right_cursor_region.
		/// </summary>
		private int m_iRightCursorRegionWidth;

		//Left cursor region
		private int m_iLeftCursorRegionStart;
		private int m_iLeftCursorRegionWidth;

		//Cursors
		public bool m_bRedrawCursorLabel;

		//Painting
		private bool m_bPainting;

		//Hide cursors
		private bool m_bHideCursors;

		//Cursor distance scale
		private float m_fCursorDistanceScale;

		//Inside cursor area
		private bool m_bInLeftCursorArea;
		/// <summary>
		/// Hover and drag flags. MouseMove sets the "InArea" flags, MouseDown turns them into
		/// "Moving", and m_bInhibitCursorDraw blocks nested handling while Application.DoEvents
		/// runs inside a drag.
		/// </summary>
		private bool m_bInRightCursorArea;
		private bool m_bLeftCursorMoving;
		private bool m_bRightCursorMoving;
		private bool m_bInhibitCursorDraw = false;

		//X Axis tick rate
		private int m_iFirstMinorTick;
		/// <summary>
		/// Data-point indices of the first minor and first major tick, plus the spacing between
		/// ticks in data points, used by the non-fixed X scales.
		/// </summary>
		private int m_iFirstMajorTick;
		private int m_iXAxisTickRate;

		//X axis label start value
		private float m_fXAxisTickLabelStartValue;

		//X axis label tick increment
		private float m_fXAxisLabelTickIncrement;

		//Panel points
		private Point m_ptStart = new Point(0,0);
		/// <summary>
		/// m_ptStart anchors drags and is moved forward after each reported delta; m_ptEnd is the
		/// free corner of the drag rectangle.
		/// </summary>
		private Point m_ptEnd = new Point(0,0);

		//On top of which trace in panel coordinates
		private int m_iOnTrace = -1;

		//Units for trace
		private string  m_strUnits = "";

		//X axis tick marker start
		private int m_iXAxisTickStart;

		//X axis label on tick
		private int m_iXAxisLabelOnTick;

		//Tick to start labelling on
		private int m_iXAxisLabelStartTick;

		//X axis label height
		private int m_iXAxisLabelHeight;

		//Draw fixed X axis scale
		private bool m_bXDrawFixedScale;

		//Draw fast X axis scale
		private bool m_bXDrawFastScale;

		//X max tick value
		private float m_fXMaxTickValue;

		//last pixel for drawing last value
		private int m_iLastPixel;

		//Number format
		private NumberFormatInfo m_NumFmtInfo;

		/// <summary>
		/// Shared pens: m_penBlack draws minor ticks and m_penMajor draws major ticks. Its width of
		/// 2 also enters the fixed-scale spacing test.
		/// </summary>
		private Brush m_brBlack = new SolidBrush(Color.Black);
		private Pen m_penBlack = new Pen(Color.Black,2);
		private Pen m_penMajor = new Pen(Color.Coral,2);

		//Drawing rectangle
		private bool m_bDrawRect;

		//Lef mouse button is down
		private bool m_bMouseDown;

		//Rectangle
		private Rectangle m_Rect = new Rectangle();

		//Have a rectangle
		private bool m_bHaveRect;

		//Move left cursor
		private bool m_bCanMoveLeftCursor = true;

		//data points per 1 x unit
		private float m_fDataPtsPerUnit;

		#endregion

		#region Annotation offline time vs mass class declarations

		//annotations
		private string m_strAnnotation = "";
		/// <summary>
		/// m_iAnnotationHeight is the half height of an annotation marker in pixels and the
		/// vertical hover tolerance. It is 15 or 7 by size, and in normal size the last title
		/// height overwrites it while drawing.
		/// </summary>
		private int m_iAnnotationTrace = -1;
		private int m_iAnnotationHeight = 15;

		#endregion

		#region Annotation offline time vs mass member declarations
		//following member declarations are supporting the annotation
		//functionality, used only when the Annotations processing
		//class is being used

		//To determnine when mouse positioned on an annotation
		private bool m_bZooming;
		/// <summary>
		/// Zoom and pan modes take priority over everything else in MouseMove.
		/// </summary>
		private bool m_bPanning;
		/// <summary>
		/// Per-trace annotation enable flags. They are allocated only by vInit_annotations and stay
		/// null until then.
		/// </summary>
		private bool[] m_bAnnotations;

		//Annotation processing class
		private clsAnnotation m_clsAnnotation;

		//Annotation to be displayed in graph window
		private bool m_bDisplayAnnotation = false;
		/// <summary>
		/// Location and text box of the annotation popup. m_bZoomFromLeftSide is latched only while
		/// the button is up, so a drag keeps moving the edge it started on.
		/// </summary>
		private Point m_pntAnnotation;
		private Rectangle m_rectAnnotation;
		private bool m_bZoomFromLeftSide;
		private eAnnotationSize m_eAnnotationSize;
		private int m_iAnnotationYCoord;

		#endregion
		//End of member declarations to support the annotatin class

		#region X Axis tick rate member data

		//X AXIS PRECISION
		private string m_strXAxisPrecision = "N0";

		//X axis tick values
		private float m_fYAxisTickRate;
		private int m_iYAxisMajorTickRate;
		private int m_iFirstMinorTickY;
		private float m_fYAxisMajorTickValue;
		private float m_fYAxisMajorTickValueInc;
		public string m_strYAxisUnits = "";
		private int m_iXAxisPrecision;		//X tick precision
		private int m_iYOffsetForXLabels;	//Y offset for the X Axis Ticks
		private int m_iXOffsetForYLabels;	//X Offset for the Y Axis Ticks

		/// <summary>
		/// When either flag is set, MouseMove grabs the selected trace and reports drags through
		/// OnMoveCurveData.
		/// </summary>
		private bool m_bVertPositioning;
		private bool m_bHorizPositioning;

		//Show the Max and min Y Axis values only
		private bool m_bShowYAxisMaxMinOnly;
		/// <summary>
		/// m_iYAxisUnits is the height of the Y units string plus 1. Paint reserves that space
		/// above the plot and the Y conversions add it back to find the bottom row.
		/// </summary>
		private int m_iYAxisUnits;
		private Font m_fntYAxisUnits;
		private bool m_bDrawHorizTicksOnly = true;
		private bool m_bVerticalScale;

		//Inhibit drawing when true
		private bool m_bInhibitDrawing;
		/// <summary>
		/// When greater than 0, AnalyzeData returns this value instead of measuring the loaded
		/// traces.
		/// </summary>
		private int m_iPreSetMaxPnts = -1;
		/// <summary>
		/// Extra X shift added by ToXPanelCoords; vSet_graph_start_offset resets it to 0.
		/// </summary>
		private int m_iPixelOffset;
		private bool m_bPinLastPointToLastPixel;
		/// <summary>
		/// Per-trace pen and brush, created in SetColor; the brush is also replaced by
		/// vSet_calc_min_max.
		/// </summary>
		private Pen[] m_penArrTrace = new Pen[MAXCURVES];
		private bool m_bShowYAxisCalcMaxMin;
		/// <summary>
		/// float.MaxValue marks a trace as having no calculated max or min, and the vertical scale
		/// skips such traces.
		/// </summary>
		private float[] m_fCalcTraceMax = new float[MAXCURVES];
		private float[] m_fCalcTraceMin = new float[MAXCURVES];
		private Brush[] m_brTrace = new Brush[MAXCURVES];
		private string[] m_strCalcUnits = new string[MAXCURVES];
		private bool m_bIgnoreClipping;
		private bool m_bDrawPointsOnly;
		private bool m_bDrawPointsAndLine;
		private bool m_bDrawMinorTicks = true;
		private int m_iLabelForTicks = 1;
		private int m_iDataPointSize = 8;
		private bool m_bDrawYAxisUnits;
		private string[] m_strXAxisLabels;
		/// <summary>
		/// Per-trace count of leading points that vDraw_points leaves without a dot.
		/// </summary>
		private int[] m_iStartIndexDrawPnts = new int[MAXCURVES];
		/// <summary>
		/// Pixel X of each X-axis hash mark, filled by vDrawHorizontalScaleFixed or
		/// vFill_hashmark_coord and read by ToXPanelCoords_pin1.
		/// </summary>
		public int[] m_iXCoordHashMark;
		public int m_iXAxisTickRateSeconds;
		/// <summary>
		/// Time in seconds of each data point. With m_iXAxisTickRateSeconds it places pinned points
		/// between hash marks.
		/// </summary>
		public int[] m_iPntTimeSeconds;
		private bool m_bGraphByPixels = false;
		private int m_iPixelsPerPoint = 1;
		/// <summary>
		/// Pixel X of the first and last point of the most recently drawn trace, used to bound the
		/// value readout.
		/// </summary>
		private int m_iFirstPoint = -1;
		private int m_iLastPoint = -1;
		public Rectangle m_rectYValue = new Rectangle();
		public string m_strYValue = "";
		private bool m_bValueAtCursor = false;
		/// <summary>
		/// Time of the last readout update; MouseMove refreshes the readout at most once every 100
		/// ms.
		/// </summary>
		private DateTime m_dtLastValueDisplayed = DateTime.Now;
		private Font m_fontYValue = new Font("Arial",12, FontStyle.Bold);
		private SolidBrush m_brushYValue = new SolidBrush(Color.Black);
		private int m_iNumDecPlacesValue;
		private float m_fYAxisStartValue;
		private bool m_bDrawFixedNumDataPoints = false;
		private bool m_bHaveMinorTicks = true;
		private int m_iNumMajorTicks = 1;
		private int m_iNumDataPoints = -1;

		#endregion

		#region Delegate Declarations

		/// <summary>
		/// Handler signatures for the events below; the control passes itself as the first
		/// argument.
		/// </summary>
		public delegate void RightCursorHandler(Object Hardware, RightCursorEventArgs RightCursorData);
		public delegate void LeftCursorHandler(Object Hardware, LeftCursorEventArgs LeftCursorData);
		public delegate void ZoomHandler(Object Hardware, ZoomEventArgs ZoomData);
		public delegate void PanHandler(Object Hardware, PanEventArgs PanData);
		public delegate void AddAnnotationHandler(Object Hardware, AddAnnotationEventArgs AnnotationData);
		public delegate void MoveCurveHandler(Object Hardware, MoveCurveEventArgs MoveCurveData);

		#endregion


		#region EventArg Class Declarations

		/// <summary>
		/// Carries the right cursor position in data points, raised while that cursor is dragged.
		/// </summary>
		public class RightCursorEventArgs : EventArgs
		{
			public readonly int m_iCursorPos;

			public RightCursorEventArgs(Int32 iData)
			{  m_iCursorPos = iData; } }

		public class LeftCursorEventArgs : EventArgs
		{
			public readonly int m_iCursorPos;

			public LeftCursorEventArgs(Int32 iData)
			{  m_iCursorPos = iData; }
		}

		/// <summary>
		/// Carries the drag distance in data points and which zoom edge is being moved.
		/// </summary>
		public class ZoomEventArgs : EventArgs
		{
			public readonly int m_iPos;
			public readonly bool m_bChangeFromLeft;

			public ZoomEventArgs(Int32 iData, bool bChangeFromLeft)
			{  m_iPos = iData; m_bChangeFromLeft = bChangeFromLeft; }
		}

		/// <summary>
		/// Carries the pan distance in data points; MouseMove passes false for both flags.
		/// </summary>
		public class PanEventArgs : EventArgs
		{
			public readonly int m_iPos;
			public readonly bool m_bLeft;
			public readonly bool m_bRight;

			public PanEventArgs(Int32 iData, bool bLeft, bool bRight)
			{  m_iPos = iData;
				m_bLeft = bLeft;
				m_bRight = bRight;  }
		}

		/// <summary>
		/// m_bAdd is true when no annotation exists at the clicked point, and false with the
		/// existing description when one does.
		/// </summary>
		public class AddAnnotationEventArgs : EventArgs
		{
			public readonly int m_iXDataPnt;
			public readonly int m_iCurve;
			public readonly Point m_pntCoord;
			public readonly bool m_bAdd;
			public readonly string m_strDescription;

			public AddAnnotationEventArgs(int iCurve, int iXDataPnt,
				Point pntCoord, bool bAdd, string strDesc)
			{
				m_iXDataPnt = iXDataPnt;
				m_iCurve = iCurve;
				m_pntCoord = pntCoord;
				m_bAdd = bAdd;
				m_strDescription = strDesc;
			}
		}

		/// <summary>
		/// Carries the drag delta in pixels, along Y when m_bVertical is true and along X
		/// otherwise.
		/// </summary>
		public class MoveCurveEventArgs : EventArgs
		{
			public readonly int m_iCurve;
			public readonly int m_iChange;
			public readonly bool m_bVertical;

			public MoveCurveEventArgs(int iCurve, int iChange, bool bVertical)
			{
				m_iCurve = iCurve;
				m_iChange = iChange;
				m_bVertical = bVertical;
			}
		}

		#endregion

		#region Event Declarations

		/// <summary>
		/// Raised from the mouse handlers. The control only reports changes; offsets, zoom and pan
		/// are applied by the host.
		/// </summary>
		public event RightCursorHandler OnRightCursorData;
		public event LeftCursorHandler OnLeftCursorData;
		public event ZoomHandler OnZoomData;
		public event PanHandler OnPanData;
		public event AddAnnotationHandler OnAnnotationData;
		public event MoveCurveHandler OnMoveCurveData;

		//Raised when the user hits the return key
		public event EventHandler GraphChangedEvent;

		//Raised when the F12 key is pressed
		public event EventHandler TabPressed;

		#endregion

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panel;

		/// <summary>
		/// Reads the panel size after InitializeComponent has created the panel. ClearData then
		/// calls Init, which finds no curves, leaves MAXPOINTS at 0 and skips the X scale.
		/// </summary>
		public GraphCtrl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			//Initialize traces to max
			ARRCOLOR = new Color[MAXCURVES];	//Line colors

			//Save size of panel
			XSIZE = panel.DisplayRectangle.Width;	//
			YSIZE = panel.DisplayRectangle.Height;	//

			//Subtract 1, so initial draw below works on initial draw
			m_iYSizeMinus1 = YSIZE - 1;

			// Needs the panel to exist, because the cursor bottom is taken from the panel height.
			vSet_cursor_y_pos();

			//Number of curves
			NUMCURVES = 0;	//

			//Clear point data, all curves
			ClearData();

			//make default cursor positions
			CUR1POS = 0;
			CUR2POS = 2;

			// The bold copy of the panel font replaces the plain reference on the next line and is
			// used for the Y axis labels.
			m_fntYAxisUnits = panel.Font;
			m_fntYAxisUnits = new Font (panel.Font, FontStyle.Bold);

			// Marks every trace's calculated max and min as unset.
			for (int iIndx = 0; iIndx < MAXCURVES; iIndx++)
			{
				m_fCalcTraceMax[iIndx] = float.MaxValue;
				m_fCalcTraceMin[iIndx] = float.MaxValue;
			}
		}

		/// <summary>
		/// Sets up annotation support once; later calls return at once, even with a different size.
		/// </summary>
		public void vInit_annotations( eAnnotationSize eSize )
		{
			//have already been initialized
			if (m_clsAnnotation != null) return;

			m_clsAnnotation = new clsAnnotation();
			// The Graphics created here is handed to the annotation class and kept for the life of
			// the control.
			m_clsAnnotation.m_Graphics = this.CreateGraphics();
			m_clsAnnotation.m_fntAnnotation = m_fontTitle;
			m_bAnnotations = new bool[MAXCURVES];
			m_eAnnotationSize = eSize;
			if ( eSize == eAnnotationSize.NORMAL ) m_iAnnotationHeight = 15;
			else m_iAnnotationHeight = 7;
		}

		/// <summary>
		/// Rebuilds the cursor distance label before invalidating, so the next paint shows the
		/// current distance.
		/// </summary>
		public void Redraw()
		{
			vCalc_right_cursor_label();
			panel.Invalidate ();
		}

		/// <summary>
		/// Stores the caller's array by reference. NUMCURVES grows only when the slot was empty, so
		/// replacing curve 2 twice still counts one curve. Init(iCurve) then recounts MAXPOINTS and
		/// rescales. Returns false for a null array or an index of MAXCURVES or more.
		/// </summary>
		public bool LoadData(float[] data, int iCurve)
		{
			bool bReturn = false;

			//Check for valid arguments
			if ((data != null) && (iCurve < MAXCURVES))
			{
				//Add one to number of curves
				if (ARRDATA[iCurve] == null) NUMCURVES += 1;

				ARRDATA[iCurve] = data;

				Init(iCurve);

				if (m_bRefreshGraph) panel.Invalidate();

				//Good return
				bReturn = true;
			}
			return bReturn;
		}

		/// <summary>
		/// Returns the stored array itself, the same object that was passed to LoadData, or null
		/// when the index is too large.
		/// </summary>
		public void vGet_data (out float[] fData, int iCurve)
		{
			if (iCurve < MAXCURVES)
			{
				fData = ARRDATA[iCurve];
			}
			else
			{
				fData = null;
			}
		}

		/// <summary>
		/// Resets all traces, offsets and colors, returns to navigate mode with the left cursor
		/// selected, then rescales through Init with no data.
		/// </summary>
		public void ClearData()
		{
			for (int i = 0; i < MAXCURVES; i++)
			{
				ARRDATA[i] = null;
				XOFFSET[i] = 0;		//clear offset
				YOFFSET[i] = 0;		//
				ARRCOLOR[i] = Color.Empty;
			}
			GRMODE = GRMODENAV;
			GRSELECT = GRSELCUR1;
			NUMCURVES = 0;
			m_strRightCursorLabel = "";
			Init();
			panel.Invalidate();
		}

		public void vReset_cursors ()
		{
			CUR1POS = 0;
			CUR2POS = 2;
		}

		//Clear the data of a single curve
		public void ClearCurve(int iCurve)
		{
			// Drops one trace and the count, but neither rescales nor invalidates; MAXPOINTS stays
			// as it was until the next Init.
			if ((iCurve < MAXCURVES) && (ARRDATA[iCurve] != null))
			{
				ARRDATA[iCurve] = null;
				if (NUMCURVES > 0) NUMCURVES -= 1;
			}
		}

		/// <summary>
		/// True only when the index is within range and that slot holds data.
		/// </summary>
		public bool bHaveCurve (int iCurve)
		{
			bool bReturn = false;
			if ((iCurve < ARRDATA.Length) && (ARRDATA[iCurve] != null))
				bReturn = true;

			return (bReturn);
		}

		/// <summary>
		/// Compares colors only. Because ClearData sets every slot to Color.Empty, asking for
		/// Color.Empty after a clear returns true.
		/// </summary>
		public bool bHaveCurve (Color clrTrace)
		{
			bool bReturn = false;
			for (int iIndex = 0; iIndex < MAXCURVES; iIndex++)
			{
				if (ARRCOLOR[iIndex] == clrTrace)
				{
					bReturn = true;
					break;
				}
			}
			return (bReturn);
		}

		/// <summary>
		/// Each call allocates a new pen and brush for the trace; an out-of-range index leaves
		/// everything unchanged and returns false.
		/// </summary>
		public bool SetColor(int iCurve, Color clr)
		{
			bool bReturn;

			if ((iCurve >= 0) && (iCurve < MAXCURVES))
			{
				ARRCOLOR[iCurve] = clr;
				// The trace pen is 1 pixel wide.
				m_penArrTrace[iCurve] = new Pen(clr,1);
				m_brTrace[iCurve] = new SolidBrush (clr);

				if (m_bRefreshGraph) panel.Invalidate();

				bReturn = true;
			}
			else
			{
				bReturn = false;
			}
			return (bReturn);
		}

		public Color GetColor(Int32 iCurve)
		{
			Color clrReturn;

			if ((iCurve >= 0) && (iCurve < MAXCURVES))
			{
				clrReturn = ARRCOLOR[iCurve];
			}
			else
			{
				clrReturn = Color.Empty;
			}

			return (clrReturn);
		}

			//Raise the event mechinism
		protected virtual void OnGraphChanged(EventArgs e)
		{
			if (GraphChangedEvent != null)
				GraphChangedEvent(this, e);
		}

		public float yscale
		{
			get { return YSCALE; }
			set{ YSCALE = value; }
		}

		public int CursorSel
		{
			get { return GRSELECT; }
			set{ GRSELECT = value; }
		}

		/// <summary>
		/// Trace index 0 becomes selection value 2, leaving 0 and 1 for the cursors.
		/// </summary>
		public int TraceSel
		{
			set{ GRSELECT = value + 2; }
		}


		public int ModeSet
		{
			set{ GRMODE = value; }
		}

		public float PointDistance
		{
			get{ return m_fPointDistance; }
			set{ m_fPointDistance = value; }
		}

		public string RightCursorLabel
		{
			get{ return m_strRightCursorLabel; }
			set{ m_strRightCursorLabel = value; }
		}

		public string LeftCursorLabel
		{
			get{ return m_strLeftCursorLabel; }
			set{ m_strLeftCursorLabel = value; }
		}

		public bool DisplayLeftCursorLabel
		{
			get{ return m_bDisplayLeftCursorLabel; }
			set{ m_bDisplayLeftCursorLabel = value; }
		}


		public bool EnableKeyInput
		{
			get{ return m_bEnableKeyInput; }
			set{ m_bEnableKeyInput = value; }
		}

		public int LeftCurPos
		{
			get{ return CUR1POS; }
			set{ CUR1POS = value; }
		}

		public int RightCurPos
		{
			get{ return CUR2POS; }
			set{ CUR2POS = value; }
		}

		public int XSize
		{
			get{ return XSIZE; }
		}

		public int YSize
		{
			get{ return YSIZE; }
		}

		public int YCenter
		{
			get{ return YCENTER; }
			set{ YCENTER = value; }
		}

		public int MaxDataPoints
		{
			get{ return MAXPOINTS; }
		}

		public float GraphMin
		{
			get { return m_fGraphMin; }
			set { m_fGraphMin = value; }
		}

		public float GraphMax
		{
			get { return m_fGraphMax; }
			set { m_fGraphMax = value; }
		}

		public string GraphTitle
		{
			get { return m_strTitle; }
			set { m_strTitle = value; }
		}

		public string GraphSubTitle
		{
			get { return m_strSubTitle; }
			set { m_strSubTitle = value; }
		}

		public Color GraphSubTitleColor
		{
			get { return m_clrSubTitle; }
			set { m_clrSubTitle = value; }
		}

		public string GraphUpperRightText
		{
			get { return m_strUpperRightText; }
			set { m_strUpperRightText = value; }
		}

		public int NumCurves
		{
			get{ return NUMCURVES; }
		}

		public int ZoomLeft
		{
			get { return m_iZoomLeft; }
			set { m_iZoomLeft = value; }
		}

		public int ZoomRight
		{
			get { return m_iZoomRight; }
			set { m_iZoomRight = value; }
		}

		public int ZoomOffset
		{
			get { return m_iZoomOffset; }
			set { m_iZoomOffset = value; }
		}

		public int TopOfCursor
		{
			get { return m_iCursorMinPos; }
		}

		public int BottomOfCursor
		{
			get { return m_iCursorMaxPos; }
		}

		public bool RefreshGraph
		{
			set { m_bRefreshGraph = value; }
		}

		public int[] YOffset
		{
			get { return YOFFSET; }
			set
			{
				YOFFSET = value;
			}
		}

		public Color[] TraceColors
		{
			get { return ARRCOLOR; }
			set { ARRCOLOR = value; }
		}

		public bool HideCursors
		{
			set { m_bHideCursors = value; }
		}

		public float CursorDistanceScale
		{
			get { return m_fCursorDistanceScale; }
			set { m_fCursorDistanceScale = value; }
		}

		public Font GetFontTitle
		{
			get { return m_fontTitle; }
		}

		public int XAxisTickRate
		{
			get { return m_iXAxisTickRate; }
			set { m_iXAxisTickRate = value; }
		}

		public float XAxisLabelTickIncrement
		{
			get { return m_fXAxisLabelTickIncrement; }
			set { m_fXAxisLabelTickIncrement = value; }
		}

		public float XAxisTickLabelStartValue
		{
			get { return m_fXAxisTickLabelStartValue; }
			set { m_fXAxisTickLabelStartValue = value; }
		}

		public int XAxisLabelOnTick
		{
			get { return m_iXAxisLabelOnTick; }
			set { m_iXAxisLabelOnTick = value; }
		}

		public int XAxisLabelStartTick
		{
			get { return m_iXAxisLabelStartTick; }
			set { m_iXAxisLabelStartTick = value; }
		}

		public int XAxisTickStart
		{
			get { return m_iXAxisTickStart; }
			set { m_iXAxisTickStart = value; }
		}

		public int MajorTickRate
		{
			get { return m_iMajorTickRate; }
			set { m_iMajorTickRate = value; }
		}

		public int FirstMinorTick
		{
			get { return m_iFirstMinorTick; }
			set { m_iFirstMinorTick = value; }
		}

		public int FirstMajorTick
		{
			get { return m_iFirstMajorTick; }
			set { m_iFirstMajorTick = value; }
		}

		public bool HaveRect
		{
			get { return m_bHaveRect; }
			set { m_bHaveRect = value; }
		}

		public float DataPntsPerUnit
		{
			get{ return m_fDataPtsPerUnit; }
			set{ m_fDataPtsPerUnit = value; }
		}

		public string Units
		{
			get { return m_strUnits; }
			set { m_strUnits = value; }
		}

		//Y axis tick rate
		public float YAxisTickRate
		{
			get { return m_fYAxisTickRate; }
			set { m_fYAxisTickRate = value; }
		}

		public int YAxisMajorTickRate
		{
			get { return m_iYAxisMajorTickRate; }
			set { m_iYAxisMajorTickRate = value; }
		}

		public int FirstMinorTickY
		{
			get { return m_iFirstMinorTickY; }
			set { m_iFirstMinorTickY = value; }
		}

		public float YAxisMajorTickValue
		{
			get { return m_fYAxisMajorTickValue; }
			set { m_fYAxisMajorTickValue = value; }
		}

		public float YAxisMajorTickValueInc
		{
			get { return m_fYAxisMajorTickValueInc; }
			set { m_fYAxisMajorTickValueInc = value; }
		}

		public Font GetGraphFont
		{
			get { return panel.Font; }
		}

		public bool DrawFixedXAxisScale
		{
			get { return m_bXDrawFixedScale; }
			set { m_bXDrawFixedScale = value; }
		}

		public bool DrawFastXAxisScale
		{
			get { return m_bXDrawFastScale; }
			set { m_bXDrawFastScale = value; }
		}

		public float MaxXAxisTickValue
		{
			get { return m_fXMaxTickValue; }
			set { m_fXMaxTickValue = value; }
		}

		public bool ShowYAxisMaxMinOnly
		{
			get { return m_bShowYAxisMaxMinOnly; }
			set { m_bShowYAxisMaxMinOnly = value; }
		}

		public NumberFormatInfo NumFmtInfo
		{
			set{ m_NumFmtInfo = value; }
		}

		public bool CanMoveLeftCursor
		{
			set { m_bCanMoveLeftCursor = value; }
		}

		public bool Zooming
		{
			get { return m_bZooming; }
			set { m_bZooming = value; }
		}

		public bool Panning
		{
			get { return m_bPanning; }
			set { m_bPanning = value; }
		}

		public bool VPositioning
		{
			get { return m_bVertPositioning; }
			set { m_bVertPositioning = value; }
		}

		public bool HPositioning
		{
			get { return m_bHorizPositioning; }
			set { m_bHorizPositioning = value; }
		}

		public bool DrawHorizTicksOnly
		{
			get { return m_bDrawHorizTicksOnly; }
			set { m_bDrawHorizTicksOnly = value; }
		}

		public bool VerticalScale
		{
			get { return m_bVerticalScale; }
			set { m_bVerticalScale = value; }
		}

		public bool InhibitDrawing
		{
			get { return m_bInhibitDrawing; }
			set { m_bInhibitDrawing = value; }
		}

		public int PreSetMaxPnts
		{
			get { return m_iPreSetMaxPnts; }
			set { m_iPreSetMaxPnts = value; }
		}

		public bool PinLastPntToLastPix
		{
			get { return m_bPinLastPointToLastPixel; }
			set { m_bPinLastPointToLastPixel = value; }
		}

		public bool ShowYAxisCalcMaxMin
		{
			get { return m_bShowYAxisCalcMaxMin; }
			set { m_bShowYAxisCalcMaxMin = value; }
		}

		public bool IgnoreClipping
		{
			get { return m_bIgnoreClipping; }
			set { m_bIgnoreClipping = value; }
		}

		public bool DrawPointsOnly
		{
			get { return m_bDrawPointsOnly; }
			set { m_bDrawPointsOnly = value; }
		}

		public bool DrawPointsAndLine
		{
			get { return m_bDrawPointsAndLine; }
			set { m_bDrawPointsAndLine = value; }
		}

		public bool DrawMinorTicks
		{
			get { return m_bDrawMinorTicks; }
			set { m_bDrawMinorTicks = value; }
		}

		public int LabelForTicks
		{
			get { return m_iLabelForTicks; }
			set { m_iLabelForTicks = value; }
		}

		public int DataPointSize
		{
			get { return m_iDataPointSize; }
			set { m_iDataPointSize = value; }
		}

		public bool DrawYAxisUnits
		{
			get { return m_bDrawYAxisUnits; }
			set { m_bDrawYAxisUnits = value; }
		}

		public int XOffsetForYLabels
		{
			get { return m_iXOffsetForYLabels; }
		}

		public bool GraphByPixels
		{
			get { return m_bGraphByPixels; }
			set { m_bGraphByPixels = value; }
		}

		public int PixelsPerPoint
		{
			get { return m_iPixelsPerPoint; }
			set { m_iPixelsPerPoint = value; }
		}

		public bool ValueAtCursor
		{
			get { return m_bValueAtCursor; }
			set { m_bValueAtCursor = value; }
		}

		public bool HaveMinorTicks
		{
			get { return m_bHaveMinorTicks; }
			set { m_bHaveMinorTicks = value; }
		}

		public int NumMajorTicks
		{
			get { return m_iNumMajorTicks; }
			set { m_iNumMajorTicks = value; }
		}

		public int NumDecPlacesValue
		{
			get { return m_iNumDecPlacesValue; }
			set { m_iNumDecPlacesValue = value; }
		}

		public float YAxisStartValue
		{
			get { return m_fYAxisStartValue; }
			set { m_fYAxisStartValue = value; }
		}

		public int NumDataPoints
		{
			get { return m_iNumDataPoints; }
			set { m_iNumDataPoints = value; }
		}

		public bool DrawFixedNumDataPoints
		{
			get { return m_bDrawFixedNumDataPoints; }
			set { m_bDrawFixedNumDataPoints = value; }
		}


		/// <summary>
		/// Paints everything in a fixed order, because each step sets values the next one reads.
		/// The X-axis label pass sets m_iYOffsetForXLabels, which shrinks YSIZE before YSCALE is
		/// computed, and vCalc_first_X_point sets the left margin before traces are scaled.
		/// m_bPainting keeps a nested paint from starting while one is in progress.
		/// </summary>
		private void panel_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// InhibitDrawing skips the whole paint, leaving whatever was drawn before.
			if ((m_bInhibitDrawing == false) && (m_bPainting == false))
			{
				m_iYOffsetForXLabels = 0;			//Y offset for the X Axis Ticks
				m_iYAxisUnits = 0;
				m_bPainting = true;

				// Drawn first so the scales, traces and cursors paint over the cyan band.
				vDraw_zoom_area (e);

				// Starts each paint from the full panel height; the label and units space is
				// subtracted below.
				YSIZE = panel.Size.Height;
				m_iYSizeMinus1 = YSIZE - 1;

				//Draw the horizontal scale
				vCalc_first_X_point (e);

				// Measures the label height once and caches it. The fixed scale measures it itself
				// when it is needed.
				if ((m_iXAxisLabelHeight == 0) && (m_bDrawHorizTicksOnly == false))
				{
					SizeF szfNumHeight = e.Graphics.MeasureString ("1", m_fntYAxisUnits);
					m_iXAxisLabelHeight = (int) szfNumHeight.Height;
				}
				// Ticks and labels sit one label height above the panel bottom.
				vDrawHorizontalScale (e, YSIZE - m_iXAxisLabelHeight);

				// Leaves the space under the X labels out of the plot height.
				YSIZE = panel.Size.Height - m_iYOffsetForXLabels;

				// Keeps the height before the units line is taken off; the max/min Y labels use it
				// to place the minimum label.
				int iYSize = YSIZE;
				if (m_strYAxisUnits != "")
				{
					SizeF NumHeight = e.Graphics.MeasureString (m_strYAxisUnits, panel.Font);
					m_iYAxisUnits = (int)NumHeight.Height + 1;
					YSIZE -= m_iYAxisUnits;
				}

				// YSCALE then maps the value range onto the height left over. For example, a YSIZE
				// of 250, a label height of 14 and a range of 0 to 511 give 236 / 511, about 0.46
				// pixels per unit.
				m_iYSizeMinus1 = YSIZE - 1;
					//adjust based on remaining area
				YSCALE = (YSIZE - m_iXAxisLabelHeight) / (m_fGraphMax - m_fGraphMin);

					//Draw the Y Axis
				vDrawVerticalScale (e, iYSize);

				// A near-full-width clip redraws whole traces, while a narrow clip, such as a
				// cursor strip, redraws only the data under it through vClipped_data.
				if ((e.ClipRectangle.Width >= XSIZE - 5) || (m_bIgnoreClipping == true))
				{

					int iStartPoint;
					// DrawLines needs at least two points, while dots alone need one.
					if (m_bDrawPointsOnly == true) iStartPoint = 1;
					else iStartPoint = 2;

					//draw the data points
					int iIndx = 0;
					int iCurveDisp = 0;
					while (iIndx < ARRDATA.Length)
					{
						// Stops after NUMCURVES drawable traces. A trace whose first value is NaN
						// is skipped and is not counted.
						if (iCurveDisp >= NUMCURVES) break;
						//Draw the data points
						if ((ARRDATA[iIndx] != null) && (ARRDATA[iIndx].Length >= iStartPoint)
							&& (float.IsNaN (ARRDATA[iIndx][0]) == false))
						{
							iCurveDisp++;
							Point[] p = ScaleCurve(ARRDATA[iIndx], XOFFSET[iIndx], YOFFSET[iIndx]);
							// Each trace overwrites these, so the value readout uses the extent of
							// the last trace drawn.
							m_iFirstPoint = p[0].X;
							m_iLastPoint = p[p.Length - 1].X;
							try
							{
								if (m_bDrawPointsOnly == true)
								{
									// Pulls the last dot left so the whole circle fits before
									// m_iLastPixel.
									if (p[p.Length - 1].X > m_iLastPixel - m_iDataPointSize)
										p[p.Length - 1].X = m_iLastPixel - m_iDataPointSize;

									vDraw_points (e.Graphics, iIndx, p);
								}
								else
								{
									if (m_bDrawPointsAndLine == true)
									{
										vDraw_points (e.Graphics, iIndx, p);
									}

									e.Graphics.DrawLines(m_penArrTrace[iIndx],p);
								}
							}
							catch
							{}
						}
						iIndx++;
					}
				}
				else
				{
					vClipped_data (e);
				}

				vDraw_annotation (e);

				if (m_bHideCursors == false)
				{
					DrawCursors(e);
				}

				if (m_strYValue != "")
				{
					e.Graphics.DrawString(m_strYValue, m_fontYValue, m_brushYValue,
						m_rectYValue.X, m_rectYValue.Y);
				}

				vDrawTitle (e);
				vDrawSubTitle (e);
				vDrawUpperRightText (e);

				// The width and height are reduced by 1 so the outline covers exactly the
				// invalidated m_Rect area.
				if (m_bDrawRect == true)
				{
					Pen p = new Pen (Color.Black,1);
					e.Graphics.DrawRectangle (p, m_Rect.X, m_Rect.Y, m_Rect.Width - 1, m_Rect.Height - 1);
				}

				m_bPainting = false;
			}		//Paint
		}

		/// <summary>
		/// Keys work only while EnableKeyInput is true. Any arrow or Return press raises
		/// GraphChangedEvent and repaints; F12 only raises TabPressed.
		/// </summary>
		private void GraphCtrl_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			bool bDirty = false;

			if (m_bEnableKeyInput == true)
			{
				// Two presses 0.05 s apart are 500,000 ticks apart, below the trigger, so the step
				// becomes 5.
				KEYTIMEOLD = KEYTIMENEW;
				KEYTIMENEW = DateTime.Now.Ticks;
				KEYACCEL = ((KEYTIMENEW - KEYTIMEOLD) < KEYACCELTRIG)? 5 : 1;

				switch (e.KeyCode)
				{
					// Return flips between navigate and select.
					case Keys.Return:		//Toggle mode
						bDirty = true;
						GRMODE = (GRMODE == GRMODENAV)? GRMODESEL : GRMODENAV;
						break;

					// In navigate mode, Left and Up step the selection back, wrapping from the
					// left cursor to the last trace. With 2 curves, 0 wraps to 3, which is trace
					// 1.
					case Keys.Left:			//Move an item left, in selection mode
						bDirty = true;
						if (GRMODE == GRMODENAV)
						{
							if ((--GRSELECT) < 0)
								GRSELECT = NUMCURVES + 1;
						}
						else
						{
							if (GRSELECT == GRSELCUR1)
							{
								CUR1POS = CUR1POS - KEYACCEL;
								if (CUR1POS < 0)
									CUR1POS = 0 ;
							}
							else if (GRSELECT == GRSELCUR2)
							{
								CUR2POS = CUR2POS - KEYACCEL;
								if (CUR2POS < 0)
									CUR2POS = 0 ;
							}
							else if (GRSELECT - 2 < MAXCURVES)	//Curves; GRSELCURNONE selects nothing
							{
								// A trace's X offset stays within plus or minus XCENTER, which is
								// half of MAXPOINTS.
								if (XOFFSET[GRSELECT - 2] > -XCENTER)
									XOFFSET[GRSELECT - 2]-= KEYACCEL ;
							}
						}
						break;

					case Keys.Right:		//Mode select, move an item right
						bDirty = true;
						if (GRMODE == GRMODENAV)
						{
							// Right and Down step the selection forward, wrapping from the last
							// trace back to the left cursor.
							if ((++GRSELECT) > (NUMCURVES + 1))
								GRSELECT = GRSELCUR1;
						}
						else	//Selection mode
						{
							if (GRSELECT == GRSELCUR1)
							{
								CUR1POS = CUR1POS + KEYACCEL;
								if (CUR1POS >= MAXPOINTS)
									CUR1POS  = MAXPOINTS - 1;
							}
							else if (GRSELECT == GRSELCUR2)
							{
								CUR2POS = CUR2POS + KEYACCEL;
								if (CUR2POS >= MAXPOINTS)
									CUR2POS  = MAXPOINTS - 1;
							}
							else if (GRSELECT - 2 < MAXCURVES)	//Curves
							{
								if (XOFFSET[GRSELECT - 2] < XCENTER)
									XOFFSET[GRSELECT - 2]+= KEYACCEL ;
							}
						}
						break;

					case Keys.Up:			//Move an item up, in select mode
						bDirty = true;
						if (GRMODE == GRMODENAV)
						{
							if ((--GRSELECT) < 0)
								GRSELECT = NUMCURVES + 1;
						}
						else
						{
							// Up and Down move only traces; cursors ignore them in select mode.
							if ((GRSELECT > GRSELCUR2) && (GRSELECT - 2 < MAXCURVES))
							{
								// A trace's Y offset stays within plus or minus YCENTER.
								if (YOFFSET[GRSELECT - 2] < YCENTER)
									YOFFSET[GRSELECT - 2]+= KEYACCEL ;
							}
						}
						break;

					case Keys.Down:			//Down arrow select an item
						bDirty = true;
						if (GRMODE == GRMODENAV)
						{
							if ((++GRSELECT) > (NUMCURVES + 1))
								GRSELECT = GRSELCUR1;
						}
						else
						{
							if ((GRSELECT > GRSELCUR2) && (GRSELECT - 2 < MAXCURVES))
							{
								if (YOFFSET[GRSELECT - 2] > -YCENTER)
									YOFFSET[GRSELECT - 2]-= KEYACCEL ;
							}
						}
						break;

					// F12 does not mark the graph as changed, so no repaint follows.
					case Keys.F12:			//Move to next graph
						if (TabPressed != null) TabPressed(this, new EventArgs());
						break;

				}
				//If something changed, Refresh and let the parents know
				if (bDirty)
				{
					// Notifies the host before queueing the repaint.
					OnGraphChanged(new EventArgs());
					panel.Invalidate();
				}
			}
		}

		private void GraphCtrl_GotFocus(object sender, System.EventArgs e)
		{
		}

		private void GraphCtrl_LostFocus(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Keeps the panel 4 pixels smaller than the control, a 2-pixel margin matching the panel's
		/// location, and then rescales for the new size.
		/// </summary>
		private void GraphCtrl_Resize(object sender, System.EventArgs e)
		{
				//Resize the panel
			panel.Size = new Size (Size.Width - 4, Size.Height - 4);

			//Save size of panel
			XSIZE = panel.Size.Width;	//
			YSIZE = panel.Size.Height;	//
			m_iYSizeMinus1 = YSIZE - 1;	//Y size minus 1

			//Analyze data and set center
			Init();

			panel.Invalidate ();
		}

		/// <summary>
		/// Rescales after a size or data change. YCENTER is half the value range, and this YSCALE,
		/// 0.85 of full height, lasts only until the next paint recomputes it.
		/// </summary>
		public void Init()
		{
			//Count curves and determine max data points
			MAXPOINTS = AnalyzeData();

			//set the X center
			XCENTER = MAXPOINTS / 2;

			//Set the Y center
			YCENTER = (int)(m_fGraphMax - m_fGraphMin) / 2;

			//Set the waveform scales
			if (MAXPOINTS > 0)
			{
				vCalc_XScale();
			}

			// For example, a YSIZE of 296 and a range of 0 to 511 give about 0.49 pixels per unit.
			YSCALE = YSIZE / ( m_fGraphMax - m_fGraphMin ) * 0.85f;

			vSet_cursor_y_pos ();
		}

		/// <summary>
		/// Same as Init except for YCENTER, which is max minus |min| (511 for a range of 0 to 511),
		/// and a YSCALE that leaves out the X label height.
		/// </summary>
		public void Init(int iCurve)
		{
			//Count max data points
			MAXPOINTS = AnalyzeData();

			//set the X center
			XCENTER = MAXPOINTS / 2;

			//Set the Y center
			YCENTER = (int)(m_fGraphMax - System.Math.Abs(m_fGraphMin));

			//Set the waveform scales
			if (MAXPOINTS > 0)
			{
				if (m_bDrawHorizTicksOnly == true)
				{
					//Work around round off
					float fTemp = (float)(XSIZE - 1) / MAXPOINTS * .99f;
					XSCALE = fTemp + fTemp / MAXPOINTS;
				}
				else
				{
					vCalc_XScale();
				}
			}

			YSCALE = (YSIZE - m_iXAxisLabelHeight ) / ( m_fGraphMax - m_fGraphMin );

			vSet_cursor_y_pos();
		}

		/// <summary>
		/// Shifts only traces 0 and 1, and clears the extra pixel offset.
		/// </summary>
		public void vSet_graph_start_offset(int iOffset)
		{
			m_iPixelOffset = 0;
			XOFFSET[0] = iOffset;
			XOFFSET[1] = iOffset;
		}

		/// <summary>
		/// Fits points 0 to MAXPOINTS - 1 between the left label margin and m_iLastPixel, or the
		/// panel width when no last pixel is known yet. For example, a last pixel of 600, a margin
		/// of 40 and 281 points give 560 / 280 = 2 pixels per point.
		/// </summary>
		private void vCalc_XScale()
		{
			if (m_iLastPixel > 0)
				XSCALE = (float)(m_iLastPixel - m_iXOffsetForYLabels) / (float)(MAXPOINTS - 1);
			else
				XSCALE = (float)(XSIZE - m_iLastPixel - m_iXOffsetForYLabels) / (float)(MAXPOINTS - 1);
		}

		/// <summary>
		/// Same fit, but over an explicit count of positions; the fixed scale uses it to space hash
		/// marks.
		/// </summary>
		private void vCalc_XScale_hashmarks(int iMaxPnts)
		{
			if (m_iLastPixel > 0)
				XSCALE = (float)(m_iLastPixel - m_iXOffsetForYLabels) / (float)(iMaxPnts - 1);
			else
				XSCALE = (float)(XSIZE - m_iLastPixel - m_iXOffsetForYLabels) / (float)(iMaxPnts - 1);
		}

		//Scale the data array into an array of points for the Polyline method
		private Point[] ScaleCurve(float[] indata, int iXOffset, int yoffset)
		{
			// Maps every value to a pixel. X comes from the point index and the trace's X offset,
			// and Y comes from the bottom row raised by the trace's Y offset in pixels.
			Point[] points = new Point[indata.Length];
			// m_iYSizeMinus1 + m_iYAxisUnits is the bottom plot row. For example, 199 + 0 - 20
			// starts a trace with Y offset 20 at row 179.
			int iYBottom = m_iYSizeMinus1 + m_iYAxisUnits - yoffset;

			if (m_bPinLastPointToLastPixel == false)
			{
				// With no margins or offsets, ToXPanelCoords_fast gives the same result without
				// the extra additions.
				if ((m_iXOffsetForYLabels == 0) && (m_iPixelOffset == 0) && (iXOffset == 0))
				{
					for (int i = 0; i < indata.Length; i++)
					{
						points[i] = new Point( ToXPanelCoords_fast(i),
							ToYPanelCoords1(indata[i], iYBottom));
					}

				}
				else
				{
					for (int i = 0; i < indata.Length; i++)
					{
						points[i] = new Point( ToXPanelCoords(i, iXOffset),
							ToYPanelCoords1(indata[i], iYBottom));
					}
				}
			}
			else
			{
				// Pinned drawing places points by their times in seconds against the hash mark
				// table, so both the tick rate and the times must be set.
				if ((m_iXAxisTickRateSeconds > 0) && (m_iPntTimeSeconds != null))
				{
					for (int i = 0; i < indata.Length; i++)
					{
						points[i] = new Point( ToXPanelCoords_pin1(i, iXOffset),
							ToYPanelCoords1(indata[i], iYBottom));
					}
				}
			}

			return points;
		}

		/// <summary>
		/// Draws tick marks only, one every tick data points from zeropos. The first tick and then
		/// every major-th tick are drawn 4 pixels tall with a 2-pixel pen, and the rest 2 pixels
		/// tall with a 1-pixel pen.
		/// </summary>
		private void DrawHorizontalScale_ticksonly(PaintEventArgs e, int zeropos, int ypos,
			int tick, int major)
		{
			int iIndx;
			int x;
			int iTRate = 0;

			Pen p1 = new Pen(Color.Black, 1);
			Pen p2 = new Pen(Color.Black, 2);

			for (iIndx = zeropos ; iIndx < MAXPOINTS; iIndx += tick)
			{
				x = ToXPanelCoords(iIndx, 0);
				if (iTRate == 0)
				{
					e.Graphics.DrawLine(p2, x, ypos - 2, x, ypos + 2);
				}
				else
				{
					e.Graphics.DrawLine(p1, x, ypos - 1, x, ypos + 1);
				}

				// With major = 5, ticks 0, 5, 10 and so on (counting ticks, not points) are the
				// large ones.
				if (++iTRate == major) iTRate = 0;
			}

			p1.Dispose();
			p2.Dispose();
		}

		/// <summary>
		/// Chooses among three X-axis styles. The fast and the default scale step through data
		/// points by m_iXAxisTickRate, while the fixed scale divides the available pixels into
		/// equal intervals.
		/// </summary>
		private void vDrawHorizontalScale (PaintEventArgs e, int iYPos)
		{
			if (m_bXDrawFastScale == true)
			{
				vDrawHorizontalScale_fast (e, iYPos);
			}
			else if (m_bXDrawFixedScale == true)
			{
				vDrawHorizontalScaleFixed (e, iYPos);
			}
			else
			{
				int iIndx;
				int iTRate = 0;
				int iLastLabelPos = 0;

				// Index of the first major tick. Once it is reached it becomes -1, so later majors
				// come only from the minor-tick count.
				int iCurTickStart = m_iFirstMajorTick;
				float fDisplayValue;
				string strPrecision = "N" + m_iHorizontalScalePrecision.ToString();
				fDisplayValue = m_fXAxisTickLabelStartValue;
				iTRate = 0;

				// Major ticks start 3 pixels above the label top, minor ticks 1 pixel above, and
				// both end 6 pixels below it.
				int iStartPointMax = iYPos - m_iXAxisLabelHeight;
				int iStartPointMin = iStartPointMax - 1;
				int iStartPointMaxTickIncrease = iStartPointMax - 3;
				int iEndPoint = iStartPointMax + 6;
				// Labels are drawn 5 pixels above the passed row. The offset set next is 2L + 16
				// for a label height L, since paint passes YSIZE - L; for L = 14 the traces lose
				// 44 pixels at the bottom.
				iYPos -= 5;

				//Save the offset for drawing curves above the Y axis labels
				m_iYOffsetForXLabels = m_iXAxisLabelHeight + (iEndPoint - iStartPointMaxTickIncrease) + 2 + (YSIZE - iYPos);

				iIndx = m_iFirstMinorTick;

				int iXTickCoord;
				SizeF NumHeight;
				while (iIndx < MAXPOINTS)
				{
					if ((m_iXOffsetForYLabels == 0) && (m_iPixelOffset == 0))
					{
						iXTickCoord = ToXPanelCoords_fast(iIndx);
					}
					else
					{
						iXTickCoord = ToXPanelCoords(iIndx, 0);
					}

					// iTRate counts minor ticks since the last major; when it reaches
					// m_iMajorTickRate, the next tick is a major one.
					if (iTRate < m_iMajorTickRate)
					{
						if (iIndx == iCurTickStart)
						{
							iTRate = 0;
							iCurTickStart = -1;
							e.Graphics.DrawLine (m_penMajor, iXTickCoord, iStartPointMaxTickIncrease, iXTickCoord, iEndPoint);

							string strValue = fDisplayValue.ToString(strPrecision);

							NumHeight = e.Graphics.MeasureString (strValue, this.Font);

							e.Graphics.DrawString(fDisplayValue.ToString(strPrecision),
								panel.Font, m_brBlack, iXTickCoord, iYPos);

							iLastLabelPos = ((int)NumHeight.Width + iXTickCoord + 5);

							fDisplayValue += m_fXAxisLabelTickIncrement;
						}
						else
						{
							iTRate ++;
							e.Graphics.DrawLine (m_penBlack, iXTickCoord, iStartPointMin, iXTickCoord, iEndPoint);
						}
					}
					else
					{
						iTRate = 0;

						// A label is drawn only when it starts past the previous label's end plus
						// 5 pixels; otherwise a plain tick is drawn without a label.
						if ((iLastLabelPos == 0) || ((iLastLabelPos > 0) && (iLastLabelPos < iXTickCoord)))
						{
							e.Graphics.DrawLine (m_penMajor, iXTickCoord, iStartPointMaxTickIncrease, iXTickCoord, iEndPoint);

							string strValue = fDisplayValue.ToString(strPrecision);

							NumHeight = e.Graphics.MeasureString (strValue, this.Font);

							e.Graphics.DrawString(fDisplayValue.ToString(strPrecision),
								panel.Font, m_brBlack, iXTickCoord, iYPos);

							iLastLabelPos = ((int)NumHeight.Width + iXTickCoord + 5);
						}
						else
						{
							e.Graphics.DrawLine (m_penBlack, iXTickCoord, iStartPointMaxTickIncrease, iXTickCoord, iEndPoint);
						}
						// The value advances on every major tick, labeled or not, so later labels
						// still match their positions.
						fDisplayValue += m_fXAxisLabelTickIncrement;
					}
					iIndx += m_iXAxisTickRate;
				}
			}
		}

		/// <summary>
		/// Like the default scale, but with no overlap test, and it uses ToXPanelCoords_fast, so it
		/// ignores the left margin and pixel offset.
		/// </summary>
		private void vDrawHorizontalScale_fast (PaintEventArgs e, int iYPos)
		{
			int iIndx;
			int iTRate = 0;

			int iCurTickStart = m_iFirstMajorTick;
			float fDisplayValue;
			string strPrecision = "N" + m_iHorizontalScalePrecision.ToString();
			fDisplayValue = m_fXAxisTickLabelStartValue;
			iTRate = 0;

			int iStartPointMax = iYPos - m_iXAxisLabelHeight;
			int iStartPointMin = iStartPointMax - 1;
			int iStartPointMaxTickIncrease = iStartPointMax - 3;
			int iEndPoint = iStartPointMax + 6;
			iYPos -= 5;

			//Save the offset for drawing curves above the Y axis labels
			m_iYOffsetForXLabels = m_iXAxisLabelHeight + (iEndPoint - iStartPointMaxTickIncrease) + 2 + (YSIZE - iYPos);

			iIndx = m_iFirstMinorTick;

			int iXTickCoord;
			while (iIndx < MAXPOINTS)
			{
				// Correct only while the left margin and the pixel offset are 0.
				iXTickCoord = ToXPanelCoords_fast(iIndx);

				if (iTRate < m_iMajorTickRate)
				{
					if (iIndx == iCurTickStart)
					{
						iTRate = 0;
						iCurTickStart = -1;
						e.Graphics.DrawLine (m_penMajor, iXTickCoord, iStartPointMaxTickIncrease, iXTickCoord, iEndPoint);

						e.Graphics.DrawString(fDisplayValue.ToString(strPrecision),
							panel.Font, m_brBlack, iXTickCoord, iYPos);

						fDisplayValue += m_fXAxisLabelTickIncrement;
					}
					else
					{
						iTRate ++;
						e.Graphics.DrawLine (m_penBlack, iXTickCoord, iStartPointMin, iXTickCoord, iEndPoint);
					}
				}
				else
				{
					iTRate = 0;
					e.Graphics.DrawLine (m_penMajor, iXTickCoord, iStartPointMaxTickIncrease, iXTickCoord, iEndPoint);

					e.Graphics.DrawString(fDisplayValue.ToString(strPrecision),
						panel.Font, m_brBlack, iXTickCoord, iYPos);

					fDisplayValue += m_fXAxisLabelTickIncrement;
				}
				iIndx += m_iXAxisTickRate;
			}
		}

		/// <summary>
		/// Draws a fixed number of equally spaced ticks across the width left of nothing and right
		/// of the Y labels. When a hash mark array is supplied, it also records each tick's pixel,
		/// sets the X scale from those ticks and derives m_iPixelsPerPoint. It finishes by storing
		/// the available width in m_iLastPixel for later scaling and clamping.
		/// </summary>
		private void vDrawHorizontalScaleFixed (PaintEventArgs e, int iYPos)
		{
			int iIndx, iStartPointMax, iStartPointMin, iStartPointMaxTickIncrease, iEndPoint, i;
			int j, k , n, iLabelPos;
			float fDisplayValue;
			float fTickRate = -1;
			string strPrecision;
			SizeF NumHeight;

			if (m_iXAxisLabelHeight == 0)
			{
				SizeF szfNumHeight = e.Graphics.MeasureString ("1", panel.Font);
				m_iXAxisLabelHeight = (int) szfNumHeight.Height;
			}

			strPrecision = "N" + m_iHorizontalScalePrecision.ToString();
			fDisplayValue = m_fXAxisTickLabelStartValue;
			iIndx = 0;

			iStartPointMax = iYPos - m_iXAxisLabelHeight;
			iStartPointMin = iStartPointMax - 1;
			iStartPointMaxTickIncrease = iStartPointMax - 3;
			iEndPoint = iStartPointMax + 6;
			iYPos -= 5;

			//Save the offset for drawing curves above the Y axis labels
			m_iYOffsetForXLabels = m_iXAxisLabelHeight + (iEndPoint - iStartPointMaxTickIncrease) + 2 + (YSIZE - iYPos);
			// Width to the right of the Y labels, e.g. 616 - 40 = 576 pixels.
			int iAvaPixels = panel.Width - m_iXOffsetForYLabels;
			// Without minor ticks, the tick count is NumMajorTicks, minor ticks are switched off,
			// and m_iXAxisTickRateSeconds becomes the pixels per major tick, which GraphByPixels
			// mode uses as the spacing.
			if (m_bHaveMinorTicks == false)
			{
				if ((int)m_fXMaxTickValue > 0)
					m_iMajorTickRate = iAvaPixels / (int)m_fXMaxTickValue - 1;
				fTickRate = m_iNumMajorTicks;
				m_bDrawMinorTicks = false;
				m_iXAxisTickRateSeconds = iAvaPixels / m_iNumMajorTicks;
			}

			if (m_fXMaxTickValue > 0)
			{
				if (fTickRate < 0)
				{
					// Integer steps that approach m_iMajorTickRate + 1. A rate of 4 gives 100 / 20
					// = 5 and a rate of 0 gives 1, but truncation makes 12 give 100 / 7 = 14.
					// Multiplying by the max tick value gives the number of intervals.
					int iIntCalc = 100/(int)(1f/(m_iMajorTickRate + 1) * 100f);
					fTickRate = iIntCalc * m_fXMaxTickValue;
				}

				if (fTickRate >= 1)
				{
					n = 0;
					// With a fixed number of data points and no minor ticks in between, one
					// interval fewer is drawn.
					if ((m_bDrawFixedNumDataPoints == true) && (m_iMajorTickRate == 0)
						&& (fTickRate > 1))
						fTickRate -= 1;

					// j is the pixels per interval and k the number of intervals. When k intervals
					// plus the major pen width overrun the width, j shrinks by 1 and the scale is
					// refit: 560 pixels over 50 intervals gives j = 11, then 13 × 50 ≥ 560, so j
					// becomes 10 and m_iLastPixel becomes 500.
					j = (int)(iAvaPixels / fTickRate);
					k = (int) fTickRate;
					// make sure number of pixels between don't exceed max
					if ((j + m_penMajor.Width) * k >= iAvaPixels)
					{
						if (j > 1) j -= 1;
						m_iLastPixel = k * j;
						vCalc_XScale();
					}

					i = 1;
					bool bLabelWithValue = false;
					int iIndxValue = 0;

					// The hash-mark pass walks one tick at a time until the interval count or the
					// width runs out.
					if (m_iXCoordHashMark != null)
					{
						// Fits fTickRate + 1 positions so that position n is tick n.
						vCalc_XScale_hashmarks((int)fTickRate + 1);
						n = 0;
						while ((k >= 0) && (n < iAvaPixels))
						{
							int iXTickCoord;

							if (m_bGraphByPixels == false)
							{
								// ToXPanelCoords_pin keeps the tick at or before m_iLastPixel;
								// GraphByPixels mode instead spaces ticks by the fixed pixels per
								// major tick.
								iXTickCoord = ToXPanelCoords_pin (n, 0);
							}
							else
							{
								iXTickCoord = (n) * m_iXAxisTickRateSeconds + m_iXOffsetForYLabels;
							}

							m_iXCoordHashMark[n] = iXTickCoord;

							// iIndx counts ticks since the last major. The first tick, every
							// (m_iMajorTickRate + 1)-th tick, and every tick when minor ticks are
							// off are drawn as majors.
							if ((iIndx == 0) || (iIndx == m_iMajorTickRate + 1) || (m_bHaveMinorTicks == false))
							{
								iIndx = 1;
								e.Graphics.DrawLine (m_penMajor, iXTickCoord, iStartPointMaxTickIncrease, iXTickCoord, iEndPoint);

								// Only every m_iLabelForTicks-th major tick gets a label. With 2,
								// i goes from 1 to 2 on the first major, which is unlabeled, and
								// the second major is labeled and resets i to 1.
								if (i == 0)
								{
									bLabelWithValue = true;
								}
								else if (i == m_iLabelForTicks)
								{
									bLabelWithValue = true;
									i = 1;
								}
								else
								{
									i++;
									bLabelWithValue = false;
								}

								if (bLabelWithValue == true)
								{
									string strValue;
									// Custom labels from vSet_XAxis_labels are picked by
									// iIndxValue, which counts every tick including minor ones;
									// past the end of the array the label is blank.
									if (m_strXAxisLabels != null)
									{
										if (iIndxValue < m_strXAxisLabels.Length)
											strValue = m_strXAxisLabels[iIndxValue];
										else
											strValue = "";
									}
									else
									{
										strValue = fDisplayValue.ToString(strPrecision);
									}

									NumHeight = e.Graphics.MeasureString (strValue, this.Font);

									// The final label, if it would cross the right edge, is
									// right-aligned 3 pixels from the edge, and the loop ends
									// there.
									if ((fDisplayValue >= m_fXMaxTickValue) && ((iXTickCoord + (int)NumHeight.Width + 1) >= panel.Width))
									{
										iLabelPos = panel.Width - (int)NumHeight.Width - 3;
										e.Graphics.DrawString(strValue, panel.Font, m_brBlack, iLabelPos, iYPos);
										break;
									}
									else
									{
										// Other labels are centered on their tick but never start
										// left of pixel 0.
										iLabelPos = iXTickCoord - (int)NumHeight.Width / 2;
										if (iLabelPos < 0) iLabelPos = 0;
										e.Graphics.DrawString(strValue, panel.Font, m_brBlack, iLabelPos, iYPos);
									}
								}

								fDisplayValue += m_fXAxisLabelTickIncrement;

								if (fDisplayValue == 33)
								{
									bLabelWithValue = true;
								}
							}
							else
							{
								iIndx ++;

								if (m_bDrawMinorTicks == true)
								{
									e.Graphics.DrawLine (m_penBlack, iXTickCoord, iStartPointMin, iXTickCoord, iEndPoint);
								}
							}
							n ++;
							k --;
							iIndxValue ++;
						}
						//Adjust the x scale to the reduced canvas
						vCalc_XScale();

						// Pixels per data point between the first and last hash marks. For
						// example, marks from 40 to 600 with 281 points give 560 / 280 = 2.
						if (m_iNumDataPoints > 0)
						{
							//Number of pixels per data points
							m_iPixelsPerPoint = (m_iXCoordHashMark[m_iXCoordHashMark.Length - 1] - m_iXCoordHashMark[0])
								/ (m_iNumDataPoints - 1);
						}
					}

					// When the tick walk reached the full panel width with intervals left, a
					// closing major tick is drawn near the right edge.
					if ((n == panel.Width) && (k >= 0))
					{
						e.Graphics.DrawLine (m_penMajor, n - m_penMajor.Width - 2, iStartPointMaxTickIncrease, n - m_penMajor.Width - 2, iEndPoint);
					}

					//Save the size of the drawing part of the panel
					m_iLastPixel = iAvaPixels;
				}
			}
		}

		/// <summary>
		/// Draws 2-pixel ticks every m_iXAxisTickRate points, from iZeroPos up to and including
		/// MAXPOINTS. The first tick is never labeled. After it, a label goes on the tick where the
		/// count reaches m_iXAxisLabelStartTick the first time, and then on every
		/// m_iXAxisLabelOnTick-th tick.
		/// </summary>
		private void DrawHorizontalScale(PaintEventArgs e, int iZeroPos, int iYPos)
		{
			if (m_iXAxisTickRate > 0)
			{
				int iIndx;
				int x = 0;
				float fLabelStart = m_fXAxisTickLabelStartValue;
				int iTickY;

				Brush br = new SolidBrush(Color.Black);
				Pen p2 = new Pen(Color.Black, 2);

				//Draw the X axis tick
				SizeF NumHeight;
				if (m_iXAxisLabelHeight == 0)
				{
					NumHeight = e.Graphics.MeasureString ("1", panel.Font);
					m_iXAxisLabelHeight = (int) NumHeight.Height;
				}

				iTickY = iYPos - m_iXAxisLabelHeight - 5;
				iYPos -= 5;

				int iYOffset = 0;
				int iXTickStart = 0;
				// Once the start tick has been used it becomes -1. With a start of 2 and a period
				// of 5, labels fall on ticks 2, 7, 12 and so on.
				int iTwRate = m_iXAxisLabelStartTick;
				string strPrecision = "N" + m_iHorizontalScalePrecision.ToString();

				// Labeled ticks are drawn 3 pixels taller, and each label value advances by
				// m_fXAxisLabelTickIncrement.
				for ( iIndx = iZeroPos ; iIndx <= MAXPOINTS; iIndx += m_iXAxisTickRate)
				{
					int iTWidth = 0;

					iXTickStart = ToXPanelCoords(iIndx,0);

					e.Graphics.DrawLine (p2, iXTickStart, iTickY - 2 - iTWidth, iXTickStart, iTickY + 2 + iTWidth);

					if (x > 0)
					{
						iYOffset++;
						if ((iYOffset == m_iXAxisLabelOnTick) || (iYOffset == iTwRate))
						{
							e.Graphics.DrawLine	(p2, iXTickStart, iTickY - 2 - iTWidth - 3, iXTickStart,
								iTickY + 2 + iTWidth);
							iTwRate = -1;
							e.Graphics.DrawString (fLabelStart.ToString(strPrecision), panel.Font, br, iXTickStart, iYPos);

							fLabelStart += m_fXAxisLabelTickIncrement;

							iYOffset = 0;
						}
					}

					x++;
				}

				p2.Dispose();
			}
		}

		/// <summary>
		/// Draws nothing unless VerticalScale is set. It shows either the graph max and min, or
		/// each trace's calculated max and min, or a full tick scale from 0 up to GraphMax.
		/// </summary>
		private void vDrawVerticalScale (PaintEventArgs e, int iYPos)
		{
			if (m_bVerticalScale == true)
			{
				int ysize;
				SizeF NumSize;
				string strValue, strTemp;
				int iLeft, iRight, iTraceNum ;

				// Puts the units at the top, the max below them when DrawYAxisUnits is set, and
				// the min at iYPos, the plot height before the units space was taken off.
				if (m_bShowYAxisMaxMinOnly == true)
				{
					if (m_bShowYAxisCalcMaxMin == false)
					{
						e.Graphics.DrawString (m_strYAxisUnits, m_fntYAxisUnits,
							this.m_brBlack, 5, 2);

						int iOffset;
						if ( m_bDrawYAxisUnits == false)
						{
							iOffset = 2 ;
						}
						else
						{
							iOffset = m_iYAxisUnits + 2 ;
						}

						e.Graphics.DrawString (m_fGraphMax.ToString("N2"), m_fntYAxisUnits,
							this.m_brBlack, 5, iOffset);

						e.Graphics.DrawString (m_fGraphMin.ToString("N2"), m_fntYAxisUnits,
							this.m_brBlack, 5, iYPos);
					}
					else
					{
						// Writes each trace's calculated max along the top and its min along the
						// bottom, in the trace color, left to right, each one starting where the
						// previous measured string ended.
						iLeft = 5;
						iRight = 5;
						for (iTraceNum = 0; iTraceNum < MAXCURVES; iTraceNum ++)
						{
							if (m_fCalcTraceMax[iTraceNum] != float.MaxValue)
							{
								strValue = m_fCalcTraceMax[iTraceNum].ToString("N2")
									+ m_strCalcUnits[iTraceNum] + " ";

								e.Graphics.DrawString (strValue, m_fntYAxisUnits,
									this.m_brTrace[iTraceNum], iLeft, 2);

								iLeft += (int)e.Graphics.MeasureString(strValue, m_fntYAxisUnits).Width;

								strTemp = m_fCalcTraceMin[iTraceNum].ToString("N2")
									+ m_strCalcUnits[iTraceNum] + " ";

								e.Graphics.DrawString (strTemp, m_fntYAxisUnits,
									this.m_brTrace[iTraceNum], iRight, iYPos);

								iRight += (int)e.Graphics.MeasureString(strTemp, m_fntYAxisUnits).Width;
							}
						}
					}
						//end of m_bShowYAxisCalcMaxMin == false
				}
				else
				{
					// The full scale labels 0 at its own row, then places ticks every
					// m_fYAxisTickRate up to GraphMax and labels each major one with the next
					// major value.
					float fYaxisTickValue;
					int x;
					int iStart;
					int iYAxisLabelRateCountDown = 0;

						//get the Xoffset for the Y Axis labels
					if (m_fYAxisTickRate > 0)
					{
						NumSize = e.Graphics.MeasureString (m_fGraphMax.ToString(m_strXAxisPrecision), panel.Font);

						// The same 12 + width + 1 margin that vCalc_first_X_point already set,
						// measured with the same precision, so traces drawn earlier stay aligned
						// with these ticks.
						m_iXOffsetForYLabels = 5 + 5 + 2 + (int)NumSize.Width + 1;
						fYaxisTickValue = 0;
							//Get 0 as the first value
						ysize = ToYPanelCoords(0,0);
						iStart = 5;
						iLeft = (int) NumSize.Width + 1;

						float fYStart;
						fYStart = ysize - NumSize.Height / 2;

						e.Graphics.DrawString ( fYaxisTickValue.ToString(m_strXAxisPrecision), panel.Font,
							m_brBlack, iStart, fYStart );

						iStart += iLeft;
						int iZeroLine;
						iZeroLine = ToYPanelCoords(0,0);
						x = iStart + 10;
						e.Graphics.DrawLine (m_penBlack, iStart, iZeroLine, x, iZeroLine);

							//Get the Y ticks start
						fYaxisTickValue = m_fYAxisMajorTickValue;
						float fAdjustedYTicksRate = m_fYAxisTickRate;
						// The loop ends at the first tick above GraphMax.
						while (fAdjustedYTicksRate <= m_fGraphMax)
						{
							int iYCoordFromZero = ToYPanelCoords(fAdjustedYTicksRate, 0);

							iStart = 5 + iLeft;
							// With a nonzero FirstMinorTickY, the countdown yields one major tick
							// after every m_iYAxisMajorTickRate minor ticks. With 0, every tick is
							// a major one.
							if ((m_iFirstMinorTickY == 0) ||
								(iYAxisLabelRateCountDown == m_iYAxisMajorTickRate))
							{
								fYStart = iYCoordFromZero - NumSize.Height / 2;

								e.Graphics.DrawString (fYaxisTickValue.ToString(m_strXAxisPrecision),
									panel.Font, m_brBlack, 5, fYStart);

								e.Graphics.DrawLine (m_penMajor, iStart, iYCoordFromZero, iStart + 5,
									iYCoordFromZero);

								iYAxisLabelRateCountDown = 0;

								fYaxisTickValue += m_fYAxisMajorTickValueInc;
							}
							else
							{
								e.Graphics.DrawLine (m_penBlack, iStart, iYCoordFromZero, iStart + 2,
									iYCoordFromZero);

								iYAxisLabelRateCountDown ++;
							}
							fAdjustedYTicksRate += m_fYAxisTickRate;
							// Rounding to the label precision after each step stops accumulated
							// float error from dropping the top tick; adding 0.1f ten times
							// otherwise gives slightly more than 1.0.
							fAdjustedYTicksRate = (float)System.Math.Round((double) fAdjustedYTicksRate,
								m_iXAxisPrecision);

						}
						e.Graphics.DrawString (m_strYAxisUnits, m_fntYAxisUnits,
							m_brBlack, 5, 2);
					}
				}
			}
		}

		/// <summary>
		/// Sets the Y label precision and the left margin that every X conversion adds, then refits
		/// XSCALE. It runs before any trace is scaled in a paint.
		/// </summary>
		private void vCalc_first_X_point (PaintEventArgs e)
		{
			if (m_fYAxisTickRate > 0)
			{
				// Major values below 0.5 get 2 decimals and those below 1 get 1. Otherwise a tick
				// rate of 1 or more gives 0 decimals, so 5 with a tick rate of 2 gives N0, while 5
				// with 0.5 gives N2.
				if (m_fYAxisMajorTickValue < 1)
				{
					if (m_fYAxisMajorTickValue < 0.5)
					{
						m_strXAxisPrecision = "N2";
						m_iXAxisPrecision = 2;
					}
					else
					{
						m_strXAxisPrecision = "N1";
						m_iXAxisPrecision = 1;
					}
				}
				else if (m_fYAxisTickRate >= 1)
				{
					m_strXAxisPrecision = "N0";
					m_iXAxisPrecision = 0;
				}
				else
				{
					m_strXAxisPrecision = "N2";
					m_iXAxisPrecision = 2;
				}

				SizeF NumSize = e.Graphics.MeasureString (m_fGraphMax.ToString(m_strXAxisPrecision), panel.Font);
				// The margin fits the widest label, GraphMax, plus 12 pixels for ticks and
				// padding.
				m_iXOffsetForYLabels = 12 + (int)NumSize.Width + 1;

				// Half a dot more margin keeps the first dot from being clipped at the left.
				if ((m_bDrawPointsOnly == true) || (m_bDrawPointsAndLine == true))
				{
					m_iXOffsetForYLabels += m_iDataPointSize / 2;
				}
				vCalc_XScale();
			}
			else
			{
				// Without a Y tick scale, the margin is half a dot when dots are drawn; otherwise
				// it keeps its previous value.
				if ((m_bDrawPointsOnly == true) || (m_bDrawPointsAndLine == true))
				{
					m_iXOffsetForYLabels = m_iDataPointSize / 2;
				}
				vCalc_XScale();
			}
		}

		/// <summary>
		/// Draws both cursors as full-height lines at their data-point positions and then their
		/// labels. In select mode the selected cursor is dashed. After drawing, it records the
		/// strips around each cursor that the region invalidators use.
		/// </summary>
		private void DrawCursors(PaintEventArgs e)
		{
			int iXCursrPanelPos1 = ToXPanelCoords(CUR1POS, 0);
			int iXCursrPanelPos2 = ToXPanelCoords(CUR2POS, 0);

			// A repaint clipped to exactly the label rectangle, and shorter than the cursor
			// height, redraws only the labels.
			if ((e.ClipRectangle != m_rectRightCursorLabel)
				|| (e.ClipRectangle.Height >= (m_iCursorMaxPos - m_iCursorMinPos)))
			{
				Pen penCursor = new Pen(Color.Black,1);

				if (GRSELECT == GRSELCUR1)
				{
					if ((CUR2POS < MaxDataPoints) && (CUR2POS >= 0))
					{
						e.Graphics.DrawLine(penCursor, iXCursrPanelPos2, m_iCursorMinPos,
							iXCursrPanelPos2, m_iCursorMaxPos);
					}

					if ((CUR1POS < MaxDataPoints) && (CUR1POS >= 0))
					{
						// Dashing shows that the selected cursor moves with the arrow keys.
						if ( GRMODE != GRMODENAV )
							penCursor.DashStyle = DashStyle.Dash;

						e. Graphics. DrawLine (penCursor, iXCursrPanelPos1,
							m_iCursorMinPos, iXCursrPanelPos1, m_iCursorMaxPos);
					}
				}
				else if (GRSELECT == GRSELCUR2)
				{
					if ((CUR1POS < MaxDataPoints) && (CUR1POS >= 0))
					{
						e.Graphics.DrawLine(penCursor, iXCursrPanelPos1, m_iCursorMinPos,
							iXCursrPanelPos1, m_iCursorMaxPos);
					}

					if ((CUR2POS < MaxDataPoints) && (CUR2POS >= 0))
					{
						if ( GRMODE != GRMODENAV )
							penCursor.DashStyle = DashStyle.Dash;

						e.Graphics.DrawLine(penCursor, iXCursrPanelPos2, m_iCursorMinPos,
							iXCursrPanelPos2, m_iCursorMaxPos);
					}
				}
				else
				{
					// With a trace selected, the left cursor is drawn without a range test.
					e.Graphics.DrawLine(penCursor, iXCursrPanelPos1, m_iCursorMinPos,
						iXCursrPanelPos1, m_iCursorMaxPos);

					if ((CUR2POS < MaxDataPoints))
					{
						e.Graphics.DrawLine(penCursor, iXCursrPanelPos2, m_iCursorMinPos,
							iXCursrPanelPos2, m_iCursorMaxPos);
					}
				}

				// Each strip is (XSize / 6) × 3 pixels wide, since ARRDATA holds six slots (306
				// for 616 pixels), at least 3 pixels, centered on its cursor and clamped at 0.
				penCursor.Dispose();

				//Save the cursor pixel starting points to minimize cursor redraw
				m_iRightCursorRegionWidth = (XSize / ARRDATA.Length) * 3;
				if (m_iRightCursorRegionWidth == 0)
				{
					m_iRightCursorRegionWidth = 3;
				}
				m_iRightCursorRegionStart = iXCursrPanelPos2 - m_iRightCursorRegionWidth / 2;
				if (m_iRightCursorRegionStart < 0 )
				{
					m_iRightCursorRegionStart = 0 ;
				}
				m_iLeftCursorRegionWidth = (XSize / ARRDATA.Length) * 3;
				if (m_iLeftCursorRegionWidth == 0)
				{
					m_iLeftCursorRegionWidth = 3;
				}
				m_iLeftCursorRegionStart = iXCursrPanelPos1 - m_iLeftCursorRegionWidth / 2;
				if (m_iLeftCursorRegionStart < 0 )
				{
					m_iLeftCursorRegionStart = 0 ;
				}
			}

			//draw the right cursor label
			m_bRedrawCursorLabel = false;
			// The right label is drawn even when empty, 10 pixels below the top of the cursor
			// lines.
			e.Graphics.DrawString(m_strRightCursorLabel, m_fontRightCursor, m_brushRightCursor,
				m_rectRightCursorLabel.X, m_iCursorMinPos + 10);

			if (m_strLeftCursorLabel != "" )
			{
				e.Graphics.DrawString(m_strLeftCursorLabel, m_fontRightCursor, m_brushRightCursor,
					m_rectLeftCursorLabel.X, m_rectLeftCursorLabel.Y);
			}
		}

		//Convert data point into panel point
		public int ToXPanelCoords(int xdata, int iXOffset)
		{
			// Truncates the scaled position, then adds the left margin and the pixel offset. At 2
			// pixels per point, point 10 with a margin of 40 lands at pixel 60.
			return (int) (XSCALE * (xdata + iXOffset) ) + m_iXOffsetForYLabels
				+ m_iPixelOffset ;
		}

		/// <summary>
		/// Scale only, with no margin or offsets.
		/// </summary>
		public int ToXPanelCoords_fast(int xdata)
		{
			return (int) (XSCALE * xdata);
		}

		/// <summary>
		/// Same as ToXPanelCoords, but no result goes past m_iLastPixel.
		/// </summary>
		public int ToXPanelCoords_pin (int xdata, int iXOffset)
		{
			int iReturnVal = (int) (XSCALE * (xdata + iXOffset) ) + m_iXOffsetForYLabels
				+ m_iPixelOffset;

			if (iReturnVal > m_iLastPixel)
				iReturnVal = m_iLastPixel;

			return iReturnVal;
		}

		/// <summary>
		/// Places a point by its time rather than its index. It finds the hash mark interval
		/// containing the time and interpolates linearly inside it. For 60 s per mark and a time of
		/// 150 s: mark 2, remainder 30, fraction 0.5, so marks at 100 and 140 give 120.
		/// </summary>
		public int ToXPanelCoords_pin1 (int xdata, int iXOffset)
		{
			int iReturnVal;

			if (m_bGraphByPixels == false)
			{
				int iHashMarkStart,iHashMarkRemainder;
				int iHashMarkDelta;

				// Integer division picks the mark at or before the point's time.
				iHashMarkStart = m_iPntTimeSeconds[xdata] / m_iXAxisTickRateSeconds;
				iHashMarkRemainder =
					m_iPntTimeSeconds[xdata] % m_iXAxisTickRateSeconds;

				// A time past the last mark falls to m_iLastPixel, and one exactly on the last
				// mark uses that mark.
				if (iHashMarkStart < m_iXCoordHashMark.Length - 1)
				{
					float fTimeFromHashMark = (float)iHashMarkRemainder / (float)m_iXAxisTickRateSeconds;
					iHashMarkDelta =
						m_iXCoordHashMark[iHashMarkStart + 1] -
						m_iXCoordHashMark[iHashMarkStart];

					if (iHashMarkRemainder != 0)
					{
						iReturnVal = m_iXCoordHashMark[iHashMarkStart] +
							(int)(iHashMarkDelta * fTimeFromHashMark);
					}
					else
					{
						iReturnVal = m_iXCoordHashMark[iHashMarkStart];
					}
				}
				else if (iHashMarkStart == m_iXCoordHashMark.Length - 1)
				{
					//end case
					iReturnVal = m_iXCoordHashMark[iHashMarkStart];
				}
				else
				{
					//Out of range
					iReturnVal = m_iLastPixel;
				}
			}
			else
			{
				// GraphByPixels mode spaces points evenly from the first hash mark.
				iReturnVal = xdata * m_iPixelsPerPoint + m_iXCoordHashMark[0];
			}

			if (iReturnVal > m_iLastPixel)
				iReturnVal = m_iLastPixel;

			return iReturnVal;
		}

		//Convert data range to panel range
		private int ToYPanelCoords (float ydata, int yoffset)
		{
			// Value to row, measured up from the bottom plot row. The offset here is in data units
			// because it is multiplied by YSCALE. With a bottom of 199, a YSCALE of 0.5 and a min
			// of 0, the value 100 gives 149, and an offset of 20 gives 139.
			return m_iYSizeMinus1 - (int) (YSCALE * (ydata - m_fGraphMin)) + m_iYAxisUnits
				- (int)(yoffset * YSCALE);
		}

		/// <summary>
		/// Value to row measured up from a given start row, which already includes any pixel
		/// offset.
		/// </summary>
		private int ToYPanelCoords1 (float ydata, int iStartY)
		{
			return iStartY - (int) (YSCALE * (ydata - m_fGraphMin));
		}

		/// <summary>
		/// Public access to ToYPanelCoords, with the offset in data units.
		/// </summary>
		public int iGet_Y_panel_coord (float fData, int iOffset)
		{
			return (ToYPanelCoords(fData, iOffset));
		}

		/// <summary>
		/// Offset in pixels, the same mapping that ScaleCurve uses for full traces.
		/// </summary>
		public int iGet_Y_panel_coord1 (float fData, int iOffset)
		{
			int iYBottom = m_iYSizeMinus1 + m_iYAxisUnits - iOffset;
			return ToYPanelCoords1 (fData, iYBottom);
		}

		/// <summary>
		/// Inverse of iGet_Y_panel_coord1. With a bottom of 199, a YSCALE of 0.5 and a min of 0,
		/// row 149 gives 100.
		/// </summary>
		public float fGet_y_for_pixel1 (int iPixel, int iOffset)
		{
			int iYBottom = m_iYSizeMinus1 + m_iYAxisUnits - iOffset;
			float fReturnValue = -((iPixel - iYBottom) / YSCALE) + m_fGraphMin;
			return fReturnValue;
		}

		/// <summary>
		/// Converts a point index to x × vel / (samprate × 1,000,000).
		/// </summary>
		private string ToXUnits (int xdata, float vel, float samprate)
		{
			NumberFormatInfo nfi = new NumberFormatInfo();
			nfi.NumberDecimalDigits = 2;
			return Convert.ToString(xdata * vel / (samprate * 1000000f),nfi);
		}

		//Count the data arrays and find the maximum number of samples
		//in an array
		private int AnalyzeData ()
		{
			// Returns the largest trace length plus that trace's |X offset|. A trace of 500 points
			// shifted by -20 counts as 520. It looks only through the first NUMCURVES non-null
			// slots.
			int iIndx;
			int iCurveCount;
			int iSampleCount = 0;
			int iReturnVal = 0;

			// A preset count replaces the measurement.
			if (m_iPreSetMaxPnts <= 0)
			{
				iIndx = 0;
				iCurveCount = 0;

				while (iIndx < ARRDATA.Length)
				{
					if (iCurveCount >= NUMCURVES) break;

					if (ARRDATA[iIndx] != null)
					{
						iCurveCount ++;

						//get max number of samples
						iSampleCount = ARRDATA[iIndx].Length + System.Math.Abs(XOFFSET[iIndx]);
						// Each trace's shift widens the range, so a shifted trace still fits on
						// the axis.
						if (iSampleCount > iReturnVal) iReturnVal = iSampleCount;
					}
					iIndx++;
				}
			}
			else
			{
				iReturnVal = m_iPreSetMaxPnts;
			}

			return iReturnVal;

		}

		/// <summary>
		/// Pixel X of any cursor position, without a trace offset.
		/// </summary>
		public int iGetCursorPixel (int iPos)
		{
			return ToXPanelCoords (iPos, 0);
		}

		public int iGetRightCursorPos()
		{
			int iXRightCursrPanelPos = ToXPanelCoords (CUR2POS, 0);
			return iXRightCursrPanelPos;
		}

		public int iGetLeftCursorPos()
		{
			int iXLeftCursrPanelPos = ToXPanelCoords (CUR1POS, 0);
			return iXLeftCursrPanelPos;
		}

			//vDrawTitle-Draws the graph title
		private void vDrawTitle (PaintEventArgs e)
		{
			// Centers the title in the panel at row 1 and saves its size; the subtitle and
			// normal-size annotations are placed by that height.
			if (m_strTitle != "")
			{
				m_szfTitle = e.Graphics.MeasureString (m_strTitle, m_fontTitle);

				int x = panel.Right / 2 - (int)(m_szfTitle.Width / 2);

				e.Graphics.DrawString (m_strTitle, m_fontTitle, m_brushTitle, x, 1);
			}
		}

		/// <summary>
		/// Sits 2 pixels under the last measured title height, or at row 2 when no title has been
		/// measured.
		/// </summary>
		private void vDrawSubTitle (PaintEventArgs e)
		{
			if (m_strSubTitle != "")
			{
				SolidBrush brSubTitle = new SolidBrush(m_clrSubTitle);
				SizeF szfSubTitle = e.Graphics.MeasureString (m_strSubTitle, m_fontSubTitle);

				int x = panel.Right / 2 - (int)(szfSubTitle.Width / 2);

				e.Graphics.DrawString (m_strSubTitle, m_fontSubTitle, brSubTitle, x,
					m_szfTitle.Height + 2 );
			}
		}

		/// <summary>
		/// Right-aligned 10 pixels from the panel edge, level with the title.
		/// </summary>
		private void vDrawUpperRightText(PaintEventArgs e)
		{
			if (m_strUpperRightText != "")
			{
				SolidBrush brText = new SolidBrush(m_clrUpperRightText);
				SizeF szfText = e.Graphics.MeasureString (m_strUpperRightText,
					m_fontUpperRightText);

				int x = panel.Right - (int)szfText.Width - 10;

				e.Graphics.DrawString (m_strUpperRightText, m_fontUpperRightText, brText, x, 1);
			}
		}

		//Used by axis label scaling programs
		public void vMove_curve_down(int iCurve, int iChg)
		{
			// Raising a trace's offset raises the trace, so subtracting lowers it by iChg pixels
			// in full redraws. Redraw repaints at once.
			if ((iCurve < YOFFSET.Length) && (iCurve >= 0))
			{
				YOFFSET[iCurve] -= iChg;	//Down

				Redraw();
			}
		}

		/// <summary>
		/// Adds iChg to the offset and redraws, even when the index is out of range.
		/// </summary>
		public void vMove_curve_up(int iCurve, int iChg)
		{
			if (iCurve < YOFFSET.Length)
				YOFFSET[iCurve] += iChg;	//Up

			Redraw();
		}

		/// <summary>
		/// Sets, rather than adds to, the X offset in data points.
		/// </summary>
		public void vMove_curve_horiz (int iCurve, int iOffset)
		{
			if (iCurve < XOFFSET.Length)
				XOFFSET[iCurve] = iOffset;

			Redraw();
		}

		/// <summary>
		/// Returns 0 for indices of MAXCURVES or more.
		/// </summary>
		public int iGet_y_offset(int iCurve)
		{
			int iReturn = 0;
			if (iCurve < MAXCURVES)
				iReturn = YOFFSET[iCurve];
			else
				iReturn = 0;

			return iReturn;
		}

		public void vSet_y_offset(int iCurve, int iOffset)
		{
			YOFFSET[iCurve] = iOffset;
		}

		public void vReset_y_offsets()
		{
			for (int iIndx = 0; iIndx < YOFFSET.Length; iIndx ++)
			{
				YOFFSET[iIndx] = 0;
			}
		}

		public void vSet_x_offset(int iCurve, int iOffset)
		{
			XOFFSET[iCurve] = iOffset;
		}

		public int iGet_x_offset(int iCurve)
		{
			int iReturn = 0;
			if (iCurve < MAXCURVES)
				iReturn = XOFFSET[iCurve];
			else
				iReturn = 0;

			return iReturn;
		}

		/// <summary>
		/// Annotation text shares the title font, so the annotation class gets the new font too.
		/// </summary>
		public void vSet_title_font (string strName, float fSize, FontStyle fsStyle, Color cColor)
		{
			m_fontTitle = new Font (strName, fSize, fsStyle);
			m_brushTitle = new SolidBrush (cColor);

			if (m_clsAnnotation != null)
				m_clsAnnotation.m_fntAnnotation = m_fontTitle;
		}

		public void vSet_right_cursor_font (string strName, float fSize,
			FontStyle fsStyle, Color cColor)
		{
			m_fontRightCursor = new Font (strName, fSize, fsStyle);
			m_brushRightCursor = new SolidBrush (cColor);
		}

		/// <summary>
		/// Fills the zoomed range in cyan between the zoom data points, over the cursor height,
		/// only when ZoomRight &gt; 0, and drops any saved selection rectangle.
		/// </summary>
		public void vDraw_zoom_area (PaintEventArgs e)
		{
			if (m_iZoomRight > 0)
			{
				SolidBrush br = new SolidBrush (Color.Cyan);

				int x , x1;
				x = ToXPanelCoords (m_iZoomLeft ,0);
				x1 = ToXPanelCoords(m_iZoomRight,0);
				e.Graphics.FillRectangle (br, x,
					m_iCursorMinPos, x1-x, m_iCursorMaxPos - m_iCursorMinPos);

				m_bHaveRect = false;
			}
		}

		//Top and bottom of cursors
		private void vSet_cursor_y_pos()
		{
			// The bottom is 95% of the panel height minus the label height; 296 × 0.95 = 281,
			// minus 14 gives 267. The top is 5 when a zoom band is shown and the title font height
			// otherwise.
			m_iCursorMaxPos = (int)(((float)panel.Size.Height) * .95) - m_iXAxisLabelHeight;

			if (m_iZoomRight > 0)
				m_iCursorMinPos = 5;
			else
				m_iCursorMinPos = m_fontTitle.Height;
		}

		/// <summary>
		/// Index of the first trace with that color, or -1.
		/// </summary>
		public int iGet_trace_for_color(System.Drawing.Color clrTrace)
		{
			int iReturn = -1;
			for (int iIndx = 0; iIndx < ARRCOLOR.Length; iIndx++)
			{
				if (ARRCOLOR[iIndx] == clrTrace)
				{
					iReturn = iIndx;
					break;
				}
			}

			return iReturn;
		}

		//Fast drawing of the right cursor
		public void vDraw_right_cursor_region()
		{
			// Invalidates the strip recorded at the last paint. A drag calls it before and after
			// Application.DoEvents: the first call erases the old line, the paint between records
			// the new strip, and the second call makes sure the new position is drawn.
			if ((m_iRightCursorRegionStart < 0 ) && (RightCurPos >= 0 ))
			{
				m_iRightCursorRegionStart = 0 ;
			}

			m_rectUpdateRegion.X = m_iRightCursorRegionStart;
			m_rectUpdateRegion.Width = m_iRightCursorRegionWidth;
			m_rectUpdateRegion.Y = m_iCursorMinPos;
			m_rectUpdateRegion.Height = m_iCursorMaxPos - m_iCursorMinPos;
			panel.Invalidate(m_rectUpdateRegion);
		}

		//Redraw the right cursor label
		public void vDraw_right_cursor_label_region()
		{
			// Measures the label and places it 5 pixels right of the right cursor, flipping to the
			// left side when it would not fit before the panel edge minus 10. A cursor past the
			// data pins the label to the right edge.
			if ((MaxDataPoints > 0 ) && (m_strRightCursorLabel != ""))
			{
				int iXRightCursrPanelPos1 = ToXPanelCoords (CUR1POS, 0);
				int iXRightCursrPanelPos2 = ToXPanelCoords (CUR2POS, 0);

				SizeF NumSize = new SizeF ();
				Graphics gr;
				gr = this.CreateGraphics ();
				NumSize = gr.MeasureString (m_strRightCursorLabel, m_fontRightCursor);

				//Save the location and width in the rectangle for checking clipping
				m_rectRightCursorLabel.Width = (int)NumSize.Width + 1;
				m_rectRightCursorLabel.Height = (int)(NumSize.Height * 1.3);
				m_rectRightCursorLabel.Y = m_iCursorMinPos + 12;
				if (CUR2POS < MaxDataPoints)
				{
					if ((int)NumSize.Width > panel.Right - iXRightCursrPanelPos2 - 10)
					{
						m_rectRightCursorLabel.X = iXRightCursrPanelPos2 - ((int)NumSize.Width + 1) - 1;
					}
					else
					{
						m_rectRightCursorLabel.X = iXRightCursrPanelPos2 + 5;
					}
				}
				else
				{
					m_rectRightCursorLabel.X = panel.Right - (int)NumSize.Width - 1;
				}
			}

			// The rectangle is invalidated even when it was not recomputed, so an emptied label is
			// erased at its old place.
			panel.Invalidate(m_rectRightCursorLabel);
		}

		//Redraw the left cursor label
		public void vDraw_left_cursor_label_region()
		{
			// The left label rectangle is placed only when the left cursor is past the data: at
			// the right edge, just above the right label.
			if (CUR1POS >= MaxDataPoints)
			{
				SizeF NumSize = new SizeF ();
				Graphics gr;
				gr = this.CreateGraphics ();
				NumSize = gr.MeasureString (m_strLeftCursorLabel, m_fontRightCursor);

				//Save the location and width in the rectangle for checking clipping
				m_rectLeftCursorLabel.Width = (int)NumSize.Width + 1;
				m_rectLeftCursorLabel.Height = (int)(NumSize.Height + 2);
				m_rectLeftCursorLabel.X = panel.Right - (int)NumSize.Width - 1;
				m_rectLeftCursorLabel.Y = m_rectRightCursorLabel.Y - m_rectLeftCursorLabel.Height;
			}
			panel.Invalidate(m_rectLeftCursorLabel);
		}

		//Fast drawing of the left cursor
		public void vDraw_left_cursor_region()
		{
			// Invalidates the left cursor strip recorded at the last paint, first pulling a start
			// past the last data point back to that point's pixel.
			if ((m_iLeftCursorRegionStart < 0 ) && (LeftCurPos >= 0 ))
			{
				m_iLeftCursorRegionStart = 0 ;
			}

			if ((m_iLeftCursorRegionStart >= (MaxDataPoints - 1) * XSCALE)
				&& (LeftCurPos <= MaxDataPoints))
			{
				m_iLeftCursorRegionStart = ((MaxDataPoints - 1) * (int)XSCALE);
			}

			m_rectUpdateRegion.X = m_iLeftCursorRegionStart;
			m_rectUpdateRegion.Width = m_iLeftCursorRegionWidth;
			m_rectUpdateRegion.Y = m_iCursorMinPos;
			m_rectUpdateRegion.Height = m_iCursorMaxPos - m_iCursorMinPos;
			panel.Invalidate(m_rectUpdateRegion);
		}

		/// <summary>
		/// Invalidates a box at the top right, two label lines high, where off-screen cursor labels
		/// appear.
		/// </summary>
		public void vDraw_off_screen_cursor_labels()
		{
			string strCursor;
			SizeF szfLabelValue = new SizeF ();
			Graphics gr;
			gr = this.CreateGraphics ();
			strCursor = m_strRightCursorLabel;
			szfLabelValue = gr.MeasureString (strCursor, m_fontRightCursor);

			m_rectUpdateRegion.X = panel.Right - (int)szfLabelValue.Width - 1;
			m_rectUpdateRegion.Y = 1;
			m_rectUpdateRegion.Width = (int)szfLabelValue.Width + 1;
			m_rectUpdateRegion.Height = (int)(szfLabelValue.Height * 2) + 2;

			panel.Invalidate(m_rectUpdateRegion);
		}

		//Draw data points inside a clipped region
		public void vClipped_data(PaintEventArgs e)
		{
			// Redraws only the part of each trace under the clip rectangle. Clip pixels less the
			// left margin are divided by XSCALE to get point indices, 5 points of slack are added,
			// the slice is copied and then scaled with its start index so it lines up with the full
			// trace.
			int iIndx = 0;
			int iCurveDisp = 0;
			while (iIndx < ARRDATA.Length)
			{
				if (iCurveDisp >= NUMCURVES) break;

				if ((ARRDATA[iIndx] != null) && (ARRDATA[iIndx].Length > 1)
					&& (float.IsNaN (ARRDATA[iIndx][0]) == false))
				{
					iCurveDisp++;

					int iStartPnt, iEndPnt;
					if (XOFFSET[iIndx] == 0)
					{
						// For example, a clip at X 100 and 20 wide with no margin and a scale of 2
						// gives points 50 to 60, and drawing 15 points covers 50 to 64.
						iStartPnt = (int) (((float)(e.ClipRectangle.X - m_iXOffsetForYLabels)) / XSCALE);
						if (iStartPnt < 0) iStartPnt = 0;
						iEndPnt = (int) ( ((float)(e.ClipRectangle.X - m_iXOffsetForYLabels + e.ClipRectangle.Width)) / XSCALE);
					}
					else
					{
						iStartPnt = (int) (((float)(e.ClipRectangle.X - m_iXOffsetForYLabels)) / XSCALE) - XOFFSET[iIndx];
						if (iStartPnt < 0) iStartPnt = 0;

						iEndPnt = (int) ( ((float)(e.ClipRectangle.X - m_iXOffsetForYLabels + e.ClipRectangle.Width)) / XSCALE);
					}

					// The count is clamped to the end of the array.
					int iDataToDraw = iEndPnt - iStartPnt + 5;
					if (iDataToDraw > 0)
					{
						if ((iStartPnt + iDataToDraw) > (ARRDATA[iIndx].Length))
						{
							iDataToDraw = ARRDATA[iIndx].Length - iStartPnt;

							// A single remaining point is widened back by one so DrawLines gets
							// two; at index 0 nothing is drawn.
							if (iDataToDraw == 1)
							{
								iStartPnt --;
								iDataToDraw ++;
								if (iStartPnt < 0)
								{
									iDataToDraw = 0;
								}
							}
						}

						if (iDataToDraw > 0)
						{
							float[] faData = new float [iDataToDraw];
							System.Array.Copy (ARRDATA[iIndx], iStartPnt,
								faData, 0, iDataToDraw);
							try
							{
								e.Graphics.DrawLines(m_penArrTrace[iIndx],
									ScaleCurve(faData, XOFFSET[iIndx], YOFFSET[iIndx], iStartPnt));
							}
							catch
							{}
						}
					}
				}
				iIndx++;
			}
		}

		//Debug routine , draws zoom area
		public void vDraw_zoom_region (int iZoomDataPt1, int iZoomDataPt2)
		{
			// Invalidates the band between two data points in either order, scaled without the
			// left margin.
			int iCoord1 = (int) (iZoomDataPt1 * XSCALE);
			int iCoord2 = (int) (iZoomDataPt2 * XSCALE);

			if (iCoord1 != iCoord2)
			{
				Rectangle rectZoomRegion = new Rectangle();

				if (iCoord1 > iCoord2)
				{
					rectZoomRegion.X = iCoord2;
					rectZoomRegion.Width = iCoord1 - iCoord2;
				}
				else
				{
					rectZoomRegion.X = iCoord1;
					rectZoomRegion.Width = iCoord2 - iCoord1;
				}
				rectZoomRegion.Y = m_iCursorMinPos;
				rectZoomRegion.Height = m_iCursorMaxPos - m_iCursorMinPos;

				panel.Invalidate (rectZoomRegion);
			}
		}

		//Scale the data array into an array of points, start is offset to the
		//previous data set start
		private Point[] ScaleCurve(float[] indata, int iXOffset, int yoffset, int iStartPnt)
		{
			// Stops at the first NaN, so a gap ends the line. With NaN at index 6 of 10 values,
			// only points 0 to 5 are returned.
			Point[] points = new Point[indata.Length];
			Point[] ptRet = null;

			for (int i = 0; i < indata.Length; i++)
			{
				// A NaN at index 0 returns an empty array.
				if (float.IsNaN (indata [i]) == true)
				{
					ptRet = new Point[i];
					System.Array.Copy(points, ptRet, i);
					break;
				}
				else
				{
					if (m_bPinLastPointToLastPixel == false)
					{
						points[i] = new Point( ToXPanelCoords(iStartPnt + i, iXOffset),
							iGet_Y_panel_coord1(indata[i], yoffset));
					}
					else
					{
						points[i] = new Point( ToXPanelCoords_pin(iStartPnt + i, iXOffset),
							iGet_Y_panel_coord1(indata[i], yoffset));
					}
				}
			}

			if (ptRet == null)
			{
				ptRet = points;
			}

			return ptRet;
		}

		/// <summary>
		/// Handles the mouse by mode, in order: pan, zoom, trace positioning, hover tests for
		/// cursors and annotations, cursor drags, then the rectangle drag or value readout. Every
		/// mode ends by hiding the annotation popup.
		/// </summary>
		private void panel_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			int iXLeftCursorPos, iXRightCursorPos,iX, iY, Indx;
			bool bDoAnnotationUpdate = false;

			bool bMouseInLabel = false;

			// The hand cursor shows inside the zoom band. With the button down, each whole data
			// point of movement is reported through OnPanData.
			if (m_bPanning == true)
			{
				iY = 0;
				iX = e.X;

				iXLeftCursorPos = ToXPanelCoords(m_iZoomLeft, 0);
				iXRightCursorPos = ToXPanelCoords(m_iZoomRight, 0);

				if ((m_bMouseDown == true) ||
					((iX >= iXLeftCursorPos) && (iX <= iXRightCursorPos)))
				{
					this.Cursor = Cursors.Hand;

					if ((m_bMouseDown == true) && (OnPanData != null))
					{
						PanEventArgs PanData;
						int iChange;

						// At 2 pixels per point, a 7-pixel move reports 3 points; m_ptStart moves
						// the full 7, so the leftover pixel is dropped.
						iChange = (int)((iX - m_ptStart.X) / XSCALE);
						if (iChange != 0)
						{
							m_ptStart.X = iX;
							PanData = new PanEventArgs(iChange, false, false);
							OnPanData(this, PanData);
						}
					}
				}
				else
				{
					this.Cursor = Cursors.Arrow;
				}
			}
			else if (m_bZooming == true)
			{
				int iTestWidth;
				bool bIsInZone = false;

				iXLeftCursorPos = ToXPanelCoords(m_iZoomLeft, 0);
				iXRightCursorPos = ToXPanelCoords(m_iZoomRight, 0);
				// Each zoom edge grabs from 4 pixels outside it to a quarter of the band width
				// inside. A band from 100 to 300 grabs 96 to 150 and 250 to 304.
				iTestWidth = (iXRightCursorPos - iXLeftCursorPos) / 4;

				if ((e.X >= iXLeftCursorPos - 4) && (e.X <= iXLeftCursorPos + iTestWidth))
				{
					bIsInZone = true;
					if (m_bMouseDown == false)
					{
						// The edge is chosen only while the button is up, so a drag keeps its
						// edge.
						m_bZoomFromLeftSide = true;
					}
					this.Cursor = Cursors.Hand;
				}
				else if ((e.X >= iXRightCursorPos - iTestWidth) && (e.X <= iXRightCursorPos + 4))
				{
					bIsInZone = true;
					if (m_bMouseDown == false)
					{
						m_bZoomFromLeftSide = false;
					}
					this.Cursor = Cursors.Hand;
				}

				if (m_bMouseDown == true)
				{
					if (OnZoomData != null)
					{
						ZoomEventArgs ZoomData;
						int iChange;

						iChange = (int)((e.X - m_ptStart.X) / XSCALE);

						if (iChange != 0)
						{
							m_ptStart.X = e.X;
							ZoomData = new ZoomEventArgs(iChange, m_bZoomFromLeftSide);
							OnZoomData(this, ZoomData);
						}
					}
				}
				else
				{
					if (bIsInZone == false)
					{
						this.Cursor = Cursors.Arrow;
					}
				}
			}
			else if ((m_bVertPositioning == true) || (m_bHorizPositioning == true))
			{
				// Only the selected trace, GRSELECT - 2, can be grabbed. The handler reports pixel
				// deltas since the last event; the trace offset changes only when the host applies
				// them.
				m_iOnTrace = -1;
				this.Cursor = Cursors.Arrow;
				Indx = GRSELECT - 2;

				if (Indx >= 0)
				{
					if ((Indx < ARRDATA.Length) && (ARRDATA[Indx] != null))
					{
						//Check on trace
						int iXCurv = (int)((float)e.X / XSCALE) - XOFFSET[Indx];
						// The point under the mouse is mouse X divided by XSCALE, less the trace's
						// X offset.
						if ((iXCurv >= 0) && (iXCurv < ARRDATA[Indx].Length))
						{
							int iPnt = (int)ARRDATA[Indx][iXCurv] ;

							int iYCurv = ToYPanelCoords (iPnt, YOffset[Indx]);
							// A hit needs the mouse within 5 pixels of the trace; once the drag
							// starts, it continues wherever the mouse goes.
							if ((m_bMouseDown == true)
								|| ((e.Y < iYCurv + 5) && (e.Y > iYCurv - 5)))
							{
								this.Cursor = Cursors.Hand;
								m_iOnTrace = Indx;

								if (m_bMouseDown == true)
								{
									// m_ptStart moves even without a handler, so every delta is
									// measured from the previous event.
									if (OnMoveCurveData != null)
									{
										if (m_bVertPositioning == true)
											iY = e.Y - m_ptStart.Y;
										else
											iY = e.X - m_ptStart.X;

										if (iY != 0)
										{
											MoveCurveEventArgs PositionData =
												new MoveCurveEventArgs (m_iOnTrace, iY, m_bVertPositioning);

											OnMoveCurveData(this, PositionData);
										}
									}
									m_ptStart = new Point (e.X, e.Y);
								}
							}
						}
					}
				}
			}
			else if ((m_bLeftCursorMoving == false)
				&& (m_bRightCursorMoving == false) && (m_bDrawRect == false)
				&& (m_bValueAtCursor == false))
			{
				iXLeftCursorPos = ToXPanelCoords(LeftCurPos, 0);
				iXRightCursorPos = ToXPanelCoords(RightCurPos, 0);

				m_bInRightCursorArea = false;
				m_bInLeftCursorArea = false;

				// When the cursors are within 8 pixels, the right one grabs 0 to 4 pixels to its
				// right and the left one 4 pixels to its left, so they can be pulled apart.
				// Farther apart, each grabs plus or minus 4 pixels and the left one wins.
				if ((iXRightCursorPos - iXLeftCursorPos) <= 8)
				{
					//Cursor has been pushed back together
					//return cursor arrow test to preferring the right
					//cursor until the spacing is greater then 3 pixels from the right
					//cursor
					if ((e.X >= iXRightCursorPos) && (e.X <= iXRightCursorPos + 4))
					{
						m_bInRightCursorArea = true;
					}
					else if ((e.X >= iXLeftCursorPos - 4) && (e.X <= iXLeftCursorPos))
					{
						m_bInLeftCursorArea = true;
					}
				}
				else
				{
					//prefer the left cursor above the right
					if (((e.X >= iXLeftCursorPos - 4) && (e.X <= iXLeftCursorPos + 4)))
					{
						m_bInLeftCursorArea = true;
					}
					else if ((e.X >= iXRightCursorPos - 4) && (e.X <= iXRightCursorPos + 4))
					{
						m_bInRightCursorArea = true;
					}
				}

				// Hovering a cursor cancels a pending rectangle; hovering nothing with the button
				// held starts one.
				if (m_bInLeftCursorArea == true)
				{
					this.Cursor = Cursors.Hand;
					m_bRightCursorMoving = false;
					m_bDrawRect = false;
				}
				else if (m_bInRightCursorArea == true)
				{
					this.Cursor = Cursors.Hand;
					m_bLeftCursorMoving = false;
					m_bDrawRect = false;
				}
				else
				{
					this.Cursor = Cursors.Arrow;
					m_bRightCursorMoving = false;
					m_bLeftCursorMoving = false;

					if (m_bMouseDown == true) m_bDrawRect = true;
				}

				// A right cursor hit clears the left flags and marks the mouse as handled, so the
				// annotation test below is skipped.
				if (m_bInRightCursorArea == true)
				{
					this.Cursor = Cursors.Hand;
					m_bInLeftCursorArea = false;
					m_bLeftCursorMoving = false;
					m_bDrawRect = false;
					bMouseInLabel = true;
				}

				//test if in the zoom left cursor area (m_bInLeftCursorArea == true)
				//and the right cursor is close to the end and the Start cursor
				//is at the max pos of the curves
				if ((m_bInLeftCursorArea == true) && (m_bCanMoveLeftCursor == true))
				{
					// Reached only without a right cursor hit, since the block above clears the
					// left flag on one; the left cursor then keeps the hover and skips the
					// annotation test.
					this.Cursor = Cursors.Hand;

					if ( (m_bInRightCursorArea == false) ||
						((m_bInRightCursorArea == true)
						&& ((RightCurPos < MaxDataPoints) && (RightCurPos >= MaxDataPoints - 10)))
						)
					{
						m_bInRightCursorArea = false;
						m_bRightCursorMoving = false;
						m_bDrawRect = false;
						bMouseInLabel = true;
					}
				}

				// The annotation hover runs only when annotations were set up and no cursor
				// claimed the mouse.
				if (bMouseInLabel == false)
				{
					//Annotations are used in the Offline time vs mass feature
					//only to support annotations
					if (m_clsAnnotation != null)
					{
						// Checks each enabled trace at the point under the mouse. The mouse counts
						// as near when within m_iAnnotationHeight of the trace, or inside the
						// description band below the title.
						m_iOnTrace = -1;
						m_iAnnotationTrace = -1;

						int iTraceIndx;
						structAnnotation stAnnotate;

						for (iTraceIndx = 0; iTraceIndx < MAXCURVES; iTraceIndx ++)
						{
							if (ARRDATA[iTraceIndx] != null)
							{
								if(m_bAnnotations[iTraceIndx] == true)
								{
									iX = (int)((float)e.X/XSCALE);
									if (iX < ARRDATA[iTraceIndx].Length)
									{
										iY = (int)ARRDATA[iTraceIndx][iX] ;
										int iYCurv = ToYPanelCoords (iY, YOffset[iTraceIndx]);
										if (((e.Y < iYCurv + m_iAnnotationHeight)  && (e.Y > iYCurv - m_iAnnotationHeight))
											|| ((e.Y >= m_iAnnotationYCoord)
											&& (e.Y <= (m_iAnnotationYCoord + m_iAnnotationHeight))))
										{
											//offset back to the real data point not the 0 to n-1 indx in current graph
											iX += m_iZoomOffset;

											// A found annotation shows the hand so a click edits
											// it. Otherwise the hand shows only near the trace
											// itself, so a click adds one. The search stops at the
											// first trace whose band contains the mouse.
											if (m_clsAnnotation.bFind (iTraceIndx, iX, out stAnnotate) == true)
											{
												this.Cursor = Cursors.Hand;
												m_iOnTrace = iTraceIndx;
												break;
											}
											else
											{
												//Check the proximity to the plot
												if ((e.Y < iYCurv + m_iAnnotationHeight)
													&& (e.Y > iYCurv - m_iAnnotationHeight))
												{
													this.Cursor = Cursors.Hand;
													m_iOnTrace = iTraceIndx;
												}
												break;
											}
										}
									}
								}
							}
						}
						//End of annotation test loop
					}
					//end of annotatoin test

					if (m_iOnTrace == -1)
					{
						// Nothing under the mouse: all cursor flags are cleared, and a held button
						// turns into a rectangle drag.
						this.Cursor = Cursors.Arrow;

						m_bInRightCursorArea = false;
						m_bRightCursorMoving = false;
						m_bInLeftCursorArea = false;
						m_bLeftCursorMoving = false;

						if (m_bMouseDown == true) m_bDrawRect = true;
					}
				}
			}
			else if ((m_bLeftCursorMoving == true) || (m_bRightCursorMoving == true))
			{
				// Converts mouse X to a point, keeps left below right and at 0 or more, clears and
				// repositions the distance label, and repaints the old and new cursor strips with
				// Application.DoEvents between.
				if (m_bLeftCursorMoving == true)
				{
					if (m_bInhibitCursorDraw == false)
					{
						// Blocks mouse moves delivered during DoEvents from starting another
						// redraw.
						m_bInhibitCursorDraw = true;

						LeftCurPos = (int)((float)(e.X - m_iXOffsetForYLabels) / XSCALE);
						if (LeftCurPos >= RightCurPos)
						{
							LeftCurPos = RightCurPos - 1 ;
						}
						else if (LeftCurPos < 0)
						{
							LeftCurPos  = 0 ;
						}

						m_strRightCursorLabel = "";
						panel.Invalidate(m_rectRightCursorLabel);

						vDraw_left_cursor_region();
						Application.DoEvents();
						vDraw_left_cursor_region();
						vCalc_right_cursor_label();
						vDraw_right_cursor_label_region();

						Application.DoEvents();
					}

					// The position is reported on every move, including moves that arrive while a
					// redraw is blocked.
					if (OnLeftCursorData != null)
					{
						LeftCursorEventArgs LeftCursorData = new LeftCursorEventArgs(LeftCurPos);
						OnLeftCursorData(this, LeftCursorData);
					}

					m_bInhibitCursorDraw = false;
				}
				else if ((m_bRightCursorMoving == true) && (m_bInhibitCursorDraw == false))
				{
					// Same as the left drag, but it keeps right above left and below
					// MaxDataPoints, and the event fires only after the redraw.
					m_bInhibitCursorDraw = true;

					RightCurPos = (int)((float)(e.X - m_iXOffsetForYLabels) / XSCALE);
					if (RightCurPos < LeftCurPos)
					{
						RightCurPos = LeftCurPos + 1 ;
					}
					else if (RightCurPos >= MaxDataPoints)
					{
						RightCurPos  = MaxDataPoints - 1 ;
					}

					vDraw_right_cursor_region();
					Application.DoEvents();

					m_strRightCursorLabel = "";
					panel.Invalidate(m_rectRightCursorLabel);

					Application.DoEvents();
					vDraw_right_cursor_region();
					Application.DoEvents();
					vCalc_right_cursor_label();
					vDraw_right_cursor_label_region();
					Application.DoEvents();

					if (OnRightCursorData != null)
					{
						RightCursorEventArgs RightCursorData = new RightCursorEventArgs(RightCurPos);
						OnRightCursorData (this, RightCursorData);
					}
					m_bInhibitCursorDraw = false;
				}
			}
			else
			{
				int iWidth, iHeight, x, y;
				bool bInTrace;
				Graphics gr;
				SizeF NumSize;

				// Draws the selection rectangle, invalidating the old area and then the new one.
				// The end is kept within the panel horizontally. From (10,10) to (20,30) the
				// rectangle is (10,10,11,21).
				if (m_bDrawRect == true)
				{
					m_bHaveRect = true;
					x = 0;
					y = 0;
					iHeight = 0;
					iWidth = 0;

					//Undraw the old rectangle
					panel.Invalidate (m_Rect);

					//Keep end of rectangle within panel
					if (e.X < 0)
					{
						// Left of the panel the end clamps to 0, and right of it to the panel's
						// display edge.
						m_ptEnd.X = 0;
					}
					else if (e.X > panel.Right)
					{
						m_ptEnd.X = panel.DisplayRectangle.Right - panel.Margin.Right;
					}
					else
					{
						m_ptEnd.X = e.X;
					}

					m_ptEnd.Y = e.Y;

					// A drag down and right adds 1 to width and height; other directions subtract
					// 1. An end with the same X as the start yields an empty rectangle at the
					// origin.
					if (m_ptStart.X < m_ptEnd.X)
					{
						x = m_ptStart.X;
						iWidth = m_ptEnd.X - m_ptStart.X + 1;
						if (m_ptStart.Y < m_ptEnd.Y)
						{
							y=m_ptStart.Y;
							iHeight = (m_ptEnd.Y - m_ptStart.Y) + 1;
						}
						else
						{
							y = m_ptEnd.Y;
							iHeight = (m_ptStart.Y - m_ptEnd.Y) - 1;
						}
					}
					else if (m_ptStart.X > m_ptEnd.X)
					{
						x = m_ptEnd.X;
						iWidth = (m_ptStart.X - m_ptEnd.X) - 1;

						if (m_ptStart.Y > m_ptEnd.Y)
						{
							y=m_ptEnd.Y;
							iHeight = (m_ptStart.Y - m_ptEnd.Y) - 1;
						}
						else
						{
							y = m_ptStart.Y;
							iHeight = (m_ptEnd.Y - m_ptStart.Y) - 1;
						}
					}

					m_Rect = new Rectangle (x, y, iWidth, iHeight);
					panel.Invalidate (m_Rect);
				} //end of draw rectangle
				else if (m_bValueAtCursor == true)
				{
					// Shows a trace's value when the mouse is within 10 pixels of it. The data
					// index is (mouse X - first point X) / pixels per point, so with a first point
					// at 40 and 2 pixels per point, X 100 reads point 30.
					bInTrace = false;
					for (Indx = 0; Indx < ARRDATA.Length; Indx ++)
					{
						if ((ARRDATA[Indx] != null) && ((e.X >= m_iFirstPoint) && (e.X <= m_iLastPoint)))
						{
							int iDtaPnt = (e.X - m_iFirstPoint) / m_iPixelsPerPoint;
							// The last point's extent may come from a longer trace.
							if (iDtaPnt >= ARRDATA[Indx].Length) continue;
							int iYD = ToYPanelCoords (((float)ARRDATA[Indx][iDtaPnt]), YOffset[Indx]);

							if ((e.Y < iYD + 10) && (e.Y > iYD - 10))
							{
								bInTrace = true;
								// Ticks divided by 10,000 are milliseconds, so the readout changes
								// at most every 100 ms.
								if (((DateTime.Now.Ticks - m_dtLastValueDisplayed.Ticks) / (long)10000) > 100)
								{
									m_dtLastValueDisplayed = DateTime.Now;
									if (m_strYValue != "")
									{
										m_strYValue = "";
										panel.Invalidate(m_rectYValue);
										Application.DoEvents();
									}

									// The text is formatted with NumDecPlacesValue decimals and
									// placed just above and right of the mouse.
									gr= this.CreateGraphics ();
									NumSize = new SizeF ();
									m_strYValue = ((float)ARRDATA[Indx][iDtaPnt]).ToString (
										"N" + m_iNumDecPlacesValue.ToString());
									NumSize = gr.MeasureString (m_strYValue, m_fontYValue);
									m_rectYValue.Width = (int)NumSize.Width + 10;
									m_rectYValue.Height = (int) (NumSize.Height * 1.2);
									m_rectYValue.Y = e.Y - m_rectYValue.Height;
									m_rectYValue.X = e.X;
									panel.Invalidate (m_rectYValue);
								}
							}
						}
					}
					// Leaving every trace clears the readout.
					if ((bInTrace == false) && (m_strYValue != ""))
					{
						m_strYValue = "";
						panel.Invalidate(m_rectYValue);
					}
				}
			}

			// bDoAnnotationUpdate stays false in this handler, so a displayed annotation popup is
			// cleared on every move.
			if ((bDoAnnotationUpdate == false) && (m_bDisplayAnnotation == true))
			{
				m_bDisplayAnnotation = false;
				panel.Invalidate (m_rectAnnotation);
				Application.DoEvents();
			}
		}

		/// <summary>
		/// The press starts whatever the hover test chose. Over a trace it either begins a
		/// positioning drag or raises OnAnnotationData; elsewhere it starts a cursor drag or
		/// anchors a new rectangle.
		/// </summary>
		private void panel_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// m_iOnTrace comes from the last MouseMove, so a press without a move before it
			// follows the older hover result.
			if (m_iOnTrace != -1)
			{
				if ((m_bVertPositioning == true) || (m_bHorizPositioning == true))
				{
					if (m_bMouseDown == false)
					{
						m_bMouseDown = true;
						m_ptStart = new Point (e.X, e.Y);
					}
				}
				else if (OnAnnotationData != null)
				{
					AddAnnotationEventArgs AnnotationData;

					//data point
					int iData = (int)((float)e.X/XSCALE) + m_iZoomOffset;

					// The data index adds m_iZoomOffset so the host gets the index in the full
					// data, not in the zoomed view.
					if (m_iAnnotationTrace < 0)
					{
						m_iAnnotationTrace = m_iOnTrace;
					}

					structAnnotation stAnnotate;
					// An existing annotation is sent with bAdd false and its description, a new
					// point with bAdd true and an empty description.
					if (m_clsAnnotation.bFind(m_iAnnotationTrace, iData, out stAnnotate) == true)
					{
						AnnotationData = new AddAnnotationEventArgs(m_iAnnotationTrace,
							stAnnotate.iDataPntIndex, new Point (e.X, e.Y),
							false, stAnnotate.strDescription);
					}
					else
					{
						AnnotationData = new AddAnnotationEventArgs(m_iAnnotationTrace, iData,
							new Point (e.X, e.Y), true, "");
					}
					OnAnnotationData(this,AnnotationData);
				}
			}
			else
			{
				// Becomes a cursor drag only if the hover test marked a cursor.
				if (m_bInLeftCursorArea == true)
				{
					m_bLeftCursorMoving = true;
				}
				else if (m_bInRightCursorArea == true)
				{
					m_bRightCursorMoving = true;
				}

				m_ptStart = new Point (e.X, e.Y);
				m_bMouseDown = true;

				// A new press erases any earlier rectangle.
				if (m_bHaveRect == true)
				{
					m_bHaveRect = false;
					panel.Invalidate (m_Rect);
				}
			}
		}

		/// <summary>
		/// Ends every drag. m_Rect is kept so the host can read the selection through vGet_rect_X
		/// and vGet_rect_Y.
		/// </summary>
		private void panel_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			m_bLeftCursorMoving = false;
			m_bRightCursorMoving = false;
			m_bMouseDown = false;
			m_bDrawRect = false;
			m_iOnTrace = -1;
			this.Cursor = Cursors.Arrow;
		}

		/// <summary>
		/// Converts the rectangle edges to point indices by dividing by XSCALE. X 100 and width 50
		/// at a scale of 2 give 50 and 75.
		/// </summary>
		public void vGet_rect_X (out int iX, out int iX1)
		{
			iX = (int)(((float)m_Rect.X)/XSCALE);
			iX1 = (int)(((float)(m_Rect.X+m_Rect.Width))/XSCALE);
		}

		/// <summary>
		/// Converts the top edge to a value, using GraphMax when the edge is at or above the max
		/// row. Positive fractional results round up, so 199.3 becomes 200. The bottom edge becomes
		/// a value in the same way, using GraphMin at or below the min row.
		/// </summary>
		public void vGet_rect_Y (out int iY, out int iY1)
		{
			int iYMax = ToYPanelCoords (m_fGraphMax, 0);

			float fY;

			// With YSIZE 200, YSCALE 0.5 and a min of 0, a top at row 99 gives 0 - (99 - 199) /
			// 0.5 = 200.
			if (m_Rect.Y <= iYMax)
				fY = m_fGraphMax;
			else
				fY = m_fGraphMin - (m_Rect.Y- (YSIZE-1))/(YSCALE) ;

			iY = (int)(fY);
			// Positive values with a fraction are rounded up.
			if ((iY > 0) && ((fY % iY) != 0))
				iY = iY + 1;

			iY1 = m_Rect.Y +  m_Rect.Height ;

			int iYMin = ToYPanelCoords (m_fGraphMin, 0);

			if (iY1 >= iYMin)
			{
				fY = (int)m_fGraphMin;
			}
			else
			{
				fY = (int)(m_fGraphMin - ((m_Rect.Y + m_Rect.Height) - (YSIZE-1))/(YSCALE));
			}

			iY1 = (int)(fY);

			if ((iY1 > 0) && ((fY % iY1) != 0))
				iY1 = iY1 + 1;
		}

		/// <summary>
		/// Builds the label from the cursor distance in points times PointDistance, rounded to a
		/// whole number. A right cursor at 120, a left at 20 and a distance of 0.5 give "50" plus
		/// the units.
		/// </summary>
		private void vCalc_right_cursor_label()
		{
			float fVal;

			// The host's NumFmtInfo controls the number text.
			fVal = (float)System.Math.Round (((RightCurPos - LeftCurPos) * m_fPointDistance), 0);
			m_strRightCursorLabel = Convert.ToString(fVal, this.m_NumFmtInfo) + m_strUnits;

			// " R>" marks a right cursor past the end of the data.
			if (RightCurPos >= MaxDataPoints) RightCursorLabel += " R>";
		}

		/// <summary>
		/// Refreshes the label text and then invalidates the label and both cursor strips; the
		/// paint happens later.
		/// </summary>
		public void vDraw_cursors()
		{
			vCalc_right_cursor_label();
			vDraw_right_cursor_label_region();
			vDraw_right_cursor_region();
			vDraw_left_cursor_region();
		}

		#region Annotation Processing functions

		/// <summary>
		/// The methods in this region, other than clearing and enabling, call into m_clsAnnotation,
		/// so vInit_annotations must run first.
		/// </summary>
		public void vClear_annotations()
		{
			if (m_clsAnnotation != null)
				m_clsAnnotation.vClear_all();
		}

		/// <summary>
		/// A negative curve index turns annotations off for all traces, whatever bEnable is.
		/// </summary>
		public void vEnable_annotations (bool bEnable, int iCurve)
		{
			if (iCurve < 0)
			{
				if (m_bAnnotations != null)
				{
					for (int iIndx = 0; iIndx < m_bAnnotations.Length; iIndx ++)
					{
						m_bAnnotations[iIndx] = false;
					}
				}
			}
			else
			{
				if ((m_bAnnotations != null) && (iCurve < m_bAnnotations.Length))
				{
					m_bAnnotations[iCurve] = bEnable;
				}
			}
		}

		public void vAdd_annotation (int iCurve, int iXData, string strAnnotation)
		{
			m_clsAnnotation.bAdd (iCurve, iXData, strAnnotation);
		}

		public bool bGet_annotation (int iCurve, ref int iIndex, out structAnnotation stResult)
		{
			return (m_clsAnnotation.bGet_next (iCurve, ref iIndex, out stResult));
		}

		public bool bFind_annotation (int iCurve, int iDataPnt, out structAnnotation stResult)
		{
			return (m_clsAnnotation.bFind (iCurve, iDataPnt, out stResult));
		}

		public bool bChange_annotation (int iCurve, int iDataPnt, string strAnnotation)
		{
			return (m_clsAnnotation.bChange (iCurve, iDataPnt, strAnnotation));
		}

		/// <summary>
		/// Removes the annotation, hides the popup and repaints a 10-pixel-wide strip around the
		/// marker. The data value is read at the index minus m_iZoomOffset, since the array holds
		/// only the zoomed view.
		/// </summary>
		public bool bDelete_annotation (int iCurve, int iDataPnt)
		{
			bool bResult = m_clsAnnotation.bDelete (iCurve, iDataPnt);
			m_bDisplayAnnotation = false;

			// The strip is centered 20 pixels below the trace row and spans twice the annotation
			// height.
			if (ARRDATA[iCurve] != null)
			{
				int iXCoord = ToXPanelCoords (iDataPnt, 0);
				int iYCoord = ToYPanelCoords((int)ARRDATA[iCurve][iDataPnt - m_iZoomOffset], YOffset[iCurve]) + 20;
				Rectangle rectRegionUpdate = new Rectangle (iXCoord - 5, iYCoord - m_iAnnotationHeight, 10,
					2 * m_iAnnotationHeight);
				panel.Invalidate (rectRegionUpdate);
				Application.DoEvents();
			}
			return (bResult);
		}

		/// <summary>
		/// For each enabled trace, draws every stored annotation as an I-shaped marker across the
		/// trace. In normal size it also writes the description under the title. Afterward it draws
		/// the popup text, or clears it when the popup is hidden.
		/// </summary>
		private void vDraw_annotation (PaintEventArgs e)
		{
			//Draw annotations
			if (m_clsAnnotation != null)
			{
				int iXCoord, iYCoord;
				structAnnotation stAnnotate;

				Pen p;
				if (m_eAnnotationSize == eAnnotationSize.NORMAL)
				{
					p = new Pen(Color.Black,2);
				}
				else
				{
					p = new Pen(Color.Black,1);
				}

				for (int iCurve = 0; iCurve < ARRDATA.Length; iCurve++)
				{
					if ((ARRDATA[iCurve] != null) && (m_bAnnotations[iCurve]))
					{
						int iXIndex = 0;
						// bGet_next advances iXIndex through the trace's annotations until it
						// returns false.
						while (m_clsAnnotation.bGet_next (iCurve, ref iXIndex, out stAnnotate))
						{
							// The stored full-data index is shifted into the zoomed view before
							// drawing.
							int iIndx = stAnnotate.iDataPntIndex - m_iZoomLeft;

							if ((iIndx >= 0) && ( iIndx < ARRDATA[iCurve].Length))
							{
								iYCoord = ToYPanelCoords(ARRDATA[iCurve][iIndx], YOffset[iCurve]);
								iXCoord = ToXPanelCoords( iIndx, 0);

								// Normal size writes the description under the title and makes the
								// marker half height equal to the title height, which also widens
								// the hover tolerance.
								if (m_eAnnotationSize == eAnnotationSize.NORMAL)
								{
									m_iAnnotationYCoord = 1 + (int)m_szfTitle.Height;
									m_iAnnotationHeight = (int) m_szfTitle.Height ;

									e.Graphics.DrawString (stAnnotate.strDescription, m_fontTitle,
										this.m_brushTitle, iXCoord, m_iAnnotationYCoord);
									e.Graphics.DrawLine (p, iXCoord, iYCoord - m_iAnnotationHeight, iXCoord, iYCoord + m_iAnnotationHeight);
									e.Graphics.DrawLine (p, iXCoord - 5, iYCoord - m_iAnnotationHeight, iXCoord + 5, iYCoord - m_iAnnotationHeight);
									e.Graphics.DrawLine (p, iXCoord - 5, iYCoord + m_iAnnotationHeight, iXCoord + 5, iYCoord + m_iAnnotationHeight);
								}
								else
								{
									e.Graphics.DrawLine (p, iXCoord, iYCoord - m_iAnnotationHeight,
										iXCoord, iYCoord + m_iAnnotationHeight);
									e.Graphics.DrawLine (p, iXCoord - 3, iYCoord - m_iAnnotationHeight,
										iXCoord + 3, iYCoord - m_iAnnotationHeight);
									e.Graphics.DrawLine (p, iXCoord - 3, iYCoord + m_iAnnotationHeight,
										iXCoord + 3, iYCoord + m_iAnnotationHeight);
								}
							}
						}
					}
					//end of if array is valid
				}

				//End of annotation loop
				{
					// The popup text is kept within the control width by
					// iCalc_annotation_text_pos.
					if (m_bDisplayAnnotation)
					{
						//Draw the annotation line
						SizeF NumSize = e.Graphics.MeasureString (m_strAnnotation, m_fontTitle);

						int iXAnnotation = iCalc_annotation_text_pos ((int)NumSize.Width,
							m_pntAnnotation.X);

						e.Graphics.DrawString (m_strAnnotation, m_fontTitle,
							this.m_brushBlack, iXAnnotation, m_pntAnnotation.Y);
					}
					else
					{
						//Clear the line
						if (m_strAnnotation != "")
						{
							// A hidden popup with text left over empties m_strAnnotation.
							e.Graphics.DrawString ("", m_fontTitle, this.m_brushBlack,
								m_pntAnnotation.X, m_pntAnnotation.Y);

							m_strAnnotation = "";
						}
					}
				}
			}
		}

		/// <summary>
		/// Keeps text within the control. When it would cross the right edge, it is right-aligned
		/// 10 pixels from it. A width of 620, text 100 wide and an X of 560 give 510.
		/// </summary>
		int iCalc_annotation_text_pos (int iTextWidth, int iX)
		{
			int iXAnnotationText;
			if (iTextWidth + iX  >= this.Bounds.Width)
			{
				iXAnnotationText = this.Bounds.Width - iTextWidth - 10;
			}
			else
			{
				iXAnnotationText = iX;
			}

			return (iXAnnotationText);
		}

		#endregion

		//Return unary Y maximum and minimum y axis values
		public void vGet_min_max_y (int iCurve, out float fMin, out float fMax)
		{
			// Scans the trace once, starting from a max of 0 and a min of float.MaxValue.
			fMax = 0;
			fMin = float.MaxValue;
			foreach (float fNse in ARRDATA[iCurve])
			{
				float fTemp = (float) fNse;
				if (fTemp > fMax)
				{
					fMax = fTemp;
				}
				if (fTemp < fMin)
				{
					fMin = fTemp;
				}
			}
		}

		/// <summary>
		/// Sets the values that the max/min-only vertical scale shows for this trace when
		/// ShowYAxisCalcMaxMin is set, and replaces the trace brush with clrColor.
		/// </summary>
		public void vSet_calc_min_max(float fMin, float fMax, Color clrColor, string strUnits, int iCurve)
		{
			m_fCalcTraceMin[iCurve] = fMin;
			m_fCalcTraceMax[iCurve] = fMax;
			m_brTrace[iCurve] = new SolidBrush (clrColor);
			m_strCalcUnits[iCurve] = strUnits;
		}

		/// <summary>
		/// float.MaxValue is the unset marker that the vertical scale skips.
		/// </summary>
		public void vClear_calc_min_max(int iCurve)
		{
			m_fCalcTraceMin[iCurve] = float.MaxValue;
			m_fCalcTraceMax[iCurve] = float.MaxValue;
		}

		/// <summary>
		/// Whole points per pixel, at least 1. 1232 points on 616 pixels gives 2.
		/// </summary>
		public int iPoints_per_pixel()
		{
			int iRet;
			if ((iRet = MAXPOINTS / XSize) == 0)
			    iRet = 1;

			return iRet;
		}

		//Draw points, centered on the drawn trace
		private void vDraw_points (Graphics gr, int iCurve, Point[] ptaData)
		{
			// Draws a filled circle of DataPointSize centered on each point, starting at the
			// trace's start index.
			Rectangle rectPoint = new Rectangle();
			int iIndex = 0;
			foreach (Point pt in ptaData)
			{
				// Points before the start index get no dot but still advance the count.
				if ( iIndex >= m_iStartIndexDrawPnts[iCurve])
				{
					rectPoint.X =  pt.X - m_iDataPointSize / 2;
					// Dots at the left edge are clamped to pixel 0 rather than drawn partly off
					// the panel.
					if (rectPoint.X <0) rectPoint.X = 0;
					rectPoint.Y = pt.Y - m_iDataPointSize / 2;
					rectPoint.Width = m_iDataPointSize;
					rectPoint.Height = m_iDataPointSize;
					gr.FillEllipse(m_brTrace[iCurve], rectPoint);
				}
				iIndex++;
			}
		}

		/// <summary>
		/// Leading points of the trace that will get no dot.
		/// </summary>
		public void vSet_start_index_for_drawing_points (int iCurve, int iIndex)
		{
			m_iStartIndexDrawPnts[iCurve] = iIndex;
		}

		/// <summary>
		/// Labels replace the numeric values on the fixed X scale, one per tick, minor ticks
		/// included.
		/// </summary>
		public void vSet_XAxis_labels (string[] straLabels)
		{
			m_strXAxisLabels = straLabels;
		}

		/// <summary>
		/// The same formula paint uses, based on the last YSIZE and label height.
		/// </summary>
		public float fCalc_YScale ()
		{
			float fRetValue = (YSIZE - m_iXAxisLabelHeight ) / ( m_fGraphMax - m_fGraphMin );

			return fRetValue;
		}

		/// <summary>
		/// Sets the left margin as if the widest Y label were "1000" and returns the pixels to its
		/// right, one data point per pixel. The margin change affects later conversions.
		/// </summary>
		public int iGet_max_data_points ()
		{
			Graphics gr;
			gr = panel.CreateGraphics ();
			SizeF NumSize = gr.MeasureString ("1000",  panel.Font);
			m_iXOffsetForYLabels = 12 + (int)NumSize.Width + 1;

			// For example, a 616-pixel panel with a 40-pixel margin gives 576.
			int iRetVal = panel.Width - m_iXOffsetForYLabels;

			return iRetVal;
		}

		/// <summary>
		/// Fills every m_iPixelsPerPoint-th entry of the hash mark table with its clamped pixel X;
		/// entries in between keep their old values.
		/// </summary>
		public void vFill_hashmark_coord (int iMaxPixels)
		{
			int iIndex = 0;
			while (iIndex < iMaxPixels)
			{
				m_iXCoordHashMark[iIndex] = ToXPanelCoords_pin (iIndex, 0);
				// The array must hold at least iMaxPixels entries.
				iIndex += m_iPixelsPerPoint;
			}
		}

		/// <summary>
		/// Disposes only the designer container.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.panel = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// panel
			// 
			this.panel.BackColor = System.Drawing.Color.Gainsboro;
			this.panel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel.Location = new System.Drawing.Point(2, 2);
			this.panel.Name = "panel";
			this.panel.Size = new System.Drawing.Size(616, 296);
			this.panel.TabIndex = 0;
			this.panel.Paint += new System.Windows.Forms.PaintEventHandler(this.panel_Paint);
			this.panel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panel_MouseMove);
			this.panel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panel_MouseDown);
			this.panel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.panel_MouseUp);
			// 
			// GraphCtrl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.panel);
			this.Name = "GraphCtrl";
			this.Size = new System.Drawing.Size(620, 300);
			this.GotFocus += new System.EventHandler(this.GraphCtrl_GotFocus);
			this.Resize += new System.EventHandler(this.GraphCtrl_Resize);
			this.LostFocus += new System.EventHandler(this.GraphCtrl_LostFocus);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.GraphCtrl_KeyDown);
			this.ResumeLayout(false);

		}
		#endregion
	}

}
