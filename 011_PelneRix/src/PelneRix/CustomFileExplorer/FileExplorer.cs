/*
 * Provides a two-pane file manager control. The left pane lists the top-level files of one folder,
 * chosen by tab buttons. The right pane lists an external drive, which comes from a USB manager or
 * is picked by the user. Selecting a device file stores it in LocalFile and
 * DeviceSelectedFileFullPath, and the expand, rename, delete and copy handlers then act on that
 * file. The expand handler picks an image, PDF, paged CSV grid or text preview by file extension.
 * Copies run on the thread pool behind a non-modal notice that the next list refresh closes, and
 * drive-change events are marshalled to the UI thread through the Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PelneRix.CustomFileExplorer
{
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using ManagerOfUSB;
    using Properties;
    using WebServer;
    using Path = System.IO.Path;

    /// <summary>
    /// Interaction logic for FileExplorer.xaml
    /// </summary>
    public partial class FileExplorer
    {
        /// <summary>
        /// Layout modes of the control: Hidden shows only the file lists, Medium shows the lists
        /// and a 360-pixel preview row, and FullScreen shows only the preview. SetPreviewState
        /// applies each mode to the grid sizes and button visibility.
        /// </summary>
        private enum PreviewState : byte
        {
            Hidden = 0,
            Medium,
            FullScreen
        }

        /// <summary>
        /// Full path of the file selected in the device list. It is an empty string when nothing is
        /// selected, so the File.Exists checks in the handlers fail and they do nothing.
        /// </summary>
        private string DeviceSelectedFileFullPath = "";
        /// <summary>
        /// Full path of the file selected in the external list, with the same empty-when-unselected
        /// convention as DeviceSelectedFileFullPath.
        /// </summary>
        private string ExternalSelectedFilePath = "";
        /// <summary>
        /// Non-modal notice shown while a copy runs. SetSourceOfList and SetSourceOfExternalList
        /// close it, so the refresh queued after a successful copy also dismisses it.
        /// </summary>
        private YesAnNoDialogue displayMessageDlg;

        /// <summary>
        /// Owner for every dialog this control opens. The constructor falls back to the
        /// application's main window when no owner is given.
        /// </summary>
        private readonly Window ParentWindow;
        // 目录扫描对象 
        private List<FileInfo> LocalFileList;

        /// <summary>
        /// True makes SetUIofCsvGrid build a new header and cell grid. False makes it rewrite the
        /// Content of the existing cell labels in place. ExpandButton_Click sets it to true for
        /// each CSV, and SetUIofCsvGrid clears it after the first build.
        /// </summary>
        private bool NewFile = true;

        /// <summary>
        /// Last valid selection in the device list. It is kept when the selection is cleared, so
        /// ExpandButton_Click and RenameButton_Click still see the previous file.
        /// </summary>
        private FileInfo LocalFile;
        /// <summary>
        /// Describes the CSV being previewed. Its HeaderCount, Header, SepIs and NumberOfLines
        /// drive the paging and the grid layout.
        /// </summary>
        private LocalTextFileInfo LocalTextFileInfo;
        private List<FileInfo> ExternalFileList;
        /// <summary>
        /// PDF stream held open while the viewer shows it. CleanUpResources and SetPdfViewer close
        /// it before the file is deleted or another PDF is opened.
        /// </summary>
        private FileStream PdfFile;
        /// <summary>
        /// Directory of the active tab. Copies from the external drive land here, and the list
        /// refreshes after delete, rename and copy reload it.
        /// </summary>
        private DirectoryInfo CurrentTab;
        /// <summary>
        /// External folder that device files are copied to. It is set by drive detection or by the
        /// folder browser, and cleared when the browser is cancelled.
        /// </summary>
        private DirectoryInfo ExternalSelectedFolderPath;
        private PreviewState CurrentState;

        /// <summary>
        /// Zero-based index of the first file line shown in the CSV grid, counting the header line.
        /// With one header line the first page starts at 1.
        /// </summary>
        private int RowToStartWith = 0;
        /// <summary>
        /// Page size of the CSV grid, in rows. It is both the number of lines read per page and the
        /// number of cell rows created.
        /// </summary>
        private const int RowsToShow = 23;

        /// <summary>
        /// Grid built for the current CSV. Later page changes reuse it and only rewrite its cell
        /// labels.
        /// </summary>
        private Grid grid;
        private readonly Action<string> FunctionForLogging;
        private readonly Action ClosingButtonClicked;

        /// <summary>
        /// Constructor for the UserControl
        /// </summary>
        /// <param name="ownerWindow">ownerWindow</param>
        /// <param name="embedded">If the window is embedded in another control</param>
        /// <param name="usbManager">USB manager is null, a new instance is created</param>
        /// <param name="functionForLogging">Function for logging, nullable</param>
        /// <param name="folderInformation"></param>
        /// <param name="closingButtonClicked"></param>
        public FileExplorer(Window ownerWindow, bool embedded, USB_Manager usbManager, Action<string> functionForLogging, List<FolderInformation> folderInformation, Action closingButtonClicked)
        {
            // Takes the main window when ownerWindow is null, so the dialogs always get an owner
            // window.
            this.ParentWindow = ownerWindow ?? Application.Current.MainWindow;
            this.ClosingButtonClicked = closingButtonClicked;
            this.FunctionForLogging = functionForLogging;
            this.InitializeComponent();

            // When embedded, the folder-search button is hidden. When standalone, the web-transfer
            // info button is hidden instead.
            if (embedded)
            {
                this.SearchForFoldersButton.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.WebTrInfoButton.Visibility = Visibility.Collapsed;
            }

            // CurrentState still has its default value, Hidden, so the control starts with only
            // the lists visible.
            this.SetPreviewState(this.CurrentState);
            // Builds the tab buttons and selects the first tab, which fills the device list.
            this.SetUpTabs(folderInformation);

            // Uses the caller's USB manager if one is given; otherwise creates one for this
            // control.
            var usbMnagger = usbManager ?? new USB_Manager();

            if (usbMnagger != null)
            {
                // ThumbDrivePath is null when no drive is present. UpdateExternalDrive then shows
                // the insert-drive message instead of a list.
                var dir = usbMnagger.ThumbDrivePath == null ? null : new DirectoryInfo(usbMnagger.ThumbDrivePath);
                this.UpdateExternalDrive(dir);
                // The DeviceChanged event is handled through a method that posts to the
                // Dispatcher, so list updates happen on the UI thread.
                usbMnagger.DeviceChanged += UpdateExDriveFromWorkerThread;
            }

            if (folderInformation != null && folderInformation.Count > 0)
            {
                // Free space is reported for the drive that holds the first tab's folder.
                var local = new DriveInfo(folderInformation[0].DirectoryInformation.Root.FullName);
                // Integer division by 1,000,000 gives whole megabytes. For example, 2,500,000,000
                // free bytes gives 2500.
                var freeMbLocal = local.AvailableFreeSpace / 1000000;
                this.MainDriveLabel.Content = string.Format("{0} ({1:N1}MB available)", Properties.Resources.CustomFileExplorer_DeviceStorage_Label, freeMbLocal);
            }
        }

        /// <summary>
        /// Set up the tab buttons from the given list of folder information
        /// </summary>
        /// <param name="folderInformation"></param>
        private void SetUpTabs(List<FolderInformation> folderInformation)
        {
            if (folderInformation != null && folderInformation.Count > 0)
            {
                // The TabLooking style must exist in the control's resources; FindResource throws
                // if it cannot be found.
                var style = (Style)this.FindResource("TabLooking");
                object First = null;
                for (var i = 0; i < folderInformation.Count; i++)
                {
                    var text = new TextBlock
                    {
                        TextWrapping = TextWrapping.Wrap,
                        Text = folderInformation[i].TranslatedName
                    };
                    // Each button carries its folder's DirectoryInfo in DataContext.
                    // FolderTabButton_Click reads it back from there.
                    var button = new Button
                    {
                        Style = style,
                        Content = text,
                        DataContext = folderInformation[i].DirectoryInformation
                    };
                    button.Click += this.FolderTabButton_Click;

                    this.TabsButtonsPanel.Children.Add(button);

                    // Remembers the first button so it can be selected once all tabs exist.
                    if (i == 0)
                    {
                        First = button;
                    }
                }
                // Simulates a click on the first tab, with null event args, so it is highlighted
                // and its files are listed.
                this.FolderTabButton_Click(First, null);
            }
        }

        /// <summary>
        /// Sets a pdf viewer
        /// </summary>
        /// <param name="fullPath"></param>
        private void SetPdfViewer(string fullPath)
        {
            try
            {
                // A missing file leaves the preview empty.
                if (File.Exists(fullPath))
                {
                    // Closes the stream of any PDF shown earlier before opening the new one.
                    this.PdfFile?.Close();
                    // The stream stays open and is stored in PdfFile, because the viewer reads
                    // from it. CleanUpResources closes it later.
                    this.PdfFile = new FileStream(fullPath, FileMode.OpenOrCreate);
                    if (this.PdfFile != null)
                    {
                        var pdfView = new Syncfusion.Windows.PdfViewer.PdfViewerControl
                        {
                            ItemSource = this.PdfFile
                        };
                        this.PrieviewWindow.Children.Add(pdfView);
                    }
                }
            }
            catch (Exception e)
            {
                // Shows the full exception text, including the stack trace, in a message box.
                MessageBox.Show(string.Format("Issue opening PDF{0}{1}", Environment.NewLine, e));
            }
        }

        /// <summary>
        /// Sets a text viewer
        /// </summary>
        /// <param name="fileInfo"></param>
        private void SetTextViewer(FileInfo fileInfo)
        {
            if (fileInfo != null && fileInfo.Exists)
            {
                // Reads the whole file into memory, whatever its size.
                var text = File.ReadAllText(fileInfo.FullName);
                var textBox = new TextBox
                {
                    IsReadOnly = true,
                    TextWrapping = TextWrapping.Wrap,
                    TextAlignment = TextAlignment.Left,
                    Text = text
                };

                // Horizontal scrolling is disabled, so the wrapped text box stays within the
                // viewer's width and only scrolls vertically.
                var scrollViewer = new ScrollViewer
                {
                    Content = textBox,
                    Margin = new Thickness(2),
                    HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
                    VerticalScrollBarVisibility = ScrollBarVisibility.Auto
                };
                this.PrieviewWindow.Children.Add(scrollViewer);
            }
        }

        /// <summary>
        /// Get a limited amount of Text Lines from the specific text file
        /// </summary>
        /// <param name="localTextFile"></param>
        /// <param name="startLine"></param>
        /// <param name="rowToGet"></param>
        /// <param name="sep"></param>
        /// <returns></returns>
        private string[] GetLimitedAmountOfFile(LocalTextFileInfo localTextFile, int startLine, int rowToGet, char sep)
        {
            // Stays null unless reading fails. A non-null value triggers the log message after the
            // reader has been disposed.
            string exMessage = null;
            var returnList = new List<string>();
            var maxRow = startLine + rowToGet;
            //если есть заголовки
            int toGet = (localTextFile.HeaderCount == 1) ? 1 : 0;
            try
            {
                using (var readerCsv = new StreamReader(localTextFile.FileInformation.FullName))
                {
                    // Every earlier line must be read to reach startLine, so later pages cost more
                    // reading.
                    for(var i = 0; i < maxRow; i++) {
                        // A short file ends the loop early, so the returned array can hold fewer
                        // than rowToGet entries.
                        if (readerCsv.EndOfStream)
                        {
                            break;
                        }
                        // The line break appended here stays part of the row text, and so ends up
                        // in the last cell after splitting.
                        var currLine = readerCsv.ReadLine() + Environment.NewLine;
                        if (i >= startLine)
                        {
                            returnList.Add(string.Format("{0}{1}{2}", i + toGet, sep, currLine));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A partial result is still returned. Lines read before the failure stay in
                // returnList.
                exMessage = e.Message ?? "";
            }
            if (exMessage != null)
            {
                // Logging only happens when a logging function was supplied.
                this.FunctionForLogging?.Invoke("Issue reading file: " + localTextFile.FileInformation.Name + Environment.NewLine + exMessage);
            }
            return returnList.ToArray();
        }

        /// <summary>
        /// Sets up a UI element with a grid with the given Data from the given localTextFile instance
        /// </summary>
        /// <param name="localTextFile"></param>
        /// <param name="startLine"></param>
        private async void SetUIofCsvGrid(LocalTextFileInfo localTextFile, int startLine)
        {
            // Files without a Header produce no grid at all.
            if (localTextFile != null && localTextFile.Header != null)
            {
                string[] data = null;
                // The file is read on the thread pool while the header row is built here. data is
                // only read after the await, when the task has set it.
                var task = Task.Run(() => {
                    // Read and process the list too many at once
                    data = this.GetLimitedAmountOfFile(localTextFile, startLine, RowsToShow, localTextFile.SepIs);
                });
                // A new file builds a fresh grid with one fixed 26-pixel header row.
                if (NewFile)
                {
                    // Header Row definiton 
                    this.grid = new Grid() { ShowGridLines = true };
                    // The grid gets one column per header plus a leading line-number column. For
                    // example, a header "a;b;c" with separator ';' gives 4 columns.
                    this.grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(26, GridUnitType.Pixel) });

                    //Set Headers
                    var headers = new List<string>(localTextFile.Header.Split(localTextFile.SepIs));
                    // The line-number column heading goes first, matching the number that
                    // GetLimitedAmountOfFile puts at the start of each row.
                    headers.Insert(0, Properties.Resources.SpreedSheetHeadersLineNumber);

                    for (var i = 0; i < headers.Count; i++)
                    {
                        this.grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                        var text = headers[i];
                        // Empty header names still get a column, but no label.
                        if (!string.IsNullOrEmpty(text))
                        {
                            var label = new Label { Content = text, FontWeight = FontWeights.Bold };
                            Grid.SetRow(label, this.grid.RowDefinitions.Count - 1);
                            Grid.SetColumn(label, i);
                            this.grid.Children.Add(label);
                        }
                    }
                }

                // Execution resumes on the UI thread after the await, so the grid can be changed
                // safely.
                await task;

                if (data != null)
                {
                    if (NewFile)
                    {
                        // Text Row definiton
                        for (var i = 0; i < RowsToShow; i++)
                        {
                            // Always creates RowsToShow rows, 23 of them. Rows beyond the end of
                            // data are filled with empty labels, so later pages have a label to
                            // write into.
                            this.grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(26, GridUnitType.Pixel) });
                            var cells = i < data.Length ? data[i].Split(localTextFile.SepIs) : new string[0];
                            // Each row gets at least as many labels as there are columns. Rows
                            // with more cells than headers get extra labels.
                            for (var j = 0; j < Math.Max(cells.Length, this.grid.ColumnDefinitions.Count); j++)
                            {
                                var text = j < cells.Length ? cells[j] : string.Empty;
                                if (text != null)
                                {
                                    // Each cell's name encodes its column and row, for example
                                    // "Ct2tRt5" for column 2, row 5. Later pages find each cell by
                                    // this name.
                                    var label = new Label
                                    {
                                        Content = text,
                                        Name = string.Format("Ct{0}tRt{1}", j, i)
                                    };
                                    Grid.SetRow(label, this.grid.RowDefinitions.Count - 1);
                                    Grid.SetColumn(label, j);
                                    this.grid.Children.Add(label);
                                }
                            }
                        }

                        var scrollGridView = new ScrollViewer
                        {
                            Margin = new Thickness(2),
                            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
                            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                            Content = this.grid
                        };
                        // The grid is added only on the first build. Later pages change labels
                        // that are already on screen.
                        this.PrieviewWindow.Children.Add(scrollGridView);
                    }
                    else
                    {
                        // Index 0 is skipped. Header labels have no Name, so the Contains check
                        // also leaves them out.
                        for (var i = 1; i < this.grid.Children.Count; i++)
                        {
                            var ctrl = this.grid.Children[i];
                            if ((ctrl is Label) && (ctrl as Label).Name.Contains("Ct"))
                            {
                                // Splitting "Ct2tRt5" on 't' gives "C", "2", "R" and "5", so index
                                // 1 is the column and index 3 is the row.
                                var names = (ctrl as Label).Name.Split('t');
                                var x = int.Parse(names[1]);
                                var y = int.Parse(names[3]);
                                var cellData = string.Empty;
                                // Cells with no matching data, such as rows past the end of the
                                // file, are blanked rather than left with the previous page's
                                // text.
                                if (data.Length > y)
                                {
                                    var cells = data[y].Split(localTextFile.SepIs);
                                    if (cells.Length > x)
                                    {
                                        cellData = cells[x];
                                    }
                                }
                                (ctrl as Label).Content = cellData;
                            }
                        }
                    }

                }
                // Set even when data is null, so the next call with this file goes to the rewrite
                // branch.
                NewFile = false;
            }
        }

        /// <summary>
        /// Tidy up things so no file access is left open and keept hold
        /// </summary>
        private void CleanUpResources()
        {
            //Remove PDF Viewer(s)
            this.PrieviewWindow.Children.Clear();
            // Runs after the viewers are removed from the preview, and releases the file handle
            // that a PDF preview holds.
            this.PdfFile?.Close();
        }

        /// <summary>
        /// Sets the source of the image.
        /// </summary>
        /// <param name="FullPath">The full name of the path.</param>
        private void SetSourceOfImage(string FullPath)
        {
            // Builds the bitmap with BeginInit and EndInit, so every option is in place before the
            // image loads.
            var bi = new BitmapImage();
            bi.BeginInit();
            bi.UriSource = new Uri(FullPath);
            // OnLoad reads the whole image at EndInit, so no file handle stays open after loading.
            bi.CacheOption = BitmapCacheOption.OnLoad;
            // Skips the image cache, so a file that was replaced at the same path is read again.
            bi.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
            bi.EndInit();

            var image = new Image { Source = bi, Margin = new Thickness(0) };

            this.PrieviewWindow.Children.Add(image);
        }

        /// <summary>
        /// Sets the source of the list.
        /// </summary>
        /// <param name="directoryInfo">The directory information.</param>
        private void SetSourceOfList(DirectoryInfo directoryInfo)
        {
            // Any copy notice still showing is closed. This is how a finished copy dismisses its
            // notice.
            this.displayMessageDlg?.Close();

            // The list is cleared first. It stays empty when the directory is null or missing.
            this.LocalListView.ItemsSource = null;
            if (directoryInfo != null && directoryInfo.Exists)
            {
                // The list view indexes directly into LocalFileList, so the list and ItemsSource
                // must stay the same object.
                this.LocalFileList = this.GetExternalStorageFiles(directoryInfo);
                this.LocalListView.ItemsSource = this.LocalFileList;
                // CurrentTab changes only when the directory exists, so a failed refresh keeps the
                // previous tab.
                this.CurrentTab = directoryInfo;
            }
        }

        /// <summary>
        /// Sets the source of the external list.
        /// </summary>
        /// <param name="directoryInfo">The directory information.</param>
        private void SetSourceOfExternalList(DirectoryInfo directoryInfo)
        {
            // Closes the copy notice, mirroring SetSourceOfList.
            this.displayMessageDlg?.Close();

            this.ExternalListView.ItemsSource = null;
            if (directoryInfo != null && directoryInfo.Exists)
            {
                //Get files
                this.ExternalFileList = this.GetExternalStorageFiles(directoryInfo);
                // ExternalListView_SelectionChanged indexes into ExternalFileList, so both must
                // refer to the same list.
                this.ExternalListView.ItemsSource = this.ExternalFileList;
            }
        }

        /// <summary>
        /// Get the files from the specific directory.
        /// </summary>
        /// <param name="directoryInfo">The directory information.</param>
        /// <returns></returns>
        private List<FileInfo> GetExternalStorageFiles(DirectoryInfo directoryInfo)
        {
            // Returns an empty list when the directory is null or missing.
            var tempList = new List<FileInfo>();
            if (directoryInfo != null && directoryInfo.Exists)
            {
                // Lists only the files directly in the directory, without subfolders.
                var files = Directory.GetFiles(directoryInfo.FullName);
                foreach (var file in files)
                {
                    tempList.Add(new FileInfo(file));
                }
            }
            return tempList;
        }

        /// <summary>
        /// Sets the state of the preview.
        /// </summary>
        /// <param name="previewState">State of the preview.</param>
        private void SetPreviewState(PreviewState previewState)
        {
            switch (previewState)
            {
                case PreviewState.Hidden: // Show only List
                    this.RightGrid.Width = new GridLength(0.6, GridUnitType.Star);
                    this.PreviewRow.Height = new GridLength(0);
                    this.ListVewGrid.Height = new GridLength(1, GridUnitType.Star);
                    this.LocalListView.Visibility = Visibility.Visible;
                    this.TabsButtonsPanel.Visibility = Visibility.Visible;
                    this.ReduceButton.Visibility = Visibility.Collapsed;
                    // The expand and rename buttons appear only while the selected device file
                    // still exists.
                    this.ExpandButton.Visibility = File.Exists(DeviceSelectedFileFullPath) ? Visibility.Visible : Visibility.Collapsed;
                    this.RenameButton.Visibility = File.Exists(DeviceSelectedFileFullPath) ? Visibility.Visible : Visibility.Collapsed;
                    this.PreviousRowsButton.Visibility = Visibility.Collapsed;
                    this.NextRowsButton.Visibility = Visibility.Collapsed;
                    this.HomeRowsButton.Visibility = Visibility.Collapsed;
                    this.EndRowsButton.Visibility = Visibility.Collapsed;
                    // Collapses all four paging buttons, because the state is not FullScreen.
                    this.ShowRowChangingButtons(false, false);
                    break;

                case PreviewState.Medium: // Show Both
                    this.RightGrid.Width = new GridLength(1, GridUnitType.Star);
                    // The preview gets a fixed 360-pixel row, and the list keeps the rest at 0.6
                    // star.
                    this.PreviewRow.Height = new GridLength(360);
                    this.ListVewGrid.Height = new GridLength(.6, GridUnitType.Star);
                    this.LocalListView.Visibility = Visibility.Visible;
                    this.TabsButtonsPanel.Visibility = Visibility.Visible;
                    this.ReduceButton.Visibility = Visibility.Visible;
                    this.ExpandButton.Visibility = File.Exists(DeviceSelectedFileFullPath) ? Visibility.Visible : Visibility.Collapsed;
                    this.RenameButton.Visibility = File.Exists(DeviceSelectedFileFullPath) ? Visibility.Visible : Visibility.Collapsed;
                    this.PreviousRowsButton.Visibility = Visibility.Collapsed;
                    this.NextRowsButton.Visibility = Visibility.Collapsed;
                    this.HomeRowsButton.Visibility = Visibility.Collapsed;
                    this.EndRowsButton.Visibility = Visibility.Collapsed;
                    break;

                case PreviewState.FullScreen: // Show only Preview
                    this.RightGrid.Width = new GridLength(0);
                    this.PreviewRow.Height = new GridLength(1, GridUnitType.Star);
                    this.ListVewGrid.Height = new GridLength(0);
                    this.LocalListView.Visibility = Visibility.Collapsed;
                    this.TabsButtonsPanel.Visibility = Visibility.Collapsed;
                    // Hidden rather than Collapsed, so the expand button keeps its layout space.
                    this.ExpandButton.Visibility = Visibility.Hidden;
                    this.RenameButton.Visibility = Visibility.Collapsed;
                    this.ReduceButton.Visibility = Visibility.Visible;
                    this.PreviousRowsButton.Visibility = Visibility.Collapsed;
                    this.NextRowsButton.Visibility = Visibility.Collapsed;
                    this.HomeRowsButton.Visibility = Visibility.Collapsed;
                    this.EndRowsButton.Visibility = Visibility.Collapsed;
                    // Collapses all paging buttons on entering full screen. ExpandButton_Click
                    // then shows the needed ones for a CSV.
                    this.ShowRowChangingButtons(false, false);
                    break;
            }
        }

        /// <summary>
        /// Show the buttons for changing data to display if needed
        /// </summary>
        /// <param name="showPrevious"></param>
        /// <param name="showNext"></param>
        private void ShowRowChangingButtons(bool showPrevious, bool showNext)
        {
            // Paging buttons only appear in full screen. In every other state all four are
            // collapsed, whatever the arguments.
            if (this.CurrentState == PreviewState.FullScreen)
            {
                // The Next and End buttons share one flag, and so do Previous and Home.
                if (showNext)
                {
                    this.NextRowsButton.Visibility = Visibility.Visible;
                    this.EndRowsButton.Visibility = Visibility.Visible;
                }
                else
                {
                    this.NextRowsButton.Visibility = Visibility.Collapsed;
                    this.EndRowsButton.Visibility = Visibility.Collapsed;
                }
                if (showPrevious)
                {
                    this.PreviousRowsButton.Visibility = Visibility.Visible;
                    this.HomeRowsButton.Visibility = Visibility.Visible;
                }
                else
                {
                    this.PreviousRowsButton.Visibility = Visibility.Collapsed;
                    this.HomeRowsButton.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                this.PreviousRowsButton.Visibility = Visibility.Collapsed;
                this.HomeRowsButton.Visibility = Visibility.Collapsed;

                this.NextRowsButton.Visibility = Visibility.Collapsed;
                this.EndRowsButton.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Update the Drive from the worker thread.
        /// </summary>
        /// <param name="path">The path.</param>
        private void UpdateExDriveFromWorkerThread(string path)
        {
            // DeviceChanged can fire on a worker thread, so the update is queued on the UI thread.
            // A null path means the drive is gone.
            this.Dispatcher.BeginInvoke(new Action(() => {
                var dir = path == null ? null : new DirectoryInfo(path);
                this.UpdateExternalDrive(dir);
            }));

        }

        /// <summary>
        /// Update the External Drive
        /// </summary>
        /// <param name="directoryInfo">The directory information.</param>
        private void UpdateExternalDrive(DirectoryInfo directoryInfo)
        {
            if (directoryInfo != null && directoryInfo.Exists)
            {
                // Only a present drive replaces ExternalSelectedFolderPath. When no drive is found
                // the old value stays, and the copy handler checks Exists before using it.
                this.ExternalSelectedFolderPath = directoryInfo;
                var driveInfo = new DriveInfo(directoryInfo.Root.FullName);
                // Whole megabytes by integer division, as for the device drive in the constructor.
                var freeMb = driveInfo.AvailableFreeSpace / 1000000;
                this.ExternalLable.Text = string.Format("{0} ({1:N1}MB available)", directoryInfo.FullName, freeMb);
                this.SetSourceOfExternalList(directoryInfo);
            }
            else
            {
                // Clears the external list when no drive is present.
                this.ExternalLable.Text = Properties.Resources.CustomFileExplorer_PleaseInsert;
                this.ExternalListView.ItemsSource = null;
            }
        }

        #region UserInteraction

        /// <summary>
        /// Resets the tabs.
        /// </summary>
        private void ResetTabs()
        {
            // Guards against the panel being null, in which case nothing is reset.
            if (this.TabsButtonsPanel != null)
            {
                foreach (var ctrl in this.TabsButtonsPanel.Children)
                {
                    var button = ctrl as Button;
                    if (button != null)
                    {
                        // Gray marks an inactive tab, and the click handler then paints the
                        // selected tab white.
                        button.Background = Brushes.Gray;
                    }
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the Button control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void FolderTabButton_Click(object sender, RoutedEventArgs e)
        {
            // Ignores a null sender, which happens when SetUpTabs is given an empty list and has
            // no first button.
            if (sender != null)
            {
                var button = sender as Button;
                if (button != null)
                {
                    this.ResetTabs();
                    // A button whose DataContext is not a DirectoryInfo gives null, which leaves
                    // the device list empty.
                    var directoryInfo = button.DataContext as DirectoryInfo;
                    this.SetSourceOfList(directoryInfo);
                    button.Background = Brushes.White;
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the ExpandButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ExpandButton_Click(object sender, RoutedEventArgs e)
        {
            // Switches to full screen before filling the preview, so ShowRowChangingButtons can
            // show the CSV paging buttons.
            this.CurrentState = PreviewState.FullScreen;
            this.SetPreviewState(this.CurrentState);
            // Clears earlier previews. Only SetPdfViewer closes the stream of an earlier PDF.
            this.PrieviewWindow.Children.Clear();
            // ToLower makes the extension check case-insensitive, so ".PNG" is also shown as an
            // image.
            if (this.LocalFile != null && this.LocalFile.Exists)
            {
                //Image
                if (this.LocalFile.Extension.ToLower().Equals(".png"))
                {
                    this.SetSourceOfImage(this.LocalFile.FullName);
                }
                //CSV
                else if (this.LocalFile.Extension.ToLower().Equals(".csv"))
                {
                    // Forces a new grid for this file instead of reusing the previous CSV's
                    // labels.
                    this.NewFile = true;
                    this.LocalTextFileInfo = new LocalTextFileInfo(this.LocalFile);
                    this.RowToStartWith = this.LocalTextFileInfo.HeaderCount;
                    // SetUIofCsvGrid is async void, so it returns before the grid is filled, and
                    // the buttons are set up right away.
                    this.SetUIofCsvGrid(this.LocalTextFileInfo, this.RowToStartWith);
                    // Next and End appear only when the file has more than 23 lines, one page's
                    // worth.
                    this.ShowRowChangingButtons(false, (this.LocalTextFileInfo.NumberOfLines > RowsToShow));
                }
                //Pdf
                else if (LocalFile.Extension.ToLower().Equals(".pdf"))
                {
                    this.SetPdfViewer(this.LocalFile.FullName);
                }
                else
                {
                    // Any other extension is shown as plain text.
                    this.SetTextViewer(this.LocalFile);
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the ReduceButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ReduceButton_Click(object sender, RoutedEventArgs e)
        {
            // Returns to the list-only layout. The preview's contents stay in place, only hidden.
            this.CurrentState = PreviewState.Hidden;
            this.SetPreviewState(this.CurrentState);
        }

        /// <summary>
        /// Deletes the file button_ click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void DeleteFileButton_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing when no device file is selected or the file no longer exists.
            if (File.Exists(this.DeviceSelectedFileFullPath))
            {
                var fi = new FileInfo(this.DeviceSelectedFileFullPath);
                var deleteMessage = new YesAnNoDialogue(this.ParentWindow, Properties.Resources.CustomFileExplorer_ThisWillDelete + " " + fi.Name, Properties.Resources.CustomFileExplorer_Delete, Properties.Resources.CustomFileExplorer_Cancel, false, false);
                // The modal dialog blocks until the user answers. IsYes is then read from it.
                deleteMessage.ShowDialog();
                if (deleteMessage.IsYes)
                {
                    try
                    {
                        // Closes the preview's PDF stream first, because it may hold the very file
                        // being deleted.
                        this.CleanUpResources();
                        File.Delete(this.DeviceSelectedFileFullPath);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(string.Format(" Issue deleting File{0}{1}", Environment.NewLine, ex));
                    }
                    // Refreshes the list even when the delete failed, so it matches the disk.
                    this.SetSourceOfList(this.CurrentTab);
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the ExStorageButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ExStorageButton_Click(object sender, RoutedEventArgs e)
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                // On cancel the external folder is cleared and the external list empties. The
                // label keeps its previous text.
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    this.ExternalSelectedFolderPath = new DirectoryInfo(dialog.SelectedPath);
                    this.ExternalLable.Text = this.ExternalSelectedFolderPath.FullName;
                }
                else
                {
                    this.ExternalSelectedFolderPath = null;
                }
                this.SetSourceOfExternalList(this.ExternalSelectedFolderPath);
            }
        }
        /// <summary>
        /// Handles the Click event of the LocMoveButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void MoveDeviceTabButton_Click(object sender, RoutedEventArgs e)
        {
            // Copies, rather than moves, the selected device file into the external folder. Both
            // the file and the folder must exist.
            if (File.Exists(this.DeviceSelectedFileFullPath) && this.ExternalSelectedFolderPath != null && this.ExternalSelectedFolderPath.Exists)
            {
                //Ask for overwrite
                try
                {
                    // Starts true, so the copy goes ahead without asking when the destination does
                    // not exist yet.
                    var goForIt = true;
                    var fileName = new FileInfo(this.DeviceSelectedFileFullPath);
                    var destination = Path.Combine(this.ExternalSelectedFolderPath.FullName, fileName.Name);
                    // Existing files at the destination are replaced only after the user confirms.
                    if (File.Exists(destination))
                    {
                        var overWrite = new YesAnNoDialogue(this.ParentWindow, Properties.Resources.CustomFileExplorer_ThereIsAlready, Properties.Resources.CustomFileExplorer_Replace, Properties.Resources.CustomFileExplorer_Cancel, false, false);
                        overWrite.ShowDialog();
                        goForIt = overWrite.IsYes;
                    }
                    if (goForIt)
                    {
                        // Show, not ShowDialog, so the UI keeps running while the copy proceeds.
                        // The list refresh or the error path closes this dialog.
                        this.displayMessageDlg = new YesAnNoDialogue(this.ParentWindow, Properties.Resources.CustomFileExplorer_PleaseNoRemove, "Ok", "", true, false);

                        this.displayMessageDlg.Show();
                        // Runs the copy off the UI thread. The lambda reads
                        // DeviceSelectedFileFullPath when the task runs, while the destination was
                        // fixed at click time.
                        Task.Run(() =>
                        {
                            try
                            {
                                // The overwrite flag is true because the replace was already
                                // confirmed above.
                                File.Copy(this.DeviceSelectedFileFullPath, destination, true);
                                Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    // Refreshes the external list on the UI thread, and the
                                    // refresh closes the notice.
                                    this.SetSourceOfExternalList(this.ExternalSelectedFolderPath);
                                }), System.Windows.Threading.DispatcherPriority.Normal);
                            }
                            catch (Exception copyEx)
                            {
                                // Copy errors happen on the thread pool, so both the dialog close
                                // and the message box are queued to the UI thread.
                                Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    this.displayMessageDlg?.Close();
                                    MessageBox.Show(string.Format("Issue copying File{0}{1}", Environment.NewLine, copyEx));
                                }), System.Windows.Threading.DispatcherPriority.Normal);
                            }
                        });
                    }
                }
                catch (Exception ex)
                {
                    // Only catches errors raised before the task starts, for example building the
                    // paths or showing the dialogs.
                    MessageBox.Show(string.Format("Issue copying File{0}{1}", Environment.NewLine, ex));
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the ExFileMoveButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ExFileMoveButton_Click(object sender, RoutedEventArgs e)
        {
            // Mirror of MoveDeviceTabButton_Click: copies the selected external file into the
            // current tab's folder.
            if (File.Exists(this.ExternalSelectedFilePath) && this.CurrentTab != null && this.CurrentTab.Exists)
            {
                //Ask for overwrite
                try
                {
                    // As for the device copy, the user is asked only when a file with that name
                    // already exists in the tab folder.
                    var goForIt = true;
                    var fileName = new FileInfo(this.ExternalSelectedFilePath);
                    var destination = Path.Combine(this.CurrentTab.FullName, fileName.Name);
                    if (File.Exists(destination))
                    {
                        var overWrite = new YesAnNoDialogue(this.ParentWindow, Properties.Resources.CustomFileExplorer_ThereIsAlready, Properties.Resources.CustomFileExplorer_Replace, Properties.Resources.CustomFileExplorer_Cancel, false, false);
                        overWrite.ShowDialog();
                        goForIt = overWrite.IsYes;
                    }
                    if (goForIt)
                    {
                        this.displayMessageDlg = new YesAnNoDialogue(this.ParentWindow, Properties.Resources.CustomFileExplorer_PleaseNoRemove, "Ok", "", true, false);
                        this.displayMessageDlg.Show();

                        // The lambda reads ExternalSelectedFilePath and CurrentTab when the task
                        // runs.
                        Task.Run(() =>
                        {
                            try
                            {
                                File.Copy(this.ExternalSelectedFilePath, destination, true);
                                Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    // Reloads the tab on the UI thread, which also closes the copy
                                    // notice.
                                    this.SetSourceOfList(this.CurrentTab);
                                }), System.Windows.Threading.DispatcherPriority.Normal);
                            }
                            catch (Exception copyEx)
                            {
                                Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    this.displayMessageDlg?.Close();
                                    MessageBox.Show(string.Format("Issue copying File{0}{1}", Environment.NewLine, copyEx));
                                }), System.Windows.Threading.DispatcherPriority.Normal);
                            }
                        });
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(string.Format("Issue copying File{0}{1}", Environment.NewLine, ex));
                }
            }
        }

        /// <summary>
        /// Handles the SelectionChanged event of the LocalListView control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void LocalListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var index = this.LocalListView.SelectedIndex;
            // The selected index maps directly into LocalFileList because that list is the
            // ItemsSource. Clearing ItemsSource during a refresh gives -1 and takes the else
            // branch.
            if (index >= 0 && index < this.LocalFileList.Count)
            {
                this.LocalFile = this.LocalFileList[index];
                this.DeviceSelectedFileFullPath = this.LocalFileList[index].FullName;
                this.DeleteButton.Visibility = Visibility.Visible;
                this.LocMoveButton.Visibility = Visibility.Visible;
                this.ExpandButton.Visibility = System.Windows.Visibility.Visible;
                this.RenameButton.Visibility = System.Windows.Visibility.Visible;
                //remove PDF Viewer(s)
                this.CleanUpResources();
            }
            else
            {
                // LocalFile is not cleared here, only the path that the delete and copy handlers
                // check.
                this.DeviceSelectedFileFullPath = "";
                this.DeleteButton.Visibility = Visibility.Hidden;
                this.LocMoveButton.Visibility = Visibility.Hidden;
                this.ExpandButton.Visibility = Visibility.Hidden;
                this.RenameButton.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Handles the SelectionChanged event of the ExternalListView control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void ExternalListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var index = this.ExternalListView.SelectedIndex;
            // Index -1 from a refresh or a deselection hides the external action buttons.
            if (index >= 0 && index < this.ExternalFileList.Count)
            {
                this.ExternalSelectedFilePath = this.ExternalFileList[index].FullName;
                this.ExMoveButton.Visibility = Visibility.Visible;
                this.ExDeleteButton.Visibility = Visibility.Visible;
            }
            else
            {
                this.ExternalSelectedFilePath = "";
                this.ExMoveButton.Visibility = Visibility.Hidden;
                this.ExDeleteButton.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Delete Ex Button and File
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void DeleteButtonEx_Click(object sender, RoutedEventArgs e)
        {
            // Deletes the selected external file after a modal confirmation.
            if (File.Exists(this.ExternalSelectedFilePath))
            {
                var fi = new FileInfo(this.ExternalSelectedFilePath);
                var deleteMessage = new YesAnNoDialogue(this.ParentWindow, Properties.Resources.CustomFileExplorer_ThisWillDelete + " " + fi.Name, Properties.Resources.CustomFileExplorer_Delete, Properties.Resources.CustomFileExplorer_Cancel, false, false);
                deleteMessage.ShowDialog();
                if (deleteMessage.IsYes)
                {
                    try
                    {
                        File.Delete(this.ExternalSelectedFilePath);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(string.Format(" Issue deleting File{0}{1}", Environment.NewLine, ex));
                    }
                    // Reloads the external folder even when the delete failed, which also clears
                    // the selection.
                    this.SetSourceOfExternalList(this.ExternalSelectedFolderPath);
                }
            }
        }

        /// <summary>
        /// CSVGrid Changing Row Viewer
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void NextRows_Click(object sender, RoutedEventArgs e)
        {
            if (this.LocalTextFileInfo != null)
            {
                // Moves forward one page. For example, from row 1 to row 24.
                this.RowToStartWith += RowsToShow;
                this.SetUIofCsvGrid(this.LocalTextFileInfo, this.RowToStartWith);
                // Next stays only while a further page remains. With 60 lines, start 24 gives 47,
                // which is less than 60, so Next shows; start 47 gives 70, so Next hides.
                this.ShowRowChangingButtons(true, (this.RowToStartWith + RowsToShow < this.LocalTextFileInfo.NumberOfLines));
            }
        }

        private void PreviousRows_Click(object sender, RoutedEventArgs e)
        {
            if (this.LocalTextFileInfo != null)
            {
                // Moves back one page and clamps at the first data row. For example, from 24 down
                // to 1 with one header line.
                this.RowToStartWith -= RowsToShow;
                if (this.RowToStartWith <= this.LocalTextFileInfo.HeaderCount)
                {
                    this.RowToStartWith = this.LocalTextFileInfo.HeaderCount;
                }
                this.SetUIofCsvGrid(this.LocalTextFileInfo, this.RowToStartWith);
                // Previous stays visible only when rows before the start can still be shown. Next
                // is always offered after moving back.
                this.ShowRowChangingButtons(this.RowToStartWith > this.LocalTextFileInfo.HeaderCount, true);
            }
        }

        private void HomeRows_Click(object sender, RoutedEventArgs e)
        {
            if (this.LocalTextFileInfo != null)
            {
                // Jumps to the first data row, just past the header lines.
                this.RowToStartWith = this.LocalTextFileInfo.HeaderCount;
                this.SetUIofCsvGrid(this.LocalTextFileInfo, this.RowToStartWith);
                // Next shows only when the file is longer than one page.
                this.ShowRowChangingButtons(false, this.LocalTextFileInfo.NumberOfLines > RowsToShow);
            }
        }

        private void EndRows_Click(object sender, RoutedEventArgs e)
        {
            if (this.LocalTextFileInfo != null)
            {
                // Aims the last page at the file's end. With 60 lines the start is 60 + 5 - 23 =
                // 42, and reading stops at the end of the stream.
                this.RowToStartWith = this.LocalTextFileInfo.NumberOfLines + 5 - RowsToShow;
                // For files too short for the result to be positive, such as 10 lines giving -8,
                // the grid stays unchanged. RowToStartWith still keeps the computed value.
                if (this.RowToStartWith > 0)
                {
                    this.SetUIofCsvGrid(this.LocalTextFileInfo, this.RowToStartWith);
                    this.ShowRowChangingButtons(true, false);
                }
            }
        }

        private void WebTransferInfoButton_Click(object sender, RoutedEventArgs e)
        {
            // Shows the text telling the user to enter the web server's IP address, followed by
            // the address itself.
            var info = new YesAnNoDialogue(this.ParentWindow,
                                           PelneRix.Properties.Resources.WebTransferInfo_typeThisInfo + Environment.NewLine + CustomHttpListener.IpAddress,
                                           "Ok", "", true, false);
            info.ShowDialog();
        }

        private void RenameButton_Click(object sender, RoutedEventArgs e)
        {
            // Strips the extension, so "report.csv" is offered as "report". The extension is added
            // back when saving.
            string name = Path.ChangeExtension(LocalFile.Name, null);
            var rn = new EntryBoxAndListOptions(true, $"{name} {Properties.Resources.CustomFileExplorer_RenamingMessage}", name, false, null, null);
            rn.ShowDialog();
            if (rn.OkClicked)
            {
                // Rejects an empty name or one with characters that are invalid in file names, and
                // shows a message instead.
                if (!string.IsNullOrEmpty(rn.TheTextBoxResult) && rn.TheTextBoxResult.IndexOfAny(Path.GetInvalidFileNameChars()) == -1)
                {
                    try
                    {
                        // Keeps the original extension and folder. For example, entering "data"
                        // for "report.csv" gives "data.csv" in the same directory.
                        string newFileName = rn.TheTextBoxResult + LocalFile.Extension;
                        string newPath = Path.Combine(LocalFile.DirectoryName, newFileName);
                        // MoveTo renames the file and also repoints LocalFile at the new path.
                        LocalFile.MoveTo(newPath);
                        this.SetSourceOfList(this.CurrentTab);
                    }
                    catch (Exception excep)
                    {
                        // Only the exception message is shown, for example when a file with the
                        // new name already exists.
                        MessageBox.Show(excep.Message);
                    }
                }
                else
                {
                    var info = new YesAnNoDialogue(this.ParentWindow, Properties.Resources.SaveFileNameMessage, "Ok",  "", true, false);
                    info.ShowDialog();
               }
            }
        }

        private void CloseOrHomeButton_Click(object sender, RoutedEventArgs e)
        {
            // Releases the preview and PDF stream before handing control back.
            // ClosingButtonClicked must not be null, because it is invoked without a null check.
            this.CleanUpResources();
            this.ClosingButtonClicked.Invoke();
        }
        #endregion
    }
}
