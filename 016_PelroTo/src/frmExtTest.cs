using System;
using System.Drawing;
using System.Threading;
using System.Timers;
using System.Drawing.Imaging;
using System.Windows.Forms;

using DorroNix;
using MMessageBox;
using System.Runtime.CompilerServices;
using GraphCtrl;

namespace PelroTo
{
	public partial class frmExtTest : System.Windows.Forms.Form
	{
		#region Event Handling Related Code
		/// <summary>
		/// the event
		/// </summary>
		public event MTODataHandler OnMTOData
		{
			[MethodImplAttribute(MethodImplOptions.Synchronized)]
			add { l += value; }
			[MethodImplAttribute(MethodImplOptions.Synchronized)]
			remove { l -= value; }
		}
		#region OnMTOData

		/// <summary>
		/// this function wraps the event
		/// </summary>
		private void vRaise_data_event(eMTODataType eDataType, string strData, double dData)
		{
			// if somebody is listening
			if (l != null)
			{
				// assemble event arguments
				MTODataEventArgs args = new MTODataEventArgs(eDataType, strData, dData);
				// invoke event on behalf of parent MTro instance
				l(this, args);
			}
		}
		#endregion

		#endregion Event Handling Related Code

		private bool m_bAllowedToClose = true;
		/// <summary>
		/// thread status complete
		/// </summary>
		private bool m_bResistanceThreadDone = true;
		/// <summary>
		/// all resistance processing is done
		/// </summary>
		private bool m_bAllResistanceProcessingDone = true;
		/// <summary>
		/// variable for next tap description
		/// </summary>
		private string m_strNextTapDesc = "";
		/// <summary>
		/// from tap description
		/// </summary>
		private string m_strFromTap = "";
		/// <summary>
		/// to tap description
		/// </summary>
		private string m_strToTap = "";
		/// <summary>
		/// going to next tap
		/// </summary>
		private bool m_bGoingToNextTap = true;
		/// <summary>
		/// color of things when active
		/// </summary>
		private System.Drawing.Color c_ActiveColor = System.Drawing.Color.Gold;
		/// <summary>
		/// color when active and settled
		/// </summary>
		private System.Drawing.Color c_ActiveColorSettled = System.Drawing.Color.GreenYellow;
		/// <summary>
		/// color of R when settled
		/// </summary>
		private System.Drawing.Color c_RSettledColor = System.Drawing.Color.GreenYellow;
		/// <summary>
		/// back ground color of the display only
		/// </summary>
		private System.Drawing.Color c_BB4MBackColor = System.Drawing.Color.Red;
		public string m_strTestAsH = "";
		public string m_strTestAsX = "";
		/// <summary>
		/// store info the ResisMeas identified about which fields have data
		/// </summary>
		private bool[] m_bFieldHasData = new bool[6];
		/// <summary>
		/// set up which requested phases to do for primary and 2ndary
		/// </summary>
		private bool[] m_bPhasesTestedH = new bool[3];
		private bool[] m_bPhasesTestedX = new bool[3];
		/// <summary>
		/// normal back color setting of label
		/// </summary>
		private System.Drawing.Color m_clrLblBackGround = System.Drawing.Color.Empty;
		/// <summary>
		/// active back color of label
		/// </summary>
		private System.Drawing.Color m_clrLblActBackGround = System.Drawing.Color.Cyan;
		/// <summary>
		/// thread status complete
		/// </summary>
		private bool m_bMonitorThreadDone = true;
		/// <summary>
		/// thread status complete
		/// </summary>
		private bool m_bIdleThreadDone = true;
		/// <summary>
		/// thread status complete
		/// </summary>
		private bool m_bInitializeThreadDone = true;
		/// <summary>
		/// current control user is in now
		/// </summary>
		private int m_iControlNow = 2;
		/// <summary>
		/// determine if this form is large or not, message boxes sizing different for large screens
		/// </summary>
		bool m_bLargeFormSize = true;

		/// <summary>
		/// phase colors
		/// </summary>
		private System.Drawing.Color m_clrPhaseA = System.Drawing.Color.Red;
		private System.Drawing.Color m_clrPhaseB = System.Drawing.Color.Blue;
		private System.Drawing.Color m_clrPhaseC = System.Drawing.Color.MediumSeaGreen;

		public ushort[] m_uaHTestWindings = new ushort[3];
		public ushort[] m_uaXTestWindings = new ushort[3];


		private bool m_bSaveFinalResults = true; //TD
		private string m_strRecommendedCurrentError  = ""; 
		private string m_strMeasResisStsMsg = "";
		private string m_strAutoDataRecordDisabled  = ""; 
		private DateTime m_dtAltMeasResisAutoDataRecord = DateTime.MinValue;
		private bool m_bFirstTapOfPhase = true;
		private string m_strResStabLevelPct = "";
		private string m_strResStabLevelLastDig = "";
		private bool m_bBtnTestEnabled = true;
		private bool m_bBlinkDisableBB4M = true;
		private bool m_bBB4MButtonEnabled = true;


		/// <summary>
		/// Time Delegate for process status thread
		/// </summary>
		TimerCallback timerDelegate = new TimerCallback(vProcess_status);      

		/// <summary>
		/// Form for instructions and resistance measurement
		/// </summary>
		public frmExtTest(clsCmdFile cf)
		{
			m_clsCF = cf;

			InitializeComponent();

			System.Drawing.Size size = System.Windows.Forms.SystemInformation.PrimaryMonitorSize;

			if (size.Width < 1024)
			{
				size.Width = 640; size.Height = 480;  	
				this.Size = size;
				m_bLargeFormSize = false;
				clsLog.vLog("Small screen size");
				vAdjust_form_for_small_screen();
			}
			else
			{
				this.ControlBox = true;
				this.Text = "PelroTo";
				clsLog.vLog("Large screen size");
				if (size.Width > 1024) this.FormBorderStyle = FormBorderStyle.Sizable;
			}
		}

			private void frmExtTest_Load(object sender, System.EventArgs e)
			{
				vInitialize_form();
			}

	}
}
