using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using CmnGeneral;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Tests
{
    /// <summary>
    /// Starts the stand-in programs from stubs/, which the test project copies beside itself.
    /// </summary>
    internal static class StandIns
    {
        public static string PathOf(string exeName)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exeName);
        }

        /// <summary>
        /// The helper program, as the loader starts it: it hosts the sync operations on the pipe.
        /// </summary>
        public static Process StartHelper(string pipeName)
        {
            var args = new JObject { ["PipeName"] = pipeName, ["InstallFolder"] = Path.GetTempPath() };
            return Process.Start(new ProcessStartInfo(PathOf("PrilelixDatabaseUtility.exe"), _CommandLineExtensions.QuoteArgument(args.ToString(Formatting.None))) { UseShellExecute = false });
        }

        /// <summary>
        /// The sync web server on a free port of 127.0.0.1, serving the folder; returns its URL.
        /// </summary>
        public static Process StartSyncServer(string folder, out string url)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            url = "http://127.0.0.1:" + port + "/";
            var server = Process.Start(new ProcessStartInfo(PathOf("PrilelixSyncServer.exe"), url + " " + folder) { UseShellExecute = false, RedirectStandardOutput = true });
            string line = server.StandardOutput.ReadLine();
            if (line == null || !line.StartsWith("Listening on"))
                throw new Exception("The sync server stand-in did not start: " + line);
            return server;
        }

        public static void Stop(Process process)
        {
            if (!process.HasExited)
                process.Kill();
            process.WaitForExit(5000);
            process.Dispose();
        }
    }
}
