/*
 * Opens frmDryOut on its own STA thread and drives it the way a user would. Clicks are posted to
 * the UI thread, values are read there through Invoke, and private fields are read and set by
 * reflection from the test thread. Every wait polls a condition against a deadline, because a
 * click only queues a message and the form works on its own. The constructor and Dispose reset the
 * static Program and simulator state and the process's current directory, which all tests in the
 * process share. After the form closes, the tests read Data.xml, DataReady.txt, the DataDryOut
 * file and the command and config files left in the temporary folder.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using DorroNix;
using PelroTo;
using Xunit;

namespace Tests
{
    // The dry-out form as PelroTo.exe opens it for Action DryOut: started from the program folder on a
    // command folder made from sample/DryOut, DorroNix's simulator on, the form on its own UI thread.
    // A dry-out counts minutes of the clock; "minutes pass" moves the form's time reference back.
    public class DryOutTests : IDisposable
    {
        private readonly string m_strDir = Path.Combine(Path.GetTempPath(), "dry" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Saved because the constructor changes the process-wide current directory; Dispose puts
        /// it back.
        /// </summary>
        private readonly string m_strCwd = Directory.GetCurrentDirectory();
        private frmDryOut m_frm;
        private Thread m_thread;

        /// <summary>
        /// Four levels above the test output folder, where 016_PelroTo and its samples lie.
        /// </summary>
        private static readonly string s_strRoot = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..");

        public DryOutTests()
        {
            Directory.CreateDirectory(m_strDir);
            Directory.SetCurrentDirectory(Path.Combine(s_strRoot, "016_PelroTo", "bin", "Debug", "net48"));
            // A fresh simulator for each test, so nothing one test set on it reaches the next.
            clsLibMain.s_clsSim = new clsSimulate();
            Program.m_bCancelTest = false;
            Program.m_bXfrmrCharged = false;
            Program.s_eMTOModel = eMTOModel.MODEL_MTO_UNKNOWN;
        }

        public void Dispose()
        {
            // Only a form still running needs stopping: tests that save and exit have already
            // ended the thread, and the temperature test never starts one.
            if (m_thread != null && m_thread.IsAlive)
            {
                // The cancel flag and the measurement flag stop the work first. Close is then
                // posted to the form's own thread, since WinForms controls belong to the thread
                // that made them, and the join waits up to 60 s for Application.Run to return.
                Program.m_bCancelTest = true;
                if (Field<clsMeasResistance>("m_clsMeasRes") != null)
                {
                    Field<clsMeasResistance>("m_clsMeasRes").m_bMeasureResistance = false;
                }
                m_frm.BeginInvoke((MethodInvoker)m_frm.Close);
                m_thread.Join(60000);
            }
            // The private static OnFormTopMost is set back to null by reflection, so nothing this
            // form left there reaches the next test.
            typeof(Program).GetField("OnFormTopMost", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            clsLibMain.s_clsSim = new clsSimulate();
            Program.m_bCancelTest = false;
            // the dry-out form's constructor sets it for its process: the other forms' tests start without it
            Program.s_bUseStop = false;
            Directory.SetCurrentDirectory(m_strCwd);
            // A delete that fails with IOException is ignored, so cleanup never fails a test.
            try { Directory.Delete(m_strDir, true); } catch (IOException) { }
        }

        // Command.xml of sample/DryOut with some settings changed, then what Program.Main does
        private void vSetup_program(string strDataFileType, string[] astrSettings)
        {
            XmlDocument xd = new XmlDocument();
            xd.Load(Path.Combine(s_strRoot, "016_PelroTo", "sample", "DryOut", "Command.xml"));
            // astrSettings holds pairs: an element name under Settings, then its value, so {
            // "Material", "Aluminum" } sets Settings/Material. Each name must exist in the sample
            // file, and the array needs an even length.
            for (int i = 0; i < astrSettings.Length; i += 2)
            {
                xd.SelectSingleNode("/MTOCommand/Settings/" + astrSettings[i]).InnerText = astrSettings[i + 1];
            }
            xd.Save(Path.Combine(m_strDir, "Command.xml"));

            Program.s_strCmdDataFilePath = m_strDir;
            Program.s_clsCF = new clsCmdFile(m_strDir);
            Assert.True(Program.s_clsCF.bRead(), Program.s_clsCF.m_strErr);
            // The objects are created with the command file's language; then the config gets the
            // dry-out file type and is written back.
            Program.vCreate_objects(Program.s_clsCF.m_strLanguage);
            // MTOConfig.xml of the command folder, as a user sets the dry-out file type in it
            Program.s_clsCfg.bRead();
            Program.s_clsCfg.m_strDryOutDataFileType = strDataFileType;
            Program.s_clsCfg.bWrite();
            // The simulator is given the command file's simulate mode and action.
            clsLibMain.s_clsSim.m_iSimulate = Program.s_clsCF.m_iSimulateMode;
            clsLibMain.s_clsSim.m_strAction = Program.s_clsCF.m_strAction;
        }

        private void vStart(string strDataFileType = "XML", params string[] astrSettings)
        {
            vSetup_program(strDataFileType, astrSettings);
            // The UI thread sets this event right after the form is built.
            ManualResetEvent evCreated = new ManualResetEvent(false);
            m_thread = new Thread(() =>
            {
                m_frm = new frmDryOut(Program.s_clsCF);
                evCreated.Set();
                Application.Run(m_frm);
            });
            // The thread that runs the WinForms message loop must be in a single-threaded
            // apartment.
            m_thread.SetApartmentState(ApartmentState.STA);
            m_thread.Start();
            // Returns once m_frm is set. The wait below checks m_bConnected first, so Invoke on
            // the form is reached only after the form reports a connection.
            evCreated.WaitOne();
            // connected to the instrument: the Start button is enabled
            vWait(() => Field<bool>("m_bConnected") && Ui(() => Ctrl<Button>("btnTest").Enabled), 60);
        }

        private T Field<T>(string strName)
        {
            // Reads a private instance field of the form straight from the test thread, without
            // going through the UI thread; a misspelled name gives a NullReferenceException.
            return (T)typeof(frmDryOut).GetField(strName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m_frm);
        }

        private void vSet_field(string strName, object oValue)
        {
            typeof(frmDryOut).GetField(strName, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(m_frm, oValue);
        }

        private T Ui<T>(Func<T> f)
        {
            // Invoke runs f on the UI thread and blocks until it returns, so the result shows the
            // form's state at that moment.
            return (T)m_frm.Invoke(f);
        }

        private T Ctrl<T>(string strName) where T : Control
        {
            // Searches all nested controls and takes the first match; a missing name throws.
            return (T)m_frm.Controls.Find(strName, true)[0];
        }

        // a click as the user gives it, on the UI thread; buttons through PerformClick
        private void vClick(string strName)
        {
            // BeginInvoke returns at once, so the caller must wait for the click's effect; the
            // control is looked up on the UI thread as well.
            m_frm.BeginInvoke((MethodInvoker)(() => vClick(Ctrl<Control>(strName))));
        }

        private static void vClick(Control ctrl)
        {
            if (ctrl is Button)
            {
                ((Button)ctrl).PerformClick();
            }
            else
            {
                // Any other control gets its protected OnClick called by reflection, which raises
                // Click as a real click would.
                typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ctrl, new object[] { EventArgs.Empty });
            }
        }

        private static void vWait(Func<bool> fDone, int iSeconds)
        {
            DateTime dtEnd = DateTime.Now.AddSeconds(iSeconds);
            // The condition is checked before the deadline, so one that already holds returns at
            // once. Otherwise it is checked every 200 ms, and the test fails with "timed out"
            // after iSeconds.
            while (!fDone())
            {
                Assert.True(DateTime.Now < dtEnd, "timed out");
                Thread.Sleep(200);
            }
        }

        // the value picker that a setting button opens: a value typed in, then its save mark
        private void vPick_value(string strButton, string strValue)
        {
            vClick(strButton);
            // The picker's save mark appears once the picker is open; exactly one must exist.
            vWait(() => Ui(() => m_frm.Controls.Find("pbCloseSave", true).Length == 1), 10);
            Ui(() =>
            {
                // The typed value and the save click run in one Invoke, so the picker cannot
                // change between them; the lambda returns true only because Ui needs a result.
                m_frm.Controls.Find("txtNumber", true)[0].Text = strValue;
                vClick(m_frm.Controls.Find("pbCloseSave", true)[0]);
                return true;
            });
            // m_eSettingChg back at None means the form has finished handling the change.
            vWait(() => Field<eSettingChange>("m_eSettingChg") == eSettingChange.None, 10);
        }

        // the list that a setting button opens: an item clicked
        private void vPick_item(string strButton, string strItem)
        {
            vClick(strButton);
            vWait(() => Ui(() => m_frm.Controls.Find("lstItems", true).Length == 1), 10);
            Ui(() =>
            {
                ListBox lst = (ListBox)m_frm.Controls.Find("lstItems", true)[0];
                // IndexOf gives -1 for an item not in the list, which selects nothing.
                lst.SelectedIndex = lst.Items.IndexOf(strItem);
                vClick(lst);
                return true;
            });
            vWait(() => Field<eSettingChange>("m_eSettingChg") == eSettingChange.None, 10);
        }

        // Start, then Start intervals once the winding is measured: interval 1 is recorded at t0
        private void vStart_intervals()
        {
            vClick("btnTest");
            // The first click measures the winding: txtR gets a value and Start is enabled again.
            // The second click begins the intervals.
            vWait(() => Ui(() => Ctrl<TextBox>("txtR").Text != "" && Ctrl<Button>("btnTest").Enabled), 60);
            vClick("btnTest");
            vWait(() => Field<int>("m_iDOCycle") == 1, 30);
        }

        private void vMinutes_pass(int iMinutes)
        {
            // Both references move back by the same amount. With 30, the form sees 30 more minutes
            // since t0 and since the last interval, so duration and interval counting agree.
            vSet_field("m_dtTRef", Field<DateTime>("m_dtTRef").AddMinutes(-iMinutes));
            vSet_field("m_dtPrevInterval", Field<DateTime>("m_dtPrevInterval").AddMinutes(-iMinutes));
        }

        // Save results and exit, once the measurement has ended and the winding is discharged
        private void vSave_and_exit()
        {
            // Waits for the resistance thread to finish and the button to come back with its save
            // label.
            vWait(() => Field<bool>("m_bResistanceThreadDone") && Ui(() => Ctrl<Button>("btnTest").Enabled), 60);
            Assert.Equal("Save results and exit", Ui(() => Ctrl<Button>("btnTest").Text));
            vClick("btnTest");
            // The thread ending means Application.Run has returned, so the form has closed.
            Assert.True(m_thread.Join(60000));
        }

        private string strFile(string strPattern)
        {
            // Returns the first match and throws if the form wrote none.
            return Directory.GetFiles(m_strDir, strPattern)[0];
        }

        // T = R / Ra * (k + Ta) - k, with Ra and Ta from the command file
        private static double dTemperature(double dR, double dK)
        {
            // Resistance is in mΩ, like the 3.10 mΩ ambient value. With 3.5 mΩ and Copper's 234.5:
            // 3.5 / 3.10 * 254.5 - 234.5 ≈ 52.84 °C.
            return dR / 3.10 * (dK + 20.0) - dK;
        }

        [Fact]
        public void DryOutRecordsEachIntervalUntilTheDurationEnds()
        {
            vStart();
            vStart_intervals();
            // With 30 minutes passed, the form records interval 2.
            vMinutes_pass(30);
            vWait(() => Field<int>("m_iDOCycle") == 2, 30);
            vWait(() => !Field<bool>("m_bGraphing"), 10);

            // the graph shows the temperature of each interval in °C; the Ω box shows the same intervals as
            // resistance, in mΩ
            GraphCtrl.GraphCtrl graph = Ctrl<GraphCtrl.GraphCtrl>("graphCtrl1");
            float[] faData;
            graph.vGet_data(out faData, 0);
            // Two intervals recorded give two points on the graph.
            Assert.Equal(2, faData.Length);
            Assert.Equal(Field<float[]>("m_faDataTemperature")[1], faData[1]);
            // Resistance is kept in Ω, so ×1000 gives mΩ for dTemperature; 234.5 is the Copper
            // constant, as the last test shows.
            Assert.Equal(dTemperature(Field<float[]>("m_faDataResistance")[1] * 1000, 234.5), faData[1], 1);
            Assert.Equal("°C", graph.m_strYAxisUnits);
            // The Ω box switches the graph's units; the wait also covers the form finishing that
            // change.
            vClick("pbxOhms");
            vWait(() => Field<eSettingChange>("m_eSettingChg") == eSettingChange.None && graph.m_strYAxisUnits == "mΩ", 10);
            graph.vGet_data(out faData, 0);
            Assert.Equal(Field<float[]>("m_faDataResistance")[1] * 1000, faData[1], 3);
            Assert.True(graph.GraphMax >= faData[1]);

            // readings of the third interval, then its end ends the duration (1 hour): the
            // measurement stops by itself
            Thread.Sleep(3000);
            // Another 29 minutes: 59 moved back since t0 in all, plus the real seconds the test
            // has taken.
            vMinutes_pass(29);
            vWait(() => Field<eTestState>("m_etsTestState") == eTestState.TS_FINISH, 30);
            vSave_and_exit();

            // The form ends with the winding discharged.
            Assert.False(Program.m_bXfrmrCharged);
            XmlDocument xd = new XmlDocument();
            xd.Load(strFile("DataDryOut*.XML"));
            XmlNodeList xnl = xd.SelectNodes("/DryOutData/Row/Data");
            // Three intervals: one at t0, one after 30 minutes and the last at the end of the
            // duration.
            Assert.Equal(3, xnl.Count);
            foreach (XmlNode xn in xnl)
            {
                double dR = double.Parse(xn["Resistance"].InnerText, Program.s_nfiUS);
                Assert.Equal("mΩ", xn["Resistance"].GetAttribute("Units"));
                Assert.Equal(dTemperature(dR, 234.5), double.Parse(xn["Temperature"].InnerText, Program.s_nfiUS), 1);
            }
            // the simulated winding warms with the elapsed time that the form hands it
            Assert.True(double.Parse(xnl[2]["Temperature"].InnerText, Program.s_nfiUS) > double.Parse(xnl[0]["Temperature"].InnerText, Program.s_nfiUS), xd.OuterXml);
            Assert.Equal("H1-H2", xd.SelectSingleNode("/DryOutData/Row/Settings/DryOutWinding").InnerText);

            xd.Load(Path.Combine(m_strDir, "Data.xml"));
            Assert.Equal("DryOut", xd.SelectSingleNode("/MTOData/MTOCommand/Action").InnerText);
            // the whole duration measured: no error
            Assert.Equal("0", xd.SelectSingleNode("/MTOData/Error/Number").InnerText);
            // Each of the three intervals also put an H1-H2 current value in Data.xml; the XPath
            // counts only the non-empty ones.
            Assert.Equal(3, xd.SelectNodes("/MTOData/Data/Current/Ih[Connection='H1-H2']/Value[text()!='']").Count);
            Assert.Equal("1", File.ReadAllLines(Path.Combine(m_strDir, "DataReady.txt"))[0]);
        }

        [Fact]
        public void SettingsChosenOnTheFormGoToTheCommandAndConfigFiles()
        {
            vStart();
            // Each pick opens the form's picker, saves, and waits until the form has applied the
            // value before the next pick.
            vPick_value("btnAmbTemp", "25.5");
            vPick_value("btnAmbResistance", "280");
            // Clicked after 280 is entered; the results below show the value kept as 280.0 with
            // units Micro.
            vClick("pbxMicroOhmsSettings");
            vPick_item("btnMaterial", "Aluminum");
            vPick_item("btnWinding", "X1-X0");
            vPick_value("btnInterval", "5");
            vPick_value("btnTestDuration", "2");
            vClick("pbxOhms");
            vWait(() => Field<eSettingChange>("m_eSettingChg") == eSettingChange.None, 10);

            Assert.Equal("25.5 °C", Ui(() => Ctrl<Button>("btnAmbTemp").Text));
            Assert.Equal("280.0 \u00B5\u03A9", Ui(() => Ctrl<Button>("btnAmbResistance").Text));
            Assert.Equal("5 minutes", Ui(() => Ctrl<Button>("btnInterval").Text));
            Assert.Equal("2 hours", Ui(() => Ctrl<Button>("btnTestDuration").Text));
            Assert.Equal("X1-X0", Ui(() => Ctrl<Label>("lblR").Text));
            // a 2-hour dry-out every 5 minutes: 24 intervals and the last reading
            Assert.Equal(25, Field<int>("m_iNumDryOutCycles"));

            // A fresh reader checks that the form wrote the settings to Command.xml and did not
            // only keep them in memory.
            clsCmdFile cf = new clsCmdFile(m_strDir);
            Assert.True(cf.bRead());
            Assert.Equal("25.5", cf.m_strAmbTemp);
            Assert.Equal("280.0", cf.m_strAmbResistance);
            Assert.Equal("Micro", cf.m_strAmbResistanceUnits);
            Assert.Equal("Aluminum", cf.m_strMaterial);
            Assert.Equal("X1-X0", cf.m_strDryOutWinding);
            Assert.Equal(5, cf.m_iDryOutInterval);
            Assert.Equal(2, cf.m_iDryOutDuration);
            Assert.Equal("Resistance", cf.m_strGraphType);

            // The config file is read from the same command folder.
            clsConfig cfg = new clsConfig();
            cfg.CmdDataFilePath = m_strDir;
            Assert.True(cfg.bRead());
            Assert.Equal("Aluminum", cfg.m_strMaterial);
            Assert.Equal("X1-X0", cfg.m_strDryOutWinding);
            Assert.Equal(5, cfg.m_iDryOutInterval);
        }

        // the config's CSV file type: the intervals go to a tab-separated file instead of the XML one
        [Fact]
        public void StopEndsTheDryOutIncompleteWithTheIntervalsMeasuredInTheCsvFile()
        {
            // CSV file type, and Aluminum as the material in the command file, which gives the 225
            // constant used below.
            vStart("CSV", "Material", "Aluminum");
            vStart_intervals();
            vClick("btnCancelTest");
            // Stop must discharge the winding and turn the cancel button into Exit before anything
            // is saved.
            vWait(() => !Program.m_bXfrmrCharged && Ui(() => Ctrl<Button>("btnCancelTest").Text) == "Exit", 60);
            Assert.True(Field<bool>("m_bStopTest"));
            vSave_and_exit();

            XmlDocument xd = new XmlDocument();
            xd.Load(Path.Combine(m_strDir, "Data.xml"));
            // A stopped dry-out is reported as error number 2 with this description.
            Assert.Equal("2", xd.SelectSingleNode("/MTOData/Error/Number").InnerText);
            Assert.Equal("Dry out incomplete", xd.SelectSingleNode("/MTOData/Error/Description").InnerText);
            string[] astrLines = File.ReadAllLines(strFile("DataDryOut*.CSV"));
            Assert.Equal("20.0\t3.10\tmΩ\tAluminum\tTemp\tH1-H2\t1\t1", astrLines[1]);
            Assert.Equal("Interval\tResistance\tTemperature", astrLines[3]);
            string[] astrRow = astrLines[5].Split('\t');
            Assert.Equal("1", astrRow[0]);
            Assert.Equal(dTemperature(double.Parse(astrRow[1], Program.s_nfiUS), 225.0), double.Parse(astrRow[2], Program.s_nfiUS), 1);
            // The CSV file replaces the XML one, so no DataDryOut XML file is written.
            Assert.Empty(Directory.GetFiles(m_strDir, "DataDryOut*.XML"));
        }

        [Fact]
        public void TemperatureFollowsTheMaterialAndStopsAtTheMaximum()
        {
            vSetup_program("XML", new string[0]);
            // This test needs no message loop: the form is only constructed on the test thread and
            // never shown.
            m_frm = new frmDryOut(Program.s_clsCF);
            // An ambient point of 20 °C at 0.0031 Ω has the same ratio as dTemperature's 20 °C and
            // 3.10 mΩ, so the values compare directly.
            vSet_field("m_dAmpTemp", 20.0);
            vSet_field("m_dAmpTempResistance", 0.0031);
            Program.s_clsCfg.m_strMaterial = "Copper";
            MethodInfo mi = typeof(frmDryOut).GetMethod("dCalc_temp_at_resistance", BindingFlags.NonPublic | BindingFlags.Instance);
            // Calls the private calculation by reflection with a resistance in Ω.
            Func<double, double> dCalc = dR => (double)mi.Invoke(m_frm, new object[] { dR });

            Assert.Equal(dTemperature(3.5, 234.5), dCalc(0.0035), 6);
            Program.s_clsCfg.m_strMaterial = "Aluminum";
            // The same reading with Aluminum's 225: 3.5 / 3.10 * 245 - 225 ≈ 51.61 °C.
            Assert.Equal(dTemperature(3.5, 225.0), dCalc(0.0035), 6);
            // 10 times the ambient resistance: far above what a winding reaches
            Assert.Equal(999.9, dCalc(0.031), 6);
            // without an ambient temperature there is none
            vSet_field("m_dAmpTemp", -100000.0);
            Assert.Equal(-100000.0, dCalc(0.0035));
            // The form is disposed here because Dispose only closes a form that runs on a thread.
            m_frm.Dispose();
        }
    }
}
