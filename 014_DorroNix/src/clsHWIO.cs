/*
 * Drives the instrument with HTTP-style GET requests, each sent on a fresh TCP connection.
 * Register writes, script commands, converter reads and calibration-memory access all become
 * "test.shtml?script=" messages, and the HTML text that comes back is parsed. Every exchange
 * passes through iEnet_transmit_receive, which holds a static mutex, reconnects, retries and
 * leaves the reply in m_strResponse; message builders set m_strCmdResp first so iValidate_resp can
 * check the echoed header and value afterwards. Each reply also refreshes the cached INP status
 * word, whose ESD bit aborts exchanges. A group of 250 methods briefly points the target address
 * at a lamp and switch panel, and when clsLibMain.s_clsSim.m_iSimulate is nonzero nearly every
 * method sleeps briefly and reads or updates the shared simulator instead.
 */
using System;
using System.Text;
using System.Net.Sockets;
using System.Threading;
using System.Windows. Forms;

using AldeVan;

namespace DorroNix
{
	/// <summary>
	/// MTO Host S/W interfaces to MTO H/W through ethernet.
	/// One of major components of MTO Host Library (DorroNix)
	/// </summary>
	public class clsHWIO
	{
		/// <summary>
		/// Signature of OnDorroNixHwioSts handlers; vRaise_sts_event passes this instance and one log
		/// line, and these lines are the only trace of what each exchange sent and received.
		/// </summary>
		public delegate void DorroNixHwioStsHandler 
			(object Hardware, DorroNixStsEventArgs DorroNixHwioSts);
		/// <summary>
		/// Signature of OnDorroNixConn handlers; raised with a null sender on each attempt of the
		/// very first transmit, carrying a progress count that cycles from 1 to 4.
		/// </summary>
		public delegate void DorroNixConnHandler
			(object Hardware, DorroNixConnEventArgs DorroNixConn);
		/// <summary>
		/// Signature of OnDorroNixDoEvents handlers; raised with a null sender between failed
		/// transmit attempts so a host can keep its message loop responsive while retries run.
		/// </summary>
		public delegate void DorroNixDoEventsHandler
			(object Hardware, DorroNixDoEventsEventArgs DorroNixDoEvents);

		/// <summary>
		/// Get eth IP address to connect to
		/// </summary>
		public string TCPAddr
		{
			// Target of every exchange; the top-panel methods overwrite it for one request and
			// then restore it from TCPAddrENet, not from its earlier value, so both should
			// normally hold the same instrument address.
			get {return m_strTCPAddr;}
			set {m_strTCPAddr = value;}
		}

		/// <summary>
		/// Get eth IP address to connect to
		/// </summary>
		public string TCPAddrENet
		{
			// Value the top-panel methods copy back into TCPAddr after each panel exchange; a
			// change made to TCPAddr alone is undone by the next panel command.
			get {return m_strEnetTCPAddr;}
			set {m_strEnetTCPAddr = value;}
		}

		/// <summary>
		/// Get port to connect to
		/// </summary>
		public int Port
		{
			// Port used by bConnect; the constructor never sets it, so it stays 0 until a caller
			// assigns it (c_iPort holds 80).
			get {return m_iPort;}
			set {m_iPort = value;}
		}


		/// <summary>
		/// get Error message string
		/// </summary>
		public string Error
		{
			// Filled from exception text by iHandle_socket_exception or from the description after
			// "error=N," in a reply; several entry points clear it first, so it describes only the
			// latest failing call.
			get {return m_strErr;}
		}

		/// <summary>
		/// get Response string
		/// </summary>
		public string Response
		{
			// Raw text of the last reply, with chunks joined by CRLF in bGet_response; most
			// commands clear it before sending, and the pending top-panel poll restores it
			// afterwards so callers still see their own reply.
			get {return m_strResponse;}
		}

		/// <summary>
		/// get message string sent to MTO
		/// </summary>
		public string SentMsg
		{
			// Exact request text of the last exchange; iValidate_resp checks it for the Iam
			// command before treating an ESD marker in the reply as an error.
			get {return m_strSent;}
		}


		/// <summary>
		/// get right shifted(by 1) reading of interrupt status register(STSREG1)
		/// </summary>
		public uint IRly
		{
			// Cached current-relay word, refreshed by uiGet_status and by writes to 0x306 through
			// vUpdate_internal_data; after a write it shows what was sent, not a readback.
			get {return m_uiStsIRly;}
		}

		/// <summary>
		/// get reading of voltage control register(CTLREG6)
		/// </summary>
		public uint VRly
		{
			// Cached voltage-relay word; iSend_lamp_cmd flips lamp bits in this cache and then
			// writes the whole word, so it must match the hardware before a lamp call or the other
			// relay bits are overwritten with stale values.
			get {return m_uiStsVRly;}
		}

		/// <summary>
		/// get reading of DAC setting
		/// </summary>
		public ushort Dac
		{
			// Cached DAC value, refreshed by uiGet_status or by a write to 0x300.
			get {return m_uStsDAC;}
		}

		/// <summary>
		/// get reading of Vicor status register(STSREG2)
		/// </summary>
		public ushort Vicor
		{
			get {return m_uStsVICOR;}
		}

		/// <summary>
		/// get reading of vicor/test panel power control register
		/// </summary>
		public ushort Power
		{
			get {return m_uStsPower;}
		}

		/// <summary>
		/// get reading of MUX setting
		/// </summary>
		public ushort Mux
		{
			get {return m_uStsMux;}
		}

		/// <summary>
		/// get reading of current sense status/control register(CTLREG4)
		/// </summary>
		public ushort Cs
		{
			get {return m_uStsCS;}
		}

		/// <summary>
		/// get reading of current ctrl/ voltage gain status/control register(CTLREG2)
		/// </summary>
		public ushort Ctrl
		{
			get {return m_uStsCtrl;}
		}

		/// <summary>
		/// get reading of input status value from hardware (STSREG4)
		/// </summary>
		public ushort Inp
		{
			// Cached INP word; besides uiGet_status and reads of 0x320, every reply parsed by
			// uGet_sts_reg overwrites it, and iEnet_transmit_receive tests its ESD bit after each
			// exchange.
			get {return m_uStsInp;}
		}

		/// <summary>
		/// get value returned from MTO (4 bytes)
		/// </summary>
		public uint uiRespValue
		{
			// 32-bit value left by iValidate_resp for converter reads, relay echoes and
			// current-relay echoes, or by the simulated calibration branch of iSetADC; other calls
			// leave the previous value in place.
			get {return m_uiRespValue;}
		}

		/// <summary>
		/// get value returned from MTO (2 bytes)
		/// </summary>
		public ushort uRespValue
		{
			// 16-bit value from the last validated reply, parsed as hex or from the WhoAmI field;
			// an unvalidated register write copies the written value here as if it had been
			// echoed.
			get {return m_uRespValue;}
		}

		/// <summary>
		/// get double value returned from MTO
		/// </summary>
		public double dRespValue
		{
			get {return m_dRespValue;}
		}

		/// <summary>
		/// Index of m_uADCGAINS array, sent from MTO 
		/// </summary>
		public int GainIndex
		{
			// Index into the 8-entry m_uADCGAINS table; it is stored only and never range-checked
			// here, so callers must keep it within 0 to 7.
			get {return m_iGainIndex;}
			set {m_iGainIndex = value;}
		}
		

		/// <summary>
		/// Determines if ESD Input is pressed
		/// </summary>
		public bool StsRegESD
		{
			get
			{
				// ESD counts as active only when its bit is set and the word is not all ones, so
				// an INP value of 0xFFFF never reports ESD.
				if(((m_uStsInp & c_uESDMask) != 0) && (m_uStsInp != (ushort)0xffff)) return true;
				return false;
			}
		}

		/// <summary>
		/// Determines if remote switch input on MTO 250 is pressed
		/// </summary>
		public bool RemoteSwitchPressed
		{
			// The getter goes through bIs_remote_switch_pressed, so on models other than the 250
			// the result comes from the INP cache and ignores anything assigned here.
			get {return bIs_remote_switch_pressed();}
			set
			{ 
				// The setter only takes effect for a 250 that has already reported a remote; on
				// any other model, or with no remote, the assignment is dropped.
				if((m_eMTOModel == eMTOModel.MODEL_MTO_250) && m_b250HaveRemote)
				{
					m_b250RemotePressed = value;
					
				}
			}
		}
		
		/// <summary>
		/// true = library is controlling MTO behavior i.e. IAM=0;\n
		/// false = MTO local panel is controlling MTO behavior,  IAM=1000
		/// </summary>
		public bool ControllingMTO
		{
			// Set true by a successful model-specific Iam in iSend_IAM and false after an Iam with
			// the none-model code; assigning it here sends nothing to the instrument.
			get {return m_bControllingMTO;}
			set {m_bControllingMTO = value;}
		}

		/// <summary>
		/// defines the model of MTO hardware being controlled, not the FW type that is running\n
		/// Use MTOType in clsHWIO
		/// </summary>
		public eMTOModel MTOModel
		{
			// Static backing field, so one model is shared by every clsHWIO instance; it selects
			// the top-panel address, the Iam code sent by iSend_IAM and how the remote switch is
			// read.
			get {return m_eMTOModel;}
			set {m_eMTOModel = value;}
		}

		/// <summary>
		/// First MTO has fully tested firmware to control 250.  Anything earlier does not\n
		///  implement all of the required commands.
		/// </summary>
		public const ushort c_uMinMTOVersForBB4M = 0x0307; 

		/// <summary>
		/// First MTO FW version that supports the "control model of instrument" command.
		/// </summary>
		public const uint c_uiFWVerConnectModel = 0x330;

		/// <summary>
		/// below this version, we skip IAM 210, 210, and 330
		/// </summary>
		// FW 219.50, old firmware, but has FPGA upgrade capability
		public const uint c_uiFWVer219_50 = 0x330; 

		/// <summary>
		/// Above this version, READ/WRITEADC Write to ADC Config (that signals start of conv)
		/// 
		/// </summary>
		public const uint c_uiFWVerWhoAmI = 0x331;

		/// <summary>
		/// Above this version, MTO has no BB4m circuit (MTO250, with FW 250.100)
		/// </summary>
		public const uint c_uiFWVerNoBB4M_250 = 0x400;


		/// <summary>
		/// All the software that hardcoded the script numbers into the commands,
		/// needed to be modified to send the script names instead of numbers
		/// </summary>
		public const uint c_uiFWVerUseScripts = 0x501;

		/// <summary>
		/// FW supports the disable bb4m test
		/// </summary>
		public const uint c_uiFWVerDisableBB4M = 0x557;
		
		//*******************
		//  Display items 
		//*******************
		/// <summary>
		/// 
		/// </summary>
		public const int c_iMaxSerialNumberLen = 16;

		/// <summary>
		/// 
		/// </summary>
		// with new pcb, assuming max current is +-50A at the winding, the max current going throught Rsense = 5A
		public const double c_dFullRawRange = (double)(1<<24); 

		/// <summary>
		/// Max value on ADC for current spec: (0x7fffffff/128) FCT-12
		/// </summary>
		public const double c_dADCCurrentSaturation = (double)(1<<24); 

		/// <summary>
		/// Full count of a 16-bit converter reading, 65535, unlike the 1&lt;&lt;24 ranges above.
		/// </summary>
		public const double c_dFullRawRangeAD7739 = (1 << 16) - 1;

		//*******************
		//  DAC CONTROL item
		//*******************
		/// <summary>
		/// Mask for D/A converter bits of addr 0x300
		/// => D/A output of MTO400
		/// </summary>
		public const UInt16 c_uCurrentControlMask = 0x0f;
		/// <summary>
		/// Ctrl range1 = 0 - 10mA
		/// </summary>
		public const UInt16 c_uCurrentControlLow = 0x01;
		/// <summary>
		/// Ctrl range2 = 10 - 100mA
		/// </summary>
		public const UInt16 c_uCurrentControlMedL = 0x02;
		/// <summary>
		/// Ctrl range3 = 100mA - 1A
		/// </summary>
		public const UInt16 c_uCurrentControlMedH = 0x04;
		/// <summary>
		/// Ctrl range4 = 1A - max
		/// </summary>
		public const UInt16 c_uCurrentControlHigh = 0x08;
		/// <summary>
		/// Mask for WarningLamp bit of control reg2 at addr = 0x310
		/// => OPCON
		/// </summary>
		public const UInt16 c_uWarningLamp = 0x20;
		/// <summary>
		/// Mask for VRefGain bit of control reg2 at addr = 0x310
		/// => Volt Ref 
		/// </summary>
		public const UInt16 c_uRefGain = 0x40;
		/// <summary>
		/// Mask for 
		/// VOLT_GAIN1
		/// of control reg2 at addr = 0x310
		/// => Volt Ch1
		/// </summary>
		public const UInt16 c_uVoltGain = 0x80;
		/// <summary>
		/// Mask for 
		/// VOLT_GAIN2
		/// of control reg2 at addr = 0x310
		/// => Volt Ch2
		/// </summary>
		public const UInt16 c_uVoltGainCh2 = 0x10;
		/// <summary>
		/// Current Ctrl, VRefGain, VOltGain1 & VOltGain2 mask
		/// </summary>
		public const UInt16 c_uVoltRefGainMask = c_uRefGain | c_uVoltGain | 0x10;
		
		//*******************
		//Control Reg item
		//*******************
		/// <summary>
		/// Current sense control
		/// </summary>
		public const UInt16 c_uCurrentSenseMask = 0x3;
		/// <summary>
		/// No current sense
		/// </summary>
		public const UInt16 c_uCurrentSenseNone = 0x0;
		/// <summary>
		/// zero sense
		/// </summary>
		public const UInt16 c_uCurrentSenseCSS0 = 0x1;
		/// <summary>
		/// CSS1
		/// 1M sense
		/// </summary>
		public const UInt16 c_uCurrentSenseCSS1 = 0x2;
		/// <summary>
		/// CSS1 & CSS0
		/// 1K sense
		/// </summary>
		public const UInt16 c_uCurrentSenseCSS0S1 = 0x3;
		/// <summary>
		/// select no noise resistor
		/// </summary>
		public const UInt16 c_uSel10R = (0x1 << 3);
		/// <summary>
		/// select no noise resistor
		/// </summary>
		public const UInt16 c_uSel100R = (0x1 << 4);
		/// <summary>
		/// select 1k noise resistor
		/// 1K sense
		/// </summary>
		public const UInt16 c_uSel1KR = (0x1 << 5);
		/// <summary>
		/// Mask
		/// </summary>
		public const UInt16 c_uNoiseResistorMask = c_uSel1KR | c_uSel100R | c_uSel10R;
		

		/// <summary>
		/// Vicor control
		/// </summary>
		public const UInt16 c_uVICORBit = (0x1 << 3);
		/// <summary>
		/// LOOP OFF
		/// </summary>
		public const UInt16 c_uLOOPOffBit = (0x1 << 1);
		/// <summary>
		/// Snube OFF
		/// </summary>
		public const UInt16 c_uSnubOffBit = (0x1 << 7);
		/// <summary>
		/// Clipper Pulldown
		/// </summary>
		public const UInt16 c_uCPLOffBit = (0x1 << 0);
		/// <summary>
		/// 
		/// </summary>
		public const UInt16 c_uVICORPowerMask = 
				c_uVICORBit | c_uLOOPOffBit | c_uCPLOffBit | c_uSnubOffBit;

		
		/// <summary>
		/// VOX ON
		/// </summary>
		public const UInt16 c_uVOXOnBit = (0x1 << 0);
		/// <summary>
		/// FANS OFF
		/// </summary>
		public const UInt16 c_uFansOffBit = (0x1 << 1);
		/// <summary>
		/// Module 1A on mask
		/// </summary>
		public const UInt16 c_uEnableMod1A = (0x1 << 4);
		/// <summary>
		/// Module 1B/C/D on mask
		/// </summary>
		public const UInt16 c_uEnableMod1BCD = (0x1 << 5);
		/// <summary>
		/// Module 2A on mask
		/// </summary>
		public const UInt16 c_uEnableMod2A = (0x1 << 6);
		/// <summary>
		/// Module 2B/C/D on mask
		/// </summary>
		public const UInt16 c_uEnableMod2BCD = (0x1 << 7);
		/// <summary>
		/// Module 1A, 1B/C/D, 2A, 2B/C/D mask
		/// </summary>
		public const UInt16 c_uModuleMask = c_uEnableMod1A | c_uEnableMod1BCD |
						c_uEnableMod2A | c_uEnableMod2BCD;

		//*******************
		//Input Status items
		//*******************
		public const UInt16 c_uDischargeSense = (0x1 << 6);
        /// <summary>
		/// UnderVoltage bit of INP_STS
		/// </summary>
		public const UInt16 c_uUnderBit = (0x1 << 3);
		/// <summary>
		/// OverVoltage bit of INP_STS
		/// </summary>
		public const UInt16 c_uOverBit = (0x1 << 1);
		/// <summary>
		/// DIDT bit of INP_STS
		/// </summary>
		public const UInt16 c_uDIDTMask = (0x01 << 2);
		/// <summary>
		/// ESD bit of INP_STS
		/// </summary>
		public const UInt16 c_uESDMask = (0x01 << 5);
		/// <summary>
		/// Current sense bit of INP_STS
		/// </summary>
		public const UInt16 c_uISENSEBit = (0x01 << 7);
		/// <summary>
		/// normal bit of INP_STS
		/// </summary>
		public const UInt16 c_uNormalBit = (0x01 << 0);
		/// <summary>
		/// Remote switch bit
		/// </summary>
		public const UInt16 c_uRemSw = 0x0010;

		
		//*******************
		//Mux control items
		//*******************
		/// <summary>
		/// Mask for Mux control
		/// </summary>
		public const UInt16 c_uVMUXMask = 0x7;
		/// <summary>
		/// input select MUX
		/// </summary>
		public const UInt16 c_uVMUXS0 = (0x1 << 0);
		/// <summary>
		/// input select MUX
		/// </summary>
		public const UInt16 c_uVMUXS1 = (0x1 << 1);
		/// <summary>
		/// input select MUX
		/// </summary>
		public const UInt16 c_uVMUXS2 = (0x1 << 2);
		/// <summary>
		/// 
		/// </summary>
		public const UInt16 c_uVMUXS0S2 = c_uVMUXS2 | c_uVMUXS0;
		/// <summary>
		/// 
		/// </summary>
		public const UInt16 c_uVMUXS0S1 = c_uVMUXS1 | c_uVMUXS0;
		/// <summary>
		/// 
		/// </summary>
		public const UInt16 c_uVMUXPosVolt = c_uVMUXS0S1;
		/// <summary>
		/// 
		/// </summary>
		public const UInt16 c_uVMUXS1S2 = c_uVMUXS1 | c_uVMUXS2;
		/// <summary>
		/// input select MUX
		/// </summary>
		public const UInt16 c_uVMUXIMS0 = (0x1 << 4);
		/// <summary>
		/// input select MUX
		/// </summary>
		public const UInt16 c_uVMUXIMS1 = (0x1 << 5);
		/// <summary>
		/// Mask for Mux control
		/// </summary>
		public const UInt16 c_uVMUXIMMask = c_uVMUXIMS0 | c_uVMUXIMS1 | (0x1 << 6);
		/// <summary>
		/// test lamp
		/// </summary>
		public const UInt16 c_uTestLampMask = (0x1 << 6);

		/// <summary>
		/// Test-lamp bit used for the 250, separate from c_uTestLampMask above.
		/// </summary>
		public const UInt16 c_uTestLampMask250 = 0x8000;

		/// <summary>
		/// Remote test lamp bit of the voltage relay register
		/// </summary>
		public const uint c_uRemoteTestLamp = 0x800000;

		/// <summary>
		/// Vox volt = 2.324 V  @ 1000W
		/// </summary>
		public const float c_fVoxVoltMax = 2.324f; 

		/// <summary>
		/// 10% Vox volt = 1.13 V  @ 100W
		/// </summary>
		public const float c_fVoxVolt10Pct = 1.13f; 

		/// <summary>
		/// Vox volt = 0.9 @ 1W
		/// </summary>
		public const float c_fVoxVoltZero = 0.9f;	  


		//*******************
		//ADC items
		//*******************
		/// <summary>
		/// SetChannel inactive
		/// </summary>
		public const UInt16 c_uInvChannel = (0xF);
		/// <summary>
		/// Set the first ADC channel Positive side of winding:Vcom = 2.5V
		/// </summary>
		public const UInt16 c_uChannel1 = (0x1);  
		/// <summary>
		/// Set the second ADC channel Vinv , Negative side of winding
		/// </summary>
		public const UInt16 c_uChannel2 = (0x2);
		/// <summary>
		/// 
		/// </summary>
		public const UInt16 c_uPosVoltChannel = c_uChannel2;
		/// <summary>
		/// Set the third ADC channel Vcurrent
		/// </summary>
		public const UInt16 c_uChannel3 = (0x3);  
		/// <summary>
		/// LowRef_PosVOLT
		/// </summary>
		public const UInt16 c_uChannel4 = (0x4);




		/// <summary>
		/// ADC Update Rate Mask
		/// 00,0111 => ADC8:1 = 110b
		/// Gain= 1/2minimum data rate:        33.2
		/// Gain= 1/8,1/16 maximum data rate:  19.6
		/// => Max Measurement Rate = (f/64)
		/// f/64 = 4.9k
		/// data rate = f
		/// f/64 = (1/2 min data rate) = 76.8k
		/// f/8  = (1/8 max data rate) = 614k
		/// f/11 = (max data rate) = 446k
		/// </summary>
		public const UInt16 c_uADCUpdateRate = 7;
		/// <summary>
		/// ADC Chop Mode Disable
		/// </summary>
		public const UInt16 c_uADCChopDisable = (0x1 << 4);
		/// <summary>
		/// ADC Chop Mode Enable
		/// </summary>
		public const UInt16 c_uADCChopEnable = 0;
		/// <summary>
		/// ADC Mode Mask
		/// </summary>
		public const UInt16 c_uADCModeMask = 0xE000;
		/// <summary>
		/// ADC Mode Bits - Internal Zero Calibration
		/// </summary>
		public const UInt16 c_uADCInternalZeroCalib = 0x8000;
		/// <summary>
		/// ADC Mode Bits - Internal Full Scale Calibration
		/// </summary>
		public const UInt16 c_uADCInternalFullScallCalib = 0xa000;
		/// <summary>
		/// ADC Mode Bits - System Zero Calibration
		/// </summary>
		public const UInt16 c_uADCSystemZeroCalib = 0xc000;
		/// <summary>
		/// ADC Mode Bits - System Full Scale Calibration
		/// </summary>
		public const UInt16 c_uADCSystemFullScallCalib = 0xe000;
		/// <summary>
		/// ADC Mode Bits - Normal Mode
		/// </summary>
		public const UInt16 c_uADCNormalOpMode = 0x0007;
		/// <summary>
		/// ADC Mode Bits - Idle Mode
		/// </summary>
		public const UInt16 c_uADCIdleMode = 0x4000;
		/// <summary>
		/// ADC Software Reset Command  FF FF FF
		/// </summary>
		public const uint c_uiADCReset = 0xFFFFFF;
		/// <summary>
		/// 
		/// </summary>
		public const UInt16 c_uADCUniPlrBiPlr = (0x1000);
		/// <summary>
		/// G1
		/// ADCState.a1To1
		/// </summary>
		public const UInt16 c_uADCGAIN1 = 0x0000;
		/// <summary>
		/// G2
		/// ADCState.a2To1
		/// </summary>
		public const UInt16 c_uADCGAIN2 = 0x0100;
		/// <summary>
		/// G4
		/// ADCState.a4To1
		/// </summary>
		public const UInt16 c_uADCGAIN4 = 0x0200;
		/// <summary>
		/// G8
		/// ADCState.a8To1
		/// </summary>
		public const UInt16 c_uADCGAIN8 = 0x0300;
		/// <summary>
		/// G16
		/// ADCState.a16To1
		/// </summary>
		public const UInt16 c_uADCGAIN16 = 0x0400;
		/// <summary>
		/// G32
		/// ADCState.a32To1
		/// </summary>
		public const UInt16 c_uADCGAIN32 = 0x0500;
		/// <summary>
		/// G64
		/// ADCState.a64To1
		/// </summary>
		public const UInt16 c_uADCGAIN64 = 0x0600;
		/// <summary>
		/// G128
		/// ADCState.a128To1
		/// </summary>
		public const UInt16 c_uADCGAIN128 = 0x0700;
		
		/// <summary>
		/// Addr - first written byte in little endien format, 2nd order byte
		/// </summary>
		public const UInt16 c_uAddr0x300 = 0x300;
		/// <summary>
		/// Addr - first written byte in little endien format, 2nd order byte
		/// </summary>
		public const UInt16 c_uAddr0x302 = 0x302;
		/// <summary>
		/// Addr - first written byte in little endien format, 2nd order byte
		/// </summary>
		public const UInt16 c_uAddr0x306 = 0x306;
		/// <summary>
		/// Addr - first written byte in little endien format, 2nd order byte
		/// </summary>
		public const UInt16 c_uAddr0x308 = 0x308;
		/// <summary>
		/// Addr - first written byte in little endien format, 2nd order byte
		/// </summary>
		public const UInt16 c_uAddr0x30A = 0x30A;
		/// <summary>
		/// Addr - first written byte in little endien format, 2nd order byte
		/// </summary>
		public const UInt16 c_uAddr0x30C = 0x30C;
		/// <summary>
		/// Addr - first written byte in little endien format, 2nd order byte
		/// </summary>
		public const UInt16 c_uAddr0x30E = 0x30E;
		/// <summary>
		/// Addr - first written byte in little endien format, 2nd order byte
		/// </summary>
		public const UInt16 c_uAddr0x310 = 0x310;
		/// <summary>
		/// Addr - first written byte in little endien format, 2nd order byte
		/// </summary>
		public const UInt16 c_uAddr0x312 = 0x312;
		/// <summary>
		/// Addr - first written byte in little endien format, 2nd order byte
		/// </summary>
		public const UInt16 c_uAddr0x314 = 0x314;
		/// <summary>
		/// Addr - first written byte in little endien format, 2nd order byte
		/// </summary>
		public const UInt16 c_uAddr0x320 = 0x320;

		/// <summary>
		/// 
		/// </summary>
		public const UInt16 c_uAddrFGPAVersion = 0x324;

		/// <summary>
		/// 
		/// </summary>
		public const UInt16 c_uAddrCalibConstLSW = 0x326;
		/// <summary>
		/// High word of the calibration constant, paired with the low word at 0x326.
		/// </summary>
		public const UInt16 c_uAddrCalibConstMSW = 0x328;
		
		/// <summary>
		/// 
		/// </summary>
		public const UInt32 c_uZeroCalibLowLimit = 8000000;
		/// <summary>
		/// Window for a system zero calibration result; the simulator returns the midpoint,
		/// (8000000 + 9000000) / 2 = 8500000.
		/// </summary>
		public const UInt32 c_uZeroCalibHiLimit = 9000000;
		/// <summary>
		/// Window for a system full-scale calibration result; the simulator returns (5000000 +
		/// 6000000) / 2 = 5500000.
		/// </summary>
		public const UInt32 c_uFullScaleCalibLowLimit = 5000000;
		public const UInt32 c_uFullScaleCalibHiLimit = 6000000;

		/// <summary>
		/// Upper bound for the Vicor supply voltage, paired with c_fVicorMinVolt below.
		/// </summary>
		public const float c_fVicorMaxVolt = 45.0f;

		public const float c_fVicorMinVolt = 5.0f;


		//*****************************
		//       MTO Address info
		//*****************************
		/// <summary>
		/// 
		/// </summary>
		public const int c_iPort = 80;


		/// <summary>
		/// 
		/// </summary>
		private const string strTCPAck = "200 OK";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strStsDAC = "DAC =";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strStsVICOR = "VICOR =";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strStsPOWER = "POWER =";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strStsIRly = "I RELAY =";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strStsVRly = "V RELAY =";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strStsMux = "MUX =";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strStsCtrl = "CTRL =";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strStsCS = "CS =";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strStsInp = "INP =";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strClientResp = "GET /client_resp.shtml";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strTestScript1 = "GET /test.shtml?script=";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strTestScript2 = "%0D%0A HTTP/1.1";
		/// <summary>
		/// 
		/// </summary>
		public const string c_strClientSts = "GET /client.shtml";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strAdcDelay = "%3D0x28";
		/// <summary>
		/// 
		/// </summary>
        private const string c_strTestADC8DataRead = "wadc8";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strTstDAC = "dac";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strTstVICOR = "vicor";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strTstPower = "power";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strTstIRly = "irelay";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strTstVRly = "vrelay";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strTstMux = "mux";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strTstCtrl = "ctrl";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strTstCS = "csreg";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strTstInp = "rINP";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strReset = "reset";
		/// <summary>
		/// 
		/// </summary>
		public const string c_strCurrent = "current";
		/// <summary>
		/// ADC Contants
		/// </summary>
		private const string c_strADCInternalZeroCal = "adcIZeroCal";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strADCSystemZeroCal = "adcSZeroCal";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strADCInternalFullCal = "adcIFSCal";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strADCSystemFullCal = "adcSFSCal";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strADCSetChannel = "adcChan";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strADCRead24Bit = "radc24";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strADCRead16Bit = "radc16";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strADCRead8Bit = "radc8";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strADCWrite24Bit = "wadc24";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strADCWriteMode = "wmode";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strADCWriteConfig = "wconfig";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strDelay = "delay";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strTstIRlyResp = "IRelay";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strTstVRlyResp = "VRelay";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strTstPowerResp = "Power";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strTstVICORResp = "VICOR";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strTstDACResp = "DAC";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strTstCtrlResp = "CTRL";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strTstCSResp = "CS";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strTstMuxResp = "Mux";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strAdcSetChnlResp = "ADC Channel Reg";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strADCInternalZeroCalResp = "ADC Internal Zero Cal";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strADCSystemZeroCalResp = "ADC System Zero Cal";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strADCInternalFullCalResp = "ADC Internal FS Cal";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strADCSystemFullCalResp = "ADC System FS Cal";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strADCRead24BitResp = "Read ADC in 24 bit";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strADCRead16BitResp = "Read ADC 16 bit";
		/// <summary>
		/// 
		/// </summary>
		private const string c_strADCRead8BitResp = "Read ADC 8 bit";
		/// <summary>
		/// 
		/// </summary>
		public const string c_strTstInpResp = "INP";
		/// <summary>
		/// 
		/// </summary>
		public const string c_strCurrentResp = "Test current range";
		/// <summary>
		/// 
		/// </summary>
		public const string c_strBrkB4MkPCHardResp = "Hard break before make";
		/// <summary>
		/// 
		/// </summary>
		public const string c_strBrkB4MkPCSoftResp = "Soft break before make";

        /// <summary>
        /// Script command names; each becomes the key in
        /// "test.shtml?script=&lt;name&gt;%3D&lt;value&gt;", and the numeric iSend_cmd overload
        /// only builds messages for the names listed in its switch.
        /// </summary>
        public const string c_strRunScriptFromPC = "RunScriptFromPC";
        public const string c_strScriptOpcode = "Opcode";
		/// <summary>
		/// Requested as a bare "GET /client_resp.shtml" to collect whatever reply a running script
		/// has queued; iPoll_for_all_responses and iRead_current_voltage poll it repeatedly.
		/// </summary>
		public const string c_strScriptGetResp = "client_resp.shtml";
		public const string c_strScriptRecall = "recall";
		/// <summary>
		/// Identity command; it is the only command iSend_cmd validates, and iValidate_resp does
		/// not treat ESD text as an error in replies to it.
		/// </summary>
		public const string c_strScriptIam = "Iam";

        /// <summary>
        /// Calibration-memory keys come in pairs ending in R for read and W for write;
        /// iGet_eeprom_value finds the value right after the same key echoed back in the reply.
        /// </summary>
        public const string c_str10mARead = "zCal10maR";
        public const string c_str10mAWrite = "zCal10maW";
        public const string c_str100mARead = "zCal100maR";
        public const string c_str100mAWrite = "zCal100maW";
        public const string c_str1ARead = "zCal1aR";
        public const string c_str1AWrite = "zCal1aW";
        public const string c_str10ARead = "zCal10aR";
        public const string c_str10AWrite = "zCal10aW";
        public const string c_str50ARead = "zCal50aR";
        public const string c_str50AWrite = "zCal50aW";
        public const string c_str25ARead = "zCal25aR";
        public const string c_str25AWrite = "zCal25aW";
        public const string c_str2_5VRead = "zCal2_5VR";
        public const string c_str2_5VWrite = "zCal2_5VW";
        public const string c_str25VRead = "zCal25VR";
        public const string c_str25VWrite = "zCal25VW";
        public const string c_str2_5VLowSideRead = "zCal2_5VLowSideR";
        public const string c_str2_5VLowSideWrite = "zCal2_5VLowSideW";
        public const string c_str25VLowSideRead = "zCal25VLowSideR";
        public const string c_str25VLowSideWrite = "zCal25VLowSideW";
		/// <summary>
		/// Serial number, calibration date and address entries travel as text; all other entries
		/// travel as a float's 32-bit pattern written in decimal.
		/// </summary>
		public const string c_strSerNumRead = "zCalSNR";
        public const string c_strSerNumWrite = "zCalSNW";       
        public const string c_strCalDateRead = "zCalDateR";
        public const string c_strCalDateWrite = "zCalDateW";

        /// <summary>
        /// Key sent by iCheck_break_b4_make with 1 to enable or 0 to disable the check.
        /// </summary>
        public const string c_strCheckBreakB4Make = "chkbrkb4mak";

		/// <summary>
		/// Sent through the numeric iSend_cmd overload as "0x0" plus uppercase hex, like the two
		/// break-before-make settings below.
		/// </summary>
		public const string c_strWindings = "windings";
        public const string c_strBreakB4MakeTime = "brkb4maktim";
        public const string c_strBreakB4MakeBit = "brkb4makbit";

		public const string c_strStartTest = "StartTest";

		/// <summary>
		/// The hard and soft variants read or reset the break-before-make values; replies carry the
		/// "Hard/Soft break before make" headers that iValidate_resp looks for.
		/// </summary>
		public const string c_strBrkB4MkPCHard = "BrkB4MkPCHard";
		public const string c_strBrkB4MkPCSoft = "BrkB4MkPCSoft";
		/// <summary>
		/// Takes three comma-separated flags built by iReset_check_break_before_make: reset hard,
		/// reset soft, check.
		/// </summary>
		public const string c_strBrkB4MkResetCheck = "BrkB4MkResetCheck";

		/// <summary>
		/// Takes the four hex fields built by iInit_hardware.
		/// </summary>
		public const string c_strInitHardware = "InitHardware";
		public const string c_strDemagSetup = "DemagSetup";
		public const string c_strCleanup = "Cleanup";
        public const string c_strPauseTest = "PauseTest";

		/// <summary>
		/// Sent through the text overload of iSend_cmd; in simulation it restarts the current ramp.
		/// </summary>
		public const string c_strTestSetup = "TestSetup";

		/// <summary>
		/// Sent with a fixed value of 0, whatever uiData holds.
		/// </summary>
		public const string c_strResetRegs = "ResetRegs";


		/// <summary>
		/// Full calibration-memory dump, always requested with value 0 by iSend_cmd.
		/// </summary>
		public const string c_strReadAllEEPROM = "zEEPROMAllR";
		public const string c_strWriteAllEEPROM = "zEEPROMAllW";

		public const string c_strIPAddrRead = "zIPAddrR";
        public const string c_strIPAddrWrite = "zIPAddrW";

		/// <summary>
		/// Takes six decimal values built by iRead_current_voltage; the measured counts arrive
		/// later through client_resp polling.
		/// </summary>
		public const string c_strReadIV = "ReadIV";

		public const string c_strRampupI = "RampupI";

		public const string c_strSchedRemTestLamp = "SchedRemTestLamp";

		public const string c_strStabilize = "Stabilize";

		/// <summary>
		/// Sent with its value as "0x0" plus uppercase hex.
		/// </summary>
		public const string c_strDisableENetTimeout = "DisableENetTimeout";

		/// <summary>
		/// Also used as an expected header; iValidate_resp parses a decimal value after '=' only
		/// for this header.
		/// </summary>
		public const string c_strWhoAmI = "WhoAmI";

		/// <summary>
		/// Marker parsed by iWho_am_i; the value runs from after "IAM=" to the next '&amp;'.
		/// </summary>
		public const string c_strIAM = "IAM=";

		public const string c_strDisableBB4M = "DisableBB4M";

        /// <summary>
        /// Sent through iSend_cmd with its response flags cleared; see the bootloader case there.
        /// </summary>
        public const string c_strGoToBootLoader = "bootloader";

		/// <summary>
		/// 
		/// </summary>
		public const UInt16 c_uScriptAbortTest = 0;
		/// <summary>
		/// 
		/// </summary>
		public const UInt16 c_uScriptInitSystem = 1;

		//
		/// <summary>
		/// 
		/// </summary>
		public const UInt16 c_uScriptVoltTest = 2;

		/// <summary>
		/// 
		/// </summary>
		public const UInt16 c_uScriptSysRefCalib = 3;
		/// <summary>
		/// 
		/// </summary>
		public const UInt16 c_uScriptSysICalib = 4;
		/// <summary>
		/// 
		/// </summary>
		public const UInt16 c_uScriptSysVCalib = 5;
		/// <summary>
		/// 
		/// </summary>
		public const UInt16 c_uScriptVicorVoltTest = 6;
		/// <summary>
		/// 
		/// </summary>
		public const UInt16 c_uScriptVicorLoopTest = 7;
		/// <summary>
		/// 
		/// </summary>
		public const UInt16 c_uScriptWindingDischargeTest=8;
		/// <summary>
		/// 
		/// </summary>
		public const UInt16 c_uScriptVicorProtectionTest=9;
		/// <summary>
		/// 
		/// </summary>
		public const UInt16 c_uScriptVicorFastProtectionTest=10;
		/// <summary>
		/// 
		/// </summary>
		public const UInt16 c_uScriptCurrentRegulationTest=11;
		/// <summary>
		/// 
		/// </summary>
		public const UInt16 c_uScriptLampTest=12;
		/// <summary>
		/// 
		/// </summary>
		public const UInt16 c_uScriptRelayVerificationTest=13;
		/// <summary>
		/// 
		/// </summary>
		public const UInt16 c_uScriptWindingResistanceTest=14;
		/// <summary>
		/// 
		/// </summary>
		public const UInt16 c_uScriptInquireRemoteSwitchStatus=15;

		/// <summary>
		/// 
		/// </summary>
		public const UInt16 c_uScriptIamMTO3xx = 0;
		/// <summary>
		/// 
		/// </summary>
		public const UInt16 c_uScriptIamMTO210_PC = 2;
		//PC controlled but uses same script as MTO210
		/// <summary>
		/// 
		/// </summary>
		public const UInt16 c_uScriptIamMTO210 = 1;
		/// <summary>
		/// 
		/// </summary>
		public const UInt16 c_uScriptIamMTO250 = 3;
		/// <summary>
		/// 
		/// </summary>
		public const UInt16 c_uScriptIamMTO210Model = 1001;
		/// <summary>
		/// 
		/// </summary>
		public const UInt16 c_uScriptIamMTO250Model = 1004;
		/// <summary>
		/// 
		/// </summary>
		public const UInt16 c_uScriptIamMTO300Model = 1002;
		/// <summary>
		/// 
		/// </summary>
		public const UInt16 c_uScriptIamMTO330Model = 1003;
		/// <summary>
		/// 
		/// </summary>
		public const UInt16 c_uScriptIamMTONoneModel = 1000;

		/// <summary>
		/// 
		/// </summary>
		public const UInt16 c_uScriptDemag = 0x14;	// 20
		/// <summary>
		/// 
		/// </summary>
		public const UInt16 c_uScriptSelfTestAll = 0x13;	// 19
        /// <summary>
        /// 
        /// </summary>
        public const UInt16 c_uScriptDischarge = 0x19;	// 25

		// Code returned by Run current ramp command - Responses from MTO
		/// <summary>
		/// 
		/// </summary>
		public const string c_strRI_I = "*testI="; // Current responses from MTO during ramp, and measure resistance
		/// <summary>
		/// 
		/// </summary>
		public const string c_strRI_Done = "*RampI Done";// Response after ramp current completes successfully		
		/// <summary>
		/// 
		/// </summary>
		public const string c_strRI_VoltLowered = "voltage lowered=";
       	/// <summary>
        /// Responses
        /// </summary>
        public const string c_strRI_RampISts = "RampI:";
       	/// <summary>
        /// 
        /// </summary>
        public const string c_strRI_WaitStableVolt = "Wait stable volt";
       	/// <summary>
        /// 
        /// </summary>
        public const string c_strRI_TimeToCharge = "time to charge=";
       	/// <summary>
        /// 
        /// </summary>
        public const string c_strRI_Error = "ERROR=";
       	/// <summary>
        /// 
        /// </summary>
        public const string c_strRI_VICOR_failed = "Vicor failed";
       	/// <summary>
        /// 
        /// </summary>
        public const string c_strRI_PosVError = "Error reading PosV";



		/// <summary>
		/// 
		/// </summary>
		public const string c_strInterlock = "INTERLOCK="; //INTERLOCK=0\n\n

		/// <summary>
		/// 
		/// </summary>
		public const string c_strRemoteStatus = "REMOTE Status=";
		/// <summary>
		/// 
		/// </summary>
		public const string c_strRemoteLight = "REMOTE Light=";

		/// <summary>
		/// 
		/// </summary>
		public const string c_strTestLight = "TEST Light=";
		/// <summary>
		/// 
		/// </summary>
		public const string c_strDemagLight = "DEMAG Light=";
		/// <summary>
		/// 
		/// </summary>
		public const string c_strBeacon = "BEACON=";
		/// <summary>
		/// 
		/// </summary>
		public const string c_strBB4MLight = "BB4M Light";

		/// <summary>
		/// 
		/// </summary>
		public const uint c_uiBlinkRateSlow = (350 * 2);
		/// <summary>
		/// 
		/// </summary>
		public const uint c_uiBlinkRateFast = (150 * 2);

		/// <summary>
		/// 
		/// </summary>
		public const ushort c_uTapTransNumBlinkOn = 3;
		/// <summary>
		/// 
		/// </summary>
		public const ushort c_uTapTransNumBlinkOff = 3;
		/// <summary>
		/// 
		/// </summary>
		public const uint c_uiBreakB4MakeOff = 0;
		/// <summary>
		/// 
		/// </summary>
		public event DorroNixDoEventsHandler OnDorroNixDoEvents;
		/// <summary>
		/// 
		/// </summary>
		public event DorroNixConnHandler OnDorroNixConn;
		/// <summary>
		/// 
		/// </summary>
		public event DorroNixHwioStsHandler OnDorroNixHwioSts;
		/// <summary>
		/// 
		/// </summary>
		private string			m_strResponse = "";
		//iMX31
		/// <summary>
		/// 
		/// </summary>
		private string			m_strTCPAddr = "169.254.1.2";
		/// <summary>
		/// 
		/// </summary>
		private string			m_strEnetTCPAddr = "169.254.1.2";
		/// <summary>
		/// Expected response header of the last command
		/// </summary>
		private string			m_strCmdResp = "";
		/// <summary>
		/// 
		/// </summary>
		private int				m_iGainIndex;
		/// <summary>
		/// 
		/// </summary>
		private Socket			m_sSock;
		/// <summary>
		/// 
		/// </summary>
		private bool			m_bConnected;
		/// <summary>
		/// error from indi_server
		/// </summary>
		private string			m_strErr;
		/// <summary>
		/// 
		/// </summary>
		private string			m_strSent;
		/// <summary>
		/// 
		/// </summary>
		private uint			m_uiStsIRly;
		/// <summary>
		/// 
		/// </summary>
		private uint			m_uiStsVRly;
		/// <summary>
		/// 
		/// </summary>
		private ushort			m_uStsDAC;
		/// <summary>
		/// 
		/// </summary>
		private ushort			m_uStsVICOR;
		/// <summary>
		/// 
		/// </summary>
		private ushort			m_uStsPower;
		/// <summary>
		/// 
		/// </summary>
		private ushort			m_uStsMux;
		/// <summary>
		/// 
		/// </summary>
		private ushort			m_uStsCS;
		/// <summary>
		/// 
		/// </summary>
		private ushort			m_uStsCtrl;
		/// <summary>
		/// 
		/// </summary>
		private ushort			m_uStsInp;

		/// <summary>
		/// Value returned in the response to some of the commands.  These
		/// are kept in member variable instead of a structure instance
		/// because there are several data type to be kept at the same time/
		/// </summary>
		private	uint			m_uiRespValue;
		/// <summary>
		/// 
		/// </summary>
		private ushort			m_uRespValue;
		/// <summary>
		/// 
		/// </summary>
		private double			m_dRespValue;
		/// <summary>
		/// EEPROM data
		/// </summary>
		public string			m_strEEPromData;

		/// <summary>
		/// Static, so a model set through one instance applies to all; it starts as none, which
		/// makes iSend_IAM return ERR_UNKNOWN_MTO_MODEL until a model is assigned.
		/// </summary>
		private static eMTOModel m_eMTOModel = eMTOModel.MODEL_MTO_NONE;

		// This contains the ADC settings used on XMTO
		/// <summary>
		/// 
		/// </summary>
		public ushort[]			m_uADCGAINS = new ushort[]
												{
													c_uADCGAIN1,   //ADCState.a1To1 
													c_uADCGAIN2,   //ADCState.a2To1 
													c_uADCGAIN4,   //ADCState.a4To1 
													c_uADCGAIN8,   //ADCState.a8To1 
													c_uADCGAIN16,  //ADCState.a16To1
													c_uADCGAIN32,  //ADCState.a32To1 
													c_uADCGAIN64,  //ADCState.a64To1 
													c_uADCGAIN128  //ADCState.a128To1 
												};

		/// <summary>
		/// Channel1: Vp = 2.5 => winding pos side voltage
		/// </summary>
		public ushort			m_uChannel = c_uInvChannel;
		/// <summary>
		/// Voltage range: reference gain
		/// </summary>
		public ushort			m_uVoltGain = c_uRefGain;
		/// <summary>
		/// Current range: level1 = 0-10mA
		/// </summary>
		public ushort			m_uIControl = c_uCurrentControlLow;	     

		/// <summary>
		/// 
		/// </summary>
		private bool			m_bControllingMTO = false;


		/// <summary>
		/// 
		/// </summary>
		private int				m_iPort;

		/// <summary>
		/// 
		/// </summary>
		public ushort			m_uFWVersion = 0;

		/// <summary>
		/// top panel items
		/// </summary>
		public bool				m_b250RequestStatus = false;

		/// <summary>
		/// Interlock has been pressed
		/// </summary>
		public bool				m_b250InterLock = true;
		/// <summary>
		/// test lamp on/off
		/// </summary>
		private bool			m_b250TestLampOn;
		/// <summary>
		/// demag lamp on/off
		/// </summary>
		private	bool			m_b250DemagLampOn;
		/// <summary>
		/// beacon on/off
		/// </summary>
		private bool			m_b250BeaconOn;
		/// <summary>
		/// 
		/// </summary>
		public bool				m_b250RemoteLampOn = false;
		/// <summary>
		/// 
		/// </summary>
		public ushort			m_u250RemoteLampSts = 0;
		/// <summary>
		/// BB4M lamp state
		/// </summary>
		public ushort			m_u250BB4MLampSts = 0;

		/// <summary>
		/// 
		/// </summary>
		public bool				m_b250HaveRemote = false;

		/// <summary>
		/// 
		/// </summary>
		private bool			m_b250RemotePressed = false;

		/// <summary>
		/// less than 1 means not connected, 1=disconnect (off), 2= connect (pressed), 3 = remote error
		/// </summary>
		private ushort			m_u250RemoteSwitchSts = 0;

		/// <summary>
		/// Is this for sim so any attempts to find top panels
		/// will be disregarded.
		/// </summary>
		private bool			m_b2xxIgnoreRemoteSwitch = false;

		/// <summary>
		/// 
		/// </summary>
		private eMTOTypeFW		m_eMTOTypeFW = eMTOTypeFW.MTO_NONE;

		/// <summary>
		/// 
		/// </summary>
		private bool			m_b250SkipCommands = false;

		/// <summary>
		/// 
		/// </summary>
		public int				m_iTransmitDelay = 0;

		/// <summary>
		/// 
		/// </summary>
		public bool				m_bFirstTimeForPCControl = false;

		/// <summary>
		/// 
		/// </summary>
		private bool			m_bAllowRemote = true;

		/// <summary>
		/// Is this the first time a message is being transmitted?  If so, the
		/// wait time between messages is longer than it is after.
		/// </summary>
		private bool			m_bFirstTransmit = true;
		/// <summary>
		/// 
		/// </summary>
		public int				m_iIPTransmitFirstTimeDelay = 1000;
		/// <summary>
		/// 
		/// </summary>
		public int				m_iIPTransmitFirstTimeRetries = 10;

		/// <summary>
		/// Define a static mutex, because the thing that needs to be exclusive
		/// is the ethernet connection.
		/// </summary>
		private static Mutex	mutEnet = new Mutex();

		/// <summary>
		/// 
		/// </summary>
		private clsMWA			m_clsMWA;

		/// <summary>
		/// This causes the Dfu comm to always skip checking for BB4M.
		/// </summary>
		private bool			m_bAlwaysSkipBB4M = false;
		/// <summary>
		/// 
		/// </summary>
		public clsHWIO()
		{
			// Needed to make sure decimal separator is a period
			clsLibMain.s_nfiUS = (new System.Globalization.CultureInfo("en-US")).NumberFormat;

			// The US number format stored in clsLibMain.s_nfiUS just above is shared by every
			// instance and keeps decimal points in the demag and simulated current text; the
			// target is reset to its default address and m_iPort is still 0 at this point.
			m_strTCPAddr = "169.254.1.2";
			return;
		}

		/// <summary>
		/// This is to set MWA
		/// </summary>
		/// <param name="clsmwa"></param>
		public void vSet_MWA(clsMWA clsmwa)
		{
			// Kept for iEnet_transmit_receive, which asks it for the interlock state after an ESD
			// abort; while it is null the error stays ERR_HW_RCVD_ABORT_ESD.
			m_clsMWA = clsmwa;
		}

		/// <summary>
		/// 
		/// </summary>
		public bool AllowRemote
		{
			// Read when a top-panel status poll reports a remote: a remote seen for the first time
			// while this is false is treated as absent.
			get { return m_bAllowRemote; }
			set { m_bAllowRemote = value; }
		}

		/// <summary>
		/// This causes the Dfu comm to always skip checking for BB4M.
		/// </summary>
		public bool AlwaysSkipBB4M
		{
			// When true, iGet_break_before_make returns ERR_NONE with a value of 0 without
			// contacting the instrument or the simulator.
			get { return m_bAlwaysSkipBB4M; }
			set { m_bAlwaysSkipBB4M = value; }
		}

		/// <summary>
		/// True if this is the first time the PC controls the MTO (never in simulation)
		/// </summary>
		public bool FirstTimeForPCControl
		{
			// Always false in simulation; otherwise it reflects the FirstTime flag parsed by
			// iSend_IAM.
			get { return (clsLibMain.s_clsSim.m_iSimulate == 0) && m_bFirstTimeForPCControl; }
		}

		/// <summary>
		/// Raises the status event with a log line
		/// </summary>
		/// <param name="strLog"></param>
		private void vRaise_sts_event(string strLog)
		{
			// Nothing is built when nobody subscribes; handlers run synchronously on the calling
			// thread, often while iEnet_transmit_receive holds the ethernet mutex.
			if (OnDorroNixHwioSts != null)
			{
				DorroNixStsEventArgs args = new DorroNixStsEventArgs(strLog);

				OnDorroNixHwioSts(this, args);
			}
		}

		/// <summary>
		/// Gets the ADC update rate text for the current update rate setting
		/// </summary>
		/// <returns></returns>
		public static string strGet_ADC_update_rate()
		{
			// Maps the fixed update-rate code to its text; with c_uADCUpdateRate = 7 this always
			// returns "33.2", a code of 8 would give "19.6" and any other code an empty string.
			string	strRate;
			ushort	uRate = c_uADCUpdateRate;

			if(uRate == 8)
			{
				strRate = "19.6";
			}
			else if(uRate == 7)
			{
				strRate = "33.2";
			}
			else
			{
				strRate = "";
			}
			return (strRate);
		}

		/// <summary>
		/// Tells if socket is connected to server
		/// </summary>
		/// <returns>bool - true = connected, false = not connected</returns>
		public bool bConnected()
		{
			bool bRet;

			// In simulation the link always reports connected; otherwise the answer is the
			// socket's own state, and since bConnect replaces the socket on every exchange it
			// describes only the latest connection.
			if(clsLibMain.s_clsSim.m_iSimulate == 0)
			{
				if(m_sSock == null)
				{
					bRet = false;
				}
				else
				{
					bRet = m_sSock.Connected;
				}
			}
			else
			{
				bRet = true;
			}
			return (bRet);
		}


		/// <summary>
		/// Transmit to MTO with or without validation.
		/// </summary>
		/// <param name="uPort"> </param>
		/// <param name="uiData"></param>
		/// <returns></returns>
		public eError iSend(UInt16 uPort, uint uiData, bool bValidate)
		{
			// Writes one register by port address: strMake_html turns port and value into a script
			// request and sets the expected reply header, the exchange runs, and with bValidate
			// iValidate_resp compares the echoed value with uiData. Example: port 0x310 with 0x45
			// sends "ctrl%3D0x045" and expects a "CTRL" header followed by 0x45. An unknown port,
			// or the reset port with any value other than c_uiADCReset, builds an empty message,
			// sends nothing and returns ERR_NONE.
			eError			iErr = eError.ERR_NONE;
			string			strMsg;
			
			m_strErr = "";
			
			m_strResponse = "";

			if(clsLibMain.s_clsSim.m_iSimulate == 0)
			{
				try
				{
					// write data to port: VRLX2 or VRLX3
					if( (uPort == c_uAddr0x308)||(uPort == c_uAddr0x30A))
					{
						vRaise_sts_event("iSend: VoltRelays: uiData = 0x" + uiData.ToString("X"));
					}
					// The builder also sets m_strCmdResp, so it must run right before the
					// exchange; any other builder called in between would replace the header that
					// validation looks for.
					strMsg = strMake_html( uPort, uiData );
					if (strMsg != "")
					{
						if( (iErr = iEnet_transmit_receive(strMsg, true, bValidate)) == eError.ERR_NONE )
						{
							// if not validated return value might contain hw responded
							// error
							if(bValidate)
							{
								// Validation runs only after a successful exchange and its result
								// replaces the transmit status, so a wrong echo returns
								// ERR_ETHERNET_RESP_BAD_VALUE. The cache update that follows runs
								// either way, so the cached value shows what was written rather
								// than what was confirmed.
								iErr = iValidate_resp(uiData);
							}
							else
							{
								iErr = eError.ERR_NONE;
							}
							// update internal variables
							vUpdate_internal_data(uPort, uiData, bValidate);
						}
					}
				}
				catch (SocketException eSock)
				{
					// Exceptions from building or validating, such as an unparsable number in the
					// reply, become an error code here; an interrupted blocking call maps to
					// ERR_NONE.
					iErr = iHandle_socket_exception(eSock, null);
				}
				catch (Exception e)
				{
					iErr = iHandle_socket_exception(null, e);
				}
			}
			else
			{
				// Simulation passes only control, mux, DAC, relay and Vicor writes to the
				// simulator; every other port is ignored, and ERR_NONE is always returned.
				System.Threading.Thread.Sleep(15);
				#region SIM
				if(uPort == c_uAddr0x310)
				{
					// The simulator keeps the gain bits masked by c_uVoltRefGainMask but takes a
					// new current range only when one of the four range bits is set; writing 0x40
					// alone changes the gain and keeps the previous range.
					clsLibMain.s_clsSim.m_uVoltGain = (UInt16)( uiData &c_uVoltRefGainMask);
					if((uiData & c_uCurrentControlMask) != 0)
					{
						clsLibMain.s_clsSim.m_uCurrentCtrlLevel = (UInt16)(uiData & c_uCurrentControlMask);
					}
					m_uStsCtrl = (UInt16)(uiData & c_uCurrentControlMask);
				}
				else if(uPort == c_uAddr0x314)
				{
					clsLibMain.s_clsSim.m_uMux = (UInt16)uiData;
					m_uStsMux = (UInt16)uiData;
				}
				else if(uPort == c_uAddr0x300)
				{
					clsLibMain.s_clsSim.vSet_current(uiData);
				}
				else if((uPort == c_uAddr0x308)||(uPort == c_uAddr0x30A))
				{
					clsLibMain.s_clsSim.vSet_relay(uiData);
				}
				else if(uPort == c_uAddr0x30E)
				{
					clsLibMain.s_clsSim.vSet_voltage(uiData);
				}
				#endregion SIM
			}
			return (iErr);
		}

		/// <summary>
		/// Sends lamp command
		/// </summary>
		/// <param name="bOn"></param>
		/// <param name="uiData"></param>
		/// <param name="bValidate"></param>
		/// <returns></returns>
		public eError iSend_lamp_cmd(bool bOn, uint uiData, bool bValidate)
		{
			eError			iErr = eError.ERR_NONE;
			string			strMsg;
			
			m_strErr = "";
			
			m_strResponse = "";

			if(clsLibMain.s_clsSim.m_iSimulate == 0)
			{
				try
				{

					// The cached relay word changes before sending, so the change stays in the
					// cache even if the exchange fails. Example: a cache of 0x3 with bOn and
					// uiData 0x800000 becomes 0x800003 and is sent as "vrelay%3D0x0800003".
					if( bOn ) 
					{
						m_uiStsVRly |= uiData;
					}
					else
					{
						m_uiStsVRly &= ~uiData;
					}
					vRaise_sts_event("iSend_lamp_cmd: VoltRelays: m_uiStsVRly = 0x" + m_uiStsVRly.ToString("X"));

					// This message is built directly, so the VRelay header is set by hand on the
					// next line rather than by strMake_html.
					strMsg = c_strTestScript1 + c_strTstVRly + "%3D0x0" + m_uiStsVRly.ToString("X") + c_strTestScript2;  

					m_strCmdResp = c_strTstVRlyResp;
					if( (iErr = iEnet_transmit_receive(strMsg, true, bValidate)) == eError.ERR_NONE )
					{
						// if not validated return value might contain hw responded
						// error
						if(bValidate)
						{
							iErr = iValidate_resp(m_uiStsVRly);
						}
						else
						{
							iErr = eError.ERR_NONE;
						}
						// update internal variables
						vUpdate_internal_data(c_uAddr0x308, m_uiStsVRly, bValidate);
					}
				}
				catch (SocketException eSock)
				{
					iErr = iHandle_socket_exception(eSock, null);
				}
				catch (Exception e)
				{
					iErr = iHandle_socket_exception(null, e);
				}
			}
			else
			{
				// In simulation lamp commands change neither the cache nor the simulator.
				System.Threading.Thread.Sleep(15);
			}
			return (iErr);
		}

		/// <summary>
		/// Send command to MTO for scripts received in client_resp.shtml file
		/// </summary>
		/// <param name="strMsg"></param>
		/// <param name="uiData"></param>
		/// <returns></returns>
		public eError iSend_cmd(string strCmd, uint uiData)
		{
			// Builds a request for a known command name: most send "<name>%3D0x0<hex>", so
			// ("windings", 0x1A) gives "windings%3D0x01A"; Opcode leaves out the extra 0, Cleanup,
			// ReadAllEEPROM and ResetRegs always send 0, INP sends no value and the two page names
			// are sent as bare GETs. An unknown name builds nothing, sends nothing and returns
			// ERR_NONE with m_strResponse empty.
			eError			iErr = eError.ERR_NONE;
			string			strMsg;
			bool			bGetResp = true;
			
			m_strResponse = "";

			if(clsLibMain.s_clsSim.m_iSimulate == 0)
			{
				try
				{
					switch (strCmd)
					{
						case c_strScriptOpcode:
							strMsg = c_strTestScript1 + strCmd + "%3D0x" + uiData.ToString("X") + c_strTestScript2;
							break;

						case c_strScriptGetResp:
							strMsg = "GET /" + strCmd + c_strTestScript2;
							break;

						case c_strScriptRecall:
							strMsg = c_strTestScript1 + strCmd + "%3D0x0" + uiData.ToString("X") + c_strTestScript2;
							break;

						case c_strScriptIam:
							strMsg = c_strTestScript1 + strCmd + "%3D0x0" + uiData.ToString("X") + c_strTestScript2;
							break;

						case c_strCurrent:
							strMsg = c_strTestScript1 + strCmd + "%3D0x0" + uiData.ToString("X") + c_strTestScript2;
							break;

						case c_strGoToBootLoader:
							strMsg = c_strTestScript1 + strCmd + "%3D0x0" + uiData.ToString("X") + c_strTestScript2;
							// The bootloader flag only stops iEnet_transmit_receive from logging a
							// failed read; the reply is still read in full.
							bGetResp = false;
							break;

						case c_strWindings:
							strMsg = c_strTestScript1 + strCmd + "%3D0x0" + uiData.ToString("X") + c_strTestScript2;
							break;

						case c_strBreakB4MakeTime:
							strMsg = c_strTestScript1 + strCmd + "%3D0x0" + uiData.ToString("X") + c_strTestScript2;
							break;

						case c_strBreakB4MakeBit:
							strMsg = c_strTestScript1 + strCmd + "%3D0x0" + uiData.ToString("X") + c_strTestScript2;
							break;

						case c_strTstInpResp:
							strMsg = c_strTestScript1 + strCmd + c_strTestScript2;
							break;

						case c_strDisableENetTimeout:
							strMsg = c_strTestScript1 + strCmd + "%3D0x0" + uiData.ToString("X") + c_strTestScript2;
							break;

						case c_strClientSts:
							strMsg = strCmd + c_strTestScript2;
							break;

						case c_strCleanup:
							strMsg = c_strTestScript1 + strCmd + "%3D0" + c_strTestScript2;

							break;

						case c_strPauseTest:
							strMsg = c_strTestScript1 + strCmd + "%3D0x0" + uiData.ToString("X") + c_strTestScript2;
							break;

						case c_strRunScriptFromPC:
							strMsg = c_strTestScript1 + strCmd + "%3D0x0" + uiData.ToString("X") + c_strTestScript2;
							break;

						case c_strReadAllEEPROM:
							strMsg = c_strTestScript1 + strCmd + "%3D0" + c_strTestScript2;
							break;

						case c_strResetRegs:
							strMsg = c_strTestScript1 + strCmd + "%3D0" + c_strTestScript2;
							break;

						case c_strDisableBB4M:
							strMsg = c_strTestScript1 + strCmd + "%3D0x0" + uiData.ToString("X") + c_strTestScript2;
							break;

						default:
							strMsg = "";
							break;
					}

					if (strMsg != "")
					{
						if( (iErr = iEnet_transmit_receive(strMsg, bGetResp, bGetResp)) == eError.ERR_NONE)
						{
							// Only the Iam command is validated here; clearing the expected header
							// limits iValidate_resp to error markers such as "error=", "I_SENSE"
							// and "Failed".
							if((strCmd != c_strGoToBootLoader) && (strCmd == c_strScriptIam))
							{
								m_strCmdResp = "";
								iErr = iValidate_resp(0);
							}
						}
					}
				}
				catch (SocketException eSock)
				{
					iErr = iHandle_socket_exception(eSock, null);
				}
				catch (Exception e)
				{
					iErr = iHandle_socket_exception(null, e);
				}
			}
			else
			{
				System.Threading.Thread.Sleep(15);
				// Simulation reacts only to opcodes: 0 stops an active ramp, stabilisation or
				// measurement by starting a timed discharge, 20 (c_uScriptDemag) starts a demag
				// ramp from the first count, and 25 (c_uScriptDischarge) starts a discharge;
				// iPoll_for_all_responses then moves these states on.
				if(strCmd == c_strScriptOpcode)
				{
					// Opcode 0 with nothing running changes nothing in the simulator.
					if(uiData == 0)
					{
						if((clsLibMain.s_clsSim.m_bMeasureResistance) || 
							(clsLibMain.s_clsSim.m_bRampingCurrent) || 
							(clsLibMain.s_clsSim.m_bStabilizing))
						{
							clsLibMain.s_clsSim.m_bDischarge = true;

							clsLibMain.s_clsSim.m_bStabilizing = false;
	
							clsLibMain.s_clsSim.m_bRampingCurrent = false;
	
							clsLibMain.s_clsSim.m_bMeasureResistance = false;

							clsLibMain.s_clsSim.m_dtStart = DateTime.Now;
						}
					}
					else if(uiData == 20)
					{
						clsLibMain.s_clsSim.m_bDemag = true;

						clsLibMain.s_clsSim.m_iCurrentCountsIndex = 0;

						clsLibMain.s_clsSim.m_bRampingCurrent = true;

						clsLibMain.s_clsSim.m_bStabilizing = false;

						clsLibMain.s_clsSim.m_bMeasureResistance = false;
					}
					else if(uiData == 25)
					{
						clsLibMain.s_clsSim.m_bDischarge = true;

						clsLibMain.s_clsSim.m_bStabilizing = false;
	
						clsLibMain.s_clsSim.m_bRampingCurrent = false;
	
						clsLibMain.s_clsSim.m_bMeasureResistance = false;

						clsLibMain.s_clsSim.m_dtStart = DateTime.Now;
					}

				}
			}
			return (iErr);
		}

		/// <summary>
		/// Send command to MTO for scripts received in client_resp.shtml file
		/// </summary>
		/// <param name="strMsg"></param>
		/// <param name="uiData"></param>
		/// <returns></returns>
		public eError iSend_cmd(string strCmd, string strData)
		{
			// Sends any command name with a text value as "<name>%3D<data>", so ("TestSetup",
			// "1,2") gives "script=TestSetup%3D1,2%0D%0A HTTP/1.1"; the name is not checked
			// against a list, the data is inserted unencoded, and, as in the numeric overload,
			// only Iam is validated.
			eError			iErr = eError.ERR_NONE;
			string			strMsg;
			
			m_strResponse = "";
			
			if(clsLibMain.s_clsSim.m_iSimulate == 0)
			{
				try
				{
					strMsg = c_strTestScript1 + strCmd + "%3D" + strData + c_strTestScript2;

					if (strMsg != "")
					{
						bool bGetResp;

						if( strCmd != c_strGoToBootLoader )
						{
							bGetResp = true;
						}
						else
						{
							bGetResp = false;
						}

					
						if( (iErr = iEnet_transmit_receive(strMsg, bGetResp, bGetResp)) == eError.ERR_NONE)
						{
							if( (strCmd != c_strGoToBootLoader) && (strCmd == c_strScriptIam))
							{
								m_strCmdResp = "";
								iErr = iValidate_resp(0);
							}
						}
					}
				}
				catch (SocketException eSock)
				{
					iErr = iHandle_socket_exception(eSock, null);
				}
				catch (Exception e)
				{
					iErr = iHandle_socket_exception(null, e);
				}
			}
			else
			{
				System.Threading.Thread.Sleep(15);
				// In simulation only TestSetup has an effect: it restarts the current ramp from
				// the first count with stabilisation and measurement off.
				if(strCmd == c_strTestSetup)
				{
					clsLibMain.s_clsSim.m_iCurrentCountsIndex = 0;

					clsLibMain.s_clsSim.m_bStabilizing = false;

					clsLibMain.s_clsSim.m_bRampingCurrent = true;

					clsLibMain.s_clsSim.m_bMeasureResistance = false;

				}
			}
			return (iErr);
		}

		
		/// <summary>
		/// Write 4 byte value to eeprom
		/// </summary>
		/// <param name="strMsg"> </param>
		/// <param name="uiData"></param>
		/// <returns></returns>
		public eError iWrite_eeprom(eEEPROMData eType, float fValue, string strValue )
		{
			// Writes one calibration-memory entry: the type picks a W key, text entries send
			// strValue unchanged and numeric entries send the float's 32-bit pattern as a decimal
			// integer; the echoed value ends up in m_strEEPromData. A type with no key sends
			// nothing and returns ERR_NONE, and fValue is ignored for text entries as strValue is
			// for numeric ones.
			eError		iErr = eError.ERR_NONE;
			string		strMsg;
			long		lConvFloat;
			string		strEEPromData;
			
			// clear any response
			m_strResponse = "";

			if(clsLibMain.s_clsSim.m_iSimulate == 0)
			{
				try
				{
					switch (eType)
					{
						case eEEPROMData.EEP_CAL_10MA:
							strEEPromData = c_str10mAWrite;
							break;					
							//-------------------------- 
						case eEEPROMData.EEP_CAL_100MA:
							strEEPromData = c_str100mAWrite;
							break;				
							//-------------------------- 
						case eEEPROMData.EEP_CAL_1A:
							strEEPromData = c_str1AWrite;
							break;
							//-------------------------- 
						case eEEPROMData.EEP_CAL_10A:
							strEEPromData = c_str10AWrite;
							break;
							//-------------------------- 
						case eEEPROMData.EEP_CAL_2_5V:
							strEEPromData = c_str2_5VWrite;
							break;
							//-------------------------- 
						case eEEPROMData.EEP_CAL_25V:
							strEEPromData = c_str25VWrite;
							break;
							//-------------------------- 
						case eEEPROMData.EEP_SN:
							strEEPromData = c_strSerNumWrite;
							break;
							//-------------------------- 
						case eEEPROMData.EEP_CAL_DATE:
							strEEPromData = c_strCalDateWrite;
							break;
							//-------------------------- 
						case eEEPROMData.EEP_IP_ADDR:
							strEEPromData = c_strIPAddrWrite;
							break;
							//-------------------------- 
						case eEEPROMData.EEP_CAL_2_5V_LOWSIDE:
							strEEPromData = c_str2_5VLowSideWrite;
							break;
							//-------------------------- 
						case eEEPROMData.EEP_CAL_25V_LOWSIDE:
							strEEPromData = c_str25VLowSideWrite;
							break;

						case eEEPROMData.EEP_CAL_50A:
							strEEPromData = c_str50AWrite;
							break;
						
						case eEEPROMData.EEP_CAL_25A:
							strEEPromData = c_str25AWrite;
							break;
							//-------------------------- 

						default:
							strEEPromData = "";
							break;
					}

					if (strEEPromData != "") 
					{
						//Write using string values.  Only handle strings for SN & CALDATE
						if( (eType == eEEPROMData.EEP_SN) ||
							(eType == eEEPROMData.EEP_CAL_DATE) ||
							(eType == eEEPROMData.EEP_IP_ADDR))
						{
							strMsg = c_strTestScript1 + strEEPromData + "%3D" + strValue + c_strTestScript2; 
						}
						else
						{
							// Write using numeric values
							unsafe
							{
								// Copies the four bytes of the float into the low bytes of the
								// long, so 1.0f, whose bit pattern is 0x3F800000, is sent as
								// 1065353216; iRead_eeprom reverses this copy.
								byte *pbFloat = (byte*)&fValue;
								byte *pbLong = (byte*)&lConvFloat;

								*pbLong = *pbFloat;
								*(pbLong + 1) = *(pbFloat + 1);
								*(pbLong + 2) = *(pbFloat + 2);
								*(pbLong + 3) = *(pbFloat + 3);
							}

							strMsg = c_strTestScript1 + strEEPromData + "%3D" + lConvFloat.ToString() + c_strTestScript2;   
						}

						if( (iErr = iEnet_transmit_receive(strMsg, true, true)) == eError.ERR_NONE)
						{
							// Only the transmit status is returned; this parse just refreshes
							// m_strEEPromData with the echoed value.
							iGet_eeprom_value(strEEPromData, out m_strEEPromData);
						}
					}

				}
				catch (SocketException eSock)
				{
					iErr = iHandle_socket_exception(eSock, null);
				}
				catch (Exception e)
				{
					iErr = iHandle_socket_exception(null, e);
				}
			}
			else
			{
				System.Threading.Thread.Sleep(15);
			}
			return (iErr);
		}

		/// <summary>
		/// Read value from eeprom
		/// </summary>
		/// <returns></returns>
		public eError iRead_eeprom(eEEPROMData eType, out float fValue, out string strValue)
		{
			// Reads one entry with its R key and a value of 0, then takes the text after the
			// echoed key; text types come back in strValue and numeric types are turned from their
			// decimal bit pattern back into fValue. Both outputs stay 0 and empty on every failure
			// path.
			eError			iErr = eError.ERR_NONE;
			string			strMsg;
			string			strEEPromData;
			long			lConvFloat;
			float			fConvFloat;
			int				iIdx;

			
			fValue = 0;
			strValue = "";

			// clear any response
			m_strResponse = "";

			if(clsLibMain.s_clsSim.m_iSimulate == 0)
			{
				try
				{
					switch (eType)
					{
						case eEEPROMData.EEP_CAL_10MA:
							strEEPromData = c_str10mARead;
							break;					
							//-------------------------- 
						case eEEPROMData.EEP_CAL_100MA:
							strEEPromData = c_str100mARead;
							break;				
							//-------------------------- 
						case eEEPROMData.EEP_CAL_1A:
							strEEPromData = c_str1ARead;
							break;
							//-------------------------- 
						case eEEPROMData.EEP_CAL_10A:
							strEEPromData = c_str10ARead;
							break;

						case eEEPROMData.EEP_CAL_50A:
							strEEPromData = c_str50ARead;
							break;
						
						case eEEPROMData.EEP_CAL_25A:
							strEEPromData = c_str25ARead;
							break;
							//-------------------------- 
						case eEEPROMData.EEP_CAL_2_5V:
							strEEPromData = c_str2_5VRead;
							break;
							//-------------------------- 
						case eEEPROMData.EEP_CAL_25V:
							strEEPromData = c_str25VRead;
							break;
							//-------------------------- 
						case eEEPROMData.EEP_SN:
							strEEPromData = c_strSerNumRead;
							break;
							//-------------------------- 
						case eEEPROMData.EEP_CAL_DATE:
							strEEPromData = c_strCalDateRead;
							break;
							//-------------------------- 
						case eEEPROMData.EEP_IP_ADDR:
							strEEPromData = c_strIPAddrRead;
							break;
							//-------------------------- 
						case eEEPROMData.EEP_CAL_2_5V_LOWSIDE:
							strEEPromData = c_str2_5VLowSideRead;
							break;
							//-------------------------- 
						case eEEPROMData.EEP_CAL_25V_LOWSIDE:
							strEEPromData = c_str25VLowSideRead;
							break;

						default:
							strEEPromData = "";
							break;
					}

					if (strEEPromData != "") 
					{
						// Every read sends the fixed value 0, as "<key>%3D0".
						strMsg = c_strTestScript1 + strEEPromData + "%3D0" + c_strTestScript2;  

						if( (iErr = iEnet_transmit_receive(strMsg, true, true)) == eError.ERR_NONE)
						{
							iErr = iGet_eeprom_value(strEEPromData, out m_strEEPromData);
							//Convert from string to byte array and write to memory byte by byte
							if( (iErr == eError.ERR_NONE) )
							{
								if( (eType == eEEPROMData.EEP_SN) ||
									(eType == eEEPROMData.EEP_CAL_DATE) ||
									(eType == eEEPROMData.EEP_IP_ADDR))
								{
									if(eType == eEEPROMData.EEP_SN)
									{
										// serial number field is
										// actually 32 bytes long.  Trim it to 16
										if(m_strEEPromData.Length > c_iMaxSerialNumberLen)
										{
											// A serial number longer than 16 characters is cut to
											// 16 before the ASCII test; text that fails the test
											// leaves strValue empty while the method still returns
											// ERR_NONE.
											m_strEEPromData = m_strEEPromData.Substring(0, c_iMaxSerialNumberLen);
										}
									}
									//test if ascii
									if (clsUtils.bIsAscii(m_strEEPromData))
									{
										strValue = m_strEEPromData;
									}
								}
								else
								{
									//string to unsigned int32
									try
									{
										// Everything up to and including the first '-' is dropped,
										// so "-1065353216" parses as 1065353216; "-1" (unset) is kept and,
										// like text that is still not a whole number, lands in the catch below.
										if ((iIdx = m_strEEPromData.IndexOf('-')) >= 0 && m_strEEPromData.Substring(iIdx).Trim() != "-1")
										{
											m_strEEPromData = m_strEEPromData.Substring(iIdx+1); // -1 shows failed cal
										}


										// The number must fit in 32 bits unsigned; a larger value
										// throws and lands in the catch below.
										lConvFloat = Convert.ToUInt32(m_strEEPromData);

										unsafe
										{
											byte *pbFloat = (byte*)&fConvFloat;
											byte *pbLong = (byte*)&lConvFloat;

											*pbFloat = *pbLong;
											*(pbFloat + 1) = *(pbLong + 1);
											*(pbFloat + 2) = *(pbLong + 2);
											*(pbFloat + 3) = *(pbLong + 3);
										}
										fValue = fConvFloat;
									}
									catch (Exception eInt16Conv)
									{
										if ((m_strEEPromData.IndexOf("-1")) >= 0)
										{
											// EEP_UNINITIALIZED
											iErr = eError.ERR_EEPROM_UNINITIALIZED; 
										}
										else
										{
											//EEP_BYTE_READ
											iErr = eError.ERR_EEPROM_BYTE_READ; 
										}
										iHandle_socket_exception(null, eInt16Conv);
									}
								}
							}
					
						}
					}
				}
				catch (SocketException eSock)
				{
					iErr = iHandle_socket_exception(eSock, null);
				}
				catch (Exception e)
				{
					iErr = iHandle_socket_exception(null, e);
				}
			}
			else
			{
				System.Threading.Thread.Sleep(15);
				// Simulation returns ERR_EEPROM_UNINITIALIZED for every numeric calibration entry,
				// and fixed text for the serial number, the current date and the address.
				switch (eType)
				{
					case eEEPROMData.EEP_CAL_10MA:
					case eEEPROMData.EEP_CAL_100MA:
					case eEEPROMData.EEP_CAL_1A:
					case eEEPROMData.EEP_CAL_10A:
					case eEEPROMData.EEP_CAL_2_5V:
					case eEEPROMData.EEP_CAL_25V:
					case eEEPROMData.EEP_CAL_50A:
					case eEEPROMData.EEP_CAL_2_5V_LOWSIDE:
					case eEEPROMData.EEP_CAL_25V_LOWSIDE:
					case eEEPROMData.EEP_CAL_25A:
						iErr = eError.ERR_EEPROM_UNINITIALIZED;
						break;						

					case eEEPROMData.EEP_SN:
						strValue = "Sim";
						break;

					case eEEPROMData.EEP_CAL_DATE:
						strValue = DateTime.Now.ToShortDateString();
						break;

					case eEEPROMData.EEP_IP_ADDR:
						strValue = "169.254.1.1";
						break;

				}
			}
			return (iErr);
		}


		/// <summary>
		/// Implement function for lib function thl_dfu_comm_test_break_before_make.
		/// This checks whether we get the break before make error when we should do
		/// the test.  This is a safety feature.  Also used to check up to 1K.
		/// </summary>
		/// <param name="bValue"></param>
		/// <returns></returns>
		public eError iCheck_break_b4_make(bool bValue)
		{
			// Sends "chkbrkb4mak%3D1" to enable or "%3D0" to disable the check; the caller must
			// already have set up the hardware. Only the transmit status is returned, because the
			// reply is never passed to iValidate_resp.
			eError			iErr = eError.ERR_NONE;
			string			strMsg;
			string			strData;
			
			// clear any response
			m_strResponse = "";

			if(clsLibMain.s_clsSim.m_iSimulate == 0)
			{
				//IVMON and Current Control setup has already been performed to
				//set the MTO in a state ready for break before make test.  Begin break before make testing.
			
				// CheckBrkB4Mk = 1 = iLen + iOpDACEOC + 3;
				//strMsg[2] = 1/0;			2; send 1 to enable; 0 to disable
				//hardware_error = 48/0	   1; 48 if error, 0 if success
				//b4_make_error = 8K/0        3; 8K if error,  0 if success

				if(bValue)
					strData = "1";
				else
					strData = "0";
		    
				strMsg = c_strTestScript1 + c_strCheckBreakB4Make + "%3D" + strData + c_strTestScript2; 

				try
				{                
					iErr = iEnet_transmit_receive(strMsg, true, true);
					vRaise_sts_event("iCheck_break_b4_make: " + strMsg);
				}
				catch (SocketException eSock)
				{
					iErr = iHandle_socket_exception(eSock, null);
				}
				catch (Exception e)
				{
					iErr = iHandle_socket_exception(null, e);
				}
			}
			else
			{
				System.Threading.Thread.Sleep(15);
			}
			return (iErr);
		}


		/// <summary>
		/// This function starts running the test sequence on the MTO.  Prior to
		/// calling this function, IVMOn was not written and the setup in iSim_Setup
		/// was not done, but the VIMon has been wrote to and the current control can be set.
		///
		/// This will setup the hardware to run the test i.e. setup break before make,
		///  select the tap and open windings cases, then starts the test.
		///  When done, it returns to STATE_WAIT_IN.
		/// 
		/// </summary>
		/// <param name="ucMsg"></param>
		public eError iStart_stop_test(bool bStart)
		{
			// "StartTest%3D1" starts and "%3D0" stops; as above, only the transmit status is
			// returned. In simulation only stopping has an effect, and it ends the resistance
			// measurement.
			eError			iErr = eError.ERR_NONE;
			string			strMsg;
			string			strData;
			
			// clear any response
			m_strResponse = "";


			if(clsLibMain.s_clsSim.m_iSimulate == 0)
			{
				if(bStart)
					strData = "1";
				else
					strData = "0";
		    
				strMsg = "GET /test.shtml?script=" + c_strStartTest + "%3D" + strData + c_strTestScript2; 

				try
				{                
					iErr = iEnet_transmit_receive(strMsg, true, true);
				}
				catch (SocketException eSock)
				{
					iErr = iHandle_socket_exception(eSock, null);
				}
				catch (Exception e)
				{
					iErr = iHandle_socket_exception(null, e);
				}
			}
			else
			{
				System.Threading.Thread.Sleep(15);
				if(!bStart)
				{
					clsLibMain.s_clsSim.m_bMeasureResistance = false;
				}
			}
			return (iErr);
		}


		/// <summary>
		/// Send query command to MTO for register content, typically following a 
		/// read command
		/// </summary>
		/// <param name="strMsg"></param>
		/// <param name="uiData"></param>
		/// <returns></returns>
		public eError iRead(ushort uPort, ref UInt16 uRetValue)
		{
			// Reads a register through the same builder as writes, passing data 0, so for most
			// ports the request carries the value 0 (for example "dac%3D0x00"); only port 0x320
			// builds a request with no value.
			eError			iErr = eError.ERR_NONE;
			string			strMsg;
			
			m_strResponse = "";

			if(clsLibMain.s_clsSim.m_iSimulate == 0)
			{
				try
				{
					strMsg = strMake_html( uPort, 0 );
					if (strMsg != "")
					{
						if( (iErr = iEnet_transmit_receive(strMsg, true, true)) == eError.ERR_NONE)
						{
							// Validation runs with 0: an INP header is parsed without comparison,
							// while other headers fall to the default case, which requires an echo
							// of 0. uRetValue changes only on success, but the cache is updated
							// from m_uRespValue either way.
							iErr = iValidate_resp(0);//MTO doesn't return address, thus no validation
							// if byte read update internal varaibles
							if( (iErr == eError.ERR_NONE ) )
							{
								uRetValue = m_uRespValue;
							}
							// update internal variables
							vUpdate_internal_data(uPort, (uint)m_uRespValue, true);
						}
					}
				}
				catch (SocketException eSock)
				{
					iErr = iHandle_socket_exception(eSock, null);
				}
				catch (Exception e)
				{
					iErr = iHandle_socket_exception(null, e);
				}
			}
			else
			{
				#region SIM
				System.Threading.Thread.Sleep(15);
				// Simulation reads INP as a fixed 0x40 and every other port as 0.
				if(uPort == c_uAddr0x320)
				{
					uRetValue = 0x40;
					m_uStsInp = uRetValue;
				}
				else
				{
					uRetValue = 0;
				}
				#endregion SIM
			}
			return (iErr);
		}

		/// <summary>
		/// Send query command to MTO for register content, typically following a 
		/// read command
		/// </summary>
		/// <remarks>
		/// Requests the current response repeatedly until one is received or
		/// the time limit has passed.
		/// </remarks>
		public eError iPoll_for_all_responses(int iGetRespDelay)
		{
			// Polls client_resp.shtml every iGetRespDelay milliseconds until some reply text
			// arrives or 40000 ms have passed, and returns ERR_ETHERNET_NO_LINK if nothing came;
			// the reply stays in m_strResponse. Error codes from the individual polls are ignored,
			// and only the presence of text counts.
			eError iRet = eError.ERR_NONE;
			
			m_strResponse = "";

			if(clsLibMain.s_clsSim.m_iSimulate == 0)
			{
				DateTime dtBgn = DateTime.Now;

				uint uiMs;

				do 
				{
					// Allow an intermediate packet to settle
					System.Threading.Thread.Sleep(iGetRespDelay);

					// Request the current response
					iSend_cmd(c_strScriptGetResp, 0);

					if(m_strResponse != "")
					{
						break;
					}

					DateTime dtEnd = DateTime.Now;
					
					// Ticks are 100 ns, so dividing by 10000 gives milliseconds; the test comes
					// after a poll, so the total can pass 40000 ms by one delay plus one exchange.
					uiMs = (uint) ((dtEnd.Ticks - dtBgn.Ticks)/10000);

				} while (uiMs <= 40000);

				if(m_strResponse == "")
				{
					iRet = eError.ERR_ETHERNET_NO_LINK;
				}
			}
			else
			{
				// Simulation builds one reply per call from the simulator's flags, tested in this
				// order: ramping, stabilising, measuring resistance, discharging; with none set
				// the reply stays empty.
				m_strResponse = "";
			
				System.Threading.Thread.Sleep(15);

				uint	uiI;

				if(clsLibMain.s_clsSim.m_bRampingCurrent)
				{
					// Once the count table is used up, the index stays on the last entry; a normal
					// test moves on to stabilising, while a demag run goes straight to a timed
					// discharge.
					if(clsLibMain.s_clsSim.m_iCurrentCountsIndex >= clsLibMain.s_clsSim.m_uaCurrentCounts.Length)
					{
						clsLibMain.s_clsSim.m_iCurrentCountsIndex = (short)(clsLibMain.s_clsSim.m_uaCurrentCounts.Length-1);
						if(!clsLibMain.s_clsSim.m_bDemag)
						{
							m_strResponse = "Stabilizing " + "<br>";
					
							clsLibMain.s_clsSim.m_bStabilizing = true;
	
							clsLibMain.s_clsSim.m_bRampingCurrent = false;

							clsLibMain.s_clsSim.m_dtStart = DateTime.Now;
						}
						else
						{
							clsLibMain.s_clsSim.m_dtStart = DateTime.Now;
	
							clsLibMain.s_clsSim.m_bRampingCurrent = false;

							clsLibMain.s_clsSim.m_bDischarge = true;

							m_strResponse = "Discharge winding" + "<br>" + "*Discharge*";
						}
					}
					else
					{
						// Each poll applies the next count from m_uaCurrentCounts and reports it
						// as "*testI=<value>", so a ramp lasts as many polls as the table has
						// entries.
						clsLibMain.s_clsSim.vSet_current(clsLibMain.s_clsSim.m_uaCurrentCounts[clsLibMain.s_clsSim.m_iCurrentCountsIndex]);
						
						clsLibMain.s_clsSim.m_iCurrentCountsIndex++;
						
						uiI = clsLibMain.s_clsSim.uiGet_current_counts();

						double dI = clsLibMain.s_clsSim.dGet_current(uiI);

                        // Outside 50 A simulation the two lowest current ranges scale the value
                        // down by 1000, so 5 becomes "0.00500" in the N5 text.
                        if (!clsLibMain.s_clsSim.m_bMTO50A)
                        {
                            if ((clsLibMain.s_clsSim.m_uCurrentCtrlLevel == c_uCurrentControlLow) || (clsLibMain.s_clsSim.m_uCurrentCtrlLevel == c_uCurrentControlMedL))
                            {
                                dI = dI / 1000;

                            }
                        }

						m_strResponse = c_strRI_I + dI.ToString("N5", clsLibMain.s_nfiUS) + "<br>";
								

					}
				}
				else if(clsLibMain.s_clsSim.m_bStabilizing)
				{
					DateTime dtNow = DateTime.Now;
					
					uint uiMs = (uint) ((dtNow.Ticks - clsLibMain.s_clsSim.m_dtStart.Ticks)/10000);

					// Stabilising lasts at least 3000 ms from m_dtStart; the first poll after that
					// starts the measurement, on the H or X side according to m_bHSide.
					if(uiMs > 3000)
					{
						m_strResponse = "WindingTesting "+"<br>"; 

						// Taking data 'VIMON'
						clsLibMain.s_clsSim.m_bMeasureResistance = true;
					
						clsLibMain.s_clsSim.m_bStabilizing = false;

						if (clsLibMain.s_clsSim.m_bHSide)
						{
							clsLibMain.s_clsSim.m_eVM = clsSimulate.eVoltMeasurement.VH;
						}
						else
						{
							clsLibMain.s_clsSim.m_eVM = clsSimulate.eVoltMeasurement.VX;
						}
					}
				}
				else if(clsLibMain.s_clsSim.m_bMeasureResistance)
				{
					// A hard break-before-make value reports failure on every poll until it is
					// reset; a soft one is reported once and then cleared.
					if(clsLibMain.s_clsSim.m_uLongBB4M != 0)
					{
						m_strResponse = "bb4m happened to i_sense " + "<br>"
							+ 			"test failed due to break-b4-make; hardware_error=472 " + "<br>"
                             +			"i_sense error=472"+ "<br>"
							+			"<h3>test done!"; 
					}
					else if(clsLibMain.s_clsSim.m_uShortBB4M != 0)
					{
						m_strResponse = "INP=0x48" + "<br>"
							+			"Soft break before make = 0x64 " + "<br>"
							+			"<h3>Testing ... In Progress!";
						clsLibMain.s_clsSim.m_uShortBB4M = 0;
					}
					else
					{
						uiI = clsLibMain.s_clsSim.uiGet_current_counts();

						double dI = clsLibMain.s_clsSim.dGet_current(uiI);

						double dPosV;
						double dNegV;
						double dRes;

						// write data to m_strResponse: IVMON
						string strV;

						string strVResp;

						if(clsLibMain.s_clsSim.m_eVM == clsSimulate.eVoltMeasurement.VH)
						{
							strVResp = "*resH=";
						}
						else if(clsLibMain.s_clsSim.m_eVM == clsSimulate.eVoltMeasurement.VH1)
						{
							strVResp = "*resH1=";
						}
						else if(clsLibMain.s_clsSim.m_eVM == clsSimulate.eVoltMeasurement.VX)
						{
							strVResp = "*resX=";
						}
						else if(clsLibMain.s_clsSim.m_eVM == clsSimulate.eVoltMeasurement.VX1)
						{
							strVResp = "*resX1=";
						}
						else
						{
							strVResp = "";
						}

						strV = clsLibMain.s_clsSim.strGet_fw_volt(out dPosV, out dNegV);

						// Resistance is half the absolute voltage difference divided by the
						// current: PosV 2.0, NegV -2.0 and I 0.5 give 4 / 2 / 0.5 = 4. When the
						// measurement kind is none, no resistance line is built and the reply
						// stays empty.
						dRes = Math.Abs(dPosV - dNegV) / 2 / dI;
                   
						if(strVResp != "")
						{
							m_strResponse = c_strRI_I + dI.ToString("N5", clsLibMain.s_nfiUS) + "<br>" + 
								strVResp + clsLibMain.s_clsSim.strFmt_value(dRes) + "* " + strV;
						}
					}
				}
				else if(clsLibMain.s_clsSim.m_bDischarge)
				{
					// Discharge ends 3000 ms after m_dtStart with a "Demag OK" reply and resets
					// the measurement kind to none.
					DateTime	dtNow = DateTime.Now;
					
					uint		uiMs = (uint) ((dtNow.Ticks - clsLibMain.s_clsSim.m_dtStart.Ticks)/10000);

					// wait 3 sec
					if(uiMs > 3000)
					{
						m_strResponse = "*Discharge done* " + "<br>" + "Demag OK";

						clsLibMain.s_clsSim.m_bDischarge = false;

						clsLibMain.s_clsSim.m_eVM = clsSimulate.eVoltMeasurement.NONE;
					}
				}
			}
			return iRet;
		}

		/// <summary>
		/// Send ADC, Set Channel, hmode, read ADC register data
		/// </summary>
		/// <param name="RegAdd"></param>
		/// <param name="uData"></param>
		/// <returns></returns>
		public eError iSetADC( RegisterSelect RegAdd, UInt16 uData, bool bchecking)
		{
			// Sends a converter command built by strMake_adc_html and checks the echo against
			// uData only when bchecking is set. A register or mode the builder does not handle
			// produces an empty message, so nothing is sent and ERR_NONE is returned.
			eError			iErr = eError.ERR_NONE;
			string			strMsg;
			
			m_strResponse = "";

			if(clsLibMain.s_clsSim.m_iSimulate == 0)
			{
				try
				{
					strMsg = strMake_adc_html( RegAdd, uData );
					if (strMsg != "")
					{
						if( (iErr = iEnet_transmit_receive(strMsg, true, true)) == eError.ERR_NONE)
						{
							// only validate if caller requests so
							if(bchecking == true)
							{
								iErr = iValidate_resp(uData);
							}
						}
					}
				}
				catch (SocketException eSock)
				{
					iErr = iHandle_socket_exception(eSock, null);
				}
				catch (Exception e)
				{
					iErr = iHandle_socket_exception(null, e);
				}
			}
			else
			{
				System.Threading.Thread.Sleep(15);
				// Simulation: a CONFIG write selects the active channel used by iReadADC, and a
				// system zero or full-scale calibration mode sets m_uiRespValue to the middle of
				// the matching limit window.
				if (RegAdd == RegisterSelect.CONFIG)
				{
					clsLibMain.s_clsSim.m_uActiveAdcChannel = uData;
				}
				else if( RegAdd == RegisterSelect.MODE)
				{
					if((uData & c_uADCModeMask) == c_uADCSystemZeroCalib)
					{
						m_uiRespValue = (c_uZeroCalibLowLimit + c_uZeroCalibHiLimit) / 2;
					}
					else if((uData & c_uADCModeMask) == c_uADCSystemFullScallCalib)
					{
						m_uiRespValue = (c_uFullScaleCalibLowLimit + c_uFullScaleCalibHiLimit) / 2;
					}
				}
			}
			return (iErr);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="uiOffset"></param>
		/// <param name="uiFullScale"></param>
		/// <returns></returns>
		public eError iWrite_calib(UInt32 uiOffset, UInt32 uiFullScale)
		{
			// Sends one multi-line script that sets the converter's mode register to idle, writes
			// the 24-bit offset and full-scale values to their registers, and then restores the
			// mode register with the update rate; register numbers come from ToString("X") on the
			// enum, which writes their numeric value in hex. Only the transmit status is returned.
			eError			iErr = eError.ERR_NONE;
			string			strMsg;
			
			m_strResponse = "";

			if(clsLibMain.s_clsSim.m_iSimulate == 0)
			{
				try
				{
					//Put ADC is write to mode register with same data and
					//write system offset calibration command
					strMsg = "GET /test.shtml?script=wadc8%3D0x0" + RegisterSelect.MODE.ToString("X") 
						+ "%0D%0Awadc16%3D0x" + c_uADCIdleMode.ToString("X") + "%0D%0Awadc8%3D0x0"
						+ RegisterSelect.OFFSET.ToString("X") + "%0D%0Awadc24%3D0x" + uiOffset.ToString("X") 
						+ "%0D%0Awadc8%3D0x0" + RegisterSelect.FULLSCALE.ToString("X") + "%0D%0Awadc24%3D0x" 
						+ uiFullScale.ToString("X") + "%0D%0Awadc8%3D0x0" + RegisterSelect.MODE.ToString("X") 
						+ "%0D%0Awadc16%3D0x" + c_uADCUpdateRate.ToString("x") + c_strTestScript2;

					iErr = iEnet_transmit_receive(strMsg, true, true);

				}
				catch (SocketException eSock)
				{
					iErr = iHandle_socket_exception(eSock, null);
				}
				catch (Exception e)
				{
					iErr = iHandle_socket_exception(null, e);
				}
			}
			else
			{
				System.Threading.Thread.Sleep(15);
			}
			return (iErr);
		}

		/// <summary>
		/// Send ADC, read ADC register data
		/// </summary>
		/// <param name="RegAdd"></param>
		/// <param name="uData"></param>
		/// <returns></returns>
		public eError iReadADC( RegisterSelect RegAdd, out UInt32 uiData)
		{
			// Reads a converter register without selecting a channel first; the result comes from
			// m_uiRespValue, which iValidate_resp fills for the 8-bit and 24-bit read headers.
			eError			iErr = eError.ERR_NONE;
			string			strMsg;
			
			uiData = 0;

			m_strResponse = "";

			if(clsLibMain.s_clsSim.m_iSimulate == 0)
			{
				try
				{
					//Send ADC, read ADC register data
					strMsg = strMake_adc_html( RegAdd, 0 );
					if (strMsg != "")
					{
						if( (iErr = iEnet_transmit_receive(strMsg, true, true)) == eError.ERR_NONE)
						{
							iErr = iValidate_resp(0);
							uiData = m_uiRespValue;
						}
					}
				}
				catch (SocketException eSock)
				{
					iErr = iHandle_socket_exception(eSock, null);
				}
				catch (Exception e)
				{
					iErr = iHandle_socket_exception(null, e);
				}
			}
			else
			{
				System.Threading.Thread.Sleep(15);
				// Simulation returns counts for channels 1 to 3, and for channel 4 only when it
				// simulates the 50 A unit; a zero reading on channel 2 is reported as ERR_ADC.
				if(clsLibMain.s_clsSim.m_uActiveAdcChannel == 1/*c_uChannel1*/)
				{
					uiData = clsLibMain.s_clsSim.uiGet_volt_counts();
				}
				else if(clsLibMain.s_clsSim.m_uActiveAdcChannel == 3/*c_uChannel3*/)
				{
					uiData = clsLibMain.s_clsSim.uiGet_current_counts();
				}
				else if (clsLibMain.s_clsSim.m_uActiveAdcChannel == 2/*c_uChannel2*/)
				{
					uiData = clsLibMain.s_clsSim.uiGet_ch2_cnts();
				}
				else if (clsLibMain.s_clsSim.m_uActiveAdcChannel == 4/*c_uLowRef_PosVOLT*/)
				{
					if(clsLibMain.s_clsSim.m_bMTO50A)
					{
						uiData = clsLibMain.s_clsSim.uiGet_volt_counts();
					}
				}

				if((clsLibMain.s_clsSim.m_uActiveAdcChannel == 2/*c_uChannel2*/) && (uiData == 0))
				{
					iErr = eError.ERR_ADC;
				}
			}
			return (iErr);
		}


		/// <summary>
		/// Send ADC, Set Channel, hmode, read ADC register data
		/// </summary>
		/// <param name="RegAdd"></param>
		/// <param name="uData"></param>
		/// <returns></returns>
		public eError iReadADC( RegisterSelect RegAdd, out UInt32 uiData, UInt16 uChannel)
		{
			// Selects uChannel first and requires its echo to match, waits 100 ms, and only then
			// reads; a failed channel select skips the read and leaves uiData at 0.
			eError			iErr = eError.ERR_NONE;
			string			strMsg;
			
			uiData = 0;

			m_strResponse = "";

			if(clsLibMain.s_clsSim.m_iSimulate == 0)
			{
				try
				{
					//Send ADC, SetChannel=VCOM
					strMsg = strMake_adc_html(RegisterSelect.CONFIG, uChannel);
					if( (iErr = iEnet_transmit_receive(strMsg, true, true)) == eError.ERR_NONE)
					{
						iErr = iValidate_resp(uChannel);
					}

					if( iErr == eError.ERR_NONE)
					{
						// wait a bit to allow settling for ADC
						System.Threading.Thread.Sleep(100);

						//Send ADC, read ADC register data
						strMsg = strMake_adc_html( RegAdd, 0 );
						if (strMsg != "")
						{
							if( (iErr = iEnet_transmit_receive(strMsg, true, true)) == eError.ERR_NONE)
							{
								iErr = iValidate_resp(0);
								uiData = m_uiRespValue;
							}
						}
					}
				}
				catch (SocketException eSock)
				{
					iErr = iHandle_socket_exception(eSock, null);
				}
				catch (Exception e)
				{
					iErr = iHandle_socket_exception(null, e);
				}
			}
			else
			{
				// This simulation branch ignores uChannel and reads whichever channel the last
				// CONFIG write selected.
				System.Threading.Thread.Sleep(15);
				if(clsLibMain.s_clsSim.m_uActiveAdcChannel == 1/*c_uChannel1*/)
				{
					uiData = clsLibMain.s_clsSim.uiGet_volt_counts();
				}
				else if(clsLibMain.s_clsSim.m_uActiveAdcChannel == 3/*c_uChannel3*/)
				{
					uiData = clsLibMain.s_clsSim.uiGet_current_counts();
				}
				else if (clsLibMain.s_clsSim.m_uActiveAdcChannel == 2/*c_uChannel2*/)
				{
					uiData = clsLibMain.s_clsSim.uiGet_ch2_cnts();
				}
			}
			return (iErr);
		}

		/// <summary>
		/// Close open socket
		/// </summary>
		public void vClose_connection()
		{
			// Shutdown errors are swallowed because the socket is closed right after in any case;
			// the field keeps the closed socket until bConnect replaces it.
			if(clsLibMain.s_clsSim.m_iSimulate == 0)
			{
				if(m_sSock != null)
				{
					if(m_sSock.Connected)
					{
						try
						{
							m_sSock.Shutdown(SocketShutdown.Both);
						}
						catch
						{
						}
					}
					m_sSock.Close();
				}
			}
			else
			{
				System.Threading.Thread.Sleep(15);
			}
			return;
		}

		/// <summary>
		/// Connect to MTO
		/// </summary>
		/// <returns></returns>
		private bool bConnect()
		{
			// Every call closes the previous socket and opens a new one, so each exchange runs on
			// a fresh connection; send and receive timeouts come from clsLibMain.s_iSocketTimeout.
			// Errors are only logged, and the caller learns of them through the false return.
			bool bConnect;

			if(clsLibMain.s_clsSim.m_iSimulate == 0)
			{
				try
				{
					//close before connect
					vClose_connection();

					m_sSock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
				
					// set transmit send and receive timeout of socket
					m_sSock.SendTimeout = clsLibMain.s_iSocketTimeout;
					m_sSock.ReceiveTimeout = clsLibMain.s_iSocketTimeout;
				
					// Connect blocks until the attempt finishes; a refused or unreachable target
					// throws into the catch below.
					m_sSock.Connect(m_strTCPAddr, m_iPort);
				
					// EnableKeepAlive
					m_sSock.SetSocketOption (SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);


				}
				catch(Exception e)
				{
					vRaise_sts_event("clsHWIO: bConnect(): " + e.Message);
					vRaise_sts_event("clsHWIO: bConnect(): TCP Addr: " + m_strTCPAddr + ", Port: " + m_iPort.ToString() );
					iHandle_socket_exception(null, e);
				}
				bConnect = m_sSock.Connected;
			}
			else
			{
				System.Threading.Thread.Sleep(15);
				bConnect = true;
			}
			return (bConnect);
		}

		/// <summary>
		/// Get the Status value specified by sv
		/// </summary>
		/// <param name="strMsg"> </param>
		/// <param name="uiData"></param>
		/// <returns>uint - Hi order 16 bits empty.  Low order 16 bits contains
		///  the at the register bits specified by sv</returns>
		public uint uiGet_status(StatusValue svSts)
		{
			// Fetches the status page and parses the requested field into its cache; the reply
			// must contain "200 OK" after its first character. SV_ALL refreshes every cache but
			// returns 0, and any failure also returns 0, so a zero result cannot tell a cleared
			// register from a failed read.
			uint		uiSts = 0;
			
			m_strErr = "";

			m_strResponse = "";

			if(clsLibMain.s_clsSim.m_iSimulate == 0)
			{
				try
				{
					// set up transmit msg
					string	strMsg = "GET /index.shtml HTTP/1.1\r\n";

					if( iEnet_transmit_receive(strMsg, true, true) == eError.ERR_NONE)
					{
						if(m_strResponse.IndexOf(strTCPAck) > 0) 
						{
							switch(svSts)
							{
								case StatusValue.SV_DAC:
								{
									m_uStsDAC = uParse_status_for_value(c_strStsDAC, m_strResponse, 10);
									uiSts = m_uStsDAC;
									break;
								}

								case StatusValue.SV_VICOR:
								{
									m_uStsVICOR = uParse_status_for_value(c_strStsVICOR, m_strResponse, 10);
									uiSts = m_uStsVICOR;
									break;
								}
							
								case StatusValue.SV_POWER:
								{
									m_uStsPower = uParse_status_for_value(c_strStsPOWER, m_strResponse, 2);
									uiSts = m_uStsPower;
									break;
								}
								
								case StatusValue.SV_IRLY:
								{
									m_uiStsIRly = uiParse_status_for_value(c_strStsIRly, m_strResponse);
									uiSts = m_uiStsIRly;
									break;
								}

								case StatusValue.SV_VRLY:
								{
									m_uiStsVRly = uiParse_status_for_value(c_strStsVRly, m_strResponse);
									uiSts = m_uiStsVRly;
									break;
								}

								case StatusValue.SV_MUX:
								{
									m_uStsMux = uParse_status_for_value(c_strStsMux, m_strResponse, 2);
									uiSts = m_uStsMux;
									break;
								}

								case StatusValue.SV_CTRL:
								{
									m_uStsCtrl = uParse_status_for_value(c_strStsCtrl, m_strResponse, 2);
									uiSts = m_uStsCtrl;
									break;
								}

								case StatusValue.SV_CS:
								{
									m_uStsCS = uParse_status_for_value(c_strStsCS, m_strResponse, 2);
									uiSts = m_uStsCS;
									break;
								}

								case StatusValue.SV_INP:
								{
									m_uStsInp = uParse_status_for_value(c_strStsInp, m_strResponse, 16);
									uiSts = m_uStsInp;
									break;
								}

								case StatusValue.SV_ALL:
								{
									m_uStsDAC = uParse_status_for_value(c_strStsDAC, m_strResponse, 10);
									m_uStsVICOR = uParse_status_for_value(c_strStsVICOR, m_strResponse, 10);
									m_uStsPower = uParse_status_for_value(c_strStsPOWER, m_strResponse, 2);
									m_uiStsIRly = uiParse_status_for_value(c_strStsIRly, m_strResponse);
									m_uiStsVRly = uiParse_status_for_value(c_strStsVRly, m_strResponse);
									m_uStsMux = uParse_status_for_value(c_strStsMux, m_strResponse, 2);
									m_uStsCtrl = uParse_status_for_value(c_strStsCtrl, m_strResponse, 2);
									m_uStsCS = uParse_status_for_value(c_strStsCS, m_strResponse, 2);
									m_uStsInp = uParse_status_for_value(c_strStsInp, m_strResponse, 16);
									break;
								}
							}
						}
					}
				}
				catch (SocketException eSock)
				{
					// Only SocketException is caught here, so a malformed number handled by
					// uiParse_status_for_value reaches the caller as an exception.
					iHandle_socket_exception(eSock, null);
				}
			}
			else
			{
				System.Threading.Thread.Sleep(15);
			}
			return (uiSts);
		}

		/// <summary>
		/// Parse uint16 field from html formatted status response like 
		/// CTRL = 0b0000000000000001 <... etc
		/// </summary>
		/// <param name="uiIdx"></param>
		/// <param name="strStatus"></param>
		/// <param name="iBase"></param>
		/// <returns></returns>
		private ushort uParse_status_for_value(string strStsField, string strStatus, int iBase)
		{
			// Finds the field label and takes the text between the next '=' and '<': "0x" text is
			// read as hex, text containing a 'b' keeps what comes before it, minus the character
			// just before the 'b', with spaces removed, so " 0000 0011 b" becomes "00000011",
			// which is 3, read as binary; any other text is read as decimal. A label at
			// index 0, or no '<' after it, returns 0.
			int		iStartIdx;
			int		iEndIdx;
			string	strSts;
			ushort	uiSts = 0;

			if((iStartIdx = strStatus.IndexOf(strStsField)) > 0)
			{
				if((iEndIdx = strStatus.IndexOf("<", iStartIdx)) > 0)
				{
					iStartIdx = strStatus.IndexOf("=", iStartIdx);

					strSts = strStatus.Substring(iStartIdx + 1, iEndIdx - iStartIdx - 1);

					if((iStartIdx = strSts.IndexOf("0x")) >= 0)
					{
						strSts = strSts.Substring(iStartIdx + 2);
						iBase = 16;
					}
					else if((iStartIdx = strSts.IndexOf('b')) > 0)
					{
						strSts = strSts.Substring(0, iStartIdx - 1);
						strSts = strSts.Trim();
						iBase = 2;
						while((iStartIdx = strSts.IndexOf(' ')) > 0)
						{
							strSts = strSts.Remove(iStartIdx, 1);
						}
					}
					else
					{
						iBase = 10;
					}

					if(iBase == 16)
					{
						uiSts = clsMConvert.uConvert_to_hex(strSts);
					}
					else if(iBase == 10)
					{
						uiSts = clsMConvert.uConvert_to_ushort(strSts.Trim());
					}
					else
					{
						uiSts = clsMConvert.uConvert_to_binary(strSts);
					}
				}
			}
			return (uiSts);
		}

		/// <summary>
		/// Parse uint32 field from html formatted status response like 
		/// CTRL = 0b0000000000000001 <... etc
		/// </summary>
		/// <param name="uiIdx"></param>
		/// <param name="strStatus"></param>
		/// <returns></returns>
		private uint uiParse_status_for_value(string strStsField, string strStatus)
		{
			int		iStartIdx;
			int		iEndIdx;
			int		iBase;
			string	strSts;
			uint		uiSts = 0;

			// Same extraction as uParse_status_for_value, but for 32-bit relay words: "0x" text is
			// read as hex and anything else as decimal through Convert.ToUInt32, which throws on
			// other text; " 0x1F" gives 31.
			if((iStartIdx = strStatus.IndexOf(strStsField)) > 0)
			{
				if((iEndIdx = strStatus.IndexOf("<", iStartIdx)) > 0)
				{
					iStartIdx = strStatus.IndexOf("=", iStartIdx);
					
					strSts = strStatus.Substring(iStartIdx + 1, iEndIdx - iStartIdx - 1);

					if((iStartIdx = strSts.IndexOf("0x")) >= 0)
					{
						strSts = strSts.Substring(iStartIdx + 2);
						iBase = 16;
					}
					else
					{
						iBase = 10;
					}

					uiSts = Convert.ToUInt32(strSts, iBase);
				}
			}
			return uiSts;
		}

		/// <summary>
		/// Creates html formated transmit message for booster status command
		/// from socket port address and data passed in
		/// </summary>
		/// <param name="uPort"></param>
		/// <param name="uiData"></param>
		/// <returns></returns>
		private string strMake_html(ushort uPort, uint uiData)
		{
			// Maps a register port to its script command and sets m_strCmdResp, the header
			// iValidate_resp expects back. Values are written as "0x0" plus uppercase hex, so DAC
			// data 0x1F5 becomes "dac%3D0x01F5"; DAC, Vicor, power, sense and mux values are cut
			// to 16 bits first, while relay and control values keep all 32.
			string strMsg = "";
			ushort uData;
			// Clearing the header first means an unsupported port leaves no stale header behind
			// for the next validation.
			m_strCmdResp = "";

			if(uPort == c_uAddr0x300)//DAC
			{
				uData = (ushort)uiData;
				m_strCmdResp = c_strTstDACResp;
				strMsg = c_strTestScript1 + "dac%3D0x0" + uData.ToString("X") + c_strTestScript2;
			}
			else if (uPort == c_uAddr0x30E)//VICOR
			{
				uData = (ushort)uiData;
				m_strCmdResp = c_strTstVICORResp;
				strMsg = c_strTestScript1 + "vicor%3D0x0" + uData.ToString("X") + c_strTestScript2;
			}
			else
			{
				switch (uPort)
				{
					case c_uAddr0x302://ADC reset
					{
						// The reset port accepts only c_uiADCReset, which sends a reset script
						// with no header to check; any other value builds nothing.
						if(uiData == c_uiADCReset)
						{
							m_strCmdResp = "";
							strMsg = c_strTestScript1 + c_strReset + "%3D9" + c_strTestScript2;
						}
						else
						{
							strMsg = "";
						}
						break;
					}
					case c_uAddr0x306://Current relays
					{
						m_strCmdResp = c_strTstIRlyResp;
						strMsg = c_strTestScript1+ "irelay%3D0x0" + uiData.ToString("X") + c_strTestScript2;
						break;
					}
					case c_uAddr0x308://Voltage relays
					case c_uAddr0x30A:
					{
						m_strCmdResp = c_strTstVRlyResp;
						strMsg = c_strTestScript1 + "vrelay%3D0x0" + uiData.ToString("X") + c_strTestScript2;
						break;
					}
					case c_uAddr0x30C://PowerReg
					{
						uData = (ushort)uiData;
						m_strCmdResp = c_strTstPowerResp;
						strMsg = c_strTestScript1 + "power%3D0x0" + uData.ToString("X") + c_strTestScript2;
						break;
					}
					case c_uAddr0x310://current ctrl, voltgain
					{
						m_strCmdResp = c_strTstCtrlResp;
						strMsg = c_strTestScript1 + "ctrl%3D0x0" + uiData.ToString("X") + c_strTestScript2;
						break;
					}
					case c_uAddr0x312://sense control
					{
						uData = (ushort)uiData;
						m_strCmdResp = c_strTstCSResp;
						strMsg = c_strTestScript1 + "csreg%3D0x0" + uData.ToString("X") + c_strTestScript2;
						break;
					}
					case c_uAddr0x314://MUX control
					{
						uData = (ushort)uiData;
						m_strCmdResp = c_strTstMuxResp;
						strMsg = c_strTestScript1 + "mux%3D0x0" + uData.ToString("X") + c_strTestScript2;
						break;
					}
					// INP is the only request sent with no value at all.
					case c_uAddr0x320://STSREG4 INP_STS
					{
						m_strCmdResp = c_strTstInpResp;
						strMsg = c_strTestScript1 + c_strTstInp + c_strTestScript2;
						break;
					}

					default:
					{
						strMsg = "";
						m_strCmdResp = "";
						break;
					}
				}
			}
			return (strMsg);
		}

		/// <summary>
		/// Validate transmit/response pair
		/// </summary>
		/// <returns>associated data value sent with mesaage if validated, 0 if invalid</returns>
		private eError iValidate_resp(UInt32 uiData) 
		{
			// Classifies the last reply in two passes. First come error markers: "I_SENSE"
			// anywhere, "ESD" unless the request was Iam, or "error=<n>", where n becomes the
			// error code and any text after a following comma becomes m_strErr. Then, if there was
			// no error or only the break or ESD one, the value after the last expected header is
			// parsed and compared with uiData. An empty reply yields ERR_ETHERNET_NO_LINK.
			eError		iErr = eError.ERR_NONE;
			int			iIdx;
			int			iRespEndIdx;
			int			iTransmitStartIdx;
			string		strResp;
			char[]		ucaSep = new char[] {' ', '<', ','};
			
			if(m_strResponse == "")
			{
				iErr = eError.ERR_ETHERNET_NO_LINK;
			}

			// first check for any error msg
			if(m_strResponse.IndexOf("I_SENSE") >= 0 )
			{
				// The break-before-make and ESD codes still let the header check below run, and
				// that check replaces them whenever the expected header is found.
				iErr = eError.ERR_HW_I_BRK_B4_MAKE;
			}
			else if(m_strResponse.IndexOf("ESD") >= 0 && m_strSent.IndexOf(c_strScriptIam) < 0)
			{
				iErr = eError.ERR_HW_RCVD_ABORT_ESD;
			}
			else if( (iIdx = m_strResponse.IndexOf("error=")) > 0 )
			{
				// Example: a reply containing "error=11,Bad value<br>" gives error code 11 and
				// m_strErr "Bad value"; a code that is not a number throws out of this method.
				vRaise_sts_event("Ethernet Response has \"error\" in it: " + m_strResponse);

				iErr = eError.ERR_ETHERNET_RESP_INVALID;

				m_uiRespValue = 0;

				// Find equal sign
				if((iIdx = m_strResponse.IndexOf("=", iIdx)) > 0)
				{
					iIdx++;

					//find end of response i.e. space;
					if((iRespEndIdx = m_strResponse.IndexOfAny(ucaSep, iIdx)) > 0)
					{
						// extract response value for command
						strResp = m_strResponse.Substring(iIdx, (iRespEndIdx - iIdx));

						// Convert error value based on valid range
						iErr = (eError) Convert.ToInt16(strResp);

						// now look for possible error string
						// Find event delimiter server starts second part of response with
						// and event description
						if(m_strResponse[iRespEndIdx] == ',')
						{
							// the , is immediately preceded by error value. Set the TransmitIdx to the
							// location of the , and find the < delim.(start of html after the error message).
							if((iTransmitStartIdx = m_strResponse.IndexOf('<', iRespEndIdx)) > 0)
							{
								m_strErr = m_strResponse.Substring(iRespEndIdx + 1, (iTransmitStartIdx - iRespEndIdx - 1));
							}
							else if(iTransmitStartIdx < 0) // no < found so go to end of response
							{
								m_strErr = m_strResponse.Substring(iRespEndIdx);
							}
						}

					}
				}

			}


			// if no error found check for expected response
			if((iErr == eError.ERR_NONE) ||
				(iErr == eError.ERR_HW_I_BRK_B4_MAKE) ||
				(iErr == eError.ERR_HW_RCVD_ABORT_ESD))
			{
				// LastIndexOf takes the final copy of the header, so a reply that repeats the
				// header is judged by its last occurrence.
				if((m_strCmdResp != "") && ((iIdx = m_strResponse.LastIndexOf(m_strCmdResp)) > 0))
				{
					//find end of response i.e. space;
					iTransmitStartIdx = iIdx;

					iErr = eError.ERR_ETHERNET_RESP_INVALID;

					// look for number value to validate against
					if((iIdx = m_strResponse.IndexOf("0x", iIdx)) > 0)
					{
						// The value runs from just after "0x" to the next space, '<' or ','.
						if((iRespEndIdx = m_strResponse.IndexOfAny(ucaSep, iIdx)) > 0)
						{
							iIdx += 2;
							// extract response value for command
							strResp = m_strResponse.Substring(iIdx, (iRespEndIdx - iIdx));
							switch(m_strCmdResp)
							{
								case c_strTstVRlyResp:
								{
									// For relay words the remote test lamp bit is masked out of
									// the echo unless uiData asked for it: sent 0x5 with an echo
									// of 0x800005 compares as 0x5 and passes.
									m_uiRespValue = Convert.ToUInt32(strResp, 16);
									uint uiValue = m_uiRespValue;
									// ignore the remote test lamp bit unless it was requested
									if((uiData & c_uRemoteTestLamp) == 0)
									{
										uiValue &= ~c_uRemoteTestLamp;
									}
									if(uiValue == uiData)
									{
										iErr = eError.ERR_NONE;
									}
									else
									{
										iErr = eError.ERR_ETHERNET_RESP_BAD_VALUE;
										vRaise_sts_event("!!!! iErr = " + iErr.ToString() + ": " + m_strCmdResp
											+ ", strResp; " + strResp + ", strResponse: " + m_strResponse);
									}
									break;
								}
								case c_strADCInternalZeroCalResp:	
								case c_strADCSystemZeroCalResp:		
								case c_strADCInternalFullCalResp:		
								case c_strADCSystemFullCalResp:		
								case c_strADCRead24BitResp:			
								case c_strADCRead8BitResp:	
								case c_strTstIRlyResp:	
								{
									// Converter reads, calibration results and current-relay
									// echoes are stored without comparison.
									m_uiRespValue = Convert.ToUInt32(strResp, 16);
									iErr = eError.ERR_NONE;
									break;

								}
									//following is a list of commands where we return 
									// true because it is unreliable to validate
								case c_strTstInpResp:
								case c_strBrkB4MkPCHardResp:
								case c_strBrkB4MkPCSoftResp:
								{
									// These values go to m_uRespValue, which is what iRead and
									// iGet_break_before_make hand back to their callers.
									m_uRespValue = clsMConvert.uConvert_to_hex(strResp);
									iErr = eError.ERR_NONE;
									break;
								}
								default:
								{
									// Every other header is compared in 16 bits: an echo of 0x45
									// passes for uiData 0x45 and also for 0x10045, because uiData
									// is cast to ushort.
									m_uRespValue = clsMConvert.uConvert_to_hex(strResp);
									if(m_uRespValue == (ushort)uiData)
									{
										iErr = eError.ERR_NONE;
									}
									else
									{
										iErr = eError.ERR_ETHERNET_RESP_BAD_VALUE;
										vRaise_sts_event("!!!! iErr = " + iErr.ToString() + ": " + m_strCmdResp
											+ ", strResp; " + strResp + ", strResponse: " + m_strResponse);
									}
									break;
								}
							}
						}
					}
					else if((iIdx = m_strResponse.IndexOf("=", iTransmitStartIdx)) > 0)
					{
						// Without "0x", a value after '=' is parsed only for WhoAmI; every other
						// header keeps ERR_ETHERNET_RESP_INVALID.
						if((iRespEndIdx = m_strResponse.IndexOfAny(ucaSep, iIdx)) > 0)
						{
							// extract response value for command
							iIdx++;
							strResp = m_strResponse.Substring(iIdx, (iRespEndIdx - iIdx));
							
							switch(m_strCmdResp)
							{
								case c_strWhoAmI:
									m_uRespValue = clsMConvert.uConvert_to_ushort(strResp);
									iErr = eError.ERR_NONE;
									break;
							}
						}
					}
				}
			}
			else
			{
				// For any other error, "Failed" in the reply replaces the code: an ESD bit in the
				// reply's INP value gives ERR_HW_RCVD_ABORT, otherwise the number after "error="
				// is read by iGet_cmd_fail_error.
				if( (iIdx = m_strResponse.IndexOf("Failed")) > 0 )
				{
					ushort uSts = uGet_sts_reg(m_strResponse);
					if((uSts & c_uESDMask) != 0)
					{
						iErr = eError.ERR_HW_RCVD_ABORT;
					}
					else
					{
						iErr = iGet_cmd_fail_error();
					}
					vRaise_sts_event("Ethernet Response has \"Failed\" in it: err: "
						+ iErr.ToString() + 
						"response: " + m_strResponse);
				}
			}

			return (iErr);
		}

		/// <summary>
		/// Get response string returned from MTO through socket connection
		/// </summary>
		/// <returns></returns>
		private bool bGet_response(bool bValidate)
		{
			// Reads the reply in chunks of up to 2048 bytes: the first blocking receive takes the
			// start, then each further chunk is acknowledged with a bare CRLF and appended after a
			// CRLF, until a receive returns 0 bytes or a chunk is exactly "EOT". The INP cache is
			// refreshed from the whole text at the end. Any exception clears the reply and returns
			// false, except an interrupted blocking call, which counts as success.
			bool		bRet = true;
			int			iRecv;
			Byte[]		ubaRecv = new Byte[2048];

			// get back response from MTO
			try
			{
				iRecv = m_sSock.Receive(ubaRecv);

				// handshake
				if(iRecv != 0)
				{
					// The CRLF acknowledgement follows every non-empty chunk; a first receive of 0
					// bytes skips it but still enters the loop below.
					vSend_empty_cmd();
				}

				m_strResponse = Encoding.UTF8.GetString(ubaRecv, 0, iRecv);

                // A peer that sends neither 0 bytes nor "EOT" leaves the loop only when the
                // receive timeout throws, and the catch then throws away everything collected so
                // far.
                do {
					iRecv = m_sSock.Receive(ubaRecv);

					// handshake
					if(iRecv != 0)
					{
						vSend_empty_cmd();
						string				strRecv = Encoding.UTF8.GetString(ubaRecv, 0, iRecv);
                      
						if(strRecv == "EOT")
						{
							iRecv = 0;
						}
						else
						{
							m_strResponse += "\r\n" + Encoding.UTF8.GetString(ubaRecv, 0, iRecv);
						}
                    }

				}while(iRecv != 0);


				// Update STSREG4 register
				uGet_sts_reg(m_strResponse);
			}
			catch (Exception e)
			{
				bRet = false;
				m_strResponse = "";
				vRaise_sts_event("clsHWIO: vGet_response(): " + e.Message);
				if( iHandle_socket_exception(null, e) == eError.ERR_NONE)
				{
					bRet = true;
				}
			}
			return(bRet);
		}

		/// <summary>
		/// Sends empty cmd
		/// </summary>
		private void vSend_empty_cmd()
		{
			// The acknowledgement is the two bytes CR and LF, sent on the current socket.
			if(clsLibMain.s_clsSim.m_iSimulate == 0)
			{
				Byte[]				ubaSendBytes = Encoding.UTF8.GetBytes("\r\n");
				m_sSock.Send(ubaSendBytes);
			}
			else
			{
				System.Threading.Thread.Sleep(15);
			}
		}

		/// <summary>
		/// Retrieve iMX31 register value through ethernet
		/// </summary>
		/// <param name="RegAdd"></param>
		/// <param name="uData"></param>
		/// <returns></returns>
		private string strMake_adc_html(RegisterSelect RegAdd, UInt16 uData)
		{
			// Builds converter scripts that write a register-select byte with wadc8, pause with
			// "delay" and then read 8, 16 or 24 bits; each branch sets the header iValidate_resp
			// expects. CONFIG with a real channel sends "adcChan%3D0x0<n>", while c_uInvChannel
			// turns the same call into a 16-bit register read. MODE sends the named calibration
			// scripts, and a mode value that matches no branch builds an empty message.
			string strMsg = "";

			// The comparison with 0 tests the enum member whose value is zero, whatever its name.
			if (RegAdd == 0) 
			{
				//Retrieve ADC last sample
				strMsg = c_strTestScript1
					+ c_strTestADC8DataRead
                    + "%3D0x40"
					+ "%0D%0A" 
					+ "delay"
                    + c_strAdcDelay
					+ "%0D%0A" 
					+ "radc8"
					+ c_strTestScript2;

				m_strCmdResp = c_strADCRead8BitResp;
			}
			else if (RegAdd == RegisterSelect.CONFIG)
			{
				//To set diff channel for diff current intervals
				if (uData != c_uInvChannel)
				{
					//Set ADC channel
					strMsg = c_strTestScript1 + "adcChan" + "%3D0x0" + uData.ToString("X") + c_strTestScript2;

					m_strCmdResp = c_strAdcSetChnlResp;
				}
				else
				{
					//Get ADC input register content-16 bit
					strMsg = c_strTestScript1
						+ c_strTestADC8DataRead
						+ "%3D0x50"
						+ "%0D%0A" 
						+ "delay"
						+ c_strAdcDelay
						+ "%0D%0A" 
						+ "radc16"
						+ c_strTestScript2;

					m_strCmdResp = c_strADCRead16BitResp;
				}
			}
			else if (RegAdd == RegisterSelect.MODE) //iMX31 port number to ADC hmode
			{				
				// Normal mode is matched on the whole value 0x0007, not through c_uADCModeMask
				// like the calibration modes below.
				if(uData == c_uADCNormalOpMode/*0x07*/)
				{			
					strMsg = c_strTestScript1
						+ "wadc8"
						+ "%3D0x0" 
						+ RegisterSelect.MODE.ToString("X") 
						+ "%0D%0A" 
						+ "wadc16"
						+ "%3D0x" 
						+ c_uADCNormalOpMode.ToString("x")
						+ c_strTestScript2;
					m_strCmdResp = "";
				}
					//INTZCAL
				else if((uData & c_uADCModeMask) == c_uADCInternalZeroCalib/*0x80 */)
				{			
					strMsg	= "GET /test.shtml?script=adcIZeroCal%0D%0A HTTP/1.1";
					m_strCmdResp = c_strADCInternalZeroCalResp;

				}
					//SYSZCAL
				else if((uData & c_uADCModeMask) == c_uADCSystemZeroCalib/*0xC0*/)
				{			
					strMsg	= "GET /test.shtml?script=adcSZeroCal%0D%0A HTTP/1.1";
					m_strCmdResp = c_strADCSystemZeroCalResp;
				}
					//INTFCAL
				else if((uData & c_uADCModeMask) == c_uADCInternalFullScallCalib/*0xa0*/)
				{			
					strMsg	= "GET /test.shtml?script=adcIFSCal%0D%0A HTTP/1.1";
					m_strCmdResp = c_strADCInternalFullCalResp;
				}

				//SYSFCAL
				else if((uData & c_uADCModeMask) == c_uADCSystemFullScallCalib/*0xE0*/)//System Full Scale Calibration
				{			
					strMsg	= "GET /test.shtml?script=adcSFSCal%0D%0A HTTP/1.1";
					m_strCmdResp = c_strADCSystemFullCalResp;

				}
			}
			else if (RegAdd == RegisterSelect.DATA)//iMX31: Port 0x0312
			{
				//Read ADC: 8 bit ADC reg Data 
				strMsg = c_strTestScript1
					+ c_strTestADC8DataRead
					+ "%3D0x58"
					+ "%0D%0A" 
					+ "delay"
					+ c_strAdcDelay
					+ "%0D%0A" 
					+ "radc24"
					+ c_strTestScript2;

				m_strCmdResp = c_strADCRead24BitResp;
			}
			else if (RegAdd == RegisterSelect.FULLSCALE)//iMX31: Port 0x320
			{
				//Read ADC: 8 bit ADC reg full scale 
				strMsg = c_strTestScript1
					+ c_strTestADC8DataRead
					+ "%3D0x78" 
					+ "%0D%0A" 
					+ "delay"
					+ c_strAdcDelay
					+ "%0D%0A" 
					+ "radc24"
					+ c_strTestScript2;

				m_strCmdResp = c_strADCRead24BitResp;
			}
			return strMsg;
		}

		/// <summary>
		/// This is to update local data with the data that was just written to MTO.  This 
		/// is not guaranteed to work because it is the data that was sected to MTO but that
		/// does not mean MTO is running the same way.  Do it anyway because uIMX31Send does
		/// basically the same thing.
		/// 
		/// NOTE: this is not perfect because when MTO receives a damaged packet, most of the
		/// current code ignores it.  Therefore, it may not actually have been executed.
		/// </summary>
		/// <param name="uPort"></param>
		/// <param name="uiData"></param>
		private void vUpdate_internal_data(ushort uPort, uint uiData, bool bValidate)
		{
			// Copies a written value into the cache for its port, so the status properties follow
			// writes without a status read; when not validating, the value is also stored as if it
			// had been echoed, in m_uRespValue for most ports and in m_uiRespValue for the voltage
			// relays. Unknown ports change nothing.
			switch(uPort)
			{
				case c_uAddr0x300:
					m_uStsDAC = (ushort) uiData;
					if( ! bValidate )
					{
						m_uRespValue = (ushort) uiData;
					}
					break;

				case c_uAddr0x306:
					m_uiStsIRly = uiData;
					if( ! bValidate )
					{
						m_uRespValue = (ushort) uiData;
					}
					break;

				case c_uAddr0x308:
				case c_uAddr0x30A:
					m_uiStsVRly = uiData;
					if( ! bValidate )
					{
						m_uiRespValue = uiData;
					}
					break;

				case c_uAddr0x30C:
					m_uStsPower = (ushort) uiData;
					if( ! bValidate )
					{
						m_uRespValue = (ushort) uiData;
					}
					break;

				case c_uAddr0x30E:
					m_uStsVICOR = (ushort) uiData;
					if( ! bValidate )
					{
						m_uRespValue = (ushort) uiData;
					}
					break;

				case c_uAddr0x310:
					m_uStsCtrl = (ushort) uiData;
					if( ! bValidate )
					{
						m_uRespValue = (ushort) uiData;
					}
					break;

				case c_uAddr0x312:
					m_uStsCS = (ushort) uiData;
					if( ! bValidate )
					{
						m_uRespValue = (ushort) uiData;
					}
					break;

				case c_uAddr0x314:
					m_uStsMux = (ushort) uiData;
					if( ! bValidate )
					{
						m_uRespValue = (ushort) uiData;
					}
					break;

				case c_uAddr0x320:
					m_uStsInp = (ushort) uiData;
					if( ! bValidate )
					{
						m_uRespValue = (ushort) uiData;
					}
					break;

				default:
					break;
			}
		}

		/// <summary>
		/// Parse multiple fields in response
		/// </summary>
		/// <param name="strResp"></param>
		/// <returns></returns>
		public void vParse_script_response(string strResp, out string[] straParsedResp)
		{
			// Splits the text after "<html>" into the pieces that end in "<br>":
			// "<html>\r\nA<br>B<br>tail" yields {"A", "B"}, and text after the last "<br>" is
			// dropped. Without "<html>" the result is an empty array, because the final resize
			// cuts it to the zero pieces found. The array starts with 10 slots and grows by 10.
			int			iStart;
			int			iEnd;
			int			iResponse;
			char[]		cArray = new char[] {'\r', '\n'};
			
			straParsedResp = new string[10];
			iResponse = 0;

			// get index of start of response info 
			if((iStart = strResp.IndexOf("<html>", StringComparison.OrdinalIgnoreCase)) >= 0)
			{
				// jump ahead by 6 to locate start of meat
				iStart += 6; 

				// Skips CR and LF characters right after the tag; IndexOfAny with a count of 1
				// tests only the single character at iStart.
				for(;strResp.IndexOfAny(cArray, iStart, 1) >= 0; iStart++);

				// Find <br> as delim. before each tuple, should be following "<html>
				while( (iEnd = strResp.IndexOf("<br>", iStart)) >= 0)
				{
					if(iResponse  >= straParsedResp.Length) 
					{
						Array.Resize(ref straParsedResp, straParsedResp.Length + 10);
					}
					straParsedResp[iResponse++] = strResp.Substring(iStart, iEnd - iStart);
					// Change start to eol following. 
					iStart = iEnd + 4;
				}
			}
			else
				straParsedResp[0] = "";

			// reset length to exact number of tuples found
			if(straParsedResp.Length > iResponse)
			{
				Array.Resize(ref straParsedResp, iResponse);
			}

			return;
		}

		/// <summary>
		/// Parse multiple fields in response
		/// </summary>
		/// <param name="strResp"></param>
		/// <returns></returns>
		public void Parse_firmware_response(string strResp, out string[] straParsedResp)
		{
			// Same splitting as vParse_script_response, but starting after "register now=",
			// matched without regard to case; iRead_FPGA_Version reads its first piece.
			int			iStart;
			int			iEnd;
			int			iResponse;
			char[]		cArray = new char[] {'\r', '\n'};
			
			straParsedResp = new string[10];
			iResponse = 0;
            //Made browser version similar to the browser response
            if ((iStart = strResp.IndexOf("register now=", StringComparison.OrdinalIgnoreCase)) >= 0)
			{
				iStart += "register now=".Length;

				for(;strResp.IndexOfAny(cArray, iStart, 1) >= 0; iStart++);

				// Find <br> as delim. before each tuple
				while( (iEnd = strResp.IndexOf("<br>", iStart)) >= 0)
				{
					if(iResponse  >= straParsedResp.Length) 
					{
						Array.Resize(ref straParsedResp, straParsedResp.Length + 10);
					}
					straParsedResp[iResponse++] = strResp.Substring(iStart, iEnd - iStart);
					// Change start to eol following. 
					iStart = iEnd + 4;
				}
			}
			else
				straParsedResp[0] = "";

			// reset length to exact number of tuples found
			if(straParsedResp.Length > iResponse)
			{
				Array.Resize(ref straParsedResp, iResponse);
			}

			return;
		}
		/// <summary>
		/// Gets value which has been read from the INP register (STSREG4)
		/// </summary>
		/// <param name="strHTMLResp"></param>
		/// <returns></returns>
		public UInt16 uGet_sts_reg(string strHTMLResp)
		{
			// Finds "INP" after the first character, takes the text between the next '=' and '<',
			// trims it and reads it as hex when it starts with "0x", otherwise as a plain number;
			// "INP=0x48<br>" sets the cache to 0x48. Parse errors are swallowed, and the cache is
			// returned in every case, so a reply without INP returns the previous value.
			int			iStartIdx, iEndIdx;
			string		strTemp;
			char[]		ucSep1 = new char[] {'<'};
			char[]		ucSep2 = new char[] {'='};

			if((iStartIdx = strHTMLResp.IndexOf(c_strTstInpResp)) > 0)
			{
				//find the Hex value specific to ADC Buffer Registers
				if((iStartIdx = strHTMLResp.IndexOfAny(ucSep2, iStartIdx)) > 0)
				{
					iStartIdx++;
					if((iEndIdx = strHTMLResp.IndexOfAny(ucSep1, iStartIdx)) > 0)
					{
						strTemp = strHTMLResp.Substring(iStartIdx, (iEndIdx - iStartIdx)).Trim();
						
						try
						{
							if( (strTemp[0] == '0') && (strTemp[1] == 'x'))
							{
							    m_uStsInp = clsMConvert.uConvert_to_ushort_hex(strTemp);
							}
							else
							{
							    m_uStsInp = clsMConvert.uConvert_to_ushort(strTemp);
							}
						}
						catch
						{
							;
						}
					}
				}
			}

			return (m_uStsInp);
		}

		/// <summary>
		/// iGet_eeprom_value - Parse m_strReadResp and extract value
		/// </summary>
		/// <returns> int - error indicator: 0 = no error, nozero = error</returns>
		private eError iGet_eeprom_value(string strValue, out string strData)
		{
			// Finds the key echoed in the reply and skips its length plus three characters (for
			// example " = "), then reads up to '<': "zCal1aR = 1065353216<br>" gives "1065353216".
			// Without the key, a "Failed" reply is mapped as in iValidate_resp, a set ESD bit
			// gives ERR_ESD_DOWN_MOVE_ON, and anything else gives ERR_ETHERNET_NO_LINK.
			eError			iErr = eError.ERR_NONE;
			int				iIdx;
			int				iRespEndIdx;
			ushort			uSts;
			char[]			ucaSep = new char[] {'<'};
			
			strData = "";
			if((iIdx = m_strResponse.IndexOf(strValue)) > 0)
			{
				iErr = eError.ERR_ETHERNET_RESP_INVALID;

				iIdx = iIdx + strValue.Length + 3;

				if((iRespEndIdx = m_strResponse.IndexOfAny(ucaSep, iIdx)) > 0)
				{
					// extract response value for command
					strData = m_strResponse.Substring(iIdx, (iRespEndIdx - iIdx));
					iErr = eError.ERR_NONE;
				}

			} 
			else if( (iIdx = m_strResponse.IndexOf("Failed")) > 0 ) 
			{
				//hardware_error = 0x20 (32);//this is for INP_STS
				uSts = uGet_sts_reg(m_strResponse);
				if((uSts & c_uESDMask) != 0)
				{
					iErr = eError.ERR_HW_RCVD_ABORT;
				}
				else
				{
					iErr = iGet_cmd_fail_error();
				}
				vRaise_sts_event("Ethernet Response has \"Failed\" in it: err: "
					+ iErr.ToString() + 
					"response: " + m_strResponse);
			}
			else if ((m_uStsInp & c_uESDMask) !=0)
			{
				iErr = eError.ERR_ESD_DOWN_MOVE_ON;
			}
			else
			{
			
				iErr = eError.ERR_ETHERNET_NO_LINK;
			}

			return (iErr);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="bHardBB4M"></param>
		/// <param name="bReset"></param>
		/// <param name="uValue"></param>
		/// <returns></returns>
		public eError iGet_break_before_make(bool bHardBB4M, bool bReset, out ushort uValue)
		{
			// Reads (bReset false) or clears (bReset true) the hard or soft break-before-make
			// value. Firmware below c_uMinMTOVersForBB4M, as recorded in m_uFWVersion by
			// iRead_FPGA_Version, is skipped with ERR_NONE and a value of 0, so iRead_FPGA_Version
			// must run first. A reset is not validated; a read returns the hex value after the
			// matching header.
			eError			iErr = eError.ERR_NONE;
		
			m_strErr = "";
			
			uValue = 0;
			if( ! AlwaysSkipBB4M )
			{
				if(clsLibMain.s_clsSim.m_iSimulate == 0)
				{
					if(m_uFWVersion >= c_uMinMTOVersForBB4M)
					{
						try
						{
							string	strMsg;

							if(bHardBB4M)
							{
								strMsg = "GET /test.shtml?script=BrkB4MkPCHard";
								m_strCmdResp = c_strBrkB4MkPCHardResp;
							}
							else
							{
								strMsg = "GET /test.shtml?script=BrkB4MkPCSoft";
								m_strCmdResp = c_strBrkB4MkPCSoftResp;
							}

							// "%3D1" resets and "%3D0" reads, so a hard read sends
							// "BrkB4MkPCHard%3D0%0D%0A HTTP/1.1".
							if(bReset)
							{
								strMsg += "%3D1" + c_strTestScript2;
							}
							else
							{
								strMsg += "%3D0" + c_strTestScript2;
				   
							}

							if( (iErr = iEnet_transmit_receive(strMsg, true, true)) == eError.ERR_NONE)
							{
								if( ! bReset)
								{
									// if not validated return value might contain hw responded
									// error
									iErr = iValidate_resp(0);
									if( iErr == eError.ERR_NONE)
									{
										uValue = m_uRespValue;
									}
								}
								else
								{
									iErr = eError.ERR_NONE;
								}
							}
						}
						catch (SocketException eSock)
						{
							iErr = iHandle_socket_exception(eSock, null);
						}
					}
				}
				else
				{
					System.Threading.Thread.Sleep(15);
					// Simulation returns, or clears, m_uShortBB4M for soft and m_uLongBB4M for
					// hard.
					if(!bReset)
					{
						if(!bHardBB4M)
						{
							uValue = clsLibMain.s_clsSim.m_uShortBB4M;
						}
						else
						{
							uValue = clsLibMain.s_clsSim.m_uLongBB4M;
						}
					}
					else
					{
						uValue = 0;
						if(!bHardBB4M)
						{
							clsLibMain.s_clsSim.m_uShortBB4M = 0;
						}
						else
						{
							clsLibMain.s_clsSim.m_uLongBB4M = 0;
						}
					}
				}
			}
			return (iErr);
		}

		/// <summary>
		/// Determines what type of firmware MTO is running.  This is uses 
		/// for backward compatibility because not all functinoality is
		/// available for all firmware revisions.
		/// </summary>
		/// <param name="eType"></param>
		/// <returns></returns>
		public eError iWho_am_i(out eMTOTypeFW eType)
		{
			// Fetches the client page and reads the number between "IAM=" and the next '&' as the
			// firmware type; a missing marker or an unparsable number gives 1. The expected header
			// is cleared, so validation only looks for error markers. In simulation the type is
			// always MTO_3XX.
			eError			iErr = eError.ERR_NONE;

			m_strErr = "";
			eType = eMTOTypeFW.MTO_NONE;

			if(clsLibMain.s_clsSim.m_iSimulate == 0)
			{
				try
				{
					// set up transmit msg
					m_strCmdResp = "";

					string	strMsg = "GET /client.shtml" + "%3D0" + c_strTestScript2;

					if( (iErr = iEnet_transmit_receive(strMsg, true, false)) == eError.ERR_NONE)
					{
						// if not validated return value might contain hw responded
						// error
						iErr = iValidate_resp(0);
						if( iErr == eError.ERR_NONE)
						{
							string		strV;
							int			iIdx1;
							int			iIdx2;
							ushort		uV = 1;

							if((iIdx1 = m_strResponse.IndexOf(c_strIAM)) >= 0)
							{
								iIdx1 += c_strIAM.Length;
								if((iIdx2 = m_strResponse.IndexOf("&", iIdx1)) >= 0)
								{
									strV = m_strResponse.Substring(iIdx1, iIdx2 - iIdx1);

									try
									{
										uV = Convert.ToUInt16(strV);
									}
									catch
									{
										uV = 1;
									}
								}
							}

							eType = (eMTOTypeFW) uV;
							m_eMTOTypeFW = eType;
						}
					}
				}
				catch (SocketException eSock)
				{
					iErr = iHandle_socket_exception(eSock, null);
				}
			}
			else
			{
				System.Threading.Thread.Sleep(15);
				eType = eMTOTypeFW.MTO_3XX;
			}
			return (iErr);
		}

		/// <summary>
		/// Recalls register 0x324 and reads the first piece after "register now=" when it starts
		/// with "0x": "register now=0x0331&lt;br&gt;" gives 0x331. Whatever the outcome, the result
		/// (0 on failure) is stored in m_uFWVersion, which iSend_IAM and iGet_break_before_make
		/// compare with the firmware version constants.
		/// </summary>
		public  eError iRead_FPGA_Version(out ushort uVersion)
		{
			eError			iErr = eError.ERR_NONE;

			uVersion = 0;
			if(clsLibMain.s_clsSim.m_iSimulate == 0)
			{
				// the following wil fail for Boost version, but
				// would not cause a problem i.e. version will default to fail value
				if((iErr = iSend_cmd(c_strScriptRecall, c_uAddrFGPAVersion)) == eError.ERR_NONE)
				{
					string[]	straParsedResp;
			
					Parse_firmware_response(m_strResponse, out straParsedResp);

					if(straParsedResp.Length > 0)
					{
						int	iIdx;

						if((iIdx = straParsedResp[0].IndexOf("0x", 0)) == 0)
						{
							string strVersion = straParsedResp[0].Substring(iIdx + 2);

							strVersion = strVersion.Trim();

							uVersion = clsMConvert.uConvert_to_ushort_hex(strVersion);
						}
					}
				}
			}
			else
			{
				uVersion = clsLibMain.s_clsSim.m_uFWVersion;
				System.Threading.Thread.Sleep(15);
			}
			m_uFWVersion = uVersion;
			return (iErr);
		}

		/// <summary>
		/// Since some MTOs require turning IAM on/off to activate feature(s)
		/// Added bool to determin if we want to activate identity
		/// </summary>
		/// <param name="iErr"></param>
		/// <returns></returns>
		public eError iSend_IAM(bool bReset, out ushort uVersion)
		{
			// Tells the instrument which model is driving it. Firmware at or above
			// c_uiFWVerConnectModel first gets an optional reset to the none-model code 1000, then
			// the model code, 1001 to 1004; success sets ControllingMTO and reads the FirstTime
			// flag. Older firmware gets the codes 2, 3 or 0 for the 210, 250 and 300/330. uVersion
			// only returns m_uFWVersion, so iRead_FPGA_Version must already have run.
			eError			iErr = eError.ERR_NONE;

			if(clsLibMain.s_clsSim.m_iSimulate == 0)
			{
				uVersion = m_uFWVersion;
				if(m_uFWVersion >= c_uiFWVerConnectModel)
				{
					if(bReset)
					{
						/* set IAM flag */
						if((iErr = iSend_cmd(c_strScriptIam, c_uScriptIamMTONoneModel)) == eError.ERR_NONE)
						{						
							//Don't let library think it is controlling MTO because as soon as UCB is unplugged, library will change states.
							m_bControllingMTO = false;
						}
					}

					//No response is returned in telnet
					if( iErr == eError.ERR_NONE )
					{
						switch (m_eMTOModel)
						{
							case eMTOModel.MODEL_MTO_210:
								iErr = iSend_cmd(c_strScriptIam, c_uScriptIamMTO210Model);
								break;
							case eMTOModel.MODEL_MTO_250:
								iErr = iSend_cmd(c_strScriptIam, c_uScriptIamMTO250Model);
								break;
							case eMTOModel.MODEL_MTO_300:
								iErr = iSend_cmd(c_strScriptIam, c_uScriptIamMTO300Model);
								break;
							case eMTOModel.MODEL_MTO_330:
							{
								iErr = iSend_cmd(c_strScriptIam, c_uScriptIamMTO330Model);

								break;
							}
							default:
							{
								// An unset model returns ERR_UNKNOWN_MTO_MODEL even after the
								// reset code has been sent.
								iErr = eError.ERR_UNKNOWN_MTO_MODEL;
								break;
							}
						}

						// No response is returned in telnet 
						if(iErr == eError.ERR_NONE)
						{
							m_bControllingMTO = true;
							int		iResp1;
							// "FirstTime" followed later by "TRUE" sets the flag; a reply with no
							// "FirstTime" at all also counts as a first time.
							if((iResp1 = m_strResponse.IndexOf("FirstTime")) > 0)
							{
								if(m_strResponse.IndexOf("TRUE", iResp1) > 0)
								{
									m_bFirstTimeForPCControl = true;
								}
								else
								{
									m_bFirstTimeForPCControl = false;
								}
							}
							else
							{
								m_bFirstTimeForPCControl = true;
							}
						}
					}
				}
				else if(m_eMTOModel == eMTOModel.MODEL_MTO_210)
				{
					/*
					 * 210!	
					 * if firmware supports script, changing the number has no effect.
					 */
					iErr = iSend_cmd(c_strScriptIam, 2);
				}
				else if(m_eMTOModel == eMTOModel.MODEL_MTO_250)
				{
					/*
					 * any other (i.e. 250!)
					 */
					iErr = iSend_cmd(c_strScriptIam, 3);
				}
				else if((m_eMTOModel == eMTOModel.MODEL_MTO_300) || (m_eMTOModel == eMTOModel.MODEL_MTO_330))
				{
					/*
					 * any other (i.e. 300!)
					 */
					iErr = iSend_cmd(c_strScriptIam, 0);
				}
				else
				{
					iErr = eError.ERR_UNKNOWN_MTO_MODEL;
				}
			}
			else
			{
				System.Threading.Thread.Sleep(15);
				// Simulation takes the version from the simulator and stores it like
				// iRead_FPGA_Version does.
				uVersion = clsLibMain.s_clsSim.m_uFWVersion;
				m_uFWVersion = uVersion;
			}
			return (iErr);
		}


		/// <summary>
		/// Sometimes the library thinks it is controlling; typically occurs after
		/// MTO got unplugged while test panel was open.  As soon as the UCB loses
		/// connection, the library thinks it is controlling MTO (Config screen).  Synchronize
		/// back to MTO by setting IAM back to local.
		/// </summary>
		/// <param name="iErr"></param>
		/// <returns></returns>
		public eError iReset_IAM()
		{
			// Sends the none-model Iam code 1000, handing control back to the local panel;
			// ControllingMTO is cleared only when that command succeeds.
			eError			iErr = eError.ERR_NONE;

			if(clsLibMain.s_clsSim.m_iSimulate == 0)
			{
				//Don't let library think it is controlling MTO because as soon as UCB is unplugged, library will change states.
				/* set IAM flag */
				if((iErr = iSend_cmd(c_strScriptIam, c_uScriptIamMTONoneModel)) == eError.ERR_NONE)
				{
					m_bControllingMTO = false;
				}
			}
			else
			{
				System.Threading.Thread.Sleep(15);
			}
			return (iErr);
		}

		/// <summary>
		/// Sends ReadIV with relay words, gains and calibration values in decimal, such as
		/// "ReadIV%3D5,6,64,0,8500000,5500000", directly on a fresh socket, then polls
		/// client_resp.shtml up to 20 times, 100 ms apart, until any of the three counts is
		/// nonzero. The first send skips the retries of iEnet_transmit_receive; the polls go
		/// through it.
		/// </summary>
		public eError iRead_current_voltage(ushort uVoltGain, 
			short iVoltGainBefore, 
			uint uiVRlyPos, 
			uint uiVRlyNeg, 
			uint uiCalibZero, 
			uint uiCalibFullScale, 
			out uint uiI, 
			out uint uiPosV, 
			out uint uiNegV)
		{
			eError			iErr = eError.ERR_NONE;
			byte[]			ubaSendBytes;
			int				iIdx;
			int				iCursor;
			int				iTries = 0;
			
			uiI = 0;
			uiPosV = 0;
			uiNegV = 0;

			m_strResponse = "";

			if(clsLibMain.s_clsSim.m_iSimulate == 0)
			{
				m_strSent = "GET /test.shtml?script=" + c_strReadIV + "%3D" 
					+ uiVRlyPos.ToString()
					+ "," + uiVRlyNeg.ToString()
					+ "," + uVoltGain.ToString()
					+ "," + iVoltGainBefore.ToString()
					+ "," + uiCalibZero.ToString()
					+ "," + uiCalibFullScale
					+ c_strTestScript2; 
				vRaise_sts_event("iRead_current_voltage: sent msg: " +m_strSent);
				ubaSendBytes = Encoding.UTF8.GetBytes(m_strSent);


				try
				{
					m_bConnected = bConnect();
					if(m_bConnected)
					{
						m_sSock.Send(ubaSendBytes);


						// keep on retirving reply until AutoCalib completes
						iTries = 0;
						// If every poll returns zeros or no text, the method still returns
						// ERR_NONE with all three counts at 0.
						while((uiI == 0) && (uiNegV == 0) && (uiPosV == 0) && (iTries < 20))
						{
							System.Threading.Thread.Sleep(100);

							iSend_cmd(c_strScriptGetResp, 0);

							vRaise_sts_event("iRead_current_voltage: response: \n" + m_strResponse);
							// The reply is read as "*I=<i>,VP=<p>,VN=<n><":
							// "*I=1234,VP=5678,VN=910<br>" gives 1234, 5678 and 910. VP and VN are
							// only looked for when "*I=" is present.
							if((iIdx = m_strResponse.IndexOf("*I=")) >= 0)
							{
								iIdx += 3;
								if((iCursor = m_strResponse.IndexOf(",", iIdx)) > 0)
								{
									string strTemp = m_strResponse.Substring(iIdx, iCursor - iIdx);
									uiI = clsMConvert.uiConvert_to_uint(strTemp);
								}
								if((iIdx = m_strResponse.IndexOf("VP=")) >= 0)
								{
									iIdx += 3;
									if((iCursor = m_strResponse.IndexOf(",", iIdx)) > 0)
									{
										string strTemp = m_strResponse.Substring(iIdx, iCursor - iIdx);
										uiPosV = clsMConvert.uiConvert_to_uint(strTemp);
									}
								}
								if((iIdx = m_strResponse.IndexOf("VN=")) >= 0)
								{
									iIdx += 3;
									if((iCursor = m_strResponse.IndexOf("<", iIdx)) > 0)
									{
										string strTemp = m_strResponse.Substring(iIdx, iCursor - iIdx);
										uiNegV = clsMConvert.uiConvert_to_uint(strTemp);
									}
								}
							}
							iTries++;
						}
					}
					else
					{
						iErr = eError.ERR_ETHERNET_NO_LINK;
					}
				}
				catch (SocketException eSock)
				{
					iErr = iHandle_socket_exception(eSock, null);
				}
				catch (Exception e)
				{
					iErr = iHandle_socket_exception(null, e);
				}
			}
			else
			{
				System.Threading.Thread.Sleep(15);
				uiPosV = clsLibMain.s_clsSim.uiGet_volt_counts();
				uiNegV = clsLibMain.s_clsSim.uiGet_volt_counts();
				uiI = clsLibMain.s_clsSim.uiGet_current_counts();
			}
			return (iErr);
		}
		
		/// <summary>
		/// TCP transmit and receive
		/// </summary>
		/// <param name="strMsg"> </param>
		/// <param name="bGetResp"> </param>
		/// <returns></returns>
		private eError iEnet_transmit_receive(string strMsg, bool bGetResp, bool bValidateResp)
		{
			// Runs one exchange under the static mutex: reconnect, send the whole message, read
			// the reply, then test the INP cache's ESD bit. Failures are retried up to
			// m_iIPTransmitFirstTimeRetries times (10 by default) on the very first call and 3
			// times afterwards, with 20 ms plus a DoEvents event and then 50 ms between tries, or
			// m_iIPTransmitFirstTimeDelay on the first call. ESD ends the retries at once.
			Byte []		ubaSendBytes;
			clsMWA.eMWAInterlockSts
						eSts;
			eError		iRet = eError.ERR_NONE;
			Int16		i16Retry = 0;
			short		iTries;

			try
			{
				mutEnet.WaitOne();
				m_strSent = strMsg;
				
				ubaSendBytes = System.Text.Encoding.UTF8.GetBytes(strMsg);
				if(m_bFirstTransmit)
				{
					iTries = (short) m_iIPTransmitFirstTimeRetries;
				}
				else
				{
					iTries = 3;
				}

				for(i16Retry = 0; i16Retry < iTries; i16Retry++)
				{
					try
					{
						if( m_bFirstTransmit )
						{
							vRaise_connection_event("");
						}
						m_strResponse = "";
						m_bConnected = bConnect();
						if(m_bConnected)
						{
							if( (m_sSock.Send(ubaSendBytes) == ubaSendBytes.Length) && m_sSock.Connected)
							{
								// The read result only decides whether the failure lines below are
								// logged, and only when bGetResp is set; whether the attempt
								// succeeds depends on the send and the ESD test.
								bool bRet = bGet_response(bValidateResp);

								if( bGetResp && ( ! bRet ) )
								{
									vRaise_sts_event("    Validate responsed failed");
									vRaise_sts_event("      Sent message: " + strMsg);
									vRaise_sts_event("      Response: " + m_strResponse);
								}
								// m_uStsInp was just refreshed from this reply by bGet_response,
								// so an ESD bit here belongs to this exchange, unless the reply
								// had no INP field and the previous value is being tested.
								if((m_uStsInp & c_uESDMask) != 0)
								{
									iRet = eError.ERR_HW_RCVD_ABORT_ESD;

									if(m_clsMWA != null)
									{
										// With an interlock helper, a nonzero interlock state
										// refines the abort: OUT gives ERR_HW_ABORT_INTERLOCK and
										// any other nonzero state gives ERR_SERIAL_PORT.
										if((eSts = m_clsMWA.eGet_interlock_status()) != 0)
										{
											if(eSts == clsMWA.eMWAInterlockSts.OUT)
											{
												iRet = eError.ERR_HW_ABORT_INTERLOCK;
											}
											else
											{
												iRet = eError.ERR_SERIAL_PORT;
											}
										}
									}
									break;
								}
								else
								{
									iRet = eError.ERR_NONE;
								}
							}
							else
							{
								vRaise_sts_event("    bEnet_transmit_receive: not all bytes were sent.");
								iRet = eError.ERR_ETHERNET_CMD_FAIL;
							}
						}
						else
						{
							iRet = eError.ERR_ETHERNET_NO_LINK;
						}
						if(iRet == eError.ERR_NONE)
						{
							break;
						}
						else 
						{
							vRaise_sts_event("    bEnet_transmit_receive: retry: err = " + iRet.ToString());

							System.Threading.Thread.Sleep(20);

							vRaise_IO_doevent();
						}
					}
					catch (SocketException eSock)
					{
						iRet = iHandle_socket_exception(eSock, null);
						vRaise_sts_event("    SocketException error:");
						vRaise_sts_event("      Msg sent: " + strMsg );
						vRaise_sts_event("      " + m_strErr);
					}
					catch (Exception e)
					{
						iRet = iHandle_socket_exception(null, e);
						vRaise_sts_event("    Exception: ");
						vRaise_sts_event("      Msg sent: " + strMsg);
						vRaise_sts_event("      " + m_strErr);
					}

					// Successful attempts leave the loop at the break above and skip this pause.
					if(m_bFirstTransmit)
					{
						System.Threading.Thread.Sleep(m_iIPTransmitFirstTimeDelay);
					}
					else
					{
						System.Threading.Thread.Sleep(50);
					}
				}
			}
			catch (Exception e)
			{
				iRet = iHandle_socket_exception(null, e);
				vRaise_sts_event("    Exception: ");
				vRaise_sts_event("      Msg sent: " + strMsg);
				vRaise_sts_event("      " + m_strErr);
			}
			mutEnet.ReleaseMutex();

			// A pending top-panel status request is served after the mutex is released; clearing
			// the flag first stops the nested exchange from requesting again, and the caller's
			// reply text is put back afterwards.
			if( m_b250RequestStatus )
			{
				string strTemp = m_strResponse;
				m_b250RequestStatus = false;
				eSend_250_request_sts();
				m_strResponse = strTemp;
			}

			// An extra pause after every exchange, skipped while m_iTransmitDelay is 0.
			if( m_iTransmitDelay > 0 )
			{
				System.Threading.Thread.Sleep( m_iTransmitDelay );
			}

			// From the second call on, retries and pauses use the shorter values.
			m_bFirstTransmit = false;


			return (iRet);
		}

		/// <summary>
		/// do events for non gui mode:
		/// slow down transmission to MTO.  If this is also used for gui mode, then
		/// but might need to do a process DoEvents(); instead of Thread.Sleep
		/// </summary>
		private void vRaise_IO_doevent()
		{
			// Raised with a null sender, so handlers cannot tell which instance is retrying.
			if (OnDorroNixDoEvents != null)
			{
				DorroNixDoEventsEventArgs args = new DorroNixDoEventsEventArgs();

				OnDorroNixDoEvents(null, args);
			}
		}

#region 250

		/// <summary>
		/// Test lamp state of the top panel
		/// </summary>
		public bool TestLampState
		{
			// These lamp fields are sent only by the eSend_250_ methods; setting them here changes
			// nothing on the panel until one of those runs.
			get { return m_b250TestLampOn; }
			set { m_b250TestLampOn = value; }
		}
		public bool DemagLampState
		{
			get { return m_b250DemagLampOn; }
			set { m_b250DemagLampOn = value; }
		}
		public bool BeaconState
		{
			get { return m_b250BeaconOn; }
			set { m_b250BeaconOn = value; }
		}
		public ushort RemoteLampSts
		{
			get { return m_u250RemoteLampSts; }
			set { m_u250RemoteLampSts = value; }
		}
		public ushort BB4MLampSts
		{
			get { return m_u250BB4MLampSts; }
			set { m_u250BB4MLampSts = value; }
		}

		/// <summary>
		/// Raw remote status digit from the last panel poll, 0 until one is parsed; setting it here
		/// does not change the pressed or present flags.
		/// </summary>
		public ushort RemoteSwitchSts
		{
			get { return m_u250RemoteSwitchSts; }
			set { m_u250RemoteSwitchSts = value; }
		}

		/// <summary>
		/// 
		/// </summary>
		public bool Skip250Commands
		{
			// When true the eSend_250_ methods send nothing and return ERR_NONE;
			// eSend_250_all_lamps still updates the cached lamp fields.
			get { return m_b250SkipCommands; }
			set { m_b250SkipCommands = value; }
		}

		/// <summary>
		/// 
		/// </summary>
		public bool Ignore2xxRemoteSwitch
		{
			// When true, panel polls leave the remote switch state untouched.
			get { return m_b2xxIgnoreRemoteSwitch; }
			set { m_b2xxIgnoreRemoteSwitch = value; }
		}

		/// <summary>
		/// Parses the top panel status response
		/// </summary>
		/// <param name="strResp"></param>
		/// <returns></returns>
		private bool bParse_250_top_panel_sts(string strResp)
		{
			// Reads one character after each label in the panel reply: "0" turns a lamp off and
			// any other character turns it on, while the remote and BB4M lamp states accept "0" to
			// "3" and keep their old value for anything else. The interlock is false only on "0".
			// It always returns true.
			int		iIdx;
			string	strValue;
			bool	bHadRemote;
			bool	bRet = true;

			if((iIdx = m_strResponse.IndexOf(c_strTestLight)) >= 0)
			{
				try
				{
					strValue = strResp.Substring(iIdx + c_strTestLight.Length, 1);
					if(strValue == "0")
					{
						m_b250TestLampOn = false;
					}
					else
					{
						m_b250TestLampOn = true;
					}
				}
				catch
				{
					m_b250TestLampOn = false;
				}
			}
			if((iIdx = strResp.IndexOf(c_strDemagLight)) >= 0)
			{
				try
				{
					strValue = strResp.Substring(iIdx + c_strDemagLight.Length, 1);
					if(strValue == "0")
					{
						m_b250DemagLampOn = false;
					}
					else
					{
						m_b250DemagLampOn = true;
					}
				}
				catch
				{
					m_b250DemagLampOn = false;
				}
			}
			if((iIdx = strResp.IndexOf(c_strBeacon)) >= 0)
			{
				try
				{
					strValue = strResp.Substring(iIdx + c_strBeacon.Length, 1);
					if(strValue == "0")
					{
						m_b250BeaconOn = false;
					}
					else
					{
						m_b250BeaconOn = true;
					}
				}
				catch
				{
					m_b250BeaconOn = false;
				}
			}
			if((iIdx = strResp.IndexOf(c_strRemoteLight)) >= 0)
			{
				try
				{
					strValue = strResp.Substring(iIdx + c_strRemoteLight.Length, 1);
					switch(strValue)
					{
						case "0":
							m_u250RemoteLampSts = 0;
							break;
						case "1":
							m_u250RemoteLampSts = 1;
							break;
						case "2":
							m_u250RemoteLampSts = 2;
							break;
						case "3":
							m_u250RemoteLampSts = 3;
							break;
					}
				}
				catch
				{
					m_u250RemoteLampSts = 0;
				}
			}
			if((iIdx = strResp.IndexOf(c_strBB4MLight)) >= 0)
			{
				try
				{
					strValue = strResp.Substring(iIdx + c_strBB4MLight.Length, 1);
					switch(strValue)
					{
						case "0":
							m_u250BB4MLampSts = 0;
							break;
						case "1":
							m_u250BB4MLampSts = 1;
							break;
						case "2":
							m_u250BB4MLampSts = 2;
							break;
						case "3":
							m_u250BB4MLampSts = 3;
							break;
					}
				}
				catch
				{
					m_u250BB4MLampSts = 0;
				}
			}
			if((iIdx = strResp.IndexOf(c_strInterlock)) >= 0)
			{
				try
				{
					strValue = strResp.Substring(iIdx + c_strInterlock.Length, 1);
					if(strValue == "0")
					{
						m_b250InterLock = false;
						vRaise_sts_event("bParse_250_top_panel_sts(): m_b250InterLock = " + m_b250InterLock.ToString());
						vRaise_sts_event("bParse_250_top_panel_sts(): m_strResponse = " + m_strResponse);
					}
					else
					{
						m_b250InterLock = true;
					}
				}
				catch
				{
					m_b250InterLock = true;
				}
			}
			// A remote status of 2 means pressed, 1 present but released, and anything else no
			// remote. A label at the very end of the text makes Substring throw, and the catch
			// resets all three values.
			if( ! m_b2xxIgnoreRemoteSwitch )
			{
				if((iIdx = strResp.IndexOf(c_strRemoteStatus)) >= 0)
				{
					try
					{
						strValue = strResp.Substring(iIdx + c_strRemoteStatus.Length, 1);
						m_u250RemoteSwitchSts = clsMConvert.uConvert_to_ushort(strValue);
						// The previous state is kept so that a remote appearing in this poll can
						// be refused while AllowRemote is false, while a remote already known
						// stays accepted.
						bHadRemote = m_b250HaveRemote;
						if(m_u250RemoteSwitchSts == 2)
						{
							m_b250RemotePressed = true;
							m_b250HaveRemote = true;
						}
						else if(m_u250RemoteSwitchSts == 1)
						{
							m_b250RemotePressed = false;
							m_b250HaveRemote = true;
						}
						else
						{
							m_b250RemotePressed = false;
							m_b250HaveRemote = false;
						}
						// a newly found remote is ignored when remotes are not allowed
						if( ! m_bAllowRemote && ! bHadRemote && m_b250HaveRemote )
						{
							m_b250HaveRemote = false;
							m_b250RemotePressed = false;
						}
					}
					catch
					{
						m_u250RemoteSwitchSts = 0;
						m_b250RemotePressed = false;
						m_b250HaveRemote = false;
					}
				}
			}
			vRaise_sts_event("bParse_250_top_panel_sts(): m_b250HaveRemote = " + m_b250HaveRemote.ToString()
				+ ", m_b250RemotePressed = " + m_b250RemotePressed.ToString());
			return (bRet);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public eError eSend_250_request_sts()
		{
			// Points the exchange at the top-panel address, fetches MTO250PC_resp.shtml and parses
			// lamp, interlock and remote states, then points back at TCPAddrENet. Skip250Commands
			// turns it into a no-op. In simulation the remote state is copied from the simulator,
			// and a simulated press is consumed by one read.
			eError			iRet = eError.ERR_NONE;

			vRaise_sts_event("eSend_250_request_sts()");
			if(clsLibMain.s_clsSim.m_iSimulate == 0)
			{
				if( ! m_b250SkipCommands )
				{
					m_strTCPAddr = strGet_top_panel_TCP_addr();

					iRet = iEnet_transmit_receive("GET /MTO250PC_resp.shtml" + c_strTestScript2, true, false);

					if( (iRet == eError.ERR_NONE) && bParse_250_top_panel_sts(m_strResponse))
					{
						vRaise_sts_event("        m_b250RemotePressed = " + m_b250RemotePressed.ToString());
					}
					m_strTCPAddr = TCPAddrENet;
				}
			}
			else
			{
				// With no remote known and remotes not allowed, the simulator's remote is removed
				// before it is copied.
				if(  ! m_b250HaveRemote  &&  ! m_bAllowRemote)
				{
					clsLibMain.s_clsSim.m_bSimHaveRemote = 
					clsLibMain.s_clsSim.m_bSimRemotePressed = false;
				}
				m_b250HaveRemote = clsLibMain.s_clsSim.m_bSimHaveRemote;
				if( m_b250HaveRemote )
				{
					m_b250RemotePressed = clsLibMain.s_clsSim.m_bSimRemotePressed;

					clsLibMain.s_clsSim.m_bSimRemotePressed = false;
				}
			}
			return (iRet);
		}

		/// <summary>
		/// Sends the current lamp fields to the top panel in one request; the address switch also
		/// happens in simulation, where nothing is sent.
		/// </summary>
		public eError eSend_250_sts_cmd()
		{
			eError			iRet = eError.ERR_NONE;

			vRaise_sts_event("eSend_250_sts_cmd()");
			if( ! m_b250SkipCommands )
			{
				m_strTCPAddr = strGet_top_panel_TCP_addr();

				// Transmitted message
				string			strMsg = strFmt_250_lamp_sts_cmd();
				vRaise_sts_event("        strMsg = " + strMsg);

				if(clsLibMain.s_clsSim.m_iSimulate == 0)
				{
					iRet = iEnet_transmit_receive(strMsg, true, false);
				}
				else
				{
					iRet = eError.ERR_NONE;
				}
				m_strTCPAddr = TCPAddrENet;
			}
			return (iRet);
		}

		/// <summary>
		/// Sends the same lamp request as eSend_250_sts_cmd, but to whatever address TCPAddr holds
		/// at the time.
		/// </summary>
		public eError eSend_250_pc_ctrl()
		{
			eError			iRet = eError.ERR_NONE;

			vRaise_sts_event("eSend_250_pc_ctrl(): ");
			if( ! m_b250SkipCommands )
			{
				// Transmitted message
				string	strMsg = strFmt_250_lamp_sts_cmd();
				vRaise_sts_event("        strMsg = " + strMsg);
				iRet = iEnet_transmit_receive(strMsg, true, false);
			}
			return (iRet);
		}

		/// <summary>
		/// Stores the remote lamp state and resends every lamp field, so the other lamps are sent
		/// again with their cached states.
		/// </summary>
		public eError eSend_250_remotelamp(ushort uState)
		{
			string		strMsg;
			eError
						iRet = eError.ERR_NONE;

			vRaise_sts_event("eSend_250_remotelamp(): uRate = " + uState.ToString());
			if( ! m_b250SkipCommands )
			{
				m_strTCPAddr = strGet_top_panel_TCP_addr();
				m_u250RemoteLampSts = uState;
				strMsg = strFmt_250_lamp_sts_cmd();
				vRaise_sts_event("        strMsg = " + strMsg);
				if(clsLibMain.s_clsSim.m_iSimulate == 0)
				{
					iRet = iEnet_transmit_receive(strMsg, true, false);
				}
				else
				{
					iRet = eError.ERR_NONE;
				}
				m_strTCPAddr = TCPAddrENet;
			}
			return (iRet);
		}

		/// <summary>
		/// Same as eSend_250_remotelamp, for the BB4M lamp.
		/// </summary>
		public eError eSend_250_BB4Mlamp(ushort uState)
		{
			eError			iRet = eError.ERR_NONE;
			string			strMsg;

			vRaise_sts_event("eSend_250_BB4Mlamp(): uRate = " + uState.ToString());
			if( ! m_b250SkipCommands )
			{
				m_strTCPAddr = strGet_top_panel_TCP_addr();
				m_u250BB4MLampSts = uState;
				strMsg = this.strFmt_250_lamp_sts_cmd();
				vRaise_sts_event("        strMsg = " + strMsg);
				if(clsLibMain.s_clsSim.m_iSimulate == 0)
				{
					iRet = iEnet_transmit_receive(strMsg, true, false);
				}
				else
				{
					iRet = eError.ERR_NONE;
				}
				m_strTCPAddr = TCPAddrENet;
			}
			return (iRet);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="bOn"></param>
		/// <returns></returns>
		public eError eSend_250_testlamp(bool bOn)
		{
			// The test lamp and the beacon are always switched together here.
			eError			iRet = eError.ERR_NONE;
			string			strMsg;

			vRaise_sts_event("eSend_250_testlamp(): bOn = " + bOn.ToString());
			if( ! m_b250SkipCommands )
			{
				m_strTCPAddr = strGet_top_panel_TCP_addr();
				m_b250TestLampOn = bOn;
				m_b250BeaconOn = bOn;
				strMsg = strFmt_250_lamp_sts_cmd();
				if(clsLibMain.s_clsSim.m_iSimulate == 0)
				{
					iRet = iEnet_transmit_receive(strMsg, true, false);
				}
				else
				{
					iRet = eError.ERR_NONE;
				}
				m_strTCPAddr = TCPAddrENet;
			}
			return (iRet);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="bOn"></param>
		/// <returns></returns>
		public eError eSend_250_demaglamp(bool bOn)
		{
			eError			iRet = eError.ERR_NONE;
			string			strMsg;

			if( ! m_b250SkipCommands )
			{
				m_strTCPAddr = strGet_top_panel_TCP_addr();
				m_b250DemagLampOn = bOn;
				// The demag lamp switches the beacon with it and always turns the test lamp off.
				m_b250TestLampOn = false;
				m_b250BeaconOn = bOn;
				strMsg = strFmt_250_lamp_sts_cmd();
				if(clsLibMain.s_clsSim.m_iSimulate == 0)
				{
					iRet = iEnet_transmit_receive(strMsg, true, false);
				}
				else
				{
					iRet = eError.ERR_NONE;
				}
				m_strTCPAddr = TCPAddrENet;
			}
			return (iRet);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="bOn"></param>
		/// <returns></returns>
		public eError eSend_250_all_lamps(bool bOn)
		{
			// Sets every lamp field at once, the two status lamps to 1 or 0, then sends them
			// through eSend_250_sts_cmd, which honours Skip250Commands.
			eError			iRet = eError.ERR_NONE;

			m_b250BeaconOn = bOn;
			m_b250DemagLampOn = bOn;
			m_b250TestLampOn = bOn;
			if(bOn)
			{
				m_u250RemoteLampSts = 1;
				m_u250BB4MLampSts = 1;
			}
			else
			{
				m_u250RemoteLampSts = 0;
				m_u250BB4MLampSts = 0;
			}
			iRet = eSend_250_sts_cmd();
			return (iRet);
		}



		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		private string strFmt_250_lamp_sts_cmd()
		{
			// Turns the lamp fields into one request: test on, demag off, beacon on, BB4M 2 and
			// remote 0 give "GET
			// /MTO250PC.shtml?testlighctrl=1&demaglighctrl=0&beaconlighctrl=1&bb4mlighctrl=2&remotelighctrl=0
			// %0D%0A HTTP/1.1".
			string						strMsg;
			string						strTestLamp;
			string						strDemagLamp;
			string						strBeacon;

				if( m_b250TestLampOn)
				{
					strTestLamp = "1";
				}
				else
				{
					strTestLamp = "0";
				}
				if( m_b250DemagLampOn)
				{
					strDemagLamp = "1";
				}
				else
				{
					strDemagLamp = "0";
				}
				if( m_b250BeaconOn)
				{
					strBeacon = "1";
				}
				else
				{
					strBeacon = "0";
				}


				//GET /MTO250PC.shtml?testlighctrl=1&demaglighctrl=1&beaconlighctrl=1 HTTP/1.1
				strMsg = "GET /MTO250PC.shtml?testlighctrl="
					+ strTestLamp 
					+ "&demaglighctrl="
					+ strDemagLamp 
					+ "&beaconlighctrl="
					+ strBeacon    
					+ "&bb4mlighctrl="
					+ m_u250BB4MLampSts.ToString()
					+ "&remotelighctrl="
					+ m_u250RemoteLampSts.ToString()
					+ " " + c_strTestScript2; 

			vRaise_sts_event("strFmt_250_lamp_sts_cmd(): " + strMsg);
			return (strMsg);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		private string strGet_top_panel_TCP_addr()
		{
			string	strValue;
			// The 210 uses one panel address, and every other model, including none, uses the
			// other.
			if( m_eMTOModel == eMTOModel.MODEL_MTO_210 )
			{
				strValue = "169.254.1.21";
			}
			else
			{
				strValue = "169.254.1.22";
			}
			return (strValue);
		}

		/// <summary>
		/// Sends an upload query to the current address and maps a reply containing "not ready" to
		/// ERR_INSTRUMENT_BUSY; otherwise the transmit status is returned.
		/// </summary>
		public eError eCheck_for_busy()
		{
			eError			iRet = eError.ERR_NONE;
			string			strMsg;

			strMsg = "GET /?upload=pc%0D%0A HTTP/1.1";

			iRet = iEnet_transmit_receive(strMsg, true, false);
			if(m_strResponse.IndexOf("not ready") >= 0)
			{
				iRet = eError.ERR_INSTRUMENT_BUSY;
			}

			return (iRet);
		}
#endregion 250
		/// <summary>
		/// 
		/// </summary>
		/// <param name="exSocket"></param>
		/// <param name="ex"></param>
		/// <returns></returns>
		private eError iHandle_socket_exception(SocketException exSocket, Exception ex)
		{
			// Records source and message in m_strErr and returns ERR_ETHERNET_NO_LINK, except for
			// an interrupted or cancelled blocking call (Winsock code 10004, or a message naming
			// WSACancelBlockingCall), which returns ERR_NONE so that callers treat it as success.
			eError		iRet = eError.ERR_ETHERNET_NO_LINK;

			if(exSocket != null)
			{
				m_strErr = "Source : " + exSocket.Source + "Message : " + exSocket.Message;
				if(exSocket.ErrorCode == 10004)
				{
					iRet = eError.ERR_NONE;
				}
			}
			else if(ex != null)
			{
				m_strErr = "Source : " + ex.Source + "Message : " + ex.Message;
				if(ex.Message.IndexOf("WSACancelBlockingCall") >= 0)
				{
					iRet = eError.ERR_NONE;
				}
			}
			return (iRet);
		}

		/// <summary>
		/// This gets the error part of the error=11,,,, response.
		/// </summary>
		/// <returns></returns>
		private eError iGet_cmd_fail_error()
		{
			// Reads the number between the '=' after "error" and the next "<br>" as the error
			// code, so "Failed: error=11<br>" gives (eError)11. If "error" sits at the very start
			// of the reply, or no "<br>" follows, ERR_ETHERNET_CMD_FAIL is returned.
			eError			iErr = eError.ERR_ETHERNET_CMD_FAIL;
			int				iIdx;

			// is response valid?
			// Response got jumbled: CMDERROR:)!  "Failed: error=11 
			if((iIdx = m_strResponse.IndexOf("error")) > 0)
			{
				// Find equal sign
				if((iIdx = m_strResponse.IndexOf('=', iIdx)) >= 0)
				{
					int				iRespEnd;

					// the value is terminated by the <br> delim.(start of html after the error message).
					if((iRespEnd = m_strResponse.IndexOf("<br>", iIdx)) > 0)
					{
						iIdx++;

						string	strValue;
						int		iErrValue;

						strValue = m_strResponse.Substring(iIdx, iRespEnd - iIdx);

						iErrValue = clsMConvert.iConvert_to_int(strValue);

						iErr = (eError) iErrValue;
					}
				}
			}

			return (iErr);
		}


		/// <summary>
		/// bIs_remote_switch_pressed - This will return true if a remote switch was found when the
		/// last response was received.  It checks whether the bit in the sts register is
		/// zeroed indicating the switch is pressed.  It clears the bit after the
		/// check.
		/// </summary>
		/// <returns></returns>
		public bool bIs_remote_switch_pressed()
		{
			// For the 250 the answer is the flag from the last panel poll; for other models a zero
			// remote-switch bit in the INP cache counts as pressed; in simulation both simulator
			// flags must be set.
			bool		bRet = false;

			if( m_eMTOModel == eMTOModel.MODEL_MTO_250 )
			{
				if( m_b250RemotePressed )
				{
					bRet = true;
				}
			}
			else if(clsLibMain.s_clsSim.m_iSimulate == 0)
			{
				if( (m_uStsInp & c_uRemSw ) == 0 )
				{
					UInt16		uMask;
			
					uMask = c_uRemSw;
					m_uStsInp &= ((UInt16) (~uMask));
					bRet = true;
				}
			}
			else
			{
				if(clsLibMain.s_clsSim.m_bSimHaveRemote && clsLibMain.s_clsSim.m_bSimRemotePressed )
				{
					bRet = true;
				}

			}
			return (bRet);
		}

		/// <summary>
		/// Sends three flags, reset hard, reset soft and check, as text like "1,0,1"; only the
		/// transmit status is returned.
		/// </summary>
		public eError iReset_check_break_before_make(bool bResetHard, bool bResetSoft, bool bCheck)
		{
			eError			iErr = eError.ERR_NONE;
			string			strData;
			string			strMsg;
		
			// clear any response
			m_strResponse = "";

			if(clsLibMain.s_clsSim.m_iSimulate == 0)
			{
				if(bResetHard)
				{
					strData = "1";
				}
				else
				{
					strData = "0";
			
				}
				if(bResetSoft)
				{
					strData += ",1";
				}
				else
				{
					strData += ",0";
				}
				if(bCheck)
				{
					strData += ",1";
				}
				else
				{
					strData += ",0";
				}
				strMsg = c_strTestScript1 + c_strBrkB4MkResetCheck + "%3D" + strData + c_strTestScript2; 

				try
				{                
					iErr = iEnet_transmit_receive(strMsg, true, true);
					vRaise_sts_event("iReset_check_break_before_make: " + strMsg);
				}
				catch (SocketException eSock)
				{
					iErr = iHandle_socket_exception(eSock, null);
				}
				catch (Exception e)
				{
					iErr = iHandle_socket_exception(null, e);
				}
			}
			else
			{
				System.Threading.Thread.Sleep(15);
			}
			return (iErr);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="uIMS1"></param>
		/// <param name="uIMS2"></param>
		/// <param name="uiBB4MSensitivity"></param>
		/// <returns></returns>
		public eError iInit_hardware(ushort uIMS1, ushort uICtrl, uint uiBB4MSensitivity, ushort uBB4Mbit)
		{
			// Sends the mux, current-control, sensitivity and bit values as "0x0"-prefixed hex:
			// 0x12, 0x4, 0x64 and 1 give "0x012,0x04,0x064,0x01". The reply is split on "<br>",
			// and every piece except the first and last is logged. Simulation only stores uIMS1 as
			// the mux value.
			eError			iErr = eError.ERR_NONE;
			string			strMsg;
			string			strData;
			string[]		astrToken = new string[1];
		
			// clear any response
			m_strResponse = "";

			if(clsLibMain.s_clsSim.m_iSimulate == 0)
			{
				astrToken[0] = "<br>";

				strData = "0x0" 				
					+ uIMS1.ToString("X")
					+ ",0x0"
					+ uICtrl.ToString("X")
					+ ",0x0" 
					+ uiBB4MSensitivity.ToString("X")
					+ ",0x0" 
					+ uBB4Mbit.ToString("X");

				strMsg = c_strTestScript1 + c_strInitHardware + "%3D" + strData + c_strTestScript2; 

				try
				{                
					iErr = iEnet_transmit_receive(strMsg, true, true);
					vRaise_sts_event("iInit_hardware: " + strMsg);
					string [] stra = m_strResponse.Split(astrToken, StringSplitOptions.None);
					if(stra.Length > 1) // ignore first element
					{
						for(int iCount = 1; iCount < (stra.Length - 1); iCount++)
						{
							vRaise_sts_event(stra[iCount]);
						}
					}


				}
				catch (SocketException eSock)
				{
					iErr = iHandle_socket_exception(eSock, null);
				}
				catch (Exception e)
				{
					iErr = iHandle_socket_exception(null, e);
				}
			}
			else
			{
				clsLibMain.s_clsSim.m_uMux = uIMS1;
				m_uStsMux = uIMS1;
				System.Threading.Thread.Sleep(15);
			}
			return (iErr);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="dI"></param>
		/// <returns></returns>
		public eError iDemag_setup(double dI, ushort uICtrl, uint uiIRelays)
		{
			// Sends the current as four-decimal US text, followed by the control and relay words
			// and a fixed last field: 1.5, 0x4 and 0x30 give "1.5000,0x04,0x030,0x01". Simulation
			// stores the range and relays and starts the ramp.
			eError			iErr = eError.ERR_NONE;
			string			strMsg;
			string			strData;
			string[]		astrToken = new string[1];
		
			// clear any response
			m_strResponse = "";

			if(clsLibMain.s_clsSim.m_iSimulate == 0)
			{
				astrToken[0] = "<br>";

				strData = dI.ToString("N4", clsLibMain.s_nfiUS)
					+ ",0x0"
					+ uICtrl.ToString("X")
					+ ",0x0" 
					+ uiIRelays.ToString("X")
					+ ",0x01";

				strMsg = c_strTestScript1 + c_strDemagSetup + "%3D" + strData + c_strTestScript2; 

				try
				{                
					iErr = iEnet_transmit_receive(strMsg, true, true);
					vRaise_sts_event("iDemag_setup: " + strMsg);
					string [] stra = m_strResponse.Split(astrToken, StringSplitOptions.None);
					if(stra.Length > 1) // ignore first element
					{
						for(int iCount = 1; iCount < (stra.Length - 1); iCount++)
						{
							vRaise_sts_event(stra[iCount]);
						}
					}
				}
				catch (SocketException eSock)
				{
					iErr = iHandle_socket_exception(eSock, null);
				}
				catch (Exception e)
				{
					iErr = iHandle_socket_exception(null, e);
				}
			}
			else
			{
				clsLibMain.s_clsSim.m_uCurrentCtrlLevel = uICtrl;
				clsLibMain.s_clsSim.m_uiRelay = uiIRelays;

				clsLibMain.s_clsSim.m_bRampingCurrent = true;
	
				System.Threading.Thread.Sleep(15);
			}
			return (iErr);
		}
		private void vRaise_connection_event(string strIPAddr)
		{
			if (OnDorroNixConn != null)
			{
				// The progress count steps 1, 2, 3, 4 and wraps back to 1; it lives in clsLibMain,
				// so all instances share it.
				clsLibMain.s_iProgressCnt++;

				if( clsLibMain.s_iProgressCnt > 4 )
				{
					clsLibMain.s_iProgressCnt = 1;
				}

				DorroNixConnEventArgs args = 
					new DorroNixConnEventArgs(strIPAddr, clsLibMain.s_iProgressCnt);

				OnDorroNixConn(null, args);
			}
		}
		/// <summary>
		/// uiGet_status switches on these names; SV_NONE, the default value 0, matches no case and
		/// returns 0.
		/// </summary>
		public enum StatusValue 
		{	
			SV_NONE,SV_DAC, SV_VICOR, SV_POWER, SV_IRLY, SV_VRLY,
			SV_MUX, SV_CTRL, SV_CS, SV_INP, SV_ALL,
		}	

		/// <summary>
		/// Enumerators are numbered from 0 in declaration order; nothing in this class reads them.
		/// </summary>
		public enum eRemoteLampStates
		{
			OFF,
			ON_STEADY,
			BLINK_CONSTANT,
			BLINK_INTERMITTENT,
			RESET,
			ERROR_FLASH,
			LAST_STATE
		};

	}
}
