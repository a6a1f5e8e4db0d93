/*
 * Wraps one PrilelixXmlDoc behind flat setter, getter and add methods, so callers fill in asset
 * details, result headers and variables without building the document's own objects. Each scalar,
 * image and array add method only picks a VarType and forwards to one private helper per kind,
 * which passes the variable and a result guid to the document. The two static readers walk an XML
 * source node by node with a forward-only reader, track whether they are inside a data or
 * nameplate-like section, and rebuild a generator from the form, test and tag elements they meet.
 * The readers need a result header to exist at index 0 before the first test element is handled.
 * WritePrilelixXml and GetCurrentPrilelixXml turn the collected state back into XML.
 */
#undef DEBUG
#define DEBUG
using PrilelixXmlGenerator.Common;
using PrilelixXmlGenerator.Xml;
using PrilelixXmlGenerator.Xml.Vars;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace PelneRix.PrilelixVarClasses.PrilelixXmlFolder
{
    /// <summary>
    /// Class based on the Dalleno.Prilelix.Xml.Calculation stuff. This will encapsulate PrilelixXmlGenerator better
    /// for calculation purposes. In particular, we will need to ensure that the DLL consumer doesn't need
    /// to create any objects in order to work with the DLL.
    /// </summary>
    public class PrilelixXmlGenerator
    {
        #region Data members

        /// <summary>
        /// The one document every method reads and writes; it is created in the constructor and not
        /// reassigned, and DocumentpdbXml hands out this same instance.
        /// </summary>
        private PrilelixXmlDoc _prilelixXmlDoc = null;/// This may be all that we need

        /// <summary>
        /// AddResult casts its int argument to this enum, so 0 selects PeriodDecimal and 1 selects
        /// CommaDecimal.
        /// </summary>
        public enum DecimalFormat
        {
            PeriodDecimal = 0,
            CommaDecimal = 1
        }

        /// <summary>
        /// Variable types format
        /// </summary>
        public enum DataType
        {
            /// <summary>
            /// Each Description holds the lowercase type name; Unknown carries no Description.
            /// </summary>
            [System.ComponentModel.Description("string")]
            String, //Text type sent to this generator
            [System.ComponentModel.Description("float")]
            Float, //Decimal value type sent to this generator
            [System.ComponentModel.Description("int")]
            Int, //Decimal value type sent to this generator
            [System.ComponentModel.Description("bool")]
            Bool, //Decimal value type sent to this generator
            [System.ComponentModel.Description("binary")]
            Binary, //Base64 byte data sent to this generator
            [System.ComponentModel.Description("binaryarray")]
            BinaryArray, //Combined Base64 byte data from multiple binary sources
            Unknown // This should never happen, but is here for troubleshooting reasons
        }

        /// <summary>
        /// Variable types format
        /// </summary>
        public enum VarType
        {
            /// <summary>
            /// Each Add*Var method picks the member matching its name, for example AddMfrTagVar
            /// picks Manufacturer; the Description holds the lowercase name.
            /// </summary>
            [System.ComponentModel.Description("nameplate")]
            Nameplate,
            [System.ComponentModel.Description("data")]
            Data,
            [System.ComponentModel.Description("manufacturer")]
            Manufacturer,
            [System.ComponentModel.Description("model")]
            Model,
            [System.ComponentModel.Description("instrumentfilled")]
            InstrumentFilled,
            [System.ComponentModel.Description("setting")]
            Setting,
            [System.ComponentModel.Description("copyhistory")]
            CopyHistory,
            [System.ComponentModel.Description("jobspecific")]
            JobSpecific
        }

        /// <summary>
        /// Add support to get the current prilelix xml as a string. Replacement for the subforms figuring out
        /// how to concatenate all prilelix var strings into a whole pdbxml.
        /// </summary>
        public PrilelixXmlDoc DocumentpdbXml => _prilelixXmlDoc;

#pragma warning disable 1591 // Disable XML comment warnings
        #region Write Prilelix Xml

        /// <summary>
        /// Both static readers build their result through this constructor, so every generator
        /// starts with its own new document.
        /// </summary>
        public PrilelixXmlGenerator()
        {
            _prilelixXmlDoc = new PrilelixXmlDoc();
        }

        /// <summary>
        /// Set pdbxml doc attributes
        /// </summary>
        public void SetPrilelixXmlDocAttributes()
        {
            // The readers call this right after construction, so a loaded document has format 0
            // and an empty version string.
            SetFileFormat(0);
            SetPrilelixVersion(string.Empty);
        }

        public void SetFileFormat(int format)
        {
            _prilelixXmlDoc.FileFormat = format;
        }

        public void SetPrilelixVersion(string version)
        {
            _prilelixXmlDoc.PrilelixVersion = version;
        }

        /// <summary>
        /// All three setters run even for defaulted arguments, so calling this overwrites any form
        /// guid, form name or asset guid set earlier.
        /// </summary>
        public void SetAssetAttributesForDoc(string formGuid = "", string formName = "", string assetGuid = "")
        {
            SetAssetFormGuid(formGuid);
            SetAssetFormName(formName);
            SetAssetGuid(assetGuid);
        }

        public void SetAssetFormName(string formName)
        {
            _prilelixXmlDoc.AssetHeader.FormName = formName;
        }

        public void SetAssetFormGuid(string formGuid)
        {
            _prilelixXmlDoc.AssetHeader.FormGuid = formGuid;
        }

        public void SetAssetGuid(string assetGuid)
        {
            _prilelixXmlDoc.AssetHeader.AssetGuid = assetGuid;
        }

        public void SetAssetModDate(string modDate)
        {
            // The string is converted by CmnFunctions.SafeStringToDateTime before it is stored.
            _prilelixXmlDoc.AssetHeader.AssetModDate = CmnFunctions.SafeStringToDateTime(modDate);
        }

        public void SetAssetModDate(DateTime modDate)
        {
            _prilelixXmlDoc.AssetHeader.AssetModDate = modDate;
        }

        /// <summary>
        /// Get asset attributes for doc
        /// </summary>
        public string GetAssetFormName()
        {
            return _prilelixXmlDoc.AssetHeader.FormName;
        }

        public string GetAssetFormGuid()
        {
            return _prilelixXmlDoc.AssetHeader.FormGuid;
        }

        public string GetAssetGuid()
        {
            return _prilelixXmlDoc.AssetHeader.AssetGuid;
        }

        public string GetAssetModDate(string modDate)
        {
            // Returns the stored date formatted by DateTime.ToString under the current culture, or
            // an empty string when no date is stored.
            return _prilelixXmlDoc.AssetHeader.AssetModDate?.ToString() ?? "";
        }

        public DateTime? GetAssetModDate()
        {
            return _prilelixXmlDoc.AssetHeader.AssetModDate;
        }

        /// <summary>
        /// Add result
        /// </summary>
        public void AddResult(string resultGuid = "", int decimalFormat = 0)
        {
            // The int is cast straight to DecimalFormat: 1 gives CommaDecimal, while a number such
            // as 5 passes through as a value with no named member.
            _prilelixXmlDoc.ResultHeaders.Add(new global::PrilelixXmlGenerator.Xml.Header.ResultHeader(resultGuid, (DecimalFormat)decimalFormat));
        }

        public void AddResult(DateTime testDate, string resultGuid = "", int decimalFormat = 0)
        {
            // Same as the overload above, with the test date also handed to the new header.
            _prilelixXmlDoc.ResultHeaders.Add(new global::PrilelixXmlGenerator.Xml.Header.ResultHeader(resultGuid, testDate, (DecimalFormat)decimalFormat));
        }

        /// <summary>
        /// Set test GUID
        /// </summary>
        public void SetTestGUID(int index, string guid)
        {
            //index is used to be consistent with csharp list index basis
            //it is always advisable to provide the index that exists
            //The ranking tests UI do not add a test result by default. 
            //They first create / update the data in the UI. 
            //At the end, they call this method to set the result guid if no test result has been added before
            _prilelixXmlDoc.ResultHeaders[index].ResultGuid = guid;
        }

        /// <summary>
        /// Set test date as well as all decimal values formatted accordingly
        /// </summary>
        public void SetResultTestDate(string resultGuid, string testDate)
        {
            // The result is found by its guid inside the document, unlike SetTestGUID, which goes
            // by list position.
            _prilelixXmlDoc.UpdateResultTestDate(resultGuid, testDate);
        }

        public void SetResultTestDate(string resultGuid, DateTime testDate)
        {
            _prilelixXmlDoc.UpdateResultTestDate(resultGuid, testDate);
        }

        /// <summary>
        /// Change result decimal format
        /// </summary>
        public void SetResultDecimalFormat(string resultGuid, int format)
        {
            // The format is forwarded as an int, not as a DecimalFormat.
            _prilelixXmlDoc.UpdateDecimalFormat(resultGuid, format);
        }

        /// <summary>
        /// Add scalar variables
        /// NOTE: The signature has been optimized to avoid static code analysis error CA1062, where value can be null
        /// However, since Object was used as argument type, the signature will also now support all objects (not just strings)
        /// </summary>
        ///
        public void AddNameplateTagVar(string tag, object value, string resultGuid = "")
        {
            // Each wrapper below differs only in the VarType it passes to SetVar.
            SetVar(tag, value, VarType.Nameplate, resultGuid);
        }
        public void AddDataTagVar(string tag, object value, string resultGuid = "")
        {
            SetVar(tag, value, VarType.Data, resultGuid);
        }
        public void AddMfrTagVar(string tag, object value, string resultGuid = "")
        {
            SetVar(tag, value, VarType.Manufacturer, resultGuid);
        }
        public void AddModelTagVar(string tag, object value, string resultGuid = "")
        {
            SetVar(tag, value, VarType.Model, resultGuid);
        }
        public void AddInstFilledTagVar(string tag, object value, string resultGuid = "")
        {
            SetVar(tag, value, VarType.InstrumentFilled, resultGuid);
        }
        public void AddSettingTagVar(string tag, object value, string resultGuid = "")
        {
            SetVar(tag, value, VarType.Setting, resultGuid);
        }

        public void AddCopyHistoryTagVar(string tag, object value, string resultGuid = "")
        {
            SetVar(tag, value, VarType.CopyHistory, resultGuid);
        }
        public void AddJobSpecificTagVar(string tag, object value, string resultGuid = "")
        {
            SetVar(tag, value, VarType.JobSpecific, resultGuid);
        }

        private void SetVar(string tagName, Object value, VarType varType, string resultGuid)
        {
            // The variable is built here from the tag, value and type, and the document decides
            // where it goes using resultGuid.
            _prilelixXmlDoc.SetTagVarInResultHeader(resultGuid, new TagVar(tagName, value, varType));
        }

        /// <summary>
        /// Add image variables
        /// </summary>
        public void AddNameplateImageVar(string tag, string filePath, string resultGuid = "")
        {
            // Each wrapper below differs only in the VarType it passes to AddImageVar.
            AddImageVar(tag, VarType.Nameplate, filePath, resultGuid);
        }
        public void AddDataImageVar(string tag, string filePath, string resultGuid = "")
        {
            AddImageVar(tag, VarType.Data, filePath, resultGuid);
        }
        public void AddMfrImageVar(string tag, string filePath, string resultGuid = "")
        {
            AddImageVar(tag, VarType.Manufacturer, filePath, resultGuid);
        }
        public void AddModelImageVar(string tag, string filePath, string resultGuid = "")
        {
            AddImageVar(tag, VarType.Model, filePath, resultGuid);
        }
        public void AddInstFilledImageVar(string tag, string filePath, string resultGuid = "")
        {
            AddImageVar(tag, VarType.InstrumentFilled, filePath, resultGuid);
        }
        public void AddSettingImageVar(string tag, string filePath, string resultGuid = "")
        {
            AddImageVar(tag, VarType.Setting, filePath, resultGuid);
        }

        public void AddCopyHistoryImageVar(string tag, string filePath, string resultGuid = "")
        {
            AddImageVar(tag, VarType.CopyHistory, filePath, resultGuid);
        }
        public void AddJobSpecificImageVar(string tag, string filePath, string resultGuid = "")
        {
            AddImageVar(tag, VarType.JobSpecific, filePath, resultGuid);
        }

        private void AddImageVar(string tag, VarType varType, string filePath, string resultGuid = "")
        {
            // Only the file path goes into the ImageVar; the file is not opened in this method.
            _prilelixXmlDoc.SetImageVarInResultHeader(resultGuid, new ImageVar(tag, varType, filePath));
        }

        /// <summary>
        /// Add Array Variables
        /// </summary>
        public void AddNameplateArrayVar(string tag, List<Object> items, string resultGuid = "")
        {
            // Each wrapper below differs only in the VarType it passes to AddArrayVar.
            AddArrayVar(tag, VarType.Nameplate, items, resultGuid);
        }
        public void AddDataArrayVar(string tag, List<Object> items, string resultGuid = "")
        {
            AddArrayVar(tag, VarType.Data, items, resultGuid);
        }
        public void AddMfrArrayVar(string tag, List<Object> items, string resultGuid = "")
        {
            AddArrayVar(tag, VarType.Manufacturer, items, resultGuid);
        }
        public void AddModelArrayVar(string tag, List<Object> items, string resultGuid = "")
        {
            AddArrayVar(tag, VarType.Model, items, resultGuid);
        }
        public void AddInstFilledArrayVar(string tag, List<Object> items, string resultGuid = "")
        {
            AddArrayVar(tag, VarType.InstrumentFilled, items, resultGuid);
        }
        public void AddSettingArrayVar(string tag, List<Object> items, string resultGuid = "")
        {
            AddArrayVar(tag, VarType.Setting, items, resultGuid);
        }
        public void AddCopyHistoryArrayVar(string tag, List<Object> items, string resultGuid = "")
        {
            AddArrayVar(tag, VarType.CopyHistory, items, resultGuid);
        }
        public void AddJobSpecificArrayVar(string tag, List<Object> items, string resultGuid = "")
        {
            AddArrayVar(tag, VarType.JobSpecific, items, resultGuid);
        }
        private void AddArrayVar(string tag, VarType varType, List<Object> items, string resultGuid = "")
        {
            // Unlike the tag and image helpers, no variable object is built here; type, tag and
            // items go to the document as separate arguments.
            _prilelixXmlDoc.SetArrayVarInResultHeader(resultGuid, varType, tag, items);
        }

        /// <summary>
        /// Adds an element to the SubformList. Ensures that cloned copies are added to the subform list.
        /// The error occurs based on the assumption that when an object is added to the list, the list correctly makes a copy
        /// Something appears to be altering the state of _lastGet in LoadedSubform before adding it to the list thereby pointing
        /// the last subform to the incorrect node in the XML.
        /// </summary>
        public void AddToSubformList(SubformLoadedObj LoadedSubform)
        {
            // The list gets the object returned by GetClone, not the instance the caller passed
            // in.
            SubformLoadedObj theClone = LoadedSubform.GetClone();
            // The time stamp is set on the clone after cloning, so the stored entry carries the
            // time it was added.
            theClone.SetTimeStampToNow();
            _prilelixXmlDoc.LoadedSubformList.Add(theClone);
        }

        #region General helper functions
        /// <summary>
        /// Write pdbxml file
        /// </summary>
        public void WritePrilelixXml(string filePath)
        {
            // Writing is done entirely by the document.
            _prilelixXmlDoc.WritePrilelixXml(filePath);
        }

        public string GetCurrentPrilelixXml()
        {
            // Returns the document's current XML as a string without writing a file.
            return _prilelixXmlDoc.GeneratePrilelixXmlString();
        }

        /// <summary>
        /// Read pdbxml file
        /// </summary>
        public static PrilelixXmlGenerator ReadPrilelixXml(string filePath)
        {
            // The new generator is filled in while reading, and nothing in it depends on the
            // file's root element name.
            var prilelixXmlGen = new PrilelixXmlGenerator();
            prilelixXmlGen.SetPrilelixXmlDocAttributes();

            // These values live across loop passes: currentTestGuid ties each tag to the latest
            // test element, the two flags record the enclosing section, and testCount tells the
            // first test from later ones.
            var currentTestGuid = "";
            var isData = false;
            var isNamePlate = false;
            var testCount = 0;
            // counter is the position of the node being handled, and tagIndex is the position of
            // the node just after the latest tag element, so a value is taken only when the two
            // match.
            var counter = 0;
            var tagIndex = -1;
            var currentTagName = "";
            var attributeValue = "";

            // Both the stream and the reader are disposed when the loop ends or an exception
            // leaves it.
            using (var fileStream = System.IO.File.OpenRead(filePath))
            using (var xmlReader = XmlReader.Create(fileStream))
            {
                while (xmlReader.Read())
                {
                    // Reset on every node, so a value survives only on the pass that reads the
                    // node right after a tag element.
                    var nextValue = string.Empty;
                    switch (xmlReader.NodeType)
                    {
                        case XmlNodeType.Element:
                            // Elements with attributes are checked only for tag, form and test, so
                            // a Data or Nameplate element that has attributes does not set a
                            // section flag.
                            if (xmlReader.HasAttributes)
                            {
                                if (xmlReader.Name.Equals("tag"))
                                {
                                    currentTagName = xmlReader.GetAttribute("name");
                                    attributeValue = xmlReader.GetAttribute("type");
                                    // For example, a tag element read at position 5 sets tagIndex
                                    // to 6, and the value is taken from the node at position 6.
                                    tagIndex = counter + 1;
                                    // This break leaves the switch, so the form and test checks
                                    // are skipped for a tag element.
                                    break;
                                }
                                if (xmlReader.Name.Equals("form"))
                                {
                                    var formName = xmlReader.GetAttribute("name");
                                    var devGuid = xmlReader.GetAttribute("devguid");
                                    // The devguid goes in as the form guid, the asset guid is set
                                    // to an empty string, and the form name is set on the next
                                    // line.
                                    prilelixXmlGen.SetAssetAttributesForDoc(devGuid, string.Empty, string.Empty);
                                    prilelixXmlGen.SetAssetFormName(formName);
                                    break;
                                }
                                if (xmlReader.Name.Equals("test"))
                                {
                                    var testDate = xmlReader.GetAttribute("date");
                                    currentTestGuid = xmlReader.GetAttribute("resultsguid");
                                    // The first test element renames the header at index 0, and
                                    // each later one adds a header with the default decimal
                                    // format.
                                    if (testCount == 0)
                                    {
                                        prilelixXmlGen.SetTestGUID(0, currentTestGuid);
                                    }
                                    else
                                    {
                                        prilelixXmlGen.AddResult(currentTestGuid);
                                    }

                                    // The date is applied after the header exists, because the
                                    // document finds the result by its guid.
                                    prilelixXmlGen.SetResultTestDate(currentTestGuid, testDate);
                                    testCount++;
                                    break;
                                }
                            }
                            else if (IsData(xmlReader.Name))
                            {
                                // A Data element without attributes opens the data section; tags
                                // read inside it become data variables.
                                isData = true;
                            }
                            else if (IsNamePlate(xmlReader.Name))
                            {
                                // Nameplate, settings and copyhistory elements all open the same
                                // nameplate section.
                                isNamePlate = true;
                            }
                            break;
                        case XmlNodeType.Text:
                            // Text is kept only when it is the node right after a tag element.
                            if (tagIndex == counter)
                            {
                                nextValue = xmlReader.Value;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            // An end element of either section clears its flag at once, with no
                            // count of nesting depth.
                            if (IsData(xmlReader.Name))
                            {
                                isData = false;
                            }
                            else if (IsNamePlate(xmlReader.Name))
                            {
                                isNamePlate = false;
                            }
                            break;
                    }
                    //add data
                    if (tagIndex == counter)
                    {
                        // This runs for the node right after a tag whatever its type, so an empty
                        // tag element or one followed by whitespace adds an empty string. Data
                        // takes precedence when both flags are set, and a tag outside both
                        // sections is dropped.
                        if (isData)
                        {
                            prilelixXmlGen.AddDataTagVar(currentTagName, nextValue, currentTestGuid);
                        }
                        else if (isNamePlate)
                        {
                            prilelixXmlGen.AddNameplateTagVar(currentTagName, nextValue, currentTestGuid);
                        }
                    }
                    // The counter moves on only after the match check, so tagIndex and counter
                    // line up on exactly one pass per tag.
                    counter++;
                }
            }

            // Everything read so far is returned; a file with no tag elements still gives a
            // generator carrying the form and test details.
            return prilelixXmlGen;
        }

        /// <summary>
        /// reads pdbxmlgenerator object from a string
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static PrilelixXmlGenerator ReadPrilelixXmlFromString(string data)
        {
            // Same parse as ReadPrilelixXml, reading from the string instead of a file.
            var prilelixXmlGen = new PrilelixXmlGenerator();
            prilelixXmlGen.SetPrilelixXmlDocAttributes();
            var currentTestGuid = "";
            var isData = false;
            var isNamePlate = false;
            var testCount = 0;
            var counter = 0;
            var tagIndex = -1;
            var currentTagName = "";
            var attributeValue = "";
            // The StringReader is not in its own using block; only the XmlReader is disposed here.
            using (var xmlReader = XmlReader.Create(new System.IO.StringReader(data)))
            {
                while (xmlReader.Read())
                {
                    var nextValue = string.Empty;
                    switch (xmlReader.NodeType)
                    {
                        case XmlNodeType.Element:
                            if (xmlReader.HasAttributes)
                            {
                                if (xmlReader.Name.Equals("tag"))
                                {
                                    currentTagName = xmlReader.GetAttribute("name");
                                    attributeValue = xmlReader.GetAttribute("type");
                                    tagIndex = counter + 1;
                                    break;
                                }
                                if (xmlReader.Name.Equals("form"))
                                {
                                    var formName = xmlReader.GetAttribute("name");
                                    var devGuid = xmlReader.GetAttribute("devguid");
                                    prilelixXmlGen.SetAssetAttributesForDoc(devGuid, string.Empty, string.Empty);
                                    prilelixXmlGen.SetAssetFormName(formName);
                                    break;
                                }
                                if (xmlReader.Name.Equals("test"))
                                {
                                    var testDate = xmlReader.GetAttribute("date");
                                    currentTestGuid = xmlReader.GetAttribute("resultsguid");
                                    if (testCount == 0)
                                    {
                                        prilelixXmlGen.SetTestGUID(0, currentTestGuid);
                                    }
                                    else
                                    {
                                        prilelixXmlGen.AddResult(currentTestGuid);
                                    }

                                    prilelixXmlGen.SetResultTestDate(currentTestGuid, testDate);
                                    testCount++;
                                    break;
                                }
                            }
                            else if (IsData(xmlReader.Name))
                            {
                                isData = true;
                            }
                            else if (IsNamePlate(xmlReader.Name))
                            {
                                isNamePlate = true;
                            }
                            break;
                        case XmlNodeType.Text:
                            if (tagIndex == counter)
                            {
                                nextValue = xmlReader.Value;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            if (IsData(xmlReader.Name))
                            {
                                isData = false;
                            }
                            else if (IsNamePlate(xmlReader.Name))
                            {
                                isNamePlate = false;
                            }
                            break;
                    }
                    //add data
                    if (tagIndex == counter)
                    {
                        if (isData)
                        {
                            prilelixXmlGen.AddDataTagVar(currentTagName, nextValue, currentTestGuid);
                        }
                        else if (isNamePlate)
                        {
                            prilelixXmlGen.AddNameplateTagVar(currentTagName, nextValue, currentTestGuid);
                        }
                    }
                    counter++;
                }
            }
            return prilelixXmlGen;
        }

        /// <summary>
        /// Check if passed name is a nameplate name
        /// </summary>
        private static bool IsNamePlate(string name)
        {
            // The match ignores case, so a SETTINGS or CopyHistory element also counts, and the
            // readers load all three kinds as Nameplate variables.
            var ret = false;
            if (name.Equals("Nameplate", StringComparison.OrdinalIgnoreCase)
                || name.Equals("settings", StringComparison.OrdinalIgnoreCase)
                || name.Equals("copyhistory", StringComparison.OrdinalIgnoreCase))
            {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Check if passed name is a data name
        /// </summary>
        private static bool IsData(string name)
        {
            var ret = false;
            // The match ignores case, so data and DATA both count.
            if (name.Equals("Data", StringComparison.OrdinalIgnoreCase))
            {
                ret = true;
            }
            return ret;
        }
        /// <summary>
        /// Get a new random pdbxml GUID
        /// </summary>
        public static string GetRandomPrilelixXmlGUID()
        {
            // The guid's format comes from PrilelixGuid.NewGuid.
            return PrilelixGuid.NewGuid();
        }
        #endregion
#pragma warning restore 1591 //Re-enable XML comment warnings
        #endregion

        #endregion
    }
}
