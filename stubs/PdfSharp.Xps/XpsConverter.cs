/*
 * Stand-in for PdfSharp.Xps (XpsConverter.Convert and XpsModel.XpsDocument.Open), which 011
 * PelneRix uses to turn the XPS it writes from a form into a PDF. Each page of the XPS document is
 * drawn by WPF into a bitmap at 192 dpi, and PDFsharp puts that bitmap on a PDF page of the same
 * size. The PDF holds pictures of the pages, not their text.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace PdfSharp.Xps.XpsModel
{
    public class XpsDocument
    {
        internal System.Windows.Xps.Packaging.XpsDocument Document;

        public static XpsDocument Open(Stream stream)
        {
            stream.Position = 0;
            Package package = Package.Open(stream, FileMode.Open, FileAccess.Read);
            Uri uri = new Uri("pack://xpsconverter" + Guid.NewGuid().ToString("N") + ".xps");
            PackageStore.AddPackage(uri, package);
            return new XpsDocument { Document = new System.Windows.Xps.Packaging.XpsDocument(package, CompressionOption.NotCompressed, uri.AbsoluteUri) };
        }
    }
}

namespace PdfSharp.Xps
{
    public static class XpsConverter
    {
        const double Dpi = 192;

        public static void Convert(XpsModel.XpsDocument xpsDocument, string pdfFilename, int docIndex)
        {
            FixedDocumentSequence sequence = xpsDocument.Document.GetFixedDocumentSequence();
            DocumentPaginator paginator = sequence.References[docIndex].GetDocument(false).DocumentPaginator;
            using (PdfDocument pdf = new PdfDocument())
            {
                for (int i = 0; i < paginator.PageCount; i++)
                {
                    DocumentPage page = paginator.GetPage(i);
                    var bitmap = new RenderTargetBitmap((int)Math.Ceiling(page.Size.Width * Dpi / 96), (int)Math.Ceiling(page.Size.Height * Dpi / 96), Dpi, Dpi, PixelFormats.Pbgra32);
                    bitmap.Render(page.Visual);
                    var encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(bitmap));
                    using (var png = new MemoryStream())
                    {
                        encoder.Save(png);
                        png.Position = 0;
                        PdfPage pdfPage = pdf.AddPage();
                        pdfPage.Width = XUnit.FromPoint(page.Size.Width * 72 / 96);
                        pdfPage.Height = XUnit.FromPoint(page.Size.Height * 72 / 96);
                        using (XGraphics gfx = XGraphics.FromPdfPage(pdfPage))
                        using (XImage image = XImage.FromStream(png))
                            gfx.DrawImage(image, 0, 0, pdfPage.Width.Point, pdfPage.Height.Point);
                    }
                }
                pdf.Save(pdfFilename);
            }
        }
    }
}
