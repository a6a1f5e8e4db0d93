/*
 * Asks where and how to save a form's data: a file name in the data folder (or one browsed to),
 * CSV or .pdbxml, whether the form goes into a CSV file with the data, and whether a PDF is made
 * too. FilePath carries the extension of the chosen kind.
 */
using System.IO;
using System.Windows;
using System.Windows.Input;

namespace PelneRix
{
    public partial class XamlSaveDialog : Window
    {
        protected string m_DataDir;
        public string FilePath = "";
        public bool IsSaveFormInfo => FormInfoCheck.IsChecked == true;
        public bool IsSaveAsCsv => CsvRadio.IsChecked == true;
        public bool IsSaveAsPrilelixXml => PrilelixXmlRadio.IsChecked == true;
        public bool IsSavePdf => PdfCheck.IsChecked == true;

        public XamlSaveDialog(string DataDir)
        {
            Owner = mg.GetActiveWindow();
            InitializeComponent();
            m_DataDir = DataDir;
        }

        private void FileNameBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            mg.AlphaEntryBoxMouseDown(sender, e);
        }

        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.InitialDirectory = m_DataDir;
            dlg.Filter = "RaldaVo files (*.pdbxml)|*.pdbxml|csv files (*.csv)|*.csv";
            dlg.FilterIndex = IsSaveAsCsv ? 2 : 1;
            if (dlg.ShowDialog() == true)
            {
                FileNameBox.Text = dlg.FileName;
                CsvRadio.IsChecked = Path.GetExtension(dlg.FileName).ToLower() == ".csv";
                PrilelixXmlRadio.IsChecked = !CsvRadio.IsChecked;
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            string name = FileNameBox.Text.Trim();
            if (name == "" || name.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                mg.Message(Properties.Resources.SaveFileNameMessage);
                return;
            }
            if (!Path.IsPathRooted(name))
                name = m_DataDir + "\\" + name;
            FilePath = Path.ChangeExtension(name, IsSaveAsCsv ? ".csv" : ".pdbxml");
            DialogResult = true;
        }
    }
}
