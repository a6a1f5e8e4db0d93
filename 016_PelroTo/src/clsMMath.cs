/*
 * Static helpers that turn raw converter counts into calibrated voltage, current, temperature and
 * resistance values, turn voltage and current set points into 16-bit counts and back, and format
 * readings as text. Many results depend on global settings read at call time, chiefly whether
 * Program.s_eMTOType is MTO_250, plus the channel, mux and current-control fields of
 * Program.s_clsIO and the calibration values in Program.clsEEPrm, so those must be set before any
 * scaling call. dScaleData_1 and dScaleData_3 record the calibration factor they used in the
 * shared s_fCalibFactor. Display text comes from strFmt_resistance, which can pick units and then
 * hands off to strFmt_value; eGet_I_units and the mA/A scale helpers apply the same rule for
 * choosing milliamps.
 */
using System;
using DorroNix;

namespace PelroTo
{
    /// <summary>
    /// Label: Math
    /// </summary>
    public class clsMMath
    {
        // 10K values of Resistance 1 and input voltage for calculating temperature
        public const double c_dR1  = 10000;
        /// <summary>
        /// c_dVin is also the reference in dScaleData_2, where a count of 16777216 maps to 2.5 V
        /// before any channel multiplier.
        /// </summary>
        public const double c_dVin = 2.5;

        // coefficients for temperature calculation
        public const double c_dA = 0.00112342020909329;
        /// <summary>
        /// In dCalcTemp, c_dA is the constant term and c_dB, c_dC and c_dD multiply the first,
        /// third and fifth powers of the natural log of the computed resistance.
        /// </summary>
        public const double c_dB = 0.000235190853350949;
        public const double c_dC = 8.10143544731652E-08;
        public const double c_dD = 1.66829622358159E-11;

        // Check for I value in range
        public static bool s_bError    = false;
        public static string s_strErrMsg = "";

        /// <summary>
        /// Holds the factor used by the latest dScaleData_1 or dScaleData_3 call, so callers can
        /// read it back after scaling; it is 0 when dScaleData_1 found no matching range.
        /// </summary>
        public static float s_fCalibFactor = 0;

        /// <summary>
        /// Label: Calculate Average
        /// Returns the average
        /// </summary>
        public static double dAverage(double[] darrData)
        {
            // An empty array returns 0 rather than dividing by zero; a null array throws when
            // Length is read.
            double dRetVal;
            double dSum = 0;

            if (darrData.Length > 0)
            {
                for (int i = 0; i < darrData.Length; i++)
                {
                    dSum += darrData[i];
                }

                dRetVal = dSum / darrData.Length;
            }
            else
            {
                dRetVal = 0;
            }

            return dRetVal;
        }

        /// <summary>
        /// Twice the standard deviation of the data about dAvg.
        /// </summary>
        public static double dStdDev(double[] darrData, double dAvg)
        {
            // Divides by the count n, not n - 1, then doubles the root: for {1, 3} with dAvg 2 the
            // squares sum to 2, divided by 2 gives 1, so the result is 2.
            double dRetVal = 0;
            double dStdDev;

            if (darrData.Length > 0)
            {
                // Sum of squared deviations
                for (int iCnt = 0; iCnt < darrData.Length; iCnt++)
                {
                    dRetVal += (darrData[iCnt] - dAvg) * (darrData[iCnt] - dAvg);
                }
                dRetVal /= darrData.Length;

                // SQRT
                dStdDev = Math.Sqrt(dRetVal) * 2;

            }
            else
            {
                dStdDev = 0;
            }
            return dStdDev;
        }
        /// <summary>
        /// Twice the standard deviation of the first uCnt data points about dAvg.
        /// </summary>
        public static double dStdDev(double[] darrData, double dAvg, ushort uCnt)
        {
            // Only the first uCnt elements are used, so uCnt may be smaller than the array; a uCnt
            // larger than the array length throws IndexOutOfRangeException.
            double dRetVal = 0;
            double dStdDev;

            if (uCnt > 0)
            {
                // Sum of squared deviations
                for (int iCnt = 0; iCnt < uCnt; iCnt++)
                {
                    dRetVal += (darrData[iCnt] - dAvg) * (darrData[iCnt] - dAvg);
                }
                dRetVal /= uCnt;

                // SQRT
                dStdDev = Math.Sqrt(dRetVal) * 2;

            }
            else
            {
                dStdDev = 0;
            }
            return dStdDev;
        }

        /// <summary>
        /// Label: Math Processing, Scale the data
        /// Does scale of the input to the ADC
        /// </summary>
        public static double dScaleData_1(double dData, ushort uRefGain)
        {
            double dRetVal = 0.0;
            float fCalibFactor = 0;

            // Determine internal reference and PGA
            if (Program.s_eMTOType != eMTOType.MTO_250)
            {
                // Bit 0x40 is tested before the exact 0x80 match, so 0xC0 selects the 25 V factor,
                // while any other value without 0x40, such as 0x90, leaves the factor at 0.
                if ((uRefGain & 0x40) != 0 || uRefGain == 0)
                {
                    fCalibFactor = Program.clsEEPrm.m_fCal25V;
                }
                else if (uRefGain == 0x80)
                {
                    fCalibFactor = Program.clsEEPrm.m_fCal2_5V;
                }
            }

            // Special VOX handling - also account for test configuration
            else
            {
                // On MTO_250 the range also depends on the selected channel; channels other than 1
                // and 4 leave the factor at 0.
                if (Program.s_clsIO.m_uChannel == 1)
                {
                    if ((uRefGain & 0x40) != 0 || uRefGain == 0)
                    {
                        fCalibFactor = Program.clsEEPrm.m_fCal25V;
                    }
                    else if (uRefGain == 0x80)
                    {
                        fCalibFactor = Program.clsEEPrm.m_fCal2_5V;
                    }
                }
                else if (Program.s_clsIO.m_uChannel == 4)
                {
                    // On channel 4, bit 0x10 wins over 0x40, so 0x50 selects the 2.5 V low-side
                    // factor.
                    if ((uRefGain & 0x10) != 0)
                    {
                        fCalibFactor = Program.clsEEPrm.m_fCal2_5V_LowSide;
                    }
                    else if ((uRefGain & 0x40) != 0 || uRefGain == 0)
                    {
                        fCalibFactor = Program.clsEEPrm.m_fCal25V_LowSide;
                    }
                }
            }

            s_fCalibFactor = fCalibFactor;

            // A zero factor means no range matched, and the result stays 0.0.
            if (fCalibFactor != 0)
            {
                // Maps counts onto a span centred on zero: with factor F, count 0 gives -F,
                // 8388608 gives 0 and 16777216 gives +F.
                dRetVal = dData * (fCalibFactor * 2) / 16777216.0 - fCalibFactor;
            }

            return dRetVal;
        }

        /// <summary>
        /// Label: Math Processing, Scale the data
        /// Does scale of the input to the ADC
        /// </summary>
        public static double dScaleData_2(double dData)
        {
            // Scales the count to volts against c_dVin; for example 8388608 counts give 1.25 V,
            // which becomes 13.75 V on mux 0 or 1 after the multiplier of 11.
            double dRetVal = (double)dData * c_dVin / 16777216.0;

            // Special scaling if 24V channel
            switch (Program.s_clsIO.Mux & 0x07)
            {
                // 24V channel
                case 0:
                case 1:
                    dRetVal *= 11;
                    break;

                // 12V channel
                case 2:
                    if (Program.s_eMTOType != eMTOType.MTO_250)
                    {
                        dRetVal *= 21;
                    }
                    else
                    {
                        dRetVal *= 12;
                    }
                    break;

                // 48V channel
                case 3:
                    if (Program.s_eMTOType != eMTOType.MTO_250)
                    {
                        dRetVal *= 21;
                    }
                    else
                    {
                        dRetVal *= 43;
                    }
                    break;

                // Low side voltage drop
                case 4:

                    // On other unit types mux 4 applies no multiplier.
                    if (Program.s_eMTOType == eMTOType.MTO_250)
                    {
                        dRetVal *= 3;
                    }
                    break;

                // Low side voltage drop 10V test
                case 5:
                    dRetVal *= 4.32d;
                    break;
            }

            return dRetVal;
        }

        /// <summary>
        /// Label: Math Processing, Scale the data
        /// Does scale of the input current to the ADC
        /// </summary>
        public static double dScaleData_3(double dData, ushort uIRef)
        {
            double dRetVal = 0;

            // Decode the test current level bits
            uIRef &= 0x0F;

            if (uIRef == 1)
            {
                s_fCalibFactor = Program.clsEEPrm.m_fCalICtrlLevLow;
                dRetVal = dData * Program.clsEEPrm.m_fCalICtrlLevLow / 16777216.0;
            }
            else if (uIRef == 2)
            {
                s_fCalibFactor = Program.clsEEPrm.m_fCalICtrlLevMedLow;
                dRetVal = dData * Program.clsEEPrm.m_fCalICtrlLevMedLow / 16777216.0;
            }
            else if (uIRef == 4)
            {
                s_fCalibFactor = Program.clsEEPrm.m_fCalICtrlLevMedHi;
                dRetVal = dData * Program.clsEEPrm.m_fCalICtrlLevMedHi / 16777216.0;
            }
            else if (uIRef == 8)
            {
                // use 25A calibration factor if 25A command file setting
                if (Program.s_clsCfg.m_fMaxCurrent == 25)
                {
                    s_fCalibFactor = Program.clsEEPrm.m_fCalICtrlLevHi25A;
                }
                else
                {
                    s_fCalibFactor = Program.clsEEPrm.m_fCalICtrlLevHi;
                }

                dRetVal = dData * s_fCalibFactor / 16777216.0;
            }

            return dRetVal;
        }

        /// <summary>
        /// Label: Math Processing, Scale the data
        /// Does scale of the input current to the ADC
        /// </summary>
        public static double dScaleData_3_raw(double dData)
        {
            double dRetVal = 0;

            // Returns the count as a fraction of 16777216, with no calibration factor applied.
            dRetVal = dData /
                16777216.0;

            return dRetVal;
        }

        /// <summary>
        /// Label: Math Processing, Scale the data
        /// Does scale of the input current to the ADC
        /// </summary>
        public static double dScaleData_4(double dData)
        {
            // Maps 0 counts to -20, 8388608 to 5 and 16777216 to 30.
            double dRetVal = dData * 50.0 / 16777216.0 - 20;

            return dRetVal;
        }

        /// <summary>
        /// Label: Math Processing, Scale the AD 7739 Voltage Data
        /// Does scale of the input to the ADC
        /// </summary>
        public static double dScale_AD7739_Data_1(double dData, float fVoltCalFactor,
            double dADCFullRange)
        {
            double dRetVal = 0.0;

            // Same span centred on zero as dScaleData_1, but the caller supplies the factor and
            // the full-range count: with factor 2.5 and range 65536, a count of 32768 gives 0.
            dRetVal = dData * (fVoltCalFactor * 2) / dADCFullRange - fVoltCalFactor;

            return dRetVal;
        }

        /// <summary>
        /// Label: Math Processing, Scale the AD 7739 Current Data
        /// Does scale of the input current to the ADC
        /// </summary>
        public static double dScale_AD7739_Data_3(double dData, float fICalibFactor,
            double dADCFullRange)
        {
            double dReturn = 0;

            // Scales linearly against a fixed 32768 divisor, so a count of 32768 returns
            // fICalibFactor itself.
            dReturn = dData * fICalibFactor / 32768.0;

            return dReturn;
        }

        /// <summary>
        /// Label: Calculate Temp
        /// Precondition: 10K Resistor and input Voltage are constant
        /// </summary>
        public static double dCalcTemp(double dVolt)
        {
            double dRetVal;
            // Solves the divider for the unknown resistance against c_dR1: at 1.25 V, c_dVin /
            // dVolt - 1 is 1, so the resistance is 10000 and its natural log is about 9.21.
            double dLogArg = (c_dR1) / (c_dVin / dVolt - 1);

            // Natural log
            double dLogArg1 = Math.Log(dLogArg);

            // Apply model
            dRetVal = c_dA + c_dB * dLogArg1 + c_dC * Math.Pow(dLogArg1, 3.0) +
                c_dD * Math.Pow(dLogArg1, 5.0);

            // Convert to deg C
            dRetVal = 1 / dRetVal - 273.15;

            return dRetVal;
        }

        /// <summary>
        /// MTO_250 units defer to clsVOX for the DAC counts; other units use the linear 5 V to 55 V
        /// mapping.
        /// </summary>
        public static ushort uCalc_power_supply_volt(float fVolt)
        {
            ushort uRetVal;

            // VOX
            if (Program.s_eMTOType == eMTOType.MTO_250)
            {
                uRetVal = clsVOX.uCalc_DAC_cnts(fVolt);
            }

            // 8060/61
            else
            {
                uRetVal = uCalc_cnts_10A(fVolt); // 5-55 = 0-65535  Should Read less than 65535
            }

            return uRetVal;
        }
        public static ushort uCalc_cnts_10A(float fVolt)
        {
            ushort uRetVal;
            // The output span starts at 5 V, so subtracting 5 turns the request into an offset
            // within a 50 V span.
            float fIntermediate = fVolt - 5.0f;      // 5V is base

            // Clip
            if (fIntermediate < 0)
            {
                fIntermediate = 0.0f;
            }

            // Clip
            if (fIntermediate > 50.0f)
            {
                fIntermediate = 50.0f;
            }

            // After clipping, the result stays within 0 to 65535; for 30 V the offset is 25,
            // giving 32767.5, which the cast truncates to 32767.
            uRetVal = (ushort)(65535.0f * fIntermediate /
                50.0f);

            return uRetVal;
        }

        public static float fCalc_power_supply_volt(ushort uVolt)
        {
            float fRetVal;

            // VOX
            if (Program.s_eMTOType == eMTOType.MTO_250)
            {
                // On MTO_250 the clsVOX voltage is divided by the current rating of the enabled
                // modules and multiplied by 100.
                fRetVal = clsVOX.fGet_Volts(uVolt, clsVOX.ModulesEnabled);

                // Compensate for user-level-set output
                fRetVal = fRetVal / clsVOX.fGet_I_rating(clsVOX.ModulesEnabled) * 100;
            }

            // 8060/61
            else
            {
                // Reverses uCalc_cnts_10A for other units: 32767 counts give about 25.0 V of
                // offset and about 30.0 V after the 5 V base.
                fRetVal = (float)uVolt * 50.0F / 65535.0F;
                fRetVal += 5.0F;   // 5.0V base
            }
            return fRetVal;
        }

        public static ushort uCalc_IREF(float fIRef)
        {

            // Maps 0 to 5 onto 0 to 65535 with truncation, so 2.5 gives 32767; no clipping is
            // applied.
            return (ushort)(65535.0 * (double)fIRef / 5.0);

        }
        public static float fCalc_IREF(ushort uIRef)
        {
            float fRetVal;

            // Reverses uCalc_IREF: 32767 counts give about 2.5.
            fRetVal = (float)uIRef * 5.0F / 65535.0F;

            return fRetVal;
        }
        public static float fCalc_IREF_from_I(double dI, float fIREF)
        {
            float fRetVal = 0;

            // Reads the current-control bits from Program.s_clsIO; the divisor depends on the
            // level, so with dI 5 and fIREF 2, level 2 gives 0.1 and level 4 gives 10.
            switch (Program.s_clsIO.m_uIControl & 0x0F)
            {
                case 1:
                    fRetVal = (float)(dI / 10 * fIREF);
                    break;
                case 2:
                    fRetVal = (float)(dI / 100 * fIREF);
                    break;
                case 4:
                    fRetVal = (float)(dI / 1 * fIREF);
                    break;
                case 8:
                    fRetVal = (float)(dI / 10 * fIREF);
                    break;
                // Level 0 and any combined or unknown bits return 0.
                case 0:
                default:
                    break;
            }

            return fRetVal;
        }

        public static float fCalc_IREF_from_I(double dI, float fIREF, ushort uICtrl)
        {
            float fRetVal = 0;

            // Unlike the other overload, uICtrl is not masked, so a value such as 0x11 falls to
            // the default and returns 0.
            switch (uICtrl)
            {
                case 1:
                    fRetVal = (float)(dI / 10 * fIREF);
                    break;
                case 2:
                    fRetVal = (float)(dI / 100 * fIREF);
                    break;
                case 4:
                    fRetVal = (float)(dI / 1 * fIREF);
                    break;
                case 8:
                    fRetVal = (float)(dI / 10 * fIREF);
                    break;
                case 0:
                default:
                    break;
            }

            return fRetVal;
        }
        /// <summary>
        /// Precondition: All comparisons in mA
        /// </summary>
        public static ushort uCalc_I_counts(float fI)
        {
            // Maps 0 to 22 onto 0 to 65535 with truncation: 11 gives 32767.
            return (ushort)(65535.0 * fI / 22.0);
        }

        public static double dCalc_resistance(double dVpos, double dVNeg, double dI)
        {
            double dResistanceNoGain;
            if (dI != 0)
            {
                double dAverageVoltage;

                // A zero negative reading is treated as single-ended and uses the positive
                // magnitude; otherwise half the difference is used, so +1 and -1 give 1.
                if (dVNeg == 0)
                    dAverageVoltage = Math.Abs(dVpos);
                else
                    dAverageVoltage = Math.Abs(dVpos - dVNeg) / 2.0;

                // With that 1 V and dI 0.5 the base resistance is 2.
                dResistanceNoGain = dAverageVoltage / dI;

                // VOX
                if (Program.s_eMTOType == eMTOType.MTO_250)
                {

                    double dResistanceWithGain;
                    // On MTO_250 the value is adjusted by R·1000 / (1000 - R): 2 becomes about
                    // 2.004, and values above 1000 turn negative and are clipped to 0 below.
                    dResistanceWithGain = (dResistanceNoGain * 1000) / (1000 - dResistanceNoGain);

                    dResistanceNoGain = dResistanceWithGain;
                }
            }
            else
            {
                dResistanceNoGain = 0;
            }

            // Negative results, for example from a negative current, are reported as 0.
            if (dResistanceNoGain < 0)
            {
                dResistanceNoGain = 0;
            }

            return dResistanceNoGain;
        }
        public static ushort uCalc_ISense(ushort uILevel)
        {
            ushort uRetVal = 0;

            // The lowest set bit wins, so 0x06 gives 1; input with none of the four bits returns
            // 0, the same as bit 0x01.
            if ((uILevel & 0x01) != 0)
            {
                uRetVal = 0;
            }
            else if ((uILevel & 0x02) != 0)
            {
                uRetVal = 1;
            }
            else if ((uILevel & 0x04) != 0)
            {
                uRetVal = 2;
            }
            else if ((uILevel & 0x08) != 0)
            {
                uRetVal = 3;
            }

            return uRetVal;
        }
        /// <summary>
        /// Time Format = XX:XX:XX.XXX
        /// </summary>
        public static string strGet_time()
        {
            string strTime;

            // for time stamping data
            DateTime dtNow = DateTime.Now;
            // Uses local time on a 24-hour clock with zero-padded fields, for example
            // 09:05:07.042.
            strTime = dtNow.Hour.ToString("d2") + ":" + dtNow.Minute.ToString("d2") + ":" +
                dtNow.Second.ToString("d2") + "." + dtNow.Millisecond.ToString("d3");

            return strTime;
        }

        public enum eMeasurementUnits
        {
            /// <summary>
            /// Computer selected the measurement units
            /// </summary>
            NONE = 0,            
            
            /// <summary>
            /// Units value = Ohms
             /// </summary>
            OHMS,
            
            /// <summary>
            /// Units value = Milli Ohms
            /// </summary>
            MILLI_OHMS,
            
            /// <summary>
            /// Units value = Micro Ohms
            /// </summary>
            MICRO_OHMS,

            /// <summary>
            /// Amps
            /// </summary>
            AMPS,

            /// <summary>
            /// Milli Amps
            /// </summary>
            MILLI_AMPS
        };


        /// <summary>
        /// Format resistance in the units supplied
        /// </summary>
        /// <param name="dValue">Resistance to scale for display</param>
        /// <param name="eUnits">eMeasurementUnits.OHMS,
        /// eMeasurementUnits.MILLI_OHMS,
        /// eMeasurementUnits.MICRO_OHMS
        /// </param>
        /// <returns></returns>
        public static string strFmt_value(double dValue, eMeasurementUnits eUnits)
        {
            string strValue = "";
            double dTemp;

            try
            {
                // Only micro-ohm, milli-ohm and milliamp units rescale the base value; OHMS, AMPS
                // and NONE use it as given.
                if (eUnits == eMeasurementUnits.MICRO_OHMS)
                {
                    dValue *= 1000000.0;
                }
                else if (eUnits == eMeasurementUnits.MILLI_OHMS)
                {
                    dValue *= 1000.0;
                }
                else if (eUnits == eMeasurementUnits.MILLI_AMPS)
                {
                    dValue *= 1000.0;
                }

                // Precision is chosen from the magnitude, so negative values get the same number
                // of decimals as positive ones.
                dTemp = Math.Abs(dValue);

                // Special cases
                if (eUnits == eMeasurementUnits.AMPS ||
                    eUnits == eMeasurementUnits.MILLI_AMPS)
                {
                    // Current examples: 0.5 A gives "0.500", 5 gives "5.00" and 12.34 gives
                    // "12.3".
                    if (dTemp < 1.0)
                    {
                        strValue = dValue.ToString("0.000");
                    }
                    else if (dTemp < 10.0)
                    {
                        strValue = dValue.ToString("0.00");
                    }
                    else
                    {
                        strValue = dValue.ToString("00.0");
                    }
                }

                // Handle resistance
                else
                {
                    // Resistance example: 0.0123 Ω in MILLI_OHMS becomes 12.3 and formats as
                    // "12.30"; NONE units format 0 as "0.0000".
                    if (dTemp < 1.0)
                    {
                        strValue = dValue.ToString("0.0000");
                    }
                    else if (dTemp < 10.0)
                    {
                        strValue = dValue.ToString("0.000");
                    }
                    else if (dTemp < 100.0)
                    {
                        strValue = dValue.ToString("00.00");
                    }
                    else if (dTemp < 1000.0)
                    {
                        strValue = dValue.ToString("000.0");
                    }
                    else
                    {
                        strValue = dValue.ToString("0000.0");
                    }
                }
            }
            catch
            {
                // Any formatting exception yields "0.0" instead of propagating.
                strValue = "0.0";
            }

            return strValue;
        }

        /// <summary>
        /// Format resistance for presentation
        /// </summary>
        /// <param name="dValue">Computed resistance for a tap</param>
        /// <param name="eUnits">Dynamic resistance units</param>
        /// <returns>Formated resistance value in the specified eUnits</returns>
        private const double c_dMicroOhmDeadBandMin = 0.0009;   // from 0.0001 to fix low resistance display flicker

        private const double c_dMicroOhmDeadBandMax = 0.0020;

        private const double c_dMilliOhmDeadBandMin = 0.9;
        private const double c_dMilliOhmDeadBandMax = 1.010;

        /// <summary>
        /// eUnits is passed by reference: when it arrives as NONE the chosen units are written back
        /// to the caller, and any other value is kept and used as given.
        /// </summary>
        public static string strFmt_resistance(double dValue, ref eMeasurementUnits eUnits)
        {
            string strValue = "";

            // If units = none, then select dynamic units else honor the units specified
            if (eUnits == eMeasurementUnits.NONE)
            {
                // Save units and disable dynamic units
                eMeasurementUnits eTemp = eUnits;
                eUnits = eMeasurementUnits.NONE;

                switch (eTemp)
                {
                    // No display history
                    case eMeasurementUnits.NONE:

                        // Reset to no units but do not format
                        if (dValue == 0.0)
                        {
                            // Same eUnits (just NONE)
                        }

                        // Choose dynamic formating if <crossover point else in micro ohms
                        else if (dValue >= 1)
                        {
                            // Units follow the magnitude: 1 or more is ohms, 0.001 up to 1 is
                            // milliohms, and anything smaller, including negatives, is microohms;
                            // 0.0005 gives MICRO_OHMS and formats as "500.0", while exactly 0
                            // stays NONE.
                            eUnits = eMeasurementUnits.OHMS;
                        }
                        else if (dValue >= 0.001)
                        {
                            eUnits = eMeasurementUnits.MILLI_OHMS;
                        }
                        else
                        {
                            eUnits = eMeasurementUnits.MICRO_OHMS;
                        }

                        break;

                    // Last time was uOhms - check dead band
                    case eMeasurementUnits.MICRO_OHMS:

                        if (dValue > c_dMicroOhmDeadBandMax)
                        {
                            // same as: dR >= 0.001
                            if (dValue >= 1)
                            {
                                eUnits = eMeasurementUnits.OHMS;
                            }
                            else if (dValue >= 0.001)
                            {
                                eUnits = eMeasurementUnits.MILLI_OHMS;
                            }
                        }
                        else
                        {
                            eUnits = eTemp; // hold
                        }

                        break;
                    // Last time was mOhms - check dead band
                    case eMeasurementUnits.MILLI_OHMS:

                        if (dValue > c_dMilliOhmDeadBandMax)
                        {
                            eUnits = eMeasurementUnits.OHMS;
                        }
                        else if (dValue <= c_dMicroOhmDeadBandMin)
                        {
                            eUnits = eMeasurementUnits.MICRO_OHMS;
                        }
                        else
                        {
                            eUnits = eTemp;   // hold
                        }

                        break;
                    // Last time was Ohms
                    case eMeasurementUnits.OHMS:
                        if (dValue <= c_dMilliOhmDeadBandMin)
                        {
                            if (dValue >= 0.001)
                            {
                                eUnits = eMeasurementUnits.MILLI_OHMS;
                            }
                            else
                            {
                                eUnits = eMeasurementUnits.MICRO_OHMS;
                            }
                        }
                        else
                        {
                            eUnits = eTemp;  // hold
                        }

                        break;
                    default:
                        break;
                }
            }

            // Format
            strValue = strFmt_value(dValue, eUnits);

            return strValue;
        }

        public static double dScale_mAmp_to_Amp(ushort uICtrl, double dI)
        {
            double dRetVal = dI;

            // MTO_250 reports milliamps only at level 1, other units at levels 1 and 2;
            // dScale_Amp_to_mAmp and eGet_I_units use the same rule, so conversions in both
            // directions and the display units agree.
            if (Program.s_eMTOType == eMTOType.MTO_250)
            {
                if (uICtrl == 1)
                {
                    dRetVal = dI / 1000.0;
                }
            }
            else
            {
                if (uICtrl == 1 || uICtrl == 2)
                {
                    dRetVal = dI / 1000.0;
                }
            }

            return dRetVal;
        }
        public static double dScale_Amp_to_mAmp(ushort uICtrl, double dI)
        {
            double dRetVal = dI;

            // Reverses dScale_mAmp_to_Amp for the same levels; other levels return dI unchanged.
            if (Program.s_eMTOType == eMTOType.MTO_250)
            {
                if (uICtrl == 1)
                {
                    dRetVal = dI * 1000.0;
                }
            }
            else
            {
                if (uICtrl == 2 || uICtrl == 1)
                {
                    dRetVal = dI * 1000.0;
                }
            }

            return dRetVal;
        }
        /// <summary>
        /// Returns MILLI_AMPS for the same levels that the scale helpers convert, and AMPS for
        /// every other level.
        /// </summary>
        public static eMeasurementUnits eGet_I_units(ushort uICtrl)
        {
            eMeasurementUnits eRetVal = eMeasurementUnits.AMPS;

            if (Program.s_eMTOType == eMTOType.MTO_250)
            {
                if (uICtrl == 1)
                {
                    eRetVal = eMeasurementUnits.MILLI_AMPS;
                }
            }
            else
            {
                if (uICtrl == 1 || uICtrl == 2)
                {
                    eRetVal = eMeasurementUnits.MILLI_AMPS;
                }
            }

            return eRetVal;
        }


    }
}
