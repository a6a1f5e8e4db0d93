/*
 * Dialog that produces a SyncConnectionSpec for the remote master, chosen by typing, by picking
 * from recent remote connections, or by reading it from a local database chosen in a Windows Forms
 * dialog. Window_Loaded fills the combo box, Browse_Button_Click may overwrite its text, and
 * OK_Button_Click parses that text and closes the window only when parsing succeeds.
 */
using CmnDatabaseExt;
using CmnGeneral;
using log4net;
using PrilelixSyncClientLib;
using System;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace PrilelixEnhSyncLoader
{
	/// <summary>
	/// Interaction logic for SelectMasterWPF.xaml
	/// </summary>
	internal partial class SelectMasterWPF : Window
	{
		private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public SyncConnectionSpec MasterConnection { get; set; }

		public SelectMasterWPF()
		{
			InitializeComponent();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// Pins the height to the laid-out size from SizeToContent, so only the width can be
			// resized.
			MinHeight = ActualHeight;
			MaxHeight = MinHeight;

			// A preset MasterConnection goes to the recent list before it is read, so it can
			// appear in the combo box.
			if (MasterConnection != null)
				PrilelixSyncRegistry.UpdateRecentMasterConnections(App.ApplicationName, MasterConnection);

			var cs = PrilelixSyncRegistry.GetRecentMasterConnections(App.ApplicationName);
			if (cs != null)
			{
				// Only remote entries are offered, and the first becomes the initial text; with
				// none the box stays empty.
				cs = cs.Where(c => c.IsRemote).ToArray();
				if (cs.Length > 0)
				{
					MasterConnection_ComboBox.ItemsSource = cs.Select(c => c.ToString()).ToArray();
					MasterConnection_ComboBox.Text = cs[0].ToString();
				}
			}
		}

		private async void Browse_Button_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				using (var dlg = new CmnDatabaseExt.SelectDatabaseForm())
				{
					dlg.RecentConnections = PrilelixSyncRegistry.GetRecentLocalConnections(App.ApplicationName);
					dlg.ConnectionString = dlg.RecentConnections?.FirstOrDefault() ?? "";
					dlg.AvailableServers = new[] { SqlConnectionString.DefaultLocalDbServer };
					dlg.AllowCreate = false;
					// Wpf32Window lets the Windows Forms dialog take this WPF window as owner.
					if (dlg.ShowDialog(new Wpf32Window(this)) == System.Windows.Forms.DialogResult.OK)
					{
						// The await resumes on the UI thread, so the combo box can be updated
						// directly.
						var conn = await ClientLoader.ReadMasterConnectionAsync(dlg.ConnectionString);
						if (conn == null)
						{
							MessageBox.Show(this, "The selected database does not contain a master connection.", Title);
							return;
						}

						MasterConnection_ComboBox.Text = conn.ToString();
					}
				}
			}
			catch (OperationCanceledException)
			{
				// Cancellation is only logged, and no message is shown.
				log.Info("Operation canceled");
			}
			catch (Exception ex)
			{
				DebugHelp.StdException(log, ex);
				MessageBox.Show(this, ex.Message);
			}
		}

		private void OK_Button_Click(object sender, RoutedEventArgs e)
		{
			// The text may be typed by hand; on a parse failure the dialog stays open.
			if (SyncConnectionSpec.TryParse(MasterConnection_ComboBox.Text, out SyncConnectionSpec conn))
			{
				MasterConnection = conn;
				PrilelixSyncRegistry.UpdateRecentMasterConnections(App.ApplicationName, MasterConnection);
				DialogResult = true;
			}
			else
			{
				MessageBox.Show(this, "Please specify a valid URL.", Title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
			}
		}
	}
}
