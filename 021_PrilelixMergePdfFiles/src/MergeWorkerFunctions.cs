/*
 * The work behind Form1's buttons. Copies the pages of one PDF into another, merges two PDF files
 * into Merged.pdf, builds the SQL Server connection string and writes the cover letter Word file
 * from the letter's lines in the database (table CoverLetterLines, see CoverLetter.sql).
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;

namespace PrilelixMergePdfFiles
{
    public static class MergeWorkerFunctions
    {
        /// <summary>
        /// Appends every page of from, in order, to the end of to. from must be opened for import.
        /// </summary>
        public static void CopyPages(PdfDocument from, PdfDocument to)
        {
            for (int i = 0; i < from.PageCount; i++)
            {
                to.AddPage(from.Pages[i]);
            }
        }

        /// <summary>
        /// Writes Merged.pdf in outFolder: the pages of pdf1, then the pages of pdf2.
        /// </summary>
        public static void MergePDFs(string pdf1, string pdf2, string outFolder)
        {
            using (PdfDocument one = PdfReader.Open(pdf1, PdfDocumentOpenMode.Import))
            using (PdfDocument two = PdfReader.Open(pdf2, PdfDocumentOpenMode.Import))
            using (PdfDocument outPdf = new PdfDocument())
            {
                CopyPages(one, outPdf);
                CopyPages(two, outPdf);

                outPdf.Save(Path.Combine(outFolder, "Merged.pdf"));
            }
        }

        /// <summary>
        /// Connection string for the given database on the given server, with Windows authentication.
        /// </summary>
        public static string GetSQLConnectionString(string database, string server)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.DataSource = server;
            builder.InitialCatalog = database;
            builder.IntegratedSecurity = true;

            return builder.ConnectionString;
        }

        /// <summary>
        /// Reads the lines of the letter with the given id and writes them, one paragraph each, to a
        /// new Word file at docxPath. Returns an empty string when the file was written, otherwise
        /// the message to show the user.
        /// </summary>
        public static string CreateCoverLetterWordDoc(string docxPath, string id, string connString)
        {
            List<string> letterLines = new List<string>();

            try
            {
                using (SqlConnection conn = new SqlConnection(connString))
                using (SqlCommand cmd = new SqlCommand("SELECT LineText FROM CoverLetterLines WHERE LetterID = @LetterID ORDER BY LineNumber", conn))
                {
                    cmd.Parameters.Add("@LetterID", SqlDbType.VarChar, 20).Value = id;
                    conn.Open();

                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            letterLines.Add(reader.GetString(0));
                        }
                    }
                }

                if (letterLines.Count == 0)
                {
                    return "No cover letter found for " + id + ".";
                }

                using (WordprocessingDocument wordDoc = WordprocessingDocument.Create(docxPath, WordprocessingDocumentType.Document))
                {
                    Body body = new Body();

                    foreach (string line in letterLines)
                    {
                        body.Append(new Paragraph(new Run(new Text(line) { Space = SpaceProcessingModeValues.Preserve })));
                    }

                    wordDoc.AddMainDocumentPart().Document = new Document(body);
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }

            return "";
        }
    }
}
