/*
 * A plain record of strings, an index, paired H and X readings, measurement statuses, settling
 * results and break flags, with no behaviour beyond construction. Callers read and write the
 * public fields directly. The constructor only seeds the two settling records so their readings
 * start at the same -100000.0 as every other double here.
 */
using DorroNix;

namespace PelroTo;

public class clsTapData
{
    /// <summary>
    /// This is a value type, so reading it out of m_structSDH or m_structSDX gives a separate copy.
    /// Edits must go through the field itself, as the constructor does.
    /// </summary>
    public struct structSettlingData
    {
        public double m_dSettled1;

        public double m_dSettled2;

        public double m_dSettled3;

        public bool m_bPass1;

        public bool m_bPass2;

        public bool m_bPass3;

        public int m_iNumDecPlaces1;

        public int m_iNumDecPlaces2;

        public int m_iNumDecPlaces3;
    }

    public string m_strTapDesc = "";

    public string m_strDateTime = "";

    public string m_strRelativeTime = "";

    public int m_iTap;

    /// <summary>
    /// Each double reading starts at -100000.0 instead of 0, so a stored zero stays distinct from
    /// the starting value.
    /// </summary>
    public double m_dCurrentH = -100000.0;

    public double m_dCurrentH1 = -100000.0;

    public double m_dCurrentH2 = -100000.0;

    public double m_dCurrentX = -100000.0;

    public double m_dCurrentX1 = -100000.0;

    public double m_dCurrentX2 = -100000.0;

    public double m_dVH = -100000.0;

    public double m_dVH1 = -100000.0;

    public double m_dVH2 = -100000.0;

    public double m_dVX = -100000.0;

    public double m_dVX1 = -100000.0;

    public double m_dVX2 = -100000.0;

    public double m_dTRH = -100000.0;

    public double m_dTRH1 = -100000.0;

    public double m_dTRH2 = -100000.0;

    public double m_dTRX = -100000.0;

    public double m_dTRX1 = -100000.0;

    public double m_dTRX2 = -100000.0;

    public double m_dTemperature = -100000.0;

    /// <summary>
    /// These are not set here, so each status starts at the enum's zero value.
    /// </summary>
    public eMeasurementStatus m_eMeasStsH;

    public eMeasurementStatus m_eMeasStsH1;

    public eMeasurementStatus m_eMeasStsH2;

    public eMeasurementStatus m_eMeasStsX;

    public eMeasurementStatus m_eMeasStsX1;

    public eMeasurementStatus m_eMeasStsX2;

    public structSettlingData m_structSDH;

    public structSettlingData m_structSDX;

    /// <summary>
    /// All break flags start false by default.
    /// </summary>
    public bool m_bBrkb4MakH1;

    public bool m_bBrkb4MakH2;

    public bool m_bBrkb4MakH3;

    public bool m_bBrkb4MakX1;

    public bool m_bBrkb4MakX2;

    public bool m_bBrkb4MakX3;

    public bool m_bHardBrkb4MakH1;

    public bool m_bHardBrkb4MakH2;

    public bool m_bHardBrkb4MakH3;

    public bool m_bHardBrkb4MakX1;

    public bool m_bHardBrkb4MakX2;

    public bool m_bHardBrkb4MakX3;

    public clsTapData()
    {
        // default clears every member to false, 0 and 0.0. The explicit false and 0 assignments
        // below therefore leave those values unchanged.
        m_structSDH = default(structSettlingData);
        m_structSDX = default(structSettlingData);
        // For example, on a fresh object m_structSDX.m_dSettled2 reads -100000.0, not 0.
        m_structSDH.m_dSettled1 = -100000.0;
        m_structSDH.m_dSettled2 = -100000.0;
        m_structSDH.m_dSettled3 = -100000.0;
        m_structSDH.m_bPass1 = false;
        m_structSDH.m_bPass2 = false;
        m_structSDH.m_bPass3 = false;
        m_structSDH.m_iNumDecPlaces1 = 0;
        m_structSDH.m_iNumDecPlaces2 = 0;
        m_structSDH.m_iNumDecPlaces3 = 0;
        m_structSDX.m_dSettled1 = -100000.0;
        m_structSDX.m_dSettled2 = -100000.0;
        m_structSDX.m_dSettled3 = -100000.0;
        m_structSDX.m_bPass1 = false;
        m_structSDX.m_bPass2 = false;
        m_structSDX.m_bPass3 = false;
        m_structSDX.m_iNumDecPlaces1 = 0;
        m_structSDX.m_iNumDecPlaces2 = 0;
        m_structSDX.m_iNumDecPlaces3 = 0;
    }
}
