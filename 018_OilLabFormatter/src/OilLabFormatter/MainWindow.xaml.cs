/*
 * Drives the main window. It loads a lab CSV's rows as OilFormat items, builds the list of
 * template columns from the header line of an embedded template, and lets each row be mapped to
 * one template column. It then writes a new CSV in template column order. Mappings and
 * LabFormatColumns are static and both start with a blank entry at index 0, which the export
 * relies on when it skips Mappings' index 0 and subtracts one from its positions. The last chosen input path is
 * kept in OilLabFormatter\options.txt under the working directory and reread at startup and
 * whenever a template is picked.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Media;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Reflection;
using Path = System.IO.Path;

namespace OilLabFormatter
{
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Rows shown in the grid, as produced by OilFormat.LoadCollectionData. Each row carries
        /// the lab column text (LabFormat) and the chosen template column (SelectedMap).
        /// </summary>
        protected ObservableCollection<OilFormat> _FormatCollection;
        /// <summary>
        /// Template columns offered in the Mapping drop-down, built by templateToData. It is
        /// static, so every MainWindow instance shares one list. Index 0 is always the blank entry
        /// that means no mapping.
        /// </summary>
        protected static ObservableCollection<MappingData> _Mappings;
        /// <summary>
        /// A blank entry followed by each non-empty LabFormat in row order. Create_CSV_Click treats
        /// position k here as source CSV column k - 1.
        /// </summary>
        protected static ObservableCollection<string> _LabFormatColumns;
        /// <summary>
        /// Full path of the lab CSV being worked on. The same text is what gets written to
        /// options.txt.
        /// </summary>
        protected string _FilePath;
        protected string _FilePathAbbreviation;
        /// <summary>
        /// Stream over the currently chosen embedded template. Each template change fetches a new
        /// stream with GetEmbeddedFile rather than rereading this one.
        /// </summary>
        protected Stream _PRILELIXTemplate;
        protected string _PRILELIXTemplateAbbreviation;
        protected ObservableCollection<string> _Templates;
        /// <summary>
        /// An empty value means no template is chosen, and On_Select_Template then does nothing.
        /// </summary>
        protected string _SelectedTemplate;

        public event PropertyChangedEventHandler? PropertyChanged;


        public ObservableCollection<OilFormat> FormatCollection
        {
            get => _FormatCollection;
            set
            {
                this._FormatCollection = value;
                OnPropertyChanged(nameof(FormatCollection));
            }
        }

        /// <summary>
        /// These static properties raise no change notification. That is why On_Select_Template
        /// reassigns the columns' ItemsSource by hand after replacing the lists.
        /// </summary>
        public static ObservableCollection<MappingData> Mappings { get => _Mappings; set => _Mappings = value; }
        public static ObservableCollection<string> LabFormatColumns { get => _LabFormatColumns; set => _LabFormatColumns = value; }

        public string FilePath
        {
            get
            {
                return _FilePath;
            }
            set
            {
                _FilePath = value;
                OnPropertyChanged(nameof(FilePath));
            }
        }
        public string FilePathAbbreviation
        {
            get
            {
                return _FilePathAbbreviation;
            }
            set
            {
                _FilePathAbbreviation = value;
                OnPropertyChanged(nameof(FilePathAbbreviation));
            }
        }

        public Stream PRILELIXTemplate
        {
            get
            {
                return _PRILELIXTemplate;
            }
            set
            {
                _PRILELIXTemplate = value;
                OnPropertyChanged(nameof(PRILELIXTemplate));
            }
        }

        public string PRILELIXTemplateAbbreviation
        {
            get => _PRILELIXTemplateAbbreviation;
            set
            {
                _PRILELIXTemplateAbbreviation = value;
                OnPropertyChanged(nameof(PRILELIXTemplateAbbreviation));
            }
        }

        public ObservableCollection<string> Templates
        {
            get => _Templates;
            set
            {
                _Templates = value;
                OnPropertyChanged(nameof(Templates));
            }
        }
        public string SelectedTemplate
        {
            get => _SelectedTemplate;
            set
            {
                _SelectedTemplate = value;
                OnPropertyChanged(nameof(SelectedTemplate));
            }
        }

        /// <summary>
        /// Fills the properties before InitializeComponent and sets DataContext only afterwards, so
        /// the bindings read already filled values at that point. When options.txt holds a path
        /// from an earlier run, that CSV is reloaded and the user is offered automatic template
        /// choice.
        /// </summary>
        public MainWindow()
        {
            PRILELIXTemplate = GetEmbeddedFile("Weidmann_Template.csv");
            PRILELIXTemplateAbbreviation = "Weidmann__Template.csv";
            // The leading blank entry lets the gallery show no template. The trailing spaces are
            // part of the values that On_Select_Template and Auto_Template compare exactly.
            Templates = new ObservableCollection<string>() { "", "PDC ", "Weidmann ", "TJH2B " };
            SelectedTemplate = "";
            FormatCollection = new ObservableCollection<OilFormat>();

            if (templateToData(PRILELIXTemplate) != null)
            {
                LabFormatColumns = new ObservableCollection<string>();
                LabFormatColumns.Add("");
                // The check above read the template to its end.
                PRILELIXTemplate.Position = 0;
                Mappings = templateToData(PRILELIXTemplate);
                FilePath = "";

                InitializeComponent();
                this.DataContext = this;
                // A DataGridComboBoxColumn is not part of the visual tree, so its items are set
                // here in code rather than bound. Entries are shown and matched by MapText.
                MappingComboBox.ItemsSource = Mappings;
                MappingComboBox.DisplayMemberPath = "MapText";
                MappingComboBox.SelectedValuePath = "MapText";
                LabFormatComboBox.ItemsSource = LabFormatColumns;
                // Paths are built from the working directory, not the program's folder, so
                // starting the program from another directory uses a different options.txt and
                // Maps folder.
                string folderPath = Directory.GetCurrentDirectory() + "\\OilLabFormatter";
                if (!File.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }
                string tempFile = Directory.GetCurrentDirectory() + "\\OilLabFormatter\\options.txt";
                // options.txt is only read when it can be opened exclusively, and an empty file
                // means no remembered path.
                if (File.Exists(tempFile) && !IsFileLocked(tempFile))
                {
                    if (new FileInfo(tempFile).Length != 0)
                    {
                        // The file holds nothing but the path text written by Select_File_Click.
                        FilePath = File.ReadAllText(tempFile);
                        FilePathAbbreviation = Path.GetFileName(FilePath);
                        OilFormat inst = new OilFormat();

                        FormatCollection = inst.LoadCollectionData(FilePath);

                        // Each row is hooked so that mapping changes update IsSelectable. Rows
                        // added later are hooked through FormatCollection_CollectionChanged.
                        foreach (OilFormat item in FormatCollection)
                        {
                            item.PropertyChanged += Item_PropertyChanged;
                            if (item.LabFormat != "")
                            {
                                LabFormatColumns.Add(item.LabFormat);
                            }
                        }
                        FormatCollection.CollectionChanged += FormatCollection_CollectionChanged;
                        Auto_Template();
                    }
                }
            }
            else
            {
                this.Close();
            }
        }

        /// <summary>
        /// Keeps Item_PropertyChanged attached to the rows in the collection: rows listed as
        /// removed are unhooked and rows listed as added are hooked.
        /// </summary>
        private void FormatCollection_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (OilFormat removedItem in e.OldItems)
                {
                    removedItem.PropertyChanged -= Item_PropertyChanged;
                }
            }

            if (e.NewItems != null)
            {
                foreach (OilFormat addedItem in e.NewItems)
                {
                    addedItem.PropertyChanged += Item_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Recomputes every mapping's IsSelectable from scratch whenever a row's SelectedMap
        /// changes. An entry is disabled if any row currently holds it, and the blank entry is
        /// never disabled, so several rows can stay unmapped. The drop-down's ItemContainerStyle
        /// binds IsEnabled to IsSelectable. Example: rows holding A and blank leave A disabled and
        /// B enabled; changing that row from A to B enables A and disables B.
        /// </summary>
        private void Item_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (!(sender is OilFormat changedItem))
            {
                return;
            }

            if (e.PropertyName == nameof(OilFormat.SelectedMap))
            {
                foreach (MappingData item in Mappings)
                {
                    item.IsSelectable = true;
                    foreach (OilFormat formatItem in FormatCollection)
                    {
                        if (item == formatItem.SelectedMap && item.MapText != "")
                        {
                            item.IsSelectable = false;
                            break;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// The argument is the options file, and its content is the CSV path that gets loaded with
        /// the current Mappings. Unlike the constructor's reload, LabFormatColumns is not touched
        /// here; On_Select_Template fills it afterwards.
        /// </summary>
        private void LoadFormatCollection(string inputFile)
        {
            if (File.Exists(inputFile) && !IsFileLocked(inputFile))
            {
                if (new FileInfo(inputFile).Length != 0)
                {
                    FilePath = File.ReadAllText(inputFile);
                    FilePathAbbreviation = Path.GetFileName(FilePath);
                    OilFormat inst = new OilFormat();
                    inst.LoadCollectionData(FilePath, Mappings);
                    FormatCollection = inst.LoadCollectionData(FilePath, Mappings);

                    foreach (OilFormat item in FormatCollection)
                    {
                        item.PropertyChanged += Item_PropertyChanged;
                    }
                    FormatCollection.CollectionChanged += FormatCollection_CollectionChanged;
                }
            }
        }

        /// <summary>
        /// Exceptions thrown by listeners are caught and dropped, so a failing handler cannot
        /// interrupt a property setter.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null!)
        {
            try
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
               
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Handles SelectionChanged of the editing combo in the Mapping column. The first pass
        /// paints every row that shares the newly chosen text LightCoral when more than one row
        /// holds it. The second pass turns a LightCoral row back to White once its mapping is
        /// blank, missing or held by one row only. Example: rows 1 and 3 both on A turn coral;
        /// changing row 3 to B leaves row 1 as A's only holder, so it turns white.
        /// </summary>
        private void SomeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox? changedItem = sender as ComboBox;
            if (changedItem != null)
            {

                // A blank choice skips the duplicate check, since any number of rows may be
                // unmapped.
                if (changedItem.SelectedItem != null && changedItem.SelectedValue.ToString() != "")
                {

                    if (Find_Matches(changedItem.SelectedValue.ToString()) > 1)
                    {
                        foreach (OilFormat item in FormatCollection)
                        {
                            if (item.SelectedMap != null && changedItem.SelectedValue.ToString() == item.SelectedMap.MapText)
                            {
                                item.Background = Brushes.LightCoral;
                            }
                        }
                    }
                }
                foreach (OilFormat item in FormatCollection)
                {
                    if (item.Background == Brushes.LightCoral)
                    {
                        if (item.SelectedMap == null || item.SelectedMap.MapText == "" || Find_Matches(item.SelectedMap.MapText) <= 1)
                        {
                            item.Background = Brushes.White;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counts rows whose chosen mapping text equals the input. Rows with a null SelectedMap
        /// never count, so the result is 0 when nothing holds that text.
        /// </summary>
        private int Find_Matches(string inputSelection)
        {
            int matchCount = 0;
            foreach (OilFormat item in FormatCollection)
            {
                if (item.SelectedMap != null && inputSelection == item.SelectedMap.MapText)
                {
                    matchCount += 1;
                }
            }
            return matchCount;
        }

        /// <summary>
        /// After confirmation, guesses the template by counting how many lab columns appear in each
        /// of the three embedded templates' header lines. Names are compared with double quotes
        /// removed. Setting SelectedTemplate updates the gallery through its two-way binding.
        /// </summary>
        private void Auto_Template()
        {
                if (MessageBox.Show("Do you want to load a template automatically?", "Confirmation", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    int PDCMapCount = 0;
                    ObservableCollection<MappingData> temp = templateToData(GetEmbeddedFile("PDC_Template.csv"));
                    int WeidmannMapCount = 0;
                    ObservableCollection<MappingData> temp1 = templateToData(GetEmbeddedFile("Weidmann_Template.csv"));
                    int TJH2BMapCount = 0;
                    ObservableCollection<MappingData> temp2 = templateToData(GetEmbeddedFile("TJH2B_Template.csv"));

                    foreach (OilFormat input in FormatCollection)
                    {
                        foreach (MappingData item in temp)
                        {
                            // The break makes each row count at most once per template. The blank
                            // first entry of every list also matches a row whose LabFormat is
                            // empty.
                            if (item != null && item.MapText.Replace("\"", "") == input.LabFormat.Replace("\"", ""))
                            {
                                PDCMapCount += 1;
                                break;
                            }
                        }
                        foreach (MappingData item in temp1)
                        {
                            if (item != null && item.MapText.Replace("\"", "") == input.LabFormat.Replace("\"", ""))
                            {
                                WeidmannMapCount += 1;
                                break;
                            }
                        }
                        foreach (MappingData item in temp2)
                        {
                            if (item != null && item.MapText.Replace("\"", "") == input.LabFormat.Replace("\"", ""))
                            {
                                TJH2BMapCount += 1;
                                break;
                            }
                        }
                    }
                    
                    // When all three counts are zero, no lab column name matched any template, and
                    // the current choice is left as is.
                    if (PDCMapCount != 0 || WeidmannMapCount != 0 || TJH2BMapCount != 0)
                    {
                        SelectedTemplate = "";

                        // Only a strict maximum picks the second or third entry, and every tie
                        // falls to the first. Example: counts of 4, 4 and 1 give no strict winner,
                        // so the first template entry is chosen; counts of 2, 6 and 3 choose the
                        // second.
                        if (WeidmannMapCount > PDCMapCount && WeidmannMapCount > TJH2BMapCount)
                        {
                            SelectedTemplate = "Weidmann ";
                        }
                        else if (TJH2BMapCount > WeidmannMapCount && TJH2BMapCount > PDCMapCount)
                        {
                            SelectedTemplate = "TJH2B ";
                        }
                        else
                        {
                            SelectedTemplate = "PDC ";
                        }
                    }
                    else
                    {
                        MessageBox.Show("no matches found");
                    }
                }
        }

        /// <summary>
        /// For each row, assigns the first mapping whose text equals the row's LabFormat once
        /// double quotes and line feeds are removed from both. Rows with no match keep the mapping
        /// they had, and a row with an empty LabFormat matches the blank entry at index 0. Nothing
        /// happens when there are no rows.
        /// </summary>
        private void Auto_Map()
        {
            if (FormatCollection.Count > 0)
            {
                foreach (OilFormat item in FormatCollection)
                {
                    foreach (MappingData map in Mappings)
                    {
                        if (map != null && map.MapText.Replace("\"","").Replace("\n", "") == item.LabFormat.Replace("\"", "").Replace("\n", ""))
                        {
                            item.SelectedMap = map;
                            item.PropertyChanged += Item_PropertyChanged;
                            break;
                        }
                    }

                }
                FormatCollection.CollectionChanged += FormatCollection_CollectionChanged;
            }
        }

        /// <summary>
        /// Builds the mapping list from the template's first line only. The text up to the first
        /// line feed is split on every comma, without regard to quotes, and carriage returns, line
        /// feeds and double quotes are stripped from each name. A blank MappingData is put first so
        /// that index 0 means no mapping; a header of "A","B" gives blank, A, B.
        /// </summary>
        private ObservableCollection<MappingData> templateToData(Stream? template)
        {
            ObservableCollection<MappingData> temp = new ObservableCollection<MappingData>();
            string[] splitFile = new StreamReader(template).ReadToEnd().Split('\n')[0].Split(',');
            MappingData reader = new MappingData("");
            temp.Add(reader);
            foreach (string s in splitFile)
            {
                reader = new MappingData(s.Replace("\r", "").Replace("\n", "").Replace("\"", ""));
                temp.Add(reader);
            }

            return temp;
        }

        /// <summary>
        /// Returns the first mapping with exactly that text, or null when none matches. Callers get
        /// the instance held in Mappings, so the == comparison in Item_PropertyChanged lines up
        /// with it.
        /// </summary>
        private MappingData findMapping(string map)
        {
            MappingData templateMap = null;
            foreach (MappingData mapping in Mappings)
            {
                if (mapping.MapText == map)
                {
                    return mapping;
                }
            }
            return templateMap;
        }

        /// <summary>
        /// Picks the lab CSV, loads its rows, stores its path for the next start and then offers
        /// automatic template choice. The drop-downs' lab column list is rebuilt only when a
        /// template is then selected in On_Select_Template.
        /// </summary>
        private void Select_File_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.DefaultExt = ".csv";
            dialog.Filter = "spreadsheets (*.csv)|*.csv";
            bool? result = dialog.ShowDialog();
            if (result == true)
            {
                string filePath = dialog.FileName;
                FilePath = filePath;
                FilePathAbbreviation = Path.GetFileName(FilePath);
                OilFormat inst = new OilFormat();
                if (inst.LoadCollectionData(filePath) != null)
                {
                    FormatCollection = inst.LoadCollectionData(filePath);

                    foreach (OilFormat item in FormatCollection)
                    {
                        item.PropertyChanged += Item_PropertyChanged;
                        
                    }
                    FormatCollection.CollectionChanged += FormatCollection_CollectionChanged;
                }

                // Written before Auto_Template runs, because On_Select_Template reads this file to
                // find the CSV to reload.
                File.WriteAllText(Directory.GetCurrentDirectory() + "\\OilLabFormatter\\options.txt", FilePath);
                Auto_Template();

            }
        }

        /// <summary>
        /// Swaps in the chosen embedded template and rebuilds Mappings from its header. It then
        /// reloads the rows from the path in options.txt, clears every row to the blank mapping,
        /// rebuilds LabFormatColumns in row order and finally runs Auto_Map. Any exception along
        /// the way is shown in a message box instead of propagating.
        /// </summary>
        private void On_Select_Template(object sender, RoutedEventArgs e)
        {
            if (SelectedTemplate != "")
            {
                if (SelectedTemplate == "PDC ")
                {
                    PRILELIXTemplate = GetEmbeddedFile("PDC_Template.csv");
                    PRILELIXTemplateAbbreviation = "PDC__Template.csv";
                }
                if (SelectedTemplate == "Weidmann ")
                {
                    PRILELIXTemplate = GetEmbeddedFile("Weidmann_Template.csv");
                    PRILELIXTemplateAbbreviation = "Weidmann__Template.csv";
                }
                if (SelectedTemplate == "TJH2B ")
                {
                    PRILELIXTemplate = GetEmbeddedFile("TJH2B_Template.csv");
                    PRILELIXTemplateAbbreviation = "TJH2B__Template.csv";
                }
                 
                try
                {


                    Mappings = templateToData(PRILELIXTemplate);
                    // The column holds a reference to the old list, so it has to be pointed at the
                    // new one.
                    MappingComboBox.ItemsSource = Mappings;
                    LabFormatColumns = new ObservableCollection<string>();
                    LabFormatColumns.Add("");
                    string tempFile = Directory.GetCurrentDirectory() + "\\OilLabFormatter\\options.txt";
                    if (File.Exists(tempFile) && !IsFileLocked(tempFile))
                    {
                        LoadFormatCollection(tempFile);
                        foreach (OilFormat item in FormatCollection)
                        {
                            // findMapping("") returns the blank entry, so each row starts unmapped
                            // before Auto_Map fills in what matches.
                            item.SelectedMap = findMapping("");
                            item.Mappings = Mappings;
                            item.PropertyChanged += Item_PropertyChanged;
                            if (item.LabFormat != "")
                            {
                                LabFormatColumns.Add(item.LabFormat);
                            }
                        }
                        FormatCollection.CollectionChanged += FormatCollection_CollectionChanged;
                        LabFormatComboBox.ItemsSource = LabFormatColumns;
                        Auto_Map();
                    }
                    
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Writes the current FilePath to options.txt, the file that the constructor and
        /// On_Select_Template read back.
        /// </summary>
        private void Save_Path_Click(object sender, RoutedEventArgs e)
        {
            File.WriteAllText(Directory.GetCurrentDirectory() + "\\OilLabFormatter\\options.txt", FilePath);
        }

        private void Auto_Map_Click(object sender, RoutedEventArgs e)
        {
            Auto_Map();
        }

        /// <summary>
        /// Saves one line per row in grid order: the chosen mapping text, or an empty line for a
        /// row with none. Load_Map_Click reads the lines back by position, so a saved map only
        /// lines up with rows that come in the same order.
        /// </summary>
        private void Save_Map_Click(object sender, RoutedEventArgs e)
        {
            if (FormatCollection.Count > 0)
            {
                string folderPath = Directory.GetCurrentDirectory() + "\\OilLabFormatter\\Maps";
                if (!File.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }
                OpenFileDialog dialog = new OpenFileDialog();
                // With the existence checks off, the open dialog can be given the name of a new
                // file.
                dialog.CheckFileExists = false;
                dialog.CheckPathExists = false;
                dialog.InitialDirectory = Path.Combine(Directory.GetCurrentDirectory(), "OilLabFormatter\\Maps");
                dialog.DefaultExt = ".txt";
                dialog.Filter = "txt files (.txt)|*.txt";
                bool? result = dialog.ShowDialog();
                if (result == true)
                {
                    string filePath = dialog.FileName;
                    // Truncates any existing content before the lines are appended.
                    File.WriteAllText(filePath, "");
                    using (StreamWriter sw = File.AppendText(filePath))
                    {
                        foreach (OilFormat input in FormatCollection)
                        {
                            if (input.SelectedMap != null)
                            {
                                string temp = input.SelectedMap.MapText;
                                sw.WriteLine(temp);
                            }
                            else
                            {
                                sw.WriteLine("");
                            }
                        }
                    }
                    MessageBox.Show("File saved successfully");
                }
                else
                {
                    MessageBox.Show("Failed to save file", "ERROR");
                }
            }
            else
            {
                MessageBox.Show("No input loaded, unable to save mappings", "ERROR");
            }
        }

        /// <summary>
        /// Assigns line n of the chosen file to row n through findMapping. A line whose text is not
        /// in Mappings sets that row's mapping to null. Past the end of the file ReadLine gives
        /// null, which is looked up the same way.
        /// </summary>
        private void Load_Map_Click(object sender, RoutedEventArgs e)
        {
            string folderPath = Directory.GetCurrentDirectory() + "\\OilLabFormatter\\Maps";            
            if (!File.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.CheckFileExists = false;
            dialog.CheckPathExists = false;            
            dialog.InitialDirectory = Path.Combine(Directory.GetCurrentDirectory(), "OilLabFormatter\\Maps");
            dialog.DefaultExt = ".txt";
            dialog.Filter = "txt files (.txt)|*.txt";
            bool? result = dialog.ShowDialog();
            if (result == true)
            {
                using (StreamReader sr = File.OpenText(dialog.FileName))
                {
                    foreach (OilFormat input in FormatCollection)
                    {
                        input.SelectedMap = findMapping(sr.ReadLine());
                    }
                }
            }
        }

        /// <summary>
        /// Writes the embedded help PDF to the user's temp folder, replacing any earlier copy, and
        /// opens it with the shell's associated viewer. A failure to start is shown with the full
        /// exception text.
        /// </summary>
        private void Help_Click(object sender, RoutedEventArgs e)
        {
            byte[] readByts;
            readByts = ReadFully(GetEmbeddedFile("help.pdf"));
            string fileLocation = Path.Combine(Path.GetTempPath(), "help.pdf");
            File.WriteAllBytes(fileLocation, readByts);
            Process Show_Instructions = new Process();
            Show_Instructions.StartInfo = new ProcessStartInfo(fileLocation)
            {
                // UseShellExecute must be true to open the pdf with its associated viewer
                UseShellExecute = true
            };
            try
            {
                Show_Instructions.Start();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }


        }

        /// <summary>
        /// Copies a stream into a byte array 16 KB at a time, starting from the stream's current
        /// position, until Read returns 0.
        /// </summary>
        public static byte[] ReadFully(Stream input)
        {
            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Exports the CSV and refuses to write when two rows share a non-blank mapping. The header
        /// row is the template's columns without the blank entry. Each data line of the source is
        /// then written in template column order, with every value quoted and unmapped columns left
        /// empty.
        /// </summary>
        private void Create_CSV_Click(object sender, RoutedEventArgs e)
        {
            // The source must exist and be openable exclusively; a source still open elsewhere is
            // treated as not loaded.
            if (File.Exists(FilePath) && !IsFileLocked(FilePath))
            {
                string folderPath = Directory.GetCurrentDirectory() + "\\OilLabFormatter\\Outputs";
                if (!File.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }
                List<string> map = new List<string>();
                foreach (OilFormat item in FormatCollection)
                {
                    if (item.SelectedMap != null && item.SelectedMap.MapText != "")
                    {
                        map.Add(item.SelectedMap.MapText);
                    }
                }

                // Blank and null mappings were left out of the list, so only real duplicates are
                // caught.
                if (map.Count != map.Distinct().Count())
                {
                    MessageBox.Show("There are duplicate output mappings selected, please fix in order to export", "ERROR");
                    return;
                }

                string originalDataPath = FilePath;
                OpenFileDialog newDialog = new OpenFileDialog();
                newDialog.CheckFileExists = false;
                newDialog.CheckPathExists = false;
                newDialog.InitialDirectory = Path.Combine(Directory.GetCurrentDirectory(), "OilLabFormatter\\Outputs"); 
                newDialog.DefaultExt = ".csv";
                newDialog.Filter = "csv files (.csv)|*.csv";
                bool? result1 = newDialog.ShowDialog();
                if (result1 == true)
                {
                    string dataPath = newDialog.FileName;
                    File.WriteAllText(dataPath, "");
                    using (StreamWriter sw = File.AppendText(dataPath))
                    {
                        // Index 0 is the blank entry, so the header skips it, and the last column
                        // ends the line instead of taking a comma. Example: blank, A, B, C gives
                        // A,B,C followed by a newline.
                        for (int i = 0; i < Mappings.Count; i++)
                        {
                            if (i != 0 && i != Mappings.Count - 1)
                            {
                                sw.Write(Mappings[i].MapText + ",");
                            }
                            if (i == Mappings.Count - 1)
                            {
                                sw.Write(Mappings[i].MapText + System.Environment.NewLine);
                            }

                        }
                        // Quote-aware splitting keeps line feeds inside quoted fields together,
                        // and lines[0] is the source header.
                        string[] lines = SplitToLines(File.ReadAllText(originalDataPath));
                        string[] headers = SplitCsv(lines[0]);
                        List<int> mapIndexes = new List<int>();
                        // mapIndexes[i - 1] is the source column for template column i, or -1 when
                        // no row maps to it. The first row j holding that mapping is used. Its
                        // LabFormat is looked up in the source header, whose position k becomes
                        // the column index. If the LabFormat is not found there, row index j is
                        // used instead.
                        for (int i = 1; i < Mappings.Count; i++)
                        {
                            bool found = false;
                            for (int j = 0; j < FormatCollection.Count; j++)
                            {
                                if (FormatCollection[j].SelectedMap != null && Mappings[i].MapText == FormatCollection[j].SelectedMap.MapText)
                                {
                                    for (int k = 0; k < headers.Length; k++)
                                    {
                                        if (headers[k] == FormatCollection[j].LabFormat)
                                        {
                                            found = true;
                                            mapIndexes.Add(k);
                                            break;
                                        }
                                    }
                                    if (found)
                                    {
                                        break;
                                    }
                                    found = true;
                                    mapIndexes.Add(j);
                                    break;
                                }
                            }
                            if (!found)
                            {
                                mapIndexes.Add(-1);
                            }
                        }
                        // Example: template blank, A, B, C; row 0 is lab column X mapped to C and
                        // row 1 is Y mapped to A. The source header X,Y gives mapIndexes 1, -1, 0,
                        // so the source line x1,y1 is written as "y1",,"x1".
                        for (int i = 1; i < lines.Length; i++)
                        {
                            string[] nLine = SplitCsv(lines[i]);
                            for (int j = 1; j < Mappings.Count; j++)
                            {
                                // An unmapped column writes only its separator, or the line ending
                                // when it is the last column.
                                if (mapIndexes[j - 1] == -1 && j != Mappings.Count - 1)
                                {
                                    sw.Write(",");
                                    continue;
                                }
                                if (mapIndexes[j - 1] == -1 && j == Mappings.Count - 1)
                                {
                                    sw.Write(System.Environment.NewLine);
                                    continue;
                                }
                                // SplitCsv removed the values' quotes, so each value is wrapped in
                                // fresh double quotes here.
                                sw.Write("\"" + nLine[mapIndexes[j - 1]] + "\"");
                                if (j != Mappings.Count - 1)
                                {
                                    sw.Write(",");
                                }
                                else
                                {
                                    sw.Write(System.Environment.NewLine);
                                }

                            }
                        }
                    }
                    MessageBox.Show("File succesfully created", "File saved");
                }
            }
            else
            {
                MessageBox.Show("No input loaded, unable to save file", "ERROR");
            }
        }

        /// <summary>
        /// Splits text into records on line feeds that sit outside double quotes, so a quoted field
        /// may span lines. Quotes are kept, carriage returns stay at the end of each record, and
        /// empty records are dropped. Example: a,"b\nc"\n\nd gives two records, a,"b\nc" and d.
        /// </summary>
        public static string[] SplitToLines(string file)
        {
            List<string> lines = new List<string>();
            StringBuilder curLine = new StringBuilder("");
            bool inQuote = false;
            for (int i = 0; i < file.Length; i++)
            {
                if (file[i] == '\"')
                {
                    inQuote = !inQuote;
                    curLine.Append(file[i]);
                    continue;
                }
                if (file[i] == '\n')
                {
                    if (!inQuote)
                    {
                        if (curLine.ToString() != "")
                        {
                            lines.Add(curLine.ToString());
                        }
                        curLine.Clear();
                        continue;
                    }
                    curLine.Append(file[i]);
                    continue;

                }
                curLine.Append(file[i]);
            }
            if (curLine.ToString() != "")
            {
                lines.Add(curLine.ToString());
            }
            return lines.ToArray();
        }
        /// <summary>
        /// Splits one record on commas outside double quotes and removes every quote character. The
        /// last field is always added, so an empty string gives one empty field and a,,b gives a,
        /// an empty field, and b. Example: "x,y",z gives x,y and z.
        /// </summary>
        public static string[] SplitCsv(string line)
        {
            List<string> result = new List<string>();
            StringBuilder curEntry = new StringBuilder("");
            bool inQuote = false;
            for (int i = 0; i < line.Length; i++)
            {
                if (line[i] == '"')
                {
                    inQuote = !inQuote;
                    continue;
                }
                if (line[i] == ',')
                {
                    if (!inQuote)
                    {
                        //Split
                        result.Add(curEntry.ToString());
                        curEntry.Clear();
                        continue;
                    }
                    curEntry.Append(line[i]);
                    continue;

                }
                curEntry.Append(line[i]);
            }
            result.Add(curEntry.ToString());
            return result.ToArray();
        }

        /// <summary>
        /// Returns a stream for the first manifest resource whose full name contains the given
        /// text, or null when none does. The match is a substring test because manifest names carry
        /// the namespace and folder as a prefix.
        /// </summary>
        private Stream GetEmbeddedFile(string name)
        {
            Stream? template = null;
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            foreach (var resource in assembly.GetManifestResourceNames())
            {
                if (resource.Contains(name))
                {
                    template = assembly.GetManifestResourceStream(resource);
                    break;
                }
            }
            return template;
        }

        /// <summary>
        /// Tries an exclusive read open and closes it at once. Any failure, including a missing
        /// file or denied access, counts as locked.
        /// </summary>
        private bool IsFileLocked(string filePath)
        {
            bool locked = false;
            try
            {
                using (FileStream fs = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    locked = !fs.CanRead;
                }
            }
            catch
            {
                locked = true;
            }

            return locked;
        }
        /// <summary>
        /// Starts editing as soon as a cell is selected, so a single click opens a cell's
        /// drop-down. Only a source whose type is exactly DataGridCell triggers it.
        /// </summary>
        private void DataGrid_Selected(object sender, System.Windows.RoutedEventArgs e)
        {
            if (e.OriginalSource.GetType() == typeof(DataGridCell))
            {
                DataGrid grd = (DataGrid)sender;
                grd.BeginEdit(e);
            }
        }

    }
}
