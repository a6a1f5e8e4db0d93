namespace PelneRix
{
    public class UnitClass
    {
        public string m_Name = "";
        public int m_Decimals = -1;
        public double m_k = double.NaN;

        public UnitClass(string InitStr)
        {
            string[] array = InitStr.Split(':');
            m_Name = array[0];
            if (array.Length > 1)
            {
                m_Decimals = mg.IntTryParse(array[1]);
                if (array.Length > 2)
                {
                    m_k = mg.DoubleTryParse(array[2]);
                }
            }
            GetDefaults();
        }

        protected void GetDefaults()
        {
            int num = 1;
            double num2 = 1.0;
            switch (m_Name)
            {
                case "ms":
                    num2 = 1000.0;
                    break;
                case "s":
                    num = 3;
                    break;
                case "cy":
                    num2 = mg.m_BaseFreq;
                    break;
                case "kA":
                    num2 = 0.001;
                    break;
                case "A":
                    num = 1;
                    break;
                case "kV":
                    num2 = 0.001;
                    break;
                case "V":
                    num = 0;
                    break;
            }
            if (m_Decimals == -1)
            {
                m_Decimals = num;
            }
            if (double.IsNaN(m_k))
            {
                m_k = num2;
            }
        }

        public double Scale(string result)
        {
            return mg.DoubleTryParse(mg.StripToNum(result)) / m_k;
        }

        public string Format(double value)
        {
            return (value * m_k).ToString("F" + m_Decimals);
        }
    }
}
