using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using PelneRix.Logging;
using System.Windows;

namespace PelneRix
{
    public class CurveInterpreter
    {
        private VbScriptParams vbsParams;
        private dynamic ScriptObject;
        private bool bObjectOkay;

        private Logger logger = new Logger(null, false, path, "LogFolder", "LogFile.txt", 50000, 4);

        private string m_CurveScript = "";
        private static string path = Environment.GetFolderPath(
                                 Environment.SpecialFolder.Desktop);
        private string WhatIAmDoing = "";
        public CurveInterpreter()
        {
        }

        //Creates an interface to the VBScript engine and returns the dynamic
        //object that will communicate with the scripting engine
        public static dynamic GetScriptObject()
        {
            Type MyScriptType;
            dynamic ScriptObject;

            //Create an object with MSScriptControl as the type
            MyScriptType = Type.GetTypeFromCLSID(new Guid("0E59F1D5-1FBE-11D0-8FF2-00A0D10038BC"));
            ScriptObject = Activator.CreateInstance(MyScriptType);

            //Set the language to VBScript
            ScriptObject.Language = "vbscript";
            return (ScriptObject);
        }

        public bool Init(string CurveScript)
        {
            string Temp;
            try
            {
                
                vbsParams = new VbScriptParams();
                m_CurveScript = CurveScript;
                //Preload error line with what I am doing, changes as
                //script is evaluated
                WhatIAmDoing = "Creating Object";

                
                ScriptObject = CurveInterpreter.GetScriptObject();
                /*Puts a handle on the global object so that it can be seen in from the script*/
                ScriptObject.AddObject("CSharpParms", vbsParams, false);
                bObjectOkay = true;
            }
            catch (Exception e)
            {
                bObjectOkay = false;
                logger.Log("Failed to Create Script Object: " + e.Message);
                return (false);
            }
            //The base script just has the Trim function in it which is used in the actual curve scripts. The 
            //base script gets combined with the curve and then done. "Init" is used to assign two objects. g contains
            //an instance of the base script class. Parms contains a reference to the main object that will get
            //used for communicating with the VBScript engine and fetching results of doing thins. 
            Temp = PelneRix.Properties.BaseScript.SetMinMaxModule;
            Temp = Temp.Replace("'Class", "Class");
            Temp = Temp.Replace("'End Class", "End Class");
            try
            {
                ScriptObject.AddCode(CurveScript + "\r\nClass BaseScript\r\n" 
                    + PelneRix.Properties.BaseScript.BaseCurveScript + "End Class \r\n" +
                    "Sub Init(): Set g = New BaseScript: Set Parms = CSharpParms:  End Sub \r\n" +
                    "Function Evaluate(s): Evaluate = Eval(s) : End Function\r\n" +
                    Temp);
                WhatIAmDoing = "Init()";
                ScriptObject.Run("Init");
                bObjectOkay = true;
            }
            catch(Exception e)
            {
                bObjectOkay = false;
                logger.Log("Failed to initialize Interpreter during Init(): " + e.Message);
                return (false);
            }
            return (bObjectOkay);
        }

        public void LoadSettingsFromInfo(RaldaVoCurveInfo inParams)
        {
            vbsParams.LtPickup = inParams.LT_PU.ToString();
            vbsParams.LtCurve = inParams.LTBand;
            vbsParams.StPickup = inParams.ST_PU.ToString();
            vbsParams.StCurve = inParams.STBand;
            vbsParams.InstPickup = inParams.INST_PU.ToString();
            vbsParams.GfPickup = inParams.GND_PU;
            vbsParams.GfCurve = inParams.GNDBand;
            vbsParams.I2t_In = inParams.I2T;
            vbsParams.GroundI2t_In = inParams.GndI2T;
            vbsParams.LtSlope = inParams.LtSlope;

            //Needed by amperes -> pu calc
            vbsParams.SensorRating = inParams.SensorRating;
            vbsParams.GroundSensorRating = inParams.GroundSensorRating;
            vbsParams.PlugRating = inParams.PlugRating;
            vbsParams.FrameSize = inParams.FrameSize;
        }

        public bool RunGetSettings()
        {
            try
            {
                //Preload error line with what I am doing, changes as
                //script is evaluated
                WhatIAmDoing = "GetSettings()";
                ScriptObject.Run("GetSettings");
                bObjectOkay = true;
            }
            catch(Exception e)
            {
                bObjectOkay = false;
                logger.Log("Curve Interpreter failed to run GetSettings: " + e.Message);
            }
            return (bObjectOkay);
        }

        public VbScriptParams GetVbScriptParams()
        {
            return (vbsParams);
        }

        /// <summary>
        /// Runs the Curve through the VBScript engine. Results are pushed back into the 
        /// MinCurve and MaxCurve lists
        /// </summary>
        /// <param name="MinCurve">A list of points that represents the Minimum Phase side of the Curve</param>
        /// <param name="MaxCurve">A list of points that represents the Maximum Phase side of the Curve</param>
        /// <returns></returns>
        public bool RunPhaseCurve(List<CurvePoint> MinCurve, List<CurvePoint> MaxCurve)
        {
            try
            {
                //Preload error line with what I am doing, changes as
                //script is evaluated
                WhatIAmDoing = "UpdatePhaseCurve()";
                vbsParams.LoadCsharpPoints(MinCurve, MaxCurve);
                ScriptObject.Run("UpdatePhaseCurve");
                DallenoExtensions.Resize(MinCurve, vbsParams.NumMinPoints);
                DallenoExtensions.Resize(MaxCurve, vbsParams.NumMaxPoints);
                return (true);
            }
            catch(Exception e)
            {
                logger.Log("Curve Interpreter failed on UpdatePhaseCurve: " + e.Message);
                return (false);
            }
        }

        public bool RunGroundCurve(List<CurvePoint> MinCurve, List<CurvePoint> MaxCurve)
        {
            try
            {
                WhatIAmDoing = "UpdateGroundCurve()";
                vbsParams.LoadCsharpPoints(MinCurve, MaxCurve);
                ScriptObject.Run("UpdateGroundCurve");
                DallenoExtensions.Resize(MinCurve, vbsParams.NumMinPoints);
                DallenoExtensions.Resize(MaxCurve, vbsParams.NumMaxPoints);
                return (true);
            }
            catch(Exception e)
            {
                logger.Log("Curve Interpreter failed on UpdateGroundCurve: " + e.Message);
                //If script error then we might have bad min/max points
                //zero these out because they will likely be bogus anyways
                MinCurve.Clear();
                MaxCurve.Clear();
                return (false);
            }
        }
        /// <summary>
        /// NPSA Pickups are represented as a %, which is relative to the sensor, plug and frame
        /// size of the breaker. We convert the percentage to AMPS by multiplying the pickup 
        /// percentage with the current value of the X axis. 
        /// </summary>
        /// <param name="InputCurve">A list of points representing the curve, replaced by the scaled curve</param>
        /// <param name="bIsGround">If true then the ground sensor rating is used as the base current</param>
        public void ApplyCurrentToCurve(ref List<CurvePoint> InputCurve, bool bIsGround)
        {
            double dSens;

            dSens = GetBaseCurrent(bIsGround);
            List<CurvePoint> list = new List<CurvePoint>();
            foreach(CurvePoint CP in InputCurve)
            {
                list.Add(new CurvePoint(CP.x * dSens, CP.y));
            }
            InputCurve = list;
        }

        /// <summary>
        /// Checks to see if the pickup settings are expressed in AMPs or as PU
        /// </summary>
        /// <param name="bIsGround">If true then it is the setting of the ground sensor</param>
        /// <returns></returns>
        public bool IsAmpCurveEnabled(bool bIsGround)
        {
            if(bIsGround)
            {
                return (vbsParams.IsGndAmpCurve);
            }
            return (vbsParams.IsAmpCurve);
        }

        /// <summary>
        /// Checks to see if the pickups are expressed in amps or pu
        /// </summary>
        /// <param name="bIsGround">If true then it is the ground sensor pickups, if false it is the long/short time pickups</param>
        /// <returns></returns>
        public bool IsPickupInAmpsEnabled(bool bIsGround)
        {
            if (bIsGround)
            {
                return (vbsParams.GndPickupMode == "AMPS");
            }
            return (vbsParams.LtPickupMode == "AMPS");
        }

        /// <summary>
        /// Returns the value for the Frame Size, Plug and Sensor Rating that are in the Script Object
        /// </summary>
        /// <param name="bIsGround"></param>
        /// <returns>Returns either the ground sensor rating or the Frame Size, Plug or Sensor Rating depending
        /// on what is enabled</returns>
        public double GetBaseCurrent(bool bIsGround)
        {
            double Base = 1.0;
            if(vbsParams.HasGroundSensor && bIsGround)
            {
                Base = vbsParams.GroundSensorRating;
            }
            else
            {
                if(vbsParams.FrameAsMultEnabled)
                {
                    Base = vbsParams.FrameSize;
                }
                else if(vbsParams.PlugRatingEnabled)
                {
                    Base = vbsParams.PlugRating;
                }
                else
                {
                    Base = vbsParams.SensorRating;
                }
            }
            return (Base);
        }

        public static double VerifyDoubleIsNotNaN(double d, double Default = 0)
        {
            if(double.IsNaN(d))
            {
                return (Default);
            }
            return (d);
        }

        /// <summary>
        /// Takes whatever tolerance values are being used, and fills in the ST, Inst and 
        /// Ground values if they are not present
        /// </summary>
        public void CreateDefaultToleranceValues()
        {
            if (double.IsNaN(vbsParams.LtMinPuTol))
            {
                vbsParams.LtMinPuTol = -10;
            }
            vbsParams.StMinPuTol = VerifyDoubleIsNotNaN(vbsParams.StMinPuTol, vbsParams.LtMinPuTol);
            vbsParams.InstMinPuTol = VerifyDoubleIsNotNaN(vbsParams.InstMinPuTol, vbsParams.LtMinPuTol);
            vbsParams.GndMinPuTol = VerifyDoubleIsNotNaN(vbsParams.GndMinPuTol, vbsParams.LtMinPuTol);

            if(double.IsNaN(vbsParams.LtMaxPuTol))
            {
                vbsParams.LtMaxPuTol = 10;
            }
            vbsParams.StMaxPuTol = VerifyDoubleIsNotNaN(vbsParams.StMaxPuTol, vbsParams.LtMaxPuTol);
            vbsParams.InstMaxPuTol = VerifyDoubleIsNotNaN(vbsParams.InstMaxPuTol, vbsParams.LtMaxPuTol);
            vbsParams.GndMaxPuTol = VerifyDoubleIsNotNaN(vbsParams.GndMaxPuTol, vbsParams.LtMaxPuTol);
        }

        /// <summary>
        /// Talks to the script engine to get an eror message, then uses the information
        /// returned to figure out which line of the curve script had the problem 
        /// and inserts a pointer into the string described the error
        /// </summary>
        /// <returns></returns>
        public string GetErrorLines()
        {
            /*Find the exact line and column out of the set of parsing data and pass it
             * back along with the error message */
            string Retval = "";
            string BaseErrorString = "";

            string[] Lines;

            Lines = m_CurveScript.Split('\n');
            int Index = ScriptObject.Error.line;
            if(Index > Lines.Length)
            {
                Index -= Lines.Length + 1;
                Lines = PelneRix.Properties.BaseScript.BaseCurveScript.Split('\n');
                BaseErrorString = "Base Script:";

            }
            if (Index > 0)
            {
                Index--;
            }
            if (Index >= 0 && Index < Lines.Length)
            {

                Retval = PelneRix.Properties.Resources.ScriptError +
                         " - " + WhatIAmDoing + "\n" +
                         BaseErrorString +
                         ScriptObject.Error.description +
                         "\n" +
                         "Line " + (Index + 1).ToString() +
                         "\n" +
                         "Column " +
                         (ScriptObject.Error.column).ToString() +
                         "\n" +
                         Lines[Index];
            }
            return (Retval);
        }
    }
}
