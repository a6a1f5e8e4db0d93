/*
 * Shows a window with a question and two buttons whose labels the caller supplies; either button
 * sets IsYes and closes the window, so a caller reads IsYes after ShowDialog returns.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PelneRix.CustomFileExplorer
{
  /// <summary>
  /// Interaction logic for YesAnNoDialogue.xaml
  /// </summary>
  public partial class YesAnNoDialogue : Window
  {
    public Boolean IsYes { get; set; } = false;
    public YesAnNoDialogue( Window owner, string questionText, string yesText, string noText, Boolean hideNoButton = false, Boolean hideYesButton = false )
    {
      InitializeComponent();

      // A null owner falls back to the application's main window.
      Owner = owner ?? Application.Current.MainWindow;
      TextBlockYesNoQuestion.Text = questionText;
      ButtonYes.Content = yesText;
      ButtonNo.Content = noText;
      if ( hideNoButton )
      {
        ButtonNo.Visibility = System.Windows.Visibility.Collapsed;
        // With only the yes button visible, it is centered.
        ButtonYes.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
      }

      if ( hideYesButton )
      {
        ButtonYes.Visibility = System.Windows.Visibility.Collapsed;
      }

    }

    private void ButtonYes_Clicked( object sender, RoutedEventArgs e )
    {
      IsYes = true;
      Close();

    }

    private void ButtonNo_Clicked( object sender, RoutedEventArgs e )
    {
      IsYes = false;
      Close();
    }
  }
}
