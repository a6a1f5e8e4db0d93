/*
 * Holds one set of trip-unit settings for a curve: the LT, ST, INST and GND pickups and bands, the
 * sensor, ground sensor, plug and frame ratings, two I2T options and an LT slope. Values arrive
 * through SetSettings, which the full constructor calls. GetClone builds an independent copy by
 * replaying SetSettings on a fresh object and then restoring the two fields that SetSettings does
 * not copy exactly.
 */
using PelneRix.Utility;
using System.Security;
using System.Windows;

namespace PelneRix
{
    public class RaldaVoCurveInfo
    {
        /// <summary>
        /// SetSettings writes I2T and GndI2T from the same I2TOpt argument, so GndI2T differs from
        /// I2T only when it is assigned separately afterwards.
        /// </summary>
        public int I2T;
        public int GndI2T;
        public double LT_PU = 1;
        public double ST_PU = 1;
        public double INST_PU = 1;

        public double SensorRating = 1;
        public double GroundSensorRating = 1;
        public double PlugRating = 1;
        public double FrameSize = 1;

        public string LTBand = "";
        public string STBand = "";
        public string INSTBand = "";
        /// <summary>
        /// GND_PU is a string, unlike the other pickups, which are doubles.
        /// </summary>
        public string GND_PU = "";
        public string GNDBand = "";
        /// <summary>
        /// LtSlope is not among the SetSettings parameters, so both constructors leave it at -2 and
        /// only GetClone or direct assignment changes it.
        /// </summary>
        public double LtSlope = -2;

        public RaldaVoCurveInfo()
        {
        }

        public RaldaVoCurveInfo(double LT_PU, string LTBand, double ST_PU, string STBand, double INST_PU, string INSTBand, string GND_PU, string GNDBand, double SensorRating, double GroundSensorRating, double dPlugRating, double dFrameSize, int I2TOpt)
        {
            SetSettings(LT_PU, LTBand, ST_PU, STBand, INST_PU, INSTBand, GND_PU, GNDBand, SensorRating, GroundSensorRating, dPlugRating, dFrameSize, I2TOpt);
        }
        public void SetSettings(double LT_PU, string LTBand, double ST_PU, string STBand, double INST_PU, string INSTBand, string GND_PU, string GNDBand, double SensorRating, double GroundSensorRating, double dPlugRating, double dFrameSize, int I2TOpt)
        {
            this.LT_PU = LT_PU;
            this.ST_PU = ST_PU;
            this.INST_PU = INST_PU;
            this.GND_PU = GND_PU;

            this.LTBand = LTBand;
            this.STBand = STBand;
            this.INSTBand = INSTBand;
            this.GNDBand = GNDBand;

            this.I2T = I2TOpt;
            this.GndI2T = I2TOpt;

            this.SensorRating = SensorRating;
            this.GroundSensorRating = GroundSensorRating;

            this.PlugRating = dPlugRating;
            this.FrameSize = dFrameSize;
        }

        public RaldaVoCurveInfo GetClone()
        {
            RaldaVoCurveInfo p = new RaldaVoCurveInfo();
            p.SetSettings(LT_PU, LTBand, ST_PU, STBand, INST_PU, INSTBand, GND_PU, GNDBand, SensorRating, GroundSensorRating, PlugRating, FrameSize, I2T);
            // This must come after SetSettings, which has just set GndI2T equal to I2T. With I2T 1
            // and GndI2T 0, the clone would otherwise end up with 1 for both.
            p.GndI2T = GndI2T;
            p.LtSlope = LtSlope;
            return p;
        }
    }
}
