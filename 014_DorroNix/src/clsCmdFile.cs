/*
 * Exchanges measurement commands with another process through a shared directory, using an XML
 * command file and a small ready file that holds a sequence number. bIsCmdReady reads the sequence
 * number from the ready file. bRead streams the XML through vSave_data, which fills the public
 * fields by element name, and then checks the required elements and splits the side prefix off the
 * tap strings. bWriteCmd writes the fields back as XML, incrementing the sequence number when it
 * creates the file itself, and bWriteCmdReady then stores that number in the ready file. All
 * methods share the public fields, and the reading methods report failure through m_iErr and
 * m_strErr.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;
using System.Globalization;

using System.Windows.Forms;

namespace DorroNix
{
    /// <summary>
    /// One instance is bound to one directory path given to the constructor; every file name below
    /// is joined to that path with a backslash, and the parsed command lives in the public fields
    /// until the next bRead overwrites part of them.
    /// </summary>
    public class clsCmdFile
    {
        #region "Constants"

        /// <summary>
        /// Tap changer kind; its names match the OLTC and DETC strings further down. The reading
        /// and writing methods here never set m_eTapChanger.
        /// </summary>
        public enum eTapChanger
        {
            NONE,
            OLTC,
            DETC
        };

        /// <summary>
        /// Written into the Version element by bWriteCmd every time, whatever Version value was
        /// read into m_strVersionNum.
        /// </summary>
        const string c_strCurrentVersion = "1.10";

        /// <summary>
        /// Holds only the sequence number as its first line; bIsCmdReady reads it and
        /// bWriteCmdReady rewrites it.
        /// </summary>
        const string c_strCommandReadyFile = "CommandReady.txt";
        /// <summary>
        /// The XML command file that bRead parses and that bWriteCmd creates when it is given no
        /// writer.
        /// </summary>
        public const string c_strCommandFile = "Command.xml";

        /// <summary>
        /// Root element written by bWriteCmd; bIs_doc_element compares a name against it.
        /// </summary>
        const string c_strMTOCommand = "MTOCommand";
        /// <summary>
        /// From here, most names are element names that vSave_data matches against the most
        /// recently opened non-empty element; an element whose name has no case there is ignored.
        /// </summary>
        const string c_strSeqNum = "SeqNum";
        const string c_strXfrmrStd = "XfrmrStd";
        const string c_strAction = "Action";
        const string c_strData = "Data";
        const string c_strVectorGroup = "VectorGroup";
        const string c_strTapTestSeq = "TapTestSeq";
        const string c_strTapTestDesc = "TapTestDesc";
        const string c_strTapSettingNum = "TapSettingNum";
        const string c_strTapSettingDesc = "TapSettingDesc";
        const string c_strSimulator = "Simulator";
        const string c_strLanguage = "Language";
        const string c_strMTOModel = "MTOModel";
        const string c_strVersion = "Version";
        const string c_strHWinding = "HWinding";
        const string c_strXWinding = "XWinding";
        const string c_strYWinding = "YWinding";
        const string c_strViewData = "ViewData";
        const string c_strHeatRun = "HeatRun";
        /// <summary>
        /// Each PrevData start tag, empty or not, advances m_iNumPrevValues in bRead, which picks
        /// the slot in the three-entry history arrays.
        /// </summary>
        public const string c_strPrevData = "PrevData";
        const string c_strDate = "Date";
        const string c_strCurrent = "Current";
        /// <summary>
        /// Opening one of these two blocks decides whether later V, TR, Settled and BreakB4Make
        /// values go to the H arrays or the X arrays.
        /// </summary>
        const string c_strHighWinding = "HighWinding";
        const string c_strLowWinding = "LowWinding";
        const string c_strV = "V";
        const string c_strTR = "TR";
        const string c_strSettled = "Settled";
        const string c_strBreakB4Make = "BreakB4Make";
        const string c_strRelativeTime = "RelativeTime";

        const string c_strDiagramNum = "DiagramNum";
        const string c_strTestAs = "TestAs";
        const string c_strTestType = "TestType";

        /// <summary>
        /// Nominal tap texts are kept as read and written back unchanged by bWriteCmd.
        /// </summary>
        const string c_strPriNomTap = "PriNomTap";
        const string c_strSecNomTap = "SecNomTap";
        const string c_strTertNomTap = "TertNomTap";
        const string c_strTestMode = "TestMode";

        /// <summary>
        /// Container element that bWriteCmd opens before the individual settings and closes with a
        /// full end tag.
        /// </summary>
        public const string c_strSettings = "Settings";
        /// <summary>
        /// For most settings from here on, vSave_data keeps the raw text in a matching Orig field,
        /// converts it, and sets a Have flag and, when conversion fails, an Err flag.
        /// </summary>
        public const string c_strMaxCurrent = "MaxCurrent";
        public const string c_strResStabLevel = "ResStabLevel";
        public const string c_strResTimLim = "ResTimLim";
        public const string c_strAutoPgmClose = "AutoPgmClose";
        public const string c_strBkB4MkTransSens = "BkB4MkTransSens";
        public const string c_strAutoDataRec = "AutoDataRec";
        public const string c_strHeatRunDuration = "HeatRunDuration";
        public const string c_strHeatRunInterval = "HeatRunInterval";
        /// <summary>
        /// The element name is Automatic; its text is matched without regard to case against the
        /// clsConfig.eHRModes names.
        /// </summary>
        public const string c_strHRAutomatic = "Automatic";
        public const string c_strDemag = "Demag";

        /// <summary>
        /// Container for the three recommended currents; its child element names are PrimaryI,
        /// SecondaryI and TertiaryI, not the constant suffixes.
        /// </summary>
        public const string c_strRecommendedI = "RecommendedI";
        public const string c_strRecommendedIH = "PrimaryI";
        public const string c_strRecommendedIX = "SecondaryI";
        public const string c_strRecommendedIY = "TertiaryI";

        public const string c_strTapChanger = "TapChanger";
        public const string c_strLastDigitPct = "LastDigitPct";
        public const string c_strDryOutDuration = "DryOutDuration";
        public const string c_strDryOutInterval = "DryOutInterval";
        public const string c_strAmbTemp = "AmbTemp";
        public const string c_strAmbResistance = "AmbResistance";
        public const string c_strAmbResistanceUnits = "AmbResistanceUnits";
        public const string c_strMaterial = "Material";
        public const string c_strGraphType = "GraphType";
        public const string c_strDryOutWinding = "DryOutWinding";

        /// <summary>
        /// Transformer standard names; both AUS and Australian are defined as separate strings.
        /// </summary>
        public const string c_strXfrmrStdIEC = "IEC";
        public const string c_strXfrmrStdANSI = "ANSI";
        public const string c_strXfrmrStdAUS = "AUS";
        public const string c_strXfrmrStdAUS1 = "Australian";

        /// <summary>
        /// Values of the Action element; bRead compares m_strAction with c_strActionInstrInfo to
        /// decide whether the vector group and tap checks apply.
        /// </summary>
        public const string c_strActionResMeas = "ResMeas";
        public const string c_strActionDeMag = "DeMag";
        public const string c_strActionHeatRun = "HeatRun";
        public const string c_strActionDryOut = "DryOut";

        public const string c_strUnitsOhms = "Ohms";
        public const string c_strUnitsMilliOhms = "Milli";
        public const string c_strUnitsMicroOhms = "Micro";
        public const string c_strMaterialCopper = "Copper";
        public const string c_strMaterialAluminum = "Aluminum";
        public const string c_strGraphTypeResistance = "Resistance";
        public const string c_strGraphTypeTemp = "Temp";
        public const string c_strActionDRMRun = "DRMRun";
        public const string c_strActionDRMView = "DRMView";
        public const string c_strActionInstrInfo = "InstrInfo";
        public const string c_strActionTempRiseTest = "TempRiseTest";
        public const string c_strActionResistanceTime = "ResTime";

        /// <summary>
        /// Model strings read by vSet_model; 3XX and MWA are compared in upper case, the numeric
        /// ones exactly as written.
        /// </summary>
        public const string c_strModel210 = "210";
        public const string c_strModel250 = "250";
        public const string c_strModel210_50 = "210-50";
        public const string c_strModel3xx = "3XX";
        public const string c_strModel300 = "300";
        public const string c_strModel330 = "330";
        public const string c_strModelMWA = "MWA";

        public const string c_strTestTypeCT = "CT";
        public const string c_strTestTypePT = "PT";
        public const string c_strTestTypeQuick = "Quick";
        public const string c_strTestTypeFull = "Full";
        public const string c_strAuto = "3P Autoyn0";
        public const string c_strAutoIEC = "Ya0";

        public const string c_strVReg = "VREG";

        /// <summary>
        /// When MaxCurrent holds this exact text, vSave_data sets m_fMaxCurrent to 0, and bWriteCmd
        /// writes this text back whenever m_fMaxCurrent is 0.
        /// </summary>
        public const string c_strRecommended = "Recommended";

        public const string c_strOLTC = "OLTC";
        public const string c_strDETC = "DETC";

        /// <summary>
        /// Default values; c_strDefXfrmrStd is the same string as c_strXfrmrStdANSI.
        /// </summary>
        public const string c_strDefLanguage = "English";
        public const string c_strDefAction = "ResMeas";
        public const string c_strDefModel = "3XX";
        public const int c_iDefSimulateMode = 0;
        public const string c_strDefXfrmrStd = c_strXfrmrStdANSI;
		#endregion

		#region Data Members                

		/// <summary>
		/// Set by bRead to the number of comma-separated entries left in the tap test sequence
		/// after any side prefix is removed; 0 when the sequence is empty.
		/// </summary>
		public Int32 m_iNumTaps;
        /// <summary>
        /// True when the tap test sequence starts with the prefix H, false for X or T; left
        /// unchanged when no such prefix is found.
        /// </summary>
        public bool m_bTapSideH;
        /// <summary>
        /// Same rule as m_bTapSideH, applied to the prefix of the tap setting number.
        /// </summary>
        public bool m_bTapSettingSideH;
        /// <summary>
        /// Loaded from the ready file or the SeqNum element, reset to 1 when SeqNum cannot be
        /// converted, and incremented by bWriteCmd only when that method creates the file itself.
        /// </summary>
        public int m_iSequenceNum;
		/// <summary>
		/// Parsed from the Simulator element, after cutting off an optional T suffix; set to 1 when
		/// conversion fails.
		/// </summary>
		public int m_iSimulateMode;

		/// <summary>
		/// Exposed through UseRecommendedCurrent; vSave_data sets it to true when MaxCurrent reads
		/// Recommended and never sets it back to false.
		/// </summary>
		bool m_bMaxCurrentRecommended;

		public bool m_bSettRecommendedCurrent;

        /// <summary>
        /// A value of 0 is written back as an empty ResTimLim element.
        /// </summary>
        public uint m_uiResTimLim;
        public bool m_bAutoPgmClose;
        /// <summary>
        /// Changed by every LastDigitPct element, even an empty one; the Orig field keeps the value
        /// it held before that change rather than raw text.
        /// </summary>
        public bool m_bLastDigitPct;
        public bool m_bLastDigitPctOrig;
        public uint m_uiBkB4MkTransSens;
        /// <summary>
        /// As with LastDigitPct, the Orig field keeps the previous boolean, not the text from the
        /// file.
        /// </summary>
        public bool m_bAutoDataRec;
        public bool m_bAutoDataRecOrig;
        /// <summary>
        /// NONE, together with m_bSettErrHRAutomatic, when the text matches no eHRModes name.
        /// </summary>
        public clsConfig.eHRModes m_eHRAutomatic;
		public eTapChanger m_eTapChanger;
		
		/// <summary>
		/// These text fields start empty, but bRead clears only the standard, action, vector group
		/// and tap test sequence; any other field keeps its value from an earlier read when the new
		/// file lacks that element.
		/// </summary>
		public String m_strXfrmrStd = "";
		public String m_strAction = "";
		public String m_strVectorGroup = "";
		public String m_strTapTestSeq = "";
		public String m_strTapTestDesc = "";
		public String m_strTapSettingNum = "";
		public String m_strTapSettingDesc = "";
        /// <summary>
        /// Replaced by the Language element and written back unchanged by bWriteCmd.
        /// </summary>
        public String m_strLanguage = "en-US";
        public String m_strMTOModel = "";


        /// <summary>
        /// Holds the version read from the file for logging; bWriteCmd writes c_strCurrentVersion
        /// instead.
        /// </summary>
        public String m_strVersionNum = "";
		/// <summary>
		/// Up to three H winding texts, stored in document order in HWinding, HWinding1 and
		/// HWinding2; a fourth one is ignored.
		/// </summary>
		public String m_strHWinding = "";
		public String m_strHWinding1 = "";
		public String m_strHWinding2 = "";
		/// <summary>
		/// The X slots also receive the Y winding texts, so they carry tertiary values when the
		/// file has YWinding elements.
		/// </summary>
		public String m_strXWinding = "";
		public String m_strXWinding1 = "";
		public String m_strXWinding2 = "";
		public String m_strViewData = "";
		public String m_strYWinding = "";
		public String m_strYWinding1 = "";
		public String m_strYWinding2 = "";

        /// <summary>
        /// The history arrays have three slots indexed by the PrevData count minus one. A value
        /// that arrives outside a PrevData, or in a fourth one, throws an index error that the
        /// catch in vSave_data absorbs, so it is not stored.
        /// </summary>
        public String[] m_strDate = new String[3];
		public String[] m_strCurrent = new String[3];
		public String[] m_strRelativeTime = new String[3];
		public String[] m_strVH = new String[3];
		public String[] m_strTRH = new String[3];
		public String[] m_strSettledH = new string[3];
		public String[] m_strBreakB4MakeH = new String[3];
		public String[] m_strVX = new String[3];
		public String[] m_strTRX = new String[3];
		public String[] m_strSettledX = new String[3];
		public String[] m_strBreakB4MakeX = new String[3];
		/// <summary>
		/// Diagram number, test-as and test type texts are stored and written back without any
		/// checking.
		/// </summary>
		public String m_strDiagramNum = "";
		public String m_strTestAs = "";
		public String m_strTestType = "";
			
		/// <summary>
		/// 0 means use the recommended current. The default of 10 is written back only after a
		/// MaxCurrent element with a number has set the Have flag.
		/// </summary>
		public Single m_fMaxCurrent = 10;
		/// <summary>
		/// The Orig strings hold the setting text exactly as it appeared in the file, before
		/// conversion.
		/// </summary>
		public String m_strMaxCurrentOrig = "";
		public String m_strResTimLimOrig = "";
		public String m_strAutoPgmCloseOrig = "";
		/// <summary>
		/// Default 99.95. When the Have flag is set, a value of -1 is written back as an empty
		/// ResStabLevel element.
		/// </summary>
		public Double m_dStabLevel = 99.95;
		public String m_strStabLevelOrig = "";
		public String m_strBkB4MkTransSensOrig = "";

		/// <summary>
		/// Heat-run duration and interval both default to 15 and are written back only when their
		/// Have flags are set.
		/// </summary>
		public int m_iHeatRunDuration = 15;
		public String m_strHeatRunDurationOrig = "";
		public int m_iHeatRunInterval = 15;
		public String m_strHeatRunIntervalOrig = "";
		public String m_strHRAutomaticOrig = "";

		/// <summary>
		/// Set to one of four fixed labels by vSave_data, with the case taken from those labels,
		/// not from the file text.
		/// </summary>
		public String m_strDemag = "";
		public String m_strDemagOrig = "";

		/// <summary>
		/// Recommended currents are kept as text; bWriteCmd writes all three when at least one is
		/// non-empty.
		/// </summary>
		public String m_strRecommendedIH = "";
		public String m_strRecommendedIX = "";
		public String m_strRecommendedIY = "";

		/// <summary>
		/// Dry-out and ambient fields are stored as read and always written back; the log gives
		/// duration in hours and interval in minutes.
		/// </summary>
		public String m_strAmbTemp = "";
		public String m_strAmbResistance = "";
		public String m_strAmbResistanceUnits = "";
		public String m_strMaterial = "";
		public String m_strGraphType = "";
		public String m_strDryOutWinding = "";
		public int m_iDryOutDuration = 6;
		public int m_iDryOutInterval = 1;
		public String m_strDryOutDurationOrig = "";
		public String m_strDryOutIntervalOrig = "";

		/// <summary>
		/// Stays at -1 unless the Simulator value has a T after its first character followed by a
		/// number.
		/// </summary>
		public int m_iTapIndexForErr = -1;	// Can be used to specify a tap for a test error

		/// <summary>
		/// Set only through vSet_model or the MTOModel property.
		/// </summary>
		eMTOModel m_eMTOModel = eMTOModel.MODEL_MTO_NONE;

        /// <summary>
        /// Upper-case side letter (H, X or T) cut from the front of TapTestSeq by bRead; bWriteCmd
        /// puts it back in front with a comma.
        /// </summary>
        public String m_strTapSideTestSequence = "";
        /// <summary>
        /// Side letter cut from the front of TapSettingNum; bWriteCmd writes the setting only when
        /// both this and the number are non-empty.
        /// </summary>
        public String m_strTapSideSettingNum = "";

        /// <summary>
        /// Nominal tap positions and test mode are stored as text and written back as text.
        /// </summary>
        public String m_strPriNomTap = "";
        public String m_strSecNomTap = "";
        public String m_strTertNomTap = "";
        public String m_strTestMode = "";

        // Class variables
        string m_strPath;
        /// <summary>
        /// Exception message from the last failing operation. bIsCmdReady, bRead and bWriteCmdReady
        /// clear it first; bWriteCmd only sets it when it fails.
        /// </summary>
        public string m_strErr;
        /// <summary>
        /// Error code set by bIsCmdReady and bRead; bRead resets it to ERR_NONE at the start. The
        /// writing methods leave it unchanged.
        /// </summary>
        public eError m_iErr;

        /// <summary>
        /// Set when text arrives for an H, X or Y winding. An X element clears m_bTertiary, and
        /// bWriteCmd writes Y windings instead of X windings while m_bTertiary is set.
        /// </summary>
        public bool m_bPrimary;
        public bool m_bSecondary;
        public bool m_bTertiary;

		/// <summary>
		/// bRead sets this to MTO_3XX before parsing, and an MTOModel element may then change it
		/// through vSet_model.
		/// </summary>
		eMTOType m_eMTOType;

        /// <summary>
        /// Winding counters are advanced both by bRead, for self-closing winding elements, and by
        /// vSave_data, for ones with text. An empty slot therefore keeps its position: a
        /// self-closing HWinding followed by HWinding A puts A into m_strHWinding1.
        /// </summary>
        int m_iNumHWindings;
        int m_iNumXWindings;
        int m_iNumYWindings;

        /// <summary>
        /// Counts PrevData start tags seen so far in the current read, including self-closing ones,
        /// so a blank history slot still takes its index.
        /// </summary>
        int m_iNumPrevValues;
        /// <summary>
        /// Set when a HighWinding or LowWinding block opens and not cleared at its end tag, so it
        /// holds until the other block opens or the next bRead.
        /// </summary>
        bool m_bHighWinding;
        bool m_bLowWinding;

        /// <summary>
        /// True after bRead when any non-empty HighWinding or LowWinding block was present.
        /// </summary>
        public bool m_bHeatRunContinuation;
        /// <summary>
        /// Err flags are set when a setting's text could not be converted; bRead never resets them,
        /// so they persist across reads on the same instance.
        /// </summary>
        public bool m_bSettErrMaxCurrent;
        public bool m_bSettErrResStabLevel;
        public bool m_bSettErrResTimLim;
        public bool m_bSettErrAutoPgmClose;
        public bool m_bSettErrBkB4MkTransSens;
        public bool m_bSettErrAutoDataRec;
        public bool m_bSettErrHeatRunDuration;
        public bool m_bSettErrHeatRunInterval;
        public bool m_bSettErrHRAutomatic;
        public bool m_bSettErrDemag;
        public bool m_bSettErrAmbientTemp;
        public bool m_bSettErrAmbResistance;
        public bool m_bSettErrResistanceUnits;
        public bool m_bSettErrMaterial;
        public bool m_bSettErrDryOutWinding;
        public bool m_bSettErrGraphType;
        public bool m_bSettErrDryOutDuration;
        public bool m_bSettErrDryOutInterval;

        /// <summary>
        /// Have flags are set when a setting arrived with text, and bWriteCmd writes a setting only
        /// when its flag is set. The dry-out elements are written whether or not these two flags
        /// are set.
        /// </summary>
        public bool m_bSettHaveDryOutDuration;
        public bool m_bSettHaveDryOutInterval;

        public bool m_bSettHaveMaxCurrent;
        public bool m_bSettHaveResStabLevel;
        public bool m_bSettHaveResTimLim;
        public bool m_bSettHaveAutoPgmClose;
        public bool m_bSettHaveBkB4MkTransSens;
        public bool m_bSettHaveAutoDataRec;
        public bool m_bSettHaveHeatRunDuration;
        public bool m_bSettHaveHeatRunInterval;
        public bool m_bSettHaveHRAutomatic;
        public bool m_bSettHaveDemag;

        /// <summary>
        /// en-US number format used for every numeric value written to the XML and the log, so the
        /// decimal separator is a dot whatever the machine culture.
        /// </summary>
        public System.Globalization.NumberFormatInfo m_nfiUS;

        #endregion

        #region Properties

        /// <summary>
        /// Usually set through vSet_model, which derives it from the model string.
        /// </summary>
        public eMTOType MTOType
        {
            get { return m_eMTOType; }
            set { m_eMTOType = value; }

        }

        /// <summary>
        /// Model enum; vSet_model sets it together with MTOType.
        /// </summary>
        public eMTOModel MTOModel
        {
            get { return m_eMTOModel; }
            set { m_eMTOModel = value; }

        }

        /// <summary>
        /// Reads and writes the flag that a MaxCurrent value of Recommended turns on.
        /// </summary>
        public bool UseRecommendedCurrent
        {
            get { return m_bMaxCurrentRecommended; }
            set { m_bMaxCurrentRecommended = value; }
        }


        #endregion


        #region Constructors

        /// <summary>
        /// Only stores the directory path and builds the en-US format; nothing is checked and no
        /// file is touched until a method runs.
        /// </summary>
        public clsCmdFile(String strPath)
        {
            m_strPath = strPath;

            CultureInfo ci = new CultureInfo("en-US");

            m_nfiUS = ci.NumberFormat;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Returns true when the ready file exists and its first line, if there is one, converts to
        /// an Int32 stored in m_iSequenceNum. A file holding 42 sets the number to 42. An empty
        /// file leaves the number unchanged and still returns true.
        /// </summary>
        public bool bIsCmdReady()
        {
            bool b_ret;

            string strFilePath;
            StreamReader sr;
            // Stays true until the reader has opened the file, so an exception there is reported
            // as a missing file and a later one as a read failure.
            bool b1stModeGot = true;

            m_strErr = "";

            // m_strPath is expected without a trailing separator, since a backslash is always
            // added.
            strFilePath = m_strPath + "\\" + c_strCommandReadyFile;
            if (File.Exists(strFilePath))
            {
                try
                {

                    string line;

                    using (sr = new StreamReader(strFilePath))
                    {
                        // The file is open from this point; an exception after here, such as the
                        // text abc failing to convert, gives ERR_READ_CMD_READY_FILE.
                        b1stModeGot = false;
                        if ((line = sr.ReadLine()) != null)
                            m_iSequenceNum = Convert.ToInt32(line);

                        sr.Close();
                    }

                    b_ret = true;
                }
                catch (Exception ex)
                {
                    if (b1stModeGot )
                        m_iErr = eError.ERR_NO_CMD_READY_FILE;
                    else
                        m_iErr = eError.ERR_READ_CMD_READY_FILE;

                    m_strErr = ex.Message;
                    b_ret = false;
                }

            }
            else
            {
                // The file does not exist, so there is no command waiting.
                m_iErr = eError.ERR_NO_CMD_READY_FILE;
                b_ret = false;
            }


            return b_ret;
        }

        /// <summary>
        /// Parses the command file node by node, sends each text node to vSave_data under the name
        /// of the last opened non-empty element, and then validates the result. Returns true only
        /// when parsing succeeded, Action and XfrmrStd are present, and, except for InstrInfo,
        /// VectorGroup is present.
        /// </summary>
        public bool bRead()
        {
            bool b_ret = false;
            XmlTextReader textReader = null;


            // These counters and flags choose array slots and winding sides during the read, so
            // they must start from zero for each file.
            m_iNumPrevValues = 0;
            m_bHighWinding = false;
            m_bLowWinding = false;
            m_iNumHWindings = 0;
            m_iNumXWindings = 0;
            m_iNumYWindings = 0;
            m_bPrimary = false;
            m_bSecondary = false;
            m_bTertiary = false;

            m_iErr = eError.ERR_NONE;
            m_strErr = "";

            String strElement = "";
            String strFilePath;

            // These four are cleared because validation below tests them for emptiness, and a
            // value left from an earlier read would otherwise pass the check.
            m_strXfrmrStd = "";
            m_strAction = "";
            m_strVectorGroup = "";
            m_strTapTestSeq = "";

            // Default type used when the file has no MTOModel element.
            m_eMTOType = eMTOType.MTO_3XX;

            strFilePath = m_strPath + "\\" + c_strCommandFile;
            if (File.Exists(strFilePath))
            {
                try
                {
                    textReader = new XmlTextReader(strFilePath);
                    // Without a resolver, external resources the document refers to are not
                    // fetched.
                    textReader.XmlResolver = null;

                    // Whitespace between elements produces no nodes, so only real element text
                    // reaches the Text case.
                    textReader.WhitespaceHandling = WhitespaceHandling.None;
                    // Read until end of file
                    while (textReader.Read())
                    {
                        // if node type is an element
                        switch (textReader.NodeType)
                        {
                            // A start tag: PrevData is counted even when self-closing, and a
                            // non-empty element becomes the target for the next text. A
                            // self-closing HWinding, XWinding or YWinding advances its counter, so
                            // the slot stays empty and later values keep their positions.
                            case XmlNodeType.Element:


                                // Counted before any of its children are read, so their values go
                                // to slot count minus one, for example index 0 for the first
                                // PrevData.
                                if (textReader.Name == clsCmdFile.c_strPrevData)
                                    m_iNumPrevValues++;
                                // Is the element  not empty

                                if (!textReader.IsEmptyElement)
                                {
                                    // Kept until the next non-empty start tag; end tags do not
                                    // clear it.
                                    strElement = textReader.Name;
				
                                    // Opening one winding block turns the other flag off, so each
                                    // V, TR, Settled and BreakB4Make value goes to a single side.
                                    if (textReader.Name == c_strHighWinding)
                                    {
                                        m_bLowWinding = false;
                                        m_bHighWinding = true;
                                    }
                                    else
                                        if (textReader.Name == c_strLowWinding)
                                        {
                                            m_bHighWinding = false;
                                            m_bLowWinding = true;
                                        }
                                }
                                else
                                    if (textReader.Name == c_strHWinding)
                                        m_iNumHWindings++;
                                    else
                                        if (textReader.Name == c_strXWinding)
                                            m_iNumXWindings++;
                                        else
                                            if (textReader.Name == c_strYWinding)
                                                m_iNumYWindings++;

                                break;

                            // An element written as an opening and closing tag with nothing
                            // between them yields no Text node, so its field keeps its earlier
                            // value.
                            case XmlNodeType.Text:
                                vSave_data(strElement, textReader.Value);
                                break;
                            // Read never stops on attribute nodes, so attributes in the file have
                            // no effect.
                            case XmlNodeType.Attribute:
                                break;
                            case XmlNodeType.XmlDeclaration:

                                break;
                        }

                    }

                    // The history blocks only open for non-empty HighWinding or LowWinding
                    // elements, which bWriteCmd writes only when a V value exists.
                    if (m_bLowWinding || m_bHighWinding)
                        m_bHeatRunContinuation = true;
                    else
                        m_bHeatRunContinuation = false;
                    // Parsing is done; the validation below can still turn the result into false.
                    b_ret = true;
                }
                catch (Exception ex)
                {
                    // A parse error stops reading, but validation still runs on whatever was read
                    // and may replace this code with a more specific one, such as no action.
                    m_iErr = eError.ERR_READ_CMD_FILE;
                    b_ret = false;
                    m_strErr = ex.Message;
                }
                finally
                {
                    // The reader is closed whether or not parsing failed.
                    if (textReader != null)
                        textReader.Close();
                }

                // Validate
                if (m_strAction == "")
                {
                    // Action is checked first, so a file missing both Action and XfrmrStd reports
                    // only the missing action.
                    m_iErr = eError.ERR_CMD_FILE_NO_ACTION;
                    b_ret = false;
                }
                else if (m_strXfrmrStd == "")
                {
                    // Transformer standard is required for every action.
                    m_iErr = eError.ERR_CMD_FILE_NO_XFRMR_STD;
                    b_ret = false;
                }

                // VectorGroup and TapTest are not required for InstrInfo
                else if (m_strAction != clsCmdFile.c_strActionInstrInfo)
                {
                    // For every action except InstrInfo a vector group is required.
                    if (m_strVectorGroup == "")
                        m_iErr = eError.ERR_CMD_FILE_NO_VECTOR_GRP;

                    // This also catches an earlier ERR_READ_CMD_FILE, so the tap parsing below
                    // runs only after a clean read.
                    if (m_iErr != eError.ERR_NONE)
                        b_ret = false;
                    else
                    {
                        // Determine number of taps
                        m_iNumTaps = 0;

                        // The sequence may start with a side letter. For example h,1,2,3 becomes
                        // side H, m_bTapSideH true and sequence 1,2,3. With 5,6 the prefix 5 is
                        // not a side, so the side is blanked and 5 stays as the first tap.
                        if (m_strTapTestSeq != "")
                        {
                            int i;

                            // Only a comma after at least one character can end a prefix.
                            if ((i = m_strTapTestSeq.IndexOf(',')) > 0)
                            {
                                m_strTapSideTestSequence =
                                    m_strTapTestSeq.Substring(0, i).ToUpper();

                                if (m_strTapSideTestSequence == "H" ||
                                    m_strTapSideTestSequence == "X" ||
                                    m_strTapSideTestSequence == "T")
                                {
                                    if (m_strTapSideTestSequence == "H")
                                        m_bTapSideH = true;
                                    else
                                        m_bTapSideH = false;

                                    m_strTapTestSeq =
                                        m_strTapTestSeq.Substring(i + 1);
                                }
                                else
                                    m_strTapSideTestSequence = "";

                            }
                            // Counts the separating commas and adds one: 1,2,3 has commas at 1 and
                            // 3, giving 3 taps. A final comma ends the loop without counting, so
                            // 1,2, gives 2.
                            i = 0;
                            while ((i = m_strTapTestSeq.IndexOf(',', i)) > 0)
                            {
                                if (i == m_strTapTestSeq.Length - 1)
                                    break;
                                m_iNumTaps++;
                                i++;
                            }

                            m_iNumTaps++;

                        }
                        // The setting number gets the same prefix split as the test sequence, but
                        // no count.
                        if (m_strTapSettingNum != "")
                        {
                            int i;

                            // Setting numbers without a comma, such as 7, are left whole and the
                            // side string is not changed.
                            if ((i = m_strTapSettingNum.IndexOf(',')) > 0)
                            {
                                m_strTapSideSettingNum =
                                    m_strTapSettingNum.Substring(0, i).ToUpper();

                                if (m_strTapSideSettingNum == "H" ||
                                    m_strTapSideSettingNum == "X" ||
                                    m_strTapSideSettingNum == "T")
                                {
                                    if (m_strTapSideSettingNum == "H")
                                        m_bTapSettingSideH = true;
                                    else
                                        m_bTapSettingSideH = false;

                                    m_strTapSettingNum =
                                        m_strTapSettingNum.Substring(i + 1);
                                }

                            }
                        }

                    }
                }
            }
            else
            {
                // There is no command file in the directory.
                m_iErr = eError.ERR_NO_CMD_FILE;
                b_ret = false;
            }
            return (b_ret);
        }


        /// <summary>
        /// Stores one element's text in the field matching strElement. Any exception is absorbed by
        /// the catch below, which falls back to 1 only for SeqNum and Simulator; for other elements
        /// the field keeps whatever it held or was partly given before the exception.
        /// </summary>
        void vSave_data(string strElement, string strValue)
        {

            try
            {
                int i;
                string strTapIndex;

                switch (strElement)
                {
                    // Non-numeric text throws here, and the catch then sets the sequence number to
                    // 1.
                    case c_strSeqNum:
                        m_iSequenceNum = Convert.ToInt32(strValue);
                        break;
                    case c_strXfrmrStd:
                        m_strXfrmrStd = strValue;
                        break;
                    case c_strAction:
                        m_strAction = strValue;
                        break;
                    case c_strVectorGroup:
                        m_strVectorGroup = strValue;
                        break;
                    case c_strTapTestSeq:
                        m_strTapTestSeq = strValue;
                        break;
                    case c_strTapTestDesc:
                        m_strTapTestDesc = strValue;
                        break;
                    case c_strTapSettingNum:
                        m_strTapSettingNum = strValue;
                        break;
                    case c_strTapSettingDesc:
                        m_strTapSettingDesc = strValue;
                        break;
                    case c_strSimulator:
                        // Code is now able to deal with additional tap index after T char
                        if ((i = strValue.IndexOf("T")) > 0)
                        {
                            strTapIndex = strValue.Substring(i + 1);
                            m_iTapIndexForErr = Convert.ToInt32(strTapIndex);
                            strValue = strValue.Substring(0, i);
                        }

                        m_iSimulateMode = Convert.ToInt32(strValue);
                        break;
                    case c_strLanguage:
                        m_strLanguage = strValue;
                        break;
                    case c_strMTOModel:
                        m_strMTOModel = strValue;
                        // The model string also sets MTOType and MTOModel right away.
                        vSet_model(strValue);
                        break;
                    case c_strVersion:
                        m_strVersionNum = strValue;
                        break;
                    // The counter also counts self-closing HWinding elements seen by bRead, so
                    // this text goes into the next free slot.
                    case c_strHWinding:
                        m_bPrimary = true;
                        if (m_iNumHWindings == 0)
                        {
                            m_strHWinding = strValue;
                            m_iNumHWindings++;
                        }
                        else if (m_iNumHWindings == 1)
                        {
                            m_strHWinding1 = strValue;
                            m_iNumHWindings++;
                        }
                        else if (m_iNumHWindings == 2)
                        {
                            m_strHWinding2 = strValue;
                            m_iNumHWindings++;
                        }
                        break;
                    case c_strXWinding:
                        m_bSecondary = true;
                        // An X winding after a Y winding turns tertiary mode off again, so
                        // bWriteCmd writes X windings.
                        m_bTertiary = false;
                        if (m_iNumXWindings == 0)
                        {
                            m_strXWinding = strValue;
                            m_iNumXWindings++;
                        }
                        else if (m_iNumXWindings == 1)
                        {
                            m_strXWinding1 = strValue;
                            m_iNumXWindings++;
                        }
                        else if (m_iNumXWindings == 2)
                        {
                            m_strXWinding2 = strValue;
                            m_iNumXWindings++;
                        }
                        break;
                    // The Y text is also copied into the X slot with the same position;
                    // m_bSecondary is not set by a Y winding.
                    case c_strYWinding:
                        m_bTertiary = true;
                        if (m_iNumYWindings == 0)
                        {
                            m_strYWinding = strValue;
                            m_strXWinding = strValue;
                            m_iNumYWindings++;
                        }
                        else if (m_iNumYWindings == 1)
                        {
                            m_strYWinding1 = strValue;
                            m_strXWinding1 = strValue;
                            m_iNumYWindings++;
                        }
                        else if (m_iNumYWindings == 2)
                        {
                            m_strYWinding2 = strValue;
                            m_strXWinding2 = strValue;
                            m_iNumYWindings++;
                        }
                        break;
                    case c_strViewData:
                        m_strViewData = strValue;
                        break;
                    case c_strDate:
                        // Index is the PrevData count minus one, so the first PrevData fills slot
                        // 0.
                        m_strDate[m_iNumPrevValues - 1] = strValue;
                        break;
                    case c_strCurrent:
                        m_strCurrent[m_iNumPrevValues - 1] = strValue;
                        break;
                    case c_strRelativeTime:
                        m_strRelativeTime[m_iNumPrevValues - 1] = strValue;
                        break;

                    // The side comes from the last opened winding block; a value outside both
                    // blocks is dropped.
                    case c_strV:
                        if (m_bHighWinding)
                            m_strVH[m_iNumPrevValues - 1] = strValue;
                        else
                            if (m_bLowWinding)
                                m_strVX[m_iNumPrevValues - 1] = strValue;

                        break;
                    case c_strTR:
                        if (m_bHighWinding)
                            m_strTRH[m_iNumPrevValues - 1] = strValue;
                        else
                            if (m_bLowWinding)
                                m_strTRX[m_iNumPrevValues - 1] = strValue;
                        break;
                    case c_strSettled:
                        if (m_bHighWinding)
                            m_strSettledH[m_iNumPrevValues - 1] = strValue;
                        else
                            if (m_bLowWinding)
                                m_strSettledX[m_iNumPrevValues - 1] = strValue;
                        break;
                    case c_strBreakB4Make:
                        if (m_bHighWinding)
                            m_strBreakB4MakeH[m_iNumPrevValues - 1] = strValue;
                        else
                            if (m_bLowWinding)
                                m_strBreakB4MakeX[m_iNumPrevValues - 1] = strValue;
                        break;
                    case c_strDiagramNum:
                        m_strDiagramNum = strValue;
                        break;
                    case c_strTestAs:
                        m_strTestAs = strValue;
                        break;
                    case c_strTestType:
                        m_strTestType = strValue;
                        break;
                    case c_strPriNomTap:
                        m_strPriNomTap = strValue;
                        break;
                    case c_strSecNomTap:
                        m_strSecNomTap = strValue;
                        break;
                    case c_strTertNomTap:
                        m_strTertNomTap = strValue;
                        break;
                    case c_strTestMode:
                        m_strTestMode = strValue;
                        break;
                    case c_strMaxCurrent:
                        // Exact, case-sensitive match. This path sets neither the Orig text nor
                        // the Have flag; bWriteCmd still writes Recommended because the current is
                        // 0.
                        if (strValue == clsCmdFile.c_strRecommended)
                        {
                            m_fMaxCurrent = 0;
                            m_bMaxCurrentRecommended = true;
                        }
                        else if (strValue != "")
                        {
                            m_strMaxCurrentOrig = strValue;
                            // The converter reports failure through the static s_bError flag,
                            // which is read right after each call; the Have flag is set either
                            // way.
                            m_fMaxCurrent = clsMConvert.fConvert_to_single_US(strValue);
                            if (clsMConvert.s_bError)
                                m_bSettErrMaxCurrent = true;
                            m_bSettHaveMaxCurrent = true;
                        }
                        break;
                    case c_strResStabLevel:
                        if (strValue != "")
                        {
                            m_strStabLevelOrig = strValue;
                            m_dStabLevel = clsMConvert.dConvert_to_double_US(strValue);
                            if (clsMConvert.s_bError)
                                m_bSettErrResStabLevel = true;
                            m_bSettHaveResStabLevel = true;
                        }

                        break;
                    // Unlike most settings, empty text is converted too, and no Have flag is set;
                    // bWriteCmd writes LastDigitPct only alongside ResStabLevel.
                    case c_strLastDigitPct:
                        m_bLastDigitPctOrig = m_bLastDigitPct;
                        m_bLastDigitPct = clsMConvert.bConvert_to_bool(strValue);
                        break;
                    case c_strResTimLim:
                        if (strValue != "")
                        {
                            m_strResTimLimOrig = strValue;
                            m_uiResTimLim = clsMConvert.uiConvert_to_uint(strValue);
                            if (clsMConvert.s_bError)
                                m_bSettErrResTimLim = true;
                            m_bSettHaveResTimLim = true;
                        }

                        break;
                    case c_strAutoPgmClose:
                        if (strValue != "")
                        {
                            m_strAutoPgmCloseOrig = strValue;
                            m_bAutoPgmClose = clsMConvert.bConvert_to_bool(strValue);
                            if (clsMConvert.s_bError)
                                m_bSettErrAutoPgmClose = true;
                            m_bSettHaveAutoPgmClose = true;
                        }
                        break;
                    case c_strBkB4MkTransSens:
                        if (strValue != "")
                        {
                            m_strBkB4MkTransSensOrig = strValue;
                            m_uiBkB4MkTransSens = clsMConvert.uiConvert_to_uint(strValue);
                            if (clsMConvert.s_bError)
                                m_bSettErrBkB4MkTransSens = true;
                            m_bSettHaveBkB4MkTransSens = true;
                        }
                        break;
                    case c_strAutoDataRec:
                        // The Have flag is set even for empty text, so bWriteCmd always writes
                        // AutoDataRec back once the element has appeared.
                        m_bAutoDataRecOrig = m_bAutoDataRec;
                        m_bAutoDataRec = clsMConvert.bConvert_to_bool(strValue);
                        m_bSettHaveAutoDataRec = true;
                        break;
                    case c_strHeatRunDuration:
                        if (strValue != "")
                        {
                            m_strHeatRunDurationOrig = strValue;
                            m_iHeatRunDuration = clsMConvert.iConvert_to_int(strValue);
                            if (clsMConvert.s_bError)
                                m_bSettErrHeatRunDuration = true;
                            m_bSettHaveHeatRunDuration = true;
                        }

                        break;
                    case c_strHeatRunInterval:
                        if (strValue != "")
                        {
                            m_strHeatRunIntervalOrig = strValue;
                            m_iHeatRunInterval = clsMConvert.iConvert_to_int(strValue);
                            if (clsMConvert.s_bError)
                                m_bSettErrHeatRunInterval = true;
                            m_bSettHaveHeatRunInterval = true;
                        }
                        break;
                    case c_strHRAutomatic:
                        if (strValue != "")
                        {

                            m_strHRAutomaticOrig = strValue;
                            // Both sides are upper-cased, so semi_auto_1ph matches SEMI_AUTO_1PH.
                            strValue = strValue.ToUpper();
                            if (strValue == clsConfig.eHRModes.AUTOMATIC.ToString().ToUpper())
                                m_eHRAutomatic = clsConfig.eHRModes.AUTOMATIC;
                            else
                                if (strValue == clsConfig.eHRModes.SEMI_AUTO_1PH.ToString().ToUpper())
                                    m_eHRAutomatic = clsConfig.eHRModes.SEMI_AUTO_1PH;
                                else
                                    if (strValue == clsConfig.eHRModes.SEMI_AUTO_3PH.ToString().ToUpper())
                                        m_eHRAutomatic = clsConfig.eHRModes.SEMI_AUTO_3PH;
                                    else
                                    {
                                        m_eHRAutomatic = clsConfig.eHRModes.NONE;
                                        m_bSettErrHRAutomatic = true;
                                    }

                            m_bSettHaveHRAutomatic = true;
                        }
                        break;
                    case c_strDemag:
                        if (strValue != "")
                        {
                            m_strDemagOrig = strValue;

                            // The text is matched without regard to case against four labels.
                            // Anything else falls back to the high-side centre-leg label and sets
                            // m_bSettErrDemag.
                            strValue = strValue.ToUpper();
                            if (strValue == ("High Side center leg".ToUpper()))
                                m_strDemag = "High Side center leg";
                            else
                                if (strValue == "High Side 3 ф".ToUpper())
                                    m_strDemag = "High Side 3 ф";
                                else
                                    if (strValue == "Low Side center leg".ToUpper())
                                        m_strDemag = "Low Side center leg";
                                    else
                                        if (strValue == "Low Side 3 ф".ToUpper())
                                            m_strDemag = "Low Side 3 ф";
                                        else
                                        {
                                            m_strDemag = "High Side center leg";
                                            m_bSettErrDemag = true;
                                        }

                            m_bSettHaveDemag = true;
                        }
                        break;
                    // Recommended currents and the ambient and dry-out texts are stored verbatim
                    // with no checks.
                    case c_strRecommendedIH:
                        m_strRecommendedIH = strValue;
                        break;
                    case c_strRecommendedIX:
                        m_strRecommendedIX = strValue;
                        break;
                    case c_strRecommendedIY:
                        m_strRecommendedIY = strValue;
                        break;
                    case c_strAmbTemp:
                        m_strAmbTemp = strValue;
                        break;
                    case c_strAmbResistance:
                        m_strAmbResistance = strValue;
                        break;
                    case c_strAmbResistanceUnits:
                        m_strAmbResistanceUnits = strValue;
                        break;
                    case c_strMaterial:
                        m_strMaterial = strValue;
                        break;
                    case c_strGraphType:
                        m_strGraphType = strValue;
                        break;
                    case c_strDryOutWinding:
                        m_strDryOutWinding = strValue;
                        break;
                    // Dry-out duration and interval are converted like the heat-run values, with
                    // Orig, Err and Have tracking.
                    case c_strDryOutDuration:
                        if (strValue != "")
                        {
                            m_strDryOutDurationOrig = strValue;
                            m_iDryOutDuration = clsMConvert.iConvert_to_int(strValue);
                            if (clsMConvert.s_bError)
                                m_bSettErrDryOutDuration = true;
                            m_bSettHaveDryOutDuration = true;
                        }

                        break;
                    case c_strDryOutInterval:
                        if (strValue != "")
                        {
                            m_strDryOutIntervalOrig = strValue;
                            m_iDryOutInterval = clsMConvert.iConvert_to_int(strValue);
                            if (clsMConvert.s_bError)
                                m_bSettErrDryOutInterval = true;

                            m_bSettHaveDryOutInterval = true;
                        }
                        break;

                    // Container and unknown element names fall through with no effect.
                    default:
                        break;

                }
            }
            catch
            {
                // Only these two elements get a fallback value after an exception; the rest keep
                // their earlier value.
                switch (strElement)
                {
                    // Set defaults
                    case c_strSeqNum:
                        m_iSequenceNum = 1;
                        break;
                    case c_strSimulator:
                        m_iSimulateMode = 1;
                        break;

                }
            }
        }

        /// <summary>
        /// Writes a readable dump of the parsed command to the caller's writer, in roughly the same
        /// grouping as the XML. Numbers use the en-US format, and the stream is left open.
        /// </summary>
        public void vWrite_to_log_file(StreamWriter sw)
        {
            sw.WriteLine("");
            sw.WriteLine("Command file contents:");
            sw.WriteLine("    Language: " + m_strLanguage);
            sw.WriteLine("    Version: " + m_strVersionNum);
            sw.WriteLine("    SeqNum: " + m_iSequenceNum.ToString(m_nfiUS));
            sw.WriteLine("    MTOModel: " + m_strMTOModel);
            sw.WriteLine("    XfrmrStd: " + m_strXfrmrStd);
            sw.WriteLine("    Action: " + m_strAction);
            sw.WriteLine("    TestType: " + m_strTestType);
            sw.WriteLine("    Simulator: " + m_iSimulateMode.ToString(m_nfiUS));

            sw.WriteLine("  Settings");
            sw.WriteLine("    MaxCurrent: " + m_fMaxCurrent.ToString(m_nfiUS));
            sw.WriteLine("    ResStabLevel: " + m_dStabLevel.ToString(m_nfiUS));
            sw.WriteLine("    ResTimLim: " + m_uiResTimLim.ToString(m_nfiUS));
            sw.WriteLine("    AutoPgmClose: " + m_bAutoPgmClose.ToString());
            sw.WriteLine("    BkB4MkTransSens: " + m_uiBkB4MkTransSens.ToString(m_nfiUS));
            sw.WriteLine("    AutoDataRec: " + m_bAutoDataRec.ToString());
            sw.WriteLine("    HeatRunDuration: " + m_iHeatRunDuration.ToString(m_nfiUS));
            sw.WriteLine("    HeatRunInterval: " + m_iHeatRunInterval.ToString(m_nfiUS));
            sw.WriteLine("    3P Autoyn0: ");
            sw.WriteLine("    Demag: " + m_strDemag);
            sw.WriteLine("    AmbTemp: " + m_strAmbTemp);
            sw.WriteLine("    AmbResistance: " + m_strAmbResistance);
            sw.WriteLine("    AmbResistanceUnits: " + m_strAmbResistanceUnits);
            sw.WriteLine("    Material: " + m_strMaterial);
            sw.WriteLine("    GraphType: " + m_strGraphType);
            sw.WriteLine("    DryOutWinding: " + m_strDryOutWinding);
            sw.WriteLine("    DryOutDuration: " + m_iDryOutDuration.ToString() +" hours");
            sw.WriteLine("    DryOutInterval: " + m_iDryOutInterval.ToString() + " minutes");

            sw.WriteLine("  RecommendedI");
            sw.WriteLine("    PrimaryI: " + m_strRecommendedIH);
            sw.WriteLine("    SecondaryI: " + m_strRecommendedIX);
            sw.WriteLine("    TertiaryI: " + m_strRecommendedIY);

            sw.WriteLine("  PriNomTap: " + m_strPriNomTap);
            sw.WriteLine("  SecNomTap: " + m_strSecNomTap);
            sw.WriteLine("  TertNomTap: " + m_strTertNomTap);
            sw.WriteLine("  TestMode: " + m_strTestMode);

            sw.WriteLine("  Data");
            sw.WriteLine("    VectorGroup: " + m_strVectorGroup);
            sw.WriteLine("    DiagramNum: " + m_strDiagramNum);
            sw.WriteLine("    TestAs: " + m_strTestAs);
            sw.WriteLine("    HWinding: " + m_strHWinding);
            sw.WriteLine("    HWinding: " + m_strHWinding1);
            sw.WriteLine("    HWinding: " + m_strHWinding2);
            sw.WriteLine("    XWinding: " + m_strXWinding);
            sw.WriteLine("    XWinding: " + m_strXWinding1);
            sw.WriteLine("    XWinding: " + m_strXWinding2);
            sw.WriteLine("    YWinding: " + m_strYWinding);
            sw.WriteLine("    YWinding: " + m_strYWinding1);
            sw.WriteLine("    YWinding: " + m_strYWinding2);

            sw.WriteLine("    TapTestSeq: " + m_strTapTestSeq);
            sw.WriteLine("    TapTestDesc: " + m_strTapTestDesc);
            // The side prefix and number are joined again for the log, so an empty side shows as a
            // leading comma.
            sw.WriteLine("    TapSettingNum: " + m_strTapSideSettingNum +
                ","+ m_strTapSettingNum);
            sw.WriteLine("    TapSettingDesc: " + m_strTapSettingDesc);


            // The PrevData heading is written for all three slots; details follow only for slots
            // with a date, and winding values only when V is present.
            for (int i = 0; i < 3; i++)
            {
                sw.WriteLine("  PrevData");
                if (m_strDate[i] != null && m_strDate[i] != "")
                {
                    sw.WriteLine("    Date: " + m_strDate[i]);
                    sw.WriteLine("    RelativeTime: " + m_strRelativeTime[i]);
                    sw.WriteLine("    Current: " + m_strCurrent[i]);

                    sw.WriteLine("    HighWinding");
                    if (m_strVH[i] != null && m_strVH[i] != "")
                    {
                        sw.WriteLine("      V: " + m_strVH[i]);
                        sw.WriteLine("      TR: " + m_strTRH[i]);
                        sw.WriteLine("      Settled: " + m_strSettledH[i]);
                        sw.WriteLine("      BreakB4Make: " + m_strBreakB4MakeH[i]);
                    }

                    sw.WriteLine("    LowWinding");
                    if (m_strVX[i] != null && m_strVX[i] != "")
                    {
                        sw.WriteLine("      V: " + m_strVX[i]);
                        sw.WriteLine("      TR: " + m_strTRX[i]);
                        sw.WriteLine("      Settled: " + m_strSettledX[i]);
                        sw.WriteLine("      BreakB4Make: " + m_strBreakB4MakeX[i]);
                    }
                }
            }
            sw.WriteLine("");

        }
        /// <summary>
        /// Writes the full command as an MTOCommand element. With a null writer it creates the
        /// command file, indented and UTF-8, increments the sequence number and closes the file.
        /// With a caller's writer it skips the document start, the increment and the close. Returns
        /// false and sets m_strErr on any exception.
        /// </summary>
        public bool bWriteCmd(XmlWriter xmlWriter)
        {
            bool b_ret;
            XmlWriter writer;
            string strFilePath;

            strFilePath = m_strPath + "\\" + c_strCommandFile;

            // Set some variables to make life simpler for app
            vSet_model(m_strMTOModel);

            try
            {
                int i;

                // The file is created at the same path that bRead reads.
                if (xmlWriter == null)
                {
                    XmlWriterSettings setting = new XmlWriterSettings();

                    setting.Indent = true;
                    setting.Encoding = System.Text.Encoding.UTF8;
                    writer = XmlWriter.Create(strFilePath, setting);
                    writer.WriteStartDocument(); 
                }
                else
                    writer = xmlWriter;

                writer.WriteStartElement(c_strMTOCommand);
                writer.WriteElementString(c_strLanguage, m_strLanguage);
                writer.WriteElementString(c_strVersion, c_strCurrentVersion);
                // Only a command written to its own file counts as a new one: a command read with
                // SeqNum 7 is written with 8, and bWriteCmdReady then writes 8 as well.
                if (xmlWriter == null)
                    m_iSequenceNum++;
                writer.WriteElementString(c_strSeqNum, m_iSequenceNum.ToString(m_nfiUS));
                writer.WriteElementString(c_strMTOModel, m_strMTOModel);
                writer.WriteElementString(c_strXfrmrStd, m_strXfrmrStd);
                writer.WriteElementString(c_strAction, m_strAction);
                writer.WriteElementString(c_strTestType, m_strTestType);
                writer.WriteElementString(c_strSimulator, m_iSimulateMode.ToString(m_nfiUS));
                writer.WriteStartElement(c_strSettings);
                // A current of 0 always produces Recommended; any other value is written only when
                // a MaxCurrent number was read, so the default 10 alone produces no element.
                if (m_fMaxCurrent == 0)
                    writer.WriteElementString(c_strMaxCurrent, c_strRecommended);
                else if (m_bSettHaveMaxCurrent)
                {
                    if (m_bMaxCurrentRecommended)
                        writer.WriteElementString(c_strMaxCurrent, c_strRecommended );
                    else
                        writer.WriteElementString(c_strMaxCurrent, m_fMaxCurrent.ToString(m_nfiUS));
                }
                if (m_bSettHaveResStabLevel)
                {
                    // LastDigitPct is written only inside this block, so it appears in the file
                    // only when ResStabLevel does.
                    writer.WriteElementString(c_strLastDigitPct, m_bLastDigitPct.ToString());
                    if (m_dStabLevel == -1)
                        writer.WriteElementString(c_strResStabLevel, "");
                    else
                        writer.WriteElementString(c_strResStabLevel, m_dStabLevel.ToString(m_nfiUS));
                }
                if (m_bSettHaveResTimLim)
                {
                    // 0 is written as an empty element, which vSave_data skips on the next read,
                    // so the value does not change.
                    if (m_uiResTimLim == 0)
                        writer.WriteElementString(c_strResTimLim, "");
                    else
                        writer.WriteElementString(c_strResTimLim, m_uiResTimLim.ToString());
                }
                if (m_bSettHaveAutoPgmClose)
                    writer.WriteElementString(c_strAutoPgmClose, m_bAutoPgmClose.ToString());
                if (m_bSettHaveBkB4MkTransSens)
                    writer.WriteElementString(c_strBkB4MkTransSens, m_uiBkB4MkTransSens.ToString(m_nfiUS));
                if (m_bSettHaveAutoDataRec)
                    writer.WriteElementString(c_strAutoDataRec, m_bAutoDataRec.ToString());
                if (m_bSettHaveHeatRunDuration)
                    writer.WriteElementString(c_strHeatRunDuration, m_iHeatRunDuration.ToString(m_nfiUS));
                if (m_bSettHaveHeatRunInterval)
                    writer.WriteElementString(c_strHeatRunInterval, m_iHeatRunInterval.ToString(m_nfiUS));
                if (m_bSettHaveHRAutomatic)
                    writer.WriteElementString(c_strHRAutomatic, m_eHRAutomatic.ToString());
                if (m_bSettHaveDemag)
                    writer.WriteElementString(c_strDemag, m_strDemag);
                // These settings are written on every call, empty or not, with no Have check.
                writer.WriteElementString(c_strAmbTemp, m_strAmbTemp);
                writer.WriteElementString(c_strAmbResistance, m_strAmbResistance);
                writer.WriteElementString(c_strAmbResistanceUnits, m_strAmbResistanceUnits);
                writer.WriteElementString(c_strMaterial, m_strMaterial);
                writer.WriteElementString(c_strGraphType, m_strGraphType);
                writer.WriteElementString(c_strDryOutWinding, m_strDryOutWinding);
                writer.WriteElementString(c_strDryOutDuration, m_iDryOutDuration.ToString());
                writer.WriteElementString(c_strDryOutInterval, m_iDryOutInterval.ToString());

                writer.WriteFullEndElement();

                // The RecommendedI container is always written; with all three currents empty it
                // has an explicit end tag and no children.
                writer.WriteStartElement(c_strRecommendedI);
                if (m_strRecommendedIH != "" || m_strRecommendedIX != "" || m_strRecommendedIY != "")
                {
                    writer.WriteElementString(c_strRecommendedIH, m_strRecommendedIH);
                    writer.WriteElementString(c_strRecommendedIX, m_strRecommendedIX);
                    writer.WriteElementString(c_strRecommendedIY, m_strRecommendedIY);
                }
                writer.WriteFullEndElement();
                writer.WriteElementString(c_strPriNomTap, m_strPriNomTap);
                writer.WriteElementString(c_strSecNomTap, m_strSecNomTap);
                writer.WriteElementString(c_strTertNomTap, m_strTertNomTap);
                writer.WriteElementString(c_strTestMode, m_strTestMode);
                writer.WriteStartElement(c_strData);

                writer.WriteElementString(c_strVectorGroup, m_strVectorGroup);
                writer.WriteElementString(c_strDiagramNum, m_strDiagramNum);
                writer.WriteElementString(c_strTestAs, m_strTestAs);
                // All three H slots are written, and empty ones come out as self-closing elements,
                // which bRead counts so that positions survive a re-read.
                writer.WriteElementString(c_strHWinding, m_strHWinding);
                writer.WriteElementString(c_strHWinding, m_strHWinding1);
                writer.WriteElementString(c_strHWinding, m_strHWinding2);
                // The tertiary flag decides whether the three winding slots go out as XWinding or
                // as YWinding.
                if (!m_bTertiary)
                {
                    writer.WriteElementString(c_strXWinding, m_strXWinding);
                    writer.WriteElementString(c_strXWinding, m_strXWinding1);
                    writer.WriteElementString(c_strXWinding, m_strXWinding2);
                }
                else
                {
                    writer.WriteElementString(c_strYWinding, m_strYWinding);
                    writer.WriteElementString(c_strYWinding, m_strYWinding1);
                    writer.WriteElementString(c_strYWinding, m_strYWinding2);
                }
                // The side letter is put back in front: side H with sequence 1,2,3 is written as
                // H,1,2,3.
                if (m_strTapSideTestSequence == "" || m_strTapTestSeq == "")
                    writer.WriteElementString(c_strTapTestSeq, m_strTapTestSeq);
                else
                writer.WriteElementString(c_strTapTestSeq, m_strTapSideTestSequence +
                        "," + m_strTapTestSeq );
                writer.WriteElementString(c_strTapTestDesc, m_strTapTestDesc);
                // If either the side or the number is empty, an empty TapSettingNum is written.
                if (m_strTapSideSettingNum == "" || m_strTapSettingNum == "")
                    writer.WriteElementString(c_strTapSettingNum, "");
                else
                    writer.WriteElementString(c_strTapSettingNum, m_strTapSideSettingNum +
                        "," + m_strTapSettingNum);
                writer.WriteElementString(c_strTapSettingDesc, m_strTapSettingDesc);
                writer.WriteFullEndElement();

                // Each of the three history slots is written in order. A slot without a date
                // becomes a self-closing PrevData that still takes its index when the file is read
                // again.
                for (i = 0; i < 3; i++)
                {
                    if (m_strDate[i] != null && m_strDate[i] != "")
                    {
                        writer.WriteStartElement(c_strPrevData);
                        writer.WriteElementString(c_strDate, m_strDate[i]);
                        writer.WriteElementString(c_strRelativeTime, m_strRelativeTime[i]);
                        writer.WriteElementString(c_strCurrent, m_strCurrent[i]);
                        // HighWinding data is written only when V is present; otherwise an empty
                        // element appears, which bRead does not treat as an open block.
                        if (m_strVH[i] != null && m_strVH[i] != "")
                        {
                            writer.WriteStartElement(c_strHighWinding);
                            writer.WriteElementString(c_strV, m_strVH[i]);
                            writer.WriteElementString(c_strTR, m_strTRH[i]);
                            writer.WriteElementString(c_strSettled, m_strSettledH[i]);
                            writer.WriteElementString(c_strBreakB4Make, m_strBreakB4MakeH[i]);
                            writer.WriteFullEndElement();
                        }
                        else
                            writer.WriteElementString(c_strHighWinding, "");

                        if (m_strVX[i] != null && m_strVX[i] != "")
                        {
                            writer.WriteStartElement(c_strLowWinding);
                            writer.WriteElementString(c_strV, m_strVX[i]);
                            writer.WriteElementString(c_strTR, m_strTRX[i]);
                            writer.WriteElementString(c_strSettled, m_strSettledX[i]);
                            writer.WriteElementString(c_strBreakB4Make, m_strBreakB4MakeX[i]);
                            writer.WriteFullEndElement();
                        }
                        else
                            writer.WriteElementString(c_strLowWinding, "");

                        writer.WriteFullEndElement();
                    }
                    else
                        writer.WriteElementString(c_strPrevData, "");		// create empty element!
                }
                // ViewData follows the history blocks, and then the root element is closed.
                writer.WriteElementString(c_strViewData, m_strViewData);
                writer.WriteFullEndElement();

                // A writer passed in by the caller stays open for the caller to finish and close.
                if (xmlWriter == null)
                    writer.Close();
                b_ret = true;
            }
            catch (Exception ex)
            {
                b_ret = false;
                // The error text is kept; m_iErr is not changed by this method.
                m_strErr = ex.Message;
            }

            return (b_ret);
        }

        /// <summary>
        /// Overwrites the ready file with the current sequence number as its only line, which
        /// bIsCmdReady reads back. Calling it after bWriteCmd makes the number match the SeqNum
        /// just written.
        /// </summary>
        public bool bWriteCmdReady()
        {
            bool b_ret;

            string strFilePath;
            StreamWriter sw;

            m_strErr = "";

            strFilePath = m_strPath + "\\" + c_strCommandReadyFile;

            try
            {
                // The file is created or truncated before the number is written.
                sw = new StreamWriter(strFilePath);
                sw.WriteLine(m_iSequenceNum.ToString(m_nfiUS));
                sw.Close();
                b_ret = true;
            }
            catch (Exception ex)
            {
                m_strErr = ex.Message;
                b_ret = false;
            }

            return (b_ret);
        }

        /// <summary>
        /// Maps a model string to MTOType and MTOModel: 210 gives MTO_210P; 250 and 210-50 give
        /// MTO_250; mwa in any case gives MODEL_MWA; 330 gives MODEL_MTO_330; 3xx in any case and
        /// 300 give MODEL_MTO_300; any other string gives MODEL_MTO_UNKNOWN. Every case except the
        /// first two uses type MTO_3XX. strModel must not be null.
        /// </summary>
        public void vSet_model(string strModel)
        {

            string strUpper = strModel.ToUpper();

            if (strModel == clsCmdFile.c_strModel210)
            {
                m_eMTOType = eMTOType.MTO_210P;
                m_eMTOModel = eMTOModel.MODEL_MTO_210;
            }
            else if (strModel == clsCmdFile.c_strModel250 ||
                strModel == clsCmdFile.c_strModel210_50)
            {
                m_eMTOType = eMTOType.MTO_250;
                m_eMTOModel = eMTOModel.MODEL_MTO_250;
            }
            else if (strUpper == clsCmdFile.c_strModelMWA)
            {
                m_eMTOModel = eMTOModel.MODEL_MWA;
                m_eMTOType = eMTOType.MTO_3XX;
            }
            else
            {
                m_eMTOType = eMTOType.MTO_3XX;
                if (strModel == clsCmdFile.c_strModel330)
                    m_eMTOModel = eMTOModel.MODEL_MTO_330;
                else if (strUpper == clsCmdFile.c_strModel3xx ||
                    strModel == clsCmdFile.c_strModel300)
                    m_eMTOModel = eMTOModel.MODEL_MTO_300;
                else
                    m_eMTOModel = eMTOModel.MODEL_MTO_UNKNOWN;
            }
        }

        /// <summary>
        /// True only for an exact, case-sensitive match with the MTOCommand root name.
        /// </summary>
        public static bool bIs_doc_element(string strElemName)
        {
            bool b_ret;

            if (strElemName == c_strMTOCommand)
                b_ret = true;
            else
                b_ret = false;

            return b_ret;

        }


		#endregion
	}
}
