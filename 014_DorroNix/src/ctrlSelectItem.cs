/*
 * Shows a caller's list of strings in a bordered control, sizes the list to its longest entry and
 * places itself near a point the host gives. The host must call vSet_items and set
 * InitialLocation, ParentHeight and ParentRight before the control loads, because the Load handler
 * reads them. Up and Down move the selection in ProcessCmdKey. Enter or a click saves the list's
 * index in SelIndex, notes which one closed it and raises ControlRemoved, where a handler can read
 * SelItem and ClosedByEnterKey.
 */
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System;

namespace DorroNix
{
    public class ctrlSelectItem:System.Windows.Forms.UserControl
    {
        const int WM_KEYDOWN = 0x0100;
        const int VK_RETURN = 0x0D;

        #region "Public Properties"
        public int SelIndex
        {
            get { return m_iSelIndex; }
        }
        /// <summary>
        /// Reads the array from vSet_items at the saved index, which is the default until the
        /// control closes.
        /// </summary>
        public string SelItem
        {
            get { return m_straItems[m_iSelIndex]; }
        }
        public Point InitialLocation
        {
            set { m_ptLoc = value; }
        }
        public int ParentHeight
        {
            set { m_iParentHeight = value; }
        }
        public int ParentRight
        {
            set { m_iParentRight = value; }
        }
        public bool ClosedByEnterKey
        {
            get { return m_bClosedByEnterKey; }
        }
        #endregion // Public Properties
        #region "Private Data"
        private Point m_ptLoc = new Point(0, 0);
        private int m_iParentRight;
        private string[] m_straItems;
        private int m_iParentHeight;
        private int m_iSelIndex;
        private bool m_bClosedByEnterKey;
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ListBox lstItems;
        #endregion // Private Data
        #region "Methods"
        public ctrlSelectItem()
        {
            InitializeComponent();
        }

        // Handles the custom control's Load event
        private void ctrlSelectItem_Load(object sender, System.EventArgs e)
        {
            Form frmParent = this.FindForm();
            int iWidth;
            int iMaxChars = 0;
            int iMaxPos = 0;
            int iHeight, iItemX;
            // Keeps the first entry with the most characters, because a later entry must be
            // strictly longer to replace it. For example, {"No","Yes","Maybe"} gives iMaxPos 2.
            // The width is then measured from that entry alone.
            for (int i = 0; i < m_straItems.Length; i++)
            {
                if (m_straItems[i].Length > iMaxChars)
                {
                    iMaxChars = m_straItems[i].Length;
                    iMaxPos = i;
                }
                lstItems.Items.Add(m_straItems[i]);
            }
            lstItems.SelectedIndex = m_iSelIndex;
            Graphics g = lstItems.CreateGraphics();
            Size sTextSize = (g.MeasureString(m_straItems[iMaxPos], lstItems.Font)).ToSize();
            // Height is the item count times the measured line height. For example, 4 items at 33
            // pixels give 132.
            lstItems.ClientSize = new Size(sTextSize.Width, (m_straItems.Length * sTextSize.Height));
            g.Dispose();
            // The extra 10 pixels leave room around the list, which is centred further down.
            iHeight = lstItems.Height + 10;
            iItemX = m_ptLoc.Y;
            this.SetBounds(m_ptLoc.X, iItemX, (lstItems.Width + 10), iHeight);
            iWidth = m_ptLoc.X + this.Width;
            int iLoc = m_ptLoc.X;
            // Keeps the right edge inside the parent. For example, X 500, width 210 and
            // ParentRight 650 give 710, which is more than 650, so X becomes 440.
            if (iWidth > m_iParentRight)
            {
                iLoc = m_iParentRight - this.Width;
                this.SetBounds(iLoc, iItemX, (lstItems.Width + 10), (lstItems.Height + 10));
            }
            // A position at or above zero would be hidden, so the control moves below the parent.
            // For example, Y -50 with ParentHeight 40 gives -50+40+10 = 0.
            if (iItemX <= 0)
            {
                iItemX = m_ptLoc.Y + m_iParentHeight + 10;
            }
            this.SetBounds(iLoc, iItemX, (lstItems.Width + 10), (lstItems.Height + 10));
            // Centres the list inside the client area so the margin is split evenly on both sides.
            lstItems.Left = (this.ClientRectangle.Right - this.ClientRectangle.Left - lstItems.Width) / 2;
            lstItems.Top = (this.ClientRectangle.Bottom - this.ClientRectangle.Top - lstItems.Height) / 2;
            // Focus must be in the list so that its key and click handlers receive input.
            lstItems.Select();
        }
        // lstItems Click event handler
        private void lstItems_Click(object sender, System.EventArgs e)
        {
            m_bClosedByEnterKey = false;
            vClose_control();
        }
        // lstItems KeyDown event handler
        private void lstItems_KeyDown(System.Object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.Return)
            {
                m_bClosedByEnterKey = true;
                vClose_control();
            }
        }
        /* routines for setting a selection list of strings
         * and letting the user navigate and select from that list
         * Two versions - supply selected default by e.g. "Yes" or by index i
        */
        public void vSet_items(string[] straItems, int iSel)
        {
            // Copies into a new array, so later changes to the caller's array don't change the
            // list.
            m_straItems = new string[straItems.Length];
            for (int i = 0; i < straItems.Length; i++)
            {
                m_straItems[i] = straItems[i];
            }
            m_iSelIndex = iSel;
        }
        /// <summary>
        /// Without a match, the previous index stays (0 on first use). With duplicates, the last
        /// match wins because the loop never stops early.
        /// </summary>
        public void vSet_items(string[] straItems, string strSel)
        {
            m_straItems = new string[straItems.Length];
            for (int i = 0; i < straItems.Length; i++)
            {
                m_straItems[i] = straItems[i];
                if (m_straItems[i] == strSel) m_iSelIndex = i;
            }
        }
        private void vClose_control()
        {
            // Takes the list's current index, which replaces the default from vSet_items.
            m_iSelIndex = lstItems.SelectedIndex;
            ControlEventArgs e = new ControlEventArgs(this);
            this.OnControlRemoved(e);
        }
        // pre-event handler to detect keypress before On-Key event is done
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Runs before the list handles the key, so Up and Down are applied here, bounded by 0
            // and the last index.
            switch (msg.Msg)
            {
                case WM_KEYDOWN:
                    {
                        if (keyData == Keys.Up)
                        {
                            if (lstItems.SelectedIndex > 0) lstItems.SelectedIndex -= 1;
                            return true;
                        }
                        else if (keyData == Keys.Down)
                        {
                            if (lstItems.SelectedIndex < m_straItems.Length - 1) lstItems.SelectedIndex += 1;
                            return true;
                        }
                        // Compares the raw virtual key rather than keyData, so Enter with Shift or
                        // Ctrl also closes the control.
                        if (msg.WParam == (IntPtr)VK_RETURN)
                        {
                            m_bClosedByEnterKey = true;
                            vClose_control();
                            return true;
                        }
                        break;
                    }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion // Methods
        #region "Windows Form Designer generated code"
        /// <summary>
        /// The sizes and locations set here are replaced when the control loads. Only the font,
        /// colours, border and event wiring last.
        /// </summary>
        private void InitializeComponent()
        {
            this.lstItems = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            this.lstItems.Font = new System.Drawing.Font("Tahoma", 20.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lstItems.FormattingEnabled = true;
            this.lstItems.ItemHeight = 33;
            this.lstItems.Location = new System.Drawing.Point(15, 36);
            this.lstItems.MinimumSize = new System.Drawing.Size(10, 10);
            this.lstItems.Name = "lstItems";
            this.lstItems.Size = new System.Drawing.Size(100, 136);
            this.lstItems.TabIndex = 1;
            this.lstItems.KeyDown += new System.Windows.Forms.KeyEventHandler(lstItems_KeyDown);
            this.lstItems.Click += new System.EventHandler(lstItems_Click);

            // ctrlSelectItem
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Silver;
            this.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.Controls.Add(this.lstItems);
            this.Name = "ctrlSelectItem";
            this.Size = new System.Drawing.Size(131, 208);
            this.Load += new System.EventHandler(ctrlSelectItem_Load);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
