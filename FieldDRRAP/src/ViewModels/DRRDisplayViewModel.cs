/*
 * Builds the display data for up to four beams: for each one it stores the beam Id as a title and
 * renders a grayscale image from the beam's reference image. The constructor fills the slots in
 * beam order through GetTitle and GetDRR, which read the plan and design options held in the
 * fields. GetDRR scales the voxel values into an Rgb24 buffer and then has ImageService draw the
 * body outline on it, plus the target outline when the design data asks for it. The last step
 * wraps that buffer in a BitmapSource.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CYNOTEC.TPS.Common.Model.API;
using System.Linq;
using ImageTesting.Services;

namespace FieldDRRAP.ViewModels
{
    public class DRRDisplayViewModel
    {
        private PlanSetup _plan;
        private DRRDesignViewModel.DRRDesignData _drrDesignData;
        /// <summary>
        /// Slots are filled in enumeration order, so the first beam goes to DRR1 and DRRTitle1.
        /// Beams past the fourth are ignored, and an empty sequence leaves every slot null.
        /// </summary>
        public DRRDisplayViewModel(PlanSetup plan, IEnumerable<Beam> beams, DRRDesignViewModel.DRRDesignData drrDesignData)
        {
            _plan = plan;
            _drrDesignData = drrDesignData;
            if (beams.Any())
            {
                DRRTitle1 = GetTitle(beams.ElementAt(0));
                DRR1 = GetDRR(beams.ElementAt(0));
                if (beams.Count() > 1)
                {
                    DRRTitle2 = GetTitle(beams.ElementAt(1));
                    DRR2 = GetDRR(beams.ElementAt(1));
                }
                if (beams.Count() > 2)
                {
                    DRRTitle3 = GetTitle(beams.ElementAt(2));
                    DRR3 = GetDRR(beams.ElementAt(2));
                }
                if (beams.Count() > 3)
                {
                    DRRTitle4 = GetTitle(beams.ElementAt(3));
                    DRR4 = GetDRR(beams.ElementAt(3));
                }
            }
        }

        public string DRRTitle1 { get; set; }
        public string DRRTitle2 { get; set; }
        public string DRRTitle3 { get; set; }
        public string DRRTitle4 { get; set; }
        public BitmapSource DRR1 { get; set; }
        public BitmapSource DRR2 { get; set; }
        public BitmapSource DRR3 { get; set; }
        public BitmapSource DRR4 { get; set; }

        /// <summary>
        /// With no reference image, this falls back to a black 512 by 512 buffer at a resolution of
        /// 1, and contours are still drawn on it.
        /// </summary>
        private BitmapSource GetDRR(Beam beam)
        {
            var pixelFormat = PixelFormats.Rgb24;
            // For Rgb24 this is exactly three bytes per pixel with no padding (512 × 24 bits gives
            // 1536 bytes), which the loop below relies on when it writes pixel i at i * 3.
            var stride = ((512 * pixelFormat.BitsPerPixel) + 7) / 8;
            var pixelData = new byte[stride * 512];

            Image beamImage = beam.ReferenceImage;
            int XSize = 512;
            int YSize = 512;
            double xRes = 1;
            double yRes = 1;
            if (beamImage != null)
            {
                XSize = beamImage.XSize;
                YSize = beamImage.YSize;
                xRes = beamImage.XRes;
                yRes = beamImage.YRes;
                // GetVoxels fills the buffer as [x, y]; vox holds it row by row.
                int[,] tempVoxels = new int[XSize, YSize];
                beamImage.GetVoxels(0, tempVoxels);
                int[] vox = new int[XSize * YSize];
                for (int i = 0; i < XSize; i++)
                {
                    for (int j = 0; j < YSize; j++)
                    {
                        vox[i + (XSize * j)] = tempVoxels[i, j];
                    }
                }
                // The minimum and maximum over the whole image set the window, so contrast
                // stretches to the full byte range.
                var max = vox.Max();
                var min = vox.Min();
                stride = ((XSize * pixelFormat.BitsPerPixel) + 7) / 8;
                pixelData = new byte[stride * YSize];
                for (int i = 0; i < vox.Length; i++)
                {
                    double CTnumber = vox[i];
                    // For example, with min -1000 and max 3000, a value of 1000 maps to 255 × 0.5
                    // = 127.5, which Convert.ToByte rounds to 128.
                    Byte newColor = Convert.ToByte(255 * ((CTnumber - min) / (max - min)));
                    // Writing the same byte to all three channels gives gray, so the coloured
                    // contours added later stay distinguishable.
                    pixelData[(i * 3)] = newColor;
                    pixelData[(i * 3) + 1] = newColor;
                    pixelData[(i * 3) + 2] = newColor;
                }
            }
            // Only the first structure of DICOM type EXTERNAL is outlined, and it is drawn before
            // the target so the target outline lands on top.
            var externalStructure = _plan.StructureSet.Structures.FirstOrDefault(st => st.DicomType == "EXTERNAL");
            if (externalStructure != null)
            {
                Point[][] structureOutlines = beam.GetStructureOutlines(externalStructure, true);
                ImageService.AddContourToImage(structureOutlines, XSize, YSize, xRes, yRes, stride, externalStructure.Color, ref pixelData);
            }
            if (_drrDesignData.bTarget)
            {
                if (_plan.StructureSet.Structures.Any(st => st.Id.Equals(_plan.TargetVolumeID)))
                {
                    Structure tempStructure = _plan.StructureSet.Structures.First(st => st.Id.Equals(_plan.TargetVolumeID));
                    if (tempStructure != null)
                    {
                        Point[][] structureOutlines = beam.GetStructureOutlines(tempStructure, true);
                        ImageService.AddContourToImage(structureOutlines, XSize, YSize, xRes, yRes, stride, tempStructure.Color, ref pixelData);
                    }
                }
            }

            // 25.4 divided by the resolution turns millimetres per pixel into dots per inch, so a
            // resolution of 0.5 gives 50.8 dpi.
            return BitmapSource.Create(XSize, YSize, 25.4 / xRes, 25.4 / yRes, pixelFormat, null, pixelData, stride);
        }

        private string GetTitle(Beam beam)
        {
            return beam.Id;
        }
    }
}
