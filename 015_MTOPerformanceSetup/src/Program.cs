/**************************************************************************
Filename:       Program.cs

Description:    Start of MTOPerformanceSetup, which PelroTo runs as
                MTOPerformanceSetup.exe "<data folder>" [-MWA -On].
                Reads the adapter list in the data folder (migrating a
                legacy MTO_TCPIPConfig.txt), turns the MTO on through the MWA
                when asked, writes the list back and exits with an
                eProgramExitCodes value.
***************************************************************************/
using System;
using DorroNix;

namespace MTOPerformanceSetup
{
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            eProgramExitCodes eExit = eProgramExitCodes.NONE;
            string strPath = (args.Length > 0) ? args[0] : Environment.CurrentDirectory;
            clsTCPIPConfig clsTCPIPCfg = new clsTCPIPConfig(strPath);

            clsTCPIPCfg.bRead();
            if ((Array.IndexOf(args, "-MWA") > 0) && (Array.IndexOf(args, "-On") > 0))
            {
                clsMWA clsMwa = new clsMWA(false);
                if (clsMwa.eTurn_on_MTO() == clsMWA.eMWAConnSts.CONNECTED)
                {
                    eExit = eProgramExitCodes.MWA_MTO_RESTARTED;
                }
            }
            clsTCPIPCfg.bWrite();
            return (int)eExit;
        }
    }
}
