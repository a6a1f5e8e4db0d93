/*
 * Hosts the numeric control on a shown form and drives it through its private members by
 * reflection: the button mouse handlers and press timer for clicks and holds, ProcessCmdKey for
 * arrow keys, and the inner text box for typing. With Minimum 0, Maximum 10 and one decimal place,
 * the tests expect each step to be 0.1, a held button to stop at the limits, typing to be filtered
 * to digits and one decimal, and a typed value above Maximum to be kept.
 */
using System.Reflection;
using System.Windows.Forms;
using MNumericUpDown;
using Xunit;

namespace Tests
{
    /// <summary>The numeric control on a form under Xvfb, edited by its buttons, keys and typing.</summary>
    public class MNumericUpDownTests
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        private static ctrlMNumericUpDown NewControl(double value)
        {
            var c = new ctrlMNumericUpDown { Minimum = 0, Maximum = 10, NumDecimalPlaces = 1, Value = value };
            var host = new Form();
            host.Controls.Add(c);
            // Showing the host creates the window handle that Key passes to Message.Create.
            host.Show();
            return c;
        }

        /// <summary>
        /// Every handler gets the control as sender; when no argument is given, a left-button
        /// MouseEventArgs is used, so timer ticks pass EventArgs.Empty instead.
        /// </summary>
        private static void Call(ctrlMNumericUpDown c, string handler, object e = null) =>
            typeof(ctrlMNumericUpDown).GetMethod(handler, Private).Invoke(c, new[] { c, e ?? new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0) });

        private static void Key(ctrlMNumericUpDown c, Keys key)
        {
            // 0x0100 is the Win32 WM_KEYDOWN message, carrying the key code in its wParam.
            var msg = Message.Create(c.Handle, 0x0100, (System.IntPtr)(int)key, System.IntPtr.Zero);
            typeof(ctrlMNumericUpDown).GetMethod("ProcessCmdKey", Private).Invoke(c, new object[] { msg, key });
            ((Timer)typeof(ctrlMNumericUpDown).GetField("tmrPress", Private).GetValue(c)).Stop();   // the key is released
        }

        private static TextBox Text(ctrlMNumericUpDown c) => (TextBox)typeof(ctrlMNumericUpDown).GetField("txtNumber", Private).GetValue(c);

        [Fact]
        public void ButtonsAndKeysStepTheNumber()
        {
            var c = NewControl(5);
            Assert.Equal("5.0", c.ValueText);
            Call(c, "btnUp_MouseDown");
            Call(c, "btnUp_MouseUp");
            // One click from 5.0 gives 5.1; the two Down presses then give 5.1 → 5.0 → 4.9.
            Assert.Equal(5.1, c.Value, 6);
            Key(c, Keys.Down);
            Key(c, Keys.Down);
            Assert.Equal(4.9, c.Value, 6);

            // with a negative Minimum the steps go on through zero
            var negative = NewControl(0.1);
            // Lowering Minimum after the value is set lets 0.1 step down through 0.0 to -0.1.
            negative.Minimum = -1;
            Key(negative, Keys.Down);
            Key(negative, Keys.Down);
            Assert.Equal(-0.1, negative.Value, 6);
        }

        [Fact]
        public void AHeldButtonStopsAtTheLimit()
        {
            var c = NewControl(9.5);
            Call(c, "btnUp_MouseDown");
            // Sixty ticks of 0.1 from 9.5 would reach 15.5 unchecked, so the expected 10 shows the
            // hold is clamped at Maximum.
            for (int i = 0; i < 60; i++) Call(c, "tmrPress_Tick", System.EventArgs.Empty);
            Call(c, "btnUp_MouseUp");
            Assert.Equal(10, c.Value);

            c.Value = 0.3;
            // The text box is set with Value so both hold 0.3 before the down button is held.
            Text(c).Text = "0.3";
            Call(c, "btnDown_MouseDown");
            for (int i = 0; i < 60; i++) Call(c, "tmrPress_Tick", System.EventArgs.Empty);
            Call(c, "btnDown_MouseUp");
            Assert.Equal(0, c.Value);
        }

        private static void Type(TextBox box, string keys)
        {
            foreach (char ch in keys)
            {
                // Putting the caret at the end and replacing the empty selection appends one
                // character at a time, as typing would, so the control sees each change.
                box.SelectionStart = box.Text.Length;
                box.SelectedText = ch.ToString();
            }
        }

        [Fact]
        public void TypingKeepsOnlyDigitsAndTheAllowedDecimals()
        {
            var c = NewControl(1);
            var box = Text(c);
            box.Text = "";
            Type(box, "12x");
            // The letter x is dropped; in the next case the second decimal digit 5 is dropped, as
            // only one decimal place is allowed.
            Assert.Equal("12", c.ValueText);
            box.Text = "";
            Type(box, "3.45");
            Assert.Equal("3.4", c.ValueText);
        }

        [Fact]
        public void ANumberTypedPastMaximumIsKeptButNotStepped()
        {
            var c = NewControl(1);
            // 15 is above Maximum 10 but is kept; Up leaves it at 15 while Down steps it to 14.9.
            Text(c).Text = "15";
            Key(c, Keys.Up);
            Assert.Equal(15, c.Value);
            Key(c, Keys.Down);
            Assert.Equal(14.9, c.Value, 6);
        }
    }
}
