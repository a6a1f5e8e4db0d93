/*
 * Keeps one device's calibration factors, serial number, calibration date and IP address in public
 * fields, and moves them between the device EEPROM and a key=value text file. When
 * Program.s_bUseFW is set, iWrite and iRead(ushort) transfer the whole record as one
 * comma-separated command. Otherwise they call the per-item iRead/iWrite overloads in a fixed
 * chain with 25 ms pauses, stopping at the first failure. bRead_file and bWrite_file fill or save
 * the same fields through a file whose default name is built from m_strSerialNum, so the serial
 * number must be set before that name is made. The layout of the current-range fields depends on
 * Program.s_eMTOType, and clsTimer offers a one-shot Expired flag that callers poll.
 */
using DorroNix;
using System;
using System.IO;
using System.Windows.Forms;   
using System.Threading;

namespace PelroTo
{
    /// <summary>
    /// Holds one calibration record: iRead or bRead fill the public fields, and iWrite or
    /// bWrite_file send those same fields out unchanged.
    /// </summary>
    class clsEEPROM
    {
        #region Vars

        #region Constants

        public const float c_fCal2_5VDef = 2.5f;         // Default 2.5V calibration factor

        public const float c_fCal25VDef = 25.0f;         // Default 25V calibration factor

        public const float c_fCal2_5VDef_LowSide = 2.5f;        // Default 2.5V Low Side Voltage calibration factor

        public const float c_fCal25VDef_LowSide = 25.0f;        // Default 25V Low Side Voltage

        public const string c_strCalibDateDef = "01/01/01";       // Default calibration date

        public const float c_fCal10mADef = 22.727f;      // Default 10mA calibration factor, old KV100 units

        public const float c_fCal100mADef = 227.27f;     // Default 100mA calibration factor, old KV100 units

        public const float c_fCal1ADef = 2.2727f;        // Default 1A calibration factor, old KV100 units

        public const float c_fCal10ADef = 22.727f;       // Default 10A calibration factor, old KV100 units

        /// <summary>
        /// c_fCal100mADef50A, c_fCal1ADef50A, c_fCal10ADef50A and c_fCal50ADef50A are each half the
        /// old-unit default of their range, e.g. 227.27 becomes 113.636. They are used only as
        /// MTO_250 fallbacks when iRead(eEEPROMData, out float) finds the EEPROM uninitialized.
        /// </summary>
        public const float c_fCal100mADef50A = 113.636f;     // Default 100mA calibration factor, KV100 50A units

        public const float c_fCal1ADef50A = 1.13636f;     // Default 1A calibration factor, KV100 50A units

        public const float c_fCal10ADef50A = 11.3636f;        // Default 10A calibration factor, KV100 50A units

        public const float c_fCal50ADef50A = 56.818f;       // Default 50A calibration factor, KV100 50A units

        /// <summary>
        /// Same value as the 50A default; it is used both as the initializer of m_fCalICtrlLevHi25A
        /// and as a fallback.
        /// </summary>
        public const float c_fCal25ADef50A = 56.818f;       // Default 25A calibration factor, KV100 50A units

        /// <summary>
        /// Keys of the text file written by bWrite_file and matched by bRead. Each line is key,
        /// c_cSeparator, value, e.g. "Chnl3FSMult10A=22.727000". Renaming a key makes bRead ignore
        /// that line in existing files.
        /// </summary>
        public const string c_strChnl3FSMultiplier10mA = "Chnl3FSMult10mA";
        public const string c_strChnl3FSMultiplier100mA = "Chnl3FSMult100mA";
        public const string c_strChnl3FSMultiplier1A = "Chnl3FSMult1A";
        public const string c_strChnl3FSMultiplier10A = "Chnl3FSMult10A";
        public const string c_strChnl3FSMultiplier25A = "Chnl3FSMult25A";
        public const string c_strChnl3FSMultiplier50A = "Chnl3FSMult50A";
        public const string c_strVoltGainCorrFact25V = "VoltGainCorrFact25V";
        public const string c_strVoltGainCorrFact2_5V = "VoltGainCorrFact2.5V";
        public const string c_strVoltGainCorrFact25V_LowSide = "VoltGainCorrFact25VLowSide";
        public const string c_strVoltGainCorrFact2_5V_LowSide = "VoltGainCorrFact2.5VLowSide";

        public const string c_strSerialNumber = "SerialNumber";
        public const string c_strCalibDate = "CalibDate";
        public const string c_strIPAddress = "IPAddress";
        /// <summary>
        /// bParse_line splits only at the first occurrence, so a value may itself contain '='.
        /// </summary>
        public const char c_cSeparator = '=';

        /// <summary>
        /// Joined with a space, the serial number and c_strEEPROMFileExt, e.g. serial "A123" gives
        /// "MTO EEPROM A123.txt".
        /// </summary>
        public const string c_strRootEEPROMFileName = "MTO EEPROM";
        private const string c_strEEPROMFileExt = ".txt";
        #endregion

        #region Variables

        /// <summary>
        /// These fields are the shared state: device reads, file reads and defaults all land here.
        /// For MTO_250 the file paths, and the device paths at version 816 or later, shift the four
        /// range fields up one range: Low holds 100mA, MedLow 1A, MedHi 10A, Hi 50A, and Hi25A
        /// holds 25A.
        /// </summary>
        public float m_fCal2_5V = c_fCal2_5VDef;  // 2.5V calibration factor from switch array
        public float m_fCal25V = c_fCal25VDef;   // 25V calibration factor from switch array
        /// <summary>
        /// Used to build the default file name; the firmware read truncates it to 16 characters.
        /// </summary>
        public string m_strSerialNum = "";
        public string m_strCalibDate = c_strCalibDateDef;
        /// <summary>
        /// Read from the device only when the version is above 800. bRead leaves it unchanged
        /// unless the file has an IPAddress line.
        /// </summary>
        public string m_strIPAddr = "";
        public float m_fCalICtrlLevLow = c_fCal10mADef;        // Current ctrl ranged output slope calibration factor for 10mA output
        public float m_fCalICtrlLevMedLow = c_fCal100mADef;     // Current ctrl ranged output slope calibration factor for 1A output
        public float m_fCalICtrlLevMedHi = c_fCal1ADef;     // Current ctrl ranged output slope calibration factor for 10A output
        public float m_fCalICtrlLevHi = c_fCal10ADef;     // Current ctrl ranged output slope calibration factor for 50A output
        public float m_fCalICtrlLevHi25A = c_fCal25ADef50A;     // Current ctrl ranged output slope calibration factor for 25A output

        public float m_fCal2_5V_LowSide = c_fCal2_5VDef_LowSide;   // 2.5V Low Side calibration factor from switch array
        public float m_fCal25V_LowSide = c_fCal25VDef_LowSide;    // 25V Low Side calibration factor from switch array

        /// <summary>
        /// Set from the device's error text in iRead(ushort) and from the exception message in
        /// bWrite_file. iRead(ushort) clears it first.
        /// </summary>
        public string m_strErrMsg = "";
        #endregion
        #endregion

        #region Methods

        //_____________________________________________________________________________
        public clsEEPROM()
        {
            // Constructor
        }

        #region EEPROM access

        //_____________________________________________________________________________
        public eError iWrite ()
        {
            // Returns the first failing status, or ERR_NONE. On the firmware path the field order
            // in Data must match the indexes iRead(ushort) parses, or values land in the wrong
            // fields on read-back.
            eError iStatus = eError.ERR_NONE;
            string Data = "";

            if (Program.s_bUseFW)
            {
                if (Program.s_eMTOType == eMTOType.MTO_250)
                {
                    // MTO_250 sends 12 fields: five range factors (Low, MedLow, MedHi, Hi25A, Hi),
                    // 2.5V, 25V, the two low-side factors, then serial, date and IP. Each float
                    // goes through clsMConvert.lConvert_float_to_long_bytes and is formatted with
                    // Program.s_nfiUS. Strings are appended as they are, so a comma inside one
                    // would shift every later field on read.
                    Data = clsMConvert.lConvert_float_to_long_bytes (m_fCalICtrlLevLow).ToString (Program.s_nfiUS) + "," +
                        clsMConvert.lConvert_float_to_long_bytes (m_fCalICtrlLevMedLow).ToString (Program.s_nfiUS) + "," +
                        clsMConvert.lConvert_float_to_long_bytes (m_fCalICtrlLevMedHi).ToString (Program.s_nfiUS) + "," +
                        clsMConvert.lConvert_float_to_long_bytes(m_fCalICtrlLevHi25A).ToString(Program.s_nfiUS) + "," +
                        clsMConvert.lConvert_float_to_long_bytes(m_fCalICtrlLevHi).ToString(Program.s_nfiUS) + "," +
                            clsMConvert.lConvert_float_to_long_bytes (m_fCal2_5V).ToString (Program.s_nfiUS) + "," +
                            clsMConvert.lConvert_float_to_long_bytes (m_fCal25V).ToString (Program.s_nfiUS) + "," +
                            clsMConvert.lConvert_float_to_long_bytes (m_fCal2_5V_LowSide).ToString (Program.s_nfiUS) + "," +
                            clsMConvert.lConvert_float_to_long_bytes (m_fCal25V_LowSide).ToString (Program.s_nfiUS) + "," +
                                m_strSerialNum + "," + m_strCalibDate + "," + m_strIPAddr;
                }
                else
                {
                    // Other units send 9 fields, with no 25A or low-side factors.
                    Data = clsMConvert.lConvert_float_to_long_bytes(m_fCalICtrlLevLow).ToString(Program.s_nfiUS) + "," +
                    clsMConvert.lConvert_float_to_long_bytes(m_fCalICtrlLevMedLow).ToString(Program.s_nfiUS) + "," +
                    clsMConvert.lConvert_float_to_long_bytes(m_fCalICtrlLevMedHi).ToString(Program.s_nfiUS) + "," +
                    clsMConvert.lConvert_float_to_long_bytes(m_fCalICtrlLevHi).ToString(Program.s_nfiUS) + "," +
                        clsMConvert.lConvert_float_to_long_bytes(m_fCal2_5V).ToString(Program.s_nfiUS) + "," +
                        clsMConvert.lConvert_float_to_long_bytes(m_fCal25V).ToString(Program.s_nfiUS) + "," +
                            m_strSerialNum + "," + m_strCalibDate + "," + m_strIPAddr;
                }
                // The status of this single command becomes the method's result.
                if ((iStatus = Program.s_clsIO.iSend_cmd("zEEPROMAllW", Data)) == eError.ERR_NONE)
                {
                }
            }
            else
            {
                // On the per-item path the serial number is written first. Each later write runs
                // only if everything before it returned ERR_NONE, with a 25 ms pause before each
                // write.
                if ((iStatus = iWrite(eEEPROMData.EEP_SN, m_strSerialNum)) == eError.ERR_NONE)
                {
                    Thread.Sleep(25);

                    // The version is taken from Program.s_uMTOVersion here, while iRead(ushort)
                    // uses its uVersion argument. Both must pick the same branch for read-back to
                    // use the same slots.
                    if (Program.s_eMTOType == eMTOType.MTO_250 && Program.s_uMTOVersion >= 816)
                    {
                        // Shifted slots: Low goes to EEP_CAL_100MA, MedLow to 1A, MedHi to 10A,
                        // Hi25A to 25A and Hi to 50A.
                        if ((iStatus = iWrite(eEEPROMData.EEP_CAL_100MA, m_fCalICtrlLevLow)) == eError.ERR_NONE)  // units of 100mV, example 9.87 => 10.813A
                        {
                            Thread.Sleep(25);
                            if ((iStatus = iWrite(eEEPROMData.EEP_CAL_1A, m_fCalICtrlLevMedLow)) == eError.ERR_NONE)
                            {
                                Thread.Sleep(25);
                                if ((iStatus = iWrite(eEEPROMData.EEP_CAL_10A, m_fCalICtrlLevMedHi)) == eError.ERR_NONE)
                                {
                                    Thread.Sleep(25);
                                    // When s_uMTOVersion is below 870, iWrite(eEEPROMData, float)
                                    // returns ERR_NONE for EEP_CAL_25A without any I/O. Versions
                                    // 816 to 869 therefore skip the 25A write and go on to 50A.
                                    if ((iStatus = iWrite(eEEPROMData.EEP_CAL_25A, m_fCalICtrlLevHi25A)) == eError.ERR_NONE)
                                    {
                                        Thread.Sleep(25);
                                        iStatus = iWrite(eEEPROMData.EEP_CAL_50A, m_fCalICtrlLevHi);
                                    }
                                }
                            }
                        }

                        // Low-side factors are written only in this MTO_250, version 816+ branch,
                        // after all five ranges succeed.
                        if (iStatus == eError.ERR_NONE)
                        {
                            Thread.Sleep(25);
                            if ((iStatus = iWrite(eEEPROMData.EEP_CAL_2_5V_LOWSIDE, m_fCal2_5V_LowSide)) == eError.ERR_NONE)      // 2.5VDC "
                            {
                                Thread.Sleep(25);
                                iStatus = iWrite(eEEPROMData.EEP_CAL_25V_LOWSIDE, m_fCal25V_LowSide);
                            }
                        }
                    }
                    else
                    {
                        // Older mapping: Low, MedLow, MedHi and Hi go to the 10mA, 100mA, 1A and
                        // 10A slots.
                        if ((iStatus = iWrite(eEEPROMData.EEP_CAL_10MA, m_fCalICtrlLevLow)) == eError.ERR_NONE)
                        {
                            Thread.Sleep(25);
                            if ((iStatus = iWrite(eEEPROMData.EEP_CAL_100MA, m_fCalICtrlLevMedLow)) == eError.ERR_NONE)
                            {
                                Thread.Sleep(25);
                                if ((iStatus = iWrite(eEEPROMData.EEP_CAL_1A, m_fCalICtrlLevMedHi)) == eError.ERR_NONE)
                                {
                                    Thread.Sleep(25);
                                    iStatus = iWrite(eEEPROMData.EEP_CAL_10A, m_fCalICtrlLevHi);
                                }
                            }
                        }
                    }
                }
                // Common tail for both branches. For MTO_250 at 816+ the order is ranges,
                // low-side, then 2.5V and 25V.
                if (iStatus == eError.ERR_NONE)
                {
                    Thread.Sleep(25);
                    if ((iStatus = iWrite(eEEPROMData.EEP_CAL_2_5V, m_fCal2_5V)) == eError.ERR_NONE)         // 2.5VDC
                    {
                        Thread.Sleep(25);
                        iStatus = iWrite(eEEPROMData.EEP_CAL_25V, m_fCal25V);
                    }
                }
                
                // Date and IP are written as strings. IP is always written here, though
                // iRead(ushort) reads it back only for versions above 800.
                if (iStatus == eError.ERR_NONE)
                {
                    Thread.Sleep(25);
                    if ((iStatus = iWrite(eEEPROMData.EEP_CAL_DATE, m_strCalibDate)) == eError.ERR_NONE)
                    {
                        Thread.Sleep(25);
                        iStatus = iWrite(eEEPROMData.EEP_IP_ADDR, m_strIPAddr);
                    }
                }
            }

            return iStatus;
        }

        //_____________________________________________________________________________
        public eError iRead (ushort uVersion)
        {
            // Reads the whole record into the fields. uVersion picks the per-item layout, and the
            // firmware path ignores it. Fields read before a failure keep their new values, and
            // later ones keep their old values.
            eError iStatus = eError.ERR_NONE;
            string strResponse;
            string[] straValues;
            int i, j;
            char[] chaSep = {','};

            // Cleared so that a message from an earlier call is not reported again.
            m_strErrMsg = "";

            if (Program.s_bUseFW)
            {
                if ((iStatus = Program.s_clsIO.iSend_cmd ("zEEPROMAllR", 0)) == eError.ERR_NONE)
                {
                    // The response may hold other text, so the code finds the command echo and the
                    // next "<br>". The substring starts at the echo, so after splitting on commas
                    // index 0 is the command name and data start at index 1. If either marker is
                    // missing, the status stays ERR_NONE and no field changes.
                    if ((i = Program.s_clsIO.Response.IndexOf ("zEEPROMAllR")) >= 0)
                    {
                        if ((j = Program.s_clsIO.Response.IndexOf ("<br>", i)) >= 0)
                        {
                            strResponse = Program.s_clsIO.Response.Substring (i, j - i);
                            straValues = strResponse.Split (chaSep);

                            // A response with too few fields throws IndexOutOfRangeException at
                            // some index. It is caught below and reported as ERR_INV_DATA.
                            try
                            {
                                // Case-insensitive check, e.g. "zEEPROMAllR,Error,Uninit" sets
                                // m_strErrMsg to "Uninit".
                                if (straValues[1].ToLower ().IndexOf ("error") >= 0)
                                {
                                    m_strErrMsg = straValues[2];
                                    iStatus = eError.ERR_INV_DATA;
                                    clsLog.vLog ("EEPROM Read error: " + m_strErrMsg);
                                }
                                else
                                {
                                    // MTO_250 expects 13 fields (indexes 0 to 12) and other units
                                    // 10, in the same order iWrite sends them.
                                    if (Program.s_eMTOType == eMTOType.MTO_250)
                                    {
                                        m_fCalICtrlLevLow = clsMConvert.fConvert_long_to_float_bytes (straValues[1]);
                                        m_fCalICtrlLevMedLow = clsMConvert.fConvert_long_to_float_bytes (straValues[2]);
                                        m_fCalICtrlLevMedHi = clsMConvert.fConvert_long_to_float_bytes(straValues[3]);
                                        m_fCalICtrlLevHi25A = clsMConvert.fConvert_long_to_float_bytes(straValues[4]);
                                        m_fCalICtrlLevHi = clsMConvert.fConvert_long_to_float_bytes(straValues[5]);
                                        m_fCal2_5V = clsMConvert.fConvert_long_to_float_bytes(straValues[6]);
                                        m_fCal25V = clsMConvert.fConvert_long_to_float_bytes(straValues[7]);
                                        m_fCal2_5V_LowSide = clsMConvert.fConvert_long_to_float_bytes (straValues[8]);
                                        m_fCal25V_LowSide = clsMConvert.fConvert_long_to_float_bytes (straValues[9]);
                                        m_strSerialNum = straValues[10];
                                        m_strCalibDate = straValues[11];
                                        m_strIPAddr = straValues[12];
                                    }
                                    else
                                    {
                                        m_fCalICtrlLevLow = clsMConvert.fConvert_long_to_float_bytes(straValues[1]);
                                        m_fCalICtrlLevMedLow = clsMConvert.fConvert_long_to_float_bytes(straValues[2]);
                                        m_fCalICtrlLevMedHi = clsMConvert.fConvert_long_to_float_bytes(straValues[3]);
                                        m_fCalICtrlLevHi = clsMConvert.fConvert_long_to_float_bytes(straValues[4]);
                                        m_fCal2_5V = clsMConvert.fConvert_long_to_float_bytes(straValues[5]);
                                        m_fCal25V = clsMConvert.fConvert_long_to_float_bytes(straValues[6]);
                                        m_strSerialNum = straValues[7];
                                        m_strCalibDate = straValues[8];
                                        m_strIPAddr = straValues[9];
                                    }
                                    // A 20-character serial number keeps only its first 16
                                    // characters.
                                    if (m_strSerialNum.Length > 16)
                                    {
                                        m_strSerialNum = m_strSerialNum.Substring (0, 16);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Logs the raw response and every split field for diagnosis.
                                // Fields assigned before the exception keep their new values.
                                iStatus = eError.ERR_INV_DATA;
                                clsLog.vLog ("Error in parsing EEPROM data from MTO: " + iStatus + ": " + ex.Message);
                                clsLog.vLog ("    Response: " + Program.s_clsIO.Response);
                                if (straValues != null)
                                {
                                    for (j = 0; j < straValues.Length; j++)
                                    {
                                        clsLog.vLog ("    straValues[" + j + "]: " + straValues[j]);
                                    }
                                }
                                else
                                {
                                    clsLog.vLog ("    straValues = null");
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Each read must return ERR_NONE with Program.m_bCancelTest still clear before the
                // next read starts. A cancel stops the chain but leaves iStatus at ERR_NONE, so
                // callers must check the cancel flag themselves.
                if ((iStatus = iRead (eEEPROMData.EEP_SN, out m_strSerialNum)) == eError.ERR_NONE && !Program.m_bCancelTest)
                {
                    Thread.Sleep (25);

                    // Picks the same slot mapping as iWrite; see the shifted layout described at
                    // the fields.
                    if (Program.s_eMTOType == eMTOType.MTO_250 && uVersion >= 816)
                    {
                        if ((iStatus = iRead(eEEPROMData.EEP_CAL_100MA, out m_fCalICtrlLevLow)) == eError.ERR_NONE && !Program.m_bCancelTest)  // units of 100mV, example 9.87 => 10.813A
                        {
                            Thread.Sleep(25);
                            if ((iStatus = iRead(eEEPROMData.EEP_CAL_1A, out m_fCalICtrlLevMedLow)) == eError.ERR_NONE && !Program.m_bCancelTest)
                            {
                                Thread.Sleep(25);
                                if ((iStatus = iRead(eEEPROMData.EEP_CAL_10A, out m_fCalICtrlLevMedHi)) == eError.ERR_NONE && !Program.m_bCancelTest)
                                {
                                    Thread.Sleep(25);
                                    // When s_uMTOVersion is below 870 this read does no I/O and
                                    // returns ERR_NONE. Its out value is 0, so m_fCalICtrlLevHi25A
                                    // becomes 0.
                                    if ((iStatus = iRead(eEEPROMData.EEP_CAL_25A, out m_fCalICtrlLevHi25A)) == eError.ERR_NONE && !Program.m_bCancelTest)
                                    {
                                        Thread.Sleep(25);
                                        iStatus = iRead(eEEPROMData.EEP_CAL_50A, out m_fCalICtrlLevHi);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if ((iStatus = iRead(eEEPROMData.EEP_CAL_10MA, out m_fCalICtrlLevLow)) == eError.ERR_NONE && !Program.m_bCancelTest)  // units of 100mV, example 9.87 => 10.813A
                        {
                            Thread.Sleep (25);
                            if ((iStatus = iRead (eEEPROMData.EEP_CAL_100MA, out m_fCalICtrlLevMedLow)) == eError.ERR_NONE && !Program.m_bCancelTest)
                            {
                                Thread.Sleep (25);
                                if ((iStatus = iRead (eEEPROMData.EEP_CAL_1A, out m_fCalICtrlLevMedHi)) == eError.ERR_NONE && !Program.m_bCancelTest)
                                {
                                    Thread.Sleep (25);
                                    iStatus = iRead (eEEPROMData.EEP_CAL_10A, out m_fCalICtrlLevHi);
                                }
                            }
                        }
                    }
                }

                // 2.5V and 25V are read for every unit. The low-side pair follows only for MTO_250
                // at version 816 or later.
                if (iStatus == eError.ERR_NONE && !Program.m_bCancelTest)
                {
                    Thread.Sleep (25);
                    if ((iStatus = iRead (eEEPROMData.EEP_CAL_2_5V, out m_fCal2_5V)) == eError.ERR_NONE && !Program.m_bCancelTest)
                    {
                        Thread.Sleep (25);
                        iStatus = iRead (eEEPROMData.EEP_CAL_25V, out m_fCal25V);
                    }

                    if (iStatus == eError.ERR_NONE && Program.s_eMTOType == eMTOType.MTO_250 && uVersion >= 816)
                    {
                        Thread.Sleep(25);
                        if ((iStatus = iRead(eEEPROMData.EEP_CAL_2_5V_LOWSIDE, out m_fCal2_5V_LowSide)) == eError.ERR_NONE && !Program.m_bCancelTest)
                        {
                            Thread.Sleep(25);
                            iStatus = iRead(eEEPROMData.EEP_CAL_25V_LOWSIDE, out m_fCal25V_LowSide);
                        }
                    }
                }

                if (iStatus == eError.ERR_NONE && !Program.m_bCancelTest)
                {
                    Thread.Sleep (25);
                    iStatus = iRead (eEEPROMData.EEP_CAL_DATE, out m_strCalibDate);
                }
                // The IP address is read only when uVersion is above 800, e.g. 800 skips it and
                // m_strIPAddr keeps its earlier value.
                if (iStatus == eError.ERR_NONE && !Program.m_bCancelTest && uVersion > 800)
                {
                    Thread.Sleep (25);
                    iStatus = iRead (eEEPROMData.EEP_IP_ADDR, out m_strIPAddr);
                }
            }

            return iStatus;
        }

        //_____________________________________________________________________________
        public eError iRead (eEEPROMData eType, out float fValue)
        {
            // Reads one float through Program.s_clsIO.iRead_eeprom. fValue starts at 0, which is
            // what the caller receives when the 25A gate skips the read.
            eError iStatus = eError.ERR_NONE;
            string strResponse;
            bool bExecute = true;

            fValue = 0;
            strResponse = "";

            // EEP_CAL_25A is skipped for versions below 870, and the method returns ERR_NONE.
            if (eType == eEEPROMData.EEP_CAL_25A && Program.s_uMTOVersion < 870)
            {
                bExecute = false;
            }
            if (bExecute)
            {
                iStatus = Program.s_clsIO.iRead_eeprom(eType, out fValue, out strResponse);

                // On an uninitialized EEPROM a default is chosen by unit type, e.g. EEP_CAL_1A
                // gives 1.13636 on MTO_250 and 2.2727 otherwise. Types not listed keep whatever
                // iRead_eeprom put in fValue.
                if (iStatus == eError.ERR_EEPROM_UNINITIALIZED)
                {
                    if (Program.s_eMTOType == eMTOType.MTO_250)
                    {
                        switch (eType)
                        {
                            case eEEPROMData.EEP_CAL_100MA:
                                fValue = c_fCal100mADef50A;
                                break;
                            case eEEPROMData.EEP_CAL_1A:
                                fValue = c_fCal1ADef50A;
                                break;
                            case eEEPROMData.EEP_CAL_10A:
                                fValue = c_fCal10ADef50A;
                                break;
                            case eEEPROMData.EEP_CAL_50A:
                                fValue = c_fCal50ADef50A;
                                break;
                            case eEEPROMData.EEP_CAL_25A:
                                fValue = c_fCal25ADef50A;
                                break;
                            case eEEPROMData.EEP_CAL_2_5V:
                                fValue = c_fCal2_5VDef;
                                break;
                            case eEEPROMData.EEP_CAL_25V:
                                fValue = c_fCal25VDef;
                                break;
                            case eEEPROMData.EEP_CAL_2_5V_LOWSIDE:
                                // The low-side slots fall back to the standard 2.5V and 25V
                                // defaults, which have the same values as the low-side default
                                // constants.
                                fValue = c_fCal2_5VDef;
                                break;
                            case eEEPROMData.EEP_CAL_25V_LOWSIDE:
                                fValue = c_fCal25VDef;
                                break;
                        }
                    }
                    else
                    {
                        // Non-MTO_250 units list only the six older types, so 25A, 50A and
                        // low-side reads keep the value iRead_eeprom returned.
                        switch (eType)
                        {
                            case eEEPROMData.EEP_CAL_10MA:
                                fValue = c_fCal10mADef;
                                break;
                            case eEEPROMData.EEP_CAL_100MA:
                                fValue = c_fCal100mADef;
                                break;
                            case eEEPROMData.EEP_CAL_1A:
                                fValue = c_fCal1ADef;
                                break;
                            case eEEPROMData.EEP_CAL_10A:
                                fValue = c_fCal10ADef;
                                break;
                            case eEEPROMData.EEP_CAL_2_5V:
                                fValue = c_fCal2_5VDef;
                                break;
                            case eEEPROMData.EEP_CAL_25V:
                                fValue = c_fCal25VDef;
                                break;
                        }
                    }

                    // If simulated, ignore errors
                    if (clsLibMain.s_clsSim.m_iSimulate != 0)
                    {
                        // The status is cleared only in simulation. On hardware the default is
                        // still returned, but the status stays ERR_EEPROM_UNINITIALIZED and ends
                        // iRead(ushort)'s chain at this field.
                        iStatus = eError.ERR_NONE;
                    }
                }
            }
            return iStatus;
        }
        //_____________________________________________________________________________
        public eError iRead(eEEPROMData eType, out string strValue)
        {
            // Reads one string item, with the same 25A version gate as the float overload.
            eError iStatus = eError.ERR_NONE;
            float fVal;
            bool bExecute = true;

            strValue = "";
            fVal = 0;
            if (eType == eEEPROMData.EEP_CAL_25A && Program.s_uMTOVersion < 870)
            {
                bExecute = false;
            }
            if (bExecute)
            {
                // The float output is not used; only strValue is returned.
                iStatus = Program.s_clsIO.iRead_eeprom(eType, out fVal, out strValue);

                if (iStatus == eError.ERR_EEPROM_UNINITIALIZED)
                {
                    // An uninitialized item gives an empty string, and the error status is still
                    // returned. This overload has no simulation override.
                    strValue = "";
                }

                // Logs the raw response after every attempted string read.
                clsLog.vLog("Read EEPROM, enet response: " + Program.s_clsIO.Response);
            }
            return iStatus;
        }
        //_____________________________________________________________________________
        public eError iWrite (eEEPROMData eType, float fValue)
        {
            // Writes one float. EEP_CAL_25A below version 870 is skipped and reports ERR_NONE, and
            // the string argument is passed empty.
            eError iStatus = eError.ERR_NONE;
            bool bExecute = true;

            if (eType == eEEPROMData.EEP_CAL_25A && Program.s_uMTOVersion < 870)
            {
                bExecute = false;
            }
            if (bExecute)
            {
                iStatus = Program.s_clsIO.iWrite_eeprom (eType, fValue, "");
            }

            return iStatus;
        }
        //_____________________________________________________________________________
        public eError iWrite (eEEPROMData eType, string strValue)
        {
            // Writes one string and passes 0 as the float value; the 25A gate applies as for
            // floats.
            eError iStatus = eError.ERR_NONE;
            bool bExecute = true;

            if (eType == eEEPROMData.EEP_CAL_25A && Program.s_uMTOVersion < 870)
            {
                bExecute = false;
            }
            if (bExecute)
            {
                iStatus = Program.s_clsIO.iWrite_eeprom(eType, 0, strValue);
            }

            return iStatus;
        }

        //_____________________________________________________________________________
        public string strMake_eeprom_data_file_name ()
        {
            // An empty serial number gives "MTO EEPROM .txt".
            return (c_strRootEEPROMFileName + " " + m_strSerialNum + c_strEEPROMFileExt);
        }

        //_____________________________________________________________________________
        public bool bRead_file ()
        {
            // Uses the default name, so m_strSerialNum must already hold the unit's serial number.
            return bRead (strMake_eeprom_data_file_name ());
        }

        //_____________________________________________________________________________
        public bool bRead_file (string strFile)
        {
            return bRead (strFile);
        }


        #endregion

        #region File I/O

        //_____________________________________________________________________________
        private bool bRead (string strFile)
        {
            // Fills the fields from a key=value file and returns false on any exception, e.g. a
            // missing file. Defaults are set before the file opens, so any key missing from the
            // file keeps its default. Lines are applied in order, so a later duplicate key wins.
            bool bStatus;
            StreamReader objFile = null;
            string str, strID, strValue;

            try
            {
                // Set default values
                m_fCalICtrlLevLow = c_fCal10mADef;

                m_fCalICtrlLevMedLow = c_fCal100mADef;

                m_fCalICtrlLevMedHi = c_fCal1ADef;

                m_fCalICtrlLevHi = c_fCal10ADef;

                // The 25A default is the 50A-unit value, while the other range defaults are
                // old-unit values, whatever the unit type.
                m_fCalICtrlLevHi25A = c_fCal25ADef50A;

                m_fCal2_5V = c_fCal2_5VDef;

                m_fCal25V = c_fCal25VDef;

                m_strSerialNum = "";

                m_strCalibDate = c_strCalibDateDef;

                m_fCal2_5V_LowSide = c_fCal2_5VDef_LowSide;

                m_fCal25V_LowSide = c_fCal25VDef_LowSide;

                objFile = new StreamReader (strFile);
                while ((str = objFile.ReadLine ()) != null)
                {
                    // Lines with no separator after the first character are skipped, and unknown
                    // keys fall through the switch.
                    if (bParse_line (str, out strID, out strValue))
                    {
                        switch (strID)
                        {
                            case c_strSerialNumber:
                                m_strSerialNum = strValue;
                                break;
                            case c_strChnl3FSMultiplier10mA:
                                m_fCalICtrlLevLow = clsMConvert.fConvert_to_single_US (strValue);
                                break;
                            // MTO_250 files use shifted keys, mirroring bWrite_file. A 10mA line
                            // also sets Low, so a later 100mA line in the same file overwrites it.
                            case c_strChnl3FSMultiplier100mA:
                                if (Program.s_eMTOType == eMTOType.MTO_250)
                                {
                                    m_fCalICtrlLevLow = clsMConvert.fConvert_to_single_US(strValue);
                                }
                                else
                                {
                                    m_fCalICtrlLevMedLow = clsMConvert.fConvert_to_single_US (strValue);
                                }
                                break;
                            case c_strChnl3FSMultiplier1A:
                                if (Program.s_eMTOType == eMTOType.MTO_250)
                                {
                                    m_fCalICtrlLevMedLow = clsMConvert.fConvert_to_single_US(strValue);
                                }
                                else
                                {
                                    m_fCalICtrlLevMedHi = clsMConvert.fConvert_to_single_US(strValue);
                                }
                                break;
                            case c_strChnl3FSMultiplier10A:
                                if (Program.s_eMTOType == eMTOType.MTO_250)
                                {
                                    m_fCalICtrlLevMedHi = clsMConvert.fConvert_to_single_US(strValue);
                                }
                                else
                                {
                                    m_fCalICtrlLevHi = clsMConvert.fConvert_to_single_US(strValue);
                                }
                                break;
                            // The 50A and 25A keys map the same way for every unit type.
                            case c_strChnl3FSMultiplier50A:
                                m_fCalICtrlLevHi = clsMConvert.fConvert_to_single_US (strValue);
                                break;
                            case c_strChnl3FSMultiplier25A:
                                m_fCalICtrlLevHi25A = clsMConvert.fConvert_to_single_US(strValue);
                                break;
                            case c_strVoltGainCorrFact2_5V:
                                m_fCal2_5V = clsMConvert.fConvert_to_single_US (strValue);
                                break;
                            case c_strVoltGainCorrFact25V:
                                m_fCal25V = clsMConvert.fConvert_to_single_US (strValue);
                                break;
                            case c_strVoltGainCorrFact2_5V_LowSide:
                                m_fCal2_5V_LowSide = clsMConvert.fConvert_to_single_US (strValue);
                                break;
                            case c_strVoltGainCorrFact25V_LowSide:
                                m_fCal25V_LowSide = clsMConvert.fConvert_to_single_US (strValue);
                                break;
                            case c_strCalibDate:
                                m_strCalibDate = strValue;
                                break;
                            case c_strIPAddress:
                                m_strIPAddr = strValue;
                                break;
                        }
                    }
                }
                bStatus = true;
            }
            catch (Exception)
            {
                bStatus = false;
            }
            // The reader is closed on both the success and the exception paths.
            if (objFile != null)
            {
                objFile.Close ();
            }
            return bStatus;
        }
        /// <summary>
        /// Splits at the first separator. The index must be above 0, so "=x" is rejected and
        /// "a=b=c" gives "a" and "b=c". Nothing is trimmed, so " SerialNumber" would not match any
        /// key.
        /// </summary>
        private bool bParse_line (string strLine, out string strID, out string strValue)
        {
            int i;
            bool bStatus;

            // First parameter is identifier
            if ((i = strLine.IndexOf (c_cSeparator)) > 0)
            {
                strID = strLine.Substring (0, i);
                strValue = strLine.Substring (i + 1);
                bStatus = true;
            }
            else
            {
                strID = "";
                strValue = "";
                bStatus = false;
            }

            return bStatus;
        }
        //_____________________________________________________________________________
        public bool bWrite_file (string strPath)
        {
            // Saves the fields to the default-named file in strPath. Returns false and sets
            // m_strErrMsg on any exception.
            bool bStatus;
            string str;
            string strFile;

            // An empty path means the current directory. With serial "A123", path "Data" gives
            // "Data\MTO EEPROM A123.txt".
            if (strPath == "")
            {
                strPath = ".";
            }

            strFile = strPath + "\\" + strMake_eeprom_data_file_name ();

            try
            {
                // false means overwrite, so any earlier file of that name is replaced.
                StreamWriter objFile = new StreamWriter (strFile, false);
                str = c_strSerialNumber + c_cSeparator + m_strSerialNum;
                objFile.WriteLine (str);

                // MTO_250 uses the shifted keys that bRead expects. Range factors use N6 and
                // voltage factors N7, and the N format also inserts s_nfiUS group separators for
                // values of 1000 or more.
                if (Program.s_eMTOType == eMTOType.MTO_250)
                {
                    str = c_strChnl3FSMultiplier100mA + c_cSeparator + m_fCalICtrlLevLow.ToString ("N6", Program.s_nfiUS);
                    objFile.WriteLine(str);

                    str = c_strChnl3FSMultiplier1A + c_cSeparator + m_fCalICtrlLevMedLow.ToString ("N6", Program.s_nfiUS);
                    objFile.WriteLine (str);

                    str = c_strChnl3FSMultiplier10A + c_cSeparator + m_fCalICtrlLevMedHi.ToString ("N6", Program.s_nfiUS);
                    objFile.WriteLine (str);

                    str = c_strChnl3FSMultiplier25A + c_cSeparator + m_fCalICtrlLevHi25A.ToString ("N6", Program.s_nfiUS);
                    objFile.WriteLine (str);

                    str = c_strChnl3FSMultiplier50A + c_cSeparator + m_fCalICtrlLevHi.ToString ("N6", Program.s_nfiUS);
                    objFile.WriteLine (str);

                    str = c_strVoltGainCorrFact2_5V + c_cSeparator + m_fCal2_5V.ToString ("N7", Program.s_nfiUS);
                    objFile.WriteLine (str);

                    str = c_strVoltGainCorrFact25V + c_cSeparator + m_fCal25V.ToString ("N7", Program.s_nfiUS);
                    objFile.WriteLine (str);

                    str = c_strVoltGainCorrFact2_5V_LowSide + c_cSeparator + m_fCal2_5V_LowSide.ToString ("N7", Program.s_nfiUS);
                    objFile.WriteLine (str);

                    str = c_strVoltGainCorrFact25V_LowSide + c_cSeparator + m_fCal25V_LowSide.ToString ("N7", Program.s_nfiUS);
                    objFile.WriteLine (str);
                }
                else
                {
                    str = c_strChnl3FSMultiplier10mA + c_cSeparator + m_fCalICtrlLevLow.ToString("N6", Program.s_nfiUS);
                    objFile.WriteLine(str);

                    str = c_strChnl3FSMultiplier100mA + c_cSeparator + m_fCalICtrlLevMedLow.ToString("N6", Program.s_nfiUS);
                    objFile.WriteLine(str);

                    str = c_strChnl3FSMultiplier1A + c_cSeparator + m_fCalICtrlLevMedHi.ToString ("N6", Program.s_nfiUS);
                    objFile.WriteLine (str);

                    str = c_strChnl3FSMultiplier10A + c_cSeparator + m_fCalICtrlLevHi.ToString ("N6", Program.s_nfiUS);
                    objFile.WriteLine (str);

                    str = c_strVoltGainCorrFact2_5V + c_cSeparator + m_fCal2_5V.ToString ("N7", Program.s_nfiUS);
                    objFile.WriteLine (str);

                    str = c_strVoltGainCorrFact25V + c_cSeparator + m_fCal25V.ToString ("N7", Program.s_nfiUS);
                    objFile.WriteLine (str);
                }

                // Date and IP are written for every unit type.
                str = c_strCalibDate + c_cSeparator + m_strCalibDate;
                objFile.WriteLine (str);

                str = c_strIPAddress + c_cSeparator + m_strIPAddr;
                objFile.WriteLine (str);

                objFile.Close ();
                bStatus = true;
            }
            catch (Exception ex)
            {
                m_strErrMsg = ex.Message;
                bStatus = false;
            }

            return bStatus;
        }
        #endregion   //File I/O

        #endregion   //Methods

    }

    //_____________________________________________________________________________
    public class clsTimer
    {
        //private vars  
        System.Timers.Timer timer;
        /// <summary>
        /// Set to true by the Elapsed handler. System.Timers.Timer without a synchronizing object
        /// raises Elapsed on a thread-pool thread, so this flag is written off the caller's thread.
        /// </summary>
        bool expired;

        public clsTimer()
        {
            // Enabled = true starts the timer and Stop() halts it at once, so the object is
            // created stopped. The interval is the library default of 100 ms, with AutoReset off.
            timer = new System.Timers.Timer();
            timer.Enabled = true;
            timer.AutoReset = false;
            timer.Elapsed += new System.Timers.ElapsedEventHandler(this.OnTimedEvent);
            timer.Stop();
            this.Expired = false;
        }

        public clsTimer(double interval)
        {
            // Same as the default constructor but with the given interval in milliseconds.
            timer = new System.Timers.Timer(interval);
            timer.Enabled = true;
            timer.AutoReset = false;
            timer.Elapsed += new System.Timers.ElapsedEventHandler(this.OnTimedEvent);
            timer.Stop();
            this.Expired = false;
        }
        public bool Expired
        {
            get { return expired; }
            set { expired = value; }
        }

        /// <summary>
        /// Even with autoReset true, OnTimedEvent stops the timer, so it fires only once per Start.
        /// </summary>
        public void Start(double interval, bool autoReset)
        {
            timer.Interval = interval;
            timer.AutoReset = autoReset;
            timer.Start();
            this.Expired = false;
        }

        /// <summary>
        /// Keeps the current AutoReset setting.
        /// </summary>
        public void Start(double interval)
        {
            timer.Interval = interval;
            timer.Start();
            this.Expired = false;
        }
        /// <summary>
        /// Restarts with the current interval.
        /// </summary>
        public void Start()
        {
            timer.Start();
            this.Expired = false;
        }

        /// <summary>
        /// Leaves Expired unchanged, so a past expiry can still be read.
        /// </summary>
        public void Stop()
        {
            timer.Stop();
        }

        /// <summary>
        /// Stops the timer and clears Expired, ready for the next Start.
        /// </summary>
        public void Reset()
        {
            this.Stop();
            this.Expired = false;
        }

        /// <summary>
        /// Runs on expiry: stops the timer and raises the flag that callers poll.
        /// </summary>
        private void OnTimedEvent(object source, System.Timers.ElapsedEventArgs e)
        {
            this.Stop();
            this.Expired = true;
        }
    }//end of clsTimer
}
