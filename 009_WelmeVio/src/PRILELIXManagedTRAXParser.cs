/*
 * Loads a JSON test-results document into a TRAXRoot object graph and hands it out one scalar
 * value at a time through a COM-visible class. ParseJSONData must run first: it fills the single
 * shared TraxData property and removes null rows from several result lists, and every other member
 * takes its data only from that property. CreateFormList and the Show*Section checks decide which
 * report forms a caller should build. The GetNum* methods give the loop bounds, and the Get*Data
 * methods return one field each, picked by section, row and a DataNdx code, as a string formatted
 * in the current culture. In most getters, missing objects, out-of-range indices and the
 * exceptions they cause come back as an empty string or zero instead of an error.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Reflection;

namespace WelmeVio
{
    /// <summary>
    /// The fixed GUID is the identity COM clients use for this class, and ComVisible(true) exposes
    /// its public methods to them. Changing the GUID gives the class a new identity in the eyes of
    /// any COM client that was registered against the old one.
    /// </summary>
    [GuidAttribute("51B26C0E-FD39-4162-B9EF-4EFE5B73BF46"), ComVisibleAttribute(true)]
    public class PRILELIXManagedTRAXParser : ITRAXDataParser
    {
        /// <summary>
        /// The only state of the parser: the deserialized document, replaced in full by each
        /// ParseJSONData call. It stays null until the first call. Getters wrapped in try blocks
        /// then return their empty defaults, but those without one, such as FileHasMeasurements,
        /// GetNumWindings and GetNumMeasurements, throw NullReferenceException to the caller.
        /// </summary>
        private TRAXRoot TraxData { get; set; } 

        /// <summary>
        /// Deserializes the whole document and replaces any earlier one, then prunes null rows. It
        /// returns true on every path that returns at all. Malformed JSON throws out of this
        /// method, because nothing here catches the exception.
        /// </summary>
        public bool ParseJSONData(string JSONData)
        {
            // Newtonsoft maps JSON properties onto TRAXRoot by name, and properties absent from
            // the JSON stay null. That is why nearly every getter below tests each level of its
            // access path for null before reading a value.
            TraxData = JsonConvert.DeserializeObject<TRAXRoot>(JSONData);
            // Pruning must run after deserialization and before any getter. Row counts from
            // GetNumTests and the row indexes accepted by the Get*Data methods refer to the pruned
            // ctKnee, ctRatioI, ctRatioU, ctwrm, ttr and excitation lists, so a caller's indexes
            // stay consistent only if the lists are not pruned later.
            RemoveNullTraxData();
            return true;
        }

        /// <summary>
        /// Reports whether a measurements object exists at all, even an empty one with every list
        /// null. There is no try block, so calling this before ParseJSONData throws instead of
        /// returning false.
        /// </summary>
        public bool FileHasMeasurements()
        {
            bool rv = (TraxData.measurements != null);
            return rv;
        }
        /// <summary>
        /// Presence of a list decides, not its length: an empty ttr array still shows the section.
        /// A null measurements object raises NullReferenceException, and the swallowed exception
        /// leaves the result false.
        /// </summary>
        public bool ShowPowerTransformerSection() 
        {
            try
            {
                // Any one of these eight transformer-type lists is enough. The delta list is
                // included, so a file with only tan-delta data still counts as a power-transformer
                // file.
                if (TraxData.measurements.ttr != null || TraxData.measurements.wrm != null || TraxData.measurements.excitation != null ||
                    TraxData.measurements.loadLoss != null || TraxData.measurements.shortCircuitImp != null || TraxData.measurements.magbal != null ||
                    TraxData.measurements.delta != null || TraxData.measurements.oltc != null)
                    return true;
            }
            catch { }
            return false; 
        }
        /// <summary>
        /// Complement of ShowCBSettingsSection: winding settings show unless a cb list is present.
        /// When measurements is missing, the exception is swallowed and the method still returns
        /// true, so a file without measurements shows winding settings and no CB settings.
        /// </summary>
        public bool ShowWindingSettingsSection()
        {
            try
            {
                if (TraxData.measurements.cb != null) return false; // No winding settings on a CB test
            }
            catch { }
            return true; 
        }


        /// <summary>
        /// True only when the cb list exists. A missing measurements object lands in the catch and
        /// gives false, the opposite outcome to ShowWindingSettingsSection.
        /// </summary>
        public bool ShowCBSettingsSection() 
        {
            try
            {
                if (TraxData.measurements.cb != null) return true;
            }
            catch { }
            return false; 
        }
        /// <summary>
        /// Only the vtRatioU list decides here. Whether voltage-transformer nameplate data exists
        /// is checked separately by CreateFormList before it emits the VT forms.
        /// </summary>
        public bool ShowVoltageTransformerSection() 
        {
            try
            {
                if (TraxData.measurements.vtRatioU != null) return true;
            }
            catch { }
            return false; 
        }
        public bool ShowCurrentTransformerSection() // Note: CT temp rise section is considered CT Section
        {
            try
            {
                // Any of the four CT measurement lists makes the section visible. As with the
                // other checks, a missing measurements object yields false rather than an
                // exception.
                if (TraxData.measurements.ctwrm != null || TraxData.measurements.ctRatioU != null || TraxData.measurements.ctKnee != null || TraxData.measurements.ctRatioI != null)
                    return true;
            }
            catch { }
            return false; 
        }



        /// <summary>
        /// Builds a comma-separated list of form identifiers in a fixed order. Each name is a
        /// prefix with a 1-based instance number, a double underscore, and a template name. Mode 1
        /// yields the power-factor pages only; any other mode yields every section backed by data.
        /// The string always starts with the test-conditions form and always ends with
        /// "__Comments".
        /// </summary>
        public string CreateFormList(int testMode)
        {
            // The conditions form is always first, even when the document has no measurements or
            // parsing left the tree mostly empty.
            string rv = "Conditions__Trax_Test_Conditions,";

            try
            {
                // nextForm holds one name at a time. Every name is followed by a comma, so the
                // closing "__Comments" entry needs no separator of its own.
                string nextForm;

                // For example, mode 1 with two delta entries gives
                // "Conditions__Trax_Test_Conditions,PT__Trax_PFHeader,PFControl1__Trax_PFControl,PFControl1__Chart1__Trax_Empty_Chart,PFControl2__Trax_PFControl,PFControl2__Chart1__Trax_Empty_Chart,__Comments".
                if (testMode == 1) // Power factor forms only
                {
                    if (ShowPowerTransformerSection())
                    {
                        // In mode 1 the header appears whenever any transformer-type list exists,
                        // even when no delta list follows it.
                        rv += "PT__Trax_PFHeader,";
                    }

                    if (TraxData.measurements.delta != null)
                    {
                        // Each delta entry adds one control form plus its chart forms, and the
                        // instance number is the 1-based position of the entry in the delta list.
                        for (int i = 0; i < TraxData.measurements.delta.Count; i++)
                        {
                            nextForm = "PFControl" + (i + 1).ToString() + "__Trax_PFControl";
                            rv = rv + nextForm + ",";
                            // The one-element list fixes the chart count at exactly one per delta
                            // entry, so the inner loop runs once and always emits Chart1.
                            List<int> rows = new List<int>() { 1 };
                            int numRows = rows.Count;
                            for (int j = 0; j < numRows; j++)
                            {
                                nextForm = "PFControl" + (i + 1).ToString() + "__Chart" + (j + 1).ToString() + "__Trax_Empty_Chart";
                                rv = rv + nextForm + ",";
                            }
                        }

                    }
                }
                else // Show all test data
                {
                    // Unlike mode 1, the full report uses the power-transformer information form
                    // here instead of the power-factor header.
                    if (ShowPowerTransformerSection())
                    {
                        rv += "PT__Trax_PowerTransformer_Information,";
                    }

                    // Shown for every file without a cb list, including files with no measurements
                    // object, because of how ShowWindingSettingsSection handles that case.
                    if (ShowWindingSettingsSection())
                    {
                        rv += "Winding__Trax_Winding_Settings,";
                    }

                    if (ShowCBSettingsSection())
                    {
                        // Given the same document, this and the winding-settings form never both
                        // appear: a cb list selects this one, and its absence selects the other.
                        rv += "CB__Trax_CB_Settings,";
                    }

                    // The document-level comment form appears only when comment text is present,
                    // not merely a comment object.
                    if (TraxData.comment != null && TraxData.comment.comment != null)
                    {
                        rv += "Header__Trax_CommentHolder, ";
                    }

                    // CT forms need both a CT measurement list and CT nameplate data. Then come
                    // one information form, a header per transformer, a form per core, and a
                    // closing whitespace form. For two CTs with 3 and 1 cores the names are
                    // CT__Trax_CTInformation, CT1__Trax_CTHeader, CT1_Core1..CT1_Core3 (each with
                    // __Trax_CTCore), CT2__Trax_CTHeader, CT2_Core1__Trax_CTCore,
                    // Trax_Subform_Whitespace.
                    if (ShowCurrentTransformerSection() && TraxData.currentTransformer != null && TraxData.currentTransformer.transformers != null)
                    {
                        nextForm = "CT__Trax_CTInformation";
                        rv = rv + nextForm + ",";
                        for (int i = 0; i < TraxData.currentTransformer.transformers.Count; i++)
                        {
                            nextForm = "CT" + (i + 1).ToString() + "__Trax_CTHeader";
                            rv = rv + nextForm + ",";
                            // A transformer whose cores list is null throws here. The outer catch
                            // then ends all further form building and keeps only the names already
                            // added, followed by "__Comments".
                            for (int j = 0; j < TraxData.currentTransformer.transformers[i].cores.Count; j++)
                            {
                                nextForm = "CT" + (i + 1).ToString() + "_Core" + (j + 1).ToString() + "__Trax_CTCore";
                                rv = rv + nextForm + ",";
                            }
                        }
                        // The whitespace form closes the CT group and is emitted once per group,
                        // not once per transformer.
                        nextForm = "Trax_Subform_Whitespace";
                        rv = rv + nextForm + ",";
                    }

                    // Same pattern as the CT group, with one secondary form per entry in each
                    // transformer's sec list. The group requires the vtRatioU list and the
                    // voltageTransformer nameplate list together.
                    if (ShowVoltageTransformerSection() && TraxData.voltageTransformer != null && TraxData.voltageTransformer.transformers != null)
                    {
                        nextForm = "VT__Trax_VTInformation";
                        rv = rv + nextForm + ",";
                        for (int i = 0; i < TraxData.voltageTransformer.transformers.Count; i++)
                        {
                            nextForm = "VT" + (i + 1).ToString() + "__Trax_VTHeader";
                            rv = rv + nextForm + ",";
                            // A transformer whose sec list is null throws here and ends form
                            // building in the same way as a null CT cores list.
                            for (int j = 0; j < TraxData.voltageTransformer.transformers[i].sec.Count; j++)
                            {
                                nextForm = "VT" + (i + 1).ToString() + "_Sec" + (j + 1).ToString() + "__Trax_VTSecondary";
                                rv = rv + nextForm + ",";
                            }
                        }
                        nextForm = "Trax_Subform_Whitespace";
                        rv = rv + nextForm + ",";
                    }

                    // From here on each measurement list adds its forms in this fixed order,
                    // whatever its position in the JSON. If measurements is missing, this first
                    // access throws and the list ends with the forms added above.
                    if (TraxData.measurements.delta != null)
                    {
                        for (int i = 0; i < TraxData.measurements.delta.Count; i++)
                        {
                            nextForm = "TanDelta" + (i + 1).ToString() + "__Trax_Test_TanDelta";
                            rv = rv + nextForm + ",";
                            // Again a single chart per tan-delta entry, named
                            // TanDelta{n}__Chart1__Trax_Empty_Chart.
                            List<int> rows = new List<int>() { 1 };
                            int numRows = rows.Count;
                            for (int j = 0; j < numRows; j++)
                            {
                                nextForm = "TanDelta" + (i + 1).ToString() + "__Chart" + (j + 1).ToString() + "__Trax_Empty_Chart";
                                rv = rv + nextForm + ",";
                            }
                        }
                    }

                    // One form per magnetic-balance entry, with no chart forms.
                    if (TraxData.measurements.magbal != null)
                    {
                        for (int i = 0; i < TraxData.measurements.magbal.Count; i++)
                        {
                            nextForm = "MagBal" + (i + 1).ToString() + "__Trax_Test_MagBal";
                            rv = rv + nextForm + ",";
                        }
                    }

                    // FRSL entries choose between a manual and an automatic container template,
                    // based on their first result.
                    if (TraxData.measurements.frsl != null)
                    {
                        for (int i = 0; i < TraxData.measurements.frsl.Count; i++)
                        {
                            // An entry gets a form only when its first result carries a tapId.
                            // Entries that fail the test are skipped, but the numbering still uses
                            // i, so the suffixes can have gaps: entries 1 and 3 give FRSL1 and
                            // FRSL3.
                            if (TraxData.measurements.frsl[i].results != null && TraxData.measurements.frsl[i].results.Count > 0 && TraxData.measurements.frsl[i].results[0] != null && TraxData.measurements.frsl[i].results[0].tapId != null)
                            {
                                // The manual flag of the first result alone picks the template for
                                // the whole entry.
                                if (TraxData.measurements.frsl[i].results[0].tapId.manual)
                                {
                                    nextForm = "FRSL" + (i + 1).ToString() + "__Trax_Test_FRSL_Manual_Container";
                                    rv = rv + nextForm + ",";
                                }
                                else
                                {
                                    nextForm = "FRSL" + (i + 1).ToString() + "__Trax_Test_FRSL_Container";
                                    rv = rv + nextForm + ",";
                                }
                            }
                        }
                    }

                    // The lists that follow, up to line impedance, each add one form per entry,
                    // named by a prefix and the 1-based position; their order here is their order
                    // in the returned string.
                    if (TraxData.measurements.loadLoss != null)
                    {
                        for (int i = 0; i < TraxData.measurements.loadLoss.Count; i++)
                        {
                            nextForm = "LoadLoss" + (i + 1).ToString() + "__Trax_Test_LoadLoss";
                            rv = rv + nextForm + ",";
                        }
                    }

                    if (TraxData.measurements.ctKnee != null)
                    {
                        for (int i = 0; i < TraxData.measurements.ctKnee.Count; i++)
                        {
                            nextForm = "CTKnee" + (i + 1).ToString() + "__Trax_Test_CTKnee";
                            rv = rv + nextForm + ",";
                        }
                    }

                    if (TraxData.measurements.ctwrm != null)
                    {
                        for (int i = 0; i < TraxData.measurements.ctwrm.Count; i++)
                        {
                            nextForm = "CTWRM" + (i + 1).ToString() + "__Trax_Test_CTWrm";
                            rv = rv + nextForm + ",";
                        }
                    }

                    if (TraxData.measurements.wrm != null)
                    {
                        for (int i = 0; i < TraxData.measurements.wrm.Count; i++)
                        {
                            nextForm = "WRM" + (i + 1).ToString() + "__Trax_Test_WRM";
                            rv = rv + nextForm + ",";
                        }
                    }

                    if (TraxData.measurements.ttr != null)
                    {
                        for (int i = 0; i < TraxData.measurements.ttr.Count; i++)
                        {
                            nextForm = "TTR" + (i + 1).ToString() + "__Trax_Test_TTR";
                            rv = rv + nextForm + ",";
                        }
                    }

                    // Short-circuit entries follow the FRSL rule: the first result's tapId decides
                    // whether a form appears and which container template it uses.
                    if (TraxData.measurements.shortCircuitImp != null)
                    {
                        for (int i = 0; i < TraxData.measurements.shortCircuitImp.Count; i++)
                        {
                            // As with FRSL, entries whose first result lacks a tapId are skipped
                            // while the index keeps counting.
                            if (TraxData.measurements.shortCircuitImp[i].results != null && TraxData.measurements.shortCircuitImp[i].results.Count > 0 && TraxData.measurements.shortCircuitImp[i].results[0] != null && TraxData.measurements.shortCircuitImp[i].results[0].tapId != null)
                            {
                                if (TraxData.measurements.shortCircuitImp[i].results[0].tapId.manual)
                                {
                                    nextForm = "ShortCircuit" + (i + 1).ToString() + "__Trax_Test_ShortCircuit_Manual_Container";
                                    rv = rv + nextForm + ",";
                                }
                                else
                                {
                                    nextForm = "ShortCircuit" + (i + 1).ToString() + "__Trax_Test_ShortCircuit_Container";
                                    rv = rv + nextForm + ",";
                                }
                            }
                        }
                    }

                    // Voltage-based and current-based CT ratio entries share the Trax_Test_CTRatio
                    // template and are told apart only by the CTRatioU or CTRatioI prefix.
                    if (TraxData.measurements.ctRatioU != null)
                    {
                        for (int i = 0; i < TraxData.measurements.ctRatioU.Count; i++)
                        {
                            nextForm = "CTRatioU" + (i + 1).ToString() + "__Trax_Test_CTRatio";
                            rv = rv + nextForm + ",";
                        }
                    }

                    if (TraxData.measurements.ctRatioI != null)
                    {
                        for (int i = 0; i < TraxData.measurements.ctRatioI.Count; i++)
                        {
                            nextForm = "CTRatioI" + (i + 1).ToString() + "__Trax_Test_CTRatio";
                            rv = rv + nextForm + ",";
                        }
                    }

                    // VT ratio forms depend only on this list, so they appear even when the VT
                    // nameplate group above was left out.
                    if (TraxData.measurements.vtRatioU != null)
                    {
                        for (int i = 0; i < TraxData.measurements.vtRatioU.Count; i++)
                        {
                            nextForm = "VTRatioU" + (i + 1).ToString() + "__Trax_Test_VTRatio";
                            rv = rv + nextForm + ",";
                        }
                    }

                    if (TraxData.measurements.excitation != null)
                    {
                        for (int i = 0; i < TraxData.measurements.excitation.Count; i++)
                        {
                            nextForm = "Excitation" + (i + 1).ToString() + "__Trax_Test_Excitation";
                            rv = rv + nextForm + ",";
                        }
                    }

                    // Line impedance, CB, OLTC and contact-resistance lists are not part of any
                    // Show*Section test; their forms appear whenever the list is present.
                    if (TraxData.measurements.lineImp != null)
                    {
                        for (int i = 0; i < TraxData.measurements.lineImp.Count; i++)
                        {
                            nextForm = "LineImp" + (i + 1).ToString() + "__Trax_Test_LineImp_Container";
                            rv = rv + nextForm + ",";
                        }
                    }

                    if (TraxData.measurements.cb != null)
                    {
                        for (int i = 0; i < TraxData.measurements.cb.Count; i++)
                        {
                            // Each CB entry adds a header container, followed by one container per
                            // recording.
                            nextForm = "CircuitBreaker" + (i + 1).ToString() + "__Trax_Test_Header_Container";
                            rv = rv + nextForm + ",";
                            // The null test sits in the loop condition, so a CB entry without
                            // recordings emits only its header. Recording forms are named
                            // CircuitBreaker{i}_{j}, with both numbers 1-based.
                            for (int j = 0; TraxData.measurements.cb[i].recording != null && j < TraxData.measurements.cb[i].recording.Count; j++)
                            {
                                nextForm = "CircuitBreaker" + (i + 1).ToString() + "_" + (j + 1).ToString() + "__Trax_Test_CircuitBreaker_Container";
                                rv = rv + nextForm + ",";
                            }
                        }
                    }

                    if (TraxData.measurements.oltc != null)
                    {
                        for (int i = 0; i < TraxData.measurements.oltc.Count; i++)
                        {
                            nextForm = "OLTC" + (i + 1).ToString() + "__Trax_Test_OLTC_Container";
                            rv = rv + nextForm + ",";
                        }
                    }

                    if (TraxData.measurements.cr != null)
                    {
                        for (int i = 0; i < TraxData.measurements.cr.Count; i++)
                        {
                            nextForm = "CR" + (i + 1).ToString() + "__Trax_Test_ContactResistance";
                            rv = rv + nextForm + ",";
                        }
                    }

                    // Each DeMag entry adds a test form followed by its chart forms.
                    if (TraxData.measurements.deMag != null)
                    {
                        for (int i = 0; i < TraxData.measurements.deMag.Count; i++)
                        {
                            nextForm = "DeMag" + (i + 1).ToString() + "__Trax_Test_DeMag";
                            rv = rv + nextForm + ",";
                            int numRows = 0;
                            // The chart count per DeMag entry equals its testResults count, and is
                            // zero when the entry or the list is null, unlike the fixed single
                            // chart per delta entry.
                            if (TraxData.measurements.deMag[i] != null && TraxData.measurements.deMag[i].testResults != null)
                            {
                                numRows = TraxData.measurements.deMag[i].testResults.Count;
                                for (int j = 0; j < numRows; j++)
                                {
                                    nextForm = "DeMag" + (i + 1).ToString() + "__Chart" + (j + 1).ToString() + "__Trax_Empty_Chart";
                                    rv = rv + nextForm + ",";
                                }
                            }
                        }

                    }

                    // Generator entries are listed under the Manual prefix with the manual-control
                    // template.
                    if (TraxData.measurements.generator != null)
                    {
                        for (int i = 0; i < TraxData.measurements.generator.Count; i++)
                        {
                            nextForm = "Manual" + (i + 1).ToString() + "__Trax_Test_ManualControl";
                            rv = rv + nextForm + ",";
                        }
                    }
                }


               
            }
            catch { } // Any number of things could go wrong with TRAX files

            // Appended even after an exception, so the caller always receives a list ending in the
            // comments form, possibly cut short before it.
            rv += "__Comments";
            return rv;
        }


        /// <summary>
        /// Returns one of four free-text asset strings, or the document comment for -1. Any other
        /// number, including 0, returns an empty string.
        /// </summary>
        public string GetAssetData(int assetNum)
        {
            // assetNum == -1 is reserved for the comments tab
            string rv = "";
            try
            {
                // Only one of the two objects needs to exist. Asking for a field of the other,
                // missing one throws, and the catch returns the empty default.
                if (TraxData.assets != null || TraxData.comment != null)
                {
                    switch (assetNum)
                    {
                        case -1: // -1 is reserved for the comments tab
                            if (TraxData.comment.comment != null)
                                rv = TraxData.comment.comment;
                            break;
                        case 1:
                            // A null asset string is returned as null, not turned into an empty
                            // string, because these cases assign it without a null test.
                            rv = TraxData.assets.asset1;
                            break;
                        case 2:
                            rv = TraxData.assets.asset2;
                            break;
                        case 3:
                            rv = TraxData.assets.asset3;
                            break;
                        case 4:
                            rv = TraxData.assets.asset4;
                            break;
                    }
                }
            }
            catch { }
            // Empty when the index is unknown, when the needed object is missing, or when an
            // exception was swallowed.
            return rv;
        }

        
        /// <summary>
        /// Maps a fixed index to one test-conditions field. String fields are passed through as
        /// stored, so a null field comes back as null, while an unknown index or a missing
        /// conditions object gives an empty string.
        /// </summary>
        public string GetCondtitionData(int ConditionNdx)
        {
            string rv = "";
            try
            {
                // A missing conditions object returns empty for every index without throwing.
                if (TraxData.conditions != null)
                {
                    switch (ConditionNdx)
                    {
                        case 0: // Date
                            rv = TraxData.conditions.date;
                            break;
                        case 1: // Ambient Unit
                            rv = TraxData.conditions.ambientUnit;
                            break;
                        case 2: // Ambient Temp
                            rv = TraxData.conditions.ambientTemp;
                            break;
                        case 3: // Reason
                            rv = TraxData.conditions.reason;
                            break;
                        case 4: // Weather
                            rv = TraxData.conditions.weather;
                            break;
                        case 5: // Testers
                            rv = TraxData.conditions.tester;
                            break;
                        case 6: // Humidity
                            // Humidity is the only numeric field here; ToString formats it in the
                            // current culture.
                            if (TraxData.conditions.humidity != null)
                                rv = TraxData.conditions.humidity.ToString();
                            break;
                    }
                }
            }
            catch { }
            return rv;
        }

        /// <summary>
        /// Winding count used as the loop bound for GetWindingData. There is no try block: a
        /// transformer with a null windings list, or a call before ParseJSONData, throws to the
        /// caller. Files without a transformer object, such as CB tests, give 0.
        /// </summary>
        public int GetNumWindings()
        {
            // Pretests and cb don't have tranformer data
            int rv = 0;
            if (TraxData.transformer != null)
            {
                rv = TraxData.transformer.windings.Count;
            }
            return rv;
        }

        /// <summary>
        /// Returns one attribute of the winding at WindingNdx, with numeric values formatted by
        /// ToString in the current culture. A WindingNdx at or past the count gives empty. A
        /// negative one, or a missing transformer, throws inside, and the catch also gives empty.
        /// </summary>
        public string GetWindingData(int WindingNdx, int DataNdx)
        {
            string rv = "";
            try
            {
                // Only the upper bound is tested here; a negative index passes and makes the list
                // indexer throw.
                if (TraxData.transformer.windings.Count > WindingNdx)
                {
                    switch (DataNdx)
                    {
                        case 0: // Winding Type:
                                // TRAX DLL Preserver casing.  Reference TRAX_Database.Enums.cs for reference
                            if (TraxData.transformer.windings[WindingNdx].type != null)
                            {
                                // Type codes 1 to 4 become the labels used in the report, and any
                                // other code gives an empty string. Code 4 is also the value
                                // GetShortCircuitHeaderData tests for to choose its single-winding
                                // rule.
                                switch (TraxData.transformer.windings[WindingNdx].type)
                                {
                                    case 1:
                                        rv = "DELTA";
                                        break;
                                    case 2:
                                        rv = "Y";
                                        break;
                                    case 3:
                                        rv = "ZETA";
                                        break;
                                    case 4:
                                        rv = "SINGLE PHASE";
                                        break;
                                    default:
                                        rv = "";
                                        break;
                                }
                            }
                            break;
                        case 1: // Number of Taps
                            if (TraxData.transformer.windings[WindingNdx].taps != null)
                                rv = TraxData.transformer.windings[WindingNdx].taps.ToString();
                            else
                                rv = "1";  // Unsure how to differentiate between actual single tap or unset data
                            break;
                        case 2: // Connection Type
                                // TRAX DLL capitalization.  Reference TRAX_Database.Enums.cs for reference
                            if (TraxData.transformer.windings[WindingNdx].changer != null)
                            {
                                // Changer codes 1 and 2 map to their labels; any other code leaves
                                // the value empty.
                                switch ((int)TraxData.transformer.windings[WindingNdx].changer)
                                {
                                    case 1:
                                        rv = "OLTC";
                                        break;
                                    case 2:
                                        rv = "DETC";
                                        break;
                                    default:
                                        rv = "";
                                        break;
                                }
                            }
                            break;
                        case 3: // Nominal Tap Voltage
                            // The numeric fields in cases 3 to 7, 9 and 10 are formatted with
                            // ToString, so their decimal separator follows the current culture.
                            if (TraxData.transformer.windings[WindingNdx].tapNominalU != null)
                                rv = TraxData.transformer.windings[WindingNdx].tapNominalU.ToString();
                            break;
                        case 4: // Rated MVA
                            if (TraxData.transformer.windings[WindingNdx].vaRating != null)
                                rv = TraxData.transformer.windings[WindingNdx].vaRating.ToString();
                            break;
                        case 5: // Rated Current
                            if (TraxData.transformer.windings[WindingNdx].ratedI != null)
                                rv = TraxData.transformer.windings[WindingNdx].ratedI.ToString();
                            break;
                        case 6: // Nominal Tap Index
                            // Case 6 reads the nominal tap and case 7 the active tap; both are
                            // returned as numbers in text form, not mapped to labels.
                            if (TraxData.transformer.windings[WindingNdx].nominalTap != null)
                                rv = TraxData.transformer.windings[WindingNdx].nominalTap.ToString();
                            break;
                        case 7: // Active Tap Index
                            if (TraxData.transformer.windings[WindingNdx].tap != null)
                                rv = TraxData.transformer.windings[WindingNdx].tap.ToString();
                            break;
                        case 8: // Coil Material
                            if (TraxData.transformer.windings[WindingNdx].material != null)
                                rv = TraxData.transformer.windings[WindingNdx].material;
                            else
                                rv = "Cu"; // Defaults to Cu if no data is set
                            break;
                        case 9: // First Tap Voltage
                            // The first and last tap voltages are the endpoints that the FRSL,
                            // TTR, short-circuit and OLTC getters interpolate between to find a
                            // tap's voltage.
                            if (TraxData.transformer.windings[WindingNdx].tapFirstU != null)
                                rv = TraxData.transformer.windings[WindingNdx].tapFirstU.ToString();
                            break;
                        case 10: // Last Tap Voltage
                            if (TraxData.transformer.windings[WindingNdx].tapLastU != null)
                                rv = TraxData.transformer.windings[WindingNdx].tapLastU.ToString();
                            break;
                    }
                }
            }
            catch { }
            return rv;
        }


        /// <summary>
        /// Returns nameplate fields of the power transformer for indices 0 to 19. String fields are
        /// passed through and numeric ones formatted with ToString. Indices 17 to 19 supply a unit
        /// when the file leaves it out, and index 16 is read from measurement results instead of
        /// the nameplate.
        /// </summary>
        public string GetPowerTransformerData(int DataNdx)
        {
            string rv = "";
            try
            {
                // Every index, including 16, which reads measurements instead, needs a transformer
                // object first; without one the result is empty.
                if (TraxData.transformer != null)
                {
                    switch (DataNdx)
                    {
                        case 0: // Core Design
                            // The null tests on string fields only keep rv at its empty default
                            // instead of returning null.
                            if (TraxData.transformer.coreDesign != null)
                                rv = TraxData.transformer.coreDesign;
                            break;
                        case 1: // Tank Type
                            if (TraxData.transformer.tankType != null)
                                rv = TraxData.transformer.tankType;
                            break;
                        case 2: // Classification
                            if (TraxData.transformer.klass != null)
                                rv = TraxData.transformer.klass;
                            break;
                        case 3: // Phase Count
                            if (TraxData.transformer.phases != null)
                                rv = TraxData.transformer.phases.ToString();
                            break;
                        case 4: // Frequency
                            if (TraxData.transformer.frequency != null)
                                rv = TraxData.transformer.frequency;
                            break;
                        case 5: // Weight
                            if (TraxData.transformer.weight != null)
                                rv = TraxData.transformer.weight.ToString();
                            break;
                        case 6: // Bil
                            if (TraxData.transformer.bil != null)
                                rv = TraxData.transformer.bil.ToString();
                            break;
                        case 7: // Impedance HV-LV
                            if (TraxData.transformer.impedanceHVLV != null)
                                rv = TraxData.transformer.impedanceHVLV.ToString();
                            break;
                        case 8: // Impedance HV-TV
                            if (TraxData.transformer.impedanceHVTV != null)
                                rv = TraxData.transformer.impedanceHVTV.ToString();
                            break;
                        case 9: // Impedance LV-TV
                            if (TraxData.transformer.impedanceLVTV != null)
                                rv = TraxData.transformer.impedanceLVTV.ToString();
                            break;
                        case 10: // Oil Volume
                            if (TraxData.transformer.oilVolume != null)
                                rv = TraxData.transformer.oilVolume.ToString();
                            break;
                        case 11: // Oil Temp
                            if (TraxData.transformer.oilTemp != null)
                                rv = TraxData.transformer.oilTemp.ToString();
                            break;
                        case 12: // Coolant
                            if (TraxData.transformer.coolant != null)
                                rv = TraxData.transformer.coolant;
                            break;
                        case 13: // Manufacturer
                            if (TraxData.transformer.manufacturer != null)
                                rv = TraxData.transformer.manufacturer;
                            break;
                        case 14: // Serial
                            if (TraxData.transformer.serial != null)
                                rv = TraxData.transformer.serial;
                            break;
                        case 15: // Year
                            if (TraxData.transformer.year != null)
                                rv = TraxData.transformer.year;
                            break;
                        case 16: // Winding Configuration
                            // Only the first non-null list is consulted, in the order ttr, wrm,
                            // excitation, loadLoss, shortCircuitImp, magbal, oltc, and within it
                            // only the first result. If that result lacks a configuration string,
                            // later lists are not tried and the result stays empty. A null results
                            // list throws and also gives empty.
                            if (TraxData.measurements.ttr != null)
                            {
                                if (TraxData.measurements.ttr.Count > 0 && TraxData.measurements.ttr[0].results.Count > 0 && TraxData.measurements.ttr[0].results[0].windingConfigurationId != null && TraxData.measurements.ttr[0].results[0].windingConfigurationId.config != null)
                                    rv = TraxData.measurements.ttr[0].results[0].windingConfigurationId.config;
                            }
                            else if (TraxData.measurements.wrm != null)
                            {
                                if (TraxData.measurements.wrm.Count > 0 && TraxData.measurements.wrm[0].results.Count > 0 && TraxData.measurements.wrm[0].results[0].windingConfigurationId != null && TraxData.measurements.wrm[0].results[0].windingConfigurationId.config != null)
                                    rv = TraxData.measurements.wrm[0].results[0].windingConfigurationId.config;
                            }
                            else if (TraxData.measurements.excitation != null)
                            {
                                if (TraxData.measurements.excitation.Count > 0 && TraxData.measurements.excitation[0].results.Count > 0 && TraxData.measurements.excitation[0].results[0].windingConfigurationId != null && TraxData.measurements.excitation[0].results[0].windingConfigurationId.config != null)
                                    rv = TraxData.measurements.excitation[0].results[0].windingConfigurationId.config;
                            }
                            else if (TraxData.measurements.loadLoss != null)
                            {
                                if (TraxData.measurements.loadLoss.Count > 0 && TraxData.measurements.loadLoss[0].results.Count > 0 && TraxData.measurements.loadLoss[0].results[0].windingConfigurationId != null && TraxData.measurements.loadLoss[0].results[0].windingConfigurationId.config != null)
                                    rv = TraxData.measurements.loadLoss[0].results[0].windingConfigurationId.config;
                            }
                            else if (TraxData.measurements.shortCircuitImp != null)
                            {
                                if (TraxData.measurements.shortCircuitImp.Count > 0 && TraxData.measurements.shortCircuitImp[0].results.Count > 0 && TraxData.measurements.shortCircuitImp[0].results[0].windingConfigurationId != null && TraxData.measurements.shortCircuitImp[0].results[0].windingConfigurationId.config != null)
                                    rv = TraxData.measurements.shortCircuitImp[0].results[0].windingConfigurationId.config;
                            }
                            else if (TraxData.measurements.magbal != null)
                            {
                                if (TraxData.measurements.magbal.Count > 0 && TraxData.measurements.magbal[0].results.Count > 0 && TraxData.measurements.magbal[0].results[0].windingConfigurationId != null && TraxData.measurements.magbal[0].results[0].windingConfigurationId.config != null)
                                    rv = TraxData.measurements.magbal[0].results[0].windingConfigurationId.config;
                            }
                            else if (TraxData.measurements.oltc != null && TraxData.measurements.oltc.Count > 0 && TraxData.measurements.oltc[0].results.Count > 0 && TraxData.measurements.oltc[0].results[0].windingConfigurationId != null && TraxData.measurements.oltc[0].results[0].windingConfigurationId.config != null)
                                rv = TraxData.measurements.oltc[0].results[0].windingConfigurationId.config;
                            break;
                        case 17: // Oil Volume Unit
                            // Units default to GAL, C and lb when absent, so a unit label is
                            // always returned beside a number. These defaults are fixed strings,
                            // not values read from the file.
                            if (TraxData.transformer.oilVolumeUnit != null)
                                rv = TraxData.transformer.oilVolumeUnit;
                            else
                                rv = "GAL";
                            break;
                        case 18: // Oil Temperature Unit
                            if (TraxData.transformer.oilTempUnit != null)
                                rv = TraxData.transformer.oilTempUnit;
                            else
                                rv = "C";
                            break;
                        case 19: // Weight Unit
                            if (TraxData.transformer.weightUnit != null)
                                rv = TraxData.transformer.weightUnit;
                            else
                                rv = "lb";
                            break;
                    }
                }
            }
            catch { }
            return rv;
        }

        /// <summary>
        /// Returns circuit-breaker nameplate values for indices 0 to 6 from the document's
        /// top-level cb object, not from the cb measurement list. Any other index, or a missing
        /// object, gives empty.
        /// </summary>
        public string GetCBSettingsData(int DataNdx)
        {
            string rv = "";
            try
            {
                if (TraxData.cb != null)
                {
                    switch (DataNdx)
                    {
                        case 0:
                            if (TraxData.cb.manufacturer != null)
                                rv = TraxData.cb.manufacturer;
                            break;
                        case 1:
                            if (TraxData.cb.scCurrent != null)
                                rv = TraxData.cb.scCurrent.ToString();
                            break;
                        case 2:
                            if (TraxData.cb.serialNumber != null)
                                rv = TraxData.cb.serialNumber.ToString();
                            break;
                        case 3:
                            if (TraxData.cb.year != null)
                                rv = TraxData.cb.year.ToString();
                            break;
                        case 4:
                            if (TraxData.cb.current != null)
                                rv = TraxData.cb.current.ToString();
                            break;
                        case 5:
                            if (TraxData.cb.type != null)
                                rv = TraxData.cb.type;
                            break;
                        case 6:
                            if (TraxData.cb.voltage != null)
                                rv = TraxData.cb.voltage.ToString();
                            break;
                    }
                }
            }
            catch { }
            return rv;
        }

        /// <summary>
        /// Count of current transformers in the nameplate data. There is no try block, so a
        /// currentTransformer object with a null transformers list throws to the caller.
        /// </summary>
        public int GetNumCurrentTransformers()
        {
            int rv = 0;
            if (TraxData.currentTransformer != null)
            {
                rv = TraxData.currentTransformer.transformers.Count;
            }
            return rv;
        }
        /// <summary>
        /// Zero for a missing CT list or an index past its end. A negative TransformerNdx passes
        /// the Count test and makes the indexer throw, and nothing here catches it.
        /// </summary>
        public int GetNumCurrentTranformerCores(int TransformerNdx)
        {
            int rv = 0;
            if (TraxData.currentTransformer != null && TraxData.currentTransformer.transformers.Count > TransformerNdx)
            {
                rv = TraxData.currentTransformer.transformers[TransformerNdx].cores.Count;
            }
            return rv;
        }
        /// <summary>
        /// CoreNdx -1 selects transformer-level fields 0 to 7, and a CoreNdx within the cores list
        /// selects core fields 0 to 8. A CoreNdx past the end returns empty.
        /// </summary>
        public string GetCurrentTransformerData(int CTNdx, int CoreNdx, int DataNdx)
        {
            string rv = "";
            try {
                // Both levels require the transformer index to be in range. A negative CTNdx
                // passes this test, throws on indexing, and returns empty through the catch.
                if (TraxData.currentTransformer != null && TraxData.currentTransformer.transformers.Count > CTNdx)
                {
                    if (CoreNdx == -1) // Current Transformer Level Data
                    { 
                        switch (DataNdx)
                        {
                            case 0: // Manufacturer
                                if (TraxData.currentTransformer.transformers[CTNdx].manufacturer != null)
                                    rv = TraxData.currentTransformer.transformers[CTNdx].manufacturer;
                                break;
                            case 1: // Year
                                if (TraxData.currentTransformer.transformers[CTNdx].year != null)
                                    rv = TraxData.currentTransformer.transformers[CTNdx].year;
                                break;
                            case 2: // Serial
                                if (TraxData.currentTransformer.transformers[CTNdx].serial != null)
                                    rv = TraxData.currentTransformer.transformers[CTNdx].serial;
                                break;
                            case 3: // Name
                                if (TraxData.currentTransformer.transformers[CTNdx].name != null)
                                    rv = TraxData.currentTransformer.transformers[CTNdx].name;
                                break;
                            case 4: // Frequency
                                if (TraxData.currentTransformer.transformers[CTNdx].frequency != null)
                                    rv = TraxData.currentTransformer.transformers[CTNdx].frequency;
                                break;
                            case 5: // Type
                                if (TraxData.currentTransformer.transformers[CTNdx].type != null)
                                    rv = TraxData.currentTransformer.transformers[CTNdx].type;
                                break;
                            case 6: // Standard
                                if (TraxData.currentTransformer.transformers[CTNdx].standard != null)
                                    rv = TraxData.currentTransformer.transformers[CTNdx].standard;
                                break;
                            case 7: // Notes
                                if (TraxData.currentTransformer.transformers[CTNdx].notes != null)
                                    rv = TraxData.currentTransformer.transformers[CTNdx].notes;
                                break;
                        }
                    }
                    else if (TraxData.currentTransformer.transformers[CTNdx].cores.Count > CoreNdx)
                    { // Current Transformer Core Data
                        // A core-level CoreNdx below -1 passes the Count test above and throws on
                        // indexing, which also ends in an empty result.
                        switch (DataNdx)
                        {
                            case 0: // Name
                                if (TraxData.currentTransformer.transformers[CTNdx].cores[CoreNdx].label != null)
                                    rv = TraxData.currentTransformer.transformers[CTNdx].cores[CoreNdx].label;
                                break;
                            case 1: // Taps
                                if (TraxData.currentTransformer.transformers[CTNdx].cores[CoreNdx].taps != null)
                                    rv = TraxData.currentTransformer.transformers[CTNdx].cores[CoreNdx].taps.ToString();
                                break;
                            case 2: // Type
                                if (TraxData.currentTransformer.transformers[CTNdx].cores[CoreNdx].type != null)
                                {
                                    // Type 0 reports Meter and any other stored value Protection;
                                    // an absent type also reports Meter, in the else branch below.
                                    switch (TraxData.currentTransformer.transformers[CTNdx].cores[CoreNdx].type)
                                    {
                                        case 0:
                                            rv = "Meter"; // Enumeration is 0 for meter and 1 for Protective(other), but default to Meter
                                            break;
                                        default:
                                            rv = "Protection";
                                            break;
                                    }
                                }
                                else
                                    rv = "Meter"; // Default to meter
                                break;
                            case 3: // Burder
                                 if (TraxData.currentTransformer.transformers[CTNdx].cores[CoreNdx].burden != null)
                                    rv = TraxData.currentTransformer.transformers[CTNdx].cores[CoreNdx].burden.ToString();
                                break;
                            case 4: // Accuracy Value
                                // Case 4 reports the core's fsAlf value under the accuracy-value
                                // slot; case 5 passes the accuracy class string through.
                                if (TraxData.currentTransformer.transformers[CTNdx].cores[CoreNdx].fsAlf != null)
                                    rv = TraxData.currentTransformer.transformers[CTNdx].cores[CoreNdx].fsAlf.ToString();
                                break;
                            case 5: // Accuracy Class
                                if (TraxData.currentTransformer.transformers[CTNdx].cores[CoreNdx].accuracyClass != null)
                                    rv = TraxData.currentTransformer.transformers[CTNdx].cores[CoreNdx].accuracyClass;
                                break;
                            case 6: // Primary Current
                                if (TraxData.currentTransformer.transformers[CTNdx].cores[CoreNdx].nominalCurrentPrim != null)
                                    rv = TraxData.currentTransformer.transformers[CTNdx].cores[CoreNdx].nominalCurrentPrim.ToString();
                                break;
                            case 7: // Secondary Current
                                if (TraxData.currentTransformer.transformers[CTNdx].cores[CoreNdx].nominalCurrentSec != null)
                                    rv = TraxData.currentTransformer.transformers[CTNdx].cores[CoreNdx].nominalCurrentSec.ToString();
                                break;
                            case 8: // Notes
                                if (TraxData.currentTransformer.transformers[CTNdx].cores[CoreNdx].notes != null)
                                    rv = TraxData.currentTransformer.transformers[CTNdx].cores[CoreNdx].notes;
                                break;
                        }
                    }
                }
            }
            catch { }

            return rv;
        }


        /// <summary>
        /// Count of voltage transformers in the nameplate data, with the same lack of a try block
        /// as the CT count above.
        /// </summary>
        public int GetNumVoltageTransformers()
        {
            int rv = 0;
            if (TraxData.voltageTransformer != null)
            {
                rv = TraxData.voltageTransformer.transformers.Count;
            }
            return rv;
        }
        /// <summary>
        /// Zero for a missing VT list or an index past its end. A negative index throws to the
        /// caller.
        /// </summary>
        public int GetNumVoltageTranformerSecondaries(int TransformerNdx)
        {
            int rv = 0;
            if (TraxData.voltageTransformer != null && TraxData.voltageTransformer.transformers.Count > TransformerNdx)
            {
                rv = TraxData.voltageTransformer.transformers[TransformerNdx].sec.Count;
            }
            return rv;
        }
        /// <summary>
        /// Same layout as GetCurrentTransformerData: SecNdx -1 gives transformer fields 0 to 3, and
        /// a SecNdx within the sec list gives secondary fields. The secondary switch has no case 2,
        /// so DataNdx 2 returns empty for a secondary.
        /// </summary>
        public string GetVoltageTransformerData(int VTNdx, int SecNdx, int DataNdx)
        {
            string rv = "";
            try {
                // A negative VTNdx passes this test and throws on indexing, giving an empty result
                // through the catch.
                if (TraxData.voltageTransformer != null && TraxData.voltageTransformer.transformers.Count > VTNdx)
                {
                    if (SecNdx == -1) // Voltage Transformer Level Data
                    {
                        switch (DataNdx)
                        {
                            case 0: // Manufacturer
                                if (TraxData.voltageTransformer.transformers[VTNdx].manufacturer != null)
                                    rv = TraxData.voltageTransformer.transformers[VTNdx].manufacturer;
                                break;
                            case 1: // Year
                                if (TraxData.voltageTransformer.transformers[VTNdx].year != null)
                                    rv = TraxData.voltageTransformer.transformers[VTNdx].year;
                                break;
                            case 2: // Serial
                                if (TraxData.voltageTransformer.transformers[VTNdx].serial != null)
                                    rv = TraxData.voltageTransformer.transformers[VTNdx].serial;
                                break;
                            case 3: // Name
                                if (TraxData.voltageTransformer.transformers[VTNdx].name != null)
                                    rv = TraxData.voltageTransformer.transformers[VTNdx].name;
                                break;
                        }
                    }
                    else if (TraxData.voltageTransformer.transformers[VTNdx].sec.Count > SecNdx)
                    { // Voltage Transformer Secondary Data
                        switch (DataNdx)
                        {
                            case 0: // Name
                                if (TraxData.voltageTransformer.transformers[VTNdx].sec[SecNdx].label != null)
                                    rv = TraxData.voltageTransformer.transformers[VTNdx].sec[SecNdx].label;
                                break;
                            case 1: // Taps
                                if (TraxData.voltageTransformer.transformers[VTNdx].sec[SecNdx].taps != null)
                                    rv = TraxData.voltageTransformer.transformers[VTNdx].sec[SecNdx].taps.ToString();
                                break;
                            case 3: // Burder
                                if (TraxData.voltageTransformer.transformers[VTNdx].sec[SecNdx].burden != null)
                                    rv = TraxData.voltageTransformer.transformers[VTNdx].sec[SecNdx].burden.ToString();
                                break;
                            case 4: // Accuracy Value
                                if (TraxData.voltageTransformer.transformers[VTNdx].sec[SecNdx].fsAlf != null)
                                    rv = TraxData.voltageTransformer.transformers[VTNdx].sec[SecNdx].fsAlf.ToString();
                                break;
                            case 5: // Accuracy Class
                                if (TraxData.voltageTransformer.transformers[VTNdx].sec[SecNdx].accuracyClass != null)
                                    rv = TraxData.voltageTransformer.transformers[VTNdx].sec[SecNdx].accuracyClass;
                                break;
                            case 6: // Primary Voltage
                                if (TraxData.voltageTransformer.transformers[VTNdx].sec[SecNdx].nominalVoltagePrim != null)
                                    rv = TraxData.voltageTransformer.transformers[VTNdx].sec[SecNdx].nominalVoltagePrim.ToString();
                                break;
                            case 7: // Secondary Voltage
                                if (TraxData.voltageTransformer.transformers[VTNdx].sec[SecNdx].nominalVoltageSec != null)
                                    rv = TraxData.voltageTransformer.transformers[VTNdx].sec[SecNdx].nominalVoltageSec.ToString();
                                break;
                            case 8: // Notes
                                if (TraxData.voltageTransformer.transformers[VTNdx].sec[SecNdx].notes != null)
                                    rv = TraxData.voltageTransformer.transformers[VTNdx].sec[SecNdx].notes;
                                break;
                        }
                    }
                }
            }
            catch { }

            return rv;
        }

    


        /// <summary>
        /// Number of entries in one measurement list, chosen by code: 0 delta, 1 magbal, 2 frsl, 3
        /// loadLoss, 4 ctwrm, 5 wrm, 6 ttr, 7 shortCircuitImp, 8 ctKnee, 9 ctRatioU, 10 ctRatioI,
        /// 11 vtRatioU, 12 excitation, 13 lineImp, 14 cb, 15 oltc, 16 cr, 17 deMag, 18 generator.
        /// An unknown code or null list gives 0; a null measurements object throws, since there is
        /// no try block.
        /// </summary>
        public int GetNumMeasurements(int MeasurementNdx)
        {
            int rv = 0;
            switch (MeasurementNdx)
            {
                case 0:
                    if (TraxData.measurements.delta != null)
                        rv = TraxData.measurements.delta.Count;
                    break;
                case 1:
                    if (TraxData.measurements.magbal != null)
                        rv = TraxData.measurements.magbal.Count;
                    break;
                case 2:
                    if (TraxData.measurements.frsl != null)
                        rv = TraxData.measurements.frsl.Count;
                    break;
                case 3:
                    if (TraxData.measurements.loadLoss != null)
                        rv = TraxData.measurements.loadLoss.Count;
                    break;
                case 4:
                    if (TraxData.measurements.ctwrm != null)
                        rv = TraxData.measurements.ctwrm.Count;
                    break;
                case 5:
                    if (TraxData.measurements.wrm != null)
                        rv = TraxData.measurements.wrm.Count;
                    break;
                case 6:
                    if (TraxData.measurements.ttr != null)
                        rv = TraxData.measurements.ttr.Count;
                    break;
                case 7:
                    if (TraxData.measurements.shortCircuitImp != null)
                        rv = TraxData.measurements.shortCircuitImp.Count;
                    break;
                case 8:
                    if (TraxData.measurements.ctKnee != null)
                        rv = TraxData.measurements.ctKnee.Count;
                    break;
                case 9:
                    if (TraxData.measurements.ctRatioU != null)
                        rv = TraxData.measurements.ctRatioU.Count;
                    break;
                case 10:
                    if (TraxData.measurements.ctRatioI != null)
                        rv = TraxData.measurements.ctRatioI.Count;
                    break;
                case 11:
                    if (TraxData.measurements.vtRatioU != null)
                        rv = TraxData.measurements.vtRatioU.Count;
                    break;
                case 12:
                    if (TraxData.measurements.excitation != null)
                        rv = TraxData.measurements.excitation.Count;
                    break;
                case 13:
                    if (TraxData.measurements.lineImp != null)
                        rv = TraxData.measurements.lineImp.Count;
                    break;
                case 14:
                    if (TraxData.measurements.cb != null)
                        rv = TraxData.measurements.cb.Count;
                    break;
                case 15:
                    if (TraxData.measurements.oltc != null)
                        rv = TraxData.measurements.oltc.Count;
                    break;
                case 16:
                    if (TraxData.measurements.cr != null)
                        rv = TraxData.measurements.cr.Count;
                    break;
                case 17:
                    if (TraxData.measurements.deMag != null)
                        rv = TraxData.measurements.deMag.Count;
                    break;
                case 18:
                    if (TraxData.measurements.generator != null)
                        rv = TraxData.measurements.generator.Count;
                    break;
            }

            return rv;
        }

        /// <summary>
        /// Row count inside entry TestNdx of the list chosen by the same codes as
        /// GetNumMeasurements. The inner list depends on the type: data for delta, cr and
        /// generator; testResults for ctwrm, ctKnee, the three ratio tests and deMag; recording for
        /// cb; results for the rest. An out-of-range TestNdx or a null inner list gives 0.
        /// </summary>
        public int GetNumTests(int MeasurementNdx, int TestNdx)
        {
            int rv = 0;
            switch (MeasurementNdx)
            {
                case 0:
                    if (TraxData.measurements.delta != null)
                    {
                        // Only the upper bound is checked. A negative TestNdx throws, and with no
                        // try block here the exception reaches the caller; the same holds for
                        // every case below.
                        if (TraxData.measurements.delta.Count > TestNdx)
                        {
                            if (TraxData.measurements.delta[TestNdx].data != null)
                            {
                                rv = TraxData.measurements.delta[TestNdx].data.Count;
                            }
                        }
                    }
                    break;
                case 1:
                    if (TraxData.measurements.magbal != null)
                    {
                        if (TraxData.measurements.magbal.Count > TestNdx)
                        {
                            if (TraxData.measurements.magbal[TestNdx].results != null)
                            {
                                rv = TraxData.measurements.magbal[TestNdx].results.Count;
                            }
                        }
                    }
                    break;
                case 2:
                    if (TraxData.measurements.frsl != null)
                    {
                        if (TraxData.measurements.frsl.Count > TestNdx)
                        {
                            if (TraxData.measurements.frsl[TestNdx].results != null)
                            {
                                rv = TraxData.measurements.frsl[TestNdx].results.Count;
                            }
                        }
                    }
                    break;
                case 3:
                    if (TraxData.measurements.loadLoss != null)
                    {
                        if (TraxData.measurements.loadLoss.Count > TestNdx)
                        {
                            if (TraxData.measurements.loadLoss[TestNdx].results != null)
                            {
                                rv = TraxData.measurements.loadLoss[TestNdx].results.Count;
                            }
                        }
                    }
                    break;
                case 4:
                    if (TraxData.measurements.ctwrm != null)
                    {
                        if (TraxData.measurements.ctwrm.Count > TestNdx)
                        {
                            if (TraxData.measurements.ctwrm[TestNdx].testResults != null)
                            {
                                rv = TraxData.measurements.ctwrm[TestNdx].testResults.Count;
                            }
                        }
                    }
                    break;
                case 5:
                    if (TraxData.measurements.wrm != null)
                    {
                        if (TraxData.measurements.wrm.Count > TestNdx)
                        {
                            if (TraxData.measurements.wrm[TestNdx].results != null)
                            {
                                rv = TraxData.measurements.wrm[TestNdx].results.Count;
                            }
                        }
                    }
                    break;
                case 6:
                    if (TraxData.measurements.ttr != null)
                    {
                        if (TraxData.measurements.ttr.Count > TestNdx)
                        {
                            if (TraxData.measurements.ttr[TestNdx].results != null)
                            {
                                rv = TraxData.measurements.ttr[TestNdx].results.Count;
                            }
                        }
                    }
                    break;
                case 7:
                    if (TraxData.measurements.shortCircuitImp != null)
                    {
                        if (TraxData.measurements.shortCircuitImp.Count > TestNdx)
                        {
                            if (TraxData.measurements.shortCircuitImp[TestNdx].results != null)
                            {
                                rv = TraxData.measurements.shortCircuitImp[TestNdx].results.Count;
                            }
                        }
                    }
                    break;
                case 8:
                    if (TraxData.measurements.ctKnee != null)
                    {
                        if (TraxData.measurements.ctKnee.Count > TestNdx)
                        {
                            if (TraxData.measurements.ctKnee[TestNdx].testResults != null)
                            {
                                rv = TraxData.measurements.ctKnee[TestNdx].testResults.Count;
                            }
                        }
                    }
                    break;
                case 9:
                    if (TraxData.measurements.ctRatioU != null)
                    {
                        if (TraxData.measurements.ctRatioU.Count > TestNdx)
                        {
                            if (TraxData.measurements.ctRatioU[TestNdx].testResults != null)
                            {
                                rv = TraxData.measurements.ctRatioU[TestNdx].testResults.Count;
                            }
                        }
                    }
                    break;
                case 10:
                    if (TraxData.measurements.ctRatioI != null)
                    {
                        if (TraxData.measurements.ctRatioI.Count > TestNdx)
                        {
                            if (TraxData.measurements.ctRatioI[TestNdx].testResults != null)
                            {
                                rv = TraxData.measurements.ctRatioI[TestNdx].testResults.Count;
                            }
                        }
                    }
                    break;
                case 11:
                    if (TraxData.measurements.vtRatioU != null)
                    {
                        if (TraxData.measurements.vtRatioU.Count > TestNdx)
                        {
                            if (TraxData.measurements.vtRatioU[TestNdx].testResults != null)
                            {
                                rv = TraxData.measurements.vtRatioU[TestNdx].testResults.Count;
                            }
                        }
                    }
                    break;
                case 12:
                    if (TraxData.measurements.excitation != null)
                    {
                        if (TraxData.measurements.excitation.Count > TestNdx)
                        {
                            if (TraxData.measurements.excitation[TestNdx].results != null)
                            {
                                rv = TraxData.measurements.excitation[TestNdx].results.Count;
                            }
                        }
                    }
                    break;
                case 13:
                    if (TraxData.measurements.lineImp != null)
                    {
                        if (TraxData.measurements.lineImp.Count > TestNdx)
                        {
                            if (TraxData.measurements.lineImp[TestNdx].results != null)
                            {
                                rv = TraxData.measurements.lineImp[TestNdx].results.Count;
                            }
                        }
                    }
                    break;
                case 14:
                    if (TraxData.measurements.cb != null)
                    {
                        if (TraxData.measurements.cb.Count > TestNdx)
                        {
                            if (TraxData.measurements.cb[TestNdx].recording != null)
                            {
                                rv = TraxData.measurements.cb[TestNdx].recording.Count;
                            }
                        }
                    }
                    break;
                case 15:
                    if (TraxData.measurements.oltc != null)
                    {
                        if (TraxData.measurements.oltc.Count > TestNdx)
                        {
                            if (TraxData.measurements.oltc[TestNdx].results != null)
                            {
                                rv = TraxData.measurements.oltc[TestNdx].results.Count;
                            }
                        }
                    }
                    break;
                case 16:
                    if (TraxData.measurements.cr != null)
                    {
                        if (TraxData.measurements.cr.Count > TestNdx)
                        {
                            if (TraxData.measurements.cr[TestNdx].data != null)
                            {
                                rv = TraxData.measurements.cr[TestNdx].data.Count;
                            }
                        }
                    }
                    break;
                case 17:
                    if (TraxData.measurements.deMag != null)
                    {
                        if (TraxData.measurements.deMag.Count > TestNdx)
                        {
                            if (TraxData.measurements.deMag[TestNdx].testResults != null)
                            {
                                rv = TraxData.measurements.deMag[TestNdx].testResults.Count;
                            }
                        }
                    }
                    break;
                case 18:
                    if (TraxData.measurements.generator != null)
                    {
                        if (TraxData.measurements.generator.Count > TestNdx)
                        {
                            if (TraxData.measurements.generator[TestNdx].data != null)
                            {
                                rv = TraxData.measurements.generator[TestNdx].data.Count;
                            }
                        }
                    }
                    break;
            }
            return rv;
        }


        /// <summary>
        /// Counts how many distinct test numbers occur more than once among the entry's data rows.
        /// The dictionary Add throws on a repeated key; the catch then counts that key the first
        /// time it repeats and marks it, so later repeats are ignored. For test numbers 1, 1, 2, 3,
        /// 3, 3 the result is 2.
        /// </summary>
        public int GetNumDeltaChartLines(int DeltaNdx)
        {
            int rv = 0;
            // Value 0 means the number has been seen once, and 1 means it has already been counted
            // as repeated. The sorted order of the keys is not used.
            SortedDictionary<int, int> seenTestNumbers = new SortedDictionary<int, int>();
            try
            {
                // A missing or short delta list, or a row list that is null, gives 0.
                if (TraxData.measurements.delta != null && TraxData.measurements.delta.Count > DeltaNdx && TraxData.measurements.delta[DeltaNdx].data != null)
                {

                    foreach (Datum3 datum in TraxData.measurements.delta[DeltaNdx].data)
                    {

                        // Rows without a data object or test number are left out of the count.
                        if (datum.data != null && datum.data.testNumber != null)
                        {
                            try
                            {
                                // Add throws ArgumentException when this number was already seen,
                                // which sends control to the catch below.
                                seenTestNumbers.Add((int)datum.data.testNumber, 0);
                            }
                            catch
                            {
                                // Only the second occurrence of a number increments the count; a
                                // third or later finds the mark already set.
                                if (seenTestNumbers[(int)datum.data.testNumber] == 0)
                                {
                                    rv++;
                                    seenTestNumbers[(int)datum.data.testNumber] = 1;
                                }
                            }
                        }

                    }
                }
            }
            catch { }

            // A null row makes the loop throw, and the outer catch returns the count reached
            // before that row.
            return rv;
        }
        /// <summary>
        /// Returns one value of a tan-delta entry. Negative DataNdx, 8 and 16 to 18 read entry-wide
        /// settings, and the rest read row TestNdx. The guard still requires TestNdx to be a valid
        /// row for all of them, so an entry without rows returns empty for every index.
        /// </summary>
        public string GetDeltaData(int DeltaNdx, int TestNdx, int DataNdx)
        {
            string rv = "";
            try {
                if (TraxData.measurements.delta != null && TraxData.measurements.delta.Count > DeltaNdx && TraxData.measurements.delta[DeltaNdx].data != null && TraxData.measurements.delta[DeltaNdx].data.Count > TestNdx)
                {
                    switch (DataNdx)
                    {
                        case -3: // Temperature
                            // The entry's settings object supplies the temperature, and the value
                            // is converted below.
                            if (TraxData.measurements.delta[DeltaNdx].settings != null && TraxData.measurements.delta[DeltaNdx].settings.temperature != null)
                            {
                                float numTemp = (float)TraxData.measurements.delta[DeltaNdx].settings.temperature;
                                // Stored in kelvin and reported in Celsius: 293.15 becomes 20,
                                // formatted as a float in the current culture.
                                numTemp -= 273.15f;
                                rv = numTemp.ToString();
                            }
                            break;
                        case -2: // Frequency
                            if (TraxData.measurements.delta[DeltaNdx].settings != null && TraxData.measurements.delta[DeltaNdx].settings.frequency != null)
                                rv = TraxData.measurements.delta[DeltaNdx].settings.frequency.ToString();
                            break;
                        case -1: // Test Object
                            if (TraxData.measurements.delta[DeltaNdx].settings != null && TraxData.measurements.delta[DeltaNdx].settings.testObjectType != null)
                            {
                                // Codes 0 to 8 map to fixed titles, and any other code leaves the
                                // result empty.
                                switch ((int)TraxData.measurements.delta[DeltaNdx].settings.testObjectType)
                                {
                                    case 0:
                                        rv = "Tan Delta - Transformer Overall";
                                        break;
                                    case 1:
                                        rv = "Tan Delta - Manual Test";
                                        break;
                                    case 2:
                                        rv = "Tan Delta - Bushing C1";
                                        break;
                                    case 3:
                                        rv = "Tan Delta - Bushing C2";
                                        break;
                                    case 4:
                                        rv = "Tan Delta - Bushing Hotcollar";
                                        break;
                                    case 5:
                                        rv = "Tan Delta - Transformer Excitation";
                                        break;
                                    case 6:
                                        rv = "Tan Delta - Custom Excitation";
                                        break;
                                    case 7:
                                        rv = "Tan Delta - Current Transformer";
                                        break;
                                    case 8:
                                        rv = "Tan Delta - Voltage Transformer";
                                        break;
                                }
                            }
                            break;
                        case 0: // Test Name
                            // The test name comes from the calculated label, not from the raw data
                            // object.
                            if (TraxData.measurements.delta[DeltaNdx].data[TestNdx] != null && TraxData.measurements.delta[DeltaNdx].data[TestNdx].calculated != null && TraxData.measurements.delta[DeltaNdx].data[TestNdx].calculated.label != null)
                                rv = TraxData.measurements.delta[DeltaNdx].data[TestNdx].calculated.label;
                            break;
                        case 1: // Test Mode
                            if (TraxData.measurements.delta[DeltaNdx].data[TestNdx] != null && TraxData.measurements.delta[DeltaNdx].data[TestNdx].data.testMode != null)
                            {
                                rv = TraxData.measurements.delta[DeltaNdx].data[TestNdx].data.testMode.ToString();
                            }
                            break;
                        case 2: // Frequency
                            // The row's own frequency wins, and the entry-wide setting is the
                            // fallback when the row has none.
                            if (TraxData.measurements.delta[DeltaNdx].data[TestNdx] != null)
                            {
                                if (TraxData.measurements.delta[DeltaNdx].data[TestNdx].data.frequency != null)
                                    rv = TraxData.measurements.delta[DeltaNdx].data[TestNdx].data.frequency.ToString();
                                else if (TraxData.measurements.delta[DeltaNdx].settings != null && TraxData.measurements.delta[DeltaNdx].settings.frequency != null)
                                    rv = TraxData.measurements.delta[DeltaNdx].settings.frequency.ToString();
                            }
                            break;
                        case 3: // Voltage
                            if (TraxData.measurements.delta[DeltaNdx].data[TestNdx] != null && TraxData.measurements.delta[DeltaNdx].data[TestNdx].calculated != null && TraxData.measurements.delta[DeltaNdx].data[TestNdx].calculated.voltage != null)
                                rv = TraxData.measurements.delta[DeltaNdx].data[TestNdx].calculated.voltage.ToString();
                            break;
                        case 4: // capacitance
                            if (TraxData.measurements.delta[DeltaNdx].data[TestNdx] != null && TraxData.measurements.delta[DeltaNdx].data[TestNdx].calculated != null && TraxData.measurements.delta[DeltaNdx].data[TestNdx].calculated.c != null)
                                rv = TraxData.measurements.delta[DeltaNdx].data[TestNdx].calculated.c.ToString();
                            break;
                        case 5: // Current
                            if (TraxData.measurements.delta[DeltaNdx].data[TestNdx] != null && TraxData.measurements.delta[DeltaNdx].data[TestNdx].calculated != null && TraxData.measurements.delta[DeltaNdx].data[TestNdx].calculated.current != null)
                                rv = TraxData.measurements.delta[DeltaNdx].data[TestNdx].calculated.current.ToString();
                            break;
                        case 6: // Tan Delta
                            if (TraxData.measurements.delta[DeltaNdx].data[TestNdx] != null && TraxData.measurements.delta[DeltaNdx].data[TestNdx].calculated != null && TraxData.measurements.delta[DeltaNdx].data[TestNdx].calculated.tanDeltaDataValue != null)
                                rv = TraxData.measurements.delta[DeltaNdx].data[TestNdx].calculated.tanDeltaDataValue.ToString();
                            break;
                        case 7: // Test Order
                            // The test number read here is also the grouping key counted by
                            // GetNumDeltaChartLines.
                            if (TraxData.measurements.delta[DeltaNdx].data[TestNdx] != null && TraxData.measurements.delta[DeltaNdx].data[TestNdx].data != null && TraxData.measurements.delta[DeltaNdx].data[TestNdx].data.testNumber != null)
                                rv = TraxData.measurements.delta[DeltaNdx].data[TestNdx].data.testNumber.ToString();
                            break;
                        case 8: // Comment
                            // The entry comment is the same for every row, so any valid TestNdx
                            // returns it.
                            if (TraxData.measurements.delta[DeltaNdx].comment != null && TraxData.measurements.delta[DeltaNdx].comment.comment != null)
                                rv = TraxData.measurements.delta[DeltaNdx].comment.comment;
                            break;
                        case 9:
                            if (TraxData.measurements.delta[DeltaNdx].data[TestNdx] != null && TraxData.measurements.delta[DeltaNdx].data[TestNdx].calculated != null && TraxData.measurements.delta[DeltaNdx].data[TestNdx].calculated.l != null)
                                rv = TraxData.measurements.delta[DeltaNdx].data[TestNdx].calculated.l.ToString();
                            break;
                        case 10:
                            if (TraxData.measurements.delta[DeltaNdx].data[TestNdx] != null && TraxData.measurements.delta[DeltaNdx].data[TestNdx].calculated != null && TraxData.measurements.delta[DeltaNdx].data[TestNdx].calculated.watts != null)
                                rv = TraxData.measurements.delta[DeltaNdx].data[TestNdx].calculated.watts.ToString();
                            break;
                        case 11:
                            if (TraxData.measurements.delta[DeltaNdx].data[TestNdx] != null && TraxData.measurements.delta[DeltaNdx].data[TestNdx].calculated != null && TraxData.measurements.delta[DeltaNdx].data[TestNdx].calculated.vdf != null)
                            {

                                float numVDF = (float)TraxData.measurements.delta[DeltaNdx].data[TestNdx].calculated.vdf;
                                // The stored vdf value is multiplied by 100 before formatting, so
                                // 0.5 is reported as 50.
                                numVDF *= 100;
                                rv = numVDF.ToString();
                            }
                            break; 
                        case 12: // PF
                            if (TraxData.measurements.delta[DeltaNdx].data[TestNdx] != null && TraxData.measurements.delta[DeltaNdx].data[TestNdx].calculated != null && TraxData.measurements.delta[DeltaNdx].data[TestNdx].calculated.powerFactor != null)

                                rv = TraxData.measurements.delta[DeltaNdx].data[TestNdx].calculated.powerFactor.ToString();
                            break;
                        case 13:
                            if (TraxData.measurements.delta[DeltaNdx].data[TestNdx] != null && TraxData.measurements.delta[DeltaNdx].data[TestNdx].calculated != null && TraxData.measurements.delta[DeltaNdx].data[TestNdx].calculated.coefficient != null)
                                rv = TraxData.measurements.delta[DeltaNdx].data[TestNdx].calculated.coefficient.ToString();
                            break;
                        case 14: // Test Type Set
                            // Cases 14 and 15 pass through fields of the raw data object, the set
                            // type and the group text, rather than calculated values.
                            if (TraxData.measurements.delta[DeltaNdx].data[TestNdx] != null && TraxData.measurements.delta[DeltaNdx].data[TestNdx].data != null && TraxData.measurements.delta[DeltaNdx].data[TestNdx].data.testTypeSet != null)
                                rv = TraxData.measurements.delta[DeltaNdx].data[TestNdx].data.testTypeSet.ToString();
                            break;
                        case 15: // DLTC
                            if (TraxData.measurements.delta[DeltaNdx].data[TestNdx] != null && TraxData.measurements.delta[DeltaNdx].data[TestNdx].data != null && TraxData.measurements.delta[DeltaNdx].data[TestNdx].data.group != null)
                                rv = TraxData.measurements.delta[DeltaNdx].data[TestNdx].data.group;
                            break;
                        case 16: // Yellow Limit
                            // The three colour limits come from the entry's test setup and are the
                            // same for every row.
                            if (TraxData.measurements.delta[DeltaNdx].testSetup != null && TraxData.measurements.delta[DeltaNdx].testSetup.pflimits != null)
                            {
                                if (TraxData.measurements.delta[DeltaNdx].testSetup.pflimits.yellowLimit != null)
                                    rv = TraxData.measurements.delta[DeltaNdx].testSetup.pflimits.yellowLimit.ToString();
                            }
                            // When the setup or the limit is missing, yellow falls back to 0.35,
                            // orange to 0.5 and red to 1.0. These fallbacks are fixed strings with
                            // a period, not formatted in the current culture.
                            if (String.IsNullOrEmpty(rv)) rv = "0.35";
                            break;
                        case 17: // Orange Limit
                            if (TraxData.measurements.delta[DeltaNdx].testSetup != null && TraxData.measurements.delta[DeltaNdx].testSetup.pflimits != null)
                            {
                                if (TraxData.measurements.delta[DeltaNdx].testSetup.pflimits.orangeLimit != null)
                                    rv = TraxData.measurements.delta[DeltaNdx].testSetup.pflimits.orangeLimit.ToString();
                            }
                            if (String.IsNullOrEmpty(rv)) rv = "0.5";
                            break;
                        case 18: // Red Limit
                            if (TraxData.measurements.delta[DeltaNdx].testSetup != null && TraxData.measurements.delta[DeltaNdx].testSetup.pflimits != null)
                            {
                                if (TraxData.measurements.delta[DeltaNdx].testSetup.pflimits.redLimit != null)
                                    rv = TraxData.measurements.delta[DeltaNdx].testSetup.pflimits.redLimit.ToString();
                            }
                            if (String.IsNullOrEmpty(rv)) rv = "1.0";
                            break;
                        case 19: // ITC
                            if (TraxData.measurements.delta[DeltaNdx].data[TestNdx] != null && TraxData.measurements.delta[DeltaNdx].data[TestNdx].data != null && TraxData.measurements.delta[DeltaNdx].data[TestNdx].data.itc != null)
                            {
                                // True becomes "1" and false "0"; a missing value stays empty.
                                if(TraxData.measurements.delta[DeltaNdx].data[TestNdx].data.itc == true)
                                    rv = "1";
                                else
                                    rv = "0";
                            }
                            break;
                    }
                }
            }
            catch { }
            return rv;
        }


        /// <summary>
        /// Returns MagBal row values by index. The guard requires the row's data object even for
        /// the entry comment (-1) and the core leg (3), which do not read it, so a row without data
        /// returns empty for every index.
        /// </summary>
        public string GetMagBalData(int MagBalNdx, int TestNdx, int DataNdx)
        {
            string rv = "";
            try {
                // A null results list throws on its Count, and the catch returns empty.
                if (TraxData.measurements.magbal != null && TraxData.measurements.magbal.Count > MagBalNdx && TraxData.measurements.magbal[MagBalNdx].results.Count > TestNdx && TraxData.measurements.magbal[MagBalNdx].results[TestNdx].data != null)
                {
                    switch (DataNdx)
                    {
                        case -1:
                            if (TraxData.measurements.magbal[MagBalNdx].comment != null && TraxData.measurements.magbal[MagBalNdx].comment.comment != null)
                                rv = TraxData.measurements.magbal[MagBalNdx].comment.comment;
                            break;
                        case 0: // Voltage
                            if (TraxData.measurements.magbal[MagBalNdx].results[TestNdx].data.voltage != null)
                                rv = TraxData.measurements.magbal[MagBalNdx].results[TestNdx].data.voltage.ToString();
                            break;
                        case 1: // Voltage2
                            if (TraxData.measurements.magbal[MagBalNdx].results[TestNdx].data.voltage2 != null)
                                rv = TraxData.measurements.magbal[MagBalNdx].results[TestNdx].data.voltage2.ToString();
                            break;
                        case 2: // Voltage3
                            if (TraxData.measurements.magbal[MagBalNdx].results[TestNdx].data.voltage3 != null)
                                rv = TraxData.measurements.magbal[MagBalNdx].results[TestNdx].data.voltage3.ToString();
                            break;
                        case 3: // CoreLeg
                            // The core leg comes from the winding configuration, not from the data
                            // object, and is formatted as a number.
                            if (TraxData.measurements.magbal[MagBalNdx].results[TestNdx].windingConfigurationId != null)
                            {
                                if (TraxData.measurements.magbal[MagBalNdx].results[TestNdx].windingConfigurationId.coreLeg != null)
                                    rv = TraxData.measurements.magbal[MagBalNdx].results[TestNdx].windingConfigurationId.coreLeg.ToString();
                            }
                            break;
                    }
                }
            }
            catch { }
            return rv;
        }

        /// <summary>
        /// Returns header values for an FRSL entry, all keyed on the tap of its first result: -1
        /// comment, 0 nominal DC impedance from tap edits, 1 tap voltage, 2 percent impedance, 3
        /// tap number. Nothing is returned unless the first result has a tap index.
        /// </summary>
        public string GetFRSLHeaderData(int FRSLNdx, int DataNdx)
        {
            string rv = "";
            try {
                // A null frsl list or results list throws here and gives empty through the catch.
                if (TraxData.measurements.frsl.Count > FRSLNdx && TraxData.measurements.frsl[FRSLNdx].results.Count > 0 && TraxData.measurements.frsl[FRSLNdx].results[0].tapId != null)
                {
                    if (TraxData.measurements.frsl[FRSLNdx].results[0].tapId.index != null)
                    {
                        switch (DataNdx)
                        {
                            case -1:
                                if (TraxData.measurements.frsl[FRSLNdx].comment != null && TraxData.measurements.frsl[FRSLNdx].comment.comment != null)
                                    rv = TraxData.measurements.frsl[FRSLNdx].comment.comment;
                                break;
                            case 0: // Nominal DC
                                // All tap edits are scanned without stopping, so when several
                                // match the tap index, the last one with a tapImpedance wins.
                                if (TraxData.TapEdits != null)
                                {
                                    foreach (TapEdit edit in TraxData.TapEdits)
                                    {
                                        if (edit.tapId != null)
                                        {
                                            if (edit.tapId.index != null)
                                            {
                                                if (TraxData.measurements.frsl[FRSLNdx].results[0].tapId.index.Equals(edit.tapId.index))
                                                {
                                                    if (edit.tapImpedance != null)
                                                    {
                                                        rv = edit.tapImpedance.ToString();
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                break;
                            case 1: // Nominal U
                                {
                                    // Two sources in order: a voltage stored on a matching tap
                                    // edit, and failing that a value interpolated from the
                                    // winding's tap range.
                                    bool UValueFound = false;

                                    // Attempt 1: Get U from TapEdit Data
                                    if (TraxData.TapEdits != null)
                                    {
                                        // The scan does not stop at the first match, so the last
                                        // matching edit with a voltage sets the result.
                                        foreach (TapEdit edit in TraxData.TapEdits)
                                        {
                                            if (edit.tapId != null)
                                            {
                                                if (edit.tapId.index != null)
                                                {
                                                    if (TraxData.measurements.frsl[FRSLNdx].results[0].tapId.index.Equals(edit.tapId.index))
                                                    {
                                                        if (edit.voltage != null)
                                                        {
                                                            rv = edit.voltage.ToString();
                                                            UValueFound = true;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // Break leaves the switch, so the winding interpolation is
                                    // skipped whenever an edit supplied the voltage.
                                    if (UValueFound)
                                        break;


                                    // Attempt 2: Get U from Winding Data
                                    int TargetWinding = -1;
                                    // The winding number on the tap is used directly as a
                                    // zero-based index into the transformer's windings. An
                                    // out-of-range value throws, and the catch returns empty.
                                    if (TraxData.measurements.frsl[FRSLNdx].results[0].tapId.winding != null)
                                    {
                                        TargetWinding = (int)TraxData.measurements.frsl[FRSLNdx].results[0].tapId.winding;
                                        if (TraxData.transformer.windings != null)
                                        if (TraxData.transformer.windings[TargetWinding] != null)
                                        if (TraxData.transformer.windings[TargetWinding].taps != null)
                                        if (TraxData.transformer.windings[TargetWinding].tapFirstU != null)
                                        if (TraxData.transformer.windings[TargetWinding].tapLastU != null)
                                        if (TraxData.transformer.windings[TargetWinding].taps != null)
                                        { 
                                            // Have tap data available for winding, perform interpolation
                                            int numTaps = (int)(float)TraxData.transformer.windings[TargetWinding].taps;
                                            int myTap = (int)TraxData.measurements.frsl[FRSLNdx].results[0].tapId.index;
                                            float startVoltage = (float)TraxData.transformer.windings[TargetWinding].tapFirstU;
                                            float endVoltage = (float)TraxData.transformer.windings[TargetWinding].tapLastU;

                                            // Linear interpolation over 1-based taps: voltage =
                                            // first + (last - first) / (taps - 1) * (tap - 1).
                                            // With 5 taps from 100 to 140, tap 3 gives 100 + 40 /
                                            // 4 * 2 = 120. A single-tap winding returns the first
                                            // tap voltage, which also avoids dividing by zero.
                                            float outValue = numTaps > 1 ? ((endVoltage - startVoltage) / (float)(numTaps - 1) * ((float)(myTap -1)) + startVoltage ) : startVoltage;
                                            rv = outValue.ToString();
                                        }
                                    }
                                }
                                break;

                            case 2: // Nominal Z
                                {
                                    // Reuses case 1 for the tap voltage, so whichever source case
                                    // 1 picked feeds this calculation. An empty result skips the
                                    // whole computation and leaves rv empty.
                                    string tmp = GetFRSLHeaderData(FRSLNdx, 1);
                                    
                                    // (OHMS) * MVA / (kV * kV) * 100

                                    if (tmp != "")
                                    {
                                        // The string was made by ToString in the current culture,
                                        // so parsing with the same culture reads it back. A string
                                        // that still fails to parse throws, and the catch returns
                                        // empty.
                                        float kv = float.Parse(tmp, System.Globalization.CultureInfo.CurrentCulture.NumberFormat);
                                        // Starts at float.MaxValue as a sentinel and ends up
                                        // holding the smallest positive vaRating among windings
                                        // fromIndex to toIndex inclusive. Staying at MaxValue
                                        // means no rating was found.
                                        float maxMVAValue = float.MaxValue;

                                        float? nominalOhmsValue = null;

                                        // Attempt 1: Get the MVA rating from windings data
                                        // Loop around windings, pick the lowest positive va rating.
                                        if (TraxData.measurements.frsl[FRSLNdx].setup != null &&
                                            TraxData.measurements.frsl[FRSLNdx].setup.fromIndex != null &&
                                            TraxData.measurements.frsl[FRSLNdx].setup.toIndex != null)
                                        {
                                            // fromIndex and toIndex are used directly as window
                                            // indexes, so an index past the list throws and the
                                            // catch returns empty. With ratings 20, 0 and 12
                                            // across the range, 12 is kept.
                                            for (int i = (int)TraxData.measurements.frsl[FRSLNdx].setup.fromIndex; i <= TraxData.measurements.frsl[FRSLNdx].setup.toIndex; i++)
                                            {
                                                if (TraxData.transformer.windings[i].vaRating != null && TraxData.transformer.windings[i].vaRating > 0 && TraxData.transformer.windings[i].vaRating < maxMVAValue)
                                                {
                                                    maxMVAValue = (float)TraxData.transformer.windings[i].vaRating;
                                                }
                                            }
                                        }


                                        // Attempt 2: Get nominal Ohms from the FRSL tests if computable
                                        if (TraxData.transformer.windings != null)
                                        {
                                            if (TraxData.transformer.windings.Count > 1)// Average self and mutual if there's more than one winding
                                            {
                                                // Averages calculated z over every result measured
                                                // at exactly 50, then halves it: z values 10 and 12
                                                // give (10 + 12) / 2 / 2 = 5.5. If no result
                                                // qualifies, or the sum is not positive, the ohms
                                                // value stays null.
                                                float zSum = 0;
                                                int zCount = 0;
                                                foreach (Result5 result in TraxData.measurements.frsl[FRSLNdx].results)
                                                {
                                                    if (result.frequency != null && result.frequency == 50 &&
                                                        result.calculated != null && result.calculated.z != null)
                                                    {
                                                        zSum += (float)result.calculated.z;
                                                        zCount++;
                                                    }
                                                }
                                                if (zSum > 0)
                                                {
                                                    nominalOhmsValue = zSum / zCount / 2;  // Divided by 2 to get Z for center leg, just like pretest would.
                                                }
                                            }
                                            else if (TraxData.transformer.windings.Count == 1) // Otherwise just use self
                                            {
                                                // With exactly one winding, the last qualifying z at
                                                // 50 is taken as is, with no averaging or halving.
                                                // Zero windings leave the ohms value null.
                                                foreach (Result5 result in TraxData.measurements.frsl[FRSLNdx].results)
                                                {
                                                    if (result.frequency != null && result.frequency == 50 &&
                                                        result.calculated != null && result.calculated.z != null)
                                                    {
                                                        nominalOhmsValue = result.calculated.z;
                                                    }
                                                }                                                    
                                            }
                                        }


                                        // Attempt -1: Give up.  Unable to calculate value
                                        if (maxMVAValue == float.MaxValue || nominalOhmsValue == null)
                                            break;


                                        // Percent impedance = ohms * MVA / kV² * 100. With 5.5, a
                                        // rating of 20 and a tap voltage of 110: 5.5 * 20 / 12100
                                        // * 100 ≈ 0.909. No unit scaling is applied, so the inputs
                                        // are used in whatever units the file stores.
                                        float? outValue = ((nominalOhmsValue * maxMVAValue / (kv * kv)) * 100);
                                        
                                        rv = outValue.ToString();
                                    }
                                }
                                break; 
                            case 3: // Tap Number
                                // The enclosing check has already required this index to be
                                // non-null, so this case always formats a value.
                                rv = TraxData.measurements.frsl[FRSLNdx].results[0].tapId.index.ToString();
                                break;
                        }
                    }
                }
            }
            catch { }
           return rv;
        }

        /// <summary>
        /// Returns reference values from the WindingEdits list: 0 refL and 1 refR. A missing list,
        /// row or field gives empty.
        /// </summary>
        public string GetWindingEditData(int RowNdx, int DataNdx) // Used to fetch UBT Data
        {
            string rv = "";
            try {
                if (TraxData.WindingEdits != null)
                {
                    if (TraxData.WindingEdits.Count > RowNdx)
                    {
                        switch (DataNdx)
                        {
                            case 0:
                                if (TraxData.WindingEdits[RowNdx].refL != null)
                                    rv = TraxData.WindingEdits[RowNdx].refL.ToString();
                                break;
                            case 1:
                                if (TraxData.WindingEdits[RowNdx].refR != null)
                                    rv = TraxData.WindingEdits[RowNdx].refR.ToString();
                                break;
                        }
                    }
                }
            }
            catch { }
            return rv;
        }


        /// <summary>
        /// Returns per-row FRSL values. Indices -1 and 0 both read the row's frequency, and 9 reads
        /// the entry-wide test frequency, though like the others it requires TestNdx to name a real
        /// row.
        /// </summary>
        public string GetFRSLData(int FRSLNdx, int TestNdx, int DataNdx)
        {
            string rv = "";
            try
            {
                // The frsl and results lists are not tested for null; either one being null
                // throws, and the catch returns empty.
                if (TraxData.measurements.frsl.Count > FRSLNdx && TraxData.measurements.frsl[FRSLNdx].results.Count > TestNdx)
                {
                    switch(DataNdx)
                    {
                        case -1: // Header Frequency
                            if (TraxData.measurements.frsl[FRSLNdx].results[TestNdx].frequency != null)
                                rv = TraxData.measurements.frsl[FRSLNdx].results[TestNdx].frequency.ToString();
                            break;
                        case 0: // Frequency
                            if (TraxData.measurements.frsl[FRSLNdx].results[TestNdx].frequency != null)
                                rv = TraxData.measurements.frsl[FRSLNdx].results[TestNdx].frequency.ToString();
                            break;
                        case 1: // Phases
                            // Phase is read from the row's raw data object; the electrical values
                            // in cases 2 to 8 come from its calculated object.
                            if (TraxData.measurements.frsl[FRSLNdx].results[TestNdx].data != null && TraxData.measurements.frsl[FRSLNdx].results[TestNdx].data.phase != null)
                                rv = TraxData.measurements.frsl[FRSLNdx].results[TestNdx].data.phase.ToString();
                            break;
                        case 2: // Voltage
                            if (TraxData.measurements.frsl[FRSLNdx].results[TestNdx].calculated != null && TraxData.measurements.frsl[FRSLNdx].results[TestNdx].calculated.u != null)
                                rv = TraxData.measurements.frsl[FRSLNdx].results[TestNdx].calculated.u.ToString();
                            break;
                        case 3: // Current
                            if (TraxData.measurements.frsl[FRSLNdx].results[TestNdx].calculated != null && TraxData.measurements.frsl[FRSLNdx].results[TestNdx].calculated.i != null)
                                rv = TraxData.measurements.frsl[FRSLNdx].results[TestNdx].calculated.i.ToString();
                            break;
                        case 4: // Impedance
                            if (TraxData.measurements.frsl[FRSLNdx].results[TestNdx].calculated != null && TraxData.measurements.frsl[FRSLNdx].results[TestNdx].calculated.z != null)
                                rv = TraxData.measurements.frsl[FRSLNdx].results[TestNdx].calculated.z.ToString();
                            break;
                        case 5: // XS
                            if (TraxData.measurements.frsl[FRSLNdx].results[TestNdx].calculated != null && TraxData.measurements.frsl[FRSLNdx].results[TestNdx].calculated.xs != null)
                                rv = TraxData.measurements.frsl[FRSLNdx].results[TestNdx].calculated.xs.ToString();
                            break;
                        case 6: // RS
                            if (TraxData.measurements.frsl[FRSLNdx].results[TestNdx].calculated != null && TraxData.measurements.frsl[FRSLNdx].results[TestNdx].calculated.rs != null)
                                rv = TraxData.measurements.frsl[FRSLNdx].results[TestNdx].calculated.rs.ToString();
                            break;
                        case 7: // LS
                            if (TraxData.measurements.frsl[FRSLNdx].results[TestNdx].calculated != null && TraxData.measurements.frsl[FRSLNdx].results[TestNdx].calculated.ls != null)
                                rv = TraxData.measurements.frsl[FRSLNdx].results[TestNdx].calculated.ls.ToString();
                            break;
                        case 8: // Connection
                            if (TraxData.measurements.frsl[FRSLNdx].results[TestNdx].calculated != null && TraxData.measurements.frsl[FRSLNdx].results[TestNdx].calculated.connection != null)
                                rv = TraxData.measurements.frsl[FRSLNdx].results[TestNdx].calculated.connection.ToString();
                            break;
                        case 9: // Test Frequency 
                            if (TraxData.measurements.frsl[FRSLNdx].setup != null)
                            {
                                if (TraxData.measurements.frsl[FRSLNdx].setup.testFrequency != null)
                                    rv = TraxData.measurements.frsl[FRSLNdx].setup.testFrequency.ToString();                                  
                            }
                            break;
                    }
                }
            }
            catch { }
            return rv;
        }

        /// <summary>
        /// Returns load-loss row values. SectionNdx is used without a Count test, so an index past
        /// the end throws, and the catch returns empty, the same outcome as a failed null test.
        /// </summary>
        public string GetLoadLossData(int SectionNdx, int TestNdx, int DataNdx) 
        { 
            string rv = "";
            try {
                if (TraxData.measurements.loadLoss != null && TraxData.measurements.loadLoss[SectionNdx] != null && TraxData.measurements.loadLoss[SectionNdx].results != null && TraxData.measurements.loadLoss[SectionNdx].results.Count > TestNdx)
                {
                    switch(DataNdx)
                    {
                        case -1: // Comment
                            if (TraxData.measurements.loadLoss[SectionNdx].comment != null && TraxData.measurements.loadLoss[SectionNdx].comment.comment != null)
                                rv = TraxData.measurements.loadLoss[SectionNdx].comment.comment;
                            break;
                        case 0: // Tap
                            // Each case tests the row, then its sub-object, then the field, so a
                            // row without the needed object gives empty for that index alone.
                            if (TraxData.measurements.loadLoss[SectionNdx].results[TestNdx] != null && TraxData.measurements.loadLoss[SectionNdx].results[TestNdx].tapId != null && TraxData.measurements.loadLoss[SectionNdx].results[TestNdx].tapId.index != null)
                                rv = TraxData.measurements.loadLoss[SectionNdx].results[TestNdx].tapId.index.ToString();
                            break;
                        case 1: // Voltage
                            if (TraxData.measurements.loadLoss[SectionNdx].results[TestNdx] != null && TraxData.measurements.loadLoss[SectionNdx].results[TestNdx].data != null && TraxData.measurements.loadLoss[SectionNdx].results[TestNdx].data.voltage != null)
                                rv = TraxData.measurements.loadLoss[SectionNdx].results[TestNdx].data.voltage.ToString();
                            break;
                        case 2: // Frequency
                            if (TraxData.measurements.loadLoss[SectionNdx].results[TestNdx] != null && TraxData.measurements.loadLoss[SectionNdx].results[TestNdx].data != null && TraxData.measurements.loadLoss[SectionNdx].results[TestNdx].data.freq != null)
                                rv = TraxData.measurements.loadLoss[SectionNdx].results[TestNdx].data.freq.ToString();
                            break;
                        case 3: // Current
                            if (TraxData.measurements.loadLoss[SectionNdx].results[TestNdx] != null && TraxData.measurements.loadLoss[SectionNdx].results[TestNdx].data != null && TraxData.measurements.loadLoss[SectionNdx].results[TestNdx].data.current != null)
                                rv = TraxData.measurements.loadLoss[SectionNdx].results[TestNdx].data.current.ToString();
                            break;
                        case 4: // Connection
                            if (TraxData.measurements.loadLoss[SectionNdx].results[TestNdx] != null && TraxData.measurements.loadLoss[SectionNdx].results[TestNdx].calculated != null && TraxData.measurements.loadLoss[SectionNdx].results[TestNdx].calculated.connection != null)
                                rv = TraxData.measurements.loadLoss[SectionNdx].results[TestNdx].calculated.connection;
                            break;
                        case 5: // Z
                            if (TraxData.measurements.loadLoss[SectionNdx].results[TestNdx] != null && TraxData.measurements.loadLoss[SectionNdx].results[TestNdx].calculated != null && TraxData.measurements.loadLoss[SectionNdx].results[TestNdx].calculated.z != null)
                                rv = TraxData.measurements.loadLoss[SectionNdx].results[TestNdx].calculated.z.ToString();
                            break;
                        case 6: // XP
                            if (TraxData.measurements.loadLoss[SectionNdx].results[TestNdx] != null && TraxData.measurements.loadLoss[SectionNdx].results[TestNdx].calculated != null && TraxData.measurements.loadLoss[SectionNdx].results[TestNdx].calculated.xp != null)
                                rv = TraxData.measurements.loadLoss[SectionNdx].results[TestNdx].calculated.xp.ToString();
                            break;
                        case 7: // LP
                            if (TraxData.measurements.loadLoss[SectionNdx].results[TestNdx] != null && TraxData.measurements.loadLoss[SectionNdx].results[TestNdx].calculated != null && TraxData.measurements.loadLoss[SectionNdx].results[TestNdx].calculated.lp != null)
                                rv = TraxData.measurements.loadLoss[SectionNdx].results[TestNdx].calculated.lp.ToString();
                            break;
                        case 8: // PF
                            if (TraxData.measurements.loadLoss[SectionNdx].results[TestNdx] != null && TraxData.measurements.loadLoss[SectionNdx].results[TestNdx].calculated != null && TraxData.measurements.loadLoss[SectionNdx].results[TestNdx].calculated.pf != null)
                                rv = TraxData.measurements.loadLoss[SectionNdx].results[TestNdx].calculated.pf.ToString();
                            break;
                    }
                }
            }
            catch { }
            return rv;
        }

        /// <summary>
        /// Returns CT winding-resistance row values. The resistance (3) is the stored delta value,
        /// not a quotient computed from voltage and current.
        /// </summary>
        public string GetCTWRMData(int SectionNdx, int TestNdx, int DataNdx)
        { 
            string rv = "";
            try {
                // A null testResults list throws on Count, and the catch returns empty; ctwrm
                // lists were pruned of null rows and rows without data at parse time.
                if (TraxData.measurements.ctwrm != null && TraxData.measurements.ctwrm.Count > SectionNdx && TraxData.measurements.ctwrm[SectionNdx] != null && TraxData.measurements.ctwrm[SectionNdx].testResults.Count > TestNdx && TraxData.measurements.ctwrm[SectionNdx].testResults[TestNdx] != null)
                {
                    switch(DataNdx)
                    {
                        case -1: // Comment
                            if (TraxData.measurements.ctwrm[SectionNdx].comment != null && TraxData.measurements.ctwrm[SectionNdx].comment.comment != null)
                                rv = TraxData.measurements.ctwrm[SectionNdx].comment.comment;
                            break;
                        case 0: // Connection
                            if (TraxData.measurements.ctwrm[SectionNdx].testResults[TestNdx].calculated != null && TraxData.measurements.ctwrm[SectionNdx].testResults[TestNdx].calculated.connection != null)
                                rv = TraxData.measurements.ctwrm[SectionNdx].testResults[TestNdx].calculated.connection;
                            break;
                        case 1: // Current
                            if (TraxData.measurements.ctwrm[SectionNdx].testResults[TestNdx].data != null && TraxData.measurements.ctwrm[SectionNdx].testResults[TestNdx].data.current != null)
                                rv = TraxData.measurements.ctwrm[SectionNdx].testResults[TestNdx].data.current.ToString();
                            break;
                        case 2: // Voltage
                            if (TraxData.measurements.ctwrm[SectionNdx].testResults[TestNdx].data != null && TraxData.measurements.ctwrm[SectionNdx].testResults[TestNdx].data.voltage != null)
                                rv = TraxData.measurements.ctwrm[SectionNdx].testResults[TestNdx].data.voltage.ToString();
                            break;
                        case 3: // Resistance
                            if (TraxData.measurements.ctwrm[SectionNdx].testResults[TestNdx].data != null && TraxData.measurements.ctwrm[SectionNdx].testResults[TestNdx].data.delta != null)
                                rv = TraxData.measurements.ctwrm[SectionNdx].testResults[TestNdx].data.delta.ToString();
                            break;
                    }
                }
            }
            catch { }
            return rv;
        }

        /// <summary>
        /// Returns winding-resistance row values. The settings flag showObjTemp decides whether 6
        /// and 7 report temperature-corrected resistance from the calculated object, or raw voltage
        /// divided by current. A null settings object throws in those two cases and yields empty.
        /// </summary>
        public string GetWRMData(int SectionNdx, int TestNdx, int DataNdx)
        {
            string rv = "";
            try {
                if (TraxData.measurements.wrm != null && TraxData.measurements.wrm.Count > SectionNdx && TraxData.measurements.wrm[SectionNdx] != null && TraxData.measurements.wrm[SectionNdx].results != null && TraxData.measurements.wrm[SectionNdx].results.Count > TestNdx && TraxData.measurements.wrm[SectionNdx].results[TestNdx] != null)
                {
                    switch(DataNdx)
                    {
                        case -2: // Column Header
                            // With objectTemp 35 and refTemp 75 the header reads "35°C
                            // Resistance", a line break, then "corrected to 75°C". Missing
                            // temperatures fall back to the plain label, and a null settings
                            // object returns empty.
                            if (TraxData.measurements.wrm[SectionNdx].settings != null)
                            {
                                if (TraxData.measurements.wrm[SectionNdx].settings.showObjTemp)
                                {
                                    if (TraxData.measurements.wrm[SectionNdx].settings.refTemp != null && TraxData.measurements.wrm[SectionNdx].settings.objectTemp != null)
                                        rv = TraxData.measurements.wrm[SectionNdx].settings.objectTemp.ToString() + "°C Resistance\ncorrected to " + TraxData.measurements.wrm[SectionNdx].settings.refTemp.ToString() + "°C";
                                    else
                                        rv = "Resistance";
                                } else {
                                    rv = "Resistance";
                                }
                            }
                            break;
                        case -1: // Comment
                            if (TraxData.measurements.wrm[SectionNdx].comment != null && TraxData.measurements.wrm[SectionNdx].comment.comment != null)
                                rv = TraxData.measurements.wrm[SectionNdx].comment.comment;
                            break;
                        case 0: // Tap Number
                            if (TraxData.measurements.wrm[SectionNdx].results[TestNdx].tapId != null)
                            {
                                if (TraxData.measurements.wrm[SectionNdx].results[TestNdx].tapId.index != null)
                                    rv = TraxData.measurements.wrm[SectionNdx].results[TestNdx].tapId.index.ToString();
                            }
                            break;
                        case 1: // Current
                            if (TraxData.measurements.wrm[SectionNdx].results[TestNdx].data != null)
                            {
                                if (TraxData.measurements.wrm[SectionNdx].results[TestNdx].data.current != null)
                                    rv = TraxData.measurements.wrm[SectionNdx].results[TestNdx].data.current.ToString();
                            }
                            break;
                        case 2: // DELTA
                            if (TraxData.measurements.wrm[SectionNdx].results[TestNdx].data != null)
                            {
                                if (TraxData.measurements.wrm[SectionNdx].results[TestNdx].data.delta != null)
                                    rv = TraxData.measurements.wrm[SectionNdx].results[TestNdx].data.delta.ToString();
                            }
                            break;
                        case 3: // DELTA (Voltage 2)
                            if (TraxData.measurements.wrm[SectionNdx].results[TestNdx].data != null)
                            {
                                if (TraxData.measurements.wrm[SectionNdx].results[TestNdx].data.delta2 != null)
                                    rv = TraxData.measurements.wrm[SectionNdx].results[TestNdx].data.delta2.ToString();
                            }
                            break;
                        case 4: // OLTC Continuity OK
                            if (TraxData.measurements.wrm[SectionNdx].results[TestNdx].data != null)
                            {
                                // A missing flag reports False, the same as an explicit false.
                                // These are capitalised, unlike the lower-case true and false from
                                // GetOLTCData.
                                if (TraxData.measurements.wrm[SectionNdx].results[TestNdx].data.oltcContinuityOk == true)
                                    rv = "True";
                                else
                                    rv = "False";
                            }
                            break;
                        case 5: // Connection
                            if (TraxData.measurements.wrm[SectionNdx].results[TestNdx].calculated != null)
                            {
                                // A stored connection string takes priority; otherwise core legs
                                // 1, 2 and 3 become H1-H0, H2-H0 and H3-H0, and any other leg
                                // leaves the value empty. The fallback only runs when a calculated
                                // object exists.
                                if (TraxData.measurements.wrm[SectionNdx].results[TestNdx].calculated.connection != null)
                                    rv = TraxData.measurements.wrm[SectionNdx].results[TestNdx].calculated.connection;
                                else if (TraxData.measurements.wrm[SectionNdx].results[TestNdx].windingConfigurationId != null)
                                {
                                    if (TraxData.measurements.wrm[SectionNdx].results[TestNdx].windingConfigurationId.coreLeg != null)
                                    {
                                        if (TraxData.measurements.wrm[SectionNdx].results[TestNdx].windingConfigurationId.coreLeg == 1.0f)
                                            rv = "H1-H0";
                                        else if (TraxData.measurements.wrm[SectionNdx].results[TestNdx].windingConfigurationId.coreLeg == 2.0f)
                                            rv = "H2-H0";
                                        else if (TraxData.measurements.wrm[SectionNdx].results[TestNdx].windingConfigurationId.coreLeg == 3.0f)
                                            rv = "H3-H0";
                                    }
                                }
                            }
                            break;
                        case 6: // Voltage
                                if (TraxData.measurements.wrm[SectionNdx].settings.showObjTemp)
                            {
                                if (TraxData.measurements.wrm[SectionNdx].results[TestNdx].calculated != null)
                                { 
                                    if (TraxData.measurements.wrm[SectionNdx].results[TestNdx].calculated.correctedR1 != null)
                                        rv = TraxData.measurements.wrm[SectionNdx].results[TestNdx].calculated.correctedR1.ToString();
                                }
                            } else  
                            {
                                 if (TraxData.measurements.wrm[SectionNdx].results[TestNdx].data != null && 
                                     TraxData.measurements.wrm[SectionNdx].results[TestNdx].data.voltage != null &&
                                     TraxData.measurements.wrm[SectionNdx].results[TestNdx].data.current != null)
                                {
                                    // Raw resistance is voltage over current: voltage 0.5 with
                                    // current 10 gives 0.05.
                                    float? outValue = TraxData.measurements.wrm[SectionNdx].results[TestNdx].data.voltage / TraxData.measurements.wrm[SectionNdx].results[TestNdx].data.current;
                                    rv = outValue.ToString();                                    
                                }
                            }
                            break;
                        case 7: // Voltage 2
                            if (TraxData.measurements.wrm[SectionNdx].settings.showObjTemp)
                            {
                                if (TraxData.measurements.wrm[SectionNdx].results[TestNdx].calculated != null)
                                {
                                    if (TraxData.measurements.wrm[SectionNdx].results[TestNdx].calculated.correctedR2 != null)
                                        rv = TraxData.measurements.wrm[SectionNdx].results[TestNdx].calculated.correctedR2.ToString();
                                }
                            }
                            else
                            {
                                if (TraxData.measurements.wrm[SectionNdx].results[TestNdx].data != null &&
                                    TraxData.measurements.wrm[SectionNdx].results[TestNdx].data.voltage2 != null &&
                                    TraxData.measurements.wrm[SectionNdx].results[TestNdx].data.current != null)
                                {
                                    // Same quotient for the second voltage channel, still divided
                                    // by the single measured current.
                                    float? outValue = TraxData.measurements.wrm[SectionNdx].results[TestNdx].data.voltage2 / TraxData.measurements.wrm[SectionNdx].results[TestNdx].data.current;
                                    rv = outValue.ToString();
                                }
                            }
                            break;
                    }
                }
            }
            catch { }
            return rv;
        }

        /// <summary>
        /// Returns turns-ratio row values. Case 1 derives the tap voltage, cases 4, 6 and 8 scale
        /// or combine stored numbers, and the rest pass stored values through.
        /// </summary>
        public string GetTTRData(int SectionNdx, int TestNdx, int DataNdx)
        {
            string rv = "";
            try {
                if (TraxData.measurements.ttr != null && TraxData.measurements.ttr.Count > SectionNdx && TraxData.measurements.ttr[SectionNdx] != null && TraxData.measurements.ttr[SectionNdx].results != null && TraxData.measurements.ttr[SectionNdx].results.Count > TestNdx && TraxData.measurements.ttr[SectionNdx].results[TestNdx] != null)
                {
                    int TargetWinding = -1;
                    switch (DataNdx)
                    {
                        case -1: // Comment
                            if (TraxData.measurements.ttr[SectionNdx].comment != null && TraxData.measurements.ttr[SectionNdx].comment.comment != null)
                                rv = TraxData.measurements.ttr[SectionNdx].comment.comment;
                            break;
                        case 0: // Tap Number
                            if (TraxData.measurements.ttr[SectionNdx].results[TestNdx].tapId != null && TraxData.measurements.ttr[SectionNdx].results[TestNdx].tapId.index != null)
                                rv = TraxData.measurements.ttr[SectionNdx].results[TestNdx].tapId.index.ToString();
                            break;
                        case 1: // Tap Voltage
                            // The winding comes from the first result while the tap comes from row
                            // TestNdx, so every row of an entry is placed on the same winding's
                            // tap range. results[0] exists because the guard ensured Count >
                            // TestNdx, and parse-time pruning removed null rows from ttr lists.
                            if (TraxData.measurements.ttr[SectionNdx].results[TestNdx].tapId != null && TraxData.measurements.ttr[SectionNdx].results[TestNdx].tapId.index != null && TraxData.measurements.ttr[SectionNdx].results[0].tapId != null && TraxData.measurements.ttr[SectionNdx].results[0].tapId.winding != null)
                            {
                                TargetWinding = (int)TraxData.measurements.ttr[SectionNdx].results[0].tapId.winding;
                                if (TraxData.transformer.windings != null)
                                if (TraxData.transformer.windings[TargetWinding] != null)
                                if (TraxData.transformer.windings[TargetWinding].tapFirstU != null)
                                if (TraxData.transformer.windings[TargetWinding].tapLastU != null)
                                {
                                    int numTaps;
                                    float startVoltage;
                                    float endVoltage;
                                    float outValue;
                                    // Interpolates only when the winding has more than one tap:
                                    // for 17 taps from 100 to 116, tap 9 gives 100 + 16 / 16 * 8 =
                                    // 108. Otherwise the first tap voltage is returned. Unlike the
                                    // FRSL and short-circuit paths, a missing taps count does not
                                    // block a result here.
                                    if (TraxData.transformer.windings[TargetWinding].taps != null && (int)(float)TraxData.transformer.windings[TargetWinding].taps > 1)
                                    {
                                    
                                        // Have tap data available for winding, perform interpolation
                                        numTaps = (int)(float)TraxData.transformer.windings[TargetWinding].taps;
                                        int myTap = (int)TraxData.measurements.ttr[SectionNdx].results[TestNdx].tapId.index;
                                        startVoltage = (float)TraxData.transformer.windings[TargetWinding].tapFirstU;
                                        endVoltage = (float)TraxData.transformer.windings[TargetWinding].tapLastU;
                                        outValue = ((endVoltage - startVoltage) / (float)(numTaps - 1) * ((float)(myTap - 1)) + startVoltage);
                                    }
                                    else
                                    {
                                        // No tap data available, single tap
                                        numTaps = 1;
                                        startVoltage = (float)TraxData.transformer.windings[TargetWinding].tapFirstU;
                                        endVoltage = (float)TraxData.transformer.windings[TargetWinding].tapFirstU;
                                        outValue = startVoltage;
                                    }
                                    
                                    rv = outValue.ToString();
                                }
                            }
                            break;
                        case 2: // kVA/Yv
                            if (TraxData.measurements.ttr[SectionNdx].results[TestNdx].calculated != null)
                            {
                                if (TraxData.measurements.ttr[SectionNdx].results[TestNdx].calculated.calculatedTTR != null)
                                    rv = TraxData.measurements.ttr[SectionNdx].results[TestNdx].calculated.calculatedTTR.ToString();
                            }
                            break;
                        case 3: // Connection 
                            if (TraxData.measurements.ttr[SectionNdx].results[TestNdx].calculated != null && TraxData.measurements.ttr[SectionNdx].results[TestNdx].calculated.connection != null)
                                rv = TraxData.measurements.ttr[SectionNdx].results[TestNdx].calculated.connection;
                            break;
                        case 4: // Error
                            if (TraxData.measurements.ttr[SectionNdx].results[TestNdx].calculated != null)
                            {
                                // An error of 0.0025 is reported as 0.25.
                                if (TraxData.measurements.ttr[SectionNdx].results[TestNdx].calculated.error != null)
                                {
                                    float? outValue = TraxData.measurements.ttr[SectionNdx].results[TestNdx].calculated.error * 100; // Scale into %
                                    rv = outValue.ToString();
                                }
                            }
                            break;
                        case 5: // Voltage
                            if (TraxData.measurements.ttr[SectionNdx].results[TestNdx].data != null && TraxData.measurements.ttr[SectionNdx].results[TestNdx].data.voltage != null)
                                rv = TraxData.measurements.ttr[SectionNdx].results[TestNdx].data.voltage.ToString();
                            break;
                        case 6: // Ratio
                            if (TraxData.measurements.ttr[SectionNdx].results[TestNdx].data != null && TraxData.measurements.ttr[SectionNdx].results[TestNdx].data.voltage != null && TraxData.measurements.ttr[SectionNdx].results[TestNdx].data.voltage2 != null)
                            {
                                // Ratio of the two measured voltages: 120 and 12 give 10.
                                float outValue = (float)(TraxData.measurements.ttr[SectionNdx].results[TestNdx].data.voltage / TraxData.measurements.ttr[SectionNdx].results[TestNdx].data.voltage2);
                                rv = outValue.ToString();
                            }
                            break;
                        case 7:
                            if (TraxData.measurements.ttr[SectionNdx].results[TestNdx].data != null && TraxData.measurements.ttr[SectionNdx].results[TestNdx].data.current != null)
                                rv = TraxData.measurements.ttr[SectionNdx].results[TestNdx].data.current.ToString();
                            break;
                        case 8:
                            // A phase of π/2 radians is reported as 90; the double result keeps
                            // full double precision in its text.
                            if (TraxData.measurements.ttr[SectionNdx].results[TestNdx].data != null && TraxData.measurements.ttr[SectionNdx].results[TestNdx].data.phase != null)
                            {
                                double? outValue = TraxData.measurements.ttr[SectionNdx].results[TestNdx].data.phase * (180.0 / Math.PI); // Rad to deg
                                rv = outValue.ToString();
                            }
                            break;
                    }
                }
            }
            catch { }
            return rv;
        }


        /// <summary>
        /// Returns short-circuit header values keyed on the first result's tap: -1 comment, 0 tap
        /// index, 1 tap voltage, 2 impedance and 3 power from tap edits, 4 percent impedance.
        /// Nothing is returned unless the first result has a tap index.
        /// </summary>
        public string GetShortCircuitHeaderData(int SectionNdx, int DataNdx)
        {
            string rv = "";
            try {
                // A null shortCircuitImp or results list throws here and gives empty through the
                // catch.
                if (TraxData.measurements.shortCircuitImp.Count > SectionNdx && TraxData.measurements.shortCircuitImp[SectionNdx].results.Count > 0 && TraxData.measurements.shortCircuitImp[SectionNdx].results[0].tapId != null)
                {
                    if (TraxData.measurements.shortCircuitImp[SectionNdx].results[0].tapId.index != null)
                    {
                        switch (DataNdx)
                        {
                            case -1: // Comment
                                if (TraxData.measurements.shortCircuitImp[SectionNdx].comment != null && TraxData.measurements.shortCircuitImp[SectionNdx].comment.comment != null)
                                    rv = TraxData.measurements.shortCircuitImp[SectionNdx].comment.comment;
                                break;
                            case 0: // Tap Index
                                rv = TraxData.measurements.shortCircuitImp[SectionNdx].results[0].tapId.index.ToString();
                                break;
                            case 1: // Tap Value
                                {
                                    // Same lookup as GetFRSLHeaderData case 1: a matching tap-edit
                                    // voltage first, the last match winning, then interpolation
                                    // over the winding's tap range.
                                    bool TapValueFound = false;

                                    // Attempt 1: Get U from TapEdit Data
                                    if (TraxData.TapEdits != null)
                                    {
                                        foreach (TapEdit edit in TraxData.TapEdits)
                                        {
                                            if (edit.tapId != null)
                                            {
                                                if (edit.tapId.index != null)
                                                {
                                                    if (TraxData.measurements.shortCircuitImp[SectionNdx].results[0].tapId.index.Equals(edit.tapId.index))
                                                    {
                                                        if (edit.voltage != null)
                                                        {
                                                            rv = edit.voltage.ToString();
                                                            TapValueFound = true;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // Break leaves the switch, skipping interpolation whenever an
                                    // edit supplied the voltage.
                                    if (TapValueFound)
                                        break;


                                    // Attempt 2: Get U from Winding Data
                                    int TargetWinding = -1;
                                    if (TraxData.measurements.shortCircuitImp[SectionNdx].results[0].tapId.winding != null)
                                    {
                                        // The tap's winding number is used directly as a
                                        // zero-based index; an out-of-range value throws and
                                        // yields empty.
                                        TargetWinding = (int)TraxData.measurements.shortCircuitImp[SectionNdx].results[0].tapId.winding;
                                        if (TraxData.transformer.windings != null)
                                        if (TraxData.transformer.windings[TargetWinding] != null)
                                        if (TraxData.transformer.windings[TargetWinding].taps != null)
                                        if (TraxData.transformer.windings[TargetWinding].tapFirstU != null)
                                        if (TraxData.transformer.windings[TargetWinding].tapLastU != null)
                                        if (TraxData.transformer.windings[TargetWinding].taps != null)
                                        {
                                            // Have tap data available for winding, perform interpolation
                                            int numTaps = (int)(float)TraxData.transformer.windings[TargetWinding].taps;
                                            int myTap = (int)TraxData.measurements.shortCircuitImp[SectionNdx].results[0].tapId.index;
                                            float startVoltage = (float)TraxData.transformer.windings[TargetWinding].tapFirstU;
                                            float endVoltage = (float)TraxData.transformer.windings[TargetWinding].tapLastU;

                                            // Same interpolation as the FRSL header: 11 taps from
                                            // 200 to 220 put tap 6 at 200 + 20 / 10 * 5 = 210.
                                            float outValue = numTaps > 1 ? ((endVoltage - startVoltage) / (float)(numTaps - 1) * ((float)(myTap - 1)) + startVoltage) : startVoltage;
                                            rv = outValue.ToString();
                                        }
                                    }
                                }
                                break;
                            case 2: // Impedance
                                // The last matching tap edit with a tapImpedance wins, as in the
                                // FRSL header.
                                if (TraxData.TapEdits != null)
                                {
                                    foreach (TapEdit edit in TraxData.TapEdits)
                                    {
                                        if (edit.tapId != null)
                                        {
                                            if (edit.tapId.index != null)
                                            {
                                                if (TraxData.measurements.shortCircuitImp[SectionNdx].results[0].tapId.index.Equals(edit.tapId.index))
                                                {
                                                    if (edit.tapImpedance != null)
                                                    {
                                                        rv = edit.tapImpedance.ToString();
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                break;
                            case 3: // kVA
                                // Tap power follows the same last-match rule over all tap edits.
                                if (TraxData.TapEdits != null)
                                {
                                    foreach (TapEdit edit in TraxData.TapEdits)
                                    {
                                        if (edit.tapId != null)
                                        {
                                            if (edit.tapId.index != null)
                                            {
                                                if (TraxData.measurements.shortCircuitImp[SectionNdx].results[0].tapId.index.Equals(edit.tapId.index))
                                                {
                                                    if (edit.tapPower != null)
                                                    {
                                                        rv = edit.tapPower.ToString();
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                break;
                            case 4: // Z
                                {
                                    // Tap voltage from case 1 above; an empty value skips the
                                    // calculation and leaves the result empty.
                                    string tmp = GetShortCircuitHeaderData(SectionNdx, 1);

                                    // (OHMS) * MVA / (kV * kV) * 100

                                    if (tmp != "")
                                    {
                                        float kv = float.Parse(tmp, System.Globalization.CultureInfo.CurrentCulture.NumberFormat);
                                        int myTap = (int)TraxData.measurements.shortCircuitImp[SectionNdx].results[0].tapId.index;
                                        int fromWinding = 0; // Usually just Hv-Lv
                                        float maxMVAValue = float.MaxValue;

                                        float? nominalOhmsValue = null;

                                        // Attempt 1: Get the MVA rating from windings data
                                        // Loop around windings, pick the lowest positive va rating.
                                        if (TraxData.transformer.windings != null)
                                        {
                                            if (TraxData.measurements.shortCircuitImp[SectionNdx].setup != null &&
                                                TraxData.measurements.shortCircuitImp[SectionNdx].setup.fromIndex != null &&
                                                TraxData.measurements.shortCircuitImp[SectionNdx].setup.toIndex != null)
                                            {
                                                // Keeps the smallest positive vaRating in fromIndex
                                                // to toIndex inclusive and records which winding had
                                                // it. With ratings 30, 20, 25, the result is 20 from
                                                // winding 1. If no rating qualifies, fromWinding
                                                // stays 0.
                                                for (int i = (int)TraxData.measurements.shortCircuitImp[SectionNdx].setup.fromIndex; i <= TraxData.measurements.shortCircuitImp[SectionNdx].setup.toIndex; i++)
                                                {
                                                    if (TraxData.transformer.windings[i].vaRating != null && TraxData.transformer.windings[i].vaRating > 0 && TraxData.transformer.windings[i].vaRating < maxMVAValue)
                                                    {
                                                        maxMVAValue = (float)TraxData.transformer.windings[i].vaRating;
                                                        fromWinding = i;
                                                    }
                                                }
                                            }

                                            // The type of that winding picks the rule: code 4 uses
                                            // the last z at 50 as is, and any other code averages
                                            // all such values and halves them. A null type leaves
                                            // the ohms value null, so no result is produced.
                                            if (TraxData.transformer.windings[fromWinding].type != null)
                                            {
                                                if (TraxData.transformer.windings[fromWinding].type != 4)// Average self and mutual if it's not a single phase
                                                {
                                                    float zSum = 0;
                                                    int zCount = 0;
                                                    foreach (Result4 result in TraxData.measurements.shortCircuitImp[SectionNdx].results)
                                                    {
                                                        // The frequency filter here reads data.freq, whereas
                                                        // the FRSL version filters on the result's own
                                                        // frequency field.
                                                        if (result.data != null && result.data.freq != null && result.data.freq == 50 &&
                                                            result.calculated != null && result.calculated.z != null)
                                                        {
                                                            zSum += (float)result.calculated.z;
                                                            zCount++;
                                                        }
                                                    }
                                                    if (zSum > 0)
                                                    {
                                                        nominalOhmsValue = zSum / zCount / 2;  // Divided by 2 to get Z for center leg, just like pretest would.
                                                    }
                                                }
                                                else if (TraxData.transformer.windings[fromWinding].type == 4) // Otherwise just use self
                                                {
                                                    foreach (Result4 result in TraxData.measurements.shortCircuitImp[SectionNdx].results)
                                                    {
                                                        if (result.data != null && result.data.freq != null && result.data.freq == 50 &&
                                                            result.calculated != null && result.calculated.z != null)
                                                        {
                                                           nominalOhmsValue = result.calculated.z;
                                                        }
                                                    }                                                    
                                                }
                                            }
                                            

                                               
                                        }

                                        // Attempt -1: Give up.  Unable to calculate value
                                        if (maxMVAValue == float.MaxValue || nominalOhmsValue == null)
                                            break;

                                        // Same formula as the FRSL header: 4 ohms, a rating of 25
                                        // and a tap voltage of 230 give 4 * 25 / 52900 * 100 ≈
                                        // 0.189.
                                        float? outValue = ((nominalOhmsValue * maxMVAValue / (kv * kv)) * 100);
                                        rv = outValue.ToString();
                                    }
                                }
                                break;
                        }
                    }
                }
            }
            catch { }
            return rv;
        }

        /// <summary>
        /// Returns per-row short-circuit values. Index 0 reads the result's frequency field and 9
        /// its data.freq, so the two can differ.
        /// </summary>
        public string GetShortCircuitData(int SectionNdx, int TestNdx, int DataNdx)
        {
            string rv = "";
            try {
                // A null shortCircuitImp or results list throws here and gives empty through the
                // catch.
                if (TraxData.measurements.shortCircuitImp.Count > SectionNdx && TraxData.measurements.shortCircuitImp[SectionNdx].results.Count > TestNdx)
                {
                    switch(DataNdx)
                    {
                        case 0: // Frequency
                            if (TraxData.measurements.shortCircuitImp[SectionNdx].results[TestNdx].frequency != null)
                                rv = TraxData.measurements.shortCircuitImp[SectionNdx].results[TestNdx].frequency.ToString();
                            break;
                        case 1: // Current
                            if (TraxData.measurements.shortCircuitImp[SectionNdx].results[TestNdx].calculated != null && TraxData.measurements.shortCircuitImp[SectionNdx].results[TestNdx].calculated.i != null)
                                rv = TraxData.measurements.shortCircuitImp[SectionNdx].results[TestNdx].calculated.i.ToString();
                            break;
                        case 2: // Impedance
                            if (TraxData.measurements.shortCircuitImp[SectionNdx].results[TestNdx].calculated != null && TraxData.measurements.shortCircuitImp[SectionNdx].results[TestNdx].calculated.z != null)
                                rv = TraxData.measurements.shortCircuitImp[SectionNdx].results[TestNdx].calculated.z.ToString();
                            break;
                        case 3: // XS
                            if (TraxData.measurements.shortCircuitImp[SectionNdx].results[TestNdx].calculated != null && TraxData.measurements.shortCircuitImp[SectionNdx].results[TestNdx].calculated.xs != null)
                                rv = TraxData.measurements.shortCircuitImp[SectionNdx].results[TestNdx].calculated.xs.ToString();
                            break;
                        case 4: // RS
                            if (TraxData.measurements.shortCircuitImp[SectionNdx].results[TestNdx].calculated != null && TraxData.measurements.shortCircuitImp[SectionNdx].results[TestNdx].calculated.rs != null)
                                rv = TraxData.measurements.shortCircuitImp[SectionNdx].results[TestNdx].calculated.rs.ToString();
                            break;
                        case 5: // LS
                            if (TraxData.measurements.shortCircuitImp[SectionNdx].results[TestNdx].calculated != null && TraxData.measurements.shortCircuitImp[SectionNdx].results[TestNdx].calculated.ls != null)
                                rv = TraxData.measurements.shortCircuitImp[SectionNdx].results[TestNdx].calculated.ls.ToString();
                            break;
                        case 6: // Connection
                            if (TraxData.measurements.shortCircuitImp[SectionNdx].results[TestNdx].calculated != null && TraxData.measurements.shortCircuitImp[SectionNdx].results[TestNdx].calculated.connection != null)
                                rv = TraxData.measurements.shortCircuitImp[SectionNdx].results[TestNdx].calculated.connection.ToString();
                            break;
                        case 7: // PF
                            // The null-conditional operator makes a missing calculated object read
                            // as a null pf, which skips the assignment.
                            if (TraxData.measurements.shortCircuitImp[SectionNdx].results[TestNdx].calculated?.pf != null)
                                rv = TraxData.measurements.shortCircuitImp[SectionNdx].results[TestNdx].calculated.pf.ToString();
                            break;
                        case 8: // Voltage
                            if (TraxData.measurements.shortCircuitImp[SectionNdx].results[TestNdx].data?.voltage != null)
                                rv = TraxData.measurements.shortCircuitImp[SectionNdx].results[TestNdx].data.voltage.ToString();
                            break;
                        case 9: // Test Frequency
                            if (TraxData.measurements.shortCircuitImp[SectionNdx].results[TestNdx].data != null)
                            {
                                if (TraxData.measurements.shortCircuitImp[SectionNdx].results[TestNdx].data.freq != null)
                                    rv = TraxData.measurements.shortCircuitImp[SectionNdx].results[TestNdx].data.freq.ToString();
                            }
                            break;
                    }
                }
            }
            catch { }
            return rv;
        }

        /// <summary>
        /// Returns the length of one of two lists in a CT knee row: 0 for knee values, 1 for curve
        /// points. These counts match the PointValueNdx ranges that GetCTKneeData checks in cases
        /// 1-2 and 3-4, and any gap in the path gives 0.
        /// </summary>
        public int GetCTKneeNumPointsValues(int SectionNdx, int TestNdx, int DataNdx)
        {
            int rv = 0;
            try {
                if (TraxData.measurements.ctKnee != null && TraxData.measurements.ctKnee.Count > SectionNdx && TraxData.measurements.ctKnee[SectionNdx] != null && TraxData.measurements.ctKnee[SectionNdx].testResults != null && TraxData.measurements.ctKnee[SectionNdx].testResults.Count > TestNdx && TraxData.measurements.ctKnee[SectionNdx].testResults[TestNdx] != null && TraxData.measurements.ctKnee[SectionNdx].testResults[TestNdx].data != null)
                {
                    switch(DataNdx)
                    {
                        case 0:
                            if (TraxData.measurements.ctKnee[SectionNdx].testResults[TestNdx].data.values != null)
                                rv = TraxData.measurements.ctKnee[SectionNdx].testResults[TestNdx].data.values.Count;
                            break;
                        case 1:
                            if (TraxData.measurements.ctKnee[SectionNdx].testResults[TestNdx].data.points != null)
                                rv = TraxData.measurements.ctKnee[SectionNdx].testResults[TestNdx].data.points.Count;
                            break;
                    }
                }
            }
            catch { }
            return rv;
        }
        /// <summary>
        /// Returns CT knee values: -1 entry comment, 0 row comment, 1 and 2 a knee point from
        /// values[PointValueNdx], 3 and 4 the magnitudes of the complex voltage and current at
        /// points[PointValueNdx], 5 the entry test frequency.
        /// </summary>
        public string GetCTKneeData(int SectionNdx, int TestNdx, int DataNdx, int PointValueNdx)
        {
            string rv="";
            float? outValue = null;
            try {
                if (TraxData.measurements.ctKnee != null && TraxData.measurements.ctKnee.Count > SectionNdx && TraxData.measurements.ctKnee[SectionNdx] != null && TraxData.measurements.ctKnee[SectionNdx].testResults != null && TraxData.measurements.ctKnee[SectionNdx].testResults.Count > TestNdx && TraxData.measurements.ctKnee[SectionNdx].testResults[TestNdx] != null)
                {
                    switch (DataNdx)
                    {
                        case -1: // Comment
                            if (TraxData.measurements.ctKnee[SectionNdx].comment != null && TraxData.measurements.ctKnee[SectionNdx].comment.comment != null)
                                rv = TraxData.measurements.ctKnee[SectionNdx].comment.comment;
                            break;
                        case 0: // Comment
                            if (TraxData.measurements.ctKnee[SectionNdx].testResults[TestNdx].comment != null)
                                rv = TraxData.measurements.ctKnee[SectionNdx].testResults[TestNdx].comment;
                            break;
                        case 1: // Knee Voltage
                            // An out-of-range PointValueNdx fails the Count test and gives empty;
                            // a negative one passes it and throws into the catch.
                            if (TraxData.measurements.ctKnee[SectionNdx].testResults[TestNdx].data != null && TraxData.measurements.ctKnee[SectionNdx].testResults[TestNdx].data.values != null && TraxData.measurements.ctKnee[SectionNdx].testResults[TestNdx].data.values.Count > PointValueNdx && TraxData.measurements.ctKnee[SectionNdx].testResults[TestNdx].data.values[PointValueNdx].uknee != null)
                                rv = TraxData.measurements.ctKnee[SectionNdx].testResults[TestNdx].data.values[PointValueNdx].uknee.ToString();
                            break;
                        case 2: // Knee Current
                            if (TraxData.measurements.ctKnee[SectionNdx].testResults[TestNdx].data != null && TraxData.measurements.ctKnee[SectionNdx].testResults[TestNdx].data.values != null && TraxData.measurements.ctKnee[SectionNdx].testResults[TestNdx].data.values.Count > PointValueNdx && TraxData.measurements.ctKnee[SectionNdx].testResults[TestNdx].data.values[PointValueNdx].iknee != null)
                                rv = TraxData.measurements.ctKnee[SectionNdx].testResults[TestNdx].data.values[PointValueNdx].iknee.ToString();
                            break;
                        case 3: // Voltage Magnitude
                            if (TraxData.measurements.ctKnee[SectionNdx].testResults[TestNdx].data != null && TraxData.measurements.ctKnee[SectionNdx].testResults[TestNdx].data.points != null && TraxData.measurements.ctKnee[SectionNdx].testResults[TestNdx].data.points.Count > PointValueNdx && TraxData.measurements.ctKnee[SectionNdx].testResults[TestNdx].data.points[PointValueNdx].voltage != null)
                            {
                                if (TraxData.measurements.ctKnee[SectionNdx].testResults[TestNdx].data.points[PointValueNdx].voltage.real != null && TraxData.measurements.ctKnee[SectionNdx].testResults[TestNdx].data.points[PointValueNdx].voltage.imag != null)
                                {
                                    float numReal = (float)TraxData.measurements.ctKnee[SectionNdx].testResults[TestNdx].data.points[PointValueNdx].voltage.real;
                                    float numImag = (float)TraxData.measurements.ctKnee[SectionNdx].testResults[TestNdx].data.points[PointValueNdx].voltage.imag;
                                    // Magnitude of the complex reading: real 3 and imaginary 4
                                    // give 5.
                                    outValue = (float)((Math.Sqrt((numReal * numReal) + (numImag * numImag))));
                                    rv = outValue.ToString();
                                }
                            }
                            break;
                        case 4: // Current Magnitude
                            if (TraxData.measurements.ctKnee[SectionNdx].testResults[TestNdx].data != null && TraxData.measurements.ctKnee[SectionNdx].testResults[TestNdx].data.points != null && TraxData.measurements.ctKnee[SectionNdx].testResults[TestNdx].data.points.Count > PointValueNdx && TraxData.measurements.ctKnee[SectionNdx].testResults[TestNdx].data.points[PointValueNdx].current != null)
                            {
                                if (TraxData.measurements.ctKnee[SectionNdx].testResults[TestNdx].data.points[PointValueNdx].current.real != null && TraxData.measurements.ctKnee[SectionNdx].testResults[TestNdx].data.points[PointValueNdx].current.imag != null)
                                {
                                    float numReal = (float)TraxData.measurements.ctKnee[SectionNdx].testResults[TestNdx].data.points[PointValueNdx].current.real;
                                    float numImag = (float)TraxData.measurements.ctKnee[SectionNdx].testResults[TestNdx].data.points[PointValueNdx].current.imag;
                                    outValue = (float)((Math.Sqrt((numReal * numReal) + (numImag * numImag))));
                                    rv = outValue.ToString();
                                }
                            }
                            break;
                        case 5:// Frequency
                            // The test frequency is entry-wide, yet the guard still requires
                            // TestNdx to name an existing row.
                            if (TraxData.measurements.ctKnee[SectionNdx].kneeTestSetup != null)
                            {
                                if (TraxData.measurements.ctKnee[SectionNdx].kneeTestSetup.testFrequency != null)
                                    rv = TraxData.measurements.ctKnee[SectionNdx].kneeTestSetup.testFrequency.ToString();
                            }
                            break;
                    }
                }
            }
            catch { }
            return rv;
        }

        /// <summary>
        /// Returns CT voltage-ratio row values. Cases 5 and 6 both come from the manual nominal
        /// voltages, 5 as a labelled string and 6 as the bare quotient.
        /// </summary>
        public string GetCTRatioUData(int SectionNdx, int TestNdx, int DataNdx) 
        {
            string rv = "";
            float? outValue = null;
            try {
                if (TraxData.measurements.ctRatioU != null && TraxData.measurements.ctRatioU.Count > SectionNdx && TraxData.measurements.ctRatioU[SectionNdx] != null && TraxData.measurements.ctRatioU[SectionNdx].testResults != null && TraxData.measurements.ctRatioU[SectionNdx].testResults.Count > TestNdx && TraxData.measurements.ctRatioU[SectionNdx].testResults[TestNdx] != null)
                {
                    switch(DataNdx)
                    {
                        case -1: // Comment
                            if (TraxData.measurements.ctRatioU[SectionNdx].comment != null && TraxData.measurements.ctRatioU[SectionNdx].comment.comment != null)
                                rv = TraxData.measurements.ctRatioU[SectionNdx].comment.comment;
                            break;
                        case 0: // Comment
                            if (TraxData.measurements.ctRatioU[SectionNdx].testResults[TestNdx].comment != null)
                                rv = TraxData.measurements.ctRatioU[SectionNdx].testResults[TestNdx].comment;
                            break;
                        case 1: // Voltage
                            if (TraxData.measurements.ctRatioU[SectionNdx].testResults[TestNdx].data != null && TraxData.measurements.ctRatioU[SectionNdx].testResults[TestNdx].data.voltage != null)
                                rv = TraxData.measurements.ctRatioU[SectionNdx].testResults[TestNdx].data.voltage.ToString();
                            break;
                        case 2: // Current
                            if (TraxData.measurements.ctRatioU[SectionNdx].testResults[TestNdx].data != null && TraxData.measurements.ctRatioU[SectionNdx].testResults[TestNdx].data.current != null)
                                rv = TraxData.measurements.ctRatioU[SectionNdx].testResults[TestNdx].data.current.ToString();
                            break;
                        case 3: // Phase
                            if (TraxData.measurements.ctRatioU[SectionNdx].testResults[TestNdx].data != null && TraxData.measurements.ctRatioU[SectionNdx].testResults[TestNdx].data.phase != null)
                            {
                                double? dblValue = TraxData.measurements.ctRatioU[SectionNdx].testResults[TestNdx].data.phase * (180.0 / Math.PI); // Rad to deg
                                rv = dblValue.ToString();
                            }
                            break;
                        case 4: // Ratio
                            if (TraxData.measurements.ctRatioU[SectionNdx].testResults[TestNdx].data != null && TraxData.measurements.ctRatioU[SectionNdx].testResults[TestNdx].data.voltage != null && TraxData.measurements.ctRatioU[SectionNdx].testResults[TestNdx].data.voltage2 != null)
                            {
                                
                                // The measured ratio divides the first voltage by the second: 110
                                // and 1 give 110.
                                outValue = TraxData.measurements.ctRatioU[SectionNdx].testResults[TestNdx].data.voltage / TraxData.measurements.ctRatioU[SectionNdx].testResults[TestNdx].data.voltage2;
                                rv = outValue.ToString();
                            }
                            break;
                        case 5: // Transform Nominal
                            if (TraxData.measurements.ctRatioU[SectionNdx].testResults[TestNdx].testSetup != null && TraxData.measurements.ctRatioU[SectionNdx].testResults[TestNdx].testSetup.manualHighVoltage != null && TraxData.measurements.ctRatioU[SectionNdx].testResults[TestNdx].testSetup.manualLowVoltage != null)
                            {
                                outValue = TraxData.measurements.ctRatioU[SectionNdx].testResults[TestNdx].testSetup.manualHighVoltage / TraxData.measurements.ctRatioU[SectionNdx].testResults[TestNdx].testSetup.manualLowVoltage;
                                // Text is "high : low ( ratio )" with the ratio in n2 format, two
                                // decimals plus the culture's group separator: 1000 and 5 give
                                // "1000 : 5 ( 200.00 )".
                                rv = TraxData.measurements.ctRatioU[SectionNdx].testResults[TestNdx].testSetup.manualHighVoltage.ToString() + 
                                    " : " + TraxData.measurements.ctRatioU[SectionNdx].testResults[TestNdx].testSetup.manualLowVoltage.ToString() +
                                    " ( " + ((float)outValue).ToString("n2") + " )";
                            }
                            break;
                        case 6: // Nominal Ratio
                            if (TraxData.measurements.ctRatioU[SectionNdx].testResults[TestNdx].testSetup != null)
                            {
                                if (TraxData.measurements.ctRatioU[SectionNdx].testResults[TestNdx].testSetup.manualHighVoltage != null && TraxData.measurements.ctRatioU[SectionNdx].testResults[TestNdx].testSetup.manualLowVoltage != null)
                                {
                                    outValue = TraxData.measurements.ctRatioU[SectionNdx].testResults[TestNdx].testSetup.manualHighVoltage / TraxData.measurements.ctRatioU[SectionNdx].testResults[TestNdx].testSetup.manualLowVoltage;
                                    rv = outValue.ToString();
                                }
                            }
                            break;
                    }
                }
            }
            catch { }
            return rv;
        }

        /// <summary>
        /// Returns CT current-ratio values. Ratio (4) divides the first current by the second, and
        /// the nominal text (5) falls back to the entry's defaultTestSetup when the row has no
        /// manual currents.
        /// </summary>
        public string GetCTRatioIData(int SectionNdx, int TestNdx, int DataNdx) 
        {
            string rv = "";
            float? outValue = null;
            try {
                if (TraxData.measurements.ctRatioI != null && TraxData.measurements.ctRatioI.Count > SectionNdx && TraxData.measurements.ctRatioI[SectionNdx] != null && TraxData.measurements.ctRatioI[SectionNdx].testResults != null && TraxData.measurements.ctRatioI[SectionNdx].testResults.Count > TestNdx && TraxData.measurements.ctRatioI[SectionNdx].testResults[TestNdx] != null)
                {
                    switch(DataNdx)
                    {
                        case -1: // Comment
                            if (TraxData.measurements.ctRatioI[SectionNdx].comment != null && TraxData.measurements.ctRatioI[SectionNdx].comment.comment != null)
                                rv = TraxData.measurements.ctRatioI[SectionNdx].comment.comment;
                            break;
                        case 0: // Connection
                            if (TraxData.measurements.ctRatioI[SectionNdx].testResults[TestNdx].calculated != null && TraxData.measurements.ctRatioI[SectionNdx].testResults[TestNdx].calculated.connection != null)
                                rv = TraxData.measurements.ctRatioI[SectionNdx].testResults[TestNdx].calculated.connection;
                            break;
                        case 1: // Voltage
                            if (TraxData.measurements.ctRatioI[SectionNdx].testResults[TestNdx].data != null && TraxData.measurements.ctRatioI[SectionNdx].testResults[TestNdx].data.voltage != null)
                                rv = TraxData.measurements.ctRatioI[SectionNdx].testResults[TestNdx].data.voltage.ToString();
                            break;
                        case 2: // Current
                            if (TraxData.measurements.ctRatioI[SectionNdx].testResults[TestNdx].data != null && TraxData.measurements.ctRatioI[SectionNdx].testResults[TestNdx].data.current != null)
                                rv = TraxData.measurements.ctRatioI[SectionNdx].testResults[TestNdx].data.current.ToString();
                            break;
                        case 3: // Phase
                            if (TraxData.measurements.ctRatioI[SectionNdx].testResults[TestNdx].data != null && TraxData.measurements.ctRatioI[SectionNdx].testResults[TestNdx].data.phase != null)
                            {
                                double? dblValue = TraxData.measurements.ctRatioI[SectionNdx].testResults[TestNdx].data.phase * (180.0 / Math.PI); // Rad to deg
                                rv = dblValue.ToString();
                            }
                            break;
                        case 4: // Ratio
                            if (TraxData.measurements.ctRatioI[SectionNdx].testResults[TestNdx].data != null && TraxData.measurements.ctRatioI[SectionNdx].testResults[TestNdx].data.current != null && TraxData.measurements.ctRatioI[SectionNdx].testResults[TestNdx].data.current2 != null)
                            {
                                // For currents 400 and 5 the ratio is 80.
                                outValue = TraxData.measurements.ctRatioI[SectionNdx].testResults[TestNdx].data.current / TraxData.measurements.ctRatioI[SectionNdx].testResults[TestNdx].data.current2;
                                rv = outValue.ToString();
                            }
                            break;
                        case 5: // Transform Nominal
                            if (TraxData.measurements.ctRatioI[SectionNdx].testResults[TestNdx].testSetup != null && TraxData.measurements.ctRatioI[SectionNdx].testResults[TestNdx].testSetup.manualHighCurrent != null && TraxData.measurements.ctRatioI[SectionNdx].testResults[TestNdx].testSetup.manualLowCurrent != null)
                            {
                                outValue = TraxData.measurements.ctRatioI[SectionNdx].testResults[TestNdx].testSetup.manualHighCurrent / TraxData.measurements.ctRatioI[SectionNdx].testResults[TestNdx].testSetup.manualLowCurrent;
                                rv = TraxData.measurements.ctRatioI[SectionNdx].testResults[TestNdx].testSetup.manualHighCurrent.ToString() +
                                    " : " + TraxData.measurements.ctRatioI[SectionNdx].testResults[TestNdx].testSetup.manualLowCurrent.ToString() +
                                    " ( " + ((float)outValue).ToString("n2") + " )";
                            }
                            else if (TraxData.measurements.ctRatioI[SectionNdx].defaultTestSetup != null && TraxData.measurements.ctRatioI[SectionNdx].defaultTestSetup.manualHighCurrent != null && TraxData.measurements.ctRatioI[SectionNdx].defaultTestSetup.manualLowCurrent != null)
                            {
                                    // The fallback builds the same "high : low ( ratio )" text
                                    // from the entry-wide default setup.
                                    outValue = TraxData.measurements.ctRatioI[SectionNdx].defaultTestSetup.manualHighCurrent / TraxData.measurements.ctRatioI[SectionNdx].defaultTestSetup.manualLowCurrent;
                                    rv = TraxData.measurements.ctRatioI[SectionNdx].defaultTestSetup.manualHighCurrent.ToString() +
                                        " : " + TraxData.measurements.ctRatioI[SectionNdx].defaultTestSetup.manualLowCurrent.ToString() +
                                        " ( " + ((float)outValue).ToString("n2") + " )";
         
                            }
                            break;
                    }
                }
            }
            catch { }
            return rv;
        }

        /// <summary>
        /// Returns VT ratio row values: the same shape as GetCTRatioUData, plus a frequency field
        /// (3), and without a bare nominal quotient.
        /// </summary>
        public string GetVTRatioUData(int SectionNdx, int TestNdx, int DataNdx) 
        {
            string rv = "";
            float? outValue = null;
            try {
                if (TraxData.measurements.vtRatioU != null && TraxData.measurements.vtRatioU.Count > SectionNdx && TraxData.measurements.vtRatioU[SectionNdx] != null && TraxData.measurements.vtRatioU[SectionNdx].testResults != null && TraxData.measurements.vtRatioU[SectionNdx].testResults.Count > TestNdx && TraxData.measurements.vtRatioU[SectionNdx].testResults[TestNdx] != null)
                {
                    switch(DataNdx)
                    {
                        case -1: // Comment
                            if (TraxData.measurements.vtRatioU[SectionNdx].comment != null && TraxData.measurements.vtRatioU[SectionNdx].comment.comment != null)
                                rv = TraxData.measurements.vtRatioU[SectionNdx].comment.comment;
                            break;
                        case 0: 
                            if (TraxData.measurements.vtRatioU[SectionNdx].testResults[TestNdx].calculated != null && TraxData.measurements.vtRatioU[SectionNdx].testResults[TestNdx].calculated.connection != null)
                                rv = TraxData.measurements.vtRatioU[SectionNdx].testResults[TestNdx].calculated.connection;
                            break;
                        case 1: // Voltage
                            if (TraxData.measurements.vtRatioU[SectionNdx].testResults[TestNdx].data != null && TraxData.measurements.vtRatioU[SectionNdx].testResults[TestNdx].data.voltage != null)
                                rv = TraxData.measurements.vtRatioU[SectionNdx].testResults[TestNdx].data.voltage.ToString();
                            break;
                        case 2: // Current
                            if (TraxData.measurements.vtRatioU[SectionNdx].testResults[TestNdx].data != null && TraxData.measurements.vtRatioU[SectionNdx].testResults[TestNdx].data.current != null)
                                rv = TraxData.measurements.vtRatioU[SectionNdx].testResults[TestNdx].data.current.ToString();
                            break;
                        case 3: // Frequency
                            if (TraxData.measurements.vtRatioU[SectionNdx].testResults[TestNdx].data != null && TraxData.measurements.vtRatioU[SectionNdx].testResults[TestNdx].data.freq != null)
                                rv = TraxData.measurements.vtRatioU[SectionNdx].testResults[TestNdx].data.freq.ToString();
                            break;
                        case 4: // Phase
                            if (TraxData.measurements.vtRatioU[SectionNdx].testResults[TestNdx].data != null && TraxData.measurements.vtRatioU[SectionNdx].testResults[TestNdx].data.phase != null)
                            {
                                double? dblValue = TraxData.measurements.vtRatioU[SectionNdx].testResults[TestNdx].data.phase * (180.0 / Math.PI); // Rad to deg
                                rv = dblValue.ToString();
                            }
                            break;
                        case 5: // Ratio
                            if (TraxData.measurements.vtRatioU[SectionNdx].testResults[TestNdx].data != null && TraxData.measurements.vtRatioU[SectionNdx].testResults[TestNdx].data.voltage != null && TraxData.measurements.vtRatioU[SectionNdx].testResults[TestNdx].data.voltage2 != null)
                            {
                                outValue = TraxData.measurements.vtRatioU[SectionNdx].testResults[TestNdx].data.voltage / TraxData.measurements.vtRatioU[SectionNdx].testResults[TestNdx].data.voltage2;
                                rv = outValue.ToString();
                            }
                            break;
                        case 6: // Transform Nominal
                            if (TraxData.measurements.vtRatioU[SectionNdx].testResults[TestNdx].testSetup != null && TraxData.measurements.vtRatioU[SectionNdx].testResults[TestNdx].testSetup.manualHighVoltage != null && TraxData.measurements.vtRatioU[SectionNdx].testResults[TestNdx].testSetup.manualLowVoltage != null)
                            {
                                // Nominal text from the row's manual voltages, in the n2 ratio
                                // format described for GetCTRatioUData; there is no fallback to an
                                // entry-wide setup here.
                                outValue = TraxData.measurements.vtRatioU[SectionNdx].testResults[TestNdx].testSetup.manualHighVoltage / TraxData.measurements.vtRatioU[SectionNdx].testResults[TestNdx].testSetup.manualLowVoltage;
                                rv = TraxData.measurements.vtRatioU[SectionNdx].testResults[TestNdx].testSetup.manualHighVoltage.ToString() +
                                    " : " + TraxData.measurements.vtRatioU[SectionNdx].testResults[TestNdx].testSetup.manualLowVoltage.ToString() +
                                    " ( " + ((float)outValue).ToString("n2") + " )";
                            }
                            break;
                    }
                }
            }
            catch { }
            return rv;
        }

        /// <summary>
        /// Returns excitation row values, with VA (9) computed as voltage times current: 10 and
        /// 0.05 give 0.5.
        /// </summary>
        public string GetExcitationData(int SectionNdx, int TestNdx, int DataNdx)
        {
            string rv = "";
            try {
                // Excitation rows without data were removed at parse time, so the data tests below
                // fail only for rows added in other ways.
                if (TraxData.measurements.excitation != null && TraxData.measurements.excitation.Count > SectionNdx && TraxData.measurements.excitation[SectionNdx] != null && TraxData.measurements.excitation[SectionNdx].results != null && TraxData.measurements.excitation[SectionNdx].results.Count > TestNdx && TraxData.measurements.excitation[SectionNdx].results[TestNdx] != null)
                {
                    switch(DataNdx)
                    {
                        case -1: // Comment
                            if (TraxData.measurements.excitation[SectionNdx].comment != null && TraxData.measurements.excitation[SectionNdx].comment.comment != null)
                                rv = TraxData.measurements.excitation[SectionNdx].comment.comment;
                            break;
                        case 0: // Tap
                            if (TraxData.measurements.excitation[SectionNdx].results[TestNdx].tapId != null && TraxData.measurements.excitation[SectionNdx].results[TestNdx].tapId.index != null)
                                rv = TraxData.measurements.excitation[SectionNdx].results[TestNdx].tapId.index.ToString();
                            break;
                        case 1: // Voltage
                            if (TraxData.measurements.excitation[SectionNdx].results[TestNdx].data != null && TraxData.measurements.excitation[SectionNdx].results[TestNdx].data.voltage != null)
                                rv = TraxData.measurements.excitation[SectionNdx].results[TestNdx].data.voltage.ToString();
                            break;
                        case 2: // Current
                            if (TraxData.measurements.excitation[SectionNdx].results[TestNdx].data != null && TraxData.measurements.excitation[SectionNdx].results[TestNdx].data.current != null)
                                rv = TraxData.measurements.excitation[SectionNdx].results[TestNdx].data.current.ToString();
                            break;
                        case 3: // Frequency
                            if (TraxData.measurements.excitation[SectionNdx].results[TestNdx].data != null && TraxData.measurements.excitation[SectionNdx].results[TestNdx].data.freq != null)
                                rv = TraxData.measurements.excitation[SectionNdx].results[TestNdx].data.freq.ToString();
                            break;
                        case 4: // Connecion
                            if (TraxData.measurements.excitation[SectionNdx].results[TestNdx].calculated != null && TraxData.measurements.excitation[SectionNdx].results[TestNdx].calculated.connection != null)
                                rv = TraxData.measurements.excitation[SectionNdx].results[TestNdx].calculated.connection;
                            break;
                        case 5: // Z 
                            if (TraxData.measurements.excitation[SectionNdx].results[TestNdx].calculated != null && TraxData.measurements.excitation[SectionNdx].results[TestNdx].calculated.z != null)
                                rv = TraxData.measurements.excitation[SectionNdx].results[TestNdx].calculated.z.ToString();
                            break;
                        case 6: // XP
                            if (TraxData.measurements.excitation[SectionNdx].results[TestNdx].calculated != null && TraxData.measurements.excitation[SectionNdx].results[TestNdx].calculated.xp != null)
                                rv = TraxData.measurements.excitation[SectionNdx].results[TestNdx].calculated.xp.ToString();
                            break;
                        case 7: // LP
                            if (TraxData.measurements.excitation[SectionNdx].results[TestNdx].calculated != null && TraxData.measurements.excitation[SectionNdx].results[TestNdx].calculated.lp != null)
                                rv = TraxData.measurements.excitation[SectionNdx].results[TestNdx].calculated.lp.ToString();
                            break;
                        case 8: // PF
                            if (TraxData.measurements.excitation[SectionNdx].results[TestNdx].calculated != null && TraxData.measurements.excitation[SectionNdx].results[TestNdx].calculated.pf != null)
                                rv = TraxData.measurements.excitation[SectionNdx].results[TestNdx].calculated.pf.ToString();
                            break;
                        case 9: // VA
                            if (TraxData.measurements.excitation[SectionNdx].results[TestNdx].data != null)
                            {
                                if (TraxData.measurements.excitation[SectionNdx].results[TestNdx].data.voltage != null && TraxData.measurements.excitation[SectionNdx].results[TestNdx].data.current != null)
                                {
                                    float? outValue = TraxData.measurements.excitation[SectionNdx].results[TestNdx].data.voltage * TraxData.measurements.excitation[SectionNdx].results[TestNdx].data.current;
                                    rv = outValue.ToString();
                                }
                            }
                            break;
                    }
                }
            }
            catch { }
            return rv;
        }

        /// <summary>
        /// Two-level lookup: TestNdx -4 to -1 returns section-wide values, and TestNdx 0 and up
        /// with DataNdx 0 to 2 returns a field of that K-factor result. For a negative TestNdx the
        /// second block's indexer throws after rv was set, and the catch returns that value
        /// unchanged.
        /// </summary>
        public string GetLineImpKFactorData(int SectionNdx, int TestNdx, int DataNdx)
        {
            string rv = "";
            try {
                if (TraxData.measurements.lineImp != null && TraxData.measurements.lineImp.Count > SectionNdx && TraxData.measurements.lineImp[SectionNdx] != null && TraxData.measurements.lineImp[SectionNdx].calculatedKFactors != null)
                {
                    switch(TestNdx)
                    {
                        case -4: // Comment
                            if (TraxData.measurements.lineImp[SectionNdx].comment != null && TraxData.measurements.lineImp[SectionNdx].comment.comment != null)
                                rv = TraxData.measurements.lineImp[SectionNdx].comment.comment;
                            break;
                        case -3: // numResults
                            if (TraxData.measurements.lineImp[SectionNdx].calculatedKFactors.results != null)
                            {
                                // The result count is returned as text so that it fits the
                                // string-only interface of this getter.
                                int numResults = TraxData.measurements.lineImp[SectionNdx].calculatedKFactors.results.Count;
                                rv = numResults.ToString();
                            }
                            break;
                        case -2: // RERL
                            if (TraxData.measurements.lineImp[SectionNdx].calculatedKFactors.rerl != null)
                                rv = TraxData.measurements.lineImp[SectionNdx].calculatedKFactors.rerl.ToString();
                            break;
                        case -1: // XEXL
                            if (TraxData.measurements.lineImp[SectionNdx].calculatedKFactors.xexl != null)
                                rv = TraxData.measurements.lineImp[SectionNdx].calculatedKFactors.xexl.ToString();
                            break;
                    }
                    // Runs for every call; with a non-negative TestNdx the first switch matched
                    // nothing, so only this block sets the result.
                    if (TraxData.measurements.lineImp[SectionNdx].calculatedKFactors.results != null && TraxData.measurements.lineImp[SectionNdx].calculatedKFactors.results.Count > TestNdx && TraxData.measurements.lineImp[SectionNdx].calculatedKFactors.results[TestNdx] != null)
                    {
                        switch (DataNdx)
                        {
                            case 0: // KFactor
                                if (TraxData.measurements.lineImp[SectionNdx].calculatedKFactors.results[TestNdx].kFactor != null)
                                {
                                    int kFactorNum = (int)TraxData.measurements.lineImp[SectionNdx].calculatedKFactors.results[TestNdx].kFactor;
                                    // Codes 0 to 4 become KL, K0, ZL, ZE and Z0; any other code
                                    // gives empty.
                                    switch (kFactorNum)
                                    {
                                        case 0:
                                            rv = "KL";
                                            break;
                                        case 1:
                                            rv = "K0";
                                            break;
                                        case 2:
                                            rv = "ZL";
                                            break;
                                        case 3:
                                            rv = "ZE";
                                            break;
                                        case 4:
                                            rv = "Z0";
                                            break;
                                        default:
                                            rv = "";
                                            break;
                                    }
                                }
                                break;
                            case 1: // ABS
                                if (TraxData.measurements.lineImp[SectionNdx].calculatedKFactors.results[TestNdx].abs != null)
                                    rv = TraxData.measurements.lineImp[SectionNdx].calculatedKFactors.results[TestNdx].abs.ToString();
                                break;
                            case 2: // Phase
                                if (TraxData.measurements.lineImp[SectionNdx].calculatedKFactors.results[TestNdx].phase != null)
                                {
                                    double? outValue = TraxData.measurements.lineImp[SectionNdx].calculatedKFactors.results[TestNdx].phase * (180.0 / Math.PI); // Rad to deg
                                    rv = outValue.ToString();
                                }
                                break;
                        }
                    }
                }
            }
            catch { }
            return rv;
        }

        /// <summary>
        /// Returns line-impedance row values. Voltage and current are stored as complex numbers and
        /// reported as magnitudes, and phase is reported in degrees.
        /// </summary>
        public string GetLineImpData(int SectionNdx, int TestNdx, int DataNdx)
        {
            string rv = "";
            float? outValue = null;
            try {
                if (TraxData.measurements.lineImp != null && TraxData.measurements.lineImp.Count > SectionNdx && TraxData.measurements.lineImp[SectionNdx] != null && TraxData.measurements.lineImp[SectionNdx].results != null && TraxData.measurements.lineImp[SectionNdx].results.Count > TestNdx && TraxData.measurements.lineImp[SectionNdx].results[TestNdx] != null)
                {
                    switch (DataNdx)
                    {
                        case 0: // Voltage
                            if (TraxData.measurements.lineImp[SectionNdx].results[TestNdx].data != null && TraxData.measurements.lineImp[SectionNdx].results[TestNdx].data.voltage != null && TraxData.measurements.lineImp[SectionNdx].results[TestNdx].data.voltage.real != null && TraxData.measurements.lineImp[SectionNdx].results[TestNdx].data.voltage.imag != null)
                            {
                                float numReal = (float)TraxData.measurements.lineImp[SectionNdx].results[TestNdx].data.voltage.real;
                                float numImag = (float)TraxData.measurements.lineImp[SectionNdx].results[TestNdx].data.voltage.imag;
                                // Magnitude from real and imaginary parts: 6 and 8 give 10.
                                outValue = (float)((Math.Sqrt((numReal * numReal) + (numImag * numImag))));
                                rv = outValue.ToString();
                            }
                            break;
                        case 1: // Current
                            if (TraxData.measurements.lineImp[SectionNdx].results[TestNdx].data != null && TraxData.measurements.lineImp[SectionNdx].results[TestNdx].data.current != null && TraxData.measurements.lineImp[SectionNdx].results[TestNdx].data.current.real != null && TraxData.measurements.lineImp[SectionNdx].results[TestNdx].data.current.imag != null)
                            {
                                float numReal = (float)TraxData.measurements.lineImp[SectionNdx].results[TestNdx].data.current.real;
                                float numImag = (float)TraxData.measurements.lineImp[SectionNdx].results[TestNdx].data.current.imag;
                                outValue = (float)((Math.Sqrt((numReal * numReal) + (numImag * numImag))));
                                rv = outValue.ToString();
                            }
                            break;
                        case 2: // R
                            if (TraxData.measurements.lineImp[SectionNdx].results[TestNdx].calculated != null && TraxData.measurements.lineImp[SectionNdx].results[TestNdx].calculated.r != null)
                                rv = TraxData.measurements.lineImp[SectionNdx].results[TestNdx].calculated.r.ToString();
                            break;
                        case 3: // X
                            if (TraxData.measurements.lineImp[SectionNdx].results[TestNdx].calculated != null && TraxData.measurements.lineImp[SectionNdx].results[TestNdx].calculated.x != null)
                                rv = TraxData.measurements.lineImp[SectionNdx].results[TestNdx].calculated.x.ToString();
                            break;
                        case 4: // Z
                            if (TraxData.measurements.lineImp[SectionNdx].results[TestNdx].calculated != null && TraxData.measurements.lineImp[SectionNdx].results[TestNdx].calculated.z != null)
                                rv = TraxData.measurements.lineImp[SectionNdx].results[TestNdx].calculated.z.ToString();
                            break;
                        case 5: // Phase
                            if (TraxData.measurements.lineImp[SectionNdx].results[TestNdx].calculated != null && TraxData.measurements.lineImp[SectionNdx].results[TestNdx].calculated.phaseZ != null)
                            {
                                double? outValue2 = TraxData.measurements.lineImp[SectionNdx].results[TestNdx].calculated.phaseZ * (180.0 / Math.PI); // Rad to deg
                                rv = outValue2.ToString();
                            }
                            break;
                    }
                }
            }
            catch { }
            return rv;
        }

        /// <summary>
        /// True for the listed nr codes. GetCircuitBreakerData treats a reading with one of these
        /// codes, on an objectid containing R, as PIR and blanks it unless the R-Model flag is set.
        /// Every unlisted code, including -1 for a missing nr, gives false.
        /// </summary>
        public bool IsNR_PIR(int nr) // ATP 9981
        {
            /*             
             * Name    Unit	Test mode
             * Close time	ms	Manual, Sequence, Last CO
             * Open time	ms	Manual, Sequence
             * CO time	ms	Manual, Sequence, Sequence, Last CO
             * O-C time	ms	Manual, Sequence, Sequence, Last CO
             * C-O time	ms	Manual, Sequence, Sequence, Last CO
             * PIR_Opn df PMR	%	CCS PIR
             * PIR_Cls df PMR	%	CCS PIR
             * Diff A-B-C	%	Manual
             * Cls df ABC	%	Manual, Sequence, Last CO
             * Opn df ABC	%	Manual, Sequence
             * Opn df M-R A	%	Manual
             * Opn df M-R B	%	Manual
             * Opn df M-R C	%	Manual
             * Cls df M-R A	%	Manual, Sequence, Last CO
             * Cls df M-R B	%	Manual, Sequence, Last CO
             * Cls df M-R C	%	Manual, Sequence, Last CO
             * Bounce Time A	ms	Manual, Sequence, Sequence, Last CO
             * Bounce Time B	ms	Manual, Sequence, Sequence, Last CO
             * Bounce Time C	ms	Manual, Sequence, Sequence, Last CO
             * Cls Bounce Vol A	V	Manual, Sequence, Sequence, Last CO
             * Cls Bounce Vol B	V	Manual, Sequence, Sequence, Last CO
             * Cls Bounce Vol C	V	Manual, Sequence, Sequence, Last CO
             * Opn Bounce Vol A	V	Manual, Sequence, Sequence, Last CO
             * Opn Bounce Vol B	V	Manual, Sequence, Sequence, Last CO
             * Opn Bounce Vol C	V	Manual, Sequence, Sequence, Last CO
             * Close time off bkr	ms	Manual, Sequence, Sequence, Last CO
             * Open time off bkr	ms	Manual, Sequence, Sequence, Last CO
             * Opn time 1	ms   CLOSE_OPEN test (condition analysis Opn and Cls df ABC and M-R)
             * Opn time 2	ms   CLOSE_OPEN test 
             * Peak current	A	Manual, Sequence, Sequence, Last CO
             * Automatic C contr. V	V	Manual, Sequence
             * Sequence C contr. V	V	Manual, Sequence
             */

            bool rv = false;
            switch(nr)
            {
                case 1: // Close Time
                case 4: // Open Time
                case 7: // CO Time
                case 58: // Cls_DF_A_value
                case 59: // Opn_DF_A_value
                case 60: // Bounce_Time_A_Value
                case 61: // Cls_volt_A_value
                case 62: // Opn_volt_A_value
                case 63: // Bounce_Time_B_Value
                case 64: // OC_Time_off_A
                case 74: // Close Time (off module A)
                case 84: // Open_Time_1_A
                case 92: // OC_Time_off_A
                case 100: // CO_Time_off_A
                case 377: // Open Time (off module A)
                    rv = true;
                    break;
                default:
                    rv = false;
                    break;
            }
            return rv;
        }

        /// <summary>
        /// Returns circuit-breaker recording values. RecordingNdx -1 returns the recording count.
        /// Otherwise DataNdx -2 gives the data row count, -1 the entry comment, 0 the operation
        /// text, 1 the recording comment, 2 a row label and 3 a row value with unit, both for row
        /// TestNdx.
        /// </summary>
        public string GetCircuitBreakerData(int SectionNdx, int RecordingNdx, int TestNdx, int DataNdx)
        {
            string rv = "";
            try {
                // A missing recording list returns empty even for the count request, rather than
                // "0".
                if (TraxData.measurements.cb != null && TraxData.measurements.cb.Count > SectionNdx && TraxData.measurements.cb[SectionNdx] != null && TraxData.measurements.cb[SectionNdx].recording != null)
                {
                    if (RecordingNdx == -1) // Num Recordings
                    {
                        int numRecordings = TraxData.measurements.cb[SectionNdx].recording.Count;
                        rv = numRecordings.ToString();
                    } else if (TraxData.measurements.cb[SectionNdx].recording.Count > RecordingNdx && TraxData.measurements.cb[SectionNdx].recording[RecordingNdx] != null)
                    {
                        // R-Model Module: Suppress certain things, like PIR
                        bool rmodel = (TraxData.measurements.cb[SectionNdx].recording[RecordingNdx].settings?.pir?.include == true);

                        // rmodel is true only when settings.pir.include is true; a missing
                        // settings or pir object counts as false.
                        switch(DataNdx)
                        {
                            case -2: // Num data objects
                                if (TraxData.measurements.cb[SectionNdx].recording[RecordingNdx].data != null)
                                {
                                    int numMeasurements = TraxData.measurements.cb[SectionNdx].recording[RecordingNdx].data.Count;
                                    rv = numMeasurements.ToString();
                                }
                                break;
                            case -1: // Comment
                                if (TraxData.measurements.cb[SectionNdx].comment != null && TraxData.measurements.cb[SectionNdx].comment.comment != null)
                                    rv = TraxData.measurements.cb[SectionNdx].comment.comment;
                                break;
                            case 0: // Operation
                                if (TraxData.measurements.cb[SectionNdx].recording[RecordingNdx].settings != null && TraxData.measurements.cb[SectionNdx].recording[RecordingNdx].settings.operation != null)
                                {
                                    // Each letter is expanded in place, so "CO" becomes
                                    // "CloseOpen" and "O,30" becomes "Open,30".
                                    rv = TraxData.measurements.cb[SectionNdx].recording[RecordingNdx].settings.operation;
                                    rv = rv.Replace("O", "Open"); // "O,30" = open with 30ms of coil current flow
                                    rv = rv.Replace("C", "Close"); // "C" = close 
                                }
                                break;
                            case 1: // Comment
                                if (TraxData.measurements.cb[SectionNdx].recording[RecordingNdx].settings != null && TraxData.measurements.cb[SectionNdx].recording[RecordingNdx].settings.comment != null)
                                    rv = TraxData.measurements.cb[SectionNdx].recording[RecordingNdx].settings.comment;
                                break;
                            case 2: // A metric or comment
                                if (TraxData.measurements.cb[SectionNdx].recording[RecordingNdx].data != null && TraxData.measurements.cb[SectionNdx].recording[RecordingNdx].data.Count > TestNdx && TraxData.measurements.cb[SectionNdx].recording[RecordingNdx].data[TestNdx] != null)
                                {
                                    if (TraxData.measurements.cb[SectionNdx].recording[RecordingNdx].data[TestNdx].nr != null)
                                    {
                                        int nr = (int)TraxData.measurements.cb[SectionNdx].recording[RecordingNdx].data[TestNdx].nr;
                                        // Known nr codes map to label templates, where {0} marks a
                                        // per-phase label filled in below. Unknown codes leave the
                                        // label empty.
                                        switch (nr)
                                        {
                                            case 1: rv = "Close time {0}"; break;
                                            case 3: rv = "Close time"; break;
                                            case 4: rv = "Open time {0}"; break;
                                            case 6: rv = "Open time"; break;
                                            case 7: rv = "CO time {0}"; break;
                                            case 9: rv = "CO time"; break;
                                            case 10: rv = "Diff A-B-C"; break;
                                            case 11: rv = "Diff A-B-C"; break;
                                            case 47: rv = "Cls df ABC"; break;
                                            case 48: rv = "Opn df ABC"; break;
                                            case 53: rv = "Pk current"; break;
                                            case 54: rv = "Pk current"; break;
                                            case 58: rv = "Cls df M-R {0}"; break;
                                            case 59: rv = "Opn df M-R {0}"; break;
                                            case 60: rv = "Bounce t {0}"; break;
                                            case 61: rv = "Bounce Time {0}"; break;
                                            case 62: rv = "Cls Bounce {0}"; break;
                                            case 63: rv = "Opn Bounce {0}"; break;
                                            case 64: rv = "O-C time {0}"; break;
                                            case 66: rv = "OC-time"; break;
                                            case 74: rv = "Close time {0}"; break;
                                            case 84: rv = "Opn time 1 {0}"; break;
                                            case 86: rv = "Opn time 1"; break;
                                            case 92: rv = "O-C time {0}"; break;
                                            case 94: rv = "O-C time"; break;
                                            case 100: rv = "C-O time {0}"; break;
                                            case 102: rv = "C-O time"; break;
                                            case 377: rv = "Open time {0}"; break;
                                            case 379: rv = "Open time"; break;
                                            case 404: rv = "C contr. V"; break;
                                            case 405: rv = "O contr. V"; break;
                                            case 392: rv = "Open time 2"; break;
                                        }
                                    }
                                    // Contains("0") detects the {0} placeholder, which is the only
                                    // 0 in any template. Labels with a placeholder and an objectid
                                    // get a phase or resistor suffix; without an objectid the
                                    // placeholder text stays in the label.
                                    if (rv !="" && rv.Contains("0") && TraxData.measurements.cb[SectionNdx].recording[RecordingNdx].data[TestNdx].objectid != null)
                                    {
                                        string objID = TraxData.measurements.cb[SectionNdx].recording[RecordingNdx].data[TestNdx].objectid;
                                        // An R in the objectid marks a resistor channel: hidden
                                        // unless rmodel, otherwise suffixed RA, RB or RC. Other
                                        // channels get A, B or C. The letter tests run in order,
                                        // so an id holding both A and B counts as A, and one
                                        // holding neither counts as C.
                                        if (objID.Contains("R")) 
                                        {
                                            if (!rmodel)
                                                rv = ""; // blank out PIR values unless the R-Model Module is included
                                            else
                                            { 
                                                if (objID.Contains("A")) // Resistor A
                                                    rv = rv.Replace("{0}", "RA");
                                                else if (objID.Contains("B")) // Resistor B
                                                    rv = rv.Replace("{0}", "RB");
                                                else // Resistor C
                                                    rv = rv.Replace("{0}", "RC");
                                            }
                                        }
                                        else
                                        {
                                            if (objID.Contains("A")) // Motor A
                                                rv = rv.Replace("{0}", "A");
                                            else if (objID.Contains("B")) // Motor B
                                                rv = rv.Replace("{0}", "B");
                                            else // Motor C
                                                rv = rv.Replace("{0}", "C");
                                        }
                                    }
                                }
                                break;
                            case 3: // Value or comment                             
                                if (TraxData.measurements.cb[SectionNdx].recording[RecordingNdx].data != null && TraxData.measurements.cb[SectionNdx].recording[RecordingNdx].data.Count > TestNdx && TraxData.measurements.cb[SectionNdx].recording[RecordingNdx].data[TestNdx] != null)
                                {
                                    // PIR readings on resistor channels are blanked without the
                                    // R-Model flag; otherwise value and unit are joined, and
                                    // magnitudes at or below 0.001 are shown as a floor string.
                                    bool isPIR = false;

                                    // Test if this is a PIR measurement, then test if it belongs to the R-Model Module
                                    float nrValue = (TraxData.measurements.cb[SectionNdx].recording[RecordingNdx].data?[TestNdx]?.nr == null ? -1 : (float)TraxData.measurements.cb[SectionNdx].recording[RecordingNdx].data?[TestNdx]?.nr);
                                    if ((TraxData.measurements.cb[SectionNdx].recording[RecordingNdx].data[TestNdx].objectid ?? "").Contains("R") && IsNR_PIR((int)nrValue))
                                    {
                                        isPIR = true;
                                    }

                                    // Both value and unit must be present; a value without a unit,
                                    // or the reverse, gives empty.
                                    if (TraxData.measurements.cb[SectionNdx].recording[RecordingNdx].data[TestNdx].value != null && TraxData.measurements.cb[SectionNdx].recording[RecordingNdx].data[TestNdx].unit != null)
                                    {
                                        if (isPIR == true && !rmodel)
                                        {
                                            rv = ""; // Blank out this PIR reading
                                        }
                                        else
                                        {
                                            // Values of magnitude 0.001 or less, negative ones
                                            // included, print as "< 0.001" plus the unit: 0.0004
                                            // with unit ms becomes "< 0.001 ms", while 12.5 prints
                                            // as "12.5 ms".
                                            if (Math.Abs((float)TraxData.measurements.cb[SectionNdx].recording[RecordingNdx].data[TestNdx].value) > 0.001f)
                                            {
                                                rv = TraxData.measurements.cb[SectionNdx].recording[RecordingNdx].data[TestNdx].value.ToString() + " " + TraxData.measurements.cb[SectionNdx].recording[RecordingNdx].data[TestNdx].unit;                                                
                                            }
                                            else
                                            {
                                                rv = "< 0.001 " + TraxData.measurements.cb[SectionNdx].recording[RecordingNdx].data[TestNdx].unit;
                                            }
                                        
                                        }

                                    }
                                }
                                break;
                        }
                    }
                }
            }
            catch { }
            return rv;
        }

        /// <summary>
        /// Returns OLTC row values: tap data, interpolated tap voltage, resistance, continuity, and
        /// timing intervals from the analysis block.
        /// </summary>
        public string GetOLTCData(int SectionNdx, int TestNdx, int DataNdx)
        {
            string rv = "";
            float? outValue = null;
            try {
                if (TraxData.measurements.oltc != null && TraxData.measurements.oltc.Count > SectionNdx && TraxData.measurements.oltc[SectionNdx] != null && TraxData.measurements.oltc[SectionNdx].results != null && TraxData.measurements.oltc[SectionNdx].results.Count > TestNdx && TraxData.measurements.oltc[SectionNdx].results[TestNdx] != null)
                {
                    switch(DataNdx)
                    {
                        case -1: // Comment
                            if (TraxData.measurements.oltc[SectionNdx].comment != null && TraxData.measurements.oltc[SectionNdx].comment.comment != null)
                                rv = TraxData.measurements.oltc[SectionNdx].comment.comment;
                            break;
                        case 0: // Connection
                            if (TraxData.measurements.oltc[SectionNdx].results[TestNdx].calculated != null && TraxData.measurements.oltc[SectionNdx].results[TestNdx].calculated.connection != null)
                                rv = TraxData.measurements.oltc[SectionNdx].results[TestNdx].calculated.connection;
                            break;
                        case 1: // Tap
                            if (TraxData.measurements.oltc[SectionNdx].results[TestNdx].tapId != null)
                            {
                                if (TraxData.measurements.oltc[SectionNdx].results[TestNdx].tapId.index != null)
                                    rv = TraxData.measurements.oltc[SectionNdx].results[TestNdx].tapId.index.ToString();
                            }
                            break;
                        case 2: // Voltage
                            {
                                int TargetWinding = -1;
                                // The winding comes from the first result and the tap from row
                                // TestNdx, as in GetTTRData. OLTC lists are not pruned, so the
                                // first result is tested for null here; a null tapId on row
                                // TestNdx throws and yields empty.
                                if (TraxData.measurements.oltc[SectionNdx].results[0] != null && TraxData.measurements.oltc[SectionNdx].results[0].tapId != null && TraxData.measurements.oltc[SectionNdx].results[0].tapId.winding != null)
                                {
                                    TargetWinding = (int)TraxData.measurements.oltc[SectionNdx].results[0].tapId.winding;
                                    if (TraxData.transformer.windings != null)
                                    if (TraxData.transformer.windings[TargetWinding] != null)
                                    if (TraxData.transformer.windings[TargetWinding].taps != null)
                                    if (TraxData.transformer.windings[TargetWinding].tapFirstU != null)
                                    if (TraxData.transformer.windings[TargetWinding].tapLastU != null)
                                    {
                                        // Have tap data available for winding, perform interpolation
                                        int numTaps = (int)(float)TraxData.transformer.windings[TargetWinding].taps;
                                        int myTap = (int)TraxData.measurements.oltc[SectionNdx].results[TestNdx].tapId.index;
                                        float startVoltage = (float)TraxData.transformer.windings[TargetWinding].tapFirstU;
                                        float endVoltage = (float)TraxData.transformer.windings[TargetWinding].tapLastU;

                                        // Same interpolation as elsewhere: 9 taps from 100 to 108
                                        // put tap 4 at 100 + 8 / 8 * 3 = 103.
                                        float tapVoltage = numTaps > 1 ? ((endVoltage - startVoltage) / (float)(numTaps - 1) * ((float)(myTap - 1)) + startVoltage) : startVoltage;
                                        rv = tapVoltage.ToString();
                                    }
                                }
                            }
                            break;
                        case 3: // Tap Begin - End
                            // Formatted as "from - to", such as "5 - 6", from the row's tap and
                            // its transition tap.
                            if (TraxData.measurements.oltc[SectionNdx].results[TestNdx].data != null && TraxData.measurements.oltc[SectionNdx].results[TestNdx].tapId != null && TraxData.measurements.oltc[SectionNdx].results[TestNdx].data.transitionTapId != null && TraxData.measurements.oltc[SectionNdx].results[TestNdx].data.transitionTapId.index != null && TraxData.measurements.oltc[SectionNdx].results[TestNdx].tapId.index != null)
                                rv = TraxData.measurements.oltc[SectionNdx].results[TestNdx].tapId.index.ToString() + " - " + TraxData.measurements.oltc[SectionNdx].results[TestNdx].data.transitionTapId.index.ToString();
                            break;
                        case 4: // Current
                            if (TraxData.measurements.oltc[SectionNdx].results[TestNdx].data != null && TraxData.measurements.oltc[SectionNdx].results[TestNdx].data.current != null)
                                rv = TraxData.measurements.oltc[SectionNdx].results[TestNdx].data.current.ToString();
                            break;
                        case 5: // Resistance
                            if (TraxData.measurements.oltc[SectionNdx].results[TestNdx].data != null && TraxData.measurements.oltc[SectionNdx].results[TestNdx].data.current != null && TraxData.measurements.oltc[SectionNdx].results[TestNdx].data.voltage != null && TraxData.measurements.oltc[SectionNdx].results[TestNdx].calculated != null)
                            {
                                // Resistance is voltage over current; the guard requires a
                                // calculated object even though this case does not read it.
                                outValue = TraxData.measurements.oltc[SectionNdx].results[TestNdx].data.voltage / TraxData.measurements.oltc[SectionNdx].results[TestNdx].data.current;
                                rv = outValue.ToString();
                            }
                            break;
                        case 6: // Delta
                            if (TraxData.measurements.oltc[SectionNdx].results[TestNdx].data != null && TraxData.measurements.oltc[SectionNdx].results[TestNdx].data.delta != null)
                                rv = TraxData.measurements.oltc[SectionNdx].results[TestNdx].data.delta.ToString();
                            break;
                        case 7: // Start
                            if (TraxData.measurements.oltc[SectionNdx].results[TestNdx].analysis != null && TraxData.measurements.oltc[SectionNdx].results[TestNdx].analysis.r1 != null)
                                rv = TraxData.measurements.oltc[SectionNdx].results[TestNdx].analysis.r1.ToString();
                            break;
                        case 8: // End
                            if (TraxData.measurements.oltc[SectionNdx].results[TestNdx].analysis != null && TraxData.measurements.oltc[SectionNdx].results[TestNdx].analysis.r2 != null)
                                rv = TraxData.measurements.oltc[SectionNdx].results[TestNdx].analysis.r2.ToString();
                            break;
                        case 9: // T1
                            if (TraxData.measurements.oltc[SectionNdx].results[TestNdx].analysis != null && TraxData.measurements.oltc[SectionNdx].results[TestNdx].analysis.t1 != null)
                                rv = TraxData.measurements.oltc[SectionNdx].results[TestNdx].analysis.t1.ToString();
                            break;
                        case 10: // Total
                            if (TraxData.measurements.oltc[SectionNdx].results[TestNdx].analysis != null && TraxData.measurements.oltc[SectionNdx].results[TestNdx].analysis.t1 != null && TraxData.measurements.oltc[SectionNdx].results[TestNdx].analysis.t2 != null)
                            {
                                // Intervals between analysis timestamps: with t1 10, t2 25, t3 40
                                // and t4 60, Total gives 15, T2 15, T3 20 and T_Total 50.
                                outValue = TraxData.measurements.oltc[SectionNdx].results[TestNdx].analysis.t2 - TraxData.measurements.oltc[SectionNdx].results[TestNdx].analysis.t1;
                                rv = outValue.ToString();
                            }
                            break;
                        case 11: // T2
                            if (TraxData.measurements.oltc[SectionNdx].results[TestNdx].analysis != null && TraxData.measurements.oltc[SectionNdx].results[TestNdx].analysis.t3 != null && TraxData.measurements.oltc[SectionNdx].results[TestNdx].analysis.t2 != null)
                            {
                                outValue = TraxData.measurements.oltc[SectionNdx].results[TestNdx].analysis.t3 - TraxData.measurements.oltc[SectionNdx].results[TestNdx].analysis.t2;
                                rv = outValue.ToString();
                            }
                            break;
                        case 12: // T3
                            if (TraxData.measurements.oltc[SectionNdx].results[TestNdx].analysis != null && TraxData.measurements.oltc[SectionNdx].results[TestNdx].analysis.t3 != null && TraxData.measurements.oltc[SectionNdx].results[TestNdx].analysis.t4 != null)
                            {
                                outValue = TraxData.measurements.oltc[SectionNdx].results[TestNdx].analysis.t4 - TraxData.measurements.oltc[SectionNdx].results[TestNdx].analysis.t3;
                                rv = outValue.ToString();
                            }
                            break;
                        case 13: // T_Total
                            if (TraxData.measurements.oltc[SectionNdx].results[TestNdx].analysis != null && TraxData.measurements.oltc[SectionNdx].results[TestNdx].analysis.t1 != null && TraxData.measurements.oltc[SectionNdx].results[TestNdx].analysis.t4 != null)
                            {
                                outValue = TraxData.measurements.oltc[SectionNdx].results[TestNdx].analysis.t4 - TraxData.measurements.oltc[SectionNdx].results[TestNdx].analysis.t1;
                                rv = outValue.ToString();
                            }
                            break;
                        case 14: // Ripple
                            if (TraxData.measurements.oltc[SectionNdx].results[TestNdx].analysis != null && TraxData.measurements.oltc[SectionNdx].results[TestNdx].analysis.ripple != null)
                                rv = TraxData.measurements.oltc[SectionNdx].results[TestNdx].analysis.ripple.ToString();
                            break;
                        case 15: // Slope
                            if (TraxData.measurements.oltc[SectionNdx].results[TestNdx].analysis != null && TraxData.measurements.oltc[SectionNdx].results[TestNdx].analysis.slope != null)
                                rv = TraxData.measurements.oltc[SectionNdx].results[TestNdx].analysis.slope.ToString();
                            break;
                        case 16: // Continuity 
                            if (TraxData.measurements.oltc[SectionNdx].results[TestNdx].data != null)
                            {
                                // Lower-case true and false here; a missing flag reads as false.
                                if (TraxData.measurements.oltc[SectionNdx].results[TestNdx].data.oltcContinuityOk == true)
                                    rv = "true";
                                else
                                    rv = "false";
                            }
                            break;
                        case 17: // Voltage
                            if (TraxData.measurements.oltc[SectionNdx].results[TestNdx].data != null && TraxData.measurements.oltc[SectionNdx].results[TestNdx].data.voltage != null)
                                rv = TraxData.measurements.oltc[SectionNdx].results[TestNdx].data.voltage.ToString();
                            break;
                    }
                }
            }
            catch { }
            return rv;
        }

        /// <summary>
        /// Returns contact-resistance rows. Resistance (3) is voltage over current: 0.005 and 100
        /// give 0.00005.
        /// </summary>
        public string GetContactResistanceData(int SectionNdx, int TestNdx, int DataNdx)
        {
            string rv = "";
            float? outValue = null;
            try {
                if (TraxData.measurements.cr != null && TraxData.measurements.cr.Count > SectionNdx && TraxData.measurements.cr[SectionNdx] != null && TraxData.measurements.cr[SectionNdx].data != null && TraxData.measurements.cr[SectionNdx].data.Count > TestNdx && TraxData.measurements.cr[SectionNdx].data[TestNdx] != null)
                {
                    switch(DataNdx)
                    {
                        case -1: // Comment
                            if (TraxData.measurements.cr[SectionNdx].comment != null && TraxData.measurements.cr[SectionNdx].comment.comment != null)
                                rv = TraxData.measurements.cr[SectionNdx].comment.comment;
                            break;
                        case 0: // Notes
                            if (TraxData.measurements.cr[SectionNdx].data[TestNdx].notes != null)
                                rv = TraxData.measurements.cr[SectionNdx].data[TestNdx].notes;
                            break;
                        case 1: // Current
                            if (TraxData.measurements.cr[SectionNdx].data[TestNdx].current != null)
                                rv = TraxData.measurements.cr[SectionNdx].data[TestNdx].current.ToString();
                            break;
                        case 2: // Voltage
                            if (TraxData.measurements.cr[SectionNdx].data[TestNdx].voltage != null)
                                rv = TraxData.measurements.cr[SectionNdx].data[TestNdx].voltage.ToString();
                            break;
                        case 3: // Resistance
                            if (TraxData.measurements.cr[SectionNdx].data[TestNdx].current != null && TraxData.measurements.cr[SectionNdx].data[TestNdx].voltage != null)
                            {
                                outValue = TraxData.measurements.cr[SectionNdx].data[TestNdx].voltage / TraxData.measurements.cr[SectionNdx].data[TestNdx].current;
                                rv = outValue.ToString();
                            }
                            break;
                    }
                }
            }
            catch { }
            return rv;
        }

        /// <summary>
        /// Curve point count for a demagnetisation row. DataNdx is not read, and any missing level
        /// in the path gives 0.
        /// </summary>
        public int GetNumDemagCurveValues(int SectionNdx, int TestNdx, int DataNdx)
        {
            int rv = 0;
            try {
                if (TraxData.measurements.deMag != null && TraxData.measurements.deMag.Count > SectionNdx && TraxData.measurements.deMag[SectionNdx] != null && TraxData.measurements.deMag[SectionNdx].testResults != null && TraxData.measurements.deMag[SectionNdx].testResults.Count > TestNdx && TraxData.measurements.deMag[SectionNdx].testResults[TestNdx] != null && TraxData.measurements.deMag[SectionNdx].testResults[TestNdx].data != null && TraxData.measurements.deMag[SectionNdx].testResults[TestNdx].data.curveData != null)
                {
                    rv = TraxData.measurements.deMag[SectionNdx].testResults[TestNdx].data.curveData.Count;
                }
            }
            catch { }
            return rv;
        }
        /// <summary>
        /// Returns demagnetisation row values. Cases 3 and 4 express the before and after values as
        /// percentages of vsMax, and 5 and 6 read curve point CurveDataNdx.
        /// </summary>
        public string GetDeMagData(int SectionNdx, int TestNdx, int DataNdx, int CurveDataNdx)
        {
            string rv = "";
            float? outValue = null;
            try {
                if (TraxData.measurements.deMag != null && TraxData.measurements.deMag.Count > SectionNdx && TraxData.measurements.deMag[SectionNdx] != null && TraxData.measurements.deMag[SectionNdx].testResults != null && TraxData.measurements.deMag[SectionNdx].testResults.Count > TestNdx && TraxData.measurements.deMag[SectionNdx].testResults[TestNdx] != null)
                {
                    switch(DataNdx)
                    {
                        case -1: // Comment
                            if (TraxData.measurements.deMag[SectionNdx].comment != null && TraxData.measurements.deMag[SectionNdx].comment.comment != null)
                                rv = TraxData.measurements.deMag[SectionNdx].comment.comment;
                            break;
                        case 0: // Connection 
                            if (TraxData.measurements.deMag[SectionNdx].testResults[TestNdx].calculated != null && TraxData.measurements.deMag[SectionNdx].testResults[TestNdx].calculated.connection != null)
                                rv = TraxData.measurements.deMag[SectionNdx].testResults[TestNdx].calculated.connection;
                            break;
                        case 1: // Current
                            if (TraxData.measurements.deMag[SectionNdx].testResults[TestNdx].data != null && TraxData.measurements.deMag[SectionNdx].testResults[TestNdx].data.current != null)
                                rv = TraxData.measurements.deMag[SectionNdx].testResults[TestNdx].data.current.ToString();
                            break;
                        case 2: // Time 
                            if (TraxData.measurements.deMag[SectionNdx].testResults[TestNdx].data != null && TraxData.measurements.deMag[SectionNdx].testResults[TestNdx].data.time != null)
                                rv = TraxData.measurements.deMag[SectionNdx].testResults[TestNdx].data.time.ToString();
                            break;
                        case 3: // Initial VS
                            if (TraxData.measurements.deMag[SectionNdx].testResults[TestNdx].data != null && TraxData.measurements.deMag[SectionNdx].testResults[TestNdx].data.vsMax != null && TraxData.measurements.deMag[SectionNdx].testResults[TestNdx].data.vsBefore != null)
                            {
                                // vsBefore 0.8 with vsMax 1.0 gives 80.
                                outValue = ((TraxData.measurements.deMag[SectionNdx].testResults[TestNdx].data.vsBefore / TraxData.measurements.deMag[SectionNdx].testResults[TestNdx].data.vsMax) * 100);
                                rv = outValue.ToString();
                            }
                            break;
                        case 4: // Final VS
                            if (TraxData.measurements.deMag[SectionNdx].testResults[TestNdx].data != null && TraxData.measurements.deMag[SectionNdx].testResults[TestNdx].data.vsMax != null && TraxData.measurements.deMag[SectionNdx].testResults[TestNdx].data.vsAfter != null)
                            {
                                outValue = ((TraxData.measurements.deMag[SectionNdx].testResults[TestNdx].data.vsAfter / TraxData.measurements.deMag[SectionNdx].testResults[TestNdx].data.vsMax) * 100);
                                rv = outValue.ToString();
                            }
                            break;
                        case 5: // Curve energy
                            // CurveDataNdx has no bounds test; a value outside the list throws,
                            // and the catch returns empty. GetNumDemagCurveValues gives the valid
                            // range.
                            if (TraxData.measurements.deMag[SectionNdx].testResults[TestNdx].data != null && TraxData.measurements.deMag[SectionNdx].testResults[TestNdx].data.curveData != null && TraxData.measurements.deMag[SectionNdx].testResults[TestNdx].data.curveData[CurveDataNdx] != null)
                            {
                                if (TraxData.measurements.deMag[SectionNdx].testResults[TestNdx].data.curveData[CurveDataNdx].energy != null)
                                    rv = TraxData.measurements.deMag[SectionNdx].testResults[TestNdx].data.curveData[CurveDataNdx].energy.ToString();
                            }
                            break;
                        case 6: // Curve current
                            if (TraxData.measurements.deMag[SectionNdx].testResults[TestNdx].data != null && TraxData.measurements.deMag[SectionNdx].testResults[TestNdx].data.curveData != null && TraxData.measurements.deMag[SectionNdx].testResults[TestNdx].data.curveData[CurveDataNdx] != null)
                            {
                                if (TraxData.measurements.deMag[SectionNdx].testResults[TestNdx].data.curveData[CurveDataNdx].current != null)
                                    rv = TraxData.measurements.deMag[SectionNdx].testResults[TestNdx].data.curveData[CurveDataNdx].current.ToString();
                            }
                            break;
                    }
                }
            }
            catch { }
            return rv;
        }
        /// <summary>
        /// Returns generator row values: voltage, current, frequency, four channels, two custom
        /// values and notes.
        /// </summary>
        public string GetManualControlData(int SectionNdx, int TestNdx, int DataNdx)
        {
            string rv = "";
            try {
                // Generator lists are not pruned, so the row itself is tested for null here.
                if (TraxData.measurements.generator != null && TraxData.measurements.generator.Count > SectionNdx && TraxData.measurements.generator[SectionNdx] != null && TraxData.measurements.generator[SectionNdx].data != null && TraxData.measurements.generator[SectionNdx].data.Count > TestNdx && TraxData.measurements.generator[SectionNdx].data[TestNdx] != null)
                {
                    switch(DataNdx)
                    {
                        case -1: // Comment
                            if (TraxData.measurements.generator[SectionNdx].comment != null && TraxData.measurements.generator[SectionNdx].comment.comment != null)
                                rv = TraxData.measurements.generator[SectionNdx].comment.comment;
                            break;
                        case 0: // Generator Voltage
                            if (TraxData.measurements.generator[SectionNdx].data[TestNdx].genU != null)
                                rv = TraxData.measurements.generator[SectionNdx].data[TestNdx].genU.ToString();
                            break;
                        case 1: // Generator Current
                            if (TraxData.measurements.generator[SectionNdx].data[TestNdx].genI != null)
                                rv = TraxData.measurements.generator[SectionNdx].data[TestNdx].genI.ToString();
                            break;
                        case 2: // Current Frequency
                            if (TraxData.measurements.generator[SectionNdx].data[TestNdx].frequency != null)
                                rv = TraxData.measurements.generator[SectionNdx].data[TestNdx].frequency.ToString();
                            break;
                        case 3:// Channel 1
                            if (TraxData.measurements.generator[SectionNdx].data[TestNdx].ch1 != null)
                                rv = TraxData.measurements.generator[SectionNdx].data[TestNdx].ch1.ToString();
                            break;
                        case 4: // Channel 2
                            if (TraxData.measurements.generator[SectionNdx].data[TestNdx].ch2 != null)
                                rv = TraxData.measurements.generator[SectionNdx].data[TestNdx].ch2.ToString();
                            break;
                        case 5: // Channel 3
                            if (TraxData.measurements.generator[SectionNdx].data[TestNdx].ch3 != null)
                                rv = TraxData.measurements.generator[SectionNdx].data[TestNdx].ch3.ToString();
                            break;
                        case 6: // Channel 4
                            if (TraxData.measurements.generator[SectionNdx].data[TestNdx].ch4 != null)
                                rv = TraxData.measurements.generator[SectionNdx].data[TestNdx].ch4.ToString();
                            break;
                        case 7: // Custom 1
                            if (TraxData.measurements.generator[SectionNdx].data[TestNdx].custom1 != null)
                                rv = TraxData.measurements.generator[SectionNdx].data[TestNdx].custom1.ToString();
                            break;
                        case 8: // Custom2
                            if (TraxData.measurements.generator[SectionNdx].data[TestNdx].custom2 != null)
                                rv = TraxData.measurements.generator[SectionNdx].data[TestNdx].custom2.ToString();
                            break;
                        case 9: // Notes
                            if (TraxData.measurements.generator[SectionNdx].data[TestNdx].notes != null)
                                rv = TraxData.measurements.generator[SectionNdx].data[TestNdx].notes;
                            break;
                    }
                }
            }
            catch { }
            return rv;
        }

        /// <summary>
        /// Prunes null rows and rows without data from six lists: ctKnee, ctRatioI, ctRatioU,
        /// ctwrm, ttr and excitation. The other lists keep their null rows, and the getters handle
        /// those with their own tests. Any exception stops the pruning where it occurred and is
        /// swallowed.
        /// </summary>
        public void RemoveNullMeasurementData()
        {
            try {
                if (TraxData.measurements != null)
                {
                    if (TraxData.measurements.ctKnee != null)
                    {
                        for (int i = 0; i < TraxData.measurements.ctKnee.Count; i++)
                        {
                            // The list is edited in place, so writing it back stores the same
                            // reference; the ttr and excitation loops below leave out the
                            // write-back with the same effect.
                            List<TestResult3> resultList = TraxData.measurements.ctKnee[i].testResults;
                            RemoveNullDataFromList(ref resultList);
                            TraxData.measurements.ctKnee[i].testResults = resultList;
                        }
                    }
                    if (TraxData.measurements.ctRatioI != null)
                    {
                        for (int i = 0; i < TraxData.measurements.ctRatioI.Count; i++)
                        {
                            List<TestResult2> resultList = TraxData.measurements.ctRatioI[i].testResults;
                            RemoveNullDataFromList(ref resultList);
                            TraxData.measurements.ctRatioI[i].testResults = resultList;
                        }
                    }
                    if (TraxData.measurements.ctRatioU != null)
                    {
                        for (int i = 0; i < TraxData.measurements.ctRatioU.Count; i++)
                        {
                            List<TestResult2> resultList = TraxData.measurements.ctRatioU[i].testResults;
                            RemoveNullDataFromList(ref resultList);
                            TraxData.measurements.ctRatioU[i].testResults = resultList;
                        }
                    }
                    if (TraxData.measurements.ctwrm != null)
                    {
                        for (int i = 0; i < TraxData.measurements.ctwrm.Count; i++)
                        {
                            List<TestResult> resultList = TraxData.measurements.ctwrm[i].testResults;
                            RemoveNullDataFromList(ref resultList);
                            TraxData.measurements.ctwrm[i].testResults = resultList;
                        }
                    }
                    if (TraxData.measurements.ttr != null)
                    {
                        for (int i = 0; i < TraxData.measurements.ttr.Count; i++)
                        {
                            List<Result> resultList = TraxData.measurements.ttr[i].results;
                            RemoveNullDataFromList(ref resultList);
                        }
                    }
                    if (TraxData.measurements.excitation != null)
                    {
                        for (int i = 0; i < TraxData.measurements.excitation.Count; i++)
                        {
                            List<Result3> resultList = TraxData.measurements.excitation[i].results;
                            RemoveNullDataFromList(ref resultList);
                        }
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Removes, in place, every null entry and every entry whose data is null, keeping the rest
        /// in order: [a, null, b with null data, c] becomes [a, c]. A null list is left unchanged.
        /// </summary>
        public void RemoveNullDataFromList(ref List<TestResult> resultList)
        {
            if (resultList != null)
            {
                for (int i = 0; i < resultList.Count; i++)
                {
                    if (resultList[i] == null)
                    {
                        resultList.RemoveAt(i);
                        // Stepping back re-examines slot i, which now holds the next element;
                        // without it, two bad entries in a row would leave the second in place.
                        i--;
                    }
                    else if (resultList[i].data == null)
                    {
                        resultList.RemoveAt(i);
                        i--;
                    }
                }
            }
        }

        /// <summary>
        /// Same pruning for TestResult2 rows, which RemoveNullMeasurementData applies to both CT
        /// ratio lists.
        /// </summary>
        public void RemoveNullDataFromList(ref List<TestResult2> resultList)
        {
            if (resultList != null)
            {
                for (int i = 0; i < resultList.Count; i++)
                {
                    if (resultList[i] == null)
                    {
                        resultList.RemoveAt(i);
                        i--;
                    }
                    else if (resultList[i].data == null)
                    {
                        resultList.RemoveAt(i);
                        i--;
                    }
                }
            }
        }

        /// <summary>
        /// Same pruning for TestResult3 rows, which RemoveNullMeasurementData applies to the ctKnee
        /// lists.
        /// </summary>
        public void RemoveNullDataFromList(ref List<TestResult3> resultList)
        {
            if (resultList != null)
            {
                for (int i = 0; i < resultList.Count; i++)
                {
                    if (resultList[i] == null)
                    {
                        resultList.RemoveAt(i);
                        i--;
                    }
                    else if (resultList[i].data == null)
                    {
                        resultList.RemoveAt(i);
                        i--;
                    }
                }
            }
        }

        /// <summary>
        /// Same pruning rule for TestResult4 rows: null entries and entries without data are
        /// removed in place.
        /// </summary>
        public void RemoveNullDataFromList(ref List<TestResult4> resultList)
        {
            if (resultList != null)
            {
                for (int i = 0; i < resultList.Count; i++)
                {
                    if (resultList[i] == null)
                    {
                        resultList.RemoveAt(i);
                        i--;
                    }
                    else if (resultList[i].data == null)
                    {
                        resultList.RemoveAt(i);
                        i--;
                    }
                }
            }
        }

        /// <summary>
        /// Same pruning for Result rows, which RemoveNullMeasurementData applies to the ttr lists.
        /// </summary>
        public void RemoveNullDataFromList(ref List<Result> resultList)
        {
            if (resultList != null)
            {
                for (int i = 0; i < resultList.Count; i++)
                {
                    if (resultList[i] == null)
                    {
                        resultList.RemoveAt(i);
                        i--;
                    }
                    else if (resultList[i].data == null)
                    {
                        resultList.RemoveAt(i);
                        i--;
                    }
                }
            }
        }

        /// <summary>
        /// Same pruning rule for Result2 rows, with the same in-place removal and step-back.
        /// </summary>
        public void RemoveNullDataFromList(ref List<Result2> resultList)
        {
            if (resultList != null)
            {
                for (int i = 0; i < resultList.Count; i++)
                {
                    if (resultList[i] == null)
                    {
                        resultList.RemoveAt(i);
                        i--;
                    }
                    else if (resultList[i].data == null)
                    {
                        resultList.RemoveAt(i);
                        i--;
                    }
                }
            }
        }

        /// <summary>
        /// Same pruning for Result3 rows, which RemoveNullMeasurementData applies to the excitation
        /// lists.
        /// </summary>
        public void RemoveNullDataFromList(ref List<Result3> resultList)
        {
            if (resultList != null)
            {
                for (int i = 0; i < resultList.Count; i++)
                {
                    if (resultList[i] == null)
                    {
                        resultList.RemoveAt(i);
                        i--;
                    }
                    else if (resultList[i].data == null)
                    {
                        resultList.RemoveAt(i);
                        i--;
                    }
                }
            }
        }



        /// <summary>
        /// Called by ParseJSONData after deserialization. Only the measurement lists are cleaned;
        /// asset, nameplate and edit data pass through unchanged.
        /// </summary>
        public void RemoveNullTraxData()
        {
            RemoveNullMeasurementData();
        }
    }
}
