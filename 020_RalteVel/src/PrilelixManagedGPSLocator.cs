using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Device.Location;

namespace RalteVel
{
    [Guid("c5ad1626-146a-46d7-8824-0a4e8935d2f2")]
    [ComVisible(true)]
    public class PrilelixManagedGPSLocator : IPrilelixGPSInterface
    {
        private bool    m_bRetVal;          // set to TRUE if we got a lat/long and FALSE if window closed w/o updating lat/long
        private bool    m_bFinished;

        private double  m_GpsLong;          // set only if we're 'locating' an asset
        private double  m_GpsLat;

        private string[] m_arrGuids = new string[0];        // RECORDING CASE - pass a list of GUID's we just found

        private double  m_RecLat1;          // relocating a group of assets, we pass the list of overlapping lats/longs
        private double  m_RecLat2;
        private double  m_RecLng1;
        private double  m_RecLng2;

        private string[] m_arrGuidsToRemove = new string[0]; // when a user removes an asset in the Regional Map window, we pass that list back to RaldaVo
        
        private PrilelixSettings m_Settings;
        private static bool s_bTextRenderingSet;

        #region Interop Functions

        /// <summary>
        /// Blocks until the window closes; the getters hold meaningful values only after this
        /// returns true for the matching form stage.
        /// </summary>
        public bool OpenGPSWindow(string strJsonBlob)
        {
            // we receive a JSON blob, containing default properties & settings to be used when we open the window

            PrilelixSettings settings = new PrilelixSettings();
            // Settings are parsed before the thread starts, so the dialog thread reads a fully
            // built object.
            settings.LoadFromString(strJsonBlob);
            m_Settings = settings;

            // The calling thread must be STA, because many UI components require this
            System.Windows.Forms.Application.EnableVisualStyles();
            // Must run before any window is created on this process, or the call throws, so only
            // the first call sets it.
            if (!s_bTextRenderingSet)
            {
                System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
                s_bTextRenderingSet = true;
            }

            // A dedicated STA thread is used because the COM caller's thread apartment is not
            // known and the form needs STA.
            System.Threading.Thread t = new System.Threading.Thread(OpenGPSWindowThread);
            t.SetApartmentState(System.Threading.ApartmentState.STA);

            // open RalteVel() window in a new thread, to avoid the call blocking execution waiting for window to close
            t.Start();

            // wait for the thread to finish before we return to the caller..
            t.Join();

            // Read after Join, so the dialog thread's writes are complete and visible here.
            return m_bRetVal;
        }

        public void OpenGPSWindowThread()
        {
            // Reset first so a closed or cancelled window reports false even after an earlier
            // success.
            m_bRetVal = false;
            RalteVel gpsLocator = new RalteVel(m_Settings);
            System.Windows.Forms.DialogResult res = gpsLocator.ShowDialog();
            // Each stage fills a different set of fields; fields of the other stages keep values
            // from any earlier call.
            if (res == System.Windows.Forms.DialogResult.OK && gpsLocator.FormID == 2) // FormStage.FORM_GROUP_LOCATOR
            {
                m_bRetVal = true;
                m_RecLat1 = gpsLocator.RecLat1;
                m_RecLat2 = gpsLocator.RecLat2;
                m_RecLng1 = gpsLocator.RecLong1;
                m_RecLng2 = gpsLocator.RecLong2;
            }
            else if (res == System.Windows.Forms.DialogResult.OK && gpsLocator.FormID == 1) // FormStage.FORM_MAIN
            {
                m_bRetVal = true;
                m_GpsLong = gpsLocator.GpsLong;
                m_GpsLat = gpsLocator.GpsLat;
            }
            else if (res == System.Windows.Forms.DialogResult.OK && gpsLocator.FormID == 4) // FormStage.FORM_REC_GPS
            {
                    m_bRetVal = true;
                    m_arrGuids = gpsLocator.ArrayGuids;
                    m_arrGuidsToRemove = gpsLocator.GuidsToRemove;
            }
            m_bFinished = true;
        }

        public double GetGpsLong()
        {
            return m_GpsLong;
        }
        public double GetGpsLat()
        {
            return m_GpsLat;
        }
        public double GetRecLat1()
        {
            return m_RecLat1;
        }
        public double GetRecLat2()
        {
            return m_RecLat2;
        }
        public double GetRecLng1()
        {
            return m_RecLng1;
        }
        public double GetRecLng2()
        {
            return m_RecLng2;
        }
        public String[] GetGuidsToRemove()
        {
            return m_arrGuidsToRemove;
        }
        public String[] GetArrayOfGuids() 
        {
            // Reinterprets each string's Encoding.Default bytes as UTF-8, in place, so a second
            // call repeats the conversion on already converted text.
            for(int iCt = 0; iCt < m_arrGuids.Length; ++iCt) {
                byte[] bytes =  Encoding.Default.GetBytes(m_arrGuids[iCt]);
                m_arrGuids[iCt] = Encoding.UTF8.GetString(bytes);
            }

            return m_arrGuids;
        } 

        #endregion

        private GeoCoordinateWatcher _watcher;

        public void GetGeoCoordinate()
        {
            // A new watcher replaces any earlier one without stopping it or removing its handlers.
            _watcher = new GeoCoordinateWatcher();
            _watcher.StatusChanged += Watcher_StatusChanged;
            _watcher.PositionChanged += GeoPositionChanged;
            // Non-blocking start that waits at most one second; the position may still be unknown
            // when this returns.
            _watcher.TryStart(false, TimeSpan.FromMilliseconds(1000));
            var coord = _watcher.Position.Location;
        }

        /// <summary>
        /// GetGeoCoordinate must run first, otherwise _watcher is null and this throws.
        /// </summary>
        public String ReturnLatitude()
        {
            Stopwatch sWch = new Stopwatch();
            sWch.Start();

            // Busy-waits on the caller's thread for up to 3 seconds, returning "N/A" if no fix
            // arrives.
            while (_watcher.Position.Location.IsUnknown)
            {
                if (sWch.ElapsedMilliseconds > 3000) // 3 seconds
                    return "N/A";
            }
            // Rounded to two decimals and formatted with the current culture, so 47.6062 becomes
            // "47.61" or "47,61".
            return Math.Round(_watcher.Position.Location.Latitude, 2).ToString();
        }

        public String ReturnLongitude()
        {
            Stopwatch sWch = new Stopwatch();
            sWch.Start();

            while (_watcher.Position.Location.IsUnknown)
            {
                if (sWch.ElapsedMilliseconds > 3000) // 3 seconds
                    return "N/A";
            }
            // Same rounding and culture formatting as the latitude, so -122.3321 becomes
            // "-122.33".
            return Math.Round(_watcher.Position.Location.Longitude, 2).ToString();
        }

        // We can use the returned value to make some decision if the Location Service isn't available or disabled or if it has no permissions.
        // Since user might enable permissions on the fly (not needed for this app) we will need to subscribe to the StatusChanged event, if so.
        public String GetStatus()
        {
            return _watcher.Status.ToString();
        }

        private void Watcher_StatusChanged(object sender, GeoPositionStatusChangedEventArgs e)
        {
            switch (e.Status)
            {
                case GeoPositionStatus.Disabled:
                    // The Location Service is disabled or unsupported.
                    Console.WriteLine("Windows location service is disabled.");
                    break;
                case GeoPositionStatus.Initializing:
                    // The Location Service is initializing.
                    Console.WriteLine("Initializing.");
                    break;
                case GeoPositionStatus.NoData:
                    // The Location Service is working, but it cannot get location data.
                    Console.WriteLine("location data is not available.");
                    break;
                case GeoPositionStatus.Ready:
                    // Ready can be raised before Position holds a location, in which case NaN is
                    // printed.
                    Console.WriteLine("Watcher is ready. First location: The current location is: " +
                        _watcher.Position.Location.Latitude.ToString() + "/" + _watcher.Position.Location.Longitude.ToString() + ".");
                    // The Location Service is working and is receiving location data.
                    break;
            }
        }

        private void GeoPositionChanged(object sender, GeoPositionChangedEventArgs<GeoCoordinate> e)
        {
            Console.WriteLine("The current location is: " +
                e.Position.Location.Latitude.ToString() + "/" + e.Position.Location.Longitude.ToString() + ".");
        }
    }
}
