/*
 * Builds a patient report as a PDF from report data: writes the sections to an HTML file, then
 * converts it with the Winnovative HTML-to-PDF converter, adding a footer, an optional header and
 * any embedded PDF documents. Execute picks the file names, resets the per-run state, and renders
 * the HTML. Rendering is also where the state for conversion is collected: the header HTML file
 * name, the embedded document paths and the extra files to delete. Conversion then reads that
 * state, so HTML rendering must finish first. Conversion runs either at once or, when an end
 * action is given, on a separate STA thread after its window closes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web.UI;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Win32;
using CYNOTEC.TPS.VisualScripting.ElementInterface;
using Winnovative;
using TextWriter = System.IO.TextWriter;

namespace CYNOTEC.TPS.VisualScripting.ReportActionPack
{
    /// <summary>
    /// Script element that ends a report; the PDF is written next to the HTML in the report
    /// directory and then opened with the user's PDF application.
    /// </summary>
    public class EndReport : VisualScriptElement
    {
        /// <summary>
        /// Full path of header.html; it is set only when an image is marked for the header.
        /// AddHeader uses it only if the file still exists, and the file is deleted after each
        /// conversion.
        /// </summary>
        private string m_headerHtmlFilename;
        /// <summary>
        /// Set by SetOption("Size", "Letter"); there is no option value that clears it.
        /// </summary>
        private bool m_letterSize;
        /// <summary>
        /// True once at least one PDF section was embedded in the current run; AddEmbeddedDocuments
        /// checks it.
        /// </summary>
        private bool m_embedDocument;
        /// <summary>
        /// Copies of the embedded PDFs in the report directory, in section order, appended after
        /// the HTML pages.
        /// </summary>
        private readonly List<string> m_embedDocumentFilePaths = new List<string>();
        private IVisualScriptElementRuntimeHost m_host;
        private const string WinnovativeLicenseKey = "YOUR_WINNOVATIVE_LICENSE_KEY";
        /// <summary>
        /// Files deleted after conversion: the caller's FilesToDelete plus header.html when one is
        /// written. It is replaced at the start of each Execute.
        /// </summary>
        private List<string> m_filesToDelete = new List<string>();
        /// <summary>
        /// Footer height passed to the converter's footer options.
        /// </summary>
        private const int FooterHeight = 50;

        public override bool RequiresDetailedView => true;

        /// <summary>
        /// Designer-side constructor: it sets the description and category but no host, so Execute,
        /// which reads m_host, cannot run on an instance built this way.
        /// </summary>
        public EndReport()
        {
            this.Description = new ElementDescription
            {
                ElementFunction = StringResources.EndReportDescription,
                Inputs = StringResources.EndReportInputs,
                Output = StringResources.EndReportOutputs
            };
            CategorizationTag = "Reporting";
        }

        /// <summary>
        /// Runtime constructor: it supplies the host that gives Execute the script name and current
        /// user for the footer.
        /// </summary>
        public EndReport(IVisualScriptElementRuntimeHost host)
        {
            m_host = host;
        }

        [ActionPackExecuteMethodAttribute]
        public Tuple<ReportData, string> Execute(ReportData reportData)
        {           
            if (!Directory.Exists(reportData.Path))
            {
                Directory.CreateDirectory(reportData.Path);
            }

            // The HTML and PDF share one base name, so both land side by side in the report
            // directory.
            var filenameWithoutExtension = GenerateReportFilenameWithoutExtension(reportData.Path);
            ReportHtmlFilename = Path.Combine(reportData.Path, filenameWithoutExtension) + ".html";
            ReportPdfFullFilepath = Path.Combine(reportData.Path, filenameWithoutExtension) + ".pdf";

            // Reset here, before SaveToHtml, because rendering a header image adds header.html to
            // this list.
            m_filesToDelete = new List<string>();
            m_filesToDelete.AddRange(reportData.FilesToDelete);
            // Documents embedded by an earlier run of this instance are not appended again.
            m_embedDocument = false;
            m_embedDocumentFilePaths.Clear();

            // Removes a PDF with the chosen name before conversion writes one; the name was picked
            // to avoid existing PDFs, so this matters only when the retry loop ran out.
            if (File.Exists(ReportPdfFullFilepath))
            {
                File.Delete(ReportPdfFullFilepath);
            }

            // Must run before conversion: rendering sets the header file, the embed list and the
            // extra files to delete, and conversion reads all of them.
            SaveToHtml(reportData, ReportHtmlFilename);
            // Footer text such as "Doe, Jane (42)", made from the patient's last name, first name
            // and id.
            var patientString = $"{reportData.Patient.LastName}, {reportData.Patient.FirstName} ({reportData.Patient.Id})";
            if (reportData.EndAction == null)
            {
                ConvertHtmlToPdfAndAddEmbeddedDocuments(reportData.Path, ReportHtmlFilename, ReportPdfFullFilepath, this.m_host.ScriptName, 
                    m_host.Context.CurrentUser.Id, patientString);
            }
            else
            {
                ExecuteEndActionThread(reportData.EndAction, reportData.EndActionData, reportData.Path,
                    this.m_host.ScriptName, m_host.Context.CurrentUser.Id, patientString);
            }

            return new Tuple<ReportData, string>(reportData, ReportPdfFullFilepath);
        }

        /// <summary>
        /// Starts from "Report_" plus a random name. While a PDF with that name exists, it appends
        /// the loop index: "Report_x" exists → "Report_x0", and if that exists → "Report_x01".
        /// After 100 tries the last name is returned without another check.
        /// </summary>
        private string GenerateReportFilenameWithoutExtension(string directory)
        {
            var filenameWithoutExtension = "Report_" + Path.GetFileNameWithoutExtension(Path.GetRandomFileName());
            for (var i = 0; i < 100; ++i)
            {
                var filepathCandidate = Path.Combine(directory, filenameWithoutExtension) + ".pdf";
                if (File.Exists(filepathCandidate))
                {
                    filenameWithoutExtension += i.ToString();
                    continue;
                }

                break;
            }

            return filenameWithoutExtension;
        }

        /// <summary>
        /// True while any instance still has an end-action thread running; the count is shared by
        /// every instance.
        /// </summary>
        public static bool IsEndActionThreadRunning => sm_endActionThreadCount > 0;

        private static int sm_endActionThreadCount;

        private string ReportHtmlFilename { get; set; }

        private string ReportPdfFullFilepath { get; set; }

        /// <summary>
        /// Runs the caller's action on a new thread with its own WPF window and dispatcher. The PDF
        /// is converted only after that window is closed.
        /// </summary>
        private void ExecuteEndActionThread(ReportEndAction action, object data, string reportPath,
            string scriptName, string username, string patientString)
        {
            // This count is static, so it is shared by every EndReport instance. It is lowered in
            // the finally block whether conversion succeeds or throws.
            Interlocked.Increment(ref sm_endActionThreadCount);
            // WPF windows need an STA thread with a running dispatcher, so the window is created
            // on this thread, not the caller's.
            var staThread = new Thread(() =>
            {
                try
                {
                    Window w = new Window
                    {
                        SizeToContent = SizeToContent.WidthAndHeight,
                        WindowStyle = WindowStyle.ToolWindow,
                        Title = "Screenshot Tool"
                    };
                    // Closing the window shuts the dispatcher down, which makes Dispatcher.Run
                    // below return so conversion can proceed.
                    w.Closed += (sender, e) => ((Window)sender).Dispatcher.BeginInvokeShutdown(DispatcherPriority.Background);
                    // Sets the owner to the process main window, so the tool window stays with the
                    // application.
                    var wih = new System.Windows.Interop.WindowInteropHelper(w)
                    {
                        Owner = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle
                    };
                    w.Show();

                    // The action receives the window and the caller's data; it must close the
                    // window (directly or indirectly), or Dispatcher.Run never returns and no PDF
                    // is made.
                    action(w, data);
                    Dispatcher.Run();

                    // The file names come from the instance properties as they are when the window
                    // closes, not as they were when the thread started.
                    ConvertHtmlToPdfAndAddEmbeddedDocuments(reportPath, ReportHtmlFilename, ReportPdfFullFilepath, scriptName, username, patientString);
                }
                catch (Exception ex)
                {
                    // Errors are shown to the user and not rethrown; the finally block still
                    // lowers the running count.
                    MessageBox.Show("An exception occured during the script.\nMessage: " + ex.Message + "\nInner exception:\n" +
                                    ex.InnerException);
                }
                finally
                {
                    Interlocked.Decrement(ref sm_endActionThreadCount);
                }
            });

            // Must be set before Start; the apartment state cannot change once the thread runs.
            staThread.SetApartmentState(ApartmentState.STA);
            // As a background thread it does not keep the process alive on exit.
            staThread.IsBackground = true;
            staThread.Start();
        }

        /// <summary>
        /// Builds the whole page in memory, then writes it to disk in one go. The doctype goes into
        /// the StringWriter before the HtmlTextWriter wraps it, so it comes first.
        /// </summary>
        private void SaveToHtml(ReportData reportData, string reportHtmlFilename)
        {
            var htmlStringWriter = new StringWriter();
            string docType = "<!DOCTYPE HTML>";
            htmlStringWriter.Write(docType);
            using (HtmlTextWriter writer = new HtmlTextWriter(htmlStringWriter))
            {
                // Leaves html, body and the container div open; the three RenderEndTag calls at
                // the end close them.
                StartHtmlAndBody(writer, reportData.ReportDocument.Title);

                writer.AddAttribute(HtmlTextWriterAttribute.Class, "row");
                writer.RenderBeginTag(HtmlTextWriterTag.Div);

                writer.AddAttribute(HtmlTextWriterAttribute.Class, "col-md-12");
                writer.RenderBeginTag(HtmlTextWriterTag.Div);

                writer.AddAttribute(HtmlTextWriterAttribute.Class, "page-header");
                writer.RenderBeginTag(HtmlTextWriterTag.H1);
                writer.Write(reportData.ReportDocument.Title);
                writer.RenderEndTag();

                writer.RenderEndTag();
                writer.RenderEndTag();

                ReportSections(reportData, writer);                

                writer.RenderEndTag();
                writer.RenderEndTag();
                writer.RenderEndTag();
            }

            // Written next to reportstyle.css, which the page links by a relative name, so the
            // stylesheet must exist in the same directory.
            using (TextWriter tw = new StreamWriter(reportHtmlFilename))
            {
                tw.Write(htmlStringWriter.ToString());
            }
        }

        /// <summary>
        /// Sets up page size, margins, header, footer and appended PDFs, converts, then removes
        /// temporary files and opens the result. Failures before the open step throw to the caller,
        /// or to the end-action thread's handler.
        /// </summary>
        private string ConvertHtmlToPdfAndAddEmbeddedDocuments(string reportPath, string reportHtmlFilename, string reportPdfFullFilepath, 
            string scriptName, string username, string patientString)
        {
            HtmlToPdfConverter htmlToPdfConverter = new HtmlToPdfConverter();
            htmlToPdfConverter.LicenseKey = WinnovativeLicenseKey;
            htmlToPdfConverter.PdfDocumentOptions.RightMargin = 25;
            htmlToPdfConverter.PdfDocumentOptions.LeftMargin = 25;

            // Without the Letter option, the converter's default page size is used.
            if (m_letterSize) { htmlToPdfConverter.PdfDocumentOptions.PdfPageSize = PdfPageSize.Letter; }
            
            AddHeader(reportPath, htmlToPdfConverter);
            AddFooter(reportPath, htmlToPdfConverter, scriptName, username, patientString);

            AddEmbeddedDocuments(htmlToPdfConverter);      

            // Converts from a file, not a string, so relative links to reportstyle.css and image
            // file names resolve against the report directory.
            htmlToPdfConverter.ConvertHtmlFileToFile(reportHtmlFilename, reportPdfFullFilepath);

            // Deletes the HTML and the listed files only after a successful conversion; if
            // conversion throws, they remain.
            File.Delete(reportHtmlFilename);
            foreach (var filepath in m_filesToDelete)
            {
                File.Delete(filepath);
            }

            // Opens the PDF only when the extension is registered; otherwise it just tells the
            // user.
            if (IsAssociated(".pdf"))
            {
                try
                {
                    System.Diagnostics.Process.Start(reportPdfFullFilepath);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occured when trying to open the report PDF-file: " + ex.Message);
                }
                
            }
            else
            {
                MessageBox.Show("You do not have an application to open the generated PDF report.");
            }

            return reportPdfFullFilepath;
        }

        /// <summary>
        /// Adds the header only when InsertReportImageToHeader wrote header.html in this or an
        /// earlier run and the file still exists.
        /// </summary>
        private void AddHeader(string reportPathDir, HtmlToPdfConverter converter)
        {
            if (m_headerHtmlFilename != null && File.Exists(m_headerHtmlFilename))
            {
                converter.PdfDocumentOptions.ShowHeader = true;
                converter.PdfHeaderOptions.HeaderHeight = 70;

                HtmlToPdfElement headerHtml = new HtmlToPdfElement(m_headerHtmlFilename);
                converter.PdfHeaderOptions.AddElement(headerHtml);

                var pageWidth = converter.PdfDocumentOptions.PdfPageSize.Width -
                                     converter.PdfDocumentOptions.LeftMargin -
                                     converter.PdfDocumentOptions.RightMargin;

                // A horizontal light-grey line at y = header height, i.e. along the bottom edge of
                // the header, separating it from the page body.
                var headerLine = new LineElement(0, converter.PdfHeaderOptions.HeaderHeight,
                    pageWidth, converter.PdfHeaderOptions.HeaderHeight)
                {
                    ForeColor = new PdfColor(238, 238, 238)
                };

                converter.PdfHeaderOptions.AddElement(headerLine);
            }
        }

        /// <summary>
        /// Reads footer.html and reportstyle.css from the report directory; if either is missing,
        /// File.ReadAllText throws and no PDF is produced.
        /// </summary>
        private static void AddFooter(string reportPathDir, HtmlToPdfConverter converter, string scriptName, string username, string patientString)
        {
            converter.PdfDocumentOptions.ShowFooter = true;
            converter.PdfFooterOptions.FooterHeight = FooterHeight;

            // footer.html is a composite format string: {0} script name, {1} user id, {2} date
            // with UTC offset, {3} patient text.
            var footerFilePath = reportPathDir + "\\footer.html";
            var footerFileContent = File.ReadAllText(footerFilePath);
            var reportStylesFileContent = File.ReadAllText(reportPathDir + "\\reportstyle.css");

            // "F" is the culture's full date and long time pattern.
            var dateTimeString = DateTime.Now.ToString("F", System.Globalization.CultureInfo.CurrentCulture);
            var tz = TimeZoneInfo.Local;
            var offset = tz.GetUtcOffset(DateTime.UtcNow);
            // The TimeSpan custom format prints no sign, so the sign is added separately; an
            // offset of -5 hours becomes "UTC -05:00" followed by the zone name.
            var offsetSign = (offset < TimeSpan.Zero) ? "-" : "+";
            // The zone name is the daylight or the standard name, depending on whether daylight
            // saving is in effect right now.
            var dateUtcString = $"{dateTimeString} (UTC {offsetSign}{offset.ToString("hh\\:mm")} {(tz.IsDaylightSavingTime(DateTime.UtcNow) ? tz.DaylightName : tz.StandardName)})";
            HtmlToPdfVariableElement footerHtml = new HtmlToPdfVariableElement(
                string.Format(footerFileContent, scriptName, username, dateUtcString, patientString).Replace("__StyleContent__", reportStylesFileContent),
            footerFilePath);

            converter.PdfFooterOptions.AddElement(footerHtml);
        }

        /// <summary>
        /// Each recorded copy is appended as a whole document at the end of the PDF, in the order
        /// the sections listed them.
        /// </summary>
        private void AddEmbeddedDocuments(HtmlToPdfConverter converter)
        {
            if (m_embedDocument)
            {
                foreach (var embeddedDocumentFilePath in m_embedDocumentFilePaths)
                {
                    converter.PdfDocumentOptions.AddEndDocument(embeddedDocumentFilePath, false, false, false);
                }
            }
        }

        /// <summary>
        /// Opens html and head, then closes head. It leaves body and a "container" div open for the
        /// caller to fill and close.
        /// </summary>
        private void StartHtmlAndBody(HtmlTextWriter writer, string title)
        {
            writer.AddAttribute("lang", "en");
            writer.AddAttribute("xmlns", "http://www.w3.org/1999/xhtml");
            writer.RenderBeginTag(HtmlTextWriterTag.Html);

            writer.RenderBeginTag(HtmlTextWriterTag.Head);
            writer.AddAttribute("charset", "utf-8");
            writer.RenderBeginTag(HtmlTextWriterTag.Meta);
            writer.RenderEndTag();            
            // Relative href: the converter finds the stylesheet next to the HTML file in the
            // report directory.
            writer.AddAttribute(HtmlTextWriterAttribute.Href, "reportstyle.css");
            writer.AddAttribute("rel", "stylesheet");
            writer.RenderBeginTag(HtmlTextWriterTag.Link);
            writer.RenderEndTag();
            writer.RenderBeginTag(HtmlTextWriterTag.Title);
            writer.Write(title);
            writer.RenderEndTag();
            writer.RenderEndTag();
            writer.RenderBeginTag(HtmlTextWriterTag.Body);

            writer.AddAttribute(HtmlTextWriterAttribute.Class, "container");
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
        }


        /// <summary>
        /// Writes each section: an H2 only when its header has visible text, then each item in its
        /// own row/col-md-12 div pair. Items of other types leave an empty pair of divs.
        /// </summary>
        private void ReportSections(ReportData reportData, HtmlTextWriter writer)
        {
            // Running total of embedded PDF sizes across all sections of this report.
            long totalEmbeddedBytesLength = 0;
            foreach (var section in reportData.ReportDocument.Sections)
            {
                if (!String.IsNullOrWhiteSpace(section.Header))
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "row");
                    writer.RenderBeginTag(HtmlTextWriterTag.Div);

                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "col-md-12");
                    writer.RenderBeginTag(HtmlTextWriterTag.Div);

                    writer.RenderBeginTag(HtmlTextWriterTag.H2);
                    writer.Write(section.Header);
                    writer.RenderEndTag();

                    writer.RenderEndTag(); // Div
                    writer.RenderEndTag(); // Div
                }

                foreach (var sectionItem in section.Items)
                {                    
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "row");
                    writer.RenderBeginTag(HtmlTextWriterTag.Div);

                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "col-md-12");
                    writer.RenderBeginTag(HtmlTextWriterTag.Div);

                    if (sectionItem is ReportImage)
                    {
                        ReportImage(sectionItem as ReportImage, reportData.Path, writer);
                    }
                    else if (sectionItem is ReportTable)
                    {
                        ReportTable(sectionItem as ReportTable, writer);
                    }
                    else if (sectionItem is ReportPropertyList)
                    {
                        ReportPropertyList(sectionItem as ReportPropertyList, writer);
                    }
                    else if (sectionItem is ReportEmbedPdfDocument)
                    {
                        var document = sectionItem as ReportEmbedPdfDocument;
                        FileInfo info = new FileInfo(document.Path);
                        // The limit is 30 × 1024 × 1024 = 31,457,280 bytes in total. For example,
                        // 20 MB then 15 MB: the second file pushes the total past the limit and
                        // throws before it is copied.
                        var totalLength = totalEmbeddedBytesLength + info.Length;
                        if (totalLength > 30 * 1024 * 1024)
                        {
                            throw new ApplicationException($"Maximum size of embedded document data exceeded ({30} MB)");
                        }
                        totalEmbeddedBytesLength = totalLength;
                        ReportEmbedPdfDocument(document, reportData.Path, writer);
                    }

                    writer.RenderEndTag();
                    writer.RenderEndTag();
                }
            }
        }

        /// <summary>
        /// Copies the PDF into the report directory, writes a heading and a link, and records the
        /// copy so conversion appends it to the PDF.
        /// </summary>
        private void ReportEmbedPdfDocument(ReportEmbedPdfDocument doc, string destinationDirPath,
            HtmlTextWriter writer)
        {
            // Only the file name is kept, so two embedded files with the same name from different
            // folders end up as the same copy.
            var copyEmbeddedDocToPath = destinationDirPath + "\\" + Path.GetFileName(doc.Path);

            // Plain string comparison: a file already at the destination path is not copied onto
            // itself.
            if (doc.Path != copyEmbeddedDocToPath)
            {
                File.Copy(doc.Path, copyEmbeddedDocToPath, overwrite: true);
            }

            writer.RenderBeginTag(HtmlTextWriterTag.H3);
            writer.Write("Embedded Document");
            writer.RenderEndTag();

            AddLinkToEmbeddedPdfDoc(writer, copyEmbeddedDocToPath);

            m_embedDocument = true;
            m_embedDocumentFilePaths.Add(copyEmbeddedDocToPath);
        }

        private static void AddLinkToEmbeddedPdfDoc(HtmlTextWriter writer, string copyEmbeddedDocToPath)
        {
            // The link points to the full path of the copy, and the link text is its file name
            // without extension.
            writer.AddAttribute(HtmlTextWriterAttribute.Href, copyEmbeddedDocToPath);
            writer.RenderBeginTag(HtmlTextWriterTag.A);
            writer.Write(Path.GetFileNameWithoutExtension(copyEmbeddedDocToPath));
            writer.RenderEndTag();
        }

        /// <summary>
        /// Cells are a flat row-major list, so their count must equal rows × columns; for 2 rows by
        /// 3 columns, 6 cells are required, or an exception is thrown.
        /// </summary>
        private static void ReportTable(ReportTable rt, HtmlTextWriter writer)
        {
            if (rt.ColumnCount * rt.RowCount != rt.Cells.Count())
            {
                throw new ApplicationException("Mismatching row, col, cell count (" + rt.RowCount + ", " +
                    rt.ColumnCount + ", " + rt.Cells.Count() + ")");
            }

            // The "avoidpagebreak" class is defined in reportstyle.css, not here; it wraps tables,
            // property lists and images alike.
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "avoidpagebreak");
            writer.RenderBeginTag(HtmlTextWriterTag.Div);

            AddTable(rt, writer);                     
            
            writer.RenderEndTag();
        }

        private static void AddTableCaption(ReportTable rt, HtmlTextWriter writer)
        {
            writer.RenderBeginTag(HtmlTextWriterTag.H2);
            writer.Write(rt.Caption);
            writer.RenderEndTag();
        }

        /// <summary>
        /// With a header row, row 0 is written once as th cells in thead and skipped in the body
        /// loop; RowCount includes that row. The caption is written as an H2 inside the table
        /// element.
        /// </summary>
        private static void AddTable(ReportTable table, HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "table table-bordered compact");
            writer.RenderBeginTag(HtmlTextWriterTag.Table);

            if (!string.IsNullOrEmpty(table.Caption))
            {
                AddTableCaption(table, writer);
            }

            if (table.HasHeaderRow)
            {
                writer.RenderBeginTag(HtmlTextWriterTag.Thead);
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);

                for (var j = 0; j < table.ColumnCount; ++j)
                {
                    AddTableHeaderCell(table, writer, 0, j);
                }

                writer.RenderEndTag();  // Tr
                writer.RenderEndTag();  // Thead
            }

            for (var i = 0; i < table.RowCount; ++i)
            {
                if (i == 0 && table.HasHeaderRow) { continue; }
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);

                for (var j = 0; j < table.ColumnCount; ++j)
                {
                    AddTableCell(table, writer, i, j);
                }

                writer.RenderEndTag();
            }

            writer.RenderEndTag();
        }

        /// <summary>
        /// Alpha is dropped: R=255, G=128, B=0 gives "#FF8000".
        /// </summary>
        private static string ColorToHtml(Color col)
        {
            return "#" + (col.R).ToString("X2") + (col.G).ToString("X2") + (col.B).ToString("X2");
        }

        private static void AddTableCell(ReportTable rt, HtmlTextWriter writer, int row, int col)
        {
            // Row-major index: row 1, column 2 in a 3-column table is element 1×3+2 = 5.
            var cell = rt.Cells.ElementAt(row * rt.ColumnCount + col);

            // Style attributes are pending until the next RenderBeginTag, so they must be added
            // before the td is opened to land on it.
            if (cell.BackgroundColor != null)
            {
                writer.AddStyleAttribute(HtmlTextWriterStyle.BackgroundColor, ColorToHtml(cell.BackgroundColor.Value));
            }

            if (cell.ForegroundColor != null)
            {
                writer.AddStyleAttribute(HtmlTextWriterStyle.Color, ColorToHtml(cell.ForegroundColor.Value));
            }

            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            writer.Write(cell.Text);
            writer.RenderEndTag();
        }

        /// <summary>
        /// Header cells take only text; cell colours are applied only in body cells.
        /// </summary>
        private static void AddTableHeaderCell(ReportTable rt, HtmlTextWriter writer, int row, int col)
        {
            writer.RenderBeginTag(HtmlTextWriterTag.Th);
            writer.Write(rt.Cells.ElementAt(row * rt.ColumnCount + col).Text);
            writer.RenderEndTag();
        }

        /// <summary>
        /// Writes a caption as an H3 and a two-column table of key and value, one row per item in
        /// list order.
        /// </summary>
        private static void ReportPropertyList(ReportPropertyList list, HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "avoidpagebreak");
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            writer.RenderBeginTag(HtmlTextWriterTag.H3);
            writer.Write(list.Caption);
            writer.RenderEndTag();
            writer.RenderBeginTag(HtmlTextWriterTag.Table);
            foreach (KeyValuePair<string, string> keyvalue in list.Items)
            {
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                writer.RenderBeginTag(HtmlTextWriterTag.Td);
                writer.Write(keyvalue.Key);
                writer.RenderEndTag();
                writer.RenderBeginTag(HtmlTextWriterTag.Td);
                writer.Write(keyvalue.Value);
                writer.RenderEndTag();
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
            writer.RenderEndTag();
        }

        /// <summary>
        /// Header images go into a separate header.html and write nothing into the page body. Other
        /// images are written inline with an optional caption and size.
        /// </summary>
        private void ReportImage(ReportImage ri, string destinationDirPath, HtmlTextWriter writer)
        {
            if (ri.InsertToHeader)
            {
                InsertReportImageToHeader(ri, destinationDirPath);
            }
            else
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "avoidpagebreak");
                writer.RenderBeginTag(HtmlTextWriterTag.Div);

                if (!String.IsNullOrEmpty(ri.Caption))
                {
                    writer.RenderBeginTag(HtmlTextWriterTag.H3);
                    writer.Write(ri.Caption);
                    writer.RenderEndTag();
                }

                AddImageAttribute(ri, writer);

                // A width or height of zero or less leaves that dimension to the image's own size.
                if (ri.Width > 0)
                {
                    writer.AddStyleAttribute(HtmlTextWriterStyle.Width, ri.Width.ToString() + "px");
                }
                if (ri.Height > 0)
                {
                    writer.AddStyleAttribute(HtmlTextWriterStyle.Height, ri.Height.ToString() + "px");
                }

                writer.RenderBeginTag(HtmlTextWriterTag.Img);
                writer.RenderEndTag();

                writer.RenderEndTag();
            }
        }

        /// <summary>
        /// Uses only the file name in src, so the PNG must already be in the report directory; this
        /// code does not copy it there.
        /// </summary>
        private static void AddImageAttribute(ReportImage ri, HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Src, Path.GetFileName(ri.PngFilepath));
            writer.AddAttribute(HtmlTextWriterAttribute.Alt, "");
        }

        /// <summary>
        /// Writes a standalone header page with the stylesheet inlined, with the image on the left
        /// and the caption on the right. Each header image overwrites header.html, so the last one
        /// in the report is used.
        /// </summary>
        private void InsertReportImageToHeader(ReportImage reportImage, string destinationDirPath)
        {
            var htmlStringWriter = new StringWriter();
            string docType = "<!DOCTYPE HTML>";
            htmlStringWriter.Write(docType);
            using (HtmlTextWriter writer = new HtmlTextWriter(htmlStringWriter))
            {
                writer.AddAttribute("lang", "en");
                writer.AddAttribute("xmlns", "http://www.w3.org/1999/xhtml");
                writer.RenderBeginTag(HtmlTextWriterTag.Html);
                writer.RenderBeginTag(HtmlTextWriterTag.Head);

                writer.AddAttribute("charset", "utf-8");
                writer.RenderBeginTag(HtmlTextWriterTag.Meta);
                writer.RenderEndTag();

                writer.AddAttribute("media", "screen");
                writer.AddAttribute("type", "text/css");
                writer.RenderBeginTag(HtmlTextWriterTag.Style);

                // Inlined rather than linked, unlike the main page; this needs reportstyle.css in
                // the report directory.
                string style = File.ReadAllText(destinationDirPath + "\\reportstyle.css");
                writer.Write(style);

                writer.RenderEndTag();
                writer.RenderEndTag();
                writer.RenderBeginTag(HtmlTextWriterTag.Body);

                writer.AddAttribute(HtmlTextWriterAttribute.Class, "container");
                writer.RenderBeginTag(HtmlTextWriterTag.Div);

                writer.AddAttribute(HtmlTextWriterAttribute.Class, "page-header");
                writer.RenderBeginTag(HtmlTextWriterTag.Div);

                writer.AddAttribute(HtmlTextWriterAttribute.Class, "row");
                writer.RenderBeginTag(HtmlTextWriterTag.Div);

                writer.AddAttribute(HtmlTextWriterAttribute.Class, "col-md-6 text-left");
                writer.RenderBeginTag(HtmlTextWriterTag.Div);

                AddImageAttribute(reportImage, writer);
                writer.RenderBeginTag(HtmlTextWriterTag.Img);
                writer.RenderEndTag();


                writer.RenderEndTag(); // Div

                writer.AddAttribute(HtmlTextWriterAttribute.Class, "col-md-6 text-right");
                writer.RenderBeginTag(HtmlTextWriterTag.Div);

                if (!string.IsNullOrWhiteSpace(reportImage.Caption))
                {
                    writer.RenderBeginTag(HtmlTextWriterTag.H3);
                    writer.Write(reportImage.Caption);
                    writer.RenderEndTag();
                }

                writer.RenderEndTag(); // Div


                writer.RenderEndTag(); // Div
                writer.RenderEndTag(); // Div
                writer.RenderEndTag(); // Div
                writer.RenderEndTag(); // Div
            }

            // Recorded both for AddHeader and for deletion after conversion.
            m_headerHtmlFilename = destinationDirPath + "\\header.html";
            using (TextWriter tw = new StreamWriter(m_headerHtmlFilename))
            {
                tw.Write(htmlStringWriter.ToString());
            }

            m_filesToDelete.Add(m_headerHtmlFilename);
        }

        /// <summary>
        /// Only key "Size" with value "Letter" changes anything; "A4" and other values leave the
        /// current setting as it is.
        /// </summary>
        public override void SetOption(string key, string value)
        {
            if (key == "Size")
            {
                if (value == "Letter") { m_letterSize = true; }
            }
        }

        /// <summary>
        /// Checks wether the current user has an application associated with a certain file extension.
        /// </summary>
        /// <param name="extension">Example:  .txt, .doc, .html</param>
        private static bool IsAssociated(string extension)
        {
            // Opened read-only; a null key means HKEY_CLASSES_ROOT has no entry for the extension.
            // Only the extension key is checked, not whether it names a handler.
            using (var key = Registry.ClassesRoot.OpenSubKey(extension, false))
            {
                return key != null;
            }
        }

        /// <summary>
        /// The designer's choices for SetOption; a new array is built on each get.
        /// </summary>
        public override IEnumerable<KeyValuePair<string, IEnumerable<string>>> AllowedOptions
        {
            get
            {
                return new[]
                {
                    new KeyValuePair<string, IEnumerable<string>>("Size", new[] { "A4", "Letter" })
                };
            }
        }

        public override string DisplayName
        {
            get
            {
                return "End Report";
            }
        }
    }
}
