using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using DorroNix;
using MMessageBox;
using PelroTo;
using Xunit;

namespace Tests
{
    // PelroTo started as the host starts it, on a command folder with Action HeatRun and DorroNix's
    // simulator, with the heat-run form driven through its buttons. Message boxes are answered as an
    // operator would (first button).
    public class frmHeatRunSim : IDisposable
    {
        private const string c_strCmd =
            "<?xml version=\"1.0\" encoding=\"utf-8\"?><MTOCommand><Language>en-US</Language><Version>1.10</Version>" +
            "<SeqNum>1</SeqNum><MTOModel>3XX</MTOModel><XfrmrStd>ANSI</XfrmrStd><Action>HeatRun</Action>" +
            "<TestType>Full</TestType><Simulator>1</Simulator><Settings><MaxCurrent>10</MaxCurrent>" +
            "<LastDigitPct>False</LastDigitPct><ResStabLevel>99.9</ResStabLevel><ResTimLim>{0}</ResTimLim>" +
            "<AutoPgmClose>False</AutoPgmClose><HeatRunDuration>2</HeatRunDuration><HeatRunInterval>10</HeatRunInterval>" +
            "<Automatic>{1}</Automatic></Settings><Data><VectorGroup>Dyn1</VectorGroup><HWinding>H1-H2</HWinding>" +
            "<HWinding>H2-H3</HWinding><HWinding>H3-H1</HWinding><XWinding>X1-X0</XWinding><XWinding>X2-X0</XWinding>" +
            "<XWinding>X3-X0</XWinding></Data></MTOCommand>";
        // a two-minute heat run needs the config's shortest duration lowered
        private const string c_strCfg = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><MTO3xx><HeatRunDuration>10</HeatRunDuration>" +
            "<HeatRunInterval>15</HeatRunInterval><Automatic>AUTOMATIC</Automatic><HeatRunDurationMin>1</HeatRunDurationMin></MTO3xx>";

        protected readonly string m_strDir = Path.Combine(Path.GetTempPath(), "hr" + Guid.NewGuid().ToString("N"));
        protected frmHeatRun m_frm;
        protected readonly List<string> m_lDialogs = new List<string>();
        private Thread m_thMain;
        private System.Threading.Timer m_tmrAnswer;
        private readonly HashSet<Form> m_hsAnswered = new HashSet<Form>();

        public frmHeatRunSim()
        {
            Directory.CreateDirectory(m_strDir);
            clsLibMain.s_clsSim = new clsSimulate();
            // started from its folder; PictureBox.Load opens MTOImage\<name>.bmp as that literal
            // name under Mono, so cp puts copies there as PelroTo.csproj does beside the program
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            foreach (string strBmp in Directory.GetFiles("MTOImage", "*.bmp"))
            {
                string strLiteral = "MTOImage\\" + Path.GetFileName(strBmp);
                if (!File.Exists(strLiteral)) Process.Start("cp", "\"" + strBmp + "\" \"" + strLiteral + "\"").WaitForExit();
            }
        }

        // Program.Main on the command folder, until the form idles connected to the simulator
        protected void vStart(string strMode, uint uiResTimLim = 2)
        {
            // alone, as on the instrument PC: message boxes take the first open form as the form to
            // drop from top-most, so forms other tests of this process left open go
            foreach (Form frm in Application.OpenForms.Cast<Form>().ToArray()) frm.Dispose();
            File.WriteAllText(strFile("Command.xml"), string.Format(c_strCmd, uiResTimLim, strMode));
            File.WriteAllText(strFile("MTOConfig.xml"), c_strCfg);
            m_tmrAnswer = new System.Threading.Timer(vAnswer_dialogs, null, 200, 200);
            MethodInfo miMain = typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            m_thMain = new Thread(() => miMain.Invoke(null, new object[] { new string[] { m_strDir } }));
            m_thMain.SetApartmentState(ApartmentState.STA);
            m_thMain.Start();

            Assert.True(bWait_for(() => (m_frm = Application.OpenForms.OfType<frmHeatRun>().FirstOrDefault()) != null, 30));
            Assert.True(bWait_for(() => tGet<bool>("m_bIdle"), 120));
        }

        protected string strFile(string strName)
        {
            return Path.Combine(m_strDir, strName);
        }

        protected T tGet<T>(string strField)
        {
            return (T)typeof(frmHeatRun).GetField(strField, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(m_frm);
        }

        protected static object oField(object obj, string strField)
        {
            return obj.GetType().GetField(strField, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(obj);
        }

        // a button of the form pressed by the operator
        protected void vClick(string strButton)
        {
            Button btn = tGet<Button>(strButton);
            m_frm.Invoke(new Action(btn.PerformClick));
        }

        // a form handler that has no button behind it (a label click, the test clock)
        protected void vCall(string strHandler, int iTimes = 1)
        {
            MethodInfo mi = typeof(frmHeatRun).GetMethod(strHandler, BindingFlags.NonPublic | BindingFlags.Instance);
            m_frm.Invoke(new Action(() =>
            {
                for (int i = 0; i < iTimes; i++) mi.Invoke(m_frm, new object[] { null, EventArgs.Empty });
            }));
        }

        // the heat-run clock (tmrTestTime ticks every 0.1 s) moved on by that many seconds
        protected void vAdvance_clock(int iSeconds)
        {
            vCall("tmrTestTime_Tick", iSeconds * 10);
        }

        protected static bool bWait_for(Func<bool> fnDone, int iSeconds)
        {
            DateTime dtEnd = DateTime.Now.AddSeconds(iSeconds);
            while (DateTime.Now < dtEnd)
            {
                if (fnDone()) return true;
                Thread.Sleep(100);
            }
            return fnDone();
        }

        // "Save results and exit" closes the form and ends Program.Main
        protected void vSave_and_exit()
        {
            Assert.True(bWait_for(() => tGet<bool>("m_bResistanceThreadDone") && tGet<Button>("btnTest").Enabled, 60));
            vClick("btnTest");
            Assert.True(m_thMain.Join(60000));
        }

        protected XmlDocument xdData()
        {
            XmlDocument xd = new XmlDocument();
            xd.Load(strFile("Data.xml"));
            return xd;
        }

        private void vAnswer_dialogs(object o)
        {
            Form[] afrm;
            try { afrm = Application.OpenForms.Cast<Form>().ToArray(); }
            catch (InvalidOperationException) { return; }

            foreach (Form frm in afrm)
            {
                if (!(frm is MMsgBox) || !frm.IsHandleCreated) continue;
                string strText = (string)oField(frm, "m_strMsg");
                // a message box is answered once its Load has put the message in
                if (((Label)oField(frm, "lblMessage")).Text != strText) continue;
                lock (m_hsAnswered) if (!m_hsAnswered.Add(frm)) continue;
                lock (m_lDialogs) m_lDialogs.Add(frm.GetType().Name + ": " + strText);
                Button btn = (Button)oField(frm, "btn1");
                frm.BeginInvoke(new Action(btn.PerformClick));
            }
        }

        protected bool bShown(string strDialog)
        {
            lock (m_lDialogs) return m_lDialogs.Exists(s => s.StartsWith(strDialog));
        }

        public virtual void Dispose()
        {
            if (m_thMain != null && m_thMain.IsAlive)
            {
                try { m_frm.Invoke(new Action(m_frm.Close)); } catch (Exception) { }
                m_thMain.Join(60000);
            }
            if (m_tmrAnswer != null) m_tmrAnswer.Dispose();
            typeof(Program).GetField("OnFormTopMost", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Program.s_eMTOModel = eMTOModel.MODEL_MTO_UNKNOWN;
            Program.s_eMTOType = eMTOType.MTO_3XX;
            Program.m_bCancelTest = false;
            Program.m_bXfrmrCharged = false;
            Program.s_bUseFW = false;
            clsLibMain.s_clsSim = new clsSimulate();
            try { Directory.Delete(m_strDir, true); } catch (IOException) { }
        }
    }
}
