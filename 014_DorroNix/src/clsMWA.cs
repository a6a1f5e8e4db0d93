/*
 * Controls a serial-attached IPSC unit through an AldeVan.IPSC object: it finds the port the unit
 * sits on, switches its mux between MTO and NONE, drives a beacon and reads an interlock. Every
 * public operation first calls bFind_MTO_serial_port. That method scans the system's serial ports
 * only until a suitable unit is found, then caches the result so later calls reuse the same port.
 * A communication error while switching the mux clears that cache, so the next call rescans.
 * Progress and failures are reported as text through the OnMWASts event, and the last connection
 * state and error text are kept in Status and Error.
 */
using System;
using System.Linq;
using AldeVan;

namespace DorroNix
{
  public class clsMWA
  {
    #region Enum
    public enum eMWAConnSts
    {
      CONNECTED,
      ALREADY_CONNECTED,
      NO_SERIAL_PORTS,
      NO_CONNECTION
    }

    public enum eMWAOnOffSts
    {
      ON,
      OFF,
      ERROR
    }

    public enum eMWAInterlockSts
    {
      IN,
      OUT,
      ERROR
    }
    #endregion
    #region Delegates
    // Used to define what the event is and what type of
    // method can subscribe to it.
    public delegate void MWAStsHandler(Object Hardware, DorroNixStsEventArgs MWASts);
    #endregion

    #region Fields
    private AldeVan.IPSC m_ispc;
    /// <summary>
    /// Last known connection state. It is set by the port scan and by mux errors, and
    /// eOperate_MWA_MTO returns it when no port is found.
    /// </summary>
    private eMWAConnSts m_eConnSts = eMWAConnSts.NO_CONNECTION;
    private string m_strErr = "";
    
    /// <summary>
    /// Caches a successful scan; while true, bFind_MTO_serial_port returns at once without touching
    /// any port.
    /// </summary>
    private bool m_bMTOSerialPortFound;
    /// <summary>
    /// When true, the port scan skips COM1 and COM2.
    /// </summary>
    private bool m_bInstrument;
    #endregion

    #region Event
    public event MWAStsHandler OnMWASts;
    #endregion
    #region Properties
    public eMWAConnSts Status
    {
      get { return m_eConnSts; }
    }

    public string Error
    {
      get { return m_strErr; }
      set { m_strErr = value; }
    }

    public bool Instrument
    {
      get { return m_bInstrument; }
      set { m_bInstrument = value; }
    }
    #endregion


    #region Events
    private void vRaise_sts_event(string strSts)
    {
      if (OnMWASts != null)
      {
        // Prefixes the message with this object's ToString text, which is the full type name
        // because this class does not override it. Handlers run synchronously on the calling
        // thread.
        string str = this.ToString() + ": " + strSts;
        DorroNixStsEventArgs em_e = new DorroNixStsEventArgs(str);
        OnMWASts(this, em_e);
      }
    }
    #endregion


    #region Routines
    public clsMWA(bool bInstrument)
    {
      //IPSC Class interface to windows serial port and device
      m_ispc = new AldeVan.IPSC();

      //Clear ISPC port in case it's setup already from IPSC
      m_ispc.PortName = "";
      m_bInstrument = bInstrument;
    }

    #region External functions
    public eMWAOnOffSts eIs_MWA_MTO_on()
    {
      eMWAOnOffSts eRet;
      if (bFind_MTO_serial_port())
      {
        // Once a port is known, any mux state other than MTO counts as OFF, including an error
        // state.
        if (m_ispc.MuxState == AldeVan.IPSC.IPSCMuxState.MTO)
        {
          eRet = eMWAOnOffSts.ON;
        }
        else
        {
          eRet = eMWAOnOffSts.OFF;
        }
      }
      else
      {
        eRet = eMWAOnOffSts.ERROR;
      }

      return eRet;
    }


    public eMWAConnSts eTurn_on_MTO()
    {
      vRaise_sts_event("Entering eTurn_on_MTO()");
      return eOperate_MWA_MTO(true);
    }

    public eMWAConnSts eTurn_off_MTO()
    {
      vRaise_sts_event("Entering vTurn_off_MTO()");
      return eOperate_MWA_MTO(false);
    }

    private eMWAConnSts eOperate_MWA_MTO(bool bOn)
    {
      eMWAConnSts eConnSts;

      // If no port is found, nothing is written and the connection state left by the last scan is
      // returned.
      if (bFind_MTO_serial_port())
      {
        if (bOn)
        {
          m_ispc.MuxState = IPSC.IPSCMuxState.MTO;
          vRaise_sts_event("Turn on MTO via serial port " + m_ispc.PortName);
        }
        else
        {
          m_ispc.MuxState = IPSC.IPSCMuxState.NONE;
          vRaise_sts_event("Turn off MTO via serial port " + m_ispc.PortName);
        }

        // The mux state is read back after the write. COMERR drops the cached port and clears
        // PortName, which forces a full rescan on the next call.
        if (m_ispc.MuxState == IPSC.IPSCMuxState.COMERR)
        {
          eConnSts = eMWAConnSts.NO_CONNECTION;
          m_eConnSts = eMWAConnSts.NO_CONNECTION;
          m_bMTOSerialPortFound = false;
          m_ispc.PortName = "";
          m_strErr = m_ispc.Status;
          vRaise_sts_event("    Error connecting: " + m_strErr);
        }
        else
        {
          eConnSts = eMWAConnSts.CONNECTED;
        }
      }
      else
      {
        eConnSts = m_eConnSts;
      }

      return eConnSts;
    }

    #endregion

    #region Internal functions
    public bool bFind_MTO_serial_port()
    {
      int i;
      bool bCanCheck;
      string[] straComPorts;
      // strC names the step in progress, so the catch blocks can report where an exception came
      // from.
      string strC = "";
      string strIPSCSettings;

      try
      {
        if (!m_bMTOSerialPortFound)
        {
          strC = "System.IO.Ports.SerialPort.GetPortNames()";
          straComPorts = System.IO.Ports.SerialPort.GetPortNames();

          if (straComPorts.Length > 0)
          {
            // A failure on one port is caught below and the scan moves on to the next port. The
            // loop stops at the first port that qualifies.
            for (i = 0; i < straComPorts.Length; i++)
            {
              try
              {
                //For instrument mode, don't check ports 1 and 2.
                if (m_bInstrument)
                {
                  // The comparison ignores case, so COM1 and com1 are both skipped.
                  if ((straComPorts[i].ToLower() == "com1")
                  || (straComPorts[i].ToLower() == "com2"))
                  {
                    bCanCheck = false;
                  }
                  else
                  {
                    bCanCheck = true;
                  }
                }
                else
                {
                  bCanCheck = true;
                }

                if (bCanCheck)
                {
                  vRaise_sts_event("    Checking serial port: " + straComPorts[i]);

                  strC = "m_ispc.PortName = " + straComPorts[i];
                  m_ispc.PortName = straComPorts[i];

                  strC = "m_ispc.PortStatus = IPSC.IPSCPortStatus.BROKEN";
                  // The status property is written, then read back after a 50 ms pause; only a
                  // port that reports WORKING is examined further.
                  m_ispc.PortStatus = IPSC.IPSCPortStatus.BROKEN;
                  System.Threading.Thread.Sleep(50);

                  vRaise_sts_event("    Port status: " + m_ispc.PortStatus.ToString());

                  strC = "m_ispc.PortStatus == IPSC.IPSCPortStatus.WORKING";
                  if (m_ispc.PortStatus == IPSC.IPSCPortStatus.WORKING)
                  {
                    vRaise_sts_event("    MuxState: " + m_ispc.MuxState
                    + ", port: " + m_ispc.PortName);

                    strC = "m_ispc.MuxState == IPSC.IPSCMuxState.MTO";
                    // A working port in the MTO mux state qualifies only if its settings text
                    // contains MWA; otherwise the scan continues with the next port.
                    if (m_ispc.MuxState == IPSC.IPSCMuxState.MTO)
                    {
                      strC = "strIPSCSettings = m_ispc.IPSC_Settings";
                      strIPSCSettings = m_ispc.IPSC_Settings;

                      vRaise_sts_event("    IPSC Settings: " + strIPSCSettings);

                      if (strIPSCSettings.IndexOf(@"MWA") >= 0)
                      {
                        m_bMTOSerialPortFound = true;
                        m_eConnSts = eMWAConnSts.CONNECTED;
                        vRaise_sts_event("    Serial port found: " + straComPorts[i]);
                        break;
                      }
                    }
                    else
                    {
                      //Check if the IPSC has firmware but no calibration yet, will have IPSC working and MTO state but no calibration
                      strC = "m_ispc.IPSC_FW_Version != \"\"";
                      // A working port in any other mux state qualifies if it reports a non-empty
                      // firmware version.
                      if (m_ispc.IPSC_FW_Version != "")
                      {
                        m_bMTOSerialPortFound = true;
                        m_eConnSts = eMWAConnSts.CONNECTED;
                        break;
                      }
                    }
                  }
                  else
                  {
                    vRaise_sts_event("    Serial port not working: MuxState: "
                    + m_ispc.MuxState
                    + ", port: " + m_ispc.PortName + ", ispc status: "
                    + m_ispc.Status + ", ispc port status: "
                    + m_ispc.PortStatus.ToString());


                    // Set for each port that is not working; a later port that qualifies
                    // overwrites this with CONNECTED.
                    m_eConnSts = eMWAConnSts.NO_CONNECTION;
                    m_strErr = m_ispc.Status;
                  }
                }
              }
              catch (Exception ePortEx)
              {
                vRaise_sts_event("Find serial port error: " + ePortEx.Message);
                vRaise_sts_event("Find serial port error: " + strC);
              }
            }
          }
          else
          {
            vRaise_sts_event("    Serial port not found.");
            // Reached only when the system lists no serial ports at all.
            m_eConnSts = eMWAConnSts.NO_SERIAL_PORTS;
            m_strErr = eMWAConnSts.NO_SERIAL_PORTS.ToString();
          }
        }
      }
      catch (Exception eX)
      {
        vRaise_sts_event("Find serial port error: " + eX.Message);
        vRaise_sts_event("Find serial port error: " + strC);
        // Handles failures outside the per-port loop, such as listing the port names.
        m_bMTOSerialPortFound = false;
      }

      return m_bMTOSerialPortFound;
    }


    #endregion
    #endregion

    #region Beacon routines

    /// <param name="bOn">True for on, false for off.</param>
    public bool bToggle_beacon(bool bOn)
    {
      bool bRet;

      if (bFind_MTO_serial_port())
      {
        // Returns true whenever a port is known, without checking that the beacon state actually
        // changed.
        bRet = true;
        if (bOn)
        {
          m_ispc.BeaconState = AldeVan.IPSC.IPSCBeaconState.ON;
        }
        else
        {
          m_ispc.BeaconState = IPSC.IPSCBeaconState.OFF;
        }
      }
      else
      {
        bRet = false;
      }

      return bRet;
    }

    public eMWAOnOffSts eGet_beacon_state()
    {
      eMWAOnOffSts eRet;

      if (bFind_MTO_serial_port())
      {
        // Any beacon state other than ON reads as OFF.
        if (m_ispc.BeaconState == IPSC.IPSCBeaconState.ON)
        {
          eRet = eMWAOnOffSts.ON;
        }
        else
        {
          eRet = eMWAOnOffSts.OFF;
        }
      }
      else
      {
        eRet = eMWAOnOffSts.ERROR;
      }

      return eRet;
    }
    #endregion

    #region Interlock
    public eMWAInterlockSts eGet_interlock_status()
    {
      AldeVan.IPSC.IPSCIntLockState eIPSCIntLockState;
      eMWAInterlockSts eRet;

      if (bFind_MTO_serial_port())
      {
        eIPSCIntLockState = m_ispc.InterlockStatus;
        // I_LOCK_OK maps to IN and I_LOCK_MISSING to OUT. Any other value gives ERROR, as does
        // having no port.
        if (eIPSCIntLockState == AldeVan.IPSC.IPSCIntLockState.I_LOCK_OK)
        {
          eRet = eMWAInterlockSts.IN;
        }
        else if (eIPSCIntLockState == AldeVan.IPSC.IPSCIntLockState.I_LOCK_MISSING)
        {
          eRet = eMWAInterlockSts.OUT;
        }
        else
        {
          eRet = eMWAInterlockSts.ERROR;
        }
      }
      else
      {
        eRet = eMWAInterlockSts.ERROR;
      }

      return eRet;
    }
    #endregion
  }
}
