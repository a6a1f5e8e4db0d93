/*
 * Hosts a runtime-loaded XAML form inside a WPF user control, wires it to the shared mg.ValueModel
 * bindings, and drives the form's embedded script through mg.vbScript. LoadForm clears the
 * previous form and calls LoadSubForm, which wraps the form text in a Grid root, pulls out the
 * x:Code block and parses the XAML asynchronously. Each completed parse calls XamlLoadDone, which
 * counts down pending loads and, after the last one, merges every form's script into one program
 * and runs OnInit. OpenFile and its helpers read CSV-style or .pdbxml data files into tags,
 * tables, embedded subforms and images. Two timers run off the UI thread: one polls live values,
 * the other reloads the form when a watched file changes.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Xml;
using PrilelixXmlGenerator.Common;
using PrilelixXmlGenerator.Xml.Header;
using PrilelixXmlGenerator.Xml.Vars;
using static PrilelixXmlGenerator.Common.CmnFunctions;
using PelneRix.PrilelixVarClasses.PrilelixXmlFolder;
namespace PelneRix
{
    public partial class UserForm : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Full path of the top form last passed to LoadForm, built as FormDirectory\Name.xaml.
        /// </summary>
        public string LastFormName = "";

        /// <summary>
        /// Static, so every instance shares one form and data directory; OnOpenButton can repoint
        /// the form directory to the folder of a chosen .xaml file.
        /// </summary>
        public static string m_FormDirectory = "";
        public static string m_DataDirectory = "";

        private System.Windows.FrameworkElement FormObject;
        /// <summary>
        /// Countdown gate for PresentValue: 0 stops live reads, values above 1 are decremented once
        /// per 500 ms tick, and only 1 lets live reads and OnUpdate run. LoadForm sets 3, so live
        /// reads resume about two ticks after a load.
        /// </summary>
        private volatile int FormLoaded = 0;
        /// <summary>
        /// Set false just before an asynchronous XAML parse starts and true when XamlLoadDone
        /// fires; LoadData polls it to wait for the form before loading values.
        /// </summary>
        private volatile bool OneOfTheFormsHasLoaded = true;
        protected BaseInstrument m_Instrument = null;
        private int SimThreadToggle = 0;
        /// <summary>
        /// Number of asynchronous XAML parses started by LoadSubForm that have not yet finished;
        /// XamlLoadDone builds the script only when it drops back to zero.
        /// </summary>
        private int SubLoadCounter = 0;
        public List<ScriptObject> ExtraObjects = new List<ScriptObject>();
        /// <summary>
        /// Subforms embedded in the sections of a CSV-style data file, filled by
        /// ParseSubformContent and consulted by LoadSubForm before the disk copy.
        /// </summary>
        public List<SubformLoadedObj> DataFileSubforms = new List<SubformLoadedObj>();
        /// <summary>
        /// Cache of form text by subform name; a name already here is reused by LoadSubForm without
        /// rereading the file or extracting its code again.
        /// </summary>
        public List<SubformLoadedObj> SubformsLoaded = new List<SubformLoadedObj>();
        /// <summary>
        /// One entry per subform parsed successfully since the last load, carrying its script code
        /// and prefix for XamlLoadDone.
        /// </summary>
        public List<SubformObj> Subforms = new List<SubformObj>();
        public List<BasePropertyChangeModel> FormUserControl = new List<BasePropertyChangeModel>();
        /// <summary>
        /// Subforms defined in the XML subform list block of a data file; LoadSubForm checks these
        /// after DataFileSubforms, so a match here wins.
        /// </summary>
        public List<SubformLoadedObj> FileDefinedSubforms = new List<SubformLoadedObj>();
        public bool bHasOnUpdate = false;
        private string[] m_DataFileLines = null;
        private int m_NumDataFileLines = 0;
        private string VbCode = "";
        private List<FileInfo> ActiveFormsList = new List<FileInfo>();
        /// <summary>
        /// Static, so only the first LoadForm in the process skips clearing the content panel, data
        /// and script engine; that first call keeps the engine created in Init.
        /// </summary>
        private static bool bFirstTime = true; // handles load form calls and open file calls properly
        protected System.Timers.Timer _PresentValueTimer;
        /// <summary>
        /// Entries CheckFileCompat tests against a file's device GUID; an entry counts as a match
        /// when it contains the GUID as a substring.
        /// </summary>
        public static readonly List<string> CompatableDevGUIDs = new List<string> { "{1546BFB5-2F85-4A8F-836B-9FCB955A440E}", "A2YWAAAK3U7E34Y6OFTG" };

        public UserForm()
        {
            // Registers this control on the model before the XAML is built; OnGetWaveform later
            // calls back through this reference, so the last constructed instance is the one it
            // reaches.
            mg.ValueModel.UserFormControl = this;
            InitializeComponent();
            Refresh();
        }

        /// <summary>
        /// Must run before the form is used: it stores the instrument and directories, builds the
        /// script engine from the extra objects, loads the startup form and only then starts the
        /// live-read timer.
        /// </summary>
        public void Init(BaseInstrument Instrument,List<ScriptObject> objects, string StartupForm, string FormDir,string DataDir,Window win)
        {
            m_Instrument = Instrument;
            mg.ValueModel.UserFormWindow = win;
            m_FormDirectory = FormDir;
            m_DataDirectory = DataDir;
            ExtraObjects = objects;
            // Created before LoadForm because the first LoadForm in the process does not replace
            // the engine.
            mg.vbScript = new VbScript(ExtraObjects);
            LoadForm(StartupForm);

            // This is the present Value or Live Read function
            _PresentValueTimer = new System.Timers.Timer();
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so PresentValue runs off
            // the UI thread.
            _PresentValueTimer.Elapsed += new System.Timers.ElapsedEventHandler(PresentValue);
            _PresentValueTimer.Interval = 500;
            // With AutoReset off the timer fires once and PresentValue restarts it in its finally
            // block, so ticks never overlap even when a live read takes longer than 500 ms.
            _PresentValueTimer.AutoReset = false;
            _PresentValueTimer.Start();
        }

        public void SetTouchMode(bool bFlag)
        {
            mg.ValueModel.IsTouchMode = bFlag;
        }

        /// <summary>
        /// Stops both timers; clearing timer1 makes a CallbackforTimer already queued skip its
        /// reload and not restart the watcher.
        /// </summary>
        public void CleanUpResources()
        {
            _PresentValueTimer.Stop();
            _PresentValueTimer.Dispose();
            if (timer1 != null)
            {
                timer1.Stop();
                timer1.Dispose();
                timer1 = null;
            }
        }

        private void ClearFocus()
        {
            // Raising LostFocus by hand lets LostFocus handlers act on a TextBox's pending text
            // before keyboard focus is dropped and the form is torn down.
            if (Keyboard.FocusedElement is TextBox && Keyboard.FocusedElement != null)
            {
                ((UIElement)Keyboard.FocusedElement).RaiseEvent(new RoutedEventArgs(UIElement.LostFocusEvent));
                Keyboard.ClearFocus();
            }
        }

        public void SetSize(System.Drawing.Rectangle r)
        {
            this.Width = r.Width;
            this.Height = r.Height;
            content.Width = this.Width;
            content.Height = this.Height;
        }

        /// <summary>
        /// Finds the table by name or creates it, then lets the instrument fill it; with no
        /// instrument, a missing table is still created empty.
        /// </summary>
        public void GetWaveform(string TableName, string Chans)
        {
            FormTable table = GetTable(TableName);
            if (table == null)
            {
                // A newly created table is named in lower case.
                table = new FormTable(TableName.ToLower());
                mg.ValueModel.Tables.Add(table);
            }

            
            if (m_Instrument != null)
            {
                // Passed by ref, so the instrument may replace the table object as well as fill
                // it.
                m_Instrument.GetWaveform(ref table, Chans);
            }
        }

        public void RegisterUserControlModel(BasePropertyChangeModel control)
        {
            FormUserControl.Add(control);
        }

        /// <summary>
        /// Timer callback for the live read; exceptions are swallowed so a collection changed on
        /// the UI thread during a read cannot stop the polling loop.
        /// </summary>
        private void PresentValue(object sender, ElapsedEventArgs e)
        {
            try
            {
                if (FormLoaded == 1)
                {
                    SimThreadToggle++;

                    // Runs only in state 1; in states above 1 the tick just counts down, so three
                    // ticks pass after LoadForm before the first live read.
                    mg.ValueModel.UpdateLiveRead();

                    if (bHasOnUpdate == true)
                    {
                        mg.vbScript?.Run("OnUpdate");
                    }
                }
                else if (FormLoaded > 1)
                {
                    FormLoaded--;
                }
            }
            catch (Exception) { } // To Handle Concurrent list exceptions
            finally
            {
                // Restarting in finally keeps the timer alive even after a failed tick;
                // CleanUpResources disposes it, which ends the loop.
                _PresentValueTimer.Start();
            }
        }

        /// <summary>
        /// Appends to the object list that is passed to each new VbScript built on later form
        /// loads.
        /// </summary>
        public void AddObject(string Name, object Object)
        {
            ScriptObject obj = new ScriptObject(Name, Object);
            ExtraObjects.Add(obj);
        }

        /// <summary>
        /// This function parses the tag and removes the group identification.
        /// Each deliminated string after the ';' is unique but belongs to the same group tag
        /// We removed group tags so the elements update individually
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        public static string GetTagStr(Control control)
        {
            string TagStr = "";
            if (control.Tag != null)
            {
                // Keeps only the text before the first ';', so a tag "Volt;grp1" gives "Volt";
                // Split always returns at least one element, so First cannot fail.
                TagStr = control.Tag.ToString().Split(';').ToList().First();
            }

            return TagStr;
        }

        /// <summary>
        /// Rebuilds FileDefinedSubforms from the cached data file lines: it copies the lines from
        /// the first one containing the opening list key through the closing one, parses them as
        /// XML and decodes each definition.
        /// </summary>
        public void LoadSubformDefsFromDataLines()
        {
            FileDefinedSubforms.Clear();
            if (m_DataFileLines != null)
            {
                StringBuilder sb = new StringBuilder();
                bool bFoundDefs = false;
              
                foreach (string line in m_DataFileLines)
                {
                    // Contains rather than equality lets the opening key share a line with other
                    // text; copying begins on that line and stops after the closing key.
                    if (line.Trim().Contains("<" + mg.SubformListKey + ">"))
                    {
                        bFoundDefs = true;
                    }
                    if (bFoundDefs)
                    {
                        sb.Append(line + Environment.NewLine);
                        if (line.Trim().Contains("</" + mg.SubformListKey + ">"))
                        {
                            break;
                        }
                    }
                }

                // No opening key means an empty builder, and nothing is parsed; malformed XML in
                // the block makes LoadXml throw to the caller.
                if (!mg.IsNullOrWhiteSpace(sb.ToString()))
                {
                    XmlDocument xdoc = new XmlDocument();
                    // Each definition becomes a SubformLoadedObj: the name attribute or empty, the
                    // date attribute or the current UTC time, and the Base64-decoded inner text as
                    // form content.
                    xdoc.LoadXml(sb.ToString());
                    XmlNode n = xdoc.SelectSingleNode(mg.SubformListKey);
                    if (n != null)
                    {
                        XmlNodeList nl = n.SelectNodes(mg.SubformDefinitionKey);
                        if (nl?.Count > 0)
                        {
                            for (int i = 0; i < nl.Count; i++)
                            {
                                XmlNode n2 = nl.Item(i);
                                XmlAttribute xName = n2.Attributes["name"];
                                XmlAttribute xDate = n2.Attributes["date"];
                                string sb64 = n2.InnerText;
                                SubformLoadedObj f = new SubformLoadedObj("", "");
                                f.m_Name = xName == null ? "" : xName.Value;
                                f.m_TimeStamp = xDate == null ? DateTime.UtcNow : CmnFunctions.SafeStringToDateTime(xDate.Value);
                                f.m_FileContent = CmnFunctions.DecodeFromBase64(sb64);
                                FileDefinedSubforms.Add(f);
                            }
                        }
                        
                    }
                }
            }
        }

        /// <summary>
        /// Does the same reset as LoadForm's non-first path, except that it also empties
        /// FileDefinedSubforms and does not record the form name tag.
        /// </summary>
        private void ClearStaticVarsForSubformLoad()
        {
            ClearFocus();
            ActiveFormsList.Clear();
            if (timer1 == null)
            {
                timer1 = new System.Timers.Timer(3000);
                timer1.Elapsed += new ElapsedEventHandler(CallbackforTimer);
                timer1.Start();
            }

            mg.ValueModel.m_FormImages.Clear();

            bHasOnUpdate = false;
            FormLoaded = 0;
            Thread.Sleep(100);
            VbCode = "";

            content.Children.Clear();
            mg.ValueModel.ClearData();


            SubformsLoaded.Clear();
            Subforms.Clear();
            FormUserControl.Clear();

            mg.vbScript = null;
            mg.vbScript = new VbScript(ExtraObjects);
            FileDefinedSubforms.Clear();
        }

        /// <summary>
        /// Returns true when any file-defined subform name contains SubformName as a substring, so
        /// "Main" also matches "MainPage"; with no definitions it returns false.
        /// </summary>
        public bool CheckFileForMatchingFormDef(string SubformName)
        {
            bool bReturn = false;
            if (FileDefinedSubforms.Count > 0)
            {
                foreach (SubformLoadedObj x in FileDefinedSubforms)
                {
                    if (x.m_Name.Contains(SubformName))
                    {
                        bReturn = true;
                        break;
                    }
                }
            }

            return bReturn;
        }

        /// <summary>
        /// Tears down the current form unless this is the first load in the process, then loads
        /// FormName and its script through LoadSubForm and puts the root into the content panel.
        /// </summary>
        public void LoadForm(string FormName)
        {
            ClearFocus();
            ActiveFormsList.Clear();
            if (timer1 == null)
            {
                timer1 = new System.Timers.Timer(3000);
                timer1.Elapsed += new ElapsedEventHandler(CallbackforTimer);
                timer1.Start();
            }

            // Kept for callers that need the top form's file; the same path is rebuilt inside
            // LoadSubForm.
            LastFormName = m_FormDirectory + "\\" + FormName + ".xaml";

            int LoadForm = 1;

            mg.ValueModel.m_FormImages.Clear();

            bHasOnUpdate = false;
            FormLoaded = 0;
            // Setting FormLoaded to 0 stops new live reads, and the short pause gives a tick
            // already under way time to finish before the model is cleared.
            Thread.Sleep(100);
            VbCode = "";

            if (bFirstTime)
            {
                bFirstTime = false;
            }
            else
            {
                content.Children.Clear();
                mg.ValueModel.ClearData();
                // Records the form name as a single value so it is part of the model data, for
                // example when saving.
                mg.ValueModel.SingleValues.Add(new TagValue(mg.FormToLoadKey, FormName));

                SubformsLoaded.Clear();
                Subforms.Clear();
                FormUserControl.Clear();

                mg.vbScript = null;
                mg.vbScript = new VbScript(ExtraObjects);
            }

            // Returns as soon as the asynchronous parse starts; the script is only built later in
            // XamlLoadDone.
            FormObject = LoadSubForm(FormName);

            if (LoadForm != 0 && FormObject != null)
            {
                try
                {
                    // Setting null first forces every binding to re-evaluate, because assigning
                    // the same DataContext object again raises no change.
                    this.DataContext = null;
                    this.DataContext = mg.ValueModel;
                    content.Children.Add(FormObject);

                }
                catch (Exception ex)
                {
                    mg.Message(ex.Message);
                }
            }

            // Starts the PresentValue countdown from 3 so live reads wait for the asynchronous
            // load to settle.
            FormLoaded = 3;
        }

        System.Timers.Timer timer1;

        /// <summary>
        /// File watcher tick every 3000 ms: it compares each form file read from disk with its
        /// current last write time and, on any change, reloads the form on the UI thread.
        /// </summary>
        private void CallbackforTimer(object sender, ElapsedEventArgs e)
        {
            bool FilesHaveChanged = false;

            timer1.Stop();

            // Iterates a snapshot because the UI thread may clear or refill the list while this
            // thread-pool callback runs.
            foreach (FileInfo x in ActiveFormsList.ToArray())
            {
                FileInfo f = new FileInfo(x.FullName);
                if (f.Exists && (f.LastWriteTime != x.LastWriteTime))
                {
                    FilesHaveChanged = true;
                    break;
                }
            }

            // The reload touches WPF elements, so it is marshalled to the dispatcher.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (FilesHaveChanged && timer1 != null)
                {
                    // The first watched entry is the first form read from disk during the last
                    // load, normally the top form, so changing any watched child still reloads the
                    // whole form.
                    LoadForm(Path.ChangeExtension(ActiveFormsList[0].Name,null));
                }

                // Restarting after the reload on the UI thread means the next check sees the file
                // list rebuilt by that reload.
                timer1?.Start();

            }));
        }

        public void UpdateDataContext()
        {
            // The null step forces bindings to refresh even though the DataContext object stays
            // the same.
            this.DataContext = null;
            this.DataContext = mg.ValueModel;
        }

        /// <summary>
        /// LoadCompleted handler for every XAML parse; only the call that brings SubLoadCounter to
        /// zero builds and starts the combined script, so the script sees all subforms at once.
        /// </summary>
        public void XamlLoadDone(object sender, AsyncCompletedEventArgs e)
        {
            OneOfTheFormsHasLoaded = true;

            VbCode = "";

            bHasOnUpdate = false;

            // A completion with the counter already at zero changes nothing beyond resetting the
            // script flags.
            if (SubLoadCounter > 0)
            {
                SubLoadCounter--;

                // A parent form's code is used as is, while each child's code is wrapped in a
                // class and instanced, so the same procedure names in several forms do not
                // collide.
                if (SubLoadCounter == 0)
                {
                    string code = "";
                    string VbCodeHeader = "";
                    string FormPrefixes = "";
                    string LoadCalls = "";
                    string OnUpdateCallCode = "";

                    foreach (SubformObj x in Subforms)
                    {
                        if (x.Code.Length > 0)
                        {
                            // Detection is by plain substring, so "OnUpdate(" in a comment or
                            // string also counts.
                            bool bFormHasOnUpdate = x.Code.Contains("OnUpdate(");
                            bHasOnUpdate = bHasOnUpdate || bFormHasOnUpdate;

                            bool bFormHasLoadFunction = x.Code.Contains("OnLoad");

                            // For the parent, OnLoad and OnUpdate are called with "main" as the
                            // prefix.
                            if (x.IsParent == true)
                            {
                                code = code + x.Code;

                                if (bFormHasLoadFunction)
                                {
                                    LoadCalls += "call OnLoad(\"main\" )\r\n";
                                }

                                if (bFormHasOnUpdate)
                                {
                                    OnUpdateCallCode += "call OnUpdate(\"main\" )\r\n";
                                }
                            }
                            else
                            {
                                // Worked example: a child with base name Pump and prefix P1 gives
                                // "Class PumpObj", its code, "End Class", then "DIM Pump", "set
                                // Pump = new PumpObj" and "call Pump.OnLoad("P1" )".
                                code = code + "Class " + x.m_BaseName + "Obj\r\n";
                                code = code + x.Code;
                                code = code + "End Class \r\n";

                                FormPrefixes = FormPrefixes + "DIM " + x.m_BaseName + "\r\n";
                                FormPrefixes = FormPrefixes + "set " + x.m_BaseName + " = new " + x.m_BaseName + "Obj\r\n";

                                if (bFormHasLoadFunction)
                                {
                                    LoadCalls += "call " + x.m_BaseName + ".OnLoad(\"" + x.Prefix + "\" )\r\n";
                                }

                                if (bFormHasOnUpdate)
                                {
                                    OnUpdateCallCode += "call " + x.m_BaseName + ".OnUpdate(\"" + x.Prefix + "\" )\r\n";
                                }
                            }
                        }
                    }

                    // With no code in any form, no script is added and OnInit is not run, but
                    // collected load errors are still shown.
                    if (code.Length > 0)
                    {
                        if (LoadCalls.Length > 0)
                        {
                            // The DIM and set lines are emitted only inside the OnInit branch, so
                            // child instances exist only when at least one form has an OnLoad.
                            VbCodeHeader += FormPrefixes;
                            VbCodeHeader += "sub OnInit() \r\n";
                            VbCodeHeader += LoadCalls;
                            VbCodeHeader += "end sub\r\n";
                        }

                        if (OnUpdateCallCode.Length > 0)
                        {
                            VbCodeHeader += "sub MasterOnUpdate() \r\n";
                            VbCodeHeader += OnUpdateCallCode;
                            VbCodeHeader += "end sub\r\n";
                        }

                        // The declarations and the OnInit and MasterOnUpdate subs come after all
                        // form code in the final script.
                        VbCode = code + VbCodeHeader;
                        mg.vbScript.AddCode(VbCode);
                        // OnInit runs before Refresh, so values set by OnLoad handlers appear in
                        // the first binding update, and Refresh then calls MasterOnUpdate when any
                        // form has OnUpdate.
                        mg.vbScript.RunIfExists("OnInit");

                        Refresh();
                    }

                    // Errors gathered by AddLoadErrMsg during the loads are shown once and then
                    // cleared.
                    if (mg.ValueModel.LoadErrors != "")
                    {
                        string errtext = mg.ValueModel.LoadErrors;
                        mg.ValueModel.LoadErrors = "";
                        mg.Message(errtext);
                    }
                }
            }
        }

        /// <summary>
        /// Builds one form or subform and starts its asynchronous parse, returning the root element
        /// right away or null on an empty name or a load error. A parent marks a child subform and
        /// supplies its prefix; without one the form is the top form.
        /// </summary>
        public System.Windows.FrameworkElement LoadSubForm(string FormName, System.Windows.Controls.ContentControl Parent = null)
        {
            if (string.IsNullOrWhiteSpace(FormName))
            {
                return null;
            }

            SubformObj sfo = new SubformObj();
            sfo.m_Name = FormName;
            SubformLoadedObj sfl = null;
            bool bFoundInList = false;

            // Looks up a cached entry by exact name; an uncached name gets a new entry added here,
            // before its content is known.
            if (SubformsLoaded.Count() > 0)
            {
                var subformLoadedList = SubformsLoaded.Where(x => x.m_Name == FormName);
                if (subformLoadedList.Count() > 0)
                {
                    sfl = subformLoadedList.First();
                }
            }


            if (sfl != null)
            {
                bFoundInList = true;
            }
            else
            {
                sfl = new SubformLoadedObj(FormName, m_FormDirectory);
                SubformsLoaded.Add(sfl);
            }

            // The first tag segment of the parent becomes the child's prefix for its script calls;
            // this step expects the parent to have a tag.
            if (Parent == null)
            {
                sfo.IsParent = true;
            }
            else
            {
                string[] TagSplit = Parent.Tag.ToString().Split(';');
                sfo.Prefix = TagSplit[0];
            }

            FormName = m_FormDirectory + "\\" + FormName + ".xaml";
            System.Windows.FrameworkElement FormObject = null;
            bool bLoadedSuccessfully = true;
            StreamReader p = null;
            string Prefix = "";

            // The element name prefix chains: an inherited prefix "A__" and a parent tag "B;x"
            // give "A__B__", so each nested level gets a distinct prefix.
            if (Parent != null)
            {
                Prefix = TagValueConverter.GetSubformPrefix(Parent);

                if (Parent.Tag != null)
                {
                    //XamlReader.Parse  throws an exception if there is a "-" in the Prefix.
                    string[] tagarray = Parent.Tag.ToString().Split(';');
                    if (tagarray[0] != "")
                    {
                        //Tag Prefix needs to be unique for each child form and allow for the parents prefix to be inherited by its children forms hence the mulitprefix mode here.
                        //Tag tutorial - https://github.com/dotnet/docs/blob/master/docs/framework/wpf/advanced/how-to-retrieve-element-references-using-the-find-method-and-the-name-attribute.md
                        Prefix = Prefix + tagarray[0] + "__";
                    }
                }
            }

            //Need Root Tags for the XML parse
            string TagStr = "";
            // The prefix goes into the root Grid's Tag as "Prefix=...", where code reading the
            // tree can find it.
            if (Prefix != "")
            {
                TagStr = " Tag=\"Prefix=" + Prefix + "\" ";
            }
            // The form file holds only the inner markup, so it is wrapped in a Grid root with the
            // shared header text and resource dictionary to make one parsable document.
            string FormContents = "<Grid " + TagStr + "\n " + Properties.UserScriptResource.UserXamlHeader;

            FormContents += "<Grid.Resources>\n ";
            {
                // Keeps the text between the dictionary resource's first '>' and its last 21
                // characters; for a 100-character resource with '>' at index 30, start is 31 and
                // the length is 100 - 31 - 21 = 48.
                int start = Properties.UserScriptResource.UserFormDictionary.IndexOf(">") + 1;
                int lengthDraft = Properties.UserScriptResource.UserFormDictionary.Length;
                int end = lengthDraft - start - 21;
                FormContents += Properties.UserScriptResource.UserFormDictionary.Substring(start, end);
            }
            FormContents += "</Grid.Resources>";

            try
            {
                FormContents += "\n";
                string FormFileContent = "";
                // Content source order: the cached entry, then DataFileSubforms, then
                // FileDefinedSubforms, which overrides a data file match, and finally the file on
                // disk.
                if (bFoundInList == true)
                {
                    FormFileContent = sfl.m_FileContent;
                }
                else
                {
                    // A data file copy also updates the cache entry so later loads and the Save
                    // reuse it.
                    if (DataFileSubforms.Count() > 0)
                    {
                        var DataFormList = DataFileSubforms.Where(x => x.m_Name == sfo.m_Name);
                        if (DataFormList.Count() > 0)
                        {
                            SubformLoadedObj sfloptional = DataFormList.First();
                            FormFileContent = sfloptional.m_FileContent;

                            sfl.m_FileContent = sfloptional.m_FileContent;
                            sfl.m_TimeStamp = sfloptional.m_TimeStamp;
                        }
                    }

                    if (FileDefinedSubforms.Count > 0)
                    {
                        var FormList = FileDefinedSubforms.Where(x => x.m_Name == sfo.m_Name);
                        if (FormList.Count() > 0)
                        {
                            SubformLoadedObj sfloptional = FormList.First();
                            FormFileContent = sfloptional.m_FileContent;

                            sfl.m_FileContent = sfloptional.m_FileContent;
                            sfl.m_TimeStamp = sfloptional.m_TimeStamp;
                        }
                    }
                }

                // Only forms read from disk are added to ActiveFormsList, so forms coming from a
                // data file are not watched for changes.
                if (FormFileContent == "")
                {
                    FormFileContent = System.IO.File.ReadAllText(FormName);
                    var fileinfo = new System.IO.FileInfo(FormName);
                    this.ActiveFormsList.Add(fileinfo);

                    sfl.m_FileContent = FormFileContent;
                    sfl.m_TimeStamp = System.IO.File.GetLastWriteTimeUtc(FormName);
                }

                FormContents += FormFileContent;
                FormContents += "\n</Grid>";

                // Code is taken only on the first load of a name, so a subform used twice adds its
                // script once.
                if (bFoundInList == false)
                {
                    string code1 = FormFileContent;
                    // The 17 skipped characters are the length of the "<x:Code><![CDATA[" marker;
                    // the code is taken up to the first "]]></x:Code>".
                    int codestart = code1.IndexOf("<x:Code><![CDATA[");
                    if (codestart > 0)
                    {
                        int codeend = code1.IndexOf("]]></x:Code>");
                        if (codeend > 0)
                        {
                            codestart = codestart + 17;
                            int SubstringLen = codeend - codestart;

                            if (SubstringLen > 0)
                            {
                                sfo.Code = sfo.Code + code1.Substring(codestart, SubstringLen);
                            }
                        }
                    }
                }

                // Marks a load as pending for LoadData's wait; XamlLoadDone sets it back.
                OneOfTheFormsHasLoaded = false;
                p = new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(FormContents)));
                XamlReader reader = new XamlReader();
                reader.LoadCompleted += new AsyncCompletedEventHandler(XamlLoadDone);
                // Incremented before LoadAsync so a completion that comes back quickly cannot find
                // the counter at zero.
                SubLoadCounter++;
                // LoadAsync returns the root at once and finishes parsing in the background,
                // raising LoadCompleted when done.
                FormObject = reader.LoadAsync(p.BaseStream) as FrameworkElement;
            }
            catch (Exception ex)
            {
                // The parse line number refers to the wrapped document, so the failing line is
                // taken from FormContents rather than from the form file.
                var lines = FormContents.Split('\n');
                string ErrMsg = ex.Message;

                if (ex.GetType() == typeof(XamlParseException))
                {
                    XamlParseException xml = (XamlParseException)ex;
                    if (xml != null)
                    {
                        // Line numbers are 1-based, hence the minus one.
                        ErrMsg += "\n" + lines[xml.LineNumber - 1];
                    }
                }

                mg.ValueModel.AddLoadErrMsg(ErrMsg);
                bLoadedSuccessfully = false;
            }

            if (p != null)
            {
                p.Close();
            }

            // A failed form adds no script entry and its full path goes to BadForms; the cache
            // entry made above remains.
            if (bLoadedSuccessfully)
            {
                Subforms.Add(sfo);
            }

            if (bLoadedSuccessfully == false)
            {
                mg.ValueModel.BadForms.Add(FormName);
            }

            return FormObject;
        }

        public void Refresh()
        {
            if (bHasOnUpdate)
            {
                // MasterOnUpdate exists only when XamlLoadDone found an OnUpdate, which is what
                // bHasOnUpdate records.
                mg.vbScript.Exec("Call MasterOnUpdate()");
            }

            // A null property name tells WPF that all properties changed, refreshing every binding
            // on the model.
            mg.ValueModel.OnPropertyChanged(null);

            foreach (BasePropertyChangeModel x in FormUserControl)
            {
                x.Refresh();
            }
        }

        public void OnUserButton(object sender, RoutedEventArgs e)
        {
            Button b = (Button)sender;
            if (b.Tag != null)
            {
                // The first four characters of the tag are dropped and the rest is called as a
                // script procedure, so a tag "xxxxStartTest" runs "Call StartTest"; a tag shorter
                // than four characters throws.
                string FunctionName = b.Tag.ToString().Substring(4);
                mg.vbScript.Exec("Call " + FunctionName);
            }
        }

         private void OnPlusMinusButton(object sender, RoutedEventArgs e)
        {
             Button b = (Button)sender;

            // Offers add or delete row for the table named in the button tag; nothing changes if
            // the picker is cancelled or no table has that name, but Refresh still runs.
            List<string> MyList = new List<string> { PelneRix.Properties.Resources.AddRow, PelneRix.Properties.Resources.DeleteRow};
            Picker p = new Picker(MyList, 400);
            bool? b1 = p.ShowDialog();
            if (b1 == true && GetTable(b.Tag.ToString())!=null)
            {

                if (p.RetValStr == PelneRix.Properties.Resources.AddRow)
                {
                    OnAddRowButton(sender, e);
                }

                if (p.RetValStr == PelneRix.Properties.Resources.DeleteRow)
                {
                    OnRemoveRowButton(sender, e);
                }
            }
            Refresh();
        }

        public FormTable GetTable(string TableStr)
        {
            return mg.ValueModel.GetTable(TableStr);
        }

        public void OnAddRowButton(object sender, RoutedEventArgs e)
        {
            Button b = (Button)sender;
            string TableName = b.Tag.ToString();


            // A button inside a template with the generic tag "addrow" (any case) takes the table
            // name from the templated parent's tag instead.
            if (TableName.ToLower() == "addrow" && b.TemplatedParent != null)
            {
                TableName = ((ContentControl)((Button)sender).TemplatedParent).Tag.ToString();
            }

            mg.ValueModel.AddRow(TableName);
        }

        public void OnRemoveRowButton(object sender, RoutedEventArgs e)
        {
            Button b = (Button)sender;
            string TableName = b.Tag.ToString();


            // Same rule as adding: a generic "deleterow" tag defers to the templated parent's tag.
            if (TableName.ToLower() == "deleterow" && b.TemplatedParent != null)
            {
                TableName = ((ContentControl)((Button)sender).TemplatedParent).Tag.ToString();
            }

            mg.ValueModel.DeleteRow(TableName);
        }

        public void OnHelpButton(object sender, RoutedEventArgs e)
        {
            mg.Help(PelneRix.Properties.Resources.UserFormHelp);
        }

        public void OnGetWaveform(object sender, RoutedEventArgs e)
        {
            Button b = (Button)sender;
            // The tag is split on spaces and needs at least three words: the second names the
            // table and the third the channels, as in "x Wave1 1,2".
            string[] WaveFormParams = b.Tag.ToString().Split(' ');
            if (WaveFormParams.Length > 2)
            {
                mg.ValueModel.UserFormControl.GetWaveform(WaveFormParams[1], WaveFormParams[2]);
                Refresh();
            }
        }

        public void OnExitButton(object sender, RoutedEventArgs e)
        {
            mg.Message("Exit the form button");
        }

        public void OnSaveButton(object sender, RoutedEventArgs e)
        {
            mg.vbScript.RunIfExists("OnSave"); // This line prepares the final data content before saving to xml.
            // OnSave runs first so script code can move final values into the model; the loaded
            // subform list is passed to the Save call with the model.
            mg.ValueModel.Save(SubformsLoaded);
        }
        public void OnSaveToPdfButton(object sender, RoutedEventArgs e)
        {
            mg.ValueModel.PMM2_PdfSaving(null);
        }
        public void OnSaveAsButton(object sender, RoutedEventArgs e)
        {
            mg.vbScript.Run("Save");
        }
        public void OnReadAllButton(object sender, RoutedEventArgs e)
        {
            // Asks for confirmation before reading all values again.
            if (mg.Message("Are you sure you want to refresh all data?", true))
            {
                mg.ValueModel.ReadAll();
            }
        }

        public void OnSavePdfButton(object sender, RoutedEventArgs e)
        {
            mg.Message("Save as pdf ");
        }

        /// <summary>
        /// Returns the root of the top form set by the last LoadForm, which can be null if that
        /// load failed.
        /// </summary>
        public System.Windows.FrameworkElement GetPrintGrid()
        {
            return FormObject;
        }

        public void OnResetDataButton(object sender, RoutedEventArgs e)
        {
            if (mg.Message("Are you sure you want to clear all data?", true))
            {
                mg.ValueModel.ResetData();
            }
        }

        /// <summary>
        /// Lets the user edit a loaded form's XAML and, if the editor reports a change, reloads the
        /// whole form.
        /// </summary>
        public void OnEditButton(object sender, RoutedEventArgs e)
        {
            if (SubformsLoaded.Count < 1)
            {
                return;
            }

            string ChosenForm = "";
            // The first cached entry is the top form because LoadForm clears the list and loads
            // the top form first; it is reloaded even when a child was edited, since children load
            // inside it.
            string FormName = SubformsLoaded[0].m_Name;

            // With several loaded forms a picker chooses one; cancelling leaves the choice empty
            // and nothing is edited.
            if (SubformsLoaded.Count() > 1)
            {
                Picker p = new Picker(SubformsLoaded.Select(o => o.m_Name).ToList(),200);
                bool? b1 = p.ShowDialog();
                if (b1 == true)
                {
                    ChosenForm = p.RetValStr;
                }
            }
            else
            {
                ChosenForm = FormName;
            }


            if (ChosenForm != "")
            {
                ChosenForm = m_FormDirectory + "\\" + ChosenForm + ".xaml";
                bool bChanged = EditXamlFile(ChosenForm);
                if (bChanged == true)
                {
                    LoadForm(FormName);
                }
            }
        }

        /// <summary>
        /// Opens the editor modally and reports whether the file was changed.
        /// </summary>
        public bool EditXamlFile(string FileName)
        {
            XamlEditor wnd = new XamlEditor(FileName);
            wnd.ShowDialog();
            return wnd.WasChanged();
        }

        public void StripToBaseFileNameAndDate(List<string> paths, char separator, ref List<string> names)
        {
            foreach (string path in paths)
            {
                // Each entry is "name", the separator, then the local last write time, for example
                // "run1.csv" + separator + time; OnOpenDataButton splits on the same separator to
                // get the name back.
                names.Add(string.Format("{0}{1}{2}", Path.GetFileName(path), separator, File.GetLastWriteTime(path)));
            }
        }

        /// <summary>
        /// Shows errors collected during the first load, then opens the live-read gate at once
        /// without the countdown.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (mg.ValueModel.LoadErrors != "")
            {
               mg.Message(mg.ValueModel.LoadErrors);
            }
            FormLoaded = 1;
        }

        public void OnChain(object sender, RoutedEventArgs e)
        {
            Button b = (Button)sender;
            // The second space-separated word of the tag names the form to load next, replacing
            // the current form.
            string[] WaveFormParams = b.Tag.ToString().Split(' ');
            LoadForm(WaveFormParams[1]);
        }

        /// <summary>
        /// Checks the device GUID which is stored in a pdbxml file
        /// </summary>
        /// <param name="FilePath"></param>
        /// <returns> A boolean value indicating if a file is compatible with the currently connected instrument interfaces</returns>
        public static bool CheckFileCompat(string FilePath)
        {
            bool bReturn = false;
            try
            {
                // Only paths containing ".pdbxml" in any case are checked; every other file and
                // any exception give false.
                if (FilePath.ToLower().Contains(".pdbxml")) // is pdbxml file?
                {
                    //this option should deal with unix returns on pdbxml files
                    string[] localdata = File.ReadAllLines(FilePath);
                    // Array Contains needs a line that is exactly the closing tag; the text up to
                    // and including the first line containing it is then parsed.
                    if ((localdata.Length != 0) && localdata.Contains("</raldavo.testdata>"))
                    {
                        StringBuilder sb = new StringBuilder();
                        foreach (string line in localdata)
                        {
                            sb.Append(line + Environment.NewLine);
                            if (line.Contains("</raldavo.testdata>"))
                            {
                                break;
                            }
                        }

                        // The asset form GUID read from the document is matched against
                        // CompatableDevGUIDs.
                        string devguid = PelneRix.PrilelixVarClasses.PrilelixXmlFolder.PrilelixXmlGenerator.ReadPrilelixXmlFromString(sb.ToString()).GetAssetFormGuid();
                        if (!mg.IsNullOrWhiteSpace(devguid))
                        {
                            foreach (string allowedguids in CompatableDevGUIDs)
                            {
                                // Substring match: an allowed entry containing the file's GUID
                                // counts as compatible.
                                if (allowedguids.Contains(devguid))
                                {
                                    bReturn = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch { bReturn = false; }

            return bReturn;
        }

        /// <summary>
        /// Loads a data file: finds the form to show, loads it, then fills model values and tables
        /// from the file. As async void, the caller continues at the first await while the data
        /// loads, and exceptions are not returned to it.
        /// </summary>
        public async void OpenFile(string FilePath, bool bVisibleMode = true)
        {
            if (FilePath == "")
            {
                return;
            }
            // Lines are kept in a field because LoadSubformDefsFromDataLines reads them from
            // there.
            m_DataFileLines = File.ReadAllLines(FilePath);

            // Also fills DataFileSubforms and counts the data lines before the first embedded
            // subform.
            string FormToLoadName = ParseSubformContent(m_DataFileLines, out m_NumDataFileLines);

            if (FilePath.ToLower().Contains(".pdbxml"))
            {
                // In .pdbxml files the line holding the form key is parsed as XML, and a root
                // "tag" element's text overrides the form name found above.
                string TagLine = m_DataFileLines.FirstOrDefault(x => x.Contains(mg.FormToLoadKey));
                if (TagLine != null)
                {
                    XmlDocument tagdoc = new XmlDocument();
                    tagdoc.LoadXml(TagLine);
                    XmlNode tagExist = tagdoc.SelectSingleNode("tag");
                    if (tagExist != null)
                    {
                        FormToLoadName = tagExist.InnerText;
                    }
                }
            }

            // File-defined subforms must be loaded before LoadForm so LoadSubForm can use them
            // instead of the disk copies.
            LoadSubformDefsFromDataLines();
            CheckFileForMatchingFormDef(FormToLoadName);

            if (FormToLoadName == "")
            {
                mg.Message(PelneRix.Properties.Resources.MustHaveFormName);
                return;
            }

            // LoadSubForm reads form content synchronously, so data-file subforms are no longer
            // needed once LoadForm returns.
            LoadForm(FormToLoadName);

            DataFileSubforms.Clear();

            // No data lines before the first subform means no values to load.
            if (m_NumDataFileLines > 0)
            {
                //Try to process pdbxml file
                if (m_DataFileLines.Contains("</raldavo.testdata>"))
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (string line in m_DataFileLines)
                    {
                        sb.Append(line + Environment.NewLine);
                        if (line.Contains("</raldavo.testdata>"))
                        {
                            break;
                        }
                    }

                    List<TagVar> prilelixXmlTest = ReadFromPrilelixXml(sb.ToString(), bVisibleMode);

                    // encodes commas inside values so they survive the comma separated split in LoadData.
                    List<string> prilelixXmlAsCsvList = new List<string>();
                    // A null from ReadFromPrilelixXml, for example after a cancelled picker, still
                    // calls LoadData with an empty list.
                    if (prilelixXmlTest != null)
                    {
                        foreach (TagVar tagVar in prilelixXmlTest)
                        {
                            if (tagVar.TagValue is string stringTagVar && stringTagVar.Contains(','))
                            {
                                tagVar.TagValue = stringTagVar.Replace(',', '\u001D');
                            }

                            // Each value becomes a "name,value" line; commas were replaced with
                            // the separator character so LoadData's split keeps the value whole,
                            // and LoadData turns them back into commas.
                            prilelixXmlAsCsvList.Add($"{tagVar.TagName},{tagVar.TagValue}");
                        }
                    }

                    await LoadData(prilelixXmlAsCsvList.ToArray(), prilelixXmlAsCsvList.Count);
                }
                else
                {
                    // Only the first m_NumDataFileLines lines are read, so the embedded subform
                    // and image sections after them are not treated as values.
                    await LoadData(m_DataFileLines, m_NumDataFileLines);
                }

                m_DataFileLines = null;
                m_NumDataFileLines = 0;

                if (FilePath.ToLower().Contains(".pdbxml")) // pdbxml needs table values to be set manually...as opposed to CSV csv which sets table values in the loop above.
                {
                    // The TableList tag holds a comma-separated list of table names whose row
                    // values arrive as flat tags.
                    var tableListResult = TagValueConverter.GetTagValue("TableList", mg.ValueModel.SingleValues);
                    if (tableListResult != null)
                    {
                        var tableList = tableListResult.ValueStr.Split(',');
                        foreach (var tableName in tableList)
                        {
                            var table = mg.ValueModel.GetTable(tableName);

                            if (table != null)
                            {
                                // The row count comes from the "<table>__NumRows" tag and the
                                // column tags from the first row, which serves as the template.
                                var tableNumRowsResult = TagValueConverter.GetTagValue($"{tableName}__NumRows", mg.ValueModel.SingleValues);
                                var rowInfo = table.TableRows.FirstOrDefault();

                                if (tableNumRowsResult != null && rowInfo != null)
                                {
                                    // build rows accordingly based off of the NumRows tag value
                                    int numRows = tableNumRowsResult.iValue;
                                    // The table is trimmed or grown to exactly the saved row
                                    // count.
                                    while (table.TableRows.Count > numRows)
                                    {
                                        table.TableRows.RemoveAt(table.TableRows.Count - 1);
                                    }

                                    while (table.TableRows.Count < numRows)
                                    {
                                        table.Add();
                                    }

                                    // Starts at row index 1, so the first row is not filled here.
                                    for (int i = 1; i < numRows; i++)
                                    {
                                        TableRow tr = table.TableRows[i];
                                        for (int j = 0; j < rowInfo.TagValues.Count; j++)
                                        {
                                            TagValue tagInfo = rowInfo.TagValues[j];
                                            string IndexStr = (i + 1).ToString();
                                            // The tag name uses a 1-based row number: table "t",
                                            // column "V", row index 2 looks up "t__V_3"; a missing
                                            // tag leaves that cell as it is.
                                            TagValue value = TagValueConverter.GetTagValue($"{tableName}__{tagInfo.Tag}_{IndexStr}", mg.ValueModel.SingleValues);
                                            if (value == null)
                                            {
                                                continue;
                                            }

                                            // Cells are matched by column position, and a row with
                                            // fewer cells than the template gets a new cell
                                            // appended.
                                            if (j < tr.TagValues.Count)
                                            {
                                                tr.TagValues[j].Value = value.Value;
                                            }
                                            else
                                            {
                                                tr.TagValues.Add(new TagValue(tagInfo.Tag, value.ValueStr));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parses the document and returns the tag list of one result: the one picked by the user
        /// when bShowPicker is true, otherwise the first. It returns null on cancel, when there are
        /// no results, or on any exception.
        /// </summary>
        public List<TagVar> ReadFromPrilelixXml(string data, bool bShowPicker = true)
        {
            //Read it all
            List<TagVar> ReadTagList = null;

            try
            {
                PelneRix.PrilelixVarClasses.PrilelixXmlFolder.PrilelixXmlGenerator PrilelixXmlCommon = PelneRix.PrilelixVarClasses.PrilelixXmlFolder.PrilelixXmlGenerator.ReadPrilelixXmlFromString(data);

                int WhichResult = 0;

                List<string> dates = new List<string>();
                // Each result is listed by its test date in the general "G" format.
                foreach (ResultHeader rh in PrilelixXmlCommon.DocumentpdbXml.ResultHeaders)
                {
                    if (rh != null)
                    {
                        DateTime val = rh.TestDate.Value;
                        dates.Add(val.ToString("G"));
                    }
                }

                if (dates.Count > 0)
                {
                    if (bShowPicker == true)
                    {
                        // The default choice is the last result, but it is only used when the
                        // picker returns true, which then sets the index.
                        WhichResult = (dates.Count - 1);
                        for (int i = 0; i < dates.Count; i++)
                        {
                            dates[i] = PelneRix.Properties.Resources.OpenPrefix + " " + dates[i];
                        }

                        Picker p = new Picker(dates, 400);
                        p.HelpText = PelneRix.Properties.Resources.TestPickerHelp;
                        bool? b = p.ShowDialog();
                        if (b == true)
                        {
                            // RetVal is the picked index into the date list.
                            WhichResult = (int)p.RetVal;

                            ReadTagList = PrilelixXmlCommon.DocumentpdbXml.ResultHeaders[WhichResult].TagVars;
                        }
                    }
                    else
                    {
                        Console.WriteLine("Opening the first result from the pdbxml doc.");
                        ReadTagList = PrilelixXmlCommon.DocumentpdbXml.ResultHeaders[0].TagVars;
                    }
                }
            }
            catch (Exception Ex)
            {
                // Exceptions are only written to the console, so the caller sees null.
                Console.Write(string.Format("Issue reading PrilelixXml {0}", Ex));
            }

            return ReadTagList;
        }

        public void OnOpenDataButton(object sender, RoutedEventArgs e)
        {
            // The same separator StripToBaseFileNameAndDate uses between name and date.
            char separator = '\u001D';
            string FilePath = "";
            List<string> FileList = new List<string> { PelneRix.Properties.Resources.Browse + " ..." };
            List<string> sCSV = Directory.GetFiles(m_DataDirectory, "*.csv").ToList();
            List<string> sPDBXML = Directory.GetFiles(m_DataDirectory, "*.PrilelixXml").ToList();
            StripToBaseFileNameAndDate(sCSV, separator, ref FileList);
            StripToBaseFileNameAndDate(sPDBXML, separator, ref FileList);
            Picker p = new Picker(FileList, 400);
            bool? b = p.ShowDialog();
            if (b == true)
            {
                if (p.RetValStr.Contains(PelneRix.Properties.Resources.Browse))
                {
                    Microsoft.Win32.OpenFileDialog s = new Microsoft.Win32.OpenFileDialog();
                    s.InitialDirectory = m_DataDirectory;
                    s.Filter = "RaldaVo files (*.PrilelixXml)|*.PrilelixXml|csv files (*.csv)|*.csv|All files (*.*)|*.*";
                    // FilterIndex is 1-based, so 2 selects the csv filter.
                    s.FilterIndex = 2;
                    s.RestoreDirectory = true;

                    b = s.ShowDialog();
                    if (b == true)
                    {
                        FilePath = s.FileName;
                    }
                }
                else
                {
                    // The name before the separator is joined with the data directory.
                    string[] tmp = p.RetValStr.Split((char)separator);
                    if (tmp.Count() > 0) // picker should make sure this happens all the time
                    {
                        FilePath = m_DataDirectory + "\\" + tmp[0];
                    }
                }
            }

            // Called even when nothing was chosen; an empty path makes OpenFile return at once.
            OpenFile(FilePath);
        }

        /// <summary>
        /// Waits briefly for the form to load, then applies "tag,value" lines and table blocks to
        /// the model.
        /// </summary>
        protected async Task LoadData(string[] lines, int NumDataLines)
        {
            // Polls in a background task at most ten times, 100 ms apart, so it waits about one
            // second at most; after that values load even if the parse has not finished.
            await Task.Run(() =>
           {
               for (int x = 0; x < 10; x++)
               {
                   Thread.Sleep(100);
                   if (OneOfTheFormsHasLoaded)
                   {
                       break;
                   }
               }
           });
            List<TagValue> LDataTags = mg.ValueModel.SingleValues;
            string[] split = null;
            FormTable table = null;
            // Lines with fewer than two comma fields are skipped.
            for (int i = 0; i < NumDataLines; i++)
            {
                split = lines[i].Split(',');

                if (split.Length > 1)
                {
                    // A table line has the form "<key>,name,rows" and is followed by a header line
                    // of column tags and one line per row after the first.
                    if (split[0] == mg.TableKey)
                    {
                        if (split.Length > 2)
                        {
                            string tab = split[1];
                            // A row count that does not parse becomes 0, which removes every row.
                            Int32.TryParse(split[2], out int numRows);
                            table = GetTable(tab);

                            // Reset Table
                            if (table == null)
                            {
                                table = new FormTable(tab);
                                mg.ValueModel.Tables.Add(table);
                            }

                            // Reset number of rows 
                            while (table.TableRows.Count() < numRows)
                            {
                                table.Add();
                            }

                            while (table.TableRows.Count() > numRows)
                            {
                                table.TableRows.RemoveAt(table.TableRows.Count() - 1);
                            }
                        }

                        // ParseTable starts at the header line and leaves i just after the last
                        // row; the decrement offsets the for loop's increment. A table line at 5
                        // with three rows reads header 6 and rows 7 and 8, and the loop resumes at
                        // 9.
                        i++;
                        ParseTable(table, lines, ref i);
                        i--;
                    }
                    else
                    {
                        string tag = split[0];
                        // Only the second field is used, with encoded commas turned back; a tag
                        // not yet in the model is added, otherwise its value is replaced.
                        string value = split[1].Replace('\u001D', ',');

                        TagValue t = TagValueConverter.GetTagValue(tag, LDataTags);
                        if (t == null)
                        {
                            LDataTags.Add(new TagValue(tag, value));
                        }
                        else
                        {
                            t.Value = value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the header line of tags and then one line per table row from index 1, matching
        /// values to tags by position; i ends on the line after the block.
        /// </summary>
        protected void ParseTable(FormTable table, string[] lines, ref int i)
        {
            string[] tags = lines[i++].Split(',');
            // The row count must already be set, because it decides how many lines are read.
            for (int j = 1; j < table.TableRows.Count(); j++)
            {
                TableRow TR = table.TableRows[j];
                string[] values = lines[i++].Split(',');

                // A row line whose field count differs from the header is skipped, though its line
                // is still consumed.
                if (values.Count() == tags.Count())
                {
                    for (int k = 0; k < values.Count(); k++)
                    {
                        string tag = tags[k];
                        string value = values[k];

                        TagValue t = TagValueConverter.GetTagValue(tag, TR.TagValues);
                        // Tags the row does not yet hold go to DataLoadTagValues rather than to
                        // the row's own values.
                        if (t == null)
                        {
                            TR.DataLoadTagValues.Add(new TagValue(tag, value));
                        }
                        else
                        {
                            t.Value = value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ordinal prefix test: "abc" matches key "ab"; a string shorter than the key never
        /// matches.
        /// </summary>
        protected bool IsKeyMatch(string str, string key)
        {
            bool bFound = false;
            if (str.Length >= key.Length)
            {
                if (str.Substring(0, key.Length) == key)
                {
                    bFound = true;
                }
            }

            return bFound;
        }

        /// <summary>
        /// Walks every line of a data file to find the form to load, collect embedded subforms into
        /// DataFileSubforms, write embedded images, and count the plain data lines before the first
        /// subform.
        /// </summary>
        protected string ParseSubformContent(string[] lines, out int outNumDataLines)
        {
            String FormToLoadName = "";
            DataFileSubforms.Clear();


            int NumDataLines = 0;
            bool bContinueAddingToFile = false;
            bool bFoundSubform = false;
            SubformLoadedObj sfl = null;
            string Content = "";

            foreach (string line in lines)
            {
                bool bKeywordLine = false;
                // Only lines starting with the shared key prefix are checked for the specific
                // keys.
                if (IsKeyMatch(line, mg.PossibleKey))
                {
                    string[] data = line.Split(',');

                    if (IsKeyMatch(line, mg.FormToLoadKey))
                    {
                        FormToLoadName = data[1];
                    }

                    if (IsKeyMatch(line, mg.ImageKey))
                    {
                        // A keyword line ends the current subform section, so its gathered lines
                        // are stored before the image is handled.
                        SubformSaveCheck(bFoundSubform, sfl, ref bContinueAddingToFile, ref Content);
                        ParseImage(line);
                        bKeywordLine = true;
                    }

                    if (IsKeyMatch(line, mg.SubFormKey))
                    {
                        SubformSaveCheck(bFoundSubform, sfl, ref bContinueAddingToFile, ref Content);

                        // A subform line is "key,name,timestamp"; any other field count is treated
                        // as a keyword line but starts no subform.
                        if (data.Count() == 3)
                        {
                            sfl = new SubformLoadedObj(data[1], m_FormDirectory);

                            // Without an explicit form name, the first embedded subform becomes
                            // the form to load.
                            if (FormToLoadName == "") // if a form to load doesn't exist and subform does then load that instead
                            {

                                FormToLoadName = sfl.m_Name;

                            }

                            // An unparsable timestamp leaves the default DateTime value.
                            DateTime.TryParse(data[2], out sfl.m_TimeStamp);
                            DataFileSubforms.Add(sfl);

                            // When a local copy exists and is judged older and the user confirms,
                            // the entry is dropped so LoadSubForm falls back to the local file.
                            if (sfl.Exists() == true && sfl.IsNewer() == false && sfl.IsOlder() == true)
                            {
                                if (mg.Message(string.Format(PelneRix.Properties.Resources.OlderFormMsg, sfl.m_Name), true))
                                {
                                    DataFileSubforms.Remove(sfl);
                                }
                            }

                            bFoundSubform = true;
                        }
                        bKeywordLine = true;
                    }
                }

                // The counter stops at the first subform line, which is not counted itself, so
                // OpenFile reads only the lines before it as data.
                if (!bFoundSubform)
                {
                    NumDataLines++;
                }

                // Add the non keyword lines to the subform content
                if (bFoundSubform && !bKeywordLine)
                {
                    Content += line + "\r\n";
                }
            }
            // Stores the content of the last open section once the lines run out.
            SubformSaveCheck(bFoundSubform, sfl, ref bContinueAddingToFile, ref Content);

            outNumDataLines = NumDataLines;
            return FormToLoadName;
        }

        /// <summary>
        /// Writes an image embedded in a data file line into the form directory when the local file
        /// is missing or the user accepts a newer copy.
        /// </summary>
        protected void ParseImage(string line)
        {
            string[] data = line.Split(',');

            bool bWriteData = false;
            // The line needs more than three comma fields: key, relative file name, timestamp and
            // the rest.
            if (data.Count() > 3)
            {
                string fileName = data[1];
                string path = m_FormDirectory + "\\" + data[1];
                // Paths that resolve outside the form directory, for example through "..", are
                // ignored.
                string formRoot = Path.GetFullPath(m_FormDirectory).TrimEnd('\\') + "\\";
                if (!Path.GetFullPath(path).StartsWith(formRoot, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }

                // An unparsable timestamp gives the minimum DateTime, which is never newer than an
                // existing file.
                DateTime.TryParse(data[2], out DateTime ts);
                bool bFileNotFound = !System.IO.File.Exists(path);

                if (bFileNotFound)
                {
                    bWriteData = true;
                }
                else
                {
                    // The user is asked only when the embedded copy is more than 2 seconds newer:
                    // 10:00:05 against a local 10:00:00 gives 5, while 10:00:01 gives 1 and is
                    // ignored.
                    double TimeDiff = (ts - System.IO.File.GetLastWriteTimeUtc(path)).TotalSeconds;
                    //if greater than 2 seconds ask user.
                    if (TimeDiff > 2)
                    {
                        if (mg.Message(string.Format(PelneRix.Properties.Resources.NewerImageMsg, fileName), true))
                        {
                            bWriteData = true;
                        }
                    }
                }

                if (bWriteData == true)
                {
                    // The payload is everything after the first '|', and a line without one writes
                    // nothing.
                    int startB64 = line.IndexOf('|');
                    if (startB64 > 0)
                    {
                        var filedir = Path.GetDirectoryName(path);
                        if (!Directory.Exists(filedir))
                        {
                            Directory.CreateDirectory(filedir);
                        }

                        using (FileStream writeStream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite))
                        {
                            // The payload text is turned into bytes by mg.HexString2Bytes and
                            // replaces any existing file.
                            byte[] blob = mg.HexString2Bytes(line.Substring(startB64 + 1));
                            writeStream.Write(blob, 0, blob.Length);
                            writeStream.Flush(true);
                        }

                        // Setting the write time to the embedded timestamp makes a later open see
                        // the copies as equal and not ask again.
                        System.IO.File.SetLastWriteTimeUtc(path, ts);
                    }
                    
                }
            }
        }

        protected void SubformSaveCheck(bool bFoundSubform, SubformLoadedObj sfl, ref bool bWriteData, ref string Content)
        {
            if (bFoundSubform)
            {
                // Assigns the gathered lines to the current subform, writes it locally only when
                // bWriteData is set and then clears the flag, and always empties the buffer for
                // the next section.
                sfl.m_FileContent = Content;
                //Only write if user said yes to overwrite, did not find coorrect local file, or if have never written data to this specific file before.
                if (bWriteData)
                {
                    sfl.WriteLocal();
                    bWriteData = false;
                }

                Content = "";
            }
        }

        /// <summary>
        /// Opens a .xaml file as a form or a csv or PrilelixXml file as data, chosen by extension
        /// in any case.
        /// </summary>
        public void OnOpenButton(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();

            openFileDialog.Filter = "Documents (*.xaml, *.PrilelixXml, *.csv)|*.xaml;*.PrilelixXml;*.csv";

            openFileDialog.RestoreDirectory = true;

            bool? result = openFileDialog.ShowDialog();
            if (result == true)
            {
                FileInfo file = new FileInfo(openFileDialog.FileName);
                if (file != null && file.Exists)
                {
                    if (file.Extension.Equals(".xaml", StringComparison.OrdinalIgnoreCase))
                    {
                        // A chosen form moves the shared form directory, so its subforms are
                        // looked up beside it.
                        m_FormDirectory = file.DirectoryName;
                        FormLoaded = 0;
                    Thread.Sleep(500); // To make sure that nothing is running in timer threads
                    // The name is the file name with the extension text removed.
                    LoadForm(file.Name.Replace(file.Extension, string.Empty));
                        // Overrides LoadForm's 3, so live reads start one tick sooner.
                        FormLoaded = 2;
                    }
                    else
                    {
                        // Data files go through OpenFile, which picks the form to show from the
                        // file.
                        if (file.Extension.Equals(".csv", StringComparison.OrdinalIgnoreCase) || file.Extension.Equals(".PrilelixXml", StringComparison.OrdinalIgnoreCase))
                        {
                            OpenFile(file.FullName);
                        }
                    }
                }
            }
        }
    }
}
