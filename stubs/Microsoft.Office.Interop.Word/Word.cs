// Stand-in for Word's automation assembly Microsoft.Office.Interop.Word. Word is a host program that
// no registry serves and that doesn't run here. 021 PrilelixMergePdfFiles's Form1 starts the
// application, opens a .docx through Documents.Open, activates it, saves it with SaveAs2 as
// wdFormatPDF and closes it. Written from those calls: the document's paragraphs are read with
// DocumentFormat.OpenXml and their text is laid out on A4 pages and saved through PDFsharp, in the
// machine's DejaVu Serif (PDFsharp's own font lookup goes through Windows' GDI).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace Microsoft.Office.Interop.Word
{
    public enum WdSaveFormat
    {
        wdFormatPDF = 17
    }

    public interface _Application
    {
        Documents Documents { get; }

        void Quit();
    }

    /// <summary>
    /// The word processor; it shows no window.
    /// </summary>
    public class Application : _Application
    {
        public Documents Documents { get; } = new Documents();

        public void Quit()
        {
        }
    }

    public class Documents
    {
        public _Document Open(string FileName)
        {
            return new _Document(FileName);
        }
    }

    /// <summary>
    /// Every font the document asks for is DejaVu Serif, from the machine's fonts.
    /// </summary>
    internal class FontResolver : IFontResolver
    {
        private const string FONT_PATH = "/usr/share/fonts/truetype/dejavu/DejaVuSerif.ttf";

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            return new FontResolverInfo(FONT_PATH);
        }

        public byte[] GetFont(string faceName)
        {
            return File.ReadAllBytes(faceName);
        }
    }

    /// <summary>
    /// An open document: the text of its paragraphs, in order.
    /// </summary>
    public class _Document
    {
        private readonly List<string> m_Paragraphs;

        internal _Document(string fileName)
        {
            using (WordprocessingDocument doc = WordprocessingDocument.Open(fileName, false))
            {
                m_Paragraphs = doc.MainDocumentPart.Document.Body
                    .Descendants<DocumentFormat.OpenXml.Wordprocessing.Paragraph>()
                    .Select(p => p.InnerText).ToList();
            }
        }

        public void Activate()
        {
        }

        /// <summary>
        /// Writes the paragraphs to a PDF, each one wrapped to the page width, starting a new page
        /// when a page is full.
        /// </summary>
        public void SaveAs2(string FileName, WdSaveFormat FileFormat)
        {
            if (FileFormat != WdSaveFormat.wdFormatPDF)
            {
                throw new NotSupportedException(FileFormat.ToString());
            }

            const double margin = 72;
            if (GlobalFontSettings.FontResolver == null)
            {
                GlobalFontSettings.FontResolver = new FontResolver();
            }
            XFont font = new XFont("Times New Roman", 12);

            using (PdfDocument pdf = new PdfDocument())
            {
                PdfPage page = null;
                XGraphics gfx = null;
                double y = 0;

                foreach (string paragraph in m_Paragraphs)
                {
                    string[] words = paragraph.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    int next = 0;

                    do
                    {
                        if (page == null || y + font.Height > page.Height.Point - margin)
                        {
                            gfx?.Dispose();
                            page = pdf.AddPage();
                            page.Size = PageSize.A4;
                            gfx = XGraphics.FromPdfPage(page);
                            y = margin;
                        }

                        // As many words as fit the width, at least one.
                        string line = next < words.Length ? words[next++] : "";
                        while (next < words.Length && gfx.MeasureString(line + " " + words[next], font).Width <= page.Width.Point - 2 * margin)
                        {
                            line += " " + words[next++];
                        }

                        gfx.DrawString(line, font, XBrushes.Black, margin, y, XStringFormats.TopLeft);
                        y += font.Height;
                    }
                    while (next < words.Length);
                }

                if (page == null)
                {
                    pdf.AddPage().Size = PageSize.A4;
                }
                gfx?.Dispose();

                pdf.Save(FileName);
            }
        }

        public void Close()
        {
        }
    }
}
