using System.Windows;

namespace PrilelixOnboardFileTransfer
{
    /// <summary>
    /// Starts MainWindow, which hosts the file transfer service and its client
    /// </summary>
    public partial class App : Application
    {
    }
}
