/*
 * Holds a list of tag records and moves their string values, alternate names and a test GUID to
 * and from files. Values go either to a CSV, as one name,value line per record under an AltTags
 * header line, or into an XML results document under the result that ActiveTestGUID names. On
 * reading XML, a picker lets the user load a stored result, start a new session from the latest
 * nameplate values, or delete a result. The alternate-name map travels as one string, built by
 * MakePrilelixVar and parsed by LoadFromPrilelixVar. The TagMap window edits a de-duplicated view
 * that shares the same record objects, and copies alternate names back to duplicate records when
 * it closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PelneRix.PrilelixVarClasses.PrilelixXmlFolder;
using Clipboard = System.Windows.Clipboard;

namespace PelneRix
{
    using PrilelixXmlGenerator = PelneRix.PrilelixVarClasses.PrilelixXmlFolder.PrilelixXmlGenerator;

    /// <summary>
    /// Several records may share one m_DefaultName. Lookups return the first match in collection
    /// order, and GetDistinctCollection keeps only the first record for each name.
    /// </summary>
    public class TagMapCollection : ObservableCollection<TagMapRecord>
    {
        /// <summary>
        /// Written into the XML asset attributes on every XML save; it stays empty until a caller
        /// sets it.
        /// </summary>
        public string FormGUID = "";
        /// <summary>
        /// Names the result header that XML saves write into. It is generated on the first XML save
        /// when null or empty, and replaced when a stored result or a new session is loaded.
        /// </summary>
        public string ActiveTestGUID;
        /// <summary>
        /// A comma inside a value would split its CSV line into more than two fields, and
        /// ReadFromCsv skips such lines. Commas are therefore swapped for this character on write
        /// and swapped back on read.
        /// </summary>
        protected char CommaReplacement = (char)0x0E;
        /// <summary>
        /// ReadAllLines would split a value that holds a newline across two lines, so newlines are
        /// swapped the same way.
        /// </summary>
        protected char NewLineReplacement = (char)0x0F;
        public List<TagMapRecord> m_UnMatchedTags;
        
        /// <summary>
        /// Works on the distinct view, so each default name adds at most one entry. Each entry's
        /// text comes from the record's ToString with the given separator, and the entries are
        /// joined with nothing in between. LoadFromPrilelixVar later splits the string on ';'.
        /// </summary>
        public string MakePrilelixVar(string seperator=",")
        { 
            TagMapCollection lf=GetDistinctCollection();
            string TTagMap = "";
            foreach (TagMapRecord s in lf)
            {
                if (s.m_AlternateName != "") //Don't bother if there is no alternate
                    TTagMap += s.ToString(seperator);
            }
            
            return TTagMap;
        }


      /// <summary>
      /// Looks the tag up through FindTag, by Name first and then by default name, ignoring case.
      /// It returns "" when there is no match.
      /// </summary>
      public string GetStrVar(string Tag)
      {
        TagMapRecord tag = FindTag( Tag);
        if( tag !=null)
        return tag.m_sValue;

        return "";
      }


      /// <summary>
      /// When no record matches, a new one is built and given this collection as a constructor
      /// argument. This method never calls Add itself.
      /// </summary>
      public void SetStrVar(string Tag , string value)
      {
        TagMapRecord tag = FindTag(Tag);
            if (tag == null) //if not found create it!
            {
                tag = new TagMapRecord("", Tag, "", this,false,null);
            }

            tag.m_sValue = value; 
      }


        /// <summary>
        /// GroupBy keeps groups in first-seen order, and First takes the earliest record of each.
        /// For example, A(X), B(Y), C(X) gives [A, B]. The result holds the same record objects, so
        /// edits made through it change these records. Its FormGUID and ActiveTestGUID keep their
        /// defaults.
        /// </summary>
        public TagMapCollection GetDistinctCollection()
        {
            IEnumerable<TagMapRecord> filteredMap = this
                .GroupBy(record => record.m_DefaultName)
                .Select(group => group.First());

            TagMapCollection tf = new TagMapCollection();
            foreach (TagMapRecord r in filteredMap)
            {
                tf.Add(r);
            }

            return tf;
        }

        public void SaveToCsv(string FileName)
        {
            // Overwrites any existing file with the full CSV text.
            File.WriteAllText(FileName,GetCsvString());
            
        }

        public string GetCsvString()
        {
            // The alternate map uses '|' because ',' would break the two-field line rule. Without
            // alt tags the header reads just "AltTags,", which still splits into two fields.
            string prilelixVar=TagMapRecord.bUseAltTags?MakePrilelixVar("|"):"";
            string Ftxt = "AltTags,"+prilelixVar+"\n" ;
            foreach (TagMapRecord tf in this)
            {
                try
                {
                    // Records named "unset" or "xx", in any case, are left out. An exception from
                    // a single record, such as a null Name or value, skips only that record.
                    if (tf.Name.ToLower() != "unset" && tf.Name.ToLower() != "xx")
                        Ftxt += tf.Name + "," + tf.m_sValue.Replace(',', CommaReplacement).Replace('\n', NewLineReplacement)  + "\n";
                }
                catch
                {
                    //just keep going
                }
            }

            return Ftxt;
        }
        

        /// <summary>
        /// A missing file gets a new document with the test GUID in result slot 0. An existing file
        /// is read, and a result is added only when none has ActiveTestGUID. If ReadPrilelixXml
        /// throws, doc stays null and the file is not written.
        /// </summary>
        public void SaveToPrilelixXml( string FileName)
        {
            PrilelixXmlGenerator doc = null;
            // The GUID is kept in the field, so later saves go to the same result instead of
            // adding new ones.
            if (string.IsNullOrEmpty(ActiveTestGUID))
                ActiveTestGUID = PrilelixXmlGenerator.GetRandomPrilelixXmlGUID();

            if (!File.Exists(FileName))
            {
                doc=new PrilelixXmlGenerator();
               
                doc.SetPrilelixXmlDocAttributes();
                doc.SetTestGUID(0, ActiveTestGUID);
            }

            else 
            {
                try
                {
                    doc = PrilelixXmlGenerator.ReadPrilelixXml(FileName);

                    bool bFound = false;
                    foreach (var result in doc.DocumentpdbXml.ResultHeaders)
                    {
                        if (result.ResultGuid.Equals(ActiveTestGUID))
                        {
                            bFound = true;
                        }
                    }

                    if (!bFound)
                    {
                        doc.AddResult(ActiveTestGUID);
                    }
                }

                catch
                {
                    new MessageWindow(Properties.Resources.XamlReadFailed);
                }
                
            }
            if (doc != null)
            {
                doc.SetAssetAttributesForDoc(FormGUID, "", ""); //doc may already have atts, but just in case we didn't have a form guid before
                string altTags = "";
                if(TagMapRecord.bUseAltTags)
                    altTags = MakePrilelixVar();
                // Written even when empty. ReadFromPrilelixXml restores the alternate map only
                // when this value is non-empty.
                doc.AddNameplateTagVar("AltTags", altTags, ActiveTestGUID);

                foreach (TagMapRecord tag in this)
                {
                    if (tag.Name.ToLower() != "unset" && tag.Name.ToLower() != "xx") //don't write unset or xx
                    {
                        // Nameplate records are stored as nameplate variables; all others are
                        // stored as data variables of the result.
                        if (tag.m_NameplateData)
                            doc.AddNameplateTagVar(tag.Name, tag.m_sValue, ActiveTestGUID);
                        else
                            doc.AddDataTagVar(tag.Name, tag.m_sValue, ActiveTestGUID); // if not a nameplate then it must be a result.
                    }
                }
                //Save the final output
                doc.WritePrilelixXml(FileName);
            }

        }

        /// <summary>
        /// With ForceBase only m_DefaultName is compared. Otherwise Name is tried first and
        /// m_DefaultName second, both with case-insensitive current-culture comparison. For
        /// example, "volts" matches a record whose Name is "Volts". Any exception during the search
        /// returns null.
        /// </summary>
        public TagMapRecord FindTag(string tagName, bool ForceBase=false)
        {
            TagMapRecord tf = null;
            try
            {
                if (ForceBase)
                    tf = this.Where(x => string.Equals(x.m_DefaultName, tagName, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
                else
                {
                    tf = this.Where(x => string.Equals(x.Name, tagName, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
                    if (tf == null)
                        tf = this.Where(x => string.Equals(x.m_DefaultName, tagName, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
                }
                
            }
            catch
            {
                // Probably not found, leaving as null for return, no need to do anything. 
            }
            
            return tf;
        }

        /// <summary>
        /// Only lines that split into exactly two fields are used. "AltTags,..." and "Volts,12"
        /// qualify, while a line with an unreplaced comma is skipped.
        /// </summary>
        public void ReadFromCsv(string FileName)
        {
            Mouse.OverrideCursor = Cursors.Wait;

            try
            {
                string[] lines = File.ReadAllLines(FileName);

                foreach (string line in lines)
                {
                    var fields = line.Split(',');

                    if (fields.Length == 2)
                    {
                        string tagname = fields[0];
                        // GetCsvString writes this header first, so the alternate map is restored
                        // before any later line is looked up by name. A non-empty header also sets
                        // the shared bUseAltTags flag.
                        if (tagname == "AltTags" && fields[1] != "") //loading the tagmap using PrilelixVar seperated by | between tags;
                        {
                            TagMapRecord.bUseAltTags = true; //Make sure we use alttags, flag for the UI should this file have been saved using alttags.
                            ClearAlternateMap();
                            LoadFromPrilelixVar(fields[1], '|');
                        }
                        // This also runs for the AltTags line, setting the value of any record
                        // that matches that name.
                        TagMapRecord tag = FindTag(tagname);
                        if (tag != null)
                        {
                            tag.m_sValue = fields[1].Replace(CommaReplacement, ',').Replace(NewLineReplacement,'\n');
                        }
                    }
                }
            }
            catch
            {
                //Just parsing lines the best we can;
                Mouse.OverrideCursor = null;
                // The read stops at the first exception. Values already applied stay, and the
                // cursor is reset before the message.
                new MessageWindow(Properties.Resources.FileReadFailed);
            }

            Mouse.OverrideCursor = null;
        }

        protected bool IsCsvFile(string FileName)
        {
            // The extension is lowercased first, so ".CSV" also counts. Any other extension is
            // treated as XML by the callers.
            string ext=Path.GetExtension(FileName).ToLower();
            return (ext == ".csv");
        }

        public void ReadFromFile(string FileName)
        {
            // Resets every record to its reset value first, so tags missing from the file don't
            // keep old values.
            ClearData();

            if (IsCsvFile(FileName))
                ReadFromCsv(FileName);
            else
                ReadFromPrilelixXml(FileName);
        }

        public void SaveToFile(string FileName)
        {
            if (IsCsvFile(FileName))
                SaveToCsv(FileName);
            else
                SaveToPrilelixXml(FileName);
        }

        /// <summary>
        /// Builds one picker entry per result header from its test date in "G" format. Two more
        /// entries follow: one to start a new session and one to delete a result. index defaults to
        /// the last header, the newest if headers are kept in append order.
        /// </summary>
        public void ReadFromPrilelixXml(string FileName)
        {
            try
            {
                var PrilelixFile = PrilelixXmlGenerator.ReadPrilelixXml(FileName);
                var index = 0;

                List<string>restsultsList  = new List<string> { };
                foreach (var rst in PrilelixFile.DocumentpdbXml.ResultHeaders)
                {
                    if (rst != null)
                    {
                        DateTime tmp = (DateTime)rst.TestDate;
                        restsultsList.Add(tmp.ToString("G"));
                    }
                }

                // With no result headers, nothing is loaded and no picker is shown.
                if (restsultsList.Count > 0)
                {
                    index = restsultsList.Count -1;
                    
                    // we need to duplicate before we append text for the picker.
                    List<string> restsultsListTrunk = new List<string>(restsultsList);

                    for (int i = 0; i < restsultsList.Count; i++)
                    {
                        restsultsList[i] = Properties.Resources.OpenPrefix + " " + restsultsList[i];
                    }
                    
                    restsultsList.Add(Properties.Resources.NetTestSession);

                    restsultsList.Add(Properties.Resources.DeleteTestDate);
                    //create a picker window with a list of the open times, add "Open Net" at the end and set it to the default
                    Picker picker = new Picker(restsultsList, 400);
                    picker.HelpText = Properties.Resources.TestPickerHelp;
                    var bOk = picker.ShowDialog();
                    if (bOk == true)
                    {
                        if (picker.RetValStr.Equals(Properties.Resources.NetTestSession))
                        {
                            // Passing false resets every record, nameplate included. Only
                            // nameplate values are then copied back from the header at index,
                            // which is still the last one.
                            ClearData(false);
                            foreach (var tag in PrilelixFile.DocumentpdbXml.ResultHeaders[index]
                                         .TagVars) //does not contain ie.: Spi4000Map
                            {
                                try
                                {
                                    TagMapRecord tagRecord =
                                        FindTag(tag.TagName); //find our internal record of this variable, if found
                                    if (tagRecord != null)
                                    {
                                        if (tagRecord.m_NameplateData)
                                            tagRecord.m_sValue = tag.TagValue
                                                .ToString(); //set the value of found, which will set the internal double as well
                                    }
                                }
                                catch (Exception e) //catch all just so we keep going
                                {
                                    Console.Write($"Issue with FindTag {e}");
                                }
                            }

                            // A fresh GUID makes the next save add a new result, so the one just
                            // copied from stays unchanged.
                            ActiveTestGUID = PrilelixXmlGenerator.GetRandomPrilelixXmlGUID();
                        }
                        else if (picker.RetValStr.Equals(Properties.Resources.DeleteTestDate))
                        {
                            Picker pickerTestDate = new Picker(restsultsListTrunk, 200);
                            bOk = pickerTestDate.ShowDialog();
                            if (bOk == true)
                            {
                                // RetVal of the date-only picker is the header position, because
                                // that list holds only the dates.
                                index = (int)(pickerTestDate.RetVal);

                                OkCancelWindow ow = new OkCancelWindow(Properties.Resources.DeleteTestDatePromp);
                                if (ow.IsOk)
                                {
                                    // The header is removed and the file is rewritten at once,
                                    // after confirmation. Tag values in memory are not changed.
                                    PrilelixFile.DocumentpdbXml.ResultHeaders.RemoveAt(index);
                                    PrilelixFile.WritePrilelixXml(FileName);
                                }
                            }

                        }
                        else
                        {
                            // Date entries come first in the picker list, so the chosen position
                            // is the header index. The result's GUID is kept so later saves update
                            // that same result.
                            index = (int)(picker.RetVal);
                            ActiveTestGUID = PrilelixFile.DocumentpdbXml.ResultHeaders[index].ResultGuid;
                            var TagVars = PrilelixFile.DocumentpdbXml.ResultHeaders[index].TagVars;
                            // Cleared before the loop and set again only if this result carries a
                            // non-empty AltTags variable.
                            TagMapRecord.bUseAltTags = false;
                            foreach (var tag in TagVars) //includes ie.: Spi4000Map all nameplate and test vars
                            {
                                string tagVal = tag.TagValue.ToString();

                                //Look for alt tags
                                if (tag.TagName == "AltTags" && tagVal != "") //clear out the alttags and restore
                                {
                                    TagMapRecord.bUseAltTags = true; //Make sure we use alttags, flag for the UI should this file have been saved using alttags.
                                    ClearAlternateMap();
                                    // Uses the default ',' separator, since XML values are not
                                    // split on commas the way CSV lines are.
                                    LoadFromPrilelixVar(tagVal); 
                                }

                                TagMapRecord tagRecord =
                                    FindTag(tag.TagName); //find our internal record of this variable, if found
                                if (tagRecord != null)
                                {
                                    tagRecord.m_sValue = tagVal; //set the value of found, which will set the internal double as well
                                    double val = tagRecord.m_dValue;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e) //catch all just so we keep going
            {
                Console.Write($"Issue reading PrilelixXml {e}");
                new MessageWindow(Properties.Resources.XamlReadFailed);
            }
        }

        /// <summary>
        /// When bKeepNameplateData is true, nameplate records keep their values. Every other record
        /// returns to m_ResetValue.
        /// </summary>
        public void ClearData(bool bKeepNameplateData=false)
        {
            foreach (TagMapRecord rec in this)
            {
                if (!bKeepNameplateData || !rec.m_NameplateData)
                {
                    rec.m_sValue = rec.m_ResetValue;
                }
            }
        }

        /// <summary>
        /// Marks every record, including duplicates by default name.
        /// </summary>
        public void SetAllDirty()
        {
            foreach (TagMapRecord rec in this)
            {
                rec.m_bDirty = true;
            }
        }

        public void SetAllClean()
        {
            foreach (TagMapRecord rec in this)
            {
                rec.m_bDirty = false;
            }
        }


        /// <summary>
        /// Clears all alternate names, then splits the text on ';' into entries and each entry on
        /// the separator. An entry with at least two words is passed whole to Parse on every record
        /// whose m_DefaultName exactly equals the first word, case included. For example,
        /// "Volts,V1;Amps,A1" calls Parse("Volts,V1", ',') on each "Volts" record. An empty last
        /// entry has one word and is skipped. An exception stops parsing, and the entries already
        /// applied stay.
        /// </summary>
        public void LoadFromPrilelixVar(string VarListStr, char seperator = ',')
        {
            try
            {
                ClearAlternateMap();

                string[] Varlist = VarListStr.Split(';');
                foreach (string Var in Varlist)
                {
                    var words = Var.Split(seperator);
                    if (words.Length >= 2)
                    {
                       var tag=this.Where(x => x.m_DefaultName == words[0]).ToList();
                       foreach (TagMapRecord rec in tag)
                       {
                           rec.Parse(Var, seperator);
                       }
                    }
                }
            }
            catch
            {
                //Just parse the lines the best we can;
            }
        }

        public void ClearAlternateMap()
        {
            foreach (TagMapRecord tf in this)
            {
                // An empty alternate name makes MakePrilelixVar leave the record out.
                tf.m_AlternateName = "";
            }
        }

        /// <summary>
        /// SaveTagMap writes "GUID=", a 20-character GUID and ";", then a line end. Substring(5,20)
        /// takes the GUID, and Substring(28) skips 5 + 20 + 1 plus the two-character "\r\n" that
        /// WriteLine writes on Windows. Shorter text throws and shows the read-failed message.
        /// FormGuid is updated through ref.
        /// </summary>
        public void LoadTagMap(string FileName,ref string FormGuid)
        {
            if (File.Exists(FileName))
            {
                try
                {
                    ClearAlternateMap();

                    var str = File.ReadAllText(FileName);
                    if(str.StartsWith("GUID="))
                    {
                        FormGuid=str.Substring(5,20);
                        str = str.Substring(28);
                    }

                    LoadFromPrilelixVar(str);
                }
                catch
                {
                    new MessageWindow(Properties.Resources.FileReadFailed);
                }
            }
        }
    }

    public partial class TagMap : Window
    {
        /// <summary>
        /// Static, so the folder and the last file are shared by every TagMap window and remembered
        /// between openings.
        /// </summary>
        public static string LastTagMapDir = "";
        public static string LastFile = "";
        /// <summary>
        /// m_OriginalMap is the caller's collection, and m_FullTagMap is its distinct view sharing
        /// the same records. m_TagMap is the possibly filtered list shown in the grid.
        /// </summary>
        public TagMapCollection m_OriginalMap;
        public TagMapCollection m_TagMap;
        public TagMapCollection m_FullTagMap;
        public string m_FormGuid="";
        /// <summary>
        /// Must match the 20 characters that LoadTagMap reads after "GUID=".
        /// </summary>
        public const int m_FormGuidLength = 20;


        /// <summary>
        /// Grid edits change the first record of each default name in the caller's collection
        /// directly. Duplicates are brought up to date in Window_Closing.
        /// </summary>
        public TagMap(TagMapCollection tagMap)
        {
            m_OriginalMap = tagMap;
            m_FullTagMap= tagMap.GetDistinctCollection();
            m_TagMap = m_FullTagMap;
            InitializeComponent();
            Refresh();
        }

        private void OnNameplateFilter(object sender, KeyEventArgs e)
        {
        }
        /// <summary>
        /// On Enter, the search runs over the list already shown, so filters narrow each other. The
        /// match is a case-sensitive Contains. Empty text restores the full list, and the box is
        /// cleared either way.
        /// </summary>
        private void OnEnterNameFilter(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                TextBox tf = (TextBox)sender;
                string str =tf.Text.ToString();
                if(str=="")
                {
                    Reset();
                }
                else
                {
                    Filter(m_TagMap.Where(n=>n.m_DefaultName.Contains(str)).ToList());
                }
                tf.Text = "";
            }
        }
        /// <summary>
        /// Same as the name filter, applied to alternate names.
        /// </summary>
        private void OnEnterAltNameFilter(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                TextBox tf = (TextBox)sender;
                string str =tf.Text.ToString();
                if(str=="")
                {
                    Reset();
                }
                else
                {
                    Filter(m_TagMap.Where(n=>n.m_AlternateName.Contains(str)).ToList());
                }
                tf.Text = "";
            }
        }
        /// <summary>
        /// Same as the name filter, applied to descriptions.
        /// </summary>
        private void OnEnterDescriptionFilter(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                TextBox tf = (TextBox)sender;
                string str = tf.Text.ToString();
                if (str == "")
                {
                    Reset();
                }
                else
                {
                    Filter(m_TagMap.Where(n => n.m_Description.Contains(str)).ToList());
                }
                tf.Text = "";
            }
        }

        /// <summary>
        /// Shows the full distinct list again.
        /// </summary>
        void Reset()
        {
            m_TagMap = m_FullTagMap;
            Refresh();   
        }

        /// <summary>
        /// Same as the name filter, applied to string values.
        /// </summary>
        private void OnEnterValueFilter(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                TextBox tf = (TextBox)sender;
                string str =tf.Text.ToString();
                if(str=="")
                {
                    Reset();
                }
                else
                {
                    Filter(m_TagMap.Where(n=>n.m_sValue.Contains(str)).ToList());
                }
                tf.Text = "";
            }
        }

        private void OnEnterReadFilter(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// The new collection holds the same record objects, so edits to a filtered row reach the
        /// full map and the caller's map.
        /// </summary>
        void Filter(List<TagMapRecord>list)
        {
            m_TagMap = new TagMapCollection();
            foreach (TagMapRecord rec in list)
            {
                m_TagMap.Add(rec);
            }

            Refresh();
        }

        /// <summary>
        /// Because the field is static, only the first call sets the folder. Later calls keep the
        /// folder used last.
        /// </summary>
        public void InitDirectory(string DirName)
        {
            if(LastTagMapDir=="")
                LastTagMapDir=DirName;
        }

        /// <summary>
        /// Setting null first makes the bindings and the grid reload even when the same object is
        /// assigned again.
        /// </summary>
        private void Refresh()
        {
            DataContext=null;
            DataContext = this;
            TagMapTable.ItemsSource = null;
            TagMapTable.ItemsSource = m_TagMap;
        }

        /// <summary>
        /// LastFile is static, so Save writes to the last file opened or saved by any TagMap
        /// window. Save As is used when there is none.
        /// </summary>
        private void OnSave(object sender, RoutedEventArgs e)
        {
            if (LastFile != "")
            {
                SaveTagMap(LastFile);
            }
            else
                OnSaveAs(sender, e);
        }

        private void OnSaveAs(object sender, RoutedEventArgs e)
        {
            
            string filter= "RaldaVo TagMap file (*.pdbtm)|*.PrilelixTm| Text file  (*.PrilelixTm)|*.PrilelixTm"; ;
            
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();

            dlg.Filter = filter;
            dlg.InitialDirectory = LastTagMapDir;
            dlg.OverwritePrompt = true;
            bool?ret=dlg.ShowDialog();

            if (ret == true)
            {
                SaveTagMap(dlg.FileName);
            }

        }

        /// <summary>
        /// Asks before overwriting only when Default.pdbtm already exists in LastTagMapDir.
        /// </summary>
        private void OnSaveAsDefault(object sender, RoutedEventArgs e)
        {
            bool ok = true;
            if (File.Exists(Path.Combine(LastTagMapDir,"Default.pdbtm")))
                ok=new MessageWindow(Properties.Resources.OverwriteDefaultPrompt,true,true).IsOk;
            if (ok)
            {
                SaveTagMap(Path.Combine(LastTagMapDir, "Default.pdbtm"));
            }     
        }

        /// <summary>
        /// Writes the GUID header line that LoadTagMap reads at fixed offsets, then the alternate
        /// map of the full list. LastFile changes only when writing succeeds.
        /// </summary>
        private void SaveTagMap(string FileName)
        {
            try
            {
                using (StreamWriter outputFile = new StreamWriter(FileName))
                {
                    outputFile.WriteLine("GUID=" + mg.FixedLengthStr(m_FormGuid, m_FormGuidLength) + ";");
                    outputFile.WriteLine(MakePrilelixVar());
                }

                LastFile = FileName;
            }
            catch
            {
                new MessageWindow(Properties.Resources.FileWriteFailed);
            }
        }
        /// <summary>
        /// Loads into m_FullTagMap, whose records are shared with the caller's map, and updates
        /// m_FormGuid through ref.
        /// </summary>
        void LoadTagMap(string FileName)
        {
            try
            {
                m_FullTagMap.LoadTagMap(FileName,ref m_FormGuid);
                Refresh();
                LastFile = FileName;
            }
            catch
            {
                new MessageWindow(Properties.Resources.FileReadFailed);
            }
        }

        private void OnOpen(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.InitialDirectory = LastTagMapDir;
            
            dlg.Filter = "RaldaVo TagMap file (*.pdbtm)|*.PrilelixTm| Text file  (*.PrilelixTm)|*.PrilelixTm"; ;
            // FilterIndex counts from 1, so this preselects the second entry.
            dlg.FilterIndex = 2;
            dlg.RestoreDirectory = true;

            if (dlg.ShowDialog() == true)
            {
                var fileName = dlg.FileName;
                LoadTagMap(fileName);
            }
        }

        private void OnExit(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OnClearFilter(object sender, RoutedEventArgs e)
        {
            Reset();
        }

        private void OnEmbed(object sender, RoutedEventArgs e)
        {
            new MessageWindow(Properties.Resources.OnEmbedTagMapMsg);
            // Wraps the full alternate map in a SetVar call for "Spi4000Map". A space sits between
            // the opening quote and the map text.
            string str ="call SetVar(\"Spi4000Map\",\" " + MakePrilelixVar()+"\" ) \n";
            Clipboard.SetText(str);
        
        }

        private string MakePrilelixVar()
        {
            return (m_FullTagMap.MakePrilelixVar());
        }
        private void OnNew(object sender, RoutedEventArgs e)
        {
            // Clears alternate names only on the rows shown now, so with a filter active the other
            // records keep theirs.
            if (new OkCancelWindow(Properties.Resources.NewTagMapYesNo).IsOk)
            {
                m_TagMap.ClearAlternateMap();
                Refresh();
            }
        }

        private void OnNameplateFilter(object sender, MouseButtonEventArgs e)
        {
            var tt="Filter For Nameplate Only";
            Picker picker = new Picker (new List<string> {tt},500);
            var bOk=picker.ShowDialog();
            if (bOk == true)
            {
                // Applied only when the user confirms the single picker entry. It narrows the list
                // shown now.
                Filter(m_TagMap.Where(n => n.m_NameplateData == true).ToList());
            }
        }

        /// <summary>
        /// For each original record, finds the first record in the full map with the same default
        /// name. If that is the same object, the grid edits already applied. Otherwise the record
        /// is a duplicate and takes over that record's alternate name. For example, with originals
        /// A(X), B(Y), C(X) the full map is [A, B], so C copies A's alternate name.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            //Need to update the original map with the changes, we only update the AltTag;
            foreach (TagMapRecord og in m_OriginalMap)
            {
                TagMapRecord tagRec=m_FullTagMap.FindTag(og.m_DefaultName, true); //find the record in copy of original tagmap
                if (!ReferenceEquals(tagRec, og))
                {//a different record with the same name, take over its alternate name
                    og.m_AlternateName = tagRec.m_AlternateName;
                }
            }
        }
    }
}
