/*
 * Draws one scan slice and its overlays with ScottPlot and turns the result into a WPF image.
 * makeBasePlot sets the axis limits, AddImageToPlot and AddDoseToPlot place the grayscale and dose
 * heatmaps, the structure methods add outlines, AddIsodoseTextToPlot writes a legend, and
 * GetBitmapImageFromPlot renders the finished plot. Every step applies the same per-orientation
 * negation of x, y or z, so the image, dose and outlines land on the same flipped axes; changing
 * one rule without the others misaligns the layers. Transverse outlines come from Eclipse contours
 * on a slice, while sagittal and coronal outlines are cut from each structure's triangle mesh by
 * ContourFace. ScottPlot draws plottables in the order they are added, so adding the image first
 * keeps it beneath the dose and outlines.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Drawing;

using CYNOTEC.TPS.Common.Model.API;
using CYNOTEC.TPS.Common.Model.Types;
using ScottPlot;
using ScottPlot.Plottable;


namespace RaltaTor
{
    /// <summary>
    /// Has only static members and keeps no state; every method works on the Plot or data passed to
    /// it.
    /// </summary>
    public class PlotUtilities
    {
        /// <summary>
        /// Selects which set of axis flips applies for each patient orientation.
        /// </summary>
        public enum SliceView
        {
            Transverse,
            Sagittal,
            Coronal
        }

        /// <summary>
        /// Makes a square plot of resolution by resolution pixels with no grid and sets its axis
        /// limits, negating an axis for some orientation and view pairs. Negating a range [min,
        /// max] gives [-max, -min], so the lower limit stays below the upper one; for HFS
        /// transverse with ymin -100 and ymax 50 the y limits become -50 to 100. Orientations not
        /// handled below keep the limits as given.
        /// </summary>
        public static Plot makeBasePlot(double xmin, double xmax, double ymin, double ymax, int resolution, PatientOrientation patientOrientation, SliceView sliceView)
        {
            Plot myPlot = new Plot(resolution, resolution);
            myPlot.Grid(enable: false);
            myPlot.Margins(x: 0, y: 0);
            double x1 = xmin;
            double x2 = xmax;
            double y1 = ymin;
            double y2 = ymax;

            // axes need to be flipped depending on the patient orientation
            // coordinates are transformed appropriately later for the same orientations
            if (patientOrientation == PatientOrientation.HeadFirstSupine)
            {
                // HFS flips y in transverse and x in sagittal; coronal keeps both axes.
                if (sliceView == SliceView.Transverse)
                {
                    y1 = -ymax; // x-coordinates stay the same
                    y2 = -ymin;
                }
                else if (sliceView == SliceView.Sagittal)
                {
                    x1 = -xmax; // y-coordinates stay the same
                    x2 = -xmin;
                }
            }
            else if (patientOrientation == PatientOrientation.HeadFirstProne)
            {
                // HFP flips x in transverse and coronal; sagittal stays unflipped.
                if (sliceView == SliceView.Transverse || sliceView == SliceView.Coronal)
                {
                    x1 = -xmax; // y-coordinates stay the same
                    x2 = -xmin;
                }
            }
            else if (patientOrientation == PatientOrientation.FeetFirstSupine)
            {
                // FFS flips both axes in every view.
                x1 = -xmax;
                x2 = -xmin;
                y1 = -ymax;
                y2 = -ymin;
            }
            else if (patientOrientation == PatientOrientation.FeetFirstProne)
            {
                // FFP flips y in sagittal and coronal; transverse keeps both axes.
                if (sliceView == SliceView.Sagittal || sliceView == SliceView.Coronal)
                {
                    y1 = -ymax;
                    y2 = -ymin;
                }
            }
            
            // These limits must match the extents and flips that AddImageToPlot and AddDoseToPlot
            // give their heatmaps for the same orientation and view, or the layers will not fill
            // the plot in register.
            myPlot.SetAxisLimits(x1, x2, y1, y2);
            return myPlot;
        }

        // Function for adding the CT/MR image to the plot
        public static void AddImageToPlot(Plot plot, int[,] imageSlice, int level, int window, double xmin, double xmax, double ymin, double ymax, PatientOrientation patientOrientation, SliceView sliceView)
        {
            // Heatmaps take double data, so the int slice is converted by Utilities before
            // display.
            double[,] ctDoubleArray = Utilities.intArrayToDoubleVFlip(imageSlice);
            Heatmap heatmap = plot.AddHeatmap(ctDoubleArray, ScottPlot.Drawing.Colormap.Grayscale, lockScales: true);
            // The gray ramp spans level - window to level + window, so window acts as a
            // half-width: level 40 and window 400 give -360 to 440.
            int lowVal = (level - window);
            int highVal = (level + window); // define high end of range to be included in greyscale
            // Passing these bounds replaces the scale AddHeatmap took from the data, so contrast
            // follows level and window rather than the slice's own minimum and maximum.
            heatmap.Update(ctDoubleArray, null, lowVal, highVal); // update to the new values for the level and window
            // These extents place the pixel grid in patient coordinates; the orientation branches
            // below may replace them.
            heatmap.XMin = xmin;
            heatmap.XMax = xmax;
            heatmap.YMin = ymin;
            heatmap.YMax = ymax;

            // axes need to be flipped depending on the patient orientation
            if (patientOrientation == PatientOrientation.HeadFirstSupine)
            {
                if (sliceView == SliceView.Transverse)
                {
                    // Flipping the pixels and negating the extent together mirror the picture onto
                    // the negated axis set by makeBasePlot; doing only one of the two would
                    // misplace or wrongly mirror the image.
                    heatmap.FlipVertically = true;
                    heatmap.YMin = -ymax; // x-coordinates stay the same
                    heatmap.YMax = -ymin;
                }
                else if (sliceView == SliceView.Sagittal)
                {
                    heatmap.FlipHorizontally = true;
                    heatmap.XMin = -xmax; // y-coordinates stay the same
                    heatmap.XMax = -xmin;
                }
            }
            else if (patientOrientation == PatientOrientation.HeadFirstProne)
            {
                if (sliceView == SliceView.Transverse || sliceView == SliceView.Coronal)
                {
                    heatmap.FlipHorizontally = true;
                    heatmap.XMin = -xmax; // y-coordinates stay the same
                    heatmap.XMax = -xmin;
                }
            }
            else if (patientOrientation == PatientOrientation.FeetFirstSupine)
            {
                // FFS mirrors both directions in every view, as makeBasePlot does.
                heatmap.FlipVertically = true;
                heatmap.FlipHorizontally = true;
                heatmap.XMin = -xmax;
                heatmap.XMax = -xmin;
                heatmap.YMin = -ymax;
                heatmap.YMax = -ymin;
            }
            else if (patientOrientation == PatientOrientation.FeetFirstProne)
            {
                if (sliceView == SliceView.Sagittal || sliceView == SliceView.Coronal)
                {
                    heatmap.FlipVertically = true;
                    heatmap.YMin = -ymax; // x-coordinates stay the same
                    heatmap.YMax = -ymin;
                }
            }

            // Smooth interpolates between pixels instead of drawing hard-edged cells.
            heatmap.Smooth = true;
        }

        // Function for adding the dose to the plot
        public static void AddDoseToPlot(Plot plot, double[,] doseSlice, ScottPlot.Drawing.Colormap cmap, double opacity, List<Isodose> doseEvalList, double xmin, double xmax, double ymin, double ymax, bool transpose, bool revTranspose, PatientOrientation patientOrientation, SliceView sliceView)
        {
            // The first isodose in the list sets the dose at which opacity starts; an empty list
            // gives null here and the property access throws.
            double minDose = doseEvalList.FirstOrDefault().Level.Dose;
            // The dose slice is reshaped by Utilities, and both the null array and the opacity
            // array are built from this reshaped copy, so all three share one layout.
            double[,] transposedDoses = Utilities.Array2DTransposeVFlip(doseSlice);
            // convert the zeros to nulls in the dose slice
            double?[,] doseWithNulls = Utilities.ConvertToDNull(transposedDoses);

            // create a 2d array for the opacity values (which is just a downshifted doseslice)
            double?[,] opacityArray = Utilities.Opacity(transposedDoses, minDose);
            // Cells holding null are left unpainted by the heatmap, so only dosed cells tint the
            // scan underneath.
            var heatmapDose = plot.AddHeatmap(doseWithNulls, cmap, lockScales: true);
            // this draws the colormap for the dose with null values, as well as the 2d array with opacity
            heatmapDose.Update(doseWithNulls, cmap, null, null, opacityArray); // don't change min/max values, just update the other stuff
            // Same extents and flips as the image heatmap, so each dose cell lies over the
            // matching scan pixels.
            heatmapDose.XMin = xmin;
            heatmapDose.XMax = xmax;
            heatmapDose.YMin = ymin;
            heatmapDose.YMax = ymax;

            // axes need to be flipped depending on the patient orientation
            if (patientOrientation == PatientOrientation.HeadFirstSupine)
            {
                if (sliceView == SliceView.Transverse)
                {
                    heatmapDose.FlipVertically = true;
                    heatmapDose.YMin = -ymax; // x-coordinates stay the same
                    heatmapDose.YMax = -ymin;
                }
                else if (sliceView == SliceView.Sagittal)
                {
                    heatmapDose.FlipHorizontally = true;
                    heatmapDose.XMin = -xmax; // y-coordinates stay the same
                    heatmapDose.XMax = -xmin;
                }
            }
            else if (patientOrientation == PatientOrientation.HeadFirstProne)
            {
                if (sliceView == SliceView.Transverse || sliceView == SliceView.Coronal)
                {
                    heatmapDose.FlipHorizontally = true;
                    heatmapDose.XMin = -xmax; // y-coordinates stay the same
                    heatmapDose.XMax = -xmin;
                }
            }
            else if (patientOrientation == PatientOrientation.FeetFirstSupine)
            {
                heatmapDose.FlipVertically = true;
                heatmapDose.FlipHorizontally = true;
                heatmapDose.XMin = -xmax;
                heatmapDose.XMax = -xmin;
                heatmapDose.YMin = -ymax;
                heatmapDose.YMax = -ymin;
            }
            else if (patientOrientation == PatientOrientation.FeetFirstProne)
            {
                if (sliceView == SliceView.Sagittal || sliceView == SliceView.Coronal)
                {
                    heatmapDose.FlipVertically = true;
                    heatmapDose.YMin = -ymax; // x-coordinates stay the same
                    heatmapDose.YMax = -ymin;
                }
            }

            heatmapDose.Smooth = true;
            // This overall opacity applies on top of the per-cell opacity array passed to Update.
            heatmapDose.Opacity = opacity;
        }

        // Function for adding the structures to the plot
        public static void AddStructuresToPlot(Plot plot, List<StructureModel> structures, int zIndex, PlanningItem plan)
        {
            // Each model is matched by ID to the Eclipse structure in the plan's structure set and
            // cut at image plane zIndex; each contour found on that plane becomes its own filled
            // polygon.
            foreach(StructureModel s in structures)
            {
                StructureModel structure = new StructureModel();
                System.Drawing.Color plotcolor = System.Drawing.Color.FromArgb(s.Color.A, s.Color.R, s.Color.G, s.Color.B);
                // A model whose ID matches no structure leaves this null, and the contour call
                // below then throws.
                Structure matchedStructure = plan.StructureSet.Structures.FirstOrDefault((CYNOTEC.TPS.Common.Model.API.Structure st) => st.Id == s.ID);
                VVector[][] structurePointsArray = matchedStructure.GetContoursOnImagePlane(zIndex);
                // Orientation is read from the plan's image here, while the sagittal and coronal
                // methods take it as a parameter.
                PatientOrientation patientOrientation = plan.StructureSet.Image.ImagingOrientation;

                // Each element is one contour on the plane; a structure may have several, and each
                // is drawn as a separate polygon.
                for (int i = 0; i < structurePointsArray.Length; i++)
                {
                    List<double> x_values = new List<double>();
                    List<double> y_values = new List<double>();
                    foreach (VVector v in structurePointsArray[i])
                    {
                        x_values.Add(v.x);
                        y_values.Add(v.y);
                    }
                    
                    double[] xs = new double[x_values.Count];
                    double[] ys = new double[y_values.Count];

                    // Coordinates are copied and then negated by the same rules makeBasePlot uses
                    // for transverse: y for HFS, x for HFP, both for FFS, and none for FFP or any
                    // other orientation.
                    for (int j = 0; j < x_values.Count; j++)
                    {
                        xs[j] = x_values[j];
                        ys[j] = y_values[j];

                        // coordinates are flipped to match the axes for the patient orientation
                        if (patientOrientation == PatientOrientation.HeadFirstSupine)
                        {
                            // flip y coordinate
                            ys[j] = -ys[j];
                        }
                        else if (patientOrientation == PatientOrientation.HeadFirstProne)
                        {
                            // flip x coordinate
                            xs[j] = -xs[j];
                        }
                        else if (patientOrientation == PatientOrientation.FeetFirstSupine)
                        {
                            // flip x and y coordinate
                            xs[j] = -xs[j];
                            ys[j] = -ys[j];
                        }
                    }

                    // The edge takes the plot's next palette colour while the fill takes the
                    // structure colour including its alpha, so fill transparency follows the
                    // structure colour.
                    var structureContour = plot.AddPolygon(xs, ys, color: plot.GetNextColor(), lineWidth: 10, fillColor: plotcolor);
                }
            }
        }

        // Function for adding the structures to the sagittal view
        public static void AddStructuresToPlotSag(Plot plot, List<StructureModel> structures, double x, PatientOrientation patientOrientation)
        {
            // Cuts each structure's mesh with the plane of constant x and draws every triangle's
            // crossing as a separate two-point line, so an outline is a set of short segments
            // rather than one polygon.
            foreach (StructureModel s in structures)
            {
                System.Drawing.Color plotcolor = System.Drawing.Color.FromArgb(s.Color.A, s.Color.R, s.Color.G, s.Color.B);
                MeshGeometry3D myGeometry = s.points;
                Point3DCollection positions = myGeometry.Positions;
                Int32Collection triangles = myGeometry.TriangleIndices;
                // The plane is every point p with normal · (p - d) = 0; normal (1,0,0) and d at
                // (x,0,0) make it the plane of constant x.
                VVector normal = new VVector();
                normal.x = 1;
                normal.y = 0;
                normal.z = 0;

                VVector d = new VVector();
                d.x = x;
                d.y = 0;
                d.z = 0;

                VVector p1 = new VVector();
                VVector p2 = new VVector();

                // Indices are read three at a time as one triangle; the Count - 2 bound skips a
                // trailing incomplete group, e.g. with 7 indices only 0 and 3 start a triangle.
                for (int triangleIndex = 0; triangleIndex < triangles.Count - 2; triangleIndex = triangleIndex + 3)
                {
                    VVector a = VVectorFromPosition(positions[triangles[triangleIndex]]);
                    VVector b = VVectorFromPosition(positions[triangles[triangleIndex + 1]]);
                    VVector c = VVectorFromPosition(positions[triangles[triangleIndex + 2]]);

                    // Only a result of 2 means p1 and p2 hold a new segment; these vectors are
                    // reused across triangles, so values from an earlier triangle remain when
                    // nothing is found.
                    int ret = ContourFace(a, b, c, d, normal, ref p1, ref p2);

                    if (ret == 2)
                    {
                        // Sagittal points are plotted with y across and z up.
                        double[] yvals = new double[2];
                        double[] zvals = new double[2];
                        yvals[0] = p1.y;
                        zvals[0] = p1.z;
                        yvals[1] = p2.y;
                        zvals[1] = p2.z;

                        // flip the yvals for HFS
                        if (patientOrientation == PatientOrientation.HeadFirstSupine)
                        {
                            // These flips match makeBasePlot for sagittal: HFS negates the
                            // horizontal y, FFS both, FFP the vertical z, and HFP none.
                            yvals[0] = -yvals[0];
                            yvals[1] = -yvals[1];
                        }
                        // flip both yvals and zvals for FFS
                        if (patientOrientation == PatientOrientation.FeetFirstSupine)
                        {
                            yvals[0] = -yvals[0];
                            yvals[1] = -yvals[1];
                            zvals[0] = -zvals[0];
                            zvals[1] = -zvals[1];
                        }
                        // flip the zvals for FFP
                        if (patientOrientation == PatientOrientation.FeetFirstProne)
                        {
                            zvals[0] = -zvals[0];
                            zvals[1] = -zvals[1];
                        }

                        plot.AddScatterLines(yvals, zvals, color: plotcolor, lineWidth: 10);
                    }
                }
            }
        }

        // Function for adding the structures to the coronal view
        public static void AddStructuresToPlotCor(Plot plot, List<StructureModel> structures, double y, PatientOrientation patientOrientation)
        {
            // Same mesh slicing as the sagittal method but with the plane of constant y, plotting
            // x across and z up.
            foreach (StructureModel s in structures)
            {
                System.Drawing.Color plotcolor = System.Drawing.Color.FromArgb(s.Color.A, s.Color.R, s.Color.G, s.Color.B);
                MeshGeometry3D myGeometry = s.points;
                Point3DCollection positions = myGeometry.Positions;
                Int32Collection triangles = myGeometry.TriangleIndices;
                // Normal (0,-1,0) only reverses the sign of each vertex distance; the crossing
                // points found are the same as with (0,1,0).
                VVector normal = new VVector();
                normal.x = 0;
                normal.y = -1;
                normal.z = 0;

                VVector d = new VVector();
                d.x = 0;
                d.y = y;
                d.z = 0;

                VVector p1 = new VVector();
                VVector p2 = new VVector();

                for (int triangleIndex = 0; triangleIndex < triangles.Count - 2; triangleIndex = triangleIndex + 3)
                {
                    VVector a = VVectorFromPosition(positions[triangles[triangleIndex]]);
                    VVector b = VVectorFromPosition(positions[triangles[triangleIndex + 1]]);
                    VVector c = VVectorFromPosition(positions[triangles[triangleIndex + 2]]);

                    int ret = ContourFace(a, b, c, d, normal, ref p1, ref p2);

                    if (ret == 2)
                    {
                        double[] xvals = new double[2];
                        double[] zvals = new double[2];
                        xvals[0] = p1.x;
                        zvals[0] = p1.z;
                        xvals[1] = p2.x;
                        zvals[1] = p2.z;

                        // flip the xvals for HFP
                        if (patientOrientation == PatientOrientation.HeadFirstProne)
                        {
                            // These flips match makeBasePlot for coronal: HFP negates x, FFS both,
                            // FFP z, and HFS none.
                            xvals[0] = -xvals[0];
                            xvals[1] = -xvals[1];
                        }
                        // flip both xvals and zvals for FFS
                        if (patientOrientation == PatientOrientation.FeetFirstSupine)
                        {
                            xvals[0] = -xvals[0];
                            xvals[1] = -xvals[1];
                            zvals[0] = -zvals[0];
                            zvals[1] = -zvals[1];
                        }
                        // flip the zvals for FFP
                        if (patientOrientation == PatientOrientation.FeetFirstProne)
                        {
                            zvals[0] = -zvals[0];
                            zvals[1] = -zvals[1];
                        }

                        plot.AddScatterLines(xvals, zvals, color: plotcolor, lineWidth: 10);
                    }
                }
            }
        }

        /// <summary>
        /// Copies a WPF mesh point into an Eclipse VVector so it can be passed to ContourFace.
        /// </summary>
        public static VVector VVectorFromPosition(System.Windows.Media.Media3D.Point3D position)
        {
            return new VVector() { x = position.X, y = position.Y, z = position.Z };
        }

        /// <summary>
        /// Finds where triangle pa, pb, pc crosses a plane. alpha, beta and gamma are each vertex's
        /// distance from the plane, scaled by the normal's length and signed by side. If no two
        /// vertices lie strictly on opposite sides it returns 0; otherwise the vertex whose sign
        /// differs from both others is found, p1 and p2 are placed on its two edges, and it returns
        /// 2.
        /// </summary>
        public static int ContourFace(VVector pa, VVector pb, VVector pc, VVector d, VVector normal, ref VVector p1, ref VVector p2)
        {
            double alpha = normal.x * (pa.x - d.x) + normal.y * (pa.y - d.y) + normal.z * (pa.z - d.z);
            double beta = normal.x * (pb.x - d.x) + normal.y * (pb.y - d.y) + normal.z * (pb.z - d.z);
            double gamma = normal.x * (pc.x - d.x) + normal.y * (pc.y - d.y) + normal.z * (pc.z - d.z);

            // Zero counts for both tests, so a triangle that only touches the plane at a vertex or
            // edge, or lies in it, gives no segment.
            if (alpha >= 0.0 && beta >= 0.0 && gamma >= 0.0)
            {
                return 0;
            }
            else if (alpha <= 0.0 && beta <= 0.0 && gamma <= 0.0)
            {
                return 0;
            }
            else if ((Math.Sign(alpha) != Math.Sign(beta)) && Math.Sign(alpha) != Math.Sign(gamma))
            {
                // The signed distance changes linearly along an edge, so it reaches zero at
                // fraction -alpha / (gamma - alpha) from pa. Example: normal (1,0,0), d.x 0, pa.x
                // -1 and pc.x 3 give alpha -1, gamma 3 and p1.x = -1 + 1·4/4 = 0.
                p1.x = pa.x - alpha * (pc.x - pa.x) / (gamma - alpha);
                p1.y = pa.y - alpha * (pc.y - pa.y) / (gamma - alpha);
                p1.z = pa.z - alpha * (pc.z - pa.z) / (gamma - alpha);

                // If beta is zero while alpha and gamma differ in sign, all three signs differ and
                // this branch runs; p2 then lands exactly on pb, since beta - alpha equals -alpha.
                p2.x = pa.x - alpha * (pb.x - pa.x) / (beta - alpha);
                p2.y = pa.y - alpha * (pb.y - pa.y) / (beta - alpha);
                p2.z = pa.z - alpha * (pb.z - pa.z) / (beta - alpha);

                return 2;
            }
            else if ((Math.Sign(beta) != Math.Sign(alpha)) && Math.Sign(beta) != Math.Sign(gamma))
            {
                // Same interpolation with pb as the lone vertex.
                p1.x = pb.x - beta * (pc.x - pb.x) / (gamma - beta);
                p1.y = pb.y - beta * (pc.y - pb.y) / (gamma - beta);
                p1.z = pb.z - beta * (pc.z - pb.z) / (gamma - beta);

                p2.x = pb.x - beta * (pa.x - pb.x) / (alpha - beta);
                p2.y = pb.y - beta * (pa.y - pb.y) / (alpha - beta);
                p2.z = pb.z - beta * (pa.z - pb.z) / (alpha - beta);

                return 2;
            }
            else if ((Math.Sign(gamma) != Math.Sign(alpha)) && (Math.Sign(gamma) != Math.Sign(beta)))
            {
                // Same interpolation with pc as the lone vertex.
                p1.x = pc.x - gamma * (pa.x - pc.x) / (alpha - gamma);
                p1.y = pc.y - gamma * (pa.y - pc.y) / (alpha - gamma);
                p1.z = pc.z - gamma * (pa.z - pc.z) / (alpha - gamma);

                p2.x = pc.x - gamma * (pb.x - pc.x) / (beta - gamma);
                p2.y = pc.y - gamma * (pb.y - pc.y) / (beta - gamma);
                p2.z = pc.z - gamma * (pb.z - pc.z) / (beta - gamma);

                return 2;
            }
            return -1;
        }

        /// <summary>
        /// Writes an "Isodose Levels" title and one line per isodose in its own colour, stacked
        /// downward from the top-left corner of the current axis limits. For a single plan it also
        /// changes the plan's DoseValuePresentation.
        /// </summary>
        public static void AddIsodoseTextToPlot(Plot plot, double xmin, double xmax, double ymin, double ymax, int fontsize, List<Isodose> isodoses, PlanningItem plan, bool isRelativeDose, bool isPlanSum)
        {
            var limits = plot.GetAxisLimits();
            // The title sits 1% of the y span below the top limit and 2% of the x span right of
            // the left limit; with x limits -50 to 150 that is x = -46. These two values hold the
            // text position, and the y value is moved down for each line.
            double totalYRange = limits.YMax - (0.01 * (limits.YMax - limits.YMin));
            double totalXRange = limits.XMin + (0.02 * (limits.XMax - limits.XMin));
            plot.AddText("Isodose Levels", totalXRange, totalYRange, new ScottPlot.Drawing.Font { Name = "calibri", Size = fontsize, Color = System.Drawing.Color.White, Bold = true });
            System.Drawing.Color isodoseColor = new System.Drawing.Color();
            
            // make sure the dose is in a format that we want
            if (isRelativeDose && !isPlanSum)
            {
                // Only a single plan is switched to the requested mode before the levels are
                // formatted; plan sums keep their current presentation.
                plan.DoseValuePresentation = CYNOTEC.TPS.Common.Model.Types.DoseValuePresentation.Relative;
            }
            else if (!isRelativeDose && !isPlanSum)
            {
                plan.DoseValuePresentation = CYNOTEC.TPS.Common.Model.Types.DoseValuePresentation.Absolute;
            }
            
            foreach (Isodose isodose in isodoses)
            {
                // fix the isodose color
                isodoseColor = System.Drawing.Color.FromArgb(isodose.Color.A, isodose.Color.R, isodose.Color.G, isodose.Color.B);
                // Each line steps down 2.5% of the passed ymax - ymin, not of the axis span: ymin
                // 0 and ymax 200 give 5 units per line.
                totalYRange = totalYRange - (0.025 * (ymax - ymin));
                string isodoseLevelText = string.Empty;

                // need to check if the chosen dose basis is in absolute or relative dose
                if (isodose.Level.IsAbsoluteDoseValue)
                {
                    // Absolute levels print the value with the unit in parentheses; other levels
                    // use the DoseValue's own string form.
                    isodoseLevelText = isodose.Level.ValueAsString + " (" + isodose.Level.UnitAsString + ")";
                }
                else
                {
                    isodoseLevelText = string.Format("{0}", isodose.Level);
                }
                plot.AddText(isodoseLevelText, totalXRange, totalYRange, new ScottPlot.Drawing.Font { Name = "calibri", Size = fontsize, Color = isodoseColor, Bold = true });
            }

            // makes sure dose is set back to relative if user chose to use relative initially for the sum
            if (!isPlanSum)
            {
                // Whatever mode was set above, a single plan leaves this method in Relative
                // presentation; sums are untouched.
                plan.DoseValuePresentation = CYNOTEC.TPS.Common.Model.Types.DoseValuePresentation.Relative;
            }
        }
        
        // Function that creates a colormap for a given doseEvalList - have to make sure the colormap matches the
        // text values that are given
        public static ScottPlot.Drawing.Colormap makeDoseColormap(List<Isodose> doseEvalList, int numColors)
        {
            List<System.Drawing.Color> cmapColors = new List<System.Drawing.Color>();
            foreach (Isodose isodose in doseEvalList)
            {
                cmapColors.Add(
                    System.Drawing.Color.FromArgb(
                        isodose.Color.A, 
                        isodose.Color.R, 
                        isodose.Color.G, 
                        isodose.Color.B));
            }
            Console.WriteLine(string.Format("num colors {0}", numColors));

            // One entry per integer from 0 to numColors inclusive; each index is read as a dose in
            // the units of the isodose levels, which are rounded to the nearest integer for the
            // comparison.
            System.Drawing.Color[] myColors = new System.Drawing.Color[numColors + 1]; //colormap array
            Isodose prescription = doseEvalList.FirstOrDefault();
            // For each index every isodose is checked in list order and later matches overwrite
            // earlier ones, so the result depends on order. With levels 20, 50 and 100 listed
            // ascending and numColors 120, indices 0 to 49 get the first colour (0 to 19 through
            // the branch below the first level), 50 to 99 the second, and 100 to 120 the third.
            for (int i = 0; i <= numColors; i++)
            {
                foreach (Isodose isodose in doseEvalList)
                {
                    if (i >= Convert.ToInt32(isodose.Level.Dose))
                    {
                        // if the colormap spot is greater than or equal to the current dose level
                        // make the color the corresponding isodose level's color
                        myColors[i] = System.Drawing.Color.FromArgb(
                        isodose.Color.A, 
                        isodose.Color.R, 
                        isodose.Color.G, 
                        isodose.Color.B);
                    }
                    else if (i < Convert.ToInt32(prescription.Level.Dose))
                    { 
                        // if the index is below the prescription dose, make every color below line isodose
                        // that is same color as the prescription isodose
                        myColors[i] = System.Drawing.Color.FromArgb(
                        prescription.Color.A, 
                        prescription.Color.R, 
                        prescription.Color.G, 
                        prescription.Color.B);
                    }
                }    
            }
            // The colour array becomes a ScottPlot colormap, the kind AddDoseToPlot takes.
            ScottPlot.Drawing.Colormap myColormap = new ScottPlot.Drawing.Colormap(myColors);
            return myColormap;
        }

        // Function for creating a bitmap image from a ScottPlot
        public static BitmapImage GetBitmapImageFromPlot(Plot plot)
        {
            // Renders the plot at full quality and scale 1, saves it as BMP into memory, and loads
            // that into a WPF BitmapImage.
            MemoryStream ms = new MemoryStream();
            using (System.Drawing.Bitmap bitmap = plot.GetBitmap(false, 1.0))
            {
                bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
            }

            BitmapImage image = new BitmapImage();
            image.BeginInit();
            // Saving leaves the position at the end of the data; rewinding lets BitmapImage read
            // from the start.
            ms.Seek(0, SeekOrigin.Begin);
            image.StreamSource = ms;
            image.EndInit();
            return image;
        }


    }



    
    
    
}
