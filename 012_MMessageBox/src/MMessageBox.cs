/*
 * Shows a modal message dialog and reports which of its buttons was chosen. A constructor stores
 * the message, type, button set, start button, caption and a parent rectangle, and the setter
 * properties change texts, font, location and top-most state. All of this is read on Load, so the
 * setters must be called before the form is shown. Load fills in the title, caption and button
 * texts, focuses the start button, grows the form to fit the message with vSize_form and places
 * it. Button clicks, Enter and closing all go through vSelect_btn1 or vSelect_btn2, which map the
 * button set to an eMBResults that Result returns afterwards.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MMessageBox
{
	public enum eMBMsgType
	{
		INFO,
		WARNING,
		ERROR,
		CONFIRM
	}

	public enum eMBButtons
	{
		OK,
		OK_CANCEL,
		YES_NO,
		CONTINUE_CANCEL
	}

	public enum eMBResults
	{
		NONE,
		OK,
		CANCEL,
		YES,
		NO,
		CONTINUE
	}
	
	public class MMsgBox : Form
	{
		/// <summary>
		/// Load treats the location as unset only when both coordinates are negative; a point with
		/// just one negative coordinate is used as given.
		/// </summary>
		private Point m_ptForm = new Point(-1,-1); //Default: centered on parent
		private string m_strMsg = "";
		private eMBMsgType m_eMsgType;
		private eMBButtons m_eButtons;
		/// <summary>
		/// NO or CANCEL puts the first focus on btn2; any other value focuses btn1.
		/// </summary>
		private eMBResults m_eStartBtn = eMBResults.OK;
		private string m_strCaption = "";
		/// <summary>
		/// Stays NONE until a button is chosen, and FormClosing relies on this to detect a close
		/// with no choice.
		/// </summary>
		private eMBResults m_eResult;
		private Button btn1;
		private Button btn2;
		private Label lblMessage;
		private Label lblCaption;
		/// <summary>
		/// Rectangle the dialog is centred on when no location was set, in the same coordinates as
		/// Top and Left.
		/// </summary>
		private Rectangle m_rectParent;
		private string m_strError = "Error";
		private string m_strInformation = "Information";
		private string m_strWarning = "Warning";
		private string m_strConfirmation = "Confirmation";
		private string m_strYes = "Yes";
		private string m_strNo = "No";
		private string m_strOk = "Ok";
		private string m_strCancel = "Cancel";
		private string m_strContinue = "Continue";
		private bool m_bTopMost = false;
		private bool m_bTextAlignLeft = false;
		/// <summary>
		/// Set only for CONTINUE_CANCEL in Load, then consumed and cleared by vSize_form.
		/// </summary>
		private bool m_bResizeBtn1 = false;
		/// <summary>
		/// Null keeps the fonts set in InitializeComponent.
		/// </summary>
		private Font m_fnt;

		private System.ComponentModel.IContainer components;

		public MMsgBox(string strMsg, eMBMsgType eType, eMBButtons eBtn, Rectangle rectParent)
		{
			InitializeComponent();

			m_strMsg = strMsg;
			m_eMsgType = eType;
			m_eButtons = eBtn;
			m_strCaption = "";
			m_rectParent = rectParent;
		}

		public MMsgBox(string strMsg, eMBMsgType eType, eMBButtons eBtn, string strCaption, Rectangle rectParent)
		{
			InitializeComponent();

			m_strMsg = strMsg;
			m_eMsgType = eType;
			m_eButtons = eBtn;
			m_strCaption = strCaption;
			m_rectParent = rectParent;
		}

		public MMsgBox(string strMsg, eMBMsgType eType, eMBButtons eBtn, eMBResults eStartBtn, Rectangle rectParent)
		{
			InitializeComponent();

			m_strMsg = strMsg;
			m_eMsgType = eType;
			m_eButtons = eBtn;
			m_eStartBtn = eStartBtn;
			m_strCaption = "";
			m_rectParent = rectParent;
		}

		public MMsgBox(string strMsg, eMBMsgType eType, eMBButtons eBtn, eMBResults eStartBtn, string strCaption, Rectangle rectParent)
		{
			InitializeComponent();

			m_strMsg = strMsg;
			m_eMsgType = eType;
			m_eButtons = eBtn;
			m_eStartBtn = eStartBtn;
			m_strCaption = strCaption;
			m_rectParent = rectParent;
		}

		private void MMsgBox_Load(object sender, EventArgs e)
		{
			m_eResult = eMBResults.NONE;
			if (m_bTextAlignLeft) lblMessage.TextAlign = ContentAlignment.MiddleLeft;

			switch(m_eMsgType)
			{
				case eMBMsgType.ERROR:
					this.Text = m_strError;
					lblCaption.ForeColor = Color.Red;
					break;
				case eMBMsgType.INFO:
					this.Text = m_strInformation;
					break;
				case eMBMsgType.WARNING:
					this.Text = m_strWarning;
					break;
				case eMBMsgType.CONFIRM:
					this.Text = m_strConfirmation;
					break;
			}

			lblCaption.Text = m_strCaption;
			// An empty caption falls back to the title for the message type, so the
			// caption-collapse step in vSize_form runs only when that title text is empty as well.
			if(m_strCaption == "") lblCaption.Text = this.Text;
			lblMessage.Text = m_strMsg;

			switch(m_eButtons)
			{
				case eMBButtons.OK:
					btn2.Hide();
					btn2.Enabled = false;

					// With one button, btn1 is centred on the outer form width, measured before
					// vSize_form runs.
					btn1.Left = (this.Width - btn1.Width) / 2;
					btn1.Text = m_strOk;
					break;
				case eMBButtons.YES_NO:
					btn1.Text = m_strYes;
					btn2.Text = m_strNo;
					break;
				case eMBButtons.OK_CANCEL:
					btn1.Text = m_strOk;
					btn2.Text = m_strCancel;
					break;
				default: //CONTINUE_CANCEL:
					btn1.Text = m_strContinue;
					btn2.Text = m_strCancel;
					m_bResizeBtn1 = true;
					break;
			}

			if(m_eStartBtn == eMBResults.NO || m_eStartBtn == eMBResults.CANCEL) btn2.Select();
			else btn1.Select();

			if(m_fnt != null)
			{
				btn1.Font = m_fnt;
				btn2.Font = m_fnt;
				lblMessage.Font = m_fnt;
				lblCaption.Font = m_fnt;
			}

			// Runs after the custom font is applied, because it measures text with
			// lblMessage.Font.
			vSize_form();

			// Centring comes after sizing so that the grown height is used.
			if(m_ptForm.X < 0 && m_ptForm.Y < 0) m_ptForm = ptCalc_center_screen(this);

			this.Top = m_ptForm.Y;
			this.Left = m_ptForm.X;
			this.TopMost = m_bTopMost;

			this.Invalidate();
		}

		private void MMsgBox_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Closing through the title bar or Alt+F4 counts as the second button: CANCEL for
			// OK_CANCEL and CONTINUE_CANCEL, otherwise NO, and NO even for the single OK button.
			if(m_eResult == eMBResults.NONE) vSelect_btn2();
		}

		private void MMsgBox_KeyDown(object sender, KeyEventArgs e) 
		{
			// KeyPreview lets the form see Enter before the focused button does, and Enter picks
			// whichever button has focus.
			if(e.KeyCode == Keys.Return)
			{
				if(btn1.Focused) vSelect_btn1();
				else if(btn2.Focused) vSelect_btn2();
			}
		}

		private void btn1_Click(object sender, EventArgs e)
		{
			vSelect_btn1();
		}

		private void btn2_Click(object sender, EventArgs e)
		{
			vSelect_btn2();
		}

		/// <summary>
		/// Estimates the message height as font height times the line count and grows the label,
		/// buttons and form by the difference. For example, with a label 388 wide, a segment
		/// measuring 500 gives a ratio of 1.29, which rounds up to 2 extra lines, so that segment
		/// counts as 3 lines.
		/// </summary>
		private void vSize_form()
		{
			int iLine_count = 0;
			int iIndex = 0;
			int iIndex2 = 0;
			int iOffset;
			int iHeight;
			int iWrap_lines;
			int iXtra = 0;
			string strWork;
			SizeF sz = new SizeF();
			int iTotalLength = m_strMsg.Length;
			float fRatio;
			Graphics gr = lblMessage.CreateGraphics();

			// Every segment ended by a newline adds one line plus its rounded-up width ratio, so
			// even a short non-empty segment adds two lines. An empty segment has a ratio of 0 and
			// adds only one.
			while((iIndex2 = m_strMsg.IndexOf("\n", iIndex)) >= 0)
			{
				iLine_count++;
				strWork = m_strMsg.Substring(iIndex, (iIndex2 - iIndex));
				iIndex = iIndex2 + 1;
				sz = gr.MeasureString(strWork, lblMessage.Font);
				fRatio = sz.Width / lblMessage.Width;
				iWrap_lines = iRound_up(fRatio);
				if(iWrap_lines > 0) iLine_count += iWrap_lines;
			}
			// Counts the text after the last newline, or the whole message when it has no newline.
			iLine_count++;

			if(iTotalLength > iIndex) 
			{
				strWork = m_strMsg.Substring(iIndex, (m_strMsg.Length - iIndex));
				sz = gr.MeasureString(strWork, lblMessage.Font);
				// Unlike the earlier segments, the last one is truncated by integer division: 500
				// / 388 gives 1 extra line.
				iWrap_lines = (int)sz.Width / lblMessage.Width;
				if(iWrap_lines > 0) iLine_count += iWrap_lines;
			}

			iHeight = (lblMessage.Font.Height * iLine_count) + 1;
			iOffset = iHeight - lblMessage.Height;			

			// The layout only grows. With a font height of 23 and 3 lines, 70 - 58 moves
			// everything down by 12, while a shorter message keeps the designer height.
			if(iOffset > 0)
			{
				lblMessage.Height += iOffset;

				btn1.Top += iOffset;
				btn2.Top += iOffset;
				this.Height += iOffset;
			}

			// Closes the gap left by an empty caption by moving everything up by the distance
			// between the caption and message tops (45 - 7 = 38 in the designer layout).
			if(lblCaption.Text == "")
			{
				iOffset = lblMessage.Top - lblCaption.Top;

				lblMessage.Top -= iOffset;
				btn1.Top -= iOffset;
				btn2.Top -= iOffset;
				this.Height -= iOffset;
			}

			if(m_bResizeBtn1)
			{
				m_bResizeBtn1 = false;

				// The Continue text width plus 20 sets btn1's width, and the pair is centred with
				// a 12 gap. For example, a text width of 100 gives 120 + 12 + 90 = 222, so a form
				// width of 437 gives a left edge of (437 - 222) / 2 = 107.
				sz = gr.MeasureString(m_strContinue, btn1.Font);
				btn1.Width = (int)sz.Width + 20;

				iXtra = btn1.Width + 12 + btn2.Width;

				iOffset = (this.Width - iXtra) / 2;

				btn1.Left = iOffset;
				btn2.Left = iOffset + btn1.Width + 12;
			}
			gr.Dispose();
		}

		/// <summary>
		/// Maps btn1 to OK for OK and OK_CANCEL, CONTINUE for CONTINUE_CANCEL, and YES for YES_NO.
		/// </summary>
		private void vSelect_btn1()
		{
			if(m_eButtons == eMBButtons.OK || m_eButtons == eMBButtons.OK_CANCEL) m_eResult = eMBResults.OK;
			else if(m_eButtons == eMBButtons.CONTINUE_CANCEL) m_eResult = eMBResults.CONTINUE;
			else m_eResult = eMBResults.YES;

			this.Close();
		}

		/// <summary>
		/// Maps btn2 to CANCEL for the two cancel sets, otherwise NO.
		/// </summary>
		private void vSelect_btn2()
		{
			if(m_eButtons == eMBButtons.OK_CANCEL || m_eButtons == eMBButtons.CONTINUE_CANCEL) m_eResult = eMBResults.CANCEL;
			else m_eResult = eMBResults.NO;

			this.Close();
		}

		#region "Display focus on buttons"

		private void btn1_Paint(object sender, PaintEventArgs e)
		{
			if(btn1.Focused) vDraw_focus_rectangle(btn1, e);
		}

		private void btn2_Paint(object sender, PaintEventArgs e)
		{
			if(btn2.Focused) vDraw_focus_rectangle(btn2, e);
		}

		/// <summary>
		/// Draws a 7-wide blue line along each edge of the client rectangle to mark the focused
		/// button.
		/// </summary>
		private void vDraw_focus_rectangle(Control ctrl, PaintEventArgs e)
		{
			Pen pen = new Pen(Color.Blue, 7);
			PointF ptFrom, ptTo;

			//top left to top right
			ptFrom = new PointF(ctrl.ClientRectangle.X, ctrl.ClientRectangle.Y);
			ptTo = new PointF(ctrl.ClientRectangle.X + ctrl.ClientRectangle.Width, ctrl.ClientRectangle.Y);
			e.Graphics.DrawLine(pen, ptFrom, ptTo);

			//bottom left to bottom right
			ptFrom = new PointF(ctrl.ClientRectangle.X, ctrl.ClientRectangle.Y + ctrl.ClientRectangle.Height);
			ptTo = new PointF(ctrl.ClientRectangle.X + ctrl.ClientRectangle.Width, ctrl.ClientRectangle.Y + ctrl.ClientRectangle.Height);
			e.Graphics.DrawLine(pen, ptFrom, ptTo);

			//top left to bottom left
			ptFrom = new PointF(ctrl.ClientRectangle.X, ctrl.ClientRectangle.Y);
			ptTo = new PointF(ctrl.ClientRectangle.X, ctrl.ClientRectangle.Y + ctrl.ClientRectangle.Height);
			e.Graphics.DrawLine(pen, ptFrom, ptTo);

			//top right to bottom right
			ptFrom = new PointF(ctrl.ClientRectangle.X + ctrl.ClientRectangle.Width, ctrl.ClientRectangle.Y);
			ptTo = new PointF(ctrl.ClientRectangle.X + ctrl.ClientRectangle.Width, ctrl.ClientRectangle.Y + ctrl.ClientRectangle.Height);
			e.Graphics.DrawLine(pen, ptFrom, ptTo);
			pen.Dispose();
		}

		#endregion

		#region "Utility"

		/// <summary>
		/// Centres on m_rectParent, not on frm's own parent. For example, a parent of 800x600 at
		/// (100,50) and a form of 437x202 give X = 181 + 100 = 281 and Y = 199 + 50 = 249.
		/// </summary>
		public Point ptCalc_center_screen(Form frm)
		{
			Point ptForm = new Point();

			ptForm.X = (m_rectParent.Width - frm.Width) / 2;
			ptForm.X += m_rectParent.Left;

			ptForm.Y = (m_rectParent.Height - frm.Height) / 2;
			ptForm.Y += m_rectParent.Top;

			return ptForm;
		}

		/// <summary>
		/// Math.Round with no mode rounds halves to even, so when it rounds down the value is
		/// truncated and 1 added: 1.29 gives 2, 1.6 gives 2 and 2.0 stays 2.
		/// </summary>
		private int iRound_up(float fNum)
		{
			int iRoundUp;
			float fRound = (float)Math.Round((double)fNum, 0);

			if(fRound >= fNum) iRoundUp = (int)fRound;
			else iRoundUp = (int)fNum + 1;

			return iRoundUp;
		}

		#endregion
		#region "Properties"

		/// <summary>
		/// Returns NONE until the dialog has been closed through one of the selection paths.
		/// </summary>
		public eMBResults Result 
		{
			get 
			{
				return m_eResult;
			}
		}

		public string ErrorText
		{
			set 
			{
				m_strError = value;
			}
		}

		public string InformationText
		{
			set 
			{
				m_strInformation = value;
			}
		}

		public string WarningText
		{
			set 
			{
				m_strWarning = value;
			}
		}

		public string ConfirmationText
		{
			set 
			{
				m_strConfirmation = value;
			}
		}

		public string YesText
		{
			set 
			{
				m_strYes = value;
			}
		}

		public string NoText
		{
			set 
			{
				m_strNo = value;
			}		
		}

		public string OkText
		{
			set 
			{
				m_strOk = value;
			}
		}

		public string CancelText
		{
			set 
			{
				m_strCancel = value;
			}
		}

		public string ContinueText
		{
			set
			{
				m_strContinue = value;
			}
		}

		public bool ShowTopMost
		{
			set
			{
				m_bTopMost = value;
			}
		}

		public bool TextAlignLeft
		{
			set
			{
				m_bTextAlignLeft = value;
			}
		}

		/// <summary>
		/// The value set here is applied to both buttons and both labels during Load.
		/// </summary>
		public Font DisplayFont
		{
			get
			{
				return m_fnt ?? this.Font;
			}
			set
			{
				m_fnt = value;
			}
		}

		/// <summary>
		/// Top-left position for the dialog, in the same coordinates as Top and Left; it overrides
		/// centring unless both coordinates are negative.
		/// </summary>
		public Point MsgBoxLocation
		{
			set
			{
				m_ptForm = value;
			}
		}


		#endregion
	
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Designer layout whose positions vSize_form shifts; KeyPreview here is what routes Enter
		/// to MMsgBox_KeyDown.
		/// </summary>
		private void InitializeComponent() 
		{
			this.btn1 = new Button();
			this.btn2 = new Button();
			this.lblMessage = new Label();
			this.lblCaption = new Label();
			this.SuspendLayout();
			this.btn1.BackColor = Color.FromArgb(255, 255, 192);
			this.btn1.FlatStyle = FlatStyle.Popup;
			this.btn1.Font = new Font("Tahoma", 14.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
			this.btn1.Location = new Point(114, 122);
			this.btn1.Margin = new Padding(4);
			this.btn1.Name = "btn1";
			this.btn1.Size = new Size(90, 31);
			this.btn1.TabIndex = 0;
			this.btn1.Text = "ok";
			this.btn1.UseVisualStyleBackColor = false;
			this.btn1.Paint += new PaintEventHandler(this.btn1_Paint);
			this.btn1.Click += new EventHandler(this.btn1_Click);
			this.btn2.BackColor = Color.FromArgb(255, 255, 192);
			this.btn2.FlatStyle = FlatStyle.Popup;
			this.btn2.Font = new Font("Tahoma", 14.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
			this.btn2.Location = new Point(216, 122);
			this.btn2.Margin = new Padding(4);
			this.btn2.Name = "btn2";
			this.btn2.Size = new Size(90, 31);
			this.btn2.TabIndex = 1;
			this.btn2.Text = "cancel";
			this.btn2.UseVisualStyleBackColor = false;
			this.btn2.Paint += new PaintEventHandler(this.btn2_Paint);
			this.btn2.Click += new EventHandler(this.btn2_Click);
			this.lblMessage.Font = new Font("Tahoma", 14.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
			this.lblMessage.Location = new Point(16, 45);
			this.lblMessage.Margin = new Padding(4, 0, 4, 0);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new Size(388, 58);
			this.lblMessage.TabIndex = 2;
			this.lblMessage.Text = "Message";
			this.lblMessage.TextAlign = ContentAlignment.MiddleCenter;
			this.lblCaption.BackColor = Color.Silver;
			this.lblCaption.Font = new Font("Tahoma", 14.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
			this.lblCaption.Location = new Point(6, 7);
			this.lblCaption.Name = "lblCaption";
			this.lblCaption.Size = new Size(408, 30);
			this.lblCaption.TabIndex = 3;
			this.lblCaption.Text = "information";
			this.lblCaption.TextAlign = ContentAlignment.MiddleCenter;
			this.AutoScaleDimensions = new SizeF(96F, 96F);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.BackColor = SystemColors.Control;
			this.ClientSize = new Size(421, 163);
			this.Controls.Add(this.lblCaption);
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.btn2);
			this.Controls.Add(this.btn1);
			this.Font = new Font("Tahoma", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.KeyPreview = true;
			this.Margin = new Padding(4);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MMsgBox";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = SizeGripStyle.Hide;
			this.StartPosition = FormStartPosition.CenterParent;
			this.TopMost = true;
			this.Load += new EventHandler(this.MMsgBox_Load);
			this.FormClosing += new FormClosingEventHandler(this.MMsgBox_FormClosing);
			this.KeyDown += new KeyEventHandler(this.MMsgBox_KeyDown);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
