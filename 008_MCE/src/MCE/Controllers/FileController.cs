/*
 * Converts the test object held by a TestObjectController into an indented BEGIN/END block text
 * format, and reads that format back into the same model. Saving runs GenerateSavingFile, which
 * clears the output buffer and has GenerateFile append a DEVICE block, a DISTANCE block (with
 * nested ZONE, SHAPE or MHOSHAPE, and DEFAULTS blocks) and an optional OVERCURRENT block; SaveFile
 * then writes the text to a remembered path or to one chosen in a dialog. Opening takes two calls
 * in order: OpenFromFile reads the chosen file into a buffer, then ParseOpenFile cuts that text
 * into sections with ParseSections, splits each row into tokens and writes them to the model.
 * ParseOpenFile creates zones and shapes through the AddZone and AddShape callbacks, which the
 * caller must assign first. The two string buffers and the save path are the state these calls
 * share, while GenerateParamStrings separately encodes each zone as a slash-and-pipe string with
 * its fault category and grounding factor values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.IO;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
namespace MCE.Controllers
{
    /// <summary>
    /// Holds one text buffer for output, one for input and the last save path, so a single instance
    /// can serve repeated saves and opens for the same controller.
    /// </summary>
    class FileController
    {
        /// <summary>
        /// Output buffer that every Add...Block method appends to. Only Clear resets it, so running
        /// GenerateFile twice without Clear yields the file text twice.
        /// </summary>
        private string m_FileContentToBeSaved = "";
        /// <summary>
        /// Raw text of the last opened file. OpenFromFile fills it and ParseOpenFile consumes it;
        /// it stays empty until a file has been read.
        /// </summary>
        private string m_FileContentToBeOpened = "";
        /// <summary>
        /// Destination for saves made without a dialog. An empty value makes SaveFileOrToAFile fall
        /// back to the save dialog.
        /// </summary>
        private string m_FileSavePath = "";
        private TestObjectController m_MainTestObject;
        /// <summary>
        /// Formatting tokens: the number of tabs gives the nesting depth, sp separates a keyword
        /// from its value and cm separates several values on one row. The parser splits rows on any
        /// space, comma or tab and splits lines on newlines, so the exact widths do not matter when
        /// reading.
        /// </summary>
        private string tab = "\t";
        private string nl = Environment.NewLine;
        private string sp = "    ";
        private string cm = ", ";

        /// <summary>
        /// Callback that creates a zone in the caller and returns its new ID. ParseOpenFile calls
        /// it once per ZONE block with (true, false), and it must be assigned first, because
        /// invoking a null delegate throws.
        /// </summary>
        public Func<bool, bool, int> AddZone;
        /// <summary>
        /// Callback that creates a shape in the given zone and panel and returns the shape ID.
        /// ParseOpenFile passes false for LINE, LINEP, ARC and ARCP rows, and true for the single
        /// shape it builds from a MHOSHAPE block.
        /// </summary>
        public Func<int, WrapPanel, bool, int> AddShape;

        /// <summary>
        /// Stores the controller whose MainTestObject model every generation and parsing method
        /// here reads and writes.
        /// </summary>
        public FileController(TestObjectController TestObject)
        {
            m_MainTestObject = TestObject;
        }

        /// <summary>
        /// Replacing the controller sends later saves and parses to another model; the buffers and
        /// the save path are left as they are.
        /// </summary>
        public TestObjectController MainTestObject 
        {
            get { return m_MainTestObject; }
            set { m_MainTestObject = value; }
        }

        /// <summary>
        /// Set by SaveToAFile and OpenFromFile. Assigning an empty string makes the next
        /// SaveFileOrToAFile call show the dialog again.
        /// </summary>
        public string FileSavePath
        {
            get { return m_FileSavePath; }
            set { m_FileSavePath = value; }
        }

        /// <summary>
        /// Appends the whole file to the output buffer and returns the buffer, so callers that need
        /// a fresh file use GenerateSavingFile, which clears it first. Blocks are written in the
        /// order DEVICE, DISTANCE, then OVERCURRENT, all inside TESTOBJECT.
        /// </summary>
        public string GenerateFile()
        {
            m_FileContentToBeSaved += "BEGIN TESTOBJECT" + nl;
            AddDeviceBlock();
            AddDistanceBlock();
            // The OVERCURRENT block is written only when at least one overcurrent line is stored.
            // ParseOpenFile yields an empty list when the block is missing, so an empty list
            // round-trips as no block.
            if (m_MainTestObject.MainTestObject.OvercurrentParams.Count > 0)
            {
                AddOvercurrentBlock();
            }
            m_FileContentToBeSaved += "END TESTOBJECT";
            m_FileContentToBeSaved += nl;
            return m_FileContentToBeSaved;
        }

        /// <summary>
        /// Empties both buffers but keeps the save path, so after a file is opened, later saves
        /// still go to it.
        /// </summary>
        public void Clear()
        {
            m_FileContentToBeSaved = string.Empty;
            m_FileContentToBeOpened = string.Empty;
        }

        /// <summary>
        /// Writes the pass-through DeviceParams lines first, then the six rated values. Each rated
        /// value is held as text, run through SuffixStringToDouble and printed with the invariant
        /// culture, so a decimal point is used, never a comma; this matters because the parser
        /// splits rows on commas.
        /// </summary>
        private void AddDeviceBlock()
        {
            m_FileContentToBeSaved += tab + "BEGIN DEVICE" + nl;
            // DeviceParams holds device rows whose keyword ParseOpenFile did not recognise. They
            // are copied back verbatim, so unknown settings survive a load followed by a save.
            foreach (string line in m_MainTestObject.MainTestObject.DeviceParams)
            {
                m_FileContentToBeSaved += tab + tab + line + nl;
            }
            m_FileContentToBeSaved += tab + tab + "VMAX-LL" + sp;
            m_FileContentToBeSaved += _HELPERS.SuffixStringToDouble(m_MainTestObject.MainTestObject.dVMAX_LL).ToString(CultureInfo.InvariantCulture) + nl;
            m_FileContentToBeSaved += tab + tab + "VPRIM-LL" + sp;
            m_FileContentToBeSaved += _HELPERS.SuffixStringToDouble(m_MainTestObject.MainTestObject.dVPRIM_LL).ToString(CultureInfo.InvariantCulture) + nl;
            m_FileContentToBeSaved += tab + tab + "VNOM" + sp;
            m_FileContentToBeSaved += _HELPERS.SuffixStringToDouble(m_MainTestObject.MainTestObject.dVNOM).ToString(CultureInfo.InvariantCulture) + nl;
            m_FileContentToBeSaved += tab + tab + "IMAX" + sp;
            m_FileContentToBeSaved += _HELPERS.SuffixStringToDouble(m_MainTestObject.MainTestObject.dIMAX).ToString(CultureInfo.InvariantCulture) + nl;
            m_FileContentToBeSaved += tab + tab + "IPRIM" + sp;
            m_FileContentToBeSaved += _HELPERS.SuffixStringToDouble(m_MainTestObject.MainTestObject.dIPRIM).ToString(CultureInfo.InvariantCulture) + nl;
            m_FileContentToBeSaved += tab + tab + "INOM" + sp;
            m_FileContentToBeSaved += _HELPERS.SuffixStringToDouble(m_MainTestObject.MainTestObject.dINOM).ToString(CultureInfo.InvariantCulture) + nl;
            m_FileContentToBeSaved += tab + "END DEVICE" + nl;
        }

        /// <summary>
        /// Copies the stored overcurrent lines verbatim between BEGIN and END markers, one tab
        /// deeper. Neither writing nor reading interprets any field of them.
        /// </summary>
        private void AddOvercurrentBlock()
        {
            m_FileContentToBeSaved += tab + "BEGIN OVERCURRENT" + nl;
            foreach (string line in m_MainTestObject.MainTestObject.OvercurrentParams)
            {
                m_FileContentToBeSaved += tab + tab + line + nl;
            }
            m_FileContentToBeSaved += tab + "END OVERCURRENT" + nl;
        }

        /// <summary>
        /// Writes the distance-level settings, then the zone blocks, then an optional DEFAULTS
        /// block, all before END DISTANCE. The settings must come before the first nested BEGIN,
        /// because ParseOpenFile treats only the text preceding the first "BEGIN" inside the
        /// section as distance settings.
        /// </summary>
        private void AddDistanceBlock()
        {
            m_FileContentToBeSaved += tab + "BEGIN DISTANCE" + nl;
            // DistanceParams are rows the parser did not recognise, copied back unchanged.
            foreach (string line in m_MainTestObject.MainTestObject.DistanceParams)
            {
                m_FileContentToBeSaved += tab + tab + line + nl;
            }
            // GroundingFactors selects one grounding-factor row: 0 writes the KL magnitude and
            // angle, 1 writes RE/RL and XE/XL, and 2 writes the Z0/Z1 magnitude and angle; any
            // other value writes no row. On reading, the keyword found sets GroundingFactors back
            // to the same number.
            switch (m_MainTestObject.MainTestObject.GroundingFactors)
            {
                case 0:
                    m_FileContentToBeSaved += tab + tab + "KL" + sp;
                    m_FileContentToBeSaved += _HELPERS.SuffixStringToDouble(m_MainTestObject.MainTestObject.dKL_Mag).ToString(CultureInfo.InvariantCulture) + cm;
                    // Angle fields are already doubles and are printed directly, while magnitudes
                    // are text converted through SuffixStringToDouble.
                    m_FileContentToBeSaved += m_MainTestObject.MainTestObject.dKL_Angle.ToString(CultureInfo.InvariantCulture) + nl;
                    break;
                case 1:
                    m_FileContentToBeSaved += tab + tab + "RERL_XEXL" + sp;
                    m_FileContentToBeSaved += _HELPERS.SuffixStringToDouble(m_MainTestObject.MainTestObject.dRERL).ToString(CultureInfo.InvariantCulture) + cm;
                    m_FileContentToBeSaved += _HELPERS.SuffixStringToDouble(m_MainTestObject.MainTestObject.dXEXL).ToString(CultureInfo.InvariantCulture) + nl;
                    break;
                case 2:
                    m_FileContentToBeSaved += tab + tab + "Z0Z1" + sp;
                    m_FileContentToBeSaved += _HELPERS.SuffixStringToDouble(m_MainTestObject.MainTestObject.dZ0Z1_Mag).ToString(CultureInfo.InvariantCulture) + cm;
                    m_FileContentToBeSaved += m_MainTestObject.MainTestObject.dZ0Z1_Angle.ToString(CultureInfo.InvariantCulture) + nl;
                    break;
            }
            // Booleans are written as YES or NO; the parser treats exactly "YES" as true and
            // anything else as false.
            string ARCRES = m_MainTestObject.MainTestObject.bARCRES ? "YES" : "NO";
            m_FileContentToBeSaved += tab + tab + "ARCRES" + sp + ARCRES + nl;
            // TTOLREL and ZTOLREL are stored as doubles and printed directly; the other tolerances
            // are text converted on output.
            m_FileContentToBeSaved += tab + tab + "TTOLREL" + sp;
            m_FileContentToBeSaved += m_MainTestObject.MainTestObject.dTTOLREL.ToString(CultureInfo.InvariantCulture) + nl;
            m_FileContentToBeSaved += tab + tab + "ZTOLREL" + sp;
            m_FileContentToBeSaved += m_MainTestObject.MainTestObject.dZTOLREL.ToString(CultureInfo.InvariantCulture) + nl;
            m_FileContentToBeSaved += tab + tab + "TTOLPLUS" + sp;
            m_FileContentToBeSaved += _HELPERS.SuffixStringToDouble(m_MainTestObject.MainTestObject.dTTOLPLUS).ToString(CultureInfo.InvariantCulture) + nl;
            m_FileContentToBeSaved += tab + tab + "TTOLMINUS" + sp;
            m_FileContentToBeSaved += _HELPERS.SuffixStringToDouble(m_MainTestObject.MainTestObject.dTTOLMINUS).ToString(CultureInfo.InvariantCulture) + nl;
            m_FileContentToBeSaved += tab + tab + "ZTOLABS" + sp;
            m_FileContentToBeSaved += _HELPERS.SuffixStringToDouble(m_MainTestObject.MainTestObject.dZTOLABS).ToString(CultureInfo.InvariantCulture) + nl;
            string IMPPRIM = m_MainTestObject.MainTestObject.bIMPPRIM ? "YES" : "NO";
            m_FileContentToBeSaved += tab + tab + "IMPPRIM" + sp + IMPPRIM + nl;
            string IMPCORR = m_MainTestObject.MainTestObject.bIMPCORR ? "YES" : "NO";
            m_FileContentToBeSaved += tab + tab + "IMPCORR" + sp + IMPCORR + nl;
            m_FileContentToBeSaved += tab + tab + "LINELENGTH" + sp;
            m_FileContentToBeSaved += _HELPERS.SuffixStringToDouble(m_MainTestObject.MainTestObject.dLINELENGTH).ToString(CultureInfo.InvariantCulture) + nl;
            m_FileContentToBeSaved += tab + tab + "LINEANGLE" + sp;
            m_FileContentToBeSaved += _HELPERS.SuffixStringToDouble(m_MainTestObject.MainTestObject.dLINEANGLE).ToString(CultureInfo.InvariantCulture) + nl;
            // PTCONN and CTSTARPOINT write LINE for 0 and BUS for any other value. The value
            // follows two further tabs, which the parser discards as separators, so the row still
            // reads back as a keyword and a value.
            m_FileContentToBeSaved += tab + tab + "PTCONN" + sp;
            string PTCONN = (m_MainTestObject.MainTestObject.PTCONN == 0) ? "LINE" : "BUS";
            m_FileContentToBeSaved += tab + tab + PTCONN + nl;
            m_FileContentToBeSaved += tab + tab + "CTSTARPOINT" + sp;
            string CTSTARPOINT = (m_MainTestObject.MainTestObject.CTSTARPOINT == 0) ? "LINE" : "BUS";
            m_FileContentToBeSaved += tab + tab + CTSTARPOINT + nl;
            // Zones are nested inside the distance block, so ParseOpenFile looks for them only
            // within the distance section text.
            AddZoneBlock();
            // DEFAULTS is written only when the list has lines and its first line is non-empty, so
            // a list holding only an empty string produces no block.
            if (m_MainTestObject.MainTestObject.DistanceDefaultsParams.Count > 0 && m_MainTestObject.MainTestObject.DistanceDefaultsParams[0].Length > 0)
            {
                AddDefaultsBlock();
            }
            m_FileContentToBeSaved += tab + "END DISTANCE" + nl;
        }

        /// <summary>
        /// Emits one ZONE block per zone in ZoneIDsInOrderedList order and numbers them from 1 in
        /// INDEX. The reader ignores INDEX and recreates zones in the order their blocks appear,
        /// which is this same order.
        /// </summary>
        private void AddZoneBlock()
        {
            int Index = 1;
            foreach (int ZoneID in m_MainTestObject.MainTestObject.ZoneIDsInOrderedList)
            {
                // Each ID is resolved through GetZone, so the ordered ID list decides the output
                // order while the zone objects supply the data.
                Models.Zone TempZone = m_MainTestObject.MainTestObject.GetZone(ZoneID);
                bool hasShapeMho = false;
                // A zone holding any MHO shape is written as a MHOSHAPE block instead of a SHAPE
                // block, so one zone's output is never a mix of both forms.
                foreach (int ShapeID in TempZone.ShapeIDsInOrderedList)
                {
                    if (TempZone.GetShape(ShapeID).eType == (int)Models.eShapeTypes.MHO)
                    {
                        hasShapeMho = true;
                    }
                }
                m_FileContentToBeSaved += tab + tab + "BEGIN ZONE" + nl;
                m_FileContentToBeSaved += tab + tab + tab + "INDEX" + sp + Index.ToString() + nl;
                // Enum.GetName turns the stored integer back into the member name that
                // Enum.TryParse reads on load. An integer with no named member yields null, which
                // concatenates as an empty value.
                m_FileContentToBeSaved += tab + tab + tab + "TYPE" + sp + Enum.GetName(typeof(Models.eDistanceTypes), TempZone.DistanceType) + nl;
                m_FileContentToBeSaved += tab + tab + tab + "FAULTLOOP" + sp + Enum.GetName(typeof(Models.eFaultLoops), TempZone.FaultLoop) + nl;
                // The label is quoted so SplitStringBySpaceComma can keep a label containing
                // spaces or commas as one value; the parser strips the quotes. For example, LABEL
                // "Zone 1" reads back as Zone 1.
                m_FileContentToBeSaved += tab + tab + tab + "LABEL" + sp + "\"" + TempZone.Label + "\"" + nl;
                m_FileContentToBeSaved += tab + tab + tab + "TRIPTIME" + sp + _HELPERS.SuffixStringToDouble(TempZone.dTripTime).ToString(CultureInfo.InvariantCulture) + nl;
                string Active = TempZone.IsActive ? "YES" : "NO";
                m_FileContentToBeSaved += tab + tab + tab + "ACTIVE" + sp + Active + nl;
                if (hasShapeMho)
                {
                    AddMhoShapeBlock(TempZone);
                }
                else
                {
                    AddShapeBlock(TempZone);
                }
                m_FileContentToBeSaved += tab + tab + "END ZONE" + nl;
                Index++;
            }
        }

        /// <summary>
        /// Writes one row per shape in ordered-list order, then the zone-wide AUTOCLOSE and INVERT
        /// rows. Each shape row is a keyword, its values each followed by ", ", and finally LEFT or
        /// RIGHT for that shape's own inversion. Example: a LINE at 1, 2 with angle 45 that is not
        /// inverted becomes LINE, four spaces, then "1, 2, 45, LEFT".
        /// </summary>
        private void AddShapeBlock(Models.Zone zone)
        {
            m_FileContentToBeSaved += tab + tab + tab + "BEGIN SHAPE" + nl;
            foreach (int ShapeID in zone.ShapeIDsInOrderedList)
            {
                var CurrentShape = zone.GetShape(ShapeID);
                // RIGHT marks an inverted shape and LEFT a normal one; the parser treats anything
                // other than LEFT as inverted.
                string INVERT = CurrentShape.bIsInverted ? "RIGHT" : "LEFT";

                // The chain first tests LINE or ARC, then separately tests LINEP or ARCP. Each
                // shape matches at most one branch, and a type that matches none still gets its
                // LEFT/RIGHT token and newline.
                if (CurrentShape.eType == (int)Models.eShapeTypes.LINE)
                {
                    m_FileContentToBeSaved += tab + tab + tab + tab + "LINE" + sp +
                        _HELPERS.SuffixStringToDouble(CurrentShape.dLineX).ToString(CultureInfo.InvariantCulture) + cm +
                        _HELPERS.SuffixStringToDouble(CurrentShape.dLineY).ToString(CultureInfo.InvariantCulture) + cm +
                        CurrentShape.dLineAngle.ToString(CultureInfo.InvariantCulture) + cm;
                }
                else if (CurrentShape.eType == (int)Models.eShapeTypes.ARC)
                {
                    // Direction 0 is written as CCW and any other value as CW; reading maps CCW
                    // back to 0 and anything else to 1.
                    string DIRECTION = (CurrentShape.bArcDirection == 0) ? "CCW" : "CW";
                    m_FileContentToBeSaved += tab + tab + tab + tab + "ARC" + sp +
                        _HELPERS.SuffixStringToDouble(CurrentShape.dArcX).ToString(CultureInfo.InvariantCulture) + cm +
                        _HELPERS.SuffixStringToDouble(CurrentShape.dArcY).ToString(CultureInfo.InvariantCulture) + cm +
                        _HELPERS.SuffixStringToDouble(CurrentShape.dArcRadius).ToString(CultureInfo.InvariantCulture) + cm +
                        CurrentShape.dArcStartAngle.ToString(CultureInfo.InvariantCulture) + cm +
                        CurrentShape.dArcEndAngle.ToString(CultureInfo.InvariantCulture) + cm +
                        DIRECTION + cm;
                }
                if (CurrentShape.eType == (int)Models.eShapeTypes.LINEP)
                {
                    // LINEP rows hold a magnitude (text converted on output) followed by two
                    // angles printed as stored doubles.
                    m_FileContentToBeSaved += tab + tab + tab + tab + "LINEP" + sp +
                        _HELPERS.SuffixStringToDouble(CurrentShape.dLinePZ).ToString(CultureInfo.InvariantCulture) + cm +
                        CurrentShape.dLinePPhi.ToString(CultureInfo.InvariantCulture) + cm +
                        CurrentShape.dLinePAngle.ToString(CultureInfo.InvariantCulture) + cm;
                }
                else if (CurrentShape.eType == (int)Models.eShapeTypes.ARCP)
                {
                    string DIRECTION = (CurrentShape.bArcPDirection == 0) ? "CCW" : "CW";
                    // ARCP mirrors ARC, except that its centre is given as a magnitude and an
                    // angle rather than X and Y.
                    m_FileContentToBeSaved += tab + tab + tab + tab + "ARCP" + sp +
                        _HELPERS.SuffixStringToDouble(CurrentShape.dArcPZ).ToString(CultureInfo.InvariantCulture) + cm +
                        CurrentShape.dArcPPhi.ToString(CultureInfo.InvariantCulture) + cm +
                        _HELPERS.SuffixStringToDouble(CurrentShape.dArcPRadius).ToString(CultureInfo.InvariantCulture) + cm +
                        CurrentShape.dArcPStartAngle.ToString(CultureInfo.InvariantCulture) + cm +
                        CurrentShape.dArcPEndAngle.ToString(CultureInfo.InvariantCulture) + cm +
                        DIRECTION + cm;
                }
                // The inversion token ends each shape row, after the separator that follows the
                // last value.
                m_FileContentToBeSaved += INVERT + nl;
            }
            // These zone-wide flags come after all shape rows. The parser recognises them because
            // their first token is not a shape keyword.
            string AUTOCLOSE = zone.bIsAutoClose ? "YES" : "NO";
            string INVERTALL = zone.bIsInvertAll ? "YES" : "NO";
            m_FileContentToBeSaved += tab + tab + tab + tab + "AUTOCLOSE" + sp + AUTOCLOSE + nl;
            m_FileContentToBeSaved += tab + tab + tab + tab + "INVERT" + sp + INVERTALL + nl;
            m_FileContentToBeSaved += tab + tab + tab + "END SHAPE" + nl;
        }

        /// <summary>
        /// Because of the break, only the first MHO shape's angle, reach and offset are written,
        /// followed by the zone-wide INVERT flag. ParseOpenFile rebuilds exactly one MHO shape per
        /// zone from this block.
        /// </summary>
        private void AddMhoShapeBlock(Models.Zone zone)
        {
            m_FileContentToBeSaved += tab + tab + tab + "BEGIN MHOSHAPE" + nl;
            foreach (int ShapeID in zone.ShapeIDsInOrderedList)
            {
                var CurrentShape = zone.GetShape(ShapeID);
                if (CurrentShape.eType == (int)Models.eShapeTypes.MHO)
                {
                    m_FileContentToBeSaved += tab + tab + tab + tab + "ANGLE" + sp +
                        CurrentShape.dMhoAngle.ToString(CultureInfo.InvariantCulture) + nl;
                    m_FileContentToBeSaved += tab + tab + tab + tab + "REACH" + sp +
                        _HELPERS.SuffixStringToDouble(CurrentShape.dMhoReach).ToString(CultureInfo.InvariantCulture) + nl;
                    m_FileContentToBeSaved += tab + tab + tab + tab + "OFFSET" + sp +
                        _HELPERS.SuffixStringToDouble(CurrentShape.dMhoOffset).ToString(CultureInfo.InvariantCulture) + nl;
                    break;
                }
            }
            // MHOSHAPE has no AUTOCLOSE row; INVERT here maps to the zone's bIsInvertAll, just
            // like the INVERT row in SHAPE.
            string INVERTALL = zone.bIsInvertAll ? "YES" : "NO";
            m_FileContentToBeSaved += tab + tab + tab + tab + "INVERT" + sp + INVERTALL + nl;
            m_FileContentToBeSaved += tab + tab + tab + "END MHOSHAPE" + nl;
        }

        /// <summary>
        /// Default lines are copied verbatim, three tabs deep. ParseOpenFile looks for this block
        /// only inside the DISTANCE section and replaces DistanceDefaultsParams with its trimmed
        /// lines.
        /// </summary>
        private void AddDefaultsBlock()
        {
            m_FileContentToBeSaved += tab + tab + "BEGIN DEFAULTS" + nl;
            foreach (string line in m_MainTestObject.MainTestObject.DistanceDefaultsParams)
            {
                m_FileContentToBeSaved += tab + tab + tab + line + nl;
            }
            m_FileContentToBeSaved += tab + tab + "END DEFAULTS" + nl;
        }

        /// <summary>
        /// Clearing first keeps repeated saves from concatenating earlier output; it also empties
        /// the opened-file buffer.
        /// </summary>
        public string GenerateSavingFile()
        {
            Clear();
            return GenerateFile();
        }

        /// <summary>
        /// The first save, with an empty path, asks for a file name; later saves overwrite the
        /// remembered path without asking.
        /// </summary>
        public void SaveFileOrToAFile()
        {
            if (string.IsNullOrEmpty(m_FileSavePath))
            {
                SaveToAFile();
            }
            else
            {
                string file_to_be_wrriten = GenerateSavingFile();
                SaveFile(m_FileSavePath, file_to_be_wrriten);
            }
        }

        /// <summary>
        /// The content is generated before the dialog opens, so cancelling discards it and leaves
        /// the save path unchanged. Only a confirmed dialog sets the path, after which
        /// SaveFileOrToAFile saves there without asking.
        /// </summary>
        public void SaveToAFile()
        {
            string file_to_be_wrriten = GenerateSavingFile();
            var saveFileDlg = new Microsoft.Win32.SaveFileDialog();
            saveFileDlg.Filter = "MCE file (*.mce)|*.mce";
            // ShowDialog returns a nullable bool, so comparing with true treats both false and
            // null as a cancel.
            bool? result = saveFileDlg.ShowDialog();
            if (result == true)
            {
                m_FileSavePath = saveFileDlg.FileName;
                SaveFile(m_FileSavePath, file_to_be_wrriten);
            }
        }

        /// <summary>
        /// Writes the text, replacing any existing file, and reports the outcome in a message box.
        /// Any exception from the write is caught and its full text shown, so the caller gets no
        /// return value or exception to act on.
        /// </summary>
        public void SaveFile(string FileSavePath, string file_to_be_wrriten)
        {
            bool SavingSuccess = true;
            try
            {
                System.IO.File.WriteAllText(FileSavePath, file_to_be_wrriten);
            }
            catch (Exception err)
            {
                SavingSuccess = false;
                MessageBox.Show("The MCE file cannot be saved!\nError:\n" + err.ToString(), "Error in Saving File!", 
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
            // The success box appears only when the write did not throw.
            if (SavingSuccess)
            {
                MessageBox.Show("The MCE file has been sucessfully saved!", "Saved Successfully!", 
                    MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Returns true when a file was chosen and read into the input buffer, and false when the
        /// dialog was cancelled. Nothing reaches the model here; ParseOpenFile has to be called
        /// next.
        /// </summary>
        public bool OpenFromFile()
        {
            OpenFileDialog OpenDlg = new OpenFileDialog();
            OpenDlg.Filter = "MCE file (*.mce)|*.mce";
            bool? result = OpenDlg.ShowDialog();
            if (result == true)
            {
                // Clearing happens only after confirmation, so cancelling keeps the earlier
                // buffers intact.
                Clear();
                Stream fileStream = OpenDlg.OpenFile();
                // The path is remembered only for a .mce extension, in any letter case; for other
                // names, the previous save path, if any, stays in place.
                if (Path.GetExtension(OpenDlg.FileName).ToLower() == ".mce")
                {
                    m_FileSavePath = OpenDlg.FileName;
                }

                // Disposing the reader also closes the stream returned by OpenFile.
                using (StreamReader reader = new StreamReader(fileStream))
                {
                    m_FileContentToBeOpened = reader.ReadToEnd();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Applies the buffered file text to the model in a fixed order: defaults, device rows,
        /// distance rows, then zones with their shapes. Each section is cut out with ParseSections
        /// and split into lines, and the first token of each line selects the field it sets. Only
        /// the first DEVICE, DISTANCE and OVERCURRENT sections are used, and a missing section
        /// behaves like an empty one. ZonesShapesHolder must hold a panel for every zone ID that
        /// AddZone returns, because the dictionary indexer throws on a missing key.
        /// </summary>
        public void ParseOpenFile(Dictionary<int, WrapPanel> ZonesShapesHolder)
        {
            string DevicePart = "";
            string DeviceParamsPart = "";
            string OvercurrentPart = "";
            string PartToLookForDefaults = "";
            string DistancePart = "";
            string DefaultsPart = "";
            // Three parallel lists filled per ZONE block in file order: properties text, SHAPE
            // text and MHOSHAPE text, with empty strings where a zone lacks a part, so one index
            // addresses all three.
            List<string> ZonePartList = new List<string>();
            List<string> ZonePartWithoutShapeList = new List<string>();
            List<string> ZoneShapePartListNotMhoShape = new List<string>();
            List<string> ZoneShapePartListMhoShape = new List<string>();

            List<string> DevicePartParse1 = ParseSections(m_FileContentToBeOpened, "BEGIN DEVICE", "END DEVICE");
            List<string> DistancePartParse1 = ParseSections(m_FileContentToBeOpened, "BEGIN DISTANCE", "END DISTANCE");
            List<string> OvercurrentPartParse1 = ParseSections(m_FileContentToBeOpened, "BEGIN OVERCURRENT", "END OVERCURRENT");
            DevicePart = (DevicePartParse1.Count > 0) ? DevicePartParse1[0] : DevicePart;
            // DEFAULTS and ZONE blocks are searched for only inside the distance section text, so
            // such blocks elsewhere in the file are ignored.
            PartToLookForDefaults = (DistancePartParse1.Count > 0) ? DistancePartParse1[0] : PartToLookForDefaults;
            OvercurrentPart = (OvercurrentPartParse1.Count > 0) ? OvercurrentPartParse1[0] : OvercurrentPart;

            List<string> DefaultsPartParse1 = ParseSections(PartToLookForDefaults, "BEGIN DEFAULTS", "END DEFAULTS");
            DefaultsPart = (DefaultsPartParse1.Count > 0) ? DefaultsPartParse1[0] : DefaultsPart;
            List<string> ListDefaultsPart = SplitStringByLine(DefaultsPart);
            // The defaults list is replaced outright. Without a DEFAULTS block it becomes empty,
            // and AddDistanceBlock then writes no DEFAULTS block.
            m_MainTestObject.MainTestObject.DistanceDefaultsParams = ListDefaultsPart;

            if (DevicePart.Length > 0)
            {
                // Device parameters are the text before any nested BEGIN; when there is none, the
                // whole section is used.
                int pos = DevicePart.IndexOf("BEGIN");
                if (pos >= 0)
                {
                    DeviceParamsPart = DevicePart.Substring(0, pos).Trim();
                }
                else
                {
                    DeviceParamsPart = DevicePart;
                }
            }
            if (PartToLookForDefaults.Length > 0)
            {
                // Distance settings are the text before the first nested block, which in files
                // written by AddDistanceBlock is the first ZONE or DEFAULTS marker.
                int pos = PartToLookForDefaults.IndexOf("BEGIN");
                if (pos >= 0)
                {
                    DistancePart = PartToLookForDefaults.Substring(0, pos).Trim();
                }
                else
                {
                    DistancePart = PartToLookForDefaults;
                }
            }
            // Zone blocks are looked up across the whole distance section text, including any that
            // come after DEFAULTS.
            ZonePartList = ParseSections(PartToLookForDefaults, "BEGIN ZONE", "END ZONE");

            if (ZonePartList.Count > 0)
            {
                foreach (string ZonePart in ZonePartList)
                {
                    string MyZonePartWithoutShapePart = "";
                    string ZoneShapePart = "";
                    string MhoZoneShapePart = "";
                    // SHAPE is checked first, so zone text containing both markers is read only as
                    // an ordinary shape zone. "BEGIN MHOSHAPE" does not contain "BEGIN SHAPE", so
                    // neither search can match the other marker.
                    int shape_pos = ZonePart.IndexOf("BEGIN SHAPE");
                    int mho_shape_pos = ZonePart.IndexOf("BEGIN MHOSHAPE");
                    if (shape_pos >= 0)
                    {
                        // The properties are whatever precedes the shape block within the zone;
                        // ParseSections then runs on that zone's text alone.
                        MyZonePartWithoutShapePart = ZonePart.Substring(0, shape_pos).Trim();
                        List<string> myZoneShapePartParsedTemp = ParseSections(ZonePart, "BEGIN SHAPE", "END SHAPE");
                        ZoneShapePart = (myZoneShapePartParsedTemp.Count > 0) ? myZoneShapePartParsedTemp[0] : ZoneShapePart;
                    }
                    else if (mho_shape_pos >= 0)
                    {
                        MyZonePartWithoutShapePart = ZonePart.Substring(0, mho_shape_pos).Trim();
                        List<string> myZoneShapePartParsedTemp = ParseSections(ZonePart, "BEGIN MHOSHAPE", "END MHOSHAPE");
                        MhoZoneShapePart = (myZoneShapePartParsedTemp.Count > 0) ? myZoneShapePartParsedTemp[0] : ZoneShapePart;
                    }
                    else
                    {
                        MyZonePartWithoutShapePart = ZonePart;
                    }
                    ZonePartWithoutShapeList.Add(MyZonePartWithoutShapePart);
                    ZoneShapePartListNotMhoShape.Add(ZoneShapePart);
                    ZoneShapePartListMhoShape.Add(MhoZoneShapePart);
                }
            }

            List<string> DistanceList = new List<string>();
            List<string> OvercurrentList = new List<string>();
            List<List<string>> ZonePropertiesList = new List<List<string>>();
            List<List<string>> ZoneShapeListNotMhoShape = new List<List<string>>();
            List<List<string>> ZoneShapeListMhoShape = new List<List<string>>();
            DistanceList = SplitStringByLine(DistancePart);
            OvercurrentList = SplitStringByLine(OvercurrentPart);
            // Overcurrent lines replace the stored list and are not interpreted.
            m_MainTestObject.MainTestObject.OvercurrentParams = OvercurrentList;

            List<string> DeviceParamsList = SplitStringByLine(DeviceParamsPart);
            // Known device keywords set their field from the second token, kept as text. Any other
            // row is appended to DeviceParams, on top of whatever that list already holds, so
            // AddDeviceBlock writes it back.
            foreach (string row in DeviceParamsList)
            {
                // SplitStringBySpaceComma indexes its first token directly, so it needs a row with
                // at least one token; skipping empty rows provides that here.
                if (row.Length > 0)
                {
                    List<string> splittedRow = SplitStringBySpaceComma(row);
                    if (splittedRow.Count > 0)
                    {
                        switch (splittedRow[0])
                        {

                            case "VMAX-LL":
                                m_MainTestObject.MainTestObject.dVMAX_LL = splittedRow[1];
                                break;
                            case "VPRIM-LL":
                                m_MainTestObject.MainTestObject.dVPRIM_LL = splittedRow[1];
                                break;
                            case "VNOM":
                                m_MainTestObject.MainTestObject.dVNOM = splittedRow[1];
                                break;
                            case "IMAX":
                                m_MainTestObject.MainTestObject.dIMAX = splittedRow[1];
                                break;
                            case "IPRIM":
                                m_MainTestObject.MainTestObject.dIPRIM = splittedRow[1];
                                break;
                            case "INOM":
                                m_MainTestObject.MainTestObject.dINOM = splittedRow[1];
                                break;
                            default:
                                m_MainTestObject.MainTestObject.DeviceParams.Add(row);
                                break;
                        }
                    }

                }
            }
            
            // Distance settings follow the same pattern: recognised keys feed model fields and
            // every other row goes to DistanceParams. Angles and relative tolerances are parsed as
            // doubles with the invariant culture, matching how they were written, while the other
            // values are stored as their text.
            foreach (string row in DistanceList)
            {
                if (row.Length > 0)
                {
                    List<string> splittedRow = SplitStringBySpaceComma(row);
                    if (splittedRow.Count > 0)
                    {
                        switch (splittedRow[0])
                        {
                            // Each grounding keyword also sets GroundingFactors, so the last such
                            // row in the section decides the selected mode.
                            case "KL":
                                m_MainTestObject.MainTestObject.GroundingFactors = 0;
                                m_MainTestObject.MainTestObject.dKL_Mag = splittedRow[1];
                                m_MainTestObject.MainTestObject.dKL_Angle = Convert.ToDouble(splittedRow[2], CultureInfo.InvariantCulture);
                                break;
                            case "RERL_XEXL":
                                m_MainTestObject.MainTestObject.GroundingFactors = 1;
                                m_MainTestObject.MainTestObject.dRERL = splittedRow[1];
                                m_MainTestObject.MainTestObject.dXEXL = splittedRow[2];
                                break;
                            case "Z0Z1":
                                m_MainTestObject.MainTestObject.GroundingFactors = 2;
                                m_MainTestObject.MainTestObject.dZ0Z1_Mag = splittedRow[1];
                                m_MainTestObject.MainTestObject.dZ0Z1_Angle = Convert.ToDouble(splittedRow[2], CultureInfo.InvariantCulture);
                                break;
                            case "ARCRES":
                                m_MainTestObject.MainTestObject.bARCRES = (splittedRow[1] == "YES") ? true : false;
                                break;
                            case "TTOLREL":
                                m_MainTestObject.MainTestObject.dTTOLREL = Convert.ToDouble(splittedRow[1], CultureInfo.InvariantCulture);
                                break;
                            case "ZTOLREL":
                                m_MainTestObject.MainTestObject.dZTOLREL = Convert.ToDouble(splittedRow[1], CultureInfo.InvariantCulture);
                                break;
                            case "TTOLPLUS":
                                m_MainTestObject.MainTestObject.dTTOLPLUS = splittedRow[1];
                                break;
                            case "TTOLMINUS":
                                m_MainTestObject.MainTestObject.dTTOLMINUS = splittedRow[1];
                                break;
                            case "ZTOLABS":
                                m_MainTestObject.MainTestObject.dZTOLABS = splittedRow[1];
                                break;
                            case "IMPPRIM":
                                m_MainTestObject.MainTestObject.bIMPPRIM = (splittedRow[1] == "YES") ? true : false;
                                break;
                            case "IMPCORR":
                                m_MainTestObject.MainTestObject.bIMPCORR = (splittedRow[1] == "YES") ? true : false;
                                break;
                            case "LINELENGTH":
                                m_MainTestObject.MainTestObject.dLINELENGTH = splittedRow[1];
                                break;
                            case "LINEANGLE":
                                m_MainTestObject.MainTestObject.dLINEANGLE = splittedRow[1];
                                break;
                            case "PTCONN":
                                // Only the exact text LINE gives 0; BUS or any other token gives
                                // 1. Splitting removes the extra tabs the writer puts before the
                                // value, so splittedRow[1] is the value itself.
                                m_MainTestObject.MainTestObject.PTCONN = (splittedRow[1] == "LINE") ? 0 : 1;
                                break;
                            case "CTSTARPOINT":
                                m_MainTestObject.MainTestObject.CTSTARPOINT = (splittedRow[1] == "LINE") ? 0 : 1;
                                break;
                            default:
                                m_MainTestObject.MainTestObject.DistanceParams.Add(row);
                                break;
                        }
                    }

                }
            }

            // Each zone is created through AddZone before its properties and shapes are set, and
            // every later write goes through GetZone with the returned ID. Zones are created in
            // the order their blocks appear in the file.
            for (int i = 0; i < ZonePartList.Count; i++)
            {
                ZonePropertiesList.Add(new List<string>());
                ZoneShapeListNotMhoShape.Add(new List<string>());
                ZoneShapeListMhoShape.Add(new List<string>());
                ZonePropertiesList[i] = SplitStringByLine(ZonePartWithoutShapeList[i]);
                ZoneShapeListNotMhoShape[i] = SplitStringByLine(ZoneShapePartListNotMhoShape[i]);
                ZoneShapeListMhoShape[i] = SplitStringByLine(ZoneShapePartListMhoShape[i]);
                int new_zone_id = AddZone.Invoke(true, false);
                foreach (string row in ZonePropertiesList[i])
                {
                    List<string> splittedRow = SplitStringBySpaceComma(row);
                    // Zone rows with other keywords, such as INDEX, match no case and are ignored.
                    switch (splittedRow[0])
                    {
                        case "TYPE":
                            Models.eDistanceTypes distance_type = Models.eDistanceTypes.TRIPPING;
                            Enum.TryParse(splittedRow[1], out distance_type);
                            m_MainTestObject.MainTestObject.GetZone(new_zone_id).DistanceType = (int)distance_type;
                            break;
                        case "FAULTLOOP":
                            Models.eFaultLoops fault_loop = Models.eFaultLoops.ALL;
                            Enum.TryParse(splittedRow[1], out fault_loop);
                            m_MainTestObject.MainTestObject.GetZone(new_zone_id).FaultLoop = (int)fault_loop;
                            break;
                        case "LABEL":
                            // SplitStringBySpaceComma returns a LABEL row as two items, with the
                            // quotes removed from the label, so labels containing spaces arrive
                            // whole.
                            m_MainTestObject.MainTestObject.GetZone(new_zone_id).Label = splittedRow[1];
                            break;
                        case "TRIPTIME":
                            m_MainTestObject.MainTestObject.GetZone(new_zone_id).dTripTime = splittedRow[1];
                            break;
                        case "ACTIVE":
                            m_MainTestObject.MainTestObject.GetZone(new_zone_id).IsActive = (splittedRow[1] == "YES") ? true : false;
                            break;
                    }
                }
                // Each row whose first token is a shape keyword creates one shape through
                // AddShape, in row order, so the shape order in the file becomes the shape order
                // in the zone. Other rows can set the zone's AUTOCLOSE and INVERT flags.
                foreach (string row in ZoneShapeListNotMhoShape[i])
                {
                    List<string> splittedRow = new List<string>();
                    splittedRow = SplitStringBySpaceComma(row);
                    Models.eShapeTypes shape_type = Models.eShapeTypes.LINE;
                    // The set of shape keywords is built again for each row; rows outside it never
                    // create a shape.
                    var ValidList = new HashSet<string>();
                    ValidList.Add("LINE");
                    ValidList.Add("LINEP");
                    ValidList.Add("ARC");
                    ValidList.Add("ARCP");

                    if (ValidList.Contains(splittedRow[0]))
                    {
                        int new_shape_id = AddShape.Invoke(new_zone_id, ZonesShapesHolder[new_zone_id], false);
                        // The keyword has already matched the valid set, so TryParse maps it to
                        // the enum member of the same name.
                        Enum.TryParse(splittedRow[0], out shape_type);
                        m_MainTestObject.MainTestObject.GetZone(new_zone_id).GetShape(new_shape_id).eType = (int)shape_type;
                        switch (splittedRow[0])
                        {
                            case "LINE":
                                m_MainTestObject.MainTestObject.GetZone(new_zone_id).GetShape(new_shape_id).dLineX = splittedRow[1];
                                m_MainTestObject.MainTestObject.GetZone(new_zone_id).GetShape(new_shape_id).dLineY = splittedRow[2];
                                m_MainTestObject.MainTestObject.GetZone(new_zone_id).GetShape(new_shape_id).dLineAngle = Convert.ToDouble(splittedRow[3], CultureInfo.InvariantCulture);
                                // The fifth token is the LEFT/RIGHT marker written by
                                // AddShapeBlock. LINE and LINEP rows must include it, because this
                                // index is read unconditionally.
                                m_MainTestObject.MainTestObject.GetZone(new_zone_id).GetShape(new_shape_id).bIsInverted = (splittedRow[4] == "LEFT") ? false : true;
                                break;
                            case "LINEP":
                                m_MainTestObject.MainTestObject.GetZone(new_zone_id).GetShape(new_shape_id).dLinePZ = splittedRow[1];
                                m_MainTestObject.MainTestObject.GetZone(new_zone_id).GetShape(new_shape_id).dLinePPhi = Convert.ToDouble(splittedRow[2], CultureInfo.InvariantCulture);
                                m_MainTestObject.MainTestObject.GetZone(new_zone_id).GetShape(new_shape_id).dLinePAngle = Convert.ToDouble(splittedRow[3], CultureInfo.InvariantCulture);
                                m_MainTestObject.MainTestObject.GetZone(new_zone_id).GetShape(new_shape_id).bIsInverted = (splittedRow[4] == "LEFT") ? false : true;
                                break;
                            case "ARC":
                                m_MainTestObject.MainTestObject.GetZone(new_zone_id).GetShape(new_shape_id).dArcX = splittedRow[1];
                                m_MainTestObject.MainTestObject.GetZone(new_zone_id).GetShape(new_shape_id).dArcY = splittedRow[2];
                                m_MainTestObject.MainTestObject.GetZone(new_zone_id).GetShape(new_shape_id).dArcRadius = splittedRow[3];
                                m_MainTestObject.MainTestObject.GetZone(new_zone_id).GetShape(new_shape_id).dArcStartAngle = Convert.ToDouble(splittedRow[4], CultureInfo.InvariantCulture);
                                m_MainTestObject.MainTestObject.GetZone(new_zone_id).GetShape(new_shape_id).dArcEndAngle = Convert.ToDouble(splittedRow[5], CultureInfo.InvariantCulture);
                                m_MainTestObject.MainTestObject.GetZone(new_zone_id).GetShape(new_shape_id).bArcDirection = (splittedRow[6] == "CCW") ? 0 : 1;
                                // For arcs the inversion token is optional: with only seven
                                // tokens, the shape keeps whatever inversion AddShape gave it.
                                if (splittedRow.Count > 7)
                                {
                                    m_MainTestObject.MainTestObject.GetZone(new_zone_id).GetShape(new_shape_id).bIsInverted = (splittedRow[7] == "LEFT") ? false : true;
                                }
                                break;
                            case "ARCP":
                                m_MainTestObject.MainTestObject.GetZone(new_zone_id).GetShape(new_shape_id).dArcPZ = splittedRow[1];
                                m_MainTestObject.MainTestObject.GetZone(new_zone_id).GetShape(new_shape_id).dArcPPhi = Convert.ToDouble(splittedRow[2], CultureInfo.InvariantCulture);
                                m_MainTestObject.MainTestObject.GetZone(new_zone_id).GetShape(new_shape_id).dArcPRadius = splittedRow[3];
                                m_MainTestObject.MainTestObject.GetZone(new_zone_id).GetShape(new_shape_id).dArcPStartAngle = Convert.ToDouble(splittedRow[4], CultureInfo.InvariantCulture);
                                m_MainTestObject.MainTestObject.GetZone(new_zone_id).GetShape(new_shape_id).dArcPEndAngle = Convert.ToDouble(splittedRow[5], CultureInfo.InvariantCulture);
                                m_MainTestObject.MainTestObject.GetZone(new_zone_id).GetShape(new_shape_id).bArcPDirection = (splittedRow[6] == "CCW") ? 0 : 1;
                                if (splittedRow.Count > 7)
                                {
                                    m_MainTestObject.MainTestObject.GetZone(new_zone_id).GetShape(new_shape_id).bIsInverted = (splittedRow[7] == "LEFT") ? false : true;
                                }
                                break;
                        }
                    }
                    else
                    {
                        switch (splittedRow[0])
                        {
                            case "AUTOCLOSE":
                                m_MainTestObject.MainTestObject.GetZone(new_zone_id).bIsAutoClose = (splittedRow[1] == "YES") ? true : false;
                                break;
                            case "INVERT":
                                m_MainTestObject.MainTestObject.GetZone(new_zone_id).bIsInvertAll = (splittedRow[1] == "YES") ? true : false;
                                break;
                        }
                    }
                }

                // A zone whose MHOSHAPE text had any lines is marked as a mho zone and gets one
                // MHO shape, created with the mho flag set to true. Its rows then fill angle,
                // reach and offset, and an INVERT row sets the zone-wide flag.
                if (ZoneShapeListMhoShape[i].Count > 0)
                {
                    m_MainTestObject.MainTestObject.GetZone(new_zone_id).IsMhoZone = true;
                    int new_shape_id = AddShape.Invoke(new_zone_id, ZonesShapesHolder[new_zone_id], true);
                    m_MainTestObject.MainTestObject.GetZone(new_zone_id).GetShape(new_shape_id).eType = (int)(Models.eShapeTypes.MHO);
                    foreach (string row in ZoneShapeListMhoShape[i])
                    {
                        List<string> splittedRow = new List<string>();
                        splittedRow = SplitStringBySpaceComma(row);
                        if (splittedRow[0] == "ANGLE")
                        {
                            // The mho angle is parsed as a double with the invariant culture;
                            // reach and offset stay as text, like the other magnitudes.
                            m_MainTestObject.MainTestObject.GetZone(new_zone_id).GetShape(new_shape_id).dMhoAngle = Convert.ToDouble(splittedRow[1], CultureInfo.InvariantCulture);
                        }
                        else if (splittedRow[0] == "REACH")
                        {
                            m_MainTestObject.MainTestObject.GetZone(new_zone_id).GetShape(new_shape_id).dMhoReach = splittedRow[1];
                        }
                        else if (splittedRow[0] == "OFFSET")
                        {
                            m_MainTestObject.MainTestObject.GetZone(new_zone_id).GetShape(new_shape_id).dMhoOffset = splittedRow[1];
                        }
                        else if (splittedRow[0] == "INVERT")
                        {
                            m_MainTestObject.MainTestObject.GetZone(new_zone_id).bIsInvertAll = (splittedRow[1] == "YES") ? true : false;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Splits text into trimmed lines. Empty pieces are dropped before trimming, so a line
        /// holding only whitespace survives as an empty string. Trimming also removes the
        /// indentation tabs and any leftover carriage return.
        /// </summary>
        private List<string> SplitStringByLine(string input_str)
        {
            return input_str.Split(new string[] { Environment.NewLine, "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.Trim())
                .ToList();
        }

        /// <summary>
        /// Splits a row into tokens on spaces, commas and tabs. A LABEL row is the exception: its
        /// value is the rest of the original row with leading whitespace and all double quotes
        /// removed, so it stays one token. Example: LABEL "Zone 1" gives LABEL and Zone 1, where a
        /// plain split would give three tokens. The input must contain at least one token, because
        /// the first one is read directly.
        /// </summary>
        private List<string> SplitStringBySpaceComma(string input_str)
        {
            var ValidList = new HashSet<string>();
            ValidList.Add("LABEL");

            List<string> resultList = input_str.Split(new string[] { " ", ",", "\t" }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.Trim())
                .ToList();
            if (ValidList.Contains(resultList[0]))
            {
                int sub_string_length = resultList[0].Length;
                List<string> splittedRow = new List<string>();
                splittedRow.Add(input_str.Substring(0, sub_string_length));
                splittedRow.Add(input_str.Substring(sub_string_length).TrimStart().Replace("\"", ""));
                return splittedRow;
            }
            return resultList;
        }

        /// <summary>
        /// Returns, in order of the start markers, the trimmed text between each occurrence of
        /// start_str and the first end_str found from that occurrence on; a start with no later end
        /// adds nothing. Matching is exact and case-sensitive. Example: with ZONE markers, "BEGIN
        /// ZONE a END ZONE BEGIN ZONE b END ZONE" returns a and b. Blocks with the same name cannot
        /// nest, because the inner end marker would close the outer block.
        /// </summary>
        private List<string> ParseSections(string input_str, string start_str, string end_str)
        {
            int start_str_length = start_str.Length;
            int end_str_length = end_str.Length;
            List<string> SectionList = new List<string>();
            // The loop bounds keep every Substring inside the string, so an input shorter than the
            // marker, including an empty one, returns an empty list.
            for (int i = 0; i < input_str.Length - start_str_length + 1; i++)
            {
                string sub_string = input_str.Substring(i, start_str_length);
                if (sub_string == start_str)
                {
                    for (int j = i; j < input_str.Length - end_str_length + 1; j++)
                    {
                        string sub_string_2 = input_str.Substring(j, end_str_length);
                        if (sub_string_2 == end_str)
                        {
                            // The section starts right after the start marker and stops right
                            // before the end marker; Trim removes the surrounding newlines and
                            // indentation.
                            SectionList.Add(input_str.Substring(i + start_str_length, j - i - start_str_length).Trim());
                            break;
                        }
                    }
                }
            }
            return SectionList;
        }

        /// <summary>
        /// Builds, per zone ID, a map of five strings: paramString, FaultCat, CurrentZoneNdx,
        /// fGCMagOrR and fGCAngOrX. Zones are visited in the enumeration order of the Zones
        /// dictionary, and CurrentZoneNdx counts them from 1 in that order. Numbers here use
        /// ToString without a culture, so they follow the current culture, unlike the file writer.
        /// </summary>
        public Dictionary<int, Dictionary<string, string>> GenerateParamStrings(
            TestObjectController MainTestObjectController)
        {
            Dictionary<int, Dictionary<string, string>> ZonesParamStringMapping = 
                new Dictionary<int, Dictionary<string, string>>();

            int ZoneNdx = 0;
            foreach (var ZoneIDAsKey in MainTestObjectController.MainTestObject.Zones)
            {
                int ZoneID = ZoneIDAsKey.Key;
                Models.Zone TheZone = ZoneIDAsKey.Value;
                Dictionary<string, string> TempZoneStringMapping = new Dictionary<string, string>();
                int tempFaultCat = 0;
                // FaultCat is 0 for L1N, L2N, L3N and LN, 1 for L1L2, L2L3, L3L1 and LL, and 2 for
                // any other fault loop value.
                if (TheZone.FaultLoop == (int)Models.eFaultLoops.L1N || TheZone.FaultLoop == (int)Models.eFaultLoops.L2N 
                    || TheZone.FaultLoop == (int)Models.eFaultLoops.L3N || TheZone.FaultLoop == (int)Models.eFaultLoops.LN)
                {
                    tempFaultCat = 0;
                }
                else if (TheZone.FaultLoop == (int)Models.eFaultLoops.L1L2 || TheZone.FaultLoop == (int)Models.eFaultLoops.L2L3
                    || TheZone.FaultLoop == (int)Models.eFaultLoops.L3L1 || TheZone.FaultLoop == (int)Models.eFaultLoops.LL)
                {
                    tempFaultCat = 1;
                }
                else
                {
                    tempFaultCat = 2;
                }
                // Every paramString starts with 2|0|, then the line angle text as stored (not
                // converted through SuffixStringToDouble), then a pipe.
                string tempParamString = "2|0|" + MainTestObjectController.MainTestObject.dLINEANGLE + "|";
                // A zone whose only shape is MHO gets the short form: the label, then
                // 0/reach/angle/offset/, then the zone invert flag 1 or 0, ending in a pipe.
                if (TheZone.Shapes.Count == 1 && TheZone.Shapes.First().Value.eType == (int)Models.eShapeTypes.MHO)
                {
                    Models.Shape TempShape = TheZone.Shapes.First().Value;
                    double mho_reach = _HELPERS.SuffixStringToDouble(TempShape.dMhoReach);
                    double mho_offset = _HELPERS.SuffixStringToDouble(TempShape.dMhoOffset);
                    tempParamString += TheZone.Label + "|";
                    tempParamString += "0/" + mho_reach.ToString() + "/" + TempShape.dMhoAngle.ToString() + "/" + mho_offset.ToString() + "/";
                    string invert_flag = TheZone.bIsInvertAll ? "1" : "0";
                    tempParamString += invert_flag + "|";
                }
                else
                {
                    // Other zones get the label, then 3/autoclose/invert flags, then one
                    // pipe-terminated segment per shape in ordered-list order, led by 0 for MHO, 4
                    // for lines and 5 for arcs. Worked example: a zone labelled Z1 with line angle
                    // text 75, autoclose on, invert-all off and one LINE at 1, 2 with angle 45,
                    // not inverted, yields 2|0|75|Z1|3/1/0|4/1/2/45/1|.
                    string auto_close_flag = TheZone.bIsAutoClose ? "1" : "0";
                    string invert_flag = TheZone.bIsInvertAll ? "1" : "0";
                    tempParamString += TheZone.Label + "|3/" + auto_close_flag + "/" + invert_flag + "|";
                    foreach (Models.Shape TheShape in TheZone.ShapeIDsInOrderedList.Select(TheZone.GetShape))
                    {
                        double x = 0, y = 0, R = 0;
                        if (TheShape.eType == (int)Models.eShapeTypes.MHO)
                        {
                            double mho_reach = _HELPERS.SuffixStringToDouble(TheShape.dMhoReach);
                            double mho_offset = _HELPERS.SuffixStringToDouble(TheShape.dMhoOffset);
                            tempParamString += "0/" + mho_reach.ToString() + "/" + TheShape.dMhoAngle.ToString() + "/" + mho_offset.ToString() + "/";
                        }
                        else if (TheShape.eType == (int)Models.eShapeTypes.ARCP)
                        {
                            R = _HELPERS.SuffixStringToDouble(TheShape.dArcPRadius);
                            // LINEP and ARCP positions are given as a magnitude and an angle, so
                            // ConvertZPhitoXY turns them into x and y, and they are then encoded
                            // exactly like LINE and ARC.
                            _HELPERS.ConvertZPhitoXY(_HELPERS.SuffixStringToDouble(TheShape.dArcPZ), TheShape.dArcPPhi, ref x, ref y);
                            tempParamString += "5/" + x.ToString() + "/" + y.ToString() + "/" +
                                R.ToString() + "/" + TheShape.dArcPStartAngle.ToString() + "/" +
                                TheShape.dArcPEndAngle.ToString() + "/";
                            // The arc direction integer is emitted as stored, which after loading
                            // from a file is 0 for CCW and 1 for CW.
                            string arc_direction = TheShape.bArcPDirection.ToString();
                            tempParamString += arc_direction + "/";
                        }
                        else if (TheShape.eType == (int)Models.eShapeTypes.LINEP)
                        {
                            _HELPERS.ConvertZPhitoXY(_HELPERS.SuffixStringToDouble(TheShape.dLinePZ), TheShape.dLinePPhi, ref x, ref y);
                            tempParamString += "4/" + x.ToString() + "/" + y.ToString() + "/" + TheShape.dLinePAngle.ToString() + "/";
                        }
                        else if (TheShape.eType == (int)Models.eShapeTypes.ARC)
                        {
                            x = _HELPERS.SuffixStringToDouble(TheShape.dArcX);
                            y = _HELPERS.SuffixStringToDouble(TheShape.dArcY);
                            R = _HELPERS.SuffixStringToDouble(TheShape.dArcRadius);
                            tempParamString += "5/" + x.ToString() + "/" + y.ToString() + "/" +
                                R.ToString() + "/" + TheShape.dArcStartAngle.ToString() + "/" +
                                TheShape.dArcEndAngle.ToString() + "/";
                            string arc_direction = TheShape.bArcDirection.ToString();
                            tempParamString += arc_direction + "/";
                        }
                        else if (TheShape.eType == (int)Models.eShapeTypes.LINE)
                        {
                            x = _HELPERS.SuffixStringToDouble(TheShape.dLineX);
                            y = _HELPERS.SuffixStringToDouble(TheShape.dLineY);
                            tempParamString += "4/" + x.ToString() + "/" + y.ToString() + "/" + TheShape.dLineAngle.ToString() + "/";
                        }
                        // The per-shape flag is reversed relative to the model: 0 for an inverted
                        // shape and 1 otherwise, while the zone-level flag above uses 1 for
                        // inverted. A shape type that matches no branch still gets this flag and a
                        // pipe.
                        string invert_2_flag = TheShape.bIsInverted ? "0" : "1";
                        tempParamString += invert_2_flag + "|";
                    }
                }
                // The index is incremented before it is stored, so the first zone gets 1.
                ZoneNdx++;
                TempZoneStringMapping.Add("paramString", tempParamString);
                TempZoneStringMapping.Add("FaultCat", tempFaultCat.ToString());
                TempZoneStringMapping.Add("CurrentZoneNdx", ZoneNdx.ToString());
                // The grounding factor as selected: KL or Z0/Z1 as magnitude and angle, RE/RL and XE/XL as R and X.
                Models.TestObject TheTestObject = MainTestObjectController.MainTestObject;
                // Any GroundingFactors value other than 1 or 2 falls back to the KL values. Only
                // the magnitudes and the XE/XL value are text converted here; the two angles are
                // already doubles.
                TempZoneStringMapping.Add("fGCMagOrR", _HELPERS.SuffixStringToDouble(TheTestObject.GroundingFactors == 1 ? TheTestObject.dRERL :
                    TheTestObject.GroundingFactors == 2 ? TheTestObject.dZ0Z1_Mag : TheTestObject.dKL_Mag).ToString());
                TempZoneStringMapping.Add("fGCAngOrX", (TheTestObject.GroundingFactors == 1 ? _HELPERS.SuffixStringToDouble(TheTestObject.dXEXL) :
                    TheTestObject.GroundingFactors == 2 ? TheTestObject.dZ0Z1_Angle : TheTestObject.dKL_Angle).ToString());
                // Add throws on a duplicate key, but these keys come from the Zones dictionary's
                // own keys, so each zone ID appears once.
                ZonesParamStringMapping.Add(ZoneID, TempZoneStringMapping);
            }
            return ZonesParamStringMapping;
        }
    }
}
