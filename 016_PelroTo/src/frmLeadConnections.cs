/*
 * A fixed dialog that shows three lines of text set through V1, V2 and I, with a red jumper notice
 * that is hidden until Jumper is set true. The constructor takes the parent's screen rectangle,
 * and Load centres the dialog over it; OK closes it with DialogResult.OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PelroTo
{
	/// <summary>
	/// Tells where the voltage (V1, V2) and current (I) leads go before a phase is tested.
	/// </summary>
	public class frmLeadConnections : System.Windows.Forms.Form
	{
		private Label lblV1;
		private Label lblV2;
		private Label lblI;
		private Label lblJumper;
		private Button btnOK;
		private Rectangle m_rectParent;
		private bool m_bJumper;

		public frmLeadConnections(Rectangle rectParent)
		{
			m_rectParent = rectParent;
			InitializeComponent();
		}

		public string V1
		{
			get { return lblV1.Text; }
			set { lblV1.Text = value; }
		}

		public string V2
		{
			get { return lblV2.Text; }
			set { lblV2.Text = value; }
		}

		public string I
		{
			get { return lblI.Text; }
			set { lblI.Text = value; }
		}

		/// <summary>
		/// True when a jumper joins the two windings tested in series.
		/// </summary>
		public bool Jumper
		{
			get { return m_bJumper; }
			set
			{
				m_bJumper = value;
				// The label starts hidden, so it shows only while the flag is true.
				lblJumper.Visible = value;
			}
		}

		private void InitializeComponent()
		{
			this.lblV1 = new Label();
			this.lblV2 = new Label();
			this.lblI = new Label();
			this.lblJumper = new Label();
			this.btnOK = new Button();
			this.SuspendLayout();

			this.lblV1.Location = new Point(20, 20);
			this.lblV1.Size = new Size(440, 50);
			this.lblV2.Location = new Point(20, 75);
			this.lblV2.Size = new Size(440, 50);
			this.lblI.Location = new Point(20, 130);
			this.lblI.Size = new Size(440, 50);
			this.lblJumper.Location = new Point(20, 185);
			this.lblJumper.Size = new Size(440, 25);
			this.lblJumper.ForeColor = Color.Red;
			this.lblJumper.Text = Program.s_clsLang.strGet_text(eLanguageID.JUMPER);
			this.lblJumper.Visible = false;

			this.btnOK.Location = new Point(190, 220);
			this.btnOK.Size = new Size(100, 30);
			this.btnOK.Text = "OK";
			this.btnOK.DialogResult = DialogResult.OK;

			this.AcceptButton = this.btnOK;
			this.ClientSize = new Size(480, 265);
			this.Controls.AddRange(new Control[] { this.lblV1, this.lblV2, this.lblI, this.lblJumper, this.btnOK });
			this.Font = new Font("Microsoft Sans Serif", 10F);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.Text = "PelroTo";
			this.TopMost = true;
			this.Load += new EventHandler(this.frmLeadConnections_Load);
			this.ResumeLayout(false);
		}

		private void frmLeadConnections_Load(object sender, EventArgs e)
		{
			// Example: with parent Left 100, Width 800 and dialog Width 500, X is 100 + 150 = 250.
			// A dialog wider than its parent starts left of the parent's edge.
			this.Location = new Point(m_rectParent.Left + (m_rectParent.Width - this.Width) / 2,
				m_rectParent.Top + (m_rectParent.Height - this.Height) / 2);
		}
	}
}
