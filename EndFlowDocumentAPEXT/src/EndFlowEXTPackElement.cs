/*
 * Runtime side of the report element: it takes a flow document, can rebuild it with header and
 * footer bands on every page, and sends the result to the print dialog. Execute reads the stored
 * settings from the design-time details, works out the band heights, and then either prints the
 * source paginator at once or starts an asynchronous page count. When the count completes, the
 * handler builds one section per source page, holding header, a bitmap of the page and footer,
 * into a new document, and prints that. The settings, band heights, page count and target document
 * are kept in fields between these steps.
 */
using System;
using System.Collections.Generic;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Xps;


namespace EndFlowDocumentAPEXT
{
    using CYNOTEC.TPS.Common.Model.API;
    using CYNOTEC.TPS.Common.Model.Types;
    using CYNOTEC.TPS.VisualScripting.ElementInterface;
    using EndFlowDocumentAPEXT.Views;
    using System.Runtime.CompilerServices;

    public class EndFlowEXTPackElement : VisualScriptElement
    {
        /// <summary>
        /// Created lazily by DesignTimeDetails; Execute reads Data from it, so it must exist before
        /// Execute runs.
        /// </summary>
        EndFlowDocumentViewModel.LocalDesignTimeDetails m_designTimeDetails;
        /// <summary>
        /// Set only by the host constructor and left null by the parameterless one;
        /// CreateNewDocument reads its Context for patient and user text.
        /// </summary>
        IVisualScriptElementRuntimeHost m_host;

        private bool _bLandscape;
        /// <summary>
        /// Target document for the rebuilt pages; created in Execute and filled once the page count
        /// is known.
        /// </summary>
        private FlowDocument _flowDocument;
        private EndFlowDocumentViewModel.SimpleDocumentProperties _documentProperties;
        /// <summary>
        /// Band heights in device-independent units, each the larger of its left and right sides,
        /// computed in Execute.
        /// </summary>
        private int _headerHeight;
        private int _footerHeight;

        private DocumentPaginator _docPages;
        /// <summary>
        /// Source page count, filled only when the asynchronous count completes; BuildPage uses it
        /// for the "Page n of m" text.
        /// </summary>
        private int _pgCount = 0;
        /// <summary>
        /// Options handed in by SetOption are kept here.
        /// </summary>
        private IDictionary<string, string> m_options = new Dictionary<string, string>();


        public EndFlowEXTPackElement() : base()
        {

            this.Description = new ElementDescription()
            {
                ElementFunction = "Compile Flow Document and print to PDF",
                Inputs = "FlowDocument",
                Output = "None"
            };

            base.CategorizationTag = "Contoso Flow Reporting";
        }

        public EndFlowEXTPackElement(IVisualScriptElementRuntimeHost host)
        {
            m_host = host;
        }

        public override bool RequiresRuntimeConsole => false;

        public override bool RequiresDatabaseModifications => false;

        public override bool RequiresDetailedView => true;


        [MethodImpl(MethodImplOptions.NoInlining)]
        [ActionPackExecuteMethod]
        public void Execute(FlowDocument flowDocument)
        {


            // Reading Data copies the live design state into the shared snapshot object before it
            // is returned.
            _documentProperties = (EndFlowDocumentViewModel.SimpleDocumentProperties)m_designTimeDetails.Data;
            int headerLeftHeight = GetHeaderHeight(_documentProperties.HeaderLeft);
            int headerRightHeight = GetHeaderHeight(_documentProperties.HeaderRight);
            int footerLeftHeight = GetHeaderHeight(_documentProperties.FooterLeft);
            int footerRightHeight = GetHeaderHeight(_documentProperties.FooterRight);
            // Each band takes its taller side, e.g. a left side with three fields (3×24+2 = 74)
            // and a right side with one (24+2 = 26) gives a 74-unit header.
            _headerHeight = Math.Max(headerLeftHeight, headerRightHeight);
            _footerHeight = Math.Max(footerLeftHeight, footerRightHeight);

            _bLandscape = _documentProperties.bLandscape;
            // The paginator has to be fetched first, because the completion handler is attached to
            // it on the next statement.
            GetPaginatorFromFlow(flowDocument);
            // Associate the event-handling method with the ComputePageCountCompleted event.
            _docPages.ComputePageCountCompleted +=
                    new System.ComponentModel.AsyncCompletedEventHandler(DocPages_ComputePageCountCompleted);

            // With neither band on, the source document is printed directly and no page count is
            // needed.
            if (_documentProperties.bHeader || _documentProperties.bFooter)
            {
                // Get the page count and USE IT DOWN IN OUR CreateNewDocument

                FlowDocument results = new FlowDocument();
                // The new document takes the source's page size so each rebuilt page lines up with
                // one source page.
                results.PageHeight = flowDocument.PageHeight;
                results.PageWidth = flowDocument.PageWidth;
                results.ColumnWidth = flowDocument.ColumnWidth;
                _flowDocument = results;

                // An empty zero-sized window holding the band view is shown and closed before the
                // page count starts.
                Window w = new Window();
                w.Height = 0;
                w.Width = 0;

                w.Content = new HeaderFooterDisplayView()
                {
                    DataContext = _documentProperties
                };
                w.Show();
                w.Close();
                // The rest of the work happens in DocPages_ComputePageCountCompleted, so Execute
                // can return before the new document is built or printed.
                GetPageCount();
            }
            else
            {

                PrintDocument(_docPages);
            }
        }

        /// <summary>
        /// Takes the document's own paginator; the same object later supplies page visuals to
        /// BuildPage.
        /// </summary>
        private void GetPaginatorFromFlow(FlowDocument flowDocument)
        {
            IDocumentPaginatorSource idpSource = flowDocument;
            _docPages = idpSource.DocumentPaginator;
        }
        /// <summary>
        /// Builds pages 0 to _pgCount−1 into flowDocument and then prints that document; its
        /// arguments come from the fields set in Execute.
        /// </summary>
        private void CreateNewDocument(FlowDocument flowDocument, EndFlowDocumentViewModel.SimpleDocumentProperties documentProperties, int headerHeight, int footerHeight, DocumentPaginator docPages)
        {
            double height = flowDocument.PageHeight;
            double width = flowDocument.PageWidth;

            // With a page count of zero no sections are added and an empty document is sent to
            // print.
            for (int i = 0; i < _pgCount; i++)
            {

                // Patient and user text are read afresh from the host context for each page.
                Models.HeaderInfo info = new Models.HeaderInfo(m_host.Context);

                BuildPage(info, docPages, documentProperties, flowDocument, height, width, headerHeight, footerHeight, i);
            }
            this.PrintDocument(((IDocumentPaginatorSource)flowDocument).DocumentPaginator);
        }
        /// <summary>
        /// Runs when the asynchronous count finishes; the count is stored first because BuildPage
        /// needs it for page numbering.
        /// </summary>
        private void DocPages_ComputePageCountCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            _pgCount = _docPages.PageCount;
            CreateNewDocument(_flowDocument, _documentProperties, _headerHeight, _footerHeight, _docPages);
        }

        private void GetPageCount()
        {
            _docPages.ComputePageCountAsync();

        }

        /// <summary>
        /// Appends one section per source page to newFlowDocument: optional header, the page
        /// picture, optional footer.
        /// </summary>
        private void BuildPage(Models.HeaderInfo info, DocumentPaginator docPages, EndFlowDocumentViewModel.SimpleDocumentProperties documentProperties, FlowDocument newFlowDocument, double height, double width, int headerHeight, int footerHeight, int pg)
        {
            // The bitmap is the page size minus both bands at 96 DPI, so one pixel equals one
            // device-independent unit; e.g. an 816×1056 page with bands of 74 and 26 gives an
            // 816×956 bitmap.
            RenderTargetBitmap tempRender = new RenderTargetBitmap((int)width, (int)height - headerHeight - footerHeight, 96, 96, PixelFormats.Pbgra32);
            Section tempSection = new Section();
            // Each section after the first starts a new page, so one source page becomes one
            // output page.
            if (pg > 0)
            {
                tempSection.BreakPageBefore = true;
            }

            if (documentProperties.bHeader)
            {
                ViewModels.HeaderFooterDisplayViewModel headerFooterDisplayViewModel = new ViewModels.HeaderFooterDisplayViewModel(info, documentProperties.HeaderLeft, documentProperties.HeaderRight);


                // The band is laid out 50 units narrower than the page.
                headerFooterDisplayViewModel.PageWidth = width - 50;
                // Page text is 1-based, e.g. the third of five pages reads "Page 3 of 5".
                headerFooterDisplayViewModel.LeftContent.PageNumber = $"Page {pg + 1} of {_pgCount}";
                headerFooterDisplayViewModel.RightContent.PageNumber = $"Page {pg + 1} of {_pgCount}";
                // The time is taken when each page is built and formatted with the current
                // culture.
                headerFooterDisplayViewModel.LeftContent.CurrentDateTime = DateTime.Now.ToString();
                headerFooterDisplayViewModel.RightContent.CurrentDateTime = DateTime.Now.ToString();

                tempSection.Blocks.Add(new BlockUIContainer(new HeaderFooterDisplayView()
                {
                    DataContext = headerFooterDisplayViewModel
                }));


            }
            // Blocks are added in order header, page image, footer, which sets their vertical
            // order on the page. The whole source page is drawn scaled down into the shorter
            // bitmap, keeping its proportions, so its bottom is not cut off.
            Visual v = docPages.GetPage(pg).Visual;
            // Uniform stretch keeps proportions, e.g. 816×1056 into 816×956 scales by about 0.905,
            // leaving roughly 77 units of unused width.
            DrawingVisual scaledPage = new DrawingVisual();
            using (DrawingContext dc = scaledPage.RenderOpen())
            {
                dc.DrawRectangle(new VisualBrush(v) { ViewboxUnits = BrushMappingMode.Absolute, Viewbox = new Rect(0, 0, width, height), Stretch = Stretch.Uniform },
                    null, new Rect(0, 0, tempRender.PixelWidth, tempRender.PixelHeight));
            }
            tempRender.Render(scaledPage);
            // The body goes into the output as a rasterised image, not as live text.
            tempSection.Blocks.Add(new BlockUIContainer(new System.Windows.Controls.Image { Source = tempRender }));

            if (documentProperties.bFooter)
            {
                ViewModels.HeaderFooterDisplayViewModel headerFooterDisplayViewModel = new ViewModels.HeaderFooterDisplayViewModel(info, documentProperties.FooterLeft, documentProperties.FooterRight);


                headerFooterDisplayViewModel.PageWidth = width - 50;
                headerFooterDisplayViewModel.LeftContent.PageNumber = $"Page {pg + 1} of {_pgCount}";
                headerFooterDisplayViewModel.RightContent.PageNumber = $"Page {pg + 1} of {_pgCount}";
                headerFooterDisplayViewModel.LeftContent.CurrentDateTime = DateTime.Now.ToString();
                headerFooterDisplayViewModel.RightContent.CurrentDateTime = DateTime.Now.ToString();

                tempSection.Blocks.Add(new BlockUIContainer(new HeaderFooterDisplayView()
                {
                    DataContext = headerFooterDisplayViewModel
                }));


            }
            newFlowDocument.Blocks.Add(tempSection);
        }

        /// <summary>
        /// Shows the system print dialog and prints only when the user confirms; landscape is set
        /// on the dialog's ticket before it opens.
        /// </summary>
        private void PrintDocument(DocumentPaginator paginator)
        {

            PrintDialog printDlg = new PrintDialog();

            if (_bLandscape)
            {
                printDlg.PrintTicket.PageOrientation = PageOrientation.Landscape;
            }

            if (printDlg.ShowDialog() == true)
            {


                // "FlowReport" is the job name given to the print queue.
                printDlg.PrintDocument(paginator, "FlowReport");

            }


        }

        /// <summary>
        /// Adds 24 per enabled field plus 2 when any field is on; e.g. name and date on gives
        /// 2×24+2 = 50, and no fields gives 0.
        /// </summary>
        private int GetHeaderHeight(Models.HeaderFooterDesignModel sideDesign)
        {
            int headerMember = 24; // size of the attributes (userName, patientId, etc...) will come from this number
            int headerHeight = 0;

            if (sideDesign.bPatientId)
            {
                headerHeight += headerMember;
            }
            if (sideDesign.bPatientName)
            {
                headerHeight += headerMember;
            }
            if (sideDesign.bPatientDOB)
            {
                headerHeight += headerMember;
            }
            if (sideDesign.bUserName)
            {
                headerHeight += headerMember;
            }
            if (sideDesign.bPageNumber)
            {
                headerHeight += headerMember;
            }
            if (sideDesign.bDateTime)
            {
                headerHeight += headerMember;
            }
            if (headerHeight > 0)
            {
                headerHeight += 2; // for blank row at start of header area
            }


            return headerHeight;
        }

        public override string DisplayName => "End Flow EXT";

        /// <summary>
        /// Dictionary.Add is used, so passing a key a second time throws ArgumentException.
        /// </summary>
        public override void SetOption(string key, string value)
        {
            this.m_options.Add(key, value);
        }

        /// <summary>
        /// Declares no selectable options to the host.
        /// </summary>
        public override IEnumerable<KeyValuePair<string, IEnumerable<string>>> AllowedOptions => new KeyValuePair<string, IEnumerable<string>>[0];


        /// <summary>
        /// Creates one details object on first access and returns that same object afterwards,
        /// which Execute relies on.
        /// </summary>
        public override IDesignTimeDetails DesignTimeDetails
        {
            get
            {

                if (m_designTimeDetails == null)
                {
                    m_designTimeDetails = new EndFlowDocumentViewModel.LocalDesignTimeDetails();
                }
                return m_designTimeDetails;
            }
        }


    }

}
