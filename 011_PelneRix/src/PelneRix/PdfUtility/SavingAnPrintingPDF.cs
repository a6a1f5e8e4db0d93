/*
 * Renders a WPF element to PDF or to the printer, splitting it across pages when it is taller than
 * the chosen paper. The constructor does all the work: it hosts the element in a paper-sized
 * FixedPage, flattens the visual tree into a list in tree order, records visibility, scroll viewer
 * and tag state, and scales the element to the paper width. It then either outputs the element
 * whole or paginates it by collapsing and re-showing tree nodes page by page. Each finished page
 * goes through AddToQueue into a PdfDocument or a list of temporary XPS files, which are saved, or
 * merged and printed, at the end. A finally block restores the element and deletes temporary
 * files, and any exception is stored in ErrorMessage rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;

using Microsoft.Win32;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PdfSharp.Xps;

namespace PelneRix.PdfUtility
{
    /// <summary>
    /// Paper sizes in inches; the SavingAnPrintingPDF constructor multiplies each dimension by
    /// DIUPerInch, so Letter becomes 816 by 1056 device-independent units.
    /// </summary>
    public class MSPageSize
    {
        /// <summary>
        /// Holds the size given to the constructor, in the same inch units as the presets.
        /// </summary>
        public Size CustomSize;

        public MSPageSize(double width, double height) => CustomSize = new Size(width, height);

        public static readonly Size Letter = new Size(8.5, 11);

        public static readonly Size Legal = new Size(8.5, 14);

        public static readonly Size A4 = new Size(8.268, 11.693);

        public static readonly Size A5 = new Size(5.83, 8.27);

    }

    /// <summary>
    /// All output happens inside the constructor, and exceptions from its body are caught there, so
    /// callers check ErrorMessage afterwards to learn whether it failed.
    /// </summary>
    public class SavingAnPrintingPDF
    {
        /// <summary>
        /// Tag marker: a non-ScrollViewer node whose string Tag contains this text is kept on one
        /// page during pagination when it fits.
        /// </summary>
        public const string KeepTogether = nameof(KeepTogether);

        /// <summary>
        /// Tag marker: a visible node whose Tag contains this text ends the current page during
        /// pagination, and the node itself is collapsed so it is not printed.
        /// </summary>
        public const string PageBreak = nameof(PageBreak);

        /// <summary>
        /// Paginate if needed the content. User provided information.
        /// </summary>

        public bool YesPaginate; //user value

        /// <summary>
        /// Margin in DIU given to both the FixedPage and the element; four times this value is
        /// added to the element width when the fit-to-width scale is computed.
        /// </summary>
        public int MarginForPrint = 10;

        /// <summary>
        /// Paper width in DIU, fixed by the constructor from the inch size it receives.
        /// </summary>
        public readonly double SelectedPaperWidth;

        /// <summary>
        /// Paper height in DIU; every pagination check compares the element's DesiredSize.Height
        /// against it.
        /// </summary>
        public readonly double SelectedPaperHeight;

        /// <summary>
        /// Read by the constructor body after field initialisation, so changing it later does not
        /// alter the stored paper size.
        /// </summary>
        public int DIUPerInch = 96;

        /// <summary>
        /// Decides both the constructor's final output and where AddToQueue sends each page.
        /// </summary>
        public OutputMode SelectedMode;

        /// <summary>
        /// Stays empty on success; otherwise holds the message of the exception that stopped
        /// preparation, output or restoration.
        /// </summary>
        public string ErrorMessage = string.Empty;

        /// <summary>
        /// Paths of per-page temporary XPS files, in page order; created on first use by
        /// AddToXpsQueue and deleted in the constructor's finally block.
        /// </summary>
        private List<string> PagesForPrinting;  //Only for XPS printing, this must be at sync with the Visuals to paginate.


        /// <summary>
        /// Each queued page renders this whole FixedPage, so what appears on a page depends only on
        /// which descendants are visible at that moment.
        /// </summary>
        private readonly FixedPage _TheFixedPage;

        /// <summary>
        /// Created on first use by AddToPdfQueue, which appends one page per call; saved once after
        /// pagination ends.
        /// </summary>
        private PdfDocument PdfDocument;  //This must be at sync with the Visuals to paginate.
        /// <summary>
        /// Path.GetTempFileName creates an empty file here; it is reused as the scratch PDF for
        /// every page and as the merged XPS file for printing, and deleted in finally.
        /// </summary>
        private readonly string TempFile = Path.GetTempFileName();
        /// <summary>
        /// Static, so all instances and the static export helpers share it; each construction
        /// overwrites it, and GetFileFullName shows a save dialog only while it is null or
        /// whitespace.
        /// </summary>
        private static string _OutputNameNoExtension;

        /// <summary>
        /// Indices into the flattened node list, ascending; entries are removed as pagination deals
        /// with each keep-together block.
        /// </summary>
        private readonly List<int> _IndexOf_KeepTogether = new List<int>();  //This must be at sync with the Visuals to paginate.
        /// <summary>
        /// Indices into the flattened node list, ascending; the sequential pagination loop removes
        /// each entry once it has ended a page.
        /// </summary>
        private readonly List<int> _IndexOf_PageBreaks = new List<int>();  //This must be at sync with the Visuals to paginate.

        /// <summary>
        /// Nodes that were Hidden before printing, set back to Hidden afterwards.
        /// </summary>
        private readonly List<FrameworkElement> OriginalHiddenItems = new List<FrameworkElement>();   //Items to restore to original state.
        /// <summary>
        /// Visible nodes other than ScrollBars; pagination collapses many of them, so each is set
        /// back to Visible.
        /// </summary>
        private readonly List<FrameworkElement> OriginalVisibleItems = new List<FrameworkElement>();  //Items to restore to original state.
        /// <summary>
        /// One snapshot per ScrollViewer, because PrepareForPrint changes their sizes and scroll
        /// bar settings.
        /// </summary>
        private readonly List<ScrollViewerInfoClass> OriginalScrollViewerInfo = new List<ScrollViewerInfoClass>();  //Items to restore to original state.
        private Transform OriginalScale;    //Item to restore to original state.
        private Thickness OriginalMargins;   //Item to restore to original state.

        /// <summary>
        /// First, modification are made to the element, then, it is sent as visual output according the mode.
        /// This does restore the original state
        /// </summary>
        /// <param name="elementToUse"></param>
        /// <param name="pageSize"></param>
        /// <param name="mode"></param>
        /// <param name="outputFileNameNoExt"></param>
        /// <param name="paginate"></param>
        public SavingAnPrintingPDF(FrameworkElement elementToUse,Size pageSize, OutputMode mode, string outputFileNameNoExt = null, bool paginate = true)
        {
            // Inches to DIU, e.g. an A4 width of 8.268 × 96 ≈ 793.7.
            SelectedPaperWidth = DIUPerInch * pageSize.Width;
            SelectedPaperHeight = DIUPerInch * pageSize.Height;

            // Stored before any output so GetFileFullName can use it; null or whitespace means the
            // user is asked for a file name.
            _OutputNameNoExtension = outputFileNameNoExt;
            SelectedMode = mode;
            try
            {
                // The inner try/finally restores state even when output fails, and the outer catch
                // also captures exceptions raised during that restoration.
                try
                {
                // Thrown inside the try, so a null element ends up as ErrorMessage instead of
                // escaping the constructor.
                if (elementToUse == null)
                    throw new ArgumentException("Parameter cannot be null.", nameof(elementToUse));
                OriginalScale = elementToUse.LayoutTransform;
                OriginalMargins = elementToUse.Margin;

                // WrapWithFixedPage measures and arranges the page, so DesiredSize is current for
                // the size check that follows.
                elementToUse.UpdateLayout();
                _TheFixedPage = WrapWithFixedPage(elementToUse);

                // Elements under 9 DIU in either dimension are rejected.
                if (elementToUse.DesiredSize.Height < 9 || elementToUse.DesiredSize.Width < 9)
                    throw new ArgumentException("The size is not valid.", nameof(elementToUse));

                // The flat list is in tree order, with each ancestor before its descendants; every
                // index in the pagination lists refers to it.
                List<FrameworkElement> allNodes = new List<FrameworkElement>();
                GetElements(ref allNodes, elementToUse);

                // Must run before pagination, because it fills the page-break and keep-together
                // index lists and applies the fit-to-width scale.
                elementToUse = PrepareForPrint(elementToUse, allNodes);

                // Any page-break tag forces pagination even when paginate is false.
                YesPaginate = (_IndexOf_PageBreaks.Count > 0) | paginate;
                // Pagination only happens when the scaled element is taller than the paper;
                // otherwise it is output in one piece and the tags have no effect.
                if(YesPaginate && (elementToUse.DesiredSize.Height > SelectedPaperHeight))
                {
                    PaginateBySizeAnPageBreakAnKeepTogether(elementToUse, allNodes);

                    if (SelectedMode == OutputMode.SaveToPDF)
                    {
                        // The file name is requested only after every page has been built.
                        string tempPath = GetFileFullName(".pdf", "PDF Documents (.pdf)|*.pdf");
                        PdfDocument?.Save(tempPath);
                    }
                    else if (SelectedMode == OutputMode.Print)
                    {
                        // PrintXpsList merges the per-page XPS files into TempFile and prints the
                        // result.
                        if (PagesForPrinting != null)
                            PrintXpsList(TempFile, PagesForPrinting);
                    }
                }
                else
                {
                    // A mode other than SaveToPDF or Print produces no output.
                    switch (SelectedMode)
                    {
                        case OutputMode.SaveToPDF:
                            ExportVisualAsPdf(elementToUse);
                            break;
                        case OutputMode.Print:
                            MicrosoftPrint(elementToUse);
                            break;
                    }
                }
                }
                finally
                {
                // Removing the children releases the element from the FixedPage that became its
                // parent in WrapWithFixedPage.
                _TheFixedPage?.Children.Clear();
                if (elementToUse != null)
                {
                    elementToUse.LayoutTransform = OriginalScale; //Restoring the original
                    elementToUse.Margin = OriginalMargins;
                }

                // Pagination leaves nodes Collapsed or Visible, so the recorded original
                // visibilities are reapplied.
                foreach (var hiddenItemInfo in OriginalHiddenItems)
                    hiddenItemInfo.Visibility = Visibility.Hidden;

                foreach (var item in OriginalVisibleItems)
                    item.Visibility = Visibility.Visible;

                // Undoes the size and scroll bar changes PrepareForPrint made to each
                // ScrollViewer.
                foreach (var item in OriginalScrollViewerInfo)
                {
                    item.ScrollViewerReference.Width = item.WidthAnHeight.Width;
                    item.ScrollViewerReference.Height = item.WidthAnHeight.Height;
                    item.ScrollViewerReference.MaxWidth = item.MaxWidthAnHeight.Width;
                    item.ScrollViewerReference.MaxHeight = item.MaxWidthAnHeight.Height;
                    item.ScrollViewerReference.VerticalScrollBarVisibility = item.VerticalState;
                    item.ScrollViewerReference.HorizontalScrollBarVisibility = item.HorizontalState;
                }

                if (!string.IsNullOrEmpty(TempFile) && File.Exists(TempFile))
                    File.Delete(TempFile);

                // PrintXpsList has already closed these files, so they can be deleted here.
                if (PagesForPrinting != null)
                    for (int i = 0; i < PagesForPrinting.Count; i++)
                    {
                        File.Delete(PagesForPrinting[i]);
                    }
                }
            }
            catch (Exception ex)
            {
                // Argument checks, rendering and restoration failures all end here, so callers
                // learn of them only through ErrorMessage.
                ErrorMessage = ex.Message;
            }
        }

        /// <summary>
        /// Combines the document sequences of several XPS files into one XPS file at newFile and
        /// sends it to the print dialog; with one file per page, pages print in list order.
        /// </summary>
        public static void PrintXpsList(string newFile, List<string> xpsDocuments)
        {

            // Removed first so the package at newFile is created fresh rather than opened from an
            // earlier file.
            if (File.Exists(newFile))
                File.Delete(newFile);

            var xpsD = new XpsDocument(newFile, FileAccess.ReadWrite);
            var xw = XpsDocument.CreateXpsDocumentWriter(xpsD);

            // Create a FixedDocumentSequence to contain the XPS pages
            var fds = new FixedDocumentSequence();
            foreach (string xpsStr in xpsDocuments)
            {
                var xpsD2 = new XpsDocument(xpsStr, FileAccess.Read);
                foreach (var fdocRef in xpsD2.GetFixedDocumentSequence().References)
                {
                    // Copying the base URI lets the relative Source resolve against the source
                    // package; GetDocument(true) loads the FixedDocument now, and SetDocument
                    // attaches it to the new reference.
                    var newFdocRef = new DocumentReference
                    {
                        Source = fdocRef.Source
                    };
                    (newFdocRef as IUriContext).BaseUri = (fdocRef as IUriContext).BaseUri;
                    FixedDocument fdoc = newFdocRef.GetDocument(true);
                    newFdocRef.SetDocument(fdoc);

                    fds.References.Add(newFdocRef);
                }
                xpsD2.Close();  //Cannot call xpsD2.Dispose()
            }

            // Writes the merged sequence into newFile, then prints by reading the sequence back
            // from that same package.
            xw.Write(fds);
            MicrosoftPrint(xpsD.GetFixedDocumentSequence().DocumentPaginator);
            xpsD.Close();  //Cannot call xpsD.Dispose()
        }

        /// <summary>
        /// Prints only when the dialog returns true; on cancel nothing is sent.
        /// </summary>
        public static void MicrosoftPrint(Visual visual)
        {
            PrintDialog printDialog = new PrintDialog();
            var result = printDialog.ShowDialog();
            if (result == true)
                printDialog.PrintVisual(visual, "Document to print");
        }
        /// <summary>
        /// Same as the Visual overload, but prints a paginated document page by page.
        /// </summary>
        public static void MicrosoftPrint(DocumentPaginator documentPaginator)
        {
            PrintDialog printDialog = new PrintDialog();
            var result = printDialog.ShowDialog();
            if (result == true)
                printDialog.PrintDocument(documentPaginator, "Document to print");
        }

        /// <summary>
        /// Writes the visual as XPS into an in-memory package and hands that to the PdfSharp XPS
        /// converter; passing tempPath skips the dialog, which is how AddToPdfQueue renders single
        /// pages.
        /// </summary>
        public static void ExportVisualAsPdf(Visual visual, string tempPath = null)
        {
            string fileName = tempPath ?? GetFileFullName(".pdf", "PDF Documents (.pdf)|*.pdf");
            // A null name means the save dialog was cancelled.
            if (fileName == null) return;
            using (MemoryStream ms = new MemoryStream())
            {
                
                var package = System.IO.Packaging.Package.Open(ms, FileMode.Create);
                XpsDocument xpsDocument = new XpsDocument(package);
                XpsDocumentWriter xw = XpsDocument.CreateXpsDocumentWriter(xpsDocument);
                xw.Write(visual);

                // Both must be closed so the package content is flushed into the stream before the
                // converter reads it.
                xpsDocument.Close();
                package.Close();

                PdfSharp.Xps.XpsConverter.Convert(PdfSharp.Xps.XpsModel.XpsDocument.Open(ms), fileName, 0);
            } 
        }

        /// <summary>
        /// Writes the visual straight to an XPS file the user picks, or does nothing if the dialog
        /// is cancelled.
        /// </summary>
        public static void ExportVisualAsXps(Visual visual)
        {
            string fileName = GetFileFullName(".xps", "XPS Documents (.xps)|*.xps");
            if (fileName == null) return;
            XpsDocument doc = new XpsDocument(fileName, FileAccess.Write);
            XpsDocument.CreateXpsDocumentWriter(doc).Write(visual);
            doc.Close();
        }

        /// <summary>
        /// Same as ExportVisualAsXps, but for a FixedDocument, so all of its pages are written.
        /// </summary>
        public static void ExportFixedDocumentAsXps(FixedDocument fixedDocument)
        {
            string fileName = GetFileFullName(".xps", "XPS Documents (.xps)|*.xps");
            if (fileName == null) return;
            XpsDocument doc = new XpsDocument(fileName, FileAccess.Write);
            XpsDocument.CreateXpsDocumentWriter(doc).Write(fixedDocument);
            doc.Close();
        }

        /// <summary>
        /// Depth-first and pre-order: each FrameworkElement is added before its descendants, so
        /// every ancestor has a lower index than its descendants. Visuals that are not
        /// FrameworkElements are left out of the list, but their children are still visited.
        /// </summary>
        public static void GetElements(ref List<FrameworkElement> frameworkElements, Visual myVisual)
        {
            
            for ( int i = 0; i < VisualTreeHelper.GetChildrenCount(myVisual); i++)
            {
                Visual visualChild = VisualTreeHelper.GetChild(myVisual, i) as Visual;
                if (visualChild is FrameworkElement fe)
                {
                    frameworkElements.Add(fe);
                }

                GetElements(ref frameworkElements, visualChild);
            }
        }


        /// <summary>
        /// Must be measured before add to fix pafe
        /// </summary>
        /// <param name="fixedDocument"></param>
        public static void PrintFixedDocument(FixedDocument fixedDocument)
        {
            MicrosoftPrint(fixedDocument.DocumentPaginator);
        }

        public static void ExportFixedDocumentAsPdf(FixedDocument fixedDocument)
        {
            // Same in-memory XPS-to-PDF conversion as ExportVisualAsPdf, always asking for or
            // using the stored file name.
            string fileName = GetFileFullName(".pdf", "PDF Documents (.pdf)|*.pdf");
            if (fileName == null) return;
            using (MemoryStream ms = new MemoryStream())
            {
                var package = System.IO.Packaging.Package.Open(ms, FileMode.Create);
                XpsDocument xpsDocument = new XpsDocument(package);
                XpsDocumentWriter xw = XpsDocument.CreateXpsDocumentWriter(xpsDocument);
                xw.Write(fixedDocument);

                xpsDocument.Close();
                package.Close();

                PdfSharp.Xps.XpsConverter.Convert(PdfSharp.Xps.XpsModel.XpsDocument.Open(ms), fileName, 0);
            }
        }

        /// <summary>
        /// Only for paginated element
        /// </summary>
        /// <param name="fixedPages"></param>
        /// <returns></returns>
        public static FixedDocument GetFixedDocument(FixedPage[] fixedPages)
        {
            // Each page is wrapped in a PageContent through IAddChild, keeping the array order.
            FixedDocument document = new FixedDocument();
            foreach (var fixedPage in fixedPages)
            {
                PageContent pageContent = new PageContent();
                (pageContent as System.Windows.Markup.IAddChild).AddChild(fixedPage);
                document.Pages.Add(pageContent);
            }

            return document;
        }

        private FrameworkElement PrepareForPrint(FrameworkElement element, List<FrameworkElement> allNodes)
        {
            // Recorded again here with the same values as in the constructor, because the element
            // has not been changed before this point.
            OriginalScale = element.LayoutTransform;
            OriginalMargins = element.Margin;
            for (int i = 0; i < allNodes.Count; i++)
            {
                // ScrollBars are left out of the visible list, so they are not forced back to
                // Visible afterwards.
                if (allNodes[i].Visibility == Visibility.Visible && !(allNodes[i] is ScrollBar))
                {
                    OriginalVisibleItems.Add(allNodes[i]);
                }
                else if (allNodes[i].Visibility == Visibility.Hidden)
                {
                    OriginalHiddenItems.Add(allNodes[i]);
                }

                if (allNodes[i] is ScrollViewer scrollViewer)
                {
                    OriginalScrollViewerInfo.Add(new ScrollViewerInfoClass
                    {
                        ScrollViewerReference = scrollViewer,
                        WidthAnHeight = new Size(scrollViewer.Width, scrollViewer.Height),
                        MaxWidthAnHeight = new Size(scrollViewer.MaxWidth, scrollViewer.MaxHeight),
                        VerticalState = scrollViewer.VerticalScrollBarVisibility,
                        HorizontalState = scrollViewer.HorizontalScrollBarVisibility
                    });
                    if (scrollViewer.Content is FrameworkElement scrollViewerChild)
                    {
                        // A viewer whose height differs from its content's is given automatic
                        // size, with MaxHeight set to the content height, so the full content can
                        // appear on paper.
                        if(scrollViewer.DesiredSize.Height != scrollViewerChild.DesiredSize.Height)
                        {
                            scrollViewer.Height = double.NaN;
                            scrollViewer.Width = double.NaN;
                            scrollViewer.MaxHeight = scrollViewerChild.DesiredSize.Height;
                        }
                    }
                    // Disabled so no scroll bars are drawn on the printed page.
                    scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                    scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                }else
                {
                    // KeepTogether is tested first, so a tag containing both markers counts only
                    // as KeepTogether; page breaks are recorded only for visible nodes. Because i
                    // rises, both index lists come out ascending.
                    if (allNodes[i].Tag is string tag)
                    {
                        if (!string.IsNullOrEmpty(tag))
                        {
                            if (tag.Contains(KeepTogether))
                            {
                                if (!_IndexOf_KeepTogether.Contains(i))
                                    _IndexOf_KeepTogether.Add(i);
                            }
                            else if (tag.Contains(PageBreak) && allNodes[i].Visibility == Visibility.Visible && !_IndexOf_PageBreaks.Contains(i))
                            {
                                _IndexOf_PageBreaks.Add(i);
                            }
                        }
                    }
                }
            }
            element.Margin = new Thickness(MarginForPrint);

            //Finaly adjusting the scale if broader than paper width
            element.InvalidateMeasure();
            // Measuring with unlimited space gives the element's natural size, margin included,
            // before the paper-width check.
            element.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
            element.Arrange(new Rect(0, 0, element.DesiredSize.Width, element.DesiredSize.Height));
            element.UpdateLayout();
            // Example: Letter width 816 and a desired width of 1200 give 816 / (1200 + 40) ≈
            // 0.658. After this, DesiredSize includes the transform, so later height checks use
            // scaled heights.
            if (element.DesiredSize.Width > SelectedPaperWidth)
            {
                double margin = MarginForPrint * 4;
                double scale = SelectedPaperWidth / (element.DesiredSize.Width + margin);  //Just a resize to page width constaint.
                ScaleTransform st = new ScaleTransform(scale, scale);

                element.LayoutTransform = st;
                element.UpdateLayout();
            }
            return element;
        }

        /// <summary>
        /// Builds pages by toggling node visibility: thisTime holds the indices on the page being
        /// built, and nextTime holds collapsed indices still waiting. A backward pass collapses
        /// nodes until the rest fits, along with everything after the first page break.
        /// Keep-together blocks split by that cut move whole to nextTime. Pending nodes are then
        /// shown again in tree order, and a page is emitted whenever the next node would overflow
        /// or a page break is reached.
        /// </summary>
        private void PaginateBySizeAnPageBreakAnKeepTogether(FrameworkElement elementToPrint, List<FrameworkElement> allNodes)
        {




            if (elementToPrint != null)
            {
                List<int> thisTime = new List<int>();
                List<int> nextTime = new List<int>();
                // Emits the current page, drops its nodes from nextTime, then collapses them so
                // they do not repeat; a node stays visible if any pending node is its descendant,
                // since collapsing it would hide them. Returns 0 so callers can reset the loop
                // index.
                int localAddToQueue()
                {
                    elementToPrint.UpdateLayout();
                    AddToQueue(_TheFixedPage);  //Has a recall inside for large elementToPrint sizes.

                    foreach (var item in thisTime)
                        nextTime.Remove(item);


                    foreach (var item in thisTime)
                    {
                        var curNode = allNodes[item];
                        if (curNode.Visibility == Visibility.Visible && NotAnAncestorOfList(nextTime, curNode, allNodes))
                            allNodes[item].Visibility = Visibility.Collapsed;
                    }

                    thisTime.Clear();
                    return 0;
                }


                //Pagination first
                int limit = _IndexOf_PageBreaks.Count > 0 ? _IndexOf_PageBreaks[0] : allNodes.Count ;

                // Walking backwards collapses later content and descendants before earlier content
                // and ancestors. Example: with nodes 0 to 9 that fit only once 7, 8 and 9 are
                // gone, nodes 9, 8 and 7 go to nextTime and nodes 6 to 0 go to thisTime.
                for (int i = allNodes.Count - 1; i >= 0; i--)
                {
                    elementToPrint.UpdateLayout();
                    if (elementToPrint.DesiredSize.Height <= SelectedPaperHeight && i <= limit)
                    {
                        // The first page-break node is collapsed here without being queued; the
                        // page-break step after the first page may queue it later.
                        if (limit == i)
                        {
                            allNodes[i].Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            thisTime.Add(i);
                        }
                    }
                    else
                    {
                        if (allNodes[i].Visibility == Visibility.Visible)
                        {
                            // Zero-height nodes are neither collapsed nor queued, since hiding
                            // them would not reduce the height.
                            if (allNodes[i].DesiredSize.Height > 0)
                            {
                                allNodes[i].Visibility = Visibility.Collapsed; //This will render a smaler DesiredSize
                                nextTime.Add(i);
                            }
                        }
                    }
                }

                if (_IndexOf_KeepTogether.Count > 0)
                {
                    bool foundAnUncollapsedHierachicalChild = false;
                    // A keep-together node on the first page with any descendant in nextTime is
                    // moved entirely to nextTime, together with its visible, non-empty
                    // descendants.
                    for (int i = _IndexOf_KeepTogether.Count - 1; i >= 0; i--)  //Keep togther can have much smaler size than PageBreak
                    {
                        if (thisTime.Contains(_IndexOf_KeepTogether[i]))
                        {
                            List<int> chilnodes = GetChildrenNodes(allNodes[_IndexOf_KeepTogether[i]], allNodes);
                            foreach (var item in chilnodes)   //Manual tagging by the user may not work
                                if (nextTime.Contains(item))
                                {
                                    foundAnUncollapsedHierachicalChild = true;
                                    break;
                                }

                            if (foundAnUncollapsedHierachicalChild)
                            {
                                foundAnUncollapsedHierachicalChild = false;
                                thisTime.Remove(_IndexOf_KeepTogether[i]);
                                nextTime.Add(_IndexOf_KeepTogether[i]);
                                allNodes[_IndexOf_KeepTogether[i]].Visibility = Visibility.Collapsed;
                                foreach (var item in chilnodes)   //Manual tagging by the user may not work
                                    if (thisTime.Contains(item) && (allNodes[item].Visibility == Visibility.Visible) && allNodes[item].DesiredSize.Height > 0)
                                    {
                                        thisTime.Remove(item);
                                        nextTime.Add(item);
                                    }
                            }
                            else
                            {
                                // The block lies wholly on the first page, so it needs no further
                                // handling.
                                _IndexOf_KeepTogether.RemoveAt(i);
                            }
                        }
                        else
                        {
                            if(!nextTime.Contains(_IndexOf_KeepTogether[i])) nextTime.Add(_IndexOf_KeepTogether[i]);   //Keep togther cannot be collapsed by it self
                        }
                    }
                }

                // Sorting restores tree order, because the backward pass and the keep-together
                // moves add indices out of order.
                nextTime.Sort();
                localAddToQueue();

                // Queues every page break at or after the first pending node so the sequential
                // loop can stop a page there.
                if (nextTime.Count > 0 && _IndexOf_PageBreaks.Count > 0)
                {
                    bool differentVal = false;
                    foreach (var item in _IndexOf_PageBreaks)
                    {
                        if(item >= nextTime[0])
                            if(!nextTime.Contains(item))
                            {
                                nextTime.Add(item);
                                differentVal = true;
                            }
                    }

                    if (differentVal)
                        nextTime.Sort();
                }

                //Sequencial lopping the remaining
                for (int i = 0; i < nextTime.Count;) //Everythin inside this for depends on i as an incremental variable
                {
                    int val = nextTime[i];
                    

                    // The page-break node is collapsed and counted as placed, so the page is
                    // emitted right away without it.
                    if (_IndexOf_PageBreaks.Contains(val))
                    {
                        _IndexOf_PageBreaks.Remove(val);
                        thisTime.Add(val);
                        allNodes[val].Visibility = Visibility.Collapsed;
                        
                        i = localAddToQueue();
                    }else
                    {
                        // The block is tried once as a whole: its pending descendants are shown at
                        // the same time, and the height is checked.
                        if (_IndexOf_KeepTogether.Contains(val))
                        {
                            _IndexOf_KeepTogether.Remove(val);
                            List<int> makeVisible = MakeAllChildrenVisible(allNodes[val], nextTime, allNodes);
                            elementToPrint.UpdateLayout();
                            
                            // If the block overflows, it and its descendants are collapsed again
                            // and the current page is emitted. Because it has left the
                            // keep-together list, the next visit treats it as an ordinary node.
                            if (elementToPrint.DesiredSize.Height > SelectedPaperHeight)
                            {
                                allNodes[val].Visibility = Visibility.Collapsed;
                                foreach (var item in makeVisible)
                                {
                                    allNodes[item].Visibility = Visibility.Collapsed;
                                }
                                i = localAddToQueue();

                                continue;
                            }
                            else
                            {
                                thisTime.Add(val);
                                thisTime.AddRange(makeVisible);
                            }
                        }
                        // Ordinary case: a collapsed node is shown and the layout is updated so
                        // the height check sees it.
                        if (allNodes[val].Visibility == Visibility.Collapsed)
                        {
                            allNodes[val].Visibility = Visibility.Visible;
                            elementToPrint.UpdateLayout();
                        }
                        else
                        {
                            // Pending nodes that are already visible, such as descendants shown
                            // with a keep-together block, are skipped.
                            ++i;
                            continue;
                        }
                        
                        // The thisTime.Count guard accepts a node taller than the paper onto an
                        // empty page, so the loop does not retry it forever.
                        if (elementToPrint.DesiredSize.Height > SelectedPaperHeight && thisTime.Count > 0)
                        {
                            allNodes[val].Visibility = Visibility.Collapsed;
                            i = localAddToQueue();
                        }
                        else
                        {
                            thisTime.Add(val);
                            ++i;
                        }
                    }
                    
                }
                // Whatever is still visible has not been emitted yet; it becomes the last page
                // unless it measures 8 DIU or less.
                if(elementToPrint.DesiredSize.Height > 8)
                    AddToQueue(_TheFixedPage);  //This is because XPS /Docs does not support partial sections, we do need the last
            }
        }

        /// <summary>
        /// Shows every pending node that lies under the keep-together node and returns their
        /// indices; the keep-together node's own visibility is left unchanged.
        /// </summary>
        private List<int> MakeAllChildrenVisible(FrameworkElement keepTogether, List<int> keepingList, List<FrameworkElement> allNodes)
        {
            List<int> result = new List<int>();
            foreach (var item in keepingList)
            {
                if (keepTogether.IsAncestorOf(allNodes[item]))
                {
                    allNodes[item].Visibility = Visibility.Visible;
                    result.Add(item);
                }
            }
            return result;
        }
        /// <summary>
        /// Finds descendants at any depth by testing IsAncestorOf against every node, so each call
        /// scans the whole list.
        /// </summary>
        private List<int> GetChildrenNodes(FrameworkElement keepTogether, List<FrameworkElement> allNodes)
        {

            List<int> keepingList = new List<int>();
            for (int i = 0; i < allNodes.Count; i++)
            {
                if (keepTogether.IsAncestorOf(allNodes[i]))
                {
                    keepingList.Add(i);
                }
            }

            return keepingList;
        }

        /// <summary>
        /// Returns true when targetItem has no descendant among the listed indices, including when
        /// the list is null or empty.
        /// </summary>
        private bool NotAnAncestorOfList(List<int> keepingList, FrameworkElement targetItem, List<FrameworkElement> frameworkElements)
        {
            bool foundAnUncollapsedHierachicalChild = true;
            if (keepingList != null && keepingList.Count > 0)  //Pending nodes only
            {
                for (int i = 0; i < keepingList.Count; i++)
                {
                    if (targetItem.IsAncestorOf(frameworkElements[keepingList[i]]))
                    {
                        foundAnUncollapsedHierachicalChild = false;
                        break;
                    }
                }

            }

            return foundAnUncollapsedHierachicalChild;
        }
        
        /// <summary>
        /// Returns the stored name, or the dialog choice, with its extension replaced by
        /// defaultExt; for example "report" with ".pdf" gives "report.pdf". Returns null when the
        /// dialog is cancelled.
        /// </summary>
        private static string GetFileFullName(string defaultExt, string filter)
        {
            if (string.IsNullOrWhiteSpace(_OutputNameNoExtension))
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog
                {
                    DefaultExt = defaultExt,
                    Filter = filter
                };
                if (saveFileDialog.ShowDialog() != true) return null;
                return Path.ChangeExtension(saveFileDialog.FileName, defaultExt);
            }
            return Path.ChangeExtension(_OutputNameNoExtension, defaultExt);
        }

        /// <summary>
        /// Dispatches on SelectedMode; in any other mode the page is discarded.
        /// </summary>
        private void AddToQueue(FixedPage element,bool addToTop = false)
        {
            if (SelectedMode == OutputMode.SaveToPDF)
            {
                AddToPdfQueue(element, addToTop);
            }
            else if(SelectedMode == OutputMode.Print)
            {
                AddToXpsQueue(element, addToTop);
            }
        }
        /// <summary>
        /// Renders the FixedPage into TempFile, overwriting the previous page, then imports its
        /// first page. Opening in Import mode is what lets PdfSharp add that page to a different
        /// document.
        /// </summary>
        private void AddToPdfQueue(FixedPage element, bool addToTop = false)
        {
            if (PdfDocument == null) PdfDocument = new PdfDocument();

            ExportVisualAsPdf(element,TempFile);
            PdfPage page = PdfReader.Open(TempFile, PdfDocumentOpenMode.Import).Pages[0];
            if(addToTop )
            {
                PdfDocument.InsertPage(0,page);
            }
            else
            {
                PdfDocument.AddPage(page);
            }
        }

        private void AddToXpsQueue(FixedPage element, bool addToTop = false)
        {
            // Each page gets its own temporary file because TempFile is kept for the merged print
            // file.
            string filePath = Path.GetTempFileName();
            XpsDocument doc = new XpsDocument(filePath, FileAccess.Write);
            XpsDocument.CreateXpsDocumentWriter(doc).Write(element);
            doc.Close();
            if (PagesForPrinting == null) PagesForPrinting = new List<string>();
            if (addToTop)
            {
                PagesForPrinting.Insert(0,filePath);
            }
            else
            {
                PagesForPrinting.Add(filePath);
            }
        }

        /// <summary>
        /// Adds the element as the page's child and runs measure and arrange at paper size, so
        /// DesiredSize values are current before the first size checks.
        /// </summary>
        private FixedPage WrapWithFixedPage(FrameworkElement child)
        {
            Size size = new Size(SelectedPaperWidth, SelectedPaperHeight);

            var fixedPage = new FixedPage
            {
                Background=Brushes.Transparent,
                Width = size.Width,
                Height = size.Height,
                Margin = new Thickness(MarginForPrint),
                Children = { child }
            };

            fixedPage.Measure(size);
            fixedPage.Arrange(new Rect(0, 0, size.Width, size.Height));
            fixedPage.UpdateLayout();

            return fixedPage;
        }
    }

    /// <summary>
    /// Snapshot of a ScrollViewer's size, maximum size and scroll bar settings, taken by
    /// PrepareForPrint and written back in the constructor's finally block.
    /// </summary>
    public class ScrollViewerInfoClass  //To restore afted the printing.
    {
        public Size WidthAnHeight;
        public Size MaxWidthAnHeight;
        public ScrollViewer ScrollViewerReference;
        public ScrollBarVisibility HorizontalState;
        public ScrollBarVisibility VerticalState;
    }
}
