/*
 * Fills a fixed-size About dialog once, from AssemblyInfo. The OK button is both default and
 * cancel and runs the Close command, whose binding calls CloseCommandHandler.
 */
using System.Windows;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Input;

namespace MCE.Views 
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            // Must run first so that the named AccessText fields exist before their Text is set.
            InitializeComponent();

            AssemblyInfo aInfo = new AssemblyInfo();
            this.AssemblyTitle.Text = aInfo.Title;
            this.AssemblyCompany.Text = aInfo.Company;
            this.AssemblyCopyright.Text = aInfo.Copyright;
            this.AssemblyVersion.Text = aInfo.AssemblyVersion;
    }

    private void CloseCommandHandler(object sender, ExecutedRoutedEventArgs e)
    {
            Close();

    }
}
} 
