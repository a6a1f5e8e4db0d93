/*
 * Lays out the form's buttons, readout rows, settings group and graph, and wires their events.
 */
using GraphCtrl;
using System;
using System.Drawing;
using System.Media;
using System.Threading;
using System.Windows;
using System.Windows.Forms;

namespace PelroTo
{
    public partial class frmDryOut : Form
    {
        /// <summary>
        /// Layout is suspended until every control is configured, then resumed and applied in one
        /// pass.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PelroTo.frmDryOut));
            this.lblVersion = new System.Windows.Forms.Label();
            this.lblTitle = new System.Windows.Forms.Label();
            this.lblStatus = new System.Windows.Forms.Label();
            this.btnCancelTest = new System.Windows.Forms.Button();
            this.btnTest = new System.Windows.Forms.Button();
            this.txtNum = new System.Windows.Forms.TextBox();
            this.lblNum = new System.Windows.Forms.Label();
            this.txtIntervalTime = new System.Windows.Forms.TextBox();
            this.lblIntervalTime = new System.Windows.Forms.Label();
            this.txtR = new System.Windows.Forms.TextBox();
            this.lblR = new System.Windows.Forms.Label();
            this.txtI = new System.Windows.Forms.TextBox();
            this.lblI = new System.Windows.Forms.Label();
            this.timerBlink = new System.Windows.Forms.Timer(this.components);
            this.tmrTestTime = new System.Windows.Forms.Timer(this.components);
            this.txtNum_1 = new System.Windows.Forms.TextBox();
            this.txtIntervalTime_1 = new System.Windows.Forms.TextBox();
            this.txtR_1 = new System.Windows.Forms.TextBox();
            this.txtI_1 = new System.Windows.Forms.TextBox();
            this.grpbxTestSetupSettings = new System.Windows.Forms.GroupBox();
            this.lblAmbResistance = new System.Windows.Forms.Label();
            this.lblWinding = new System.Windows.Forms.Label();
            this.btnWinding = new System.Windows.Forms.Button();
            this.lblOhmsSettings = new System.Windows.Forms.Label();
            this.lblMilliOhmsSettings = new System.Windows.Forms.Label();
            this.lblMicroOhmsSettings = new System.Windows.Forms.Label();
            this.pbxMicroOhmsSettings = new System.Windows.Forms.PictureBox();
            this.pbxMilliOhmsSettings = new System.Windows.Forms.PictureBox();
            this.pbxOhmsSettings = new System.Windows.Forms.PictureBox();
            this.panel3 = new System.Windows.Forms.Panel();
            this.btnAmbResistance = new System.Windows.Forms.Button();
            this.btnMaterial = new System.Windows.Forms.Button();
            this.lblCloseWhenComplete = new System.Windows.Forms.Label();
            this.btnAmbTemp = new System.Windows.Forms.Button();
            this.lblMaterial = new System.Windows.Forms.Label();
            this.pbxAutoPgmClose = new System.Windows.Forms.PictureBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblAmbTemp = new System.Windows.Forms.Label();
            this.btnCurrent = new System.Windows.Forms.Button();
            this.lblCurrentTitle = new System.Windows.Forms.Label();
            this.btnInterval = new System.Windows.Forms.Button();
            this.btnTestDuration = new System.Windows.Forms.Button();
            this.lblIntervalTitle = new System.Windows.Forms.Label();
            this.lblTestDurationTitle = new System.Windows.Forms.Label();
            this.txtNum_3 = new System.Windows.Forms.TextBox();
            this.txtIntervalTime_3 = new System.Windows.Forms.TextBox();
            this.txtR_3 = new System.Windows.Forms.TextBox();
            this.txtI_3 = new System.Windows.Forms.TextBox();
            this.txtNum_2 = new System.Windows.Forms.TextBox();
            this.txtIntervalTime_2 = new System.Windows.Forms.TextBox();
            this.txtR_2 = new System.Windows.Forms.TextBox();
            this.txtI_2 = new System.Windows.Forms.TextBox();
            this.lblOhms = new System.Windows.Forms.Label();
            this.pbxOhms = new System.Windows.Forms.PictureBox();
            this.lblDegreesC = new System.Windows.Forms.Label();
            this.pbxDegreesC = new System.Windows.Forms.PictureBox();
            this.graphCtrl1 = new GraphCtrl.GraphCtrl();
            this.txtDateTime_3 = new System.Windows.Forms.TextBox();
            this.txtDateTime_2 = new System.Windows.Forms.TextBox();
            this.txtDateTime_1 = new System.Windows.Forms.TextBox();
            this.txtDateTime = new System.Windows.Forms.TextBox();
            this.lblDateTime = new System.Windows.Forms.Label();
            this.grpbxTestSetupSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbxMicroOhmsSettings)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbxMilliOhmsSettings)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbxOhmsSettings)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbxAutoPgmClose)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbxOhms)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbxDegreesC)).BeginInit();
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
            // lblStatus
            // 
            this.lblStatus.BackColor = System.Drawing.Color.Silver;
            this.lblStatus.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblStatus.Font = new System.Drawing.Font("Tahoma", 24F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblStatus.Location = new System.Drawing.Point(23, 118);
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
            this.btnCancelTest.Location = new System.Drawing.Point(522, 33);
            this.btnCancelTest.Name = "btnCancelTest";
            this.btnCancelTest.Size = new System.Drawing.Size(129, 81);
            this.btnCancelTest.TabIndex = 1;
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
            this.btnTest.Location = new System.Drawing.Point(208, 40);
            this.btnTest.Name = "btnTest";
            this.btnTest.Size = new System.Drawing.Size(214, 65);
            this.btnTest.TabIndex = 0;
            this.btnTest.Text = "start";
            this.btnTest.UseVisualStyleBackColor = false;
            this.btnTest.Paint += new System.Windows.Forms.PaintEventHandler(this.btnTest_Paint);
            this.btnTest.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.btnTest_PreviewKeyDown);
            this.btnTest.Click += new System.EventHandler(this.btnTest_Click);
            this.btnTest.Enter += new System.EventHandler(this.btnTest_Enter);
            // 
            // txtNum
            // 
            this.txtNum.BackColor = System.Drawing.SystemColors.Window;
            this.txtNum.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtNum.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtNum.Location = new System.Drawing.Point(65, 345);
            this.txtNum.Margin = new System.Windows.Forms.Padding(4);
            this.txtNum.Name = "txtNum";
            this.txtNum.ReadOnly = true;
            this.txtNum.Size = new System.Drawing.Size(48, 27);
            this.txtNum.TabIndex = 931;
            this.txtNum.TabStop = false;
            this.txtNum.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // lblNum
            // 
            this.lblNum.BackColor = System.Drawing.Color.Silver;
            this.lblNum.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblNum.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNum.Location = new System.Drawing.Point(65, 298);
            this.lblNum.Name = "lblNum";
            this.lblNum.Size = new System.Drawing.Size(48, 48);
            this.lblNum.TabIndex = 930;
            this.lblNum.Text = "#";
            this.lblNum.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // txtIntervalTime
            // 
            this.txtIntervalTime.BackColor = System.Drawing.SystemColors.Window;
            this.txtIntervalTime.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtIntervalTime.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtIntervalTime.Location = new System.Drawing.Point(330, 345);
            this.txtIntervalTime.Margin = new System.Windows.Forms.Padding(4);
            this.txtIntervalTime.Name = "txtIntervalTime";
            this.txtIntervalTime.ReadOnly = true;
            this.txtIntervalTime.Size = new System.Drawing.Size(84, 27);
            this.txtIntervalTime.TabIndex = 929;
            this.txtIntervalTime.TabStop = false;
            this.txtIntervalTime.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // lblIntervalTime
            // 
            this.lblIntervalTime.BackColor = System.Drawing.Color.Silver;
            this.lblIntervalTime.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblIntervalTime.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblIntervalTime.Location = new System.Drawing.Point(330, 298);
            this.lblIntervalTime.Name = "lblIntervalTime";
            this.lblIntervalTime.Size = new System.Drawing.Size(84, 48);
            this.lblIntervalTime.TabIndex = 928;
            this.lblIntervalTime.Text = "interval time";
            this.lblIntervalTime.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // txtR
            // 
            this.txtR.BackColor = System.Drawing.SystemColors.Window;
            this.txtR.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtR.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtR.Location = new System.Drawing.Point(492, 345);
            this.txtR.Name = "txtR";
            this.txtR.ReadOnly = true;
            this.txtR.Size = new System.Drawing.Size(116, 27);
            this.txtR.TabIndex = 920;
            this.txtR.TabStop = false;
            this.txtR.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // lblR
            // 
            this.lblR.BackColor = System.Drawing.Color.Silver;
            this.lblR.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblR.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblR.Location = new System.Drawing.Point(492, 298);
            this.lblR.Name = "lblR";
            this.lblR.Size = new System.Drawing.Size(116, 48);
            this.lblR.TabIndex = 5;
            this.lblR.Text = "H1-H2";
            this.lblR.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // txtI
            // 
            this.txtI.BackColor = System.Drawing.SystemColors.Window;
            this.txtI.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtI.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtI.Location = new System.Drawing.Point(413, 345);
            this.txtI.Margin = new System.Windows.Forms.Padding(4);
            this.txtI.Name = "txtI";
            this.txtI.ReadOnly = true;
            this.txtI.Size = new System.Drawing.Size(80, 27);
            this.txtI.TabIndex = 918;
            this.txtI.TabStop = false;
            this.txtI.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // lblI
            // 
            this.lblI.BackColor = System.Drawing.Color.Silver;
            this.lblI.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblI.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblI.Location = new System.Drawing.Point(413, 298);
            this.lblI.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblI.Name = "lblI";
            this.lblI.Size = new System.Drawing.Size(80, 48);
            this.lblI.TabIndex = 919;
            this.lblI.Text = "current (amp)";
            this.lblI.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // timerBlink
            // 
            this.timerBlink.Interval = 500;
            this.timerBlink.Tick += new System.EventHandler(this.timerBlink_Tick);
            // 
            // tmrTestTime
            // 
            this.tmrTestTime.Interval = 1000;
            this.tmrTestTime.Tick += new System.EventHandler(this.tmrTestTime_Tick);
            // 
            // txtNum_1
            // 
            this.txtNum_1.BackColor = System.Drawing.SystemColors.Window;
            this.txtNum_1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtNum_1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtNum_1.Location = new System.Drawing.Point(65, 371);
            this.txtNum_1.Margin = new System.Windows.Forms.Padding(4);
            this.txtNum_1.Name = "txtNum_1";
            this.txtNum_1.ReadOnly = true;
            this.txtNum_1.Size = new System.Drawing.Size(48, 27);
            this.txtNum_1.TabIndex = 973;
            this.txtNum_1.TabStop = false;
            this.txtNum_1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtIntervalTime_1
            // 
            this.txtIntervalTime_1.BackColor = System.Drawing.SystemColors.Window;
            this.txtIntervalTime_1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtIntervalTime_1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtIntervalTime_1.Location = new System.Drawing.Point(330, 371);
            this.txtIntervalTime_1.Margin = new System.Windows.Forms.Padding(4);
            this.txtIntervalTime_1.Name = "txtIntervalTime_1";
            this.txtIntervalTime_1.ReadOnly = true;
            this.txtIntervalTime_1.Size = new System.Drawing.Size(84, 27);
            this.txtIntervalTime_1.TabIndex = 972;
            this.txtIntervalTime_1.TabStop = false;
            this.txtIntervalTime_1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtR_1
            // 
            this.txtR_1.BackColor = System.Drawing.SystemColors.Window;
            this.txtR_1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtR_1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtR_1.Location = new System.Drawing.Point(492, 371);
            this.txtR_1.Name = "txtR_1";
            this.txtR_1.ReadOnly = true;
            this.txtR_1.Size = new System.Drawing.Size(116, 27);
            this.txtR_1.TabIndex = 968;
            this.txtR_1.TabStop = false;
            this.txtR_1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtI_1
            // 
            this.txtI_1.BackColor = System.Drawing.SystemColors.Window;
            this.txtI_1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtI_1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtI_1.Location = new System.Drawing.Point(413, 371);
            this.txtI_1.Margin = new System.Windows.Forms.Padding(4);
            this.txtI_1.Name = "txtI_1";
            this.txtI_1.ReadOnly = true;
            this.txtI_1.Size = new System.Drawing.Size(80, 27);
            this.txtI_1.TabIndex = 967;
            this.txtI_1.TabStop = false;
            this.txtI_1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // grpbxTestSetupSettings
            // 
            this.grpbxTestSetupSettings.BackColor = System.Drawing.Color.Gainsboro;
            this.grpbxTestSetupSettings.Controls.Add(this.lblAmbResistance);
            this.grpbxTestSetupSettings.Controls.Add(this.lblWinding);
            this.grpbxTestSetupSettings.Controls.Add(this.btnWinding);
            this.grpbxTestSetupSettings.Controls.Add(this.lblOhmsSettings);
            this.grpbxTestSetupSettings.Controls.Add(this.lblMilliOhmsSettings);
            this.grpbxTestSetupSettings.Controls.Add(this.lblMicroOhmsSettings);
            this.grpbxTestSetupSettings.Controls.Add(this.pbxMicroOhmsSettings);
            this.grpbxTestSetupSettings.Controls.Add(this.pbxMilliOhmsSettings);
            this.grpbxTestSetupSettings.Controls.Add(this.pbxOhmsSettings);
            this.grpbxTestSetupSettings.Controls.Add(this.panel3);
            this.grpbxTestSetupSettings.Controls.Add(this.btnAmbResistance);
            this.grpbxTestSetupSettings.Controls.Add(this.btnMaterial);
            this.grpbxTestSetupSettings.Controls.Add(this.lblCloseWhenComplete);
            this.grpbxTestSetupSettings.Controls.Add(this.btnAmbTemp);
            this.grpbxTestSetupSettings.Controls.Add(this.lblMaterial);
            this.grpbxTestSetupSettings.Controls.Add(this.pbxAutoPgmClose);
            this.grpbxTestSetupSettings.Controls.Add(this.panel1);
            this.grpbxTestSetupSettings.Controls.Add(this.lblAmbTemp);
            this.grpbxTestSetupSettings.Controls.Add(this.btnCurrent);
            this.grpbxTestSetupSettings.Controls.Add(this.lblCurrentTitle);
            this.grpbxTestSetupSettings.Controls.Add(this.btnInterval);
            this.grpbxTestSetupSettings.Controls.Add(this.btnTestDuration);
            this.grpbxTestSetupSettings.Controls.Add(this.lblIntervalTitle);
            this.grpbxTestSetupSettings.Controls.Add(this.lblTestDurationTitle);
            this.grpbxTestSetupSettings.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpbxTestSetupSettings.Location = new System.Drawing.Point(673, 33);
            this.grpbxTestSetupSettings.Name = "grpbxTestSetupSettings";
            this.grpbxTestSetupSettings.Size = new System.Drawing.Size(333, 428);
            this.grpbxTestSetupSettings.TabIndex = 3;
            this.grpbxTestSetupSettings.TabStop = false;
            // 
            // lblAmbResistance
            // 
            this.lblAmbResistance.BackColor = System.Drawing.Color.Gainsboro;
            this.lblAmbResistance.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAmbResistance.Location = new System.Drawing.Point(6, 125);
            this.lblAmbResistance.Name = "lblAmbResistance";
            this.lblAmbResistance.Size = new System.Drawing.Size(187, 21);
            this.lblAmbResistance.TabIndex = 2048;
            this.lblAmbResistance.Text = "resistance @ ambient";
            this.lblAmbResistance.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblWinding
            // 
            this.lblWinding.BackColor = System.Drawing.Color.Gainsboro;
            this.lblWinding.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblWinding.Location = new System.Drawing.Point(6, 170);
            this.lblWinding.Name = "lblWinding";
            this.lblWinding.Size = new System.Drawing.Size(190, 21);
            this.lblWinding.TabIndex = 2047;
            this.lblWinding.Text = "winding";
            this.lblWinding.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnWinding
            // 
            this.btnWinding.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.btnWinding.Location = new System.Drawing.Point(202, 159);
            this.btnWinding.Name = "btnWinding";
            this.btnWinding.Size = new System.Drawing.Size(117, 40);
            this.btnWinding.TabIndex = 2;
            this.btnWinding.Text = "X2-X0";
            this.btnWinding.UseVisualStyleBackColor = true;
            this.btnWinding.Click += new System.EventHandler(this.btnWinding_Click);
            // 
            // lblOhmsSettings
            // 
            this.lblOhmsSettings.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblOhmsSettings.Location = new System.Drawing.Point(75, 217);
            this.lblOhmsSettings.Name = "lblOhmsSettings";
            this.lblOhmsSettings.Size = new System.Drawing.Size(29, 26);
            this.lblOhmsSettings.TabIndex = 2045;
            this.lblOhmsSettings.Text = "Ω";
            this.lblOhmsSettings.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblMilliOhmsSettings
            // 
            this.lblMilliOhmsSettings.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMilliOhmsSettings.Location = new System.Drawing.Point(174, 217);
            this.lblMilliOhmsSettings.Name = "lblMilliOhmsSettings";
            this.lblMilliOhmsSettings.Size = new System.Drawing.Size(36, 26);
            this.lblMilliOhmsSettings.TabIndex = 2044;
            this.lblMilliOhmsSettings.Text = "mΩ";
            this.lblMilliOhmsSettings.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblMicroOhmsSettings
            // 
            this.lblMicroOhmsSettings.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMicroOhmsSettings.Location = new System.Drawing.Point(276, 217);
            this.lblMicroOhmsSettings.Name = "lblMicroOhmsSettings";
            this.lblMicroOhmsSettings.Size = new System.Drawing.Size(35, 26);
            this.lblMicroOhmsSettings.TabIndex = 2034;
            this.lblMicroOhmsSettings.Text = "μΩ";
            this.lblMicroOhmsSettings.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pbxMicroOhmsSettings
            // 
            this.pbxMicroOhmsSettings.Image = global::PelroTo.Properties.Resources.checked_checkbox;
            this.pbxMicroOhmsSettings.Location = new System.Drawing.Point(232, 211);
            this.pbxMicroOhmsSettings.Name = "pbxMicroOhmsSettings";
            this.pbxMicroOhmsSettings.Size = new System.Drawing.Size(40, 40);
            this.pbxMicroOhmsSettings.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pbxMicroOhmsSettings.TabIndex = 2043;
            this.pbxMicroOhmsSettings.TabStop = false;
            this.pbxMicroOhmsSettings.Click += new System.EventHandler(this.pbxMicroOhmsSettings_Click);
            // 
            // pbxMilliOhmsSettings
            // 
            this.pbxMilliOhmsSettings.Image = global::PelroTo.Properties.Resources.checked_checkbox;
            this.pbxMilliOhmsSettings.Location = new System.Drawing.Point(128, 211);
            this.pbxMilliOhmsSettings.Name = "pbxMilliOhmsSettings";
            this.pbxMilliOhmsSettings.Size = new System.Drawing.Size(40, 40);
            this.pbxMilliOhmsSettings.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pbxMilliOhmsSettings.TabIndex = 2042;
            this.pbxMilliOhmsSettings.TabStop = false;
            this.pbxMilliOhmsSettings.Click += new System.EventHandler(this.pbxMilliOhmsSettings_Click);
            // 
            // pbxOhmsSettings
            // 
            this.pbxOhmsSettings.Image = global::PelroTo.Properties.Resources.checked_checkbox;
            this.pbxOhmsSettings.Location = new System.Drawing.Point(32, 211);
            this.pbxOhmsSettings.Name = "pbxOhmsSettings";
            this.pbxOhmsSettings.Size = new System.Drawing.Size(40, 40);
            this.pbxOhmsSettings.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pbxOhmsSettings.TabIndex = 2034;
            this.pbxOhmsSettings.TabStop = false;
            this.pbxOhmsSettings.Click += new System.EventHandler(this.pbxOhmsSettings_Click);
            // 
            // panel3
            // 
            this.panel3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel3.Location = new System.Drawing.Point(14, 262);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(305, 2);
            this.panel3.TabIndex = 2039;
            // 
            // btnAmbResistance
            // 
            this.btnAmbResistance.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.btnAmbResistance.Location = new System.Drawing.Point(202, 111);
            this.btnAmbResistance.Name = "btnAmbResistance";
            this.btnAmbResistance.Size = new System.Drawing.Size(114, 40);
            this.btnAmbResistance.TabIndex = 3;
            this.btnAmbResistance.Text = "ohms";
            this.btnAmbResistance.UseVisualStyleBackColor = true;
            this.btnAmbResistance.Click += new System.EventHandler(this.btnAmbResistance_Click);
            // 
            // btnMaterial
            // 
            this.btnMaterial.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.btnMaterial.Location = new System.Drawing.Point(14, 377);
            this.btnMaterial.Name = "btnMaterial";
            this.btnMaterial.Size = new System.Drawing.Size(117, 40);
            this.btnMaterial.TabIndex = 6;
            this.btnMaterial.Text = "material";
            this.btnMaterial.UseVisualStyleBackColor = true;
            this.btnMaterial.Click += new System.EventHandler(this.btnMaterial_Click);
            // 
            // lblCloseWhenComplete
            // 
            this.lblCloseWhenComplete.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCloseWhenComplete.Location = new System.Drawing.Point(143, 350);
            this.lblCloseWhenComplete.Name = "lblCloseWhenComplete";
            this.lblCloseWhenComplete.Size = new System.Drawing.Size(184, 21);
            this.lblCloseWhenComplete.TabIndex = 2033;
            this.lblCloseWhenComplete.Text = "Close when complete";
            // 
            // btnAmbTemp
            // 
            this.btnAmbTemp.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.btnAmbTemp.Location = new System.Drawing.Point(202, 62);
            this.btnAmbTemp.Name = "btnAmbTemp";
            this.btnAmbTemp.Size = new System.Drawing.Size(117, 40);
            this.btnAmbTemp.TabIndex = 1;
            this.btnAmbTemp.Text = "ambtemp";
            this.btnAmbTemp.UseVisualStyleBackColor = true;
            this.btnAmbTemp.Click += new System.EventHandler(this.btnAmbTemp_Click);
            // 
            // lblMaterial
            // 
            this.lblMaterial.BackColor = System.Drawing.Color.Gainsboro;
            this.lblMaterial.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMaterial.Location = new System.Drawing.Point(11, 350);
            this.lblMaterial.Name = "lblMaterial";
            this.lblMaterial.Size = new System.Drawing.Size(126, 21);
            this.lblMaterial.TabIndex = 2036;
            this.lblMaterial.Text = "Material";
            this.lblMaterial.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pbxAutoPgmClose
            // 
            this.pbxAutoPgmClose.Image = global::PelroTo.Properties.Resources.checked_checkbox;
            this.pbxAutoPgmClose.Location = new System.Drawing.Point(210, 377);
            this.pbxAutoPgmClose.Name = "pbxAutoPgmClose";
            this.pbxAutoPgmClose.Size = new System.Drawing.Size(40, 40);
            this.pbxAutoPgmClose.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pbxAutoPgmClose.TabIndex = 2031;
            this.pbxAutoPgmClose.TabStop = false;
            this.pbxAutoPgmClose.Click += new System.EventHandler(this.pbxAutoPgmClose_Click);
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Location = new System.Drawing.Point(14, 54);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(305, 2);
            this.panel1.TabIndex = 2016;
            // 
            // lblAmbTemp
            // 
            this.lblAmbTemp.BackColor = System.Drawing.Color.Gainsboro;
            this.lblAmbTemp.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAmbTemp.Location = new System.Drawing.Point(6, 72);
            this.lblAmbTemp.Name = "lblAmbTemp";
            this.lblAmbTemp.Size = new System.Drawing.Size(190, 21);
            this.lblAmbTemp.TabIndex = 2034;
            this.lblAmbTemp.Text = "temperature @ ambient";
            this.lblAmbTemp.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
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
            this.btnInterval.Location = new System.Drawing.Point(182, 297);
            this.btnInterval.Name = "btnInterval";
            this.btnInterval.Size = new System.Drawing.Size(117, 40);
            this.btnInterval.TabIndex = 5;
            this.btnInterval.Text = "1 min";
            this.btnInterval.UseVisualStyleBackColor = true;
            this.btnInterval.Click += new System.EventHandler(this.btnInterval_Click);
            // 
            // btnTestDuration
            // 
            this.btnTestDuration.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.btnTestDuration.Location = new System.Drawing.Point(14, 297);
            this.btnTestDuration.Name = "btnTestDuration";
            this.btnTestDuration.Size = new System.Drawing.Size(141, 40);
            this.btnTestDuration.TabIndex = 4;
            this.btnTestDuration.Text = "72 Hours";
            this.btnTestDuration.UseVisualStyleBackColor = true;
            this.btnTestDuration.Click += new System.EventHandler(this.btnTestDuration_Click);
            // 
            // lblIntervalTitle
            // 
            this.lblIntervalTitle.BackColor = System.Drawing.Color.Gainsboro;
            this.lblIntervalTitle.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblIntervalTitle.Location = new System.Drawing.Point(175, 271);
            this.lblIntervalTitle.Name = "lblIntervalTitle";
            this.lblIntervalTitle.Size = new System.Drawing.Size(131, 21);
            this.lblIntervalTitle.TabIndex = 970;
            this.lblIntervalTitle.Text = "interval";
            this.lblIntervalTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblTestDurationTitle
            // 
            this.lblTestDurationTitle.BackColor = System.Drawing.Color.Gainsboro;
            this.lblTestDurationTitle.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTestDurationTitle.Location = new System.Drawing.Point(11, 271);
            this.lblTestDurationTitle.Name = "lblTestDurationTitle";
            this.lblTestDurationTitle.Size = new System.Drawing.Size(145, 21);
            this.lblTestDurationTitle.TabIndex = 966;
            this.lblTestDurationTitle.Text = "test Duration";
            this.lblTestDurationTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // txtNum_3
            // 
            this.txtNum_3.BackColor = System.Drawing.SystemColors.Window;
            this.txtNum_3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtNum_3.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtNum_3.Location = new System.Drawing.Point(65, 423);
            this.txtNum_3.Margin = new System.Windows.Forms.Padding(4);
            this.txtNum_3.Name = "txtNum_3";
            this.txtNum_3.ReadOnly = true;
            this.txtNum_3.Size = new System.Drawing.Size(48, 27);
            this.txtNum_3.TabIndex = 997;
            this.txtNum_3.TabStop = false;
            this.txtNum_3.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtIntervalTime_3
            // 
            this.txtIntervalTime_3.BackColor = System.Drawing.SystemColors.Window;
            this.txtIntervalTime_3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtIntervalTime_3.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtIntervalTime_3.Location = new System.Drawing.Point(330, 423);
            this.txtIntervalTime_3.Margin = new System.Windows.Forms.Padding(4);
            this.txtIntervalTime_3.Name = "txtIntervalTime_3";
            this.txtIntervalTime_3.ReadOnly = true;
            this.txtIntervalTime_3.Size = new System.Drawing.Size(84, 27);
            this.txtIntervalTime_3.TabIndex = 996;
            this.txtIntervalTime_3.TabStop = false;
            this.txtIntervalTime_3.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtR_3
            // 
            this.txtR_3.BackColor = System.Drawing.SystemColors.Window;
            this.txtR_3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtR_3.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtR_3.Location = new System.Drawing.Point(492, 423);
            this.txtR_3.Name = "txtR_3";
            this.txtR_3.ReadOnly = true;
            this.txtR_3.Size = new System.Drawing.Size(116, 27);
            this.txtR_3.TabIndex = 993;
            this.txtR_3.TabStop = false;
            this.txtR_3.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtI_3
            // 
            this.txtI_3.BackColor = System.Drawing.SystemColors.Window;
            this.txtI_3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtI_3.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtI_3.Location = new System.Drawing.Point(413, 423);
            this.txtI_3.Margin = new System.Windows.Forms.Padding(4);
            this.txtI_3.Name = "txtI_3";
            this.txtI_3.ReadOnly = true;
            this.txtI_3.Size = new System.Drawing.Size(80, 27);
            this.txtI_3.TabIndex = 992;
            this.txtI_3.TabStop = false;
            this.txtI_3.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtNum_2
            // 
            this.txtNum_2.BackColor = System.Drawing.SystemColors.Window;
            this.txtNum_2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtNum_2.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtNum_2.Location = new System.Drawing.Point(65, 397);
            this.txtNum_2.Margin = new System.Windows.Forms.Padding(4);
            this.txtNum_2.Name = "txtNum_2";
            this.txtNum_2.ReadOnly = true;
            this.txtNum_2.Size = new System.Drawing.Size(48, 27);
            this.txtNum_2.TabIndex = 991;
            this.txtNum_2.TabStop = false;
            this.txtNum_2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtIntervalTime_2
            // 
            this.txtIntervalTime_2.BackColor = System.Drawing.SystemColors.Window;
            this.txtIntervalTime_2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtIntervalTime_2.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtIntervalTime_2.Location = new System.Drawing.Point(330, 397);
            this.txtIntervalTime_2.Margin = new System.Windows.Forms.Padding(4);
            this.txtIntervalTime_2.Name = "txtIntervalTime_2";
            this.txtIntervalTime_2.ReadOnly = true;
            this.txtIntervalTime_2.Size = new System.Drawing.Size(84, 27);
            this.txtIntervalTime_2.TabIndex = 990;
            this.txtIntervalTime_2.TabStop = false;
            this.txtIntervalTime_2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtR_2
            // 
            this.txtR_2.BackColor = System.Drawing.SystemColors.Window;
            this.txtR_2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtR_2.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtR_2.Location = new System.Drawing.Point(492, 397);
            this.txtR_2.Name = "txtR_2";
            this.txtR_2.ReadOnly = true;
            this.txtR_2.Size = new System.Drawing.Size(116, 27);
            this.txtR_2.TabIndex = 987;
            this.txtR_2.TabStop = false;
            this.txtR_2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtI_2
            // 
            this.txtI_2.BackColor = System.Drawing.SystemColors.Window;
            this.txtI_2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtI_2.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtI_2.Location = new System.Drawing.Point(413, 397);
            this.txtI_2.Margin = new System.Windows.Forms.Padding(4);
            this.txtI_2.Name = "txtI_2";
            this.txtI_2.ReadOnly = true;
            this.txtI_2.Size = new System.Drawing.Size(80, 27);
            this.txtI_2.TabIndex = 986;
            this.txtI_2.TabStop = false;
            this.txtI_2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // lblOhms
            // 
            this.lblOhms.Font = new System.Drawing.Font("Tahoma", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblOhms.Location = new System.Drawing.Point(426, 242);
            this.lblOhms.Name = "lblOhms";
            this.lblOhms.Size = new System.Drawing.Size(61, 31);
            this.lblOhms.TabIndex = 2031;
            this.lblOhms.Text = "Ω";
            this.lblOhms.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pbxOhms
            // 
            this.pbxOhms.Image = global::PelroTo.Properties.Resources.unchecked_checkbox;
            this.pbxOhms.Location = new System.Drawing.Point(382, 238);
            this.pbxOhms.Name = "pbxOhms";
            this.pbxOhms.Size = new System.Drawing.Size(40, 40);
            this.pbxOhms.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pbxOhms.TabIndex = 2033;
            this.pbxOhms.TabStop = false;
            this.pbxOhms.Click += new System.EventHandler(this.pbxOhms_Click);
            // 
            // lblDegreesC
            // 
            this.lblDegreesC.Font = new System.Drawing.Font("Tahoma", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDegreesC.Location = new System.Drawing.Point(297, 242);
            this.lblDegreesC.Name = "lblDegreesC";
            this.lblDegreesC.Size = new System.Drawing.Size(46, 31);
            this.lblDegreesC.TabIndex = 2030;
            this.lblDegreesC.Text = "°C";
            this.lblDegreesC.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pbxDegreesC
            // 
            this.pbxDegreesC.Image = global::PelroTo.Properties.Resources.checked_checkbox;
            this.pbxDegreesC.Location = new System.Drawing.Point(254, 238);
            this.pbxDegreesC.Name = "pbxDegreesC";
            this.pbxDegreesC.Size = new System.Drawing.Size(40, 40);
            this.pbxDegreesC.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pbxDegreesC.TabIndex = 2032;
            this.pbxDegreesC.TabStop = false;
            this.pbxDegreesC.Click += new System.EventHandler(this.pbxDegreesC_Click);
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
            this.graphCtrl1.Location = new System.Drawing.Point(7, 514);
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
            this.graphCtrl1.yscale = 0.4266145F;
            this.graphCtrl1.Zooming = false;
            this.graphCtrl1.ZoomLeft = 0;
            this.graphCtrl1.ZoomOffset = 0;
            this.graphCtrl1.ZoomRight = 0;
            // 
            // txtDateTime_3
            // 
            this.txtDateTime_3.BackColor = System.Drawing.SystemColors.Window;
            this.txtDateTime_3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtDateTime_3.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDateTime_3.Location = new System.Drawing.Point(112, 423);
            this.txtDateTime_3.Margin = new System.Windows.Forms.Padding(4);
            this.txtDateTime_3.Name = "txtDateTime_3";
            this.txtDateTime_3.ReadOnly = true;
            this.txtDateTime_3.Size = new System.Drawing.Size(219, 27);
            this.txtDateTime_3.TabIndex = 2038;
            this.txtDateTime_3.TabStop = false;
            this.txtDateTime_3.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtDateTime_2
            // 
            this.txtDateTime_2.BackColor = System.Drawing.SystemColors.Window;
            this.txtDateTime_2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtDateTime_2.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDateTime_2.Location = new System.Drawing.Point(112, 397);
            this.txtDateTime_2.Margin = new System.Windows.Forms.Padding(4);
            this.txtDateTime_2.Name = "txtDateTime_2";
            this.txtDateTime_2.ReadOnly = true;
            this.txtDateTime_2.Size = new System.Drawing.Size(219, 27);
            this.txtDateTime_2.TabIndex = 2037;
            this.txtDateTime_2.TabStop = false;
            this.txtDateTime_2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtDateTime_1
            // 
            this.txtDateTime_1.BackColor = System.Drawing.SystemColors.Window;
            this.txtDateTime_1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtDateTime_1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDateTime_1.Location = new System.Drawing.Point(112, 371);
            this.txtDateTime_1.Margin = new System.Windows.Forms.Padding(4);
            this.txtDateTime_1.Name = "txtDateTime_1";
            this.txtDateTime_1.ReadOnly = true;
            this.txtDateTime_1.Size = new System.Drawing.Size(219, 27);
            this.txtDateTime_1.TabIndex = 2036;
            this.txtDateTime_1.TabStop = false;
            this.txtDateTime_1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtDateTime
            // 
            this.txtDateTime.BackColor = System.Drawing.SystemColors.Window;
            this.txtDateTime.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtDateTime.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDateTime.Location = new System.Drawing.Point(112, 345);
            this.txtDateTime.Margin = new System.Windows.Forms.Padding(4);
            this.txtDateTime.Name = "txtDateTime";
            this.txtDateTime.ReadOnly = true;
            this.txtDateTime.Size = new System.Drawing.Size(219, 27);
            this.txtDateTime.TabIndex = 2035;
            this.txtDateTime.TabStop = false;
            this.txtDateTime.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // lblDateTime
            // 
            this.lblDateTime.BackColor = System.Drawing.Color.Silver;
            this.lblDateTime.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblDateTime.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDateTime.Location = new System.Drawing.Point(112, 298);
            this.lblDateTime.Name = "lblDateTime";
            this.lblDateTime.Size = new System.Drawing.Size(219, 48);
            this.lblDateTime.TabIndex = 2034;
            this.lblDateTime.Text = "Date && Time";
            this.lblDateTime.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // frmDryOut
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1018, 762);
            this.ControlBox = false;
            this.Controls.Add(this.txtDateTime_3);
            this.Controls.Add(this.txtDateTime_2);
            this.Controls.Add(this.txtDateTime_1);
            this.Controls.Add(this.txtDateTime);
            this.Controls.Add(this.lblDateTime);
            this.Controls.Add(this.lblOhms);
            this.Controls.Add(this.pbxOhms);
            this.Controls.Add(this.lblDegreesC);
            this.Controls.Add(this.pbxDegreesC);
            this.Controls.Add(this.txtNum_3);
            this.Controls.Add(this.txtIntervalTime_3);
            this.Controls.Add(this.txtR_3);
            this.Controls.Add(this.txtI_3);
            this.Controls.Add(this.txtNum_2);
            this.Controls.Add(this.txtIntervalTime_2);
            this.Controls.Add(this.txtR_2);
            this.Controls.Add(this.txtI_2);
            this.Controls.Add(this.grpbxTestSetupSettings);
            this.Controls.Add(this.txtNum_1);
            this.Controls.Add(this.txtIntervalTime_1);
            this.Controls.Add(this.txtR_1);
            this.Controls.Add(this.txtI_1);
            this.Controls.Add(this.graphCtrl1);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.btnCancelTest);
            this.Controls.Add(this.btnTest);
            this.Controls.Add(this.txtNum);
            this.Controls.Add(this.lblNum);
            this.Controls.Add(this.txtIntervalTime);
            this.Controls.Add(this.lblIntervalTime);
            this.Controls.Add(this.txtR);
            this.Controls.Add(this.lblR);
            this.Controls.Add(this.txtI);
            this.Controls.Add(this.lblI);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmDryOut";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.Load += new System.EventHandler(this.frmDryOut_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmDryOut_FormClosing);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmDryOut_KeyDown);
            this.grpbxTestSetupSettings.ResumeLayout(false);
            this.grpbxTestSetupSettings.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbxMicroOhmsSettings)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbxMilliOhmsSettings)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbxOhmsSettings)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbxAutoPgmClose)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbxOhms)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbxDegreesC)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
