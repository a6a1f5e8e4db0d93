using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DallenoDevice;
using PelneRix;
using PelneRix.MsFirmwareUpdating;
using Xunit;

namespace Tests
{
    // The firmware update as FirmwareUpdatingViewModel starts it, against the device stand-in on
    // 127.0.0.1 (ports 8000-8002, the search address from PelneRix's settings).
    [Collection("Libraries")]
    public class PelneRixFirmwareTests
    {
        /// <summary>
        /// Name prefixes, used both to filter the UDP scan and by the loader.
        /// </summary>
        static readonly List<string> Filter = new List<string> { "SPI-", "BF-" };

        /// <summary>
        /// Sends a search on port 8001 up to 20 times, 200 ms apart (about 4 s), stops at the first
        /// reply and returns null if none came.
        /// </summary>
        static DallenoDeviceInfo FindDevice()
        {
            DallenoDeviceInfo found = null;
            var scanner = new MsUdpScanner(Filter, 8001);
            scanner.DeviceDetected = d => found = d;
            for (int i = 0; i < 20 && found == null; i++)
            {
                scanner.SendOutSearch();
                Thread.Sleep(200);
            }
            scanner.ShutDown();
            return found;
        }

        /// <summary>
        /// The Device sits in a using block, so it is disposed once the update has ended. Both the
        /// done and the interrupted events release the wait, and IsLoaderProcessComplete tells the
        /// two apart; the wait fails the test after 60 s.
        /// </summary>
        static (bool done, FirmwareLoader loader, List<int> progress, List<bool> connectionScreen) Update(DeviceSettings settings, byte[] image)
        {
            using (var device = new Device(settings))
            {
                device.Start();
                DallenoDeviceInfo info = FindDevice();
                Assert.NotNull(info);
                Assert.Equal("SPI", info.DeviceType);
                Assert.False(info.IsBFmode);

                var progress = new List<int>();
                var connectionScreen = new List<bool>();
                var ended = new ManualResetEventSlim();
                // Every value the loader passes to this callback is recorded for the caller.
                var loader = new FirmwareLoader(info, ok => connectionScreen.Add(ok));
                loader.ProgressValueUpdater += (s, v) => progress.Add(v);
                loader.DisplayMessageWhenDone += (s, ok) => ended.Set();
                loader.FirmwareUpdateInterrupted += (s, e) => ended.Set();
                loader.StartFirmwareLoader(new MemoryStream(image), Filter);
                Assert.True(ended.Wait(TimeSpan.FromSeconds(60)));
                return (loader.IsLoaderProcessComplete, loader, progress, connectionScreen);
            }
        }

        [Fact]
        public void LdrFileIsProgrammedThroughTheBootloader()
        {
            string received = Path.GetTempFileName();
            // 1100 bytes whose values are i*7 cut to a byte, so a shift or a lost block would show
            // up in the comparison.
            byte[] image = Enumerable.Range(0, 1100).Select(i => (byte)(i * 7)).ToArray();
            var result = Update(new DeviceSettings { ReceivedFile = received }, image);

            Assert.True(result.done);
            Assert.Equal(image, File.ReadAllBytes(received));
            Assert.Equal(100, result.progress.Max());
            // The connection-screen callback must not fire during a successful update.
            Assert.Empty(result.connectionScreen);
            File.Delete(received);
        }

        [Fact]
        public void ProgressEndsAtFullWhenTheUnitReportsCompletion()
        {
            string received = Path.GetTempFileName();
            // A 700-byte image of zeros; the last progress value reported must be 100.
            var result = Update(new DeviceSettings { ReceivedFile = received }, new byte[700]);

            Assert.True(result.done);
            Assert.Equal(100, result.progress.Last());
            File.Delete(received);
        }
    }
}
