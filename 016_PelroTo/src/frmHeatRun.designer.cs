using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO.Ports;
using System.Xml.Serialization;
using DorroNix;

namespace PelroTo {
	public partial class frmHeatRun : System.Windows.Forms.Form {
	
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmHeatRun));
            this.lblVersion = new System.Windows.Forms.Label();
            this.lblTitle = new System.Windows.Forms.Label();
            this.btnStartRefTime = new System.Windows.Forms.Button();
            this.lblX = new System.Windows.Forms.Label();
            this.lblH = new System.Windows.Forms.Label();
            this.lblStatus = new System.Windows.Forms.Label();
            this.btnCancelTest = new System.Windows.Forms.Button();
            this.btnTest = new System.Windows.Forms.Button();
            this.lblRXTitle = new System.Windows.Forms.Label();
            this.txtXNum = new System.Windows.Forms.TextBox();
            this.lblXNum = new System.Windows.Forms.Label();
            this.txtXTime = new System.Windows.Forms.TextBox();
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
            this.lblRHTitle = new System.Windows.Forms.Label();
            this.txtHNum = new System.Windows.Forms.TextBox();
            this.lblHNum = new System.Windows.Forms.Label();
            this.txtHTime = new System.Windows.Forms.TextBox();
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
            this.graphCtrl1 = new GraphCtrl.GraphCtrl();
            this.btnRecordReading = new System.Windows.Forms.Button();
            this.timerBlink = new System.Windows.Forms.Timer(this.components);
            this.tmrTestTime = new System.Windows.Forms.Timer(this.components);
            this.txtHNum_1 = new System.Windows.Forms.TextBox();
            this.txtHTime_1 = new System.Windows.Forms.TextBox();
            this.txtRhStability_1 = new System.Windows.Forms.TextBox();
            this.txtRh2_1 = new System.Windows.Forms.TextBox();
            this.txtRh1_1 = new System.Windows.Forms.TextBox();
            this.txtRh_1 = new System.Windows.Forms.TextBox();
            this.txtHI_1 = new System.Windows.Forms.TextBox();
            this.txtXNum_1 = new System.Windows.Forms.TextBox();
            this.txtXTime_1 = new System.Windows.Forms.TextBox();
            this.txtRxStability_1 = new System.Windows.Forms.TextBox();
            this.txtRx2_1 = new System.Windows.Forms.TextBox();
            this.txtRx1_1 = new System.Windows.Forms.TextBox();
            this.txtRx_1 = new System.Windows.Forms.TextBox();
            this.txtXI_1 = new System.Windows.Forms.TextBox();
            this.lblXKey = new System.Windows.Forms.Label();
            this.lblHKey = new System.Windows.Forms.Label();
            this.timerButtonBlink = new System.Windows.Forms.Timer(this.components);
            this.btnRecordReadingStop = new System.Windows.Forms.Button();
            this.grpbxTestSetupSettings = new System.Windows.Forms.GroupBox();
            this.lblCloseWhenComplete = new System.Windows.Forms.Label();
            this.btnRecordMode = new System.Windows.Forms.Button();
            this.pbxAutoPgmClose = new System.Windows.Forms.PictureBox();
            this.lblPctStability = new System.Windows.Forms.Label();
            this.pbxPctStability = new System.Windows.Forms.PictureBox();
            this.lblLastDigitStability = new System.Windows.Forms.Label();
            this.pbxLastDigitStability = new System.Windows.Forms.PictureBox();
            this.lblHRRecordMode = new System.Windows.Forms.Label();
            this.lblReadiingStabilityIndicator = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblReadingStability = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.btnStableTime = new System.Windows.Forms.Button();
            this.btnStability = new System.Windows.Forms.Button();
            this.btnCurrent = new System.Windows.Forms.Button();
            this.lblCurrentTitle = new System.Windows.Forms.Label();
            this.btnInterval = new System.Windows.Forms.Button();
            this.btnTestDuration = new System.Windows.Forms.Button();
            this.lblIntervalTitle = new System.Windows.Forms.Label();
            this.lblTestDurationTitle = new System.Windows.Forms.Label();
            this.btnDisableBB4M = new System.Windows.Forms.Button();
            this.tmrDisableBB4M = new System.Windows.Forms.Timer(this.components);
            this.grpbxTestSetupSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbxAutoPgmClose)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbxPctStability)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbxLastDigitStability)).BeginInit();
            this.SuspendLayout();
            // 
            // lblVersion
            // 
            this.lblVersion.BackColor = System.Drawing.SystemColors.Control;
            this.lblVersion.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblVersion.Location = new System.Drawing.Point(11, 3);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(105, 50);
            this.lblVersion.TabIndex = 959;
            this.lblVersion.Text = "version";
            this.lblVersion.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblTitle
            // 
            this.lblTitle.BackColor = System.Drawing.SystemColors.Control;
            this.lblTitle.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblTitle.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Location = new System.Drawing.Point(135, 2);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(528, 28);
            this.lblTitle.TabIndex = 958;
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // btnStartRefTime
            // 
            this.btnStartRefTime.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.btnStartRefTime.Enabled = false;
            this.btnStartRefTime.Font = new System.Drawing.Font("Tahoma", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnStartRefTime.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnStartRefTime.Location = new System.Drawing.Point(134, 56);
            this.btnStartRefTime.Name = "btnStartRefTime";
            this.btnStartRefTime.Size = new System.Drawing.Size(161, 65);
            this.btnStartRefTime.TabIndex = 1;
            this.btnStartRefTime.Text = "start Ref Time";
            this.btnStartRefTime.UseVisualStyleBackColor = false;
            this.btnStartRefTime.Paint += new System.Windows.Forms.PaintEventHandler(this.btnStartRefTime_Paint);
            this.btnStartRefTime.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.btnStartRefTime_PreviewKeyDown);
            this.btnStartRefTime.Click += new System.EventHandler(this.btnStartRefTime_Click);
            this.btnStartRefTime.Enter += new System.EventHandler(this.btnStartRefTime_Enter);
            // 
            // lblX
            // 
            this.lblX.BackColor = System.Drawing.SystemColors.Control;
            this.lblX.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblX.Location = new System.Drawing.Point(164, 361);
            this.lblX.Name = "lblX";
            this.lblX.Size = new System.Drawing.Size(360, 28);
            this.lblX.TabIndex = 957;
            this.lblX.Text = "low voltage winding resistance";
            this.lblX.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblH
            // 
            this.lblH.BackColor = System.Drawing.SystemColors.Control;
            this.lblH.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblH.Location = new System.Drawing.Point(164, 199);
            this.lblH.Name = "lblH";
            this.lblH.Size = new System.Drawing.Size(360, 28);
            this.lblH.TabIndex = 956;
            this.lblH.Text = "high voltage winding resistance";
            this.lblH.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblStatus
            // 
            this.lblStatus.BackColor = System.Drawing.Color.Silver;
            this.lblStatus.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblStatus.Font = new System.Drawing.Font("Tahoma", 24F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblStatus.Location = new System.Drawing.Point(23, 137);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(622, 56);
            this.lblStatus.TabIndex = 917;
            this.lblStatus.Text = "Status";
            this.lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnCancelTest
            // 
            this.btnCancelTest.BackColor = System.Drawing.Color.Red;
            this.btnCancelTest.Font = new System.Drawing.Font("Tahoma", 26.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCancelTest.Location = new System.Drawing.Point(522, 48);
            this.btnCancelTest.Name = "btnCancelTest";
            this.btnCancelTest.Size = new System.Drawing.Size(129, 81);
            this.btnCancelTest.TabIndex = 3;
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
            this.btnTest.Enabled = false;
            this.btnTest.Font = new System.Drawing.Font("Tahoma", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnTest.Location = new System.Drawing.Point(297, 56);
            this.btnTest.Name = "btnTest";
            this.btnTest.Size = new System.Drawing.Size(214, 65);
            this.btnTest.TabIndex = 2;
            this.btnTest.Text = "save results and exit";
            this.btnTest.UseVisualStyleBackColor = false;
            this.btnTest.Paint += new System.Windows.Forms.PaintEventHandler(this.btnTest_Paint);
            this.btnTest.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.btnTest_PreviewKeyDown);
            this.btnTest.Click += new System.EventHandler(this.btnTest_Click);
            this.btnTest.Enter += new System.EventHandler(this.btnTest_Enter);
            // 
            // lblRXTitle
            // 
            this.lblRXTitle.BackColor = System.Drawing.Color.Silver;
            this.lblRXTitle.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblRXTitle.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRXTitle.Location = new System.Drawing.Point(208, 390);
            this.lblRXTitle.Name = "lblRXTitle";
            this.lblRXTitle.Size = new System.Drawing.Size(280, 28);
            this.lblRXTitle.TabIndex = 951;
            this.lblRXTitle.Text = "measured resistance";
            this.lblRXTitle.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // txtXNum
            // 
            this.txtXNum.BackColor = System.Drawing.SystemColors.Window;
            this.txtXNum.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtXNum.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtXNum.Location = new System.Drawing.Point(23, 464);
            this.txtXNum.Margin = new System.Windows.Forms.Padding(4);
            this.txtXNum.Name = "txtXNum";
            this.txtXNum.ReadOnly = true;
            this.txtXNum.Size = new System.Drawing.Size(32, 27);
            this.txtXNum.TabIndex = 950;
            this.txtXNum.TabStop = false;
            this.txtXNum.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // lblXNum
            // 
            this.lblXNum.BackColor = System.Drawing.Color.Silver;
            this.lblXNum.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblXNum.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblXNum.Location = new System.Drawing.Point(23, 417);
            this.lblXNum.Name = "lblXNum";
            this.lblXNum.Size = new System.Drawing.Size(32, 48);
            this.lblXNum.TabIndex = 949;
            this.lblXNum.Text = "#";
            this.lblXNum.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // txtXTime
            // 
            this.txtXTime.BackColor = System.Drawing.SystemColors.Window;
            this.txtXTime.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtXTime.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtXTime.Location = new System.Drawing.Point(54, 464);
            this.txtXTime.Margin = new System.Windows.Forms.Padding(4);
            this.txtXTime.Name = "txtXTime";
            this.txtXTime.ReadOnly = true;
            this.txtXTime.Size = new System.Drawing.Size(76, 27);
            this.txtXTime.TabIndex = 948;
            this.txtXTime.TabStop = false;
            this.txtXTime.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // lblXTap
            // 
            this.lblXTap.BackColor = System.Drawing.Color.Silver;
            this.lblXTap.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblXTap.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblXTap.Location = new System.Drawing.Point(54, 417);
            this.lblXTap.Name = "lblXTap";
            this.lblXTap.Size = new System.Drawing.Size(76, 48);
            this.lblXTap.TabIndex = 947;
            this.lblXTap.Text = "time";
            this.lblXTap.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // txtRxStability
            // 
            this.txtRxStability.BackColor = System.Drawing.SystemColors.Window;
            this.txtRxStability.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtRxStability.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRxStability.Location = new System.Drawing.Point(487, 464);
            this.txtRxStability.Margin = new System.Windows.Forms.Padding(4);
            this.txtRxStability.Name = "txtRxStability";
            this.txtRxStability.ReadOnly = true;
            this.txtRxStability.Size = new System.Drawing.Size(88, 27);
            this.txtRxStability.TabIndex = 946;
            this.txtRxStability.TabStop = false;
            this.txtRxStability.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // lblRxStability
            // 
            this.lblRxStability.BackColor = System.Drawing.Color.Silver;
            this.lblRxStability.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblRxStability.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRxStability.Location = new System.Drawing.Point(487, 417);
            this.lblRxStability.Name = "lblRxStability";
            this.lblRxStability.Size = new System.Drawing.Size(88, 48);
            this.lblRxStability.TabIndex = 945;
            this.lblRxStability.Text = "stability %";
            this.lblRxStability.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // txtRx2
            // 
            this.txtRx2.BackColor = System.Drawing.SystemColors.Window;
            this.txtRx2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtRx2.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRx2.Location = new System.Drawing.Point(394, 464);
            this.txtRx2.Name = "txtRx2";
            this.txtRx2.ReadOnly = true;
            this.txtRx2.Size = new System.Drawing.Size(94, 27);
            this.txtRx2.TabIndex = 941;
            this.txtRx2.TabStop = false;
            this.txtRx2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtRx2.MouseClick += new System.Windows.Forms.MouseEventHandler(this.txtRx2_MouseClick);
            // 
            // lblRx2
            // 
            this.lblRx2.BackColor = System.Drawing.Color.Silver;
            this.lblRx2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblRx2.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRx2.Location = new System.Drawing.Point(394, 417);
            this.lblRx2.Name = "lblRx2";
            this.lblRx2.Size = new System.Drawing.Size(94, 48);
            this.lblRx2.TabIndex = 10;
            this.lblRx2.Text = "X2-X3";
            this.lblRx2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblRx2.Click += new System.EventHandler(this.lblRx2_Click);
            // 
            // txtRx1
            // 
            this.txtRx1.BackColor = System.Drawing.SystemColors.Window;
            this.txtRx1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtRx1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRx1.Location = new System.Drawing.Point(301, 464);
            this.txtRx1.Name = "txtRx1";
            this.txtRx1.ReadOnly = true;
            this.txtRx1.Size = new System.Drawing.Size(94, 27);
            this.txtRx1.TabIndex = 940;
            this.txtRx1.TabStop = false;
            this.txtRx1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtRx1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.txtRx1_MouseClick);
            // 
            // lblRx1
            // 
            this.lblRx1.BackColor = System.Drawing.Color.Silver;
            this.lblRx1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblRx1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRx1.Location = new System.Drawing.Point(301, 417);
            this.lblRx1.Name = "lblRx1";
            this.lblRx1.Size = new System.Drawing.Size(94, 48);
            this.lblRx1.TabIndex = 9;
            this.lblRx1.Text = "X1-X3";
            this.lblRx1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblRx1.Click += new System.EventHandler(this.lblRx1_Click);
            // 
            // txtRx
            // 
            this.txtRx.BackColor = System.Drawing.SystemColors.Window;
            this.txtRx.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtRx.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRx.Location = new System.Drawing.Point(208, 464);
            this.txtRx.Name = "txtRx";
            this.txtRx.ReadOnly = true;
            this.txtRx.Size = new System.Drawing.Size(94, 27);
            this.txtRx.TabIndex = 939;
            this.txtRx.TabStop = false;
            this.txtRx.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtRx.MouseClick += new System.Windows.Forms.MouseEventHandler(this.txtRx_MouseClick);
            // 
            // lblRx
            // 
            this.lblRx.BackColor = System.Drawing.Color.Silver;
            this.lblRx.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblRx.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRx.Location = new System.Drawing.Point(208, 417);
            this.lblRx.Name = "lblRx";
            this.lblRx.Size = new System.Drawing.Size(94, 48);
            this.lblRx.TabIndex = 8;
            this.lblRx.Text = "X1-X2";
            this.lblRx.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblRx.Click += new System.EventHandler(this.lblRx_Click);
            // 
            // txtXI
            // 
            this.txtXI.BackColor = System.Drawing.SystemColors.Window;
            this.txtXI.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtXI.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtXI.Location = new System.Drawing.Point(129, 464);
            this.txtXI.Margin = new System.Windows.Forms.Padding(4);
            this.txtXI.Name = "txtXI";
            this.txtXI.ReadOnly = true;
            this.txtXI.Size = new System.Drawing.Size(80, 27);
            this.txtXI.TabIndex = 937;
            this.txtXI.TabStop = false;
            this.txtXI.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // lblXI
            // 
            this.lblXI.BackColor = System.Drawing.Color.Silver;
            this.lblXI.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblXI.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblXI.Location = new System.Drawing.Point(129, 417);
            this.lblXI.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblXI.Name = "lblXI";
            this.lblXI.Size = new System.Drawing.Size(80, 48);
            this.lblXI.TabIndex = 938;
            this.lblXI.Text = "Current (amp)";
            this.lblXI.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblRHTitle
            // 
            this.lblRHTitle.BackColor = System.Drawing.Color.Silver;
            this.lblRHTitle.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblRHTitle.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRHTitle.Location = new System.Drawing.Point(208, 228);
            this.lblRHTitle.Name = "lblRHTitle";
            this.lblRHTitle.Size = new System.Drawing.Size(280, 28);
            this.lblRHTitle.TabIndex = 932;
            this.lblRHTitle.Text = "measured resistance";
            this.lblRHTitle.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // txtHNum
            // 
            this.txtHNum.BackColor = System.Drawing.SystemColors.Window;
            this.txtHNum.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtHNum.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtHNum.Location = new System.Drawing.Point(23, 302);
            this.txtHNum.Margin = new System.Windows.Forms.Padding(4);
            this.txtHNum.Name = "txtHNum";
            this.txtHNum.ReadOnly = true;
            this.txtHNum.Size = new System.Drawing.Size(32, 27);
            this.txtHNum.TabIndex = 931;
            this.txtHNum.TabStop = false;
            this.txtHNum.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // lblHNum
            // 
            this.lblHNum.BackColor = System.Drawing.Color.Silver;
            this.lblHNum.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblHNum.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHNum.Location = new System.Drawing.Point(23, 255);
            this.lblHNum.Name = "lblHNum";
            this.lblHNum.Size = new System.Drawing.Size(32, 48);
            this.lblHNum.TabIndex = 930;
            this.lblHNum.Text = "#";
            this.lblHNum.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // txtHTime
            // 
            this.txtHTime.BackColor = System.Drawing.SystemColors.Window;
            this.txtHTime.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtHTime.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtHTime.Location = new System.Drawing.Point(54, 302);
            this.txtHTime.Margin = new System.Windows.Forms.Padding(4);
            this.txtHTime.Name = "txtHTime";
            this.txtHTime.ReadOnly = true;
            this.txtHTime.Size = new System.Drawing.Size(76, 27);
            this.txtHTime.TabIndex = 929;
            this.txtHTime.TabStop = false;
            this.txtHTime.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // lblHTap
            // 
            this.lblHTap.BackColor = System.Drawing.Color.Silver;
            this.lblHTap.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblHTap.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHTap.Location = new System.Drawing.Point(54, 255);
            this.lblHTap.Name = "lblHTap";
            this.lblHTap.Size = new System.Drawing.Size(76, 48);
            this.lblHTap.TabIndex = 928;
            this.lblHTap.Text = "time";
            this.lblHTap.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // txtRhStability
            // 
            this.txtRhStability.BackColor = System.Drawing.SystemColors.Window;
            this.txtRhStability.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtRhStability.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRhStability.Location = new System.Drawing.Point(487, 302);
            this.txtRhStability.Margin = new System.Windows.Forms.Padding(4);
            this.txtRhStability.Name = "txtRhStability";
            this.txtRhStability.ReadOnly = true;
            this.txtRhStability.Size = new System.Drawing.Size(88, 27);
            this.txtRhStability.TabIndex = 927;
            this.txtRhStability.TabStop = false;
            this.txtRhStability.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // lblRhStability
            // 
            this.lblRhStability.BackColor = System.Drawing.Color.Silver;
            this.lblRhStability.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblRhStability.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRhStability.Location = new System.Drawing.Point(487, 255);
            this.lblRhStability.Name = "lblRhStability";
            this.lblRhStability.Size = new System.Drawing.Size(88, 48);
            this.lblRhStability.TabIndex = 926;
            this.lblRhStability.Text = "stability %";
            this.lblRhStability.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // txtRh2
            // 
            this.txtRh2.BackColor = System.Drawing.SystemColors.Window;
            this.txtRh2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtRh2.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRh2.Location = new System.Drawing.Point(394, 302);
            this.txtRh2.Name = "txtRh2";
            this.txtRh2.ReadOnly = true;
            this.txtRh2.Size = new System.Drawing.Size(94, 27);
            this.txtRh2.TabIndex = 922;
            this.txtRh2.TabStop = false;
            this.txtRh2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtRh2.MouseClick += new System.Windows.Forms.MouseEventHandler(this.txtRh2_MouseClick);
            // 
            // lblRh2
            // 
            this.lblRh2.BackColor = System.Drawing.Color.Silver;
            this.lblRh2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblRh2.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRh2.Location = new System.Drawing.Point(394, 255);
            this.lblRh2.Name = "lblRh2";
            this.lblRh2.Size = new System.Drawing.Size(94, 48);
            this.lblRh2.TabIndex = 7;
            this.lblRh2.Text = "H2-H3";
            this.lblRh2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblRh2.Click += new System.EventHandler(this.lblRh2_Click);
            // 
            // txtRh1
            // 
            this.txtRh1.BackColor = System.Drawing.SystemColors.Window;
            this.txtRh1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtRh1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRh1.Location = new System.Drawing.Point(301, 302);
            this.txtRh1.Name = "txtRh1";
            this.txtRh1.ReadOnly = true;
            this.txtRh1.Size = new System.Drawing.Size(94, 27);
            this.txtRh1.TabIndex = 921;
            this.txtRh1.TabStop = false;
            this.txtRh1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtRh1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.txtRh1_MouseClick);
            // 
            // lblRh1
            // 
            this.lblRh1.BackColor = System.Drawing.Color.Silver;
            this.lblRh1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblRh1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRh1.Location = new System.Drawing.Point(301, 255);
            this.lblRh1.Name = "lblRh1";
            this.lblRh1.Size = new System.Drawing.Size(94, 48);
            this.lblRh1.TabIndex = 6;
            this.lblRh1.Text = "H1-H3";
            this.lblRh1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblRh1.Click += new System.EventHandler(this.lblRh1_Click);
            // 
            // txtRh
            // 
            this.txtRh.BackColor = System.Drawing.SystemColors.Window;
            this.txtRh.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtRh.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRh.Location = new System.Drawing.Point(208, 302);
            this.txtRh.Name = "txtRh";
            this.txtRh.ReadOnly = true;
            this.txtRh.Size = new System.Drawing.Size(94, 27);
            this.txtRh.TabIndex = 920;
            this.txtRh.TabStop = false;
            this.txtRh.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtRh.MouseClick += new System.Windows.Forms.MouseEventHandler(this.txtRh_MouseClick);
            // 
            // lblRh
            // 
            this.lblRh.BackColor = System.Drawing.Color.Silver;
            this.lblRh.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblRh.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRh.Location = new System.Drawing.Point(208, 255);
            this.lblRh.Name = "lblRh";
            this.lblRh.Size = new System.Drawing.Size(94, 48);
            this.lblRh.TabIndex = 5;
            this.lblRh.Text = "H1-H2";
            this.lblRh.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblRh.Click += new System.EventHandler(this.lblRh_Click);
            // 
            // txtHI
            // 
            this.txtHI.BackColor = System.Drawing.SystemColors.Window;
            this.txtHI.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtHI.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtHI.Location = new System.Drawing.Point(129, 302);
            this.txtHI.Margin = new System.Windows.Forms.Padding(4);
            this.txtHI.Name = "txtHI";
            this.txtHI.ReadOnly = true;
            this.txtHI.Size = new System.Drawing.Size(80, 27);
            this.txtHI.TabIndex = 918;
            this.txtHI.TabStop = false;
            this.txtHI.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // lblHI
            // 
            this.lblHI.BackColor = System.Drawing.Color.Silver;
            this.lblHI.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblHI.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHI.Location = new System.Drawing.Point(129, 255);
            this.lblHI.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblHI.Name = "lblHI";
            this.lblHI.Size = new System.Drawing.Size(80, 48);
            this.lblHI.TabIndex = 919;
            this.lblHI.Text = "Current (amp)";
            this.lblHI.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // graphCtrl1
            // 
            this.graphCtrl1.BackColor = System.Drawing.Color.White;
            this.graphCtrl1.CursorDistanceScale = 0F;
            this.graphCtrl1.CursorSel = 0;
            this.graphCtrl1.DataPntsPerUnit = 0F;
            this.graphCtrl1.DataPointSize = ((byte)(8));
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
            this.graphCtrl1.LabelForTicks = ((byte)(1));
            this.graphCtrl1.LeftCurPos = 0;
            this.graphCtrl1.LeftCursorLabel = "";
            this.graphCtrl1.Location = new System.Drawing.Point(7, 533);
            this.graphCtrl1.MajorTickRate = 1;
            this.graphCtrl1.MaxXAxisTickValue = 0F;
            this.graphCtrl1.Name = "graphCtrl1";
            this.graphCtrl1.NumDataPoints = -1;
            this.graphCtrl1.NumDecPlacesValue = ((byte)(0));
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
            this.graphCtrl1.Size = new System.Drawing.Size(1004, 238);
            this.graphCtrl1.TabIndex = 960;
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
            this.graphCtrl1.XAxisLabelOnTick = ((byte)(0));
            this.graphCtrl1.XAxisLabelStartTick = ((byte)(0));
            this.graphCtrl1.XAxisLabelTickIncrement = 0F;
            this.graphCtrl1.XAxisTickLabelStartValue = 0F;
            this.graphCtrl1.XAxisTickRate = 0;
            this.graphCtrl1.XAxisTickStart = 0;
            this.graphCtrl1.YAxisMajorTickRate = ((byte)(0));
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
            this.graphCtrl1.yscale = 0.4266145F;
            this.graphCtrl1.Zooming = false;
            this.graphCtrl1.ZoomLeft = 0;
            this.graphCtrl1.ZoomOffset = 0;
            this.graphCtrl1.ZoomRight = 0;
            // 
            // btnRecordReading
            // 
            this.btnRecordReading.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.btnRecordReading.Enabled = false;
            this.btnRecordReading.Font = new System.Drawing.Font("Tahoma", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnRecordReading.Location = new System.Drawing.Point(607, 416);
            this.btnRecordReading.Name = "btnRecordReading";
            this.btnRecordReading.Size = new System.Drawing.Size(198, 65);
            this.btnRecordReading.TabIndex = 4;
            this.btnRecordReading.Text = "manually record reading";
            this.btnRecordReading.UseVisualStyleBackColor = false;
            this.btnRecordReading.Paint += new System.Windows.Forms.PaintEventHandler(this.btnRecordReading_Paint);
            this.btnRecordReading.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.btnRecordReading_PreviewKeyDown);
            this.btnRecordReading.Click += new System.EventHandler(this.btnRecordReading_Click);
            this.btnRecordReading.Enter += new System.EventHandler(this.btnRecordReading_Enter);
            // 
            // timerBlink
            // 
            this.timerBlink.Interval = 500;
            this.timerBlink.Tick += new System.EventHandler(this.timerBlink_Tick);
            // 
            // tmrTestTime
            // 
            this.tmrTestTime.Tick += new System.EventHandler(this.tmrTestTime_Tick);
            // 
            // txtHNum_1
            // 
            this.txtHNum_1.BackColor = System.Drawing.SystemColors.Window;
            this.txtHNum_1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtHNum_1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtHNum_1.Location = new System.Drawing.Point(23, 328);
            this.txtHNum_1.Margin = new System.Windows.Forms.Padding(4);
            this.txtHNum_1.Name = "txtHNum_1";
            this.txtHNum_1.ReadOnly = true;
            this.txtHNum_1.Size = new System.Drawing.Size(32, 27);
            this.txtHNum_1.TabIndex = 973;
            this.txtHNum_1.TabStop = false;
            this.txtHNum_1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtHTime_1
            // 
            this.txtHTime_1.BackColor = System.Drawing.SystemColors.Window;
            this.txtHTime_1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtHTime_1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtHTime_1.Location = new System.Drawing.Point(54, 328);
            this.txtHTime_1.Margin = new System.Windows.Forms.Padding(4);
            this.txtHTime_1.Name = "txtHTime_1";
            this.txtHTime_1.ReadOnly = true;
            this.txtHTime_1.Size = new System.Drawing.Size(76, 27);
            this.txtHTime_1.TabIndex = 972;
            this.txtHTime_1.TabStop = false;
            this.txtHTime_1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtRhStability_1
            // 
            this.txtRhStability_1.BackColor = System.Drawing.SystemColors.Window;
            this.txtRhStability_1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtRhStability_1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRhStability_1.Location = new System.Drawing.Point(487, 328);
            this.txtRhStability_1.Margin = new System.Windows.Forms.Padding(4);
            this.txtRhStability_1.Name = "txtRhStability_1";
            this.txtRhStability_1.ReadOnly = true;
            this.txtRhStability_1.Size = new System.Drawing.Size(88, 27);
            this.txtRhStability_1.TabIndex = 971;
            this.txtRhStability_1.TabStop = false;
            this.txtRhStability_1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtRh2_1
            // 
            this.txtRh2_1.BackColor = System.Drawing.SystemColors.Window;
            this.txtRh2_1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtRh2_1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRh2_1.Location = new System.Drawing.Point(394, 328);
            this.txtRh2_1.Name = "txtRh2_1";
            this.txtRh2_1.ReadOnly = true;
            this.txtRh2_1.Size = new System.Drawing.Size(94, 27);
            this.txtRh2_1.TabIndex = 970;
            this.txtRh2_1.TabStop = false;
            this.txtRh2_1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtRh1_1
            // 
            this.txtRh1_1.BackColor = System.Drawing.SystemColors.Window;
            this.txtRh1_1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtRh1_1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRh1_1.Location = new System.Drawing.Point(301, 328);
            this.txtRh1_1.Name = "txtRh1_1";
            this.txtRh1_1.ReadOnly = true;
            this.txtRh1_1.Size = new System.Drawing.Size(94, 27);
            this.txtRh1_1.TabIndex = 969;
            this.txtRh1_1.TabStop = false;
            this.txtRh1_1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtRh_1
            // 
            this.txtRh_1.BackColor = System.Drawing.SystemColors.Window;
            this.txtRh_1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtRh_1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRh_1.Location = new System.Drawing.Point(208, 328);
            this.txtRh_1.Name = "txtRh_1";
            this.txtRh_1.ReadOnly = true;
            this.txtRh_1.Size = new System.Drawing.Size(94, 27);
            this.txtRh_1.TabIndex = 968;
            this.txtRh_1.TabStop = false;
            this.txtRh_1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtHI_1
            // 
            this.txtHI_1.BackColor = System.Drawing.SystemColors.Window;
            this.txtHI_1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtHI_1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtHI_1.Location = new System.Drawing.Point(129, 328);
            this.txtHI_1.Margin = new System.Windows.Forms.Padding(4);
            this.txtHI_1.Name = "txtHI_1";
            this.txtHI_1.ReadOnly = true;
            this.txtHI_1.Size = new System.Drawing.Size(80, 27);
            this.txtHI_1.TabIndex = 967;
            this.txtHI_1.TabStop = false;
            this.txtHI_1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtXNum_1
            // 
            this.txtXNum_1.BackColor = System.Drawing.SystemColors.Window;
            this.txtXNum_1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtXNum_1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtXNum_1.Location = new System.Drawing.Point(23, 490);
            this.txtXNum_1.Margin = new System.Windows.Forms.Padding(4);
            this.txtXNum_1.Name = "txtXNum_1";
            this.txtXNum_1.ReadOnly = true;
            this.txtXNum_1.Size = new System.Drawing.Size(32, 27);
            this.txtXNum_1.TabIndex = 980;
            this.txtXNum_1.TabStop = false;
            this.txtXNum_1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtXTime_1
            // 
            this.txtXTime_1.BackColor = System.Drawing.SystemColors.Window;
            this.txtXTime_1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtXTime_1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtXTime_1.Location = new System.Drawing.Point(54, 490);
            this.txtXTime_1.Margin = new System.Windows.Forms.Padding(4);
            this.txtXTime_1.Name = "txtXTime_1";
            this.txtXTime_1.ReadOnly = true;
            this.txtXTime_1.Size = new System.Drawing.Size(76, 27);
            this.txtXTime_1.TabIndex = 979;
            this.txtXTime_1.TabStop = false;
            this.txtXTime_1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtRxStability_1
            // 
            this.txtRxStability_1.BackColor = System.Drawing.SystemColors.Window;
            this.txtRxStability_1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtRxStability_1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRxStability_1.Location = new System.Drawing.Point(487, 490);
            this.txtRxStability_1.Margin = new System.Windows.Forms.Padding(4);
            this.txtRxStability_1.Name = "txtRxStability_1";
            this.txtRxStability_1.ReadOnly = true;
            this.txtRxStability_1.Size = new System.Drawing.Size(88, 27);
            this.txtRxStability_1.TabIndex = 978;
            this.txtRxStability_1.TabStop = false;
            this.txtRxStability_1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtRx2_1
            // 
            this.txtRx2_1.BackColor = System.Drawing.SystemColors.Window;
            this.txtRx2_1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtRx2_1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRx2_1.Location = new System.Drawing.Point(394, 490);
            this.txtRx2_1.Name = "txtRx2_1";
            this.txtRx2_1.ReadOnly = true;
            this.txtRx2_1.Size = new System.Drawing.Size(94, 27);
            this.txtRx2_1.TabIndex = 977;
            this.txtRx2_1.TabStop = false;
            this.txtRx2_1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtRx1_1
            // 
            this.txtRx1_1.BackColor = System.Drawing.SystemColors.Window;
            this.txtRx1_1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtRx1_1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRx1_1.Location = new System.Drawing.Point(301, 490);
            this.txtRx1_1.Name = "txtRx1_1";
            this.txtRx1_1.ReadOnly = true;
            this.txtRx1_1.Size = new System.Drawing.Size(94, 27);
            this.txtRx1_1.TabIndex = 976;
            this.txtRx1_1.TabStop = false;
            this.txtRx1_1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtRx_1
            // 
            this.txtRx_1.BackColor = System.Drawing.SystemColors.Window;
            this.txtRx_1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtRx_1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRx_1.Location = new System.Drawing.Point(208, 490);
            this.txtRx_1.Name = "txtRx_1";
            this.txtRx_1.ReadOnly = true;
            this.txtRx_1.Size = new System.Drawing.Size(94, 27);
            this.txtRx_1.TabIndex = 975;
            this.txtRx_1.TabStop = false;
            this.txtRx_1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtXI_1
            // 
            this.txtXI_1.BackColor = System.Drawing.SystemColors.Window;
            this.txtXI_1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtXI_1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtXI_1.Location = new System.Drawing.Point(129, 490);
            this.txtXI_1.Margin = new System.Windows.Forms.Padding(4);
            this.txtXI_1.Name = "txtXI_1";
            this.txtXI_1.ReadOnly = true;
            this.txtXI_1.Size = new System.Drawing.Size(80, 27);
            this.txtXI_1.TabIndex = 974;
            this.txtXI_1.TabStop = false;
            this.txtXI_1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // lblXKey
            // 
            this.lblXKey.BackColor = System.Drawing.SystemColors.Control;
            this.lblXKey.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblXKey.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblXKey.Location = new System.Drawing.Point(869, 494);
            this.lblXKey.Name = "lblXKey";
            this.lblXKey.Size = new System.Drawing.Size(82, 28);
            this.lblXKey.TabIndex = 982;
            this.lblXKey.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblHKey
            // 
            this.lblHKey.BackColor = System.Drawing.SystemColors.Control;
            this.lblHKey.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblHKey.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHKey.Location = new System.Drawing.Point(704, 494);
            this.lblHKey.Name = "lblHKey";
            this.lblHKey.Size = new System.Drawing.Size(82, 28);
            this.lblHKey.TabIndex = 981;
            this.lblHKey.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // timerButtonBlink
            // 
            this.timerButtonBlink.Enabled = true;
            this.timerButtonBlink.Interval = 300;
            this.timerButtonBlink.Tick += new System.EventHandler(this.timerButtonBlink_Tick);
            // 
            // btnRecordReadingStop
            // 
            this.btnRecordReadingStop.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.btnRecordReadingStop.Enabled = false;
            this.btnRecordReadingStop.Font = new System.Drawing.Font("Tahoma", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnRecordReadingStop.Location = new System.Drawing.Point(821, 416);
            this.btnRecordReadingStop.Name = "btnRecordReadingStop";
            this.btnRecordReadingStop.Size = new System.Drawing.Size(190, 65);
            this.btnRecordReadingStop.TabIndex = 984;
            this.btnRecordReadingStop.Text = "record reading and stop";
            this.btnRecordReadingStop.UseVisualStyleBackColor = false;
            this.btnRecordReadingStop.Click += new System.EventHandler(this.btnRecordReadingStop_Click);
            // 
            // grpbxTestSetupSettings
            // 
            this.grpbxTestSetupSettings.BackColor = System.Drawing.Color.Gainsboro;
            this.grpbxTestSetupSettings.Controls.Add(this.lblCloseWhenComplete);
            this.grpbxTestSetupSettings.Controls.Add(this.btnRecordMode);
            this.grpbxTestSetupSettings.Controls.Add(this.pbxAutoPgmClose);
            this.grpbxTestSetupSettings.Controls.Add(this.lblPctStability);
            this.grpbxTestSetupSettings.Controls.Add(this.pbxPctStability);
            this.grpbxTestSetupSettings.Controls.Add(this.lblLastDigitStability);
            this.grpbxTestSetupSettings.Controls.Add(this.pbxLastDigitStability);
            this.grpbxTestSetupSettings.Controls.Add(this.lblHRRecordMode);
            this.grpbxTestSetupSettings.Controls.Add(this.lblReadiingStabilityIndicator);
            this.grpbxTestSetupSettings.Controls.Add(this.panel2);
            this.grpbxTestSetupSettings.Controls.Add(this.panel1);
            this.grpbxTestSetupSettings.Controls.Add(this.lblReadingStability);
            this.grpbxTestSetupSettings.Controls.Add(this.label4);
            this.grpbxTestSetupSettings.Controls.Add(this.label3);
            this.grpbxTestSetupSettings.Controls.Add(this.btnStableTime);
            this.grpbxTestSetupSettings.Controls.Add(this.btnStability);
            this.grpbxTestSetupSettings.Controls.Add(this.btnCurrent);
            this.grpbxTestSetupSettings.Controls.Add(this.lblCurrentTitle);
            this.grpbxTestSetupSettings.Controls.Add(this.btnInterval);
            this.grpbxTestSetupSettings.Controls.Add(this.btnTestDuration);
            this.grpbxTestSetupSettings.Controls.Add(this.lblIntervalTitle);
            this.grpbxTestSetupSettings.Controls.Add(this.lblTestDurationTitle);
            this.grpbxTestSetupSettings.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpbxTestSetupSettings.Location = new System.Drawing.Point(670, 48);
            this.grpbxTestSetupSettings.Name = "grpbxTestSetupSettings";
            this.grpbxTestSetupSettings.Size = new System.Drawing.Size(333, 356);
            this.grpbxTestSetupSettings.TabIndex = 985;
            this.grpbxTestSetupSettings.TabStop = false;
            // 
            // lblCloseWhenComplete
            // 
            this.lblCloseWhenComplete.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCloseWhenComplete.Location = new System.Drawing.Point(142, 277);
            this.lblCloseWhenComplete.Name = "lblCloseWhenComplete";
            this.lblCloseWhenComplete.Size = new System.Drawing.Size(184, 21);
            this.lblCloseWhenComplete.TabIndex = 2033;
            this.lblCloseWhenComplete.Text = "Close when complete";
            // 
            // btnRecordMode
            // 
            this.btnRecordMode.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.btnRecordMode.Location = new System.Drawing.Point(11, 301);
            this.btnRecordMode.Name = "btnRecordMode";
            this.btnRecordMode.Size = new System.Drawing.Size(117, 40);
            this.btnRecordMode.TabIndex = 5;
            this.btnRecordMode.Text = "automatic";
            this.btnRecordMode.UseVisualStyleBackColor = true;
            this.btnRecordMode.Click += new System.EventHandler(this.btnRecordMode_Click);
            // 
            // pbxAutoPgmClose
            // 
            this.pbxAutoPgmClose.Image = global::PelroTo.Properties.Resources.checked_checkbox;
            this.pbxAutoPgmClose.Location = new System.Drawing.Point(217, 301);
            this.pbxAutoPgmClose.Name = "pbxAutoPgmClose";
            this.pbxAutoPgmClose.Size = new System.Drawing.Size(40, 40);
            this.pbxAutoPgmClose.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pbxAutoPgmClose.TabIndex = 2031;
            this.pbxAutoPgmClose.TabStop = false;
            this.pbxAutoPgmClose.Click += new System.EventHandler(this.pbxAutoPgmClose_Click);
            // 
            // lblPctStability
            // 
            this.lblPctStability.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPctStability.Location = new System.Drawing.Point(227, 92);
            this.lblPctStability.Name = "lblPctStability";
            this.lblPctStability.Size = new System.Drawing.Size(55, 40);
            this.lblPctStability.TabIndex = 2027;
            this.lblPctStability.Text = "%";
            this.lblPctStability.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pbxPctStability
            // 
            this.pbxPctStability.Image = global::PelroTo.Properties.Resources.unchecked_checkbox;
            this.pbxPctStability.Location = new System.Drawing.Point(179, 92);
            this.pbxPctStability.Name = "pbxPctStability";
            this.pbxPctStability.Size = new System.Drawing.Size(40, 40);
            this.pbxPctStability.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pbxPctStability.TabIndex = 2029;
            this.pbxPctStability.TabStop = false;
            this.pbxPctStability.Click += new System.EventHandler(this.pbxPctStability_Click);
            // 
            // lblLastDigitStability
            // 
            this.lblLastDigitStability.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblLastDigitStability.Location = new System.Drawing.Point(123, 92);
            this.lblLastDigitStability.Name = "lblLastDigitStability";
            this.lblLastDigitStability.Size = new System.Drawing.Size(55, 40);
            this.lblLastDigitStability.TabIndex = 2026;
            this.lblLastDigitStability.Text = "Last digit";
            // 
            // pbxLastDigitStability
            // 
            this.pbxLastDigitStability.Image = global::PelroTo.Properties.Resources.checked_checkbox;
            this.pbxLastDigitStability.Location = new System.Drawing.Point(80, 92);
            this.pbxLastDigitStability.Name = "pbxLastDigitStability";
            this.pbxLastDigitStability.Size = new System.Drawing.Size(40, 40);
            this.pbxLastDigitStability.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pbxLastDigitStability.TabIndex = 2028;
            this.pbxLastDigitStability.TabStop = false;
            this.pbxLastDigitStability.Click += new System.EventHandler(this.pbxLastDigitStability_Click);
            // 
            // lblHRRecordMode
            // 
            this.lblHRRecordMode.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHRRecordMode.Location = new System.Drawing.Point(5, 277);
            this.lblHRRecordMode.Name = "lblHRRecordMode";
            this.lblHRRecordMode.Size = new System.Drawing.Size(131, 21);
            this.lblHRRecordMode.TabIndex = 2025;
            this.lblHRRecordMode.Text = "record mode";
            // 
            // lblReadiingStabilityIndicator
            // 
            this.lblReadiingStabilityIndicator.BackColor = System.Drawing.Color.Gainsboro;
            this.lblReadiingStabilityIndicator.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblReadiingStabilityIndicator.Location = new System.Drawing.Point(11, 62);
            this.lblReadiingStabilityIndicator.Name = "lblReadiingStabilityIndicator";
            this.lblReadiingStabilityIndicator.Size = new System.Drawing.Size(313, 25);
            this.lblReadiingStabilityIndicator.TabIndex = 2018;
            this.lblReadiingStabilityIndicator.Text = "reading Stability Indicator";
            this.lblReadiingStabilityIndicator.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panel2
            // 
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.Location = new System.Drawing.Point(14, 194);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(305, 2);
            this.panel2.TabIndex = 2017;
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Location = new System.Drawing.Point(14, 54);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(305, 2);
            this.panel1.TabIndex = 2016;
            // 
            // lblReadingStability
            // 
            this.lblReadingStability.BackColor = System.Drawing.Color.GreenYellow;
            this.lblReadingStability.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblReadingStability.Location = new System.Drawing.Point(244, 140);
            this.lblReadingStability.Name = "lblReadingStability";
            this.lblReadingStability.Size = new System.Drawing.Size(85, 40);
            this.lblReadingStability.TabIndex = 2015;
            this.lblReadingStability.Text = "reading stability";
            // 
            // label4
            // 
            this.label4.BackColor = System.Drawing.Color.Gainsboro;
            this.label4.Font = new System.Drawing.Font("Tahoma", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(218, 143);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(20, 21);
            this.label4.TabIndex = 2014;
            this.label4.Text = "=";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label3
            // 
            this.label3.BackColor = System.Drawing.Color.Gainsboro;
            this.label3.Font = new System.Drawing.Font("Tahoma", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(101, 141);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(20, 21);
            this.label3.TabIndex = 2013;
            this.label3.Text = "+";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnStableTime
            // 
            this.btnStableTime.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.btnStableTime.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnStableTime.Location = new System.Drawing.Point(127, 140);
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
            this.btnStability.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnStability.Location = new System.Drawing.Point(4, 140);
            this.btnStability.Name = "btnStability";
            this.btnStability.Size = new System.Drawing.Size(91, 40);
            this.btnStability.TabIndex = 1;
            this.btnStability.Text = "±1 digits";
            this.btnStability.UseVisualStyleBackColor = true;
            this.btnStability.Click += new System.EventHandler(this.btnStability_Click);
            // 
            // btnCurrent
            // 
            this.btnCurrent.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.btnCurrent.BackColor = System.Drawing.Color.Gainsboro;
            this.btnCurrent.Font = new System.Drawing.Font("Tahoma", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCurrent.Location = new System.Drawing.Point(199, 4);
            this.btnCurrent.Name = "btnCurrent";
            this.btnCurrent.Size = new System.Drawing.Size(125, 44);
            this.btnCurrent.TabIndex = 0;
            this.btnCurrent.Text = "Current";
            this.btnCurrent.UseVisualStyleBackColor = true;
            this.btnCurrent.Click += new System.EventHandler(this.btnCurrent_Click);
            // 
            // lblCurrentTitle
            // 
            this.lblCurrentTitle.BackColor = System.Drawing.Color.Gainsboro;
            this.lblCurrentTitle.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCurrentTitle.Location = new System.Drawing.Point(6, 11);
            this.lblCurrentTitle.Name = "lblCurrentTitle";
            this.lblCurrentTitle.Size = new System.Drawing.Size(187, 31);
            this.lblCurrentTitle.TabIndex = 989;
            this.lblCurrentTitle.Text = "test Current: ";
            this.lblCurrentTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnInterval
            // 
            this.btnInterval.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.btnInterval.Location = new System.Drawing.Point(173, 227);
            this.btnInterval.Name = "btnInterval";
            this.btnInterval.Size = new System.Drawing.Size(117, 40);
            this.btnInterval.TabIndex = 4;
            this.btnInterval.Text = "Interval";
            this.btnInterval.UseVisualStyleBackColor = true;
            this.btnInterval.Click += new System.EventHandler(this.btnInterval_Click);
            // 
            // btnTestDuration
            // 
            this.btnTestDuration.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.btnTestDuration.Location = new System.Drawing.Point(5, 227);
            this.btnTestDuration.Name = "btnTestDuration";
            this.btnTestDuration.Size = new System.Drawing.Size(117, 40);
            this.btnTestDuration.TabIndex = 3;
            this.btnTestDuration.Text = "TestDuration";
            this.btnTestDuration.UseVisualStyleBackColor = true;
            this.btnTestDuration.Click += new System.EventHandler(this.btnTestDuration_Click);
            // 
            // lblIntervalTitle
            // 
            this.lblIntervalTitle.BackColor = System.Drawing.Color.Gainsboro;
            this.lblIntervalTitle.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblIntervalTitle.Location = new System.Drawing.Point(173, 203);
            this.lblIntervalTitle.Name = "lblIntervalTitle";
            this.lblIntervalTitle.Size = new System.Drawing.Size(145, 21);
            this.lblIntervalTitle.TabIndex = 970;
            this.lblIntervalTitle.Text = "interval";
            // 
            // lblTestDurationTitle
            // 
            this.lblTestDurationTitle.BackColor = System.Drawing.Color.Gainsboro;
            this.lblTestDurationTitle.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTestDurationTitle.Location = new System.Drawing.Point(5, 203);
            this.lblTestDurationTitle.Name = "lblTestDurationTitle";
            this.lblTestDurationTitle.Size = new System.Drawing.Size(145, 21);
            this.lblTestDurationTitle.TabIndex = 966;
            this.lblTestDurationTitle.Text = "test Duration";
            this.lblTestDurationTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnDisableBB4M
            // 
            this.btnDisableBB4M.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.btnDisableBB4M.Enabled = false;
            this.btnDisableBB4M.Font = new System.Drawing.Font("Tahoma", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnDisableBB4M.Image = global::PelroTo.Properties.Resources.DisableBB4M;
            this.btnDisableBB4M.Location = new System.Drawing.Point(14, 56);
            this.btnDisableBB4M.Name = "btnDisableBB4M";
            this.btnDisableBB4M.Size = new System.Drawing.Size(78, 65);
            this.btnDisableBB4M.TabIndex = 2003;
            this.btnDisableBB4M.UseVisualStyleBackColor = false;
            this.btnDisableBB4M.Click += new System.EventHandler(this.btnDisableBB4M_Click);
            // 
            // tmrDisableBB4M
            // 
            this.tmrDisableBB4M.Interval = 500;
            this.tmrDisableBB4M.Tick += new System.EventHandler(this.tmrDisableBB4M_Tick);
            // 
            // frmHeatRun
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1018, 779);
            this.ControlBox = false;
            this.Controls.Add(this.btnDisableBB4M);
            this.Controls.Add(this.grpbxTestSetupSettings);
            this.Controls.Add(this.btnRecordReadingStop);
            this.Controls.Add(this.lblXKey);
            this.Controls.Add(this.lblHKey);
            this.Controls.Add(this.txtXNum_1);
            this.Controls.Add(this.txtXTime_1);
            this.Controls.Add(this.txtRxStability_1);
            this.Controls.Add(this.txtRx2_1);
            this.Controls.Add(this.txtRx1_1);
            this.Controls.Add(this.txtRx_1);
            this.Controls.Add(this.txtXI_1);
            this.Controls.Add(this.txtHNum_1);
            this.Controls.Add(this.txtHTime_1);
            this.Controls.Add(this.txtRhStability_1);
            this.Controls.Add(this.txtRh2_1);
            this.Controls.Add(this.txtRh1_1);
            this.Controls.Add(this.txtRh_1);
            this.Controls.Add(this.txtHI_1);
            this.Controls.Add(this.btnRecordReading);
            this.Controls.Add(this.graphCtrl1);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.btnStartRefTime);
            this.Controls.Add(this.lblX);
            this.Controls.Add(this.lblH);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.btnCancelTest);
            this.Controls.Add(this.btnTest);
            this.Controls.Add(this.lblRXTitle);
            this.Controls.Add(this.txtXNum);
            this.Controls.Add(this.lblXNum);
            this.Controls.Add(this.txtXTime);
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
            this.Controls.Add(this.lblRHTitle);
            this.Controls.Add(this.txtHNum);
            this.Controls.Add(this.lblHNum);
            this.Controls.Add(this.txtHTime);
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
            this.Name = "frmHeatRun";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.Load += new System.EventHandler(this.frmHeatRun_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.frmHeatRun_Paint);
            this.Move += new System.EventHandler(this.frmHeatRun_Move);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmHeatRun_FormClosing);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmHeatRun_KeyDown);
            this.grpbxTestSetupSettings.ResumeLayout(false);
            this.grpbxTestSetupSettings.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbxAutoPgmClose)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbxPctStability)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbxLastDigitStability)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

    }
}
