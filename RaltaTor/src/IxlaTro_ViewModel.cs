/*
 * Renders a treatment plan's CT and dose as three orthogonal slice images: transverse, sagittal
 * and coronal. The constructor stores the plan, its image, dose and meshed structures in static
 * fields. initialize then runs a fixed chain of steps. It reads the page layout and picks
 * orientation figures, builds DICOM axis arrays for the image and dose grids, and locates the view
 * point on both grids. It then converts the volumes to arrays, cuts the three slices, builds
 * ScottPlot figures and renders them into WPF image sources. Each step reads fields written by an
 * earlier step, so the order inside initialize must be kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using CYNOTEC.TPS.Common.Model.API;
using CYNOTEC.TPS.Common.Model.Types;
using System.Drawing;
using System.IO;
using System.Windows.Media.Media3D;
using System.Windows.Media.Imaging;
using Image = CYNOTEC.TPS.Common.Model.API.Image;
using Color = System.Windows.Media.Color;

namespace RaltaTor
{
    /// <summary>
    /// All rendering state lives in static fields, so every instance shares one plan, one set of
    /// volumes and one structure list. Constructing a second instance replaces the first one's plan
    /// and structures. Only the layout, the title and the three finished images are held per
    /// instance.
    /// </summary>
    public class IxlaTro_ViewModel 
    {

        // define variables
        private static double doseOpacity = 0.5;
        /// <summary>
        /// Together with the 0.5 dose opacity above, these constants set the look of every view.
        /// fontSize is the isodose text size and is passed only to the transverse plot.
        /// </summary>
        private static int fontSize = 64;
        /// <summary>
        /// Used both as the base-plot size and as the render size, so every output image is 2400 by
        /// 2400 pixels.
        /// </summary>
        private static int resolution = 2400;
        /// <summary>
        /// Fraction of the render that the orientation figure spans: 2400 × 0.15 = 360 pixels. The
        /// transverse view measures this on the figure's width; the other two measure it on its
        /// height.
        /// </summary>
        private static double cosmoPercent = 0.15;


        /// <summary>
        /// Whole dose and CT volumes from the conversion helpers. The slicing calls pair dimension
        /// 0, 1 and 2 with the x, y and z indices below.
        /// </summary>
        private static double[,,] doseArray;
        private static int[,,] imageArray;
        /// <summary>
        /// maxDose is the largest raw element of the dose array. scaleDose is the ratio that turns
        /// raw elements into DoseMax3D units.
        /// </summary>
        private static double maxDose;
        private static double scaleDose;
        private static int minImage;
        /// <summary>
        /// Two-dimensional cuts through the volumes at the view point; the dose cuts are already
        /// multiplied by scaleDose.
        /// </summary>
        private static double[,] _doseSliceSag;
        private static double[,] _doseSliceCor;
        private static double[,] _doseSliceTran;
        private static int[,] _imageSliceSag;
        private static int[,] _imageSliceCor;
        private static int[,] _imageSliceTran;
        /// <summary>
        /// z-slice orderings returned with the volumes. zIndexOrder turns the transverse index into
        /// the value handed to the structure drawer.
        /// </summary>
        private static int[] zIndexOrder;
        private static int[] zDoseIndexOrder;
        /// <summary>
        /// Voxel coordinates along each axis in the DICOM frame for the image grid and the dose
        /// grid. They are used to find the view point's indices and the plot extents.
        /// </summary>
        private static double[] _xaxis;
        private static double[] _yaxis;
        private static double[] _zaxis;
        private static double[] _xdose;
        private static double[] _ydose;
        private static double[] _zdose;
        /// <summary>
        /// Scratch bounds shared by the axis builders; each builder overwrites them, so after
        /// initialize they hold the dose grid's bounds. The plot methods read array endpoints, not
        /// these fields.
        /// </summary>
        private static double startX;
        private static double startY;
        private static double startZ;
        private static double stopX;
        private static double stopY;
        private static double stopZ;
        /// <summary>
        /// Point the views are centred on. Its indices differ between the image grid (_iIndex,
        /// _jIndex, _kIndex) and the dose grid (_iIndexDose and so on), because the two grids have
        /// their own origin, spacing and size.
        /// </summary>
        private static VVector viewPoint;
        private static int _iIndex;
        private static int _jIndex;
        private static int _kIndex;
        private static int _iIndexDose;
        private static int _jIndexDose;
        private static int _kIndexDose;
        private static CYNOTEC.TPS.Common.Model.API.PlanningItem _plan;
        private static CYNOTEC.TPS.Common.Model.API.Image _image;
        private static ScottPlot.Plot _plotT;
        private static ScottPlot.Plot _plotC;
        private static ScottPlot.Plot _plotS;
        private static CYNOTEC.TPS.Common.Model.API.Dose _dose;
        private static CYNOTEC.TPS.Common.Model.Types.PatientOrientation patientOrientation;
        /// <summary>
        /// Filled by the constructor and cleared on each construction; it holds only structures
        /// that have a mesh.
        /// </summary>
        private static List<StructureModel> _structures = new List<StructureModel>();
        /// <summary>
        /// Caller-supplied plan-type flags. They decide how the isocentre is looked up, and a plan
        /// sum forces absolute dose labels.
        /// </summary>
        private static bool _isPlanSum;
        private static bool _isPlanSetup;
        private string _orientation;
        private string _plotTitleText;
        private ImageSource _imageSourceT;
        private ImageSource _imageSourceC;
        private ImageSource _imageSourceS;

        /// <summary>
        /// Page layout read from the document details file, or Landscape when that file does not
        /// exist.
        /// </summary>
        public string Orientation
        {
            get
            {
                return _orientation;
            }
            set
            {
                
                this._orientation = value;
            }
        }

        /// <summary>
        /// Rebuilt on every read, pointing to Resources/Temp/DocumentDetails.txt beside the
        /// executing assembly.
        /// </summary>
        public string docDetailsPath { get => Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "Resources", "Temp", "DocumentDetails.txt"); }

        /// <summary>
        /// One orientation-figure choice per view. getCosmonautOrientation sets all three together
        /// before any plot is built.
        /// </summary>
        private static CosmonautEnum cosmonautEnumTransverse { get; set; }
        private static CosmonautEnum cosmonautEnumCoronal { get; set; }
        private static CosmonautEnum cosmonautEnumSagittal { get; set; }



        /// <summary>
        /// Twelve figure variants: four patient positions times three views, numbered in blocks of
        /// three per position.
        /// </summary>
        public enum CosmonautEnum
        {
            HeadFirstSupineCoronal = 0,
            HeadFirstSupineSagittal = 1,
            HeadFirstSupineTransverse = 2,
            HeadFirstProneCoronal = 3,
            HeadFirstProneSagittal = 4,
            HeadFirstProneTransverse = 5,
            FeetFirstSupineCoronal = 6,
            FeetFirstSupineSagittal = 7,
            FeetFirstSupineTransverse = 8,
            FeetFirstProneCoronal = 9,
            FeetFirstProneSagittal = 10,
            FeetFirstProneTransverse = 11,
        }

        /// <summary>
        /// Set by initialize to name the centring mode: isocentre or dose maximum.
        /// </summary>
        public string PlotTitleText
        { get { return _plotTitleText;} set { this._plotTitleText = value; } }
        /// <summary>
        /// Finished display images, written only by makeImages at the end of initialize, so they
        /// are null until then.
        /// </summary>
        public ImageSource ImageSourceT{ get { return _imageSourceT; } set { _imageSourceT = value;} }
        public ImageSource ImageSourceC { get { return _imageSourceC; } set { _imageSourceC = value; } }
        public ImageSource ImageSourceS { get { return _imageSourceS; } set { _imageSourceS = value; } }

        /// <summary>
        /// Stores the plan and derives the image, dose and patient orientation from its structure
        /// set. Each structure with a mesh is copied into a StructureModel with its Id, colour and
        /// mesh; structures whose MeshGeometry is null are dropped. No drawing happens here;
        /// initialize must be called before the image sources are filled.
        /// </summary>
        public IxlaTro_ViewModel(CYNOTEC.TPS.Common.Model.API.PlanningItem ps, List<CYNOTEC.TPS.Common.Model.API.Structure> structures, bool bIsPlanSum, bool bIsPlanSetup)
        {
            _plan = ps;
            patientOrientation = ps.StructureSet.Image.ImagingOrientation;
            _image = _plan.StructureSet.Image;
            _dose = _plan.Dose;
            _isPlanSetup = bIsPlanSetup;
            _isPlanSum = bIsPlanSum;

            _structures.Clear();
            foreach(var item in structures)
            {
                StructureModel structureModel = new StructureModel();
                structureModel.ID = item.Id;
                structureModel.Color = item.Color;
                if (item.MeshGeometry != null)
                {
                    structureModel.points = item.MeshGeometry;
                    _structures.Add(structureModel);
                }
                
            }
  
        }

        /// <summary>
        /// Runs the whole pipeline in dependency order. Axes must exist before the view point can
        /// be indexed, indices before slicing, arrays before slices, slices before plots, and plots
        /// before rendering. isIsoCenter picks the centre point and the title; isRelativeDose only
        /// affects the isodose text labels.
        /// </summary>
        public void initialize(bool isIsoCenter = true, bool isRelativeDose = true)
        {
            if (isIsoCenter == true) { _plotTitleText = "IsoCenter Orthogonal View"; } else { _plotTitleText = "Dose Max Orthogonal View"; };
            getDocumentDetails();
            getCosmonautOrientation();
            makeImageAxesDicom();
            makeDoseAxesDicom();
            makeAxesIndexes(isIsoCenter);
            makeImageArray();
            makeDoseArray();
            makeImageSlices();
            makeDoseSlices();
            // Plan sums always get absolute dose labels, whatever the caller passed.
            if (_isPlanSum == true) { isRelativeDose = false; }
            makePlots(isRelativeDose);
            makeImages();
            
        }

        /// <summary>
        /// Reads the layout file line by line and keeps the value from the last line whose key is
        /// Layout. If the file exists but has no such line, _orientation keeps its previous value,
        /// which is null on a new instance. The StreamReader's using block also closes the
        /// FileStream it wraps.
        /// </summary>
        private void getDocumentDetails()
        {
            if (File.Exists(docDetailsPath))
            {
                FileStream fs = new FileStream(docDetailsPath, FileMode.Open, FileAccess.Read);
                using (StreamReader sr = new StreamReader(fs, System.Text.Encoding.UTF8))
                {
                    string _line;
                    while ((_line = sr.ReadLine()) != null)
                    {
                        // Split on colons, keeping the first and last pieces: "Layout:Portrait"
                        // gives key Layout and value Portrait. A line with no colon yields the
                        // whole line for both halves.
                        var firstHalf = _line.Split(':').First();
                        var secondHalf = _line.Split(':').Last();
                        if (firstHalf == "Layout")
                        {
                            _orientation = secondHalf;
                        }
                    }
                }
            }
            else
            {
                _orientation = "Landscape";
            }
        }

        /// <summary>
        /// Maps the image's patient orientation to one figure per view. Head-first prone,
        /// feet-first supine and feet-first prone each get their own set; every other orientation
        /// value falls through to head-first supine.
        /// </summary>
        private void getCosmonautOrientation()
        {
            if(patientOrientation == CYNOTEC.TPS.Common.Model.Types.PatientOrientation.HeadFirstProne)
            {
                cosmonautEnumTransverse = CosmonautEnum.HeadFirstProneTransverse;
                cosmonautEnumCoronal = CosmonautEnum.HeadFirstProneCoronal;
                cosmonautEnumSagittal = CosmonautEnum.HeadFirstProneSagittal;
            }
            else if(patientOrientation == CYNOTEC.TPS.Common.Model.Types.PatientOrientation.FeetFirstSupine)
            {
                cosmonautEnumTransverse = CosmonautEnum.FeetFirstSupineTransverse;
                cosmonautEnumCoronal = CosmonautEnum.FeetFirstSupineCoronal;
                cosmonautEnumSagittal = CosmonautEnum.FeetFirstSupineSagittal;
            }
            else if (patientOrientation == CYNOTEC.TPS.Common.Model.Types.PatientOrientation.FeetFirstProne)
            {
                cosmonautEnumTransverse = CosmonautEnum.FeetFirstProneTransverse;
                cosmonautEnumCoronal = CosmonautEnum.FeetFirstProneCoronal;
                cosmonautEnumSagittal = CosmonautEnum.FeetFirstProneSagittal;
            }
            else
            {
                cosmonautEnumTransverse = CosmonautEnum.HeadFirstSupineTransverse;
                cosmonautEnumCoronal = CosmonautEnum.HeadFirstSupineCoronal;
                cosmonautEnumSagittal = CosmonautEnum.HeadFirstSupineSagittal;
            }
        }

        private static MeshGeometry3D convertMeshToUser(MeshGeometry3D sm, CYNOTEC.TPS.Common.Model.API.Image image, CYNOTEC.TPS.Common.Model.API.PlanSetup plan)
        {
            MeshGeometry3D s = sm;

            Point3DCollection p = s.Positions;
            for (int i = 0; i < p.Count; i++)
            {
                VVector vv = new VVector { };
                Point3D pt = p[i];
                vv.x = p[i].X;
                vv.y = p[i].Y;
                vv.z = p[i].Z;
                pt.X = vv.x;
                pt.Y = vv.y;
                pt.Z = vv.z;
                p[i] = pt;
            }

            return s;
        }

        /// <summary>
        /// Builds the dose grid's x, y and z coordinate arrays in the DICOM frame. The dose origin
        /// is taken as one end of each axis, and the direction cosine decides which end. When the
        /// axis runs positive, the origin is the start and the stop lies (size − 1) voxels further
        /// on. Otherwise the origin is the stop and the start lies that far below it.
        /// </summary>
        private static void makeDoseAxesDicom()
        {
            VVector src = _dose.Origin;

            // return grid starting and stopping points, DICOM coord frame
            startX = Double.MinValue;
            startY = Double.MinValue;
            startZ = Double.MinValue;

            // Find center positions
            startX = src.x;
            stopX = src.x;
            startY = src.y;
            stopY = src.y;
            startZ = src.z;
            stopZ = src.z;


            // Direction components are compared to 1 within 1E-6, so a cosine of 0.9999999 still
            // counts as a positive axis.
            double epsilon = 1E-6;

            // Example: origin x −250, XRes 2.5, XSize 201. A positive axis gives stopX = −250 +
            // 2.5 × 200 = 250; otherwise startX = −250 − 500 = −750 and stopX stays −250.
            if (Math.Abs(_dose.XDirection.x - 1) < epsilon)
            {
                // x axis points towards Left
                // move stop axis not start
                stopX = startX + _dose.XRes * (_dose.XSize - 1);
            }
            else
            {
                // x axis points towards Right
                // move start axis not stop
                startX = stopX - _dose.XRes * (_dose.XSize - 1);
            }

            if (Math.Abs(_dose.YDirection.y - 1) < epsilon)
            {
                // y axis points towards Posterior
                // move stop axis not start
                stopY = startY + _dose.YRes * (_dose.YSize - 1);
            }
            else
            {
                // y axis points towards Anterior
                // move start axis not stop
                startY = stopY - _dose.YRes * (_dose.YSize - 1);
            }

            if (Math.Abs(_dose.ZDirection.z - 1) < epsilon)
            {
                // z axis points towards Head
                // move stop axis not start
                stopZ = startZ + _dose.ZRes * (_dose.ZSize - 1);
            }
            else
            {
                // z axis points towards Feet
                // move start axis not stop
                startZ = stopZ - _dose.ZRes * (_dose.ZSize - 1);
            }

            // RangeDouble receives the stop bound first, then the start bound and the step; the
            // same argument order is used for all six axes in this class.
            double stopABoth = startX;
            _xdose = Utilities.RangeDouble(stopX, stopABoth, _dose.XRes);

            stopABoth = startY;
            _ydose =Utilities.RangeDouble(stopY, stopABoth, _dose.YRes);

            stopABoth = startZ;
            _zdose = Utilities.RangeDouble(stopZ, stopABoth, _dose.ZRes);


        }


        /// <summary>
        /// Same construction as the dose axes, applied to the CT image grid, and writing _xaxis,
        /// _yaxis and _zaxis. initialize calls it before the dose version, which then overwrites
        /// the shared start and stop fields.
        /// </summary>
        private static void makeImageAxesDicom()
        {
            VVector src = _image.Origin;
            

            // return grid starting and stopping points, DICOM coord frame
            startX = Double.MinValue;
            startY = Double.MinValue;
            startZ = Double.MinValue;
            stopX = Double.MaxValue;
            stopY = Double.MaxValue;
            stopZ = Double.MaxValue;

            // Find center positions
            startX = src.x;
            stopX = src.x;
            startY = src.y;
            stopY = src.y;
            startZ = src.z;
            stopZ = src.z;

            double epsilon = 1E-6;

            if (Math.Abs(_image.XDirection.x - 1) < epsilon)
            {
                // x axis points towards Left
                // move stop axis not start
                stopX = startX + _image.XRes * (_image.XSize - 1);
            }
            else
            {
                // x axis points towards Right
                // move start axis not stop
                startX = stopX - _image.XRes * (_image.XSize - 1);
            }

            if (Math.Abs(_image.YDirection.y - 1) < epsilon)
            {
                // y axis points towards Posterior
                // move stop axis not start
                stopY = startY + _image.YRes * (_image.YSize - 1);
            }
            else
            {
                // y axis points towards Anterior
                // move start axis not stop
                startY = stopY - _image.YRes * (_image.YSize - 1);
            }

            if (Math.Abs(_image.ZDirection.z - 1) < epsilon)
            {
                // z axis points towards Head
                // move stop axis not start
                stopZ = startZ + _image.ZRes * (_image.ZSize - 1);
            }
            else
            {
                // z axis points towards Feet
                // move start axis not stop
                startZ = stopZ - _image.ZRes * (_image.ZSize - 1);
            }

            double stopABoth = startX;
            _xaxis = Utilities.RangeDouble(stopX, stopABoth, _image.XRes);

            stopABoth = startY;
            _yaxis = Utilities.RangeDouble(stopY, stopABoth, _image.YRes);

            stopABoth = startZ;
            _zaxis = Utilities.RangeDouble(stopZ, stopABoth, _image.ZRes);

        }

        /// <summary>
        /// Alternative image-axis builder that initialize does not call. It chooses ends from the
        /// patient orientation instead of from direction cosines. Head-first positions count up
        /// from the origin on all three axes. Feet-first positions count down from the origin on x
        /// and z but up on y. For any other orientation, neither branch runs and the axis arrays
        /// keep whatever they held before.
        /// </summary>
        public void makeImageAxes()
        {


            VVector src = _image.Origin;

            // return grid starting and stopping points, DICOM coord frame
            startX = Double.MinValue;
            startY = Double.MinValue;
            startZ = Double.MinValue;
            stopX = Double.MaxValue;
            stopY = Double.MaxValue;
            stopZ = Double.MaxValue;

            double stopABoth;

            if (patientOrientation == PatientOrientation.HeadFirstSupine || patientOrientation == PatientOrientation.HeadFirstProne)
            {
                startX = src.x;
                startY = src.y;
                startZ = src.z;

                // Increment up from start point
                stopABoth = startX;
                _xaxis = Utilities.RangeDouble(startX + _image.XRes * (_image.XSize - 1), stopABoth, _image.XRes);

                stopABoth = startY;
                _yaxis = Utilities.RangeDouble(startY + _image.YRes * (_image.YSize-1), stopABoth, _image.YRes);

                stopABoth = startZ;
                _zaxis = Utilities.RangeDouble(startZ + _image.ZRes * (_image.ZSize - 1), stopABoth, _image.ZRes);
            }
            else if (patientOrientation == PatientOrientation.FeetFirstSupine || patientOrientation == PatientOrientation.FeetFirstProne)
            {
                // Feet-first: the origin is treated as the stop on x and z. Example: origin x 100,
                // XRes 1, XSize 301 gives a start bound of 100 − 300 = −200.
                stopX = src.x;
                startY = src.y;
                stopZ = src.z;

                // Decrement down from stop point
                stopABoth = stopX - _image.XRes * (_image.XSize - 1);
                _xaxis = Utilities.RangeDouble(stopX, stopABoth, _image.XRes);

                stopABoth = startY;
                _yaxis = Utilities.RangeDouble(startY + _image.YRes * (_image.YSize - 1), stopABoth, _image.YRes);

                stopABoth = stopZ - _image.ZRes * (_image.ZSize - 1);
                _zaxis = Utilities.RangeDouble(stopZ, stopABoth, _image.ZRes);
            }


        }

        /// <summary>
        /// Alternative dose-axis builder that initialize does not call; it always counts up from
        /// the dose origin on every axis, ignoring the direction cosines.
        /// </summary>
        public void makeDoseAxes()
        {
            VVector src = _dose.Origin;
            // return grid starting and stopping points, DICOM coord frame
            startX = Double.MinValue;
            startY = Double.MinValue;
            startZ = Double.MinValue;
            startX = src.x;
            startY = src.y;
            startZ = src.z;
            double stopABoth = startX;
            _xdose = Utilities.RangeDouble(startX + _dose.XRes * (_dose.XSize - 1), stopABoth, _dose.XRes);
            stopABoth = startY;
            _ydose = Utilities.RangeDouble(startY + _dose.YRes * (_dose.YSize - 1), stopABoth, _dose.YRes);
            stopABoth = startZ;
            _zdose = Utilities.RangeDouble(startZ + _dose.ZRes * (_dose.ZSize - 1), stopABoth, _dose.ZRes);
        }

        /// <summary>
        /// Chooses the view point and finds its index along each of the six axis arrays. The axis
        /// builders must have run first, because IndexOf1DSorted searches those arrays.
        /// </summary>
        public void makeAxesIndexes(bool isIsoCenter = true)
        {
            viewPoint = new VVector();
            if (isIsoCenter == true)
            {
                CYNOTEC.TPS.Common.Model.API.PlanSetup planSetup = null;
                if (_isPlanSetup)
                {
                    // For a single plan, the course's plan setup whose Id equals this plan's Id is
                    // used.
                    planSetup = _plan.Course.PlanSetups.Where(x => x.Id == _plan.Id).FirstOrDefault();
                }
                else if (_isPlanSum)
                {
                    PlanSum ps = _plan.Course.PlanSums.Where(x => x.Id == _plan.Id).FirstOrDefault();
                    // For a plan sum, the isocentre comes from the first plan setup listed in the
                    // sum.
                    planSetup = ps.PlanSetups.FirstOrDefault();
                }
                
                // The first beam that is not a setup field supplies the isocentre.
                viewPoint = planSetup.Beams.FirstOrDefault(b => b.IsSetupField == false).IsocenterPosition;
            }
            else 
            {
                // In dose-max mode, the centre is the location of the 3D dose maximum.
                viewPoint = _dose.DoseMax3DLocation;
            }
            


            // Image indices and dose indices are looked up separately, because the same point sits
            // at different voxel numbers in the two grids.
            _iIndex = Utilities.IndexOf1DSorted(_xaxis, viewPoint.x);
            _jIndex = Utilities.IndexOf1DSorted(_yaxis, viewPoint.y);
            _kIndex = Utilities.IndexOf1DSorted(_zaxis, viewPoint.z);
            _iIndexDose = Utilities.IndexOf1DSorted(_xdose, viewPoint.x);
            _jIndexDose = Utilities.IndexOf1DSorted(_ydose, viewPoint.y);
            _kIndexDose = Utilities.IndexOf1DSorted(_zdose, viewPoint.z);
        }

        /// <summary>
        /// Converts the ESAPI dose to a 3D array through ConvertESAPIObjects and keeps its maximum
        /// and z ordering. Then it derives the factor that the slicing step applies.
        /// </summary>
        public void makeDoseArray()
        {
            maxDose = Double.MinValue;

            // Convert ESAPI object to 3D array
            (double maxDouble, double[,,] doseArray, int[] zDoseIndexOrder) valuetuple = ConvertESAPIObjects.DoseTo3D(_dose);

            maxDose = valuetuple.maxDouble;
            doseArray = valuetuple.doseArray;
            zDoseIndexOrder = valuetuple.zDoseIndexOrder;

            // Scale so array elements equal % max dose
            scaleDose = _dose.DoseMax3D.Dose / maxDose;
        }

        /// <summary>
        /// Converts the CT image to a 3D integer array through ConvertESAPIObjects, keeping its
        /// minimum value and z ordering.
        /// </summary>
        public void makeImageArray()
        {
            minImage = int.MaxValue;

            (int minValue, int[,,] imageArray, int[] zIndexOrder) resultTupleImage =
                    ConvertESAPIObjects.ImageTo3D(_plan, _image);

            minImage = resultTupleImage.minValue;
            imageArray = resultTupleImage.imageArray;
            zIndexOrder = resultTupleImage.zIndexOrder;

        }

        /// <summary>
        /// Cuts the dose volume at the dose-grid indices and scales each cut into DoseMax3D units.
        /// Axis 0 at the x index gives the sagittal plane, axis 1 at y the coronal, and axis 2 at z
        /// the transverse.
        /// </summary>
        public void makeDoseSlices()
        {
            _doseSliceSag = Utilities.SliceOf3DArray(doseArray, 0, _iIndexDose);
            _doseSliceSag = Utilities.Scale2D(_doseSliceSag, scaleDose);
            _doseSliceCor = Utilities.SliceOf3DArray(doseArray, 1, _jIndexDose);
            _doseSliceCor = Utilities.Scale2D(_doseSliceCor, scaleDose);
            _doseSliceTran = Utilities.SliceOf3DArray(doseArray, 2, _kIndexDose);
            _doseSliceTran = Utilities.Scale2D(_doseSliceTran, scaleDose);

        }

        /// <summary>
        /// Cuts the CT volume the same way, using the image-grid indices; no scaling is applied to
        /// image values.
        /// </summary>
        public void makeImageSlices()
        {

            _imageSliceSag = Utilities.SliceOf3DArray(imageArray, 0, _iIndex);
            _imageSliceCor = Utilities.SliceOf3DArray(imageArray, 1, _jIndex);
            _imageSliceTran = Utilities.SliceOf3DArray(imageArray, 2, _kIndex);

        }

        /// <summary>
        /// Builds all three plots from the same ascending isodose list, but each slice gets its own
        /// colormap. The colormap is built from that slice's highest dose, so the colour scale can
        /// differ between views. Only the transverse plot receives isRelativeDose, since it is the
        /// only one carrying isodose text.
        /// </summary>
        public void makePlots(bool isRelativeDose)
        {
            // Define colormap
            List<CYNOTEC.TPS.Common.Model.API.Isodose> doseEvalList = _dose.Isodoses.OrderBy(y => y.Level.Dose).ToList();
            // The local maxDose hides the static field of the same name. Convert.ToInt32 rounds to
            // the nearest whole number, so a slice peak of 107.6 becomes 108.
            int maxDose = Convert.ToInt32(Utilities.MaximumOf2D(_doseSliceTran));
            ScottPlot.Drawing.Colormap cmap = PlotUtilities.makeDoseColormap(doseEvalList, maxDose);

            // make transverse plot
            _plotT = MakeTransversePlot(doseEvalList, cmap, isRelativeDose);

            // make sagittal plot
            maxDose = Convert.ToInt32(Utilities.MaximumOf2D(_doseSliceSag));
            cmap = PlotUtilities.makeDoseColormap(doseEvalList, maxDose);
            _plotS = MakeSagittalPlot(doseEvalList, cmap);

            // make coronal plot
            maxDose = Convert.ToInt32(Utilities.MaximumOf2D(_doseSliceCor));
            cmap = PlotUtilities.makeDoseColormap(doseEvalList, maxDose);
            _plotC = MakeCoronalPlot(doseEvalList, cmap);
        }

        /// <summary>
        /// Transverse view, x across and y up. The base plot spans the union of the image and dose
        /// extents. The CT and the dose are then each drawn over their own extents, so they line up
        /// in patient coordinates. Layers go on in order: image, dose wash, structures at this
        /// slice, isodose text and the orientation figure. The black styling is applied last.
        /// </summary>
        private ScottPlot.Plot MakeTransversePlot(List<CYNOTEC.TPS.Common.Model.API.Isodose> doseEvalList, ScottPlot.Drawing.Colormap cmap, bool isRelativeDose)
        {
            // Transverse
            double[] xLimits;
            double[] yLimits;
            double[] xLimitsDose;
            double[] yLimitsDose;
            xLimits = _xaxis;
            yLimits = _yaxis;
            xLimitsDose = _xdose;
            yLimitsDose = _ydose;

            // Min and Max over the first and last elements give the lower and upper bounds
            // whichever direction the axis array runs.
            double xStartAxis = Math.Min(xLimits[0], xLimits[xLimits.Length - 1]);
            double xEndAxis = Math.Max(xLimits[0], xLimits[xLimits.Length - 1]);
            double yStartAxis = Math.Min(yLimits[0], yLimits[yLimits.Length - 1]);
            double yEndAxis = Math.Max(yLimits[0], yLimits[yLimits.Length - 1]);

            double xStartDose = Math.Min(xLimitsDose[0], xLimitsDose[xLimitsDose.Length - 1]);
            double xEndDose = Math.Max(xLimitsDose[0], xLimitsDose[xLimitsDose.Length - 1]);
            double yStartDose = Math.Min(yLimitsDose[0], yLimitsDose[yLimitsDose.Length - 1]);
            double yEndDose = Math.Max(yLimitsDose[0], yLimitsDose[yLimitsDose.Length - 1]);

            // Example: image x −250 to 250 and dose x −150 to 100 give a plot x range of −250 to
            // 250. If the dose grid reaches past the image, the range widens to include it.
            double xStart = Math.Min(xStartDose, xStartAxis);
            double xEnd = Math.Max(xEndDose, xEndAxis);
            double yStart = Math.Min(yStartDose, yStartAxis);
            double yEnd = Math.Max(yEndDose, yEndAxis);

            // The slice view tells the shared PlotUtilities helpers which plane they are drawing.
            PlotUtilities.SliceView sliceView = PlotUtilities.SliceView.Transverse;

            //Get plot base
            ScottPlot.Plot plot = PlotUtilities.makeBasePlot(xStart, xEnd, yStart, yEnd, resolution, patientOrientation, sliceView);

            // Add image
            PlotUtilities.AddImageToPlot(plot, _imageSliceTran, _image.Level, _image.Window, xStartAxis, xEndAxis, yStartAxis, yEndAxis, _image.ImagingOrientation, sliceView);

            // Add dose map
            PlotUtilities.AddDoseToPlot(plot, _doseSliceTran, cmap, doseOpacity, doseEvalList, xStartDose, xEndDose, yStartDose, yEndDose, true, false, patientOrientation, sliceView);

            // Add intersecting structures
            PlotUtilities.AddStructuresToPlot(plot, _structures, zIndexOrder[_kIndex],_plan);

            // Add isodose text
            PlotUtilities.AddIsodoseTextToPlot(plot, xStart, xEnd, yStart, yEnd, fontSize, doseEvalList.OrderByDescending(y => y.Level.Dose).ToList(), _plan, isRelativeDose, _isPlanSum);

            // Add Cosmonaut
            ScottPlot.AxisLimits limits = plot.GetAxisLimits();
            // Axis limits are read after all layers are added, so the figure is anchored at the
            // final lower-left corner of the plot.
            Bitmap cosmo = CosmonautEnumConverter(cosmonautEnumTransverse);
            // The scale is 2400 × 0.15 / width, so for a 720-pixel-wide figure it is 0.5 and the
            // figure is drawn 360 pixels wide.
            plot.AddImage(cosmo, limits.XMin, limits.YMin, 0, resolution * cosmoPercent / cosmo.Width, ScottPlot.Alignment.LowerLeft);

            //Finish by styling plot
            plot.Style(figureBackground: System.Drawing.Color.Black, dataBackground: System.Drawing.Color.Black);

            return plot;
        }

        /// <summary>
        /// Sagittal view: the y axis runs across and z runs up, using the dose-grid sagittal cut.
        /// Structures are intersected at the view point's x coordinate rather than by slice index.
        /// This view adds no isodose text.
        /// </summary>
        private ScottPlot.Plot MakeSagittalPlot(List<CYNOTEC.TPS.Common.Model.API.Isodose> doseEvalList, ScottPlot.Drawing.Colormap cmap)
        {
            // Sagittal
            double[] xLimits;
            double[] yLimits;
            double[] xLimitsDose;
            double[] yLimitsDose;
            double alpha = doseOpacity;
            // Horizontal plot axis is the patient's y axis and vertical is z, for both the image
            // and the dose extents.
            xLimits = _yaxis;
            yLimits = _zaxis;
            xLimitsDose = _ydose;
            yLimitsDose = _zdose;

            double xStartAxis = Math.Min(xLimits[0], xLimits[xLimits.Length - 1]);
            double xEndAxis = Math.Max(xLimits[0], xLimits[xLimits.Length - 1]);
            double yStartAxis = Math.Min(yLimits[0], yLimits[yLimits.Length - 1]);
            double yEndAxis = Math.Max(yLimits[0], yLimits[yLimits.Length - 1]);

            double xStartDose = Math.Min(xLimitsDose[0], xLimitsDose[xLimitsDose.Length - 1]);
            double xEndDose = Math.Max(xLimitsDose[0], xLimitsDose[xLimitsDose.Length - 1]);
            double yStartDose = Math.Min(yLimitsDose[0], yLimitsDose[yLimitsDose.Length - 1]);
            double yEndDose = Math.Max(yLimitsDose[0], yLimitsDose[yLimitsDose.Length - 1]);

            double xStart = Math.Min(xStartDose, xStartAxis);
            double xEnd = Math.Max(xEndDose, xEndAxis);
            double yStart = Math.Min(yStartDose, yStartAxis);
            double yEnd = Math.Max(yEndDose, yEndAxis);

            PlotUtilities.SliceView sliceView = PlotUtilities.SliceView.Sagittal;

            ScottPlot.Plot plot = PlotUtilities.makeBasePlot(xStart, xEnd, yStart, yEnd, resolution, patientOrientation, sliceView);

            PlotUtilities.AddImageToPlot(plot, _imageSliceSag, _image.Level, _image.Window, xStartAxis, xEndAxis, yStartAxis, yEndAxis, _image.ImagingOrientation, sliceView);



            // The two boolean flags passed to the dose drawer differ per view: true and false for
            // transverse, false and true here, and false and false for coronal.
            PlotUtilities.AddDoseToPlot(plot, _doseSliceSag, cmap, alpha, doseEvalList, xStartDose, xEndDose, yStartDose, yEndDose, false, true, patientOrientation, sliceView);


            // Intersecting structures
            PlotUtilities.AddStructuresToPlotSag(plot, _structures, viewPoint.x, patientOrientation);

            // Make cosmonaut
            ScottPlot.AxisLimits limits = plot.GetAxisLimits();
            Bitmap cosmo = CosmonautEnumConverter(cosmonautEnumSagittal);
            // Sizing is based on the figure's height here, so its height, not its width, covers
            // 15% of the render.
            plot.AddImage(cosmo, limits.XMin, limits.YMin, 0, resolution * cosmoPercent / cosmo.Height, ScottPlot.Alignment.LowerLeft);

            plot.Style(figureBackground: System.Drawing.Color.Black, dataBackground: System.Drawing.Color.Black);


            return plot;
        }

        /// <summary>
        /// Coronal view: the x axis runs across and z runs up, with structures intersected at the
        /// view point's y coordinate. Otherwise it follows the sagittal layout and has no isodose
        /// text.
        /// </summary>
        private ScottPlot.Plot MakeCoronalPlot(List<CYNOTEC.TPS.Common.Model.API.Isodose> doseEvalList, ScottPlot.Drawing.Colormap cmap)
        {
            // Coronal
            double[] xLimits;
            double[] yLimits;
            double[] xLimitsDose;
            double[] yLimitsDose;
            double alpha = doseOpacity;
            // Horizontal plot axis is the patient's x axis and vertical is z.
            xLimits = _xaxis;
            yLimits = _zaxis;
            xLimitsDose = _xdose;
            yLimitsDose = _zdose;


            double xStartAxis = Math.Min(xLimits[0], xLimits[xLimits.Length - 1]);
            double xEndAxis = Math.Max(xLimits[0], xLimits[xLimits.Length - 1]);
            double yStartAxis = Math.Min(yLimits[0], yLimits[yLimits.Length - 1]);
            double yEndAxis = Math.Max(yLimits[0], yLimits[yLimits.Length - 1]);

            double xStartDose = Math.Min(xLimitsDose[0], xLimitsDose[xLimitsDose.Length - 1]);
            double xEndDose = Math.Max(xLimitsDose[0], xLimitsDose[xLimitsDose.Length - 1]);
            double yStartDose = Math.Min(yLimitsDose[0], yLimitsDose[yLimitsDose.Length - 1]);
            double yEndDose = Math.Max(yLimitsDose[0], yLimitsDose[yLimitsDose.Length - 1]);

            double xStart = Math.Min(xStartDose, xStartAxis);
            double xEnd = Math.Max(xEndDose, xEndAxis);
            double yStart = Math.Min(yStartDose, yStartAxis);
            double yEnd = Math.Max(yEndDose, yEndAxis);

            // Get plot base
            PlotUtilities.SliceView sliceView = PlotUtilities.SliceView.Coronal;
            // The base plot uses the union of the image and dose extents computed above.
            ScottPlot.Plot plot = PlotUtilities.makeBasePlot(xStart, xEnd, yStart, yEnd, resolution, patientOrientation, sliceView);

            // Add image
            PlotUtilities.AddImageToPlot(plot, _imageSliceCor, _image.Level, _image.Window, xStartAxis, xEndAxis, yStartAxis, yEndAxis, _image.ImagingOrientation, sliceView);

            // Add dose map
            PlotUtilities.AddDoseToPlot(plot, _doseSliceCor, cmap, alpha, doseEvalList, xStartDose, xEndDose, yStartDose, yEndDose, false, false, patientOrientation, sliceView);

            // Add structures
            PlotUtilities.AddStructuresToPlotCor(plot, _structures, viewPoint.y, patientOrientation);

            // Make cosmonaut
            ScottPlot.AxisLimits limits = plot.GetAxisLimits();
            Bitmap cosmo = CosmonautEnumConverter(cosmonautEnumCoronal);
            // As in the sagittal view, height-based scaling makes the figure 15% of the render's
            // height.
            plot.AddImage(cosmo, limits.XMin, limits.YMin, 0, resolution * cosmoPercent / cosmo.Height, ScottPlot.Alignment.LowerLeft);

            plot.Style(figureBackground: System.Drawing.Color.Black, dataBackground: System.Drawing.Color.Black);


            return plot;
        }

        /// <summary>
        /// Renders each finished plot to a square bitmap and wraps it as a WPF BitmapImage via an
        /// in-memory BMP. The three views repeat the same sequence independently.
        /// </summary>
        public void makeImages()
        {
            //Transverse
            MemoryStream memoryT = new MemoryStream();
            // Render size equals the resolution used for the base plots, so the plot coordinates
            // and the output pixels share one scale.
            Bitmap imageT = _plotT.Render(resolution, resolution);
            imageT.Save(memoryT, System.Drawing.Imaging.ImageFormat.Bmp);
            imageT.Dispose();
            BitmapImage bitmapimageT = new BitmapImage();
            bitmapimageT.BeginInit();
            // Saving leaves the stream positioned at its end, so it is rewound before the
            // BitmapImage reads it; without this, the decoder would start at the end of the data.
            memoryT.Seek(0, System.IO.SeekOrigin.Begin);
            bitmapimageT.StreamSource = memoryT;
            bitmapimageT.EndInit();

            // Assigned to the backing field directly, so the setter of ImageSourceT is not used.
            _imageSourceT = bitmapimageT; 

            //Sagittal
            MemoryStream memoryS = new MemoryStream();
            Bitmap imageS = _plotS.Render(resolution, resolution);
            imageS.Save(memoryS, System.Drawing.Imaging.ImageFormat.Bmp);
            imageS.Dispose();
            BitmapImage bitmapimageS = new BitmapImage();
            bitmapimageS.BeginInit();
            memoryS.Seek(0, System.IO.SeekOrigin.Begin);
            bitmapimageS.StreamSource = memoryS;
            bitmapimageS.EndInit();

            _imageSourceS = bitmapimageS;

            //Coronal
            MemoryStream memoryC = new MemoryStream();
            Bitmap imageC = _plotC.Render(resolution, resolution);
            imageC.Save(memoryC, System.Drawing.Imaging.ImageFormat.Bmp);
            imageC.Dispose();
            BitmapImage bitmapimageC = new BitmapImage();
            bitmapimageC.BeginInit();
            memoryC.Seek(0, System.IO.SeekOrigin.Begin);
            bitmapimageC.StreamSource = memoryC;
            bitmapimageC.EndInit();

            _imageSourceC = bitmapimageC;
        }

        /// <summary>
        /// Loads the embedded PNG matching the view and patient position from the assembly's
        /// manifest resources. A new Bitmap is built on each call. Each of the twelve defined
        /// values has its own branch. A value outside them, such as a cast integer, gets a blank
        /// 800 by 800 bitmap instead.
        /// </summary>
        public static Bitmap CosmonautEnumConverter(CosmonautEnum cosmonaut)
        {
            // Headfirst Supine
            if (cosmonaut == CosmonautEnum.HeadFirstSupineTransverse)
            {
                return new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("RaltaTor.Resources.Cosmonaut.Cosmonaut_HFS_TransverseTrim.png"));   
            }
            else if(cosmonaut == CosmonautEnum.HeadFirstSupineCoronal)
            {
                return new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("RaltaTor.Resources.Cosmonaut.Cosmonaut_Coronal_AnteriorTrim.png"));
            }
            else if (cosmonaut == CosmonautEnum.HeadFirstSupineSagittal)
            {
                return new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("RaltaTor.Resources.Cosmonaut.Cosmonaut_Sagittal_RightTrim.png"));
            }

            // Headfirst Prone
            else if (cosmonaut == CosmonautEnum.HeadFirstProneTransverse)
            {
                return new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("RaltaTor.Resources.Cosmonaut.Cosmonaut_HFP_TransverseTrim.png"));
            }
            else if (cosmonaut == CosmonautEnum.HeadFirstProneCoronal)
            {
                return new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("RaltaTor.Resources.Cosmonaut.Cosmonaut_Coronal_PosteriorTrim.png"));
            }
            else if (cosmonaut == CosmonautEnum.HeadFirstProneSagittal)
            {
                return new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("RaltaTor.Resources.Cosmonaut.Cosmonaut_Sagittal_LeftTrim.png"));
            }

            //Feetfirst Supine
            else if (cosmonaut == CosmonautEnum.FeetFirstSupineTransverse)
            {
                return new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("RaltaTor.Resources.Cosmonaut.Cosmonaut_FFS_TransverseTrim.png"));
            }
            else if (cosmonaut == CosmonautEnum.FeetFirstSupineCoronal)
            {
                return new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("RaltaTor.Resources.Cosmonaut.Cosmonaut_FFS_Coronal_AnteriorTrim.png"));
            }
            else if (cosmonaut == CosmonautEnum.FeetFirstSupineSagittal)
            {
                return new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("RaltaTor.Resources.Cosmonaut.Cosmonaut_FFS_Sagittal_LeftTrim.png"));
            }

            // Feetfirst Prone
            else if (cosmonaut == CosmonautEnum.FeetFirstProneTransverse)
            {
                return new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("RaltaTor.Resources.Cosmonaut.Cosmonaut_FFP_TransverseTrim.png"));
            }
            else if (cosmonaut == CosmonautEnum.FeetFirstProneCoronal)
            {
                return new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("RaltaTor.Resources.Cosmonaut.Cosmonaut_FFP_Coronal_PosteriorTrim.png"));
            }
            else if (cosmonaut == CosmonautEnum.FeetFirstProneSagittal)
            {
                return new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("RaltaTor.Resources.Cosmonaut.Cosmonaut_FFP_Sagittal_RightTrim.png"));
            }
            else return new Bitmap(800,800);
        }
    }
}
