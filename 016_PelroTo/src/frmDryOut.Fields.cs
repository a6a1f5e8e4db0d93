/*
 * Holds the dry-out form's constants, designer-built controls and the state shared by its other
 * partial parts, plus the Dispose override that releases the component container. Other parts read
 * these fields in place. The cycle index selects the tap record being stamped, the time reference
 * gives the elapsed-time text, and the chosen resistance units drive both the number formatting
 * and the unit symbol.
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
	/// The controls that InitializeComponent builds and the state that the dry-out form keeps.
	/// </summary>
	public partial class frmDryOut : Form
	{
		#region Constants

		// Temperature constants of the winding material: T = R / Ra * (k + Ta) - k
		private const double c_dTempConstCu = 234.5;
		/// <summary>
		/// Worked through the formula above for copper, with R at 1.2 times Ra and an ambient of
		/// 20: 1.2 * (234.5 + 20) - 234.5 gives 70.9.
		/// </summary>
		private const double c_dTempConstAl = 225.0;
		// Highest winding temperature shown, and the highest ambient resistance accepted
		private const double c_dMaxTemperature = 999.9;

		// strFmt_resistance: with or without the units
		private const bool c_bUseFmt = true;
		/// <summary>
		/// Passed as the bAddUnits argument; with false, strFmt_resistance returns the bare value
		/// with no unit symbol appended.
		/// </summary>
		private const bool c_bNoFmt = false;

		#endregion

		#region Controls

		/// <summary>
		/// Only disposed when Dispose runs with disposing true and the container exists.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private Label lblVersion;
		private Label lblTitle;
		private Label lblStatus;
		private Button btnCancelTest;
		private Button btnTest;
		private TextBox txtNum;
		private Label lblNum;
		private TextBox txtIntervalTime;
		private Label lblIntervalTime;
		private TextBox txtR;
		private Label lblR;
		private TextBox txtI;
		private Label lblI;
		private System.Windows.Forms.Timer timerBlink;
		private System.Windows.Forms.Timer tmrTestTime;
		private TextBox txtNum_1;
		private TextBox txtIntervalTime_1;
		private TextBox txtR_1;
		private TextBox txtI_1;
		private GroupBox grpbxTestSetupSettings;
		private Label lblAmbResistance;
		private Label lblWinding;
		private Button btnWinding;
		private Label lblOhmsSettings;
		private Label lblMilliOhmsSettings;
		private Label lblMicroOhmsSettings;
		private PictureBox pbxMicroOhmsSettings;
		private PictureBox pbxMilliOhmsSettings;
		private PictureBox pbxOhmsSettings;
		private Panel panel3;
		private Button btnAmbResistance;
		private Button btnMaterial;
		private Label lblCloseWhenComplete;
		private Button btnAmbTemp;
		private Label lblMaterial;
		private PictureBox pbxAutoPgmClose;
		private Panel panel1;
		private Label lblAmbTemp;
		private Button btnCurrent;
		private Label lblCurrentTitle;
		private Button btnInterval;
		private Button btnTestDuration;
		private Label lblIntervalTitle;
		private Label lblTestDurationTitle;
		private TextBox txtNum_3;
		private TextBox txtIntervalTime_3;
		private TextBox txtR_3;
		private TextBox txtI_3;
		private TextBox txtNum_2;
		private TextBox txtIntervalTime_2;
		private TextBox txtR_2;
		private TextBox txtI_2;
		private Label lblOhms;
		private PictureBox pbxOhms;
		private Label lblDegreesC;
		private PictureBox pbxDegreesC;
		private GraphCtrl.GraphCtrl graphCtrl1;
		private TextBox txtDateTime_3;
		private TextBox txtDateTime_2;
		private TextBox txtDateTime_1;
		private TextBox txtDateTime;
		private Label lblDateTime;

		#endregion

		#region Class level variables

		private MTODataHandler x;

		private clsCmdFile m_clsCF;
		private clsDataFile m_clsDF;
		private clsGraph m_clsGraph;
		private clsMeasResistance m_clsMeasRes;

		private Thread m_InitializeThread;
		private Thread m_IdleThread;
		private Thread m_ResistanceThread;
		private Process m_ProcessRun;

		private ctrlSelectItem m_ctrlSelItem;
		private ctrlSelectValue m_ctrlSelValue;
		private Control[] m_ctrlsAvailable;
		private Button m_btnActiveButton;
		private int m_iControlNow;
		private Color m_OrgStatusBackColor;
		private Font m_OrgStatusFont;

		private eTestState m_etsTestState;
		private eTestButtonState m_eTstBtnState;
		private eSettingChange m_eSettingChg = eSettingChange.None;
		private eError m_eMeasErr = eError.ERR_NONE;
		/// <summary>
		/// While NONE, strFmt_resistance picks units from the value itself and writes them back
		/// through ref, so later values reuse those units. strGet_resistance_units(false) maps OHMS
		/// and MILLI_OHMS to their symbols and any other value to the micro-ohm symbol.
		/// </summary>
		private clsMMath.eMeasurementUnits m_emuR = clsMMath.eMeasurementUnits.NONE;

		private bool m_bConnected;
		private bool m_bIdle;
		private bool m_bPauseIdleLoop;
		private bool m_bFormClosing;
		private bool m_bStopTest;
		/// <summary>
		/// Set when the max current from the command file is out of range for the instrument and
		/// has been clipped.
		/// </summary>
		private bool m_bCmdFileSettingsErr;
		private bool m_bBtnPressInProgress;
		private bool m_bBtnCancelInProgress;
		private bool m_bCancelButtonHasFocus;
		private bool m_bGotBreakBeforeMake;
		private bool m_bLastMeasurement;
		private bool m_bLastMeasurementComplete;
		private bool m_b250TopPanelReady;
		private DateTime m_dt250TopPanelDelay;
		/// <summary>
		/// Recomputed from the clipped current level in vValidate_settings_for_instrument and
		/// copied into m_clsMeasRes before the instrument is told the new level.
		/// </summary>
		private ushort m_uIControl;
		private int m_iTestPart;

		// Dry-out cycles: times in minutes, m_uiSecInInterval in seconds
		private int m_iDOCycle;
		private int m_iNumDryOutCycles;
		private int m_iLastFullCycle;
		private int m_iNextIntervalTime;
		private uint m_uiDuration;
		/// <summary>
		/// Written as text into each tap record's relative time, so every tap is timed from the
		/// start of the whole test.
		/// </summary>
		private uint m_uiElapsedTime;
		private uint m_uiElapsedIntervalTime;
		private uint m_uiSecInInterval;
		/// <summary>
		/// Subtracted from the current time for the HH:MM elapsed text. The hours come from
		/// TotalHours and do not wrap, so 26 hours 5 minutes shows as 26:05.
		/// </summary>
		private DateTime m_dtTRef;
		private DateTime m_dtPrevInterval;
		private DateTime m_dtPrevCheckTime = DateTime.MinValue;

		// Graph of the cycles
		private float[] m_faDataResistance;
		private float[] m_faDataTemperature;
		private float[] m_faDataGraph;
		private float m_fGraphUpperLimit;
		private int m_iNumDecPlacesResistance;
		private int m_iPixelCnt;
		private bool m_bGraphing;
		private bool m_bDrawGraph;
		private bool m_bRecalcTempUpdate;

		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Only managed components are released here, and only on the disposing path; the base
			// form is disposed in both cases.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
