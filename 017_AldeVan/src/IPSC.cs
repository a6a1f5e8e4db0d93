/*
 * Wraps a text protocol over a serial line. Each public property either returns a cached value or
 * calls InstControl, which opens the port, writes the name of an IPSCCMD member as the command,
 * reads one reply line into comresult and closes the port again. Getters then parse comresult,
 * either matching it against enum member names or splitting comma-separated fields in
 * get_settings. InstControl returns true on failure, and every caller tests it that way. _Status
 * gathers error details from the most recent call, and writeLog appends traffic to LogFile when
 * LogState is ON.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;



namespace AldeVan
{
    /// <summary>
    /// Keeps no port open between calls. Every command reopens the port, so properties can be read
    /// in any order, but each device query costs a full open-write-read-close cycle.
    /// </summary>
    public class IPSC
    {
        public enum IPSCPortStatus
        {
            BROKEN = 0,
            WORKING = 1
        }

        /// <summary>
        /// The MuxState getter maps the device's reply text onto these member names, so the names
        /// must match the reply exactly. COMERR marks a failed exchange, not a device state.
        /// </summary>
        public enum IPSCMuxState
        {
            MTO = 0,
            TTR = 1,
            MLR10 = 2,
            FRAX = 3,
            MTO_TTR = 4,
            MTO_MLR10 = 5,
            MTO_FRAX = 6,
            NONE = 7,
            COMERR = 8,
        }

        public enum IPSCInternExtern
        {
            EXTERNAL = 0,
            INTERNAL = 1,
            COMERR = 2
        }

        public enum IPSCLoggingState
        {
            OFF = 0,
            ON = 1,
        }

        /// <summary>
        /// The member name itself is the command text written to the port, so renaming a member
        /// changes what the device receives.
        /// </summary>
        private enum IPSCCMD
        {
            TURN_ON_MTO = 0,
            TURN_ON_MTO_FAN = 1,
            TURN_OFF_MTO_FAN = 2,
            TURN_ON_TTR = 3,
            TURN_ON_FRAX = 4,
            TURN_ON_MLR10 = 5,
            TURN_OFF_ALL = 6,
            BEACON_ON = 7,
            BEACON_OFF = 8,
            SENSE_INTLOCK = 9,
            MUX_STATE = 10,
            IPSC_VER = 11,
            GET_NAME = 12,
            INT_CTRL = 13,
            GET_SN = 14,
            GET_CALD = 15,
            GET_VSEL = 16,
            SET_SETTINGS = 17,
            GET_SETTINGS = 18,
            ERRCOMMAND = 19
        }

        /// <summary>
        /// The InterlockStatus getter selects a member by comparing its name with the trimmed reply
        /// text.
        /// </summary>
        [Flags]
        public enum IPSCIntLockState
        {
            I_LOCK_OK = 0,
            I_LOCK_MISSING = 1,
            COMERR = 2
        }


        /// <summary>
        /// The name of COMMAND_ERR is compared with the trimmed reply line in InstControl, and a
        /// reply equal to it turns the call into a failure.
        /// </summary>
        [Flags]
        public enum IPSCCommandResult
        {
            COMMAND_OK = 0,
            COMMAND_ERR = 1
        }


        public enum IPSCBeaconState
        {
            OFF = 0,
            ON = 1
        }

        private IContainer iC = null;
        private IPSCIntLockState _InterlockStatus = IPSCIntLockState.COMERR;
        private IPSCMuxState _MuxState = IPSCMuxState.NONE;
        private IPSCBeaconState _BeaconState = IPSCBeaconState.OFF;
        private IPSCPortStatus _PortStatus = IPSCPortStatus.BROKEN;
        private IPSCInternExtern _InternExtern = IPSCInternExtern.EXTERNAL;
        /// <summary>
        /// Command chosen by the MuxState setter. It is kept between calls, which matters for
        /// values the setter has no case for.
        /// </summary>
        private IPSCCMD ipscmd = IPSCCMD.TURN_OFF_ALL;
        private IPSCLoggingState bLogState = IPSCLoggingState.OFF;
        /// <summary>
        /// Failure flag (true means failed) from the last settings read or write. The local
        /// variable of the same name in InstControl hides it.
        /// </summary>
        private bool ipscStat = true;
        private bool nosettings = true;
        /// <summary>
        /// Set after SerialPortFixer.Execute succeeds, so that call runs once per port. It is
        /// cleared when the port is found missing, so it runs again once the port is listed again.
        /// </summary>
        private bool PortIOFixed = false;

        private string _PortName = "COM1";
        private string _Status = "";
        /// <summary>
        /// Reply line from the most recent InstControl call. It is cleared at the start of each
        /// call, so it stays empty after a failed write or read.
        /// </summary>
        private string comresult = "";
        /// <summary>
        /// Payload appended to SET_SETTINGS. It is also what IPSC_LastCommand reports, so it
        /// reflects the last settings written, not the last command sent.
        /// </summary>
        private string senddata = "";
        private string InstName = "MWA300A";
        /// <summary>
        /// The default has four characters, which IPSC_SN reports as not set until a reply supplies
        /// a longer value.
        /// </summary>
        private string SerialNumber = "0001";
        private string CalibrationDate = "01/01/2000";
        private string VoltSelect = "1";
        private string strLogFile = @"C:\IPSC.LOG";


        public IPSC()
        {
        }

        ~IPSC() { }

        /// <summary>
        /// Sends IPSC_VER and returns the raw reply, which is empty when the exchange failed.
        /// </summary>
        private string Version
        {
            get
            {
                InstControl(IPSCCMD.IPSC_VER);
                return comresult;
            }
        }


        public IPSCIntLockState InterlockStatus
        {
            get
            {
                Array InterLockStates = Enum.GetValues(typeof(IPSCIntLockState));
                if (InstControl(IPSCCMD.SENSE_INTLOCK) != true)
                {
                    // The trimmed reply is compared with each member name in turn, so
                    // "I_LOCK_MISSING" followed by a carriage return maps to I_LOCK_MISSING. If
                    // nothing matches, the value from the previous call is returned unchanged.
                    foreach (IPSCIntLockState tS in InterLockStates)
                    {
                        if (tS.ToString() == comresult.Trim())
                        {
                            _InterlockStatus = tS; break;
                        }
                    }
                }
                else
                {
                    // Any communication failure, including a COMMAND_ERR reply, reports COMERR.
                    _InterlockStatus = IPSCIntLockState.COMERR;
                }

                return _InterlockStatus;
            }
        }


        public IPSCMuxState MuxState
        {
            get
            {
                Array MuxSystemStates = Enum.GetValues(typeof(IPSCMuxState));
                if (InstControl(IPSCCMD.MUX_STATE) != true)
                {
                    // Uses the same name matching as InterlockStatus. An unrecognised reply leaves
                    // the previous _MuxState, which may be a value the setter stored without the
                    // device confirming it.
                    foreach (IPSCMuxState tS in MuxSystemStates)
                    {
                        if (tS.ToString() == comresult.Trim())
                        {
                            _MuxState = tS; break;

                        }
                    }
                }
                else
                {
                    _MuxState = IPSCMuxState.COMERR;
                }
                return _MuxState;
            }

            set
            {
                // Only the four single instruments and NONE have commands. For MTO_TTR, MTO_MLR10,
                // MTO_FRAX or COMERR, ipscmd keeps the command from the previous set (TURN_OFF_ALL
                // before any set), and that command is sent again.
                switch (value)
                {
                    case IPSCMuxState.FRAX:
                        ipscmd = IPSCCMD.TURN_ON_FRAX;
                        break;

                    case IPSCMuxState.MLR10:
                        ipscmd = IPSCCMD.TURN_ON_MLR10;

                        break;

                    case IPSCMuxState.MTO:
                        ipscmd = IPSCCMD.TURN_ON_MTO;

                        break;

                    case IPSCMuxState.TTR:
                        ipscmd = IPSCCMD.TURN_ON_TTR;

                        break;

                    case IPSCMuxState.NONE:
                        ipscmd = IPSCCMD.TURN_OFF_ALL;

                        break;
                }

                // The cached state is updated before sending and the InstControl result is not
                // checked, so read the getter, which queries the device, to confirm the switch.
                _MuxState = value;
                InstControl(ipscmd);
            }
        }


        public IPSCInternExtern InternExtern
        {
            get
            {
                // Starts at COMERR, so any path that sets nothing (a failure, or a reply with
                // neither digit) returns COMERR.
                _InternExtern = IPSCInternExtern.COMERR;

                try
                {
                    if (InstControl(IPSCCMD.INT_CTRL))
                    {
                        //COMMAND_ERR
                    }
                    else
                    {
                        // '1' is tested first, so a reply containing both digits reads as
                        // INTERNAL. For example, "1" gives INTERNAL and "0" gives EXTERNAL.
                        if (comresult.Trim().Contains('1'))
                        {
                            _InternExtern = IPSCInternExtern.INTERNAL;
                        }
                        else
                        {
                            if (comresult.Trim().Contains('0'))
                            {
                                _InternExtern = IPSCInternExtern.EXTERNAL;
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    _Status = ex.ToString();
                    _InternExtern = IPSCInternExtern.COMERR;
                }
                return _InternExtern;
            }
        }


        public IPSCBeaconState BeaconState
        {
            get
            {
                // Returns the last value written, not a device reading. It starts as OFF and is
                // updated even when the command failed.
                return _BeaconState;
            }
            set
            {
                if (value == IPSCBeaconState.ON)
                {
                    InstControl(IPSCCMD.BEACON_ON);
                }
                else
                {
                    InstControl(IPSCCMD.BEACON_OFF);
                }

                _BeaconState = value;
            }
        }


        public IPSCPortStatus PortStatus
        {
            get
            {
                return _PortStatus;
            }
            // The assigned value is ignored. Assigning anything runs checkport, which decides
            // between WORKING and BROKEN, so read PortStatus after assigning.
            set
            {
                checkport();
            }
        }


        public string PortName
        {
            get
            {
                return _PortName;
            }
            set
            {
                _PortName = value;
            }
        }


        public string Status
        {
            get
            {
                return _Status;
            }
            set
            {
                _Status = value;
            }
        }


        public string IPSC_NAME
        {
            get
            {
                // get_settings leaves InstName untouched when the command fails, so the previous
                // or default name is returned.
                get_settings();
                return InstName.ToString();
            }
        }


        public string IPSC_FW_Version
        {
            get
            {
                string tR = "";
                InstControl(IPSCCMD.IPSC_VER);
                if (comresult.Length > 0)
                {
                    // The reply is expected as major.minor,hardware. For example, "1 . 4 , B"
                    // gives A=2 and B=6 and returns "1.4". Without both separators the result is
                    // "Unconfigured", and an empty reply gives an empty string.
                    int A = comresult.IndexOf('.');
                    int B = comresult.IndexOf(",");
                    if (!((A != -1) && (B != -1)))
                    {
                        tR = "Unconfigured";
                    }
                    else
                    {
                        tR = comresult.Substring(0, A).Trim() + "." + comresult.Substring(A + 1, B - A - 1).Trim();
                    }
                }
                return tR;
            }
        }


        public string IPSC_HW_Version
        {
            get
            {
                string tR = "";
                InstControl(IPSCCMD.IPSC_VER);
                if (comresult.Length > 0)
                {
                    // Takes everything after the first comma, so the same "1 . 4 , B" reply
                    // returns "B".
                    int B = comresult.IndexOf(",");
                    if (!(B != -1))
                    {
                        tR = "Unconfigured";
                    }
                    else
                    {
                        tR = comresult.Substring(B + 1).Trim();
                    }
                }
                return tR;
            }
        }


        public string IPSC_SN
        {
            get
            {
                get_settings();
                string tA = "";

                // Serial numbers shorter than five characters, including the four-character
                // default, show as "Not Set!". "Unconfigured" is long enough to be returned as it
                // is.
                if (SerialNumber.Length < 5)
                {
                    tA = "Not Set!";
                }
                else
                {
                    tA = SerialNumber;
                }

                return tA;
            }
        }


        public string IPSC_CalD
        {
            get
            {
                get_settings();
                return CalibrationDate;
            }
        }


        public string IPSC_VSel
        {
            get
            {
                get_settings();
                // get_settings has already turned the voltage code into "120 VAC", "240 VAC" or
                // "Unconfigured".
                return VoltSelect.ToString();
            }
        }


        public string IPSC_Settings
        {
            get
            {
                // Returns the raw GET_SETTINGS reply. comresult is cleared at the start of the
                // exchange, so a failed read returns an empty string, or "COMMAND_ERR" if the
                // device sent that.
                get_settings();
                return comresult;
            }

            set
            {
                // senddata must be set before InstControl runs, because InstControl appends it
                // after the command name, as in "SET_SETTINGS UNIT,12345,D,0". The result goes to
                // the ipscStat field, where true means failure.
                senddata = value;
                if ((ipscStat = InstControl(IPSCCMD.SET_SETTINGS)))
                {
                    Status = "GET_SETTINGS Command Failed!";
                }
                else
                {
                    Status = "Success";
                }
            }

        }

        public string IPSC_LastCommand
        {
            get
            {
                return this.senddata.Trim();
            }
        }


        public IPSCLoggingState LogState
        {
            get
            {
                return bLogState;

            }

            set
            {
                bLogState = value;
            }

        }


        public string LogFile
        {
            get
            {
                return strLogFile;
            }

            set
            {
                strLogFile = value;
            }

        }


        /// <summary>
        /// Parses the GET_SETTINGS reply as name, serial, calibration date and voltage code. For
        /// example, "UNIT,12345,D,0" yields InstName "UNIT", SerialNumber "12345", CalibrationDate
        /// "D" and VoltSelect "120 VAC". When the command fails, none of the cached fields change.
        /// </summary>
        private void get_settings()
        {
            int c1;
            int c2;
            if ((ipscStat = InstControl(IPSCCMD.GET_SETTINGS)))
            {
                Status = "GET_SETTINGS Command Failed!";
            }
            else
            {
                if (comresult.Length > 0)
                {
                    try
                    {
                        // c1 and c2 step from comma to comma. Each field is the text between them,
                        // and a missing comma gives that field its fallback value instead.
                        c1 = comresult.IndexOf(',', 0);
                        if (!(c1 != -1))
                        {
                            InstName = "Unconfigured";
                        }
                        else
                        {
                            InstName = comresult.Substring(0, c1);
                        }
                        // If c1 is -1, IndexOf starts at 0 and also finds no comma, so every later
                        // field takes its fallback.
                        c2 = comresult.IndexOf(',', c1 + 1);
                        if (!((c2 != -1) && (c1 != -1)))
                        {
                            SerialNumber = "Unconfigured";
                        }
                        else
                        {
                            SerialNumber = comresult.Substring(c1 + 1, c2 - c1 - 1);
                        }
                        c1 = c2;
                        c2 = comresult.IndexOf(',', c1 + 1);
                        if (!((c2 != -1) && (c1 != -1)))
                        {
                            CalibrationDate = "1/1/2000";
                        }
                        else
                        {
                            CalibrationDate = comresult.Substring(c1 + 1, c2 - c1 - 1);
                        }
                        // The voltage code is the single character after the third comma. "0"
                        // means 120 VAC and any other character means 240 VAC.
                        c1 = c2;
                        if (!((c1 != -1) && (c2 != -1)))
                        {
                            VoltSelect = "Unconfigured";
                        }
                        else
                        {
                            // If the third comma is the last character, Substring throws and the
                            // catch records "Insufficient parameters.". Fields assigned before the
                            // throw keep their new values.
                            string A = comresult.Substring(c1 + 1, 1);
                            VoltSelect = A == "0" ? "120 VAC" : "240 VAC";
                        }
                    }
                    catch (Exception ex)
                    {
                        Status = "Insufficient parameters. " + ex.ToString();
                    }

                }
            }
        }


        private void checkport()
        {
            if (portexists())
            {
                using (Myport sP = new Myport())
                {
                    try
                    {
                        // Opens at 9600 baud, 8 data bits, no parity and one stop bit, then closes
                        // straight away. WORKING means only that the open succeeded, and this is
                        // the only place that sets WORKING.
                        if (PortIOFixed == false)
                        {
                            SerialPortFixer.Execute(_PortName);
                            PortIOFixed = true;
                        }
                        sP.PortName = _PortName;
                        sP.BaudRate = 9600;
                        sP.Parity = System.IO.Ports.Parity.None;
                        sP.DataBits = 8;
                        sP.StopBits = System.IO.Ports.StopBits.One;

                        sP.Open();

                        sP.Dispose();
                        _PortStatus = IPSCPortStatus.WORKING;

                    }
                    catch (Exception e)
                    {
                        _Status = e.ToString() + " " + e.Message;
                        _PortStatus = IPSCPortStatus.BROKEN;

                    }
                }
            }
            else
            {
                _Status = _PortName + " port does not exist!";
                _PortStatus = IPSCPortStatus.BROKEN;
            }
        }


        /// <summary>
        /// Compares by exact, case-sensitive string equality, so "com1" does not match "COM1".
        /// </summary>
        private bool portexists()
        {
            bool comexists = false;
            string[] ports = System.IO.Ports.SerialPort.GetPortNames();
            if (ports.Length > 0)
            {
                foreach (string port in ports)
                {
                    if (port == _PortName)
                    {
                        comexists = true;
                        break;
                    }
                }
            }

            return comexists;
        }


        /// <summary>
        /// Performs one complete exchange and returns true on failure, false on success. Callers
        /// read the reply from comresult and error text from _Status. The order is: check the port
        /// is listed, run SerialPortFixer once, open, write the command name, read one line
        /// (retried once), treat a COMMAND_ERR reply as failure, then close.
        /// </summary>
        private bool InstControl(IPSCCMD IPSCcmd)
        {
            // This local hides the ipscStat field, so the field is not touched here.
            bool ipscStat = false;

            // Clearing both fields first means _Status and comresult describe only this call.
            _Status = "";
            comresult = "";

            Myport iP = new Myport();

            string strSendString;

            if (portexists())
            {

                // After a success PortIOFixed stays true, so later calls skip this block. A
                // failure returns at once with the port marked BROKEN.
                if (PortIOFixed == false)
                {
                    try
                    {
                        if (bLogState == IPSCLoggingState.ON)
                        {
                            writeLog("Running SerialPortFixer.");
                        }

                        SerialPortFixer.Execute(_PortName);

                    }
                    catch (Exception eY)
                    {

                        _Status = this._Status + _PortName + "SerialPortFixer Error: " + eY.Message + Environment.NewLine;
                        if (bLogState == IPSCLoggingState.ON)
                        {
                            writeLog(_Status);
                        }
                        ipscStat = true;
                        _PortStatus = IPSCPortStatus.BROKEN;
                        return true;
                    }

                    PortIOFixed = true;

                }

                try
                {
                    strSendString = "";
                    iP.PortName = _PortName;
                    iP.BaudRate = 9600;
                    iP.Parity = System.IO.Ports.Parity.None;
                    iP.StopBits = System.IO.Ports.StopBits.One;
                    iP.Handshake = System.IO.Ports.Handshake.None;
                    // The 500 ms timeouts bound the write and each read, so a silent device costs
                    // about one second across the two reads.
                    iP.ReadTimeout = 500;
                    iP.WriteTimeout = 500;
                    iP.Open();
                    try
                    {
                        // Only SET_SETTINGS carries a payload, separated by one space. No line
                        // terminator is added by this code.
                        if (IPSCcmd == IPSCCMD.SET_SETTINGS)
                        {
                            strSendString = IPSCcmd.ToString() + " " + senddata;
                            iP.Write(strSendString);
                        }
                        else
                        {
                            strSendString = IPSCcmd.ToString();
                            iP.Write(strSendString);
                        }

                        if (bLogState == IPSCLoggingState.ON)
                        {
                            writeLog("CMD Written: " + strSendString + Environment.NewLine);
                        }
                    }
                    catch (Exception eX)
                    {
                        _Status = this._Status + _PortName + " Write Error: " + eX.Message + Environment.NewLine;
                        if (bLogState == IPSCLoggingState.ON)
                        {
                            writeLog(_Status + "; Command not sent: " + strSendString + Environment.NewLine);
                        }
                        ipscStat = true;
                    }
                    // A read is attempted only if the write succeeded. A failed first read is
                    // retried once with the flag cleared, so the outcome then depends on the
                    // second read alone.
                    if (ipscStat == false)
                    {
                        try
                        {
                            comresult = iP.ReadLine();
                            if (bLogState == IPSCLoggingState.ON)
                            {
                                writeLog("IPSC reply: " + comresult + Environment.NewLine);
                            }
                        }
                        catch (Exception eX)
                        {

                            _Status = this._Status + _PortName + "; 1st Read Error: " + eX.Message + Environment.NewLine;
                            ipscStat = true;
                            if (bLogState == IPSCLoggingState.ON)
                            {
                                writeLog(_Status + Environment.NewLine);
                            }
                        }
                        if (ipscStat == true)
                        {

                            ipscStat = false;

                            try
                            {
                                comresult = iP.ReadLine();
                                if (bLogState == IPSCLoggingState.ON)
                                {
                                    writeLog("IPSC reply: " + comresult);
                                }
                            }
                            catch (Exception eX)
                            {
                                _Status = this._Status + _PortName + "; 2nd Read Error: " + eX.Message + Environment.NewLine;
                                ipscStat = true;
                                if (bLogState == IPSCLoggingState.ON)
                                {
                                    writeLog(_Status + Environment.NewLine);
                                }
                            }
                        }

                    }
                    if (ipscStat == false)
                    {
                        // Only a reply equal to "COMMAND_ERR" once trimmed counts as an error reported
                        // by the device. comresult keeps that text, and it is appended to _Status.
                        if (comresult.Trim() == IPSCCommandResult.COMMAND_ERR.ToString())
                        {
                            _Status = _Status + comresult;
                            ipscStat = true;
                            if (bLogState == IPSCLoggingState.ON)
                            {
                                writeLog(comresult + "; Attempting Port Close.." + Environment.NewLine);
                            }
                        }
                    }
                    // Closing here and again in finally causes no second close, because each close
                    // is guarded by IsOpen.
                    if (iP != null)
                    {
                        if (iP.IsOpen == true)
                        {
                            iP.Close();
                        }
                    }
                    return ipscStat;
                }
                catch (Exception e)
                {
                    // Reaching this catch means configuring or opening the port threw. The port is
                    // marked BROKEN and the call fails.
                    _Status = this._Status + "Failed serial port open: " + IPSCCommandResult.COMMAND_ERR.ToString() + " " + e.ToString() + " " + e.Message;
                    _PortStatus = IPSCPortStatus.BROKEN;
                    if (bLogState == IPSCLoggingState.ON)
                    {
                        writeLog(_Status);
                    }
                    return ipscStat = true;

                }
                finally
                {
                    if (iP != null)
                    {
                        if (bLogState == IPSCLoggingState.ON)
                        {
                            writeLog("Attempting Port Dispose." + Environment.NewLine);
                        }

                        if (iP.IsOpen == true)
                        {
                            iP.Close();
                        }
                    }
                }
            }
            // Reached only when the port is not listed. Clearing PortIOFixed makes the next call
            // that finds the port run SerialPortFixer again.
            _Status = _PortName + " port does not exist!";
            _PortStatus = IPSCPortStatus.BROKEN;

            if (bLogState == IPSCLoggingState.ON)
            {
                writeLog(_Status + Environment.NewLine);
            }

            PortIOFixed = false;

            return true;
        }



        /// <summary>
        /// Appends one timestamped message and returns true on failure, false on success. It adds
        /// no line break, so callers append Environment.NewLine where they want entries separated.
        /// Failures overwrite _Status with the error.
        /// </summary>
        public bool writeLog(string strlogMessage)
        {

            if (strLogFile.Length > 0)
            {
                //Write out a log file on the users System...
                try
                {
                    // Both branches write at the end of the file: Append for an existing file,
                    // OpenOrCreate for a new, empty one.
                    if (File.Exists(strLogFile))
                    {
                        using (FileStream logstream = new FileStream(strLogFile, FileMode.Append))
                        {
                            StreamWriter w = new StreamWriter(logstream);
                            // The "u" pattern ends with a 'Z' suffix. Taking the first 19
                            // characters keeps the date and time and drops the 'Z'.
                            w.Write(DateTime.Now.ToString("u").Substring(0, 19) + " : " + strlogMessage);
                            w.Close();
                        }
                    }
                    else
                    {
                        using (FileStream logstream = new FileStream(strLogFile, FileMode.OpenOrCreate))
                        {
                            StreamWriter w = new StreamWriter(logstream);
                            w.Write(DateTime.Now.ToString("u").Substring(0, 19) + " : " + strlogMessage);
                            w.Close();
                        }

                    }

                }
                catch (Exception ioE)
                {
                    _Status = strLogFile + Environment.NewLine + "Log Write Error: " + ioE.Message + " - " + ioE.ToString();
                    return true;
                }
            }
            else
            {
                // An empty LogFile makes every log call fail, and each attempt replaces _Status
                // with this message.
                _Status = "No LOG file path and name specified, please use Log Manager to setup defaults.";
                return true;

            }


            return false;
        }
    }


}
