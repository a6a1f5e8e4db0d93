/*
 * Runs Form1 and MergeWorkerFunctions in a new temporary directory that is made current for each
 * test. It builds PDFs whose pages differ only in width and reads the widths back to check page
 * order. It covers the merge button, a Word-converted letter merged ahead of a report, and the
 * cover-letter query when no database server answers.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Microsoft.Office.Interop.Word;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PrilelixMergePdfFiles;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Form1's jobs under Mono and Xvfb, in a scratch working directory. Pages are told apart by their widths.
    /// </summary>
    public class MergePdfFilesTests : IDisposable
    {
        /// <summary>
        /// The GUID gives each test instance its own directory.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "mergepdf-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The previous working directory is kept so that Dispose can restore it before it deletes
        /// _dir.
        /// </summary>
        private readonly string _oldDir = Environment.CurrentDirectory;

        public MergePdfFilesTests()
        {
            Directory.CreateDirectory(_dir);
            Environment.CurrentDirectory = _dir;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = _oldDir;
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// Each width in points becomes one blank page, so MakePdf("one.pdf", 301, 302, 303) makes
        /// three pages.
        /// </summary>
        private string MakePdf(string name, params int[] widths)
        {
            string path = Path.Combine(_dir, name);
            using (PdfDocument doc = new PdfDocument())
            {
                foreach (int width in widths)
                {
                    doc.AddPage().Width = width;
                }
                doc.Save(path);
            }
            return path;
        }

        private static int[] PageWidths(string path)
        {
            using (PdfDocument doc = PdfReader.Open(path, PdfDocumentOpenMode.Import))
            {
                // Widths are rounded to whole points so that they can be compared exactly with the
                // values MakePdf was given.
                return doc.Pages.Cast<PdfPage>().Select(p => (int)Math.Round(p.Width.Point)).ToArray();
            }
        }

        /// <summary>
        /// Set and Click reach the form's private text boxes and handlers by reflection, and the
        /// form itself is passed as the sender.
        /// </summary>
        private static void Set(Form1 form, string field, string text) =>
            ((TextBox)typeof(Form1).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form)).Text = text;

        private static void Click(Form1 form, string handler) =>
            typeof(Form1).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { form, EventArgs.Empty });

        [Fact]
        public void MergeButtonWritesFirstFilesPagesThenSeconds()
        {
            // Merged.pdf goes to the application's startup directory, not _dir. It is deleted
            // first so that a file from an earlier run cannot pass the test.
            string merged = Path.Combine(System.Windows.Forms.Application.StartupPath, "Merged.pdf");
            File.Delete(merged);
            using (Form1 form = new Form1())
            {
                Set(form, "txtBoxPDFFilePath1", MakePdf("one.pdf", 301, 302, 303));
                // With only the first path filled in, the merge writes no file.
                Click(form, "btnMerge_Click");
                Assert.False(File.Exists(merged));

                Set(form, "txtBoxPDFFilePath2", MakePdf("two.pdf", 401, 402));
                Click(form, "btnMerge_Click");
            }

            // Expected order: the first file's three pages, then the second file's two.
            Assert.Equal(new[] { 301, 302, 303, 401, 402 }, PageWidths(merged));
            File.Delete(merged);
        }

        [Fact]
        public void CoverLetterThroughWordGoesBeforeThePdf()
        {
            // btnMergeWordPdf_Click's steps after the query, on a letter made here. Mono's File.Exists
            // maps no backslashes, so these paths are plain.
            string inWord = Path.Combine(_dir, "WordDoc.docx");
            using (WordprocessingDocument doc = WordprocessingDocument.Create(inWord, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
            {
                Body body = new Body();
                // 60 paragraphs, each long enough to wrap onto two lines, make about 120 lines of
                // text.
                for (int i = 0; i < 60; i++)
                {
                    body.Append(new Paragraph(new Run(new Text("Line " + i + " of the cover letter for the enclosed test report, long enough to wrap onto a second line of the page."))));
                }
                doc.AddMainDocumentPart().Document = new Document(body);
            }
            string inPDF = MakePdf("report.pdf", 401, 402);
            string outPDF = inWord.Replace(".docx", ".pdf");

            // Word's SaveAs2 with wdFormatPDF writes the letter as a PDF of the same name beside
            // the .docx.
            _Application oWord = new Microsoft.Office.Interop.Word.Application();
            _Document oDoc = oWord.Documents.Open(inWord);
            oDoc.Activate();
            oDoc.SaveAs2(outPDF, WdSaveFormat.wdFormatPDF);
            oDoc.Close();
            // MergePDFs puts the first file's pages ahead of the second's and writes Merged.pdf
            // into the folder it is given.
            MergeWorkerFunctions.MergePDFs(outPDF, inPDF, _dir);

            // 120 lines of text take more than one A4 page (595 points wide).
            int[] widths = PageWidths(Path.Combine(_dir, "Merged.pdf"));
            // More than three pages means at least two letter pages plus the two report pages.
            // Every page but the last two must be A4 width, and the last two are 401 and 402.
            Assert.True(widths.Length > 3);
            Assert.All(widths.Take(widths.Length - 2), w => Assert.Equal(595, w));
            Assert.Equal(new[] { 401, 402 }, widths.Skip(widths.Length - 2));
        }

        [Fact]
        public void CoverLetterWithoutTheServerGivesAMessageAndNoFile()
        {
            string docx = Path.Combine(_dir, "letter.docx");
            string msg = MergeWorkerFunctions.CreateCoverLetterWordDoc(docx, "D7MN55FNQJ5KJBEBHK4J",
                MergeWorkerFunctions.GetSQLConnectionString("DALLATIA_MASTER_V11", "127.0.0.1"));

            Assert.NotEqual("", msg);
            Assert.False(File.Exists(docx));
        }
    }
}
