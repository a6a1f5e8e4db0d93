/*
 * Lists the units that answer the scanner's search and lets the user pick one; SelectedDevice is
 * the unit chosen when ShowDialog returns true. The scanner is shut down when the window closes.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace PelneRix
{
    public partial class DallenoDevicePicker : Window
    {
        protected MsUdpScanner m_Scanner;
        protected ObservableCollection<DallenoDeviceInfo> m_Devices = new ObservableCollection<DallenoDeviceInfo>();
        public DallenoDeviceInfo SelectedDevice = null;

        /// <summary>
        /// Subscribes to DeviceDetected before SendOutSearch, so the earliest replies are not
        /// missed.
        /// </summary>
        public DallenoDevicePicker(MsUdpScanner Scanner, int PickerWidth)
        {
            Owner = mg.GetActiveWindow();
            InitializeComponent();
            Width = PickerWidth;
            DeviceList.ItemsSource = m_Devices;
            m_Scanner = Scanner;
            m_Scanner.DeviceDetected += OnDeviceDetected;
            m_Scanner.SendOutSearch();
        }

        /// <summary>
        /// Adds through BeginInvoke on the window's dispatcher because m_Devices is bound to
        /// DeviceList; a unit whose SN is already listed is dropped, so repeated answers show once.
        /// </summary>
        private void OnDeviceDetected(DallenoDeviceInfo device)
        {
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                if (!m_Devices.Any(d => d.SN == device.SN))
                    m_Devices.Add(device);
            }));
        }

        /// <summary>
        /// Starts a fresh list, which refills as replies arrive.
        /// </summary>
        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            m_Devices.Clear();
            m_Scanner.SendOutSearch();
        }

        /// <summary>
        /// With nothing selected the window stays open; setting DialogResult closes it and makes
        /// ShowDialog return true.
        /// </summary>
        private void ConnectButton_Click(object sender, RoutedEventArgs e)
        {
            SelectedDevice = DeviceList.SelectedItem as DallenoDeviceInfo;
            if (SelectedDevice != null)
                DialogResult = true;
        }

        /// <summary>
        /// Runs on any close, by Connect or otherwise, so the scanner is shut down either way.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            m_Scanner.ShutDown();
        }
    }
}
