using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using DorroNix;
using MMessageBox;

namespace PelroTo
{
	/// <summary>
	/// Start of PelroTo and the objects its forms and engine classes share.
	/// Started as: PelroTo.exe [command/data folder]; the folder holds Command.xml from the host.
	/// </summary>
	static class Program
	{
		#region Delegates and Events

		public delegate void FormTopMostHandler(object obj, FormTopMostEventArgs e);

		/// <summary>
		/// Raised with false before a message box is shown and with true after it closes, so the
		/// test form drops and regains its top-most state.
		/// </summary>
		public static event FormTopMostHandler OnFormTopMost;

		#endregion

		#region Enums

		/// <summary>
		/// Result number of a heat run closed before it started: no action, as the dry-out writes it.
		/// </summary>
		public enum eHeatRunResults
		{
			HR_UNKNOWN = (int)clsDataFile.eActionStatus.NO_ACTION
		}

		#endregion

		#region Shared Objects

		public static clsCmdFile s_clsCF;
		public static clsConfig s_clsCfg;
		public static clsHWIO s_clsIO;
		public static clsError s_clsErr;
		public static clsCheckEthernet s_clsChkEnet;
		public static clsMWA s_clsMWA;
		public static clsLog s_clsLog;
		public static clsLanguage s_clsLang = new clsLanguage();
		public static clsEnvironment s_clsEnv = new clsEnvironment();
		public static clsTimer s_DischargeSnsPollTimer;
		public static structRunPgmData s_sRPD;
		public static Mutex s_mutDryOut = new Mutex();

		public static clsMTOReadWrite clsRW;
		public static clsMTOFunctions clsFnc;
		public static clsTestData clsTD;
		public static clsEEPROM clsEEPrm;
		public static clsXfrmrDiagram clsXFD;

		#endregion

		#region State

		public static string s_strCmdDataFilePath = "";
		public static NumberFormatInfo s_nfiUS = new CultureInfo("en-US").NumberFormat;
		public static Rectangle s_rectScreenBounds;
		public static string m_strVersion = "";

		public static eMTOModel s_eMTOModel = eMTOModel.MODEL_MTO_UNKNOWN;
		public static eMTOModel s_eMTOModelInst = eMTOModel.MODEL_MTO_NONE;
		public static eMTOType s_eMTOType = eMTOType.MTO_3XX;
		public static ushort s_uMTOVersion;
		public static clsHWIO.eRemoteLampStates s_eRemoteLampState = clsHWIO.eRemoteLampStates.OFF;

		public static bool m_bCancelTest;
		public static bool m_bXfrmrCharged;
		public static bool m_bESD;
		public static bool m_bDemagContinue;
		public static bool m_bUseDemagContinue;

		public static bool s_bUseFW;
		public static bool s_bUseStop;
		public static bool s_bStandaloneDryOut;
		public static bool s_bInstrument;
		public static bool s_bEngineeringInterface;
		public static bool s_bMTO250HasTopPanel;
		public static bool s_bResetSnubOff;
		public static bool s_bAtLeastOnePhaseTested;

		#endregion

		#region Main

		[STAThread]
		static int Main(string[] args)
		{
			int iRet = 0;

			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			if (args.Length > 0)
			{
				s_strCmdDataFilePath = args[0].TrimEnd('\\', '/');
			}
			else
			{
				s_strCmdDataFilePath = Directory.GetCurrentDirectory();
			}
			s_rectScreenBounds = Screen.PrimaryScreen.Bounds;

			s_clsCF = new clsCmdFile(s_strCmdDataFilePath);
			bool bCmdRead = s_clsCF.bRead();

			vCreate_objects(s_clsCF.m_strLanguage);
			clsLog.vLog("Command/data folder: " + s_strCmdDataFilePath);
			if (s_clsCF.MTOModel == eMTOModel.MODEL_MWA)
			{
				s_clsMWA = new clsMWA(s_bInstrument);
			}

			if (!bCmdRead)
			{
				clsLog.vLog("Command file error: " + s_clsCF.m_iErr.ToString() + " " + s_clsCF.m_strErr);
				eShowMsgBox(s_clsErr.strGet_error(s_clsCF.m_iErr) + "\n" + s_clsCF.m_strErr, eMBMsgType.ERROR, eMBButtons.OK);
				iRet = 1;
			}
			else
			{
				clsLibMain.s_clsSim.m_iSimulate = s_clsCF.m_iSimulateMode;
				clsLibMain.s_clsSim.m_strAction = s_clsCF.m_strAction;
				clsLog.vLog("Action: " + s_clsCF.m_strAction + ", simulator: " + s_clsCF.m_iSimulateMode.ToString());

				Form frm = frmCreate_form(s_clsCF);

				if (frm != null)
				{
					Application.Run(frm);
				}
				else if (s_clsCF.m_strAction == clsCmdFile.c_strActionDeMag)
				{
					iRet = (eDemagnetize(s_clsCF) == eError.ERR_NONE) ? 0 : 1;
				}
				else
				{
					clsLog.vLog("No screen for action: " + s_clsCF.m_strAction);
					eShowMsgBox(s_clsErr.strGet_error(eError.ERR_CMD_FILE_NO_ACTION) + "\n" + s_clsCF.m_strAction,
						eMBMsgType.ERROR, eMBButtons.OK);
					iRet = 1;
				}
			}

			return iRet;
		}

		/// <summary>
		/// The form that the Action of the command file names.
		/// </summary>
		static Form frmCreate_form(clsCmdFile clsCF)
		{
			Form frm = null;

			switch (clsCF.m_strAction)
			{
				case clsCmdFile.c_strActionResMeas:
					frm = new frmExtTest(clsCF);
					break;
				case clsCmdFile.c_strActionDryOut:
					frm = new frmDryOut(clsCF);
					break;
				case clsCmdFile.c_strActionHeatRun:
					frm = new frmHeatRun(clsCF);
					break;
				default:
					break;
			}

			return frm;
		}

		/// <summary>
		/// The DeMag action, which has no screen: demagnetizes the command file's winding of the Demag side
		/// (its center leg, the second winding, or all three for 3 ф) with the current steps of MTODemag.xml
		/// from the maximum current down, then writes Data.xml and DataReady.txt.
		/// </summary>
		static eError eDemagnetize(clsCmdFile clsCF)
		{
			eError eErr;
			string[] straLevels, straCtrl;
			clsMeasResistance clsMR = new clsMeasResistance();
			clsDataFile clsDF = new clsDataFile(1, 0, s_strCmdDataFilePath);

			s_clsLog.vSet_demag_log_file();
			s_clsCfg.bRead();
			s_clsCfg.bRead_demag();
			string strDemag = clsCF.m_bSettHaveDemag ? clsCF.m_strDemag : s_clsCfg.m_strDemag;
			bool bHighSide = strDemag.StartsWith("High");
			string[] straWindings = bHighSide ? new string[] { clsCF.m_strHWinding1, clsCF.m_strHWinding, clsCF.m_strHWinding2 }
				: new string[] { clsCF.m_strXWinding1, clsCF.m_strXWinding, clsCF.m_strXWinding2 };

			s_eMTOModel = clsCF.MTOModel;
			s_eMTOType = clsCF.MTOType;
			clsXFD.vParse_vector_group(clsCF.m_strVectorGroup);
			clsRW.m_clsMeasRes = clsMR;
			if ((eErr = s_clsChkEnet.eSetup_enet(clsCF.MTOModel, s_eMTOModelInst, s_clsCfg, s_clsIO)) == eError.ERR_NONE &&
				(eErr = s_clsIO.iRead_FPGA_Version(out s_uMTOVersion)) == eError.ERR_NONE)
			{
				s_bUseFW = (s_uMTOVersion >= 0x501) && !s_clsCfg.m_bForceIndividualCmds;
				if (s_clsCfg.bGet_demag_current_levels(s_eMTOType, clsCF.m_fMaxCurrent.ToString(s_nfiUS), out straLevels, out straCtrl))
				{
					for (int iW = 0; iW < (strDemag.EndsWith("3 ф") ? 3 : 1) && eErr == eError.ERR_NONE; iW++)
					{
						for (int i = 0; i < straLevels.Length && eErr == eError.ERR_NONE && straWindings[iW] != ""; i++)
						{
							clsLog.vLog_demag("Demag " + straWindings[iW] + ": " + straLevels[i] + " A, " + straCtrl[i]);
							eErr = clsMR.iDeMagnetizeNew2(straWindings[iW], straLevels[i], straCtrl[i], 0, 0, clsCF.m_strXfrmrStd, bHighSide);
						}
					}
				}
			}

			clsDF.m_clsCF = clsCF;
			clsDF.m_iErrNum = -(int)eErr;
			clsDF.m_strErrDesc = s_clsErr.strGet_error(eErr);
			clsDF.m_easStatus = (eErr == eError.ERR_NONE) ? clsDataFile.eActionStatus.COMLETE : clsDataFile.eActionStatus.INCOMPLETE;
			clsDF.bWrite();
			clsDF.bSetup_data_files();
			s_clsLog.m_eErr = eErr;
			s_clsLog.bDump_log_file(clsCF, clsDF, true);

			return eErr;
		}

		/// <summary>
		/// Creates the shared objects; the command/data folder must be set first.
		/// </summary>
		public static void vCreate_objects(string strLanguage)
		{
			s_clsLog = new clsLog();

			s_clsCfg = new clsConfig();
			s_clsCfg.CmdDataFilePath = s_strCmdDataFilePath;

			s_clsErr = new clsError(strLanguage, s_strCmdDataFilePath);
			s_clsLang.vRead_lang_file(s_strCmdDataFilePath, strLanguage);

			s_clsIO = new clsHWIO();
			s_clsChkEnet = new clsCheckEthernet(s_clsCfg);

			clsRW = new clsMTOReadWrite();
			clsFnc = new clsMTOFunctions();
			clsTD = new clsTestData();
			clsEEPrm = new clsEEPROM();
			clsXFD = new clsXfrmrDiagram();

			s_DischargeSnsPollTimer = new clsTimer();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Shows 012's message box over the test form and returns the button pressed; eStartBtn has the focus.
		/// </summary>
		public static eMBResults eShowMsgBox(string strMsg, eMBMsgType eType, eMBButtons eButtons, eMBResults eStartBtn = eMBResults.OK)
		{
			eMBResults eResult;
			Form frmOwner = Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null;

			vRaise_form_top_most(false, frmOwner);

			MMsgBox msgBox = new MMsgBox(strMsg, eType, eButtons, eStartBtn, s_rectScreenBounds);
			msgBox.TopMost = true;
			msgBox.ShowDialog();
			eResult = msgBox.Result;
			msgBox.Dispose();

			vRaise_form_top_most(true, frmOwner);

			return eResult;
		}

		private static void vRaise_form_top_most(bool bValue, Form frm)
		{
			if (OnFormTopMost != null && frm != null)
			{
				OnFormTopMost(null, new FormTopMostEventArgs(bValue, frm));
			}
		}

		/// <summary>
		/// True for the MTO 250 (the model with the lamp and switch panel).
		/// </summary>
		public static bool bIs_MTO250()
		{
			return s_eMTOModel == eMTOModel.MODEL_MTO_250;
		}

		/// <summary>
		/// True for the 10 A instruments (210 and 3XX types).
		/// </summary>
		public static bool bIs_10A()
		{
			return s_eMTOType == eMTOType.MTO_210P || s_eMTOType == eMTOType.MTO_3XX;
		}

		/// <summary>
		/// Writes the instrument firmware version to the log.
		/// </summary>
		public static void vRecord_fw_version(ushort uVersion)
		{
			clsLog.vLog("MTO firmware version: 0x" + uVersion.ToString("X") + " (" + uVersion.ToString() + ")");
		}

		/// <summary>
		/// Writes the errors met while reading the error text file to the log.
		/// </summary>
		public static void vRecord_error_file_errors()
		{
			if (s_clsErr.m_bError)
			{
				clsLog.vLog("Error file: " + s_clsErr.m_strError);
			}
			if (s_clsErr.m_bErrorAlt)
			{
				clsLog.vLog("Error file (data folder): " + s_clsErr.m_strErrorAlt);
			}
			if (s_clsErr.m_bErrorEng)
			{
				clsLog.vLog("English error file: " + s_clsErr.m_strErrorEng);
			}
			if (s_clsErr.m_bErrorEngAlt)
			{
				clsLog.vLog("English error file (data folder): " + s_clsErr.m_strErrorEngAlt);
			}
		}

		#endregion
	}

	/// <summary>
	/// Button states kept while an external program (the performance setup) runs.
	/// </summary>
	public struct structRunPgmData
	{
		public bool m_bTestBtnState;
		public bool m_bNextBtnState;
		public bool m_bPrevBtnState;
		public bool m_bExtPgmRunning;
	}

	/// <summary>
	/// Arguments of Program.OnFormTopMost: the form and whether it should be top-most.
	/// </summary>
	public class FormTopMostEventArgs : EventArgs
	{
		public readonly bool m_bValue;
		public readonly Form m_frm;

		public FormTopMostEventArgs(bool bValue, Form frm)
		{
			m_bValue = bValue;
			m_frm = frm;
		}
	}
}
