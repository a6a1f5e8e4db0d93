/*
 * Edits a form's .xaml file as text. Save writes the file back; WasChanged tells the form to
 * reload it.
 */
using System.IO;
using System.Windows;

namespace PelneRix
{
    public partial class XamlEditor : Window
    {
        protected string m_FileName;
        /// <summary>
        /// Set to true only after a successful write. Closing the window without saving leaves it
        /// false, so WasChanged tells the caller whether the file on disk was rewritten.
        /// </summary>
        protected bool m_bChanged = false;

        public XamlEditor(string FileName)
        {
            Owner = mg.GetActiveWindow();
            InitializeComponent();
            m_FileName = FileName;
            Title = FileName;
            // A missing file opens as empty text, and Save then creates it.
            XamlText.Text = File.Exists(FileName) ? File.ReadAllText(FileName) : "";
        }

        public bool WasChanged()
        {
            return m_bChanged;
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The write comes before the flag and Close: if it throws, the catch shows a
                // message, the flag stays false and the editor stays open.
                File.WriteAllText(m_FileName, XamlText.Text);
                m_bChanged = true;
                Close();
            }
            catch
            {
                mg.Message(Properties.Resources.FileWriteFailed);
            }
        }
    }
}
