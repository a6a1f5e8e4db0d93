/*
 * Starts the IPSC controller stand-in: IPSCDevice.exe [link, default /dev/ttyUSB9] [I_LOCK_MISSING]
 * and runs it until Enter is pressed or standard input closes. A client in another process opens
 * the port when started with MONO_CONFIG set to the file it names (see clsIPSCDevice).
 */
using System;

namespace IPSCDevice
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            clsIPSCDevice dev = new clsIPSCDevice(args.Length > 0 ? args[0] : "/dev/ttyUSB9");
            dev.m_bInterlockOk = Array.IndexOf(args, "I_LOCK_MISSING") < 0;
            dev.m_twLog = Console.Out;
            dev.vStart();
            string strCfg = clsIPSCDevice.strWrite_mono_config(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ipsc-mono.config"));
            Console.WriteLine("IPSC stand-in on " + (args.Length > 0 ? args[0] : "/dev/ttyUSB9") + "; start the client with MONO_CONFIG=" + strCfg + "; Enter stops it");
            Console.In.ReadLine();
            dev.vStop();
            return 0;
        }
    }
}
