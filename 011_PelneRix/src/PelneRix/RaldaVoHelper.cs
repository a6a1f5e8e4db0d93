/*
 * Turns a curve script plus breaker settings into trip-curve point strings, single test currents,
 * lists of allowed settings, labels and flags, and hands every result back as a string, bool or
 * float through return values or out parameters. Each public method in RaldaVoCurveInterpreter
 * forwards to the private nested RaldaVoHelper. For any request that uses the script, the helper
 * builds its own CurveInterpreter, passes the script text to Init, runs RunGetSettings, and then
 * either reads one field of the script parameters or runs a phase or ground curve. No state is
 * kept between calls, so they can be made in any order. The helper methods that drive the
 * interpreter catch every exception and return empty strings, or -1 for test currents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Data.OleDb;

using System.Windows;
using System.Windows.Controls;


namespace PelneRix
{
    /// <summary>
    /// Static entry points, one for each question a caller can ask about a curve script.
    /// CurveScript is always the raw script text that reaches CurveInterpreter.Init. Each method
    /// does one of two things. It can build a RaldaVoCurveInfo from its numeric arguments and ask
    /// the helper for curve points or a test current. Or it can read one named setting and reshape
    /// it into text, a comma-separated list or a bool.
    /// </summary>
    public static class RaldaVoCurveInterpreter
    {
        
        /// <summary>
        /// Builds the phase curve. SensorRating is passed in both rating positions, where the
        /// ground variant passes SensorRating and GroundSensorRating. The two positions that carry
        /// the ground pickup and band in the ground variant are empty strings here. The pickups go
        /// in unchanged, and the helper divides them by 100 when the script's options are in
        /// percent. Points come back as 'x,y;' pairs, or as two empty strings on any failure.
        /// </summary>
        public static void RaldaVoInterface__MakeScriptCurve(string CurveScript, double LT_PU, string LTBand, double ST_PU, string STBand, double INST_PU, string INSTBand, double SensorRating, double FrameSize, double PlugRating, int I2TOpt, out string MinPointsList, out string MaxPointsList)
        {
            RaldaVoCurveInfo inf = new RaldaVoCurveInfo(LT_PU, LTBand, ST_PU, STBand, INST_PU, INSTBand, "", "", SensorRating, SensorRating, PlugRating, FrameSize, I2TOpt);
            MinPointsList = MaxPointsList = "";
            RaldaVoHelper.MakeCurveForRaldaVo(CurveScript, inf, out MinPointsList, out MaxPointsList);
        }

        /// <summary>
        /// Builds the ground curve. The phase pickups are filled with 1 and the phase bands with
        /// empty strings. The ground pickup travels as text made by Gnd_PU.ToString(). The helper
        /// parses it back with DoubleTryParseUnits only when the script's ground pickup options are
        /// in percent.
        /// </summary>
        public static void RaldaVoInterface__MakeGroundScriptCurve(string CurveScript, double Gnd_PU, string GndBand, int I2TOpt, double SensorRating, double GroundSensorRating, double FrameSize, double PlugRating, out string MinPointsList, out string MaxPointsList)
        {
            RaldaVoCurveInfo inf = new RaldaVoCurveInfo(1, "", 1, "", 1, "", Gnd_PU.ToString(), GndBand, SensorRating, GroundSensorRating, PlugRating, FrameSize, I2TOpt);
            MinPointsList = MaxPointsList = "";
            RaldaVoHelper.MakeGroundCurveForRaldaVo(CurveScript, inf, out MinPointsList, out MaxPointsList);
        }

        /// <summary>
        /// Builds the curve from the script's own 'default:' entries rather than from caller
        /// settings. Only the sensor rating comes from the caller. bIsGround selects the ground
        /// curve and also writes the same rating into the ground sensor rating.
        /// </summary>
        public static void RaldaVoInterface__GetDefaultCurve(string CurveScript, double SensorRating, bool bIsGround, out string MinPtsList, out string MaxPtsList)
        {
            MinPtsList = MaxPtsList = "";
            RaldaVoHelper.MakeDefaultCurveForRaldaVo(CurveScript, SensorRating, bIsGround, out MinPtsList, out MaxPtsList);
        }

        /// <summary>
        /// Returns true whenever the selected I2T option string is non-empty, and returns the
        /// string unparsed. A value containing 'none' still gives true here, which differs from
        /// GetI2TEnabledST and GetI2TEnabledGND.
        /// </summary>
        public static bool RaldaVoInterface_GetI2TOptions(string CurveScript, bool bIsGround, out string I2TOptions)
        {
            bool rVal = false;
            I2TOptions = "";
            if(bIsGround)
            {
                RaldaVoHelper.GetSettingsValue(CurveScript, ScriptObjMembers.I2T_OPTIONS_GND, out I2TOptions);
            }
            else
            {
                RaldaVoHelper.GetSettingsValue(CurveScript, ScriptObjMembers.I2T_OPTIONS_PHASE, out I2TOptions);
            }
            if(!string.IsNullOrEmpty(I2TOptions))
            {
                rVal = true;
            }

            return rVal;
        }

        /// <summary>
        /// Expands the long-time pickup option string with ParseParams and joins the choices with
        /// commas. Worked example: 'min:0.5,max:1,step:0.1' yields '0.5,0.6,0.7,0.8,0.9,1.0'. An
        /// empty or unreadable option string yields ''.
        /// </summary>
        public static void RaldaVoInterface__GetLTPickupOptions(string CurveScript, out string ListStr)
        {
            ListStr = "";
            string OptStr = "", UnusedMinMax = "";
            List<string> FormattedOptions = new List<string>();

            RaldaVoHelper.GetSettingsValue(CurveScript, ScriptObjMembers.LT_OPTIONS_PICKUP, out OptStr);
            RaldaVoHelper.ParseParams(OptStr, "", out FormattedOptions, out UnusedMinMax);

            ListStr = RaldaVoHelper.ListToString(FormattedOptions);

        }

        /// <summary>
        /// Same expansion as the long-time list, applied to the short-time pickup options.
        /// </summary>
        public static void RaldaVoInterface__GetSTPickupOptions(string CurveScript, out string ListStr)
        {
            ListStr = "";
            string OptStr = "", UnusedMinMax = "";
            List<string> FormattedOptions = new List<string>();

            RaldaVoHelper.GetSettingsValue(CurveScript, ScriptObjMembers.ST_OPTIONS_PICKUP, out OptStr);
            RaldaVoHelper.ParseParams(OptStr, "", out FormattedOptions, out UnusedMinMax);

            ListStr = RaldaVoHelper.ListToString(FormattedOptions);
        }

        /// <summary>
        /// Same expansion, applied to the instantaneous options string.
        /// </summary>
        public static void RaldaVoInterface__GetInstPickupOptions(string CurveScript, out string ListStr)
        {
            ListStr = "";
            string OptStr = "", UnusedMinMax = "";
            List<string> FormattedOptions = new List<string>();

            RaldaVoHelper.GetSettingsValue(CurveScript, ScriptObjMembers.INST_OPTIONS_PICKUP, out OptStr);
            RaldaVoHelper.ParseParams(OptStr, "", out FormattedOptions, out UnusedMinMax);

            ListStr = RaldaVoHelper.ListToString(FormattedOptions);
        }

        /// <summary>
        /// Same expansion, applied to the ground pickup options.
        /// </summary>
        public static void RaldaVoInterface__GetGndPickupOptions(string CurveScript, out string ListStr)
        {
            ListStr = "";
            string OptStr = "", UnusedMinMax = "";
            List<string> FormattedOptions = new List<string>();

            RaldaVoHelper.GetSettingsValue(CurveScript, ScriptObjMembers.GND_OPTIONS_PICKUP, out OptStr);
            RaldaVoHelper.ParseParams(OptStr, "", out FormattedOptions, out UnusedMinMax);

            ListStr = RaldaVoHelper.ListToString(FormattedOptions);
        }


        /// <summary>
        /// Lists the long-time delay band choices. ParseParams lowercases the whole option string,
        /// so word bands come back in lowercase.
        /// </summary>
        public static void RaldaVoInterface__GetLTCurveOptions(string CurveScript, out string ListStr)
        {
            ListStr = "";
            string OptStr = "", UnusedMinMax = "";
            List<string> FormattedOptions = new List<string>();

            RaldaVoHelper.GetSettingsValue(CurveScript, ScriptObjMembers.LT_OPTIONS_CURVE, out OptStr);
            RaldaVoHelper.ParseParams(OptStr, "", out FormattedOptions, out UnusedMinMax);

            ListStr = RaldaVoHelper.ListToString(FormattedOptions);
        }

        /// <summary>
        /// Short-time delay band choices, expanded and lowercased the same way.
        /// </summary>
        public static void RaldaVoInterface__GetSTCurveOptions(string CurveScript, out string ListStr)
        {
            ListStr = "";
            string OptStr = "", UnusedMinMax = "";
            List<string> FormattedOptions = new List<string>();

            RaldaVoHelper.GetSettingsValue(CurveScript, ScriptObjMembers.ST_OPTIONS_CURVE, out OptStr);
            RaldaVoHelper.ParseParams(OptStr, "", out FormattedOptions, out UnusedMinMax);

            ListStr = RaldaVoHelper.ListToString(FormattedOptions);
        }

        public static void RaldaVoInterface__GetInstCurveOptions(string CurveScript, out string ListStr)
        {
            ListStr = "";
            string OptStr = "", UnusedMinMax = "";
            List<string> FormattedOptions = new List<string>();

            RaldaVoHelper.GetSettingsValue(CurveScript, ScriptObjMembers.INST_OPTIONS_PICKUP, out OptStr);
            RaldaVoHelper.ParseParams(OptStr, "", out FormattedOptions, out UnusedMinMax);

            ListStr = RaldaVoHelper.ListToString(FormattedOptions);
        }

        /// <summary>
        /// Ground delay band choices, expanded and lowercased the same way.
        /// </summary>
        public static void RaldaVoInterface__GetGndCurveOptions(string CurveScript, out string ListStr)
        {
            ListStr = "";
            string OptStr = "", UnusedMinMax = "";
            List<string> FormattedOptions = new List<string>();

            RaldaVoHelper.GetSettingsValue(CurveScript, ScriptObjMembers.GND_OPTIONS_CURVE, out OptStr);
            RaldaVoHelper.ParseParams(OptStr, "", out FormattedOptions, out UnusedMinMax);

            ListStr = RaldaVoHelper.ListToString(FormattedOptions);
        }


        /// <summary>
        /// The flag reaches this method as the text of a bool and is converted back. An empty
        /// result from a script that fails to load reads as false.
        /// </summary>
        public static bool RaldaVoInterface__IsGroundSensorRatingEnabled(string CurveScript)
        {
            string EnableStr = "";

            RaldaVoHelper.GetSettingsValue(CurveScript, ScriptObjMembers.GND_SENSOR_ENABLED, out EnableStr);

            return RaldaVoHelper.BoolValueFromString(EnableStr);
        }

        /// <summary>
        /// Like the other flag getters in this class, this reads the setting as text and converts
        /// it with BoolValueFromString. A script that cannot be read therefore gives false rather
        /// than an exception.
        /// </summary>
        public static bool RaldaVoInterface__GetPickupAllowedEntry(string CurveScript)
        {
            string EntryStr = "";

            RaldaVoHelper.GetSettingsValue(CurveScript, ScriptObjMembers.ALLOW_PICKUP_ENTRY, out EntryStr);

            return RaldaVoHelper.BoolValueFromString(EntryStr);
        }

        public static bool RaldaVoInterface__GetDelayAllowedEntry(string CurveScript)
        {
            string EntryStr = "";

            RaldaVoHelper.GetSettingsValue(CurveScript, ScriptObjMembers.ALLOW_DELAY_ENTRY, out EntryStr);

            return RaldaVoHelper.BoolValueFromString(EntryStr);
        }

        public static bool RaldaVoInterface__AmpCurveEnabledPhase(string CurveScript)
        {
            string EnableString = "";

            RaldaVoHelper.GetSettingsValue(CurveScript, ScriptObjMembers.IS_AMP_CURVE, out EnableString);

            return RaldaVoHelper.BoolValueFromString(EnableString);
        }

        public static bool RaldaVoInterface__AmpCurveEnabledGround(string CurveScript)
        {
            string EnableString = "";

            RaldaVoHelper.GetSettingsValue(CurveScript, ScriptObjMembers.IS_GND_AMP_CURVE, out EnableString);

            return RaldaVoHelper.BoolValueFromString(EnableString);
        }

        /// <summary>
        /// True only when the script's long-time pickup mode equals 'AMPS' exactly.
        /// GetSettingsValue compares case-sensitively and writes 'True' or 'False'.
        /// </summary>
        public static bool RaldaVoInterface__GetIsPickupInAmps(string CurveScript)
        {
            string EnableString = "";
            RaldaVoHelper.GetSettingsValue(CurveScript, ScriptObjMembers.IS_PICKUP_IN_AMPS, out EnableString);
            return RaldaVoHelper.BoolValueFromString(EnableString);
        }

        /// <summary>
        /// Same exact 'AMPS' comparison, applied to the ground pickup mode.
        /// </summary>
        public static bool RaldaVoInterface__GetIsGroundPickupInAmps(string CurveScript)
        {
            string EnableString = "";
            RaldaVoHelper.GetSettingsValue(CurveScript, ScriptObjMembers.IS_GROUND_PICKUP_IN_AMPS, out EnableString);
            return RaldaVoHelper.BoolValueFromString(EnableString);
        }


        /// <summary>
        /// Returns the long-time minimum and maximum pickup tolerances as numeric text. They are
        /// read after CreateDefaultToleranceValues has run inside GetSettingsValue. Both are empty
        /// if the script cannot be loaded.
        /// </summary>
        public static void RaldaVoInterface__GetLTToleranceValues(string CurveScript, out string MinTol, out string MaxTol)
        {
            MinTol = MaxTol = "";
            
            RaldaVoHelper.GetSettingsValue(CurveScript, ScriptObjMembers.LT_MIN_PU_TOL, out MinTol);
            RaldaVoHelper.GetSettingsValue(CurveScript, ScriptObjMembers.LT_MAX_PU_TOL, out MaxTol);
        }

        public static void RaldaVoInterface__GetSTToleranceValues(string CurveScript, out string MinTol, out string MaxTol)
        {
            MinTol = MaxTol = "";
            
            RaldaVoHelper.GetSettingsValue(CurveScript, ScriptObjMembers.ST_MIN_PU_TOL, out MinTol);
            RaldaVoHelper.GetSettingsValue(CurveScript, ScriptObjMembers.ST_MAX_PU_TOL, out MaxTol);
        }

        public static void RaldaVoInterface__GetInstToleranceValues(string CurveScript, out string MinTol, out string MaxTol)
        {
            MinTol = MaxTol = "";

            RaldaVoHelper.GetSettingsValue(CurveScript, ScriptObjMembers.INST_MIN_PU_TOL, out MinTol);
            RaldaVoHelper.GetSettingsValue(CurveScript, ScriptObjMembers.INST_MAX_PU_TOL, out MaxTol);
        }

        public static void RaldaVoInterface__GetGndToleranceValues(string CurveScript, out string MinTol, out string MaxTol)
        {
            MinTol = MaxTol = "";
            RaldaVoHelper.GetSettingsValue(CurveScript, ScriptObjMembers.GND_MIN_PU_TOL, out MinTol);
            RaldaVoHelper.GetSettingsValue(CurveScript, ScriptObjMembers.GND_MAX_PU_TOL, out MaxTol);
        }

        /// <summary>
        /// Labels are returned exactly as the script parameters hold them, with no parsing or
        /// trimming.
        /// </summary>
        public static void RaldaVoInterface__GetPickupLabel(string CurveScript, out string LabelStr)
        {
            LabelStr = "";
            RaldaVoHelper.GetSettingsValue(CurveScript, ScriptObjMembers.LABEL_PICKUP, out LabelStr);

        }

        public static void RaldaVoInterface__GetDelayLabel(string CurveScript, out string LabelStr)
        {
            LabelStr = "";
            RaldaVoHelper.GetSettingsValue(CurveScript, ScriptObjMembers.LABEL_CURVE, out LabelStr);
        }

        public static void RaldaVoInterface__GetSensorRatingLabel(string CurveScript, out string LabelStr)
        {
            LabelStr = "";
            RaldaVoHelper.GetSettingsValue(CurveScript, ScriptObjMembers.LABEL_SENSOR_RATING, out LabelStr);
        }

        public static void RaldaVoInterface__GetGroundSensorRatingLabel(string CurveScript, out string LabelStr)
        {
            LabelStr = "";
            RaldaVoHelper.GetSettingsValue(CurveScript, ScriptObjMembers.LABEL_GROUND_SENSOR_RATING, out LabelStr);
        }

        public static void RaldaVoInterface__GetPlugRatingLabel(string CurveScript, out string LabelStr)
        {
            LabelStr = "";
            RaldaVoHelper.GetSettingsValue(CurveScript, ScriptObjMembers.LABEL_PLUG_RATING, out LabelStr);
        }

        public static void RaldaVoInterface__GetFrameSizeLabel(string CurveScript, out string LabelStr)
        {
            LabelStr = "";
            RaldaVoHelper.GetSettingsValue(CurveScript, ScriptObjMembers.LABEL_FRAME_SIZE, out LabelStr);
        }
        /// <summary>
        /// I2T counts as enabled for the phase elements when the phase I2T options are non-empty
        /// and do not contain 'none'. The match is case-sensitive, so 'None' counts as enabled.
        /// </summary>
        public static bool RaldaVoInterface__GetI2TEnabledST(string CurveScript)
        {
            string EnableStr = "";
            RaldaVoHelper.GetSettingsValue(CurveScript, ScriptObjMembers.I2T_OPTIONS_PHASE, out EnableStr);
            return !string.IsNullOrEmpty(EnableStr) && (! EnableStr.Contains("none"));
        }

        /// <summary>
        /// Same rule as the phase check, applied to the ground I2T options.
        /// </summary>
        public static bool RaldaVoInterface__GetI2TEnabledGND(string CurveScript)
        {
            string EnableStr = "";
            RaldaVoHelper.GetSettingsValue(CurveScript, ScriptObjMembers.I2T_OPTIONS_GND, out EnableStr);
            return !string.IsNullOrEmpty(EnableStr) && (!EnableStr.Contains("none"));
        }

        public static bool RaldaVoInterface__PlugRatingIsEnabled(string CurveScript)
        {
            string EnableStr = "";
            RaldaVoHelper.GetSettingsValue(CurveScript, ScriptObjMembers.PLUG_RATING_ENABLED, out EnableStr);
            return RaldaVoHelper.BoolValueFromString(EnableStr);
        }

        public static bool RaldaVoInterface__FrameAsMultEnabled(string CurveScript)
        {
            string EnableStr = "";
            RaldaVoHelper.GetSettingsValue(CurveScript, ScriptObjMembers.FRAME_AS_MULT_ENABLED, out EnableStr);

            return RaldaVoHelper.BoolValueFromString(EnableStr);
        }

        /// <summary>
        /// Gives the smallest and largest numeric long-time pickup choice. Entries that do not
        /// parse as doubles, such as '80%', are dropped first. If nothing numeric remains, both
        /// outputs are empty.
        /// </summary>
        public static void RaldaVoInterface__GetMinMaxLTPickupOptions(string CurveScript, out string MinVal, out string MaxVal)
        {
            MinVal = "";
            MaxVal = "";
            string OptStr = "";
            RaldaVoHelper.GetSettingsValue(CurveScript, ScriptObjMembers.LT_OPTIONS_PICKUP, out OptStr);
            RaldaVoHelper.ParseParamsForMinMax(OptStr, out MinVal, out MaxVal);
        }

        public static void RaldaVoInterface__GetMinMaxSTPickupOptions(string CurveScript, out string MinVal, out string MaxVal)
        {
            MinVal = "";
            MaxVal = "";
            string OptStr = "";
            RaldaVoHelper.GetSettingsValue(CurveScript, ScriptObjMembers.ST_OPTIONS_PICKUP, out OptStr);
            RaldaVoHelper.ParseParamsForMinMax(OptStr, out MinVal, out MaxVal);
        }

        public static void RaldaVoInterface__GetMinMaxInstPickupOptions(string CurveScript, out string MinVal, out string MaxVal)
        {
            MinVal = "";
            MaxVal = "";
            string OptStr = "";
            RaldaVoHelper.GetSettingsValue(CurveScript, ScriptObjMembers.INST_OPTIONS_PICKUP, out OptStr);
            RaldaVoHelper.ParseParamsForMinMax(OptStr, out MinVal, out MaxVal);
        }

        public static void RaldaVoInterface__GetMinMaxGndPickupOptions(string CurveScript, out string MinVal, out string MaxVal)
        {
            MinVal = "";
            MaxVal = "";
            string OptStr = "";
            RaldaVoHelper.GetSettingsValue(CurveScript, ScriptObjMembers.GND_OPTIONS_PICKUP, out OptStr);
            RaldaVoHelper.ParseParamsForMinMax(OptStr, out MinVal, out MaxVal);
        }

        /// <summary>
        /// Same min/max rule applied to the delay band list, so a list made only of word bands
        /// gives two empty outputs.
        /// </summary>
        public static void RaldaVoInterface__GetMinMaxLTDelayOptions(string CurveScript, out string MinVal, out string MaxVal)
        {
            MinVal = "";
            MaxVal = "";
            string OptStr = "";
            RaldaVoHelper.GetSettingsValue(CurveScript, ScriptObjMembers.LT_OPTIONS_CURVE, out OptStr);
            RaldaVoHelper.ParseParamsForMinMax(OptStr, out MinVal, out MaxVal);
        }

        public static void RaldaVoInterface__GetMinMaxSTDelayOptions(string CurveScript, out string MinVal, out string MaxVal)
        {
            MinVal = "";
            MaxVal = "";
            string OptStr = "";
            RaldaVoHelper.GetSettingsValue(CurveScript, ScriptObjMembers.ST_OPTIONS_CURVE, out OptStr);
            RaldaVoHelper.ParseParamsForMinMax(OptStr, out MinVal, out MaxVal);
        }

        public static void RaldaVoInterface__GetMinMaxGndDelayOptions(string CurveScript, out string MinVal, out string MaxVal)
        {
            MinVal = "";
            MaxVal = "";
            string OptStr = "";
            RaldaVoHelper.GetSettingsValue(CurveScript, ScriptObjMembers.GND_OPTIONS_CURVE, out OptStr);
            RaldaVoHelper.ParseParamsForMinMax(OptStr, out MinVal, out MaxVal);
        }

        /// <summary>
        /// Reports the same flag that GenerateLSITestCurrent checks before it scales the short-time
        /// base current by the long-time pickup.
        /// </summary>
        public static bool RaldaVoInterface__ShortTimeAsMultOfLtEnabled(string CurveScript)
        {
            string EnableStr = "";
            RaldaVoHelper.GetSettingsValue(CurveScript, ScriptObjMembers.IS_ST_MULT_OF_LT, out EnableStr);

            return RaldaVoHelper.BoolValueFromString(EnableStr);
        }

        public static bool RaldaVoInterface__InstAsMultOfLtEnabled(string CurveScript)
        {
            string EnableStr = "";
            RaldaVoHelper.GetSettingsValue(CurveScript, ScriptObjMembers.IS_INST_MULT_OF_LT, out EnableStr);

            return RaldaVoHelper.BoolValueFromString(EnableStr);
        }


        /// <summary>
        /// Computes one test current per phase element from the same settings. A failing element
        /// yields -1 while the other two are still computed.
        /// </summary>
        public static void RaldaVoInterface__GenerateTestCurrentsForLSI(string CurveScript, double LT_PU, string LTBand, double ST_PU, string STBand, double INST_PU, string INSTBand, double SensorRating, double FrameSize, double PlugRating, int I2TOpt, out float LtTestCurrent, out float StTestCurrent, out float InstTestCurrent)
        {
            LtTestCurrent = StTestCurrent = InstTestCurrent = 0;
            RaldaVoCurveInfo inf = new RaldaVoCurveInfo(LT_PU, LTBand, ST_PU, STBand, INST_PU, INSTBand, "", "", SensorRating, SensorRating, PlugRating, FrameSize, I2TOpt);
            // Each call receives the result of GetClone rather than inf itself.
            // GenerateLSITestCurrent divides percent pickups on the object it is given, so one
            // object reused across the three calls would be divided again on each later call.
            LtTestCurrent = RaldaVoHelper.GenerateLSITestCurrent(CurveScript, inf.GetClone(), ELEMENTS.LONG_TIME);
            StTestCurrent = RaldaVoHelper.GenerateLSITestCurrent(CurveScript, inf.GetClone(), ELEMENTS.SHORT_TIME);
            InstTestCurrent = RaldaVoHelper.GenerateLSITestCurrent(CurveScript, inf.GetClone(), ELEMENTS.INSTANT);
        }

        /// <summary>
        /// Ground counterpart of the LSI test current. It fills the phase slots with 1 and empty
        /// bands, and passes the ground pickup as text. inf is used by a single call, so no clone
        /// is taken.
        /// </summary>
        public static void RaldaVoInterface__GenerateTestCurrentForGnd(string CurveScript, double Gnd_PU, string GndBand, int I2TOpt, double SensorRating, double GroundSensorRating, double FrameSize, double PlugRating, out float GndTestCurrent)
        {
            GndTestCurrent = 0;
            RaldaVoCurveInfo inf = new RaldaVoCurveInfo(1, "", 1, "", 1, "", Gnd_PU.ToString(), GndBand, SensorRating, GroundSensorRating, PlugRating, FrameSize, I2TOpt);
            GndTestCurrent = RaldaVoHelper.GenerateGndTestCurrent(CurveScript, inf);
        }



        /// <summary>
        /// Returns a fixed base name without reading the script or bIsGround. This call and the
        /// long-time, short-time and instantaneous variants return 'SENSOR'. Only the
        /// ground-specific call returns 'GROUND'.
        /// </summary>
        public static void RaldaVoInterface__GetTestCurrentMultiplier(string CurveScript, bool bIsGround, out string BaseIString)
        {
            BaseIString = "SENSOR";
        }

        public static void RaldaVoInterface__GetLTSpecificMultiplier(string CurveScript, out string BaseIString)
        {
            BaseIString = "SENSOR";
        }

        public static void RaldaVoInterface__GetSTSpecificMultiplier(string CurveScript, out string BaseIString)
        {
            BaseIString = "SENSOR";
        }

        public static void RaldaVoInterface__GetInstSpecificMultiplier(string CurveScript, out string BaseIString)
        {
            BaseIString = "SENSOR";
        }

        public static void RaldaVoInterface__GetGNDSpecificMultiplier(string CurveScript, out string BaseIString)
        {
            BaseIString = "GROUND";
        }


        /// <summary>
        /// Private static worker reached only through the entry points above. Every method that
        /// touches the script builds a new CurveInterpreter and calls Init and RunGetSettings, with
        /// LoadSettingsFromInfo before RunGetSettings where caller settings exist. Nothing is
        /// shared between calls.
        /// </summary>
        private class RaldaVoHelper
        {
            #region GetSettings
            /// <summary>
            /// Reads one script setting as text. Every call re-initializes the script, so reading
            /// several settings runs it once per setting. Any exception, from Init onward, leaves
            /// ValueStr empty. A ScriptObjMembers value with no case in the switch also leaves it
            /// empty.
            /// </summary>
            public static void GetSettingsValue(string CurveScript, ScriptObjMembers TargetMemberEnum, out string ValueStr)
            {
                ValueStr = "";


                try
                {
                    CurveInterpreter ci = new CurveInterpreter();
                    ci.Init(CurveScript);

                    VbScriptParams vbsCopy = ci.GetVbScriptParams();

                    // Fixes each of the four ratings at 1000 on the parameter object before the
                    // settings run. The method takes no ratings from its caller, and the rating
                    // cases in the switch read from this same object.
                    vbsCopy.SensorRating = 1000;
                    vbsCopy.GroundSensorRating = 1000;
                    vbsCopy.FrameSize = 1000;
                    vbsCopy.PlugRating = 1000;

                    ci.RunGetSettings();

                    // Runs before the switch, so the *_PU_TOL cases read tolerances after default
                    // values have been created.
                    ci.CreateDefaultToleranceValues();

                    switch (TargetMemberEnum)
                    {
                        case ScriptObjMembers.LT_PICKUP:
                            ValueStr = vbsCopy.LtPickup.ToString();
                            break;
                        case ScriptObjMembers.LT_CURVE:
                            ValueStr = vbsCopy.LtCurve;
                            break;
                        case ScriptObjMembers.LT_MIN_PU_TOL:
                            ValueStr = CurveInterpreter.VerifyDoubleIsNotNaN(vbsCopy.LtMinPuTol).ToString();
                            break;
                        case ScriptObjMembers.LT_MAX_PU_TOL:
                            ValueStr = CurveInterpreter.VerifyDoubleIsNotNaN(vbsCopy.LtMaxPuTol).ToString();
                            break;
                        case ScriptObjMembers.LT_OPTIONS_CURVE:
                            ValueStr = vbsCopy.LtCurveOptions;
                            break;
                        case ScriptObjMembers.LT_OPTIONS_PICKUP:
                            ValueStr = vbsCopy.LtPickupOptions;
                            break;


                        case ScriptObjMembers.ST_PICKUP:
                            ValueStr = vbsCopy.StPickup.ToString();
                            break;
                        case ScriptObjMembers.ST_CURVE:
                            ValueStr = vbsCopy.StCurve;
                            break;
                        case ScriptObjMembers.ST_MIN_PU_TOL:
                            ValueStr = CurveInterpreter.VerifyDoubleIsNotNaN(vbsCopy.StMinPuTol).ToString();
                            break;
                        case ScriptObjMembers.ST_MAX_PU_TOL:
                            ValueStr = CurveInterpreter.VerifyDoubleIsNotNaN(vbsCopy.StMaxPuTol).ToString();
                            break;
                        case ScriptObjMembers.ST_OPTIONS_CURVE:
                            ValueStr = vbsCopy.StCurveOptions;
                            break;
                        case ScriptObjMembers.ST_OPTIONS_PICKUP:
                            ValueStr = vbsCopy.StPickupOptions;
                            break;

                        case ScriptObjMembers.INST_PICKUP:
                            ValueStr = vbsCopy.InstPickup.ToString();
                            break;
                        case ScriptObjMembers.INST_MIN_PU_TOL:
                            ValueStr = CurveInterpreter.VerifyDoubleIsNotNaN(vbsCopy.InstMinPuTol).ToString();
                            break;
                        case ScriptObjMembers.INST_MAX_PU_TOL:
                            ValueStr = CurveInterpreter.VerifyDoubleIsNotNaN(vbsCopy.InstMaxPuTol).ToString();
                            break;
                        case ScriptObjMembers.INST_OPTIONS_PICKUP:
                            ValueStr = vbsCopy.InstOptions;
                            break;



                        case ScriptObjMembers.GND_PICKUP:
                            // The ground pickup is returned as the text it is held in, while the
                            // phase pickups above go through ToString.
                            ValueStr = vbsCopy.GfPickup;
                            break;
                        case ScriptObjMembers.GND_CURVE:
                            ValueStr = vbsCopy.GfCurve;
                            break;
                        case ScriptObjMembers.GND_MIN_PU_TOL:
                            ValueStr = CurveInterpreter.VerifyDoubleIsNotNaN(vbsCopy.GndMinPuTol).ToString();
                            break;
                        case ScriptObjMembers.GND_MAX_PU_TOL:
                            ValueStr = CurveInterpreter.VerifyDoubleIsNotNaN(vbsCopy.GndMaxPuTol).ToString();
                            break;
                        case ScriptObjMembers.GND_OPTIONS_CURVE:
                            ValueStr = vbsCopy.GroundCurveOptions;
                            break;
                        case ScriptObjMembers.GND_OPTIONS_PICKUP:
                            ValueStr = vbsCopy.GroundPickupOptions;
                            break;



                        case ScriptObjMembers.I2T_IN_PHASE:
                            ValueStr = vbsCopy.I2t_In.ToString();
                            break;
                        case ScriptObjMembers.I2T_IN_GND:
                            ValueStr = vbsCopy.GroundI2t_In.ToString();
                            break;
                        case ScriptObjMembers.SENSOR_RATING_PHASE:
                            ValueStr = vbsCopy.SensorRating.ToString();
                            break;
                        case ScriptObjMembers.SENOR_RATING_GND:
                            ValueStr = vbsCopy.GroundSensorRating.ToString();
                            break;
                        case ScriptObjMembers.I2T_OPTIONS_PHASE:
                            ValueStr = vbsCopy.I2tOptions;
                            break;
                        case ScriptObjMembers.I2T_OPTIONS_GND:
                            ValueStr = vbsCopy.GndI2tOptions;
                            break;
                        case ScriptObjMembers.GND_SENSOR_ENABLED:
                            ValueStr = vbsCopy.HasGroundSensor.ToString();
                            break;



                        case ScriptObjMembers.IS_AMP_CURVE:
                            ValueStr = vbsCopy.IsAmpCurve.ToString();
                            break;

                        case ScriptObjMembers.IS_GND_AMP_CURVE:
                            ValueStr = vbsCopy.IsGndAmpCurve.ToString();
                            break;

                        case ScriptObjMembers.ALLOW_PICKUP_ENTRY:
                            ValueStr = vbsCopy.AllowPickupEntry.ToString();
                            break;
                        case ScriptObjMembers.ALLOW_DELAY_ENTRY:
                            ValueStr = vbsCopy.AllowDelayEntry.ToString();
                            break;

                        case ScriptObjMembers.LABEL_PICKUP:
                            ValueStr = vbsCopy.PickupLabel;
                            break;
                        case ScriptObjMembers.LABEL_CURVE:
                            ValueStr = vbsCopy.CurveLabel;
                            break;
                        case ScriptObjMembers.LABEL_SENSOR_RATING:
                            ValueStr = vbsCopy.SensorRatingLbl;
                            break;
                        case ScriptObjMembers.PLUG_RATING_ENABLED:
                            ValueStr = vbsCopy.PlugRatingEnabled.ToString();
                            break;
                        case ScriptObjMembers.PLUG_RATING:
                            ValueStr = vbsCopy.PlugRating.ToString();
                            break;
                        case ScriptObjMembers.FRAME_AS_MULT_ENABLED:
                            ValueStr = vbsCopy.FrameAsMultEnabled.ToString();
                            break;
                        case ScriptObjMembers.FRAME_SIZE:
                            ValueStr = vbsCopy.FrameSize.ToString();
                            break;
                        case ScriptObjMembers.LABEL_GROUND_SENSOR_RATING:
                            ValueStr = vbsCopy.GroundSensorRatingLbl;
                            break;
                        case ScriptObjMembers.LABEL_FRAME_SIZE:
                            ValueStr = vbsCopy.FrameSizeLabel;
                            break;
                        case ScriptObjMembers.LABEL_PLUG_RATING:
                            ValueStr = vbsCopy.PlugRatingLabel;
                            break;



                        case ScriptObjMembers.IS_PICKUP_IN_AMPS:
                            // Writes 'True' or 'False' so the result matches the text the bool
                            // cases produce for BoolValueFromString.
                            ValueStr = vbsCopy.LtPickupMode == "AMPS" ? "True" : "False";
                            break;
                        case ScriptObjMembers.IS_GROUND_PICKUP_IN_AMPS:
                            ValueStr = vbsCopy.GndPickupMode == "AMPS" ? "True" : "False";
                            break;
                        case ScriptObjMembers.IS_ST_MULT_OF_LT:
                            ValueStr = vbsCopy.IsShortTimePuMultOfLt.ToString();
                            break;
                        case ScriptObjMembers.IS_INST_MULT_OF_LT:
                            ValueStr = vbsCopy.IsInstPuMultOfLt.ToString();
                            break;
                    }
                }
                catch (Exception)
                {
                    ValueStr = "";
                }
            }
            #endregion
            #region Helper functions

            /// <summary>
            /// Absolute tolerance of 1e-7. ParseParams uses it both to choose the decimal count and
            /// to stop the range loop at max.
            /// </summary>
            private static bool FloatApproxEqual(double LeftOperand, double RightOperand)
            {
                double Tolerance = 0.0000001;
                return (Math.Abs(RightOperand - LeftOperand) < Tolerance);
            }

            /// <summary>
            /// Appends a comma after each entry, then TrimEnd removes every trailing comma. Empty
            /// entries at the end therefore vanish: ['1','2',''] becomes '1,2'. An empty list gives
            /// ''.
            /// </summary>
            public static string ListToString(List<string> PassedList)
            {
                string rStr = "";
                foreach (string s in PassedList)
                {
                    rStr = rStr + s + ",";
                }
                return rStr.TrimEnd(',');
            }

            /// <summary>
            /// Null or empty gives false. Otherwise the result is true whenever the lowercased text
            /// contains 'true', so 'True', 'TRUE' and any longer text holding it all count.
            /// </summary>
            public static bool BoolValueFromString(string ValueStr)
            {
                return ((!string.IsNullOrEmpty(ValueStr)) && ValueStr.ToLower().Contains("true"));
            }

            /// <summary>
            /// Expands ParamStr with ParseParams, keeps only entries that parse as doubles, and
            /// formats their numeric extremes. Worked example: 'values:2,10,5' gives '2' and '10',
            /// compared as numbers rather than as text. For 'min:1,max:2,step:0.5' the entries
            /// '1.0' to '2.0' give '1' and '2'.
            /// </summary>
            public static void ParseParamsForMinMax(string ParamStr, out string MinVal, out string MaxVal)
            {
                MinVal = "";
                MaxVal = "";
                try
                {
                    List<string> OutParamPool = new List<string>();
                    List<double> OutValuePool = new List<double>();
                    string TempStr;
                    double TempVal = 0;
                    ParseParams(ParamStr, "", out OutParamPool, out TempStr);

                    foreach (string s in OutParamPool)
                    {
                        if (double.TryParse(s, out TempVal))
                        {
                            OutValuePool.Add(TempVal);
                        }
                    }

                    // Min on an empty pool throws, which the catch turns into two empty strings.
                    MinVal = OutValuePool.Min().ToString();
                    MaxVal = OutValuePool.Max().ToString();
                }
                catch (Exception)
                {
                    MinVal = "";
                    MaxVal = "";



                }
            }

            /// <summary>
            /// Expands an option string into its list of choices and its default. The whole string
            /// is lowercased, then split into comma-separated 'key:value' pieces with the keys min,
            /// max, step, decimals and default. When min and max are both zero, the list is
            /// whatever follows 'values:'. Otherwise the list is generated upward from min in steps
            /// and always ends with max. Null input gives an empty list and an empty default.
            /// </summary>
            public static void ParseParams(string ParamStr, string DefaultValue, out List<string> BandFactorList, out string BandPickupVal)
            {
                if (ParamStr == null)
                {
                    BandFactorList = new List<string>();
                    BandPickupVal = "";
                    return;
                }

                // Makes the keys case-insensitive. It also lowercases every value and band name
                // the list returns.
                ParamStr = ParamStr.ToLower();

                string[] parts = ParamStr.Split(',');

                string decimalsFormat = "2";
                bool decimalsGiven = false;
                List<string> values = new List<string>();
                double min = 0, max = 0, step = 0;
                string DefaultToUse, DefStr;
                DefaultToUse = "";
                DefStr = DefaultValue;
                foreach (string part in parts)
                {
                    // Only pieces with exactly one colon are read as pairs. Plain list items have
                    // none and are skipped here, and a piece with two colons is ignored entirely.
                    string[] kv = part.Split(':');
                    if (kv.Length == 2)
                    {
                        string key = kv[0].Trim();
                        double value = 0.0;
                        // A value that fails to parse leaves 0, so 'min:abc' acts as min 0.
                        // TryParse here uses the current culture.
                        double.TryParse(kv[1], out value);
                        if (key == "min") min = value;
                        if (key == "max") max = value;
                        if (key == "step") step = value;
                        if (key == "decimals") { decimalsFormat = kv[1].Trim(); decimalsGiven = true; }
                        // The default is kept untrimmed, so 'default: 1' keeps its leading space.
                        if (key == "default") DefaultToUse = kv[1];

                    }
                }

                // Determine if this is a range or value list
                if (min == max && min == 0)
                {
                    // Check for a 'values:' list
                    int valueStartIndex = (ParamStr.IndexOf("values:"));
                    // Skips past the seven characters of 'values:' and splits the rest on commas,
                    // one untrimmed entry per piece. Without 'values:' the list stays empty.
                    if (valueStartIndex >= 0)
                    {
                        valueStartIndex += 7;
                        values = ParamStr.Substring(valueStartIndex).Split(',').ToList();
                    }
                }
                else
                {
                    // Determine decimal format
                    double fraction = (step) - (int)(step);
                    // The number of decimals follows the fractional part of step unless a
                    // 'decimals:' key was given. A whole step gives 0 decimals, a step ending in
                    // tenths gives 1, and anything finer gives 2. Example: step 0.5 gives 0.5 × 10
                    // = 5, which equals its rounding, so 'F1'. Step 0.25 gives 2.5, which rounds
                    // to 2, so 'F2'.
                    if (decimalsGiven)
                    {
                        // Keep the decimals given in the options
                    }
                    else if (fraction == 0.000)
                    {
                        decimalsFormat = "0";
                    }
                    else if (!FloatApproxEqual(fraction * 10, Math.Round(fraction * 10)))
                    {
                        decimalsFormat = "2";
                    }
                    else
                    {
                        decimalsFormat = "1";
                    }

                    // Generate values based on the min, max, step
                    if (step > 0)
                    {
                        // With step zero or negative, or with min already at or above max, the
                        // loop never runs and the list holds max alone.
                        double current = min;
                        // Treats a value within 1e-7 of max as reached, so summed rounding does
                        // not add a near-copy of max. Trace for 'min:0.5,max:1,step:0.1': it adds
                        // 0.5 through 0.9, and the next current, 0.9999999999999999, counts as
                        // reached.
                        while (current < max && (!FloatApproxEqual(current, max)))
                        {
                            values.Add(current.ToString("F" + decimalsFormat)); // Using format specified
                            current += step;
                        }
                    }

                    // The loop stops short of max, so the max value is always added here

                    values.Add(max.ToString("F" + decimalsFormat));

                }

                // A non-empty DefaultValue from the caller takes priority over the 'default:' key.
                // Every caller in this class passes '', so the script's own default is what comes
                // back.
                if (DefStr == "")
                {
                    DefStr = DefaultToUse;
                }
                BandFactorList = values;
                BandPickupVal = DefStr;
            }

            /// <summary>
            /// Returns 0 for null, empty or non-numeric text, because TryParse sets the out value
            /// to 0 on failure.
            /// </summary>
            private static double CurveStrToDouble(string Val)
            {
                double rVal = 0;
                double.TryParse(Val, out rVal);
                return rVal;
            }

            /// <summary>
            /// Copies each option string's 'default:' value into CurveInfo. Phase pickups are
            /// parsed to doubles, giving 0 when missing, while bands and the ground pickup stay as
            /// lowercased text. vbsParams is only read. Example: LtPickupOptions
            /// 'min:0.5,max:1,step:0.1,default:0.8' sets LT_PU to 0.8.
            /// </summary>
            private static void SetVbParamWithDefault(ref VbScriptParams vbsParams, ref RaldaVoCurveInfo CurveInfo)
            {
                string PickupDefault;

                ParseParams(vbsParams.LtPickupOptions, "", out List<string> _, out PickupDefault);
                string CurveDefault;
                ParseParams(vbsParams.LtCurveOptions, "", out List<string> _, out CurveDefault);
                string StPickupDefault;
                ParseParams(vbsParams.StPickupOptions, "", out List<string> _, out StPickupDefault);
                string StCurveDefault;
                ParseParams(vbsParams.StCurveOptions, "", out List<string> _, out StCurveDefault);
                string InstDefault;
                ParseParams(vbsParams.InstOptions, "", out List<string> _, out InstDefault);
                string GndPickupDefault;
                ParseParams(vbsParams.GroundPickupOptions, "", out List<string> _, out GndPickupDefault);
                string GndCurveDefault;
                ParseParams(vbsParams.GroundCurveOptions, "", out List<string> _, out GndCurveDefault);

                CurveInfo.LT_PU = CurveStrToDouble(PickupDefault);
                CurveInfo.LTBand = CurveDefault;
                CurveInfo.ST_PU = CurveStrToDouble(StPickupDefault);
                CurveInfo.STBand = StCurveDefault;
                CurveInfo.INST_PU = CurveStrToDouble(InstDefault);
                CurveInfo.GND_PU = GndPickupDefault;
                CurveInfo.GNDBand = GndCurveDefault;
            }

            /// <summary>
            /// Check the pickup values to see if they are given in percent
            /// </summary>
            private static bool CheckOptionsForPercent(string Opts)
            {
                bool rVal = false;
                List<string> FormattedOpts;
                string UnusedMinMax;
                ParseParams(Opts, "", out FormattedOpts, out UnusedMinMax);
                // Only the first expanded choice is checked. With 'values:50%,80%,100%', the first
                // entry '50%' marks the whole set as percent. An empty list gives false.
                if ((FormattedOpts.Count > 0) && (FormattedOpts[0].ToLower().Contains("%")))
                {
                    rVal = true;
                }
                return rVal;
            }

            #endregion

            #region Functions called from plugin:

            /// <summary>
            /// Builds the phase curve points and changes the passed info in place. The info is
            /// loaded and RunGetSettings makes the script's option strings readable. Any pickup
            /// whose options are in percent is then divided by 100 and the info is loaded again.
            /// Example: a long-time pickup of 80 with options 'values:80%,90%,100%' reaches the
            /// curve run as 0.8.
            /// </summary>
            public static void MakeCurveForRaldaVo(string CurveScript, RaldaVoCurveInfo PRILELIXCurveInfo, out string MinPtsList, out string MaxPtsList)
            {
                try
                {
                    CurveInterpreter ci = new CurveInterpreter();
                    ci.Init(CurveScript);
                    ci.LoadSettingsFromInfo(PRILELIXCurveInfo);

                    // Must come before the percent checks, which read option strings from the
                    // parameters this call fills.
                    ci.RunGetSettings();

                    VbScriptParams vbsInUse = ci.GetVbScriptParams();

                    if (CheckOptionsForPercent(vbsInUse.LtPickupOptions))
                    {
                        PRILELIXCurveInfo.LT_PU /= 100;
                    }
                    if (CheckOptionsForPercent(vbsInUse.StPickupOptions))
                    {
                        PRILELIXCurveInfo.ST_PU /= 100;
                    }
                    if (CheckOptionsForPercent(vbsInUse.InstOptions))
                    {
                        PRILELIXCurveInfo.INST_PU /= 100;
                    }

                    // Loads the info again after the divisions, so the interpreter is handed the
                    // scaled pickups before the curve run.
                    ci.LoadSettingsFromInfo(PRILELIXCurveInfo);


                    List<CurvePoint> MinPts = new List<CurvePoint>();
                    List<CurvePoint> MaxPts = new List<CurvePoint>();


                    // RunPhaseCurve fills both lists in place.
                    ci.RunPhaseCurve(MinPts, MaxPts);

                    // The false argument selects the phase side, matching the false passed to
                    // IsAmpCurveEnabled. The current is applied only when the script does not mark
                    // the phase curve as an amp curve.
                    if (!ci.IsAmpCurveEnabled(false))
                    {
                        ci.ApplyCurrentToCurve(ref MinPts, false);
                        ci.ApplyCurrentToCurve(ref MaxPts, false);
                    }

                    MinPtsList = "";
                    MaxPtsList = "";

                    // Each point becomes 'x,y;' using each coordinate's default ToString, so two
                    // points give 'x1,y1;x2,y2;' with a trailing semicolon. An empty curve gives
                    // ''.
                    foreach (CurvePoint p in MinPts)
                    {
                        MinPtsList = MinPtsList + p.x.ToString() + "," + p.y.ToString() + ";";
                    }
                    foreach (CurvePoint p in MaxPts)
                    {
                        MaxPtsList = MaxPtsList + p.x.ToString() + "," + p.y.ToString() + ";";
                    }

                }
                catch (Exception)
                {
                    // A failure part-way through the loops still returns two empty strings rather
                    // than a partial list.
                    MinPtsList = "";
                    MaxPtsList = "";

                }

            }

            /// <summary>
            /// Ground version of the phase sequence, and it also changes the passed info in place.
            /// Only the ground pickup is checked for percent.
            /// </summary>
            public static void MakeGroundCurveForRaldaVo(string CurveScript, RaldaVoCurveInfo PRILELIXCurveInfo, out string MinPtsList, out string MaxPtsList)
            {
                try
                {
                    CurveInterpreter ci = new CurveInterpreter();
                    ci.Init(CurveScript);
                    ci.LoadSettingsFromInfo(PRILELIXCurveInfo);

                    ci.RunGetSettings();
                    if (CheckOptionsForPercent(ci.GetVbScriptParams().GroundPickupOptions))
                    {
                        // The ground pickup is held as text, so it is parsed, divided by 100 and
                        // turned back into a string before the second load.
                        PRILELIXCurveInfo.GND_PU = (MegSupplemental.DoubleTryParseUnits(PRILELIXCurveInfo.GND_PU) / 100).ToString();
                    }

                    ci.LoadSettingsFromInfo(PRILELIXCurveInfo);


                    List<CurvePoint> MinPts = new List<CurvePoint>();
                    List<CurvePoint> MaxPts = new List<CurvePoint>();


                    ci.RunGroundCurve(MinPts, MaxPts);

                    // The true argument selects the ground side in both IsAmpCurveEnabled and
                    // ApplyCurrentToCurve.
                    if (!ci.IsAmpCurveEnabled(true))
                    {
                        ci.ApplyCurrentToCurve(ref MinPts, true);
                        ci.ApplyCurrentToCurve(ref MaxPts, true);
                    }
                    MinPtsList = "";
                    MaxPtsList = "";

                    foreach (CurvePoint p in MinPts)
                    {
                        MinPtsList = MinPtsList + p.x.ToString() + "," + p.y.ToString() + ";";
                    }
                    foreach (CurvePoint p in MaxPts)
                    {
                        MaxPtsList = MaxPtsList + p.x.ToString() + "," + p.y.ToString() + ";";
                    }

                }
                catch (Exception)
                {
                    MinPtsList = "";
                    MaxPtsList = "";

                }

            }

            /// <summary>
            /// Builds a curve from the script's own defaults. An empty RaldaVoCurveInfo is loaded
            /// so RunGetSettings can run. SetVbParamWithDefault then fills info from the 'default:'
            /// entries, and info is loaded again. No percent division and no ApplyCurrentToCurve
            /// step happen here, so points come back as the run produced them.
            /// </summary>
            public static void MakeDefaultCurveForRaldaVo(string CurveScript, double SensorRating, bool bIsGround, out string MinPtsList, out string MaxPtsList)
            {
                try
                {
                    CurveInterpreter ci = new CurveInterpreter();
                    RaldaVoCurveInfo info = new RaldaVoCurveInfo();
                    ci.Init(CurveScript);
                    ci.LoadSettingsFromInfo(info);

                    ci.RunGetSettings();

                    VbScriptParams vbsInUse = ci.GetVbScriptParams();
                    // Only the parameters are read here. info receives the default pickups and
                    // bands parsed from the option strings.
                    SetVbParamWithDefault(ref vbsInUse, ref info);
                    ci.LoadSettingsFromInfo(info);
                    vbsInUse = ci.GetVbScriptParams();
                    // SensorRating is always set. GroundSensorRating is set to the same value only
                    // when the ground curve is requested.
                    vbsInUse.SensorRating = SensorRating;
                    if (bIsGround)
                    {
                        vbsInUse.GroundSensorRating = SensorRating;
                    }


                    List<CurvePoint> MinPts = new List<CurvePoint>();
                    List<CurvePoint> MaxPts = new List<CurvePoint>();
                    if (bIsGround)
                    {
                        ci.RunGroundCurve(MinPts, MaxPts);
                    }
                    else
                    {
                        ci.RunPhaseCurve(MinPts, MaxPts);
                    }
                    MinPtsList = "";
                    MaxPtsList = "";

                    foreach (CurvePoint p in MinPts)
                    {
                        MinPtsList = MinPtsList + p.x.ToString() + "," + p.y.ToString() + ";";
                    }
                    foreach (CurvePoint p in MaxPts)
                    {
                        MaxPtsList = MaxPtsList + p.x.ToString() + "," + p.y.ToString() + ";";
                    }

                }
                catch (Exception)
                {
                    MinPtsList = "";
                    MaxPtsList = "";

                }

            }

            /// <summary>
            /// Returns a single test current for the given element, or -1 on failure
            /// </summary>
            public static float GenerateLSITestCurrent(string CurveScript, RaldaVoCurveInfo PRILELIXCurveInfo, ELEMENTS ElemEnum)
            {
                try
                {
                    CurveInterpreter ci = new CurveInterpreter();
                    ci.Init(CurveScript);
                    ci.LoadSettingsFromInfo(PRILELIXCurveInfo);

                    ci.RunGetSettings();
                    VbScriptParams vbsInUse = ci.GetVbScriptParams();
                    // Same percent handling as MakeCurveForRaldaVo. The divisions change the
                    // object passed in, so one object reused across calls would be divided again
                    // each time.
                    if (CheckOptionsForPercent(vbsInUse.LtPickupOptions))
                    {
                        PRILELIXCurveInfo.LT_PU /= 100;
                    }
                    if (CheckOptionsForPercent(vbsInUse.StPickupOptions))
                    {
                        PRILELIXCurveInfo.ST_PU /= 100;
                    }
                    if (CheckOptionsForPercent(vbsInUse.InstOptions))
                    {
                        PRILELIXCurveInfo.INST_PU /= 100;
                    }


                    ci.LoadSettingsFromInfo(PRILELIXCurveInfo);

                    // CurrentRes becomes the selected element's pickup. An ELEMENTS value other
                    // than the three handled leaves it at 1.0, which then yields BaseRes itself
                    // unless pickups are in amps.
                    double CurrentRes = 1.0;
                    double BaseRes = ci.GetBaseCurrent(false);

                    if (ElemEnum == ELEMENTS.LONG_TIME)
                    {
                        CurrentRes = MegSupplemental.DoubleTryParse(ci.GetVbScriptParams().LtPickup);
                    }
                    else if (ElemEnum == ELEMENTS.SHORT_TIME)
                    {
                        CurrentRes = MegSupplemental.DoubleTryParse(ci.GetVbScriptParams().StPickup);
                        // When the script makes the short-time pickup a multiple of the long-time
                        // pickup, the base is scaled by the long-time pickup. Example: base 1000,
                        // long-time pickup 0.8 and short-time pickup 4 give 4 × (1000 × 0.8) =
                        // 3200.
                        if (ci.GetVbScriptParams().IsShortTimePuMultOfLt)
                        {
                            BaseRes = BaseRes * MegSupplemental.DoubleTryParse(ci.GetVbScriptParams().LtPickup);
                        }
                    }
                    else if (ElemEnum == ELEMENTS.INSTANT)
                    {
                        CurrentRes = MegSupplemental.DoubleTryParse(ci.GetVbScriptParams().InstPickup);
                        if (ci.GetVbScriptParams().IsInstPuMultOfLt)
                        {
                            BaseRes = BaseRes * MegSupplemental.DoubleTryParse(ci.GetVbScriptParams().LtPickup);
                        }
                    }

                    // With pickups flagged as amps, the pickup value is returned unscaled.
                    // Otherwise it is multiplied by BaseRes. Example: long-time pickup 0.8 with
                    // base 1000 gives 800.
                    if (!ci.IsPickupInAmpsEnabled(false))
                    {
                        CurrentRes = CurrentRes * BaseRes;
                    }

                    return (float)CurrentRes;

                }
                catch (Exception)
                {
                    // -1 marks any exception, including one raised by Init on a script that will
                    // not load.
                    return -1;
                }


            }

            /// <summary>
            /// Ground counterpart of GenerateLSITestCurrent. It divides the ground pickup text by
            /// 100 when the ground options are in percent, then multiplies it by
            /// GetBaseCurrent(true) unless the ground pickup is flagged as amps. Returns -1 on any
            /// exception.
            /// </summary>
            public static float GenerateGndTestCurrent(string CurveScript, RaldaVoCurveInfo PRILELIXCurveInfo)
            {
                try
                {
                    CurveInterpreter ci = new CurveInterpreter();
                    ci.Init(CurveScript);
                    ci.LoadSettingsFromInfo(PRILELIXCurveInfo);

                    ci.RunGetSettings();
                    if (CheckOptionsForPercent(ci.GetVbScriptParams().GroundPickupOptions))
                    {
                        PRILELIXCurveInfo.GND_PU = (MegSupplemental.DoubleTryParseUnits(PRILELIXCurveInfo.GND_PU) / 100).ToString();
                    }

                    ci.LoadSettingsFromInfo(PRILELIXCurveInfo);

                    // GfPickup is read back from the parameters after the second load, not taken
                    // from the info object.
                    double CurrentRes = MegSupplemental.DoubleTryParseUnits(ci.GetVbScriptParams().GfPickup);
                    double BaseRes = ci.GetBaseCurrent(true);

                    if (!ci.IsPickupInAmpsEnabled(true))
                    {
                        CurrentRes = CurrentRes * BaseRes;
                    }

                    return (float)CurrentRes;
                }
                catch (Exception)
                {
                    return -1;
                }
            }
            #endregion

        }
    }







}
