using System;

namespace DorroNix
{
	public class clsSimulate
	{
		private const float c_fCal10mADef = 22.727f;					// nominal voltage in volts across a 1kΩ resistor with a 10mA current
		private const float c_fCal100mADef = 227.27f;					// nominal voltage in volts across a 1kΩ resistor with a .1A current
		private const float c_fCal1ADef = 2.2727f;						// nominal voltage in volts across a 1Ω resistor with a 1A current
		private const float c_fCal10ADef = 22.727f;						// nominal voltage in volts across a 1Ω resistor with a 10A current
		private const float c_fCal2_5VDef = 2.5f;						// nominal voltage in volts across a 1kΩ resistor with a 2.5V reference
		private const float c_fCal25VDef = 25f;							// nominal voltage in volts output by a precision 100kΩ resistor divider
		private const string c_strCalibDateDef = "01/01/01";			// default calibration date in MM/DD/YY
		private const float c_fCal10mADef50A = 113.636f;				// MTO-800 50A nominal voltage in volts across a 10Ω resistor with a 10mA current
		private const float c_fCal100mADef50A = 1.13636f;				// MTO-800 50A nominal voltage in volts across a 100mΩ resistor with a .1A current
		private const float c_fCal1ADef50A = 11.3636f;					// MTO-800 50A nominal voltage in volts across a 10mΩ resistor with a 1A current
		private const float c_fCal10ADef50A = 56.818f;					// MTO-800 50A nominal voltage in volts across a 10mΩ resistor with a 10A current

		public const string c_strIPAddr = "169.254.1.1";
		/// <summary>The maximum reference voltage for current generation.</summary>
		public const float c_fMaxIRef = 2.5f;
		/// <summary>Network response wait delay when transmitting / receiving messages on the fly.</summary>
		public const int c_iNetworkRespDelay = 15;
		/// <summary>The percent difference between tap 'Nominal' and the rest.</summary>
		public const double c_dPctTapDiff = 0.015; // fraction of percent -> 1.5%
													   // simulated volts to the MTO relay - values for a NOMINAL tap

		public const string c_strSimNumLiveData = "Live data";
		public const string c_strSimNumSimulate = "Simulate";
		public const string c_strSimNumHSlowToSettle = "H side slower to settle";
		public const string c_strSimNumXSlowToSettle = "X side slower to settle";
		public const string c_strSimResistanceTooHigh = "Resistance Too High";
		public const string c_strSimZeroCurrent = "Zero Current";
		public const string c_strSimDrawTapGraph = "Draw Tap Graph";
		public const string c_strSimNumEnetMsgsTooSlow = "Ethernet messages are too slow";
		public const string c_strSimNumDoesntSettle = "Doesn't settle";
		public const string c_strSimResistanceChgUnits = "Resistance Change Units mΩ to Ω";
		public const string c_strSimResistanceMicro = "Resistance in μΩ";
		public const string c_strSimResistanceOhms = "Resistance in Ω";
		public const string c_strSimNumTrendMicro = "TrendMicro";
		public const string c_strSimNumKaspersky = "Kaspersky";
		public const string c_strSimNumAvast = "Avast";
		public const string c_strSimNumESET = "ESET";

		private double[] c_dVoltPosX = { 0.0308881d, 0.0308681d, 0.0308481d };
		private double[] c_dVoltPosX1 = { 0.0278881d, 0.0278681d, 0.0278481d };
		private double[] c_dVoltPosX2 = { 0.0248881d, 0.0248681d, 0.0248481d };
		private double[] c_dVoltNegX = { -0.0306951d, -0.0306651d, -0.0306451d };
		private double[] c_dVoltNegX1 = { -0.0276951d, -0.0276651d, -0.0276451d };
		private double[] c_dVoltNegX2 = { -0.0246951d, -0.0246651d, -0.0246651d };
		private double[] c_dVoltPosH = { 0.0318881d, 0.0318681d, 0.0318481d };
		private double[] c_dVoltPosH1 = { 0.0288881d, 0.0288681d, 0.0288481d };
		private double[] c_dVoltPosH2 = { 0.0258881d, 0.0258681d, 0.0258481d };
		private double[] c_dVoltNegH = { -0.0316951d, -0.0316751d, -0.0316551d };
		private double[] c_dVoltNegH1 = { -0.0286951d, -0.0286751d, -0.0286551d };
		private double[] c_dVoltNegH2 = { -0.0256951d, -0.0256751d, -0.0256551d };

		// dry out & 50A support
		private double[] c_dVoltPosXDryOut = { 0.9818d, 0.9816d, 0.981d };	// phase A, tap 1
		private double[] c_dVoltNegXDryOut = { -0.9814d, -0.9812d, -0.981d };
		private double[] c_dVoltPosHDryOut = { 0.9818d, 0.9816d, 0.981d };
		private double[] c_dVoltNegHDryOut = { -0.9814d, -0.9812d, -0.981d };

		private double[] c_dVoltPosXMicro = { 0.000308881d, 0.000308681d, 0.000308481d };
		private double[] c_dVoltNegXMicro = { -0.000306951d, -0.000306651d, -0.000306451d };
		private double[] c_dVoltPosHMicro = { 0.000318881d, 0.000318681d, 0.000318481d };
		private double[] c_dVoltNegHMicro = { -0.000316951d, -0.000316751d, -0.000316551d };
		private double[] c_dVoltPosXOhms = { 1.108881d, 1.108681d, 1.108481d };
		private double[] c_dVoltNegXOhms = { -1.106951d, -1.106651d, -1.106451d };
		private double[] c_dVoltPosHOhms = { 1.118881d, 1.118681d, 1.118481d };
		private double[] c_dVoltNegHOhms = { -1.116951d, -1.116751d, -1.116551d };


		// variables that are shared with calling process

		public int m_iSimulate;									// see SIM_NUM_XXX values above
		public ushort m_uActiveAdcChannel;
		public ushort m_uVoltGain;								// U5 gain setting.
		public ushort m_uCurrentCtrlLevel;						// U21 level setting.
		public ushort m_uMux;									// U19 J1 input setting.
		public float m_fIRef;									// I reference value used by simulator for ch # 3.
		public float m_fPct;									// Percent of I reference output [ 0 - 1.0 ] by current amp control.
		public int m_iHeatRunTestPart;							// 1 = part I (constant current) 2 = current measure, 3 = resistance measure 4 = power reduce 
		public int m_iTestPart;
		public int m_iTestPartWinding2;
		public int m_iTestPartH;
		public int m_iTestPartX;
		public int m_iTestPartWinding2H;
		public int m_iTestPartWinding2X;
		public uint m_uiElapsedTime;							// accumulated time from the start of resistance measurement.
		public uint m_uiElapsedTimeStartHeatRunLeg;					// accumulated start heat run time from the start of resistance measurement.
		public bool m_bStartHeatRunLeg;							// stating a heat run leg
		public bool m_bStartHeatRun;							// stating a heat run
		public bool m_bHSide;
		public bool m_bXSide;
		public int m_iTapIndex;
		public bool m_bDRMTapChange;
		public int m_iNumTaps;									// how many different tap winding resistances are simulated.
		public int m_iNomTapIndex;								// what tap index of nominal tap.
		public string m_strAction = "ResMeas";					// Defaults to 'Resistance Measure' action. Is set before each new command operation sent to the hardware.

		public uint m_uiDRMSampleRate = 1;
		public uint m_uiDRMSeq = 1;
		public ushort m_uFWVersion = 1367;


		// indicates which tap or heat run part of simulation is active.
		private int m_iPrevTestPart;
		private double[] m_dVoltsPosH;							// array of H voltages -- could be I Measure, Resistance Measure, or Part I of a heat run
		private double[] m_dVoltsNegH;
		private double[] m_dVoltsPosX;
		private double[] m_dVoltsNegX;
		private double[] m_dVoltsPosHWinding2;
		private double[] m_dVoltsNegHWinding2;
		private double[] m_dVoltsPosXWinding2;
		private double[] m_dVoltsNegXWinding2;
		private int m_iVReadPosIndex;
		private int m_iVReadNegIndex;
		private int m_iVReadPosIndexWinding2;
		private int m_iVReadNegIndexWinding2;
		// relays to require for current or voltage to be measured.
		public uint m_uiIPosRly;
		public uint m_uiVPosRlyX;
		public uint m_uiVNegRlyX;
		public uint m_uiVPosRlyH;
		public uint m_uiVNegRlyH;
		public uint m_uiVPosRlyXWinding2;
		public uint m_uiVNegRlyXWinding2;
		public uint m_uiVPosRlyHWinding2;
		public uint m_uiVNegRlyHWinding2;
		public uint m_uiRelay;
		private double[] c_dVolt = { 0.0313862d, -0.0318696d, 0.0318881d, -0.0316951d, 0.0319438d, -0.0318574d,
									0.0213862d, -0.0218696d, 0.0218881d, -0.0216951d, 0.0219438d, -0.0218574d };	// phase A, tap 3
		private uint[] c_uiVoltCnts = { };
		private const double c_dVoltPosPhaseATaps = 0.102810166;			// phase A, tap 1
		private const double c_dVoltNegPhaseATaps = -0.102810166;
		private const double c_dVoltPosPhaseBTaps = 0.103069315;			// phase B, tap 1
		private const double c_dVoltNegPhaseBTaps = -0.103069315;
		private const double c_dVoltPosPhaseCTaps = 0.103268932;			// phase C, tap 1
		private const double c_dVoltNegPhaseCTaps = -0.103268932;
		// HW boards indicate excess CH3 counts compare to what MTO-720 produces - correct for that 
		public float m_fHWCorrFactor = 1.66f;
		public float m_fVoxMaxCurrentOutput = 1.25f;
		public float m_fVoxMinAdj = 0.6f;
		private const double c_dHeatRunStartResistanceH = 2.4;		// heat run start resistance of the H side winding
		private const double c_dHeatRunStartResistanceX = 2.2;		// heat run start resistance of the X side winding
		private const int c_iCountsToSettleStartFW = 10;		// assumes 4 seconds of lockin setup and other overhead. Each count is a tenth of a second.
		private const int c_iCountsToSettleStartCmds = 20;		// assumes 40ms of normal overhead for other commands.
		private int m_iCountsToSettle = c_iCountsToSettleStartFW;	// counts until settled current is produced.
		private int m_iSettledCounts;
		private int m_iUnsettledCounts;
		public bool m_bSimHaveRemote;
		public bool m_bSimRemotePressed;
		public bool m_bMeasureResistance;
		public bool m_bDryOut;
		public bool m_bMTO50A;
		public float m_fVoxIRating;
		public float m_fMaxCurrent;

		public ushort[] m_uaCurrentCounts = { 0, 0x0CCC, 0x20E1, 0x3219, 0x40DC, 0x4D84, 0x585E, 0x61AB,
									0x69A5, 0x707C, 0x7659, 0x7B60, 0x80FB };	// points when current changes so far - in counts.has extra zero at the start.
		public ushort m_uShortBB4M;
		public ushort m_uLongBB4M;
		public short m_iCurrentCountsIndex;
		public bool m_bStabilizing;
		public bool m_bRampingCurrent;
		public bool m_bDischarge;
		public System.DateTime m_dtStart;
		public eVoltMeasurement m_eVM;
		public bool m_bDemag;
		public bool m_bUseFW;
		public enum eSimulateNumbers
		{
			SIM_NUM_LIVE_DATA,
			SIM_NUM_SIMULATE,
			SIM_NUM_H_SLOW_TO_SETTLE,
			SIM_NUM_X_SLOW_TO_SETTLE,
			SIM_RESISTANCE_TOO_HIGH,
			SIM_ZERO_CURRENT,
			SIM_DRAW_TAP_GRAPH,

			SIM_NUM_ENET_MSGS_TOO_SLOW = 100,
			SIM_NUM_DOESNT_SETTLE = 1000,
			SIM_RESISTANCE_CHG_UNITS,
			SIM_RESISTANCE_MICRO,
			SIM_RESISTANCE_OHMS,

			SIM_NUM_TRENDMICRO = 2000,
			SIM_NUM_KASPERSKY,
			SIM_NUM_AVAST,
			SIM_NUM_ESET
		}

		public enum eSimErrs
		{
			ENET_MSGS_TOO_SLOW = 100,   // Ethernet messages are too slow
			NO_ENET,    // Could not connect to the Ethernet
		}

		public enum eVoltMeasurement
		{
			NONE,
			VH,
			VH1,
			VX,
			VX1
		}

		public clsSimulate()
		{
			m_dVoltsPosH = c_dVoltPosH;
			m_dVoltsNegH = c_dVoltNegH;
			m_dVoltsPosX = c_dVoltPosX;
			m_dVoltsNegX = c_dVoltNegX;
		}


		/// <summary>
		/// Setup variables and start a resistance measurement operation.
		/// </summary>
		public void vStart_resistance_measurement()
		{
			m_iVReadNegIndex = 0;
			m_iVReadPosIndex = 0;
			if (m_bUseFW)
			{
				m_iCountsToSettle = c_iCountsToSettleStartFW;
			}
			else
			{
				m_iCountsToSettle = c_iCountsToSettleStartCmds;
			}
			if (m_iTestPart != 0)
			{
				if (m_iTestPart == 2)
				{
					if ((m_iSimulate != (int)eSimulateNumbers.SIM_RESISTANCE_CHG_UNITS) &&
						(m_iSimulate != (int)eSimulateNumbers.SIM_RESISTANCE_MICRO) &&
						(m_iSimulate != (int)eSimulateNumbers.SIM_RESISTANCE_OHMS))
					{
						m_dVoltsPosH = c_dVoltPosH1;
						m_dVoltsNegH = c_dVoltNegH1;
						m_dVoltsPosX = c_dVoltPosX1;
						m_dVoltsNegX = c_dVoltNegX1;
					}
					else
					{
						// dry out & 50A support
						vSet_voltage_arrays();
					}

				}
				else if (m_iTestPart == 3)
				{
					if ((m_iSimulate != (int)eSimulateNumbers.SIM_RESISTANCE_CHG_UNITS) &&
						(m_iSimulate != (int)eSimulateNumbers.SIM_RESISTANCE_MICRO) &&
						(m_iSimulate != (int)eSimulateNumbers.SIM_RESISTANCE_OHMS))
					{
						m_dVoltsPosH = c_dVoltPosH2;
						m_dVoltsNegH = c_dVoltNegH2;
						m_dVoltsPosX = c_dVoltPosX2;
						m_dVoltsNegX = c_dVoltNegX2;
					}
					else
					{
						// dry out & 50A support
						vSet_voltage_arrays();
					}

				}
				else // part 1
				{
					if ((m_iSimulate != (int)eSimulateNumbers.SIM_RESISTANCE_CHG_UNITS) &&
						(m_iSimulate != (int)eSimulateNumbers.SIM_RESISTANCE_MICRO) &&
						(m_iSimulate != (int)eSimulateNumbers.SIM_RESISTANCE_OHMS))
					{
						m_dVoltsPosH = c_dVoltPosH;
						m_dVoltsNegH = c_dVoltNegH;
						m_dVoltsPosX = c_dVoltPosX;
						m_dVoltsNegX = c_dVoltNegX;
					}
					else
					{
						// dry out & 50A support
						vSet_voltage_arrays();
					}
				}

				if (m_iTestPartWinding2 > 0)
				{
					if (m_iTestPartWinding2 == 2)
					{
						m_dVoltsPosHWinding2 = c_dVoltPosH1;
						m_dVoltsNegHWinding2 = c_dVoltNegH1;
						m_dVoltsPosXWinding2 = c_dVoltPosX1;
						m_dVoltsNegXWinding2 = c_dVoltNegX1;
					}
					else if (m_iTestPartWinding2 == 3)
					{
						m_dVoltsPosHWinding2 = c_dVoltPosH2;
						m_dVoltsNegHWinding2 = c_dVoltNegH2;
						m_dVoltsPosXWinding2 = c_dVoltPosX2;
						m_dVoltsNegXWinding2 = c_dVoltNegX2;
					}
					else // part 1
					{
						m_dVoltsPosHWinding2 = c_dVoltPosH;
						m_dVoltsNegHWinding2 = c_dVoltNegH;
						m_dVoltsPosXWinding2 = c_dVoltPosX;
						m_dVoltsNegXWinding2 = c_dVoltNegX;
					}
				}
			}
			else
			{
				if (m_iTestPartH == 2)
				{
					m_dVoltsPosH = c_dVoltPosH1;
					m_dVoltsNegH = c_dVoltNegH1;
				}
				else if (m_iTestPartH == 3)
				{
					m_dVoltsPosH = c_dVoltPosH2;
					m_dVoltsNegH = c_dVoltNegH2;
				}
				else
				{
					m_dVoltsPosH = c_dVoltPosH;
					m_dVoltsNegH = c_dVoltNegH;
				}

				if (m_iTestPartX == 2)
				{
					m_dVoltsPosX = c_dVoltPosX1;
					m_dVoltsNegX = c_dVoltNegX1;
				}
				else if (m_iTestPartX == 3)
				{
					m_dVoltsPosX = c_dVoltPosX2;
					m_dVoltsNegX = c_dVoltNegX2;
				}
				else
				{
					m_dVoltsPosX = c_dVoltPosX;
					m_dVoltsNegX = c_dVoltNegX;
				}


				if (m_iTestPartWinding2H > 0)
				{
					if (m_iTestPartWinding2H == 2)
					{
						m_dVoltsPosHWinding2 = c_dVoltPosH1;
						m_dVoltsNegHWinding2 = c_dVoltNegH1;
					}
					else if (m_iTestPartWinding2H == 3)
					{
						m_dVoltsPosHWinding2 = c_dVoltPosH2;
						m_dVoltsNegHWinding2 = c_dVoltNegH2;
					}
					else // part 1
					{
						m_dVoltsPosHWinding2 = c_dVoltPosH;
						m_dVoltsNegHWinding2 = c_dVoltNegH;
					}
				}
				if (m_iTestPartWinding2X > 0)
				{
					if (m_iTestPartWinding2X == 2)
					{
						m_dVoltsPosXWinding2 = c_dVoltPosX1;
						m_dVoltsNegXWinding2 = c_dVoltNegX1;
					}
					else if (m_iTestPartWinding2X == 3)
					{
						m_dVoltsPosXWinding2 = c_dVoltPosX2;
						m_dVoltsNegXWinding2 = c_dVoltNegX2;
					}
					else // part 1
					{
						m_dVoltsPosXWinding2 = c_dVoltPosX;
						m_dVoltsNegXWinding2 = c_dVoltNegX;
					}
				}
			}
			m_bMeasureResistance = true;
		}

		// dry out & 50A support
		public void vSet_voltage_arrays()
		{
			if ((m_iSimulate == (int)eSimulateNumbers.SIM_RESISTANCE_CHG_UNITS))
			{
				m_dVoltsPosH = c_dVoltPosHDryOut;
				m_dVoltsNegH = c_dVoltNegHDryOut;
				m_dVoltsPosX = c_dVoltPosXDryOut;
				m_dVoltsNegX = c_dVoltNegXDryOut;
			}
			else if ((m_iSimulate == (int)eSimulateNumbers.SIM_RESISTANCE_MICRO))
			{
				m_dVoltsPosH = c_dVoltPosHMicro;
				m_dVoltsNegH = c_dVoltNegHMicro;
				m_dVoltsPosX = c_dVoltPosXMicro;
				m_dVoltsNegX = c_dVoltNegXMicro;
			}
			else if ((m_iSimulate == (int)eSimulateNumbers.SIM_RESISTANCE_OHMS))
			{
				m_dVoltsPosH = c_dVoltPosHOhms;
				m_dVoltsNegH = c_dVoltNegHOhms;
				m_dVoltsPosX = c_dVoltPosXOhms;
				m_dVoltsNegX = c_dVoltNegXOhms;
			}
		}

		/// <summary>
		/// set H and X sides to simulate H or X results.
		/// </summary>
		/// <param name="bH">H side</param>
		/// <param name="bX">X side</param>
		public void vSet_H_X_sides(bool bH, bool bX)
		{
			m_bHSide = bH;
			m_bXSide = bX;
		}

		/// <summary>
		/// simulate H/X volts
		/// </summary>
		/// <returns>simulated volts</returns>
		public double dGet_volt()
		{
			double dVolt;
			double dResistance;
			double dIADC;
			uint uiCurrentCounts;
			double dCurrent;
			double dElapsedMin;
			bool bResTest = false;
			bool bDryOut = false;

			// resistance simulations
			if ((m_strAction == "HeatRun") && (m_bStartHeatRun || m_bStartHeatRunLeg))
			{
				bResTest = true;
			}
			else if (m_strAction == "ResTime")
			{
				bResTest = true;
			}
			else if (m_strAction == "DryOut")
			{
				bDryOut = true;
			}
			else
			{
				bResTest = false;
			}
			if (bResTest || bDryOut)
			{
				if (m_iPrevTestPart != m_iTestPart)
				{
					m_iPrevTestPart = m_iTestPart;
				}
				dElapsedMin = m_uiElapsedTime / 60.0;
				// This must be second adjusted for the simulation to work. The start heat run resistance is measured as a 2 second timer.
				if (m_bStartHeatRunLeg && !m_bStartHeatRun)
				{
					if (m_uiElapsedTimeStartHeatRunLeg == 0)
					{
						m_uiElapsedTimeStartHeatRunLeg = m_uiElapsedTime;
					}
					dElapsedMin = m_uiElapsedTimeStartHeatRunLeg / 60.0;
				}
				// calculate resistance or volt using simulated current.
				uiCurrentCounts = uiGet_current_counts();
				dCurrent = dGet_current(uiCurrentCounts);
				if ((m_uCurrentCtrlLevel == 1) || (m_uCurrentCtrlLevel == 2))
				{       // convert to amps
					 dCurrent /= 1000;       // convert mA to A
				}
				dVolt = dGet_volt_for_relay(dCurrent);
				if (bResTest)
				{
					dResistance = (dCurrent != 0) ? dVolt / dCurrent : 0;
					if (m_bMeasureResistance && (dElapsedMin > 0))
					{
						dResistance = dResistance * Math.Pow(dElapsedMin, -.207);
					}
					else
					{
						dResistance = dResistance * 1.0;
					}
					// don't use simulated volts, only resistance.
					{
						uiCurrentCounts = uiGet_current_counts();
						dCurrent = dGet_current(uiCurrentCounts);
						if ((m_uCurrentCtrlLevel == 1) || (m_uCurrentCtrlLevel == 2))
						{       // convert to amps
							dCurrent /= 1000;       // convert mA to A
						}
						dVolt = dResistance * dCurrent;
					}
				}
				else if (bDryOut)
				{
					if (m_iSimulate == (int)eSimulateNumbers.SIM_RESISTANCE_CHG_UNITS)
					{
						dVolt += 0.01 * m_uiElapsedTime * dVolt;
					}
					else
					{
						dVolt += 0.0001 * m_uiElapsedTime * dVolt;
					}
				}

			}
			else if (m_iNumTaps > 1)
			{
				dVolt = dGet_volt_for_tap();
			}
			else
			{
				dVolt = dGet_volt_for_relay(0);       // dI unused if bMeasureR not asserted
			}
			return dVolt;
		}


		private double dGet_volt_for_tap()
		{
			bool bReadH = false;
			bool bReadX = false;
			double dVolt = 0;

			if (m_bMTO50A)
			{
				bReadH = (((m_uiRelay & (m_uiVPosRlyH)) != 0) || ((m_uiRelay & m_uiVPosRlyX)) != 0);
				bReadX = (((m_uiRelay & (m_uiVNegRlyH)) != 0) || ((m_uiRelay & m_uiVNegRlyX)) != 0);
			}
			else
			{
				bReadH = (m_uiRelay == m_uiVPosRlyH) || (m_uiRelay == m_uiVPosRlyX);
				bReadX = (m_uiRelay == m_uiVNegRlyH) || (m_uiRelay == m_uiVNegRlyX);
			}

			if (bReadH)
			{
				if (m_iTestPart > 0)
				{
					// Main tap settings
					if (m_iTestPart == 1)
					{
						dVolt = c_dVoltPosPhaseATaps;
					}
					else if (m_iTestPart == 2)
					{
						dVolt = c_dVoltPosPhaseBTaps;
					}
					else
					{
						dVolt = c_dVoltPosPhaseCTaps;
					}
				}
				else
				{
					// H/X tap settings
					if (m_iTestPartH == 1)
					{
						dVolt = c_dVoltPosPhaseATaps;
					}
					else if (m_iTestPartH == 2)
					{
						dVolt = c_dVoltPosPhaseBTaps;
					}
					else
					{
						dVolt = c_dVoltPosPhaseCTaps;
					}
				}
			}
			else if (bReadX)
			{
				if (m_iTestPart > 0)
				{
					// Main tap settings
					if (m_iTestPart == 1)
					{
						dVolt = c_dVoltNegPhaseATaps;
					}
					else if (m_iTestPart == 2)
					{
						dVolt = c_dVoltNegPhaseBTaps;
					}
					else
					{
						dVolt = c_dVoltNegPhaseCTaps;
					}
				}
				else
				{
					// H/X taps settings
					if (m_iTestPartH == 1)
					{
						dVolt = c_dVoltNegPhaseATaps;
					}
					else if (m_iTestPartH == 2)
					{
						dVolt = c_dVoltNegPhaseBTaps;
					}
					else
					{
						dVolt = c_dVoltNegPhaseCTaps;
					}
				}
			}
			else if ((m_uiRelay == m_uiVPosRlyHWinding2) || (m_uiRelay == m_uiVPosRlyXWinding2)) // dry out & 50A support
			{
				if (m_iTestPart > 0)
				{
					// Winding 2 main tap settings
					if (m_iTestPartWinding2 == 1)
					{
						dVolt = c_dVoltPosPhaseATaps;
					}
					else if (m_iTestPartWinding2 == 2)
					{
						dVolt = c_dVoltPosPhaseBTaps;
					}
					else
					{
						dVolt = c_dVoltPosPhaseCTaps;
					}
				}
				else
				{
					// H/X tap settings
					if (m_iTestPartWinding2H == 1)
					{
						dVolt = c_dVoltPosPhaseATaps;
					}
					else if (m_iTestPartWinding2H == 2)
					{
						dVolt = c_dVoltPosPhaseBTaps;
					}
					else
					{
						dVolt = c_dVoltPosPhaseCTaps;
					}
				}
			}
			else if ((m_uiRelay == m_uiVNegRlyHWinding2) || (m_uiRelay == m_uiVNegRlyXWinding2)) // dry out & 50A support
			{
				if (m_iTestPart > 0)
				{
					// Winding 2 main tap settings
					if (m_iTestPartWinding2 == 1)
					{
						dVolt = c_dVoltNegPhaseATaps;
					}
					else if (m_iTestPartWinding2 == 2)
					{
						dVolt = c_dVoltNegPhaseBTaps;
					}
					else
					{
						dVolt = c_dVoltNegPhaseCTaps;
					}
				}
				else
				{
					// H/X tap settings
					if (m_iTestPartWinding2H == 1)
					{
						dVolt = c_dVoltNegPhaseATaps;
					}
					else if (m_iTestPartWinding2H == 2)
					{
						dVolt = c_dVoltNegPhaseBTaps;
					}
					else
					{
						dVolt = c_dVoltNegPhaseCTaps;
					}
				}
			}

			// Tap adjustment
			if (m_iTapIndex > 0)
			{
				if ((m_iTapIndex <= m_iNomTapIndex) || (0 == m_iNomTapIndex))
				{
					dVolt -= dVolt * c_dPctTapDiff * m_iTapIndex;
				}
				else
				{
					dVolt -= dVolt * c_dPctTapDiff * (m_iNomTapIndex - (m_iTapIndex - m_iNomTapIndex));
				}
			}

			return dVolt;
		}


		private double dGet_volt_for_relay( double dI )
		{
			double dVolt = 0;    // default
			bool bVPosOK;

			if (m_bHSide)
			{
				if (m_bMeasureResistance)
				{       // increment the index the second time it uses the H side relay
					if (m_uiRelay == m_uiVPosRlyH)
					{
						dVolt = m_dVoltsPosH[m_iVReadPosIndex++];
					}
					else if (m_uiRelay == m_uiVNegRlyH)
					{
						dVolt = m_dVoltsNegH[m_iVReadNegIndex];
					}
					else if ((m_uiRelay == m_uiVPosRlyHWinding2) && (m_dVoltsPosHWinding2 != null)) // dry out & 50A support
					{
						dVolt = m_dVoltsPosHWinding2[m_iVReadPosIndexWinding2];
					}
					else if ((m_uiRelay == m_uiVNegRlyHWinding2) && (m_dVoltsNegHWinding2 != null)) // dry out & 50A support
					{
						dVolt = m_dVoltsNegHWinding2[m_iVReadNegIndexWinding2];
					}
				}
				else
				{
					if (m_uiRelay == m_uiVPosRlyH)
					{
						dVolt = m_dVoltsPosH[m_iVReadPosIndex++];
					}
					else if (m_uiRelay == m_uiVNegRlyH)
					{
						dVolt = m_dVoltsNegH[m_iVReadNegIndex++];
					}
					else if ((m_uiRelay == m_uiVPosRlyHWinding2) && (m_dVoltsPosHWinding2 != null)) // dry out & 50A support
					{
						dVolt = m_dVoltsPosHWinding2[m_iVReadPosIndexWinding2++];
					}
					else if ((m_uiRelay == m_uiVNegRlyHWinding2) && (m_dVoltsNegHWinding2 != null)) // dry out & 50A support
					{
						dVolt = m_dVoltsNegHWinding2[m_iVReadNegIndexWinding2++];
					}
				}

				// dry out & 50A support
				if (m_bMTO50A)
				{
					if (dVolt == 0.0)
					{
						// try the other output relays
						if (m_uActiveAdcChannel == (int)eADCChannel.PHASE_IMP_HIMP)
						{ // Ch 1 - active from the H winding
							if (m_bMeasureResistance)
							{
								if ((m_uiVPosRlyH != 0) && (m_uiRelay & m_uiVPosRlyH) == m_uiVPosRlyH)
								{
									dVolt = m_dVoltsPosH[m_iVReadPosIndex++];
								}
								else if ((m_uiVNegRlyH != 0) && (m_uiRelay & m_uiVNegRlyH) == m_uiVNegRlyH)
								{
									dVolt = m_dVoltsNegH[m_iVReadNegIndex];
								}
								else if ((m_uiVPosRlyHWinding2 != 0) && (m_uiRelay & m_uiVPosRlyHWinding2) == m_uiVPosRlyHWinding2)
								{
									dVolt = m_dVoltsPosHWinding2[m_iVReadPosIndexWinding2];
								}
								else if ((m_uiVNegRlyHWinding2 != 0) && (m_uiRelay & m_uiVNegRlyHWinding2) == m_uiVNegRlyHWinding2)
								{
									dVolt = m_dVoltsNegHWinding2[m_iVReadNegIndexWinding2];
								}
							}
							else
							{
								if ((m_uiVPosRlyH != 0) && (m_uiRelay & m_uiVPosRlyH) == m_uiVPosRlyH)
								{
									dVolt = m_dVoltsPosH[m_iVReadPosIndex++];
								}
								else if ((m_uiVNegRlyH != 0) && (m_uiRelay & m_uiVNegRlyH) == m_uiVNegRlyH)
								{
									dVolt = m_dVoltsNegH[m_iVReadNegIndex++];
								}
								else if ((m_uiVPosRlyHWinding2 != 0) && (m_uiRelay & m_uiVPosRlyHWinding2) == m_uiVPosRlyHWinding2)
								{
									dVolt = m_dVoltsPosHWinding2[m_iVReadPosIndexWinding2++];
								}
								else if ((m_uiVNegRlyHWinding2 != 0) && (m_uiRelay & m_uiVNegRlyHWinding2) == m_uiVNegRlyHWinding2)
								{
									dVolt = m_dVoltsNegHWinding2[m_iVReadNegIndexWinding2++];
								}
							}
						}
						else if (m_uActiveAdcChannel == (int)eADCChannel.PHASE_IMP_XIMP)
						{ // Ch 4 - active from the X winding
							if (m_bMeasureResistance)
							{
								if (m_uiRelay == m_uiVPosRlyX)
								{
									dVolt = m_dVoltsPosX[m_iVReadPosIndex++];
								}
								else if (m_uiRelay == m_uiVNegRlyX)
								{
									dVolt = m_dVoltsNegX[m_iVReadNegIndex];
								}
								else if (m_uiRelay == m_uiVPosRlyXWinding2)
								{
									dVolt = m_dVoltsPosXWinding2[m_iVReadPosIndexWinding2];
								}
								else if (m_uiRelay == m_uiVNegRlyXWinding2)
								{
									dVolt = m_dVoltsNegXWinding2[m_iVReadNegIndexWinding2];
								}
							}
							else
							{
								if (m_uiRelay == m_uiVPosRlyX)
								{
									dVolt = m_dVoltsPosX[m_iVReadPosIndex++];
								}
								else if (m_uiRelay == m_uiVNegRlyX)
								{
									dVolt = m_dVoltsNegX[m_iVReadNegIndex++];
								}
								else if (m_uiRelay == m_uiVPosRlyXWinding2)
								{
									dVolt = m_dVoltsPosXWinding2[m_iVReadPosIndexWinding2++];
								}
								else if (m_uiRelay == m_uiVNegRlyXWinding2)
								{
									dVolt = m_dVoltsNegXWinding2[m_iVReadNegIndexWinding2++];
								}
							}
						}
					}
				}

				if (m_bMeasureResistance && (dVolt > 0))
				{
					bVPosOK = false;
					if (m_iSimulate == (int)eSimulateNumbers.SIM_NUM_H_SLOW_TO_SETTLE)
					{
						if (!m_bMTO50A)
						{
							bVPosOK = true;
						}
						else if (m_uActiveAdcChannel == (int)eADCChannel.PHASE_IMP_HIMP)
						{ // Ch 1 - active from the H winding
							bVPosOK = true;
						}
						if (bVPosOK && (m_iCountsToSettle > 0))
						{
							dVolt += m_iCountsToSettle / 100.0;
							m_iCountsToSettle--;
						}
					}
				}

				if (m_iVReadPosIndex >= c_dVoltPosX.Length)
				{
					m_iVReadPosIndex = 0;
				}
				if (m_iVReadNegIndex >= c_dVoltNegX.Length)
				{
					m_iVReadNegIndex = 0;
				}
				if (m_iVReadPosIndexWinding2 >= c_dVoltPosX.Length) // dry out & 50A support
				{
					m_iVReadPosIndexWinding2 = 0;
				}
				if (m_iVReadNegIndexWinding2 >= c_dVoltNegX.Length) // dry out & 50A support
				{
					m_iVReadNegIndexWinding2 = 0;
				}
			}

			if (m_bXSide)
			{       // could have both H and X simulated volts
				if (m_bMeasureResistance)
				{       // increment the index the second time it uses the relay
					if (m_uiRelay == m_uiVPosRlyX)
					{
						dVolt = m_dVoltsPosX[m_iVReadPosIndex++];
					}
					else if (m_uiRelay == m_uiVNegRlyX)
					{
						dVolt = m_dVoltsNegX[m_iVReadNegIndex];
					}
					else if ((m_uiRelay == m_uiVPosRlyXWinding2) && (m_dVoltsPosXWinding2 != null)) // dry out & 50A support
					{
						dVolt = m_dVoltsPosXWinding2[m_iVReadPosIndexWinding2];
					}
					else if ((m_uiRelay == m_uiVNegRlyXWinding2) && (m_dVoltsNegXWinding2 != null)) // dry out & 50A support
					{
						dVolt = m_dVoltsNegXWinding2[m_iVReadNegIndexWinding2];
					}
				}
				else
				{
					if (m_uiRelay == m_uiVPosRlyX)
					{
						dVolt = m_dVoltsPosX[m_iVReadPosIndex++];
					}
					else if (m_uiRelay == m_uiVNegRlyX)
					{
						dVolt = m_dVoltsNegX[m_iVReadNegIndex++];
					}
					else if ((m_uiRelay == m_uiVPosRlyXWinding2) && (m_dVoltsPosXWinding2 != null)) // dry out & 50A support
					{
						dVolt = m_dVoltsPosXWinding2[m_iVReadPosIndexWinding2++];
					}
					else if ((m_uiRelay == m_uiVNegRlyXWinding2) && (m_dVoltsNegXWinding2 != null)) // dry out & 50A support
					{
						dVolt = m_dVoltsNegXWinding2[m_iVReadNegIndexWinding2++];
					}
				}

				// dry out & 50A support
				if (m_bMTO50A)
				{
					if (dVolt == 0.0)
					{
						// try the other output relays
						if (m_uActiveAdcChannel == (int)eADCChannel.PHASE_IMP_XIMP)
						{ // Ch 4 - active from the X winding
							if (m_bMeasureResistance)
							{
								if ((m_uiVPosRlyX != 0) && (m_uiRelay & m_uiVPosRlyX) == m_uiVPosRlyX)
								{
									dVolt = m_dVoltsPosX[m_iVReadPosIndex++];
								}
								else if ((m_uiVNegRlyX != 0) && (m_uiRelay & m_uiVNegRlyX) == m_uiVNegRlyX)
								{
									dVolt = m_dVoltsNegX[m_iVReadNegIndex];
								}
								else if ((m_uiVPosRlyXWinding2 != 0) && (m_uiRelay & m_uiVPosRlyXWinding2) == m_uiVPosRlyXWinding2)
								{
									dVolt = m_dVoltsPosXWinding2[m_iVReadPosIndexWinding2];
								}
								else if ((m_uiVNegRlyXWinding2 != 0) && (m_uiRelay & m_uiVNegRlyXWinding2) == m_uiVNegRlyXWinding2)
								{
									dVolt = m_dVoltsNegXWinding2[m_iVReadNegIndexWinding2];
								}
							}
							else
							{
								if ((m_uiVPosRlyX != 0) && (m_uiRelay & m_uiVPosRlyX) == m_uiVPosRlyX)
								{
									dVolt = m_dVoltsPosX[m_iVReadPosIndex++];
								}
								else if ((m_uiVNegRlyX != 0) && (m_uiRelay & m_uiVNegRlyX) == m_uiVNegRlyX)
								{
									dVolt = m_dVoltsNegX[m_iVReadNegIndex++];
								}
								else if ((m_uiVPosRlyXWinding2 != 0) && (m_uiRelay & m_uiVPosRlyXWinding2) == m_uiVPosRlyXWinding2)
								{
									dVolt = m_dVoltsPosXWinding2[m_iVReadPosIndexWinding2++];
								}
								else if ((m_uiVNegRlyXWinding2 != 0) && (m_uiRelay & m_uiVNegRlyXWinding2) == m_uiVNegRlyXWinding2)
								{
									dVolt = m_dVoltsNegXWinding2[m_iVReadNegIndexWinding2++];
								}
							}
						}
						else if (m_uActiveAdcChannel == (int)eADCChannel.PHASE_IMP_HIMP)
						{ // Ch 1 - active from the H winding
							if (m_bMeasureResistance)
							{
								if (m_uiRelay == m_uiVPosRlyH)
								{
									dVolt = m_dVoltsPosH[m_iVReadPosIndex++];
								}
								else if (m_uiRelay == m_uiVNegRlyH)
								{
									dVolt = m_dVoltsNegH[m_iVReadNegIndex];
								}
								else if (m_uiRelay == m_uiVPosRlyHWinding2)
								{
									dVolt = m_dVoltsPosHWinding2[m_iVReadPosIndexWinding2];
								}
								else if (m_uiRelay == m_uiVNegRlyHWinding2)
								{
									dVolt = m_dVoltsNegHWinding2[m_iVReadNegIndexWinding2];
								}
							}
							else
							{
								if (m_uiRelay == m_uiVPosRlyH)
								{
									dVolt = m_dVoltsPosH[m_iVReadPosIndex++];
								}
								else if (m_uiRelay == m_uiVNegRlyH)
								{
									dVolt = m_dVoltsNegH[m_iVReadNegIndex++];
								}
								else if (m_uiRelay == m_uiVPosRlyHWinding2)
								{
									dVolt = m_dVoltsPosHWinding2[m_iVReadPosIndexWinding2++];
								}
								else if (m_uiRelay == m_uiVNegRlyHWinding2)
								{
									dVolt = m_dVoltsNegHWinding2[m_iVReadNegIndexWinding2++];
								}
							}
						}
					}
				}

				if (m_bMeasureResistance && (dVolt > 0))
				{
					bVPosOK = false;
					// fake taking a while to settle
					if (m_iSimulate == (int)eSimulateNumbers.SIM_NUM_X_SLOW_TO_SETTLE)
					{
						if (!m_bMTO50A)
						{
							bVPosOK = true;
						}
						else if (m_uActiveAdcChannel == (int)eADCChannel.PHASE_IMP_XIMP)
						{ // Ch 4 - active from the X winding
							bVPosOK = true;
						}
						if (bVPosOK && (m_iCountsToSettle > 0))
						{
							dVolt += m_iCountsToSettle / 100.0;
							m_iCountsToSettle--;
						}
					}
				}

				if (m_iVReadPosIndex >= c_dVoltPosX.Length)
				{
					m_iVReadPosIndex = 0;
				}
				if (m_iVReadNegIndex >= c_dVoltNegX.Length)
				{
					m_iVReadNegIndex = 0;
				}
				if (m_iVReadPosIndexWinding2 >= c_dVoltPosX.Length) // dry out & 50A support
				{
					m_iVReadPosIndexWinding2 = 0;
				}
				if (m_iVReadNegIndexWinding2 >= c_dVoltNegX.Length) // dry out & 50A support
				{
					m_iVReadNegIndexWinding2 = 0;
				}
			}

			return dVolt;
		}


		/// <summary>
		/// Make up some data for the firmware version and min repeat group entries to use for the disconnect and DS tap selection.
		/// </summary>
		public string strGet_fw_volt( out double dVPlus, out double dVNeg )
		{
			string strRet = "";

			dVPlus = 0;
			dVNeg = 0;

			if (m_eVM == eVoltMeasurement.VH)
			{
				if (m_uiVPosRlyH != 0)
				{
					m_uiRelay = m_uiVPosRlyH;
					dVPlus = dGet_volt();
					m_uiRelay = m_uiVNegRlyH;
					dVNeg = dGet_volt();
					strRet = "(vH = " + strFmt_value(Math.Abs(dVPlus - dVNeg) / 2.0) + ", gain=2.5)<br>"
					+ "VH+ = " + strFmt_value(dVPlus) + ", VH- = " + strFmt_value(dVNeg) + "<br>";
				}
				if((m_iTestPartWinding2H != 0) && (m_uiVPosRlyHWinding2 != 0))
				{
					m_eVM = eVoltMeasurement.VH1;
				}
				else if (m_uiVPosRlyX != 0)
				{
					m_eVM = eVoltMeasurement.VX;
				}
				else
				{
					m_eVM = eVoltMeasurement.VH;
				}
			}
			else if (m_eVM == eVoltMeasurement.VH1)
			{
				m_uiRelay = m_uiVPosRlyHWinding2;
				dVPlus = dGet_volt();
				m_uiRelay = m_uiVNegRlyHWinding2;
				dVNeg = dGet_volt();
				strRet = "(vH1 = " + strFmt_value(Math.Abs(dVPlus - dVNeg) / 2.0) + ", gain=2.5)<br>"
				+ "VH1+ = " + strFmt_value(dVPlus) + ", VH1- = " + strFmt_value(dVNeg) + "<br>";
				if (m_uiVPosRlyX != 0)
				{
					m_eVM = eVoltMeasurement.VX;
				}
				else
				{
					m_eVM = eVoltMeasurement.VH;
				}
			}
			else if (m_eVM == eVoltMeasurement.VX)
			{
				m_uiRelay = m_uiVPosRlyX;
				dVPlus = dGet_volt();
				m_uiRelay = m_uiVNegRlyX;
				dVNeg = dGet_volt();
				strRet = "(vX = " + strFmt_value(Math.Abs(dVPlus - dVNeg) / 2.0) + ", gain=2.5)<br>"
				+ "VX+ = " + strFmt_value(dVPlus) + ", VX- = " + strFmt_value(dVNeg) + "<br>";
				if ((m_iTestPartWinding2X != 0) && (m_uiVPosRlyXWinding2 != 0))
				{
					m_eVM = eVoltMeasurement.VX1;
				}
				else if (m_uiVPosRlyH != 0)
				{
					m_eVM = eVoltMeasurement.VH;
				}
				else
				{
					m_eVM = eVoltMeasurement.VX;
				}
			}
			else if (m_eVM == eVoltMeasurement.VX1)
			{
				m_uiRelay = m_uiVPosRlyXWinding2;
				dVPlus = dGet_volt();
				m_uiRelay = m_uiVNegRlyXWinding2;
				dVNeg = dGet_volt();
				strRet = "(vX1 = " + strFmt_value(Math.Abs(dVPlus - dVNeg) / 2.0) + ", gain=2.5)<br>"
				+ "VX1+ = " + strFmt_value(dVPlus) + ", VX1- = " + strFmt_value(dVNeg) + "<br>";
				if (m_uiVPosRlyH != 0)
				{
					m_eVM = eVoltMeasurement.VH;
				}
				else
				{
					m_eVM = eVoltMeasurement.VX;
				}
			}
			return strRet;
		}


		/// <summary>
		/// format volt value using the different LSBs available for H/X volt reading, then convert to single precision.
		/// </summary>
		public string strFmt_value(double dV)
		{
			string strRet;

			switch(m_uCurrentCtrlLevel)
			{
				case (int)eADCChannel.CURRENT_10_MA:	// 10 mA
				default:
					strRet = dV.ToString("N4", clsLibMain.s_nfiUS);
					break;
				case (int)eADCChannel.CURRENT_100_MA:	// 0.1 A
					strRet = dV.ToString("N5", clsLibMain.s_nfiUS);
					break;
				case (int)eADCChannel.CURRENT_1_A:	// 1 A
					strRet = dV.ToString("N6", clsLibMain.s_nfiUS);
					break;
				case (int)eADCChannel.CURRENT_10_A:	// 10 A
					strRet = dV.ToString("N7", clsLibMain.s_nfiUS);
					break;
			}

			return strRet;
		}


		/// <summary>
		/// convert ADC to dI (amps) for the active I source
		/// </summary>
		/// <returns>current in amps as double</returns>
		public double dGet_current( uint uiCnts )
		{
			double dI = 0.0;
			// for MTO720
			if ( !m_bMTO50A )
			{
				if( m_uCurrentCtrlLevel == (int)eADCChannel.CURRENT_10_MA )
				{       // 10 mA range
					dI = (double) uiCnts * (double) c_fCal10mADef / 16777216.0;     // 2^24
				}
				else if( m_uCurrentCtrlLevel == (int)eADCChannel.CURRENT_100_MA )
				{       // 100 mA range
					dI = (double) uiCnts * c_fCal100mADef / 16777216.0;     // 2^24
				}
				else if( m_uCurrentCtrlLevel == (int)eADCChannel.CURRENT_1_A )
				{       // 1 A range
					dI = (double) uiCnts * c_fCal1ADef / 16777216.0;     // 2^24
				}
				else if( m_uCurrentCtrlLevel == (int)eADCChannel.CURRENT_10_A )
				{       // 10 A range
					dI = (double) uiCnts * c_fCal10ADef / 16777216.0;     // 2^24
				}
			}
			else
			{	// for MTO800 50A
				if( m_uCurrentCtrlLevel == (int)eADCChannel.CURRENT_10_MA)
				{       // 10 mA range
					dI = (double) uiCnts * c_fCal10mADef50A / 16777216.0;     // 2^24
				}
				else if( m_uCurrentCtrlLevel == (int)eADCChannel.CURRENT_100_MA)
				{       // 100 mA range
					dI = (double) uiCnts * c_fCal100mADef50A / 16777216.0;     // 2^24
				}
				else if( m_uCurrentCtrlLevel == (int)eADCChannel.CURRENT_1_A)
				{       // 1 A range
					dI = (double) uiCnts * c_fCal1ADef50A / 16777216.0;     // 2^24
				}
				else if( m_uCurrentCtrlLevel == (int)eADCChannel.CURRENT_10_A)
				{       // 10 A range
					dI = (double) uiCnts * c_fCal10ADef50A / 16777216.0;     // 2^24
				}
			}
			return dI;

		}

		/// <summary>
		/// return ADC count values after simulating a 32bit low gain waveform
		/// </summary>
		public uint uiGet_volt_counts()
		{
			uint uiRet = 0;

			double dVolt = dGet_volt();
			uiRet = uiConv_volts_to_counts_ch1(dVolt);

			if(m_iSimulate == (int)eSimulateNumbers.SIM_NUM_DOESNT_SETTLE)
			{       // scale the volt counts by 0.6 for a while so the reading doesn't settle
				if(m_iSettledCounts > c_iCountsToSettleStartFW)
				{
					if(m_iUnsettledCounts < c_iCountsToSettleStartFW)
					{
						uiRet = (uint) ((float) uiRet * 0.6f );
						m_iUnsettledCounts++;
					}
					else
					{
						m_iSettledCounts = 0;
						m_iUnsettledCounts = 0;
					}
				}
				else
				{
					m_iSettledCounts++;
				}
			}
			return uiRet;
		}


		/// <summary>
		/// Return I ADC counts using a 32bit low gain waveform
		/// </summary>
		public uint uiGet_current_counts()
		{
			uint uiRet = 0;
			float fI;

			switch( m_uCurrentCtrlLevel)
			{
				case (int)eADCChannel.CURRENT_10_MA:
				{       // 10 mA range
					if( !m_bMTO50A )
					{
						fI = 10.0f / 1000.0f;
					}
					else
					{
						fI = 100.0f / 1000.0f;
					}
					break;
				}
				case (int)eADCChannel.CURRENT_100_MA:
				{       // 100 mA range
					if( !m_bMTO50A )
					{
						fI = 100.0f / 1000.0f;
					}
					else
					{
						fI = 1000.0f / 1000.0f;
					}
					break;
				}
				case (int)eADCChannel.CURRENT_1_A:
				{       // 1 A range
					if( !m_bMTO50A )
					{
						fI = 1000.0f / 1000.0f;
					}
					else
					{
						fI = m_fMaxCurrent;
					}
					break;
				}
				case (int)eADCChannel.CURRENT_10_A:
				{       // 10 A range
					if( !m_bMTO50A )
					{
						fI = m_fMaxCurrent;
					}
					else
					{
						fI = m_fMaxCurrent;
					}
					break;
				}
				default:
				{
					fI = 0;
					break;
				}
			}
			uiRet = uiConv_current_to_counts_ch3(fI * m_fPct );

			// increase the current counts as each tap is selected - just so do something.
			if (m_iTapIndex > 0)
			{
				uiRet += (uint)(uiRet * (c_dPctTapDiff * m_iTapIndex));
				if (m_iTestPartH != 0)
				{
					uiRet += (uint)(uiRet * (c_dPctTapDiff / m_iTestPartH));
				}
				else if (m_iTestPartX != 0)
				{
					uiRet += (uint)(uiRet * (c_dPctTapDiff / m_iTestPartX));
				}
			}

			return uiRet;
		}


		/// <summary>
		/// convert simulated volts to ADC counts after adjusting for the simulated gain
		/// </summary>
		private uint uiConv_volts_to_counts_ch1( double dVolt )
		{
			double dCnts = 0;

			if( ( ( m_uVoltGain & (int)eVoltGain.VOLTAGE_GAIN_LOW ) != 0 ) || ( m_uVoltGain == 0 ) )
			{       // low gain CH1
				dCnts = ( dVolt + 25 ) * 16777216.0 / 50;    // 2^24
			}
			else if( ( m_uVoltGain == (int)eVoltGain.VOLTAGE_GAIN_MEDIUM ) ||
					 ( m_uVoltGain == (int)eVoltGain.VOLTAGE_GAIN_HIGH ) )
			{       // high gain CH1
				dCnts = ( dVolt + 2.5 ) * 16777216.0 / 5;    // 2^24
			}

			return (uint) dCnts;
		}


		/// <summary>
		/// convert I to counts for channel 3
		/// </summary>
		private uint uiConv_current_to_counts_ch3( double dI )
		{
			double dCnts = 0;

			if( !m_bMTO50A )
			{
				if( m_uCurrentCtrlLevel == (int)eADCChannel.CURRENT_10_MA)
				{       // very low current range
					dI *= 1000.0;     // convert from A to mA
					dCnts = dI * 16777216.0 / (double) c_fCal10mADef;     // 2^24
				}
				else if ( m_uCurrentCtrlLevel == (int)eADCChannel.CURRENT_100_MA )
				{       // low current range
					dI *= 1000.0;     // convert from A to mA
					dCnts = dI * 16777216.0 / (double) c_fCal100mADef;     // 2^24
				}
				else if ( m_uCurrentCtrlLevel == (int)eADCChannel.CURRENT_1_A )
				{       // high current range
					dCnts = dI * 16777216.0 / (double) c_fCal1ADef;     // 2^24
				}
				else if ( m_uCurrentCtrlLevel == (int)eADCChannel.CURRENT_10_A )
				{       // high current range
					dCnts = dI * 16777216.0 / (double) c_fCal10ADef;     // 2^24
				}
			}
			else
			{	// MTO800 - 50/0.5 A outputs are different
				if( m_uCurrentCtrlLevel == (int)eADCChannel.CURRENT_10_MA )
				{       // very low current range
					dI *= 1000.0;     // convert from A to mA
					dCnts = dI * 16777216.0 / (double) c_fCal10mADef50A;     // 2^24
				}
				else if( m_uCurrentCtrlLevel == (int)eADCChannel.CURRENT_100_MA )
				{       // low current range
					dCnts = dI * 16777216.0 / (double) c_fCal100mADef50A;     // 2^24
				}
				else if( m_uCurrentCtrlLevel == (int)eADCChannel.CURRENT_1_A )
				{       // high current range
					dCnts = dI * 16777216.0 / (double) c_fCal1ADef50A;     // 2^24
				}
				else if( m_uCurrentCtrlLevel == (int)eADCChannel.CURRENT_10_A )
				{       // high current range
					dCnts = dI * 16777216.0 / (double) c_fCal10ADef50A;     // 2^24
				}
			}
			return (uint) dCnts;
		}


		/// <summary>
		///        convert mux setting to counts
		/// </summary>
		public uint uiGet_ch2_cnts()
		{
			uint uiRet;
			double dVx;

			dVx = 5.0d;
			switch (m_uMux & 7)
			{
				case 0:
				case 1:
					dVx = dVx / 11.0;		// = 0.4545 - mux pass thru - resistive divider
					break;
				case 2:
					dVx = dVx / 11.0;		// resistive divider
					break;
				case 3:
					dVx = dVx / 21.0;		// buffered
					break;
				case 4:
					dVx = dVx / 3.0;		// buffered
					break;
				case 5:
					dVx = dVx / 4.32;		// resistive divider
					break;
			}
			uiRet = (uint) ( ( dVx * 16777216.0 ) / 2.5 );			// 2^24

			return uiRet;
		}


		/// <summary>
		/// convert current ADC counts to m_fIRef and m_fPct
		/// </summary>
		public void vSet_current( uint uiCnts )
		{
			m_fIRef = (float) uiCnts * 5.0f / 65535.0f;         // fIRef is reference voltage to the I amp
			m_fPct = m_fIRef / c_fMaxIRef;
		}


		/// <summary>
		/// set n to tap with string matching 'nom'
		/// </summary>
		public void vSet_nom_tap( string strTapDesc )
		{
			char[] chSep = new char[] { ',' };
			string[] saDesc;

			m_iNomTapIndex = 0;

			saDesc = strTapDesc.Split( chSep );
			for( int i = 0; i < saDesc.Length; i++ )
			{
				if( saDesc[ i ].ToUpper().IndexOf( "NOM" ) >= 0 )
				{
					m_iNomTapIndex = i;
					break;
				}
			}
		}


		/// <summary>
		/// set relay - strip out current control
		/// </summary>
		public void vSet_relay( uint uiRelay )
		{
			uint uiCCR;

			// for MTO720
			if (!m_bMTO50A)
			{
				uiCCR = (uint)(eControlRelay.ICTRL_RLY_L_BIT | eControlRelay.ICTRL_RLY_H_BIT);          // strip out the current control bits
			}
			else
			{
				uiCCR = (uint)eControlRelay.ICTRL_RLY_RNG_BIT;          // MTO-800 only strip out Ch 3 range bit
			}
			m_uiRelay = uiRelay & ~uiCCR;
		}


		/// <summary>
		/// set given VH, VX with a relay chosen from the H/X side values
		/// </summary>
		public void vSet_voltage( uint uValue )
		{
				if( m_bMTO50A && ( uValue != 0 ) )
				{   // for MTO-800 & 50A, do not write if the value is 0 - this forces the 50A output
					float fCorr;

					switch (m_uCurrentCtrlLevel)
					{
						case 2:
							fCorr = 0.941f;
							break;
						case 4:
							fCorr = 0.942f;
							break;
						case 8:
							fCorr = 0.927f;
							break;
						default:
							fCorr = 0.92f;
							break;
					}
					float v = (float) uValue / 65535.0f * 2.5f / fCorr;        // 50A MAX
					float vv = (v / m_fHWCorrFactor - m_fVoxMinAdj) * (m_fVoxMaxCurrentOutput * m_fVoxIRating);
					if (vv > 0)
					{
						m_fPct = vv / m_fMaxCurrent;
					}
					else
					{
						m_fPct += 0.01f;
					}
				}
		}

		/// <summary>
		/// Set the maximum current available to simulate the VOX controls
		/// </summary>
		public void vSet_max_current(string strICtrlLevel, float fMaxI )
		{
			switch (strICtrlLevel)
			{
				case "H":
					m_fMaxCurrent = fMaxI;
					break;
				case "MH":
					m_fMaxCurrent = 10f;
					break;
				case "ML":
					m_fMaxCurrent = 1f;
					break;
				case "L":
					m_fMaxCurrent = 0.1f;
					break;
				default:
					m_fMaxCurrent = 1f;
					break;
			}
		}

	}
}
