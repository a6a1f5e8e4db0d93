/*
 * Builds a fixed, topmost warning dialog: Continue or Enter closes it with OK, Setup or Esc closes
 * it with Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PelroTo
{
	/// <summary>
	/// Warns that the Ethernet messages to the instrument are too slow: Continue (OK) goes on,
	/// Setup (Cancel) starts the performance setup program.
	/// </summary>
	public class frmEnetSlow : System.Windows.Forms.Form
	{
		private Label lblMessage;
		private Button btnContinue;
		private Button btnSetup;

		public frmEnetSlow()
		{
			// The label and buttons are null until this call creates them.
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lblMessage = new Label();
			this.btnContinue = new Button();
			this.btnSetup = new Button();
			this.SuspendLayout();

			this.lblMessage.Location = new Point(20, 20);
			this.lblMessage.Size = new Size(380, 70);
			this.lblMessage.Text = "The Ethernet messages to the instrument are too slow.\n" +
				"Continue, or run the performance setup to speed up the PC.";

			this.btnContinue.Location = new Point(80, 100);
			this.btnContinue.Size = new Size(110, 30);
			this.btnContinue.Text = "Continue";
			this.btnContinue.DialogResult = DialogResult.OK;

			this.btnSetup.Location = new Point(230, 100);
			this.btnSetup.Size = new Size(110, 30);
			this.btnSetup.Text = "Setup";
			this.btnSetup.DialogResult = DialogResult.Cancel;

			this.AcceptButton = this.btnContinue;
			this.CancelButton = this.btnSetup;
			this.ClientSize = new Size(420, 145);
			this.Controls.AddRange(new Control[] { this.lblMessage, this.btnContinue, this.btnSetup });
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
	}
}
