using System;
using System.Collections.Generic;

namespace PelneRix
{
    public class UnitListClass : List<UnitClass>
    {
        protected string _unit = "";
        public double m_Min = 0.0;
        public double m_Max = 0.0;
        public string m_InitStr = "";

        public string m_Unit
        {
            get
            {
                if (!(_unit == ""))
                {
                    return _unit;
                }
                return base[0].m_Name;
            }
            set
            {
                _unit = value;
            }
        }

        public UnitListClass(string InitStr)
        {
            m_InitStr = InitStr;
            string[] array = InitStr.Split('|');
            string text = array[0];
            if (array.Length == 2)
            {
                string[] array2 = array[1].Split(':');
                m_Min = mg.DoubleTryParse(array2[0]);
                m_Max = mg.DoubleTryParse(array2[1]);
            }
            text = text.Replace(" toggle", "");
            string[] array3 = text.Split('/');
            foreach (string text2 in array3)
            {
                string[] array4 = text2.Split(':');
                UnitClass unitClass = new UnitClass(array4[0]);
                if (array4.Length >= 2)
                {
                    unitClass.m_Decimals = mg.IntTryParse(array4[1]);
                }
                if (array4.Length > 2)
                {
                    unitClass.m_k = mg.DoubleTryParse(array4[2]);
                }
                Add(unitClass);
            }
            m_Unit = base[0].m_Name;
        }

        public double SetUnitAndConvert(string SrcUnit, double SrcValue)
        {
            UnitClass unitClass = Find((UnitClass x) => x.m_Name.Equals(SrcUnit.Trim(), StringComparison.OrdinalIgnoreCase));
            if (unitClass == null)
            {
                return SrcValue;
            }
            m_Unit = SrcUnit;
            return SrcValue / unitClass.m_k;
        }

        public string GetValueUnitStr(double value)
        {
            UnitClass unitClass = Find((UnitClass x) => x.m_Name.Equals(m_Unit.Trim(), StringComparison.OrdinalIgnoreCase));
            double num = value * unitClass.m_k;
            return num.ToString("F" + unitClass.m_Decimals) + " " + m_Unit;
        }
    }
}
