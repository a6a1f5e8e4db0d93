/*
 * Popup file menu that records which command was chosen and then closes. It is placed at offsets
 * from its owner's top-left corner. Each menu handler sets DialogResult to true and RetVal to one
 * FM_OPTIONS value, while clicking the image cancels with DialogResult set to false.
 * SaveLogVisible shows or hides the save-log entry according to the flag passed in.
 */
using System.Windows;

namespace PelneRix
{
    /// <summary>
    /// Interaction logic for FileMenu.xaml
    /// </summary>
    public partial class FileMenu : Window
    {
        public enum FM_OPTIONS { OPEN, SAVE, SAVE_AS, SAVE_AS_PDF, NEW, SAVE_LOG, ExploreFiles, Print };
        /// <summary>
        /// Defaults to OPEN, the first enum member, so callers must check DialogResult first,
        /// because after a cancel RetVal still reads OPEN.
        /// </summary>
        public FM_OPTIONS RetVal;
        bool ShowSaveLog = false;                                  // true if we show save log option

        public FileMenu(Window OwnerIn = null,double topOfOwnerOffset = 0,double leftInOwnerOffSet = 0,bool showSaveLog =false)
        {
            // Falls back to the main window. Top and Left then add the offsets to the owner's
            // position, so an owner at Top 100 with an offset of 40 puts the menu at 140.
            if (OwnerIn == null) OwnerIn = Application.Current.MainWindow;
            Owner = OwnerIn;
            Top = Owner.Top + topOfOwnerOffset;
            Left = Owner.Left + leftInOwnerOffSet;
            // Set before InitializeComponent, so the value is already in place while the XAML
            // loads.
            ShowSaveLog = showSaveLog;                         // to enabled save log options
            InitializeComponent();
        }

        private void Image_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // WPF allows DialogResult to be set only when the window was opened with ShowDialog
            // and throws InvalidOperationException otherwise, so this menu must be shown modally.
            DialogResult = false;
            Close();
        }

        private void OnSaveFile(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            RetVal = FM_OPTIONS.SAVE;
            Close();
        }

        private void OnFileOpen(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            RetVal = FM_OPTIONS.OPEN;
            Close();
        }
        private void OnFileExplore(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            RetVal = FM_OPTIONS.ExploreFiles;
            Close();
        }
        private void OnPrint(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            RetVal = FM_OPTIONS.Print;
            Close();
        }

        private void OnFileSaveAs(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            RetVal = FM_OPTIONS.SAVE_AS;
            Close();
        }
        private void OnFileSaveAsPdf(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            RetVal = FM_OPTIONS.SAVE_AS_PDF;
            Close();
        }

        private void OnFileNew(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            RetVal = FM_OPTIONS.NEW;
            Close();
        }
        /// <summary>
        /// check if we should show save log option
        /// </summary>
        public Visibility SaveLogVisible
        {
            get
            {
                // Hidden, unlike Collapsed, keeps the entry's layout space when the option is off.
                if (ShowSaveLog)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Hidden;
                }
            }
        }
        /// <summary>
        /// perform save log action
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSaveLog(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            RetVal = FM_OPTIONS.SAVE_LOG;
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void PlaceWindow()
        {

        }
        
    }
}
