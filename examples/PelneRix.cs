/*
 * Picks one of two host tasks by the exact argument shape and returns 0 on success, 1 on failure
 * and 2 on a usage error. "form" runs a UserFormWindow under its own WPF Application on a separate
 * STA thread and blocks until that application ends. "firmware" repeats a UDP search until a unit
 * answers, then starts a FirmwareLoader and waits until its done or interrupted event fires, for
 * at most two minutes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using global::PelneRix;
using global::PelneRix.MsFirmwareUpdating;

namespace Examples
{
    /// <summary>
    /// Does the host program's part for 011 PelneRix:
    ///   form &lt;formDir&gt; &lt;form&gt; &lt;dataFile&gt;  opens a UserFormWindow on the form and the data file (WPF);
    ///   firmware &lt;file.ldr&gt;             finds the unit (the DallenoDevice stand-in) and updates it.
    /// </summary>
    public static class PelneRix
    {
        public static int Run(string[] args)
        {
            // The counts are exact, so "form" with one argument missing, or with one too many,
            // falls through to the usage line.
            if (args.Length == 4 && args[0] == "form")
                return Form(args[1], args[2], args[3]);
            if (args.Length == 2 && args[0] == "firmware")
                return Firmware(args[1]);
            Console.Error.WriteLine("usage: PelneRix form <formDir> <form> <dataFile> | firmware <file.ldr>");
            return 2;
        }

        static int Form(string formDir, string form, string dataFile)
        {
            // The Application is created on this STA thread, and app.Run shows the window and
            // pumps its messages until the application shuts down, so Join blocks for as long as
            // the window is open.
            var thread = new Thread(() =>
            {
                var app = new System.Windows.Application();
                // The path is made absolute first because Path.GetDirectoryName("data.xml") gives
                // an empty string, while the full path gives the current folder.
                var window = new UserFormWindow(new List<ScriptObject>(), form, formDir, Path.GetDirectoryName(Path.GetFullPath(dataFile)));
                window.OpenFile(dataFile);
                app.Run(window);
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            return 0;
        }

        static int Firmware(string ldrFile)
        {
            // The same prefix list goes to the scanner here and to the loader in
            // StartFirmwareLoader.
            var filter = new List<string> { "SPI-", "BF-" };
            DallenoDeviceInfo device = null;
            var scanner = new MsUdpScanner(filter, 8001);
            // device ?? d keeps the first unit reported, so later answers from other units don't
            // replace it.
            scanner.DeviceDetected = d => device = device ?? d;
            // At most ten searches, 300 ms apart (about 3 s in all), and the loop stops early once
            // a unit has answered.
            for (int i = 0; i < 10 && device == null; i++)
            {
                scanner.SendOutSearch();
                Thread.Sleep(300);
            }
            scanner.ShutDown();
            if (device == null)
            {
                Console.Error.WriteLine("no unit answered");
                return 1;
            }
            Console.WriteLine("found " + device.DisplayString);

            var ended = new ManualResetEventSlim();
            var loader = new FirmwareLoader(device, ok => Console.WriteLine("connection screen"));
            loader.StatusMessageUpdater += (s, msg) => Console.WriteLine(msg);
            loader.ProgressValueUpdater += (s, value) => Console.WriteLine(value + "%");
            // Either event releases the wait, so both a finished update and an interrupted one end
            // it.
            loader.DisplayMessageWhenDone += (s, ok) => ended.Set();
            loader.FirmwareUpdateInterrupted += (s, e) => ended.Set();
            // The wait is inside the using block, so the image stream stays open until the update
            // ends or the two minutes run out.
            using (Stream ldr = new MemoryStream(File.ReadAllBytes(ldrFile)))
            {
                loader.StartFirmwareLoader(ldr, filter);
                ended.Wait(TimeSpan.FromMinutes(2));
            }
            // The outcome comes from IsLoaderProcessComplete, not from the wait, so a wait that
            // timed out reports "update failed" unless the loader has finished.
            Console.WriteLine(loader.IsLoaderProcessComplete ? "update complete" : "update failed");
            return loader.IsLoaderProcessComplete ? 0 : 1;
        }
    }
}
