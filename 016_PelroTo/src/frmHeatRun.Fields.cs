/*
 * Holds the heat-run form's constants, designer-created controls, helper objects and the changing
 * state that the measurement, graph and timer handlers in the other parts of this partial class
 * read and write. Most fields start at their type defaults. Only the column under test, the
 * setting-change, measurement-error and unit fields get explicit starting values. Dispose releases
 * the designer's component container and then lets the base form clean up.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using DorroNix;

namespace PelroTo
{
	/// <summary>
	/// The heat-run form's controls (assigned in InitializeComponent) and its state.
	/// </summary>
	public partial class frmHeatRun : System.Windows.Forms.Form
	{
		#region Constants

		/// <summary>
		/// Period of the status timer and of the waits on the worker threads (ms).
		/// </summary>
		private const int c_TimerInterval = 100;

		/// <summary>
		/// Seconds per minute of test duration; also the longest duration the command file may set (minutes).
		/// </summary>
		private const int c_iHeatRunDurationMax = 60;

		/// <summary>
		/// Bit of the instrument's input status (INP) that is set while the remote switch is attached.
		/// </summary>
		private enum eIOPorts : ushort
		{
			/// <summary>
			/// Bound to clsHWIO.c_uRemSw, so the mask tested against the input status comes from
			/// the hardware I/O class and not from a second literal.
			/// </summary>
			REMOTE_CANCEL_BUTTON = clsHWIO.c_uRemSw
		}

		#endregion

		#region Controls

		/// <summary>
		/// Container the designer fills with non-control components. Dispose releases it, and the
		/// null check there covers the case where it was never created.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.Button btnStartRefTime;
		private System.Windows.Forms.Label lblX;
		private System.Windows.Forms.Label lblH;
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.Button btnCancelTest;
		private System.Windows.Forms.Button btnTest;
		private System.Windows.Forms.Label lblRXTitle;
		private System.Windows.Forms.TextBox txtXNum;
		private System.Windows.Forms.Label lblXNum;
		private System.Windows.Forms.TextBox txtXTime;
		private System.Windows.Forms.Label lblXTap;
		private System.Windows.Forms.TextBox txtRxStability;
		private System.Windows.Forms.Label lblRxStability;
		private System.Windows.Forms.TextBox txtRx2;
		private System.Windows.Forms.Label lblRx2;
		private System.Windows.Forms.TextBox txtRx1;
		private System.Windows.Forms.Label lblRx1;
		private System.Windows.Forms.TextBox txtRx;
		private System.Windows.Forms.Label lblRx;
		private System.Windows.Forms.TextBox txtXI;
		private System.Windows.Forms.Label lblXI;
		private System.Windows.Forms.Label lblRHTitle;
		private System.Windows.Forms.TextBox txtHNum;
		private System.Windows.Forms.Label lblHNum;
		private System.Windows.Forms.TextBox txtHTime;
		private System.Windows.Forms.Label lblHTap;
		private System.Windows.Forms.TextBox txtRhStability;
		private System.Windows.Forms.Label lblRhStability;
		private System.Windows.Forms.TextBox txtRh2;
		private System.Windows.Forms.Label lblRh2;
		private System.Windows.Forms.TextBox txtRh1;
		private System.Windows.Forms.Label lblRh1;
		private System.Windows.Forms.TextBox txtRh;
		private System.Windows.Forms.Label lblRh;
		private System.Windows.Forms.TextBox txtHI;
		private System.Windows.Forms.Label lblHI;
		/// <summary>
		/// Graph of the heat-run readings. vSetup_graph sizes and styles it once, and vGraph_data
		/// then writes its axis limits, units and point times on each graphed cycle.
		/// </summary>
		private GraphCtrl.GraphCtrl graphCtrl1;
		private System.Windows.Forms.Button btnRecordReading;
		private System.Windows.Forms.Timer timerBlink;
		private System.Windows.Forms.Timer tmrTestTime;
		private System.Windows.Forms.TextBox txtHNum_1;
		private System.Windows.Forms.TextBox txtHTime_1;
		private System.Windows.Forms.TextBox txtRhStability_1;
		private System.Windows.Forms.TextBox txtRh2_1;
		private System.Windows.Forms.TextBox txtRh1_1;
		private System.Windows.Forms.TextBox txtRh_1;
		private System.Windows.Forms.TextBox txtHI_1;
		private System.Windows.Forms.TextBox txtXNum_1;
		private System.Windows.Forms.TextBox txtXTime_1;
		private System.Windows.Forms.TextBox txtRxStability_1;
		private System.Windows.Forms.TextBox txtRx2_1;
		private System.Windows.Forms.TextBox txtRx1_1;
		private System.Windows.Forms.TextBox txtRx_1;
		private System.Windows.Forms.TextBox txtXI_1;
		private System.Windows.Forms.Label lblXKey;
		private System.Windows.Forms.Label lblHKey;
		private System.Windows.Forms.Timer timerButtonBlink;
		private System.Windows.Forms.Button btnRecordReadingStop;
		private System.Windows.Forms.GroupBox grpbxTestSetupSettings;
		private System.Windows.Forms.Label lblCloseWhenComplete;
		private System.Windows.Forms.Button btnRecordMode;
		private System.Windows.Forms.PictureBox pbxAutoPgmClose;
		private System.Windows.Forms.Label lblPctStability;
		private System.Windows.Forms.PictureBox pbxPctStability;
		private System.Windows.Forms.Label lblLastDigitStability;
		private System.Windows.Forms.PictureBox pbxLastDigitStability;
		private System.Windows.Forms.Label lblHRRecordMode;
		private System.Windows.Forms.Label lblReadiingStabilityIndicator;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label lblReadingStability;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button btnStableTime;
		private System.Windows.Forms.Button btnStability;
		private System.Windows.Forms.Button btnCurrent;
		private System.Windows.Forms.Label lblCurrentTitle;
		private System.Windows.Forms.Button btnInterval;
		private System.Windows.Forms.Button btnTestDuration;
		private System.Windows.Forms.Label lblIntervalTitle;
		private System.Windows.Forms.Label lblTestDurationTitle;
		private System.Windows.Forms.Button btnDisableBB4M;
		private System.Windows.Forms.Timer tmrDisableBB4M;

		#endregion

		#region Objects

		/// <summary>
		/// Command-file settings read by the measurement and graph code: vector group, tap count,
		/// heat-run duration, last-digit mode, continuation flag and the winding names shown in
		/// keys and prompts.
		/// </summary>
		private clsCmdFile m_clsCF;
		/// <summary>
		/// Result store. vGraph_data reads each cycle's tap data from it, and vMeasure writes the
		/// break-before-make sensitivity and the final action status into it.
		/// </summary>
		private clsDataFile m_clsDF;
		private clsMeasResistance m_clsMeasRes;
		private clsGraph m_clsGraph;

		private Thread m_InitializeThread;
		private Thread m_IdleThread;
		private Thread m_ResistanceThread;
		private System.Threading.Timer m_tmrStatus;
		private Process m_ProcessRun;

		private ctrlSelectItem m_ctrlSelItem;
		private ctrlSelectValue m_ctrlSelValue;
		private Control[] m_ctrlsAvailable;
		private Control m_ctrlNow;
		private Control m_ctrlFocused;
		private Button m_btnActiveButton;

		/// <summary>
		/// Colours kept so highlighting can be undone. The stability boxes are reset to
		/// m_OrgTextBackColor before each further automatic measurement, and the blink timer
		/// restores m_OrgBtnBackColor on its off phase.
		/// </summary>
		private Color m_OrgTextBackColor;
		private Color m_OrgStatusBackColor;
		private Color m_OrgBtnBackColor;
		private Font m_OrgStatusFont;

		#endregion

		#region State

		/// <summary>
		/// Static, so this flag is shared by every instance of the form rather than held per
		/// window.
		/// </summary>
		private static bool s_bProcessingStatus;

		private bool m_bConnected;
		private bool m_bReConnect;
		private bool m_bCmdFileSettingsErr;
		private bool m_bFormClosing;
		private bool m_bIdle;
		private bool m_bPauseIdleLoop;
		private bool m_bStopTimer;
		private bool m_bTimerStopped;
		private bool m_bBtnPressInProgress;
		private bool m_bBtnCancelInProgress;
		private bool m_bCancelButtonHasFocus;
		private bool m_bManualRecordButtonHasFocus;
		private bool m_b250TopPanelReady;
		private DateTime m_dt250TopPanelDelay;
		private bool m_bHaveRemTestLamp;
		private bool m_bGotBreakBeforeMake;
		/// <summary>
		/// Passed to Program.clsRW.vDisable_BB4M before each resistance measurement. A last or
		/// cancelled measurement sets the instrument back to false.
		/// </summary>
		private bool m_bDisableBB4M;
		private bool m_bAutoDataRecord;

		private eTestState m_etsTestState;
		private eSettingChange m_eSettingChg = eSettingChange.None;
		private clsConfig.eHRModes m_eAutomatic;
		private eError m_eMeasErr = eError.ERR_NONE;
		private ushort m_uIControl;
		private double m_dSelStabilityPct;
		private ushort m_uSelStabilityLastDig;
		private clsMMath.eMeasurementUnits m_emuRH = clsMMath.eMeasurementUnits.NONE;
		private clsMMath.eMeasurementUnits m_emuRX = clsMMath.eMeasurementUnits.NONE;

		// windings: the column under test (1-3), the second one when two are measured at once
		private int m_iTestPart = 1;
		/// <summary>
		/// Second column, used only while two windings are measured at once. Like m_iTestPart it is
		/// one-based, indexes m_bPhasesTested after subtracting one, and is copied to the simulator
		/// before each measurement.
		/// </summary>
		private int m_iTestPartWinding2;
		private bool m_bSinglePhase;
		private bool m_b2WindingsAtOnce;
		private bool m_b2HWindings;
		private bool m_b2XWindings;
		/// <summary>
		/// Counts completed windings, and a two-at-once measurement adds two. In the non-automatic
		/// path it stops offering further windings at three, and SEMI_AUTO_1PH completes after the
		/// first.
		/// </summary>
		private int m_iNumPhasesTested;
		private bool m_bTestingPhase;
		private bool m_bStopTest;
		/// <summary>
		/// Set when vMeasure starts in TS_FINISH. At the end of that call it clears the
		/// break-before-make disable and sets m_bLastMeasurementComplete.
		/// </summary>
		private bool m_bLastMeasurement;
		private bool m_bLastMeasurementComplete;
		private bool m_bRecordReading;
		/// <summary>
		/// Latched true by bResistance_settled and never cleared there, so a reading that counts as
		/// settled stays settled until other code resets this flag.
		/// </summary>
		private bool m_bResistanceSettled;

		// heat run timing: t0, seconds since t0 (tenths in the timer ticks), the readings
		private DateTime m_dtTRef;
		private uint m_uiTimerTicks;
		/// <summary>
		/// Elapsed seconds stored with each graph point in graphCtrl1.m_iPntTimeSeconds and written
		/// to the graph log line.
		/// </summary>
		private uint m_uiElapsedTime;
		private uint m_uiDuration;
		private int m_iNextIntervalTime;
		/// <summary>
		/// Index of the current reading in m_clsDF.m_clsaTapData. Subtracting m_iNumSingleReadings
		/// gives its graph slot, and the record-reading button may be offered only while this is
		/// not above m_iNumSingleReadings.
		/// </summary>
		private int m_iHRCycle;
		private int m_iNumHeatRunCycles;
		private int m_iNumSingleReadings;
		private int m_iLastFullCycle;

		// graph of the heat-run winding's readings
		private float[] m_faDataH;
		/// <summary>
		/// Raw readings in ohms for the X side, one slot per graphed cycle, matching m_faDataH.
		/// They are kept unscaled so that a change of display unit can rescale the whole series.
		/// </summary>
		private float[] m_faDataX;
		/// <summary>
		/// Scaled copies handed to the graph. They are rebuilt on every update, with length equal
		/// to the number of points collected so far.
		/// </summary>
		private float[] m_faDataHGraph;
		private float[] m_faDataXGraph;
		/// <summary>
		/// Last scaled Y maximum used to set the axis. vGraph_data recomputes the ticks only when
		/// the new maximum differs from it and is non-zero.
		/// </summary>
		private float m_fGraphUpperLimit;

		#endregion

		protected override void Dispose(bool disposing)
		{
			// Only a managed dispose releases the component container; a finalizer call (disposing
			// false) must not touch other managed objects.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
