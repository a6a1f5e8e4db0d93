/*
 * Starts a firmware update from the chosen file on the given device and shows the elapsed seconds
 * once per second. The constructor builds the view model, queues the update start on the
 * dispatcher, and starts both the clock timer and the view model's timerValue. Each tick reads
 * timerValue, and closing the window resets it and stops the clock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using System.ComponentModel;
using PelneRix.Properties;

namespace PelneRix.MsFirmwareUpdating
{
    /// <summary>
    /// Interaction logic for FirmwareUpdatingWindow.xaml
    /// </summary>
    public partial class FirmwareUpdatingWindow : Window
    {
        private string ProposedFile;
        private DispatcherTimer clockTimer;
        private FirmwareUpdatingViewModel ViewModel;
        public FirmwareUpdatingWindow(string fileName, DallenoDeviceInfo deviceInfo, List<string> filterList, bool isEmbedded)
        {
            ProposedFile = fileName;

            Owner = mg.GetActiveWindow();

            InitializeComponent();

            ViewModel = new FirmwareUpdatingViewModel(filterList, isEmbedded);

            this.DataContext = ViewModel;

            Action action = () =>
            {
                StartProcess(deviceInfo);
            };
            // Queued rather than called directly, so StartProcess runs on this window's dispatcher
            // after the constructor has returned.
            this.Dispatcher.BeginInvoke(action);

            clockTimer = new DispatcherTimer();
            clockTimer.Tick += this.ClockTimer_Tick;
            clockTimer.Interval = new TimeSpan(0, 0, 0, 1);

            clockTimer.Start();
            ViewModel.timerValue.Start();
        }

        private void ClockTimer_Tick(object sender, EventArgs e)
        {
            // N0 rounds to a whole number, so 75.6 elapsed seconds shows as 76 followed by the
            // resource text.
            countUpTimer.Content = string.Format("{0:N0} {1}", ViewModel.timerValue.Elapsed.TotalSeconds, Properties.Resources.ChannelControlPage_Seconds);
        }


        private void StartProcess(DallenoDeviceInfo deviceInfo)
        {
            // Only an existing file is opened; otherwise a message box is shown and no update
            // starts.
            if (File.Exists(ProposedFile))
            {
                Stream requestStream = File.OpenRead(ProposedFile);
                ViewModel.StartFirmwareUpdateProcess(requestStream, deviceInfo);
            }
            else
            {
                MessageBox.Show("Issue with File: 1358L");
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            ViewModel.timerValue.Reset();

            if (clockTimer != null)
            {
                clockTimer.Stop();
            }
        }

        private void CloseAppButton_Click(object sender, RoutedEventArgs e)
        {
            // Ends the whole application, not only this window.
            System.Windows.Application.Current.Shutdown();
        }
    }
}
