/*
 * Progress window whose Progress moves the bar to a percentage and whose Cancel button cancels the
 * supplied token source, then closes.
 */
using System;
using System.Threading;
using System.Windows;

namespace PrilelixEnhSyncLoader
{
    /// <summary>
    /// Interaction logic for DownloadProgressWPF.xaml
    /// </summary>
    internal partial class DownloadProgressWPF : Window
    {
        protected CancellationTokenSource m_CancelSource;

        public IProgress<float> Progress { get; protected set; }

        public DownloadProgressWPF(CancellationTokenSource cancelSource = null)
        {
            InitializeComponent();
            m_CancelSource = cancelSource;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Progress is null until Loaded fires; creating it here binds its callbacks to the UI
            // thread.
            Progress = new Progress<float>((percentComplete) =>
            {
                Download_ProgressBar.Value = percentComplete;
            });
        }

        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            // With no token source, Cancel only closes the window.
            if (m_CancelSource != null)
            {
                m_CancelSource.Cancel();
            }

            Close();
        }
    }
}
