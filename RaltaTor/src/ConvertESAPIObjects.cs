/*
 * Copies an ESAPI dose or image grid, one plane at a time, into a managed 3D array indexed [x, y,
 * z]. Any axis whose grid direction points along the negative DICOM axis is reversed, so index
 * order follows the positive axis. Each method rounds the diagonal direction components to
 * integers and picks one of eight sign combinations. For every plane it reads voxels into a reused
 * 2D buffer, folds that plane into a running summary value, and copies it in parallel over x.
 * getLoopDirection separately maps a plan's treatment orientation to a forward or reverse
 * traversal flag.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CYNOTEC.TPS.Common.Model.API;
using CYNOTEC.TPS.Common.Model.Types;

namespace RaltaTor
{
    /// <summary>
    /// Holds only static members and no state. Every call allocates its own arrays, so calls do not
    /// affect one another.
    /// </summary>
    public class ConvertESAPIObjects
    {
        //The following function is used to convert the Dose from Varian Dose Object to 3D Array
        public static (double MaximumDose, double[,,] DoseArray, int[] SlicePosition) DoseTo3D(CYNOTEC.TPS.Common.Model.API.Dose dose)
        {
            int iSize = dose.XSize;
            int jSize = dose.YSize;
            int kSize = dose.ZSize;

            // Filled with 0 to kSize-1 in order in every branch. It records plane indices rather
            // than positions and is not reversed when z is flipped.
            int[] SlicePosition = new int[kSize];

            double[,,] doseArray = new double[iSize, jSize, kSize];
            // One buffer is reused for every plane. This works because each Parallel.For finishes
            // reading it before the next GetVoxels call overwrites it.
            int[,] doseBuffer = new int[iSize, jSize];
            // Starts at double.MinValue so the first plane's value always replaces it. If kSize is
            // 0 or no branch below runs, it is returned unchanged.
            double MaximumDose = double.MinValue;

            // Convert.ToInt32 rounds the double to the nearest integer (midpoints to even), so
            // 0.9999 becomes 1 and -1.0 stays -1. Only the x of XDirection, the y of YDirection
            // and the z of ZDirection are read, so the grid axes are taken as parallel to the
            // patient axes.
            int XDirection = Convert.ToInt32(dose.XDirection.x);
            int YDirection = Convert.ToInt32(dose.YDirection.y);
            int ZDirection = Convert.ToInt32(dose.ZDirection.z);

            // When every rounded component is 1 or -1, exactly one flag is 1. If any component
            // rounds to another value, for example 0 for an oblique axis, all eight are 0, no
            // branch runs, and the zero-filled arrays are returned.
            int possibility1 = (XDirection == 1 && YDirection == 1 && ZDirection == 1)? 1 : 0;            
            int possibility2 = (XDirection == -1 && YDirection == 1 && ZDirection == 1)? 1 : 0;
            int possibility3 = (XDirection == -1 && YDirection == -1 && ZDirection == 1) ? 1 : 0;
            int possibility4 = (XDirection == 1 && YDirection == -1 && ZDirection == 1) ? 1 : 0;
            int possibility5 = (XDirection == 1 && YDirection == 1 && ZDirection == -1) ? 1 : 0;
            int possibility6 = (XDirection == 1 && YDirection == -1 && ZDirection == -1) ? 1 : 0;
            int possibility7 = (XDirection == -1 && YDirection == 1 && ZDirection == -1) ? 1 : 0;
            int possibility8 = (XDirection == -1 && YDirection == -1 && ZDirection == -1) ? 1 : 0;            

            // All axes are positive, so voxels are copied without reindexing.
            if (possibility1 == 1)
            {
                for (int k = 0; k < kSize; k++)
                {
                    SlicePosition[k] = k;
                    // GetVoxels fills the buffer with the stored integer voxel values of plane k.
                    // They are copied unscaled, widened to double.
                    dose.GetVoxels(k, doseBuffer);
                    // Keeps the larger of the running value and what Utilities.MaximumOf2D returns
                    // for this plane.
                    MaximumDose = Math.Max(Utilities.MaximumOf2D(doseBuffer), MaximumDose);
                    // Each iteration writes only elements whose first index comes from its own i,
                    // so no two threads write the same element.
                    Parallel.For(0, iSize,  (int i) =>                    
                    {
                        for (int j = 0; j < jSize; j++)
                        {
                            doseArray[i, j, k] = doseBuffer[i, j];
                        }
                    });
                }
            }
            else if (possibility2 == 1)
            {
                for (int k = 0; k < kSize; k++)
                {
                    SlicePosition[k] = k;
                    dose.GetVoxels(k, doseBuffer);
                    MaximumDose = Math.Max(Utilities.MaximumOf2D(doseBuffer), MaximumDose);
                    Parallel.For(0, iSize, (int i) =>                    
                    {
                        for (int j = 0; j < jSize; j++)
                        {
                            // x is reversed: with iSize 512, buffer column 0 lands at index 511
                            // and column 511 at index 0.
                            doseArray[iSize - i - 1, j, k] = doseBuffer[i, j];
                        }
                    });
                }
            }
            else if (possibility3 == 1)
            {
                for (int k = 0; k < kSize; k++)
                {
                    SlicePosition[k] = k;
                    dose.GetVoxels(k, doseBuffer);
                    MaximumDose = Math.Max(Utilities.MaximumOf2D(doseBuffer), MaximumDose);
                    Parallel.For(0, iSize, (int i) =>
                    {
                        for (int j = 0; j < jSize; j++)
                        {
                            // Both x and y are reversed; z keeps plane order.
                            doseArray[iSize - i - 1, jSize - j - 1, k] = doseBuffer[i, j];
                        }
                    });
                }
            }
            else if (possibility4 == 1)
            {
                for (int k = 0; k < kSize; k++)
                {
                    SlicePosition[k] = k;
                    dose.GetVoxels(k, doseBuffer);
                    MaximumDose = Math.Max(Utilities.MaximumOf2D(doseBuffer), MaximumDose);
                    Parallel.For(0, iSize, (int i) =>
                    {
                        for (int j = 0; j < jSize; j++)
                        {
                            // Only y is reversed: with jSize 512, row j = 10 is stored at 501.
                            doseArray[i, jSize - j - 1, k] = doseBuffer[i, j];
                        }
                    });
                }
            }
            else if (possibility5 == 1)
            {
                for (int k = 0; k < kSize; k++)
                {
                    SlicePosition[k] = k;
                    dose.GetVoxels(k, doseBuffer);
                    MaximumDose = Math.Max(Utilities.MaximumOf2D(doseBuffer), MaximumDose);
                    Parallel.For(0, iSize, (int i) =>
                    {
                        for (int j = 0; j < jSize; j++)
                        {
                            // z is reversed: with 150 planes, plane k = 0 is stored at 149 and
                            // plane 149 at 0. SlicePosition still holds k.
                            doseArray[i, j, kSize - k - 1] = doseBuffer[i, j];
                        }
                    });
                }
            }
            else if (possibility6 == 1)
            {
                for (int k = 0; k < kSize; k++)
                {
                    SlicePosition[k] = k;
                    dose.GetVoxels(k, doseBuffer);
                    MaximumDose = Math.Max(Utilities.MaximumOf2D(doseBuffer), MaximumDose);
                    Parallel.For(0, iSize, (int i) =>
                    {
                        for (int j = 0; j < jSize; j++)
                        {
                            // y and z are reversed; x keeps buffer order.
                            doseArray[i, jSize - j - 1, kSize - k - 1] = doseBuffer[i, j];
                        }
                    });
                }
            }
            else if (possibility7 == 1)
            {
                for (int k = 0; k < kSize; k++)
                {
                    SlicePosition[k] = k;
                    dose.GetVoxels(k, doseBuffer);
                    MaximumDose = Math.Max(Utilities.MaximumOf2D(doseBuffer), MaximumDose);
                    Parallel.For(0, iSize, (int i) =>
                    {
                        for (int j = 0; j < jSize; j++)
                        {
                            // x and z are reversed; y keeps buffer order.
                            doseArray[iSize - i - 1, j, kSize - k - 1] = doseBuffer[i, j];
                        }
                    });
                }
            }
            else if (possibility8 == 1)
            {
                for (int k = 0; k < kSize; k++)
                {
                    SlicePosition[k] = k;
                    dose.GetVoxels(k, doseBuffer);
                    MaximumDose = Math.Max(Utilities.MaximumOf2D(doseBuffer), MaximumDose);
                    Parallel.For(0, iSize, (int i) =>
                    {
                        for (int j = 0; j < jSize; j++)
                        {
                            // All three axes are reversed.
                            doseArray[iSize - i - 1, jSize - j - 1, kSize - k - 1] = doseBuffer[i, j];
                        }
                    });
                }
            }

            // The named tuple lets callers read MaximumDose, DoseArray and SlicePosition by name.
            return (MaximumDose, doseArray, SlicePosition);
        }

        //Convert Images into 3D
        public static (int MaximumIntensity, int[,,] ImageArray, int[] SlicePosition) ImageTo3D(CYNOTEC.TPS.Common.Model.API.PlanningItem plan, CYNOTEC.TPS.Common.Model.API.Image image)
        {
            // Mirrors DoseTo3D case for case, keeping voxels as int. A 512 x 512 x 200 image gives
            // 52,428,800 ints, about 210 MB.
            int iSize = image.XSize;
            int jSize = image.YSize;
            int kSize = image.ZSize;

            int[] SlicePosition = new int[kSize];

            int[,,] imageArray = new int[iSize, jSize, kSize];
            int[,] imageBuffer = new int[iSize, jSize];
            int MaximumIntensity = int.MaxValue;

            // Same rounding and eight-way sign selection as in DoseTo3D, read from the image's own
            // direction vectors.
            int XDirection = Convert.ToInt32(image.XDirection.x);
            int YDirection = Convert.ToInt32(image.YDirection.y);
            int ZDirection = Convert.ToInt32(image.ZDirection.z);

            int possibility1 = (XDirection == 1 && YDirection == 1 && ZDirection == 1) ? 1 : 0;
            int possibility2 = (XDirection == -1 && YDirection == 1 && ZDirection == 1) ? 1 : 0;
            int possibility3 = (XDirection == -1 && YDirection == -1 && ZDirection == 1) ? 1 : 0;
            int possibility4 = (XDirection == 1 && YDirection == -1 && ZDirection == 1) ? 1 : 0;
            int possibility5 = (XDirection == 1 && YDirection == 1 && ZDirection == -1) ? 1 : 0;
            int possibility6 = (XDirection == 1 && YDirection == -1 && ZDirection == -1) ? 1 : 0;
            int possibility7 = (XDirection == -1 && YDirection == 1 && ZDirection == -1) ? 1 : 0;
            int possibility8 = (XDirection == -1 && YDirection == -1 && ZDirection == -1) ? 1 : 0;

            if (possibility1 == 1)
            {
                for (int k = 0; k < kSize; k++)
                {
                    SlicePosition[k] = k;
                    // The buffer is reused per plane; each parallel copy completes before the next
                    // plane is read into it.
                    image.GetVoxels(k, imageBuffer);
                    MaximumIntensity = Math.Min(Utilities.MinimumOf2D(imageBuffer), MaximumIntensity);
                    Parallel.For(0, iSize, (int i) =>
                    {
                        for (int j = 0; j < jSize; j++)
                        {
                            imageArray[i, j, k] = imageBuffer[i, j];
                        }
                    });
                }
            }
            else if (possibility2 == 1)
            {
                for (int k = 0; k < kSize; k++)
                {
                    SlicePosition[k] = k;
                    image.GetVoxels(k, imageBuffer);
                    MaximumIntensity = Math.Min(Utilities.MinimumOf2D(imageBuffer), MaximumIntensity);
                    Parallel.For(0, iSize, (int i) =>
                    {
                        for (int j = 0; j < jSize; j++)
                        {
                            // x is reversed: column i goes to iSize - i - 1.
                            imageArray[iSize - i - 1, j, k] = imageBuffer[i, j];
                        }
                    });
                }
            }
            else if (possibility3 == 1)

            {
                for (int k = 0; k < kSize; k++)
                {
                    SlicePosition[k] = k;
                    image.GetVoxels(k, imageBuffer);
                    MaximumIntensity = Math.Min(Utilities.MinimumOf2D(imageBuffer), MaximumIntensity);
                    Parallel.For(0, iSize, (int i) =>
                    {
                        for (int j = 0; j < jSize; j++)
                        {
                            // x and y are reversed, z in order.
                            imageArray[iSize - i - 1, jSize - j - 1, k] = imageBuffer[i, j];
                        }
                    });
                }
            }
            else if (possibility4 == 1)

            {
                for (int k = 0; k < kSize; k++)
                {
                    SlicePosition[k] = k;
                    image.GetVoxels(k, imageBuffer);
                    MaximumIntensity = Math.Min(Utilities.MinimumOf2D(imageBuffer), MaximumIntensity);
                    Parallel.For(0, iSize, (int i) =>
                    {
                        for (int j = 0; j < jSize; j++)
                        {
                            imageArray[i, jSize - j - 1, k] = imageBuffer[i, j];
                        }
                    });
                }
            }
            else if (possibility5 == 1)

            {
                for (int k = 0; k < kSize; k++)
                {
                    SlicePosition[k] = k;
                    image.GetVoxels(k, imageBuffer);
                    MaximumIntensity = Math.Min(Utilities.MinimumOf2D(imageBuffer), MaximumIntensity);
                    Parallel.For(0, iSize, (int i) =>
                    {
                        for (int j = 0; j < jSize; j++)
                        {
                            // Only z is reversed, so the first plane read ends up last in the
                            // array.
                            imageArray[i, j, kSize - k - 1] = imageBuffer[i, j];
                        }
                    });
                }
            }
            else if (possibility6 == 1)

            {
                for (int k = 0; k < kSize; k++)
                {
                    SlicePosition[k] = k;
                    image.GetVoxels(k, imageBuffer);
                    MaximumIntensity = Math.Min(Utilities.MinimumOf2D(imageBuffer), MaximumIntensity);
                    Parallel.For(0, iSize, (int i) =>
                    {
                        for (int j = 0; j < jSize; j++)
                        {
                            imageArray[i, jSize - j - 1, kSize - k - 1] = imageBuffer[i, j];
                        }
                    });
                }
            }
            else if (possibility7 == 1)

            {
                for (int k = 0; k < kSize; k++)
                {
                    SlicePosition[k] = k;
                    image.GetVoxels(k, imageBuffer);
                    MaximumIntensity = Math.Min(Utilities.MinimumOf2D(imageBuffer), MaximumIntensity);
                    Parallel.For(0, iSize, (int i) =>
                    {
                        for (int j = 0; j < jSize; j++)
                        {
                            imageArray[iSize - i - 1, j, kSize - k - 1] = imageBuffer[i, j];
                        }
                    });
                }
            }
            else if (possibility8 == 1)

            {
                for (int k = 0; k < kSize; k++)
                {
                    SlicePosition[k] = k;
                    image.GetVoxels(k, imageBuffer);
                    MaximumIntensity = Math.Min(Utilities.MinimumOf2D(imageBuffer), MaximumIntensity);
                    Parallel.For(0, iSize, (int i) =>
                    {
                        for (int j = 0; j < jSize; j++)
                        {
                            // All three axes are reversed.
                            imageArray[iSize - i - 1, jSize - j - 1, kSize - k - 1] = imageBuffer[i, j];
                        }
                    });
                }
            }

            return (MaximumIntensity, imageArray, SlicePosition);
        }

        /// <summary>
        /// Flag returned by getLoopDirection, with explicit values 0 for forward and 1 for reverse.
        /// </summary>
        public enum LoopDirectionEnum
        {
            ForwardDirection = 0,
            ReverseDirection = 1
        }

        /// <summary>
        /// Head-first supine or prone gives ForwardDirection, and feet-first supine or prone gives
        /// ReverseDirection. Every other orientation, such as decubitus, sitting or none, falls
        /// through to ForwardDirection.
        /// </summary>
        public static LoopDirectionEnum getLoopDirection(PlanSetup plan)
        {
            if (plan.TreatmentOrientation == PatientOrientation.HeadFirstSupine || plan.TreatmentOrientation == PatientOrientation.HeadFirstProne)
            {
                return LoopDirectionEnum.ForwardDirection;
            }
            else if (plan.TreatmentOrientation == PatientOrientation.FeetFirstSupine || plan.TreatmentOrientation == PatientOrientation.FeetFirstProne)
            {
                return LoopDirectionEnum.ReverseDirection;
            }
            else return LoopDirectionEnum.ForwardDirection;
        }

    }    
}
