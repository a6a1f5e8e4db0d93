/*
 * Chooses between saving output to a PDF file and printing it.
 */
namespace PelneRix.PdfUtility
{
  public enum OutputMode
  {
    SaveToPDF,
    Print
  }
}
