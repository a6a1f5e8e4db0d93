/*
 * Tracks one writable removable drive and raises DeviceChanged with its root path, or with null
 * when no such drive remains. A background task runs a first scan and then starts two WMI watchers
 * that poll every 2 seconds for USB hub creation and deletion. An insertion rescans with up to 14
 * attempts, while a removal rescans once. All scans share ThumbDrivePath, and handlers are called
 * on background threads rather than the UI thread.
 */
using System.IO;
using System.Management;
using System.Threading;
using System.Threading.Tasks;

namespace PelneRix.ManagerOfUSB
{
	public class USB_Manager
    {

        public delegate void DeviceChangedEvent(string path);
        public event DeviceChangedEvent DeviceChanged;

        public string ThumbDrivePath;

        private readonly object ScanLock = new object();

        public USB_Manager()
        {
            Task.Run(() =>
            {
                LookForThumbDrive(true);
                SetupWatchers();
            });
        }
        private void SetupWatchers()
        {
            var WatcherInsert = new ManagementEventWatcher(
                new WqlEventQuery("SELECT * FROM __InstanceCreationEvent WITHIN 2 WHERE TargetInstance ISA 'Win32_USBHub'"));
            WatcherInsert.EventArrived += new EventArrivedEventHandler(USBhubInsertWatcher);
            WatcherInsert.Start();

            var WatcherRemove = new ManagementEventWatcher(
                new WqlEventQuery("SELECT * FROM __InstanceDeletionEvent WITHIN 2 WHERE TargetInstance ISA 'Win32_USBHub'"));
            WatcherRemove.EventArrived += new EventArrivedEventHandler(USBhubRemoveWatcher);
            WatcherRemove.Start();
        }
        private void USBhubRemoveWatcher(object sender, EventArrivedEventArgs e)
        {
            // Null is raised only when no writable drive is found. If another drive is found, the
            // scan itself has already raised the event with that path.
            lock (ScanLock)
            {
                if (LookForThumbDrive(false) == false)
                {
                    DeviceChanged?.Invoke(null);
                }
            }
        }
        private void USBhubInsertWatcher(object sender, EventArrivedEventArgs e)
        {
            lock (ScanLock)
            {
                LookForThumbDrive(true);
            }
        }
        private bool LookForThumbDrive(bool inserted)
        {
            bool Found = false;

            int TryNumber = 1;
            // 14 attempts with 250 ms pauses wait about 3.5 seconds for a new drive, while a
            // removal checks only once.
            if (inserted) { TryNumber = 14; }

            // While the remembered path still exists, nothing is rescanned and no event fires. A
            // null path, as at start, fails Directory.Exists and forces a scan.
            if (!Directory.Exists(ThumbDrivePath))
            {
                ThumbDrivePath = null;
                for (int i = 0; i < TryNumber; i++)
                {
                    foreach (DriveInfo s in DriveInfo.GetDrives())
                    {
                        if (s.DriveType == DriveType.Removable)
                        {
                            try
                            {
                                // Check to see if it is writable
                                string TestPath = Path.Combine(s.RootDirectory.FullName, Path.GetRandomFileName());
                                if (File.Exists(TestPath)) { continue; }
                                // A drive counts only if a test file can be written to it.
                                // Failures on read-only or not-ready drives are swallowed by the
                                // empty catch, and the next drive is tried.
                                File.WriteAllText(TestPath, "Test file for USB Manager.");

                                if (File.Exists(TestPath))
                                {
                                    File.Delete(TestPath);
                                    ThumbDrivePath = s.RootDirectory.FullName;
                                    // Setting i to TryNumber ends the outer retry loop once the
                                    // break leaves the drive loop.
                                    i = TryNumber;
                                    DeviceChanged?.Invoke(ThumbDrivePath);
                                    Found = true;
                                    break;
                                }
                            }
                            catch { }
                        }
                    }

                    if (i < TryNumber + 1)
                    {
                        Thread.Sleep(250);
                    }
                }
            }
            else
            {
                Found = true;
            }

            return Found;
        }
    }
}
