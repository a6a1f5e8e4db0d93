/*
 * Shows and registers licences for four products in one WPF window that binds to its own
 * properties. Each product gets a DallenoPerAppLicenseInfo holding its licence, machine info and
 * licence-file path. The constructor gives all four the same machine identifiers and loads each
 * licence file. It then copies contact details and serial numbers into the bound properties and
 * checks each licence. A Register button sends that product's record and the shared contact fields
 * through RegisterWeb, shows the returned text in Status and checks the licence again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace MidaVan {
    /// <summary>
    /// Interaction logic for MidaVanWindow.xaml
    /// </summary>
    public partial class MidaVanWindow : Window, INotifyPropertyChanged {

        /// <summary>
        /// One record per product. Field initialisers run before the constructor body, so each
        /// licence-file path is already fixed when the constructor starts.
        /// </summary>
        private DallenoPerAppLicenseInfo m_MGC = new DallenoPerAppLicenseInfo(DallenoLicense.AppIds.MGC);
        private DallenoPerAppLicenseInfo m_SVA = new DallenoPerAppLicenseInfo(DallenoLicense.AppIds.SVA);
        private DallenoPerAppLicenseInfo m_MDSC = new DallenoPerAppLicenseInfo(DallenoLicense.AppIds.MDSC);
        private DallenoPerAppLicenseInfo m_DigitalTwin = new DallenoPerAppLicenseInfo(DallenoLicense.AppIds.DigitalTwin);

        public MidaVanWindow() {
            // Set before InitializeComponent so the bindings created while the XAML loads resolve
            // against this window from the start.
            this.DataContext = this;
            InitializeComponent();

            // The same volume serial and MAC halves go to every product; only the time value
            // differs between them.
            DallenoLicense.GetInstallIDMACAddressStr(out uint MacLo, out uint MacHi);
            uint VolSec = DallenoLicense.GetVolumeSN();
            uint TimeP = DallenoLicense.GetTime();
            // Each product gets a time value 10 lower than the previous one: with TimeP = 1000
            // that is 1000, 990, 980 and 970. These are only starting values, because
            // Exchange(false) below replaces m_Sec wherever the file holds a usable request date.
            m_MGC.m_PCInfo.Set(VolSec, MacLo, MacHi, TimeP);
            m_SVA.m_PCInfo.Set(VolSec, MacLo, MacHi, TimeP - 10);
            m_MDSC.m_PCInfo.Set(VolSec, MacLo, MacHi, TimeP - 20);
            m_DigitalTwin.m_PCInfo.Set(VolSec, MacLo, MacHi, TimeP - 30);

            // Files must be read before the screen is filled, because the contact fields and
            // serial numbers come from the loaded licences.
            ExchangeLicensesWithFile(false);
            // Each licence with a non-blank serial number overwrites the contact fields, so the
            // last such product in this order wins. If no licence has one, the fields stay null.
            ExchangeLicense(true, m_MGC.m_License);
            ExchangeLicense(true, m_SVA.m_License);
            ExchangeLicense(true, m_MDSC.m_License);
            ExchangeLicense(true, m_DigitalTwin.m_License);

            SerialNumber_MGC = m_MGC.m_License.m_SerialNumber;
            SerialNumber_SVA = m_SVA.m_License.m_SerialNumber;
            SerialNumber_MDSC = m_MDSC.m_License.m_SerialNumber;
            SerialNumber_DigitalTwin = m_DigitalTwin.m_License.m_SerialNumber;

            // Only MGC's install ID is shown, although the four PCInfo records were given
            // different time values.
            InstallID = m_MGC.m_PCInfo.m_InstallID;

            // Checked last, after loading, because CheckLicense works on the loaded licence and
            // the m_PCInfo values.
            IsLicensed_MGC = m_MGC.CheckLicense();
            IsLicensed_SVA = m_SVA.CheckLicense();
            IsLicensed_MDSC = m_MDSC.CheckLicense();
            IsLicensed_DigitalTwin = m_DigitalTwin.CheckLicense();
        }

        /// <summary>
        /// Applies one direction to all four products at once; with false, each licence is loaded
        /// from its own file path and m_Sec may be reset.
        /// </summary>
        private void ExchangeLicensesWithFile(bool bToFile) {
            m_MGC.Exchange(bToFile);
            m_SVA.Exchange(bToFile);
            m_MDSC.Exchange(bToFile);
            m_DigitalTwin.Exchange(bToFile);
        }

        /// <summary>
        /// With bToScreen true, name, phone and e-mail are copied from the licence only when it has
        /// a serial number. With false, the current fields are copied into the licence
        /// unconditionally, blanks included.
        /// </summary>
        private void ExchangeLicense(bool bToScreen, DallenoLicense License) {
            if (bToScreen) {
                if (!string.IsNullOrWhiteSpace(License.m_SerialNumber)) {
                    ContactName = License.m_UserName;
                    ContactTelephone = License.m_UserPhone;
                    ContactEmail = License.m_UserEmail;
                }
            } else { 
                License.m_UserName = ContactName;
                License.m_UserPhone = ContactTelephone;
                License.m_UserEmail = ContactEmail;
            }
        }

        /// <summary>
        /// Bundles one product's AppId, licence, machine info and licence-file path; the path is
        /// set once in the constructor and is read-only afterwards.
        /// </summary>
        private class DallenoPerAppLicenseInfo {
            public DallenoLicense.AppIds m_AppId;
            public DallenoLicense m_License = new DallenoLicense();
            public DallenoLicense.PCInfo m_PCInfo = new DallenoLicense.PCInfo();
            private readonly string m_IniFilePath;

            public DallenoPerAppLicenseInfo(DallenoLicense.AppIds AppId) {
                m_AppId = AppId;
                m_IniFilePath = DallenoLicense.GetDallenoLicensePath(AppId);
            }

            public bool CheckLicense() {
                // The licence is passed by ref, so the call may update or replace m_License; only
                // m_VolSec and m_MacLo of the machine info are passed.
                return DallenoLicense.CheckLicense((uint)m_AppId, m_PCInfo.m_VolSec, m_PCInfo.m_MacLo, ref m_License);
            }

            public void Exchange(bool bToFile) {
                m_License.Exchange(bToFile, m_IniFilePath);
                // Reset Sec from file:
                if (!bToFile && uint.TryParse(m_License.m_RqDate, out uint d) && d > 0) {
                    m_PCInfo.m_Sec = d;
                }
            }
        }

        /// <summary>
        /// These contact fields are shared by all four products and are sent with every
        /// registration.
        /// </summary>
        public string ContactName { get { return _ContactName; } set { SetProperty(ref _ContactName, value); } }
        private string _ContactName;
        public string ContactTelephone { get { return _ContactTelephone; } set { SetProperty(ref _ContactTelephone, value); } }
        private string _ContactTelephone;
        public string ContactEmail { get { return _ContactEmail; } set { SetProperty(ref _ContactEmail, value); } }
        private string _ContactEmail;
        public string InstallID { get { return _InstallID; } set { SetProperty(ref _InstallID, value); } }
        private string _InstallID;
        public string SerialNumber_MGC { get { return _SerialNumber_MGC; } set { SetProperty(ref _SerialNumber_MGC, value); } }
        private string _SerialNumber_MGC;
        public bool IsLicensed_MGC { get { return _IsLicensed_MGC; } set { SetProperty(ref _IsLicensed_MGC, value); } }
        private bool _IsLicensed_MGC;
        public string SerialNumber_SVA { get { return _SerialNumber_SVA; } set { SetProperty(ref _SerialNumber_SVA, value); } }
        private string _SerialNumber_SVA;
        public bool IsLicensed_SVA { get { return _IsLicensed_SVA; } set { SetProperty(ref _IsLicensed_SVA, value); } }
        private bool _IsLicensed_SVA;
        public string SerialNumber_MDSC { get { return _SerialNumber_MDSC; } set { SetProperty(ref _SerialNumber_MDSC, value); } }
        private string _SerialNumber_MDSC;
        public bool IsLicensed_MDSC { get { return _IsLicensed_MDSC; } set { SetProperty(ref _IsLicensed_MDSC, value); } }
        private bool _IsLicensed_MDSC;
        public string SerialNumber_DigitalTwin { get { return _SerialNumber_DigitalTwin; } set { SetProperty(ref _SerialNumber_DigitalTwin, value); } }
        private string _SerialNumber_DigitalTwin;
        public bool IsLicensed_DigitalTwin { get { return _IsLicensed_DigitalTwin; } set { SetProperty(ref _IsLicensed_DigitalTwin, value); } }
        private bool _IsLicensed_DigitalTwin;

        /// <summary>
        /// ステータス表示
        /// </summary>
        public string Status { get { return _Status; } set { SetProperty(ref _Status, value); } }
        private string _Status;

        #region Event Handlers
        /// <summary>
        /// 登録ボタン at MGC row
        /// </summary>
        private void Register_Button_Click_MGC(object sender, RoutedEventArgs e) {
            // Sends the serial number and licence flag as currently bound, so IsLicensed_MGC still
            // holds the value from before this registration. The licence is checked again
            // afterwards to refresh the tick box.
            Status = m_MGC.m_License.RegisterWeb(m_MGC.m_AppId, m_MGC.m_PCInfo, 
                                                 IsLicensed_MGC, SerialNumber_MGC,
                                                 ContactName, ContactTelephone, ContactEmail);
            IsLicensed_MGC = m_MGC.CheckLicense();
        }
        private void Register_Button_Click_SVA(object sender, RoutedEventArgs e) {
            // Same steps as the MGC row, using SVA's record and fields.
            Status = m_SVA.m_License.RegisterWeb(m_SVA.m_AppId, m_SVA.m_PCInfo,
                                                 IsLicensed_SVA, SerialNumber_SVA,
                                                 ContactName, ContactTelephone, ContactEmail);
            IsLicensed_SVA = m_SVA.CheckLicense();
        }
        private void Register_Button_Click_MDSC(object sender, RoutedEventArgs e) {
            Status = m_MDSC.m_License.RegisterWeb(m_MDSC.m_AppId, m_MDSC.m_PCInfo,
                                                 IsLicensed_MDSC, SerialNumber_MDSC,
                                                 ContactName, ContactTelephone, ContactEmail);
            IsLicensed_MDSC = m_MDSC.CheckLicense();
        }
        private void Register_Button_Click_DigitalTwin(object sender, RoutedEventArgs e) {
            Status = m_DigitalTwin.m_License.RegisterWeb(m_DigitalTwin.m_AppId, m_DigitalTwin.m_PCInfo,
                                                 IsLicensed_DigitalTwin, SerialNumber_DigitalTwin,
                                                 ContactName, ContactTelephone, ContactEmail);
            IsLicensed_DigitalTwin = m_DigitalTwin.CheckLicense();
        }

        /// <summary>
        /// 閉じるボタン
        /// </summary>
        private void Close_Button_Click(object sender, RoutedEventArgs e) {
            Close();
        }
        #endregion

        #region INotifyPropertyChanged
        /// <summary>
        /// Returns false and raises nothing when the new value equals the stored one under
        /// EqualityComparer&lt;T&gt;.Default. Otherwise it stores the value, runs onChanged before
        /// notifying, and uses the caller's name supplied by CallerMemberName.
        /// </summary>
        protected Boolean SetProperty<T>(ref T backingStore, T value, [CallerMemberName]string propertyName = "", Action onChanged = null) {
            if (EqualityComparer<T>.Default.Equals(backingStore, value)) {
                return false;
            }

            backingStore = value;
            if (onChanged != null) {
                onChanged();
            }
            OnPropertyChanged(propertyName);
            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "") {
            // Copying the delegate first means a handler removed on another thread between the
            // null check and the call cannot cause a null invocation.
            var handler = PropertyChanged;
            if (null != handler) {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
