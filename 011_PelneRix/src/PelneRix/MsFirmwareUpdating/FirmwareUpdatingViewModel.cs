/*
 * View model for the update page. It exposes bindable status text, percentage text, progress value
 * and section visibility, and starts a FirmwareLoader with the chosen stream. Loader events arrive
 * on background threads, so progress and status changes go to the UI thread through the
 * application dispatcher. The page is locked when a run starts. It is unlocked on interruption, or
 * when the unit returns in application mode after a completed upload. A completed upload shows the
 * done section and close button and restarts timerValue.
 */
using PelneRix.Properties;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;

namespace PelneRix.MsFirmwareUpdating
{
    public class FirmwareUpdatingViewModel : INotifyPropertyChanged
    {
        private FirmwareLoader _FirmwareLoader;
        private List<string> FilteredList;
        private bool IsEmbedded;

        private bool _IsPageInteractable;
        private string _StatusMessage;
        private string _ProgressMessage;
        private int _ProgressValue;
        private Visibility _IsProgressSectionVisible;
        /// <summary>
        /// Both start collapsed and only DisplayMessageWhenDone shows them.
        /// </summary>
        private Visibility _DoneSectionVisible = Visibility.Collapsed;
        private Visibility _CloseButtonVisible = Visibility.Collapsed;
        private bool _DisplayUpdateFirmware;
        private bool _FirmwareProcessEnded;
        /// <summary>
        /// Restarted when an upload completes, so readers measure the time since completion.
        /// </summary>
        public Stopwatch timerValue = new Stopwatch();
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Exceptions from subscribers are discarded, so a failing handler cannot break the setter
        /// that raised the change.
        /// </summary>
        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            try {
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
            catch {
            }
        }

        public string WaitForBeepingString
        {
            get
            {
                // List<string>.Contains looks for an entry exactly equal to "SPI-", not for an
                // entry that starts with it.
                if (FilteredList.Contains("SPI-"))
                    return Resources.FirmwareUpdaterProcess_PleaseWaitForBeepingThenRestartTheUnitAbout30Seconds_SPI;

                return Resources.FirmwareUpdaterProcess_PleaseWaitForBeepingThenRestartTheUnitAbout30Seconds_TextBlock;
            }

        }

        public bool IsPageInteractable
        {
            get { return _IsPageInteractable; }
            set {
                _IsPageInteractable = value;
                NotifyPropertyChanged("IsPageInteractable");
            }
        }

        public string StatusMessage
        {
            get { return _StatusMessage; }
            set {
                _StatusMessage = value;
                NotifyPropertyChanged("StatusMessage");
            }
        }

        public string ProgressMessage
        {
            get { return _ProgressMessage; }
            set {
                _ProgressMessage = value;
                NotifyPropertyChanged("ProgressMessage");
            }
        }

        public int ProgressValue
        {
            get { return _ProgressValue; }
            set {
                _ProgressValue = value;
                NotifyPropertyChanged("ProgressValue");
            }
        }

        public Visibility IsProgressSectionVisible
        {
            get { return _IsProgressSectionVisible; }
            set {
                _IsProgressSectionVisible = value;
                NotifyPropertyChanged("IsProgressSectionVisible");
            }
        }
        
        public Visibility DoneSectionVisible
        {
            get { return _DoneSectionVisible; }
            set {
                _DoneSectionVisible = value;
                NotifyPropertyChanged("DoneSectionVisible");
            }
        }

        public Visibility CloseButtonVisible
        {
            get { return _CloseButtonVisible; }
            set {
                _CloseButtonVisible = value;
                NotifyPropertyChanged("CloseButtonVisible");
            }
        }

        public int SoftwareUpdateCol { get; set; }
        public int SoftwareUpdateColSpan { get; set; }

        /// <summary>
        /// Changes SoftwareUpdateCol and SoftwareUpdateColSpan together: column 1 spanning 4 when
        /// shown, column 0 spanning 1 when hidden.
        /// </summary>
        public bool DisplayUpdateFirmware
        {
            get { return _DisplayUpdateFirmware; }
            set {
                _DisplayUpdateFirmware = value;
                SoftwareUpdateCol = _DisplayUpdateFirmware ? 1 : 0;
                SoftwareUpdateColSpan = _DisplayUpdateFirmware ? 4 : 1;
                NotifyPropertyChanged("DisplayUpdateFirmware");
                NotifyPropertyChanged("SoftwareUpdateCol");
                NotifyPropertyChanged("SoftwareUpdateColSpan");
            }
        }

        public FirmwareUpdatingViewModel(List<string> filterList, bool isEmbedded)
        {
            this.FilteredList = filterList;
            this.IsEmbedded = isEmbedded;

            _FirmwareLoader = null;

            _StatusMessage = "";
            _ProgressMessage = "";
            _ProgressValue = 0;
            _FirmwareProcessEnded = false;
            _IsPageInteractable = true;
            // Assigned through the property so the column values are set as well.
            DisplayUpdateFirmware = false;

             // Also clears the progress value and both messages.
             SetProgressBarNotVisible();
        }

        /// <summary>
        /// Each call builds a new FirmwareLoader with its own handlers. A null stream leaves the
        /// page locked and starts nothing.
        /// </summary>
        public void StartFirmwareUpdateProcess(Stream firmwareStream, DallenoDeviceInfo deviceInfo)
        {
            IsPageInteractable = false;
            if (firmwareStream != null)
            {
                _FirmwareLoader = new FirmwareLoader(deviceInfo, FirmwareLoader_LaunchConnectionScreen);
                _FirmwareLoader.StatusMessageUpdater += FirmwareLoader_StatusMessageUpdater;
                _FirmwareLoader.ProgressValueUpdater += FirmwareLoader_ProgressValueUpdater;
                _FirmwareLoader.EndFirmwareUpdateProcess += FirmwareLoader_EndFirmwareUpdateProcess;
                _FirmwareLoader.FirmwareUpdateInterrupted += FirmwareLoader_FirmwareUpdateInterrupted;
                _FirmwareLoader.DisplayMessageWhenDone += DisplayMessageWhenDone;
                SetProgressBarVisible();
                _FirmwareLoader.StartFirmwareLoader(firmwareStream, FilteredList);
            }
        }

        public void DisplayMessageWhenDone(object sender, Boolean ok)
        {
            SetProgressBarNotVisible();
            DoneSectionVisible = Visibility.Visible;
            timerValue.Restart();
            CloseButtonVisible = Visibility.Visible;
        }

        public void SetProgressBarVisible()
        {
            IsProgressSectionVisible = Visibility.Visible;
        }

        /// <summary>
        /// Resets the value and texts so the next run starts from 0% with blank messages.
        /// </summary>
        public void SetProgressBarNotVisible()
        {
            IsProgressSectionVisible = Visibility.Collapsed;
            ProgressValue = 0;
            StatusMessage = "";
            ProgressMessage = "";
        }

        #region Event_Handling
        private void FirmwareLoader_EndFirmwareUpdateProcess(object sender, DallenoDeviceInfo e)
        {
            // Unlocks the page only when the loader had already completed an upload; otherwise the
            // page stays locked.
            _FirmwareProcessEnded = _FirmwareLoader.IsLoaderProcessComplete;

            if (_FirmwareProcessEnded)
            {
                IsPageInteractable = true;
            }
        }

        private void FirmwareLoader_FirmwareUpdateInterrupted(object sender, EventArgs e)
        {
            IsPageInteractable = true;
            // Sends the progress back to 0 through the same dispatcher path the loader uses.
            FirmwareLoader_ProgressValueUpdater(sender, 0);
        }

        private void FirmwareLoader_ProgressValueUpdater(object sender, int progressValue)
        {
            // Dispatcher.Invoke blocks the loader's thread until the UI thread has applied the
            // values.
            Application.Current.Dispatcher.Invoke(new Action(() => {
                ProgressValue = progressValue;
                ProgressMessage = String.Format("{0}%", progressValue);
            }));
        }

        public void UpdateStatusMessage(string statusMsg)
        {
            Application.Current.Dispatcher.Invoke(new Action(() => {
                StatusMessage = statusMsg;
            }));
        }

        private void FirmwareLoader_StatusMessageUpdater(object sender, string statusMsg)
        {
            UpdateStatusMessage(statusMsg);
        }

        private void FirmwareLoader_LaunchConnectionScreen(bool success)
        {
            Application.Current.Dispatcher.Invoke(new Action(() => {
                // ShowDialog blocks the UI thread until the picker closes, and Invoke keeps the
                // loader's thread waiting for that too.
                DallenoDevicePicker picker = new DallenoDevicePicker(new MsUdpScanner(FilteredList, 8001), 500);
                picker.ShowDialog();
            }));
        }
        #endregion

    }
}
