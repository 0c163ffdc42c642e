using System;
using System.Windows;
using System.Windows.Media;

namespace ImageTesting.Services
{
    public static class ImageService
    {
        /// <summary>
        /// Draws each closed outline, given in mm from the image centre, into an Rgb24 pixel buffer of
        /// xSize by ySize pixels of xRes by yRes mm; points off the image are skipped.
        /// </summary>
        public static void AddContourToImage(Point[][] contours, int xSize, int ySize, double xRes, double yRes, int stride, Color color, ref byte[] pixelData)
        {
            foreach (Point[] contour in contours)
            {
                for (int i = 0; i < contour.Length; i++)
                {
                    Point from = contour[i];
                    Point to = contour[(i + 1) % contour.Length];
                    // One sample per pixel along the longer side of the segment.
                    int steps = (int)Math.Ceiling(Math.Max(Math.Abs(to.X - from.X) / xRes, Math.Abs(to.Y - from.Y) / yRes)) + 1;
                    for (int s = 0; s <= steps; s++)
                    {
                        int x = (int)Math.Round((from.X + (to.X - from.X) * s / steps) / xRes + xSize / 2.0);
                        int y = (int)Math.Round((from.Y + (to.Y - from.Y) * s / steps) / yRes + ySize / 2.0);
                        if (x < 0 || x >= xSize || y < 0 || y >= ySize) continue;
                        pixelData[y * stride + x * 3] = color.R;
                        pixelData[y * stride + x * 3 + 1] = color.G;
                        pixelData[y * stride + x * 3 + 2] = color.B;
                    }
                }
            }
        }
    }
}
