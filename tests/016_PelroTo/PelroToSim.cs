/*
 * Puts PelroTo's static program state into a known condition for a test, using a fresh temporary
 * folder and the simulator. Dispose puts in a new simulator, clears the cancel flag and deletes
 * the folder. The state is static and shared by every test, so each instance sets all of it again
 * rather than relying on what an earlier test left.
 */
using System;
using System.IO;
using DorroNix;
using PelroTo;

namespace Tests
{
    // PelroTo's shared objects as Program.Main creates them, on a fresh command/data folder, with
    // DorroNix's simulator on (Simulator 1 in Command.xml) and a 3XX instrument.
    public class PelroToSim : IDisposable
    {
        /// <summary>
        /// A new GUID per instance gives every fixture its own folder; the "N" format is 32 hex
        /// digits with no hyphens.
        /// </summary>
        protected readonly string m_strDir = Path.Combine(Path.GetTempPath(), "pel" + Guid.NewGuid().ToString("N"));

        public PelroToSim()
        {
            Directory.CreateDirectory(m_strDir);
            clsLibMain.s_clsSim = new clsSimulate();
            clsLibMain.s_clsSim.m_iSimulate = 1;
            clsLibMain.s_clsSim.m_strAction = clsCmdFile.c_strActionResMeas;
            Program.s_strCmdDataFilePath = m_strDir;
            Program.s_clsCF = new clsCmdFile(m_strDir);
            Program.s_clsCF.m_strAction = clsCmdFile.c_strActionResMeas;
            Program.vCreate_objects("en-US");
            Program.s_clsCfg.bRead();
            Program.s_eMTOModel = eMTOModel.MODEL_MTO_300;
            Program.s_eMTOType = eMTOType.MTO_3XX;
            Program.m_bCancelTest = false;
            Program.m_bXfrmrCharged = false;
        }

        public virtual void Dispose()
        {
            clsLibMain.s_clsSim = new clsSimulate();
            Program.m_bCancelTest = false;
            // Deleting can throw IOException while a file in the folder is still open; that error
            // is ignored so disposal goes on.
            try { Directory.Delete(m_strDir, true); } catch (IOException) { }
        }
    }
}
