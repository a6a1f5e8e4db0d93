/*
 * Declares the COM-exposed contract for a parser of TRAX data supplied as JSON text. ParseJSONData
 * takes the whole document and reports success as a Boolean. The Show and FileHasMeasurements
 * methods report which optional sections are present. The remaining getters read values back by
 * integer indexes, returning text or counts, and the Remove methods return nothing.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace WelmeVio
{
    /// <summary>
    /// The interface is IUnknown-based with a fixed Guid, so COM clients call members by their
    /// position in the vtable. Reordering, inserting or removing a member, or changing a signature,
    /// therefore breaks already-built clients unless the Guid changes as well.
    /// </summary>
    [ComVisible(true)]
    [Guid("C4F97A25-1073-409A-BED5-9C5643ABE475")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ITRAXDataParser
    {
        // Main functions

        // Parse incoming JSON TRAX data
        Boolean ParseJSONData(string JSONData);

        // Optional sections
        Boolean ShowWindingSettingsSection();
        Boolean ShowCBSettingsSection();
        Boolean ShowPowerTransformerSection();
        Boolean ShowVoltageTransformerSection();
        Boolean ShowCurrentTransformerSection();
        Boolean FileHasMeasurements();

        /// <summary>
        /// testMode defaults to 0 when the caller omits it; what other values mean is left to the
        /// implementation.
        /// </summary>
        String CreateFormList(int testMode = 0);

        // Full measurement data
        String GetAssetData(int assetNum);
        String GetCondtitionData(int ConditionNdx);
        int GetNumWindings();
        String GetWindingData(int WindingNdx, int DataNdx);
        String GetPowerTransformerData(int DataNdx);
        String GetCBSettingsData(int DataNdx);

        int GetNumCurrentTransformers();
        int GetNumCurrentTranformerCores(int TransformerNdx);
        /// <summary>
        /// Three indexes select a transformer, one of its cores, and a data field; the two count
        /// methods above take the matching transformer index.
        /// </summary>
        String GetCurrentTransformerData(int CTNdx, int CoreNdx, int DataNdx);

        int GetNumVoltageTransformers();
        int GetNumVoltageTranformerSecondaries(int TransformerNdx);
        String GetVoltageTransformerData(int VTNdx, int SecNdx, int DataNdx);

        int GetNumMeasurements(int MeasurementNdx);
        int GetNumTests(int MeasurementNdx, int DeltaNdx);
        int GetNumDeltaChartLines(int DeltaNdx);
        String GetDeltaData(int DeltaNdx, int TestNdx, int DataNdx);
        String GetMagBalData(int MagBalNdx, int TestNdx, int DataNdx);
        String GetFRSLHeaderData(int FRSLNdx, int DataNdx);
        String GetWindingEditData(int RowNdx, int DataNdx);

        string GetFRSLData(int FRSLNdx, int TestNdx, int DataNdx);

        string GetLoadLossData(int SectionNdx, int TestNdx, int DataNdx);
        string GetCTWRMData(int SectionNdx, int TestNdx, int DataNdx);
        string GetWRMData(int SectionNdx, int TestNdx, int DataNdx);
        string GetTTRData(int SectionNdx, int TestNdx, int DataNdx);
        string GetShortCircuitHeaderData(int SectionNdx, int DataNdx);
        string GetShortCircuitData(int SectionNdx, int TestNdx, int DataNdx);
        int GetCTKneeNumPointsValues(int SectionNdx, int TestNdx, int DataNdx);
        /// <summary>
        /// PointValueNdx is a fourth index beyond section, test and data field, paired with
        /// GetCTKneeNumPointsValues, which takes the same three indexes.
        /// </summary>
        string GetCTKneeData(int SectionNdx, int TestNdx, int DataNdx, int PointValueNdx);
        string GetCTRatioUData(int SectionNdx, int TestNdx, int DataNdx);
        string GetCTRatioIData(int SectionNdx, int TestNdx, int DataNdx);
        string GetVTRatioUData(int SectionNdx, int TestNdx, int DataNdx);
        string GetExcitationData(int SectionNdx, int TestNdx, int DataNdx);
        string GetLineImpKFactorData(int SectionNdx, int TestNdx, int DataNdx);
        string GetLineImpData(int SectionNdx, int TestNdx, int DataNdx);
        /// <summary>
        /// RecordingNdx adds a level between section and test that the other section getters lack.
        /// </summary>
        string GetCircuitBreakerData(int SectionNdx, int RecordingNdx, int TestNdx, int DataNdx);
        string GetOLTCData(int SectionNdx, int TestNdx, int DataNdx);
        string GetContactResistanceData(int SectionNdx, int TestNdx, int DataNdx);
        int GetNumDemagCurveValues(int SectionNdx, int TestNdx, int DataNdx);
        /// <summary>
        /// CurveDataNdx is paired with GetNumDemagCurveValues, which takes the same section, test
        /// and data indexes.
        /// </summary>
        string GetDeMagData(int SectionNdx, int TestNdx, int DataNdx, int CurveDataNdx);
        string GetManualControlData(int SectionNdx, int TestNdx, int DataNdx);

        void RemoveNullMeasurementData();
        /// <summary>
        /// The four overloads differ only in element type, and the list is passed by ref, so an
        /// implementation may replace the caller's list rather than only editing it.
        /// </summary>
        void RemoveNullDataFromList(ref List<TestResult> resultList);
        void RemoveNullDataFromList(ref List<TestResult2> resultList);
        void RemoveNullDataFromList(ref List<TestResult3> resultList);
        void RemoveNullDataFromList(ref List<TestResult4> resultList);
        void RemoveNullTraxData();
     }

}
