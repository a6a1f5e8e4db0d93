/*
 * Describes one unit from a "name:decimals:factor" spec, filling absent parts with defaults chosen
 * by name. Format multiplies a base value by the factor for display, and Scale divides displayed
 * text back by it.
 */
namespace PelneRix
{
    public class UnitClass
    {
        public string m_Name = "";
        public int m_Decimals = -1;
        public double m_k = double.NaN;

        /// <summary>
        /// For example, "kV" alone gets 1 decimal and factor 0.001, and "ms" gets factor 1000.
        /// </summary>
        public UnitClass(string InitStr)
        {
            string[] parts = InitStr.Split(':');
            m_Name = parts[0];
            if (parts.Length > 1)
            {
                m_Decimals = mg.IntTryParse(parts[1]);
                if (parts.Length > 2)
                {
                    m_k = mg.DoubleTryParse(parts[2]);
                }
            }
            GetDefaults();
        }

        /// <summary>
        /// Only fields still at their sentinels (-1 decimals, NaN factor) take defaults; names not
        /// listed get 1 decimal and factor 1.
        /// </summary>
        protected void GetDefaults()
        {
            int defaultDecimals = 1;
            double defaultFactor = 1.0;
            switch (m_Name)
            {
                case "ms":
                    defaultFactor = 1000.0;
                    break;
                case "s":
                    defaultDecimals = 3;
                    break;
                case "cy":
                    defaultFactor = mg.m_BaseFreq;
                    break;
                case "kA":
                    defaultFactor = 0.001;
                    break;
                case "A":
                    defaultDecimals = 1;
                    break;
                case "kV":
                    defaultFactor = 0.001;
                    break;
                case "V":
                    defaultDecimals = 0;
                    break;
            }
            if (m_Decimals == -1)
            {
                m_Decimals = defaultDecimals;
            }
            if (double.IsNaN(m_k))
            {
                m_k = defaultFactor;
            }
        }

        public double Scale(string result)
        {
            return mg.DoubleTryParse(mg.StripToNum(result)) / m_k;
        }

        /// <summary>
        /// With factor 1000 and 1 decimal, 0.25 becomes "250.0".
        /// </summary>
        public string Format(double value)
        {
            return (value * m_k).ToString("F" + m_Decimals);
        }
    }
}
