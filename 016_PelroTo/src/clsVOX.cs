using System;

namespace PelroTo
{
    public class clsVOX
    {
        // c_fHWCorrFactor is used to correct for the fact that current into the MTO is 3/5ths
        // of the current out of the VOX threshold output due to the discharge
        // resistor value in the FIM interface cable during actual operation.
        // It is needed for both Alarm and Discharge settings, while the fVoxMinAdj is
        // used only for Discharge Current threshold settings.

        public const float c_fHWCorrFactor = 1.66f;

        public const float c_fVoxMaxCurrentOutput = 1.25f;
        public const float c_fVoxMinAdj = 0.6f;

        public const UInt16 c_uModule1A = 0x0010;
        public const UInt16 c_uModule1BCD = 0x0020;
        public const UInt16 c_uModule2A = 0x0040;
        public const UInt16 c_uModule2BCD = 0x0080;

        public const float c_fModule1ACurrentRating = 3.75f;
        public const float c_fModule1BCDCurrentRating = 22.5f;
        public const float c_fModule2ACurrentRating = 7.5f;
        public const float c_fModule2BCDCurrentRating = 22.5f;

        public const float c_fInitCorrFact = 1.0f;

        /// <summary>
        /// Bit field of the enabled current output modules.
        /// </summary>
        static UInt16 s_uModulesEnabled = ((UInt16)(c_uModule1A | c_uModule1BCD | c_uModule2A | c_uModule2BCD));


        /// <summary>
        /// Current enabled modules bit field.
        /// </summary>
        public static UInt16 ModulesEnabled
        {
            get { return s_uModulesEnabled; }
            set { s_uModulesEnabled = value; }
        }
        
        /// <summary>
        /// Calculates the maximum output of the current settings from the DAC to the VOX current unit.
        /// </summary>
        /// <param name="uModules">Modules enabled bit field.</param>
        /// <returns> Returns the maximum output of the DAC to VOX interface of the enabled modules.</returns>
        public static float fGet_max_current(UInt16 uModules)
        {
            return fGet_I_rating(uModules);
        }


        /// <summary>
        /// Uses the enabled modules and current to calculate the DAC setting required 
        /// to output the given current.
        /// </summary>
        /// <param name="fI">
        ///   Current output attempting to achieve.
        /// </param>
        /// <param name="uModules">Modules enabled.</param>
        /// <returns>DAC voltage setting.</returns>
        public static float fGet_DAC_setting(float fI, UInt16 uModules)
        {
            float fRet;
            float fMaxI;

            fMaxI = fGet_I_rating(uModules);

            if ((fMaxI != 0) && (fI != 0))
            {
                fRet = ((fI / (fMaxI * c_fVoxMaxCurrentOutput)) + c_fVoxMinAdj) * c_fHWCorrFactor;
            }
            else
            {
                fRet = 0;
            }

            return fRet;
        }


        public static float fGet_Volts(UInt16 uCnts, UInt16 uModules)
        {
            float fVolts = 0;

            float fDAC_Voltage = ((float)uCnts * 2.5f) / ((float)65535);

            fVolts = (fDAC_Voltage / c_fHWCorrFactor - c_fVoxMinAdj ) * ( c_fVoxMaxCurrentOutput * fGet_I_rating(uModules) );

            return fVolts;
        }


        public static float fGet_I_rating(UInt16 uModules)
        {
            float fRetVal = 0.0f;

            if ((uModules & c_uModule2BCD) == c_uModule2BCD)
            {
                fRetVal += c_fModule2BCDCurrentRating; 
            }
            if ((uModules & c_uModule2A) == c_uModule2A)
            {
                fRetVal += c_fModule2ACurrentRating; 
            }
            if ((uModules & c_uModule1BCD) == c_uModule1BCD)
            {
                fRetVal += c_fModule1BCDCurrentRating; 
            }
            if ((uModules & c_uModule1A) == c_uModule1A)
            {
                fRetVal += c_fModule1ACurrentRating; 
            }
            return fRetVal;
        }

        public static float fGet_pct(UInt16 uCnts,float fMaxI)
        {
            float fRetVal;
            float fVolts;


            float fDAC_Voltage = ((float)uCnts * 2.5f) / ((float)65535);
            
            fVolts = (fDAC_Voltage / c_fHWCorrFactor - c_fVoxMinAdj ) * ( c_fVoxMaxCurrentOutput * fGet_I_rating(clsVOX.ModulesEnabled) );

            fRetVal = (((float)fVolts) / fMaxI) * 100;
     
            
            return fRetVal;
        }

        public static ushort uCalc_DAC_cnts(float fI)
        {
            clsLog.vLog("      clsVOX.uCalc_DAC_cnts(): fI = " + fI.ToString( "N3" ) );
            clsLog.vLog("          s_fCorrFact = " + s_fCorrFact.ToString("N3"));

            fI = (float)Math.Abs(fI);
            float fDac = fGet_DAC_setting(fI, ModulesEnabled);
            
            float fValue = 65535 * fDac / 2.5f;  // Calculate base on output range
            clsLog.vLog("          fDac = " + fDac.ToString("N3"));
            clsLog.vLog("          fValue (counts), before correction = " + fValue.ToString("N3"));

            // Apply our correction value...

            fValue = fValue * s_fCorrFact;
            clsLog.vLog("          fValue (counts), with s_fCorrFact = " + fValue.ToString("N3"));


            uint uiValue = (uint) fValue;

            s_uiCalcCnts = uiValue;

            // Bug_053: Default calibration
            // coefficients should be 1.0 instead of 1.25.

            // We don't expect to get values under 15,000 on any DAC.
            // This prevents possible multiplication errors at the last
            // minute during test procedures.

            if( uiValue >= 64000 )	// do not exceed 64000 to prevent multiplication errors
                uiValue = 0;

            else if (uiValue < 15000) uiValue = 15000;					//Bug_026
            clsLog.vLog("          Final counts = " + uiValue.ToString() );

            return ((ushort)uiValue);
        }


        //  Calculate and enforces a value to a 15K minimum,
        //  but does not adjust the correction factor.

        public static ushort uCalc_DAC_cnts_raw(float fI)
        {
            clsLog.vLog("      clsVOX.uCalc_DAC_cnts_raw(): fI = " + fI.ToString( "N3" ) );

            float fDac = fGet_DAC_setting(fI, ModulesEnabled);
            
            float fValue = 65535 * fDac / 2.5f;  // Calculate base on output range

            clsLog.vLog("          fDac = " + fDac.ToString("N3"));
            clsLog.vLog("          fValue (counts) = " + fValue.ToString("N3"));

            ushort uValue = (ushort) fValue;

            // We don't expect to get values under 15,000 on any DAC.
            // This prevents possible multiplication errors at the last
            // minute during test procedures.

            if (uValue < 15000) uValue = 15000;
            clsLog.vLog("          Final counts = " + uValue.ToString() );

            return ((ushort) uValue);
        }

        public static ushort s_uMaxCnts = 0;

        public static float s_fCorrFact = 1.0f;
        public static bool s_bHaveCorrFact = false;

        public static uint s_uiCalcCnts = 0;

        public static void vReset()  
        {
            s_fCorrFact = 1.0f;
            s_bHaveCorrFact = false;
            s_uMaxCnts = 0;
        }

    }
}
