/*
 * Runs the update sequence on a background task. It checks the device, opens a command connection
 * and switches the unit to bootloader mode. It then broadcasts searches every 400 ms until the
 * scanner reports the same serial number again, reconnects in bootloader mode and uploads the
 * stream. Status and progress from BlackfinDownloaderLite are forwarded through this class's own
 * events. Failures raise FirmwareUpdateInterrupted and call LaunchConnectionScreen, and success
 * raises DisplayMessageWhenDone. The scanner's Canceled flag is shared by the search loop and the
 * detection handler and ends the search once the unit is found.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace PelneRix.MsFirmwareUpdating
{
    public class FirmwareLoader
    {
        private readonly BlackfinDownloaderLite _Loader;
        private MsUdpScanner _DeviceDetector;
        /// <summary>
        /// Kept for UpdateFirmware, which runs later from the detection handler; it reads Length,
        /// so the stream must support it.
        /// </summary>
        private Stream _LdrFileStream;

        public event EventHandler<string> StatusMessageUpdater;
        public event EventHandler<int> ProgressValueUpdater;
        public event EventHandler<DallenoDeviceInfo> EndFirmwareUpdateProcess;
        public event EventHandler FirmwareUpdateInterrupted;
        public event EventHandler<bool> DisplayMessageWhenDone;

        public Action<bool> LaunchConnectionScreen;

        /// <summary>
        /// True only after a successful upload; TriggerUpdateInterrupted resets it.
        /// </summary>
        public bool IsLoaderProcessComplete { get; protected set; }

        public FirmwareLoader(DallenoDeviceInfo deviceInfo, Action<bool> launchConnectionScreen)
        {
            this._Loader = new BlackfinDownloaderLite(deviceInfo);
            this.LaunchConnectionScreen = launchConnectionScreen;
            IsLoaderProcessComplete = false;

            this._Loader.StatusMessageUpdater += (sender, msg) => { SetStatusMessage(msg); };
            this._Loader.ProgressValueUpdater += (sender, value) => { SetProgressValue(value); };
        }

        /// <summary>
        /// Returns at once. Everything after the first status message runs on a thread-pool task,
        /// so later events arrive off the UI thread.
        /// </summary>
        public void StartFirmwareLoader(Stream ldrFileStream, List<string> filterList)
        {
            SetStatusMessage("Starting Setup.");
            _LdrFileStream = ldrFileStream;
            Task.Run(() => { ProgramNewLoaderFile(filterList); });
        }

        private void ProgramNewLoaderFile(List<string> filterList)
        {
            if (_Loader.deviceInfo.IsValid)
            {
                // A new scanner is made on every run, and its handler is attached before any
                // search is sent.
                _DeviceDetector = new MsUdpScanner(filterList, 8001);
                _DeviceDetector.DeviceDetected += DeviceDetector_NewDeviceDetected;
                SetStatusMessage("Ready");
            }
            else
            {
                SetStatusMessage("Device isn't valid. Try reconnecting.");
                return;
            }

            if (_LdrFileStream == null)
            {
                SetStatusMessage("Select a valid firmware update file (.LDR).");
                return;
            }

            // Disconnect first drops sockets left by an earlier attempt, so Connect starts from
            // nothing.
            _Loader.Disconnect();
            _Loader.Connect();

            // In bootloader mode no command socket is opened, so IsBFmode takes the place of the
            // connection check; the TCP socket is tested later in ConnectToBFDevice.
            if ((_Loader.rtsSocket != null && _Loader.rtsSocket.Connected) || _Loader.deviceInfo.IsBFmode)
            {
                StartProgramming();
            }
            else
            {
                SetStatusMessage("Not able to connect. Connect to a unit from the prompt to continue.");
                TriggerUpdateInterrupted();
                LaunchConnectionScreen?.Invoke(false);
            }
        }

        // Switch to bootloader mode and wait for device to be detected in BF mode.
        private void StartProgramming()
        {
            if (_Loader.deviceInfo.IsBFmode == false)
            {
                SetStatusMessage("Connected. Switching the device to bootloader mode.");
                _Loader.SwitchToBootloader();
                SetStatusMessage("Looking for the bootloader device. (About 30 seconds)");

                Task.Run(async () =>
                {
                    // Repeats until the detection handler sets Canceled, the scanner is null or
                    // the search has run well past its expected time (about 30 seconds).
                    DateTime searchDeadline = DateTime.UtcNow.AddSeconds(120);
                    while (_DeviceDetector != null && !_DeviceDetector.Canceled)
                    {
                        if (DateTime.UtcNow >= searchDeadline)
                        {
                            _DeviceDetector.Canceled = true;
                            SetStatusMessage("Bootloader device was not found. Check the connection and try again.");
                            TriggerUpdateInterrupted();
                            LaunchConnectionScreen?.Invoke(false);
                            break;
                        }
                        _DeviceDetector.SendOutSearch();
                        await Task.Delay(400);
                    }
                });
            }
            else
            {
                SetStatusMessage("In Bootloader mode. Connecting to bootloader.");
                ConnectToBFDevice(_Loader.deviceInfo);
            }
        }

        public void ConnectToBFDevice(DallenoDeviceInfo deviceInfo)
        {
            // Accepts only a valid device of type "BF" with the serial number being updated, so
            // other units answering the search are ignored.
            if (deviceInfo.IsValid && deviceInfo.DeviceType.Equals("BF") && deviceInfo.SN == _Loader.deviceInfo.SN)
            {
                // Replacing deviceInfo makes Connect use the address the unit reported in
                // bootloader mode.
                _Loader.deviceInfo = deviceInfo;
                _Loader.Disconnect();
                _Loader.Connect();

                if (_Loader.tcpSocket != null && _Loader.tcpSocket.Connected)
                {
                    SetStatusMessage("Bootloader device connected. Beginning firmware update...");
                    UpdateFirmware(deviceInfo);
                }
                else
                {
                    TriggerUpdateInterrupted();
                    LaunchConnectionScreen?.Invoke(false);
                }
            }
            else
            {
                SetStatusMessage("Could not find a valid device. Check the connection and try again. Make sure not too many units on network");
            }
        }

        private void ConnectToPmmDevice(DallenoDeviceInfo deviceInfo)
        {
            EndFirmwareUpdateProcess?.Invoke(this, deviceInfo);
        }

        private void UpdateFirmware(DallenoDeviceInfo deviceInfo)
        {
            // Runs the whole upload synchronously on the calling thread and returns only when it
            // succeeds or fails.
            bool success = _Loader.DownloadSelectedApplication(_LdrFileStream, _LdrFileStream.Length);
            if (success)
            {
                IsLoaderProcessComplete = true;
                DisplayMessageWhenDone?.Invoke(this, true);
            }
            else
            {
                TriggerUpdateInterrupted();
                LaunchConnectionScreen?.Invoke(success);
            }
        }

        private void SetStatusMessage(string msg)
        {
            StatusMessageUpdater?.Invoke(this, msg);
            // The 100 ms pause adds to every step that reports a status.
            Thread.Sleep(100);
        }

        private void SetProgressValue(int value)
        {
            ProgressValueUpdater?.Invoke(this, value);
        }

        private void TriggerUpdateInterrupted()
        {
            IsLoaderProcessComplete = false;
            FirmwareUpdateInterrupted?.Invoke(this, null);
        }

        private void DeviceDetector_NewDeviceDetected(DallenoDeviceInfo pmmDevice)
        {
            // Setting Canceled first stops the search loop, and any later detection of the same
            // unit falls through this check.
            if (_DeviceDetector.Canceled == false && _Loader.deviceInfo.SN.Equals(pmmDevice.SN))
            {
                _DeviceDetector.Canceled = true;
                if(pmmDevice.IsBFmode)
                {
                    Thread.Sleep(2000);
                    ConnectToBFDevice(pmmDevice);
                }
                else
                {
                    Thread.Sleep(2000);
                    // If the unit comes back in application mode, the run ends through
                    // EndFirmwareUpdateProcess without uploading.
                    ConnectToPmmDevice(pmmDevice);
                }
            }
        }
    }
}
