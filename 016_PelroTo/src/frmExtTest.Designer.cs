namespace PelroTo
{
    partial class frmExtTest
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmExtTest));
            this.timerBlink = new System.Windows.Forms.Timer(this.components);
            this.lblX = new System.Windows.Forms.Label();
            this.lblH = new System.Windows.Forms.Label();
            this.lblStatus = new System.Windows.Forms.Label();
            this.btnCancelTest = new System.Windows.Forms.Button();
            this.btnTest = new System.Windows.Forms.Button();
            this.txtX2BreakB4Make = new System.Windows.Forms.TextBox();
            this.txtX1BreakB4Make = new System.Windows.Forms.TextBox();
            this.txtXBreakB4Make = new System.Windows.Forms.TextBox();
            this.lblXMakeBreak = new System.Windows.Forms.Label();
            this.lblRXTitle = new System.Windows.Forms.Label();
            this.txtXNum = new System.Windows.Forms.TextBox();
            this.lblXNum = new System.Windows.Forms.Label();
            this.txtXTap = new System.Windows.Forms.TextBox();
            this.lblXTap = new System.Windows.Forms.Label();
            this.txtRxStability = new System.Windows.Forms.TextBox();
            this.lblRxStability = new System.Windows.Forms.Label();
            this.txtRx2 = new System.Windows.Forms.TextBox();
            this.lblRx2 = new System.Windows.Forms.Label();
            this.txtRx1 = new System.Windows.Forms.TextBox();
            this.lblRx1 = new System.Windows.Forms.Label();
            this.txtRx = new System.Windows.Forms.TextBox();
            this.lblRx = new System.Windows.Forms.Label();
            this.txtXI = new System.Windows.Forms.TextBox();
            this.lblXI = new System.Windows.Forms.Label();
            this.txtH2BreakB4Make = new System.Windows.Forms.TextBox();
            this.txtH1BreakB4Make = new System.Windows.Forms.TextBox();
            this.txtHBreakB4Make = new System.Windows.Forms.TextBox();
            this.lblHMakeBreak = new System.Windows.Forms.Label();
            this.lblRHTitle = new System.Windows.Forms.Label();
            this.txtHNum = new System.Windows.Forms.TextBox();
            this.lblHNum = new System.Windows.Forms.Label();
            this.txtHTap = new System.Windows.Forms.TextBox();
            this.lblHTap = new System.Windows.Forms.Label();
            this.txtRhStability = new System.Windows.Forms.TextBox();
            this.lblRhStability = new System.Windows.Forms.Label();
            this.txtRh2 = new System.Windows.Forms.TextBox();
            this.lblRh2 = new System.Windows.Forms.Label();
            this.txtRh1 = new System.Windows.Forms.TextBox();
            this.lblRh1 = new System.Windows.Forms.Label();
            this.txtRh = new System.Windows.Forms.TextBox();
            this.lblRh = new System.Windows.Forms.Label();
            this.txtHI = new System.Windows.Forms.TextBox();
            this.lblHI = new System.Windows.Forms.Label();
            this.btnRepeat = new System.Windows.Forms.Button();
            this.btnContinue = new System.Windows.Forms.Button();
            this.lblTitle = new System.Windows.Forms.Label();
            this.tmrBrkB4Mak = new System.Windows.Forms.Timer(this.components);
            this.lblVersion = new System.Windows.Forms.Label();
            this.txtH2BreakB4Make_1 = new System.Windows.Forms.TextBox();
            this.txtH1BreakB4Make_1 = new System.Windows.Forms.TextBox();
            this.txtHBreakB4Make_1 = new System.Windows.Forms.TextBox();
            this.txtHNum_1 = new System.Windows.Forms.TextBox();
            this.txtHTap_1 = new System.Windows.Forms.TextBox();
            this.txtRhStability_1 = new System.Windows.Forms.TextBox();
            this.txtRh2_1 = new System.Windows.Forms.TextBox();
            this.txtRh1_1 = new System.Windows.Forms.TextBox();
            this.txtRh_1 = new System.Windows.Forms.TextBox();
            this.txtHI_1 = new System.Windows.Forms.TextBox();
            this.txtH2BreakB4Make_2 = new System.Windows.Forms.TextBox();
            this.txtH1BreakB4Make_2 = new System.Windows.Forms.TextBox();
            this.txtHBreakB4Make_2 = new System.Windows.Forms.TextBox();
            this.txtHNum_2 = new System.Windows.Forms.TextBox();
            this.txtHTap_2 = new System.Windows.Forms.TextBox();
            this.txtRhStability_2 = new System.Windows.Forms.TextBox();
            this.txtRh2_2 = new System.Windows.Forms.TextBox();
            this.txtRh1_2 = new System.Windows.Forms.TextBox();
            this.txtRh_2 = new System.Windows.Forms.TextBox();
            this.txtHI_2 = new System.Windows.Forms.TextBox();
            this.txtX2BreakB4Make_1 = new System.Windows.Forms.TextBox();
            this.txtX1BreakB4Make_1 = new System.Windows.Forms.TextBox();
            this.txtXBreakB4Make_1 = new System.Windows.Forms.TextBox();
            this.txtXNum_1 = new System.Windows.Forms.TextBox();
            this.txtXTap_1 = new System.Windows.Forms.TextBox();
            this.txtRxStability_1 = new System.Windows.Forms.TextBox();
            this.txtRx2_1 = new System.Windows.Forms.TextBox();
            this.txtRx1_1 = new System.Windows.Forms.TextBox();
            this.txtRx_1 = new System.Windows.Forms.TextBox();
            this.txtXI_1 = new System.Windows.Forms.TextBox();
            this.txtX2BreakB4Make_2 = new System.Windows.Forms.TextBox();
            this.txtX1BreakB4Make_2 = new System.Windows.Forms.TextBox();
            this.txtXBreakB4Make_2 = new System.Windows.Forms.TextBox();
            this.txtXNum_2 = new System.Windows.Forms.TextBox();
            this.txtXTap_2 = new System.Windows.Forms.TextBox();
            this.txtRxStability_2 = new System.Windows.Forms.TextBox();
            this.txtRx2_2 = new System.Windows.Forms.TextBox();
            this.txtRx1_2 = new System.Windows.Forms.TextBox();
            this.txtRx_2 = new System.Windows.Forms.TextBox();
            this.txtXI_2 = new System.Windows.Forms.TextBox();
            this.lblPhaseBKey = new System.Windows.Forms.Label();
            this.lblPhaseAKey = new System.Windows.Forms.Label();
            this.lblPhaseCKey = new System.Windows.Forms.Label();
            this.lblHlpSelectWinding = new System.Windows.Forms.Label();
            this.tmrReqRemSts = new System.Windows.Forms.Timer(this.components);
            this.tmrRemLampErr = new System.Windows.Forms.Timer(this.components);
            this.graphCtrl1 = new GraphCtrl.GraphCtrl();
            this.grpbxTestSetupSettings = new System.Windows.Forms.GroupBox();
            this.pbxAutoPgmClose = new System.Windows.Forms.PictureBox();
            this.lblAutoPgmClose = new System.Windows.Forms.Label();
            this.lblPctStability = new System.Windows.Forms.Label();
            this.pbxPctStability = new System.Windows.Forms.PictureBox();
            this.lblLastDigitStability = new System.Windows.Forms.Label();
            this.pbxLastDigitStability = new System.Windows.Forms.PictureBox();
            this.lblReadiingStabilityIndicator = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblReadingStability = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.pbxAutoDataRecord = new System.Windows.Forms.PictureBox();
            this.btnCurrent = new System.Windows.Forms.Button();
            this.btnMakeBreak = new System.Windows.Forms.Button();
            this.btnStableTime = new System.Windows.Forms.Button();
            this.btnStability = new System.Windows.Forms.Button();
            this.lblCurrentTitle = new System.Windows.Forms.Label();
            this.lblMakeBreakTitle = new System.Windows.Forms.Label();
            this.lblAutoDataRecordTitle = new System.Windows.Forms.Label();
            this.btnDisableBB4M = new System.Windows.Forms.Button();
            this.tmrDisableBB4M = new System.Windows.Forms.Timer(this.components);
            this.grpbxTestSetupSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbxAutoPgmClose)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbxPctStability)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbxLastDigitStability)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbxAutoDataRecord)).BeginInit();
            this.SuspendLayout();
            // 
            // timerBlink
            // 
            this.timerBlink.Interval = 500;
            this.timerBlink.Tick += new System.EventHandler(this.timerBlink_Tick);
            // 
            // lblX
            // 
            this.lblX.BackColor = System.Drawing.SystemColors.Control;
            this.lblX.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblX.Location = new System.Drawing.Point(137, 426);
            this.lblX.Name = "lblX";
            this.lblX.Size = new System.Drawing.Size(360, 28);
            this.lblX.TabIndex = 909;
            this.lblX.Text = "low voltage winding resistance";
            this.lblX.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblH
            // 
            this.lblH.BackColor = System.Drawing.SystemColors.Control;
            this.lblH.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblH.Location = new System.Drawing.Point(137, 233);
            this.lblH.Name = "lblH";
            this.lblH.Size = new System.Drawing.Size(360, 28);
            this.lblH.TabIndex = 908;
            this.lblH.Text = "high voltage winding resistance";
            this.lblH.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblStatus
            // 
            this.lblStatus.BackColor = System.Drawing.Color.Silver;
            this.lblStatus.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblStatus.Font = new System.Drawing.Font("Tahoma", c_fLargeFont, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblStatus.Location = new System.Drawing.Point(6, 136);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(622, 56);
            this.lblStatus.TabIndex = 5;
            this.lblStatus.Text = "Status";
            this.lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnCancelTest
            // 
            this.btnCancelTest.BackColor = System.Drawing.Color.Red;
            this.btnCancelTest.Font = new System.Drawing.Font("Tahoma", 26.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCancelTest.Location = new System.Drawing.Point(501, 37);
            this.btnCancelTest.Name = "btnCancelTest";
            this.btnCancelTest.Size = new System.Drawing.Size(129, 91);
            this.btnCancelTest.TabIndex = 2000;
            this.btnCancelTest.Text = "abort";
            this.btnCancelTest.UseVisualStyleBackColor = false;
            this.btnCancelTest.Paint += new System.Windows.Forms.PaintEventHandler(this.btnCancelTest_Paint);
            this.btnCancelTest.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.btnCancelTest_PreviewKeyDown);
            this.btnCancelTest.Click += new System.EventHandler(this.btnCancelTest_Click);
            this.btnCancelTest.Enter += new System.EventHandler(this.btnCancelTest_Enter);
            // 
            // btnTest
            // 
            this.btnTest.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.btnTest.Font = new System.Drawing.Font("Tahoma", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnTest.Location = new System.Drawing.Point(188, 58);
            this.btnTest.Name = "btnTest";
            this.btnTest.Size = new System.Drawing.Size(218, 65);
            this.btnTest.TabIndex = 0;
            this.btnTest.Text = "Change to Tap 32";
            this.btnTest.UseVisualStyleBackColor = false;
            this.btnTest.Paint += new System.Windows.Forms.PaintEventHandler(this.btnTest_Paint);
            this.btnTest.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.btnTest_PreviewKeyDown);
            this.btnTest.Click += new System.EventHandler(this.btnTest_Click);
            this.btnTest.Enter += new System.EventHandler(this.btnTest_Enter);
            // 
            // txtX2BreakB4Make
            // 
            this.txtX2BreakB4Make.BackColor = System.Drawing.SystemColors.Window;
            this.txtX2BreakB4Make.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtX2BreakB4Make.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtX2BreakB4Make.Location = new System.Drawing.Point(595, 529);
            this.txtX2BreakB4Make.Margin = new System.Windows.Forms.Padding(4);
            this.txtX2BreakB4Make.Name = "txtX2BreakB4Make";
            this.txtX2BreakB4Make.ReadOnly = true;
            this.txtX2BreakB4Make.Size = new System.Drawing.Size(25, 27);
            this.txtX2BreakB4Make.TabIndex = 902;
            this.txtX2BreakB4Make.TabStop = false;
            this.txtX2BreakB4Make.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtX1BreakB4Make
            // 
            this.txtX1BreakB4Make.BackColor = System.Drawing.SystemColors.Window;
            this.txtX1BreakB4Make.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtX1BreakB4Make.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtX1BreakB4Make.Location = new System.Drawing.Point(571, 529);
            this.txtX1BreakB4Make.Margin = new System.Windows.Forms.Padding(4);
            this.txtX1BreakB4Make.Name = "txtX1BreakB4Make";
            this.txtX1BreakB4Make.ReadOnly = true;
            this.txtX1BreakB4Make.Size = new System.Drawing.Size(25, 27);
            this.txtX1BreakB4Make.TabIndex = 901;
            this.txtX1BreakB4Make.TabStop = false;
            this.txtX1BreakB4Make.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtXBreakB4Make
            // 
            this.txtXBreakB4Make.BackColor = System.Drawing.SystemColors.Window;
            this.txtXBreakB4Make.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtXBreakB4Make.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtXBreakB4Make.Location = new System.Drawing.Point(547, 529);
            this.txtXBreakB4Make.Margin = new System.Windows.Forms.Padding(4);
            this.txtXBreakB4Make.Name = "txtXBreakB4Make";
            this.txtXBreakB4Make.ReadOnly = true;
            this.txtXBreakB4Make.Size = new System.Drawing.Size(25, 27);
            this.txtXBreakB4Make.TabIndex = 900;
            this.txtXBreakB4Make.TabStop = false;
            this.txtXBreakB4Make.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // lblXMakeBreak
            // 
            this.lblXMakeBreak.BackColor = System.Drawing.Color.Silver;
            this.lblXMakeBreak.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblXMakeBreak.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblXMakeBreak.Location = new System.Drawing.Point(547, 482);
            this.lblXMakeBreak.Name = "lblXMakeBreak";
            this.lblXMakeBreak.Size = new System.Drawing.Size(73, 48);
            this.lblXMakeBreak.TabIndex = 899;
            this.lblXMakeBreak.Text = "make/break";
            this.lblXMakeBreak.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblRXTitle
            // 
            this.lblRXTitle.BackColor = System.Drawing.Color.Silver;
            this.lblRXTitle.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblRXTitle.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRXTitle.Location = new System.Drawing.Point(181, 455);
            this.lblRXTitle.Name = "lblRXTitle";
            this.lblRXTitle.Size = new System.Drawing.Size(280, 28);
            this.lblRXTitle.TabIndex = 898;
            this.lblRXTitle.Text = "measured resistance";
            this.lblRXTitle.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // txtXNum
            // 
            this.txtXNum.BackColor = System.Drawing.SystemColors.Window;
            this.txtXNum.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtXNum.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtXNum.Location = new System.Drawing.Point(14, 529);
            this.txtXNum.Margin = new System.Windows.Forms.Padding(4);
            this.txtXNum.Name = "txtXNum";
            this.txtXNum.ReadOnly = true;
            this.txtXNum.Size = new System.Drawing.Size(32, 27);
            this.txtXNum.TabIndex = 897;
            this.txtXNum.TabStop = false;
            this.txtXNum.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // lblXNum
            // 
            this.lblXNum.BackColor = System.Drawing.Color.Silver;
            this.lblXNum.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblXNum.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblXNum.Location = new System.Drawing.Point(14, 482);
            this.lblXNum.Name = "lblXNum";
            this.lblXNum.Size = new System.Drawing.Size(32, 48);
            this.lblXNum.TabIndex = 896;
            this.lblXNum.Text = "#";
            this.lblXNum.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // txtXTap
            // 
            this.txtXTap.BackColor = System.Drawing.SystemColors.Window;
            this.txtXTap.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtXTap.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtXTap.Location = new System.Drawing.Point(45, 529);
            this.txtXTap.Margin = new System.Windows.Forms.Padding(4);
            this.txtXTap.Name = "txtXTap";
            this.txtXTap.ReadOnly = true;
            this.txtXTap.Size = new System.Drawing.Size(58, 27);
            this.txtXTap.TabIndex = 895;
            this.txtXTap.TabStop = false;
            this.txtXTap.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // lblXTap
            // 
            this.lblXTap.BackColor = System.Drawing.Color.Silver;
            this.lblXTap.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblXTap.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblXTap.Location = new System.Drawing.Point(45, 482);
            this.lblXTap.Name = "lblXTap";
            this.lblXTap.Size = new System.Drawing.Size(58, 48);
            this.lblXTap.TabIndex = 894;
            this.lblXTap.Text = "tap";
            this.lblXTap.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // txtRxStability
            // 
            this.txtRxStability.BackColor = System.Drawing.SystemColors.Window;
            this.txtRxStability.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtRxStability.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRxStability.Location = new System.Drawing.Point(460, 529);
            this.txtRxStability.Margin = new System.Windows.Forms.Padding(4);
            this.txtRxStability.Name = "txtRxStability";
            this.txtRxStability.ReadOnly = true;
            this.txtRxStability.Size = new System.Drawing.Size(88, 27);
            this.txtRxStability.TabIndex = 893;
            this.txtRxStability.TabStop = false;
            this.txtRxStability.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // lblRxStability
            // 
            this.lblRxStability.BackColor = System.Drawing.Color.Silver;
            this.lblRxStability.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblRxStability.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRxStability.Location = new System.Drawing.Point(460, 482);
            this.lblRxStability.Name = "lblRxStability";
            this.lblRxStability.Size = new System.Drawing.Size(88, 48);
            this.lblRxStability.TabIndex = 892;
            this.lblRxStability.Text = "stability %";
            this.lblRxStability.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // txtRx2
            // 
            this.txtRx2.BackColor = System.Drawing.SystemColors.Window;
            this.txtRx2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtRx2.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRx2.Location = new System.Drawing.Point(367, 529);
            this.txtRx2.Name = "txtRx2";
            this.txtRx2.ReadOnly = true;
            this.txtRx2.Size = new System.Drawing.Size(94, 27);
            this.txtRx2.TabIndex = 888;
            this.txtRx2.TabStop = false;
            this.txtRx2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtRx2.MouseClick += new System.Windows.Forms.MouseEventHandler(this.txtRx2_MouseClick);
            // 
            // lblRx2
            // 
            this.lblRx2.BackColor = System.Drawing.Color.Silver;
            this.lblRx2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblRx2.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRx2.Location = new System.Drawing.Point(367, 482);
            this.lblRx2.Name = "lblRx2";
            this.lblRx2.Size = new System.Drawing.Size(94, 48);
            this.lblRx2.TabIndex = 889;
            this.lblRx2.Text = "X2-X3";
            this.lblRx2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblRx2.Click += new System.EventHandler(this.lblRx2_Click);
            // 
            // txtRx1
            // 
            this.txtRx1.BackColor = System.Drawing.SystemColors.Window;
            this.txtRx1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtRx1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRx1.Location = new System.Drawing.Point(274, 529);
            this.txtRx1.Name = "txtRx1";
            this.txtRx1.ReadOnly = true;
            this.txtRx1.Size = new System.Drawing.Size(94, 27);
            this.txtRx1.TabIndex = 887;
            this.txtRx1.TabStop = false;
            this.txtRx1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtRx1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.txtRx1_MouseClick);
            // 
            // lblRx1
            // 
            this.lblRx1.BackColor = System.Drawing.Color.Silver;
            this.lblRx1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblRx1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRx1.Location = new System.Drawing.Point(274, 482);
            this.lblRx1.Name = "lblRx1";
            this.lblRx1.Size = new System.Drawing.Size(94, 48);
            this.lblRx1.TabIndex = 890;
            this.lblRx1.Text = "X1-X3";
            this.lblRx1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblRx1.Click += new System.EventHandler(this.lblRx1_Click);
            // 
            // txtRx
            // 
            this.txtRx.BackColor = System.Drawing.SystemColors.Window;
            this.txtRx.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtRx.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRx.Location = new System.Drawing.Point(181, 529);
            this.txtRx.Name = "txtRx";
            this.txtRx.ReadOnly = true;
            this.txtRx.Size = new System.Drawing.Size(94, 27);
            this.txtRx.TabIndex = 886;
            this.txtRx.TabStop = false;
            this.txtRx.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtRx.MouseClick += new System.Windows.Forms.MouseEventHandler(this.txtRx_MouseClick);
            // 
            // lblRx
            // 
            this.lblRx.BackColor = System.Drawing.Color.Silver;
            this.lblRx.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblRx.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRx.Location = new System.Drawing.Point(181, 482);
            this.lblRx.Name = "lblRx";
            this.lblRx.Size = new System.Drawing.Size(94, 48);
            this.lblRx.TabIndex = 891;
            this.lblRx.Text = "X1-X2";
            this.lblRx.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblRx.Click += new System.EventHandler(this.lblRx_Click);
            // 
            // txtXI
            // 
            this.txtXI.BackColor = System.Drawing.SystemColors.Window;
            this.txtXI.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtXI.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtXI.Location = new System.Drawing.Point(102, 529);
            this.txtXI.Margin = new System.Windows.Forms.Padding(4);
            this.txtXI.Name = "txtXI";
            this.txtXI.ReadOnly = true;
            this.txtXI.Size = new System.Drawing.Size(80, 27);
            this.txtXI.TabIndex = 884;
            this.txtXI.TabStop = false;
            this.txtXI.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // lblXI
            // 
            this.lblXI.BackColor = System.Drawing.Color.Silver;
            this.lblXI.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblXI.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblXI.Location = new System.Drawing.Point(102, 482);
            this.lblXI.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblXI.Name = "lblXI";
            this.lblXI.Size = new System.Drawing.Size(80, 48);
            this.lblXI.TabIndex = 885;
            this.lblXI.Text = "Current (amp)";
            this.lblXI.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // txtH2BreakB4Make
            // 
            this.txtH2BreakB4Make.BackColor = System.Drawing.SystemColors.Window;
            this.txtH2BreakB4Make.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtH2BreakB4Make.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtH2BreakB4Make.Location = new System.Drawing.Point(595, 336);
            this.txtH2BreakB4Make.Margin = new System.Windows.Forms.Padding(4);
            this.txtH2BreakB4Make.Name = "txtH2BreakB4Make";
            this.txtH2BreakB4Make.ReadOnly = true;
            this.txtH2BreakB4Make.Size = new System.Drawing.Size(25, 27);
            this.txtH2BreakB4Make.TabIndex = 883;
            this.txtH2BreakB4Make.TabStop = false;
            this.txtH2BreakB4Make.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtH1BreakB4Make
            // 
            this.txtH1BreakB4Make.BackColor = System.Drawing.SystemColors.Window;
            this.txtH1BreakB4Make.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtH1BreakB4Make.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtH1BreakB4Make.Location = new System.Drawing.Point(571, 336);
            this.txtH1BreakB4Make.Margin = new System.Windows.Forms.Padding(4);
            this.txtH1BreakB4Make.Name = "txtH1BreakB4Make";
            this.txtH1BreakB4Make.ReadOnly = true;
            this.txtH1BreakB4Make.Size = new System.Drawing.Size(25, 27);
            this.txtH1BreakB4Make.TabIndex = 882;
            this.txtH1BreakB4Make.TabStop = false;
            this.txtH1BreakB4Make.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtHBreakB4Make
            // 
            this.txtHBreakB4Make.BackColor = System.Drawing.SystemColors.Window;
            this.txtHBreakB4Make.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtHBreakB4Make.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtHBreakB4Make.Location = new System.Drawing.Point(547, 336);
            this.txtHBreakB4Make.Margin = new System.Windows.Forms.Padding(4);
            this.txtHBreakB4Make.Name = "txtHBreakB4Make";
            this.txtHBreakB4Make.ReadOnly = true;
            this.txtHBreakB4Make.Size = new System.Drawing.Size(25, 27);
            this.txtHBreakB4Make.TabIndex = 881;
            this.txtHBreakB4Make.TabStop = false;
            this.txtHBreakB4Make.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // lblHMakeBreak
            // 
            this.lblHMakeBreak.BackColor = System.Drawing.Color.Silver;
            this.lblHMakeBreak.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblHMakeBreak.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHMakeBreak.Location = new System.Drawing.Point(547, 289);
            this.lblHMakeBreak.Name = "lblHMakeBreak";
            this.lblHMakeBreak.Size = new System.Drawing.Size(73, 48);
            this.lblHMakeBreak.TabIndex = 880;
            this.lblHMakeBreak.Text = "make/break";
            this.lblHMakeBreak.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblRHTitle
            // 
            this.lblRHTitle.BackColor = System.Drawing.Color.Silver;
            this.lblRHTitle.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblRHTitle.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRHTitle.Location = new System.Drawing.Point(181, 262);
            this.lblRHTitle.Name = "lblRHTitle";
            this.lblRHTitle.Size = new System.Drawing.Size(280, 28);
            this.lblRHTitle.TabIndex = 879;
            this.lblRHTitle.Text = "measured resistance";
            this.lblRHTitle.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // txtHNum
            // 
            this.txtHNum.BackColor = System.Drawing.SystemColors.Window;
            this.txtHNum.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtHNum.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtHNum.Location = new System.Drawing.Point(14, 336);
            this.txtHNum.Margin = new System.Windows.Forms.Padding(4);
            this.txtHNum.Name = "txtHNum";
            this.txtHNum.ReadOnly = true;
            this.txtHNum.Size = new System.Drawing.Size(32, 27);
            this.txtHNum.TabIndex = 878;
            this.txtHNum.TabStop = false;
            this.txtHNum.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // lblHNum
            // 
            this.lblHNum.BackColor = System.Drawing.Color.Silver;
            this.lblHNum.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblHNum.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHNum.Location = new System.Drawing.Point(14, 289);
            this.lblHNum.Name = "lblHNum";
            this.lblHNum.Size = new System.Drawing.Size(32, 48);
            this.lblHNum.TabIndex = 877;
            this.lblHNum.Text = "#";
            this.lblHNum.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // txtHTap
            // 
            this.txtHTap.BackColor = System.Drawing.SystemColors.Window;
            this.txtHTap.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtHTap.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtHTap.Location = new System.Drawing.Point(45, 336);
            this.txtHTap.Margin = new System.Windows.Forms.Padding(4);
            this.txtHTap.Name = "txtHTap";
            this.txtHTap.ReadOnly = true;
            this.txtHTap.Size = new System.Drawing.Size(58, 27);
            this.txtHTap.TabIndex = 876;
            this.txtHTap.TabStop = false;
            this.txtHTap.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // lblHTap
            // 
            this.lblHTap.BackColor = System.Drawing.Color.Silver;
            this.lblHTap.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblHTap.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHTap.Location = new System.Drawing.Point(45, 289);
            this.lblHTap.Name = "lblHTap";
            this.lblHTap.Size = new System.Drawing.Size(58, 48);
            this.lblHTap.TabIndex = 875;
            this.lblHTap.Text = "tap";
            this.lblHTap.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // txtRhStability
            // 
            this.txtRhStability.BackColor = System.Drawing.SystemColors.Window;
            this.txtRhStability.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtRhStability.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRhStability.Location = new System.Drawing.Point(460, 336);
            this.txtRhStability.Margin = new System.Windows.Forms.Padding(4);
            this.txtRhStability.Name = "txtRhStability";
            this.txtRhStability.ReadOnly = true;
            this.txtRhStability.Size = new System.Drawing.Size(88, 27);
            this.txtRhStability.TabIndex = 874;
            this.txtRhStability.TabStop = false;
            this.txtRhStability.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // lblRhStability
            // 
            this.lblRhStability.BackColor = System.Drawing.Color.Silver;
            this.lblRhStability.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblRhStability.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRhStability.Location = new System.Drawing.Point(460, 289);
            this.lblRhStability.Name = "lblRhStability";
            this.lblRhStability.Size = new System.Drawing.Size(88, 48);
            this.lblRhStability.TabIndex = 873;
            this.lblRhStability.Text = "stability %";
            this.lblRhStability.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // txtRh2
            // 
            this.txtRh2.BackColor = System.Drawing.SystemColors.Window;
            this.txtRh2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtRh2.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRh2.Location = new System.Drawing.Point(367, 336);
            this.txtRh2.Name = "txtRh2";
            this.txtRh2.ReadOnly = true;
            this.txtRh2.Size = new System.Drawing.Size(94, 27);
            this.txtRh2.TabIndex = 869;
            this.txtRh2.TabStop = false;
            this.txtRh2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtRh2.MouseClick += new System.Windows.Forms.MouseEventHandler(this.txtRh2_MouseClick);
            // 
            // lblRh2
            // 
            this.lblRh2.BackColor = System.Drawing.Color.Silver;
            this.lblRh2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblRh2.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRh2.Location = new System.Drawing.Point(367, 289);
            this.lblRh2.Name = "lblRh2";
            this.lblRh2.Size = new System.Drawing.Size(94, 48);
            this.lblRh2.TabIndex = 870;
            this.lblRh2.Text = "H2-H3";
            this.lblRh2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblRh2.Click += new System.EventHandler(this.lblRh2_Click);
            // 
            // txtRh1
            // 
            this.txtRh1.BackColor = System.Drawing.SystemColors.Window;
            this.txtRh1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtRh1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRh1.Location = new System.Drawing.Point(274, 336);
            this.txtRh1.Name = "txtRh1";
            this.txtRh1.ReadOnly = true;
            this.txtRh1.Size = new System.Drawing.Size(94, 27);
            this.txtRh1.TabIndex = 868;
            this.txtRh1.TabStop = false;
            this.txtRh1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtRh1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.txtRh1_MouseClick);
            // 
            // lblRh1
            // 
            this.lblRh1.BackColor = System.Drawing.Color.Silver;
            this.lblRh1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblRh1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRh1.Location = new System.Drawing.Point(274, 289);
            this.lblRh1.Name = "lblRh1";
            this.lblRh1.Size = new System.Drawing.Size(94, 48);
            this.lblRh1.TabIndex = 871;
            this.lblRh1.Text = "H1-H3";
            this.lblRh1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblRh1.Click += new System.EventHandler(this.lblRh1_Click);
            // 
            // txtRh
            // 
            this.txtRh.BackColor = System.Drawing.SystemColors.Window;
            this.txtRh.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtRh.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRh.Location = new System.Drawing.Point(181, 336);
            this.txtRh.Name = "txtRh";
            this.txtRh.ReadOnly = true;
            this.txtRh.Size = new System.Drawing.Size(94, 27);
            this.txtRh.TabIndex = 867;
            this.txtRh.TabStop = false;
            this.txtRh.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtRh.MouseClick += new System.Windows.Forms.MouseEventHandler(this.txtRh_MouseClick);
            // 
            // lblRh
            // 
            this.lblRh.BackColor = System.Drawing.Color.Silver;
            this.lblRh.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblRh.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRh.Location = new System.Drawing.Point(181, 289);
            this.lblRh.Name = "lblRh";
            this.lblRh.Size = new System.Drawing.Size(94, 48);
            this.lblRh.TabIndex = 872;
            this.lblRh.Text = "H1-H2";
            this.lblRh.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblRh.Click += new System.EventHandler(this.lblRh_Click);
            // 
            // txtHI
            // 
            this.txtHI.BackColor = System.Drawing.SystemColors.Window;
            this.txtHI.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtHI.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtHI.Location = new System.Drawing.Point(102, 336);
            this.txtHI.Margin = new System.Windows.Forms.Padding(4);
            this.txtHI.Name = "txtHI";
            this.txtHI.ReadOnly = true;
            this.txtHI.Size = new System.Drawing.Size(80, 27);
            this.txtHI.TabIndex = 865;
            this.txtHI.TabStop = false;
            this.txtHI.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // lblHI
            // 
            this.lblHI.BackColor = System.Drawing.Color.Silver;
            this.lblHI.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblHI.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHI.Location = new System.Drawing.Point(102, 289);
            this.lblHI.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblHI.Name = "lblHI";
            this.lblHI.Size = new System.Drawing.Size(80, 48);
            this.lblHI.TabIndex = 866;
            this.lblHI.Text = "Current (amp)";
            this.lblHI.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // btnRepeat
            // 
            this.btnRepeat.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.btnRepeat.Enabled = false;
            this.btnRepeat.Font = new System.Drawing.Font("Tahoma", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnRepeat.Location = new System.Drawing.Point(110, 58);
            this.btnRepeat.Name = "btnRepeat";
            this.btnRepeat.Size = new System.Drawing.Size(78, 65);
            this.btnRepeat.TabIndex = 3;
            this.btnRepeat.Text = "prev test";
            this.btnRepeat.UseVisualStyleBackColor = false;
            this.btnRepeat.Paint += new System.Windows.Forms.PaintEventHandler(this.btnRepeat_Paint);
            this.btnRepeat.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.btnRepeat_PreviewKeyDown);
            this.btnRepeat.Click += new System.EventHandler(this.btnRepeat_Click);
            this.btnRepeat.Enter += new System.EventHandler(this.btnRepeat_Enter);
            // 
            // btnContinue
            // 
            this.btnContinue.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.btnContinue.Enabled = false;
            this.btnContinue.Font = new System.Drawing.Font("Tahoma", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnContinue.Location = new System.Drawing.Point(406, 58);
            this.btnContinue.Name = "btnContinue";
            this.btnContinue.Size = new System.Drawing.Size(78, 65);
            this.btnContinue.TabIndex = 4;
            this.btnContinue.Text = "next test";
            this.btnContinue.UseVisualStyleBackColor = false;
            this.btnContinue.Paint += new System.Windows.Forms.PaintEventHandler(this.btnContinue_Paint);
            this.btnContinue.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.btnContinue_PreviewKeyDown);
            this.btnContinue.Click += new System.EventHandler(this.btnContinue_Click);
            this.btnContinue.Enter += new System.EventHandler(this.btnContinue_Enter);
            // 
            // lblTitle
            // 
            this.lblTitle.BackColor = System.Drawing.SystemColors.Control;
            this.lblTitle.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblTitle.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Location = new System.Drawing.Point(118, 2);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(512, 28);
            this.lblTitle.TabIndex = 910;
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // tmrBrkB4Mak
            // 
            this.tmrBrkB4Mak.Interval = 500;
            this.tmrBrkB4Mak.Tick += new System.EventHandler(this.tmrBrkB4Mak_Tick);
            // 
            // lblVersion
            // 
            this.lblVersion.BackColor = System.Drawing.SystemColors.Control;
            this.lblVersion.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblVersion.Location = new System.Drawing.Point(1, 3);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(112, 51);
            this.lblVersion.TabIndex = 911;
            this.lblVersion.Text = "version";
            this.lblVersion.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // txtH2BreakB4Make_1
            // 
            this.txtH2BreakB4Make_1.BackColor = System.Drawing.SystemColors.Window;
            this.txtH2BreakB4Make_1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtH2BreakB4Make_1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtH2BreakB4Make_1.Location = new System.Drawing.Point(595, 362);
            this.txtH2BreakB4Make_1.Margin = new System.Windows.Forms.Padding(4);
            this.txtH2BreakB4Make_1.Name = "txtH2BreakB4Make_1";
            this.txtH2BreakB4Make_1.ReadOnly = true;
            this.txtH2BreakB4Make_1.Size = new System.Drawing.Size(25, 27);
            this.txtH2BreakB4Make_1.TabIndex = 994;
            this.txtH2BreakB4Make_1.TabStop = false;
            this.txtH2BreakB4Make_1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtH1BreakB4Make_1
            // 
            this.txtH1BreakB4Make_1.BackColor = System.Drawing.SystemColors.Window;
            this.txtH1BreakB4Make_1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtH1BreakB4Make_1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtH1BreakB4Make_1.Location = new System.Drawing.Point(571, 362);
            this.txtH1BreakB4Make_1.Margin = new System.Windows.Forms.Padding(4);
            this.txtH1BreakB4Make_1.Name = "txtH1BreakB4Make_1";
            this.txtH1BreakB4Make_1.ReadOnly = true;
            this.txtH1BreakB4Make_1.Size = new System.Drawing.Size(25, 27);
            this.txtH1BreakB4Make_1.TabIndex = 993;
            this.txtH1BreakB4Make_1.TabStop = false;
            this.txtH1BreakB4Make_1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtHBreakB4Make_1
            // 
            this.txtHBreakB4Make_1.BackColor = System.Drawing.SystemColors.Window;
            this.txtHBreakB4Make_1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtHBreakB4Make_1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtHBreakB4Make_1.Location = new System.Drawing.Point(547, 362);
            this.txtHBreakB4Make_1.Margin = new System.Windows.Forms.Padding(4);
            this.txtHBreakB4Make_1.Name = "txtHBreakB4Make_1";
            this.txtHBreakB4Make_1.ReadOnly = true;
            this.txtHBreakB4Make_1.Size = new System.Drawing.Size(25, 27);
            this.txtHBreakB4Make_1.TabIndex = 992;
            this.txtHBreakB4Make_1.TabStop = false;
            this.txtHBreakB4Make_1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtHNum_1
            // 
            this.txtHNum_1.BackColor = System.Drawing.SystemColors.Window;
            this.txtHNum_1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtHNum_1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtHNum_1.Location = new System.Drawing.Point(14, 362);
            this.txtHNum_1.Margin = new System.Windows.Forms.Padding(4);
            this.txtHNum_1.Name = "txtHNum_1";
            this.txtHNum_1.ReadOnly = true;
            this.txtHNum_1.Size = new System.Drawing.Size(32, 27);
            this.txtHNum_1.TabIndex = 991;
            this.txtHNum_1.TabStop = false;
            this.txtHNum_1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtHTap_1
            // 
            this.txtHTap_1.BackColor = System.Drawing.SystemColors.Window;
            this.txtHTap_1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtHTap_1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtHTap_1.Location = new System.Drawing.Point(45, 362);
            this.txtHTap_1.Margin = new System.Windows.Forms.Padding(4);
            this.txtHTap_1.Name = "txtHTap_1";
            this.txtHTap_1.ReadOnly = true;
            this.txtHTap_1.Size = new System.Drawing.Size(58, 27);
            this.txtHTap_1.TabIndex = 990;
            this.txtHTap_1.TabStop = false;
            this.txtHTap_1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtRhStability_1
            // 
            this.txtRhStability_1.BackColor = System.Drawing.SystemColors.Window;
            this.txtRhStability_1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtRhStability_1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRhStability_1.Location = new System.Drawing.Point(460, 362);
            this.txtRhStability_1.Margin = new System.Windows.Forms.Padding(4);
            this.txtRhStability_1.Name = "txtRhStability_1";
            this.txtRhStability_1.ReadOnly = true;
            this.txtRhStability_1.Size = new System.Drawing.Size(88, 27);
            this.txtRhStability_1.TabIndex = 989;
            this.txtRhStability_1.TabStop = false;
            this.txtRhStability_1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtRh2_1
            // 
            this.txtRh2_1.BackColor = System.Drawing.SystemColors.Window;
            this.txtRh2_1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtRh2_1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRh2_1.Location = new System.Drawing.Point(367, 362);
            this.txtRh2_1.Name = "txtRh2_1";
            this.txtRh2_1.ReadOnly = true;
            this.txtRh2_1.Size = new System.Drawing.Size(94, 27);
            this.txtRh2_1.TabIndex = 988;
            this.txtRh2_1.TabStop = false;
            this.txtRh2_1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtRh1_1
            // 
            this.txtRh1_1.BackColor = System.Drawing.SystemColors.Window;
            this.txtRh1_1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtRh1_1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRh1_1.Location = new System.Drawing.Point(274, 362);
            this.txtRh1_1.Name = "txtRh1_1";
            this.txtRh1_1.ReadOnly = true;
            this.txtRh1_1.Size = new System.Drawing.Size(94, 27);
            this.txtRh1_1.TabIndex = 987;
            this.txtRh1_1.TabStop = false;
            this.txtRh1_1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtRh_1
            // 
            this.txtRh_1.BackColor = System.Drawing.SystemColors.Window;
            this.txtRh_1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtRh_1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRh_1.Location = new System.Drawing.Point(181, 362);
            this.txtRh_1.Name = "txtRh_1";
            this.txtRh_1.ReadOnly = true;
            this.txtRh_1.Size = new System.Drawing.Size(94, 27);
            this.txtRh_1.TabIndex = 986;
            this.txtRh_1.TabStop = false;
            this.txtRh_1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtHI_1
            // 
            this.txtHI_1.BackColor = System.Drawing.SystemColors.Window;
            this.txtHI_1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtHI_1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtHI_1.Location = new System.Drawing.Point(102, 362);
            this.txtHI_1.Margin = new System.Windows.Forms.Padding(4);
            this.txtHI_1.Name = "txtHI_1";
            this.txtHI_1.ReadOnly = true;
            this.txtHI_1.Size = new System.Drawing.Size(80, 27);
            this.txtHI_1.TabIndex = 985;
            this.txtHI_1.TabStop = false;
            this.txtHI_1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtH2BreakB4Make_2
            // 
            this.txtH2BreakB4Make_2.BackColor = System.Drawing.SystemColors.Window;
            this.txtH2BreakB4Make_2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtH2BreakB4Make_2.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtH2BreakB4Make_2.Location = new System.Drawing.Point(595, 388);
            this.txtH2BreakB4Make_2.Margin = new System.Windows.Forms.Padding(4);
            this.txtH2BreakB4Make_2.Name = "txtH2BreakB4Make_2";
            this.txtH2BreakB4Make_2.ReadOnly = true;
            this.txtH2BreakB4Make_2.Size = new System.Drawing.Size(25, 27);
            this.txtH2BreakB4Make_2.TabIndex = 1004;
            this.txtH2BreakB4Make_2.TabStop = false;
            this.txtH2BreakB4Make_2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtH1BreakB4Make_2
            // 
            this.txtH1BreakB4Make_2.BackColor = System.Drawing.SystemColors.Window;
            this.txtH1BreakB4Make_2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtH1BreakB4Make_2.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtH1BreakB4Make_2.Location = new System.Drawing.Point(571, 388);
            this.txtH1BreakB4Make_2.Margin = new System.Windows.Forms.Padding(4);
            this.txtH1BreakB4Make_2.Name = "txtH1BreakB4Make_2";
            this.txtH1BreakB4Make_2.ReadOnly = true;
            this.txtH1BreakB4Make_2.Size = new System.Drawing.Size(25, 27);
            this.txtH1BreakB4Make_2.TabIndex = 1003;
            this.txtH1BreakB4Make_2.TabStop = false;
            this.txtH1BreakB4Make_2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtHBreakB4Make_2
            // 
            this.txtHBreakB4Make_2.BackColor = System.Drawing.SystemColors.Window;
            this.txtHBreakB4Make_2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtHBreakB4Make_2.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtHBreakB4Make_2.Location = new System.Drawing.Point(547, 388);
            this.txtHBreakB4Make_2.Margin = new System.Windows.Forms.Padding(4);
            this.txtHBreakB4Make_2.Name = "txtHBreakB4Make_2";
            this.txtHBreakB4Make_2.ReadOnly = true;
            this.txtHBreakB4Make_2.Size = new System.Drawing.Size(25, 27);
            this.txtHBreakB4Make_2.TabIndex = 1002;
            this.txtHBreakB4Make_2.TabStop = false;
            this.txtHBreakB4Make_2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtHNum_2
            // 
            this.txtHNum_2.BackColor = System.Drawing.SystemColors.Window;
            this.txtHNum_2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtHNum_2.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtHNum_2.Location = new System.Drawing.Point(14, 388);
            this.txtHNum_2.Margin = new System.Windows.Forms.Padding(4);
            this.txtHNum_2.Name = "txtHNum_2";
            this.txtHNum_2.ReadOnly = true;
            this.txtHNum_2.Size = new System.Drawing.Size(32, 27);
            this.txtHNum_2.TabIndex = 1001;
            this.txtHNum_2.TabStop = false;
            this.txtHNum_2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtHTap_2
            // 
            this.txtHTap_2.BackColor = System.Drawing.SystemColors.Window;
            this.txtHTap_2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtHTap_2.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtHTap_2.Location = new System.Drawing.Point(45, 388);
            this.txtHTap_2.Margin = new System.Windows.Forms.Padding(4);
            this.txtHTap_2.Name = "txtHTap_2";
            this.txtHTap_2.ReadOnly = true;
            this.txtHTap_2.Size = new System.Drawing.Size(58, 27);
            this.txtHTap_2.TabIndex = 1000;
            this.txtHTap_2.TabStop = false;
            this.txtHTap_2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtRhStability_2
            // 
            this.txtRhStability_2.BackColor = System.Drawing.SystemColors.Window;
            this.txtRhStability_2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtRhStability_2.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRhStability_2.Location = new System.Drawing.Point(460, 388);
            this.txtRhStability_2.Margin = new System.Windows.Forms.Padding(4);
            this.txtRhStability_2.Name = "txtRhStability_2";
            this.txtRhStability_2.ReadOnly = true;
            this.txtRhStability_2.Size = new System.Drawing.Size(88, 27);
            this.txtRhStability_2.TabIndex = 999;
            this.txtRhStability_2.TabStop = false;
            this.txtRhStability_2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtRh2_2
            // 
            this.txtRh2_2.BackColor = System.Drawing.SystemColors.Window;
            this.txtRh2_2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtRh2_2.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRh2_2.Location = new System.Drawing.Point(367, 388);
            this.txtRh2_2.Name = "txtRh2_2";
            this.txtRh2_2.ReadOnly = true;
            this.txtRh2_2.Size = new System.Drawing.Size(94, 27);
            this.txtRh2_2.TabIndex = 998;
            this.txtRh2_2.TabStop = false;
            this.txtRh2_2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtRh1_2
            // 
            this.txtRh1_2.BackColor = System.Drawing.SystemColors.Window;
            this.txtRh1_2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtRh1_2.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRh1_2.Location = new System.Drawing.Point(274, 388);
            this.txtRh1_2.Name = "txtRh1_2";
            this.txtRh1_2.ReadOnly = true;
            this.txtRh1_2.Size = new System.Drawing.Size(94, 27);
            this.txtRh1_2.TabIndex = 997;
            this.txtRh1_2.TabStop = false;
            this.txtRh1_2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtRh_2
            // 
            this.txtRh_2.BackColor = System.Drawing.SystemColors.Window;
            this.txtRh_2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtRh_2.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRh_2.Location = new System.Drawing.Point(181, 388);
            this.txtRh_2.Name = "txtRh_2";
            this.txtRh_2.ReadOnly = true;
            this.txtRh_2.Size = new System.Drawing.Size(94, 27);
            this.txtRh_2.TabIndex = 996;
            this.txtRh_2.TabStop = false;
            this.txtRh_2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtHI_2
            // 
            this.txtHI_2.BackColor = System.Drawing.SystemColors.Window;
            this.txtHI_2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtHI_2.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtHI_2.Location = new System.Drawing.Point(102, 388);
            this.txtHI_2.Margin = new System.Windows.Forms.Padding(4);
            this.txtHI_2.Name = "txtHI_2";
            this.txtHI_2.ReadOnly = true;
            this.txtHI_2.Size = new System.Drawing.Size(80, 27);
            this.txtHI_2.TabIndex = 995;
            this.txtHI_2.TabStop = false;
            this.txtHI_2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtX2BreakB4Make_1
            // 
            this.txtX2BreakB4Make_1.BackColor = System.Drawing.SystemColors.Window;
            this.txtX2BreakB4Make_1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtX2BreakB4Make_1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtX2BreakB4Make_1.Location = new System.Drawing.Point(595, 556);
            this.txtX2BreakB4Make_1.Margin = new System.Windows.Forms.Padding(4);
            this.txtX2BreakB4Make_1.Name = "txtX2BreakB4Make_1";
            this.txtX2BreakB4Make_1.ReadOnly = true;
            this.txtX2BreakB4Make_1.Size = new System.Drawing.Size(25, 27);
            this.txtX2BreakB4Make_1.TabIndex = 1014;
            this.txtX2BreakB4Make_1.TabStop = false;
            this.txtX2BreakB4Make_1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtX1BreakB4Make_1
            // 
            this.txtX1BreakB4Make_1.BackColor = System.Drawing.SystemColors.Window;
            this.txtX1BreakB4Make_1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtX1BreakB4Make_1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtX1BreakB4Make_1.Location = new System.Drawing.Point(571, 556);
            this.txtX1BreakB4Make_1.Margin = new System.Windows.Forms.Padding(4);
            this.txtX1BreakB4Make_1.Name = "txtX1BreakB4Make_1";
            this.txtX1BreakB4Make_1.ReadOnly = true;
            this.txtX1BreakB4Make_1.Size = new System.Drawing.Size(25, 27);
            this.txtX1BreakB4Make_1.TabIndex = 1013;
            this.txtX1BreakB4Make_1.TabStop = false;
            this.txtX1BreakB4Make_1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtXBreakB4Make_1
            // 
            this.txtXBreakB4Make_1.BackColor = System.Drawing.SystemColors.Window;
            this.txtXBreakB4Make_1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtXBreakB4Make_1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtXBreakB4Make_1.Location = new System.Drawing.Point(547, 556);
            this.txtXBreakB4Make_1.Margin = new System.Windows.Forms.Padding(4);
            this.txtXBreakB4Make_1.Name = "txtXBreakB4Make_1";
            this.txtXBreakB4Make_1.ReadOnly = true;
            this.txtXBreakB4Make_1.Size = new System.Drawing.Size(25, 27);
            this.txtXBreakB4Make_1.TabIndex = 1012;
            this.txtXBreakB4Make_1.TabStop = false;
            this.txtXBreakB4Make_1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtXNum_1
            // 
            this.txtXNum_1.BackColor = System.Drawing.SystemColors.Window;
            this.txtXNum_1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtXNum_1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtXNum_1.Location = new System.Drawing.Point(14, 556);
            this.txtXNum_1.Margin = new System.Windows.Forms.Padding(4);
            this.txtXNum_1.Name = "txtXNum_1";
            this.txtXNum_1.ReadOnly = true;
            this.txtXNum_1.Size = new System.Drawing.Size(32, 27);
            this.txtXNum_1.TabIndex = 1011;
            this.txtXNum_1.TabStop = false;
            this.txtXNum_1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtXTap_1
            // 
            this.txtXTap_1.BackColor = System.Drawing.SystemColors.Window;
            this.txtXTap_1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtXTap_1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtXTap_1.Location = new System.Drawing.Point(45, 556);
            this.txtXTap_1.Margin = new System.Windows.Forms.Padding(4);
            this.txtXTap_1.Name = "txtXTap_1";
            this.txtXTap_1.ReadOnly = true;
            this.txtXTap_1.Size = new System.Drawing.Size(58, 27);
            this.txtXTap_1.TabIndex = 1010;
            this.txtXTap_1.TabStop = false;
            this.txtXTap_1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtRxStability_1
            // 
            this.txtRxStability_1.BackColor = System.Drawing.SystemColors.Window;
            this.txtRxStability_1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtRxStability_1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRxStability_1.Location = new System.Drawing.Point(460, 556);
            this.txtRxStability_1.Margin = new System.Windows.Forms.Padding(4);
            this.txtRxStability_1.Name = "txtRxStability_1";
            this.txtRxStability_1.ReadOnly = true;
            this.txtRxStability_1.Size = new System.Drawing.Size(88, 27);
            this.txtRxStability_1.TabIndex = 1009;
            this.txtRxStability_1.TabStop = false;
            this.txtRxStability_1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtRx2_1
            // 
            this.txtRx2_1.BackColor = System.Drawing.SystemColors.Window;
            this.txtRx2_1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtRx2_1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRx2_1.Location = new System.Drawing.Point(367, 556);
            this.txtRx2_1.Name = "txtRx2_1";
            this.txtRx2_1.ReadOnly = true;
            this.txtRx2_1.Size = new System.Drawing.Size(94, 27);
            this.txtRx2_1.TabIndex = 1008;
            this.txtRx2_1.TabStop = false;
            this.txtRx2_1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtRx1_1
            // 
            this.txtRx1_1.BackColor = System.Drawing.SystemColors.Window;
            this.txtRx1_1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtRx1_1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRx1_1.Location = new System.Drawing.Point(274, 556);
            this.txtRx1_1.Name = "txtRx1_1";
            this.txtRx1_1.ReadOnly = true;
            this.txtRx1_1.Size = new System.Drawing.Size(94, 27);
            this.txtRx1_1.TabIndex = 1007;
            this.txtRx1_1.TabStop = false;
            this.txtRx1_1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtRx_1
            // 
            this.txtRx_1.BackColor = System.Drawing.SystemColors.Window;
            this.txtRx_1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtRx_1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRx_1.Location = new System.Drawing.Point(181, 556);
            this.txtRx_1.Name = "txtRx_1";
            this.txtRx_1.ReadOnly = true;
            this.txtRx_1.Size = new System.Drawing.Size(94, 27);
            this.txtRx_1.TabIndex = 1006;
            this.txtRx_1.TabStop = false;
            this.txtRx_1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtXI_1
            // 
            this.txtXI_1.BackColor = System.Drawing.SystemColors.Window;
            this.txtXI_1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtXI_1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtXI_1.Location = new System.Drawing.Point(102, 556);
            this.txtXI_1.Margin = new System.Windows.Forms.Padding(4);
            this.txtXI_1.Name = "txtXI_1";
            this.txtXI_1.ReadOnly = true;
            this.txtXI_1.Size = new System.Drawing.Size(80, 27);
            this.txtXI_1.TabIndex = 1005;
            this.txtXI_1.TabStop = false;
            this.txtXI_1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtX2BreakB4Make_2
            // 
            this.txtX2BreakB4Make_2.BackColor = System.Drawing.SystemColors.Window;
            this.txtX2BreakB4Make_2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtX2BreakB4Make_2.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtX2BreakB4Make_2.Location = new System.Drawing.Point(595, 583);
            this.txtX2BreakB4Make_2.Margin = new System.Windows.Forms.Padding(4);
            this.txtX2BreakB4Make_2.Name = "txtX2BreakB4Make_2";
            this.txtX2BreakB4Make_2.ReadOnly = true;
            this.txtX2BreakB4Make_2.Size = new System.Drawing.Size(25, 27);
            this.txtX2BreakB4Make_2.TabIndex = 1024;
            this.txtX2BreakB4Make_2.TabStop = false;
            this.txtX2BreakB4Make_2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtX1BreakB4Make_2
            // 
            this.txtX1BreakB4Make_2.BackColor = System.Drawing.SystemColors.Window;
            this.txtX1BreakB4Make_2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtX1BreakB4Make_2.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtX1BreakB4Make_2.Location = new System.Drawing.Point(571, 583);
            this.txtX1BreakB4Make_2.Margin = new System.Windows.Forms.Padding(4);
            this.txtX1BreakB4Make_2.Name = "txtX1BreakB4Make_2";
            this.txtX1BreakB4Make_2.ReadOnly = true;
            this.txtX1BreakB4Make_2.Size = new System.Drawing.Size(25, 27);
            this.txtX1BreakB4Make_2.TabIndex = 1023;
            this.txtX1BreakB4Make_2.TabStop = false;
            this.txtX1BreakB4Make_2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtXBreakB4Make_2
            // 
            this.txtXBreakB4Make_2.BackColor = System.Drawing.SystemColors.Window;
            this.txtXBreakB4Make_2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtXBreakB4Make_2.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtXBreakB4Make_2.Location = new System.Drawing.Point(547, 583);
            this.txtXBreakB4Make_2.Margin = new System.Windows.Forms.Padding(4);
            this.txtXBreakB4Make_2.Name = "txtXBreakB4Make_2";
            this.txtXBreakB4Make_2.ReadOnly = true;
            this.txtXBreakB4Make_2.Size = new System.Drawing.Size(25, 27);
            this.txtXBreakB4Make_2.TabIndex = 1022;
            this.txtXBreakB4Make_2.TabStop = false;
            this.txtXBreakB4Make_2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtXNum_2
            // 
            this.txtXNum_2.BackColor = System.Drawing.SystemColors.Window;
            this.txtXNum_2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtXNum_2.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtXNum_2.Location = new System.Drawing.Point(14, 583);
            this.txtXNum_2.Margin = new System.Windows.Forms.Padding(4);
            this.txtXNum_2.Name = "txtXNum_2";
            this.txtXNum_2.ReadOnly = true;
            this.txtXNum_2.Size = new System.Drawing.Size(32, 27);
            this.txtXNum_2.TabIndex = 1021;
            this.txtXNum_2.TabStop = false;
            this.txtXNum_2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtXTap_2
            // 
            this.txtXTap_2.BackColor = System.Drawing.SystemColors.Window;
            this.txtXTap_2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtXTap_2.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtXTap_2.Location = new System.Drawing.Point(45, 583);
            this.txtXTap_2.Margin = new System.Windows.Forms.Padding(4);
            this.txtXTap_2.Name = "txtXTap_2";
            this.txtXTap_2.ReadOnly = true;
            this.txtXTap_2.Size = new System.Drawing.Size(58, 27);
            this.txtXTap_2.TabIndex = 1020;
            this.txtXTap_2.TabStop = false;
            this.txtXTap_2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtRxStability_2
            // 
            this.txtRxStability_2.BackColor = System.Drawing.SystemColors.Window;
            this.txtRxStability_2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtRxStability_2.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRxStability_2.Location = new System.Drawing.Point(460, 583);
            this.txtRxStability_2.Margin = new System.Windows.Forms.Padding(4);
            this.txtRxStability_2.Name = "txtRxStability_2";
            this.txtRxStability_2.ReadOnly = true;
            this.txtRxStability_2.Size = new System.Drawing.Size(88, 27);
            this.txtRxStability_2.TabIndex = 1019;
            this.txtRxStability_2.TabStop = false;
            this.txtRxStability_2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtRx2_2
            // 
            this.txtRx2_2.BackColor = System.Drawing.SystemColors.Window;
            this.txtRx2_2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtRx2_2.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRx2_2.Location = new System.Drawing.Point(367, 583);
            this.txtRx2_2.Name = "txtRx2_2";
            this.txtRx2_2.ReadOnly = true;
            this.txtRx2_2.Size = new System.Drawing.Size(94, 27);
            this.txtRx2_2.TabIndex = 1018;
            this.txtRx2_2.TabStop = false;
            this.txtRx2_2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtRx1_2
            // 
            this.txtRx1_2.BackColor = System.Drawing.SystemColors.Window;
            this.txtRx1_2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtRx1_2.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRx1_2.Location = new System.Drawing.Point(274, 583);
            this.txtRx1_2.Name = "txtRx1_2";
            this.txtRx1_2.ReadOnly = true;
            this.txtRx1_2.Size = new System.Drawing.Size(94, 27);
            this.txtRx1_2.TabIndex = 1017;
            this.txtRx1_2.TabStop = false;
            this.txtRx1_2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtRx_2
            // 
            this.txtRx_2.BackColor = System.Drawing.SystemColors.Window;
            this.txtRx_2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtRx_2.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRx_2.Location = new System.Drawing.Point(181, 583);
            this.txtRx_2.Name = "txtRx_2";
            this.txtRx_2.ReadOnly = true;
            this.txtRx_2.Size = new System.Drawing.Size(94, 27);
            this.txtRx_2.TabIndex = 1016;
            this.txtRx_2.TabStop = false;
            this.txtRx_2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtXI_2
            // 
            this.txtXI_2.BackColor = System.Drawing.SystemColors.Window;
            this.txtXI_2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtXI_2.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtXI_2.Location = new System.Drawing.Point(102, 583);
            this.txtXI_2.Margin = new System.Windows.Forms.Padding(4);
            this.txtXI_2.Name = "txtXI_2";
            this.txtXI_2.ReadOnly = true;
            this.txtXI_2.Size = new System.Drawing.Size(80, 27);
            this.txtXI_2.TabIndex = 1015;
            this.txtXI_2.TabStop = false;
            this.txtXI_2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // lblPhaseBKey
            // 
            this.lblPhaseBKey.BackColor = System.Drawing.Color.Gainsboro;
            this.lblPhaseBKey.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblPhaseBKey.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPhaseBKey.Location = new System.Drawing.Point(773, 355);
            this.lblPhaseBKey.Name = "lblPhaseBKey";
            this.lblPhaseBKey.Size = new System.Drawing.Size(82, 24);
            this.lblPhaseBKey.TabIndex = 1027;
            this.lblPhaseBKey.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.lblPhaseBKey.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lblPhaseBKey_MouseClick);
            // 
            // lblPhaseAKey
            // 
            this.lblPhaseAKey.BackColor = System.Drawing.Color.Gainsboro;
            this.lblPhaseAKey.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblPhaseAKey.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPhaseAKey.Location = new System.Drawing.Point(675, 355);
            this.lblPhaseAKey.Name = "lblPhaseAKey";
            this.lblPhaseAKey.Size = new System.Drawing.Size(82, 24);
            this.lblPhaseAKey.TabIndex = 1026;
            this.lblPhaseAKey.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.lblPhaseAKey.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lblPhaseAKey_MouseClick);
            // 
            // lblPhaseCKey
            // 
            this.lblPhaseCKey.BackColor = System.Drawing.Color.Gainsboro;
            this.lblPhaseCKey.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblPhaseCKey.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPhaseCKey.ForeColor = System.Drawing.Color.MediumSeaGreen;
            this.lblPhaseCKey.Location = new System.Drawing.Point(873, 355);
            this.lblPhaseCKey.Name = "lblPhaseCKey";
            this.lblPhaseCKey.Size = new System.Drawing.Size(82, 24);
            this.lblPhaseCKey.TabIndex = 1028;
            this.lblPhaseCKey.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.lblPhaseCKey.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lblPhaseCKey_MouseClick);
            // 
            // lblHlpSelectWinding
            // 
            this.lblHlpSelectWinding.BackColor = System.Drawing.SystemColors.Control;
            this.lblHlpSelectWinding.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHlpSelectWinding.Location = new System.Drawing.Point(6, 198);
            this.lblHlpSelectWinding.Name = "lblHlpSelectWinding";
            this.lblHlpSelectWinding.Size = new System.Drawing.Size(622, 28);
            this.lblHlpSelectWinding.TabIndex = 1030;
            this.lblHlpSelectWinding.Text = "Click on the winding to select/deselect it for testing.";
            this.lblHlpSelectWinding.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // tmrReqRemSts
            // 
            this.tmrReqRemSts.Interval = 2000;
            this.tmrReqRemSts.Tick += new System.EventHandler(this.tmrReqRemSts_Tick);
            // 
            // tmrRemLampErr
            // 
            this.tmrRemLampErr.Tick += new System.EventHandler(this.tmrRemLampErr_Tick);
            // 
            // graphCtrl1
            // 
            this.graphCtrl1.BackColor = System.Drawing.Color.White;
            this.graphCtrl1.CursorDistanceScale = 0F;
            this.graphCtrl1.CursorSel = 0;
            this.graphCtrl1.DataPntsPerUnit = 0F;
            this.graphCtrl1.DataPointSize = 8;
            this.graphCtrl1.DisplayLeftCursorLabel = false;
            this.graphCtrl1.DrawFastXAxisScale = false;
            this.graphCtrl1.DrawFixedNumDataPoints = false;
            this.graphCtrl1.DrawFixedXAxisScale = false;
            this.graphCtrl1.DrawHorizTicksOnly = true;
            this.graphCtrl1.DrawMinorTicks = true;
            this.graphCtrl1.DrawPointsAndLine = false;
            this.graphCtrl1.DrawPointsOnly = false;
            this.graphCtrl1.DrawYAxisUnits = false;
            this.graphCtrl1.EnableKeyInput = true;
            this.graphCtrl1.FirstMajorTick = 0;
            this.graphCtrl1.FirstMinorTick = 0;
            this.graphCtrl1.FirstMinorTickY = 0;
            this.graphCtrl1.GraphByPixels = false;
            this.graphCtrl1.GraphMax = 511F;
            this.graphCtrl1.GraphMin = 0F;
            this.graphCtrl1.GraphSubTitle = "";
            this.graphCtrl1.GraphSubTitleColor = System.Drawing.Color.Black;
            this.graphCtrl1.GraphTitle = "";
            this.graphCtrl1.GraphUpperRightText = "";
            this.graphCtrl1.HaveMinorTicks = true;
            this.graphCtrl1.HaveRect = false;
            this.graphCtrl1.HPositioning = false;
            this.graphCtrl1.IgnoreClipping = false;
            this.graphCtrl1.InhibitDrawing = false;
            this.graphCtrl1.LabelForTicks = 1;
            this.graphCtrl1.LeftCurPos = 0;
            this.graphCtrl1.LeftCursorLabel = "";
            this.graphCtrl1.Location = new System.Drawing.Point(640, 382);
            this.graphCtrl1.MajorTickRate = 1;
            this.graphCtrl1.MaxXAxisTickValue = 0F;
            this.graphCtrl1.Name = "graphCtrl1";
            this.graphCtrl1.NumDataPoints = -1;
            this.graphCtrl1.NumDecPlacesValue = 0;
            this.graphCtrl1.NumMajorTicks = 1;
            this.graphCtrl1.Panning = false;
            this.graphCtrl1.PinLastPntToLastPix = false;
            this.graphCtrl1.PixelsPerPoint = 1;
            this.graphCtrl1.PointDistance = 0F;
            this.graphCtrl1.PreSetMaxPnts = -1;
            this.graphCtrl1.RightCurPos = 2;
            this.graphCtrl1.RightCursorLabel = "";
            this.graphCtrl1.ShowYAxisCalcMaxMin = false;
            this.graphCtrl1.ShowYAxisMaxMinOnly = false;
            this.graphCtrl1.Size = new System.Drawing.Size(366, 230);
            this.graphCtrl1.TabIndex = 1025;
            this.graphCtrl1.TraceColors = new System.Drawing.Color[] {
        System.Drawing.Color.Empty,
        System.Drawing.Color.Empty,
        System.Drawing.Color.Empty,
        System.Drawing.Color.Empty,
        System.Drawing.Color.Empty,
        System.Drawing.Color.Empty};
            this.graphCtrl1.Units = "";
            this.graphCtrl1.ValueAtCursor = false;
            this.graphCtrl1.VerticalScale = false;
            this.graphCtrl1.VPositioning = false;
            this.graphCtrl1.XAxisLabelOnTick = 0;
            this.graphCtrl1.XAxisLabelStartTick = 0;
            this.graphCtrl1.XAxisLabelTickIncrement = 0F;
            this.graphCtrl1.XAxisTickLabelStartValue = 0F;
            this.graphCtrl1.XAxisTickRate = 0;
            this.graphCtrl1.XAxisTickStart = 0;
            this.graphCtrl1.YAxisMajorTickRate = 0;
            this.graphCtrl1.YAxisMajorTickValue = 0F;
            this.graphCtrl1.YAxisMajorTickValueInc = 0F;
            this.graphCtrl1.YAxisStartValue = 0F;
            this.graphCtrl1.YAxisTickRate = 0F;
            this.graphCtrl1.YCenter = 255;
            this.graphCtrl1.YOffset = new int[] {
        0,
        0,
        0,
        0,
        0,
        0};
            this.graphCtrl1.yscale = 0.4109589F;
            this.graphCtrl1.Zooming = false;
            this.graphCtrl1.ZoomLeft = 0;
            this.graphCtrl1.ZoomOffset = 0;
            this.graphCtrl1.ZoomRight = 0;
            // 
            // grpbxTestSetupSettings
            // 
            this.grpbxTestSetupSettings.BackColor = System.Drawing.Color.Gainsboro;
            this.grpbxTestSetupSettings.Controls.Add(this.pbxAutoPgmClose);
            this.grpbxTestSetupSettings.Controls.Add(this.lblAutoPgmClose);
            this.grpbxTestSetupSettings.Controls.Add(this.lblPctStability);
            this.grpbxTestSetupSettings.Controls.Add(this.pbxPctStability);
            this.grpbxTestSetupSettings.Controls.Add(this.lblLastDigitStability);
            this.grpbxTestSetupSettings.Controls.Add(this.pbxLastDigitStability);
            this.grpbxTestSetupSettings.Controls.Add(this.lblReadiingStabilityIndicator);
            this.grpbxTestSetupSettings.Controls.Add(this.panel2);
            this.grpbxTestSetupSettings.Controls.Add(this.panel1);
            this.grpbxTestSetupSettings.Controls.Add(this.lblReadingStability);
            this.grpbxTestSetupSettings.Controls.Add(this.label4);
            this.grpbxTestSetupSettings.Controls.Add(this.label3);
            this.grpbxTestSetupSettings.Controls.Add(this.pbxAutoDataRecord);
            this.grpbxTestSetupSettings.Controls.Add(this.btnCurrent);
            this.grpbxTestSetupSettings.Controls.Add(this.btnMakeBreak);
            this.grpbxTestSetupSettings.Controls.Add(this.btnStableTime);
            this.grpbxTestSetupSettings.Controls.Add(this.btnStability);
            this.grpbxTestSetupSettings.Controls.Add(this.lblCurrentTitle);
            this.grpbxTestSetupSettings.Controls.Add(this.lblMakeBreakTitle);
            this.grpbxTestSetupSettings.Controls.Add(this.lblAutoDataRecordTitle);
            this.grpbxTestSetupSettings.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpbxTestSetupSettings.Location = new System.Drawing.Point(656, 12);
            this.grpbxTestSetupSettings.Name = "grpbxTestSetupSettings";
            this.grpbxTestSetupSettings.Size = new System.Drawing.Size(339, 329);
            this.grpbxTestSetupSettings.TabIndex = 2001;
            this.grpbxTestSetupSettings.TabStop = false;
            // 
            // pbxAutoPgmClose
            // 
            this.pbxAutoPgmClose.Image = global::PelroTo.Properties.Resources.checked_checkbox;
            this.pbxAutoPgmClose.Location = new System.Drawing.Point(230, 281);
            this.pbxAutoPgmClose.Name = "pbxAutoPgmClose";
            this.pbxAutoPgmClose.Size = new System.Drawing.Size(40, 40);
            this.pbxAutoPgmClose.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pbxAutoPgmClose.TabIndex = 2014;
            this.pbxAutoPgmClose.TabStop = false;
            this.pbxAutoPgmClose.Click += new System.EventHandler(this.pbxAutoPgmClose_Click);
            // 
            // lblAutoPgmClose
            // 
            this.lblAutoPgmClose.BackColor = System.Drawing.Color.Gainsboro;
            this.lblAutoPgmClose.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAutoPgmClose.Location = new System.Drawing.Point(162, 251);
            this.lblAutoPgmClose.Name = "lblAutoPgmClose";
            this.lblAutoPgmClose.Size = new System.Drawing.Size(171, 18);
            this.lblAutoPgmClose.TabIndex = 2013;
            this.lblAutoPgmClose.Text = "close when complete";
            // 
            // lblPctStability
            // 
            this.lblPctStability.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPctStability.Location = new System.Drawing.Point(226, 92);
            this.lblPctStability.Name = "lblPctStability";
            this.lblPctStability.Size = new System.Drawing.Size(55, 40);
            this.lblPctStability.TabIndex = 2010;
            this.lblPctStability.Text = "%";
            this.lblPctStability.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pbxPctStability
            // 
            this.pbxPctStability.Image = global::PelroTo.Properties.Resources.unchecked_checkbox;
            this.pbxPctStability.Location = new System.Drawing.Point(178, 92);
            this.pbxPctStability.Name = "pbxPctStability";
            this.pbxPctStability.Size = new System.Drawing.Size(40, 40);
            this.pbxPctStability.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pbxPctStability.TabIndex = 2012;
            this.pbxPctStability.TabStop = false;
            this.pbxPctStability.Click += new System.EventHandler(this.pbxPctStability_Click);
            // 
            // lblLastDigitStability
            // 
            this.lblLastDigitStability.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblLastDigitStability.Location = new System.Drawing.Point(122, 92);
            this.lblLastDigitStability.Name = "lblLastDigitStability";
            this.lblLastDigitStability.Size = new System.Drawing.Size(55, 40);
            this.lblLastDigitStability.TabIndex = 2009;
            this.lblLastDigitStability.Text = "Last digit";
            // 
            // pbxLastDigitStability
            // 
            this.pbxLastDigitStability.Image = global::PelroTo.Properties.Resources.checked_checkbox;
            this.pbxLastDigitStability.Location = new System.Drawing.Point(79, 92);
            this.pbxLastDigitStability.Name = "pbxLastDigitStability";
            this.pbxLastDigitStability.Size = new System.Drawing.Size(40, 40);
            this.pbxLastDigitStability.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pbxLastDigitStability.TabIndex = 2011;
            this.pbxLastDigitStability.TabStop = false;
            this.pbxLastDigitStability.Click += new System.EventHandler(this.pbxLastDigitStability_Click);
            // 
            // lblReadiingStabilityIndicator
            // 
            this.lblReadiingStabilityIndicator.BackColor = System.Drawing.Color.Gainsboro;
            this.lblReadiingStabilityIndicator.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblReadiingStabilityIndicator.Location = new System.Drawing.Point(13, 62);
            this.lblReadiingStabilityIndicator.Name = "lblReadiingStabilityIndicator";
            this.lblReadiingStabilityIndicator.Size = new System.Drawing.Size(314, 25);
            this.lblReadiingStabilityIndicator.TabIndex = 2008;
            this.lblReadiingStabilityIndicator.Text = "reading stability indicator";
            this.lblReadiingStabilityIndicator.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panel2
            // 
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.Location = new System.Drawing.Point(17, 242);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(305, 2);
            this.panel2.TabIndex = 2007;
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Location = new System.Drawing.Point(17, 54);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(305, 2);
            this.panel1.TabIndex = 2006;
            // 
            // lblReadingStability
            // 
            this.lblReadingStability.BackColor = System.Drawing.Color.GreenYellow;
            this.lblReadingStability.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblReadingStability.Location = new System.Drawing.Point(248, 143);
            this.lblReadingStability.Name = "lblReadingStability";
            this.lblReadingStability.Size = new System.Drawing.Size(85, 40);
            this.lblReadingStability.TabIndex = 2005;
            this.lblReadingStability.Text = "reading stability";
            this.lblReadingStability.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label4
            // 
            this.label4.BackColor = System.Drawing.Color.Gainsboro;
            this.label4.Font = new System.Drawing.Font("Tahoma", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(220, 144);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(20, 21);
            this.label4.TabIndex = 2004;
            this.label4.Text = "=";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label3
            // 
            this.label3.BackColor = System.Drawing.Color.Gainsboro;
            this.label3.Font = new System.Drawing.Font("Tahoma", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(103, 143);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(20, 21);
            this.label3.TabIndex = 2003;
            this.label3.Text = "+";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pbxAutoDataRecord
            // 
            this.pbxAutoDataRecord.Image = global::PelroTo.Properties.Resources.checked_checkbox;
            this.pbxAutoDataRecord.Location = new System.Drawing.Point(224, 197);
            this.pbxAutoDataRecord.Name = "pbxAutoDataRecord";
            this.pbxAutoDataRecord.Size = new System.Drawing.Size(40, 40);
            this.pbxAutoDataRecord.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pbxAutoDataRecord.TabIndex = 980;
            this.pbxAutoDataRecord.TabStop = false;
            this.pbxAutoDataRecord.Click += new System.EventHandler(this.pbxAutoDataRecord_Click);
            // 
            // btnCurrent
            // 
            this.btnCurrent.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.btnCurrent.BackColor = System.Drawing.Color.Gainsboro;
            this.btnCurrent.Font = new System.Drawing.Font("Tahoma", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCurrent.Location = new System.Drawing.Point(202, 4);
            this.btnCurrent.Name = "btnCurrent";
            this.btnCurrent.Size = new System.Drawing.Size(125, 44);
            this.btnCurrent.TabIndex = 0;
            this.btnCurrent.Text = "Current";
            this.btnCurrent.UseVisualStyleBackColor = true;
            this.btnCurrent.Click += new System.EventHandler(this.btnCurrent_Click);
            // 
            // btnMakeBreak
            // 
            this.btnMakeBreak.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.btnMakeBreak.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnMakeBreak.Location = new System.Drawing.Point(19, 281);
            this.btnMakeBreak.Name = "btnMakeBreak";
            this.btnMakeBreak.Size = new System.Drawing.Size(117, 40);
            this.btnMakeBreak.TabIndex = 3;
            this.btnMakeBreak.Text = "MakeBreak";
            this.btnMakeBreak.UseVisualStyleBackColor = true;
            this.btnMakeBreak.Click += new System.EventHandler(this.btnMakeBreak_Click);
            // 
            // btnStableTime
            // 
            this.btnStableTime.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.btnStableTime.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnStableTime.Location = new System.Drawing.Point(129, 143);
            this.btnStableTime.Name = "btnStableTime";
            this.btnStableTime.Size = new System.Drawing.Size(83, 40);
            this.btnStableTime.TabIndex = 2;
            this.btnStableTime.Text = "100 sec";
            this.btnStableTime.UseVisualStyleBackColor = true;
            this.btnStableTime.Click += new System.EventHandler(this.btnStableTime_Click);
            // 
            // btnStability
            // 
            this.btnStability.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.btnStability.BackColor = System.Drawing.Color.Gainsboro;
            this.btnStability.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnStability.Location = new System.Drawing.Point(6, 142);
            this.btnStability.Name = "btnStability";
            this.btnStability.Size = new System.Drawing.Size(91, 40);
            this.btnStability.TabIndex = 1;
            this.btnStability.Text = "±1 digits";
            this.btnStability.UseVisualStyleBackColor = true;
            this.btnStability.Click += new System.EventHandler(this.btnStability_Click);
            // 
            // lblCurrentTitle
            // 
            this.lblCurrentTitle.BackColor = System.Drawing.Color.Gainsboro;
            this.lblCurrentTitle.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCurrentTitle.Location = new System.Drawing.Point(9, 11);
            this.lblCurrentTitle.Name = "lblCurrentTitle";
            this.lblCurrentTitle.Size = new System.Drawing.Size(187, 31);
            this.lblCurrentTitle.TabIndex = 968;
            this.lblCurrentTitle.Text = "test current: ";
            this.lblCurrentTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblMakeBreakTitle
            // 
            this.lblMakeBreakTitle.BackColor = System.Drawing.Color.Gainsboro;
            this.lblMakeBreakTitle.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMakeBreakTitle.Location = new System.Drawing.Point(5, 251);
            this.lblMakeBreakTitle.Name = "lblMakeBreakTitle";
            this.lblMakeBreakTitle.Size = new System.Drawing.Size(151, 20);
            this.lblMakeBreakTitle.TabIndex = 966;
            this.lblMakeBreakTitle.Text = "make/break";
            this.lblMakeBreakTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblAutoDataRecordTitle
            // 
            this.lblAutoDataRecordTitle.BackColor = System.Drawing.Color.Gainsboro;
            this.lblAutoDataRecordTitle.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAutoDataRecordTitle.Location = new System.Drawing.Point(14, 207);
            this.lblAutoDataRecordTitle.Name = "lblAutoDataRecordTitle";
            this.lblAutoDataRecordTitle.Size = new System.Drawing.Size(204, 21);
            this.lblAutoDataRecordTitle.TabIndex = 970;
            this.lblAutoDataRecordTitle.Text = "Auto Record when Stable";
            // 
            // btnDisableBB4M
            // 
            this.btnDisableBB4M.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.btnDisableBB4M.Enabled = false;
            this.btnDisableBB4M.Font = new System.Drawing.Font("Tahoma", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnDisableBB4M.Image = global::PelroTo.Properties.Resources.DisableBB4M;
            this.btnDisableBB4M.Location = new System.Drawing.Point(14, 58);
            this.btnDisableBB4M.Name = "btnDisableBB4M";
            this.btnDisableBB4M.Size = new System.Drawing.Size(78, 65);
            this.btnDisableBB4M.TabIndex = 2002;
            this.btnDisableBB4M.UseVisualStyleBackColor = false;
            this.btnDisableBB4M.Click += new System.EventHandler(this.btnDisableBB4M_Click);
            // 
            // tmrDisableBB4M
            // 
            this.tmrDisableBB4M.Interval = 500;
            this.tmrDisableBB4M.Tick += new System.EventHandler(this.tmrDisableBB4M_Tick);
            // 
            // frmExtTest
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1018, 653);
            this.ControlBox = false;
            this.Controls.Add(this.btnDisableBB4M);
            this.Controls.Add(this.grpbxTestSetupSettings);
            this.Controls.Add(this.lblHlpSelectWinding);
            this.Controls.Add(this.lblPhaseCKey);
            this.Controls.Add(this.lblPhaseBKey);
            this.Controls.Add(this.lblPhaseAKey);
            this.Controls.Add(this.graphCtrl1);
            this.Controls.Add(this.txtX2BreakB4Make_2);
            this.Controls.Add(this.txtX1BreakB4Make_2);
            this.Controls.Add(this.txtXBreakB4Make_2);
            this.Controls.Add(this.txtXNum_2);
            this.Controls.Add(this.txtXTap_2);
            this.Controls.Add(this.txtRxStability_2);
            this.Controls.Add(this.txtRx2_2);
            this.Controls.Add(this.txtRx1_2);
            this.Controls.Add(this.txtRx_2);
            this.Controls.Add(this.txtXI_2);
            this.Controls.Add(this.txtX2BreakB4Make_1);
            this.Controls.Add(this.txtX1BreakB4Make_1);
            this.Controls.Add(this.txtXBreakB4Make_1);
            this.Controls.Add(this.txtXNum_1);
            this.Controls.Add(this.txtXTap_1);
            this.Controls.Add(this.txtRxStability_1);
            this.Controls.Add(this.txtRx2_1);
            this.Controls.Add(this.txtRx1_1);
            this.Controls.Add(this.txtRx_1);
            this.Controls.Add(this.txtXI_1);
            this.Controls.Add(this.txtH2BreakB4Make_2);
            this.Controls.Add(this.txtH1BreakB4Make_2);
            this.Controls.Add(this.txtHBreakB4Make_2);
            this.Controls.Add(this.txtHNum_2);
            this.Controls.Add(this.txtHTap_2);
            this.Controls.Add(this.txtRhStability_2);
            this.Controls.Add(this.txtRh2_2);
            this.Controls.Add(this.txtRh1_2);
            this.Controls.Add(this.txtRh_2);
            this.Controls.Add(this.txtHI_2);
            this.Controls.Add(this.txtH2BreakB4Make_1);
            this.Controls.Add(this.txtH1BreakB4Make_1);
            this.Controls.Add(this.txtHBreakB4Make_1);
            this.Controls.Add(this.txtHNum_1);
            this.Controls.Add(this.txtHTap_1);
            this.Controls.Add(this.txtRhStability_1);
            this.Controls.Add(this.txtRh2_1);
            this.Controls.Add(this.txtRh1_1);
            this.Controls.Add(this.txtRh_1);
            this.Controls.Add(this.txtHI_1);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.btnContinue);
            this.Controls.Add(this.btnRepeat);
            this.Controls.Add(this.lblX);
            this.Controls.Add(this.lblH);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.btnCancelTest);
            this.Controls.Add(this.btnTest);
            this.Controls.Add(this.txtX2BreakB4Make);
            this.Controls.Add(this.txtX1BreakB4Make);
            this.Controls.Add(this.txtXBreakB4Make);
            this.Controls.Add(this.lblXMakeBreak);
            this.Controls.Add(this.lblRXTitle);
            this.Controls.Add(this.txtXNum);
            this.Controls.Add(this.lblXNum);
            this.Controls.Add(this.txtXTap);
            this.Controls.Add(this.lblXTap);
            this.Controls.Add(this.txtRxStability);
            this.Controls.Add(this.lblRxStability);
            this.Controls.Add(this.txtRx2);
            this.Controls.Add(this.lblRx2);
            this.Controls.Add(this.txtRx1);
            this.Controls.Add(this.lblRx1);
            this.Controls.Add(this.txtRx);
            this.Controls.Add(this.lblRx);
            this.Controls.Add(this.txtXI);
            this.Controls.Add(this.lblXI);
            this.Controls.Add(this.txtH2BreakB4Make);
            this.Controls.Add(this.txtH1BreakB4Make);
            this.Controls.Add(this.txtHBreakB4Make);
            this.Controls.Add(this.lblHMakeBreak);
            this.Controls.Add(this.lblRHTitle);
            this.Controls.Add(this.txtHNum);
            this.Controls.Add(this.lblHNum);
            this.Controls.Add(this.txtHTap);
            this.Controls.Add(this.lblHTap);
            this.Controls.Add(this.txtRhStability);
            this.Controls.Add(this.lblRhStability);
            this.Controls.Add(this.txtRh2);
            this.Controls.Add(this.lblRh2);
            this.Controls.Add(this.txtRh1);
            this.Controls.Add(this.lblRh1);
            this.Controls.Add(this.txtRh);
            this.Controls.Add(this.lblRh);
            this.Controls.Add(this.txtHI);
            this.Controls.Add(this.lblHI);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmExtTest";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.Load += new System.EventHandler(this.frmExtTest_Load);
            this.SizeChanged += new System.EventHandler(this.frmExtTest_SizeChanged);
            this.Move += new System.EventHandler(this.frmExtTest_Move);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmExtTest_FormClosing);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmExtTest_KeyDown);
            this.grpbxTestSetupSettings.ResumeLayout(false);
            this.grpbxTestSetupSettings.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbxAutoPgmClose)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbxPctStability)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbxLastDigitStability)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbxAutoDataRecord)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
