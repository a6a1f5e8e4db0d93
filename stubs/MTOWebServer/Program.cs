/*
 * Starts the instrument web server stand-in: MTOWebServer.exe [port, default 8080] [reply delay in ms,
 * default 0] on 127.0.0.1,
 * until Enter is pressed or standard input closes.
 */
using System;

namespace MTOWebServer
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            clsMTOWebServer srv = new clsMTOWebServer();
            srv.m_iDelayMs = args.Length > 1 ? int.Parse(args[1]) : 0;
            int iPort = srv.iStart(args.Length > 0 ? int.Parse(args[0]) : 8080);
            Console.WriteLine("MTO web server stand-in on 127.0.0.1:" + iPort + "; Enter stops it");
            Console.In.ReadLine();
            srv.vStop();
            Console.WriteLine(srv.m_iRequests + " requests");
            return 0;
        }
    }
}
