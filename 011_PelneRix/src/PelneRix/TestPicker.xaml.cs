/*
 * Offers a list of strings as one button each in OptionPicker. A click marks that button green and
 * the others light gray, and records its index. Enter or Cancel closes the window, and the caller
 * then reads Canceled and SelectedIndex.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace PelneRix
{
  /// <summary>
  /// Interaction logic for TestPicker.xaml
  /// </summary>
  public partial class TestPicker : Window
  {
    /// <summary>
    /// Canceled stays true until a button is clicked, so Enter with no choice still reports a
    /// cancel.
    /// </summary>
    public bool Canceled = true;
    public int SelectedIndex = 0;
    public TestPicker(List<string> options)
    {
      InitializeComponent();
      this.Owner = mg.GetActiveWindow();
      for (int nitem = 0; nitem < options.Count; nitem++)
      {
        var addme = new System.Windows.Controls.Button() { Content = options[nitem] };
        // The list index is kept as text in Uid, and ButtonSelected parses it back.
        addme.Uid = String.Format("{0}", nitem);
        addme.Click += ButtonSelected;
        OptionPicker.Children.Add(addme);
      }
    }

    private void ButtonSelected(object sender, RoutedEventArgs e)
    {
      //deselect all the buttons
      foreach (var button in OptionPicker.Children)
      {
        if (button is System.Windows.Controls.Button)
        {
          (button as System.Windows.Controls.Button).Background = System.Windows.Media.Brushes.LightGray;
        }
      }

      // If Uid is not a number, Canceled becomes true and SelectedIndex is set to 0 by TryParse.
      Canceled = !Int32.TryParse((sender as System.Windows.Controls.Button).Uid, out SelectedIndex);
      (sender as System.Windows.Controls.Button).Background = System.Windows.Media.Brushes.LightGreen;
    }

    private void CancelButton_Click(object sender, RoutedEventArgs e)
    {
      Canceled = true;
      Close();
    }

    private void EnterButton_Click(object sender, RoutedEventArgs e)
    {
      this.Close();
    }
  }
}
