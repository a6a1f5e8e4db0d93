/*
 * Shows a web map page inside a dialog and returns what the user picks there. The page is chosen
 * by the loadPage value in the settings JSON. Page 1 returns one marked latitude and longitude,
 * page 2 returns the corners of a drawn rectangle, and page 3 only loads points. Page 4 adds a
 * checkbox grid of job items, which is seeded from records flagged inJob and can be changed by
 * page script. The constructor draws a loading overlay, builds the controls, wires the browser
 * events and navigates. The OK handler chosen for the page copies results into public properties,
 * which the caller reads after the dialog closes.
 */
using Newtonsoft.Json;

using System;
using System.Net;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace RalteVel
{
    // ComVisible is needed because InitializeComponent sets ObjectForScripting to this form. Page
    // script can then call its public methods, such as addItemToList, removeItemFromList,
    // GetJsonBlob, errorHandler and DoneLoading, through window.external.
    [ComVisible(true)]
    [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
#region Forms
    public class RalteVel : Form
    {
        #region Member Variables
        /// <summary>
        /// Holds JSONBlob, which is parsed again each time it is needed rather than kept as an
        /// object.
        /// </summary>
        private PrilelixSettings m_Settings;
        /// <summary>
        /// Set by the page-4 OK handler to the GUIDs of checked rows, in grid order; null until
        /// then.
        /// </summary>
        private string[] m_arrGuids;
        private double m_GpsLong;
        private double m_GpsLat;

        /// <summary>
        /// Rectangle corners from the page-2 filter, filled by buttonOK_Filter_Click.
        /// </summary>
        private double m_RecLat1;
        private double m_RecLat2;
        private double m_RecLong1;
        private double m_RecLong2;

        private System.ComponentModel.IContainer components;
        private SplitContainer splitWindow;
        private WebBrowser webBrowserGPS;
        private Button buttonOK;
        private Button buttonCancel;
        private DataGridView gridJobItems;
        private PictureBox Background;
        private PictureBox LoadScreen;
        private Label JobGridLabel;

        /// <summary>
        /// Stays -1 until setUpLeftPanel measures the OK button text, so resizeGridView does not
        /// clamp anything before page 4 is set up.
        /// </summary>
        private int buttonOkMinWidth = -1;
        #endregion
        #region Properties
        /// <summary>
        /// Holds settings.loadPage (1 to 4), which picks the page, the OK handler and whether the
        /// grid exists.
        /// </summary>
        private int m_FormId { get; set; }

        private string strAssetLabel { get; set; }
        private string ResultLabel { get; set; }
        private string strJobLabel { get; set; }
        private string Org1Label { get; set; }
        private string Org2Label { get; set; }

        private System.Collections.Generic.List<string> lstGuidsIn { get; set; }
        /// <summary>
        /// Filled with the job's GUIDs on navigation; the page-4 OK handler drops every GUID that
        /// is still checked, leaving those the user unticked.
        /// </summary>
        private System.Collections.Generic.List<string> lstGuidsToRemove { get; set; }

        public string getAssetLabel()
        {
            return strAssetLabel;
        }
        public string getJobLabel()
        {
            return strJobLabel;
        }
        #endregion

        #region GetHtmlPageToNavigate
        public RalteVel(PrilelixSettings Settings)
        {
            // Must run before InitializeComponent: it creates splitWindow and puts the overlay in
            // Panel2. InitializeComponent only creates splitWindow when it is still null, so the
            // overlay survives.
            SetLoadingScreen();
            this.Icon = Properties.Resources.GpsIcon16;
            this.FormBorderStyle = FormBorderStyle.Sizable;

            m_Settings = Settings;

            lstGuidsIn = new System.Collections.Generic.List<string>();
            lstGuidsToRemove = new System.Collections.Generic.List<string>();
            
            InitializeComponent();

            // The handlers are attached before Navigate, so the Navigated event of this first
            // navigation reaches them.
            webBrowserGPS.Navigated += new WebBrowserNavigatedEventHandler(webBrowserGPS_BeforeNavigation);
            webBrowserGPS.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(webBrowserGPS_PostProduction);
            webBrowserGPS.Refresh(WebBrowserRefreshOption.Completely);
            // GetHtmlPageToNavigate uses buttonOK and may call setUpLeftPanel, so it depends on
            // InitializeComponent having already run.
            webBrowserGPS.Navigate(this.GetHtmlPageToNavigate());
        }
        /// <summary>
        /// Parses the settings JSON, stores the labels used by the grid and button captions, and
        /// builds the page address from loadPage. Each case also attaches its own OK click handler
        /// and decides whether OK is shown. Page 3 keeps OK hidden, so only Cancel closes it.
        /// </summary>
        public string GetHtmlPageToNavigate()
        {
            //Get all the DB Entries 
            //Access the Json Data members Here <#> 
            ValueSet ValueSet = JsonConvert.DeserializeObject<Wrapper>(m_Settings.JSONBlob).ValueSet;

            strAssetLabel = ValueSet.settings.assetLabel;
            ResultLabel = ValueSet.settings.resultLabel;
            strJobLabel = ValueSet.settings.jobLabel;
            Org1Label = ValueSet.settings.org1Label;
            Org2Label = ValueSet.settings.org2Label;

            this.buttonOK.Hide();

            string page;
            int nGPSpage = ValueSet.settings.loadPage;
            page = "https://www.gpslocator.example/gpslocator/";

            m_FormId = nGPSpage;

            switch (nGPSpage)
            {
                case 1:
                    {
                        // settings.addr is appended straight after the file name with no separator
                        // added here.
                        page = page + "raltevel.html" + ValueSet.settings.addr;

                        this.buttonOK.Click += new System.EventHandler(buttonOK_Locate_Click);
                        this.buttonOK.Show();
                        break;
                    }
                case 2:
                    {
                        page += "SelectLoadedPoints.html";

                        this.buttonOK.Click += new System.EventHandler(buttonOK_Filter_Click);

                        this.buttonOK.Show();
                        break;
                    }
                case 3:
                    {
                        page += "LoadPoints.html";
                        break;
                    }
                case 4:
                    {
                        this.buttonOK.Click += new System.EventHandler(buttonOK_AddToJob_Click);

                        page += "AddRelaysToJob.html";

                        // Page 4 is the only case that creates gridJobItems, through
                        // setUpLeftPanel.
                        this.setUpLeftPanel();

                        break;
                    }
                default:
                    // For an unknown loadPage the base address is still returned and OK stays
                    // hidden.
                    MessageBox.Show("Invalid Page Case");
                    break;
            }
            return page;
        }
        
        #endregion

        #region webBrowserGPS Events
        public void webBrowserGPS_PostProduction(object sender, WebBrowserDocumentCompletedEventArgs eventArgs)
        {
            // Pumps pending window messages once the document has finished loading.
            Application.DoEvents();
        }

        /// <summary>
        /// Runs on the Navigated event, not before navigation. It copies every record flagged inJob
        /// into the grid and into lstGuidsIn, then sizes the window.
        /// </summary>
        public void webBrowserGPS_BeforeNavigation(object sender, WebBrowserNavigatedEventArgs eventArgs)
        {
            //Get all the DB Entries 
            //Access the Json Data members Here <#> 
            ValueSet ValueSet = JsonConvert.DeserializeObject<Wrapper>(m_Settings.JSONBlob).ValueSet;

            for (int i = 0; i < ValueSet.data.Count; i++)
            {
                if (ValueSet.data[i].inJob)
                {
                    // Column order matches the grid: hidden GUID, then a name made by joining
                    // asset and assetID with no separator, then plant and substation.
                    string[] GuidValue = new string[] { ValueSet.data[i].guid, ValueSet.data[i].asset + ValueSet.data[i].assetID, ValueSet.data[i].plant, ValueSet.data[i].substation };

                    if (gridJobItems != null)
                        this.addStringsToList(GuidValue);

                    lstGuidsIn.Add(ValueSet.data[i].guid);
                }
            }

            // Assigns the same list object rather than a copy.
            lstGuidsToRemove = lstGuidsIn;

            if (m_FormId == 4)
                gridJobItems.EndEdit();

            // Starts at 75% of the Globals window size; for example, a width of 1200 gives 900.
            int widthStart = (int)((double)Globals.WINDOW_WIDTH * 0.75);
            int heightStart = (int)((double)Globals.WINDOW_HEIGHT * 0.75);

            SetBounds(0, 0, widthStart, heightStart);
        }     
        #endregion

        /// <summary>
        /// Returns the text between the first strStart and the next strEnd after it, or an empty
        /// string when either marker is missing. Example: source "a[b]c" with "[" and "]" gives
        /// Start = 1 + 1 = 2 and End = 3, so Substring(2, 1) returns "b".
        /// </summary>
        public static string getBetween(string strSource, string strStart, string strEnd)
        {
            if (strSource.Contains(strStart) && strSource.Contains(strEnd))
            {
                int Start, End;
                Start = strSource.IndexOf(strStart, 0) + strStart.Length;
                End = strSource.IndexOf(strEnd, Start);
                return strSource.Substring(Start, End - Start);
            }

            return "";
        }

        #region Button Events
        /// <summary>
        /// Collects the GUIDs of checked rows into ArrayGuids and removes them from the to-remove
        /// list. It works in two passes: it first writes each checked GUID at its row index, then
        /// packs the non-null entries into an exact-size array.
        /// </summary>
        private void buttonOK_AddToJob_Click(object sender, System.EventArgs e)
        {
            this.buttonOK.Focus();

            // GuidArr and m_arrGuids briefly share one array; reassigning m_arrGuids further on
            // leaves GuidArr holding the sparse result.
            string[] GuidArr = m_arrGuids = new string[gridJobItems.Rows.Count];

            DataGridViewCell cell;

            int i = 0;
            int j = 0;

            for (i = 0; i < gridJobItems.Rows.Count; i++)
            {
                DataGridViewRow row = gridJobItems.Rows[i];

                cell = row.Cells[1];

                DataGridViewCheckBoxCell checkBoxCell = row.Cells[0] as DataGridViewCheckBoxCell;
                // EditedFormattedValue reflects a checkbox the user has just toggled but not yet
                // committed.
                bool check = (bool)checkBoxCell.EditedFormattedValue;

                if (check)
                {
                    m_arrGuids[i] = cell.Value.ToString();

                    j = j + 1;
                }
            }
            m_arrGuids = new string[j];

            // Walking backwards while counting j down keeps row order. Example: checks [T,F,T,T]
            // give [g0,null,g2,g3] with j=3. k=3 puts g3 in slot 2, k=2 puts g2 in slot 1 and k=0
            // puts g0 in slot 0, giving [g0,g2,g3].
            for (int k = GuidArr.Length - 1; k > -1; k--)
            {
                if (GuidArr[k] != null)
                {
                    string strToAdd = GuidArr[k];

                    j = j - 1;
                    m_arrGuids[j] = strToAdd;

                    if (lstGuidsIn.Contains(strToAdd))
                    {
                        lstGuidsToRemove.RemoveAll(str => str == strToAdd);
                    }
                }

            }
        }

        /// <summary>
        /// Reads the page's GPSLat and GPSLong globals through eval. If either is missing, ToString
        /// or the conversion throws, and the catch keeps the dialog open.
        /// </summary>
        private void buttonOK_Locate_Click(object sender, EventArgs e)
        {

            object[] strGPSLat = new object[] { "GPSLat;" };
            object[] strGPSLong = new object[] { "GPSLong;" };

            try
            {
                string stringGPSLat = webBrowserGPS.Document.InvokeScript("eval", strGPSLat).ToString();

                string stringGPSLong = webBrowserGPS.Document.InvokeScript("eval", strGPSLong).ToString();

                GpsLat = Convert.ToDouble(stringGPSLat);

                GpsLong = Convert.ToDouble(stringGPSLong);

            }
            catch
            {
                MessageBox.Show("No GPS location marked.");
                // OK's DialogResult would close the form; None cancels that so the user can mark a
                // spot first.
                DialogResult = DialogResult.None;
            }
        }

        private void buttonOK_Filter_Click(object sender, EventArgs e)
        {
            object[] strRectBounds = new object[] { "RectangleBounds;" };

            try
            {
                // Reads the page's RectangleBounds global as text and splits it into fields.
                string stringRecPolyString = webBrowserGPS.Document.InvokeScript("eval", strRectBounds).ToString();

                char[] delimiterChars = { ',', ' ', ':', '\t', '(', ')' };

                // Adjacent delimiters produce empty entries, so the fixed indices 2, 4, 8 and 10
                // depend on the exact punctuation of the page's string.
                var words = stringRecPolyString.Split(delimiterChars);

                RecLat1 = Convert.ToDouble(words[2]);
                RecLat2 = Convert.ToDouble(words[8]);
                RecLong1 = Convert.ToDouble(words[4]);
                RecLong2 = Convert.ToDouble(words[10]);


            }
            catch
            {
                MessageBox.Show("Invalid data points.  Please contact RaldaVo or Technical Support Group for additional support.");
                // On any parse failure the dialog closes as Cancel, unlike the locate handler,
                // which stays open.
                DialogResult = DialogResult.Cancel;
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void webBrowserGPS_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
   
        }
        #endregion

        #region Public Access

        /// <summary>
        /// Returns a fresh array, so callers cannot change the internal list.
        /// </summary>
        public string[] GuidsToRemove
        {
            get
            {
                return lstGuidsToRemove.ToArray();
            }
        }
        public string[] ArrayGuids
        {
            get { return m_arrGuids; }
            set { m_arrGuids = value; }
        }

        public int FormID
        {
            get { return m_FormId; }
        }

        public double GpsLong
        {
            get { return m_GpsLong; }
            set { m_GpsLong = value; }
        }
        public double GpsLat
        {
            get { return m_GpsLat; }
            set { m_GpsLat = value; }
        }



        public double RecLat1
        {
            get { return m_RecLat1; }
            set { m_RecLat1 = value; }            
        }
        public double RecLat2
        {
            get { return m_RecLat2; }
            set { m_RecLat2 = value; }
        }
        public double RecLong1
        {
            get { return m_RecLong1; }
            set { m_RecLong1 = value; }
        }
        public double RecLong2
        {
            get { return m_RecLong2; }
            set { m_RecLong2 = value; }
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Disposes the components container when present, then the form's own controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the split layout with Panel1 collapsed, so only the browser shows until
        /// setUpLeftPanel opens the left side. OK and Cancel are child controls of the browser and
        /// are anchored bottom right.
        /// </summary>
        private void InitializeComponent()
        {
            if (splitWindow == null)
                splitWindow = new System.Windows.Forms.SplitContainer();
            this.splitWindow.Orientation = Orientation.Vertical;
            this.splitWindow.Dock = DockStyle.Fill;
            this.splitWindow.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitWindow.Size = new System.Drawing.Size(588, 247);
            this.splitWindow.Panel2.MinimumSize = new System.Drawing.Size(20, 20);
            this.splitWindow.Panel2.Location = new System.Drawing.Point(0, 0);
            this.splitWindow.SplitterDistance = 0;

            this.splitWindow.Panel1Collapsed = true;
			this.webBrowserGPS = new System.Windows.Forms.WebBrowser();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            
            this.SuspendLayout();
            #region MAIN FORM BEGIN
            // webBrowserGPS
            this.webBrowserGPS.Name = "webBrowserGPS";
            this.webBrowserGPS.Dock = DockStyle.Fill;
            this.webBrowserGPS.TabIndex = 0;
            
            this.webBrowserGPS.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(this.webBrowserGPS_DocumentCompleted);
            this.webBrowserGPS.ObjectForScripting = this;
            // buttonOK
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(411, 206);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 3;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // buttonCancel
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(492, 206);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 4;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitWindow);
            this.ClientSize = new System.Drawing.Size(588, 247);
            this.splitWindow.Panel2.Controls.Add(this.webBrowserGPS);
            webBrowserGPS.Controls.Add(this.buttonCancel);
            webBrowserGPS.Controls.Add(this.buttonOK);
            this.Name = "RalteVel";
            this.Text = "RaldaVo GPS Locator";
            this.ResumeLayout(false);
            #endregion
        }
        #endregion
        /// <summary>
        /// Public, so page script can call it through ObjectForScripting.
        /// </summary>
        public void setCoords(double lat, double lng)
        {
        }

        /// <summary>
        /// BackgroundWorker DoWork handler: it rebuilds the loading overlay and reports
        /// cancellation when it has been requested.
        /// </summary>
        private void WorkLoadingScreen(object sender, DoWorkEventArgs e)
        {
            SetLoadingScreen();
            if(((BackgroundWorker)sender).CancellationPending)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Keeps the left panel at least as wide as the "Update …" caption. When the splitter is
        /// dragged narrower, the splitter, grid and button are pushed back to buttonOkMinWidth.
        /// </summary>
        private void resizeGridView(object sender, EventArgs e)
        {
            if (this.splitWindow.SplitterDistance < this.buttonOkMinWidth)
            {
                this.splitWindow.SplitterDistance = this.buttonOkMinWidth;

                this.gridJobItems.Width = this.splitWindow.SplitterDistance;
                this.buttonOK.Width = this.splitWindow.SplitterDistance;
            }
        }

        public string GetJsonBlob()
        {
            return m_Settings.JSONBlob;
        }

        /// <summary>
        /// The format indices put msg first, line second and url last, whatever the argument order.
        /// </summary>
        public void errorHandler(string msg, string url, string lineNumber)
        {
            MessageBox.Show(String.Format("Error: {1}\nline: {0}\nurl: {2}", lineNumber, msg, url));
        }

        /// <summary>
        /// Matches on the hidden GUID column (cell 1) with Equals, so the comparison is exact and
        /// case-sensitive.
        /// </summary>
        public bool GridContains(string relayGuid)
        {
            foreach (DataGridViewRow dataRow in gridJobItems.Rows)
            {
                if (dataRow.Cells[1].Value.Equals(relayGuid))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Greys out unticked rows and blackens ticked ones. It is wired to both single and double
        /// content clicks, so fast toggling still updates the colour.
        /// </summary>
        public void itemCheckClicked(Object sender, DataGridViewCellEventArgs e)
        {

            //Note: This event is raised whenever ANY cell in the Body is clicked. Need to verify
            // whether the selected Cell is a CheckBox
            if (e.ColumnIndex == 0)
            {
                DataGridViewCheckBoxCell cell = gridJobItems.Rows[e.RowIndex].Cells[e.ColumnIndex] as DataGridViewCheckBoxCell;
                bool check = (bool)cell.EditedFormattedValue;

                if (!check)
                {
                    gridJobItems.Rows[e.RowIndex].DefaultCellStyle.ForeColor = Color.Gray;
                }
                else if (check)
                {
                    gridJobItems.Rows[e.RowIndex].DefaultCellStyle.ForeColor = Color.Black;
                }
            }
        }

        #region String Logic
        /// <summary>
        /// Reads the members var1 to var4 from a script object through a runtime-bound member get.
        /// A member that cannot be read shows its message and is skipped, so the result can hold
        /// fewer than four strings.
        /// </summary>
        private string[] jsObjectToStringArray(dynamic args)
        {
            System.Collections.Generic.List<string> dynArr = new System.Collections.Generic.List<string>();

            int n = 1;

            while (n < 5)
            {

                try
                {
                    string strIndex = "var" + n;
                    dynamic binder = Microsoft.CSharp.RuntimeBinder.Binder.GetMember(Microsoft.CSharp.RuntimeBinder.CSharpBinderFlags.None, strIndex, args.GetType(),
                        new Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfo[] { Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfo.Create(Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfoFlags.None, null) });
                    dynamic callSite = System.Runtime.CompilerServices.CallSite<Func<System.Runtime.CompilerServices.CallSite, object, object>>.Create(binder);
                    // The fetched value is added as a string; the list's type fixes this.
                    dynArr.Add(callSite.Target(callSite, args));
                }
                catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException e)
                {
                    MessageBox.Show(e.Message);
                }

                n++;
            }

            return dynArr.ToArray();
        }

        /// <summary>
        /// Adds one row unless its GUID (element 0) is already in the grid. The row gets a checkbox
        /// cell and four text cells; cell i takes clmnStrings[i-1] when that exists. Example: three
        /// strings fill cells 1 to 3 and leave cell 4 empty.
        /// </summary>
        public void addStringsToList(string[] clmnStrings)
        {

            if (!this.GridContains(clmnStrings[0]))
            {
                DataGridViewRow row = new DataGridViewRow();

                DataGridViewCheckBoxCell checkBoxCell = new DataGridViewCheckBoxCell(false);

                row.Cells.Add(checkBoxCell);

                int i = 1;

                while (i < 5)
                {
                    row.Cells.Add(new DataGridViewTextBoxCell());

                    if (i <= clmnStrings.Length)
                    {
                        row.Cells[i].Value = clmnStrings[i - 1];

                        row.Cells[i].ToolTipText = Convert.ToString(row.Cells[i].Value);
                    }
                    i++;
                }

                // Adds the row, then sets its first value, the checkbox, to true, so every new row
                // starts ticked.
                gridJobItems.Rows[gridJobItems.Rows.Add(row)].SetValues(new object[] { true });
            }
        }

        /// <summary>
        /// Entry point for page script: it converts the script object and adds it as a row.
        /// </summary>
        public void addItemToList(dynamic args)
        {
            string[] clmnStrings = this.jsObjectToStringArray(args);
            this.addStringsToList(clmnStrings);
        }

        /// <summary>
        /// Removes the first row whose hidden GUID matches and stops; nothing happens if none
        /// matches.
        /// </summary>
        public void removeItemFromList(string relayGuid)
        {
            foreach (DataGridViewRow dataRow in gridJobItems.Rows)
            {
                if (dataRow.Cells[1].Value.Equals(relayGuid))
                {
                    gridJobItems.Rows.Remove(dataRow);
                    break;
                }
            }
        }
        #endregion
        #region Left Side Panel Logic
        /// <summary>
        /// Page 4 only. It builds the job label, the grid with a checkbox column, a hidden GUID
        /// column and three read-only text columns, and then moves OK from the browser to the
        /// bottom of the opened left panel.
        /// </summary>
        public void setUpLeftPanel()
        {
            // Strings
            JobGridLabel = new Label();
            JobGridLabel.Text = (strJobLabel + " Contents");
            JobGridLabel.TextAlign = ContentAlignment.MiddleCenter;
            JobGridLabel.Dock = DockStyle.Top;


            // Initialize datagrid :: Note: Check font style to resize columns to fit text
            gridJobItems = new DataGridView();

            gridJobItems.Dock = DockStyle.Fill;

            gridJobItems.Location = new Point(0, 23);
            gridJobItems.Size = new Size(150, this.webBrowserGPS.Height - 23);

            gridJobItems.AllowUserToResizeColumns = true;
            gridJobItems.AllowUserToResizeRows = false;
            gridJobItems.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;

            gridJobItems.RowHeadersVisible = false;

            gridJobItems.AllowUserToAddRows = false;

            gridJobItems.AutoSizeColumnsMode =
                DataGridViewAutoSizeColumnsMode.Fill;

            DataGridViewCheckBoxColumn dataGridColumn = new DataGridViewCheckBoxColumn();

            dataGridColumn.TrueValue = true;
            dataGridColumn.FalseValue = false;

            gridJobItems.Columns.Add(dataGridColumn);
            gridJobItems.Columns.Add("GUIDs", strAssetLabel + " GUID");
            gridJobItems.Columns.Add("Names", "Name");
            // Column names come from the org labels plus "s", so the two org labels must differ to
            // give distinct names.
            gridJobItems.Columns.Add(Org1Label + "s", Org1Label);
            gridJobItems.Columns.Add(Org2Label + "s", Org2Label);


            gridJobItems.Columns[0].HeaderText = "";
            gridJobItems.Columns[0].Name = "Checkboxes";
            gridJobItems.Columns[0].Width = 23;
            gridJobItems.Columns[0].MinimumWidth = 23;
            gridJobItems.Columns[0].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            gridJobItems.Columns[0].Resizable = DataGridViewTriState.False;

            // Column 1 holds the GUID that GridContains, removeItemFromList and the OK handler
            // read; it is hidden but must stay at index 1.
            gridJobItems.Columns[1].Visible = false;
            gridJobItems.Columns[1].ReadOnly = true;
            gridJobItems.Columns[2].ReadOnly = true;
            gridJobItems.Columns[3].ReadOnly = true;
            gridJobItems.Columns[4].ReadOnly = true;

            gridJobItems.CellContentClick += new DataGridViewCellEventHandler(itemCheckClicked);
            gridJobItems.CellContentDoubleClick += new DataGridViewCellEventHandler(itemCheckClicked);

            splitWindow.Panel1Collapsed = false;

            this.splitWindow.Panel1.Dock = DockStyle.Left;
            // The left panel starts at one third of the Globals window width.
            this.splitWindow.SplitterDistance = Globals.WINDOW_WIDTH / 3;
            this.gridJobItems.Resize += new EventHandler(this.resizeGridView);

            webBrowserGPS.Controls.Remove(buttonOK);

            buttonOK.Location = new System.Drawing.Point(0, gridJobItems.Height - buttonOK.Height);
            buttonOK.Text = "Update " + strJobLabel;

            // The measured caption width plus 8 px becomes the floor that resizeGridView enforces.
            this.buttonOkMinWidth = TextRenderer.MeasureText(buttonOK.Text, buttonOK.Font).Width + 8;
            buttonOK.Size = new System.Drawing.Size(this.buttonOkMinWidth, 23);

            buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            buttonOK.Dock = DockStyle.Bottom;
            
            splitWindow.Panel1.Controls.Add(JobGridLabel);
            splitWindow.Panel1.Controls.Add(gridJobItems);
            splitWindow.Panel1.Controls.Add(buttonOK);

            this.buttonOK.Show();
        }
        #endregion
        #region Loading Screen Logic
        /// <summary>
        /// Builds the overlay: a background filling Panel2 with the loading image from Globals
        /// centred on it. DoneLoading takes it away.
        /// </summary>
        private void SetLoadingScreen()
        {
            if (this.splitWindow == null)
                this.splitWindow = new System.Windows.Forms.SplitContainer();
            LoadScreen = new PictureBox();

            Background = new PictureBox();

            // Downloads the image synchronously, so the constructor waits on the network before
            // the form appears.
            LoadScreen.Image = Image.FromStream(WebRequest.Create(string.Format(Globals.LOADING_GIF_PATH))
                                                          .GetResponse().GetResponseStream());

            LoadScreen.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom)
                                                | AnchorStyles.Left | AnchorStyles.Right);

            LoadScreen.WaitOnLoad = true;
            LoadScreen.SizeMode = PictureBoxSizeMode.CenterImage;

            Background.Dock = DockStyle.Fill;
            // The first six hex digits give red, green and blue. Example: "1A2B3C" gives (26, 43,
            // 60).
            Background.BackColor =
             Color.FromArgb(
                Int32.Parse(Globals.LOADING_BACKCOLOR_HEX.Substring(0, 2), System.Globalization.NumberStyles.HexNumber),
                Int32.Parse(Globals.LOADING_BACKCOLOR_HEX.Substring(2, 2), System.Globalization.NumberStyles.HexNumber),
                Int32.Parse(Globals.LOADING_BACKCOLOR_HEX.Substring(4, 2), System.Globalization.NumberStyles.HexNumber)
             );

            Background.Controls.Add(LoadScreen);

            splitWindow.Panel2.Controls.Add(Background);
        }

        /// <summary>
        /// Removes the overlay so the map shows; being public, page script can call it when loading
        /// finishes.
        /// </summary>
        public void DoneLoading()
        {
            splitWindow.Panel2.Controls.Remove(Background);
        }
        #endregion
    }
    #endregion
}
