/*
 * Reserves a report image for each screenshot element as the script runs, then fills the images in
 * afterwards through an interactive capture window. Each execution adds a placeholder section and
 * queues its destination path and caption in a list held by the report data. The first execution
 * also installs ShowTakeScreenshotWindow as the report's end action. When that end action runs,
 * the user captures the screen area of an MDIClient window found in the application's main window,
 * one queued item at a time. Each capture is moved to the head item's destination, and a static
 * window handle is shared by all instances once found.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using CYNOTEC.TPS.Common.Model.Types;
using CYNOTEC.TPS.VisualScripting.ElementInterface;
using Image = CYNOTEC.TPS.Common.Model.API.Image;
using Diag = System.Diagnostics;

namespace CYNOTEC.TPS.VisualScripting.ReportActionPack
{
    /// <summary>
    /// One queued capture: where the PNG must end up, and the caption shown while taking it.
    /// </summary>
    internal class ScreenshotParameters
    {
        public ScreenshotParameters(string destinationFilename, string caption)
        {
            DestinationFilename = destinationFilename;
            Caption = caption;
        }

        public string DestinationFilename { get; private set; }
        public string Caption { get; private set; }
    }

    public class EmbedScreenshot : VisualScriptElement
    {
        private string m_screenshotCaption;
        private const string ChildWindowClassName = "MDIClient";
        /// <summary>
        /// Shared by every instance and zero until a matching child window is found. Each execution
        /// retries the search while it is still zero.
        /// </summary>
        private static IntPtr sm_structureViewImageHandle = IntPtr.Zero;
        private Window m_window;
        /// <summary>
        /// The same list as the report's EndActionData; its first entry is the capture in progress.
        /// </summary>
        private List<ScreenshotParameters> m_screenshotParameters;
        private TakeScreenshotWindow m_view;

        public EmbedScreenshot()
        {
            Description = new ElementDescription
            {
                ElementFunction = StringResources.EmbedScreenshotDescription,
                Inputs = StringResources.EmbedScreenshotInputs,
                Output = StringResources.EmbedScreenshotOutputs
            };
            CategorizationTag = "Reporting";
        }

        /// <summary>
        /// Leaves Description and CategorizationTag unset, and the host is not used.
        /// </summary>
        public EmbedScreenshot(IVisualScriptElementRuntimeHost host)
        {
        }

        [ActionPackExecuteMethod]
        public ReportData EmbedScreenshotToReport(ReportData data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            if (sm_structureViewImageHandle == IntPtr.Zero)
            {
                // Find the structure view image handle once and store it for later.
                var childWindows = GetAllChildrenWindowHandles(Diag.Process.GetCurrentProcess().MainWindowHandle, 100);
                sm_structureViewImageHandle = GetWindowHandleOfStructureImages(childWindows);
            }

            // First call, setup what we need and install the end action to manage the GUI.
            if (data.EndAction == null)
            {
                data.EndAction = ShowTakeScreenshotWindow;
                data.EndActionData = new List<ScreenshotParameters>();
            }

            var parameters = data.EndActionData as List<ScreenshotParameters>;

            // The PNG does not exist yet; it is written when the user captures in the end-action
            // window. For example, with two items already queued, the name is a random file name
            // followed by "_2.png", placed in data.Path.
            var img = new ReportImage()
            {
                Caption = m_screenshotCaption,
                PngFilepath = Path.Combine(data.Path, Path.GetRandomFileName() + "_" + parameters.Count + ".png"),
                Width = 800
            };

            // Queued for deletion right away, whether or not a capture is ever made.
            data.FilesToDelete.Add(img.PngFilepath);
            parameters.Add(new ScreenshotParameters(img.PngFilepath, m_screenshotCaption));

            ReportSection section = new ReportSection();
            section.Items.Add(img);
            data.ReportDocument.Sections.Add(section);

            return data;
        }

        public void TakeScreenshot()
        {
            // Catching ArgumentException also covers the ArgumentNullException from
            // CopyScreenshotToReportLocation. Failures are only traced, and no image is written.
            try
            {
                string pngPath = CaptureScreenshotFromEclipse();
                CopyScreenshotToReportLocation(pngPath);
            }
            catch (ArgumentException e)
            {
                Diag.Trace.Write("\nError in ReportEmbedScreenshot: " + e.Message);
            }
        }

        public string CaptureScreenshotFromEclipse()
        {
            if (sm_structureViewImageHandle != IntPtr.Zero)
            {
                NativeMethods.User32.Rect winRect = new NativeMethods.User32.Rect();
                NativeMethods.User32.GetWindowRect(sm_structureViewImageHandle, ref winRect);
                // Sizes below 16 pixels are raised to 16; for example, a window 0 wide still
                // yields a 16-wide capture.
                int width = Math.Max(winRect.right - winRect.left, 16);
                int height = Math.Max(winRect.bottom - winRect.top, 16);

                // Grab the screenshot of the image inside the Eclipse window.
                using (Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb))
                {
                    using (Graphics screenGraphics = Graphics.FromImage(bitmap))
                    {
                        // Copies whatever is on screen inside that rectangle, so any window
                        // covering it appears in the image.
                        screenGraphics.CopyFromScreen(winRect.left, winRect.top, 0, 0, new System.Drawing.Size(width, height),
                            CopyPixelOperation.SourceCopy);
                    }

                    // GetTempFileName creates an empty .tmp file, which Save then overwrites with
                    // PNG data.
                    string screenshotPath = Path.GetTempFileName();
                    bitmap.Save(screenshotPath, ImageFormat.Png);
                    return screenshotPath;
                }
            }
            else
            {
                throw new ArgumentException("Cannot find the right window handle in Eclipse "
                                            + "to take the screenshot.");
            }
        }

        /// <summary>
        /// Called as the end action with the host window and the queued list. It takes over the
        /// window's content for the capture workflow.
        /// </summary>
        internal void ShowTakeScreenshotWindow(Window wnd, object endActionData)
        {
            m_window = wnd;
            m_view = new TakeScreenshotWindow(OnScreenshotCapture, OnScreenshotDone);

            // Replace the window content with our view.
            m_window.Content = m_view;

            PositionScreenshotWindow();

            m_screenshotParameters = endActionData as List<ScreenshotParameters>;
            UpdateCaptionForNextScreenshot();
        }

        private void PositionScreenshotWindow()
        {
            // An unset WPF Width is NaN. In that case, or when the width is near zero, placement
            // is skipped.
            if (double.IsNaN(m_view.Width) || Math.Abs(m_view.Width) < 0.1)
            {
                // The window is not yet ready to be placed.
                return;
            }

            NativeMethods.User32.Rect eclipseRect = new NativeMethods.User32.Rect();
            if (sm_structureViewImageHandle != IntPtr.Zero &&
                NativeMethods.User32.GetWindowRect(sm_structureViewImageHandle, ref eclipseRect))
            {
                // Used only when the captured window's rectangle could be read.
                m_window.Left = 32;
                m_window.Top = 32;
            }
        }

        private void OnScreenshotCapture()
        {
            TakeScreenshot();

            // Update capture button text and enable the done button.
            m_view.IsDoneButtonEnabled = true;
            // Capturing again replaces the file at the same destination, because the copy step
            // deletes any existing file first.
            m_view.CaptureButtonText = "Re-Capture";
        }

        private void OnScreenshotDone()
        {
            // Drops the finished item. For example, with three items queued, the button reads
            // Next, Next, then Done, and the last press closes the window.
            m_screenshotParameters.RemoveAt(0);
            if (!m_screenshotParameters.Any())
            {
                m_window.Close();
            }
            else
            {
                UpdateCaptionForNextScreenshot();
            }
        }

        private void UpdateCaptionForNextScreenshot()
        {
            // Needs a non-empty list. Each execution adds one entry, so the end action starts with
            // at least one.
            m_view.Caption = m_screenshotParameters.First().Caption;
            m_view.IsDoneButtonEnabled = false;
            m_view.CaptureButtonText = "Capture";
            m_view.DoneButtonText = m_screenshotParameters.Count == 1 ? "Done" : "Next";
        }

        private void CopyScreenshotToReportLocation(string pngPath)
        {
            if (pngPath == null)
            {
                throw new ArgumentNullException("pngPath");
            }
            // A missing temporary file ends the copy without an error.
            if (!File.Exists(pngPath))
            {
                return;
            }

            // Always the head of the list, which is the item currently shown in the window.
            string screenShotPath = m_screenshotParameters.First().DestinationFilename;

            if (!Directory.Exists(Path.GetDirectoryName(screenShotPath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(screenShotPath));
            }

            // File.Move fails when the target already exists, so any earlier capture for this item
            // is removed first.
            if (File.Exists(screenShotPath))
            {
                File.Delete(screenShotPath);
            }

            // Move file to right location.
            File.Move(pngPath, screenShotPath);
        }

        private static IntPtr GetWindowHandleOfStructureImages(List<IntPtr> childWindows)
        {
            foreach (IntPtr hwnd in childWindows)
            {
                var buffer = new StringBuilder(256);
                // GetClassName returns 0 on failure, and such windows are skipped.
                if (NativeMethods.GetClassName(hwnd, buffer, buffer.Capacity) != 0)
                {
                    // Case-insensitive match. The first MDIClient child found is returned; if none
                    // matches, the result is zero.
                    if (string.Compare(buffer.ToString(), ChildWindowClassName, true, CultureInfo.InvariantCulture) == 0)
                    {
                        return hwnd;
                    }
                }
            }

            return IntPtr.Zero;
        }

        private static List<IntPtr> GetAllChildrenWindowHandles(IntPtr hParent, int maxCount)
        {
            var result = new List<IntPtr>();
            int ct = 0;
            IntPtr prevChild = IntPtr.Zero;
            IntPtr currChild = IntPtr.Zero;

            for (; ct < maxCount; ct++)
            {
                // With a parent given, FindWindowEx walks only direct children, each call starting
                // after prevChild. A zero result ends the list.
                currChild = NativeMethods.FindWindowEx(hParent, prevChild, null, null);
                if (currChild == IntPtr.Zero)
                {
                    break;
                }
                result.Add(currChild);
                prevChild = currChild;
            }

            return result;
        }

        #region Details
        public override string DisplayName
        {
            get { return "Embed Screenshot"; }
        }

        public override bool RequiresDetailedView
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The key is the label shown for the details text. The caption itself is stored per
        /// instance by SetDetailsText.
        /// </summary>
        private static readonly KeyValuePair<string, string> sm_detailsText = new KeyValuePair<string, string>("Image Caption", "");

        public override void SetDetailsText(string text)
        {
            m_screenshotCaption = text;
        }

        public override KeyValuePair<string, string> DetailsText
        {
            get
            {
                return sm_detailsText;
            }
        }
        #endregion
    }
}
