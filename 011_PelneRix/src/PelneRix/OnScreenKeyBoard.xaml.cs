/*
 * Shows a modal text entry pad over the main window and hands back what was typed in ResultValue.
 * The constructor loads the starting text, calls SetContent once to set the key labels, and puts
 * the caret at the end. Every key press then runs through HandlerOfEvents, which only appends to
 * or trims the end of the text, and then puts focus and the caret back at the end. OK copies the
 * text into ResultValue, while Cancel sets it to null, and both close the window.
 */
using PelneRix.Properties;
using System;
using System.Windows;
using System.Windows.Controls;

namespace PelneRix
{
    /// <summary>
    /// Interaction logic for OnScreenKeyBoard.xaml
    /// </summary>
    public partial class OnScreenKeyBoard : Window
    {
        public OnScreenKeyBoard(string content)
        {
            // The owner is set before InitializeComponent so that
            // WindowStartupLocation="CenterOwner" has a window to center on.
            Owner = Application.Current.MainWindow;

            this.InitializeComponent();
            this.TouchPadDisplay.Text = content;
            // SetContent flips ShiftON before labelling the keys, so the field's initial true
            // becomes false here and the keyboard opens with the Keypad_Shift_OFF_* labels.
            SetContent();
            SetFocusOnEndOfTouchPadDisplay();
        }

        /// <summary>
        /// Stays null unless OK is pressed. If the window is closed any other way, the caller reads
        /// null, just as after Cancel.
        /// </summary>
        public string ResultValue;

        /// <summary>
        /// The shift state. It starts true only because the constructor's SetContent call flips it
        /// once, for example true, then false at startup, then true after the first Shift press.
        /// </summary>
        bool ShiftON = true;

        private void Button_Click (object sender, RoutedEventArgs e)
        {
            HandlerOfEvents(sender);
            // The keyboard buttons are styled Focusable=False, so clicking them does not move
            // focus, but focus and the caret are set here anyway so that typing continues visibly
            // at the end.
            SetFocusOnEndOfTouchPadDisplay();
        }

        private void ShiftButton_Click(object sender, RoutedEventArgs e)
        {
            // Each press flips the shift state and relabels every key. The characters already
            // typed stay as they are.
            SetContent();
            SetFocusOnEndOfTouchPadDisplay();
        }

        private void SetFocusOnEndOfTouchPadDisplay()
        {
            TouchPadDisplay.Focus();
            // The caret always goes to the end because HandlerOfEvents only ever edits the end of
            // the text, wherever the caret was before.
            TouchPadDisplay.CaretIndex = TouchPadDisplay.Text.Length;
        }

        private void HandlerOfEvents(object sender)
        {
            // Matches the button by its x:Name and not by its label, so the Clear, Space,
            // Backspace and New Line captions can change without breaking these branches.
            if (sender is Button BtnEvents)
            {
                string ButtonName = BtnEvents.Name;
                string KeyStroke = BtnEvents.Content as string;

                if (ButtonName.Contains("BackspaceButton"))
                {
                    string Contents = TouchPadDisplay.Text;
                    // On empty text, Backspace does nothing, because Remove would throw when asked
                    // for index -1.
                    if (Contents.Length > 0)
                    {
                        TouchPadDisplay.Text = Contents.Remove(Contents.Length - 1, 1);
                    }
                    return;
                }
                if (ButtonName.Contains("SpaceButton"))
                {
                    TouchPadDisplay.Text += " ";
                    return;
                }

                if (ButtonName.Contains("ClearButton"))
                {
                    TouchPadDisplay.Text = "";
                    return;
                }

                if (ButtonName.Contains("NewLineButton"))
                {
                    TouchPadDisplay.Text += Environment.NewLine;
                    return;
                }
                else if (KeyStroke != null && KeyStroke.Length == 1)
                {
                    TouchPadDisplay.Text += KeyStroke;
                }
            }
        }

        private void SetContent()
        {
            // Toggles first and then applies the labels, so a single call always switches the
            // whole keyboard to the other set.
            ShiftON = !ShiftON;

            if (ShiftON)
            {
                one.Content = Properties.Resources.Keypad_Shift_On_one;
                two.Content = Properties.Resources.Keypad_Shift_On_two;
                three.Content = Properties.Resources.Keypad_Shift_On_three;
                four.Content = Properties.Resources.Keypad_Shift_On_four;
                five.Content = Properties.Resources.Keypad_Shift_On_five;
                six.Content = Properties.Resources.Keypad_Shift_On_six;
                seven.Content = Properties.Resources.Keypad_Shift_On_seven;
                eight.Content = Properties.Resources.Keypad_Shift_On_eight;
                nine.Content = Properties.Resources.Keypad_Shift_On_nine;
                zero.Content = Properties.Resources.Keypad_Shift_On_zero;
                q.Content = Properties.Resources.Keypad_Shift_On_q;
                w.Content = Properties.Resources.Keypad_Shift_On_w;
                e.Content = Properties.Resources.Keypad_Shift_On_e;
                r.Content = Properties.Resources.Keypad_Shift_On_r;
                t.Content = Properties.Resources.Keypad_Shift_On_t;
                y.Content = Properties.Resources.Keypad_Shift_On_y;
                u.Content = Properties.Resources.Keypad_Shift_On_u;
                i.Content = Properties.Resources.Keypad_Shift_On_i;
                o.Content = Properties.Resources.Keypad_Shift_On_o;
                p.Content = Properties.Resources.Keypad_Shift_On_p;
                // The a key reads Keypad_Shift_On_A, the only resource here whose letter is upper
                // case.
                a.Content = Properties.Resources.Keypad_Shift_On_A;
                s.Content = Properties.Resources.Keypad_Shift_On_s;
                d.Content = Properties.Resources.Keypad_Shift_On_d;
                f.Content = Properties.Resources.Keypad_Shift_On_f;
                g.Content = Properties.Resources.Keypad_Shift_On_g;
                h.Content = Properties.Resources.Keypad_Shift_On_h;
                j.Content = Properties.Resources.Keypad_Shift_On_j;
                k.Content = Properties.Resources.Keypad_Shift_On_k;
                l.Content = Properties.Resources.Keypad_Shift_On_l;
                colSimCol.Content = Properties.Resources.Keypad_Shift_On_colSimCol;
                z.Content = Properties.Resources.Keypad_Shift_On_z;
                x.Content = Properties.Resources.Keypad_Shift_On_x;
                c.Content = Properties.Resources.Keypad_Shift_On_c;
                v.Content = Properties.Resources.Keypad_Shift_On_v;
                b.Content = Properties.Resources.Keypad_Shift_On_b;
                n.Content = Properties.Resources.Keypad_Shift_On_n;
                m.Content = Properties.Resources.Keypad_Shift_On_m;
                coma.Content = Properties.Resources.Keypad_Shift_On_coma;
                dot.Content = Properties.Resources.Keypad_Shift_On_dot;
                Fslash.Content = Properties.Resources.Keypad_Shift_On_Fslash;
            }
            else
            {
                one.Content = Properties.Resources.Keypad_Shift_OFF_one;
                two.Content = Properties.Resources.Keypad_Shift_OFF_two;
                three.Content = Properties.Resources.Keypad_Shift_OFF_three;
                four.Content = Properties.Resources.Keypad_Shift_OFF_four;
                five.Content = Properties.Resources.Keypad_Shift_OFF_five;
                six.Content = Properties.Resources.Keypad_Shift_OFF_six;
                seven.Content = Properties.Resources.Keypad_Shift_OFF_seven;
                eight.Content = Properties.Resources.Keypad_Shift_OFF_eight;
                nine.Content = Properties.Resources.Keypad_Shift_OFF_nine;
                zero.Content = Properties.Resources.Keypad_Shift_OFF_zero;
                q.Content = Properties.Resources.Keypad_Shift_OFF_q;
                w.Content = Properties.Resources.Keypad_Shift_OFF_w;
                e.Content = Properties.Resources.Keypad_Shift_OFF_e;
                r.Content = Properties.Resources.Keypad_Shift_OFF_r;
                t.Content = Properties.Resources.Keypad_Shift_OFF_t;
                y.Content = Properties.Resources.Keypad_Shift_OFF_y;
                u.Content = Properties.Resources.Keypad_Shift_OFF_u;
                i.Content = Properties.Resources.Keypad_Shift_OFF_i;
                o.Content = Properties.Resources.Keypad_Shift_OFF_o;
                p.Content = Properties.Resources.Keypad_Shift_OFF_p;
                a.Content = Properties.Resources.Keypad_Shift_OFF_a;
                s.Content = Properties.Resources.Keypad_Shift_OFF_s;
                d.Content = Properties.Resources.Keypad_Shift_OFF_d;
                f.Content = Properties.Resources.Keypad_Shift_OFF_f;
                g.Content = Properties.Resources.Keypad_Shift_OFF_g;
                h.Content = Properties.Resources.Keypad_Shift_OFF_h;
                j.Content = Properties.Resources.Keypad_Shift_OFF_j;
                k.Content = Properties.Resources.Keypad_Shift_OFF_k;
                l.Content = Properties.Resources.Keypad_Shift_OFF_l;
                colSimCol.Content = Properties.Resources.Keypad_Shift_OFF_colSimCol;
                z.Content = Properties.Resources.Keypad_Shift_OFF_z;
                x.Content = Properties.Resources.Keypad_Shift_OFF_x;
                c.Content = Properties.Resources.Keypad_Shift_OFF_c;
                v.Content = Properties.Resources.Keypad_Shift_OFF_v;
                b.Content = Properties.Resources.Keypad_Shift_OFF_b;
                n.Content = Properties.Resources.Keypad_Shift_OFF_n;
                m.Content = Properties.Resources.Keypad_Shift_OFF_m;
                coma.Content = Properties.Resources.Keypad_Shift_OFF_coma;
                dot.Content = Properties.Resources.Keypad_Shift_OFF_dot;
                Fslash.Content = Properties.Resources.Keypad_Shift_OFF_Fslash;
            }
        }

        private void FullScreenClicked(object sender, RoutedEventArgs e)
        {
            if (WindowState == WindowState.Maximized)
            {
                // Restores the XAML starting values, a MaxHeight of 700 and a window sized to its
                // content, and puts the OK and Cancel row back in grid row 7.
                MaxHeight = 700;
                SizeToContent = SizeToContent.WidthAndHeight;
                WindowState = WindowState.Normal;
                Grid.SetRow(ClosingButtonGrid, 7);
                TouchPadDisplay.FontSize = 25.0;
            }
            else
            {
                // The maximized branch raises MaxHeight so that the cap of 700 does not limit the
                // maximized window, and it turns off SizeToContent. The OK and Cancel row moves to
                // grid row 6. The display font is 25 in both branches.
                MaxHeight = 2750;
                SizeToContent = SizeToContent.Manual;
                WindowState = WindowState.Maximized;
                Grid.SetRow(ClosingButtonGrid, 6);
                TouchPadDisplay.FontSize = 25.0;
            }
        }

        private void Button_EnterClick(object sender, RoutedEventArgs e)
        {
            // Hands back the text exactly as shown, including any line breaks and an empty string
            // if everything was cleared.
            ResultValue = TouchPadDisplay.Text;
            Close();
        }

        private void Button_CanceledClick(object sender, RoutedEventArgs e)
        {
            ResultValue = null;
            Close();
        }
    }
}
