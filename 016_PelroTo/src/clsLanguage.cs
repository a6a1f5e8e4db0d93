using System;
using System.IO;
using System.Xml;

namespace PelroTo
{
	/// <summary>
	/// Texts of the screens in the language of the command file, read from
	/// MTOLanguage\MTO_Language &lt;language&gt;.xml: one element per eLanguageID name.
	/// </summary>
	public class clsLanguage
	{
		private const string c_strLanguageDir = "MTOLanguage";
		private const string c_strLanguageFile = "MTO_Language ";
		private const string c_strDefLanguage = "en-US";

		private XmlDocument m_xmlLang;
		private bool m_bInitializing = true;
		private string m_strErr = "";

		/// <summary>
		/// True while a form sets up its texts; a text missing after that is written to the log.
		/// </summary>
		public bool Initializing
		{
			get { return m_bInitializing; }
			set { m_bInitializing = value; }
		}

		public string Error
		{
			get { return m_strErr; }
		}

		/// <summary>
		/// Reads the language file from the program folder, else from the command/data folder;
		/// English when the language asked for has no file.
		/// </summary>
		public void vRead_lang_file(string strAltPath, string strLanguage)
		{
			if (!bRead_lang_file(strAltPath, strLanguage) && strLanguage != c_strDefLanguage)
			{
				bRead_lang_file(strAltPath, c_strDefLanguage);
			}
		}

		private bool bRead_lang_file(string strAltPath, string strLanguage)
		{
			string[] astrPaths = { Directory.GetCurrentDirectory(), strAltPath };

			foreach (string strPath in astrPaths)
			{
				string strFile = strPath + "\\" + c_strLanguageDir + "\\" + c_strLanguageFile + strLanguage + ".xml";

				try
				{
					XmlDocument xmlDoc = new XmlDocument();
					xmlDoc.XmlResolver = null;
					xmlDoc.Load(strFile);
					m_xmlLang = xmlDoc;
					m_strErr = "";
					return true;
				}
				catch (Exception e)
				{
					m_strErr = e.Message;
				}
			}

			return false;
		}

		/// <summary>
		/// Text for eID; its name when the language file lacks it.
		/// </summary>
		public string strGet_text(eLanguageID eID)
		{
			string strText = eID.ToString();
			XmlNodeList xnlText = null;

			if (m_xmlLang != null)
			{
				xnlText = m_xmlLang.GetElementsByTagName(strText);
			}

			if (xnlText != null && xnlText.Count > 0)
			{
				strText = xnlText[0].InnerText;
			}
			else if (!m_bInitializing)
			{
				clsLog.vLog("No language text for " + strText);
			}

			return strText;
		}
	}

	/// <summary>
	/// Texts of the screens; the names are the element names of the language file.
	/// </summary>
	public enum eLanguageID
	{
		ABORT,
		ABOUT_TO_CHANGE_PHASES,
		ALUMINUM,
		AMBIENT_TEMPERATURE,
		AUTO_DATA_REC,
		AUTO_DATA_RECORD_DISABLED_FIRST_TAP,
		A_AMP,
		BREAK_BEFORE_MAKE_PASS,
		BRKB4MAK_SENS,
		CHANGE_TAP,
		CHARGING,
		CHECKING_CONNECTION,
		CLOSE,
		CLOSE_MEAS_WHEN_COMPLETE,
		CLOSE_WHEN_COMPLETE,
		CMD_FILE_SETTINGS_ERR1,
		CONNECTING,
		COPPER,
		CURRENT,
		DATA_CANT_BE_SAVED,
		DATE_TIME,
		DAY,
		DAYS,
		DEGREES_C,
		DESELECT_WINDING,
		DETECT_LONG_BREAK,
		DETECT_SHORT_BREAK,
		DIGIT,
		DIGITS,
		DISCHARGING,
		DRYOUT,
		DRYOUT_NOT_STARTED,
		DRYOUT_WINDING,
		DRY_OUT_INCOMPLETE,
		ERROR,
		EXIT,
		FAILED_START_PERFORMANCE_SETUP,
		FINISH,
		GETS_ATTACHED_TO,
		HEAT_RUN,
		HEAT_RUN_INCOMPLETE,
		HEAT_RUN_NOT_STARTED,
		HIGH_VOLT_TEST,
		HLP_SELECT_WINDINGS,
		HOUR,
		HOURS,
		HR_AUTOMATIC,
		HR_MANUAL_1_PHASE,
		HR_MANUAL_3_PHASE,
		HR_RECORD_MODE,
		IDLE,
		IF_NOT_CYCLE_POWER,
		INTERLOCK_MISSING,
		INTERVAL,
		INTERVAL_TIME,
		I_CURRENT,
		JUMPER,
		LAST_DIGIT_CHANGE,
		LOW_VOLT_TEST,
		MAKE_BREAK,
		MATERIAL,
		MEASURED_RESISTANCE,
		MEASURE_RESISTANCE,
		MEASURING_RESISTANCE,
		MICRO_OHMS_SYM,
		MILLI_AMPS,
		MILLI_OHMS_SYM,
		MINUTE,
		MINUTES,
		MINUTES_ABBREV,
		MODE,
		MOHM,
		MONITORING_TAP_TRANSITION,
		MSEC,
		NEXT_TAP,
		NEXT_TEST,
		OFF,
		OHM,
		OHMS_SYM,
		ON,
		PCT_CHANGE,
		PCT_STABILITY,
		PERCENT,
		PHASE_ALREADY_TESTED,
		PRESS_REMOTE_AFTER_TAP_CHANGE,
		PRESS_REMOTE_TO_SAVE,
		PRESS_REMOTE_TO_START,
		PREV_TAP,
		PREV_TEST,
		QUES_CONN_TO_TEST,
		READING_STABILITY,
		READING_STABILITY_INDICATOR,
		RECOMMENDED_CURRENT_EXCEEDS_MAX,
		RECOMMENDED_CURRENT_NONE,
		RECOMMENDED_SELECT_CURRENT,
		RECORD_READING,
		RECORD_READING_STOP,
		RESISTANCE_AT_AMBIENT,
		RESULTS_NOT_SAVED,
		RES_MEAS_INCOMPLETE,
		RES_MEAS_NOT_STARTED,
		SAVE_RESULTS,
		SAVE_RESULTS_EXIT,
		SAVING_RESULTS,
		SECONDS,
		SECONDS_ABBREV,
		SEE_MANUAL,
		SELECT_WINDING,
		SEL_NEXT_PHASE_FOR_TEST,
		SEL_PHASE_FOR_TEST,
		SETTINGS_IN_ERROR,
		SOFTWARE_VERSION,
		STABILITY_DIGIT,
		STABILITY_PCT,
		START,
		START_INTERVALS,
		START_REF_TIME,
		STAY_ON_CURRENT_PHASE,
		STOP,
		TAP,
		TARGET,
		TERTIARY_VOLT_TEST,
		TEST,
		TESTING,
		TEST_CURRENT,
		TEST_DURATION,
		TIME,
		TIME_FOR_STABLE_READING,
		TO,
		TURN_OFF_TST_LMP,
		TURN_OFF_VICOR,
		UNDER_CONTROL_OF_ANOTHER_DEVICE,
		UOHM,
		V1,
		V2,
		VERIFY_SETTINGS,
		WAITING_FOR_TEST,
		WAIT_FOR_STABLE,
		WANT_TO_SAVE_RESULTS,
		WINDING
	}
}
