/*
 * Places each pop-up picker on a shown form, runs Application.DoEvents so it is laid out, and
 * sends keys as WM_KEYDOWN messages through PreProcessMessage. A ControlRemoved event on the
 * picker is taken as the sign that it closed. The tests check that the picker stays inside the
 * form's right edge, and that Enter leaves the chosen item or typed value on the picker.
 */
using System.Drawing;
using System.Windows.Forms;
using DorroNix;
using Xunit;

namespace Tests
{
    // Job 7: the pop-up pickers, shown on a form under Xvfb and closed with the keyboard.
    public class PickerTests
    {
        private static void vPress(Control ctrl, Keys key)
        {
            // 0x0100 is WM_KEYDOWN; PreProcessMessage runs it through the control's key
            // preprocessing as a real keystroke would.
            Message msg = Message.Create(ctrl.Handle, 0x0100, (System.IntPtr)key, System.IntPtr.Zero);
            ctrl.PreProcessMessage(ref msg);
        }

        [Fact]
        public void SelectItemMovesWithTheArrowsAndClosesOnEnter()
        {
            using (Form frm = new Form { Width = 400, Height = 400 })
            {
                ctrlSelectItem sel = new ctrlSelectItem();
                sel.vSet_items(new[] { "Low", "Medium", "High" }, "Medium");
                // The start point is near the right edge and ParentRight is the client width, so
                // the picker has to keep its right side within the form.
                sel.InitialLocation = new Point(300, 20);
                sel.ParentHeight = 40;
                sel.ParentRight = frm.ClientSize.Width;
                bool bClosed = false;
                sel.ControlRemoved += (o, e) => bClosed = true;
                frm.Controls.Add(sel);
                frm.Show();
                Application.DoEvents();

                Assert.True(sel.Right <= frm.ClientSize.Width);
                // The picker's first child is taken to be its list box.
                ListBox lst = (ListBox)sel.Controls[0];
                // Down moves from Medium to High, and Return closes the picker with High selected.
                vPress(lst, Keys.Down);
                vPress(lst, Keys.Return);
                Assert.True(bClosed);
                Assert.True(sel.ClosedByEnterKey);
                Assert.Equal("High", sel.SelItem);
            }
        }

        [Fact]
        public void SelectValueSavesANewValueOnEnter()
        {
            using (Form frm = new Form { Width = 600, Height = 300 })
            {
                ctrlSelectValue val = new ctrlSelectValue();
                val.MaxValue = 100;
                val.MinValue = 0;
                val.NumDecimalPlaces = 1;
                val.Units = "Sec";
                val.Value = 12.5;
                // Placed at x 500 on a 600-wide form, the picker has to move left to fit; on
                // failure the message shows its bounds.
                val.InitialLocation = new Point(500, 10);
                val.ParentRight = frm.ClientSize.Width;
                bool bClosed = false;
                val.ControlRemoved += (o, e) => bClosed = true;
                frm.Controls.Add(val);
                frm.Show();
                Application.DoEvents();

                Assert.True(val.Right <= frm.ClientSize.Width, val.Bounds + " in " + frm.ClientSize);
                MNumericUpDown.ctrlMNumericUpDown num = null;
                foreach (Control c in val.Controls)
                {
                    // The ?? keeps the last editor found when a child is some other control.
                    num = c as MNumericUpDown.ctrlMNumericUpDown ?? num;
                }
                // the user types a new number into the editor's text box
                foreach (Control c in num.Controls)
                {
                    if (c is TextBox)
                    {
                        c.Text = "42.5";
                    }
                }
                // Enter is sent to the picker itself, not to the text box.
                vPress(val, Keys.Return);
                Assert.True(bClosed, "closed");
                Assert.True(val.HaveNewValue);
                // The value typed as 42.5 replaces the starting 12.5.
                Assert.Equal(42.5, val.Value);
            }
        }
    }
}
