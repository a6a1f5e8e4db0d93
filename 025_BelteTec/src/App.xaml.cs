/*
 * Sets the WPF app's startup window by assigning StartupUri during startup.
 */
using System.Windows;

namespace BelteTec
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // WPF opens the referenced window after OnStartup returns.
            StartupUri = new System.Uri("ANSIPrimaryDiagram.xaml", System.UriKind.RelativeOrAbsolute);
        }
    }
}
