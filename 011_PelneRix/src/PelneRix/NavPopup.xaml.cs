/*
 * Shows a small window of navigation buttons next to an owner window. It keeps a callback for Home
 * and a UserForm for every other action. Each click handler closes the popup first and then
 * forwards the request, using null-conditional calls so a missing callback or form is skipped. The
 * Back button is visible only when the form's LastFormName does not contain "Home".
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PelneRix
{
    public partial class NavPopup : Window
    {
        private UserForm baseUserFormForm = null;
        private Action homeClicked = null;

        /// <summary>
        /// When no owner is given, the application's main window is used. The position is the
        /// owner's Left and Top plus the offsets, so an owner at Left 100 with leftInOwnerOffSet 20
        /// places the popup at 120.
        /// </summary>
        public NavPopup(Action homeClickedAction, UserForm baseForm, Window OwnerIn = null, double topOfOwnerOffset = 0, double leftInOwnerOffSet = 0)
        {
            baseUserFormForm = baseForm;
            homeClicked = homeClickedAction;
            if (OwnerIn == null)
            {
                OwnerIn = Application.Current.MainWindow;
            }
            Owner = OwnerIn;
            Left = Owner.Left + leftInOwnerOffSet;
            Top = Owner.Top + topOfOwnerOffset;
            InitializeComponent();
            // The match ignores letter case, so a LastFormName such as "homeForm" also hides Back.
            BackButton.Visibility = (baseForm.LastFormName.IndexOf("Home", StringComparison.OrdinalIgnoreCase) > -1) ? Visibility.Collapsed : Visibility.Visible;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void HomeButton_Click(object sender, RoutedEventArgs e)
        {
            // Closing before forwarding means the action runs with the popup already gone.
            Close();
            homeClicked?.Invoke();
        }

        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
            baseUserFormForm?.OnEditButton(sender, e);
        }

        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
            baseUserFormForm?.OnHelpButton(sender, e);
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
            baseUserFormForm?.LoadForm("Home");
        }

        private void OpenButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
            baseUserFormForm?.OnOpenButton(sender, e);
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
            baseUserFormForm?.OnSaveButton(sender, e);
        }

        private void PdfSaveButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
            baseUserFormForm?.OnSaveToPdfButton(sender, e);
        }
    }
}
