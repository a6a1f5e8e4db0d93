using System;
using System.Linq;
using System.Windows;

namespace PrilelixFormViewerTest
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application
	{
		public string ParentProcessId { get; set; }
		H.NotifyIcon.TaskbarIcon notifyIcon;

		protected override void OnStartup(StartupEventArgs e)
		{
			base.OnStartup(e);
			Syncfusion.Licensing.SyncfusionLicenseProvider.RegisterLicense("YOUR-SYNCFUSION-LICENSE-KEY");
			notifyIcon = (H.NotifyIcon.TaskbarIcon)FindResource("NotifyIcon");
			if (e.Args.Count() > 0)
			{
				ParentProcessId = e.Args[0];
			}
		}

		protected override void OnExit(ExitEventArgs e)
		{
			notifyIcon.Dispose(); // the icon would clean up automatically, but this is cleaner
			base.OnExit(e);
		}
	}
}
