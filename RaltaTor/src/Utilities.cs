/*
 * Static helpers that reshape numeric grids and put 2D points into a closed tour order; the class
 * has no fields, so calls share no state. The grid helpers copy a 2D plane out of a 3D array along
 * one axis, transpose or flip 2D arrays, and shift, scale, convert or search arrays. Shift1D,
 * Scale2D, Offset2D, SortArray and SimulatedAnnealing change arrays passed to them, and myanneal
 * and myanneal2 swap entries in the arrays passed to them. SimulatedAnnealing works on 1-based
 * working copies: each step picks a tour segment, gets the length change from trncst or revcst,
 * lets metrop decide, and applies the move with trnspt or revers. furthestTSP builds its order by
 * repeated calls to furthestIndex and path, and the myanneal routines score pairwise exchanges
 * with path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Security;
using CYNOTEC.TPS.Common.Model.API;
using CYNOTEC.TPS.Common.Model.Types;
using System.Windows;
using System.Xaml;
using ScottPlot;


namespace RaltaTor
{
    // A set of methods useful for dealing with array manipulation and projection.
    public class Utilities
    {
        /// <summary>
        /// Linear scan that returns the position of the first element whose distance from value is
        /// strictly below epsilon, or -1 if none is. Example: {1.0, 2.0, 3.0}, value 2.05, epsilon
        /// 0.1 gives delta 0.05 at position 1, so the result is 1. The array may be in any order.
        /// </summary>
        public static int IndexOf1DUnsorted(double[] arrayIn, double value, double epsilon)
        {
            double delta = Double.MaxValue;
            foreach (double val in arrayIn)
            {
                delta = Math.Abs(val - value);
                if (delta < epsilon)
                {
                    // Array.IndexOf finds the first element exactly equal to val. Any earlier
                    // equal element would already have matched, so this is the current position.
                    return Array.IndexOf(arrayIn, val);
                }
            }
            return -1;
        }

        /// <summary>
        /// Treats the array as ascending and evenly spaced and maps value along the straight line
        /// from (first value, 0) to (last value, Length-1), then floors the result. Example: {0, 2,
        /// 4, 6} and value 3 give slope 3/6 = 0.5 and intercept 3 - 0.5*6 = 0, so floor(1.5) = 1. A
        /// value of 6 gives 3. A value outside the first and last elements gives -1. The array must
        /// not be empty.
        /// </summary>
        public static int IndexOf1DSorted(double[] arrayIn, double value)
        {
            int index = -1;

            double begin = arrayIn[0];
            double end = arrayIn[arrayIn.Length - 1];

            double X1 = 0;
            double X2 = arrayIn.Length - 1;

            // Both ends are inclusive, so the first and last values themselves are mapped.
            if (!(arrayIn[0] <= value && value <= arrayIn[arrayIn.Length - 1]))
                return index;
            else
            {
                // Slope is positions per unit of value. The intercept makes the last value map
                // exactly to the last position.
                double slope = ((X2 - X1) / (end - begin));
                double intercept = X2 - slope * end;

                // Flooring picks the grid point at or below value when the spacing is even.
                index = (int) Math.Floor((value) * slope + intercept) ;
                return index;
            }
        }


        /// <summary>
        /// Adds value to every element and returns the array it was given. Example: {1, 2} with 0.5
        /// becomes {1.5, 2.5} in the caller's array as well.
        /// </summary>
        public static double[] Shift1D(double[] arrayIn, double value)
        {
            // This is the same array object as the argument, not a copy.
            double[] arrayOut = arrayIn;
            for(int i=0; i < arrayIn.Length; i++)
            {
                arrayOut[i] += value; 
            }
            return arrayOut;
        }

        /// <summary>
        /// Builds evenly stepped integers. With the defaults start 0 and step 1, size is stop,
        /// giving 0..stop-1 with stop excluded. Otherwise size is (stop - start) / step + 1 with
        /// integer division, so stop is included when it falls on the grid. Example: Range(10, 2,
        /// 3) gives size 8/3 + 1 = 3, so {2, 5, 8}. Range(5) gives {0, 1, 2, 3, 4}. A negative
        /// computed size makes the array allocation throw.
        /// </summary>
        public static int[] Range(int stop, int start = 0, int step = 1)
        {
            int size = 1;
            if (step == 0)
            {
                // A zero step is rejected before it reaches the division in the size formula.
                throw new System.ArgumentOutOfRangeException();
            }
            if (start == 0 && step == 1)
            {
                size = stop;
            } 
            else
            {
                size = (stop - start) / (step) + 1;
            }
            // Each element comes from its index as i*step + start, so element values do not depend
            // on earlier ones.
            int[] arrayOut = new int[size];
            for(int i = 0; i < arrayOut.Length; i++)
            {
                arrayOut[i] = i * step + start;
            }
            return arrayOut;
         }

        /// <summary>
        /// Double version of Range with the same two size rules; the size quotient is cast to int,
        /// which truncates toward zero. Example: RangeDouble(1.0, 0.0, 0.25) gives (int)4 + 1 = 5
        /// values {0, 0.25, 0.5, 0.75, 1.0}. RangeDouble(3.7) takes the default branch, truncates
        /// 3.7 to 3, and gives {0, 1, 2}.
        /// </summary>
        public static double[] RangeDouble(double stop, double start = 0.0, double step = 1.0)
        {
            int size = 1;
            if (step == 0.0)
            {
                throw new System.ArgumentOutOfRangeException();
            }
            if (start == 0.0 && step == 1.0)
            {
                size = (int)stop;
            }
            else
            {
                size = (int)((stop - start) / (step)) + 1;
            }
            double[] arrayOut = new double[size];
            for (int i = 0; i < arrayOut.Length; i++)
            {
                // Each value is computed from its index rather than by repeated addition, so
                // rounding does not build up along the array.
                arrayOut[i] = i * step + start;
            }
            return arrayOut;
        }

        /// <summary>
        /// foreach on a multidimensional array visits every element in row-major order. An empty
        /// array returns Int32.MinValue.
        /// </summary>
        public static int MaximumOf2D(int[,] array2DIn)
        {
            int max = Int32.MinValue;
            foreach(int val in array2DIn)
            {
                if (val > max)
                    max = val;
            }
            return max;
        }

        /// <summary>
        /// An empty array returns Double.MaxValue. A comparison with NaN is false, so NaN elements
        /// are passed over.
        /// </summary>
        public static double MinimumOf2D(double[,] array2DIn)
        {
            double min = Double.MaxValue;
            foreach (double val in array2DIn)
            {
                if (val < min)
                    min = val;
            }
            return min;
        }

        /// <summary>
        /// Double version of MaximumOf2D; an empty array returns Double.MinValue.
        /// </summary>
        public static double MaximumOf2D(double[,] array2DIn)
        {
            double max = Double.MinValue;
            foreach (double val in array2DIn)
            {
                if (val > max)
                    max = val;
            }
            return max;
        }

        /// <summary>
        /// Int version of MinimumOf2D; an empty array returns Int32.MaxValue.
        /// </summary>
        public static int MinimumOf2D(int[,] array2DIn)
        {
            int min = Int32.MaxValue;
            foreach (int val in array2DIn)
            {
                if (val < min)
                    min = val;
            }
            return min;
        }

        /// <summary>
        /// Double version of Scale2D: multiplies every element of the caller's array and returns it.
        /// </summary>
        public static double[,] Scale2D(double[,] array2DIn, double scalefactor)
        {
            for (int i = 0; i < array2DIn.GetLength(0); i++)
            {
                for (int j = 0; j < array2DIn.GetLength(1); j++)
                {
                    array2DIn[i, j] *= scalefactor;
                }
            }
            return array2DIn;
        }

        /// <summary>
        /// Copy in which cells without dose (zero or less) are null, so the heatmap leaves them clear.
        /// </summary>
        public static double?[,] ConvertToDNull(double[,] array)
        {
            double?[,] arrayOut = new double?[array.GetLength(0), array.GetLength(1)];
            for (int i = 0; i < array.GetLength(0); i++)
            {
                for (int j = 0; j < array.GetLength(1); j++)
                {
                    arrayOut[i, j] = array[i, j] > 0 ? array[i, j] : (double?)null;
                }
            }
            return arrayOut;
        }

        /// <summary>
        /// Per-cell opacity of the dose wash: 1 where the dose reaches minDose, the lowest isodose level,
        /// and 0 below it.
        /// </summary>
        public static double?[,] Opacity(double[,] doses, double minDose)
        {
            double?[,] opacity = new double?[doses.GetLength(0), doses.GetLength(1)];
            for (int i = 0; i < doses.GetLength(0); i++)
            {
                for (int j = 0; j < doses.GetLength(1); j++)
                {
                    opacity[i, j] = doses[i, j] >= minDose ? 1 : 0;
                }
            }
            return opacity;
        }

        /// <summary>
        /// Explicit triple loop over all three axes. It finds the same maximum a foreach would, and
        /// returns Int32.MinValue for an empty array.
        /// </summary>
        public static int MaximumOf3D(int[,,] array3DIn)
        {
            int max = Int32.MinValue;
            int x = array3DIn.GetLength(0);
            int y = array3DIn.GetLength(1);
            int z = array3DIn.GetLength(2);

            for(int i = 0; i < x; i++)
            {
                for (int j = 0; j < y; j++)
                {
                    for (int k = 0; k < z; k++)
                    {
                        if (array3DIn[i,j, k] > max)
                            max = array3DIn[i, j, k];
                    }
                } 
            }
            return max;
        }
        /// <summary>
        /// Multiplies every element by scalefactor in the caller's array and returns that same
        /// array. Example: {{1, 2}, {3, 4}} with 3 becomes {{3, 6}, {9, 12}}.
        /// </summary>
        public static int[,] Scale2D(int [,] array2DIn, int scalefactor)
        {
            int[,] arrayOut = array2DIn;
            int x = arrayOut.GetLength(0);
            int y = arrayOut.GetLength(1);
            int scaler = (int) scalefactor;
            for(int i = 0; i < x ; i++)
            {
                for(int j = 0; j < y; j++)
                {
                       arrayOut[i,j] *= scaler;
                    
                }
            }
            return arrayOut;
        }

        /// <summary>
        /// Adds offset to every element of the caller's array and returns that same array. A NaN
        /// offset throws before any element is touched. Infinite offsets pass the check.
        /// </summary>
        public static double[,] Offset2D(double[,] array2DIn, double offset)
        {
            double[,] arrayOut = array2DIn;
            int x = arrayOut.GetLength(0);
            int y = arrayOut.GetLength(1);

            if (Double.IsNaN(offset))
                throw new System.NotFiniteNumberException();

            double increment = offset; 
            for (int i = 0; i < x; i++)
            {
                for (int j = 0; j < y; j++)
                {
 
                      arrayOut[i, j] += increment;
                }
            }
            return arrayOut;
        }
  
        /// <summary>
        /// Returns a new array where element i is the negation of element Length-1-i; the input is
        /// left unchanged. Example: {1, 2, 3} gives {-3, -2, -1}.
        /// </summary>
        public static double[] NegateReverse1D(double[] array)
        {
            double[] arrayOut = new double[array.Length];
            for(int i = 0; i < array.Length; i++)
            {
                arrayOut[i] = -array[array.Length - 1 - i]; 
            }
            return arrayOut;
        }


        /// <summary>
        /// Cross product a × b, which is perpendicular to both inputs by the right-hand rule.
        /// Example: a = (1,0,0) and b = (0,1,0) give (0,0,1). Parallel inputs give the zero vector.
        /// </summary>
        public static VVector GetZDirection(VVector a, VVector b)
        {
            return new VVector(a.y * b.z - a.z * b.y,
                               a.z * b.x - a.x * b.z,
                                a.x * b.y - a.y * b.x);
        }

        /// <summary>
        /// Element-by-element conversion into a new double array of the same shape.
        /// </summary>
        public static double[,] intArrayToDouble(int[,] array)
        {
            int length0 = array.GetLength(0);
            int length1 = array.GetLength(1);
            double[,] arrayOut = new double[length0, length1];
            for (int i = 0; i < length0; i++)
            {
                for (int j = 0; j < length1; j++)
                {
                    arrayOut[i, j] = (double)array[i, j];
                }
            }
            return arrayOut;
        }

        /// <summary>
        /// Converts to double and transposes: out[j,i] = in[i,j], so a 2x3 input becomes a 3x2
        /// output.
        /// </summary>
        public static double[,] intArrayToDoubleTranspose(int[,] array)
        {
            int length0 = array.GetLength(0);
            int length1 = array.GetLength(1);
            double[,] arrayOut = new double[length1, length0];
            for (int i = 0; i < length0; i++)
            {
                for (int j = 0; j < length1; j++)
                {
                    arrayOut[j, i] = (double)array[i, j];
                }
            }
            return arrayOut;
        }

        /// <summary>
        /// Transposes and also reverses both axes, which reflects the grid across its
        /// anti-diagonal. Example for a 2x3 input: in[0,0] lands at out[2,1] and in[1,2] lands at
        /// out[0,0].
        /// </summary>
        public static double[,] intArrayToDoubleRevTranspose(int[,] array)
        {
            int length0 = array.GetLength(0);
            int length1 = array.GetLength(1);
            double[,] arrayOut = new double[length1, length0];
            for (int i = 0; i < length0; i++)
            {
                for (int j = 0; j < length1; j++)
                {
                    arrayOut[length1 - 1 - j, length0 - 1 - i] = (double)array[i, j];
                }
            }
            return arrayOut;
        }


        /// <summary>
        /// Transposes and then reverses the new first axis: out[length1-1-j, i] = in[i,j]. Example
        /// for a 2x3 input: in[0,2] lands at out[0,0] and in[0,0] lands at out[2,0]. With the first
        /// index as row, this turns the grid 90 degrees counter-clockwise.
        /// </summary>
        public static double[,] intArrayToDoubleVFlip(int[,] array)
        {
            int length0 = array.GetLength(0);
            int length1 = array.GetLength(1);
            double[,] arrayOut = new double[length1, length0];
            for (int i = 0; i < length0; i++)
            {
                for (int j = 0; j < length1; j++)
                {
                    arrayOut[length1 - 1 - j, i] = (double)array[i, j];
                }
            }
            return arrayOut;
        }

        /// <summary>
        /// Plain transpose of a double grid into a new array with the two lengths swapped.
        /// </summary>
        public static double[,] Array2DTranspose(double[,] array)
        {
            int length0 = array.GetLength(0);
            int length1 = array.GetLength(1);
            double[,] arrayOut = new double[length1, length0];
            for (int i = 0; i < length0; i++)
            {
                for (int j = 0; j < length1; j++)
                {
                    arrayOut[j, i] = array[i, j];
                }
            }
            return arrayOut;
        }

        /// <summary>
        /// Double version of intArrayToDoubleRevTranspose, using the same anti-diagonal index
        /// mapping.
        /// </summary>
        public static double[,] Array2DRevTranspose(double[,] array)
        {
            int length0 = array.GetLength(0);
            int length1 = array.GetLength(1);
            double[,] arrayOut = new double[length1, length0];
            for (int i = 0; i < length0; i++)
            {
                for (int j = 0; j < length1; j++)
                {
                    arrayOut[length1 - 1 - j, length0 - 1 - i] = array[i, j];
                }
            }
            return arrayOut;
        }


        /// <summary>
        /// Double version of intArrayToDoubleVFlip, using the same index mapping.
        /// </summary>
        public static double[,] Array2DTransposeVFlip(double[,] array)
        {
            int length0 = array.GetLength(0);
            int length1 = array.GetLength(1);
            double[,] arrayOut = new double[length1, length0];
            for (int i = 0; i < length0; i++)
            {
                for (int j = 0; j < length1; j++)
                {
                    arrayOut[length1 - 1 - j, i] = array[i, j];
                }
            }
            return arrayOut;
        }


        /// <summary>
        /// Copies the 2D plane at sliceIndex along axis sliceDimension (0, 1 or 2). The two
        /// remaining axes keep their original order. Example: a 4x5x6 array with sliceDimension 1
        /// and sliceIndex 2 gives a 4x6 result with [i,k] = a[i,2,k]. An axis outside 0..2, or an
        /// index outside that axis, throws IndexOutOfRangeException before anything is allocated.
        /// </summary>
        public static int[,] SliceOf3DArray(int[,,] array, int sliceDimension, int sliceIndex, bool parallel = true, bool unsafePtr = false)
        {
            int[,,] localArr = array;
            int xSize = localArr.GetLength(0);
            int jSize = localArr.GetLength(1);
            int kSize = localArr.GetLength(2);
            if (sliceDimension != 0 && sliceDimension != 1 && sliceDimension != 2)
            { throw new System.IndexOutOfRangeException(); }
            if (sliceDimension == 0 && ((sliceIndex < 0) || (sliceIndex > xSize - 1)))
            { throw new System.IndexOutOfRangeException(); }
            if (sliceDimension == 1 && ((sliceIndex < 0) || (sliceIndex > jSize - 1)))
            { throw new System.IndexOutOfRangeException(); }
            if (sliceDimension == 2 && ((sliceIndex < 0) || (sliceIndex > kSize - 1)))
            { throw new System.IndexOutOfRangeException(); }

            if (sliceDimension == 0)
            {
                int[,] sliceArray = new int[jSize, kSize];
                // Each parallel iteration writes only its own row j of sliceArray, so rows need no
                // locking. Parallel.For returns only after all rows are filled.
                System.Threading.Tasks.Parallel.For(0, jSize, j =>
                {
                    for (int k = 0; k < kSize; ++k)
                    {
                        sliceArray[j, k] = localArr[sliceIndex, j, k];
                    }
                });
                return sliceArray;
            }
            if (sliceDimension == 1)
            {
                int[,] sliceArray = new int[xSize, kSize];
                System.Threading.Tasks.Parallel.For(0, xSize, i =>
                {
                    for (int k = 0; k < kSize; ++k)
                    {
                        sliceArray[i, k] = localArr[i, sliceIndex, k];
                    }
                });
                return sliceArray;
            }
            else
            {
                // Only axis 2 reaches this branch, because other values were rejected above.
                int[,] sliceArray = new int[xSize, jSize];
                System.Threading.Tasks.Parallel.For(0, xSize, i =>
                {
                    for (int j = 0; j < jSize; ++j)
                    {
                        sliceArray[i, j] = localArr[i, j, sliceIndex];
                    }
                });
                return sliceArray;
            }
        }

        /// <summary>
        /// Sequential overload for double volumes. It keeps the same validation and axis order as
        /// the parallel versions and gives the same results.
        /// </summary>
        public static double[,] SliceOf3DArray(double[,,] array, int sliceDimension, int sliceIndex)
        {
            double[,,] localArr = array;
            int xSize = localArr.GetLength(0);
            int jSize = localArr.GetLength(1);
            int kSize = localArr.GetLength(2);
            if (sliceDimension != 0 && sliceDimension != 1 && sliceDimension != 2)
            { throw new System.IndexOutOfRangeException(); }
            if (sliceDimension == 0 && ((sliceIndex < 0) || (sliceIndex > xSize - 1)))
            { throw new System.IndexOutOfRangeException(); }
            if (sliceDimension == 1 && ((sliceIndex < 0) || (sliceIndex > jSize - 1)))
            { throw new System.IndexOutOfRangeException(); }
            if (sliceDimension == 2 && ((sliceIndex < 0) || (sliceIndex > kSize - 1)))
            { throw new System.IndexOutOfRangeException(); }

            if (sliceDimension == 0)
            {
                double[,] sliceArray = new double[jSize, kSize];
                for (int j = 0; j < jSize; ++j)
                {
                    for (int k = 0; k < kSize; ++k)
                    {
                        sliceArray[j, k] = localArr[sliceIndex, j, k];
                    }
                }
                return sliceArray;
            }
            if (sliceDimension == 1)
            {
                double[,] sliceArray = new double[xSize, kSize];
                for (int i = 0; i < xSize; ++i)
                {
                    for (int k = 0; k < kSize; ++k)
                    {
                        sliceArray[i, k] = localArr[i, sliceIndex, k];
                    }
                }
                return sliceArray;
            }
            else
            {
                double[,] sliceArray = new double[xSize, jSize];
                for (int i = 0; i < xSize; ++i)
                {
                    for (int j = 0; j < jSize; ++j)
                    {
                        sliceArray[i, j] = localArr[i, j, sliceIndex];
                    }
                }
                return sliceArray;
            }
        }
        /// <summary>
        /// Parallel overload for double volumes, matching the int version: rows of the result are
        /// filled concurrently, one row per iteration.
        /// </summary>
        public static double[,] SliceOf3DArray(double[,,] array, int sliceDimension, int sliceIndex, bool parallel, bool unsafePtr = false)
        {
            double[,,] localArr = array;
            int xSize = localArr.GetLength(0);
            int jSize = localArr.GetLength(1);
            int kSize = localArr.GetLength(2);
            if (sliceDimension != 0 && sliceDimension != 1 && sliceDimension != 2)
            { throw new System.IndexOutOfRangeException(); }
            if (sliceDimension == 0 && ((sliceIndex < 0) || (sliceIndex > xSize - 1)))
            { throw new System.IndexOutOfRangeException(); }
            if (sliceDimension == 1 && ((sliceIndex < 0) || (sliceIndex > jSize - 1)))
            { throw new System.IndexOutOfRangeException(); }
            if (sliceDimension == 2 && ((sliceIndex < 0) || (sliceIndex > kSize - 1)))
            { throw new System.IndexOutOfRangeException(); }

            if (sliceDimension == 0)
            {
                double[,] sliceArray = new double[jSize, kSize];
                System.Threading.Tasks.Parallel.For(0, jSize, j =>
                {
                    for (int k = 0; k < kSize; ++k)
                    {
                        sliceArray[j, k] = localArr[sliceIndex, j, k];
                    }
                });
                return sliceArray;
            }
            if (sliceDimension == 1)
            {
                double[,] sliceArray = new double[xSize, kSize];
                System.Threading.Tasks.Parallel.For(0, xSize, i =>
                {
                    for (int k = 0; k < kSize; ++k)
                    {
                        sliceArray[i, k] = localArr[i, sliceIndex, k];
                    }
                });
                return sliceArray;
            }
            else
            {
                double[,] sliceArray = new double[xSize, jSize];
                System.Threading.Tasks.Parallel.For(0, xSize, i =>
                {
                    for (int j = 0; j < jSize; ++j)
                    {
                        sliceArray[i, j] = localArr[i, j, sliceIndex];
                    }
                });
                return sliceArray;
            }
        }


        /// <summary>
        /// Exchanges two entries in place; equal indices leave the array unchanged.
        /// </summary>
        public static void swap(double[] arr, int i, int j)
        {
            double tmp = arr[i];
            arr[i] = arr[j];
            arr[j] = tmp;
        }
        /// <summary>
        /// Lomuto partition over low..high inclusive with the last element as pivot. Entries
        /// strictly below the pivot move to the front, and equal ones stay to the right. Every swap
        /// is repeated on both mirror arrays, so entries that started at the same index stay
        /// together. Example: {3, 1, 2} with pivot 2 swaps positions 0 and 1 to get {1, 3, 2}, then
        /// places the pivot to get {1, 2, 3}, and returns 1.
        /// </summary>
        public static int partition(double[] arrToSort, double[] mirrorSorted, double[] mirrorSorted2, int low, int high)
        {
            double pivot = arrToSort[high];
            int i = (low - 1);

            for (int j = low; j <= high - 1; j++)

            {
                if (arrToSort[j] < pivot)
                {
                    i = i + 1;
                    swap(arrToSort, i, j);
                    swap(mirrorSorted, i, j);
                    swap(mirrorSorted2, i, j);
                }

            }
            // Moves the pivot just after the last smaller entry, which is its final sorted
            // position.
            swap(arrToSort, i + 1, high);
            swap(mirrorSorted, i + 1, high);
            swap(mirrorSorted2, i + 1, high);
            return (i + 1);

        }


        /// <summary>
        /// Quicksort into ascending order over low..high inclusive; callers pass 0 and Length-1 for
        /// a full sort. Both mirror arrays need entries at least up to high, and they are reordered
        /// in step with the keys.
        /// </summary>
        public static void SortArray(double[] arrayToSort, double[] mirrorSorted, double[] mirrorSorted2, int low, int high)
        {
            if (low < high)
            {
               

                    /* partition the array */
                    int pivotIndex = partition(arrayToSort, mirrorSorted, mirrorSorted2, low, high);
                    /* recursively sort elements of the 2 sub-arrays */
                    SortArray(arrayToSort, mirrorSorted, mirrorSorted2, low, pivotIndex - 1);
                    SortArray(arrayToSort, mirrorSorted, mirrorSorted2, pivotIndex + 1, high);
            }
        }

        /// <summary>
        /// Metropolis annealing of a closed tour. order gives the starting visit sequence, and its
        /// entries are used directly as indices into the 1-based copies, so they must be city
        /// numbers 1..ncity. The temperature starts at 10 and is multiplied by 0.99 after each
        /// round until it falls to 1e-6, which takes about 1604 rounds. The final sequence is
        /// written back into order, and that same array is returned. The segment draw can only
        /// finish when there are at least three cities.
        /// </summary>
        public static int[] SimulatedAnnealing(double[] xs, double[] ys, int[] order)
        {
            System.Console.WriteLine("In Simulatedannealing");
            /********** The working arrays get a dummy first element so that
                the cities are indexed from 1 to ncity.
                **********/
            bool metropolisResult = false;
            // j holds the current tour as city numbers in slots 1..ncity; slot 0 is unused.
            int ncity = xs.Length;
            double[] x = new double[ncity + 1];
            double[] y = new double[ncity + 1];
            int[] j = new int[ncity + 1];

            // Maximum move attempts per temperature round.
            int newUpperRange = 100 * ncity;
            // A round also ends early once this many moves have been accepted.
            int newDownRange = 10 * ncity;
            double temperatureMultiplier = 0.99;

            int status = 0;
            double t = 0.0;
            // metrop compares this temperature with length changes, so it is in the same units as
            // the coordinates.
            double temp = 10.0;
            double de = 0.0;
            // Array size is the num of cities in city array +1.
            // set dummy element to 0;
            int index = 0; int jndex = 0; int rnum = 0; 
            // n holds tour positions n[1]..n[6] that are shared by the cost and move helpers; slot
            // 0 is unused.
            int[] n = new int[7];
            double xchange;
            // Time-seeded, so separate runs can return different tours.
            Random rand =  new Random();


            // Fill arrays 1 to n.
            for (var i = 0; i < ncity; ++i)
            {
                // Shifts every input by one slot to match the 1-based indexing used by the
                // helpers.
                x[i + 1] = xs[i];
                y[i + 1] = ys[i];
                j[i + 1] = order[i];
            }

            // t is the distance starting from the initial array order (could be random or in given order)
            for (var i = 1; i < ncity; ++i)
            {
                // Adds the leg from the city at position i to the city at position i+1.
                index = j[i]; jndex = j[i + 1]; 
                t = t + alen(x[index], x[jndex], y[index], y[jndex]);
            }
            // add the distance of the last element to the first element.  
            // This completes the circuit and will be used as a starting point
            // to see if a better distance can be traveled.
            index = j[ncity]; // last element
            jndex = j[1];  // first element
            // Closing leg from the last position back to the first, which makes t the full
            // closed-tour length.
            t = t + alen(x[index], x[jndex], y[index], y[jndex]);

            // Set up to solve a traveling salesman problem like a metropolis solver
            // using a simulated annealing algorithm.
            // Keep lowering the temperature until it is low enough and no
            // change is accepted any more.
            // status counts the accepted changes at a temperature.
            //
            xchange = double.MaxValue;

            // Each pass is one temperature round.
            while (temp > 0.000001)
            {
               xchange = t;
                status = 0;
                // Let's first try repeatedly to find something better given
                // our temperature.
                for (var i = 1; i <= newUpperRange; ++i)
                {
                    // repeat the random selection until the segment between
                    // the chosen cities holds at least 3 cities.
                    rnum = 0;
                    while (rnum < 3)
                    {
                        // n[1] is uniform over 1..ncity. n[2] is drawn from 1..ncity-1 and moved
                        // up by one when it is at or above n[1], so it is uniform over the other
                        // positions and never equals n[1].
                        n[1] = 1 + (int)(ncity * rand.NextDouble()); //transform value between 1 and ncity;
                        n[2] = 1 + (int)((ncity - 1) * rand.NextDouble()); // transform value between 1 and ncity 
                        if (n[2] >= n[1]) ++n[2];
                        // rnum is the number of forward steps around the tour from position n[2]
                        // to n[1]. Example: ncity 10, n[1] = 2 and n[2] = 5 give 1 + (2 - 5 + 9) %
                        // 10 = 7. The draw repeats while rnum is below 3.
                        rnum = 1 + (n[1] - n[2] + ncity - 1) % ncity;
                    }
                    // A fair coin chooses between moving the segment n[1]..n[2] elsewhere and
                    // reversing it.
                    if (rand.Next(0, 2) == 0)
                    {
                        // n[3] falls from n[2]+1 to n[2]+rnum-2, which is outside the segment and
                        // leaves room for n[4] = n[3]+1 before n[1]. Example: n[2] = 5 and rnum =
                        // 7 give 6..10.
                        n[3] = n[2] + (int)((Math.Abs(rnum - 2)) * rand.NextDouble()) + 1;  //number between n[2] and n[2] + abs|rnum-2|+1
                        // Wraps n[3] back into 1..ncity when it passes the end of the tour.
                        n[3] = 1 + (n[3] - 1) % ncity;  // make sure the number between is also valid
                        (int[] n, double de) trncstOutput = trncst(x, y, j, ncity, n);
                        // trncst fills n[4]..n[6] in this same array and returns it with the
                        // tour-length change de.
                        n = trncstOutput.n;
                        de = trncstOutput.de;
                        // Improvements are always accepted; a longer tour is accepted with a
                        // probability that shrinks as the temperature falls.
                        metropolisResult = metrop(de, temp, rand);
                        if (metropolisResult)
                        {
                            ++status;
                            // The running length is updated by de rather than by measuring the
                            // whole tour again.
                            t = t + de;
                            // trnspt builds a new sequence, and j is pointed at it.
                            j = trnspt(j, ncity, n);
                        }
                    } 
                    else
                    {
                        (int[] n, double de) revcstOutput = revcst(x, y, j, ncity, n);
                        // revcst sets n[3] and n[4] to the neighbours just outside the segment and
                        // returns the length change.
                        n = revcstOutput.n;
                        de = revcstOutput.de;
                        metropolisResult = metrop(de, temp, rand);
                        if (metropolisResult)
                        {
                            ++status;
                            t = t + de;
                            // revers reorders j in place.
                            revers(j, ncity, n);
                        }

                    }
                    // Ends the round early once enough moves have been accepted at this
                    // temperature.
                    if (status >= newDownRange) break;
                } // end loop on repeating temperature changes

                // Logs the temperature, tour length and accepted moves for each round.
                Console.WriteLine(String.Format("T= {0} Path Length = {1}, Successful Moves: {2}", temp,t, status));
                temp = temp * temperatureMultiplier;
                // This condition can hold only in the same pass where the while test fails, so
                // both exits write the same final tour into order.
                if (status == 0 && temp < 0.000001)
                {
                    for (var i = 1; i <= ncity; ++i)
                    {
                        // Converts from the 1-based working tour back to 0-based slots in order.
                        order[i-1] = j[i];
                    }
                    return order;
                }


            }
            // Fill final array back into input array.
            for (var i = 1; i <= ncity; ++i)
            {
                order[i-1] = j[i];
            }
            return order;

        }


        /// <summary>
        /// Reverses the tour between positions n[1] and n[2] inclusive, going forward around the
        /// tour with wrap-around, by swapping pairs from both ends inward. Example: ncity 10, n[1]
        /// = 9 and n[2] = 2 cover positions 9, 10, 1, 2; the loop swaps 9 with 2, then 10 with 1.
        /// </summary>
        private static int[] revers(int[] iorder, int ncity, int[] n)
        {
            // The bound is half the segment length. An odd middle element stays in place.
            for(int i = 1; i <=  ( 1 + (n[2] - n[1] + ncity) % ncity )/2; ++i )
             {
                int j = 1 + (n[1] + i - 2) % ncity;
                int k = 1 + (n[2] - i + ncity) % ncity;
                int itmp = iorder[j];
                iorder[j] = iorder[k];
                iorder[k] = itmp;

            }
            return iorder;
        }

        /// <summary>
        /// Change in tour length if the segment n[1]..n[2] is reversed. n[3] is the position just
        /// before n[1] and n[4] the one just after n[2], both wrapped. The legs n[3]-n[1] and
        /// n[2]-n[4] are removed, and n[3]-n[2] and n[1]-n[4] are added. Example: n[1] = 1 in a
        /// tour of 10 gives n[3] = 1 + 9 % 10 = 10.
        /// </summary>
        private static (int[],double) revcst(double[] x, double[] y, int[] iorder, int ncity, int[] n)
        {
            int ic;
            double de;
            double[] xx = new double[5];
            double[] yy = new double[5];
            n[3] = 1 + (n[1] + ncity - 2) % ncity;
            n[4] = 1 + n[2] % ncity;
            for (int i = 1; i <= 4; ++i)
            {
                ic = iorder[n[i]];
                xx[i] = x[ic];
                yy[i] = y[ic];
            }
            de = -alen(xx[1], xx[3], yy[1], yy[3]) - alen(xx[2], xx[4], yy[2], yy[4])
                   + alen(xx[1], xx[4], yy[1], yy[4]) + alen(xx[2], xx[3], yy[2], yy[3]);
            // Returns the same n array it was given, now holding n[3] and n[4].
            return (n, de);
            }

        /// <summary>
        /// Builds a new sequence that lifts segment n[1]..n[2] out and puts it between n[3] and
        /// n[4]. The result starts with the segment, then runs n[4]..n[5], then n[6]..n[3].
        /// Example: ncity 10, n = 2, 5, 8, 9, 1, 6 gives run lengths 4, 3 and 3, so the result is
        /// positions 2-5, 9, 10, 1, 6-8. As a cycle, this links n[2] to n[4], n[5] to n[6], and
        /// n[3] back to n[1].
        /// </summary>
        private static int[] trnspt(int[] iorder, int ncity, int[] n)
        {
            int[] jorder = new int[iorder.Length];
            int[] m = new int[4];
            int ic;
            // Each m value counts the positions in one run, inclusive and wrapped; the three runs
            // add up to ncity.
            m[1] = 1 + (n[2] - n[1] + ncity) % ncity;
            m[2] = 1 + (n[5] - n[4] + ncity) % ncity;
            m[3] = 1 + (n[3] - n[6] + ncity) % ncity;
            int j = 1;
            for (var i = 1; i <= m[1]; ++i)
            {
                ic = 1 + (i + n[1] - 2) % ncity;
                jorder[j] = iorder[ic];
                ++j;
            }
            for (var i = 1; i <= m[2]; ++i)
            {
                ic = 1 + (i + n[4] - 2) % ncity;
                jorder[j] = iorder[ic];
                ++j;
            }
            for (var i = 1; i <= m[3]; ++i)
            {
                ic = 1 + (i + n[6] - 2) % ncity;
                jorder[j] = iorder[ic];
                ++j;
            }
            return jorder;
        }



        /*//       METROP DETERMINES WHETHER OR NOT A METROPOLIS STEP IS ACCEPTED.        \\*/
        private static  bool metrop(double de, double t, Random ran3)
        {
            // An increase de is accepted with probability exp(-de/t). Example: de = 1 gives about
            // 0.905 at t = 10 but about 4.5e-5 at t = 0.1.
            double tmp = ran3.NextDouble();
            return (de < 0.0) || (tmp < Math.Exp(-de / t));
        }


        /// <summary>
        /// Change in tour length for moving segment n[1]..n[2] between n[3] and n[4]. It fills n[4]
        /// (after n[3]), n[5] (before n[1]) and n[6] (after n[2]), then looks up the cities at all
        /// six positions. Legs n[2]-n[6], n[1]-n[5] and n[3]-n[4] are removed, and n[1]-n[3],
        /// n[2]-n[4] and n[5]-n[6] are added, matching the sequence that trnspt builds.
        /// </summary>
        private static (int[], double) trncst(double[] x, double[] y, int[] iorder, int ncity, int[] n)
        {
            double de;
            int ic;
            double[] xx = new double[7];
            double[] yy = new double[7];
            n[4] = 1 + n[3] % ncity;
            n[5] = 1 + (n[1] + ncity - 2) % ncity;
            n[6] = 1 + n[2] % ncity;
            for (var i = 1; i <= 6; ++i)
            {
                ic = iorder[n[i]];
                xx[i] = x[ic];
                yy[i] = y[ic];
            }
           de = -alen(xx[2], xx[6], yy[2], yy[6]) - alen(xx[1], xx[5], yy[1], yy[5]) -
                  alen(xx[3], xx[4], yy[3], yy[4]) + alen(xx[1], xx[3], yy[1], yy[3]) +
                  alen(xx[2], xx[4], yy[2], yy[4]) + alen(xx[5], xx[6], yy[5], yy[6]);
            return (n, de);
        }

        public static double alen(double x1, double x2, double y1, double y2)
        {
            // Euclidean distance. The arguments are both x values first, then both y values.
            // Example: alen(0, 3, 0, 4) = 5.
            return Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1));
        }

        /// <summary>
        /// Sweeps every index pair (j1, j2), swaps the pair, scores the tour with path, and keeps a
        /// shorter result or a longer one with probability exp(-|difference|/sig). sig starts at 1
        /// and is multiplied by 0.99 after each sweep. Example: a difference of 2 at sig 1 is
        /// accepted with probability about 0.135. The run stops once a sweep accepts no exchange or
        /// the accepted count reaches 100 times the point count, both checked before each sweep.
        /// </summary>
        public static (double[] xs, double[] ys) myanneal(double[] xs, double[] ys, double [] thetas)
        {
            // dumxs and dumys are the caller's xs and ys, so accepted swaps act on those arrays,
            // and the returned tuple holds the same two arrays. Each exchange is tried on copies.
            double[] dumxs  = xs;
            double[] dumys  = ys;
            double[] dumxCopy = (double[])xs.Clone();
            double[] dumyCopy = (double[])ys.Clone();

            double pathLen = path(dumxs,dumys);
            Console.WriteLine(String.Format("initial path length {0}", pathLen));
            Random randomnum = new Random();

            double tmp = 0.0;
            double lastpath = Double.MaxValue;
            int count = 0;
            double sig = 1.0;
            while (pathLen != lastpath)
            {
                // Caps the run using the number of accepted exchanges rather than the number of
                // sweeps.
                if (count >= 100 * xs.Length)
                    break;
                lastpath = pathLen;
                int j1 = 0;
                int j2 = 0;
                for (j1 = 0; j1 < xs.Length; ++j1)
                {
                    for (j2 = j1 + 1; j2 < xs.Length; ++j2)
                    {
                        swap(dumxCopy, j1, j2);
                        swap(dumyCopy, j1, j2);

                        tmp = path(dumxCopy, dumyCopy);
                        if (tmp < pathLen)
                        {
                            swap(dumxs, j1, j2);
                            swap(dumys, j1, j2);
                            pathLen = tmp;
                            ++count;
                        }
                        else
                        {
                            if (randomnum.NextDouble() < Math.Exp(-Math.Abs(tmp - pathLen) / sig))
                            {
                                swap(dumxs, j1, j2);
                                swap(dumys, j1, j2);
                                pathLen = tmp;
                                ++count;
                            }
                        }
                        dumxCopy = (double[])dumxs.Clone();
                        dumyCopy = (double[])dumys.Clone();
                    }
                }
                sig = sig * .99;
            }
            Console.WriteLine(String.Format("final path length {0}", pathLen));
            return (dumxs, dumys);
        }

        /// <summary>
        /// Same pairwise exchange scheme as myanneal, but sig starts at 10 and the loop runs while
        /// fewer than 10 times the point count have been accepted and the last sweep accepted one.
        /// The count is tested only between full sweeps, so it can pass that limit. Each accepted
        /// exchange is logged, and the caller's arrays are the ones acted on and returned.
        /// </summary>
        public static (double[] xs, double[] ys) myanneal2(double[] xs, double[] ys, double[] thetas)
        {
            double[] dumxs = xs;
            double[] dumys = ys;
            double[] dumxCopy = (double[])xs.Clone();
            double[] dumyCopy = (double[])ys.Clone();

            double pathLen = path(dumxs, dumys);
            Console.WriteLine(String.Format("initial path length {0}", pathLen));
            Random randomnum = new Random();

            double tmp = 0.0;
            double lastpath = Double.MaxValue;
            int count = 0;
            double sig = 10;

            while(count < 10*xs.Length && pathLen != lastpath)
            {
                lastpath = pathLen;
                int j1 = 0;
                int j2 = 0;

                for (j1 = 0; j1 < xs.Length; ++j1)
                {
                    for (j2 = j1 + 1; j2 < xs.Length; ++j2)
                    {
                        swap(dumxCopy, j1, j2);
                        swap(dumyCopy, j1, j2);

                        tmp = path(dumxCopy, dumyCopy);
                        if (tmp < pathLen)
                        {
                            swap(dumxs, j1, j2);
                            swap(dumys, j1, j2);
                            pathLen = tmp;
                            Console.WriteLine(String.Format("new path {0} {1} {2} {3}", pathLen, tmp, lastpath, count));
                            count++;

                        }
                        else
                        {
                            if (randomnum.NextDouble() < Math.Exp(-Math.Abs(tmp - pathLen) / sig))
                            {
                                swap(dumxs, j1, j2);
                                swap(dumys, j1, j2);
                                pathLen = tmp;
                                Console.WriteLine(String.Format("new path {0} {1} {2} {3}", pathLen, tmp, lastpath, count));
                                count++;

                            }
                        }
                        dumxCopy = (double[])dumxs.Clone();
                        dumyCopy = (double[])dumys.Clone();
         
                    }
                }
                sig = sig * .99;
            }
            Console.WriteLine(String.Format("final path length {0}", pathLen));
            return (dumxs, dumys);
        }


        /// <summary>
        /// Length of the closed route through the points in array order: the legs between
        /// neighbours plus the leg from the last point back to the first. Example: (0,0), (1,0),
        /// (1,1), (0,1) gives 3 + 1 = 4. A single point gives 0.
        /// </summary>
        public static double path(double[] x, double[] y)
        {            
            double totalpath = 0.0;
            double[] xIn = x;
            double[] yIn = y;
            for (int i = 0; i < xIn.Length-1; ++i)
            {
                totalpath += alen(xIn[i+1], xIn[i], yIn[i+1], yIn[i]);
            }
            // complete the path adding in distance from last point to start point
            totalpath += alen(xIn[0], x[xIn.Length-1], yIn[0], yIn[yIn.Length - 1]);
            return totalpath;
        }

        /// <summary>
        /// Farthest-insertion ordering. The first input point seeds the route and the point found
        /// farthest from it is added next. Each later round takes the remaining point farthest from
        /// any routed point and inserts it where the closed route from path is shortest. The inputs
        /// are copied into lists, so the caller's arrays are not changed, and new arrays are
        /// returned.
        /// </summary>
        public static (double[] xs, double[] ys) furthestTSP(double[] xs, double[] ys)
        {
            List<double> xOrdered = new List<double>();
            List<double> yOrdered = new List<double>();
            List<double> xs1 = xs.ToList();
            List<double> ys1 = ys.ToList();
            // Begin the list by moving whatever is the first element in the xs, ys list into orderedLists.
            xOrdered.Add(xs1[0]);
            // The point is removed from the remaining lists right after it is copied, so it cannot
            // be chosen again.
            xs1.RemoveAt(0);
            yOrdered.Add(ys1[0]);
            ys1.RemoveAt(0);
            int furthestPointIndex = 0; // placeholder until furthestPointIndex is set follow codeblock;
            double maxDistance = 0;

            // Find the furthest value from the current point in the ordered Lists.
            (furthestPointIndex, maxDistance) = furthestIndex(xs1.ToArray(), ys1.ToArray(), xOrdered[0], yOrdered[0]);
            // furthestPointIndex indexes the remaining lists, so it is read before those entries
            // are removed.
            xOrdered.Add(xs1[furthestPointIndex]);
            yOrdered.Add(ys1[furthestPointIndex]);
            xs1.RemoveAt(furthestPointIndex);
            ys1.RemoveAt(furthestPointIndex);

            //For each iteration in the following algorithm, take the current set of ordered cities, find the furthest city away from each of the 
            // cities in the ordered list, choose the overall furthest city. 
            // Calculate the path length with the city inserted at each position of the ordered list
            // and keep the position with the shortest path.
            while (xs1.Count > 0)
            {
                // The first comparison always replaces this start value. The strict > below keeps
                // the earliest routed point on ties.
                double maxDist = double.MinValue;
                int maxDistIndex = 0;
                // each iteration takes ordered elements and searches for a remaining in list
                // that is farthest away from that given element.
                // Then search whole list for the element in the given list that is farthest
                // from the orderedList.
                // Store that value and the xs1/ys1 element so it can be appended at the correct position
                // in the xOrdered/yOrdered list.
                for (int i = 0; i < xOrdered.Count; ++i)
                {
                    (furthestPointIndex, maxDistance) = furthestIndex(xs1.ToArray(), ys1.ToArray(), xOrdered[i], yOrdered[i]);
                    if (maxDistance > maxDist)
                    {
                        maxDist = maxDistance;
                        maxDistIndex = furthestPointIndex;
                    }
                }

                // Find the index within xOrdered and yOrdered at which the chosen xs1/ys1 entry will be inserted.
                // The new index to be chosen is the one that when added
                // in the xOrdered list will minimize the overall path length.
                double pathInc = Double.MaxValue;
                // Defaults to the front of the route if no candidate is shorter.
                int appendIndex = 0;
                double pathTmp = 0;

                double[] tmpxOrderArray;
                double[] tmpyOrderArray;


                // i runs up to Count inclusive, so inserting after the last routed point is also
                // tried.
                for (int i = 0; i < xOrdered.Count+1; ++i)
                {
                    // Builds a fresh candidate route with the chosen point placed at slot i and
                    // the routed points shifted around it.
                    tmpxOrderArray = new double[xOrdered.Count + 1];
                    tmpyOrderArray = new double[yOrdered.Count + 1];
                    for (int j = 0; j < tmpxOrderArray.Length; ++j)
                    {
                        if (j < i)
                        {
                            tmpxOrderArray[j] = xOrdered[j];
                            tmpyOrderArray[j] = yOrdered[j];
                        }
                        else if (j == i)
                        {
                            tmpxOrderArray[j] = xs1[maxDistIndex];
                            tmpyOrderArray[j] = ys1[maxDistIndex];
                        }
                        else if (j > i)
                        {
                            tmpxOrderArray[j] = xOrdered[j - 1];
                            tmpyOrderArray[j] = yOrdered[j - 1];
                        }
                    }
                    // Scores the candidate as a closed route, so the leg back to the start is
                    // counted.
                    pathTmp = path(tmpxOrderArray.ToArray(), tmpyOrderArray.ToArray());

                    // The strict < keeps the earliest slot among equal-length routes.
                    if (pathTmp < pathInc)
                    {
                        pathInc = pathTmp;
                        appendIndex = i;
                    }
                }
                //After looping over all appending Index values, insert the information back in xOrdered and yOrdered.
                xOrdered.Insert(appendIndex, xs1[maxDistIndex]);
                yOrdered.Insert(appendIndex, ys1[maxDistIndex]);
                // Removal follows the insertion because maxDistIndex still points into xs1 and ys1
                // until then.
                xs1.RemoveAt(maxDistIndex);
                ys1.RemoveAt(maxDistIndex);
            } // When the loop ends, return to call function.
            return (xOrdered.ToArray(), yOrdered.ToArray());
        }

        /// <summary>
        /// Scans all the points and returns the index and distance of the one farthest from (x, y).
        /// The &gt;= test hands ties to the later index. With no entries, no comparison runs and
        /// the result is (-1, Double.MinValue).
        /// </summary>
        public static (int maxIndex,double maxDistance) furthestIndex(double[] xs, double[] ys, double x, double y)
        {
            int maxIndex = -1;
            double maxDistance = Double.MinValue;
            double dis = 0.0;

            for (int i = 0; i < xs.Length; ++i)
            {
                // Distances use alen, so x values come first, then y values.
                dis = alen(xs[i], x, ys[i], y);
                if (dis >= maxDistance) 
                {
                    maxIndex = i;
                    maxDistance = dis;
                }
            }
            return (maxIndex, maxDistance);
        }
    }

}
