/*
 * Stand-in for Syncfusion's WPF PDF viewer (Syncfusion.Windows.PdfViewer.PdfViewerControl), which 011
 * PelneRix's file explorer puts in its preview pane. It renders no pages: it shows that a PDF
 * document of so many bytes is open.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace Syncfusion.Windows.PdfViewer
{
    public class PdfViewerControl : ContentControl
    {
        object m_ItemSource;

        public object ItemSource
        {
            get => m_ItemSource;
            set
            {
                m_ItemSource = value;
                var stream = value as Stream;
                Content = new TextBlock
                {
                    Text = stream == null ? "" : "PDF document, " + stream.Length + " bytes",
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                };
            }
        }
    }
}
