/*
 * A fixed, topmost dialog asks whether to turn off break-before-make detection and keeps the
 * answer in m_dr, set by the button clicked before the form closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PelroTo
{
	/// <summary>
	/// Asks before break-before-make detection is turned off; m_dr holds the answer.
	/// </summary>
	public class frmDisableBB4MWarn : System.Windows.Forms.Form
	{
		/// <summary>
		/// Stays Cancel unless OK is clicked; Enter and Escape both press Cancel.
		/// </summary>
		public DialogResult m_dr = DialogResult.Cancel;

		private Label lblMessage;
		private Button btnOK;
		private Button btnCancel;

		public frmDisableBB4MWarn()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lblMessage = new Label();
			this.btnOK = new Button();
			this.btnCancel = new Button();
			this.SuspendLayout();

			this.lblMessage.Location = new Point(20, 20);
			this.lblMessage.Size = new Size(380, 70);
			this.lblMessage.Text = "Break before make will not be detected during the tap changes.\n" +
				"Turn off break before make detection?";

			this.btnOK.Location = new Point(80, 100);
			this.btnOK.Size = new Size(110, 30);
			this.btnOK.Text = "OK";
			this.btnOK.Click += new EventHandler(this.btnOK_Click);

			this.btnCancel.Location = new Point(230, 100);
			this.btnCancel.Size = new Size(110, 30);
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new EventHandler(this.btnCancel_Click);

			this.AcceptButton = this.btnCancel;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new Size(420, 145);
			this.Controls.AddRange(new Control[] { this.lblMessage, this.btnOK, this.btnCancel });
			this.Font = new Font("Microsoft Sans Serif", 10F);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "PelroTo";
			this.TopMost = true;
			this.ResumeLayout(false);
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			m_dr = DialogResult.OK;
			this.Close();
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			m_dr = DialogResult.Cancel;
			this.Close();
		}
	}
}
