/*
 * Lets the user pick PDF paths through one shared file dialog, then does one of two things. It can
 * append the pages of two chosen PDFs into a new PDF. It can also build a cover letter Word file
 * from database records, convert it to PDF through Word automation and merge that PDF with the
 * first chosen PDF. Page copying, connection strings, letter building and the final merge are
 * handled by MergeWorkerFunctions.
 */
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Office.Interop.Word;

namespace PrilelixMergePdfFiles
{
    public partial class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();
        }

        private void btnBrowsePDF1_Click(object sender, EventArgs e)
        {
            txtBoxPDFFilePath1.Text = this.GetFilePathFromDialog();
        }

        /// <summary>
        /// Returns the chosen path, or an empty string when the dialog is cancelled, so cancelling
        /// clears the matching text box.
        /// </summary>
        private string GetFilePathFromDialog()
        {
            string dialogFilepath = "";

            // The filter is set on every call because both browse buttons share this one dialog.
            this.openFileDialog1.Filter = "PDF Files (*.pdf)|*.pdf";

            if (this.openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                dialogFilepath = this.openFileDialog1.FileName;
            }

            return dialogFilepath;
        }

        private void btnBrowsePDF2_Click(object sender, EventArgs e)
        {
            txtBoxPDFFilePath2.Text = this.GetFilePathFromDialog();
        }

        private void btnMerge_Click(object sender, EventArgs e)
        {
            //Merge multiple PDF
            string pdf1 = txtBoxPDFFilePath1.Text;
            string pdf2 = txtBoxPDFFilePath2.Text;

            // Empty text means no file was chosen, and nothing happens unless both boxes are
            // filled.
            if (pdf1.Length > 0 && pdf2.Length > 0)
            {
                using (PdfDocument one = PdfReader.Open(pdf1, PdfDocumentOpenMode.Import))
                using (PdfDocument two = PdfReader.Open(pdf2, PdfDocumentOpenMode.Import))
                using (PdfDocument outPdf = new PdfDocument())
                {
                    // The call order fixes the page order. For example, a 3-page first file and a
                    // 2-page second file give 5 pages, with the first file's pages at 1 to 3.
                    MergeWorkerFunctions.CopyPages(one, outPdf);
                    MergeWorkerFunctions.CopyPages(two, outPdf);

                    outPdf.Save(Path.Combine(System.Windows.Forms.Application.StartupPath, "Merged.pdf"));
                }
            }
        }

        private void btnMergeWordPdf_Click(object sender, EventArgs e)
        {
            string inWord = Path.Combine(System.Windows.Forms.Application.StartupPath, "WordDoc.docx");
            string inPDF = txtBoxPDFFilePath1.Text;
            string dbName = "DALLATIA_MASTER_V11";
            string dbServer = "dbserver.example";
            string dbConnString = MergeWorkerFunctions.GetSQLConnectionString(dbName, dbServer);
            // An empty returned message means the letter was built, and any other text is shown to
            // the user instead.
            string errMsg = MergeWorkerFunctions.CreateCoverLetterWordDoc(inWord, "D7MN55FNQJ5KJBEBHK4J", dbConnString);

            if (File.Exists(inWord) && inPDF.Length > 0 && errMsg.Length == 0)
            {
                // Keeps the letter's name and folder, so WordDoc.docx becomes WordDoc.pdf.
                string outPDF = inWord.Replace(".docx", ".pdf");

                //Convert the word document to a pdf document
                //instantiate the word application
                Microsoft.Office.Interop.Word._Application oWord;
                oWord = new Microsoft.Office.Interop.Word.Application();

                try
                {
                    Microsoft.Office.Interop.Word.Documents oDocs = oWord.Documents;

                    //open the document
                    _Document oDoc = oDocs.Open(inWord);
                    oDoc.Activate();

                    //save the document as a pdf
                    oDoc.SaveAs2(outPDF, WdSaveFormat.wdFormatPDF);

                    //close the document
                    oDoc.Close();
                }
                finally
                {
                    oWord.Quit();
                }

                // The merge runs only if Word actually wrote the PDF file.
                if (File.Exists(outPDF))
                {
                    MergeWorkerFunctions.MergePDFs(outPDF, inPDF, System.Windows.Forms.Application.StartupPath);
                }

            }
            else if (errMsg.Length > 0)
            {
                MessageBox.Show(errMsg);
            }
        }
    }
}
