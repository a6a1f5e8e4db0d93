using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Newtonsoft.Json;
using PelneRix.Utility;

namespace PelneRix
{
    public class CurveFileList
    {
        protected bool m_bChanged;
        public List<CurveFileInfo> m_Files = new List<CurveFileInfo>();    // Full list of .crv and .vb files as read from file system.
        public List<ThreeColumnPickerRecord> m_PickList = new List<ThreeColumnPickerRecord>(); // List of .crv and .vb files grouped into hierarchy of MFG/Family/Model for purpose of displaying pick list.

        protected string m_JsonFileCatalogName = "";

        //Adding for creating JSON file for molded and recloser curves
        public CurveFileList()
        {

        }
        public void InitForMoldedCase(string rootDirectory)
        {
            m_JsonFileCatalogName = rootDirectory + "\\CurveCatalog_MoldedCase.json";
            ReadFromJsonFile();
            if (m_Files == null)
                m_Files = new List<CurveFileInfo>();
            else
            {
                //Remove any null entries.  Likely seeing this because format changed and therefore nothing there that can be read from JSON file.
                m_Files.RemoveAll(f => f == null);
            }
            ExpandForMoldedCase();
        }

        //Creating JSON file for MCCB and Recloser
        public void CreateMoldedCaseJSON(string rootDirectory, List<CurveFileInfo> ProvidedList)
        {
            m_JsonFileCatalogName = rootDirectory + "\\CurveCatalog_MoldedCase.json";
            m_Files = ProvidedList;
            WriteToJsonAndExpandMoldedCase();
        }

        public void WriteToJsonAndExpandMoldedCase()
        {
            WriteToJsonFile();
            ExpandForMoldedCase();
        }
        public void InitForRecloser(string rootDirectory)
        {
            m_JsonFileCatalogName = rootDirectory + "\\CurveCatalog_Recloser.json";
            ReadFromJsonFile();
            if (m_Files == null)
                m_Files = new List<CurveFileInfo>();
            else
            {
                //Remove any null entries.  Likely seeing this because format changed and therefore nothing there that can be read from JSON file.
                m_Files.RemoveAll(f => f == null);
            }
            ExpandForMoldedCase();
        }

        public void CreateRecloserJSON(string rootDirectory, List<CurveFileInfo> ProvidedList)
        {
            m_JsonFileCatalogName = rootDirectory + "\\CurveCatalog_Recloser.json";
            if (File.Exists(m_JsonFileCatalogName)==false)
            {
                m_Files = ProvidedList;
                WriteToJsonAndExpandMoldedCase();
            }
        }
        public bool CheckFileExistence()
        {
            return File.Exists(m_JsonFileCatalogName);
        }

        public CurveFileList(string rootDirectory)     // Constructor.  Loads list of .crv and .vb files found in and below given root directory.  Stores it in this object as dual representations.
        {
            m_JsonFileCatalogName = rootDirectory + "\\CurveCatalog.json";
            ReadFromJsonFile();
            if (m_Files == null)
                m_Files = new List<CurveFileInfo>();
            else
            {
                //Remove any null entries.  Likely seeing this because format changed and therefore nothing there that can be read from JSON file.
                m_Files.RemoveAll(f => f == null);
                m_Files.ForEach(f => f.m_bFound = false); // the catalog stores m_bFound; the scan below sets it again
            }
            LoadVBFilesFromRootDirectory(rootDirectory);
            RemoveNotFoundFiles();
            if (m_bChanged)
                WriteToJsonFile();
            Expand();
        }
        protected void RemoveNotFoundFiles()
        {
            foreach (var cr in m_Files.Where(obj => obj.m_bFound == false).ToList())
            {
                m_Files.Remove(cr);
                m_bChanged = true;
            }
        }

        protected void LoadVBFilesFromRootDirectory(string rootDirectory)
        {
            try
            {
                var FileExt = ".vb";

                var files = Directory.GetFiles(rootDirectory, "*" + FileExt, System.IO.SearchOption.AllDirectories).ToList();
                FileExt = ".crv";
                files.AddRange(Directory.GetFiles(rootDirectory, "*" + FileExt, System.IO.SearchOption.AllDirectories).ToList());
                foreach (var file in files)
                {
                    DateTime dtCurve = File.GetLastWriteTime(file);
                    var cRec = m_Files.FirstOrDefault(f => f.m_FilePath == file);
                    if (cRec == null)
                    {
                        cRec = new CurveFileInfo() { m_Type = "SolidState", m_FilePath = file, m_LastModTime = dtCurve };
                        try
                        {
                            UpdateFileInfo(cRec);
                            m_Files.Add(cRec);
                        }
                        catch
                        {
                            MessageBox.Show(PelneRix.Properties.Resources.FailedToLaodCrvFile + "'" + file);
                        }
                    }
                    else
                    {
                        if (cRec.m_LastModTime != dtCurve)
                        {
                            cRec.m_LastModTime = dtCurve;
                            try
                            {
                                UpdateFileInfo(cRec);
                            }
                            catch
                            {
                                MessageBox.Show(PelneRix.Properties.Resources.FailedToLaodCrvFile + "'" + file);
                            }
                        }
                    }
                    cRec.m_bFound = true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("An error occurred: " + ex.Message);
            }
        }

        protected string ParseStringValue(string Tag, List<string> SrcLines)
        {
            string sVal = "";
            var srcLine = SrcLines.FirstOrDefault(line => line.Contains(Tag + " ="));
            if (srcLine != null)
                sVal = mg.ParseQuotedString(srcLine);
            return sVal;
        }

        protected void Expand()
        {
            m_PickList.Clear();
            int Ndx = 0;
            foreach (var cr in m_Files)
            {
                if (cr.m_MfgList == null)
                    cr.m_MfgList = new List<string>() { cr.m_Mfg };
                foreach (var mfg in cr.m_MfgList)
                {
                    string FgColor = "Blue";  // .VB is blue.
                    if (cr.m_FilePath.ToLower().Contains(".crv"))
                        FgColor = "Maroon";   // .CRV is maroon.
                    foreach (var mod in cr.m_ModelList)
                    {
                        var p = new ThreeColumnPickerRecord() { m_Obj = cr, m_Col1 = mfg, m_Col2 = cr.m_Family, m_Col3 = mod, m_Extra = cr.m_Type, m_FgColor = FgColor, m_Combined = (cr.m_Mfg + cr.m_Family + mod).ToLower(), m_Ndx = Ndx++ };   // Create a record.
                        m_PickList.Add(p);                                 // Add record to the picker drill-down list.
                    }
                }
            }
        }

        protected void ExpandForMoldedCase()
        {
            m_PickList.Clear();
            int Ndx = 0;
            foreach (var cr in m_Files)
            {
                if (cr.m_MfgList == null)
                    cr.m_MfgList = new List<string>() { cr.m_Mfg };
                foreach (var mfg in cr.m_MfgList)
                {
                    string FgColor = "Blue";  // .VB is blue.
                    if (cr.m_FilePath.ToLower().Contains(".crv"))
                        FgColor = "Maroon";   // .CRV is maroon.
                    foreach (var mod in cr.m_ModelList)
                    {
                        var p = new ThreeColumnPickerRecord() { m_Obj = cr, m_Col1 = mfg, m_Col2 = mod, m_Col3 = cr.m_CurveName, m_Extra = cr.m_Type, m_FgColor = FgColor, m_Combined = (cr.m_Mfg + cr.m_Family + mod).ToLower(), m_Ndx = Ndx++ };   // Create a record.
                        m_PickList.Add(p);                                 // Add record to the picker drill-down list.
                    }
                }
            }
        }

        public static void EncryptDirectory(string SrcDir, string DestDir)  // Encrypts all .VB files in the SrcDir folder and writes them to DestDir folder as .CRV files using Epoch().
        {
            if (DestDir.Last() != '\\')
                DestDir += '\\';
            if (SrcDir.Last() != '\\')
                SrcDir += '\\';

            var FileExt = ".vb";

            try
            {
                var files = Directory.GetFiles(SrcDir, "*" + FileExt, System.IO.SearchOption.AllDirectories).ToList();
                foreach (var file in files)
                {
                    var loc = DestDir + file.Replace(SrcDir, "");
                    loc = loc.Replace(".vb", ".crv");
                    mg.CreateDirectories(loc);  // Ensure destination folder hierarchy exists.
                    Epoch(System.IO.File.ReadAllText(file), loc, "CURVE_KEY_PLACEHOLDER");
                }
            }
            catch { }
        }

        public static void Epoch(string str, string loc, string p)
        {
            var gcm = new Random().Next(97, 117);
            var hello = new Random().Next(97, 117);
            // create key

            p += Convert.ToChar(gcm);
            p += Convert.ToChar(hello);

            gcm += 5;
            hello += 5;


            // parse
            string gg = Convert.ToChar(gcm).ToString() + Convert.ToChar(hello).ToString();
            var data = EncodingUtility.EncryptString(str, p);
            try { mg.CreateDirectories(loc); System.IO.File.WriteAllText(loc, gg + data); }
            catch { }
        }

        public static List<string> ReadSrcLines(string path)
        {
            List<string> src = null;
            if (path.ToLower().Contains(".crv"))
            {
                string crvString = Pulsar(System.IO.File.ReadAllText(path), "CURVE_KEY_PLACEHOLDER");
                src = crvString.Split('\n').ToList();
            }
            else
                src = System.IO.File.ReadAllLines(path).ToList();
            return src;
        }

        protected void UpdateFileInfo(CurveFileInfo cInfo)  // Determine the file type and parse out the model list and other useful info.
        {
            var src = ReadSrcLines(cInfo.m_FilePath);
            cInfo.m_Type = ParseStringValue("Type", src);
            if (string.IsNullOrWhiteSpace(cInfo.m_Type))
            {
                cInfo.m_Type = "SolidState";    // If not specified, must be SolidState curve.
            }
            cInfo.m_Mfg = ParseStringValue("p.Manufacturer", src);
            cInfo.m_Family = ParseStringValue("p.Family", src);
            cInfo.m_ModelList = ParseStringValue("p.Model", src).Split(',').ToList();
            cInfo.m_MfgList = cInfo.m_Mfg.Split(',').ToList();
            m_bChanged = true;
        }

        private void WriteToJsonFile()
        {
            var serializedList = JsonConvert.SerializeObject(m_Files, Newtonsoft.Json.Formatting.Indented);
            File.WriteAllText(m_JsonFileCatalogName, serializedList);
        }
        private void ReadFromJsonFile()
        {
            m_Files.Clear();
            if (File.Exists(m_JsonFileCatalogName))
            {
                var jsonText = File.ReadAllText(m_JsonFileCatalogName);
                m_Files = JsonConvert.DeserializeObject<List<CurveFileInfo>>(jsonText);
            }
        }

        public static string Pulsar(string str, string p)
        {
            char gcm = Convert.ToChar((int)str[0] - 5);
            char hello = Convert.ToChar((int)str[1] - 5);

            p += gcm.ToString();
            str = str.Substring(2);

            p += hello.ToString();
            var data = PelneRix.Utility.EncodingUtility.DecryptString(str, p);
            return data;
        }
    }
}
