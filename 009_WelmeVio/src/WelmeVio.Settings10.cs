/*
 * Declares plain data classes that together describe one nested record rooted at TRAXRoot. That
 * record holds descriptive objects such as Transformer and a Measurements object with one list per
 * kind of test. Each list element groups its own settings, raw data, calculated values and
 * comments. None of the classes has behaviour, constructors or validation; they only hold what the
 * populating code assigns, and they share no state and need no order of calls. Every member is an
 * auto-property without an initializer, so references, lists and Nullable values start as null and
 * plain bool values start as false until set.
 */
using System;
using System.Collections.Generic;

namespace WelmeVio
{
    /// <summary>
    /// Options held by a Delta record. Values such as standard, testMode, testObjectType and
    /// testTypeMask are stored as float?, so comparing them with whole-number codes or applying a
    /// bit mask needs a cast first: a stored 5.0f must become int 5 before it can be used with
    /// &amp;. A missing value is null, not zero.
    /// </summary>
    public class Settings10
    {
        public ColumnsFilter columnsFilter { get; set; }
        public Nullable<float> resultsSortOrder { get; set; }
        public bool alternatingTaps { get; set; }
        public Nullable<float> standard { get; set; }
        public Nullable<float> voltage { get; set; }
        public Nullable<float> frequency { get; set; }
        public Nullable<float> testMode { get; set; }
        /// <summary>
        /// The is...Visible flags are plain bool, so a flag that was never assigned reads as false
        /// and cannot be told apart from an explicit false.
        /// </summary>
        public bool isCColumnVisible { get; set; }
        public bool isTestModeColumnVisible { get; set; }
        public bool isTdPfDfProcentColumnVisible { get; set; }
        public bool isLColumnVisible { get; set; }
        public bool isWattsPColumnVisible { get; set; }
        public bool isVDFColumnVisible { get; set; }
        public Nullable<float> testObjectType { get; set; }
        public Nullable<float> testTypeMask { get; set; }
        public Nullable<float> temperatureCorrectionType { get; set; }
        public Nullable<float> temperature { get; set; }
        public TipupGraphSettings tipupGraphSettings { get; set; }
        public Nullable<float> dfrTestVoltage { get; set; }
        public Nullable<float> numTipupSteps { get; set; }
        public FrequenciesGraphSettings frequenciesGraphSettings { get; set; }
    }

    public class Pulse
    {
        public Nullable<float> time { get; set; }
    }

    /// <summary>
    /// include is bool? rather than bool, so it has three states: true, false, and null when not
    /// given.
    /// </summary>
    public class PIR
    {
        public Nullable<bool> include { get; set; }
    }

    /// <summary>
    /// Settings for one Recording. pulse starts as null, not as an empty list, so code iterating it
    /// must check for null first.
    /// </summary>
    public class Settings11
    {
        public List<Pulse> pulse { get; set; }
        public Nullable<float> measureTime { get; set; }
        public string operation { get; set; }
        public string comment { get; set; }
        public PIR pir { get; set; }
    }

    /// <summary>
    /// Wraps one comment string. Comment11 through Comment15 have the same single member but are
    /// separate types, so one cannot be assigned to a property typed as another without copying.
    /// </summary>
    public class Comment9
    {
        public string comment { get; set; }
    }

    /// <summary>
    /// calibrateDate and time are typed object, so they accept any value and carry no numeric type.
    /// VersionInformation10 uses the same names as float?, and the two classes are not
    /// interchangeable. The ...Str strings are separate fields that nothing here keeps in step with
    /// the values.
    /// </summary>
    public class VersionInformation9
    {
        public object calibrateDate { get; set; }
        public string calibrateDateStr { get; set; }
        public object time { get; set; }
        public string timeStr { get; set; }
        public string swVersion { get; set; }
        public string serial { get; set; }
        public string fpga { get; set; }
    }

    /// <summary>
    /// One complex quantity split into real and imag parts. Each part is nullable on its own, so a
    /// consumer must handle a pair with one side null. Current, Admittance and Impedance repeat
    /// this shape as distinct types.
    /// </summary>
    public class Voltage
    {
        public Nullable<float> real { get; set; }
        public Nullable<float> imag { get; set; }
    }

    public class Current
    {
        public Nullable<float> real { get; set; }
        public Nullable<float> imag { get; set; }
    }

    public class Admittance
    {
        public Nullable<float> real { get; set; }
        public Nullable<float> imag { get; set; }
    }

    /// <summary>
    /// Tap reference inside Data8. index and winding are float?, while manual is a plain bool that
    /// reads false when unset.
    /// </summary>
    public class TapId7
    {
        public Nullable<float> index { get; set; }
        public bool manual { get; set; }
        public Nullable<float> winding { get; set; }
    }

    /// <summary>
    /// Same members as WindingConfigurationId10 but a separate type: Data8 uses this one and
    /// Result10 the other, so values move between them only by copying.
    /// </summary>
    public class WindingConfigurationId8
    {
        public string config { get; set; }
        public Nullable<float> coreLeg { get; set; }
        public Nullable<float> fromWinding { get; set; }
        public Nullable<float> source { get; set; }
        public bool impedanceNameplate { get; set; }
    }

    /// <summary>
    /// Raw inputs of one Datum3. voltage and admittance are complex pairs, and most numbers,
    /// including testNumber, are float?. itc is bool?, so its absence stays null instead of
    /// becoming false.
    /// </summary>
    public class Data8
    {
        public Nullable<float> testMode { get; set; }
        public Nullable<float> testNumber { get; set; }
        public string manualTapName { get; set; }
        public Nullable<float> testTypeSet { get; set; }
        public Nullable<bool> itc { get; set; }
        public string group { get; set; }
        public Nullable<float> frequency { get; set; }
        public Voltage voltage { get; set; }
        public Admittance admittance { get; set; }
        public Nullable<float> voltDepend { get; set; }
        public TapId7 tapId { get; set; }
        public WindingConfigurationId8 windingConfigurationId { get; set; }
    }

    /// <summary>
    /// Derived values stored beside a Datum3's data. No code in these classes computes or checks
    /// them, so they keep whatever was assigned even if data changes later. Each factor appears
    /// twice, as in powerFactor and powerFactorDataValue, as independent fields with no link
    /// between them. coefficient is typed object and accepts any value.
    /// </summary>
    public class Calculated
    {
        public Nullable<float> c { get; set; }
        public Nullable<float> l { get; set; }
        public Nullable<float> vdf { get; set; }
        public Nullable<float> current { get; set; }
        public Nullable<float> dissipationFactor { get; set; }
        public Impedance impedance { get; set; }
        public Nullable<float> powerFactor { get; set; }
        public Nullable<float> tanDeltaFactor { get; set; }
        public Nullable<float> voltage { get; set; }
        public Nullable<float> watts { get; set; }
        public string connection { get; set; }
        public string label { get; set; }
        public Nullable<float> scaledFreq { get; set; }
        public object coefficient { get; set; }
        public Nullable<float> tanDeltaDataValue { get; set; }
        public Nullable<float> powerFactorDataValue { get; set; }
        public Nullable<float> dissipationDataValue { get; set; }
    }

    /// <summary>
    /// Calculated2 through Calculated6 each end with a connection string; their numeric members
    /// differ per test kind and are all float?.
    /// </summary>
    public class Calculated2
    {
        public Nullable<float> i { get; set; }
        public Nullable<float> u { get; set; }
        public Nullable<float> z { get; set; }
        public Nullable<float> xs { get; set; }
        public Nullable<float> rs { get; set; }
        public Nullable<float> ls { get; set; }
        public Nullable<float> pf { get; set; }
        public string connection { get; set; }
    }

    public class Calculated3
    {
        public Nullable<float> i { get; set; }
        public Nullable<float> z { get; set; }
        public Nullable<float> xp { get; set; }
        public Nullable<float> lp { get; set; }
        public Nullable<float> pf { get; set; }
        public string connection { get; set; }
    }

    public class Calculated4
    {
        public Nullable<float> correctedR1 { get; set; }
        public Nullable<float> correctedR2 { get; set; }
        public Nullable<float> variation { get; set; }
        public Nullable<float> variation2 { get; set; }
        public string connection { get; set; }
    }

    public class Calculated5
    {
        public Nullable<float> error { get; set; }
        public Nullable<float> calculatedTTR { get; set; }
        public string connection { get; set; }
    }

    /// <summary>
    /// Holds only connection. Calculated9 and Calculated11 have the same single member as separate
    /// types; TestResult2 uses this class.
    /// </summary>
    public class Calculated6
    {
        public string connection { get; set; }
    }

    /// <summary>
    /// One entry of Delta.data, grouping version information, raw data and calculated values under
    /// a uuid string. label exists both here and in Calculated as two unrelated fields.
    /// </summary>
    public class Datum3
    {
        public VersionInformation9 versionInformation { get; set; }
        public Data8 data { get; set; }
        public string uuid { get; set; }
        public string comment { get; set; }
        public string label { get; set; }
        public Calculated calculated { get; set; }
    }

    /// <summary>
    /// One element of Measurements.delta. mods and modsMap are List&lt;object&gt;, so their
    /// elements have no declared type and the consumer must inspect or cast each one.
    /// </summary>
    public class Delta
    {
        public Settings10 settings { get; set; }
        public Comment9 comment { get; set; }
        public List<object> mods { get; set; }
        public List<object> modsMap { get; set; }
        public List<Datum3> data { get; set; }
        public DeltaTestSetup testSetup { get; set; }
    }
    /// <summary>
    /// Holds only the limit set. pflimits is null until assigned, so reading a limit needs null
    /// checks at both levels.
    /// </summary>
    public class DeltaTestSetup
    {
        public pfLimits pflimits { get; set; }
    }
    /// <summary>
    /// Three independent float? thresholds. Nothing here enforces any ordering between the red,
    /// orange and yellow values.
    /// </summary>
    public class pfLimits
    {
        public Nullable<float> redLimit { get; set; }
        public Nullable<float> orangeLimit { get; set; }
        public Nullable<float> yellowLimit { get; set; }
    }
    /// <summary>
    /// Shared by CtWrm and CtVtRatio. cTIndex, coreIndex and testObjectType are int? here, while
    /// Settings10 stores testObjectType as float?, so copying between them needs a conversion.
    /// autostop and alternatingTaps are plain bool and read false when unset.
    /// </summary>
    public class CommonTestSetup
    {
        public bool autostop { get; set; }
        public Nullable<float> resultsSortOrder { get; set; }
        public bool alternatingTaps { get; set; }
        public Nullable<float> standard { get; set; }
        public Nullable<float> targetStability { get; set; }
        public Nullable<float> stabilityTime { get; set; }
        public Nullable<int> cTIndex { get; set; }
        public Nullable<int> coreIndex { get; set; }
        public Nullable<int> testObjectType { get; set; }

    }

    public class VersionInformation10
    {
        public Nullable<float> calibrateDate { get; set; }
        public string calibrateDateStr { get; set; }
        public Nullable<float> time { get; set; }
        public string timeStr { get; set; }
        public string fpga { get; set; }
        public string swVersion { get; set; }
        public string serial { get; set; }
    }

    /// <summary>
    /// Also shared by CtWrm and CtVtRatio. manualR2 is a plain bool and reads false when unset,
    /// while the current and temperature values are float? and stay null.
    /// </summary>
    public class DefaultTestSetup
    {
        public Nullable<float> dcGenerator { get; set; }
        public Nullable<float> testCurrent { get; set; }
        public bool manualR2 { get; set; }
        public Nullable<float> insulationTemperature { get; set; }
        public Nullable<float> manualLowCurrent { get; set; }
        public Nullable<float> manualHighCurrent { get; set; }

    }

    /// <summary>
    /// Raw values of one TestResult, with voltage/voltage2 and delta/delta2 stored side by side.
    /// oltcContinuityOk is a plain bool, so an unset result reads as false.
    /// </summary>
    public class Data9
    {
        public Nullable<float> current { get; set; }
        public Nullable<float> voltage { get; set; }
        public Nullable<float> voltage2 { get; set; }
        public Nullable<float> delta { get; set; }
        public Nullable<float> delta2 { get; set; }
        public bool oltcContinuityOk { get; set; }
    }

    /// <summary>
    /// Raw values of one TestResult2. Several quantities come with a second reading (voltage2,
    /// current2) held as a separate field.
    /// </summary>
    public class Data10
    {
        public Nullable<float> phase { get; set; }
        public Nullable<float> voltage { get; set; }
        public Nullable<float> voltage2 { get; set; }
        public Nullable<float> current { get; set; }
        public Nullable<float> current2 { get; set; }
        public Nullable<float> freq { get; set; }
    }

    /// <summary>
    /// Complex voltage and current of one Result8; each is a real/imag pair whose halves may be
    /// null independently.
    /// </summary>
    public class Data11
    {
        public Voltage voltage { get; set; }
        public Current current { get; set; }
    }
    /// <summary>
    /// One recorded value with its unit string and an objectid string. valid is bool?, so a value
    /// can be present while its validity is unknown.
    /// </summary>
    public class Data12
    {
        public Nullable<float> nr { get; set; }
        public string objectid { get; set; }
        public string unit { get; set; }
        public Nullable<float> value { get; set; }
        public Nullable<bool> valid { get; set; }
    }

    /// <summary>
    /// Per-result setup carried by each TestResult2, separate from the CommonTestSetup and
    /// DefaultTestSetup of the enclosing CtVtRatio.
    /// </summary>
    public class TestSetup
    {
        public Nullable<float> manualHighVoltage { get; set; }
        public Nullable<float> manualLowVoltage { get; set; }
        public Nullable<float> primarySqrt3 { get; set; }
        public Nullable<float> secondarySqrt3 { get; set; }
        public Nullable<float> manualHighCurrent { get; set; }
        public Nullable<float> manualLowCurrent { get; set; }
    }


    public class Calculated11
    {
        public string connection { get; set; }
    }

    /// <summary>
    /// Element of CtWrm.testResults. Here comment is a plain string, unlike the wrapped comment on
    /// the enclosing CtWrm.
    /// </summary>
    public class TestResult
    {
        public VersionInformation10 versionInformation { get; set; }
        public Data9 data { get; set; }
        public string id { get; set; }
        public string comment { get; set; }
        public Calculated11 calculated { get; set; }
    }

    /// <summary>
    /// Element of CtVtRatio.testResults; unlike TestResult, it carries its own TestSetup.
    /// </summary>
    public class TestResult2
    {
        public VersionInformation10 versionInformation { get; set; }
        public Data10 data { get; set; }
        public TestSetup testSetup { get; set; }
        public Calculated6 calculated { get; set; }
        public string id { get; set; }
        public string comment { get; set; }
    }

    /// <summary>
    /// Same outer shape as CtVtRatio except for the element type of testResults.
    /// </summary>
    public class CtWrm
    {
        public Settings settings { get; set; }
        public CommonTestSetup commonTestSetup { get; set; }

        public DefaultTestSetup defaultTestSetup { get; set; }
        public Comment comment { get; set; }
        public List<TestResult> testResults { get; set; }
        public string id { get; set; }
    }

    /// <summary>
    /// Used by three Measurements lists: ctRatioU, ctRatioI and vtRatioU. The object does not
    /// record which list holds it, so that meaning exists only in where it is stored.
    /// </summary>
    public class CtVtRatio
    {
        public Settings settings { get; set; }
        public CommonTestSetup commonTestSetup { get; set; }
        public DefaultTestSetup defaultTestSetup { get; set; }
        public Comment comment { get; set; }
        public List<TestResult2> testResults { get; set; }
        public string id { get; set; }
    }

    /// <summary>
    /// Derived values for one Result8, stored as given with no check against the Data11 beside
    /// them.
    /// </summary>
    public class Calculated7
    {
        public Nullable<float> r { get; set; }
        public Nullable<float> x { get; set; }
        public Nullable<float> z { get; set; }
        public Nullable<float> phaseZ { get; set; }
    }

    public class Result8
    {
        public Data11 data { get; set; }
        public Calculated7 calculated { get; set; }
        public string connection { get; set; }
        public string comment { get; set; }
    }

    public class Result9
    {
        public Nullable<float> kFactor { get; set; }
        public Nullable<float> abs { get; set; }
        public Nullable<float> phase { get; set; }
    }

    /// <summary>
    /// Settings plus a list of Data12 values; CircuitBreaker keeps a list of these.
    /// </summary>
    public class Recording
    {
        public Settings11 settings { get; set; }
        public List<Data12> data { get; set; }
    }

    public class CalculatedKFactors
    {
        public Nullable<float> rerl { get; set; }
        public Nullable<float> xexl { get; set; }
        public List<Result9> results { get; set; }
    }

    /// <summary>
    /// Groups a setup, a list of Result8 entries and one CalculatedKFactors block whose results are
    /// Result9 entries.
    /// </summary>
    public class LineImp
    {
        public Setup5 setup { get; set; }
        public List<Result8> results { get; set; }
        public CalculatedKFactors calculatedKFactors { get; set; }
        public Comment6 comment { get; set; }
    }

    public class CircuitBreaker
    {
        public List<Recording> recording { get; set; }
        public Comment6 comment { get; set; }

    }
    /// <summary>
    /// Raw values for one Result10, including transitionTapId. Result10 also has its own tapId; the
    /// two are separate references and nothing ties them together.
    /// </summary>
    public class Data13
    {
        public Nullable<float> delta { get; set; }
        public Nullable<float> voltage { get; set; }
        public Nullable<float> voltage2 { get; set; }
        public Nullable<float> current { get; set; }
        public bool oltcContinuityOk { get; set; }
        public TapId transitionTapId { get; set; }
    }
    /// <summary>
    /// Eight float? values per Result10; none of them is computed from another here.
    /// </summary>
    public class Analysis
    {
        public Nullable<float> t1 { get; set; }
        public Nullable<float> t2 { get; set; }
        public Nullable<float> t3 { get; set; }
        public Nullable<float> t4 { get; set; }
        public Nullable<float> r1 { get; set; }
        public Nullable<float> r2 { get; set; }
        public Nullable<float> ripple { get; set; }
        public Nullable<float> slope { get; set; }
    }
    public class Calculated8
    {
        public Nullable<float> corrR { get; set; }
        public string connection { get; set; }
    }
    public class WindingConfigurationId10
    {
        public string config { get; set; }
        public Nullable<float> coreLeg { get; set; }
        public Nullable<float> fromWinding { get; set; }
        public Nullable<float> source { get; set; }
        public bool impedanceNameplate { get; set; }
    }
    public class Result10
    {
        public Data13 data { get; set; }
        public TapId tapId { get; set; }
        public Analysis analysis { get; set; }
        public Calculated8 calculated { get; set; }
        public WindingConfigurationId10 windingConfigurationId { get; set; }
    }
    public class Setup8
    {
        public Nullable<float> testCurrent { get; set; }
    }
    public class Comment12
    {
        public string comment { get; set; }
    }
    public class Comment13
    {
        public string comment { get; set; }
    }
    public class Comment14
    {
        public string comment { get; set; }
    }
    public class Comment15
    {
        public string comment { get; set; }
    }
    /// <summary>
    /// Holds the Result10 list, a setup with a single testCurrent, and a Comment12.
    /// </summary>
    public class OLTC
    {
        public List<Result10> results { get; set; }
        public Setup8 setup { get; set; }
        public Comment12 comment { get; set; }
    }
    /// <summary>
    /// One row of Generator.data: numeric readings, including four numbered channels and two custom
    /// values, plus free-text notes.
    /// </summary>
    public class Data14
    {
        public Nullable<float> genU { get; set; }
        public Nullable<float> genI { get; set; }
        public Nullable<float> custom1 { get; set; }
        public Nullable<float> custom2 { get; set; }
        public Nullable<float> ch1 { get; set; }
        public Nullable<float> ch2 { get; set; }
        public Nullable<float> ch3 { get; set; }
        public Nullable<float> ch4 { get; set; }
        public Nullable<float> frequency { get; set; }
        public string notes { get; set; }
    }
    public class Generator
    {
        public List<Data14> data { get; set; }
        public Comment14 comment { get; set; }
    }

    public class CTValues
    {
        public Nullable<float> iknee { get; set; }
        public Nullable<float> uknee { get; set; }
    }

    /// <summary>
    /// Pairs a Current with a Voltage, each a complex pair. Data15 keeps these points in one list
    /// and CTValues in another, and nothing links an entry of one list to an entry of the other.
    /// </summary>
    public class CTPoints
    {
        public Current current { get; set; }
        public Voltage voltage { get; set; }
    }
    public class Data15
    {
        public List<CTValues> values { get; set; }
        public List<CTPoints> points { get; set; }
    }
    public class Calculated9
    {
        public string connection { get; set; }
    }
    public class TestResult3
    {
        public Data15 data { get; set; }
        public Calculated9 calculated { get; set; }
        public string comment { get; set; }
    }
    public class KneeTestSetup
    {
        public Nullable<float> testFrequency { get; set; }
    }
    public class Comment11
    {
        public string comment { get; set; }
    }
    /// <summary>
    /// Element of Measurements.ctKnee, combining results, the knee setup and a Comment11.
    /// </summary>
    public class CTSaturation
    {
        public List<TestResult3> testResults { get; set; }
        public KneeTestSetup kneeTestSetup { get; set; }
        public Comment11 comment { get; set; }
    }

    /// <summary>
    /// One list per kind of test, each null until assigned. A kind with no results may appear as
    /// null rather than as an empty list, so code reading any list must allow for both.
    /// </summary>
    public class Measurements
    {
        public List<Ttr> ttr { get; set; }
        public List<Wrm> wrm { get; set; }
        public List<DeMag> deMag { get; set; }
        public List<ContactResistance> cr { get; set; }
        public List<Excitation> excitation { get; set; }
        public List<ShortCircuitImp> shortCircuitImp { get; set; }
        public List<Frsl> frsl { get; set; }
        public List<Magbal> magbal { get; set; }
        public List<LoadLoss> loadLoss { get; set; }
        public List<Delta> delta { get; set; }
        public List<CtWrm> ctwrm { get; set; }
        public List<CtVtRatio> ctRatioU { get; set; }
        public List<CtVtRatio> ctRatioI { get; set; }
        public List<CtVtRatio> vtRatioU { get; set; }
        public List<LineImp> lineImp { get; set; }
        public List<CircuitBreaker> cb { get; set; }
        public List<OLTC> oltc { get; set; }
        public List<Generator> generator { get; set; }
        public List<CTSaturation> ctKnee { get; set; }
    }
    /// <summary>
    /// Descriptive fields, mostly strings; year and frequency are strings too, so numeric use needs
    /// parsing. weight, oilVolume and oilTemp have separate unit strings, and no conversion between
    /// units happens here.
    /// </summary>
    public class Transformer
    {
        public List<Sec> sec { get; set; }
        public List<Winding> windings { get; set; }
        public string manufacturer { get; set; }
        public string serial { get; set; }
        public string year { get; set; }
        public string coreDesign { get; set; }
        public string tankType { get; set; }
        public string klass { get; set; }
        public string coolant { get; set; }
        public Nullable<float> phases { get; set; }
        public string frequency { get; set; }
        public Nullable<float> weight { get; set; }
        public Nullable<float> bil { get; set; }
        public Nullable<float> impedanceHVLV { get; set; }
        public Nullable<float> impedanceHVTV { get; set; }
        public Nullable<float> impedanceLVTV { get; set; }
        public Nullable<float> oilVolume { get; set; }
        public Nullable<float> oilTemp { get; set; }
        public string weightUnit { get; set; }
        public string oilVolumeUnit { get; set; }
        public string oilTempUnit { get; set; }
    }

    /// <summary>
    /// Another equipment description with windings and cores; frequency is again a string.
    /// </summary>
    public class Transformer2
    {
        public List<Winding> windings { get; set; }
        public List<Core> cores { get; set; }
        public string manufacturer { get; set; }
        public string serial { get; set; }
        public string year { get; set; }
        public string name { get; set; }
        public string frequency { get; set; }
        public string type { get; set; }
        public string standard { get; set; }
        public string notes { get; set; }
    }
    public class Transformer3
    {
        public List<Core> cores { get; set; }
        public List<Sec> sec { get; set; }
        public string manufacturer { get; set; }
        public string serial { get; set; }
        public string year { get; set; }
        public string name { get; set; }
    }
    /// <summary>
    /// Used by Calculated.impedance, with the same real/imag shape as Voltage.
    /// </summary>
    public class Impedance
    {
        public Nullable<float> real { get; set; }
        public Nullable<float> imag { get; set; }
    }
    /// <summary>
    /// Edit entry keyed by a TapId; TRAXRoot.TapEdits holds a list of these.
    /// </summary>
    public class TapEdit
    {
        public TapId tapId { get; set; }
        public Nullable<float> tapImpedance { get; set; }
        public Nullable<float> tapPower { get; set; }
        public Nullable<float> voltage { get; set; }
    }
    /// <summary>
    /// Identified by stringKey, a free string. Nothing here enforces unique keys within
    /// TRAXRoot.WindingEdits, so duplicates can be stored.
    /// </summary>
    public class WindingEdit
    {
        public string stringKey { get; set; }
        public Nullable<float> refL { get; set; }
        public Nullable<float> refR { get; set; }
    }

    /// <summary>
    /// Top of the object tree. version is float?, so a value like 1.1 is held as a binary float
    /// that is not exactly 1.1, and equality tests against literals need care. labels is
    /// List&lt;object&gt;, so its elements have no declared type.
    /// </summary>
    public class TRAXRoot
    {
        public Nullable<float> version { get; set; }
        public string logo { get; set; }
        public Comment comment { get; set; }
        public Transformer transformer { get; set; }
        public CurrentTransformer currentTransformer { get; set; }
        public VoltageTransformer voltageTransformer { get; set; }
        public Conditions conditions { get; set; }
        public Assets assets { get; set; }
        public CBSettings cb { get; set; }
        public List<object> labels { get; set; }
        public Measurements measurements { get; set; }
        public List<TapEdit> TapEdits { get; set; }
        public List<WindingEdit> WindingEdits { get; set; }
    }
}
