/*
 * Shows a pop-up editor for one number with a unit label and save and cancel images, built around
 * a ctrlMNumericUpDown. The caller sets InitialLocation, ParentRight, the limits, decimals, Units
 * and Value before Load runs. Load sizes the number box to fit the maximum value's text, lines up
 * the label and both images after it, and shifts the panel left if it would pass ParentRight.
 * Save, cancel and every Enter path go through vClose_control, which sets HaveNewValue and raises
 * ControlRemoved so the owner can read the results.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DorroNix;
using MNumericUpDown;

namespace DorroNix {
	public class ctrlSelectValue : System.Windows.Forms.UserControl
	{
		#region vars
		// see issue noted in overriden ProcessCmdKey method below
        private const int WM_KEYDOWN = 0x0100;
        private const int VK_RETURN = 0x0D;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.NumericUpDown numUpDn;
		private System.Windows.Forms.Label lblUnits;
		private System.Windows.Forms.PictureBox pbCloseSave;
		private System.Windows.Forms.PictureBox pbCloseCancel;
		private MNumericUpDown.ctrlMNumericUpDown ctrlNumUpDown;
		private Point m_ptLoc = new Point();
		private int m_iParentRight;
		private double m_dValue;
		/// <summary>
		/// Holds the value seen at Load; Load copies m_dValue into it so later saves can be
		/// compared against it.
		/// </summary>
		private double m_dStartValue = -100000;
		private int m_iNumDecPlaces;
		private string m_strUnits;
		private bool m_bHaveNewValue;
		private bool m_bClosedByEnterKey;
		private bool m_bFixedDecPlaces = true;

		#endregion

		public Point InitialLocation
		{
			set {m_ptLoc = value;}
		}
		/// <summary>
		/// Right edge, in the parent's coordinates, that the panel must not pass; it is read only
		/// in Load.
		/// </summary>
		public int ParentRight
		{
			set {m_iParentRight = value;}
		}

		public double Value
		{
			get {return m_dValue;}
			// Writes to both the inner editor and the cached field, so the getter matches before
			// any save.
			set 
			{
				ctrlNumUpDown.Value = value;
				m_dValue = value;
			}
		}
		// New routine added 27 Mar 2012 that returns value as set by the user
		// Not as necessarily truncated by the expected number of decimals
		public string ValueText
		{
			get	{	return ctrlNumUpDown.ValueText;	}
		}
		public double MaxValue
		{
			get {return ctrlNumUpDown.Maximum;}
			// The int cast drops the fraction, e.g. 12.7 becomes 12 and -3.9 becomes -3.
			set {ctrlNumUpDown.Maximum = (double) ((int)value); }
		}
		public double MinValue
		{
			get {return ctrlNumUpDown.Minimum;}
			set {ctrlNumUpDown.Minimum = (double) ((int)value); }
		}
		public int NumDecimalPlaces
		{
			// Refreshes the cached count from the inner editor, and Load later uses that cached
			// count to format MaxValue.
			get 
			{
				m_iNumDecPlaces = ctrlNumUpDown.NumDecimalPlaces;
				return m_iNumDecPlaces;
			}
			set
			{
				m_iNumDecPlaces = value;
				ctrlNumUpDown.NumDecimalPlaces = m_iNumDecPlaces;
			}
		}
		public string Units
		{
			get {return m_strUnits;}
			set {m_strUnits = value;}
		}
		public bool HaveNewValue
		{
			get {return m_bHaveNewValue;}
		}
		public bool ClosedByEnterKey
		{
			get {return m_bClosedByEnterKey;}
		}
		public bool FixedDecPlaces
		{
			get
			{	m_bFixedDecPlaces = ctrlNumUpDown.FixedDecPlaces;
				return m_bFixedDecPlaces;
			}
			set
			{
				m_bFixedDecPlaces = value;
				ctrlNumUpDown.FixedDecPlaces = value;
			}
		}
		#region constructor
		public ctrlSelectValue()
		{
			InitializeComponent();
		}
		#endregion
		#region form events
		private void ctrlSelectValue_Load(object sender, System.EventArgs e)
		{
			ctrlNumUpDown.FixedDecPlaces = m_bFixedDecPlaces;
			int iWidth, iX;
			System.Drawing.Graphics g = lblUnits.CreateGraphics();
			// The maximum is taken as the widest text, e.g. 1234.5 with 2 places formats as
			// "1,234.50".
			string strMaxValue = MaxValue.ToString("N" + m_iNumDecPlaces.ToString());
			SizeF fsize1 = g.MeasureString(strMaxValue, ctrlNumUpDown.NumFont);
			g.Dispose();
			ctrlNumUpDown.vSet_size((int)Math.Round(fsize1.Width, 0));
			lblUnits.Left += ctrlNumUpDown.Right + 1;
			iWidth = ctrlNumUpDown.Width + 1;
			lblUnits.Left = ctrlNumUpDown.Right + 1;
			iWidth += lblUnits.Width + 1;
			pbCloseSave.Left = lblUnits.Right + 1;
			iWidth += pbCloseSave.Width + 1;
			pbCloseCancel.Left = pbCloseSave.Right + 10;
			iWidth += pbCloseCancel.Width + 10;
			// With a 104-pixel number box the sum is 105+91+37+42+10 = 285; at X 200 with
			// ParentRight 400, 485 exceeds 400, so X becomes 115.
			iWidth += 10;
			iX = m_ptLoc.X;
			if((m_ptLoc.X + iWidth) > m_iParentRight)
			{
				iX = m_iParentRight - iWidth;
			}
			SetBounds(iX, m_ptLoc.Y, iWidth, Height);
			lblUnits.Text = m_strUnits;
			// Load runs after the caller sets Value, so this baseline is the value shown on
			// opening.
			m_dStartValue = m_dValue;
		}
		private void pbCloseSave_Click(object sender, System.EventArgs e)
		{
			m_bClosedByEnterKey = false;
			vClose_control(true);
		}

		private void pbCloseCancel_Click(object sender, System.EventArgs e)
		{
			m_bClosedByEnterKey = false;
			vClose_control(false);
		}
		private void ctrlSelectValue_KeyDown(object sender, KeyEventArgs e)
		{
			if(e.KeyCode == Keys.Return)
			{
				m_bClosedByEnterKey = true;
				vClose_control(true);
			}
		}
		private void numUpDn_KeyDown(object sender, KeyEventArgs e)
		{
			if(e.KeyCode == Keys.Return)
			{
				m_bClosedByEnterKey = true;
				vClose_control(true);
			}
		}
		#endregion
		// 12/19/07 New routine created to handle process of closing
		private void vClose_control(bool bSaveValue)
		{
			// A save that matches the start value leaves HaveNewValue as it was, while cancel
			// always clears it.
			if(bSaveValue)
			{
				m_dValue = ctrlNumUpDown.Value;
				if(m_dValue != m_dStartValue) { m_bHaveNewValue = true; }
			}
			else
			{
				m_bHaveNewValue = false;
			}
			// Raises this control's own ControlRemoved event with itself as the argument, so the
			// owner is told that the panel closed.
			ControlEventArgs e = new ControlEventArgs(this);
			OnControlRemoved(e);
		}
		// Issue: Since form's keypreview property is set to false, 
		// need to override this procedure, which will capture the Enter key.
		/// <summary>
		/// Processes a command key.
		/// </summary>
		/// <param name="msg">A Message, passed by reference, that represents the window message to process.</param>
		/// <param name="keyData">One of the Keys values that represents the key to process.</param>
		/// <returns>true if the character was processed by the control; otherwise, false.</returns>
		protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, Keys keyData)
		{
			// Enter can also reach the KeyDown handlers, so each of those paths sets the same flag
			// and calls vClose_control(true) in the same way.
			if (msg.Msg == WM_KEYDOWN && msg.WParam == (System.IntPtr)VK_RETURN)
			{
				m_bClosedByEnterKey = true;
				vClose_control(true);
			}
			return base.ProcessCmdKey (ref msg, keyData);
		}
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ctrlSelectValue));
            this.numUpDn = new System.Windows.Forms.NumericUpDown();
            this.lblUnits = new System.Windows.Forms.Label();
            this.pbCloseSave = new System.Windows.Forms.PictureBox();
            this.pbCloseCancel = new System.Windows.Forms.PictureBox();
            this.ctrlNumUpDown = new MNumericUpDown.ctrlMNumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.numUpDn)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbCloseSave)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbCloseCancel)).BeginInit();
            this.SuspendLayout();
            // 
            // numUpDn
            // 
            this.numUpDn.Enabled = false;
            this.numUpDn.Font = new System.Drawing.Font("Tahoma", 20.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.numUpDn.Location = new System.Drawing.Point(201, -2);
            this.numUpDn.Name = "numUpDn";
            this.numUpDn.Size = new System.Drawing.Size(62, 40);
            this.numUpDn.TabIndex = 1;
            this.numUpDn.Visible = false;
            this.numUpDn.KeyDown += new System.Windows.Forms.KeyEventHandler(this.numUpDn_KeyDown);
            // 
            // lblUnits
            // 
            this.lblUnits.BackColor = System.Drawing.Color.Silver;
            this.lblUnits.Font = new System.Drawing.Font("Tahoma", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblUnits.Location = new System.Drawing.Point(105, 19);
            this.lblUnits.Name = "lblUnits";
            this.lblUnits.Size = new System.Drawing.Size(90, 33);
            this.lblUnits.TabIndex = 2;
            this.lblUnits.Text = "Sec";
            // 
            // pbCloseSave
            // 
            this.pbCloseSave.Image = ((System.Drawing.Image)(resources.GetObject("pbCloseSave.Image")));
            this.pbCloseSave.Location = new System.Drawing.Point(199, 17);
            this.pbCloseSave.Name = "pbCloseSave";
            this.pbCloseSave.Size = new System.Drawing.Size(36, 36);
            this.pbCloseSave.TabIndex = 5;
            this.pbCloseSave.TabStop = false;
            this.pbCloseSave.Click += new System.EventHandler(this.pbCloseSave_Click);
            // 
            // pbCloseCancel
            // 
            this.pbCloseCancel.Image = ((System.Drawing.Image)(resources.GetObject("pbCloseCancel.Image")));
            this.pbCloseCancel.Location = new System.Drawing.Point(243, 17);
            this.pbCloseCancel.Name = "pbCloseCancel";
            this.pbCloseCancel.Size = new System.Drawing.Size(32, 36);
            this.pbCloseCancel.TabIndex = 6;
            this.pbCloseCancel.TabStop = false;
            this.pbCloseCancel.Click += new System.EventHandler(this.pbCloseCancel_Click);
            // 
            // ctrlNumUpDown
            // 
            this.ctrlNumUpDown.Location = new System.Drawing.Point(-2, -2);
            this.ctrlNumUpDown.Maximum = 0D;
            this.ctrlNumUpDown.Minimum = 0D;
            this.ctrlNumUpDown.Name = "ctrlNumUpDown";
            this.ctrlNumUpDown.NumDecimalPlaces = 0;
            this.ctrlNumUpDown.Size = new System.Drawing.Size(104, 71);
            this.ctrlNumUpDown.TabIndex = 7;
            this.ctrlNumUpDown.Value = 0D;
            // 
            // ctrlSelectValue
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Silver;
            this.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.Controls.Add(this.ctrlNumUpDown);
            this.Controls.Add(this.pbCloseCancel);
            this.Controls.Add(this.pbCloseSave);
            this.Controls.Add(this.lblUnits);
            this.Controls.Add(this.numUpDn);
            this.Name = "ctrlSelectValue";
            this.Size = new System.Drawing.Size(286, 70);
            this.Load += new System.EventHandler(this.ctrlSelectValue_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ctrlSelectValue_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.numUpDn)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbCloseSave)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbCloseCancel)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion
	}
}
