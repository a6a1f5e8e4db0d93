/*
 * Prompt window that shows a message, a prefilled text box and optional choices, and reports what
 * the user entered and picked. When mutual is true the constructor builds check boxes, so any
 * number can be picked; otherwise it builds radio buttons in one group, so only one can be picked.
 * In both cases it pre-checks the first option and lets the Checked and Unchecked handlers keep
 * selectedItems in step. The text box is mirrored into TheTextBoxResult, OK and Cancel set
 * OkClicked before closing, and on embedded hardware focusing the box opens an on-screen keyboard.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;

namespace PelneRix
{
    /// <summary>
    /// Interaction logic for EntryBoxAndListOptions.xaml
    /// </summary>
    public partial class EntryBoxAndListOptions : Window
    {
        /// <summary>
        /// Stays false when the window is closed any way other than through the OK button.
        /// </summary>
        public bool OkClicked;
        public string TheTextBoxResult;
        /// <summary>
        /// Texts of the options currently checked, kept in step by SelectionMade and UnSelected.
        /// </summary>
        public List<string> selectedItems = new List<string>();
        bool Mutual;
        bool ThisIsDallenoHardware;

        public EntryBoxAndListOptions(bool embedded,string message, 
                                     string textBoxPrefill,
                                     bool mutual,//both or either
                                     List<string> optionsList = null,
                                     Window owner = null)
        {
            ThisIsDallenoHardware = embedded;
            // Falls back to the application's main window when no owner is given.
            Owner = owner ?? Application.Current.MainWindow;

            Mutual = mutual;
            InitializeComponent();
            MessageText.Content = message;
            TextBoxResult.Text = textBoxPrefill;
            // A null list hides the choice panel; an empty list leaves the panel visible with
            // nothing in it.
            if (optionsList == null)
                SelectionPanel.Visibility = Visibility.Collapsed;
            else
            {
                for (var i = 0; i < optionsList.Count; i++)
                {
                    if (mutual)
                    {
                        CheckBox cb = new CheckBox { Content = optionsList[i]};
                        // The handlers are attached before IsChecked is set, so pre-checking the
                        // first option fires Checked and puts its text into selectedItems.
                        cb.Checked += SelectionMade;
                        cb.Unchecked += UnSelected;
                        if (i == 0)
                        {
                            cb.IsChecked = true;
                        }
                        SelectionPanel.Children.Add(cb);
                    }
                    else
                    {
                        // The shared GroupName makes checking one radio button uncheck the one
                        // checked before; its Unchecked handler then drops it, so the list holds
                        // one item.
                        RadioButton cb = new RadioButton { Content = optionsList[i], GroupName = "same"};
                        cb.Checked += SelectionMade;
                        cb.Unchecked += UnSelected;
                        if (i == 0)
                        {
                            cb.IsChecked = true;
                        }
                        SelectionPanel.Children.Add(cb);
                    }
                }
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            OkClicked = false;
            Close();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            OkClicked = true;
            Close();
        }

        private void SelectionMade(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox)
                selectedItems.Add((sender as CheckBox).Content.ToString());
            else
                selectedItems.Add((sender as RadioButton).Content.ToString());
        }

        private void UnSelected(object sender, RoutedEventArgs e)
        {
            // List.Remove drops only the first matching text, so with duplicate option texts each
            // uncheck removes just one copy.
            if (sender is CheckBox)
                selectedItems.Remove((sender as CheckBox).Content.ToString());
            else
                selectedItems.Remove((sender as RadioButton).Content.ToString());
        }

        private void TextBoxResult_TextChanged(object sender, TextChangedEventArgs e)
        {
            TheTextBoxResult = TextBoxResult.Text;
        }

        private void TextBoxResult_GotFocus(object sender, RoutedEventArgs e)
        {
            // Runs only on embedded hardware. The keyboard dialog starts from the current text,
            // and an empty or null result leaves the text box as it was.
            if (ThisIsDallenoHardware)
            {
                OnScreenKeyBoard KB = new OnScreenKeyBoard(TextBoxResult.Text);
                KB.ShowDialog();
                if (!string.IsNullOrEmpty(KB.ResultValue))
                {
                    (sender as TextBox).Text = KB.ResultValue;
                }
            }
        }
    }
}
