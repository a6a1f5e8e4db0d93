/*
 * Keeps the program's settings in public fields seeded from constants, loads them from two XML
 * files (a main configuration file and a demag file), saves them back, and answers lookups over
 * the table sections those files hold. bRead and bRead_demag first rebuild the file path from
 * CmdDataFilePath and then parse each tag in the matching tag array. A missing file is created
 * from the current field values and read back, and a file whose Version differs from
 * m_strProgVersion is deleted, recreated and read again. bWrite and bWrite_demag only overwrite
 * elements that already exist in a file, while the private create methods write a whole file.
 * Repeated sections such as Currents, MinimumResistances and the demag steps are kept as
 * index-aligned ArrayLists of strings, which the lookup methods scan by current value and device
 * type.
 */
using System;
using System.IO;
using System.Xml;
using System.Security;
using System.Collections;
using System.Globalization;      // Used to convert strings from E-Net to double/float.

namespace DorroNix
{
    /// <summary>
    /// Nothing here is static, so each instance reads and writes its own copy of every setting and
    /// list. The one exception is the socket timeout, which parsing also copies into clsLibMain.
    /// The read, write and lookup methods share the same fields and lists without any locking, so a
    /// lookup made during a read sees the lists in whatever state the read has reached.
    /// </summary>
    public class clsConfig
    {
        // Configuration XML Tags.
        public const string c_strVersion = "Version";
        /// <summary>
        /// Each tag constant serves as a case label in the parsers and writers and as an element
        /// name in bCreate_cnf_file, so its text must equal the matching string in
        /// m_strXMLTagsConfig or m_strXMLTagsDemag. Those arrays, not these constants, drive the
        /// read and update loops, so a case label only takes effect when the same text is also
        /// listed in an array.
        /// </summary>
        public const string c_strTCPAddr = "TCPAddr";
        public const string c_strPort = "Port";
        public const string c_strNormalWindow = "NormalWindow";
        public const string c_strCurrentSlopeMin = "CurrentSlopeMin";
        public const string c_strFolderCalibVerif = "FolderCalibVerif";
        public const string c_strFolderCalibVerif50 = "FolderCalibVerif50";
        public const string c_strFolderEEPROMData = "FolderEEPROMData";
        public const string c_strLanguage = "Language";
        public const string c_strRampupStepsI10mA = "RampupStepsI10mA";
        public const string c_strRampupStepsI100mA = "RampupStepsI100mA";
        public const string c_strRampupStepsI1A = "RampupStepsI1A";
        public const string c_strRampupStepsI10A = "RampupStepsI10A";
        public const string c_strRampupCheckStepsI = "RampupCheckStepsI";
        public const string c_strPctTargetI = "PctTargetI";
        public const string c_strPctTargetIDemag = "PctTargetIDemag";
        public const string c_strTimeOutI = "TimeOutI";
        public const string c_strNegSlopeTimeOut = "NegSlopeTimeOut";
        public const string c_strPosVoltMaxLimit = "PosVoltMaxLimit";
        public const string c_strPosVoltMinLimit = "PosVoltMinLimit";
        public const string c_strPosVoltNumOfReads = "PosVoltNumOfReads";
        public const string c_strVICORVolts = "VICORVolts";
        public const string c_strCalibResFile = "CalibResFile";
        public const string c_strCalibResFile50 = "CalibResFile50";
        public const string c_strRampupIMinSlope = "RampupIMinSlope";
        public const string c_strRampupZeroTimeOut = "RampupZeroTimeOut";
        public const string c_strRampupMinSlopTimeOut = "RampupMinSlopTimeOut";
        public const string c_strRisingIWithNegSlopeRetries = "RisingIWithNegSlopeRetries";
        public const string c_strMinVoltDrop = "MinVoltDrop";
        public const string c_strIRisingTooFastMinSlope = "IRisingTooFastMinSlope";
        public const string c_strIRisingTooFastMinSlopeLast = "IRisingTooFastMinSlopeLast";
        public const string c_strBkB4MkTransSens = "BkB4MkTransSens";
        public const string c_strBkB4MkTransSensDisplay = "BkB4MkTransSensDisplay";
        public const string c_strBreakB4MakeBit = "BreakB4MakeBit";
        public const string c_strDemag = "Demag";
        public const string c_strCurrentLevel = "CurrentLevel";
        public const string c_strResStabLevelPct = "ResStabLevelPct";
        public const string c_strResStabLevelLastDig = "ResStabLevelLastDig";
        public const string c_strLastDigitPct = "LastDigitPct";
        public const string c_strResStabLevel = "ResStabLevel";
        public const string c_strResTimLim = "ResTimLim";
        public const string c_strAutoDataRec = "AutoDataRec";
        public const string c_strMaxEnetRespTime = "MaxEnetRespTime";
        public const string c_strEnetTooSlowMsgTime = "EnetTooSlowMsgTime";
        public const string c_strEnetTooSlowMsgCntr = "EnetTooSlowMsgCntr";
        public const string c_strVerifyCalibRampupI = "VerifyCalibRampupI";
        public const string c_strHeatRunDuration = "HeatRunDuration";
        public const string c_strHeatRunInterval = "HeatRunInterval";
        public const string c_strHRAutomatic = "Automatic";
        public const string c_strFactory = "Factory";
        public const string c_strFwVersionLatest = "FwVersionLatest";
        public const string c_strFwVersionReminder = "FwVersionReminder";
        public const string c_strLastMTOConnected = "LastMTOConnected";
        public const string c_strUseIVCmd = "UseIVCmd";
        public const string c_strUseRampupICmd = "UseRampupICmd";
        public const string c_strUnderBitResetTimes = "UnderBitResetTimes";
        public const string c_strMaxCurrent = "MaxCurrent";
        public const string c_strPosVoltMinLimit50 = "PosVoltMinLimit50";
        public const string c_strOscillationCorrection = "OscillationCorrection";
        public const string c_strCurrents = "Currents";
        public const string c_strCurrent = "Current";
        /// <summary>
        /// CCL, TYPE, STEPS and PCT_CNT_CORR are attribute names on each Current child.
        /// vGet_currents reads all four from every child, and strWrite_currents writes them back in
        /// this same order.
        /// </summary>
        public const string c_strAttribCCL = "CCL";
        public const string c_strAttribType = "TYPE";
        public const string c_strAttribSteps = "STEPS";
        public const string c_strPctCntCorr = "PCT_CNT_CORR";
        /// <summary>
        /// Control level tokens found in CCL attributes and in the demag rows.
        /// uGet_current_ctrl_level turns L, ML, MH and H into the bit codes 1, 2, 4 and 8, which
        /// uiGet_rampup_steps and vSet_rampup_steps switch on.
        /// </summary>
        public const string c_strAttribCCL_L = "L";
        public const string c_strAttribCCL_ML = "ML";
        public const string c_strAttribCCL_MH = "MH";
        public const string c_strAttribCCL_H = "H";
        /// <summary>
        /// Device type tokens used inside a TYPE attribute, which can list several separated by ';'
        /// such as "210;3XX". The lookup methods skip any entry whose TYPE text contains "None"
        /// anywhere.
        /// </summary>
        public const string c_strAttribType_None = "None";
        public const string c_strAttribType_210 = "210";
        public const string c_strAttribType_250 = "250";
        public const string c_strAttribType_3XX = "3XX";
        public const string c_strDemagSteps = "DemagSteps";
        public const string c_strPhaseCurrent = "PhaseCurrent";
        public const string c_strUseDischrgSensInDischrg = "UseDischrgSensInDischrg";
        public const string c_strBreakBeforeMakeSensitivities = "BreakBeforeMakeSensitivities";
        public const string c_strBreakB4MakeSensitivity = "BreakB4MakeSensitivity";
        public const string c_strMinPosVolt = "MinPosVolt";
        public const string c_strMinimumResistances = "MinimumResistances";
        public const string c_strMinOhms = "MinOhms";
        public const string c_strAttrI = "I";
        public const string c_strStabilizeReadingsEnable = "StabilizeReadingsEnable";
        public const string c_strStabilizeReadingsStdDevLim = "StabilizeReadingsStdDevLim";
        public const string c_strStabilizeReadingsTime = "StabilizeReadingsTime";
        public const string c_strStabilizeReadingsDrainVoltTooHigh = "StabilizeReadingsDrainVoltTooHigh";
        public const string c_strFWDelayBeforeSetLoopOff = "FWDelayBeforeSetLoopOff";
        public const string c_strFWDelayBeforeResetLoopOff = "FWDelayBeforeResetLoopOff";
        public const string c_strAutoPgmClose = "AutoPgmClose";
        public const string c_strDischargeDelay = "DischargeDelay";
        public const string c_strRampupFormula = "RampupFormula";
        public const string c_strUseRampupFormula = "UseRampupFormula";
        public const string c_strPctRemainingI10A = "PctRemainingI10A";
        public const string c_strPctMaxI10A = "PctMaxI10A";
        public const string c_strPctRemainingI50A = "PctRemainingI50A";
        public const string c_strPctMaxI50A = "PctMaxI50A";
        public const string c_strUseCounts = "UseCounts";
        public const string c_strNumCountsInc = "NumCountsToIncrement";
        public const string c_strRemoteSwitchDelay = "RemoteSwitchDelay";
        public const string c_strRemoteSwitchLoopDelay = "RemoteSwitchLoopDelay";
        public const string c_strTCPAddrTopPanelServer = "TCPAddrTopPanelServer";
        public const string c_strTopPanelServerSetupTime = "TopPanelServerSetupTime";
        public const string c_strSocketTimeout = "SocketTimeout";
        public const string c_strVOXLowerVoltCnt = "VOXLowerVoltCount";
        public const string c_strRawReadingPntsToAvg = "RawReadingPntsToAvg";
        public const string c_strResistancePntsToAvg = "ResistancePntsToAvg";
        public const string c_strPctIToStopRampup = "PctIToStopRampup";
        public const string c_strPrevDevice = "PrevDevice";
        public const string c_strCurrentLevelToStopBB4M = "CurrentLevelToStopBB4M";
        public const string c_strVoltDiffPct = "VoltDiffPct";
        public const string c_strMaxResistance = "MaxResistance";
        public const string c_strForceIndividualCmds = "ForceIndividualCmds";
        public const string c_strResistancePntsToAvgPC = "ResistancePntsToAvgPC";
        public const string c_strDisplayBreakBeforeMakePass = "DisplayBreakBeforeMakePass";
        public const string c_strIPTransmitFirstTimeDelay = "IPTransmitFirstTimeDelay";
        public const string c_strIPTransmitFirstTimeRetries = "IPTransmitFirstTimeRetries";
        public const string c_strStablePercent = "StablePercent";
        public const string c_strStablePct = "StablePct";
        public const string c_strStableLastDigit = "StableLastDigit";
        public const string c_strStableLD = "StableLD";
        public const string c_strHeatRunIntervalMin = "HeatRunIntervalMin";
        public const string c_strHeatRunIntervalMax = "HeatRunIntervalMax";
        public const string c_strHeatRunDurationMin = "HeatRunDurationMin";
        public const string c_strHeatRunDurationMax = "HeatRunDurationMax";
        public const string c_strSkipPerformanceChk = "SkipPerformanceChk";
        public const string c_strDryOutIntervalMin = "DryOutIntervalMin";
        public const string c_strDryOutIntervalMax = "DryOutIntervalMax";
        public const string c_strDryOutDurationMin = "DryOutDurationMin";
        public const string c_strDryOutDurationMax = "DryOutDurationMax";
        public const string c_strSettings = "Settings";
        public const string c_strDryOutDuration = "DryOutDuration";
        public const string c_strDryOutInterval = "DryOutInterval";
        public const string c_strAmbTemp = "AmbTemp";
        public const string c_strAmbResistance = "AmbResistance";
        public const string c_strAmbResistanceUnits = "AmbResistanceUnits";
        public const string c_strMaterial = "Material";
        public const string c_strGraphType = "GraphType";
        public const string c_strDryOutWinding = "DryOutWinding";
        public const string c_strDryOutDataFileType = "DryOutDataFileType";
        public const string c_strDryOutDataFileCSV = "CSV";
        public const string c_strDryOutDataFileXML = "XML";
        /// <summary>
        /// These bounds cover the same values as the fallback lists m_strPctStability (99.5 to 100)
        /// and m_strLastDigitStability (0 to 9) further down.
        /// </summary>
        public const uint c_uiStableReadingTimeLimitMin = 2;
        public const uint c_uiStableReadingTimeLimitMax = 100;
        public const double c_dResStabilityPctMin = 99.5;
        public const double c_dResStabilityPctMax = 100.0;
        public const UInt16 c_uResStabilityLastDigMin = 0;
        public const UInt16 c_uResStabilityLastDigMax = 9;

        // Miscelaneous defaults.
        public const char c_cSeparator = '=';
        /// <summary>
        /// Base names without extension. strMake_config_file_name adds the optional directory and
        /// ".xml", which gives MTOConfig.xml and MTODemag.xml.
        /// </summary>
        private const string c_strDefConfigFileName = "MTOConfig";
        private const string c_strDefDemagFileName = "MTODemag";
        private const string c_strConfigFileExt = ".xml";
        public const string c_strOn = "On";
        public const string c_strOff = "Off";
        /// <summary>
        /// c_strDefDemag below has the same text as c_strHighCenterLeg, so the default demag
        /// setting is one of these display strings. Any comparison against them is an exact,
        /// case-sensitive string match.
        /// </summary>
        public const string c_strHighCenterLeg = "High Side center leg";
        public const string c_strHigh3Phase = "High Side 3 ф";
        public const string c_strLowCenterLeg = "Low Side center leg";
        public const string c_strLow3Phase = "Low Side 3 ф";
        public const string c_strIndividual = "Individual";
        public const string c_str3Phase = "3Phase";
        public const string c_strUserSelectable = "User selectable";
        public const string c_strManualStop = "Manual stop";

        // Configuration defaults.
        public const string c_strDefTCPAddr = "203.0.113.1";
        public const int c_iDefPort = 80;
        public const double c_dDefCurrentSlopeMin = 6.0;
        public const string c_strDefLanguage = "en-US";
        public const string c_strDefFolderCalibVerif = "";
        public const string c_strDefFolderCalibVerif50 = "";
        public const string c_strDefFolderEEPROMData = "";
        public const uint c_uiDefRampupStepsI = 50;
        public const uint c_uiDefRampupStepsI10mA = 10;
        public const uint c_uiDefRampupStepsI100mA = 10;
        public const uint c_uiDefRampupStepsI1A = 30;
        public const uint c_uiDefRampupStepsI10A = 50;
        public const uint c_uiDefRampupCheckStepsI = 1;
        public const uint c_uiDefPctTargetI = 25;
        public const uint c_uiDefPctTargetIDemag = 25;
        public const uint c_uiDefTimeOutI = 10;
        public const uint c_uiDefNegSlopeTimeOut = 2000;
        public const uint c_uiDefPosVoltMaxLimit = 35;
        public const uint c_uiDefPosVoltMinLimit = 25;
        public const uint c_uiPosVoltNumOfReads = 5;
        public const float c_fVICORVolts = 40.0f;
        public const double c_dRampupIMinSlope = 0.0004;
        public const uint c_uiDefRampupZeroTimeOut = 100;
        public const uint c_uiRampupMinSlopTimeOut = 14;
        public const UInt16 c_uDefBreakB4MakeBit = 128;
        public const string c_strDefDemag = "High Side center leg";
        public const string c_strDefCurrentLevel = ".1";
        public const uint c_uiDefBkB4MkTransSens = 20;
        /// <summary>
        /// The string default is what a new file stores in ResStabLevel, while c_dDefStabLevelPct
        /// is the number in use until that tag is parsed. After a first run writes "99.98%", the
        /// next read strips the percent sign and sets m_dStabLevelPct to 99.98.
        /// </summary>
        public const string c_strDefResStabLevelPct = "99.98%";
        public const string c_strDefResStabLevelLastDig = "1";
        public const double c_dDefStabLevelPct = 99.95;
        public const UInt16 c_uDefStabLevelLastDig = 1;
        public const string c_strDefResTimLim = "10 Seconds";
        public const uint c_uiDefResTimLim = 10;
        public const string c_strDefAutoDataRec = "Off";
        public const string c_strMakeBreakOff = "Off";
        public const bool c_bDefVerifyCalibRampupI = true;
        public const double c_dDefMinVoltDrop = -0.05;
        public const int c_iHeatRunDuration = 45;
        public const double c_dHeatRunInterval = 1.0;
        /// <summary>
        /// bCreate_cnf_file writes this fixed text as the Factory element. The parser has no case
        /// for Factory, so reading the file leaves every field unchanged by it.
        /// </summary>
        public const string c_strFactoryEnabled = "MTO_Factory-18351549212688";
        public const UInt16 m_uFwVersionLatestDef = 0;
        public const bool m_bFwVersionReminderDef = true;
        public const float c_fMaxCurrentDefault = 10.0f;
        public const uint c_uiResTimLimInvVal = 0;
        public const double c_dStabLevelInvVal = -1.0;
        public const bool c_bDefAutoDataRec = false;
        public const string c_strResTimeIntervalMin = "ResTimeIntervalMin";
        public const string c_strResTimeIntervalMax = "ResTimeIntervalMax";
        public const string c_strResTimeInterval = "ResTimeInterval";
        public const string c_strResTimeLen = "ResTimeLen";
        public const int c_iIPTransmitFirstTimeDelay = 1000;
        public const int c_iIPTransmitFirstTimeRetries = 10;

        // Tags read from and written to the configuration files.
        private string[] m_strXMLTagsConfig = new string[] { "Version", "TCPAddr", "Port", "NormalWindow", "CurrentSlopeMin", "FolderCalibVerif", "FolderCalibVerif50", "FolderEEPROMData", "Language", "RampupStepsI10mA", "RampupStepsI100mA", "RampupStepsI1A", "RampupStepsI10A", "RampupCheckStepsI", "PctTargetI", "TimeOutI", "NegSlopeTimeOut", "PosVoltMaxLimit", "PosVoltMinLimit", "PosVoltNumOfReads", "VICORVolts", "CalibResFile", "CalibResFile50", "RampupIMinSlope", "RampupZeroTimeOut", "RampupMinSlopTimeOut", "RisingIWithNegSlopeRetries", "BkB4MkTransSens", "BkB4MkTransSensDisplay", "BreakB4MakeBit", "CurrentLevel", "ResStabLevel", "ResTimLim", "AutoDataRec", "MaxEnetRespTime", "EnetTooSlowMsgTime", "EnetTooSlowMsgCntr", "VerifyCalibRampupI", "MinVoltDrop", "IRisingTooFastMinSlope", "IRisingTooFastMinSlopeLast", "HeatRunDuration", "HeatRunInterval", "Automatic", "Factory", "FwVersionLatest", "FwVersionReminder", "LastMTOConnected", "UseIVCmd", "UseRampupICmd", "UnderBitResetTimes", "MaxCurrent", "PosVoltMinLimit50", "OscillationCorrection", "Currents", "UseDischrgSensInDischrg", "BreakBeforeMakeSensitivities", "BreakB4MakeSensitivity", "MinPosVolt", "StabilizeReadingsEnable", "StabilizeReadingsStdDevLim", "StabilizeReadingsTime", "StabilizeReadingsDrainVoltTooHigh", "FWDelayBeforeSetLoopOff", "FWDelayBeforeResetLoopOff", "AutoPgmClose", "MinimumResistances", "DischargeDelay", "RampupFormula", "UseRampupFormula", "PctRemainingI10A", "PctMaxI10A", "PctRemainingI50A", "PctMaxI50A", "UseCounts", "NumCountsToIncrement", "ResTimeIntervalMin", "ResTimeIntervalMax", "ResTimeInterval", "ResTimeLen", "RemoteSwitchDelay", "RemoteSwitchLoopDelay", "TCPAddrTopPanelServer", "TopPanelServerSetupTime", "SocketTimeout", "VOXLowerVoltCount", "RawReadingPntsToAvg", "ResistancePntsToAvg", "PctIToStopRampup", "PrevDevice", "CurrentLevelToStopBB4M", "VoltDiffPct", "MaxResistance", "ForceIndividualCmds", "ResistancePntsToAvgPC", "DisplayBreakBeforeMakePass", "IPTransmitFirstTimeDelay", "IPTransmitFirstTimeRetries", "LastDigitPct", "StablePercent", "StableLastDigit", "HeatRunIntervalMin", "HeatRunIntervalMax", "HeatRunDurationMin", "HeatRunDurationMax", "SkipPerformanceChk", "Settings", "DryOutDataFileType" };
        /// <summary>
        /// The demag file's tags follow the same rule: only the names listed here are read from
        /// that file or updated in it.
        /// </summary>
        private string[] m_strXMLTagsDemag = new string[] { "Version", "DemagSteps", "PctTargetIDemag", "Demag" };

        // PC Interface to MTO Server.
        public string m_strTCPAddr = "203.0.113.1";             // MTO default TCP/IP address.
        public int m_iPort = c_iDefPort;                        // MTO defaule port number.

        // PC to MTO top panel camera server
        public string m_strTCPAddrTopPanelServer = "169.254.1.21";   // MTO defaule top panel camera server IP address.
        /// <summary>
        /// This field is initialised from a constant declared after it. That works because const
        /// values are compile-time constants; ordinary instance field initializers run in textual
        /// order and could not forward-reference each other this way.
        /// </summary>
        public int m_iTopPanelServerSetupTime = c_iTopPanelServerSetupTimeDef;
        public const int c_iTopPanelServerSetupTimeDef = 12;

        // Calculation and communication parameters.
        public double m_dCurrentSlopeMin = c_dDefCurrentSlopeMin;
        public string m_strLanguage = "en-US";                  // en-US/es-MX.
        /// <summary>
        /// m_strVersion holds the Version read from the main file, and m_strProgVersion is the
        /// running program's version, which callers set before reading. Any difference between the
        /// two triggers the delete-and-recreate path in bRead_cnf_file. m_strVersionDemag plays the
        /// same role for the demag file. When both sides are empty strings they compare equal, and
        /// no rewrite happens.
        /// </summary>
        public string m_strVersion = "";
        public string m_strProgVersion = "";
        public string m_strVersionDemag = "";
        /// <summary>
        /// These hold the base names until bRead, bWrite, bRead_demag or bWrite_demag replaces them
        /// with full paths built by strMake_config_file_name.
        /// </summary>
        public string m_strConfigFile = c_strDefConfigFileName;
        public string m_strDemagConfigFile = c_strDefDemagFileName;
        public string m_strFolderCalibVerif = "";
        public string m_strFolderCalibVerif50 = "";
        public string m_strFolderEEPROMData = "";
        public uint m_uiRampupStepsI = c_uiDefRampupStepsI;
        /// <summary>
        /// Rampup step counts for the four current control ranges. uiGet_rampup_steps and
        /// vSet_rampup_steps pick one of these four fields by the code 1, 2, 4 or 8.
        /// </summary>
        public uint m_uiRampupStepsI10mA = c_uiDefRampupStepsI10mA;
        public uint m_uiRampupStepsI100mA = c_uiDefRampupStepsI100mA;
        public uint m_uiRampupStepsI1A = c_uiDefRampupStepsI1A;
        public uint m_uiRampupStepsI10A = c_uiDefRampupStepsI10A;
        public uint m_uiRampupCheckStepsI = c_uiDefRampupCheckStepsI;
        public uint m_uiPctTargetI = c_uiDefPctTargetI;
        public uint m_uiPctTargetIDemag = c_uiDefPctTargetIDemag;
        public uint m_uiTimeOutI = c_uiDefTimeOutI;
        public uint m_uiNegSlopeTimeOut = c_uiDefNegSlopeTimeOut;
        public uint m_uiPosVoltMaxLimit = c_uiDefPosVoltMaxLimit;
        public uint m_uiPosVoltMinLimit = c_uiDefPosVoltMinLimit;
        public uint m_uiPosVoltNumOfReads = c_uiPosVoltNumOfReads;
        public float m_fVICORVolts = c_fVICORVolts;
        public string m_strCalibResFile = "";
        public string m_strCalibResFile50 = "";
        public double m_dRampupIMinSlope = c_dRampupIMinSlope;
        public uint m_uiRampupZeroTimeOut = c_uiDefRampupZeroTimeOut;
        public uint m_uiRampupMinSlopTimeOut = c_uiRampupMinSlopTimeOut;
        public uint m_uiRisingIWithNegSlopeRetries = 3;
        public UInt16 m_uBreakB4MakeBit = c_uDefBreakB4MakeBit;
        public string m_strDemag = c_strDefDemag;
        public string m_strCurrentLevel = c_strDefCurrentLevel;
        public uint m_uiBkB4MkTransSens = c_uiDefBkB4MkTransSens;
        public string m_strBkB4MkTransSensDisplay = "";
        public bool m_bLastDigitPct = true;                  // True for Last Digit % and False for Single Digit %.

        // Shown to user in config file and GUI as either 99.95 or 99.95%.
        public string m_strResStabLevelPct = c_strDefResStabLevelPct;
        public string m_strResStabLevelLastDig = c_strDefResStabLevelLastDig;
        public double m_dStabLevelPct = c_dDefStabLevelPct;
        public UInt16 m_uStabLevelLastDig = c_uDefStabLevelLastDig;
        public uint m_uiResTimLim = c_uiDefResTimLim;
        /// <summary>
        /// Milliseconds copy of m_uiResTimLim. Only the ResTimLim parse case refreshes it, so code
        /// that assigns m_uiResTimLim directly must update this too. Example: 10 seconds gives
        /// 10000.
        /// </summary>
        public uint m_uiResTimLimMSec = (c_uiDefResTimLim * 1000);
        public uint m_uiMaxEnetRespTime = 30;
        public int m_iEnetTooSlowMsgTime = 5;                // Seconds.
        public int m_iEnetTooSlowMsgCntr = 5;
        public bool m_bVerifyCalibRampupI = c_bDefVerifyCalibRampupI;
        public double m_dMinVoltDrop = c_dDefMinVoltDrop;
        public double m_dIRisingTooFast = 1.0;
        public double m_dIRisingTooFastLast = 0.05;
        /// <summary>
        /// Kept private so callers go through HeatRunDuration, whose getter clamps the value. The
        /// file read, write and create code uses this field directly and bypasses that clamp.
        /// </summary>
        private int m_iHeatRunDuration = c_iHeatRunDuration;
        public double m_dHeatRunInterval = ((double)c_iHeatRunDuration);
        private int m_iHeatRunInterval = 15;
        /// <summary>
        /// Bounds applied lazily by the HeatRunInterval and HeatRunDuration getters. The bounds
        /// themselves can be replaced from the file, and a stored value outside the new bounds is
        /// only corrected the next time the getter runs.
        /// </summary>
        public int m_iHeatRunIntervalMin = 1;
        public int m_iHeatRunIntervalMax = 600;
        public int m_iHeatRunDurationMin = 10;
        public int m_iHeatRunDurationMax = 60;

        /// <summary>
        /// Clamps on read and stores the clamped value back into the field, so the first get after
        /// an out-of-range set also changes what later saves write. Example with bounds 1 to 600: a
        /// stored 900 is returned as 600 and 600 is kept; a stored 0 becomes 1. The setter accepts
        /// any value. The lower bound is tested first, so a value below the minimum always gets the
        /// minimum.
        /// </summary>
        public int HeatRunInterval
        {
            get
            {
                if (m_iHeatRunInterval < m_iHeatRunIntervalMin)
                {
                    m_iHeatRunInterval = m_iHeatRunIntervalMin;
                } // if
                else if (m_iHeatRunInterval > m_iHeatRunIntervalMax)
                {
                    m_iHeatRunInterval = m_iHeatRunIntervalMax;
                } // else if
                return m_iHeatRunInterval;
            }
            set { m_iHeatRunInterval = value; }
        }

        /// <summary>
        /// Same clamp-and-store rule as HeatRunInterval, with default bounds 10 to 60. The default
        /// 45 passes unchanged, while a stored 5 is returned and kept as 10, and a stored 90
        /// becomes 60.
        /// </summary>
        public int HeatRunDuration
        {
            get
            {
                if (m_iHeatRunDuration < m_iHeatRunDurationMin)
                {
                    m_iHeatRunDuration = m_iHeatRunDurationMin;
                } // if
                else if (m_iHeatRunDuration > m_iHeatRunDurationMax)
                {
                    m_iHeatRunDuration = m_iHeatRunDurationMax;
                } // else if
                return m_iHeatRunDuration;
            }
            set { m_iHeatRunDuration = value; }
        }

        public int m_iDryOutIntervalMin = 1;
        public int m_iDryOutIntervalMax = 60;
        public int m_iDryOutDurationMin = 1;
        public int m_iDryOutDurationMax = 168;

        /// <summary>
        /// Filled by vGet_settings from the children of the Settings element and written back by
        /// strWrite_settings. They stay empty strings until a file supplies them.
        /// </summary>
        public string m_strAmbTemp = "";
        public string m_strAmbResistance = "";
        public string m_strAmbResistanceUnits = "";
        public string m_strMaterial = "";
        public string m_strGraphType = "";
        public string m_strDryOutWinding = "";
        public int m_iDryOutDuration = 6;
        public int m_iDryOutInterval = 1;
        /// <summary>
        /// The default matches c_strDryOutDataFileXML. The parser stores the DryOutDataFileType
        /// text as given, so any text other than "CSV" or "XML" is kept as well.
        /// </summary>
        public string m_strDryOutDataFileType = "XML";

        /// <summary>
        /// Heat-run modes stored by name in the Automatic tag. The parser recognises only AUTOMATIC
        /// and SEMI_AUTO_1PH, with case-sensitive comparison. Every other text, including NONE,
        /// becomes SEMI_AUTO_3PH.
        /// </summary>
        public enum eHRModes : int
        {
            NONE = -1,
            AUTOMATIC = 0,
            SEMI_AUTO_1PH = 1,
            SEMI_AUTO_3PH = 2
        };

        /// <summary>
        /// Fallback lists returned by bGet_stability_percents and bGet_stability_last_digits when
        /// the file supplied no StablePercent or StableLastDigit entries. These arrays themselves
        /// are returned, not copies, so a caller that edits an element changes these fields for
        /// every later call.
        /// </summary>
        public string[] m_strPctStability = new string[] { "99.5", "99.6", "99.7", "99.8", "99.9", "99.95", "100" };
        public string[] m_strLastDigitStability = new string[] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9" };

        /// <summary>
        /// Left at the enum's zero value, AUTOMATIC, until the Automatic tag is parsed. It is
        /// written back by name, so a read-then-save keeps the mode.
        /// </summary>
        public eHRModes m_eHRAutomatic;
        /// <summary>
        /// Parsed from FwVersionLatest with the hexadecimal converter and written back in
        /// hexadecimal.
        /// </summary>
        public UInt16 m_uFwVersion = m_uFwVersionLatestDef;
        public bool m_bFwVersionReminder = m_bFwVersionReminderDef;
        public string m_strLastMTOConnected = "";
        public bool m_bUseIVCmd = false;                    // Flag to indicate if Set_IV & Set_I commands are used.
        public bool m_bUseRampupICmd = false;             //Flag to indicate if RampupI cmd will be used

        // fw switch cnt limits.
        public UInt16 m_uUnderBitResetTimes = 3;
        /// <summary>
        /// Used instead of m_uiPosVoltMinLimit for MTO_250 by uiGet_pos_volt_min_limit. The parser
        /// reads it through the ushort converter, and the value then widens to uint.
        /// </summary>
        public uint m_uiPosVoltMinLimit50 = 25;

        // Checks done in rampup.
        public string m_strErr = "";

        // Command data save folder.
        private string m_strCmdDataFilePath = "";
        /// <summary>
        /// Directory prefix for both configuration files. Each public read or write call rebuilds
        /// the file path from it, so a change affects the next call. An empty value makes the file
        /// names relative to the process's current directory.
        /// </summary>
        public string CmdDataFilePath
        {
            get { return m_strCmdDataFilePath; }
            set { this.m_strCmdDataFilePath = value; }
        }

        // 250A Max Current
        public float m_fMaxCurrent = c_fMaxCurrentDefault;		// 10A max. default for 210 and 3XX
        /// <summary>
        /// Text form of the maximum current. The MaxCurrent parse case stores the file's text here
        /// as given, and saves write this string instead of reformatting m_fMaxCurrent. So "10.00"
        /// read from a file is written back as "10.00". The initializer formats the default with
        /// the current culture.
        /// </summary>
        public string m_strMaxCurrent = c_fMaxCurrentDefault.ToString(); // String equiv
        public bool m_bOscillationCorrection = true;
        /// <summary>
        /// Five parallel lists with one entry per Current child, in file order: the current value,
        /// control level, TYPE list, step count and percent count correction, all as strings. Every
        /// lookup reads the same index from several of these lists, so they must always be filled
        /// and cleared together, as vGet_currents does.
        /// </summary>
        private ArrayList m_alCurrents = new ArrayList();
        private ArrayList m_alCurrentCntrlLevels = new ArrayList();
        private ArrayList m_alTypeForCurrent = new ArrayList();
        private ArrayList m_alIRampUpSteps = new ArrayList();
        private ArrayList m_alPctCntCorr = new ArrayList();

        /// <summary>
        /// Demag table rows as comma-separated strings of current, level for MTO_250 and level for
        /// other types, plus the comments that come before them inside DemagSteps.
        /// vGet_demag_currents fills them and bGet_demag_current_levels scans them.
        /// </summary>
        private ArrayList m_alDemagPhaseCurrent = new ArrayList();
        private ArrayList m_alDemagComment = new ArrayList();

        public bool m_bUseDischrgSensInDischrg = true;

        // Break before Make.
        private ArrayList m_alBB4MSensivity = new ArrayList();
        public double m_dMinPosVolt = 4.75;

        public bool m_bStabilizeReadingsEnable = true;
        public double m_dStabilizeReadingsStdDevLim = 0.1;
        public uint m_uiStabilizeReadingsTime = 20;
        public float m_fStabilizeReadingsDrainVoltTooHigh = 6.0f;

        // FW Loop info.
        public uint m_uiFWDelayBeforeSetLoopOff = 50;
        public uint m_uiFWDelayBeforeResetLoopOff = 50;

        // Resistance Min/Max tolerance.
        private ArrayList m_alMinResistances = new ArrayList();
        private ArrayList m_alMinOhmsI = new ArrayList();

        public bool m_bAutoPgmClose = true;
        public uint m_uiDischargeDelay = 3000;  //millisec

        // Rampup formula 
        public bool m_bUseRampupFormula = true;
        /// <summary>
        /// Filled by vGet_rampup_formula_params and written by strWrite_rampup_formula_params with
        /// two decimals. So .05 round-trips as "0.05", but a value such as 0.004 would be stored as
        /// "0.00" and read back as zero.
        /// </summary>
        public double m_dPctRemainingI10A = .05;  //%
        public double m_dPctMaxI10A = .01;  //%
        public double m_dPctRemainingI50A = .05;  //%
        public double m_dPctMaxI50A = .01;
        public bool m_bUseCounts = false;
        public UInt16 m_uNumCountsInc = 100;    //count

        // Resistance reading timeout parameters
        public int m_iResTimeIntervalMin = 1;
        public int m_iResTimeIntervalMax = 60;
        public int m_iResTimeInterval = 1;      // Seconds time interval between reads of res timeout.
        public int m_iResTimeLen = 1;           // Seconds of length that each res measurement can take.

        // Remote switch delays for E-Net messages.
        public int m_iRemoteSwitchDelay = 5000;
        public int m_iRemoteSwitchLoopDelay = 75;

        /// <summary>
        /// The parser also copies this into clsLibMain.s_iSocketTimeout. A value assigned here
        /// directly is not copied there.
        /// </summary>
        public int m_iSocketTimeout = 3000;                 // Milli seconds TCP/IP socket timeout value.
        public UInt16 m_uVOXLowerVoltCnt = 500;
        public UInt16 m_uRawReadingPntsToAvg = 6;           // Data points to average for read during rampup or demag.
        public UInt16 m_uResistancePntsToAvg = 6;           // Data points to use in averaging reading during resistance.
        public double m_dPctIToStopRampup = 100.0;
        public string m_strPrevDevice = "";                 // Previously tested device.
        public double m_dCurrentLevelToStopBB4M = .5;       // Break-before-make.
        public double m_dVoltDiffPct = .1;                  // Break-before-make.
        public double m_dMaxResistance = 3000.0;            // Ohms 

        // Special checks for resistance measurements
        public UInt16 m_uResistancePntsToAvgPC = 6;
        public bool m_bDisplayBreakBeforeMakePass = true;

        // Initial firmware update.
        public int m_iIPTransmitFirstTimeDelay = c_iIPTransmitFirstTimeDelay;
        public int m_iIPTransmitFirstTimeRetries = c_iIPTransmitFirstTimeRetries;

        /// <summary>
        /// Stability choices from the StablePercent and StableLastDigit sections. When these lists
        /// are empty, the getters fall back to m_strPctStability and m_strLastDigitStability, and
        /// the writers fall back to built-in markup.
        /// </summary>
        private ArrayList m_alStabilityPercents = new ArrayList();       // Resistance stability measurement % settings.
        private ArrayList m_alStabilityLastDigits = new ArrayList();

        public bool m_bNormalWindow = false;            // True for normal window size and default window position.
        /// <summary>
        /// Chooses what happens when a file's Version differs from the program version. True stamps
        /// the recreated file with m_strProgVersion, so the next comparison matches. False keeps
        /// the old version text and sets the matching rewrite flag instead, so the mismatch is
        /// handled only once per instance.
        /// </summary>
        public bool m_bUpdVersion = true;
        public bool m_bAutoDataRec = c_bDefAutoDataRec;            // True if data collection/transmittal to server is on.
        public bool m_bSkipPerformanceChk = false;      // Perfromance checks skip flag, true skips performance checks.

        public bool m_bForceIndividualCmds = false;     // For debug to force individual commands.

        /// <summary>
        /// Per-instance guards set when a version mismatch has already caused one rewrite with
        /// m_bUpdVersion false. They stop the read methods from recreating their file again during
        /// the recursive reread or any later read. Nothing in this class clears them.
        /// </summary>
        private bool m_bCnfRewritten;
        private bool m_bCnfRewrittenDemag;



        ////**********************************************************************************************/
        ////*  Public Methods.                                                                           */
        ////**********************************************************************************************/

        public string strFind_data_file_path(string strStartPath, bool bInstrument)
        {
            // Works out a folder from strStartPath by string handling alone, without touching the
            // disk. With bInstrument true, the result is the drive prefix of strStartPath (or C:
            // when there is none) followed by a fixed subfolder. With bInstrument false, a fixed
            // folder name inside the path, or a location under Program Files, moves the result
            // under the common application data folder. Otherwise strStartPath is returned
            // unchanged.
            string path;
            int find_sep = 0;

            path = "";
            // If command data is sent to the instrument, does the drive exist?
            if (bInstrument == true)
            {
                // IndexOf must be above zero, so a path that starts with ':' also falls back to
                // C:. Example: "D:\work\run" gives "D:", and the append below adds the fixed
                // subfolder.
                if ((find_sep = strStartPath.IndexOf(':')) > 0)
                {
                    // The location has a drive letter at the start.
                    path = strStartPath.Substring(0, find_sep + 1); // Don't remove the ":".
                } // if
                else
                {
                    // RaldaVo, on the PC, has found the BITA's path to be 
                    // X:\Documents and Settings\Administrator\Application Data, which wouldn't
                    // be an expected location on the instrument, so simply default to C:.
                    path = "C:";
                } // else
                // Appended in both branches, so the instrument result is always a single fixed
                // folder at the root of the chosen drive.
                path += "\\RaldaVo";
            } // if
                // Not sending the command data to the instrument.
            else
            {
                // LastIndexOf finds the last occurrence of the fixed folder name, and a match at
                // index 0 is treated as no match. On a match, the tail of strStartPath from that
                // name onward is moved under the common application data folder. For example,
                // "E:\Apps\<name>\bin" becomes the common data folder plus "\<name>\bin".
                if ((find_sep = strStartPath.LastIndexOf("RaldaVo")) > 0)
                {
                    // Using RaldaVo on the PC.
                    // RaldaVo doesn't set its location to a //mytest files folder.  It stays in its installation folder.
                    // The config file is in the __Common Files folder, which is in a different path on each OS but always
                    // below the Common Application Data folder on each OS.  Do the following to get the common files 
                    // folder.
                    path = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                    path = path + "\\" + strStartPath.Substring(find_sep, (strStartPath.Length - find_sep));
                } // 
                else if (strStartPath.IndexOf(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles)) >= 0)
                {
                    // RaldaVo has not been started yet. Put the config file in the Common App Data folder.
                    path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                } // else
                else
                {
                    // Not using RaldaVo on the PC.
                    path = strStartPath;
                } // else
            } // else
            return (path);
        } // strFind_data_file_path

        /// <summary>
        /// Rebuilds the main file path from CmdDataFilePath before every read, then returns the
        /// parse result. On false, the exception text is in m_strErr.
        /// </summary>
        public bool bRead()
        {
            m_strConfigFile = strMake_config_file_name(c_strDefConfigFileName);
            return (bRead_cnf_file());
        } // bRead


        //**********************************************************
        //*  Parse configuration file.
        //**********************************************************

        private bool bRead_cnf_file()
        {

            // Parses the main file into the fields, creating the file first when it is absent.
            // Tags absent from the file leave their fields as they were, so defaults or earlier
            // values survive. Any exception, such as a malformed file or a list child missing an
            // attribute, is caught here, stored in m_strErr and turned into false. Fields parsed
            // before the failure keep their new values.
            bool b_ret = true;
            XmlDocument doc = null;


            try
            {
                if (File.Exists(m_strConfigFile))
                {
                    doc = new XmlDocument();
                    // With XmlResolver set to null, Load does not fetch external resources such as
                    // a DTD referenced by the file.
                    doc.XmlResolver = null;
                    doc.Load(m_strConfigFile);

                    for (int iTag = 0; iTag < m_strXMLTagsConfig.Length; iTag++)
                    {
                        // The search covers the whole document, not just the root's direct
                        // children. If a listed tag name were reused inside a list section and
                        // came first in document order, that inner element would be the one
                        // parsed.
                        XmlNodeList l_lst = doc.GetElementsByTagName(m_strXMLTagsConfig[iTag]);
                        if (l_lst.Count > 0)
                        {
                            // InnerText joins all descendant text. That is why the list sections
                            // ignore strValue and pass the node list to their own handlers
                            // instead.
                            string strValue = l_lst[0].InnerText;

                            // Find if each tag has been stored.
                            switch (l_lst[0].Name)
                            {
                                case c_strVersion:
                                    m_strVersion = strValue;
                                    break;
                                case c_strTCPAddr:
                                    m_strTCPAddr = strValue;
                                    break;
                                case c_strPort:
                                    m_iPort = clsMConvert.iConvert_to_int(strValue);
                                    break;
                                case c_strNormalWindow:
                                    m_bNormalWindow = clsMConvert.bConvert_to_bool(strValue);
                                    break;
                                case c_strCurrentSlopeMin:
                                    // Decimal settings go through the _US converters, which pairs
                                    // with the en-US number format the writers use. That keeps the
                                    // '.' decimal separator consistent whatever the machine
                                    // culture.
                                    m_dCurrentSlopeMin = clsMConvert.dConvert_to_double_US(strValue);
                                    break;
                                case c_strFolderCalibVerif:
                                    m_strFolderCalibVerif = strValue;
                                    break;
                                case c_strFolderCalibVerif50:
                                    m_strFolderCalibVerif50 = strValue;
                                    break;
                                case c_strFolderEEPROMData:
                                    m_strFolderEEPROMData = strValue;
                                    break;
                                case c_strLanguage:
                                    m_strLanguage = strValue;
                                    break;
                                case c_strRampupStepsI10mA:
                                    m_uiRampupStepsI10mA = clsMConvert.uiConvert_to_uint(strValue);
                                    break;
                                case c_strRampupStepsI100mA:
                                    m_uiRampupStepsI100mA = clsMConvert.uiConvert_to_uint(strValue);
                                    break;
                                case c_strRampupStepsI1A:
                                    m_uiRampupStepsI1A = clsMConvert.uiConvert_to_uint(strValue);
                                    break;
                                case c_strRampupStepsI10A:
                                    m_uiRampupStepsI10A = clsMConvert.uiConvert_to_uint(strValue);
                                    break;
                                case c_strRampupCheckStepsI:
                                    m_uiRampupCheckStepsI = clsMConvert.uiConvert_to_uint(strValue);
                                    break;
                                case c_strPctTargetI:
                                    m_uiPctTargetI = clsMConvert.uiConvert_to_uint(strValue);
                                    break;
                                case c_strTimeOutI:
                                    m_uiTimeOutI = clsMConvert.uiConvert_to_uint(strValue);
                                    break;
                                case c_strNegSlopeTimeOut:
                                    m_uiNegSlopeTimeOut = clsMConvert.uiConvert_to_uint(strValue);
                                    break;
                                case c_strPosVoltMaxLimit:
                                    m_uiPosVoltMaxLimit = clsMConvert.uiConvert_to_uint(strValue);
                                    break;
                                case c_strPosVoltMinLimit:
                                    m_uiPosVoltMinLimit = clsMConvert.uiConvert_to_uint(strValue);
                                    break;
                                case c_strPosVoltNumOfReads:
                                    m_uiPosVoltNumOfReads = clsMConvert.uiConvert_to_uint(strValue);
                                    break;
                                case c_strVICORVolts:
                                    m_fVICORVolts = clsMConvert.fConvert_to_single_US(strValue);
                                    break;
                                case c_strCalibResFile:
                                    m_strCalibResFile = strValue;
                                    break;
                                case c_strCalibResFile50:
                                    m_strCalibResFile50 = strValue;
                                    break;
                                case c_strRampupIMinSlope:
                                    m_dRampupIMinSlope = clsMConvert.dConvert_to_double_US(strValue);
                                    break;
                                case c_strRampupZeroTimeOut:
                                    m_uiRampupZeroTimeOut = clsMConvert.uiConvert_to_uint(strValue);
                                    break;
                                case c_strRampupMinSlopTimeOut:
                                    m_uiRampupMinSlopTimeOut = clsMConvert.uiConvert_to_uint(strValue);
                                    break;
                                case c_strRisingIWithNegSlopeRetries:
                                    m_uiRisingIWithNegSlopeRetries = clsMConvert.uiConvert_to_uint(strValue);
                                    break;
                                case c_strBkB4MkTransSens:
                                    m_uiBkB4MkTransSens = clsMConvert.uiConvert_to_uint(strValue);
                                    break;
                                case c_strBkB4MkTransSensDisplay:
                                    m_strBkB4MkTransSensDisplay = strValue;
                                    break;
                                case c_strBreakB4MakeBit:
                                    // BreakB4MakeBit is stored as hexadecimal, matching the "X"
                                    // format used when writing. A stored "80" gives 128.
                                    m_uBreakB4MakeBit = clsMConvert.uConvert_to_ushort_hex(strValue);
                                    break;
                                case c_strCurrentLevel:
                                    m_strCurrentLevel = strValue;
                                    break;
                                case c_strResStabLevel:
                                    m_strResStabLevelPct = strValue;
                                    try
                                    {
                                        int iPct;
                                        // Cuts the text at the last '%' only when that sign is not
                                        // the first character. Example: "99.98%" yields "99.98"
                                        // and m_dStabLevelPct 99.98, while the original text with
                                        // the sign stays in m_strResStabLevelPct. Text that fails
                                        // to convert falls back to 99.95.
                                        if ((iPct = strValue.LastIndexOf('%')) > 0)
                                            strValue = strValue.Substring(0, iPct);
                                        m_dStabLevelPct = clsMConvert.dConvert_to_double(strValue);
                                    }
                                    catch
                                    {
                                        m_dStabLevelPct = c_dDefStabLevelPct;
                                    } // catch
                                    break;
                                case c_strResStabLevelLastDig:
                                    m_strResStabLevelLastDig = strValue;
                                    try
                                    {
                                        // The digit text stays in m_strResStabLevelLastDig for
                                        // saving, and the number goes into m_uStabLevelLastDig.
                                        m_uStabLevelLastDig = clsMConvert.uConvert_to_ushort(strValue);
                                    }
                                    catch
                                    {
                                        m_dStabLevelPct = c_dDefStabLevelPct;
                                    } // catch
                                    break;
                                case c_strResTimLim:
                                    m_uiResTimLim = clsMConvert.uiConvert_to_uint(strValue);
                                    // Seconds become milliseconds here. In C#'s default unchecked
                                    // arithmetic, a value above 4294967 seconds wraps around
                                    // instead of failing.
                                    m_uiResTimLimMSec = m_uiResTimLim * 1000;
                                    break;
                                case c_strAutoDataRec:
                                    m_bAutoDataRec = clsMConvert.bConvert_to_bool(strValue);
                                    break;
                                case c_strVerifyCalibRampupI:
                                    m_bVerifyCalibRampupI = clsMConvert.bConvert_to_bool(strValue);
                                    break;
                                case c_strMaxEnetRespTime:
                                    m_uiMaxEnetRespTime = clsMConvert.uiConvert_to_uint(strValue);
                                    break;
                                case c_strEnetTooSlowMsgTime:
                                    m_iEnetTooSlowMsgTime = clsMConvert.iConvert_to_int(strValue);
                                    break;
                                case c_strEnetTooSlowMsgCntr:
                                    m_iEnetTooSlowMsgCntr = clsMConvert.iConvert_to_int(strValue);
                                    break;
                                case c_strMinVoltDrop:
                                    m_dMinVoltDrop = clsMConvert.dConvert_to_double_US(strValue);
                                    break;
                                case c_strIRisingTooFastMinSlope:
                                    m_dIRisingTooFast = clsMConvert.dConvert_to_double_US(strValue);
                                    break;
                                case c_strIRisingTooFastMinSlopeLast:
                                    m_dIRisingTooFastLast = clsMConvert.dConvert_to_double_US(strValue);
                                    break;
                                case c_strHeatRunDuration:
                                    m_iHeatRunDuration = clsMConvert.iConvert_to_int(strValue);
                                    break;
                                case c_strHeatRunInterval:
                                    // A decimal point selects double parsing with truncation
                                    // toward zero, so "2.9" stores 2 and "-1.5" stores -1. Text
                                    // without a decimal point is parsed as an int. Neither path
                                    // clamps; the HeatRunInterval getter does that later.
                                    if (strValue.IndexOf('.') >= 0)
                                    {
                                        double dInterval = clsMConvert.dConvert_to_double_US(strValue);
                                        m_iHeatRunInterval = ((int)dInterval);
                                    } // if
                                    else
                                    {
                                        m_iHeatRunInterval = clsMConvert.iConvert_to_int(strValue);
                                        m_dHeatRunInterval = m_iHeatRunDuration;
                                    } // else
                                    break;
                                case c_strHRAutomatic:
                                    // Compared with the enum names as ToString produces them. The
                                    // file must hold exactly "AUTOMATIC" or "SEMI_AUTO_1PH" for
                                    // those modes, and anything else falls to the last branch.
                                    if (strValue == eHRModes.AUTOMATIC.ToString())
                                    {
                                        m_eHRAutomatic = eHRModes.AUTOMATIC;
                                    } // if
                                    else if (strValue == eHRModes.SEMI_AUTO_1PH.ToString())
                                    {
                                        m_eHRAutomatic = eHRModes.SEMI_AUTO_1PH;
                                    } // if
                                    else
                                    {
                                        m_eHRAutomatic = eHRModes.SEMI_AUTO_3PH;
                                    } // else
                                    break;
                                case c_strFwVersionLatest:
                                    // FwVersionLatest goes through the hexadecimal converter, the
                                    // same family used for BreakB4MakeBit.
                                    m_uFwVersion = clsMConvert.uConvert_to_ushort_hex(strValue);
                                    break;
                                case c_strFwVersionReminder:
                                    m_bFwVersionReminder = clsMConvert.bConvert_to_bool(strValue);
                                    break;
                                case c_strLastMTOConnected:
                                    m_strLastMTOConnected = strValue;
                                    break;
                                case c_strUseIVCmd:
                                    m_bUseIVCmd = clsMConvert.bConvert_to_bool(strValue);
                                    break;
                                case c_strUseRampupICmd:
									m_bUseRampupICmd = clsMConvert.bConvert_to_bool(strValue);
                                    break;
                                case c_strUnderBitResetTimes:
                                    m_uUnderBitResetTimes = clsMConvert.uConvert_to_ushort(strValue);
                                    break;
                                case c_strMaxCurrent:
									m_fMaxCurrent = clsMConvert.fConvert_to_single_US(strValue);
									m_strMaxCurrent = strValue;
                                    break;
                                case c_strPosVoltMinLimit50:
                                    m_uiPosVoltMinLimit50 = clsMConvert.uConvert_to_ushort(strValue);
                                    break;
                                case c_strOscillationCorrection:
                                    m_bOscillationCorrection = clsMConvert.bConvert_to_bool(strValue);
                                    break;
                                case c_strCurrents:
                                    // Each list section passes the whole node list. The handler
                                    // uses only the first element and rebuilds its lists from
                                    // scratch.
                                    vGet_currents(l_lst);
                                    break;
                                case c_strUseDischrgSensInDischrg:
                                    m_bUseDischrgSensInDischrg = clsMConvert.bConvert_to_bool(strValue);
                                    break;
                                case c_strBreakBeforeMakeSensitivities:
                                    vGet_break_before_make_sensitivity(l_lst);
                                    break;
                                case c_strMinPosVolt:
                                    m_dMinPosVolt = clsMConvert.dConvert_to_double_US(strValue);
                                    break;
                                case c_strStabilizeReadingsEnable:
                                    m_bStabilizeReadingsEnable = clsMConvert.bConvert_to_bool(strValue);
                                    break;
                                case c_strStabilizeReadingsStdDevLim:
                                    m_dStabilizeReadingsStdDevLim = clsMConvert.dConvert_to_double_US(strValue);
                                    break;
                                case c_strStabilizeReadingsTime:
                                    m_uiStabilizeReadingsTime = clsMConvert.uiConvert_to_uint(strValue);
                                    break;
                                case c_strStabilizeReadingsDrainVoltTooHigh:
                                    m_fStabilizeReadingsDrainVoltTooHigh = clsMConvert.fConvert_to_single_US(strValue);
                                    break;
                                case c_strFWDelayBeforeSetLoopOff:
                                    m_uiFWDelayBeforeSetLoopOff = clsMConvert.uiConvert_to_uint(strValue);
                                    break;
                                case c_strFWDelayBeforeResetLoopOff:
                                    m_uiFWDelayBeforeResetLoopOff = clsMConvert.uiConvert_to_uint(strValue);
                                    break;
                                case c_strAutoPgmClose:
                                    m_bAutoPgmClose = clsMConvert.bConvert_to_bool(strValue);
                                    break;
                                case c_strMinimumResistances:
                                    vGet_min_resistances(l_lst);
                                    break;
                                case c_strDischargeDelay:
                                    m_uiDischargeDelay = clsMConvert.uiConvert_to_uint(strValue);
                                    break;
                                case c_strRampupFormula:
                                    vGet_rampup_formula_params(l_lst);
                                    break;
                                case c_strResTimeIntervalMin:
                                    m_iResTimeIntervalMin = clsMConvert.iConvert_to_int(strValue);
                                    break;
                                case c_strResTimeIntervalMax:
                                    m_iResTimeIntervalMax = clsMConvert.iConvert_to_int(strValue);
                                    break;
                                case c_strResTimeInterval:
                                    m_iResTimeInterval = clsMConvert.iConvert_to_int(strValue);
                                    break;
                                case c_strResTimeLen:
                                    m_iResTimeLen = clsMConvert.iConvert_to_int(strValue);
                                    break;
                                case c_strRemoteSwitchDelay:
                                    m_iRemoteSwitchDelay = clsMConvert.iConvert_to_int(strValue);
                                    break;
                                case c_strRemoteSwitchLoopDelay:
                                    m_iRemoteSwitchLoopDelay = clsMConvert.iConvert_to_int(strValue);
                                    break;
                                case c_strTCPAddrTopPanelServer:
                                    m_strTCPAddrTopPanelServer = strValue;
                                    break;
                                case c_strTopPanelServerSetupTime:
                                    m_iTopPanelServerSetupTime = clsMConvert.iConvert_to_int(strValue);
                                    break;
                                case c_strSocketTimeout:
                                    m_iSocketTimeout = clsMConvert.iConvert_to_int(strValue);
                                    // The copy into the static clsLibMain.s_iSocketTimeout makes
                                    // the value read here reach code outside this instance.
                                    clsLibMain.s_iSocketTimeout = m_iSocketTimeout;
                                    break;
                                case c_strVOXLowerVoltCnt:
                                    m_uVOXLowerVoltCnt = clsMConvert.uConvert_to_ushort(strValue);
                                    break;
                                case c_strRawReadingPntsToAvg:
                                    m_uRawReadingPntsToAvg = clsMConvert.uConvert_to_ushort(strValue);
                                    break;
                                case c_strResistancePntsToAvg:
                                    m_uResistancePntsToAvg = clsMConvert.uConvert_to_ushort(strValue);
                                    break;
                                case c_strPctIToStopRampup:
                                    m_dPctIToStopRampup = clsMConvert.dConvert_to_double_US(strValue);
                                    break;
                                case c_strPrevDevice:
                                    m_strPrevDevice = strValue;
                                    break;
                                case c_strCurrentLevelToStopBB4M:
                                    m_dCurrentLevelToStopBB4M = clsMConvert.dConvert_to_double_US(strValue);
                                    break;
                                case c_strVoltDiffPct:
                                    m_dVoltDiffPct = clsMConvert.dConvert_to_double_US(strValue);
                                    break;
                                case c_strMaxResistance:
                                    m_dMaxResistance = clsMConvert.dConvert_to_double_US(strValue);
                                    break;
                                case c_strForceIndividualCmds:
                                    m_bForceIndividualCmds = clsMConvert.bConvert_to_bool(strValue);
                                    break;
                                case c_strResistancePntsToAvgPC:
                                    m_uResistancePntsToAvgPC = clsMConvert.uConvert_to_ushort(strValue);
                                    break;
                                case c_strDisplayBreakBeforeMakePass:
                                    m_bDisplayBreakBeforeMakePass = clsMConvert.bConvert_to_bool(strValue);
                                    break;
                                case c_strIPTransmitFirstTimeDelay:
                                    m_iIPTransmitFirstTimeDelay = clsMConvert.iConvert_to_int(strValue);
                                    break;
                                case c_strIPTransmitFirstTimeRetries:
                                    m_iIPTransmitFirstTimeRetries = clsMConvert.iConvert_to_int(strValue);
                                    break;
                                case c_strLastDigitPct:
                                    m_bLastDigitPct = clsMConvert.bConvert_to_bool(strValue);
                                    break;
                                case c_strStablePercent:
                                    vGet_stability_percents(l_lst);
                                    break;
                                case c_strStableLastDigit:
                                    vGet_stability_last_digits(l_lst);
                                    break;
                                case c_strHeatRunIntervalMin:
                                    m_iHeatRunIntervalMin = clsMConvert.iConvert_to_int(strValue);
                                    break;
                                case c_strHeatRunIntervalMax:
                                    m_iHeatRunIntervalMax = clsMConvert.iConvert_to_int(strValue);
                                    break;
                                case c_strHeatRunDurationMin:
                                    m_iHeatRunDurationMin = clsMConvert.iConvert_to_int(strValue);
                                    break;
                                case c_strHeatRunDurationMax:
                                    m_iHeatRunDurationMax = clsMConvert.iConvert_to_int(strValue);
                                    break;
                                case c_strSkipPerformanceChk:
                                    m_bSkipPerformanceChk = clsMConvert.bConvert_to_bool(strValue);
                                    break;
                                case c_strDryOutIntervalMin:
                                    m_iDryOutIntervalMin = clsMConvert.iConvert_to_int(strValue);
                                    break;
                                case c_strDryOutIntervalMax:
                                    m_iDryOutIntervalMax = clsMConvert.iConvert_to_int(strValue);
                                    break;
                                case c_strDryOutDurationMin:
                                    m_iDryOutDurationMin = clsMConvert.iConvert_to_int(strValue);
                                    break;
                                case c_strDryOutDurationMax:
                                    m_iDryOutDurationMax = clsMConvert.iConvert_to_int(strValue);
                                    break;
                                case c_strSettings:
                                    vGet_settings(l_lst);
                                    break;
                                case c_strDryOutDataFileType:
                                    m_strDryOutDataFileType = strValue;
                                    break;
                            } // switch
                        } // if
                    } // for

                    // The version check runs after every tag is parsed, so the recreated file
                    // carries the values just read, plus defaults for tags the old file lacked.
                    // The file is deleted, written by bCreate_cnf_file and parsed again. The
                    // recursion ends because either the versions now match (m_bUpdVersion true) or
                    // m_bCnfRewritten is set (false).
                    if (m_strProgVersion != m_strVersion && !m_bCnfRewritten)
                    {
                        File.Delete(m_strConfigFile);
                        if (m_bUpdVersion)
                        {
                            m_strVersion = m_strProgVersion;
                        } // if
                        else
                        {
                            m_bCnfRewritten = true;
                        }
                        this.bCreate_cnf_file();
                        this.bRead_cnf_file();
                    }
                } // if
                else
                {
                    // A missing file is written from the current fields and then parsed. It is
                    // stamped with the program version when m_bUpdVersion is true; otherwise it
                    // keeps m_strVersion as it stands.
                    if (m_bUpdVersion)
                    {
                        m_strVersion = m_strProgVersion;
                    } // if
                    // A file that can't be created is not read again, which would repeat forever.
                    b_ret = bCreate_cnf_file() && bRead_cnf_file();
                }
            }
            catch (Exception e)
            {
                m_strErr = e.Message;
                b_ret = false;
            } // catch

            return (b_ret);
        } // bRead_cnf_file

        /// <summary>
        /// Rebuilds the five parallel current lists from the children of the first Currents
        /// element, in document order. Every child must carry CCL, TYPE, STEPS and PCT_CNT_CORR. A
        /// missing attribute makes GetNamedItem return null and the following InnerText throw, and
        /// a comment child throws too because its Attributes is null. The exception reaches
        /// bRead_cnf_file after the lists were cleared and possibly part-filled, which can leave
        /// them of unequal length.
        /// </summary>
        private void vGet_currents(XmlNodeList elemList)
        {
            // Add current info to ArrayLists.
            m_alCurrents.Clear();
            m_alCurrentCntrlLevels.Clear();
            m_alTypeForCurrent.Clear();
            m_alIRampUpSteps.Clear();
            m_alPctCntCorr.Clear();

            int i;
            System.Xml.XmlNode node = elemList.Item(0);
            System.Xml.XmlNode childNode = node.FirstChild;

            for (i = 0; i < node.ChildNodes.Count; i++)
            {
                // The element text is the current value, for example "0.01". The four attribute
                // values for the same index follow.
                m_alCurrents.Add(node.ChildNodes[i].InnerText);
                System.Xml.XmlNode x;
                System.Xml.XmlAttributeCollection xmlAttribCollection = node.ChildNodes[i].Attributes;
                x = xmlAttribCollection.GetNamedItem(c_strAttribCCL);
                m_alCurrentCntrlLevels.Add(x.InnerText);
                x = xmlAttribCollection.GetNamedItem(c_strAttribType);
                m_alTypeForCurrent.Add(x.InnerText);
                x = xmlAttribCollection.GetNamedItem(c_strAttribSteps);
                m_alIRampUpSteps.Add(x.InnerText);
                x = xmlAttribCollection.GetNamedItem(c_strPctCntCorr);
                m_alPctCntCorr.Add(x.InnerText);
            } // for
        } // vGet_currents

        private void vGet_min_resistances(XmlNodeList elemList)
        {
            // Add minimum resistance info to ArrayLists.
            m_alMinResistances.Clear();
            m_alMinOhmsI.Clear();

            int i;
            System.Xml.XmlNode node = elemList.Item(0);
            System.Xml.XmlNode childNode = node.FirstChild;

            for (i = 0; i < node.ChildNodes.Count; i++)
            {
                m_alMinResistances.Add(node.ChildNodes[i].InnerText);
                System.Xml.XmlNode x;
                System.Xml.XmlAttributeCollection xmlAttribCollection = node.ChildNodes[i].Attributes;
                // The literal "I" is the same text as c_strAttrI, which strWrite_min_resistances
                // uses when writing.
                x = xmlAttribCollection.GetNamedItem("I");
                m_alMinOhmsI.Add(x.InnerText);
            } // for
        } // vGet_min_resistances

        /// <summary>
        /// Stores the text of each child of the first BreakBeforeMakeSensitivities element, in
        /// order. Child names are not checked, so any element or comment inside the section is also
        /// taken as a sensitivity.
        /// </summary>
        private void vGet_break_before_make_sensitivity(XmlNodeList elemList)
        {
            int i = 0;
            m_alBB4MSensivity.Clear();

            System.Xml.XmlNode node = elemList.Item(0);
            System.Xml.XmlNode childNode = node.FirstChild;

            i = 0;
            while (i < node.ChildNodes.Count)
            {
                string s = node.ChildNodes[i].InnerText;

                // Save values.
                m_alBB4MSensivity.Add(s);

                i++;
            } // while
        } // vGet_break_before_make_sensitivity

        /// <summary>
        /// Sets only the fields whose child names it recognises and ignores any other child.
        /// Nothing is cleared first, so children absent from the file leave their fields at the
        /// current values.
        /// </summary>
        private void vGet_rampup_formula_params(XmlNodeList elemList)
        {
            int i = 0;
            System.Xml.XmlNode node = elemList.Item(0);
            System.Xml.XmlNode childNode = node.FirstChild;

            i = 0;
            while (i < node.ChildNodes.Count)
            {
                switch (node.ChildNodes[i].Name)
                {
                    case c_strUseRampupFormula:
                        m_bUseRampupFormula = clsMConvert.bConvert_to_bool(node.ChildNodes[i].InnerText);
                        break;
                    case c_strPctRemainingI10A:
                        m_dPctRemainingI10A = clsMConvert.dConvert_to_double_US(node.ChildNodes[i].InnerText);
                        break;
                    case c_strPctMaxI10A:
                        m_dPctMaxI10A = clsMConvert.dConvert_to_double_US(node.ChildNodes[i].InnerText);
                        break;
                    case c_strPctRemainingI50A:
                        m_dPctRemainingI50A = clsMConvert.dConvert_to_double_US(node.ChildNodes[i].InnerText);
                        break;
                    case c_strPctMaxI50A:
                        m_dPctMaxI50A = clsMConvert.dConvert_to_double_US(node.ChildNodes[i].InnerText);
                        break;
                    case c_strUseCounts:
                        m_bUseCounts = clsMConvert.bConvert_to_bool(node.ChildNodes[i].InnerText);
                        break;
                    case c_strNumCountsInc:
                        m_uNumCountsInc = clsMConvert.uConvert_to_ushort(node.ChildNodes[i].InnerText);
                        break;
                } // switch
                i++;
            } // while
        } // vGet_rampup_formula_params

        //**********************************************************
        //*  Create configuration file.
        //**********************************************************

        public bool bWrite()
        {
            // Rebuilds the path like bRead, then updates the existing file. It does not create a
            // missing file: Load throws, and false is returned with m_strErr set.
            m_strConfigFile = strMake_config_file_name(c_strDefConfigFileName);
            return (bWrite_cnf_file());
        } // bWrite

        private bool bWrite_cnf_file()
        {
            // Loads the existing main file, replaces the content of the first element of each
            // listed tag with the current field value, and saves the document to the same path.
            // Elements absent from the file are not added, and elements with unlisted names keep
            // their old text. A file made by bCreate_cnf_file, which bRead produces when none
            // exists, therefore gets every listed setting updated.
            bool b_ret;
            XmlDocument doc = null;
            NumberFormatInfo nfi = null;

            try
            {

                // en-US NumberFormatInfo fixes '.' as the decimal separator and ',' as the group
                // separator for every N-format value below, independent of the machine culture.
                nfi = new CultureInfo(c_strDefLanguage).NumberFormat;
                doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(m_strConfigFile);
                doc.PreserveWhitespace = true;
                // Mirrors the parser by updating only the first element found for each listed tag.
                for (int iTag = 0; iTag < m_strXMLTagsConfig.Length; iTag++)
                {
                    XmlNodeList l_lst = doc.GetElementsByTagName(m_strXMLTagsConfig[iTag]);
                    if (l_lst.Count > 0)
                    {
                        if (l_lst.Count > 0)
                        {
                            // find if each tag has been stored.
                            switch (l_lst[0].Name)
                            {
                                case c_strVersion:
                                    // Plain values use InnerText, which escapes characters such as
                                    // & and < automatically. The later cases use InnerXml, where
                                    // the value is parsed as markup.
                                    l_lst[0].InnerText = m_strVersion;
                                    break;
                                case c_strTCPAddr:
                                    l_lst[0].InnerText = m_strTCPAddr;
                                    break;
                                case c_strPort:
                                    l_lst[0].InnerText = m_iPort.ToString();
                                    break;
                                case c_strNormalWindow:
                                    // Booleans are written as "True" or "False" by bool.ToString.
                                    l_lst[0].InnerText = m_bNormalWindow.ToString();
                                    break;
                                case c_strCurrentSlopeMin:
                                    // Example: the default 6.0 is saved as "6.00".
                                    l_lst[0].InnerText = m_dCurrentSlopeMin.ToString("N2", nfi);
                                    break;
                                case c_strFolderCalibVerif:
                                    l_lst[0].InnerText = m_strFolderCalibVerif;
                                    break;
                                case c_strFolderCalibVerif50:
                                    l_lst[0].InnerText = m_strFolderCalibVerif50;
                                    break;
                                case c_strFolderEEPROMData:
                                    l_lst[0].InnerText = m_strFolderEEPROMData;
                                    break;
                                case c_strLanguage:
                                    l_lst[0].InnerText = m_strLanguage;
                                    break;
                                case c_strRampupCheckStepsI:
                                    l_lst[0].InnerText = m_uiRampupCheckStepsI.ToString();
                                    break;
                                case c_strRampupStepsI10mA:
                                    l_lst[0].InnerText = m_uiRampupStepsI10mA.ToString();
                                    break;
                                case c_strRampupStepsI100mA:
                                    l_lst[0].InnerText = m_uiRampupStepsI100mA.ToString();
                                    break;
                                case c_strRampupStepsI1A:
                                    l_lst[0].InnerText = m_uiRampupStepsI1A.ToString();
                                    break;
                                case c_strRampupStepsI10A:
                                    l_lst[0].InnerText = m_uiRampupStepsI10A.ToString();
                                    break;
                                case c_strPctTargetI:
                                    l_lst[0].InnerText = m_uiPctTargetI.ToString();
                                    break;
                                case c_strTimeOutI:
                                    l_lst[0].InnerText = m_uiTimeOutI.ToString();
                                    break;
                                case c_strNegSlopeTimeOut:
                                    l_lst[0].InnerText = m_uiNegSlopeTimeOut.ToString();
                                    break;
                                case c_strPosVoltMaxLimit:
                                    l_lst[0].InnerText = m_uiPosVoltMaxLimit.ToString();
                                    break;
                                case c_strPosVoltMinLimit:
                                    l_lst[0].InnerText = m_uiPosVoltMinLimit.ToString();
                                    break;
                                case c_strPosVoltNumOfReads:
                                    l_lst[0].InnerText = m_uiPosVoltNumOfReads.ToString();
                                    break;
                                case c_strVICORVolts:
                                    l_lst[0].InnerText = m_fVICORVolts.ToString("N2", nfi);
                                    break;
                                case c_strCalibResFile:
                                    l_lst[0].InnerText = m_strCalibResFile;
                                    break;
                                case c_strCalibResFile50:
                                    l_lst[0].InnerText = m_strCalibResFile50;
                                    break;
                                case c_strRampupIMinSlope:
                                    // N7 keeps small slopes visible: 0.0004 is saved as
                                    // "0.0004000", where N2 would give "0.00".
                                    l_lst[0].InnerText = m_dRampupIMinSlope.ToString("N7", nfi);
                                    break;
                                case c_strRampupZeroTimeOut:
                                    l_lst[0].InnerText = m_uiRampupZeroTimeOut.ToString();
                                    break;
                                case c_strRampupMinSlopTimeOut:
                                    l_lst[0].InnerText = m_uiRampupMinSlopTimeOut.ToString();
                                    break;
                                case c_strRisingIWithNegSlopeRetries:
                                    l_lst[0].InnerText = m_uiRisingIWithNegSlopeRetries.ToString();
                                    break;
                                case c_strBkB4MkTransSens:
                                    l_lst[0].InnerText = m_uiBkB4MkTransSens.ToString();
                                    break;
                                case c_strBkB4MkTransSensDisplay:
                                    l_lst[0].InnerText = m_strBkB4MkTransSensDisplay;
                                    break;
                                case c_strBreakB4MakeBit:
                                    // Written as uppercase hexadecimal without a prefix, so the
                                    // default 128 is stored as "80", the form the hex parser
                                    // reads.
                                    l_lst[0].InnerText = m_uBreakB4MakeBit.ToString("X");
                                    break;
                                case c_strCurrentLevel:
                                    l_lst[0].InnerText = m_strCurrentLevel;
                                    break;
                                case c_strResStabLevel:
                                    l_lst[0].InnerText = m_strResStabLevelPct;
                                    break;
                                case c_strResStabLevelLastDig:
                                    l_lst[0].InnerText = m_strResStabLevelLastDig;
                                    break;
                                case c_strResTimLim:
                                    l_lst[0].InnerText = m_uiResTimLim.ToString();
                                    break;
                                case c_strAutoDataRec:
                                    l_lst[0].InnerText = m_bAutoDataRec.ToString();
                                    break;
                                case c_strVerifyCalibRampupI:
                                    l_lst[0].InnerText = m_bVerifyCalibRampupI.ToString();
                                    break;
                                case c_strMaxEnetRespTime:
                                    l_lst[0].InnerText = m_uiMaxEnetRespTime.ToString();
                                    break;
                                case c_strEnetTooSlowMsgTime:
                                    l_lst[0].InnerText = m_iEnetTooSlowMsgTime.ToString();
                                    break;
                                case c_strEnetTooSlowMsgCntr:
                                    l_lst[0].InnerText = m_iEnetTooSlowMsgCntr.ToString();
                                    break;
                                case c_strMinVoltDrop:
                                    // With N4, the default -0.05 is saved as "-0.0500".
                                    l_lst[0].InnerText = m_dMinVoltDrop.ToString("N4", nfi);
                                    break;
                                case c_strIRisingTooFastMinSlope:
                                    l_lst[0].InnerText = m_dIRisingTooFast.ToString("N4", nfi);
                                    break;
                                case c_strIRisingTooFastMinSlopeLast:
                                    l_lst[0].InnerText = m_dIRisingTooFastLast.ToString("N4", nfi);
                                    break;
                                case c_strHeatRunDuration:
                                    // The heat-run values are written from the raw private fields,
                                    // not the clamping properties. A value set out of range is
                                    // saved as given unless a property getter has clamped it
                                    // first.
                                    l_lst[0].InnerText = m_iHeatRunDuration.ToString();
                                    break;
                                case c_strHeatRunInterval:
                                    l_lst[0].InnerText = m_iHeatRunInterval.ToString();
                                    break;
                                case c_strHRAutomatic:
                                    // ToString on the enum writes its name, which is the form the
                                    // parser compares against.
                                    l_lst[0].InnerText = m_eHRAutomatic.ToString();
                                    break;
                                case c_strFwVersionLatest:
                                    // Stored with a "0x" prefix and uppercase hex digits; for
                                    // example, 418 becomes "0x1A2".
                                    l_lst[0].InnerText = "0x" + m_uFwVersion.ToString("X");
                                    break;
                                case c_strFwVersionReminder:
                                    l_lst[0].InnerText = m_bFwVersionReminder.ToString();
                                    break;
                                case c_strLastMTOConnected:
                                    l_lst[0].InnerText = m_strLastMTOConnected;
                                    break;
                                case c_strUseIVCmd:
                                    l_lst[0].InnerText = m_bUseIVCmd.ToString();
                                    break;
                                case c_strUseRampupICmd:
                                    l_lst[0].InnerText = m_bUseRampupICmd.ToString();
                                    break;
                                case c_strUnderBitResetTimes:
                                    l_lst[0].InnerText = m_uUnderBitResetTimes.ToString();
                                    break;
                                case c_strMaxCurrent:
                                    l_lst[0].InnerText = m_strMaxCurrent;
                                    break;
                                case c_strPosVoltMinLimit50:
                                    l_lst[0].InnerText = m_uiPosVoltMinLimit50.ToString();
                                    break;
                                case c_strOscillationCorrection:
                                    l_lst[0].InnerText = m_bOscillationCorrection.ToString();
                                    break;
                                case c_strCurrents:
                                    // InnerXml parses the generated string into child Current
                                    // elements, replacing the old children. The string comes from
                                    // the lists, or from the built-in default set when the lists
                                    // are empty.
                                    l_lst[0].InnerXml = strWrite_currents();
                                    break;
                                case c_strUseDischrgSensInDischrg:
                                    l_lst[0].InnerXml = m_bUseDischrgSensInDischrg.ToString();
                                    break;
                                case c_strBreakBeforeMakeSensitivities:
                                    l_lst[0].InnerXml = strWrite_break_before_make_sensitivities();
                                    break;
                                case c_strMinPosVolt:
                                    l_lst[0].InnerXml = m_dMinPosVolt.ToString("N2", nfi);
                                    break;
                                case c_strStabilizeReadingsEnable:
                                    l_lst[0].InnerXml = m_bStabilizeReadingsEnable.ToString();
                                    break;
                                case c_strStabilizeReadingsStdDevLim:
                                    l_lst[0].InnerXml = m_dStabilizeReadingsStdDevLim.ToString("N2", nfi);
                                    break;
                                case c_strStabilizeReadingsTime:
                                    l_lst[0].InnerXml = m_uiStabilizeReadingsTime.ToString();
                                    break;
                                case c_strStabilizeReadingsDrainVoltTooHigh:
                                    l_lst[0].InnerXml = m_fStabilizeReadingsDrainVoltTooHigh.ToString("N2", nfi);
                                    break;
                                case c_strFWDelayBeforeSetLoopOff:
                                    l_lst[0].InnerXml = m_uiFWDelayBeforeSetLoopOff.ToString();
                                    break;
                                case c_strFWDelayBeforeResetLoopOff:
                                    l_lst[0].InnerXml = m_uiFWDelayBeforeResetLoopOff.ToString();
                                    break;
                                case c_strAutoPgmClose:
                                    l_lst[0].InnerXml = m_bAutoPgmClose.ToString();
                                    break;
                                case c_strMinimumResistances:
                                    l_lst[0].InnerXml = strWrite_min_resistances();
                                    break;
                                case c_strDischargeDelay:
                                    l_lst[0].InnerXml = m_uiDischargeDelay.ToString();
                                    break;
                                case c_strRampupFormula:
                                    l_lst[0].InnerXml = strWrite_rampup_formula_params(nfi);
                                    break;
                                case c_strResTimeIntervalMin:
                                    l_lst[0].InnerXml = m_iResTimeIntervalMin.ToString();
                                    break;
                                case c_strResTimeIntervalMax:
                                    l_lst[0].InnerXml = m_iResTimeIntervalMax.ToString();
                                    break;
                                case c_strResTimeInterval:
                                    l_lst[0].InnerXml = m_iResTimeInterval.ToString();
                                    break;
                                case c_strResTimeLen:
                                    l_lst[0].InnerXml = m_iResTimeLen.ToString();
                                    break;
                                case c_strRemoteSwitchDelay:
                                    l_lst[0].InnerXml = m_iRemoteSwitchDelay.ToString();
                                    break;
                                case c_strRemoteSwitchLoopDelay:
                                    l_lst[0].InnerXml = m_iRemoteSwitchLoopDelay.ToString();
                                    break;
                                case c_strTCPAddrTopPanelServer:
                                    l_lst[0].InnerXml = m_strTCPAddrTopPanelServer;
                                    break;
                                case c_strTopPanelServerSetupTime:
                                    l_lst[0].InnerXml = m_iTopPanelServerSetupTime.ToString();
                                    break;
                                case c_strSocketTimeout:
                                    l_lst[0].InnerXml = m_iSocketTimeout.ToString();
                                    break;
                                case c_strVOXLowerVoltCnt:
                                    l_lst[0].InnerXml = m_uVOXLowerVoltCnt.ToString();
                                    break;
                                case c_strRawReadingPntsToAvg:
                                    l_lst[0].InnerXml = m_uRawReadingPntsToAvg.ToString();
                                    break;
                                case c_strResistancePntsToAvg:
                                    l_lst[0].InnerXml = m_uResistancePntsToAvg.ToString();
                                    break;
                                case c_strPctIToStopRampup:
                                    l_lst[0].InnerXml = m_dPctIToStopRampup.ToString("N2", nfi);
                                    break;
                                case c_strPrevDevice:
                                    // Assigned as markup, not text. A device name containing & or
                                    // < makes this assignment throw, which aborts the whole save
                                    // and returns false before anything is written.
                                    l_lst[0].InnerXml = m_strPrevDevice;
                                    break;
                                case c_strCurrentLevelToStopBB4M:
                                    l_lst[0].InnerXml = m_dCurrentLevelToStopBB4M.ToString("N2", nfi);
                                    break;
                                case c_strVoltDiffPct:
                                    l_lst[0].InnerXml = m_dVoltDiffPct.ToString("N2", nfi);
                                    break;
                                case c_strMaxResistance:
                                    // N2 adds group separators: the default 3000 ohms is saved as
                                    // "3,000.00".
                                    l_lst[0].InnerXml = m_dMaxResistance.ToString("N2", nfi);
                                    break;
                                case c_strForceIndividualCmds:
                                    l_lst[0].InnerXml = m_bForceIndividualCmds.ToString();
                                    break;
                                case c_strResistancePntsToAvgPC:
                                    l_lst[0].InnerXml = m_uResistancePntsToAvgPC.ToString();
                                    break;
                                case c_strDisplayBreakBeforeMakePass:
                                    l_lst[0].InnerXml = m_bDisplayBreakBeforeMakePass.ToString();
                                    break;
                                case c_strIPTransmitFirstTimeDelay:
                                    l_lst[0].InnerXml = m_iIPTransmitFirstTimeDelay.ToString();
                                    break;
                                case c_strIPTransmitFirstTimeRetries:
                                    l_lst[0].InnerXml = m_iIPTransmitFirstTimeRetries.ToString();
                                    break;
                                case c_strLastDigitPct:
                                    l_lst[0].InnerXml = m_bLastDigitPct.ToString();
                                    break;
                                case c_strStablePercent:
                                    l_lst[0].InnerXml = strWrite_stability_percents();
                                    break;
                                case c_strStableLastDigit:
                                    l_lst[0].InnerXml = strWrite_stability_last_digits();
                                    break;
                                case c_strHeatRunIntervalMin:
                                    l_lst[0].InnerXml = m_iHeatRunIntervalMin.ToString();
                                    break;
                                case c_strHeatRunIntervalMax:
                                    l_lst[0].InnerXml = m_iHeatRunIntervalMax.ToString();
                                    break;
                                case c_strHeatRunDurationMin:
                                    l_lst[0].InnerXml = m_iHeatRunDurationMin.ToString();
                                    break;
                                case c_strHeatRunDurationMax:
                                    l_lst[0].InnerXml = m_iHeatRunDurationMax.ToString();
                                    break;
                                case c_strSkipPerformanceChk:
                                    l_lst[0].InnerXml = m_bSkipPerformanceChk.ToString();
                                    break;
                                case c_strDryOutIntervalMin:
                                    l_lst[0].InnerXml = m_iDryOutIntervalMin.ToString();
                                    break;
                                case c_strDryOutIntervalMax:
                                    l_lst[0].InnerXml = m_iDryOutIntervalMax.ToString();
                                    break;
                                case c_strDryOutDurationMin:
                                    l_lst[0].InnerXml = m_iDryOutDurationMin.ToString();
                                    break;
                                case c_strDryOutDurationMax:
                                    l_lst[0].InnerXml = m_iDryOutDurationMax.ToString();
                                    break;
                                case c_strSettings:
                                    l_lst[0].InnerXml = strWrite_settings();
                                    break;
                                case c_strDryOutDataFileType:
                                    l_lst[0].InnerXml = m_strDryOutDataFileType;
                                    break;
                            } // switch
                        } // if

                        // for each tag
                    } // for
                } // for
                // The writer opens the same path that was loaded, overwriting it. Load read the
                // whole file into memory first. Formatting.Indented puts each element on its own
                // line.
                XmlTextWriter xtw = new XmlTextWriter(m_strConfigFile, System.Text.Encoding.UTF8);
                xtw.Formatting = Formatting.Indented;
                doc.WriteTo(xtw);              // Write doc
                xtw.Flush();
                xtw.Close();
                b_ret = true;
            } // try
            catch (Exception e)
            {
                m_strErr = e.Message;
                b_ret = false;
            } // catch

            return (b_ret);
        } // bWrite_cnf_file

        private bool bCreate_cnf_file()
        {
            // Builds a complete main file from scratch and overwrites any file at m_strConfigFile.
            // It writes an XML declaration, an MTO3xx root and one element per setting in fixed
            // order, independent of m_strXMLTagsConfig. Numbers, booleans and the generated list
            // sections are passed as markup unescaped. Returns false with m_strErr set if anything
            // fails.
            bool b_ret;
            XmlDocument doc = null;
            NumberFormatInfo nfi = null;

            try
            {

                nfi = new CultureInfo(c_strDefLanguage).NumberFormat;
                doc = new XmlDocument();

                // InsertBefore with a null reference node appends. So in the empty document the
                // declaration becomes the first node, and the root element appended next follows
                // it.
                XmlDeclaration dec = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
                XmlElement root = doc.DocumentElement;
                doc.InsertBefore(dec, root);

                XmlElement elemMain = doc.CreateElement(string.Empty, "MTO3xx", string.Empty);
                doc.AppendChild(elemMain);

                // Free-text values are escaped because vAdd_element parses its argument as markup.
                // A folder named "R&D" is stored as "R&amp;D" and reads back as "R&D" through
                // InnerText.
                vAdd_element(c_strVersion, SecurityElement.Escape(m_strVersion), doc);
                vAdd_element(c_strTCPAddr, SecurityElement.Escape(m_strTCPAddr), doc);
                vAdd_element(c_strPort, m_iPort.ToString(), doc);
                vAdd_element(c_strNormalWindow, m_bNormalWindow.ToString(), doc);
                vAdd_element(c_strCurrentSlopeMin, m_dCurrentSlopeMin.ToString("N2", nfi), doc);
                vAdd_element(c_strFolderCalibVerif, SecurityElement.Escape(m_strFolderCalibVerif), doc);
                vAdd_element(c_strFolderCalibVerif50, SecurityElement.Escape(m_strFolderCalibVerif50), doc);
                vAdd_element(c_strFolderEEPROMData, SecurityElement.Escape(m_strFolderEEPROMData), doc);
                vAdd_element(c_strLanguage, SecurityElement.Escape(m_strLanguage), doc);
                vAdd_element(c_strRampupStepsI10mA, m_uiRampupStepsI10mA.ToString(), doc);
                vAdd_element(c_strRampupStepsI100mA, m_uiRampupStepsI100mA.ToString(), doc);
                vAdd_element(c_strRampupStepsI1A, m_uiRampupStepsI1A.ToString(), doc);
                vAdd_element(c_strRampupStepsI10A, m_uiRampupStepsI10A.ToString(), doc);
                vAdd_element(c_strRampupCheckStepsI, m_uiRampupCheckStepsI.ToString(), doc);
                vAdd_element(c_strPctTargetI, m_uiPctTargetI.ToString(), doc);
                vAdd_element(c_strTimeOutI, m_uiTimeOutI.ToString(), doc);
                vAdd_element(c_strNegSlopeTimeOut, m_uiNegSlopeTimeOut.ToString(), doc);
                vAdd_element(c_strPosVoltMaxLimit, m_uiPosVoltMaxLimit.ToString(), doc);
                vAdd_element(c_strPosVoltMinLimit, m_uiPosVoltMinLimit.ToString(), doc);
                vAdd_element(c_strPosVoltNumOfReads, m_uiPosVoltNumOfReads.ToString(), doc);
                vAdd_element(c_strVICORVolts, m_fVICORVolts.ToString("N2", nfi), doc);
                vAdd_element(c_strCalibResFile, SecurityElement.Escape(m_strCalibResFile), doc);
                vAdd_element(c_strCalibResFile50, SecurityElement.Escape(m_strCalibResFile50), doc);
                vAdd_element(c_strRampupIMinSlope, m_dRampupIMinSlope.ToString("N7", nfi), doc);
                vAdd_element(c_strRampupZeroTimeOut, m_uiRampupZeroTimeOut.ToString(), doc);
                vAdd_element(c_strRampupMinSlopTimeOut, m_uiRampupMinSlopTimeOut.ToString(), doc);
                vAdd_element(c_strRisingIWithNegSlopeRetries, m_uiRisingIWithNegSlopeRetries.ToString(), doc);
                vAdd_element(c_strBkB4MkTransSens, m_uiBkB4MkTransSens.ToString(), doc);
                vAdd_element(c_strBkB4MkTransSensDisplay, SecurityElement.Escape(m_strBkB4MkTransSensDisplay), doc);
                vAdd_element(c_strBreakB4MakeBit, m_uBreakB4MakeBit.ToString("X"), doc);
                vAdd_element(c_strCurrentLevel, SecurityElement.Escape(m_strCurrentLevel), doc);
                vAdd_element(c_strResStabLevel, SecurityElement.Escape(m_strResStabLevelPct), doc);
                vAdd_element(c_strResTimLim, m_uiResTimLim.ToString(), doc);
                vAdd_element(c_strAutoDataRec, m_bAutoDataRec.ToString(), doc);
                vAdd_element(c_strMaxEnetRespTime, m_uiMaxEnetRespTime.ToString(), doc);
                vAdd_element(c_strEnetTooSlowMsgTime, m_iEnetTooSlowMsgTime.ToString(), doc);
                vAdd_element(c_strEnetTooSlowMsgCntr, m_iEnetTooSlowMsgCntr.ToString(), doc);
                vAdd_element(c_strVerifyCalibRampupI, m_bVerifyCalibRampupI.ToString(), doc);
                vAdd_element(c_strMinVoltDrop, m_dMinVoltDrop.ToString("N4", nfi), doc);
                vAdd_element(c_strIRisingTooFastMinSlope, m_dIRisingTooFast.ToString("N4", nfi), doc);
                vAdd_element(c_strIRisingTooFastMinSlopeLast, m_dIRisingTooFastLast.ToString("N4", nfi), doc);
                vAdd_element(c_strHeatRunDuration, m_iHeatRunDuration.ToString(), doc);
                vAdd_element(c_strHeatRunInterval, m_iHeatRunInterval.ToString(), doc);
                vAdd_element(c_strHRAutomatic, m_eHRAutomatic.ToString(), doc);
                vAdd_element(c_strFactory, c_strFactoryEnabled, doc);
                vAdd_element(c_strFwVersionLatest, m_uFwVersion.ToString("X"), doc);
                vAdd_element(c_strFwVersionReminder, m_bFwVersionReminder.ToString(), doc);
                vAdd_element(c_strLastMTOConnected, SecurityElement.Escape(m_strLastMTOConnected), doc);
                vAdd_element(c_strUseIVCmd, m_bUseIVCmd.ToString(), doc);
                vAdd_element(c_strUseRampupICmd, m_bUseRampupICmd.ToString(), doc);
                vAdd_element(c_strUnderBitResetTimes, m_uUnderBitResetTimes.ToString(), doc);
                vAdd_element(c_strMaxCurrent, SecurityElement.Escape(m_strMaxCurrent), doc);
                vAdd_element(c_strPosVoltMinLimit50, m_uiPosVoltMinLimit50.ToString(), doc);
                vAdd_element(c_strOscillationCorrection, m_bOscillationCorrection.ToString(), doc);
                // List sections are given as markup strings. For an empty list, each helper
                // substitutes its built-in default entries, so a first run writes a populated
                // table that the follow-up read loads into the lists.
                vAdd_element(c_strCurrents, strWrite_currents(), doc);
                vAdd_element(c_strUseDischrgSensInDischrg, m_bUseDischrgSensInDischrg.ToString(), doc);
                vAdd_element(c_strBreakBeforeMakeSensitivities, strWrite_break_before_make_sensitivities(), doc);
                vAdd_element(c_strMinPosVolt, m_dMinPosVolt.ToString("N2", nfi), doc);
                vAdd_element(c_strStabilizeReadingsEnable, m_bStabilizeReadingsEnable.ToString(), doc);
                vAdd_element(c_strStabilizeReadingsStdDevLim, m_dStabilizeReadingsStdDevLim.ToString("N2", nfi), doc);
                vAdd_element(c_strStabilizeReadingsTime, m_uiStabilizeReadingsTime.ToString(), doc);
                vAdd_element(c_strStabilizeReadingsDrainVoltTooHigh, m_fStabilizeReadingsDrainVoltTooHigh.ToString("N2", nfi), doc);
                vAdd_element(c_strFWDelayBeforeSetLoopOff, m_uiFWDelayBeforeSetLoopOff.ToString(), doc);
                vAdd_element(c_strFWDelayBeforeResetLoopOff, m_uiFWDelayBeforeResetLoopOff.ToString(), doc);
                vAdd_element(c_strAutoPgmClose, m_bAutoPgmClose.ToString(), doc);
                vAdd_element(c_strMinimumResistances, strWrite_min_resistances(), doc);
                vAdd_element(c_strDischargeDelay, m_uiDischargeDelay.ToString(), doc);
                vAdd_element(c_strRampupFormula, strWrite_rampup_formula_params(nfi), doc);
                vAdd_element(c_strResTimeIntervalMin, m_iResTimeIntervalMin.ToString(), doc);
                vAdd_element(c_strResTimeIntervalMax, m_iResTimeIntervalMax.ToString(), doc);
                vAdd_element(c_strResTimeInterval, m_iResTimeInterval.ToString(), doc);
                vAdd_element(c_strResTimeLen, m_iResTimeLen.ToString(), doc);
                vAdd_element(c_strRemoteSwitchDelay, m_iRemoteSwitchDelay.ToString(), doc);
                vAdd_element(c_strRemoteSwitchLoopDelay, m_iRemoteSwitchLoopDelay.ToString(), doc);
                vAdd_element(c_strTCPAddrTopPanelServer, SecurityElement.Escape(m_strTCPAddrTopPanelServer), doc);
                vAdd_element(c_strTopPanelServerSetupTime, m_iTopPanelServerSetupTime.ToString(), doc);
                vAdd_element(c_strSocketTimeout, m_iSocketTimeout.ToString(), doc);
                vAdd_element(c_strVOXLowerVoltCnt, m_uVOXLowerVoltCnt.ToString(), doc);
                vAdd_element(c_strRawReadingPntsToAvg, m_uRawReadingPntsToAvg.ToString(), doc);
                vAdd_element(c_strResistancePntsToAvg, m_uResistancePntsToAvg.ToString(), doc);
                vAdd_element(c_strPctIToStopRampup, m_dPctIToStopRampup.ToString("N2", nfi), doc);
                vAdd_element(c_strPrevDevice, SecurityElement.Escape(m_strPrevDevice), doc);
                vAdd_element(c_strCurrentLevelToStopBB4M, m_dCurrentLevelToStopBB4M.ToString("N2", nfi), doc);
                vAdd_element(c_strVoltDiffPct, m_dVoltDiffPct.ToString("N2", nfi), doc);
                vAdd_element(c_strMaxResistance, m_dMaxResistance.ToString("N2", nfi), doc);
                vAdd_element(c_strForceIndividualCmds, m_bForceIndividualCmds.ToString(), doc);
                vAdd_element(c_strResistancePntsToAvgPC, m_uResistancePntsToAvgPC.ToString(), doc);
                vAdd_element(c_strDisplayBreakBeforeMakePass, m_bDisplayBreakBeforeMakePass.ToString(), doc);
                vAdd_element(c_strIPTransmitFirstTimeDelay, m_iIPTransmitFirstTimeDelay.ToString(), doc);
                vAdd_element(c_strIPTransmitFirstTimeRetries, m_iIPTransmitFirstTimeRetries.ToString(), doc);
                vAdd_element(c_strLastDigitPct, m_bLastDigitPct.ToString(), doc);
                vAdd_element(c_strStablePercent, strWrite_stability_percents(), doc);
                vAdd_element(c_strStableLastDigit, strWrite_stability_last_digits(), doc);
                vAdd_element(c_strHeatRunIntervalMin, m_iHeatRunIntervalMin.ToString(), doc);
                vAdd_element(c_strHeatRunIntervalMax, m_iHeatRunIntervalMax.ToString(), doc);
                vAdd_element(c_strHeatRunDurationMin, m_iHeatRunDurationMin.ToString(), doc);
                vAdd_element(c_strHeatRunDurationMax, m_iHeatRunDurationMax.ToString(), doc);
                vAdd_element(c_strSkipPerformanceChk, m_bSkipPerformanceChk.ToString(), doc);
                vAdd_element(c_strDryOutIntervalMin, m_iDryOutIntervalMin.ToString(), doc);
                vAdd_element(c_strDryOutIntervalMax, m_iDryOutIntervalMax.ToString(), doc);
                vAdd_element(c_strDryOutDurationMin, m_iDryOutDurationMin.ToString(), doc);
                vAdd_element(c_strDryOutDurationMax, m_iDryOutDurationMax.ToString(), doc);
                vAdd_element(c_strSettings, strWrite_settings(), doc);
                vAdd_element(c_strDryOutDataFileType, SecurityElement.Escape(m_strDryOutDataFileType), doc);

                // for each tag
                XmlTextWriter xtw = new XmlTextWriter(m_strConfigFile, System.Text.Encoding.UTF8);
                xtw.Formatting = Formatting.Indented;
                doc.WriteTo(xtw);              // Write doc
                xtw.Flush();
                xtw.Close();
                b_ret = true;
            } // try
            catch (Exception e)
            {
                m_strErr = e.Message;
                b_ret = false;
            } // catch
            return (b_ret);
        } // bCreate_cnf_file

        /// <summary>
        /// Appends one child to the document element, with strElem parsed as markup. The root must
        /// already exist, and strElem must be well-formed content. Example: ("Port", "80") adds
        /// &lt;Port&gt;80&lt;/Port&gt;, while unescaped text such as "a&amp;b" throws an
        /// XmlException.
        /// </summary>
        private void vAdd_element(string strTag, string strElem, XmlDocument xmlConfig)
        {
            var xmlTagElement = xmlConfig.CreateElement(strTag);
            xmlTagElement.InnerXml = strElem;
            xmlConfig.DocumentElement.AppendChild(xmlTagElement);
        } // vAdd_element

        /// <summary>
        /// Serialises the current table back to markup, one Current element per list entry with its
        /// four attributes. Values are inserted without escaping. When the table is empty, it
        /// returns eleven default entries instead, and vGet_currents later parses those into the
        /// lists.
        /// </summary>
        private string strWrite_currents()
        {
            int i;
            string str_el = "";

            if (m_alCurrents.Count > 0)
            {
                for (i = 0; i < m_alCurrents.Count; i++)
                {
                    // Indexes the four attribute lists at the same position as m_alCurrents, so
                    // each must hold at least as many entries. Example: entry "5.0" with MH, 250,
                    // 40 and 0.04 produces <Current CCL="MH" TYPE="250" STEPS="40"
                    // PCT_CNT_CORR="0.04">5.0</Current>.
                    string strAttribs = strFmt_XML_attribute(c_strAttribCCL, m_alCurrentCntrlLevels[i].ToString()) + " " +
                                        strFmt_XML_attribute(c_strAttribType, m_alTypeForCurrent[i].ToString()) + " " +
                                        strFmt_XML_attribute(c_strAttribSteps, m_alIRampUpSteps[i].ToString()) + " " +
                                        strFmt_XML_attribute(c_strPctCntCorr, m_alPctCntCorr[i].ToString());
                    str_el = str_el + strFmt_XML_element(c_strCurrent, m_alCurrents[i].ToString(), strAttribs);
                } // for
            } // if
            else
            {
                // In the defaults, 210 and 3XX share five entries from 0.01 to 10.0, 3XX alone
                // adds 7.5, and 250 has its own five from 1.0 to 50.0 with non-zero count
                // corrections. The same value can appear for several types; the lookups tell them
                // apart by TYPE.
                str_el = "<Current CCL=\"L\" TYPE=\"210;3XX\" STEPS=\"10\" PCT_CNT_CORR=\"0.0\">0.01</Current>" +
                         "<Current CCL=\"ML\" TYPE=\"210;3XX\" STEPS=\"10\" PCT_CNT_CORR=\"0.0\">0.1</Current>" +
                         "<Current CCL=\"MH\" TYPE=\"210;3XX\" STEPS=\"30\" PCT_CNT_CORR=\"0.0\">1.0</Current>" +
                         "<Current CCL=\"H\" TYPE=\"210;3XX\" STEPS=\"40\" PCT_CNT_CORR=\"0.0\">5.0</Current>" +
                         "<Current CCL=\"H\" TYPE=\"3XX\" STEPS=\"45\" PCT_CNT_CORR=\"0.0\">7.5</Current>" +
                         "<Current CCL=\"H\" TYPE=\"210;3XX\" STEPS=\"50\" PCT_CNT_CORR=\"0.0\">10.0</Current>" +
                         "<Current CCL=\"ML\" TYPE=\"250\" STEPS=\"30\" PCT_CNT_CORR=\"0.03\">1.0</Current>" +
                         "<Current CCL=\"MH\" TYPE=\"250\" STEPS=\"40\" PCT_CNT_CORR=\"0.04\">5.0</Current>" +
                         "<Current CCL=\"MH\" TYPE=\"250\" STEPS=\"50\" PCT_CNT_CORR=\"0.05\">10.0</Current>" +
                         "<Current CCL=\"H\" TYPE=\"250\" STEPS=\"50\" PCT_CNT_CORR=\"0.05\">25.0</Current>" +
                         "<Current CCL=\"H\" TYPE=\"250\" STEPS=\"50\" PCT_CNT_CORR=\"0.2\">50.0</Current>";
            } // else
            return (str_el);
        } // strWrite_currents

        private string strWrite_min_resistances()
        {
            int i;
            string str_el;

            if (m_alMinResistances.Count > 0)
            {
                str_el = "";
                for (i = 0; i < m_alMinResistances.Count; i++)
                {
                    str_el = str_el + strFmt_XML_element(c_strMinOhms, m_alMinResistances[i].ToString(),
                                                         strFmt_XML_attribute(c_strAttrI, m_alMinOhmsI[i].ToString()));
                } // for
            } // if
            else
            {
                str_el = "<MinOhms I=\".01\">.020</MinOhms>" +
                         "<MinOhms I=\".1\">.0010</MinOhms>" +
                         "<MinOhms I=\"1\">.005</MinOhms>" +
                         "<MinOhms I=\"5\">.002</MinOhms>" +
                         "<MinOhms I=\"7.5\">.0001</MinOhms>" +
                         "<MinOhms I=\"10\">.00005</MinOhms>" +
                         "<MinOhms I=\"50\">.00002</MinOhms>";
            } // else
            return (str_el);
        } // strWrite_min_resistances

        /// <summary>
        /// Writes one BreakB4MakeSensitivity element per stored value. When nothing was read, it
        /// writes six defaults from 0 to 100.
        /// </summary>
        public string strWrite_break_before_make_sensitivities()
        {
            string str_el = "";

            if (m_alBB4MSensivity.Count > 0)
            {
                for (int i = 0; i < m_alBB4MSensivity.Count; i++)
                {
                    str_el = str_el + strFmt_XML_element(c_strBreakB4MakeSensitivity, m_alBB4MSensivity[i].ToString(), "");
                } // for
            } // if
            else
            {
                str_el =
                    "<BreakB4MakeSensitivity>0</BreakB4MakeSensitivity>" +
                    "<BreakB4MakeSensitivity>5</BreakB4MakeSensitivity>" +
                    "<BreakB4MakeSensitivity>20</BreakB4MakeSensitivity>" +
                    "<BreakB4MakeSensitivity>50</BreakB4MakeSensitivity>" +
                    "<BreakB4MakeSensitivity>80</BreakB4MakeSensitivity>" +
                    "<BreakB4MakeSensitivity>100</BreakB4MakeSensitivity>";
            } // else
            return (str_el);
        } // strWrite_break_before_make_sensitivities

        /// <summary>
        /// Always writes all seven children, whatever the file held before. The four percentages
        /// use nfi with two decimals; taking nfi as a parameter lets the caller pass its en-US
        /// format instance.
        /// </summary>
        public string strWrite_rampup_formula_params(NumberFormatInfo nfi)
        {
            string str_el;

            str_el = strFmt_XML_element(c_strUseRampupFormula, m_bUseRampupFormula.ToString(), "") +
                     strFmt_XML_element(c_strPctRemainingI10A, m_dPctRemainingI10A.ToString("N2", nfi), "") +
                     strFmt_XML_element(c_strPctMaxI10A, m_dPctMaxI10A.ToString("N2", nfi), "") +
                     strFmt_XML_element(c_strPctRemainingI50A, m_dPctRemainingI50A.ToString("N2", nfi), "") +
                     strFmt_XML_element(c_strPctMaxI50A, m_dPctMaxI50A.ToString("N2", nfi), "") +
                     strFmt_XML_element(c_strUseCounts, m_bUseCounts.ToString(), "") +
                     strFmt_XML_element(c_strNumCountsInc, m_uNumCountsInc.ToString(), "");
            return (str_el);
        } // strWrite_rampup_formula_params

        /// <summary>
        /// Maps a control level code to its step count: 1 to the 10 mA field, 2 to 100 mA, 4 to 1 A
        /// and 8 to 10 A. Any other code, including the 0 that uGet_current_ctrl_level returns for
        /// no match, falls back to the 10 A count, which is 50 by default.
        /// </summary>
        public uint uiGet_rampup_steps(UInt16 uICtrl)
        {
            uint uiRet;

            switch (uICtrl)
            {
                case 1:
                    uiRet = m_uiRampupStepsI10mA;
                    break;
                case 2:
                    uiRet = m_uiRampupStepsI100mA;
                    break;
                case 4:
                    uiRet = m_uiRampupStepsI1A;
                    break;
                case 8:
                    uiRet = m_uiRampupStepsI10A;
                    break;
                default:
                    uiRet = m_uiRampupStepsI10A;
                    break;
            } // switch

            return (uiRet);
        } // uiGet_rampup_steps

        /// <summary>
        /// Stores into the same four fields as the getter. An unknown code changes nothing, unlike
        /// the getter, which falls back to the 10 A field.
        /// </summary>
        public void vSet_rampup_steps(UInt16 uICtrl, uint uiSteps)
        {
            switch (uICtrl)
            {
                case 1:
                    m_uiRampupStepsI10mA = uiSteps;
                    break;
                case 2:
                    m_uiRampupStepsI100mA = uiSteps;
                    break;
                case 4:
                    m_uiRampupStepsI1A = uiSteps;
                    break;
                case 8:
                    m_uiRampupStepsI10A = uiSteps;
                    break;
            } // switch
        } // vSet_rampup_steps

        /// <summary>
        /// MTO_250 uses the separate limit m_uiPosVoltMinLimit50, and every other device type uses
        /// m_uiPosVoltMinLimit. Both default to 25.
        /// </summary>
        public uint uiGet_pos_volt_min_limit(eMTOType eMT)
        {
            uint uiRet;

            if (eMT == eMTOType.MTO_250)
            {
                uiRet = m_uiPosVoltMinLimit50;
            } // if
            else
            {
                uiRet = m_uiPosVoltMinLimit;
            } // else

            return (uiRet);
        } // uiGet_pos_volt_min_limit

        /// <summary>
        /// Translates a device type into the token used in TYPE attributes. Types not listed here
        /// return an empty string, which matches no token unless a TYPE list contains an empty
        /// entry, for example from a trailing ';'.
        /// </summary>
        public string strGet_type_attrib(eMTOType eType)
        {
            string strAttrib = "";

            switch (eType)
            {
                case eMTOType.MTO_250:
                    strAttrib = c_strAttribType_250;
                    break;
                case eMTOType.MTO_210P:
                    strAttrib = c_strAttribType_210;
                    break;
                case eMTOType.MTO_3XX:
                    strAttrib = c_strAttribType_3XX;
                    break;
            } // switch 
            return (strAttrib);
        } // strGet_type_attrib

        /// <summary>
        /// Counts table entries whose TYPE list contains strType, in table order, skipping entries
        /// marked None. Counting stops after the first matched entry whose current is at or above
        /// fMaxI, and that entry is counted. With the defaults, "210" and fMaxI 10 count 0.01, 0.1,
        /// 1.0, 5.0 and 10.0, giving 5, since 7.5 is 3XX only. "250" with fMaxI 10 gives 3. If no
        /// entry reaches fMaxI, every matching entry is counted.
        /// </summary>
        public int iGet_num_currents_for_type(string strType, float fMaxI)
        {
            int iNumElems = 0, iPos, i;
            float fCurrent;
            string strElem;
            string[] astr_split;
            char[] ac_sep = { ';' };
            bool bUnderMax;

            bUnderMax = false;

            if ((m_alCurrents != null) && (m_alCurrents.Count > 0) &&
                (m_alTypeForCurrent != null) && (m_alTypeForCurrent.Count > 0))
            {
                for (iPos = 0; (iPos < m_alCurrents.Count) && (iPos < m_alTypeForCurrent.Count); iPos++)
                {
                    strElem = m_alTypeForCurrent[iPos].ToString();
                    // IndexOf matches "None" anywhere in the TYPE text, so a list such as
                    // "None;210" is skipped entirely.
                    if (strElem.IndexOf(c_strAttribType_None) >= 0)
                    {
                        continue;
                    } // if
                    astr_split = strElem.Split(ac_sep);
                    for (i = 0; i < astr_split.Length; i++)
                    {
                        if (strType == astr_split[i])
                        {
                            iNumElems++;
                            fCurrent = clsMConvert.fConvert_to_single_US(m_alCurrents[iPos].ToString());
                            if (fCurrent >= fMaxI)
                            {
                                bUnderMax = true;
                            } // if
                            break;
                        } // if
                    } // for
                    if (bUnderMax == true)
                        break;
                } // for
            } // if
            return (iNumElems);
        } // iGet_num_currents_for_type

        /// <summary>
        /// Steps through the table from iPos and returns the first current whose TYPE list contains
        /// strType, leaving iPos on that entry. The caller must advance iPos before the next call,
        /// or the same entry comes back. When nothing is left, it returns an empty string with iPos
        /// at the end of the shorter list. iPos must not be negative. With the defaults, "250" from
        /// iPos 0 returns "1.0" with iPos 6.
        /// </summary>
        public string strGet_current_for_type(ref int iPos, string strType)
        {
            string strElem, strCurrent;
            string[] astr_split;
            char[] ac_sep = { ';' };
            int i;

            strCurrent = "";

            if ((m_alCurrents != null) && (m_alCurrents.Count > 0) &&
                (m_alTypeForCurrent != null) && (m_alTypeForCurrent.Count > 0))
            {
                while ((iPos < m_alCurrents.Count) && (iPos < m_alTypeForCurrent.Count))
                {
                    strElem = m_alTypeForCurrent[iPos].ToString();
                    if (strElem.IndexOf(c_strAttribType_None) >= 0)
                    {
                        iPos++;
                        continue;
                    } // 
                    astr_split = strElem.Split(ac_sep);
                    for (i = 0; i < astr_split.Length; i++)
                    {
                        if (strType == astr_split[i])
                        {
                            strCurrent = m_alCurrents[iPos].ToString();
                            break;
                        } // if
                    } // for
                    if (strCurrent != "")
                        break;
                    iPos++;
                } // while
            } // if

            return (strCurrent);
        } // strGet_current_for_type

        /// <summary>
        /// Returns the largest numeric current among entries of that type, or 0 when none match.
        /// The running maximum starts at 0, so negative values never win. With the defaults, "3XX"
        /// gives 10.0 and "250" gives 50.0.
        /// </summary>
        public float fGet_max_current_for_type(string strType)
        {
            string strElem;
            string[] astr_split;
            char[] ac_sep = { ';' };
            int i, iPos;
            float fMaxCurrent, fCurrent;

            fMaxCurrent = 0.0f;

            if ((m_alCurrents != null) && (m_alCurrents.Count > 0) &&
                (m_alTypeForCurrent != null) && (m_alTypeForCurrent.Count > 0))
            {
                for (iPos = 0; (iPos < m_alCurrents.Count) && (iPos < m_alTypeForCurrent.Count); iPos++)
                {
                    strElem = m_alTypeForCurrent[iPos].ToString();
                    if (strElem.IndexOf(c_strAttribType_None) >= 0)
                    {
                        continue;
                    } // if
                    astr_split = strElem.Split(ac_sep);
                    for (i = 0; i < astr_split.Length; i++)
                    {
                        if (strType == astr_split[i])
                        {
                            fCurrent = clsMConvert.fConvert_to_single_US(m_alCurrents[iPos].ToString());
                            if (fCurrent > fMaxCurrent)
                            {
                                fMaxCurrent = fCurrent;
                            } // if
                            break;
                        } // if
                    } // for
                } // for
            } // if
            return (fMaxCurrent);
        } // fGet_max_current_for_type

        /// <summary>
        /// Finds the first entry whose current equals strCurrent and whose TYPE list contains
        /// eType's token, and returns its control level as the bit code L 1, ML 2, MH 4, H 8. It
        /// returns 0 when nothing matches or the level text is unknown. With the defaults, "5.0"
        /// for MTO_250 passes over the 210/3XX entry at index 3 and returns 4 from index 7.
        /// </summary>
        public UInt16 uGet_current_ctrl_level(string strCurrent, eMTOType eType)
        {
            string strType, strElem, strCCL;
            string[] astr_split;
            char[] ac_sep = { ';' };
            char[] ac_sep_zeros = { '0' };
            int i, iPos;
            UInt16 uiRet;

            strCCL = "";
            strType = strGet_type_attrib(eType);
            // Trim removes '0' characters from both ends of both strings, so differently padded
            // forms compare equal: "0.10" and ".1" both become ".1", and "1.0" becomes "1.".
            // Integers lose their trailing zeros too, so "10" and "1" both become "1". strCurrent
            // must not be null.
            strCurrent = strCurrent.Trim(ac_sep_zeros);
            for (iPos = 0; iPos < m_alCurrents.Count; iPos++)
            {
                if (strCurrent == m_alCurrents[iPos].ToString().Trim(ac_sep_zeros))
                {
                    strElem = m_alTypeForCurrent[iPos].ToString();
                    if (strElem.IndexOf(c_strAttribType_None) >= 0)
                    {
                        continue;
                    } // if
                    astr_split = strElem.Split(ac_sep);
                    for (i = 0; i < astr_split.Length; i++)
                    {
                        if (strType == astr_split[i])
                        {
                            strCCL = m_alCurrentCntrlLevels[iPos].ToString();
                            break;
                        } // if
                    } // for
                    if (strCCL != "")
                        break;
                } // if
            } // for

            switch (strCCL)
            {
                case c_strAttribCCL_L:
                    uiRet = 1;
                    break;
                case c_strAttribCCL_ML:
                    uiRet = 2;
                    break;
                case c_strAttribCCL_MH:
                    uiRet = 4;
                    break;
                case c_strAttribCCL_H:
                    uiRet = 8;
                    break;
                default:
                    uiRet = 0;
                    break;
            } // switch
            return (uiRet);
        } // uGet_current_ctrl_level

        /// <summary>
        /// Uses the same match rule as uGet_current_ctrl_level and returns the PCT_CNT_CORR value
        /// of the matching entry; for example, "50.0" for MTO_250 gives 0.2. With no match, the
        /// empty string goes to fConvert_to_single_US, and that converter's handling of empty input
        /// decides the result.
        /// </summary>
        public float fGet_current_pct_cnt_corr(string strCurrent, eMTOType eType)
        {
            string strType, strElem, strCorr;
            string[] astr_split;
            char[] ac_sep = { ';' };
            int i, iPos;
            float fCorr;
            char[] c_sep_zero = { '0' };

            strCorr = "";
            strType = strGet_type_attrib(eType);
            strCurrent = strCurrent.Trim(c_sep_zero);
            for (iPos = 0; iPos < m_alCurrents.Count; iPos++)
            {
                string s1 = (m_alCurrents[iPos].ToString().Trim(c_sep_zero));
                if (strCurrent == s1)
                {
                    strElem = m_alTypeForCurrent[iPos].ToString();
                    if (strElem.IndexOf(c_strAttribType_None) >= 0)
                    {
                        continue;
                    } // if
                    astr_split = strElem.Split(ac_sep);
                    for (i = 0; i < astr_split.Length; i++)
                    {
                        if (strType == astr_split[i])
                        {
                            strCorr = m_alPctCntCorr[iPos].ToString();
                            break;
                        } // if
                    } // for
                    if (strCorr != "")
                        break;
                } // if
            } // for
            fCorr = clsMConvert.fConvert_to_single_US(strCorr);
            return (fCorr);
        } // fGet_current_pct_cnt_corr

        /// <summary>
        /// Uses the same match rule and returns the STEPS attribute as a number, with 0 meaning no
        /// match. The search stops only on a non-zero result, so an entry whose STEPS parses to 0
        /// does not end it. Example: "10.0" for MTO_3XX matches index 5 and returns 50.
        /// </summary>
        public UInt16 uGet_current_rampup_steps(string strCurrent, eMTOType eType)
        {
            string strType, strElem, strSteps;
            string[] astr_split;
            char[] ac_sep = { ';' };
            char[] ac_sep_zeros = { '0' };
            int i, iPos;
            UInt16 uiRet;

            strSteps = "";
            uiRet = 0;

            strType = strGet_type_attrib(eType);
            strCurrent = strCurrent.Trim(ac_sep_zeros);
            for (iPos = 0; iPos < m_alCurrents.Count; iPos++)
            {
                if (strCurrent == m_alCurrents[iPos].ToString().Trim(ac_sep_zeros))
                {
                    strElem = m_alTypeForCurrent[iPos].ToString();
                    if (strElem.IndexOf(c_strAttribType_None) >= 0)
                    {
                        continue;
                    } // if
                    astr_split = strElem.Split(ac_sep);
                    for (i = 0; i < astr_split.Length; i++)
                    {
                        if (strType == astr_split[i])
                        {
                            uiRet = clsMConvert.uConvert_to_ushort(m_alIRampUpSteps[iPos].ToString());
                            break;
                        } // if
                    } // for
                    if (uiRet != 0)
                        break;
                } // if
            } // for
            return (uiRet);
        } // uGet_current_rampup_steps

        /// <summary>
        /// Picks the demag sequence for a start level. The first row whose absolute current is at
        /// or below the absolute start value begins the run. Rows from there on whose level for the
        /// device type (second field for MTO_250, third otherwise) is not "0" are returned with
        /// their signed current text and level. Returns false with both arrays null when no row
        /// qualifies. With the default table, MTO_250 and "1.0" yield nine rows from -1.0 to -0.01,
        /// with levels ML down to L.
        /// </summary>
        public bool bGet_demag_current_levels(eMTOType mt, string strStartLevel, out string[] strCurrentLevels, out string[] strCurrentCtrl)
        {
            bool bRet;
            int i, iCnt;
            char[] ac_sep = { ',' };
            float fCurrentCfg, fCurrentStart;
            string tempCurrentCntrl;
            string[] astr_split;
            int iPos, iPosCnt;

            // Both outputs start null so that every return path assigns them, as out parameters
            // require, and so the null test at the end can tell whether a run was found.
            strCurrentLevels = null;
            strCurrentCtrl = null;
            // The sign is dropped from the start level, so "-1.0" and "1.0" pick the same starting
            // row.
            fCurrentStart = (float)Math.Abs(clsMConvert.fConvert_to_single_US(strStartLevel));
            for (i = 0; i < m_alDemagPhaseCurrent.Count; i++)
            {
                // Each row must have at least three comma-separated fields. A shorter row makes
                // the index throw, and this method does not catch it.
                astr_split = m_alDemagPhaseCurrent[i].ToString().Split(ac_sep);
                fCurrentCfg = clsMConvert.fConvert_to_single_US(astr_split[0]);
                if (Math.Abs(fCurrentCfg) <= fCurrentStart)
                {
                    // The first pass sizes the arrays by counting the rows that apply to this
                    // device type, from the starting row to the end of the table.
                    iCnt = 0;
                    for (iPos = i; iPos < m_alDemagPhaseCurrent.Count; iPos++)
                    {
                        astr_split = m_alDemagPhaseCurrent[iPos].ToString().Split(ac_sep);

                        if (mt == eMTOType.MTO_250)
                        {
                            tempCurrentCntrl = astr_split[1];
                        } // if
                        else
                        {
                            tempCurrentCntrl = astr_split[2];
                        } // else
                        // Only the exact text "0" marks a row as not applying. "0.0" or an empty
                        // field counts as applying.
                        if (tempCurrentCntrl != "0")
                        {
                            iCnt++;
                        } // if
                    } // for

                    strCurrentLevels = new string[iCnt];
                    strCurrentCtrl = new string[iCnt];

                    for (iPos = i, iPosCnt = 0; (iPos < m_alDemagPhaseCurrent.Count) && (iPosCnt < iCnt); iPos++)
                    {
                        astr_split = m_alDemagPhaseCurrent[iPos].ToString().Split(ac_sep);

                        if (mt == eMTOType.MTO_250)
                        {
                            tempCurrentCntrl = astr_split[1];
                        } // if
                        else
                        {
                            tempCurrentCntrl = astr_split[2];
                        } // else

                        if (tempCurrentCntrl != "0")
                        {
                            strCurrentCtrl[iPosCnt] = tempCurrentCntrl;
                            strCurrentLevels[iPosCnt] = astr_split[0];
                        } // if
                        iPosCnt++;
                    } // for
                    break;
                } // if
            } // for
            // A zero count still yields empty, non-null arrays and true. Example: MTO_250 with
            // start "0.008" begins at row 0.008, and every row from there has level "0" for that
            // type.
            if (strCurrentLevels != null)
            {
                bRet = true;
            } // if
            else
            {
                bRet = false;
            } // else
            return (bRet);
        } // bGet_demag_current

        /// <summary>
        /// Copies the stored sensitivities into a new array and returns true. When none were read,
        /// it returns false and a null array, with no built-in fallback, unlike the stability
        /// getters.
        /// </summary>
        public bool bGet_break_before_make_sensitivities(out string[] strBB4MSensitivities)
        {
            bool bRet = false;

            strBB4MSensitivities = null;

            if ((this.m_alBB4MSensivity != null) && (m_alBB4MSensivity.Count > 0))
            {
                strBB4MSensitivities = new string[m_alBB4MSensivity.Count];
                for (int i = 0; i < m_alBB4MSensivity.Count; i++)
                {
                    strBB4MSensitivities[i] = m_alBB4MSensivity[i].ToString();
                }
                bRet = true;
            } // if
            else
            {
                strBB4MSensitivities = null;
                bRet = false;
            } // else
            return (bRet);
        } // bGet_break_before_make_sensitivities

        // Given a current level get the minimum resistance that we have to measure in a channel excitation.
        public float fGet_min_resistance(string strCurrent)
        {
            float fRet = 0.0f;

            for (int i = 0; i < this.m_alMinResistances.Count; i++)
            {
                if (m_alMinOhmsI[i].ToString() == strCurrent)
                {
                    fRet = clsMConvert.fConvert_to_single_US(m_alMinResistances[i].ToString());
                    break;
                } // for
            } // for
            return (fRet);
        } // fGet_min_resistance

        /// <summary>
        /// Joins the optional directory with a backslash and appends ".xml". Example:
        /// CmdDataFilePath "C:\data" and "MTOConfig" give "C:\data\MTOConfig.xml", and an empty
        /// path gives "MTOConfig.xml". A directory that already ends in a backslash gets a second
        /// one.
        /// </summary>
        private string strMake_config_file_name(string strFile)
        {
            string strFullPathConfigFile = "";

            if (m_strCmdDataFilePath != "")
            {
                strFullPathConfigFile = m_strCmdDataFilePath + @"\";
            } // if

            return (strFullPathConfigFile + strFile + c_strConfigFileExt);
        } // strMake_config_file_name

        /// <summary>
        /// Builds element markup by concatenation without escaping, so callers must pass text that
        /// is already valid XML. Example: ("MinOhms", ".005", "I=\"1\"") gives &lt;MinOhms
        /// I="1"&gt;.005&lt;/MinOhms&gt;. An empty attribute string leaves out the space after the
        /// name.
        /// </summary>
        private string strFmt_XML_element(string strName, string strValue, string strAttribute)
        {
            string strElement;

            if (strAttribute == "")
                strElement = "<" + strName + ">" + strValue + "</" + strName + ">";
            else
                strElement = "<" + strName + " " + strAttribute + ">" + strValue + "</" + strName + ">";
            return (strElement);
        } // strFmt_XML_element

        /// <summary>
        /// Wraps the value in double quotes without escaping, so a value that contains a quote ends
        /// the attribute early. Example: ("CCL", "H") gives CCL="H".
        /// </summary>
        private string strFmt_XML_attribute(string strName, string strValue)
        {
            string strAttribute;

            strAttribute = strName + "=\"" + strValue + "\"";
            return (strAttribute);
        } // strFmt_XML_attribute

        /// <summary>
        /// Example: "note" becomes "&lt;!-- note --&gt;". Under XML rules, a comment text
        /// containing "--" makes the result malformed.
        /// </summary>
        private string strFmt_comment(string strComment)
        {
            string strFmtComment;

            strFmtComment = "<!-- " + strComment + " -->";
            return (strFmtComment);
        } // strFmt_comment

        /// <summary>
        /// Rebuilds the demag file path, then parses the file with the same create-if-missing and
        /// version-rewrite rules as bRead.
        /// </summary>
        public bool bRead_demag()
        {
            m_strDemagConfigFile = strMake_config_file_name(c_strDefDemagFileName);
            return (bRead_demag_cnf_file());
        } // bRead_demag

        private bool bRead_demag_cnf_file()
        {
            // Parses the demag file's Version, PctTargetIDemag, Demag and DemagSteps, using the
            // first element of each name. Missing tags leave their fields unchanged. Exceptions
            // are caught, stored in m_strErr and turned into false.
            bool b_ret = true;
            XmlDocument doc = null;

            try
            {

                if (File.Exists(m_strDemagConfigFile))
                {
                    doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(m_strDemagConfigFile);

                    for (int iTag = 0; iTag < m_strXMLTagsDemag.Length; iTag++)
                    {
                        XmlNodeList l_lst = doc.GetElementsByTagName(m_strXMLTagsDemag[iTag]);
                        if (l_lst.Count > 0)
                        {
                            string strValue = l_lst[0].InnerText;

                            // Find if each tag has been stored.
                            switch (l_lst[0].Name)
                            {
                                case c_strVersion:
                                    m_strVersionDemag = strValue;
                                    break;
                                case c_strPctTargetIDemag:
                                    m_uiPctTargetIDemag = clsMConvert.uiConvert_to_uint(strValue);
                                    break;
                                case c_strDemag:
                                    m_strDemag = strValue;
                                    break;
                                case c_strDemagSteps:
                                    vGet_demag_currents(l_lst);
                                    break;
                            } // switch
                        } // if
                    } // for

                    // Mirrors the main file's version rule with its own flag,
                    // m_bCnfRewrittenDemag. The recreated file keeps the parsed Demag and
                    // PctTargetIDemag values, but DemagSteps is always rewritten from the built-in
                    // table, so steps edited in the old file are replaced.
                    if (m_strProgVersion != m_strVersionDemag && !m_bCnfRewrittenDemag)
                    {
                        File.Delete(m_strDemagConfigFile);
                        if (m_bUpdVersion)
                        {
                            m_strVersionDemag = m_strProgVersion;
                        } // if
                        else
                        {
                            m_bCnfRewrittenDemag = true;
                        }
                        this.bCreate_demag_cnf_file();
                        bRead_demag_cnf_file();
                    }
                } // if
                else
                {
                    // A missing demag file is created with the built-in step table and then read
                    // back. That fills m_alDemagPhaseCurrent for bGet_demag_current_levels.
                    if (m_bUpdVersion)
                    {
                        m_strVersionDemag = m_strProgVersion;
                    } // if
                    bCreate_demag_cnf_file();
                    bRead_demag_cnf_file();
                }
            }
            catch (Exception e)
            {
                m_strErr = e.Message;
                b_ret = false;
            } // catch

            return (b_ret);
        } // bRead_demag_cnf_file

        //**********************************************************
        //*  Write demag configuration file.
        //**********************************************************

        public bool bWrite_demag()
        {
            // Rebuilds the demag path, then updates the existing file. A missing file is not
            // created: Load throws, and false is returned.
            m_strDemagConfigFile = strMake_config_file_name(c_strDefDemagFileName);
            return (bWrite_demag_cnf_file());

        } // bWrite_demag


        private bool bWrite_demag_cnf_file()
        {
            // Updates only Version, PctTargetIDemag and Demag in the existing demag file. The
            // DemagSteps case leaves that element untouched, so a step table edited in the file is
            // kept. Any exception is stored in m_strErr and turned into false.
            bool b_ret;
            XmlDocument doc = null;

            try
            {

                doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(m_strDemagConfigFile);
                doc.PreserveWhitespace = true;
                for (int iTag = 0; iTag < m_strXMLTagsDemag.Length; iTag++)
                {
                    XmlNodeList l_lst = doc.GetElementsByTagName(m_strXMLTagsDemag[iTag]);
                    if (l_lst.Count > 0)
                    {
                        if (l_lst.Count > 0)
                        {
                            // find if each tag has been stored.
                            switch (l_lst[0].Name)
                            {
                                case c_strVersion:
                                    l_lst[0].InnerText = m_strVersionDemag;
                                    break;
                                case c_strPctTargetIDemag:
                                    l_lst[0].InnerText = m_uiPctTargetIDemag.ToString();
                                    break;
                                case c_strDemag:
                                    l_lst[0].InnerText = m_strDemag;
                                    break;
                                case c_strDemagSteps:
                                    break;
                            } // switch
                        } // if
                    } // for
                } // for
                XmlTextWriter xtw = new XmlTextWriter(m_strDemagConfigFile, System.Text.Encoding.UTF8);
                xtw.Formatting = Formatting.Indented;
                doc.WriteTo(xtw);              // Write doc
                xtw.Flush();
                xtw.Close();
                b_ret = true;
            } // try
            catch (Exception e)
            {
                m_strErr = e.Message;
                b_ret = false;
            } // catch


            return (b_ret);
        } // bWrite_demag_cnf_file

        //*  Create demag configuration file.
        private bool bCreate_demag_cnf_file()
        {
            // Writes a fresh demag file with root MTO3xx, the three scalar settings, and a
            // DemagSteps element that holds explanatory comments followed by the default phase
            // current rows. Each row is current, level for MTO_250, then level for other types,
            // with "0" meaning the current does not apply to that type.
            bool b_ret;
            XmlDocument doc = null;

            try
            {

                doc = new XmlDocument();
                XmlDeclaration dec = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
                XmlElement root = doc.DocumentElement;
                doc.InsertBefore(dec, root);

                XmlElement elemMain = doc.CreateElement(string.Empty, "MTO3xx", string.Empty);
                doc.AppendChild(elemMain);

                vAdd_element(c_strVersion, m_strVersionDemag, doc);
                vAdd_element(c_strPctTargetIDemag, m_uiPctTargetIDemag.ToString(), doc);
                vAdd_element(c_strDemag, m_strDemag, doc);
                // The steps go in as markup through vAdd_element, so the leading comments become
                // comment nodes, which vGet_demag_currents collects apart from the PhaseCurrent
                // rows. Rows alternate in sign and shrink in size. bGet_demag_current_levels
                // relies on this order, since it starts at the first row small enough.
                string strDemagSteps =
                        "<!-- Each demag section starts with the current level, it must have 1 decimal place. -->" +
                        "<!-- Each element is consists of: current,MTO250 control level,MTO210 control level -->" +
                        "<!-- The current must be specifed with at least one decimal place. -->" +
                        "<!--   If a current doesn't apply to the MTO type, the control level is 0. -->" +
                        "<!--   For example: 50A doesn't apply to a MTO210 so its current control level is 0: 50.0,H,0 -->" +
                        "<PhaseCurrent>-35.0,H,0</PhaseCurrent>" +
                        "<PhaseCurrent>20.0,H,0</PhaseCurrent>" +
                        "<PhaseCurrent>-10.0,MH,H</PhaseCurrent>" +
                        "<PhaseCurrent>6.0,MH,H</PhaseCurrent>" +
                        "<PhaseCurrent>-3.5,MH,H</PhaseCurrent>" +
                        "<PhaseCurrent>2.0,MH,H</PhaseCurrent>" +
                        "<PhaseCurrent>-1.0,ML,MH</PhaseCurrent>" +
                        "<PhaseCurrent>0.6,ML,MH</PhaseCurrent>" +
                        "<PhaseCurrent>-0.35,ML,MH</PhaseCurrent>" +
                        "<PhaseCurrent>0.2,ML,MH</PhaseCurrent>" +
                        "<PhaseCurrent>-0.1,L,ML</PhaseCurrent>" +
                        "<PhaseCurrent>0.06,L,ML</PhaseCurrent>" +
                        "<PhaseCurrent>-0.035,L,ML</PhaseCurrent>" +
                        "<PhaseCurrent>0.02,L,ML</PhaseCurrent>" +
                        "<PhaseCurrent>-0.01,L,L</PhaseCurrent>" +
                        "<PhaseCurrent>0.008,0,L</PhaseCurrent>" +
                        "<PhaseCurrent>-0.006,0,L</PhaseCurrent>" +
                        "<PhaseCurrent>0.005,0,L</PhaseCurrent>" +
                        "<PhaseCurrent>-0.004,0,L</PhaseCurrent>" +
                        "<PhaseCurrent>0.003,0,L</PhaseCurrent>" +
                        "<PhaseCurrent>-0.002,0,L</PhaseCurrent>" +
                        "<PhaseCurrent>0.001,0,L</PhaseCurrent>";
                vAdd_element(c_strDemagSteps, strDemagSteps, doc);

                XmlTextWriter xtw = new XmlTextWriter(m_strDemagConfigFile, System.Text.Encoding.UTF8);
                xtw.Formatting = Formatting.Indented;
                doc.WriteTo(xtw);
                xtw.Flush();
                xtw.Close();
                b_ret = true;
            } // try
            catch (Exception e)
            {
                m_strErr = e.Message;
                b_ret = false;
            } // catch


            return (b_ret);
        } // bCreate_demag_cnf_file

        /// <summary>
        /// Clears both demag lists, records the text of the comments at the start of DemagSteps,
        /// then keeps the text of each later child named PhaseCurrent, in order.
        /// </summary>
        private void vGet_demag_currents(XmlNodeList elemList)
        {
            // Add demag info to ArrayLists.
            m_alDemagComment.Clear();
            m_alDemagPhaseCurrent.Clear();

            System.Xml.XmlNode node = elemList.Item(0);

            int i;
            // Leading comments.
            for (i = 0; i < node.ChildNodes.Count; i++)
            {
                // Stops at the first non-comment child. XmlDocument drops insignificant whitespace
                // by default, so the indentation written by the writers does not appear here as
                // nodes.
                if (node.ChildNodes[i].NodeType != System.Xml.XmlNodeType.Comment)
                    break;
                m_alDemagComment.Add(node.ChildNodes[i].InnerText);
            } // for
            while (i < node.ChildNodes.Count)
            {
                string s = node.ChildNodes[i].InnerText;
                // Comments after the first row have the node name "#comment" and fail this test,
                // so they are dropped.
                if (node.ChildNodes[i].Name == c_strPhaseCurrent)
                {
                    m_alDemagPhaseCurrent.Add(s);
                } // if
                i++;
            } // while
        } // vGet_demag_currents

        /// <summary>
        /// Writes the stability percentages as StablePct elements. When the list is empty, it
        /// writes six defaults from 99.5 to 99.95.
        /// </summary>
        public string strWrite_stability_percents()
        {
            int i;
            string str_el = "";

            if (m_alStabilityPercents.Count > 0)
            {
                for (i = 0; i < m_alStabilityPercents.Count; i++)
                {
                    str_el = str_el + strFmt_XML_element(c_strStablePct, m_alStabilityPercents[i].ToString(), "");
                } // for
            } // if
            else
            {
                str_el =
                    "<StablePct>99.5</StablePct>" +
                    "<StablePct>99.6</StablePct>" +
                    "<StablePct>99.7</StablePct>" +
                    "<StablePct>99.8</StablePct>" +
                    "<StablePct>99.9</StablePct>" +
                    "<StablePct>99.95</StablePct>";
            } // else
            return (str_el);
        } // strWrite_stability_percents

        /// <summary>
        /// Writes the last-digit choices as StableLD elements. When the list is empty, it writes
        /// ten defaults from 0 to 9.
        /// </summary>
        public string strWrite_stability_last_digits()
        {
            int i;
            string str_el = "";

            if (m_alStabilityLastDigits.Count > 0)
            {
                for (i = 0; i < m_alStabilityLastDigits.Count; i++)
                {
                    str_el = str_el + strFmt_XML_element(c_strStableLD, m_alStabilityLastDigits[i].ToString(), "");
                } // for
            } // if
            else
            {
                str_el =
                    "<StableLD>0</StableLD>" +
                    "<StableLD>1</StableLD>" +
                    "<StableLD>2</StableLD>" +
                    "<StableLD>3</StableLD>" +
                    "<StableLD>4</StableLD>" +
                    "<StableLD>5</StableLD>" +
                    "<StableLD>6</StableLD>" +
                    "<StableLD>7</StableLD>" +
                    "<StableLD>8</StableLD>" +
                    "<StableLD>9</StableLD>";
            } // else
            return (str_el);
        } // strWrite_stability_last_digits

        /// <summary>
        /// Keeps the text of each child of the first StablePercent element, in order, whatever the
        /// child's name.
        /// </summary>
        private void vGet_stability_percents(XmlNodeList elemList)
        {
            int i = 0;
            string s;
            this.m_alStabilityPercents.Clear();

            System.Xml.XmlNode node = elemList.Item(0);
            System.Xml.XmlNode childNode = node.FirstChild;

            i = 0;
            while (i < node.ChildNodes.Count)
            {
                s = node.ChildNodes[i].InnerText;
                m_alStabilityPercents.Add(s);
                i++;
            } // while
        } // vGet_stability_percents

        /// <summary>
        /// Returns a new array copied from the file's list with true, or the shared
        /// m_strPctStability array with false. The out parameter is never null.
        /// </summary>
        public bool bGet_stability_percents(out string[] strPercents)
        {
            bool bRet = false;

            if ((this.m_alStabilityPercents != null) && (m_alStabilityPercents.Count > 0))
            {
                strPercents = new string[m_alStabilityPercents.Count];
                for (int i = 0; i < m_alStabilityPercents.Count; i++)
                {
                    strPercents[i] = m_alStabilityPercents[i].ToString();
                }
                bRet = true;
            } // if
            else
            {
                strPercents = m_strPctStability;
                bRet = false;
            } // else
            return (bRet);
        } // bGet_stability_percent

        /// <summary>
        /// Keeps the text of each child of the first StableLastDigit element, in order, whatever
        /// the child's name.
        /// </summary>
        private void vGet_stability_last_digits(XmlNodeList elemList)
        {
            int i = 0;
            string str;
            this.m_alStabilityLastDigits.Clear();

            System.Xml.XmlNode node = elemList.Item(0);
            System.Xml.XmlNode childNode = node.FirstChild;

            i = 0;
            while (i < node.ChildNodes.Count)
            {
                str = node.ChildNodes[i].InnerText;
                m_alStabilityLastDigits.Add(str);
                i++;
            } // while
        } // vGet_stability_last_digits

        /// <summary>
        /// Returns a copied array with true when the file supplied last digits. Otherwise it
        /// returns the shared m_strLastDigitStability array with false.
        /// </summary>
        public bool bGet_stability_last_digits(out string[] strLastDigits)
        {
            bool bRet;

            if ((this.m_alStabilityLastDigits != null) && (m_alStabilityLastDigits.Count > 0))
            {
                strLastDigits = new string[m_alStabilityLastDigits.Count];
                for (int i = 0; i < m_alStabilityLastDigits.Count; i++)
                {
                    strLastDigits[i] = m_alStabilityLastDigits[i].ToString();
                }
                bRet = true;
            } // if
            else
            {
                strLastDigits = m_strLastDigitStability;
                bRet = false;
            } // else
            return (bRet);
        } // bGet_stability_last_digits

        /// <summary>
        /// Public, but bRead_cnf_file calls it with the node list for Settings. It reads known
        /// child names from the first element and ignores the rest. A DryOutDuration or
        /// DryOutInterval that converts to zero is replaced by the field defaults 6 and 1, so a
        /// zero never reaches the rest of the program from the file.
        /// </summary>
        public void vGet_settings(XmlNodeList elemList)
        {
            System.Xml.XmlNode node = elemList.Item(0);
            System.Xml.XmlNode childNode = node.FirstChild;

            for (int i = 0; i < node.ChildNodes.Count; i++)
            {
                string value = node.ChildNodes[i].InnerText;
                switch (node.ChildNodes[i].Name)
                {
                    case c_strAmbTemp:
                        m_strAmbTemp = value;
                        break;
                    case c_strAmbResistance:
                        m_strAmbResistance = value;
                        break;
                    case c_strAmbResistanceUnits:
                        m_strAmbResistanceUnits = value;
                        break;
                    case c_strMaterial:
                        m_strMaterial = value;
                        break;
                    case c_strGraphType:
                        m_strGraphType = value;
                        break;
                    case c_strDryOutWinding:
                        m_strDryOutWinding = value;
                        break;
                    case c_strDryOutDuration:
                        m_iDryOutDuration = clsMConvert.iConvert_to_int(value);
                        if (m_iDryOutDuration == 0)
                        {
                            m_iDryOutDuration = 6;
                        } // if
                        break;
                    case c_strDryOutInterval:
                        m_iDryOutInterval = clsMConvert.iConvert_to_int(value);
                        if (m_iDryOutInterval == 0)
                        {
                            m_iDryOutInterval = 1;
                        } // if
                        break;
                } // switch node.ChildNodes
            }
        }

        /// <summary>
        /// Always emits all eight children in fixed order, with text unescaped. A field containing
        /// &amp; or &lt; would therefore make the markup assignment in the create or update path
        /// throw and the save return false.
        /// </summary>
        public string strWrite_settings()
        {
            string str_el = "";
            str_el = strFmt_XML_element(c_strAmbTemp, m_strAmbTemp, "");
            str_el += strFmt_XML_element(c_strAmbResistance, m_strAmbResistance, "");
            str_el += strFmt_XML_element(c_strAmbResistanceUnits, m_strAmbResistanceUnits, "");
            str_el += strFmt_XML_element(c_strMaterial, m_strMaterial, "");
            str_el += strFmt_XML_element(c_strGraphType, m_strGraphType, "");
            str_el += strFmt_XML_element(c_strDryOutWinding, m_strDryOutWinding, "");
            str_el += strFmt_XML_element(c_strDryOutDuration, m_iDryOutDuration.ToString(), "");
            str_el += strFmt_XML_element(c_strDryOutInterval, m_iDryOutInterval.ToString(), "");
            return (str_el);
        } // strWrite_settings
    } // class clsConfig
} // namespace
