/*
 * Holds the units a value may be entered in, parsed from a spec such as "ms:1/s:3|0:10". Unit
 * specs are separated by '/', an optional '|' part gives m_Min and m_Max, and m_Unit holds the
 * current unit name. SetUnitAndConvert picks a unit and divides an entered value by its factor;
 * GetValueUnitStr formats a value back in the current unit.
 */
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

        /// <summary>
        /// Falls back to the first unit's name when none is stored.
        /// </summary>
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
            string[] parts = InitStr.Split('|');
            string unitsText = parts[0];
            // The range is read only when exactly one '|' is present; otherwise Min and Max stay
            // 0, which NumberPad treats as no range.
            if (parts.Length == 2)
            {
                string[] range = parts[1].Split(':');
                m_Min = mg.DoubleTryParse(range[0]);
                m_Max = mg.DoubleTryParse(range[1]);
            }
            unitsText = unitsText.Replace(" toggle", "");
            string[] unitSpecs = unitsText.Split('/');
            foreach (string unitSpec in unitSpecs)
            {
                string[] unitFields = unitSpec.Split(':');
                // Built from the name only, so defaults apply first and any decimals or factor
                // given in the spec then replace them.
                UnitClass unitClass = new UnitClass(unitFields[0]);
                if (unitFields.Length >= 2)
                {
                    unitClass.m_Decimals = mg.IntTryParse(unitFields[1]);
                }
                if (unitFields.Length > 2)
                {
                    unitClass.m_k = mg.DoubleTryParse(unitFields[2]);
                }
                Add(unitClass);
            }
            // Splitting always yields at least one spec, so the first unit exists.
            m_Unit = base[0].m_Name;
        }

        /// <summary>
        /// The name match ignores case and spaces around SrcUnit. An unknown unit returns the value
        /// unchanged and keeps the current unit; with "ms" at factor 1000, 250 returns 0.25.
        /// </summary>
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

        /// <summary>
        /// Appends m_Unit as stored, keeping the caller's spelling from SetUnitAndConvert; 0.25 in
        /// ms with 1 decimal gives "250.0 ms".
        /// </summary>
        public string GetValueUnitStr(double value)
        {
            UnitClass unitClass = Find((UnitClass x) => x.m_Name.Equals(m_Unit.Trim(), StringComparison.OrdinalIgnoreCase));
            return (value * unitClass.m_k).ToString("F" + unitClass.m_Decimals) + " " + m_Unit;
        }
    }
}
