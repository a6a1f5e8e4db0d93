/*
 * Tests the modal message box by opening it with ShowDialog and, once its Shown event fires,
 * posting the answer back to the box with BeginInvoke, so the click, close or key arrives while
 * the dialog is up. Answer builds a confirm box with the given buttons and start button and
 * returns its Result, and Button looks up a named button so a test can click it.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using MMessageBox;
using Xunit;

namespace Tests
{
    /// <summary>The message box shown modally under Xvfb and answered while it is up.</summary>
    public class MMsgBoxTests
    {
        private static eMBResults Answer(eMBButtons buttons, eMBResults start, System.Action<MMsgBox> answer)
        {
            var box = new MMsgBox("Disconnect the leads?\nThe winding may still be charged.", eMBMsgType.CONFIRM, buttons, start, "", new Rectangle(0, 0, 800, 600));
            // Posting with BeginInvoke defers the answer until the Shown handler has returned and
            // the dialog's message loop picks it up.
            box.Shown += (s, e) => box.BeginInvoke((MethodInvoker)(() => answer(box)));
            box.ShowDialog();
            return box.Result;
        }

        /// <summary>
        /// With searchAllChildren true, nested containers are searched too; indexing [0] throws if
        /// no control has that name.
        /// </summary>
        private static Button Button(MMsgBox box, string name) => (Button)box.Controls.Find(name, true)[0];

        [Fact]
        public void ReturnsTheButtonChosen()
        {
            Assert.Equal(eMBResults.YES, Answer(eMBButtons.YES_NO, eMBResults.YES, b => Button(b, "btn1").PerformClick()));
            Assert.Equal(eMBResults.CANCEL, Answer(eMBButtons.OK_CANCEL, eMBResults.OK, b => Button(b, "btn2").PerformClick()));
            Assert.Equal(eMBResults.CONTINUE, Answer(eMBButtons.CONTINUE_CANCEL, eMBResults.CONTINUE, b => Button(b, "btn1").PerformClick()));
        }

        [Fact]
        public void ClosingTheWindowCountsAsTheSecondButton()
        {
            // An OK-only box closed from the window is expected to report NO, not OK.
            Assert.Equal(eMBResults.NO, Answer(eMBButtons.OK, eMBResults.OK, b => b.Close()));
            Assert.Equal(eMBResults.CANCEL, Answer(eMBButtons.OK_CANCEL, eMBResults.OK, b => b.Close()));
        }

        [Fact]
        public void EnterPicksTheStartButton()
        {
            // The key handler is private, so it is fetched by reflection and called with Return as
            // if the key had been pressed; the start button NO is the expected result.
            var keyDown = typeof(MMsgBox).GetMethod("MMsgBox_KeyDown", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.Equal(eMBResults.NO, Answer(eMBButtons.YES_NO, eMBResults.NO, b => keyDown.Invoke(b, new object[] { b, new KeyEventArgs(Keys.Return) })));
        }
    }
}
