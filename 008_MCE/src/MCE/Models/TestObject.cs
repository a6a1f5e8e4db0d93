/*
 * Holds one test object's settings and its zones, and limits how many zones may cover each fault
 * category. Each setting is a property whose setter stores the value and calls Notify with a name;
 * many doubles are read and written as strings through _HELPERS conversions. Zones are kept in a
 * dictionary keyed by an ID that AssignID picks as the lowest unused integer; the ID is also
 * recorded in a set and appended to an ID list. AddZone, DeleteZone and ChangeFaultloop keep a
 * count per eFaultCat in step with the zones, and a zone whose loop is ALL counts toward all three
 * categories. AddZone and ChangeFaultloop refuse any change that would raise a count above
 * _BASE.MAX_ZONES_PER_FAULT_TYPE.
 */
using System;
using System.Collections.Generic;
using MCE.Controllers;

namespace MCE.Models
{
    /// <summary>
    /// Relies on _BASE for Notify, the FaultLoopToCat map from a loop to its category, and the
    /// MAX_ZONES_PER_FAULT_TYPE limit.
    /// </summary>
    class TestObject : _BASE
    {
        /// <summary>
        /// 储存不同故障类型的区域数量（在历遍的时候储存，避免了额外的历遍）
        /// </summary>
        private Dictionary<eFaultCat, int> m_ZoneFaultCatCounts = new Dictionary<eFaultCat, int>() { { eFaultCat.FAULT12, 0 }, { eFaultCat.FAULT1N, 0 }, { eFaultCat.FAULT3PH, 0 } };
        /// <summary>
        /// 储存区域，每个区域分配一个唯一的ID
        /// </summary>
        private Dictionary<int, Zone> m_Zones = new Dictionary<int, Zone>();
        /// <summary>
        /// 用于检测ID的合法性，无二
        /// </summary>
        private HashSet<int> m_IdExisted = new HashSet<int>();
        /// <summary>
        /// 动态储存区域ID，方便获取有序的ID列表
        /// </summary>
        private List<int> m_ZoneIDsInOrderedList = new List<int>();

        /// <summary>
        /// These four getters return the live collections, not copies. A caller that adds or
        /// removes entries through them bypasses the bookkeeping that AddZone and DeleteZone keep
        /// in step across the counts, the ID set and the ordered list.
        /// </summary>
        public Dictionary<eFaultCat, int> ZoneFaultCatCounts { get { return m_ZoneFaultCatCounts; } }
        public Dictionary<int, Zone> Zones { get { return m_Zones; } }
        public HashSet<int> IDs { get { return m_IdExisted; } }
        public List<int> ZoneIDsInOrderedList { get { return m_ZoneIDsInOrderedList; } }

        /// <summary>
        /// 当前激活的区域，0、1、...，只有激活的区域的变化才会被响应并且写到界面上
        /// </summary>
        private int m_ActiveZone = 0;
        /// <summary>
        /// Starts as FAULT3PH; the FaultCat property exposes it as an int.
        /// </summary>
        private eFaultCat m_eFaultCat = eFaultCat.FAULT3PH;
        private List<string> m_DeviceParams = new List<string>();
        private List<string> m_DistanceParams = new List<string>();
        private List<string> m_DistanceDefaultsParams = new List<string>();
        private List<string> m_OvercurrentParams = new List<string>();
        /// <summary>
        /// Not initialised, so it starts as the enum's zero value.
        /// </summary>
        private eGroundingFactors m_eGroundingFactors;
        private double m_dKL_Mag = 1.0;
        private double m_dKL_Angle = 0.0;
        private double m_dRERL = 0.0;
        private double m_dXEXL = 0.0;
        /// <summary>
        /// These two have no initialiser and start at 0.0, unlike the other numeric settings.
        /// </summary>
        private double m_dZ0Z1_Mag;
        private double m_dZ0Z1_Angle;
        private bool m_bARCRES = false;
        private double m_dTTOLREL = 5.0;
        private double m_dZTOLREL = 5.0;
        private double m_dTTOLPLUS = 0.05;
        private double m_dTTOLMINUS = 0.05;
        private double m_dZTOLABS = 0.05;
        private bool m_bIMPPRIM = false;
        private bool m_bIMPCORR = false;
        private double m_dLINELENGTH = 10.0;
        private double m_dLINEANGLE = 70.0;
        private int m_PTCONN = 0;
        private int m_CTSTARPOINT = 0;
        private double m_dVMAX_LL = 300.0;
        private double m_dVPRIM_LL = 110e3;
        private double m_dVNOM = 69.0;
        private double m_dIMAX = 60.0;
        private double m_dIPRIM = 1000.0;
        private double m_dINOM = 1.0;

        /// <summary>
        /// Only the setter raises Notify, so a change is announced only when the value is assigned
        /// through this property.
        /// </summary>
        public int ActiveZone
        {
            get { return m_ActiveZone; }
            set { m_ActiveZone = value; Notify("Active_Zone"); }
        }

        /// <summary>
        /// The getter casts the enum to int, and the setter casts the incoming int back without
        /// checking that it names a defined eFaultCat member.
        /// </summary>
        public int FaultCat
        {
            get { return (int)m_eFaultCat; }
            set { m_eFaultCat = (eFaultCat)value; Notify("FaultCat"); }
        }
        /// <summary>
        /// Assigning replaces the list reference and raises Notify, but adding to or removing from
        /// the current list in place raises nothing.
        /// </summary>
        public List<string> DeviceParams
        {
            get { return m_DeviceParams; }
            set { m_DeviceParams = value; Notify("DeviceParams"); }
        }
        public List<string> DistanceParams
        {
            get { return m_DistanceParams; }
            set { m_DistanceParams = value; Notify("DistanceParams"); }
        }
        public List<string> DistanceDefaultsParams
        {
            get { return m_DistanceDefaultsParams; }
            set { m_DistanceDefaultsParams = value; Notify("DistanceDefaultsParams"); }
        }
        public List<string> OvercurrentParams
        {
            get { return m_OvercurrentParams; }
            set { m_OvercurrentParams = value; Notify("OvercurrentParams"); }
        }
        /// <summary>
        /// Same int-to-enum casting as FaultCat, applied to eGroundingFactors.
        /// </summary>
        public int GroundingFactors
        {
            get { return (int)m_eGroundingFactors; }
            set { m_eGroundingFactors = (eGroundingFactors)value; Notify("GroundingFactors"); }
        }
        /// <summary>
        /// String-typed properties like this store a double. Reading formats it with
        /// _HELPERS.DoubleToSuffixString and writing parses it with _HELPERS.SuffixStringToDouble,
        /// so the text written need not match the text read back.
        /// </summary>
        public string dKL_Mag
        {
            get { return _HELPERS.DoubleToSuffixString(m_dKL_Mag); }
            set { m_dKL_Mag = _HELPERS.SuffixStringToDouble(value); Notify("dKL_Mag"); }
        }
        /// <summary>
        /// Angle, tolerance-percentage and flag properties stay plain types with no string
        /// conversion.
        /// </summary>
        public double dKL_Angle
        {
            get { return m_dKL_Angle; }
            set { m_dKL_Angle = value; Notify("dKL_Angle"); }
        }
        public string dRERL
        {
            get { return _HELPERS.DoubleToSuffixString(m_dRERL); }
            set { m_dRERL = _HELPERS.SuffixStringToDouble(value); Notify("dRERL"); }
        }
        public string dXEXL
        {
            get { return _HELPERS.DoubleToSuffixString(m_dXEXL); }
            set { m_dXEXL = _HELPERS.SuffixStringToDouble(value); Notify("dXEXL"); }
        }
        public string dZ0Z1_Mag
        {
            get { return _HELPERS.DoubleToSuffixString(m_dZ0Z1_Mag); }
            set { m_dZ0Z1_Mag = _HELPERS.SuffixStringToDouble(value); Notify("dZ0Z1_Mag"); }
        }
        public double dZ0Z1_Angle
        {
            get { return m_dZ0Z1_Angle; }
            set { m_dZ0Z1_Angle = value; Notify("dZ0Z1_Angle"); }
        }
        public bool bARCRES
        {
            get { return m_bARCRES; }
            set { m_bARCRES = value; Notify("bARCRES"); }
        }
        public double dTTOLREL
        {
            get { return m_dTTOLREL; }
            set { m_dTTOLREL = value; Notify("dTTOLREL"); }
        }
        public double dZTOLREL
        {
            get { return m_dZTOLREL; }
            set { m_dZTOLREL = value; Notify("dZTOLREL"); }
        }
        public string dTTOLPLUS
        {
            get { return _HELPERS.DoubleToSuffixString(m_dTTOLPLUS); }
            set { m_dTTOLPLUS = _HELPERS.SuffixStringToDouble(value); Notify("dTTOLPLUS"); }
        }
        public string dTTOLMINUS
        {
            get { return _HELPERS.DoubleToSuffixString(m_dTTOLMINUS); }
            set { m_dTTOLMINUS = _HELPERS.SuffixStringToDouble(value); Notify("dTTOLMINUS"); }
        }
        public string dZTOLABS
        {
            get { return _HELPERS.DoubleToSuffixString(m_dZTOLABS); }
            set { m_dZTOLABS = _HELPERS.SuffixStringToDouble(value); Notify("dZTOLABS"); }
        }
        public bool bIMPPRIM
        {
            get { return m_bIMPPRIM; }
            set { m_bIMPPRIM = value; Notify("bIMPPRIM"); }
        }
        public bool bIMPCORR
        {
            get { return m_bIMPCORR; }
            set { m_bIMPCORR = value; Notify("bIMPCORR"); }
        }
        public string dLINELENGTH
        {
            get { return _HELPERS.DoubleToSuffixString(m_dLINELENGTH); }
            set { m_dLINELENGTH = _HELPERS.SuffixStringToDouble(value); Notify("dLINELENGTH"); }
        }
        public string dLINEANGLE
        {
            get { return _HELPERS.DoubleToSuffixString(m_dLINEANGLE); }
            set { m_dLINEANGLE = _HELPERS.SuffixStringToDouble(value); Notify("dLINEANGLE"); }
        }
        public int PTCONN
        {
            get { return m_PTCONN; }
            set { m_PTCONN = value; Notify("PTCONN"); }
        }
        public int CTSTARPOINT
        {
            get { return m_CTSTARPOINT; }
            set { m_CTSTARPOINT = value; Notify("CTSTARPOINT"); }
        }
        public string dVMAX_LL
        {
            get { return _HELPERS.DoubleToSuffixString(m_dVMAX_LL); }
            set { m_dVMAX_LL = _HELPERS.SuffixStringToDouble(value); Notify("dVMAX_LL"); }
        }
        public string dVPRIM_LL
        {
            get { return _HELPERS.DoubleToSuffixString(m_dVPRIM_LL); }
            set { m_dVPRIM_LL = _HELPERS.SuffixStringToDouble(value); Notify("dVPRIM_LL"); }
        }
        public string dVNOM
        {
            get { return _HELPERS.DoubleToSuffixString(m_dVNOM); }
            set { m_dVNOM = _HELPERS.SuffixStringToDouble(value); Notify("dVNOM"); }
        }
        public string dIMAX
        {
            get { return _HELPERS.DoubleToSuffixString(m_dIMAX); }
            set { m_dIMAX = _HELPERS.SuffixStringToDouble(value); Notify("dIMAX"); }
        }
        public string dIPRIM
        {
            get { return _HELPERS.DoubleToSuffixString(m_dIPRIM); }
            set { m_dIPRIM = _HELPERS.SuffixStringToDouble(value); Notify("dIPRIM"); }
        }
        public string dINOM
        {
            get { return _HELPERS.DoubleToSuffixString(m_dINOM); }
            set { m_dINOM = _HELPERS.SuffixStringToDouble(value); Notify("dINOM"); }
        }

        /// <summary>
        /// 改变故障回路
        /// </summary>
        /// <param name="new_fault_loop">新的故障回路</param>
        /// <param name="pre_fault_loop">原来的故障回路</param>
        /// <returns>能否改变故障回路，在改变之后，若故障回路数量仍合法则返回true</returns>
        public bool ChangeFaultloop(eFaultLoops new_fault_loop, eFaultLoops pre_fault_loop)
        {
            // The checks run on local copies of the counts, so a refused change leaves
            // ZoneFaultCatCounts untouched.
            int test_change_count_e = this.ZoneFaultCatCounts[eFaultCat.FAULT3PH],
                test_change_count_s = this.ZoneFaultCatCounts[eFaultCat.FAULT12],
                test_change_count_x = this.ZoneFaultCatCounts[eFaultCat.FAULT1N];
            // 按原始回路和新回路所属的故障类型分情况计数
            if (pre_fault_loop == eFaultLoops.ALL)   // 原始回路为全部类型
            {
                // Changing ALL to ALL matches no branch and leaves the counts as they are.
                if (new_fault_loop != eFaultLoops.ALL)
                {
                    // Example: counts FAULT3PH=2, FAULT12=2, FAULT1N=2 and a zone moves from ALL
                    // to a loop that maps to FAULT3PH. The zone stops counting toward the other
                    // two categories, giving 2, 1, 1.
                    if (_BASE.FaultLoopToCat[new_fault_loop] == eFaultCat.FAULT3PH)   // 新回路为3PH
                    {
                        test_change_count_s--;
                        test_change_count_x--;
                    }
                    else if (_BASE.FaultLoopToCat[new_fault_loop] == eFaultCat.FAULT12)  // 新回路为LL
                    {
                        test_change_count_e--;
                        test_change_count_x--;
                    }
                    else if (_BASE.FaultLoopToCat[new_fault_loop] == eFaultCat.FAULT1N)  // 新回路为LN
                    {
                        test_change_count_e--;
                        test_change_count_s--;
                    }
                }
            }
            else if (_BASE.FaultLoopToCat[pre_fault_loop] == eFaultCat.FAULT3PH)  // 原始回路为3PH
            {
                // In each branch below, ALL is tested before FaultLoopToCat is indexed, so ALL is
                // never looked up in the map.
                if (new_fault_loop == eFaultLoops.ALL)  // 新回路为全部类型
                {
                    // Widening to ALL keeps the zone in FAULT3PH and adds it to the other two
                    // categories. These increments are the only way this branch can exceed the
                    // limit.
                    test_change_count_s++;
                    test_change_count_x++;
                }
                else if (_BASE.FaultLoopToCat[new_fault_loop] == eFaultCat.FAULT12)  // 新回路为LL
                {
                    // A move between two single categories takes one from the old category and
                    // adds one to the new.
                    test_change_count_e--;
                    test_change_count_s++;
                }
                else if (_BASE.FaultLoopToCat[new_fault_loop] == eFaultCat.FAULT1N)  // 新回路为LN
                {
                    test_change_count_e--;
                    test_change_count_x++;
                }
            }
            else if (_BASE.FaultLoopToCat[pre_fault_loop] == eFaultCat.FAULT12)  // 原始回路为LL
            {
                // If the new loop maps to the same category as the old one, no branch matches and
                // the counts stay the same.
                if (new_fault_loop == eFaultLoops.ALL)  // 新回路为全部类型
                {
                    test_change_count_e++;
                    test_change_count_x++;
                }
                else if (_BASE.FaultLoopToCat[new_fault_loop] == eFaultCat.FAULT3PH)  // 新回路为3PH
                {
                    test_change_count_e++;
                    test_change_count_s--;
                }
                else if (_BASE.FaultLoopToCat[new_fault_loop] == eFaultCat.FAULT1N)  // 新回路为LN
                {
                    test_change_count_x++;
                    test_change_count_s--;
                }
            }
            else if (_BASE.FaultLoopToCat[pre_fault_loop] == eFaultCat.FAULT1N)  // 原始回路为LN
            {
                if (new_fault_loop == eFaultLoops.ALL)  // 新回路为全部类型
                {
                    test_change_count_e++;
                    test_change_count_s++;
                }
                else if (_BASE.FaultLoopToCat[new_fault_loop] == eFaultCat.FAULT3PH)  // 新回路为3PH
                {
                    test_change_count_e++;
                    test_change_count_x--;
                }
                else if (_BASE.FaultLoopToCat[new_fault_loop] == eFaultCat.FAULT12)  // 新回路为LL
                {
                    test_change_count_s++;
                    test_change_count_x--;
                }
            }

            // 判断区域数量是否合法
            if (test_change_count_e > _BASE.MAX_ZONES_PER_FAULT_TYPE
                || test_change_count_s > _BASE.MAX_ZONES_PER_FAULT_TYPE
                || test_change_count_x > _BASE.MAX_ZONES_PER_FAULT_TYPE)
            {
                // Refusal returns before the commit below, so callers must not change the zone's
                // loop when false comes back.
                return false;
            }
            else
            {
                // Only the counts are committed here; no Zone object is changed, so the caller
                // still has to set the zone's FaultLoop.
                this.ZoneFaultCatCounts[eFaultCat.FAULT3PH] = test_change_count_e;
                this.ZoneFaultCatCounts[eFaultCat.FAULT12] = test_change_count_s;
                this.ZoneFaultCatCounts[eFaultCat.FAULT1N] = test_change_count_x;

                return true;
            }
        }

        /// <summary>
        /// 添加区域
        /// </summary>
        /// <param name="if_from_file">是否是从文件中读来的</param>
        ///             是则直接添加区域
        ///             不是则判断区域数量，若符合审核则更新计数并执行添加
        ///             不符合则返回-1，表示添加测试失败
        public int AddZone(bool if_from_file, bool is_mho_zone)
        {
            // The count check runs whatever if_from_file says; that flag only reaches the private
            // overload, where it decides whether a label is written.
            eFaultLoops new_loop = eFaultLoops.ALL;

            // The new zone is made ALL only when every category still has room. Example: with a
            // limit of 10 and counts FAULT12=10, FAULT1N=3, FAULT3PH=3, this test fails and the
            // zone falls through to LN.
            if (m_ZoneFaultCatCounts[eFaultCat.FAULT12] < _BASE.MAX_ZONES_PER_FAULT_TYPE
                && m_ZoneFaultCatCounts[eFaultCat.FAULT1N] < _BASE.MAX_ZONES_PER_FAULT_TYPE
                && m_ZoneFaultCatCounts[eFaultCat.FAULT3PH] < _BASE.MAX_ZONES_PER_FAULT_TYPE)
            {
                new_loop = eFaultLoops.ALL;
                // Counts are raised before the private AddZone runs, because that overload never
                // checks or changes them.
                m_ZoneFaultCatCounts[eFaultCat.FAULT12] += 1;
                m_ZoneFaultCatCounts[eFaultCat.FAULT1N] += 1;
                m_ZoneFaultCatCounts[eFaultCat.FAULT3PH] += 1;
                return AddZone(if_from_file, (int)new_loop, is_mho_zone);
            }
            else
            {
                // Fallback order when ALL is not possible: LL first, then LN, then L1L2L3, each
                // taking only its own category's count.
                if (m_ZoneFaultCatCounts[eFaultCat.FAULT12] < _BASE.MAX_ZONES_PER_FAULT_TYPE)
                {
                    new_loop = eFaultLoops.LL;
                    m_ZoneFaultCatCounts[eFaultCat.FAULT12] += 1;
                    return AddZone(if_from_file, (int)new_loop, is_mho_zone);
                }
                if (m_ZoneFaultCatCounts[eFaultCat.FAULT1N] < _BASE.MAX_ZONES_PER_FAULT_TYPE)
                {
                    new_loop = eFaultLoops.LN;
                    m_ZoneFaultCatCounts[eFaultCat.FAULT1N] += 1;
                    return AddZone(if_from_file, (int)new_loop, is_mho_zone);
                }
                if (m_ZoneFaultCatCounts[eFaultCat.FAULT3PH] < _BASE.MAX_ZONES_PER_FAULT_TYPE)
                {
                    new_loop = eFaultLoops.L1L2L3;
                    m_ZoneFaultCatCounts[eFaultCat.FAULT3PH] += 1;
                    return AddZone(if_from_file, (int)new_loop, is_mho_zone);
                }
                // Every category is full. No count or collection has changed, and -1 tells the
                // caller that no zone was added.
                return -1;
            }
        }


        /// <summary>
        /// 在数据中添加一个区域（并分配唯一ID）
        /// </summary>
        /// <param name="if_from_file">是否是从文件中读来的</param>
        /// <param name="fault_loop">设置故障回路</param>
        /// <returns></returns>
        private int AddZone(bool if_from_file, int fault_loop, bool is_mho_zone)
        {
            // Takes the lowest free ID and marks it used in m_IdExisted before the zone is stored.
            int new_id = this.AssignID();
            this.m_Zones.Add(new_id, new Zone(fault_loop));
            // IDs are appended in order of addition, not sorted, and freed IDs are reused. With
            // zones 0, 1, 2, deleting 1 and then adding a zone gives 0, 2, 1.
            this.m_ZoneIDsInOrderedList.Add(new_id);
            if (is_mho_zone == true)
            {
                // The mho flag is set whether or not the zone came from a file.
                this.m_Zones[new_id].IsMhoZone = true;
            }
            // Zones read from a file keep whatever Label the Zone was built with; only new zones
            // get a generated name.
            if (if_from_file == false)
            {
                if (is_mho_zone == true)
                {
                    // The label number is the ID plus one, so ID 0 becomes "Mho Zone #1". Because
                    // IDs are reused, a number can appear again after a delete.
                    this.m_Zones[new_id].Label = "Mho Zone #" + (new_id + 1).ToString();
                }
                else
                {
                    this.m_Zones[new_id].Label = "Zone #" + (new_id + 1).ToString();
                }
            }
            return new_id;
        }

        /// <summary>
        /// 删除ID对应的区域在数据中的记录
        /// </summary>
        /// <param name="zone_id"></param>
        public void DeleteZone(int zone_id)
        {
            // The zone's stored loop decides which counts drop, mirroring how AddZone raised them.
            // The dictionary indexer throws KeyNotFoundException for an unknown ID before anything
            // is changed.
            if (this.m_Zones[zone_id].FaultLoop == (int)eFaultLoops.ALL)
            {
                m_ZoneFaultCatCounts[eFaultCat.FAULT12] -= 1;
                m_ZoneFaultCatCounts[eFaultCat.FAULT1N] -= 1;
                m_ZoneFaultCatCounts[eFaultCat.FAULT3PH] -= 1;
            }
            else
            {
                // A single loop maps to one category through FaultLoopToCat, and only that count
                // is lowered.
                this.m_ZoneFaultCatCounts[_BASE.FaultLoopToCat[(eFaultLoops)this.m_Zones[zone_id].FaultLoop]] -= 1;
            }
            // Removing the ID from m_IdExisted frees it, so AssignID can hand it out again.
            this.m_Zones.Remove(zone_id);
            this.m_IdExisted.Remove(zone_id);
            this.m_ZoneIDsInOrderedList.Remove(zone_id);
        }

        /// <summary>
        /// 获取特定ID对应的区域
        /// </summary>
        /// <param name="zone_id"></param>
        /// <returns></returns>
        public Zone GetZone(int zone_id)
        {
            // An unknown ID yields null rather than an exception, unlike DeleteZone.
            if (this.m_Zones.ContainsKey(zone_id))
            {
                return this.m_Zones[zone_id];
            }
            else
            {
                return null;
            }
        }

        public void SetZone(int zone_id, Zone zone)
        {
            // Stores or replaces the entry directly. The counts, m_IdExisted and the ordered list
            // are left as they are, even if the new zone has a different FaultLoop or the ID is
            // new.
            m_Zones[zone_id] = zone;
        }

        /// <summary>
        /// 为新区域分配ID
        /// </summary>
        /// <returns></returns>
        private int AssignID()
        {
            // Scans upward from 0 to the first ID not in use. With {0, 1, 3} in use it returns 2,
            // and with an empty set it returns 0.
            int i;
            for (i = 0; m_IdExisted.Contains(i); i++) ;
            this.m_IdExisted.Add(i);
            return i;
        }
    }
}
