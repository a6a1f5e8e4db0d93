/*
 * Holds the parameters of one shape of the five kinds LINE, ARC, LINEP, ARCP and MHO, and eType
 * selects which group applies. Each kind has its own fields, so changing eType or calling another
 * Set method leaves the other groups' values in place. Lengths are stored as doubles but read and
 * written as strings through the _HELPERS converters. Angles are clamped to the range -360 to 360,
 * and radii fall back to 1 when they are not positive. Every setter passes its own property name
 * to Notify, and the Set methods fill one group through those setters.
 */
namespace MCE.Models
{
    using MCE.Controllers;

    class Shape : _BASE
    {
        /// <summary>
        /// The enum is exposed as an int through eType, and any int is cast straight to eShapeTypes
        /// and back.
        /// </summary>
        private eShapeTypes m_eType;
        //LINE
        private double m_dLineX;
        private double m_dLineY;
        private double m_dLineAngle;
        //ARC
        private double m_dArcX;
        private double m_dArcY;
        /// <summary>
        /// The radius starts at 1, the same value the dArcRadius setter substitutes for zero or
        /// negative input. The end angle starts at 360, so a new arc runs from 0 to 360 degrees.
        /// </summary>
        private double m_dArcRadius = 1;
        private double m_dArcStartAngle;
        private double m_dArcEndAngle = 360;
        /// <summary>
        /// This is a plain int that bArcDirection stores without clamping or mapping.
        /// </summary>
        private int m_bArcDirection;
        //LINEP
        private double m_dLinePZ;
        private double m_dLinePPhi;
        private double m_dLinePAngle;
        //ARCP
        private double m_dArcPZ;
        private double m_dArcPPhi;
        /// <summary>
        /// The ARCP defaults mirror the ARC ones: radius 1 and an end angle of 360.
        /// </summary>
        private double m_dArcPRadius = 1;
        private double m_dArcPStartAngle;
        private double m_dArcPEndAngle = 360;
        private int m_bArcPDirection;
        //MHO
        private double m_dMhoReach;
        private double m_dMhoOffset;
        private double m_dMhoAngle;
        //---
        private bool m_bIsInverted;

        public int eType
        {
            get { return (int)m_eType; }
            set { m_eType = (eShapeTypes)value; Notify("eType"); }
        }

        #region LINE_Properties
        /// <summary>
        /// The getter formats the stored double with DoubleToSuffixString, and the setter parses
        /// text with SuffixStringToDouble. dLineY, dArcX, dArcY, dLinePZ, dArcPZ, dMhoReach and
        /// dMhoOffset follow the same pattern.
        /// </summary>
        public string dLineX
        {
            get { return _HELPERS.DoubleToSuffixString(m_dLineX); }
            set { m_dLineX = _HELPERS.SuffixStringToDouble(value); Notify("dLineX"); }
        }
        public string dLineY
        {
            get { return _HELPERS.DoubleToSuffixString(m_dLineY); }
            set { m_dLineY = _HELPERS.SuffixStringToDouble(value); Notify("dLineY"); }
        }
        public double dLineAngle
        {
            get { return m_dLineAngle; }
            set
            {
                // The value is clamped, not wrapped: 450 is stored as 360, not 90, and -400
                // becomes -360. Values inside the range, such as -90, are kept as given. Every
                // angle setter in this class uses the same clamp.
                if (value > 360)
                    value = 360;
                else if (value < -360)
                    value = -360;
                m_dLineAngle = value;
                // Notify runs after the store, so the clamped value is already in place when it is
                // called.
                Notify("dLineAngle");
            }
        }
        #endregion

        #region ARC_Properties
        public string dArcX
        {
            get { return _HELPERS.DoubleToSuffixString(m_dArcX); }
            set { m_dArcX = _HELPERS.SuffixStringToDouble(value); Notify("dArcX"); }
        }
        public string dArcY
        {
            get { return _HELPERS.DoubleToSuffixString(m_dArcY); }
            set { m_dArcY = _HELPERS.SuffixStringToDouble(value); Notify("dArcY"); }
        }
        public string dArcRadius
        {
            get { return _HELPERS.DoubleToSuffixString(m_dArcRadius); }
            set { 
                double d = _HELPERS.SuffixStringToDouble(value); 
                // The text is parsed first, and any zero or negative result is then replaced with
                // 1. For example, "-5" stores 1, so the getter returns the string for 1 rather
                // than the text that was entered.
                m_dArcRadius = (d <= 0) ? 1 : d;
                Notify("dArcRadius");
            }
        }
        public double dArcStartAngle
        {
            get { return m_dArcStartAngle; }
            set
            {
                if (value > 360)
                    value = 360;
                else if (value < -360)
                    value = -360;
                m_dArcStartAngle = value;
                Notify("dArcStartAngle");
            }
        }
        public double dArcEndAngle
        {
            get { return m_dArcEndAngle; }
            set
            {
                // The end angle is clamped on its own, with no comparison to the start angle, so
                // an end below the start is stored as given.
                if (value > 360)
                    value = 360;
                else if (value < -360)
                    value = -360;
                m_dArcEndAngle = value;
                Notify("dArcEndAngle");
            }
        }
        public int bArcDirection
        {
            get { return m_bArcDirection; }
            set { m_bArcDirection = value; Notify("bArcDirection"); }
        }
        #endregion

        #region LINEP_Properties
        public string dLinePZ
        {
            get { return _HELPERS.DoubleToSuffixString(m_dLinePZ); }
            set { m_dLinePZ = _HELPERS.SuffixStringToDouble(value); Notify("dLinePZ"); }
        }
        /// <summary>
        /// Unlike dLinePZ, this is a plain double, and it uses the same clamp to -360 to 360 as the
        /// angles.
        /// </summary>
        public double dLinePPhi
        {
            get { return m_dLinePPhi; }
            set
            {
                if (value > 360)
                    value = 360;
                else if (value < -360)
                    value = -360;
                m_dLinePPhi = value;
                Notify("dLinePPhi");
            }
        }
        public double dLinePAngle
        {
            get { return m_dLinePAngle; }
            set
            {
                if (value > 360)
                    value = 360;
                else if (value < -360)
                    value = -360;
                m_dLinePAngle = value;
                Notify("dLinePAngle");
            }
        }
        #endregion

        #region ARCP_Properties
        public string dArcPZ
        {
            get { return _HELPERS.DoubleToSuffixString(m_dArcPZ); }
            set { m_dArcPZ = _HELPERS.SuffixStringToDouble(value); Notify("dArcPZ"); }
        }
        public double dArcPPhi
        {
            get { return m_dArcPPhi; }
            set
            {
                if (value > 360)
                    value = 360;
                else if (value < -360)
                    value = -360;
                m_dArcPPhi = value;
                Notify("dArcPPhi");
            }
        }
        public string dArcPRadius
        {
            get { return _HELPERS.DoubleToSuffixString(m_dArcPRadius); }
            set
            {
                // Like dArcRadius, a zero or negative parse result becomes 1.
                double d = _HELPERS.SuffixStringToDouble(value);
                m_dArcPRadius = (d <= 0) ? 1 : d;
                Notify("dArcPRadius");
            }
        }
        public double dArcPStartAngle
        {
            get { return m_dArcPStartAngle; }
            set
            {
                if (value > 360)
                    value = 360;
                else if (value < -360)
                    value = -360;
                m_dArcPStartAngle = value;
                Notify("dArcPStartAngle");
            }
        }
        public double dArcPEndAngle
        {
            get { return m_dArcPEndAngle; }
            set
            {
                if (value > 360)
                    value = 360;
                else if (value < -360)
                    value = -360;
                m_dArcPEndAngle = value;
                Notify("dArcPEndAngle");
            }
        }
        public int bArcPDirection
        {
            get { return m_bArcPDirection; }
            set { m_bArcPDirection = value; Notify("bArcPDirection"); }
        }
        #endregion

        #region MHO_Properties
        public string dMhoReach
        {
            get { return _HELPERS.DoubleToSuffixString(m_dMhoReach); }
            set { m_dMhoReach = _HELPERS.SuffixStringToDouble(value); Notify("dMhoReach"); }
        }
        /// <summary>
        /// The offset has no sign check or fallback, unlike the radius properties.
        /// </summary>
        public string dMhoOffset
        {
            get { return _HELPERS.DoubleToSuffixString(m_dMhoOffset); }
            set { m_dMhoOffset = _HELPERS.SuffixStringToDouble(value); Notify("dMhoOffset"); }
        }
        public double dMhoAngle
        {
            get { return m_dMhoAngle; }
            set
            {
                if (value > 360)
                    value = 360;
                else if (value < -360)
                    value = -360;
                m_dMhoAngle = value;
                Notify("dMhoAngle");
            }
        }
        #endregion

        public bool bIsInverted
        {
            get { return m_bIsInverted; }
            set { m_bIsInverted = value;Notify("bIsInverted"); }
        }

        /// <summary>
        /// Sets eType first, then fills the LINE fields through their property setters, so each
        /// value is converted, clamped and notified. The fields of the other four kinds keep what
        /// they held.
        /// </summary>
        public void SetLine(double x, double y, double angle, bool is_inverted)
        {
            eType = (int)eShapeTypes.LINE;
            // x is turned into a string only for the dLineX setter to parse it back, so the stored
            // double is whatever SuffixStringToDouble(DoubleToSuffixString(x)) gives.
            dLineX = _HELPERS.DoubleToSuffixString(x);
            dLineY = _HELPERS.DoubleToSuffixString(y);
            dLineAngle = angle;
            bIsInverted = is_inverted;
        }
        /// <summary>
        /// For example, SetArc(0, 0, -2, 30, 500, 1, false) stores radius 1, start 30 and end 360,
        /// because the setters apply the radius fallback and the angle clamp.
        /// </summary>
        public void SetArc(double x, double y, double radius, double start_angle, double end_angles, int direction, bool is_inverted)
        {
            eType = (int)eShapeTypes.ARC;
            dArcX = _HELPERS.DoubleToSuffixString(x);
            dArcY = _HELPERS.DoubleToSuffixString(y);
            dArcRadius = _HELPERS.DoubleToSuffixString(radius);
            dArcStartAngle = start_angle;
            dArcEndAngle = end_angles;
            bArcDirection = direction;
            bIsInverted = is_inverted;
        }
        /// <summary>
        /// Only z goes through the string round trip. phi and angle are clamped doubles.
        /// </summary>
        public void SetLineP(double z, double phi, double angle, bool is_inverted)
        {
            eType = (int)eShapeTypes.LINEP;
            dLinePZ = _HELPERS.DoubleToSuffixString(z);
            dLinePPhi = phi;
            dLinePAngle = angle;
            bIsInverted = is_inverted;
        }
        /// <summary>
        /// Follows the same steps as SetArc for the ARCP fields. z and radius go through the string
        /// converters, and phi and both angles are clamped.
        /// </summary>
        public void SetArcP(double z, double phi, double radius, double start_angle, double end_angles, int direction, bool is_inverted)
        {
            eType = (int)eShapeTypes.ARCP;
            dArcPZ = _HELPERS.DoubleToSuffixString(z);
            dArcPPhi = phi;
            dArcPRadius = _HELPERS.DoubleToSuffixString(radius);
            dArcPStartAngle = start_angle;
            dArcPEndAngle = end_angles;
            bArcPDirection = direction;
            bIsInverted = is_inverted;
        }
        /// <summary>
        /// There is no inversion parameter. bIsInverted is always set to false, which clears any
        /// inversion left by an earlier Set call. Reach and offset make the string round trip, and
        /// the angle is clamped like the others.
        /// </summary>
        public void SetMho(double reach, double offset, double angle)
        {
            eType = (int)eShapeTypes.MHO;
            dMhoReach = _HELPERS.DoubleToSuffixString(reach);
            dMhoOffset = _HELPERS.DoubleToSuffixString(offset);
            bIsInverted = false;
            dMhoAngle = angle;
        }
    }
}
