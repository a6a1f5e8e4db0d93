/*
 * Holds the state of the resistance test form, which its partial files share. The state covers the
 * designer controls, the helper objects and worker threads, the test-progress enums, counters and
 * per-phase resistance arrays, the boolean flags, and references to the text boxes of the row
 * being shown. The graph code reads the tap index, the phase-under-test numbers and the per-phase
 * arrays to choose what to plot. The settings popups use m_eSettingChg and m_btnActiveButton to
 * track which popup is open and where focus goes when it closes. Several counters and flags are
 * public, so code outside the form can read or set them.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using DorroNix;

namespace PelroTo
{
	/// <summary>
	/// Fields of the resistance test form: the controls InitializeComponent creates and the test state
	/// </summary>
	public partial class frmExtTest : System.Windows.Forms.Form
	{
		#region Constants
		private const bool c_TRUE = true;
		private const bool c_FALSE = false;
		/// <summary>
		/// status timer period and thread poll time in ms
		/// </summary>
		private const int c_TimerInterval = 100;
		/// <summary>
		/// status line font sizes
		/// </summary>
		private const float c_fLargeFont = 15.75F;
		private const float c_fMediumFont = 12F;
		private const float c_fSmallFont = 9.75F;
		#endregion

		#region Controls
		private System.Windows.Forms.Timer timerBlink;
		private System.Windows.Forms.Label lblX;
		private System.Windows.Forms.Label lblH;
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.Button btnCancelTest;
		private System.Windows.Forms.Button btnTest;
		private System.Windows.Forms.TextBox txtX2BreakB4Make;
		private System.Windows.Forms.TextBox txtX1BreakB4Make;
		private System.Windows.Forms.TextBox txtXBreakB4Make;
		private System.Windows.Forms.Label lblXMakeBreak;
		private System.Windows.Forms.Label lblRXTitle;
		private System.Windows.Forms.TextBox txtXNum;
		private System.Windows.Forms.Label lblXNum;
		private System.Windows.Forms.TextBox txtXTap;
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
		private System.Windows.Forms.TextBox txtH2BreakB4Make;
		private System.Windows.Forms.TextBox txtH1BreakB4Make;
		private System.Windows.Forms.TextBox txtHBreakB4Make;
		private System.Windows.Forms.Label lblHMakeBreak;
		private System.Windows.Forms.Label lblRHTitle;
		private System.Windows.Forms.TextBox txtHNum;
		private System.Windows.Forms.Label lblHNum;
		private System.Windows.Forms.TextBox txtHTap;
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
		private System.Windows.Forms.Button btnRepeat;
		private System.Windows.Forms.Button btnContinue;
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.Timer tmrBrkB4Mak;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.TextBox txtH2BreakB4Make_1;
		private System.Windows.Forms.TextBox txtH1BreakB4Make_1;
		private System.Windows.Forms.TextBox txtHBreakB4Make_1;
		private System.Windows.Forms.TextBox txtHNum_1;
		private System.Windows.Forms.TextBox txtHTap_1;
		private System.Windows.Forms.TextBox txtRhStability_1;
		private System.Windows.Forms.TextBox txtRh2_1;
		private System.Windows.Forms.TextBox txtRh1_1;
		private System.Windows.Forms.TextBox txtRh_1;
		private System.Windows.Forms.TextBox txtHI_1;
		private System.Windows.Forms.TextBox txtH2BreakB4Make_2;
		private System.Windows.Forms.TextBox txtH1BreakB4Make_2;
		private System.Windows.Forms.TextBox txtHBreakB4Make_2;
		private System.Windows.Forms.TextBox txtHNum_2;
		private System.Windows.Forms.TextBox txtHTap_2;
		private System.Windows.Forms.TextBox txtRhStability_2;
		private System.Windows.Forms.TextBox txtRh2_2;
		private System.Windows.Forms.TextBox txtRh1_2;
		private System.Windows.Forms.TextBox txtRh_2;
		private System.Windows.Forms.TextBox txtHI_2;
		private System.Windows.Forms.TextBox txtX2BreakB4Make_1;
		private System.Windows.Forms.TextBox txtX1BreakB4Make_1;
		private System.Windows.Forms.TextBox txtXBreakB4Make_1;
		private System.Windows.Forms.TextBox txtXNum_1;
		private System.Windows.Forms.TextBox txtXTap_1;
		private System.Windows.Forms.TextBox txtRxStability_1;
		private System.Windows.Forms.TextBox txtRx2_1;
		private System.Windows.Forms.TextBox txtRx1_1;
		private System.Windows.Forms.TextBox txtRx_1;
		private System.Windows.Forms.TextBox txtXI_1;
		private System.Windows.Forms.TextBox txtX2BreakB4Make_2;
		private System.Windows.Forms.TextBox txtX1BreakB4Make_2;
		private System.Windows.Forms.TextBox txtXBreakB4Make_2;
		private System.Windows.Forms.TextBox txtXNum_2;
		private System.Windows.Forms.TextBox txtXTap_2;
		private System.Windows.Forms.TextBox txtRxStability_2;
		private System.Windows.Forms.TextBox txtRx2_2;
		private System.Windows.Forms.TextBox txtRx1_2;
		private System.Windows.Forms.TextBox txtRx_2;
		private System.Windows.Forms.TextBox txtXI_2;
		private System.Windows.Forms.Label lblPhaseBKey;
		private System.Windows.Forms.Label lblPhaseAKey;
		private System.Windows.Forms.Label lblPhaseCKey;
		private System.Windows.Forms.Label lblHlpSelectWinding;
		private System.Windows.Forms.Timer tmrReqRemSts;
		private System.Windows.Forms.Timer tmrRemLampErr;
		private GraphCtrl.GraphCtrl graphCtrl1;
		private System.Windows.Forms.GroupBox grpbxTestSetupSettings;
		private System.Windows.Forms.PictureBox pbxAutoPgmClose;
		private System.Windows.Forms.Label lblAutoPgmClose;
		private System.Windows.Forms.Label lblPctStability;
		private System.Windows.Forms.PictureBox pbxPctStability;
		private System.Windows.Forms.Label lblLastDigitStability;
		private System.Windows.Forms.PictureBox pbxLastDigitStability;
		private System.Windows.Forms.Label lblReadiingStabilityIndicator;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label lblReadingStability;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.PictureBox pbxAutoDataRecord;
		private System.Windows.Forms.Button btnCurrent;
		private System.Windows.Forms.Button btnMakeBreak;
		private System.Windows.Forms.Button btnStableTime;
		private System.Windows.Forms.Button btnStability;
		private System.Windows.Forms.Label lblCurrentTitle;
		private System.Windows.Forms.Label lblMakeBreakTitle;
		private System.Windows.Forms.Label lblAutoDataRecordTitle;
		private System.Windows.Forms.Button btnDisableBB4M;
		private System.Windows.Forms.Timer tmrDisableBB4M;
		#endregion

		#region Objects
		/// <summary>
		/// the OnMTOData event
		/// </summary>
		private MTODataHandler l;
		/// <summary>
		/// Command file settings: tap count, tap side, test sequence, simulate mode, and the
		/// current, stability, time-limit and break-before-make values. bProcess_cmd_settings
		/// validates these and Control_Removed writes them back with bWriteCmd after a popup
		/// change.
		/// </summary>
		private clsCmdFile m_clsCF;
		/// <summary>
		/// Data file whose tap records bAre_all_H_taps_tested and bAre_all_X_taps_tested scan for
		/// resistances that are still untested.
		/// </summary>
		private clsDataFile m_clsDF;
		/// <summary>
		/// Measurement object shared with the resistance thread. Its setup, termination,
		/// discharge-only and skip flags decide how the next run behaves and how vSet_form_field
		/// labels and enables the test button.
		/// </summary>
		public clsMeasResistance m_clsMeasRes;
		/// <summary>
		/// Receives one series per phase from vGraph_data, then draws it.
		/// </summary>
		private clsGraph m_clsGraph;
		private clsTestSetup m_clsTestSetup;
		/// <summary>
		/// Popup selectors opened by the stability, break-before-make and stable-time buttons. They
		/// are kept so that a second click on the same button can close the open popup through
		/// vRemove_control.
		/// </summary>
		private ctrlSelectItem m_ctrlSelItem;
		private ctrlSelectValue m_ctrlSelValue;
		private System.Diagnostics.Process m_ProcessRun;
		private System.Threading.Timer m_tmrStatus;
		private Thread m_InitializeThread;
		/// <summary>
		/// vDischarge_only_taps assigns a new thread here after each discharge-only run.
		/// </summary>
		private Thread m_IdleThread;
		private Thread m_MonitorThread;
		private Thread m_ResistanceThread;
		/// <summary>
		/// set while the status timer callback runs
		/// </summary>
		private static bool s_bProcessingStatus;
		#endregion

		#region Test state
		private eTestState m_etsTestState;
		private eTestState m_eTestStateErr;
		private eError m_eMeasErr = eError.ERR_NONE;
		/// <summary>
		/// Which settings popup is open. While it is not None, TEST_BUTTON_ENABLE leaves btnTest
		/// alone; vRemove_control resets it to None.
		/// </summary>
		private eSettingChange m_eSettingChg = eSettingChange.None;
		private eStatusMsgs m_eStatusMsgState = eStatusMsgs.SM_CLEAR;
		/// <summary>
		/// Forward plots taps up to the one shown; any other direction plots every tap from the
		/// start.
		/// </summary>
		private eTapTestDir m_eTapTestDir = eTapTestDir.TTD_FORWARD;
		private structRepeatInfo m_stRepeatInfo;
		private clsMMath.eMeasurementUnits m_emuRH;
		private clsMMath.eMeasurementUnits m_emuRX;
		/// <summary>
		/// tap shown and tap the next or previous button goes to
		/// </summary>
		private int m_iTapIndex;
		private int m_iNextTapIndex;
		private int m_iNextTap;
		/// <summary>
		/// phase row 1..3 of the winding column being set
		/// </summary>
		private int m_iRow;
		private int m_iTestPart;
		/// <summary>
		/// Phase 1, 2 or 3 under test on the H side, read by vGraph_data when taps are on H. A
		/// value of 0 blocks graphing, and any value other than 1 or 2 is plotted as phase C.
		/// </summary>
		public int m_iTestPartH;
		public int m_iTestPartX;
		/// <summary>
		/// Phase of a second H winding plotted next to the first, or 0 for none. While it is
		/// non-zero, graphing waits until m_iNumPhasesWithData reaches 2.
		/// </summary>
		public int m_iTestPartWinding2H;
		public int m_iTestPartWinding2X;
		private int m_iPhaseUnderTestH;
		private int m_iPhaseUnderTestX;
		public ushort m_uHTestWindings;
		public ushort m_uXTestWindings;
		public short m_iNumHWindingsHighlighted;
		public short m_iNumXWindingsHighlighted;
		private int m_iNumPhasesForTestingH;
		private int m_iNumPhasesForTestingX;
		private int m_iNumPhasesTestedH;
		private int m_iNumPhasesTestedX;
		/// <summary>
		/// Compared with 2 in vGraph_data before a second winding phase is plotted.
		/// </summary>
		private int m_iNumPhasesWithData;
		/// <summary>
		/// Current control level from uGet_current_ctrl_level. vUpdate_MTO copies it to the
		/// measurement object before sending it to the instrument.
		/// </summary>
		private ushort m_uIControl;
		/// <summary>
		/// Stability chosen in percent mode or in last-digit mode; only the one matching
		/// m_clsCF.m_bLastDigitPct is updated.
		/// </summary>
		private double m_dSelStabilityPct;
		private ushort m_uSelStabilityLastDig;
		private float m_fMaxData;
		/// <summary>
		/// Resistance per tap for each phase, indexed by tap. vGraph_data copies m_iNumTaps entries
		/// from them, so each array must be at least that long.
		/// </summary>
		private float[] m_faResistancePhaseA;
		private float[] m_faResistancePhaseB;
		private float[] m_faResistancePhaseC;
		private DateTime m_dt250TopPanelDelay;
		#endregion

		#region Flags
		public bool m_b2WindingsAtOnce;
		public bool m_b2HWindings;
		public bool m_b2XWindings;
		/// <summary>
		/// Must be set before tmrReqRemSts_Tick checks the interlock or requests status.
		/// </summary>
		private bool m_b250TopPanelReady;
		private bool m_bAllowWindingColumnSelection;
		/// <summary>
		/// Loaded from the command file and forced on while the simulated automatic tap change is
		/// active.
		/// </summary>
		private bool m_bAutoDataRecord;
		/// <summary>
		/// Value put back into m_bAutoDataRecord when the simulated automatic tap change is
		/// switched off.
		/// </summary>
		private bool m_bAutoDataRecordSave;
		/// <summary>
		/// Toggled by clicking the phase A key, but only in simulate mode.
		/// </summary>
		private bool m_bAutoTapChangeSim;
		private bool m_bBB4MTimerActive;
		private bool m_bBtnCancelInProgress;
		private bool m_bBtnPressInProgress;
		/// <summary>
		/// Decides whether btnStableTime_Click returns focus to btnCancelTest or to btnTest.
		/// </summary>
		private bool m_bCancelButtonHasFocus;
		private bool m_bCmdFileSettingsErr;
		/// <summary>
		/// Gates status requests in tmrReqRemSts_Tick and the focus return in btnStableTime_Click.
		/// </summary>
		private bool m_bConnected;
		private bool m_bDisableBB4M;
		private bool m_bDischarge;
		private bool m_bFormClosing;
		/// <summary>
		/// Together with "measuring and not in setup", this lets vSet_form_field enable the test
		/// button.
		/// </summary>
		private bool m_bGotAllFirstResistances;
		private bool m_bGotFirstResistanceH;
		private bool m_bGotFirstResistanceHWinding2;
		private bool m_bGotFirstResistanceX;
		private bool m_bGotFirstResistanceXWinding2;
		private bool m_bGotRemTestLampPress;
		private bool m_bHardBreakBeforeMake;
		private bool m_bHaveNextTestPart;
		private bool m_bIdle;
		private bool m_bLastMeasurement;
		private bool m_bLastMeasurementComplete;
		private bool m_bMeasResistancesSettled;
		/// <summary>
		/// While set, vSet_form_field relabels btnTest to change tap when there are several taps.
		/// </summary>
		private bool m_bMonitor;
		private bool m_bMonitorHardBB4M;
		/// <summary>
		/// Cleared by vDischarge_only_taps before the idle thread restarts.
		/// </summary>
		private bool m_bNextPrev;
		private bool m_bPauseIdleLoop;
		private bool m_bPhaseTestedWithError;
		private bool m_bPrevBtn;
		private bool m_bReConnect;
		private bool m_bRemTestLampPressed;
		/// <summary>
		/// Mirrors the last remote press event from vRemPress.
		/// </summary>
		private bool m_bRemotePressed;
		private bool m_bResetMTO;
		private bool m_bSaveResults;
		private bool m_bSkipLeadConnectionForm;
		private bool m_bStartTestWithRemote;
		private bool m_bStopBB4MBlink;
		private bool m_bStopTimer;
		private bool m_bTapDirAlreadyChanged;
		private bool m_bTestAborted;
		private bool m_bTestButtonPressed;
		private bool m_bTestStarted;
		private bool m_bTestingPhase;
		private bool m_bTimerStopped;
		#endregion

		#region Row fields of the tap shown
		private TextBox m_txtHNum;
		private TextBox m_txtHTap;
		private TextBox m_txtHI;
		private TextBox m_txtRh;
		private TextBox m_txtRh1;
		private TextBox m_txtRh2;
		private TextBox m_txtRhStability;
		private TextBox m_txtRhWinding2;
		private TextBox m_txtHBreakB4Make;
		private TextBox m_txtH1BreakB4Make;
		private TextBox m_txtH2BreakB4Make;
		private TextBox m_txtXNum;
		private TextBox m_txtXTap;
		private TextBox m_txtXI;
		private TextBox m_txtRx;
		private TextBox m_txtRx1;
		private TextBox m_txtRx2;
		private TextBox m_txtRxStability;
		private TextBox m_txtRxWinding2;
		private TextBox m_txtXBreakB4Make;
		private TextBox m_txtX1BreakB4Make;
		private TextBox m_txtX2BreakB4Make;
		#endregion

		#region Focus and colors
		private Control[] m_ctrlsAvailable;
		private Control m_ctrlNow;
		private Control m_ctrlFocused;
		/// <summary>
		/// Button whose popup is open. vRemove_control gives it focus back when the popup was
		/// closed with Enter; otherwise it focuses btnTest and clears this field.
		/// </summary>
		private Button m_btnActiveButton;
		private Color m_OrgTextBackColor;
		private Color m_OrgStatusBackColor;
		private Font m_OrgStatusFont;
		#endregion
	}
}
