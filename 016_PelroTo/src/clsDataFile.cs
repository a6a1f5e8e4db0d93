/*
 * Builds the results of a test run from in-memory measurements and writes them to disk and to the
 * test log. The measurements sit in m_clsaTapData, with one clsTapData per tap or per cycle.
 * vInit_tap_data sizes that array and vSet_taps labels it. bWrite turns the measurements, plus
 * version, calibration, error and command data, into DataTemp.xml. bSetup_data_files then copies
 * that file to Data.xml, writes the DataReady.txt marker holding the sequence number, and keeps a
 * capped folder of backup copies. vWrite_to_log_file writes the same content as indented text to a
 * caller's stream, and the dry-out writers export one resistance and temperature per entry as XML
 * or as tab-separated text.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;

using DorroNix;

namespace PelroTo
{

    #region CLASS: clsDataFile

    /*========================================================================**
    **
    ** CLASS: clsDataFile
    **
    ** DESCR: This class holds the data file contents.
    **
    **========================================================================*/
    public class clsDataFile
    {
        #region ENUMS...
        /// <summary>
        /// bWrite reads this only when m_iErrNum is 0. INVALID and COMLETE keep error number 0 and
        /// use m_strErrDesc as the description. NO_ACTION and INCOMPLETE are written as error
        /// numbers 1 and 2, with m_strActionStatus as the description.
        /// </summary>
        public enum eActionStatus
        {
            INVALID = 0,        // Default value meaning that the status wasn't set
            NO_ACTION = 1,      // No action was expected to take data
            INCOMPLETE = 2,     // Action data is incomplete
            COMLETE = 3         // Action is complete
        }

        // Heat run: the winding columns (1-based test parts) and their number
        public enum ePhase
        {
            /// <summary>
            /// The values start at 1, so PHASE_2 and PHASE_3 are 2 and 3. Subtract 1 before using a
            /// phase as an index into an array of PHASE_ARRAY_SIZE slots.
            /// </summary>
            PHASE_1 = 1,
            PHASE_2,
            PHASE_3
        }

        /// <summary>
        /// PHASE_ARRAY_SIZE is defined as NUM_PHASES, so both are 3 and change together.
        /// </summary>
        public enum eConsts
        {
            NUM_PHASES = 3,
            PHASE_ARRAY_SIZE = NUM_PHASES
        }
        #endregion

        #region CONSTS...
        /// <summary>
        /// Sentinel for a reading that was not taken. Every writer here compares against it with
        /// exact equality and then writes an empty value. A missing reading must therefore be
        /// stored as exactly this number, not as something computed near it.
        /// </summary>
        public const double c_dInvalidMeasurement = -100000.0;
        /// <summary>
        /// Same value as INCOMPLETE (2). Because it is positive, bWrite writes it as the error
        /// number and takes the description from m_strActionStatus, not m_strErrDesc.
        /// </summary>
        public const int c_iStartNotMade = (int)eActionStatus.INCOMPLETE;           // m_iErrNum of a heat run stopped before its end
        /// <summary>
        /// Same value as NO_ACTION (1). bWrite handles it the same way as c_iStartNotMade: a
        /// positive number with m_strActionStatus as its description.
        /// </summary>
        public const int c_iNoValidPntsCollected = (int)eActionStatus.NO_ACTION;    // m_iErrNum of a heat run with no reading
        /// <summary>
        /// bWriteDataReady deletes and recreates this marker with the sequence number.
        /// bSetup_data_files writes it only after it has copied the finished file to Data.xml.
        /// </summary>
        private const string c_strDataReadyFile = "DataReady.txt";   // File to signal IG that data file is written
        /// <summary>
        /// Final name of the results file. bSetup_data_files produces it by copying DataTemp.xml
        /// over it.
        /// </summary>
        private const string c_strDataFile = "Data.xml";
        /// <summary>
        /// Root passed to clsUtils.strSet_file_name for backup copies. vMaintain_data_files counts
        /// only files matching "Data*.xml", so backup names must keep this root to be pruned.
        /// </summary>
        private const string c_strDataFileRoot = "Data";
        private const string c_strDataFileTemp = "DataTemp.xml";     // Temporary file used until fully written
        /// <summary>
        /// Subfolder of m_strPath for backup copies. If it cannot be created, bSetup_data_files
        /// writes the backups into m_strPath itself.
        /// </summary>
        private const string c_strDataFileBackupDir = "MTOData";
        /// <summary>
        /// Highest number of backup files vMaintain_data_files keeps; it deletes the oldest beyond
        /// this count.
        /// </summary>
        public const int c_iMaxNumDataFiles = 20;
        /// <summary>
        /// From here on the constants are the element and attribute names of the results and
        /// dry-out files. Renaming any of them changes the file format that every reader of those
        /// files sees.
        /// </summary>
        private const string c_strMTOData = "MTOData";
        private const string c_strVersion = "Version";
        private const string c_strMTOTest = "MTOTest";
        private const string c_strFirmware = "Firmware";
        private const string c_strSerialNumber = "SerialNumber";
        private const string c_strSeqNum = "SeqNum";
        private const string c_strError = "Error";
        private const string c_strNumber = "Number";
        private const string c_strDescription = "Description";
        private const string c_strData = "Data";
        private const string c_strTap = "Tap";
        private const string c_strDateTime = "DateTime";
        private const string c_strCurrent = "Current";
        private const string c_strVoltage = "Voltage";
        private const string c_strVh = "Vh";
        private const string c_strVx = "Vx";
        private const string c_strConnection = "Connection";
        private const string c_strValue = "Value";
        private const string c_strResistance = "Resistance";
        private const string c_strTRh = "TRh";
        private const string c_strTRx = "TRx";
        private const string c_strSettled = "Settled";
        private const string c_strH = "H";
        private const string c_strX = "X";
        private const string c_strBreakb4Make = "Breakb4Make";
        private const string c_strDuration = "Duration";
        private const string c_strInterval = "Interval";
        private const string c_strT0 = "T0";
        private const string c_strResultsDataFile = "DataFile";
        private const string c_strRelativeTime = "RelativeTime";
        private const string c_strIh = "Ih";
        private const string c_strIx = "Ix";
        private const string c_strStatus = "Status";
        /// <summary>
        /// Values of the Status attribute on settled-value elements: P when the reading's pass flag
        /// is set, F otherwise.
        /// </summary>
        private const string c_strPass = "P";
        private const string c_strFail = "F";
        private const string c_strCalibData = "CalibData";
        /// <summary>
        /// On the MTO_250 model, Calib10mA and Calib100mA are left out, and Calib25A, Calib50A and
        /// the two low-side voltage entries are added.
        /// </summary>
        private const string c_str10mA = "Calib10mA";
        private const string c_str100mA = "Calib100mA";
        private const string c_str1A = "Calib1A";
        private const string c_str10A = "Calib10A";
        private const string c_str25A = "Calib25A";
        private const string c_str50A = "Calib50A";        
        private const string c_str2_5V = "Calib2_5V";
        private const string c_str25V = "Calib25V";
        private const string c_str2_5V_LowSide = "Calib2_5V_LowSide";
        private const string c_str25V_LowSide = "Calib25V_LowSide";
        private const string c_strCalibDate = "Date";
        private const string c_strTemperature = "Temperature";
        /// <summary>
        /// Root passed to clsUtils.strSet_file_name when the dry-out export path is first built.
        /// </summary>
        private const string c_strDryOutDataFileName = "DataDryOut";
        private const string c_strDryOutData = "DryOutData";
        private const string c_strSettings = "Settings";
        private const string c_strAmbTemp = "AmbTemp";
        private const string c_strAmbResistance = "AmbResistance";
        private const string c_strMaterial = "Material";
        private const string c_strDryOutWinding = "DryOutWinding";
        private const string c_strDryOutDuration = "DryOutDuration";
        private const string c_strDryOutInterval = "DryOutInterval";
        /// <summary>
        /// Attribute that carries the unit text on the Resistance and Temperature elements of the
        /// dry-out XML.
        /// </summary>
        private const string c_strUnits = "Units";
        /// <summary>
        /// The dry-out XML has two Row elements: the first holds the Settings block and the second
        /// holds every Data entry.
        /// </summary>
        private const string c_strRow = "Row";
        #endregion

        #region MEMBERS...
        // Data file for serial test, data file for OffLine testing is kept in m_clsOLTest
        public int m_iNumTaps;
        /// <summary>
        /// Set only when vInit_tap_data receives a positive count. While it is above 0, the writers
        /// treat an entry with an empty m_strDateTime as not measured.
        /// </summary>
        public int m_iNumCycles;        // # of cycles for endurance test
        /// <summary>
        /// Written to SeqNum in the XML, to the log, and as the only line of DataReady.txt, so the
        /// marker and the data file can be matched.
        /// </summary>
        public int m_iSeqNum;
        /// <summary>
        /// 0 means no error; bWrite then derives the error block from m_easStatus. A positive value
        /// takes its description from m_strActionStatus and a negative one from m_strErrDesc.
        /// </summary>
        public int m_iErrNum;
        /// <summary>
        /// Each public write method clears this at its start and fills it with the exception or
        /// error text when it fails. Callers read it after a false return.
        /// </summary>
        public string m_strErr = "";
        /// <summary>
        /// Folder for every file written here; paths are built by joining it and a file name with a
        /// backslash. When it is empty, bWrite writes nothing and returns false, while the dry-out
        /// writers return true without writing.
        /// </summary>
        public string m_strPath = "";
        public string m_strMTOTestVersion = "";
        public string m_strFirmwareVersion = "";
        public string m_strSerialNumber = "";
        public string m_strErrDesc = "";
        /// <summary>
        /// One entry per tap, or one per cycle while m_iNumCycles is above 0. vInit_tap_data
        /// allocates it, and every writer walks it in index order.
        /// </summary>
        public clsTapData[] m_clsaTapData;
        public string m_strT0 = "";
        public string m_strResultsDataFile = "";
        /// <summary>
        /// Break-before-make sensitivity per column: sensitivity 1 serves H1 and X1, 2 serves H2
        /// and X2, and 3 serves H3 and X3. A value of 0 is reported as 200, and 0xFFFFFFFF leaves
        /// the XML value empty.
        /// </summary>
        public uint m_uiBreakB4MakeSensitivity1;
        public uint m_uiBreakB4MakeSensitivity2;
        public uint m_uiBreakB4MakeSensitivity3;

        /// <summary>
        /// Read by bWrite only when m_iErrNum is 0, to choose the error number and description.
        /// </summary>
        public eActionStatus m_easStatus;

        // Used with IG
        private string m_strBackupDataFilePath = "";
        /// <summary>
        /// When false, the writers stop at the first unmeasured entry of a cycle test. When true,
        /// bWrite and the log skip unmeasured entries one by one and keep going. The dry-out
        /// writers ignore this flag and always stop.
        /// </summary>
        public bool m_bContinuation;   // Flag to indicate continuation of test from prior testing.
                                       // Test data timestamps matching inital T0 and there is
                                       // room in the current data file for more results.
        public DorroNix.clsCmdFile m_clsCF;
        /// <summary>
        /// Connection labels. A non-empty label makes bWrite and the log emit current, voltage and
        /// resistance for that connection, always in the order H, H1, H2, X, X1, X2. The dry-out
        /// writers read only m_strConnH and m_strConnX.
        /// </summary>
        public string m_strConnH = "";
        public string m_strConnH1 = "";
        public string m_strConnH2 = "";
        public string m_strConnX = "";
        public string m_strConnX1 = "";
        public string m_strConnX2 = "";

        /// <summary>
        /// bWrite resets it and vWrite_value overwrites it for each good value.
        /// vWrite_value_log_file formats with whatever it holds, and an empty format string gives
        /// the general numeric format.
        /// </summary>
        private string m_strFmt = "";       // Format used in PelroTo
        /// <summary>
        /// Description written to the error block when m_iErrNum is positive, or when m_iErrNum is
        /// 0 and m_easStatus is NO_ACTION or INCOMPLETE.
        /// </summary>
        public string m_strActionStatus = "";

        /// <summary>
        /// Full path of the dry-out export. It is built on first use and then reused by both
        /// dry-out writers, so later exports overwrite the same file.
        /// </summary>
        private string m_strDryOutDataFileName = "";
        #endregion
        #region CTORS...
        /*========================================================================**
        **
        ** CTOR: clsDataFile()
        **
        ** DESCR: Initialize data memebers
        **
        **========================================================================*/
        public clsDataFile(string strPath)
        {
                // Leaves m_clsaTapData null. vInit_tap_data must run before any writer walks the
                // tap array; vSet_taps only logs when the array is null.
                m_strPath = strPath;
        }

        /*========================================================================**
        **
        ** CTOR: clsDataFile()
        **
        ** DESCR: Initialize data memebers
        **
        **========================================================================*/
        public clsDataFile(int iNumTaps, int iNumCycles, string strPath)
        {
            m_strPath = strPath;
            // Allocates the tap array at once, so the object is ready for vSet_taps and the
            // writers.
            vInit_tap_data(iNumTaps, iNumCycles);
        }
        #endregion
        #region OTHER METHODS...
        /*========================================================================**
        **
        ** METHOD: vInit_tap_data
        **
        ** DESCR: Initialize data memebers
        **
        **========================================================================*/
        public void vInit_tap_data(int iNumTaps, int iNumCycles)
        {
            // Stores the count as given, so a requested 0 stays 0 here even though the array below
            // gets one slot.
            this.m_iNumTaps = iNumTaps;
            if (iNumTaps == 0)
            {
                // Guarantees at least one slot when no cycles are set: 0 taps and 0 cycles give an
                // array of length 1.
                iNumTaps = 1;
            }

            int i;
            int iTaps;
            // A cycle test sizes the array by cycles and ignores the tap count, so 5 taps and 100
            // cycles give 100 entries. A zero or negative cycle count leaves m_iNumCycles at
            // whatever it held before.
            if (iNumCycles > 0)
            {
                this.m_iNumCycles = iNumCycles;
                iTaps = iNumCycles;
            }
            else
            {
                iTaps = iNumTaps;
            }
            // Replaces any earlier array, so taps, timestamps and readings from a previous
            // initialisation are dropped.
            this.m_clsaTapData = new clsTapData[iTaps];
            for (i = 0; i < iTaps; i++)
            {
                // Every slot gets its own object, so the writers can read each entry without null
                // checks.
                this.m_clsaTapData[i] = new clsTapData();
            }
        }

        /*========================================================================**
        **
        ** METHOD: bWrite()
        **
        ** DESCR: Write the data to the output file.
        **
        **========================================================================*/
        public bool bWrite()
        {
            // Returns true only after a whole document has been written. A failed attempt, whether
            // XmlWriter.Create returned null or an exception was thrown, adds one to iTries and
            // waits a second. The fourth failure stores the message in m_strErr and leaves the
            // loop returning false, so there are at most four attempts about a second apart.
            bool bResult = false;
            XmlWriter xw = null;
            XmlWriterSettings xws;
            string strPathAndFileTemp = "";
            int iTries = 0;

            this.m_strErr = "";
            if (this.m_strPath != "")
            {
                // Writes to the temporary name only. bSetup_data_files later copies it to
                // Data.xml, so Data.xml is replaced only by a file that has been fully written.
                strPathAndFileTemp = this.m_strPath + "\\" + c_strDataFileTemp;
                while (!bResult)
                {
                    try
                    {
                        // Make sure there isn't any data
                        if (File.Exists(strPathAndFileTemp))
                        {
                            // Removes the previous attempt or run, so the file holds only this
                            // call's data.
                            File.Delete(strPathAndFileTemp);
                        }

                        // Write the data
                        xws = new XmlWriterSettings();
                        xws.Indent = true;
                        xws.Encoding = Encoding.UTF8;
                        // Indented UTF-8 output.
                        xw = XmlWriter.Create(strPathAndFileTemp, xws);
                        if (xw != null)
                        {
                            xw.WriteStartDocument();
                            // The command data from m_clsCF, when present, goes first under the
                            // MTOData root, ahead of the Version block.
                            xw.WriteStartElement(c_strMTOData);
                            if (this.m_clsCF != null)
                            {
                                this.m_clsCF.bWriteCmd(xw);
                            }
                            xw.WriteStartElement(c_strVersion);
                            xw.WriteElementString(c_strMTOTest, this.m_strMTOTestVersion);
                            xw.WriteElementString(c_strFirmware, this.m_strFirmwareVersion);
                            xw.WriteElementString(c_strSerialNumber, this.m_strSerialNumber);
                            xw.WriteFullEndElement();

                            // Write calib information
                            xw.WriteStartElement(c_strCalibData);
                            // Calibration values come from the global Program.clsEEPrm, not from
                            // this object. Each is written with seven decimals using
                            // Program.s_nfiUS.
                            xw.WriteElementString(c_strCalibDate, Program.clsEEPrm.m_strCalibDate);
                            // On other models the current levels map straight across: Low to 10mA,
                            // MedLow to 100mA, MedHi to 1A and Hi to 10A.
                            if (Program.s_eMTOModel != eMTOModel.MODEL_MTO_250)
                            {
                                xw.WriteElementString(c_str10mA, Program.clsEEPrm.m_fCalICtrlLevLow.ToString("N7", Program.s_nfiUS));
                                xw.WriteElementString(c_str100mA, Program.clsEEPrm.m_fCalICtrlLevMedLow.ToString("N7", Program.s_nfiUS));
                            }
                            // On MTO_250 the levels shift: MedLow is written as 1A, MedHi as 10A,
                            // Hi25A as 25A and Hi as 50A, and the low-side voltage pair is added.
                            // vWrite_to_log_file follows the same mapping.
                            xw.WriteElementString(c_str1A, (Program.s_eMTOModel == eMTOModel.MODEL_MTO_250 ? Program.clsEEPrm.m_fCalICtrlLevMedLow : Program.clsEEPrm.m_fCalICtrlLevMedHi).ToString("N7", Program.s_nfiUS));
                            xw.WriteElementString(c_str10A, (Program.s_eMTOModel == eMTOModel.MODEL_MTO_250 ? Program.clsEEPrm.m_fCalICtrlLevMedHi : Program.clsEEPrm.m_fCalICtrlLevHi).ToString("N7", Program.s_nfiUS));
                            if (Program.s_eMTOModel == eMTOModel.MODEL_MTO_250)
                            {
                                xw.WriteElementString(c_str25A, Program.clsEEPrm.m_fCalICtrlLevHi25A.ToString("N7", Program.s_nfiUS));
                                xw.WriteElementString(c_str50A, Program.clsEEPrm.m_fCalICtrlLevHi.ToString("N7", Program.s_nfiUS));
                            }
                            xw.WriteElementString(c_str2_5V, Program.clsEEPrm.m_fCal2_5V.ToString("N7", Program.s_nfiUS));
                            xw.WriteElementString(c_str25V, Program.clsEEPrm.m_fCal25V.ToString("N7", Program.s_nfiUS));
                            if (Program.s_eMTOModel == eMTOModel.MODEL_MTO_250)
                            {
                                xw.WriteElementString(c_str2_5V_LowSide, Program.clsEEPrm.m_fCal2_5V_LowSide.ToString("N7", Program.s_nfiUS));
                                xw.WriteElementString(c_str25V_LowSide, Program.clsEEPrm.m_fCal25V_LowSide.ToString("N7", Program.s_nfiUS));
                            }
                            xw.WriteFullEndElement();

                            xw.WriteElementString(c_strSeqNum, this.m_iSeqNum.ToString(Program.s_nfiUS));
                            xw.WriteStartElement(c_strError);
                            // Traced cases: error 0 with status INCOMPLETE writes Number 2 with
                            // m_strActionStatus; error 0 with status COMLETE writes Number 0 with
                            // m_strErrDesc; error 5 writes 5 with m_strActionStatus; error -3
                            // writes -3 with m_strErrDesc.
                            if (this.m_iErrNum == 0)
                            {
                                if (this.m_easStatus == eActionStatus.INVALID ||
                                     this.m_easStatus == eActionStatus.COMLETE)
                                {
                                    xw.WriteElementString(c_strNumber, this.m_iErrNum.ToString(Program.s_nfiUS));
                                    xw.WriteElementString(c_strDescription, this.m_strErrDesc);
                                }
                                else
                                {
                                    xw.WriteElementString(c_strNumber, ((int)this.m_easStatus).ToString(Program.s_nfiUS));
                                    xw.WriteElementString(c_strDescription, this.m_strActionStatus);
                                }
                            }
                            else
                            {
                                xw.WriteElementString(c_strNumber, this.m_iErrNum.ToString(Program.s_nfiUS));
                                if (this.m_iErrNum > 0)
                                {
                                    xw.WriteElementString(c_strDescription, this.m_strActionStatus);
                                }
                                else
                                {
                                    xw.WriteElementString(c_strDescription, this.m_strErrDesc);
                                }
                            }
                            xw.WriteFullEndElement();   // Error
                            xw.WriteElementString(c_strT0, this.m_strT0);
                            xw.WriteElementString(c_strResultsDataFile, this.m_strResultsDataFile);
                            // vWrite_value sets it again for each good value. If no good value is
                            // written during this call, it stays empty for any log output that
                            // follows.
                            this.m_strFmt = "";   // Force recompute for a test
                            // Entry selection rule. With m_iNumCycles at 0, every entry is
                            // written. With cycles and no continuation, the first entry without a
                            // timestamp ends the loop, and entries after it are dropped even if
                            // they hold data. With continuation, each such entry is skipped and
                            // the loop goes on.
                            foreach (clsTapData TD in this.m_clsaTapData)
                            {
                                // For continuation data set, only output taps that were actually measured
                                if ((this.m_iNumCycles > 0) && (TD.m_strDateTime == ""))
                                {
                                    if (!this.m_bContinuation)
                                    {
                                        break;
                                    }
                                }
                                else
                                {
                                    xw.WriteStartElement(c_strData);
                                    // A tap number of 0 is written as an empty Tap element rather
                                    // than "0".
                                    if (TD.m_iTap != 0)
                                    {
                                        xw.WriteElementString(c_strTap, TD.m_iTap.ToString(Program.s_nfiUS));
                                    }
                                    else
                                    {
                                        xw.WriteElementString(c_strTap, "");
                                    }
                                    xw.WriteElementString(c_strDateTime, TD.m_strDateTime);
                                    xw.WriteElementString(c_strRelativeTime, TD.m_strRelativeTime);
                                    xw.WriteStartElement(c_strCurrent);
                                    // Each enabled connection gets one block holding Connection
                                    // and Value. A connection with an empty label produces no
                                    // element, so Current holds between zero and three Ih and Ix
                                    // elements each.
                                    if (this.m_strConnH != "")
                                    {
                                        xw.WriteStartElement(c_strIh);
                                        xw.WriteElementString(c_strConnection, this.m_strConnH);
                                        // Each connection has a single measurement status that
                                        // validates its current, voltage and resistance alike, so
                                        // one bad status blanks all three of its values.
                                        vWrite_value(TD.m_dCurrentH, TD.m_eMeasStsH, xw);
                                        xw.WriteFullEndElement();   // Ih
                                    }
                                    if (this.m_strConnH1 != "")
                                    {
                                        xw.WriteStartElement(c_strIh);
                                        xw.WriteElementString(c_strConnection, this.m_strConnH1);
                                        vWrite_value(TD.m_dCurrentH1, TD.m_eMeasStsH1, xw);
                                        xw.WriteFullEndElement();   // Ih
                                    }
                                    if (this.m_strConnH2 != "")
                                    {
                                        xw.WriteStartElement(c_strIh);
                                        xw.WriteElementString(c_strConnection, this.m_strConnH2);
                                        vWrite_value(TD.m_dCurrentH2, TD.m_eMeasStsH2, xw);
                                        xw.WriteFullEndElement();   // Ih
                                    }
                                    if (this.m_strConnX != "")
                                    {
                                        xw.WriteStartElement(c_strIx);
                                        xw.WriteElementString(c_strConnection, this.m_strConnX);
                                        vWrite_value(TD.m_dCurrentX, TD.m_eMeasStsX, xw);
                                        xw.WriteFullEndElement();   // Ix
                                    }
                                    if (this.m_strConnX1 != "")
                                    {
                                        xw.WriteStartElement(c_strIx);
                                        xw.WriteElementString(c_strConnection, this.m_strConnX1);
                                        vWrite_value(TD.m_dCurrentX1, TD.m_eMeasStsX1, xw);
                                        xw.WriteFullEndElement();   // Ix
                                    }
                                    if (this.m_strConnX2 != "")
                                    {
                                        xw.WriteStartElement(c_strIx);
                                        xw.WriteElementString(c_strConnection, this.m_strConnX2);
                                        vWrite_value(TD.m_dCurrentX2, TD.m_eMeasStsX2, xw);
                                        xw.WriteFullEndElement();   // Ix
                                    }
                                    xw.WriteFullEndElement();   // Current
                                    xw.WriteStartElement(c_strVoltage);
                                    if (this.m_strConnH != "")
                                    {
                                        xw.WriteStartElement(c_strVh);
                                        xw.WriteElementString(c_strConnection, this.m_strConnH);
                                        vWrite_value(TD.m_dVH, TD.m_eMeasStsH, xw);
                                        xw.WriteFullEndElement();   // Vh
                                    }
                                    if (this.m_strConnH1 != "")
                                    {
                                        xw.WriteStartElement(c_strVh);
                                        xw.WriteElementString(c_strConnection, this.m_strConnH1);
                                        vWrite_value(TD.m_dVH1, TD.m_eMeasStsH1, xw);
                                        xw.WriteFullEndElement();   // Vh
                                    }
                                    if (this.m_strConnH2 != "")
                                    {
                                        xw.WriteStartElement(c_strVh);
                                        xw.WriteElementString(c_strConnection, this.m_strConnH2);
                                        vWrite_value(TD.m_dVH2, TD.m_eMeasStsH2, xw);
                                        xw.WriteFullEndElement();   // Vh
                                    }
                                    if (this.m_strConnX != "")
                                    {
                                        xw.WriteStartElement(c_strVx);
                                        xw.WriteElementString(c_strConnection, this.m_strConnX);
                                        vWrite_value(TD.m_dVX, TD.m_eMeasStsX, xw);
                                        xw.WriteFullEndElement();   // Vx
                                    }
                                    if (this.m_strConnX1 != "")
                                    {
                                        xw.WriteStartElement(c_strVx);
                                        xw.WriteElementString(c_strConnection, this.m_strConnX1);
                                        vWrite_value(TD.m_dVX1, TD.m_eMeasStsX1, xw);
                                        xw.WriteFullEndElement();   // Vx
                                    }
                                    if (this.m_strConnX2 != "")
                                    {
                                        xw.WriteStartElement(c_strVx);
                                        xw.WriteElementString(c_strConnection, this.m_strConnX2);
                                        vWrite_value(TD.m_dVX2, TD.m_eMeasStsX2, xw);
                                        xw.WriteFullEndElement();   // Vx
                                    }
                                    xw.WriteFullEndElement();   // Voltage
                                    xw.WriteStartElement(c_strResistance);
                                    if (this.m_strConnH != "")
                                    {
                                        xw.WriteStartElement(c_strTRh);
                                        xw.WriteElementString(c_strConnection, this.m_strConnH);
                                        vWrite_value(TD.m_dTRH, TD.m_eMeasStsH, xw);
                                        // Every resistance block writes the same per-entry
                                        // temperature, gated by that connection's status. It is
                                        // non-empty only under the DryOut action.
                                        vWrite_temperature(TD.m_dTemperature, TD.m_eMeasStsH, xw);
                                        xw.WriteFullEndElement();   // TRh
                                    }
                                    if (this.m_strConnH1 != "")
                                    {
                                        xw.WriteStartElement(c_strTRh);
                                        xw.WriteElementString(c_strConnection, this.m_strConnH1);
                                        vWrite_value(TD.m_dTRH1, TD.m_eMeasStsH1, xw);
                                        vWrite_temperature(TD.m_dTemperature, TD.m_eMeasStsH1, xw);
                                        xw.WriteFullEndElement();   // TRh
                                    }
                                    if (this.m_strConnH2 != "")
                                    {
                                        xw.WriteStartElement(c_strTRh);
                                        xw.WriteElementString(c_strConnection, this.m_strConnH2);
                                        vWrite_value(TD.m_dTRH2, TD.m_eMeasStsH2, xw);
                                        vWrite_temperature(TD.m_dTemperature, TD.m_eMeasStsH2, xw);
                                        xw.WriteFullEndElement();   // TRh
                                    }
                                    if (this.m_strConnX != "")
                                    {
                                        xw.WriteStartElement(c_strTRx);
                                        xw.WriteElementString(c_strConnection, this.m_strConnX);
                                        vWrite_value(TD.m_dTRX, TD.m_eMeasStsX, xw);
                                        vWrite_temperature(TD.m_dTemperature, TD.m_eMeasStsX, xw);
                                        xw.WriteFullEndElement();   // TRx
                                    }
                                    if (this.m_strConnX1 != "")
                                    {
                                        xw.WriteStartElement(c_strTRx);
                                        xw.WriteElementString(c_strConnection, this.m_strConnX1);
                                        vWrite_value(TD.m_dTRX1, TD.m_eMeasStsX1, xw);
                                        vWrite_temperature(TD.m_dTemperature, TD.m_eMeasStsX1, xw);
                                        xw.WriteFullEndElement();   // TRx
                                    }
                                    if (this.m_strConnX2 != "")
                                    {
                                        xw.WriteStartElement(c_strTRx);
                                        xw.WriteElementString(c_strConnection, this.m_strConnX2);
                                        vWrite_value(TD.m_dTRX2, TD.m_eMeasStsX2, xw);
                                        vWrite_temperature(TD.m_dTemperature, TD.m_eMeasStsX2, xw);
                                        xw.WriteFullEndElement();   // TRx
                                    }
                                    xw.WriteFullEndElement();   // Resistance
                                    xw.WriteStartElement(c_strSettled);
                                    // H and X get separate settling data. Each produces a summary
                                    // element followed by three numbered elements, such as H, H1,
                                    // H2 and H3.
                                    vWrite_settled_value(c_strH, TD.m_structSDH, xw, null);
                                    vWrite_settled_value(c_strX, TD.m_structSDX, xw, null);
                                    xw.WriteFullEndElement();   // Settled
                                    xw.WriteStartElement(c_strBreakb4Make);
                                    // Each column pairs a sensitivity with the resistance of the
                                    // matching connection: H2 uses m_dTRH1 and X3 uses m_dTRX2.
                                    // The resistance only decides whether a value is written.
                                    vWrite_break_before_make("H1", this.m_uiBreakB4MakeSensitivity1,
                                                             TD.m_bBrkb4MakH1, TD.m_dTRH, xw, null);
                                    vWrite_break_before_make("H2", this.m_uiBreakB4MakeSensitivity2,
                                                             TD.m_bBrkb4MakH2, TD.m_dTRH1, xw, null);
                                    vWrite_break_before_make("H3", this.m_uiBreakB4MakeSensitivity3,
                                                             TD.m_bBrkb4MakH3, TD.m_dTRH2, xw, null);
                                    vWrite_break_before_make("X1", this.m_uiBreakB4MakeSensitivity1,
                                                             TD.m_bBrkb4MakX1, TD.m_dTRX, xw, null);
                                    vWrite_break_before_make("X2", this.m_uiBreakB4MakeSensitivity2,
                                                             TD.m_bBrkb4MakX2, TD.m_dTRX1, xw, null);
                                    vWrite_break_before_make("X3", this.m_uiBreakB4MakeSensitivity3,
                                                             TD.m_bBrkb4MakX3, TD.m_dTRX2, xw, null);
                                    xw.WriteFullEndElement();   // Breakb4Make

                                    xw.WriteFullEndElement();   // Data
                                }   // End if ((this.m_iNumCycles > 0) && (TD.m_strDateTime == ""))...else
                            }   // End foreach (clsTapData TD in this.m_clsaTapData)

                            // Success ends the while loop once the writer below has been closed.
                            bResult = true;
                        }
                        else // if (xw != null)
                        {
                            // XmlWriter.Create gave no writer. The attempt is counted and the
                            // method waits a second; after three retries it gives up with the
                            // data-file error text.
                            iTries++;
                            if (iTries <= 3)
                            {
                                System.Threading.Thread.Sleep(1000);
                            }
                            else
                            {
                                this.m_strErr = Program.s_clsErr.strGet_error(DorroNix.eError.ERR_DATA_FILE) + "\n" +
                                                Program.s_clsLang.strGet_text(eLanguageID.DATA_CANT_BE_SAVED);
                                break;
                            }
                        }
                    }
                    catch (Exception Except)
                    {
                        // Any exception during an attempt, even one part way through the document,
                        // counts as a failed try. The next attempt deletes the temporary file and
                        // rewrites it from the start.
                        iTries++;
                        if (iTries <= 3)
                        {
                            System.Threading.Thread.Sleep(1000);
                        }
                        else
                        {
                            bResult = false;
                            this.m_strErr = Except.Message + "\n" +
                                            Program.s_clsLang.strGet_text(eLanguageID.DATA_CANT_BE_SAVED);
                            break;
                        }
                    }   // End try...catch
                    if (xw != null)
                    {
                        // Closing flushes the document to disk. The one-second pause follows every
                        // close, including the successful one.
                        xw.Close();        // Close the output file
                        System.Threading.Thread.Sleep(1000);
                    }
                }   // End while (!bResult)
            }   // End if (this.m_strPath != "")
            // False when m_strPath is empty or every attempt failed.
            return (bResult);
        }

        /*========================================================================**
        **
        ** METHOD: vWrite_value
        **
        ** DESCR: Write the value to the file if measurement has been validated.
        **
        **========================================================================*/
        private void vWrite_value(double dValue,
            eMeasurementStatus eMS, XmlWriter xw)
        {
            // Blanks the value when it equals the sentinel or its status is anything but MS_GOOD,
            // so a stored number with a bad status is not written to the XML.
            if ((dValue == c_dInvalidMeasurement) || eMS != eMeasurementStatus.MS_GOOD)
            {
                xw.WriteElementString(c_strValue, "");   // No measurement or unvalidated measurement
            }
            else
            {
                // As a side effect, stores the format in m_strFmt for vWrite_value_log_file. Since
                // strResistance_fmt returns "N8", 0.0123456789 is written as 0.01234568.
                this.m_strFmt = strResistance_fmt(Program.s_clsIO.m_uIControl, dValue);
                xw.WriteElementString(c_strValue, dValue.ToString(this.m_strFmt, Program.s_nfiUS));
            }
        }

        /*========================================================================**
        **
        ** METHOD: vWrite_temperature
        **
        ** DESCR: Write the temperature to the file.
        **
        **========================================================================*/
        private void vWrite_temperature(double dValue, eMeasurementStatus eMS, XmlWriter xw)
        {
            // The Temperature element is always written, and is empty when strFmt_temperature
            // returns an empty string.
            xw.WriteElementString(c_strTemperature, strFmt_temperature(dValue, eMS));
        }
        private string strFmt_temperature(double dValue, eMeasurementStatus eMS)
        {
            string strResult;
            // Requires m_clsCF to be set. Only the action "DryOut", matched exactly and
            // case-sensitively, gets a temperature; every other action gets an empty string.
            if (this.m_clsCF.m_strAction == "DryOut")
            {
                if ((dValue == c_dInvalidMeasurement) || eMS != eMeasurementStatus.MS_GOOD)
                {
                    strResult = "";   // No measurement or unvalidated measurement
                }
                else
                {
                    // One decimal, so 23.46 becomes 23.5.
                    strResult = dValue.ToString("N1", Program.s_nfiUS);
                }
            }
            else
            {
                strResult = "";
            }
            return (strResult);
        }

        /*========================================================================**
        **
        ** METHOD: vWrite_settled_value
        **
        ** DESCR: Write the settled value to the file if it's valid.
        **
        **========================================================================*/
        private void vWrite_settled_value(string strHeader, clsTapData.structSettlingData sTD,
                                          XmlWriter xw, StreamWriter sw)
        {
            // Reduces three settling readings to one summary, then writes the summary followed by
            // each reading. Output goes to whichever of xw and sw is not null; the calls in this
            // class always pass one of them with null for the other.
            double dSettled = 0.0;
            int iDisplayMinutes = 0;   // Index for percent display
            int iDisplayMinutes1 = 0;  // Specific minute values for percent display
            int iDisplayMinutes2 = 0;
            int iDisplayMinutes3 = 0;
            int iNumDecPlaces = 0;
            bool bPass = false;
            string strStatus;

            // Selection rule. When m_clsCF.m_bLastDigitPct is false, the smallest valid reading
            // wins; when it is true, the reading with the largest absolute value wins. The pass
            // flag and decimal places always follow the chosen reading. Examples: false with 5.0,
            // 3.2 and the sentinel picks 3.2 and m_bPass2; true with -40 and 25 picks -40.
            if (sTD.m_dSettled1 != c_dInvalidMeasurement)
            {
                dSettled = sTD.m_dSettled1;
                bPass = sTD.m_bPass1;
                iNumDecPlaces = sTD.m_iNumDecPlaces1;
                if (sTD.m_dSettled2 != c_dInvalidMeasurement)
                {
                    if (((!this.m_clsCF.m_bLastDigitPct) && (sTD.m_dSettled2 < dSettled)) ||
                        (this.m_clsCF.m_bLastDigitPct && Math.Abs(sTD.m_dSettled2) > Math.Abs(dSettled)))
                    {
                        dSettled = sTD.m_dSettled2;
                        bPass = sTD.m_bPass2;
                        iNumDecPlaces = sTD.m_iNumDecPlaces2;
                    }
                }
                if (sTD.m_dSettled3 != c_dInvalidMeasurement)
                {
                    if (((!this.m_clsCF.m_bLastDigitPct) && (sTD.m_dSettled3 < dSettled)) ||
                        (this.m_clsCF.m_bLastDigitPct && Math.Abs(sTD.m_dSettled3) > Math.Abs(dSettled)))
                    {
                        dSettled = sTD.m_dSettled3;
                        bPass = sTD.m_bPass3;
                        iNumDecPlaces = sTD.m_iNumDecPlaces3;
                    }
                }
            }
            else if (sTD.m_dSettled2 != c_dInvalidMeasurement)
            {
                // When reading 1 is missing, the starting value is the absolute value of reading
                // 2, so a negative reading 2 turns positive before reading 3 is compared. With
                // m_bLastDigitPct false, readings (missing, -7, 4) give 4, because 4 < 7.
                dSettled = Math.Abs(sTD.m_dSettled2);
                bPass = sTD.m_bPass2;
                iNumDecPlaces = sTD.m_iNumDecPlaces2;
                if (sTD.m_dSettled3 != c_dInvalidMeasurement)
                {
                    if (((!this.m_clsCF.m_bLastDigitPct) && (sTD.m_dSettled3 < dSettled)) ||
                        (this.m_clsCF.m_bLastDigitPct && Math.Abs(sTD.m_dSettled3) > Math.Abs(dSettled)))
                    {
                        dSettled = sTD.m_dSettled3;
                        bPass = sTD.m_bPass3;
                        iNumDecPlaces = sTD.m_iNumDecPlaces3;
                    }
                }
            }
            else
            {
                // Reading 3 is taken as it is. When all three readings are missing it holds the
                // sentinel, and the summary is written empty.
                dSettled = sTD.m_dSettled3;
                bPass = sTD.m_bPass3;
                iNumDecPlaces = sTD.m_iNumDecPlaces3;
            }

            if (this.m_clsCF.m_bLastDigitPct)
            {
                // With m_bLastDigitPct set, the readings are treated as whole numbers scaled by
                // their decimal places and are rounded before formatting. Missing readings are
                // rounded too, but their results are used only when the reading is valid.
                iDisplayMinutes = (int)Math.Round(dSettled);
                iDisplayMinutes1 = (int)Math.Round(sTD.m_dSettled1);
                iDisplayMinutes2 = (int)Math.Round(sTD.m_dSettled2);
                iDisplayMinutes3 = (int)Math.Round(sTD.m_dSettled3);

            }
            else
            {
                iDisplayMinutes = 0;
                iDisplayMinutes1 = 0;
                iDisplayMinutes2 = 0;
                iDisplayMinutes3 = 0;
            }

            // Actual resuls in minutes
            if (xw != null)
            {
                // A missing summary becomes an empty element with no Status attribute.
                if (dSettled == c_dInvalidMeasurement)
                {
                    xw.WriteElementString(strHeader, "");
                }
                else
                {
                    xw.WriteStartElement(strHeader);
                    if (bPass)
                    {
                        xw.WriteAttributeString(c_strStatus, c_strPass);
                    }
                    else
                    {
                        xw.WriteAttributeString(c_strStatus, c_strFail);
                    }
                    if (this.m_clsCF.m_bLastDigitPct)
                    {
                        // With m_bLastDigitPct set the text comes from strFmt_settled_value;
                        // otherwise it is the raw value with seven decimals.
                        xw.WriteString(strFmt_settled_value(iNumDecPlaces, iDisplayMinutes));
                    }
                    else
                    {
                        xw.WriteString(dSettled.ToString("N7", Program.s_nfiUS));
                    }
                    xw.WriteEndElement();
                }
            }
            if (sw != null)
            {
                if (dSettled == c_dInvalidMeasurement)
                {
                    // Log lines are indented to sit under the Settled heading. In the raw-value
                    // form the summary line carries no P or F, while the numbered lines below
                    // always do.
                    sw.WriteLine("           " + strHeader + ": ");
                }
                else
                {
                    if (bPass)
                    {
                        strStatus = c_strPass;
                    }
                    else
                    {
                        strStatus = c_strFail;
                    }
                    if (this.m_clsCF.m_bLastDigitPct)
                    {
                        sw.WriteLine("           " + strHeader + ": " + strFmt_settled_value(iNumDecPlaces, iDisplayMinutes) + ", " + strStatus);
                    }
                    else
                    {
                        sw.WriteLine("           " + strHeader + ": " + dSettled.ToString("N7", Program.s_nfiUS));
                    }
                }
            }

            // Minute values
            if (xw != null)
            {
                // The numbered elements follow the summary and use the same rules per reading:
                // empty when missing, otherwise a Status attribute and the formatted value.
                if (sTD.m_dSettled1 == c_dInvalidMeasurement)
                {
                    xw.WriteElementString(strHeader + "1", "");
                }
                else
                {
                    xw.WriteStartElement(strHeader + "1");
                    if (sTD.m_bPass1)
                    {
                        xw.WriteAttributeString(c_strStatus, c_strPass);
                    }
                    else
                    {
                        xw.WriteAttributeString(c_strStatus, c_strFail);
                    }
                    if (this.m_clsCF.m_bLastDigitPct)
                    {
                        xw.WriteString(strFmt_settled_value(sTD.m_iNumDecPlaces1, iDisplayMinutes1));
                    }
                    else
                    {
                        xw.WriteString(sTD.m_dSettled1.ToString("N7", Program.s_nfiUS));
                    }
                    xw.WriteEndElement();
                }
                if (sTD.m_dSettled2 == c_dInvalidMeasurement)
                {
                    xw.WriteElementString(strHeader + "2", "");
                }
                else
                {
                    xw.WriteStartElement(strHeader + "2");
                    if (sTD.m_bPass2)
                    {
                        xw.WriteAttributeString(c_strStatus, c_strPass);
                    }
                    else
                    {
                        xw.WriteAttributeString(c_strStatus, c_strFail);
                    }
                    if (this.m_clsCF.m_bLastDigitPct)
                    {
                        xw.WriteString(strFmt_settled_value(sTD.m_iNumDecPlaces2, iDisplayMinutes2));
                    }
                    else
                    {
                        xw.WriteString(sTD.m_dSettled2.ToString("N7", Program.s_nfiUS));
                    }
                    xw.WriteEndElement();
                }
                if (sTD.m_dSettled3 == c_dInvalidMeasurement)
                {
                    xw.WriteElementString(strHeader + "3", "");
                }
                else
                {
                    xw.WriteStartElement(strHeader + "3");
                    if (sTD.m_bPass3)
                    {
                        xw.WriteAttributeString(c_strStatus, c_strPass);
                    }
                    else
                    {
                        xw.WriteAttributeString(c_strStatus, c_strFail);
                    }
                    if (this.m_clsCF.m_bLastDigitPct)
                    {
                        xw.WriteString(strFmt_settled_value(sTD.m_iNumDecPlaces3, iDisplayMinutes3));
                    }
                    else
                    {
                        xw.WriteString(sTD.m_dSettled3.ToString("N7", Program.s_nfiUS));
                    }
                    xw.WriteEndElement();
                }
            }
            if (sw != null)
            {
                // Log form of the numbered readings: an empty value after the colon when missing,
                // otherwise the value, a comma and P or F.
                if (sTD.m_dSettled1 == c_dInvalidMeasurement)
                {
                    sw.WriteLine("           " + strHeader + "1: ");
                }
                else
                {
                    if (sTD.m_bPass1)
                    {
                        strStatus = c_strPass;
                    }
                    else
                    {
                        strStatus = c_strFail;
                    }
                    if (this.m_clsCF.m_bLastDigitPct)
                    {
                        sw.WriteLine("           " + strHeader + "1: " + strFmt_settled_value(sTD.m_iNumDecPlaces1, iDisplayMinutes1) + ", " + strStatus);
                    }
                    else
                    {
                        sw.WriteLine("           " + strHeader + "1: " + sTD.m_dSettled1.ToString("N7", Program.s_nfiUS) + ", " + strStatus);
                    }
                }
                if (sTD.m_dSettled2 == c_dInvalidMeasurement)
                {
                    sw.WriteLine("           " + strHeader + "2: ");
                }
                else
                {
                    if (sTD.m_bPass2)
                    {
                        strStatus = c_strPass;
                    }
                    else
                    {
                        strStatus = c_strFail;
                    }
                    if (this.m_clsCF.m_bLastDigitPct)
                    {
                        sw.WriteLine("           " + strHeader + "2: " + strFmt_settled_value(sTD.m_iNumDecPlaces2, iDisplayMinutes2) + ", " + strStatus);
                    }
                    else
                    {
                        sw.WriteLine("           " + strHeader + "2: " + sTD.m_dSettled2.ToString("N7", Program.s_nfiUS) + ", " + strStatus);
                    }
                }
                if (sTD.m_dSettled3 == c_dInvalidMeasurement)
                {
                    sw.WriteLine("           " + strHeader + "3: ");
                }
                else
                {
                    if (sTD.m_bPass3)
                    {
                        strStatus = c_strPass;
                    }
                    else
                    {
                        strStatus = c_strFail;
                    }
                    if (this.m_clsCF.m_bLastDigitPct)
                    {
                        sw.WriteLine("           " + strHeader + "3: " + strFmt_settled_value(sTD.m_iNumDecPlaces3, iDisplayMinutes3) + ", " + strStatus);
                    }
                    else
                    {
                        sw.WriteLine("           " + strHeader + "3: " + sTD.m_dSettled3.ToString("N7", Program.s_nfiUS) + ", " + strStatus);
                    }
                }
            }
        }
        /// <summary>
        /// Turns a scaled whole number back into a decimal. For example, 1234 with 2 places becomes
        /// 12.34 and is printed with "N2". With 0 places it stays 1234, printed with the group
        /// separator of Program.s_nfiUS.
        /// </summary>
        private string strFmt_settled_value(int iNumDecPlaces, int iValue)
        {
            string strResult;

            double dValue = iValue;
            dValue /= Math.Pow(10.0, (double)iNumDecPlaces);
            strResult = dValue.ToString("N" + iNumDecPlaces.ToString(), Program.s_nfiUS);

            return (strResult);
        }

        /*========================================================================**
        **
        ** METHOD: vWrite_break_before_make
        **
        ** DESCR: Write the break before make value to the file if it's valid.
        **
        **========================================================================*/
        private void vWrite_break_before_make(string strElementName, uint uiSensitivity,
                                              bool bBrkBrMak, double dResistance, XmlWriter xw, StreamWriter sw)
        {
            string strMicroOhms;

            if (uiSensitivity == 0)
            {
                strMicroOhms = "200";   // Blank (aka 0) means no limit, use max sensitivity
            }
            else
            {
                strMicroOhms = uiSensitivity.ToString(Program.s_nfiUS);
            }
            if (xw != null)
            {
                // The XML value is empty when the resistance is missing or the sensitivity is
                // 0xFFFFFFFF. Otherwise it is the sensitivity, with F in front when the flag is
                // set: 50 gives "50" or "F50", and 0 gives "200" or "F200".
                if ((dResistance != c_dInvalidMeasurement) && (uiSensitivity != 0xFFFFFFFF))
                {
                    if (!bBrkBrMak)
                    {
                        xw.WriteElementString(strElementName, strMicroOhms);
                    }
                    else
                    {
                        xw.WriteElementString(strElementName, "F" + strMicroOhms);
                    }
                }
                else
                {
                    xw.WriteElementString(strElementName, "");
                }
                // This return makes the XML branch exclusive: when xw is given, sw is not written.
                return;
            }
            if (sw != null)
            {
                // The text form checks only the resistance and puts a space after F, as in "H1: F
                // 50".
                if (dResistance != c_dInvalidMeasurement)
                {
                    if (!bBrkBrMak)
                    {
                        sw.WriteLine("           " + strElementName + ": " + strMicroOhms);
                    }
                    else
                    {
                        sw.WriteLine("           " + strElementName + ": F " + strMicroOhms);
                    }
                }
                else
                {
                    sw.WriteLine("           " + strElementName + ":");
                }
            }
        }

        /*========================================================================**
        **
        ** METHOD: bDeleteDataReady()
        **
        ** DESCR: Deletes the data ready file that signals IG that the data
        **        file is ready.
        **
        **========================================================================*/
        public bool bDeleteDataReady()
        {
            // Returns true when the marker is absent or was removed. A failed delete sets m_strErr
            // and returns false, with no retry.
            bool bResult = true;
            string strPathAndFile = "";

            this.m_strErr = "";
            strPathAndFile = this.m_strPath + "\\" + c_strDataReadyFile;
            try
            {
                // If old file exists, delete it
                if (File.Exists(strPathAndFile))
                {
                    File.Delete(strPathAndFile);
                }
            }
            catch (Exception Except)
            {
                bResult = false;
                this.m_strErr = Except.Message + "\n" +
                                Program.s_clsLang.strGet_text(eLanguageID.DATA_CANT_BE_SAVED);
            }
            return (bResult);
        }

        /*========================================================================**
        **
        ** METHOD: bWriteDataReady()
        **
        ** DESCR: Writes the data ready file to signal IG that all the specified
        **        data in file has been read and can be re-ordered in sorted
        **        order.
        **
        **========================================================================*/
        public bool bWriteDataReady()
        {
            bool bResult = false;
            string strPathAndFile = "";
            StreamWriter sw = null;
            int iTries = 0;

            this.m_strErr = "";
            strPathAndFile = this.m_strPath + "\\" + c_strDataReadyFile;
            // Retries like bWrite: each exception adds a try and waits a second, and the fourth
            // failure stores the message in m_strErr and returns false.
            while (!bResult)
            {
                try
                {
                    // If old file exists, delete it so timestamp gets updated
                    if (File.Exists(strPathAndFile))
                    {
                        File.Delete(strPathAndFile);
                    }

                    // Create new file
                    sw = new StreamWriter(strPathAndFile);
                    if (sw != null)
                    {
                        // The marker holds only the sequence number, matching SeqNum in the data
                        // file just copied to Data.xml.
                        sw.WriteLine(this.m_iSeqNum.ToString(Program.s_nfiUS));
                        sw.Close();
                        bResult = true;
                    }
                    else
                    {
                        iTries++;
                        if (iTries <= 3)
                        {
                            System.Threading.Thread.Sleep(1000);
                        }
                        else
                        {
                            this.m_strErr = Program.s_clsErr.strGet_error(DorroNix.eError.ERR_DATA_READY_FILE) + "\n" +
                                            Program.s_clsLang.strGet_text(eLanguageID.DATA_CANT_BE_SAVED);
                            break;
                        }
                    }
                }
                catch (Exception Except)
                {
                    iTries++;
                    if (iTries <= 3)
                    {
                        System.Threading.Thread.Sleep(1000);
                    }
                    else
                    {
                        bResult = false;
                        this.m_strErr = Except.Message + "\n" +
                                        Program.s_clsLang.strGet_text(eLanguageID.DATA_CANT_BE_SAVED);
                        break;
                    }
                }   // End try...catch
            }   // End while (!bResult)
            return (bResult);
        }

        /*========================================================================**
        **
        ** METHOD: vSet_taps()
        **
        ** DESCR: Parses a string with comma separated taps and sets the taps into
        **        the array of taps.
        **
        **========================================================================*/
        public void vSet_taps(string strTaps, string strTapDesc)
        {
            int i;
            string[] astrTaps;
            string[] astrTapsDesc;
            char[] acSeparator = new char[] { ',' };

            // Logs the array size and the tap list before acting, including when the array is
            // null.
            if (this.m_clsaTapData == null)
            {
                clsLog.vLog("clsDataFile: vSet_taps(): m_clsaTapData: null, strTaps: " + strTaps);
            }
            else
            {
                clsLog.vLog("clsDataFile: vSet_taps(): m_clsaTapData: " + this.m_clsaTapData.Length.ToString(Program.s_nfiUS) + ", strTaps: " + strTaps);
            }

            // Nothing is set when the array is null or strTaps is empty. strTapDesc must not be
            // null, because it is split whenever strTaps is non-empty.
            if ((this.m_clsaTapData != null) && (strTaps != ""))
            {
                astrTaps = strTaps.Split(acSeparator);
                astrTapsDesc = strTapDesc.Split(acSeparator);
                // Set it into the array of taps
                if (astrTaps.Length > 1)
                {
                    // With several taps, each goes to the slot with the same index, so the array
                    // must have at least as many slots as there are taps. For example, "3,4,5"
                    // with "A,B" sets taps 3, 4 and 5 and descriptions A and B, and leaves the
                    // third description unchanged.
                    for (i = 0; i < astrTaps.Length; i++)
                    {
                        this.m_clsaTapData[i].m_iTap = DorroNix.clsMConvert.iConvert_to_int(astrTaps[i]);
                        if (i < astrTapsDesc.Length)
                        {
                            this.m_clsaTapData[i].m_strTapDesc = astrTapsDesc[i];
                        }
                    }
                }
                else
                {
                    // Tap is 0, set it for all devices
                    this.m_clsaTapData[0].m_iTap = DorroNix.clsMConvert.iConvert_to_int(astrTaps[0]);
                    // A single value is stored in the first slot only, along with the first
                    // description; the other slots keep their earlier taps.
                    this.m_clsaTapData[0].m_strTapDesc = astrTapsDesc[0];
                }
            }
        }

        /*========================================================================**
        **
        ** METHOD: vWrite_to_log_file
        **
        ** DESCR: Write the data to the test log file.
        **
        **========================================================================*/
        public void vWrite_to_log_file(StreamWriter sw)
        {
            // Writes to the caller's stream and neither flushes nor closes it. Unlike bWrite, the
            // error lines are m_iErrNum and m_strErrDesc as stored, with no status-based choice.
            this.m_strErr = "";
            sw.WriteLine("");
            sw.WriteLine("Test Results: ");
            sw.WriteLine("     Version:");
            sw.WriteLine("       MTOTest: " + this.m_strMTOTestVersion);
            sw.WriteLine("       Firmware: " + this.m_strFirmwareVersion);
            sw.WriteLine("       SerialNumber: " + this.m_strSerialNumber);
            sw.WriteLine("     CalibData:");
            sw.WriteLine("       Date: " + Program.clsEEPrm.m_strCalibDate);
            // Calibration lines use the same model-based mapping of current levels as bWrite.
            if (Program.s_eMTOModel != eMTOModel.MODEL_MTO_250)
            {
                sw.WriteLine("       Calib10mA: " + Program.clsEEPrm.m_fCalICtrlLevLow.ToString("N7", Program.s_nfiUS));
                sw.WriteLine("       Calib100mA: " + Program.clsEEPrm.m_fCalICtrlLevMedLow.ToString("N7", Program.s_nfiUS));
                sw.WriteLine("       Calib1A: " + Program.clsEEPrm.m_fCalICtrlLevMedHi.ToString("N7", Program.s_nfiUS));
                sw.WriteLine("       Calib10A: " + Program.clsEEPrm.m_fCalICtrlLevHi.ToString("N7", Program.s_nfiUS));
                sw.WriteLine("       Calib2_5V: " + Program.clsEEPrm.m_fCal2_5V.ToString("N7", Program.s_nfiUS));
                sw.WriteLine("       Calib25V: " + Program.clsEEPrm.m_fCal25V.ToString("N7", Program.s_nfiUS));
            }
            else
            {
                // To avoid adding configuration opions, 10mA and 100mA will be ignored in cfg file
                // insted the values will shift down to 1A => 25A, 10A => 50A 
                // then only 25A and 50A will be availeble, 25A will replace 1A and 50A will replace 10A 
                // need to replace it with the high Amp values to avoid adding config version 
                sw.WriteLine("       Calib1A: " + Program.clsEEPrm.m_fCalICtrlLevMedLow.ToString("N7", Program.s_nfiUS));
                sw.WriteLine("       Calib10A: " + Program.clsEEPrm.m_fCalICtrlLevMedHi.ToString("N7", Program.s_nfiUS));
                sw.WriteLine("       Calib25A: " + Program.clsEEPrm.m_fCalICtrlLevHi25A.ToString("N7", Program.s_nfiUS));
                sw.WriteLine("       Calib50A: " + Program.clsEEPrm.m_fCalICtrlLevHi.ToString("N7", Program.s_nfiUS));
                sw.WriteLine("       Calib2_5V: " + Program.clsEEPrm.m_fCal2_5V.ToString("N7", Program.s_nfiUS));
                sw.WriteLine("       Calib25V: " + Program.clsEEPrm.m_fCal25V.ToString("N7", Program.s_nfiUS));
                sw.WriteLine("       Calib2_5V_LowSide: " + Program.clsEEPrm.m_fCal2_5V_LowSide.ToString("N7", Program.s_nfiUS));
                sw.WriteLine("       Calib25V_LowSide: " + Program.clsEEPrm.m_fCal25V_LowSide.ToString("N7", Program.s_nfiUS));
            }
            sw.WriteLine("     SeqNum: " + this.m_iSeqNum.ToString(Program.s_nfiUS));
            sw.WriteLine("     Error:");
            sw.WriteLine("       Number: " + this.m_iErrNum.ToString(Program.s_nfiUS));
            sw.WriteLine("       Description: " + this.m_strErrDesc);
            sw.WriteLine("     T0: " + this.m_strT0);
            sw.WriteLine("     DataFile: " + this.m_strResultsDataFile);
            // Entries are chosen as in bWrite. The first unmeasured cycle entry ends the output
            // unless m_bContinuation is set, in which case it is skipped.
            foreach (clsTapData TD in this.m_clsaTapData)
            {
                // For continuation data set, only output taps that were actually measured
                if ((this.m_iNumCycles > 0) && (TD.m_strDateTime == ""))
                {
                    if (!this.m_bContinuation)
                    {
                        break;
                    }
                }
                else
                {
                    sw.WriteLine("     Data:");
                    if (TD.m_iTap != 0)
                    {
                        sw.WriteLine("       Tap: " + TD.m_iTap.ToString(Program.s_nfiUS));
                    }
                    else
                    {
                        sw.WriteLine("       Tap: ");
                    }
                    sw.WriteLine("       DateTime: " + TD.m_strDateTime);
                    sw.WriteLine("       RelativeTime: " + TD.m_strRelativeTime);

                    sw.WriteLine("       Current:");
                    if (this.m_strConnH != "")
                    {
                        sw.WriteLine("         Ih:");
                        sw.WriteLine("           Connection: " + this.m_strConnH);
                        // Log values check only the sentinel, not the measurement status. Their
                        // number format is whatever m_strFmt holds from the last bWrite.
                        vWrite_value_log_file(TD.m_dCurrentH, sw);
                    }
                    if (this.m_strConnH1 != "")
                    {
                        sw.WriteLine("         Ih:");
                        sw.WriteLine("           Connection: " + this.m_strConnH1);
                        vWrite_value_log_file(TD.m_dCurrentH1, sw);
                    }
                    if (this.m_strConnH2 != "")
                    {
                        sw.WriteLine("         Ih:");
                        sw.WriteLine("           Connection: " + this.m_strConnH2);
                        vWrite_value_log_file(TD.m_dCurrentH2, sw);
                    }
                    if (this.m_strConnX != "")
                    {
                        sw.WriteLine("         Ix:");
                        sw.WriteLine("           Connection: " + this.m_strConnX);
                        vWrite_value_log_file(TD.m_dCurrentX, sw);
                    }
                    if (this.m_strConnX1 != "")
                    {
                        sw.WriteLine("         Ix:");
                        sw.WriteLine("           Connection: " + this.m_strConnX1);
                        vWrite_value_log_file(TD.m_dCurrentX1, sw);
                    }
                    if (this.m_strConnX2 != "")
                    {
                        sw.WriteLine("         Ix:");
                        sw.WriteLine("           Connection: " + this.m_strConnX2);
                        vWrite_value_log_file(TD.m_dCurrentX2, sw);
                    }
                    sw.WriteLine("       Voltage:");
                    if (this.m_strConnH != "")
                    {
                        sw.WriteLine("         Vh:");
                        sw.WriteLine("           Connection: " + this.m_strConnH);
                        vWrite_value_log_file(TD.m_dVH, sw);
                    }
                    if (this.m_strConnH1 != "")
                    {
                        sw.WriteLine("         Vh:");
                        sw.WriteLine("           Connection: " + this.m_strConnH1);
                        vWrite_value_log_file(TD.m_dVH1, sw);
                    }
                    if (this.m_strConnH2 != "")
                    {
                        sw.WriteLine("         Vh:");
                        sw.WriteLine("           Connection: " + this.m_strConnH2);
                        vWrite_value_log_file(TD.m_dVH2, sw);
                    }
                    if (this.m_strConnX != "")
                    {
                        sw.WriteLine("         Vx:");
                        sw.WriteLine("           Connection: " + this.m_strConnX);
                        vWrite_value_log_file(TD.m_dVX, sw);
                    }
                    if (this.m_strConnX1 != "")
                    {
                        sw.WriteLine("         Vx:");
                        sw.WriteLine("           Connection: " + this.m_strConnX1);
                        vWrite_value_log_file(TD.m_dVX1, sw);
                    }
                    if (this.m_strConnX2 != "")
                    {
                        sw.WriteLine("         Vx:");
                        sw.WriteLine("           Connection: " + this.m_strConnX2);
                        vWrite_value_log_file(TD.m_dVX2, sw);
                    }
                    sw.WriteLine("       Resistance:");
                    if (this.m_strConnH != "")
                    {
                        sw.WriteLine("         TRh:");
                        sw.WriteLine("           Connection: " + this.m_strConnH);
                        vWrite_value_log_file(TD.m_dTRH, sw);
                        // The temperature is printed whenever both it and this connection's
                        // resistance are valid, whatever the action.
                        vWrite_temperature_log_file(TD.m_dTemperature, TD.m_dTRH, sw);
                    }
                    if (this.m_strConnH1 != "")
                    {
                        sw.WriteLine("         TRh:");
                        sw.WriteLine("           Connection: " + this.m_strConnH1);
                        vWrite_value_log_file(TD.m_dTRH1, sw);
                        vWrite_temperature_log_file(TD.m_dTemperature, TD.m_dTRH1, sw);
                    }
                    if (this.m_strConnH2 != "")
                    {
                        sw.WriteLine("         TRh:");
                        sw.WriteLine("           Connection: " + this.m_strConnH2);
                        vWrite_value_log_file(TD.m_dTRH2, sw);
                        vWrite_temperature_log_file(TD.m_dTemperature, TD.m_dTRH2, sw);
                    }
                    if (this.m_strConnX != "")
                    {
                        sw.WriteLine("         TRx:");
                        sw.WriteLine("           Connection: " + this.m_strConnX);
                        vWrite_value_log_file(TD.m_dTRX, sw);
                        vWrite_temperature_log_file(TD.m_dTemperature, TD.m_dTRX, sw);
                    }
                    if (this.m_strConnX1 != "")
                    {
                        sw.WriteLine("         TRx:");
                        sw.WriteLine("           Connection: " + this.m_strConnX1);
                        vWrite_value_log_file(TD.m_dTRX1, sw);
                        vWrite_temperature_log_file(TD.m_dTemperature, TD.m_dTRX1, sw);
                    }
                    if (this.m_strConnX2 != "")
                    {
                        sw.WriteLine("         TRx:");
                        sw.WriteLine("           Connection: " + this.m_strConnX2);
                        vWrite_value_log_file(TD.m_dTRX2, sw);
                        vWrite_temperature_log_file(TD.m_dTemperature, TD.m_dTRX2, sw);
                    }
                    sw.WriteLine("         Settled:");
                    // Passing null for the XmlWriter sends the settled and break-before-make
                    // output to the log stream only.
                    vWrite_settled_value(c_strH, TD.m_structSDH, null, sw);
                    vWrite_settled_value(c_strX, TD.m_structSDX, null, sw);
                    sw.WriteLine("         Breakb4Make:");
                    vWrite_break_before_make("H1", this.m_uiBreakB4MakeSensitivity1,
                                             TD.m_bBrkb4MakH1, TD.m_dTRH, null, sw);
                    vWrite_break_before_make("H2", this.m_uiBreakB4MakeSensitivity2,
                                             TD.m_bBrkb4MakH2, TD.m_dTRH1, null, sw);
                    vWrite_break_before_make("H3", this.m_uiBreakB4MakeSensitivity3,
                                             TD.m_bBrkb4MakH3, TD.m_dTRH2, null, sw);
                    vWrite_break_before_make("X1", this.m_uiBreakB4MakeSensitivity1,
                                             TD.m_bBrkb4MakX1, TD.m_dTRX, null, sw);
                    vWrite_break_before_make("X2", this.m_uiBreakB4MakeSensitivity2,
                                             TD.m_bBrkb4MakX2, TD.m_dTRX1, null, sw);
                    vWrite_break_before_make("X3", this.m_uiBreakB4MakeSensitivity3,
                                             TD.m_bBrkb4MakX3, TD.m_dTRX2, null, sw);
                }   // End if ((this.m_iNumCycles > 0) && (TD.m_strDateTime == ""))...else
            }   // End foreach (clsTapData TD in this.m_clsaTapData)
        }   // End vWrite_to_log_file()...

        /*========================================================================**
        **
        ** METHOD: vWrite_value_log_file
        **
        ** DESCR: Write the value to the log file if measurement has been validated.
        **
        **========================================================================*/
        private void vWrite_value_log_file(double dValue, StreamWriter sw)
        {
            if (dValue == c_dInvalidMeasurement)
            {
                sw.WriteLine("           Value: ");   // No measurement or unvalidated measurement
            }
            else
            {
                // With m_strFmt at "N8", 1.5 prints as 1.50000000; with an empty m_strFmt it
                // prints as 1.5.
                sw.WriteLine("           Value: " + dValue.ToString(this.m_strFmt, Program.s_nfiUS));
            }
        }   // End vWrite_value_log_file()...

        /*========================================================================**
        **
        ** METHOD: vWrite_temperature_log_file
        **
        ** DESCR: Write the temperature to the log file.
        **
        **========================================================================*/
        private void vWrite_temperature_log_file(double dTemp, double dResistance, StreamWriter sw)
        {
            // Both readings must be present; unlike strFmt_temperature, the action is not checked
            // here.
            if ((dTemp == c_dInvalidMeasurement) || (dResistance == c_dInvalidMeasurement))
            {
                sw.WriteLine("           Temperature: ");   // No measurement or unvalidated measurement
            }
            else
            {
                sw.WriteLine("           Temperature: " + dTemp.ToString("N1", Program.s_nfiUS));
            }
        }   // End vWrite_temperature_log_file()

        /*========================================================================**
        **
        ** METHOD: bSetup_data_files()
        **
        ** DESCR: Copies the temporary output file into Data.xml, so that it can
        **        be accessed when the DataReady signal is written. Also copies
        **        the file into the Backup directory and maintains the storage in
        **        that directory. Writes the DataReady file. This prepares all
        **        the data for storage and the signal that it's ready.
        **
        **========================================================================*/
        public bool bSetup_data_files()
        {
            // Order matters: Data.xml is replaced before DataReady.txt is written, so the marker
            // appears only once the finished file is in place. DataTemp.xml must already exist
            // from bWrite; if it does not, the copy throws and the method returns false with the
            // message.
            bool bResult = true;
            string strPathAndFileTemp = "";
            string strPathAndFile = "";
            string strPath = "";

            this.m_strErr = "";
            try
            {
                strPathAndFileTemp = this.m_strPath + "\\" + c_strDataFileTemp;
                strPathAndFile = this.m_strPath + "\\" + c_strDataFile;
                File.Copy(strPathAndFileTemp, strPathAndFile, true);
                // A failed marker write makes the result false, but the backup steps still run.
                bResult = bWriteDataReady();
                // Write the backup copy
                strPath = this.m_strPath + "\\" + c_strDataFileBackupDir;
                if (!Directory.Exists(strPath))
                {
                    try
                    {
                        Directory.CreateDirectory(strPath);
                        // Remembers the folder used for backups, so vMaintain_data_files prunes
                        // the same place.
                        this.m_strBackupDataFilePath = strPath;
                    }
                    catch (Exception)
                    {
                        // Just try to write to the main folder
                        this.m_strBackupDataFilePath = this.m_strPath;
                    }
                }
                else
                {
                    // Exists from a prior run
                    this.m_strBackupDataFilePath = strPath;
                }
                // clsUtils.strSet_file_name builds the backup name from the root and "xml". The
                // copy overwrites any existing file of that name.
                strPathAndFile = clsUtils.strSet_file_name(c_strDataFileRoot, "xml");
                strPathAndFile = this.m_strBackupDataFilePath + "\\" + strPathAndFile;
                File.Copy(strPathAndFileTemp, strPathAndFile, true);
                // Pruning runs after the new copy is in place, so the new file counts toward the
                // limit.
                vMaintain_data_files();
            }
            catch (Exception Except)
            {
                bResult = false;
                // Any exception from the copies, the folder creation path or pruning replaces
                // m_strErr with its own message, including an error text set earlier by
                // bWriteDataReady.
                this.m_strErr = Except.Message;
            }
            return (bResult);
        }   // End bSetup_data_files()...

        /*========================================================================**
        **
        ** METHOD: vMaintain_data_files()
        **
        ** DESCR: Maintains the number of files, so that they don't grow too
        **        large.
        **========================================================================*/
        public void vMaintain_data_files()
        {
            int i;
            int iNumFilesToDelete;
            string[] asFiles = null;

            // Needs m_strBackupDataFilePath, which only bSetup_data_files sets.
            asFiles = Directory.GetFiles(this.m_strBackupDataFilePath, "Data*.xml");
            // Example: 23 matching files give 3 deletions; 20 or fewer delete nothing.
            if (asFiles.Length > c_iMaxNumDataFiles)
            {
                // Delete the files over the specified max and keep the newest
                System.DateTime[] adt = new System.DateTime[asFiles.Length];
                for (i = 0; i < asFiles.Length; i++)
                {
                    // Directory.GetLastWriteTime also accepts file paths and returns each file's
                    // last modification time.
                    adt[i] = Directory.GetLastWriteTime(asFiles[i]);
                }
                // Sorts both arrays together by time; the deletion loop depends on the oldest
                // entries coming first.
                clsUtils.vSort_files_by_date_time(ref adt, ref asFiles);
                iNumFilesToDelete = asFiles.Length - c_iMaxNumDataFiles;
                if (iNumFilesToDelete > 0)
                {
                    for (i = 0; i < iNumFilesToDelete; i++)
                    {
                        File.Delete(asFiles[i]);      // Delete the oldest files
                    }
                }
            }
        }   // End vMaintain_data_files()...

        /*========================================================================**
        **
        ** METHOD: strResistance_fmt()
        **
        ** DESCR: Returns the format string used for measurement values.
        **
        **========================================================================*/
        public static string strResistance_fmt(ushort uIControl, double dValue)
        {
            // Both parameters are ignored, so every measurement value gets eight decimals.
            string strResult = "N8";

            return (strResult);
        }   // End strResistance_fmt()...
        #endregion
        #region DRYOUT METHODS...
        /*========================================================================**
        **
        ** METHOD: bWrite_dryout_spreadsheet_file()
        **
        ** DESCR: Writes the dry out spreadsheet data either as XML or csv.
        **
        **========================================================================*/
        public bool bWrite_dryout_spreadsheet_file()
        {
            bool bResult;
            // The type comparison ignores case. Any other setting returns false without writing a
            // file or changing m_strErr.
            if (Program.s_clsCfg.m_strDryOutDataFileType.ToUpper() == "XML")
            {
                bResult = bWrite_dryout_xml_file();
            }
            else if (Program.s_clsCfg.m_strDryOutDataFileType.ToUpper() == "CSV")
            {
                bResult = bWrite_dryout_csv_file();
            }
            else
            {
                bResult = false;                            // File creation failed / canceled
            }
            return (bResult);
        }   // End bWrite_dryout_spreadsheet_file()...

        /*========================================================================**
        **
        ** METHOD: bWrite_dryout_xml_file()
        **
        ** DESCR: Writes the dry out spreadsheet data as XML that matches the
        **        template for the GraphCtrl.
        **
        **========================================================================*/
        private bool bWrite_dryout_xml_file()
        {
            // Starts true, so an empty m_strPath returns true with no file written. A failure
            // inside the try logs the path and message, sets m_strErr and returns false.
            bool bResult = true;
            string strUnits;
            clsMMath.eMeasurementUnits eUnits;
            int iInterval;
            double dResistance;
            eMeasurementStatus eMS;
            XmlWriter xw = null;
            XmlWriterSettings xws;
            this.m_strErr = "";
            if (this.m_strPath != "")
            {
                if (this.m_strDryOutDataFileName == "")
                {
                    // Built only while the field is still empty, so an export of either kind
                    // reuses a path that is already set.
                    this.m_strDryOutDataFileName = this.m_strPath + "\\" + clsUtils.strSet_file_name(c_strDryOutDataFileName, "XML");
                }
                try
                {
                    // Make sure there isn't already a file
                    if (File.Exists(this.m_strDryOutDataFileName))
                    {
                        // Removes an earlier export at the same path before writing.
                        File.Delete(this.m_strDryOutDataFileName);
                    }

                    // Write the data
                    xws = new XmlWriterSettings();
                    xws.Indent = true;
                    xws.Encoding = Encoding.UTF8;
                    xw = XmlWriter.Create(this.m_strDryOutDataFileName, xws);
                    if (xw != null)
                    {
                        xw.WriteStartDocument();
                        xw.WriteStartElement(c_strDryOutData);
                        xw.WriteStartElement(c_strRow);
                        xw.WriteStartElement(c_strSettings);
                        // The first Row holds the Settings block, filled from Program.s_clsCfg;
                        // the ambient temperature and resistance each get a unit text appended.
                        xw.WriteElementString(c_strAmbTemp, Program.s_clsCfg.m_strAmbTemp + " " + Program.s_clsLang.strGet_text(eLanguageID.DEGREES_C));
                        // Only the exact strings "Ohms" and "Milli" select ohms and milliohms; any
                        // other setting, including an empty one, gives microohms. The choice sets
                        // both the unit label and the unit passed to clsMMath.strFmt_value.
                        if (Program.s_clsCfg.m_strAmbResistanceUnits == "Ohms")
                        {
                            strUnits = Program.s_clsLang.strGet_text(eLanguageID.OHMS_SYM);
                            eUnits = clsMMath.eMeasurementUnits.OHMS;
                        }
                        else if (Program.s_clsCfg.m_strAmbResistanceUnits == "Milli")
                        {
                            strUnits = Program.s_clsLang.strGet_text(eLanguageID.MILLI_OHMS_SYM);
                            eUnits = clsMMath.eMeasurementUnits.MILLI_OHMS;
                        }
                        else
                        {
                            strUnits = Program.s_clsLang.strGet_text(eLanguageID.MICRO_OHMS_SYM);
                            eUnits = clsMMath.eMeasurementUnits.MICRO_OHMS;
                        }
                        xw.WriteElementString(c_strAmbResistance, Program.s_clsCfg.m_strAmbResistance + " " + strUnits);
                        xw.WriteElementString(c_strMaterial, Program.s_clsCfg.m_strMaterial);
                        xw.WriteElementString(c_strDryOutWinding, Program.s_clsCfg.m_strDryOutWinding);
                        xw.WriteElementString(c_strDryOutDuration, Program.s_clsCfg.m_iDryOutDuration.ToString());
                        xw.WriteElementString(c_strDryOutInterval, Program.s_clsCfg.m_iDryOutInterval.ToString());
                        xw.WriteFullEndElement();   // Settings
                        xw.WriteFullEndElement();   // Row
                        // The second Row holds one Data element per written entry.
                        xw.WriteStartElement(c_strRow);
                        iInterval = 1;
                        foreach (clsTapData TD in this.m_clsaTapData)
                        {
                            // For continuation data set, only output taps that were actually measured
                            if ((this.m_iNumCycles > 0) && (TD.m_strDateTime == ""))
                            {
                                // Unlike bWrite, this stops at the first unmeasured cycle entry
                                // even when m_bContinuation is set.
                                break;
                            }
                            else
                            {
                                xw.WriteStartElement(c_strData);
                                // The H connection takes precedence. X is used only when no H
                                // label is set, and with neither label the entry is written with
                                // empty values.
                                if (this.m_strConnH != "")
                                {
                                    dResistance = TD.m_dTRH;
                                    eMS = TD.m_eMeasStsH;
                                }
                                else if (this.m_strConnX != "")
                                {
                                    dResistance = TD.m_dTRX;
                                    eMS = TD.m_eMeasStsX;
                                }
                                else
                                {
                                    dResistance = c_dInvalidMeasurement;
                                    eMS = eMeasurementStatus.MS_NONE;
                                }
                                // Interval numbers written entries from 1, including entries whose
                                // values are empty.
                                xw.WriteElementString(c_strInterval, iInterval.ToString());
                                if (eMS == eMeasurementStatus.MS_GOOD)
                                {
                                    xw.WriteStartElement(c_strResistance);
                                    xw.WriteAttributeString(c_strUnits, strUnits);
                                    xw.WriteString(clsMMath.strFmt_value(dResistance, eUnits));
                                    xw.WriteEndElement();   // Resistance
                                    xw.WriteStartElement(c_strTemperature);
                                    xw.WriteAttributeString(c_strUnits, Program.s_clsLang.strGet_text(eLanguageID.DEGREES_C));
                                    // The temperature text is non-empty only under the DryOut
                                    // action.
                                    xw.WriteString(strFmt_temperature(TD.m_dTemperature, eMS));
                                    xw.WriteEndElement();   // Temperature
                                }
                                else
                                {
                                    // Any status other than MS_GOOD writes empty Resistance and
                                    // Temperature elements that still carry their Units
                                    // attributes.
                                    xw.WriteStartElement(c_strResistance);
                                    xw.WriteAttributeString(c_strUnits, strUnits);
                                    xw.WriteString("");
                                    xw.WriteEndElement();   // Resistance
                                    xw.WriteStartElement(c_strTemperature);
                                    xw.WriteAttributeString(c_strUnits, Program.s_clsLang.strGet_text(eLanguageID.DEGREES_C));
                                    xw.WriteString("");
                                    xw.WriteEndElement();   // Temperature
                                }
                                xw.WriteFullEndElement();   // Data
                                iInterval++;
                            }   // End if ((this.m_iNumCycles > 0) && (TD.m_strDateTime == ""))...else
                        }   // End foreach (clsTapData TD in this.m_clsaTapData)
                        xw.WriteFullEndElement();   // Row
                        xw.WriteFullEndElement();   // DryOutData
                    }   // End if (xw != null)
                }   // End try
                catch (Exception Except)
                {
                    bResult = false;
                    clsLog.vLog("Error writing to file: " + this.m_strDryOutDataFileName);
                    clsLog.vLog("    Error: " + Except.Message);
                    this.m_strErr = Except.Message + "\n" +
                                    Program.s_clsLang.strGet_text(eLanguageID.DATA_CANT_BE_SAVED);
                }   // End try...catch
                // The writer is closed after the try as well, so a file that opened is released
                // whether or not writing failed.
                if (xw != null)
                {
                    xw.Close();
                }
            }   // End if (this.m_strPath != "")
            return (bResult);
        }   // End bWrite_dryout_xml_file()...

        /*========================================================================**
        **
        ** METHOD: bWrite_dryout_csv_file()
        **
        ** DESCR: Writes the dry out spreadsheet data as tabbed text. It has a
        **        format so that it can serve as a template for the graph, and
        **        the number of data values will vary.
        **
        **========================================================================*/
        public bool bWrite_dryout_csv_file()
        {
            // Writes tab-separated text despite the CSV name. The layout is: a line of setting
            // names, a line of setting values, a blank line, column headings, a units line, then
            // one line per entry. The header lines include GraphType, which the XML export does
            // not write.
            bool bResult = true;
            StreamWriter tfsOutput;
            string strLine, strUnits;
            int iInterval;
            double dResistance;
            eMeasurementStatus eMS;
            clsMMath.eMeasurementUnits eUnits;
            string strSeparator = "\t";
            this.m_strErr = "";
            if (this.m_strPath != "")
            {
                if (this.m_strDryOutDataFileName == "")
                {
                    // Shares the cached path field with the XML writer and builds the path only
                    // while that field is still empty.
                    this.m_strDryOutDataFileName = this.m_strPath + "\\" + clsUtils.strSet_file_name(c_strDryOutDataFileName, "CSV");
                }
                try
                {
                    // A StreamWriter opened on a path replaces any existing file there, so no
                    // delete step is needed.
                    tfsOutput = new StreamWriter(this.m_strDryOutDataFileName);
                    strLine = c_strAmbTemp + strSeparator + c_strAmbResistance + strSeparator + "AmbResistanceUnits" + strSeparator + c_strMaterial +
                              strSeparator + "GraphType" + strSeparator + c_strDryOutWinding + strSeparator + c_strDryOutDuration + strSeparator + c_strDryOutInterval;
                    tfsOutput.WriteLine(strLine);
                    if (Program.s_clsCfg.m_strAmbResistanceUnits == "Ohms")
                    {
                        strUnits = Program.s_clsLang.strGet_text(eLanguageID.OHMS_SYM);
                        eUnits = clsMMath.eMeasurementUnits.OHMS;
                    }
                    else if (Program.s_clsCfg.m_strAmbResistanceUnits == "Milli")
                    {
                        strUnits = Program.s_clsLang.strGet_text(eLanguageID.MILLI_OHMS_SYM);
                        eUnits = clsMMath.eMeasurementUnits.MILLI_OHMS;
                    }
                    else
                    {
                        strUnits = Program.s_clsLang.strGet_text(eLanguageID.MICRO_OHMS_SYM);
                        eUnits = clsMMath.eMeasurementUnits.MICRO_OHMS;
                    }
                    strLine = Program.s_clsCfg.m_strAmbTemp + strSeparator + Program.s_clsCfg.m_strAmbResistance + strSeparator + strUnits + strSeparator +
                              Program.s_clsCfg.m_strMaterial + strSeparator + Program.s_clsCfg.m_strGraphType + strSeparator + Program.s_clsCfg.m_strDryOutWinding +
                              strSeparator + Program.s_clsCfg.m_iDryOutDuration.ToString() + strSeparator + Program.s_clsCfg.m_iDryOutInterval.ToString();
                    tfsOutput.WriteLine(strLine);
                    tfsOutput.WriteLine("");    // Blank line

                    strLine = c_strInterval + strSeparator + c_strResistance + strSeparator + c_strTemperature;
                    tfsOutput.WriteLine(strLine);

                    // Write the units on the next line
                    strLine = strSeparator + strUnits + strSeparator + Program.s_clsLang.strGet_text(eLanguageID.DEGREES_C);
                    // The leading tab leaves the Interval column blank, so the units sit under
                    // Resistance and Temperature.
                    tfsOutput.WriteLine(strLine);

                    iInterval = 1;
                    foreach (clsTapData TD in this.m_clsaTapData)
                    {
                        // For continuation data set, only output taps that were actually measured
                        if ((this.m_iNumCycles > 0) && (TD.m_strDateTime == ""))
                        {
                            // As in the XML export, the first unmeasured cycle entry ends the
                            // output regardless of m_bContinuation.
                            break;
                        }
                        else
                        {
                            strLine = "";
                            if (this.m_strConnH != "")
                            {
                                dResistance = TD.m_dTRH;
                                eMS = TD.m_eMeasStsH;
                            }
                            else if (this.m_strConnX != "")
                            {
                                dResistance = TD.m_dTRX;
                                eMS = TD.m_eMeasStsX;
                            }
                            else
                            {
                                dResistance = c_dInvalidMeasurement;
                                eMS = eMeasurementStatus.MS_NONE;
                            }
                            // An entry without a good status becomes an empty line, but its
                            // interval number is still used up. For example, good, bad and good
                            // entries give lines starting 1, an empty line, and a line starting 3.
                            if (eMS == eMeasurementStatus.MS_GOOD)
                            {
                                strLine = iInterval.ToString() + strSeparator + clsMMath.strFmt_value(dResistance, eUnits) +
                                          strSeparator + strFmt_temperature(TD.m_dTemperature, eMS);
                            }
                            else
                            {
                                strLine = "";
                            }
                            tfsOutput.WriteLine(strLine);
                            iInterval++;
                        }   // End if ((this.m_iNumCycles > 0) && (TD.m_strDateTime == ""))...else
                    }   // End foreach (clsTapData TD in this.m_clsaTapData)
                    tfsOutput.Close();
                }   // End try...
                catch (Exception Except)
                {
                    // On failure, logs the path and message, sets m_strErr and returns false.
                    clsLog.vLog("Error writing to file: " + this.m_strDryOutDataFileName);
                    clsLog.vLog("    Error: " + Except.Message);
                    this.m_strErr = Except.Message + "\n" +
                                    Program.s_clsLang.strGet_text(eLanguageID.DATA_CANT_BE_SAVED);
                    bResult = false;
                }   // End try...catch
            }
            return (bResult);
        }   // End bWrite_dryout_csv_file()...
        #endregion
    }   // End clsDataFile...

    #endregion
}   // End namespace...
