/*
 * A borderless, transparent window at zero opacity holding one caption line, created by the IPC
 * services as the owner window handed to server-side operations.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PrilelixSyncClientLib
{
    class ServerParentWPF : Window
    {
        public ServerParentWPF()
        {
            InitializeComponent();
            Opacity = 0;
        }

        void InitializeComponent()
        {
            AllowsTransparency = true;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            WindowStyle = WindowStyle.None;

            Loaded += Window_Loaded;
            Closed += Window_Closed;

            StackPanel stackPanel = new StackPanel();

            stackPanel.Children.Add(new TextBlock() { Text = "Server-side processing", Padding = new Thickness(10.0) });

            AddChild(stackPanel);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void Window_Closed(object sender, EventArgs e) 
        {
        }
    };
}
