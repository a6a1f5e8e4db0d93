/*
 * Shows a result form of 011's form engine for a host program (RaldaVo) that drives this viewer
 * over its pipe. A form is opened from its data file (.pdbxml or .csv) in a UserFormWindow; docked
 * (OPEN_DOCK) it is put as a child into the host's window (the second handle, when given, is the
 * host's panel for it) and sized to it. The form can be zoomed, printed, saved as PDF or .pdbxml,
 * refreshed from its file, and its data handed to the host as .pdbxml text (CreateDelta). The
 * pipe's calls come from other threads: every call runs on the WPF dispatcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using PelneRix;
using PelneRix.PdfUtility;
using PrilelixFormViewerTest;

namespace PrilelixFormViewer.Common
{
    public class FormDocker
    {
        public bool bIsRaldaVoMode = false;

        protected readonly Dispatcher m_Dispatcher;
        protected UserFormWindow m_Window;
        protected string m_FilePath = "";
        protected IntPtr m_Parent = IntPtr.Zero;
        protected OpenType m_Type = OpenType.OPEN_SHOW;
        protected double m_Zoom = 1.0;
        const double ZoomStep = 1.1;

        [StructLayout(LayoutKind.Sequential)]
        struct RECT { public int Left, Top, Right, Bottom; }
        [DllImport("user32.dll")]
        static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);
        [DllImport("user32.dll")]
        static extern bool GetClientRect(IntPtr hWnd, out RECT lpRect);
        [DllImport("user32.dll")]
        static extern bool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);

        public FormDocker()
        {
            m_Dispatcher = Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;
        }

        protected void Run(Action action)
        {
            if (m_Dispatcher.CheckAccess())
                action();
            else
                m_Dispatcher.Invoke(action);
        }

        protected UserForm Form => m_Window == null ? null : mg.ValueModel.UserFormControl;

        public void OpenForm(OpenType type, IntPtr hWnd, string FilePath)
        {
            OpenForm(type, hWnd, IntPtr.Zero, FilePath);
        }

        public void OpenForm(OpenType type, IntPtr hWnd, IntPtr hWndPanel, string FilePath)
        {
            Run(() =>
            {
                CloseForm();
                m_FilePath = FilePath;
                m_Type = type;
                m_Parent = hWndPanel != IntPtr.Zero ? hWndPanel : hWnd;
                string dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
                m_Window = hWnd == IntPtr.Zero
                    ? new UserFormWindow(new List<ScriptObject>(), "", dir, dir)
                    : new UserFormWindow(new List<ScriptObject>(), hWnd, "", dir, dir);
                Form.OpenFile(FilePath, type == OpenType.OPEN_SHOW);
                switch (type)
                {
                    case OpenType.OPEN_SHOW:
                        m_Window.Show();
                        break;
                    case OpenType.OPEN_DOCK:
                        Dock();
                        break;
                    case OpenType.OPEN_PRINT:
                        Print();
                        break;
                    case OpenType.OPEN_SAVEPDF:
                        SavePDF();
                        break;
                }
                SetZoom(m_Zoom);
            });
        }

        // Puts the form window into the host's window as a child filling its client area; with no
        // host window the form stays hidden, for its outputs.
        protected void Dock()
        {
            if (m_Parent == IntPtr.Zero)
                return;
            m_Window.WindowStyle = WindowStyle.None;
            m_Window.ResizeMode = ResizeMode.NoResize;
            m_Window.ShowInTaskbar = false;
            m_Window.Show();
            IntPtr handle = new WindowInteropHelper(m_Window).Handle;
            SetParent(handle, m_Parent);
            GetClientRect(m_Parent, out RECT rect);
            MoveWindow(handle, 0, 0, rect.Right - rect.Left, rect.Bottom - rect.Top, true);
        }

        // The host's data file opened the same way as a form.
        public void OpenDelta(IntPtr hWnd, string FilePath)
        {
            OpenForm(OpenType.OPEN_DOCK, hWnd, FilePath);
        }

        public void RefreshForm(OpenType type)
        {
            RefreshForm(m_Parent == IntPtr.Zero ? m_Type : type, m_Parent, IntPtr.Zero);
        }

        // Opens the form's file again, docked in hWnd.
        public void RefreshForm(OpenType type, IntPtr hWnd, IntPtr hWndPanel)
        {
            if (m_FilePath != "")
                OpenForm(type, hWnd, hWndPanel, m_FilePath);
        }

        public void CloseForm()
        {
            Run(() =>
            {
                if (m_Window != null)
                {
                    Form?.CleanUpResources();
                    m_Window.Close();
                    m_Window = null;
                }
            });
        }

        // The host let go of the viewer.
        public void CloseFormDocker()
        {
            CloseForm();
            m_FilePath = "";
            m_Parent = IntPtr.Zero;
            bIsRaldaVoMode = false;
        }

        protected void SetZoom(double zoom)
        {
            m_Zoom = zoom;
            if (Form != null)
                Form.LayoutTransform = new ScaleTransform(zoom, zoom);
        }

        public void ZoomPluse()
        {
            Run(() => SetZoom(m_Zoom * ZoomStep));
        }

        public void ZoomMinus()
        {
            Run(() => SetZoom(m_Zoom / ZoomStep));
        }

        public void ZoomTo100Percent()
        {
            Run(() => SetZoom(1.0));
        }

        // Scales the form so that its width fills the window it is shown in.
        public void ZoomToDbWidth()
        {
            Run(() =>
            {
                if (Form == null)
                    return;
                Form.LayoutTransform = Transform.Identity;
                Form.UpdateLayout();
                double width = Form.DesiredSize.Width;
                if (width > 0 && m_Window.ActualWidth > 0)
                    SetZoom(m_Window.ActualWidth / width);
            });
        }

        public void Print()
        {
            Run(() =>
            {
                UserForm form = Form;
                Grid parent = form?.Parent as Grid;
                if (parent == null)
                    return;
                mg.ValueModel.HideButtonsFroPDF = true;
                form.UpdateDataContext();
                parent.Children.Remove(form);
                SavingAnPrintingPDF print = new SavingAnPrintingPDF(form, MSPageSize.Letter, OutputMode.Print);
                parent.Children.Add(form);
                mg.ValueModel.HideButtonsFroPDF = false;
                form.UpdateDataContext();
                if (!string.IsNullOrEmpty(print.ErrorMessage))
                    mg.Message(print.ErrorMessage);
            });
        }

        // With no name, a time-stamped PDF in the data file's folder.
        public void SavePDF()
        {
            SavePDF(null);
        }

        public void SavePDF(string PdfFile)
        {
            Run(() =>
            {
                if (Form != null)
                    mg.ValueModel.PMM2_PdfSaving(PdfFile);
            });
        }

        // The form's current data as .pdbxml text, for the host to keep.
        public string CreateDelta()
        {
            string xml = "";
            Run(() =>
            {
                if (Form != null)
                    xml = mg.ValueModel.GetCurrentPrilelixXml(UserForm.CompatableDevGUIDs[1]);
            });
            return xml;
        }

        public void SaveToPrilelixXml(string FilePath)
        {
            Run(() =>
            {
                if (Form != null)
                    mg.ValueModel.GetPDBXML(FilePath);
            });
        }

        public bool CheckIfFileIsCompatable(string FilePath)
        {
            return UserForm.CheckFileCompat(FilePath);
        }
    }
}
