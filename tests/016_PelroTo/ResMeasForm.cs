/*
 * Runs PelroTo's real Main on a separate STA thread and drives its frmExtTest form from the test
 * thread. It polls with vWait and reads private fields by reflection through Invoke on the UI
 * thread. The order is: vWrite_cmd (and optionally vWrite_config) prepares the folder, vStart
 * launches Main and finds the form, and the click, pick, type and answer helpers act on it.
 * vWait_exit or Dispose ends the run. Dispose keeps closing forms until Main's thread ends, then
 * restores the static state and the working folder.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DorroNix;
using MMessageBox;
using PelroTo;

namespace Tests
{
    // The ResMeas start as a user makes it: a command folder with Command.xml, PelroTo's Main on its own UI
    // thread with the program folder as working folder, DorroNix's simulator on. The test clicks the form's
    // controls on the UI thread and answers its dialogs.
    public class ResMeasForm : IDisposable
    {
        /// <summary>
        /// Unique per instance, so a test's Command.xml, Data.xml and logs never mix with another
        /// test's.
        /// </summary>
        protected readonly string m_strDir = Path.Combine(Path.GetTempPath(), "rm" + Guid.NewGuid().ToString("N"));
        protected frmExtTest m_frm;
        /// <summary>
        /// Stays -1 until Main returns on the UI thread; it is then Main's exit code.
        /// </summary>
        protected int m_iExit = -1;
        private Thread m_thUI;
        /// <summary>
        /// Captured at construction so Dispose can restore the working folder the constructor
        /// changes.
        /// </summary>
        private readonly string m_strOrgDir = Environment.CurrentDirectory;

        public ResMeasForm()
        {
            Directory.CreateDirectory(m_strDir);
            clsLibMain.s_clsSim = new clsSimulate();
            Program.s_eMTOModel = eMTOModel.MODEL_MTO_UNKNOWN;
            Program.s_clsMWA = null;
            Program.m_bCancelTest = false;
            Program.m_bXfrmrCharged = false;
            // the program reads MTOImage, MTOLanguage and MTOPerformanceSetup.exe from its own folder
            Environment.CurrentDirectory = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                "..", "..", "..", "..", "016_PelroTo", "bin", "Debug", "net48"));
        }

        /// <summary>
        /// strTaps is split on '|': "H,1,2|1,2N" gives TapTestSeq "H,1,2" and TapTestDesc "1,2N",
        /// and "" leaves both empty. Each comma-separated entry of strH and strX becomes one
        /// winding element, so an empty list still writes one empty element. strSettings is
        /// appended raw after the fixed settings.
        /// </summary>
        protected void vWrite_cmd(string strTaps = "", string strH = "H1-H2,H2-H3,H3-H1", string strX = "X1-X0,X2-X0,X3-X0",
                                  string strSettings = "", string strModel = "3XX", string strAction = "ResMeas", int iSim = 1)
        {
            string strWind = "";
            foreach (string s in strH.Split(',')) strWind += "<HWinding>" + s + "</HWinding>";
            foreach (string s in strX.Split(',')) strWind += "<XWinding>" + s + "</XWinding>";
            string[] astrTaps = strTaps.Split('|');
            File.WriteAllText(Path.Combine(m_strDir, "Command.xml"),
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><MTOCommand><Language>en-US</Language><Version>1.10</Version>" +
                "<SeqNum>1</SeqNum><MTOModel>" + strModel + "</MTOModel><XfrmrStd>ANSI</XfrmrStd><Action>" + strAction + "</Action>" +
                "<TestType>Full</TestType><Simulator>" + iSim + "</Simulator><Settings><MaxCurrent>10</MaxCurrent>" +
                "<LastDigitPct>False</LastDigitPct><ResStabLevel>99.9</ResStabLevel><ResTimLim>2</ResTimLim>" +
                "<AutoPgmClose>False</AutoPgmClose><AutoDataRec>False</AutoDataRec>" + strSettings + "</Settings>" +
                "<Data><VectorGroup>Dyn1</VectorGroup>" + strWind + "<TapTestSeq>" + astrTaps[0] + "</TapTestSeq>" +
                "<TapTestDesc>" + (astrTaps.Length > 1 ? astrTaps[1] : "") + "</TapTestDesc></Data></MTOCommand>");
        }

        // MTOConfig.xml as the program writes it, with the changes made
        protected void vWrite_config(Action<clsConfig> aChange)
        {
            // The change runs between bRead and bWrite, so the written file keeps everything else
            // that was read.
            clsConfig cfg = new clsConfig();
            cfg.CmdDataFilePath = m_strDir;
            cfg.bRead();
            aChange(cfg);
            cfg.bWrite();
        }

        // Main as the start runs it; returns once the form is up and idle.
        protected void vStart(bool bWaitIdle = true)
        {
            // Main is non-public, so it is found by reflection. It is called with the command
            // folder as its only argument.
            MethodInfo miMain = typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            m_thUI = new Thread(() => { m_iExit = (int)miMain.Invoke(null, new object[] { new[] { m_strDir } }); });
            // Windows Forms needs a single-threaded apartment for its UI thread and common
            // dialogs.
            m_thUI.SetApartmentState(ApartmentState.STA);
            m_thUI.Start();
            // The assignment inside the predicate is what sets m_frm once the form is visible and
            // has a handle.
            vWait(() => (m_frm = (frmExtTest)frmOpen(typeof(frmExtTest))) != null, 30, "form");
            // Callers pass false when a dialog comes up before the form becomes idle.
            if (bWaitIdle) vWait(() => Get<bool>("m_bConnected") && Get<bool>("m_bIdle"), 60, "idle");
        }

        protected static Form frmOpen(Type t)
        {
            foreach (Form frm in afrmOpen())
            {
                // Only the exact type matches, not subclasses. It must also be visible, have a
                // handle and not be disposed, so Invoke and BeginInvoke on it can work.
                if (frm.GetType() == t && frm.Visible && frm.IsHandleCreated && !frm.IsDisposed) return frm;
            }
            return null;
        }

        // the open forms, read while other threads may open and close them
        private static Form[] afrmOpen()
        {
            // Copying OpenForms while the UI thread opens or closes forms can throw; the loop
            // retries until it gets a consistent snapshot.
            while (true)
            {
                try
                {
                    FormCollection fc = Application.OpenForms;
                    Form[] afrm = new Form[fc.Count];
                    for (int i = 0; i < afrm.Length; i++) afrm[i] = fc[i];
                    return afrm;
                }
                catch (Exception e) when (e is InvalidOperationException || e is ArgumentException) { }
            }
        }

        protected T Get<T>(string strField, object obj = null)
        {
            obj = obj ?? m_frm;
            object o = null;
            // Only instance fields declared on the object's runtime type are found, not private
            // fields of a base class. When obj is not a Control, the read is marshalled through
            // m_frm.
            FieldInfo fi = obj.GetType().GetField(strField, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            ((Control)(obj is Control ? obj : m_frm)).Invoke((MethodInvoker)(() => o = fi.GetValue(obj)));
            // A boxed value type unboxes only to its exact type, so an int field needs Get<int>.
            return (T)o;
        }

        protected void vOn_ui(Control ctrl, Action a)
        {
            ctrl.Invoke((MethodInvoker)(() => a()));
        }

        protected void vClick(string strCtrl)
        {
            Control ctrl = Get<Control>(strCtrl);
            // The click waits up to 60 s until no button handler is running and the control is
            // enabled.
            vWait(() => !Get<bool>("m_bBtnPressInProgress") && !Get<bool>("m_bBtnCancelInProgress") && ctrl.Enabled, 60, strCtrl + " enabled");
            // BeginInvoke returns at once, so a handler that opens a modal dialog doesn't block
            // the test thread, which must then answer that dialog.
            m_frm.BeginInvoke((MethodInvoker)(() => ((Button)ctrl).PerformClick()));
        }

        // a control event the Designer wires (picture boxes, keys), raised on the UI thread
        protected void vRaise(string strHandler, EventArgs e)
        {
            MethodInfo mi = typeof(frmExtTest).GetMethod(strHandler, BindingFlags.NonPublic | BindingFlags.Instance);
            // The form is passed as sender, with the given event arguments.
            vOn_ui(m_frm, () => mi.Invoke(m_frm, new object[] { m_frm, e }));
        }

        // the user picks an item of the open list (ctrlSelectItem) or types a value (ctrlSelectValue) and presses Enter
        protected void vPick(string strItem)
        {
            vWait(() => Get<ctrlSelectItem>("m_ctrlSelItem") != null && Get<ctrlSelectItem>("m_ctrlSelItem").Parent != null, 10, "list");
            // The ListBox is taken to be the control's first child.
            ListBox lst = (ListBox)Get<ctrlSelectItem>("m_ctrlSelItem").Controls[0];
            // IndexOf gives -1 for an item not in the list, which clears the selection before
            // Enter is pressed.
            vOn_ui(m_frm, () => { lst.SelectedIndex = lst.Items.IndexOf(strItem); vPress(lst, Keys.Return); });
        }

        protected void vType(string strValue)
        {
            vWait(() => Get<ctrlSelectValue>("m_ctrlSelValue") != null && Get<ctrlSelectValue>("m_ctrlSelValue").Parent != null, 10, "value");
            ctrlSelectValue val = Get<ctrlSelectValue>("m_ctrlSelValue");
            vOn_ui(m_frm, () =>
            {
                foreach (Control c in val.Controls)
                {
                    foreach (Control t in c.Controls)
                    {
                        // Every TextBox two levels below the control gets the value.
                        if (t is TextBox) t.Text = strValue;
                    }
                }
                vPress(val, Keys.Return);
            });
        }

        private static void vPress(Control ctrl, Keys key)
        {
            Message msg = Message.Create(ctrl.Handle, 0x0100, (IntPtr)key, IntPtr.Zero);
            // PreProcessMessage handles the key directly on the calling UI thread rather than
            // through the message queue.
            ctrl.PreProcessMessage(ref msg);
        }

        protected string strText(eLanguageID id) => Program.s_clsLang.strGet_text(id);

        // waits until the Test button offers the next step, then presses it
        protected void vPress_test(eLanguageID idNext, int iSeconds = 60)
        {
            Button btn = Get<Button>("btnTest");
            // The timeout message names both the expected text and the button's current text.
            vWait(() => btn.Text == strText(idNext) && btn.Enabled, iSeconds, "Test button shows " + strText(idNext) + ", is " + btn.Text);
            vClick("btnTest");
        }

        // answers the next dialog of type t with its button field strButton
        protected string strAnswer(Type t, string strButton, int iSeconds = 30)
        {
            Form frm = null;
            string strMsg = "";
            vWait(() => (frm = frmOpen(t)) != null, iSeconds, t.Name);
            vOn_ui(frm, () =>
            {
                // The texts are collected before the click, because the click closes the dialog.
                strMsg = strTexts(frm);
                ((Button)t.GetField(strButton, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(frm)).PerformClick();
            });
            return strMsg;
        }

        private static string strTexts(Control ctrl)
        {
            string str = "";
            // Depth first: each control's text and a newline, then the texts of its children.
            foreach (Control c in ctrl.Controls) str += c.Text + "\n" + strTexts(c);
            return str;
        }

        protected static void vWait(Func<bool> bDone, int iSeconds, string strWhat)
        {
            // Polls every 100 ms. The predicate is checked before the deadline, so a condition
            // that is already true never times out.
            DateTime dtEnd = DateTime.Now.AddSeconds(iSeconds);
            while (!bDone())
            {
                if (DateTime.Now > dtEnd) throw new TimeoutException(strWhat);
                Thread.Sleep(100);
            }
        }

        // the form has closed and Main returned
        protected void vWait_exit(int iSeconds = 60)
        {
            // Join takes milliseconds: the default 60 gives 60000.
            Assert_joined(m_thUI.Join(iSeconds * 1000));
        }

        private static void Assert_joined(bool b)
        {
            if (!b) throw new TimeoutException("Main did not return");
        }

        protected string strFile(string strName) => File.ReadAllText(Path.Combine(m_strDir, strName));

        public virtual void Dispose()
        {
            if (m_thUI != null && m_thUI.IsAlive)
            {
                // cancel a running test, then close, refusing to save and closing any dialog still up
                Program.m_bCancelTest = true;
                // A timeout, or a form already gone, must not stop the close loop below.
                try
                {
                    vWait(() => !Program.m_bXfrmrCharged, 30, "discharge");
                    // a button's handler that is still running must end before the form closes
                    vWait(() => !Get<bool>("m_bBtnPressInProgress") && !Get<bool>("m_bBtnCancelInProgress"), 60, "button handlers");
                }
                catch (Exception e) when (e is TimeoutException || e is InvalidOperationException) { }
                DateTime dtEnd = DateTime.Now.AddSeconds(180);
                DateTime dtClose = DateTime.MinValue;
                // Each pass waits 500 ms for Main's thread, for up to 180 s. Dialogs are closed on
                // every pass. m_frm is closed on the first pass, because dtClose starts at
                // MinValue, and then again at most every 30 s.
                while (!m_thUI.Join(500) && DateTime.Now < dtEnd)
                {
                    foreach (Form frm in afrmOpen())
                    {
                        if (frm != null && frm.IsHandleCreated && !frm.IsDisposed && (frm != m_frm || DateTime.Now > dtClose))
                        {
                            // BeginInvoke keeps a modal loop from blocking this thread. A handle
                            // destroyed between the check and the call throws
                            // InvalidOperationException, which is ignored.
                            try { frm.BeginInvoke((MethodInvoker)(() => frm.Close())); } catch (InvalidOperationException) { }
                        }
                    }
                    if (DateTime.Now > dtClose) dtClose = DateTime.Now.AddSeconds(30);
                }
            }
            // Clears the static field, so whatever this run attached to it does not carry over
            // into the next test.
            typeof(Program).GetField("OnFormTopMost", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            clsLibMain.s_clsSim = new clsSimulate();
            Program.m_bCancelTest = false;
            // Restores the working folder the constructor changed, before the folder is deleted.
            Environment.CurrentDirectory = m_strOrgDir;
            try { Directory.Delete(m_strDir, true); } catch (IOException) { }
        }
    }
}
