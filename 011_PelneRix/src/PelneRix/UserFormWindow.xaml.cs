/*
 * Hosts the BaseUserForm control declared in the window's XAML and initialises it with the script
 * objects, the startup form, and the form and data directories. Every constructor path reaches
 * Init, and OpenFile forwards a file path to the form. BaseInstrument is a COM-visible base whose
 * GetWaveform does nothing unless a subclass overrides it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Runtime.InteropServices;

namespace PelneRix
{
    [ComVisible(true)]
    public class BaseInstrument
    {
        public virtual void GetWaveform(ref FormTable Table,string Channels)
        {

        }
    }

    public partial class UserFormWindow : Window
    {
        /// <summary>
        /// The Win32 owner handle is assigned first, then the form is initialised once.
        /// Setting the owner keeps this WPF window above its non-WPF host
        /// window.
        /// </summary>
        public UserFormWindow(List<ScriptObject> objects, System.IntPtr hWnd, string StartupForm,string FormDir, string DataDir)
        {
            WindowInteropHelper helper = new WindowInteropHelper(this);
            helper.Owner = hWnd;
            InitializeComponent();

            BaseUserForm.Init(null, objects, StartupForm, FormDir, DataDir, this);
        }
        public UserFormWindow(List<ScriptObject> objects, Window window, string StartupForm, string FormDir, string DataDir) : this(objects,StartupForm, FormDir, DataDir)
        {
            this.Owner = window;
        }
        public UserFormWindow(List<ScriptObject> objects, string StartupForm, string FormDir, string DataDir)
        {
            InitializeComponent();
            BaseUserForm.Init(null, objects, StartupForm, FormDir, DataDir, this);
        }
        public void OpenFile(string v)
        {
            BaseUserForm.OpenFile(v,true);
        }
    }
}
