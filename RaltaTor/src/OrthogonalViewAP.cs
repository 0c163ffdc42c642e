/*
 * Turns a plan setup or plan sum plus a structure list into one report block for a visual
 * scripting flow. Execute matches the item by Id, first against the course's plan setups and then
 * its plan sums, where the sum's first plan supplies the orientation. It runs checks on dose,
 * isodose levels and orientation in order, returning a single error block at the first failure.
 * Otherwise it picks structures, builds the view model with the design-time isocentre and
 * relative-dose choices, and wraps a portrait or landscape view. Execute reads m_designTimeDetails
 * directly, so it relies on the DesignTimeDetails getter having created it first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CYNOTEC.TPS.Common.Model.API;
using System.Windows.Documents;
using System.Windows;
using CYNOTEC.TPS.Common.Model.Types;

namespace RaltaTor
{
    using CYNOTEC.TPS.VisualScripting.ElementInterface;

    public class OrthogonalViewAP : VisualScriptElement
    {
        /// <summary>
        /// Receives every key passed to SetOption.
        /// </summary>
        private IDictionary<string, string> m_options = new Dictionary<string, string>();

        public OrthogonalViewAP()
        {
            // Describes the element's purpose, inputs and output to the host; CategorizationTag
            // sets the group it is listed under.
            Description = new ElementDescription()
            {
                ElementFunction = "Generate an orthogonal view at isocenter or dose max with target strucure.",
                Inputs = "Plan Setup or Plan Sum, Structure List",
                Output = "IEnumerable<BlockUIContainer> to be added to FlowDocument"
            };
            CategorizationTag = "GS Flow Reporting";
        }

        /// <summary>
        /// This overload sets neither Description nor CategorizationTag.
        /// </summary>
        public OrthogonalViewAP(IVisualScriptElementRuntimeHost host)
        {
        }

        #region Methods

        public override bool RequiresRuntimeConsole
        {
            get
            {
                return false;
            }
        }

        public override bool RequiresDatabaseModifications
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The detailed view is tied to the design-time details whose Data supplies the settings
        /// read in Execute.
        /// </summary>
        public override bool RequiresDetailedView
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Every path that returns yields a list holding exactly one block: an error view, a
        /// portrait view or a landscape view.
        /// </summary>
        [CYNOTEC.TPS.VisualScripting.ElementInterface.ActionPackExecuteMethod]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerable<BlockUIContainer> Execute(PlanningItem ps, IEnumerable<Structure> IEstructures)        
        {        
            List<BlockUIContainer> buc = new List<BlockUIContainer>();

            // The cast throws InvalidCastException if Data holds any other type.
            SimpleDesignViewModel vm = (SimpleDesignViewModel)m_designTimeDetails.Data;

            PlanSetup plan = null;
            PlanSum planSum = null;
            bool isPlanSetup = false;
            bool isPlanSum = false;

            //Check if Plan is not null
            if (ps == null)
            {
                ErrorViewModel evm = new ErrorViewModel("Error in Print Orthogonal Views: Plan is null", 16);
                ErrorView ew = new ErrorView() { DataContext = evm };                
                buc.Add(new BlockUIContainer(ew));
                
                return buc;
            }

            // Plan setups are searched before plan sums, so an Id shared by both resolves to the
            // plan setup.
            if (ps.Course.PlanSetups.Where(x => x.Id == ps.Id).FirstOrDefault() != null)
            {
                plan = ps.Course.PlanSetups.Where(x => x.Id == ps.Id).FirstOrDefault();
                isPlanSetup = true;
            }
            else if (ps.Course.PlanSums.Where(x => x.Id == ps.Id).FirstOrDefault().Id == ps.Id)
            {
                // For a plan sum, only the first constituent plan is kept in plan, and it supplies
                // the orientation checked below.
                planSum = ps.Course.PlanSums.Where(x => x.Id == ps.Id).FirstOrDefault();
                plan = planSum.PlanSetups.FirstOrDefault();
                isPlanSum = true;
            }
                    
            // This orientation value is what the decubitus, sitting and undefined check below
            // tests.
            PatientOrientation orientation = plan.TreatmentOrientation;

            //Check if Dose is not null
            if (ps.Dose == null)
            {
                // Each check returns at the first failure with a single error block in font size
                // 16, so later checks run only after earlier ones pass.
                ErrorViewModel evm = new ErrorViewModel("Error in Print Orthogonal Views: Dose is null", 16);
                ErrorView ew = new ErrorView() { DataContext = evm };
                buc.Add(new BlockUIContainer(ew));

                return buc;
            }

            //Check if Isodose levels are defined
            if (ps.Dose.Isodoses.Count() == 0)
            {
                // A dose with no isodose levels defined is rejected here.
                ErrorViewModel evm = new ErrorViewModel("Error in Print Orthogonal Views: No IsoDose Levels defined", 16);
                ErrorView ew = new ErrorView() { DataContext = evm };
                buc.Add(new BlockUIContainer(ew));

                return buc;
            }

            //Check if plan orientation is decubitus, sitting or not defined
            if (orientation == PatientOrientation.FeetFirstDecubitusLeft || orientation == PatientOrientation.FeetFirstDecubitusRight
                 || orientation == PatientOrientation.HeadFirstDecubitusLeft || orientation == PatientOrientation.HeadFirstDecubitusRight
                 || orientation == PatientOrientation.NoOrientation || orientation == PatientOrientation.Sitting)
            {
                // Decubitus, sitting and undefined orientations stop here with an error block.
                ErrorViewModel evm = new ErrorViewModel("Error in Print Orthogonal Views: Unsupported Patient Treatmement Orientation", 16);
                ErrorView ew = new ErrorView() { DataContext = evm };
                buc.Add(new BlockUIContainer(ew));

                return buc;
            }

            Structure structure = ps.StructuresSelectedForDvh.FirstOrDefault();

            List<Structure> structures = new List<Structure>();

            //If no structure selected, check default structures
            if (IEstructures.Count() == 0)
            {
                // With no input structures, all of the plan's DVH structures are used if there are
                // any. Otherwise only the default structure found by getDefaultStructure is used.
                structure = getDefaultStructure(ps);

                if (ps.StructuresSelectedForDvh.Count() > 0)
                {
                    structures = ps.StructuresSelectedForDvh.ToList();
                }
                else
                {
                    structures.Add(structure);
                }                    
            }
            else
            {
                // Input structures are used exactly as given, and the plan's DVH selection is
                // ignored.
                structures = IEstructures.ToList();
            }

            IxlaTro_ViewModel gvm = new IxlaTro_ViewModel(ps, structures, isPlanSum, isPlanSetup);
            // Passes the design-time choices of isocentre versus dose maximum and of relative
            // dose.
            gvm.initialize(vm.bIsIsoCenter, vm.bIsRelativeDose);

            // Only the exact string "Portrait" selects the portrait layout; any other value,
            // including null, gives landscape.
            if (gvm.Orientation == "Portrait")
            {
                PortraitView pv = new PortraitView();
                pv.DataContext = gvm;
                buc.Add(new BlockUIContainer(pv));
            }
            else
            {
                LandscapeView lv = new LandscapeView();
                lv.DataContext = gvm;
                buc.Add(new BlockUIContainer(lv));
            }
                                    
            return buc;
        }        

        /// <summary>
        /// Tries three steps in order: a DICOM type of BODY or EXTERNAL, compared in upper case;
        /// then an Id containing BODY or EXTERNAL after trimming, so "ext_Body" matches; then the
        /// first structure. It returns null when the structure set has no structures.
        /// </summary>
        private Structure getDefaultStructure(PlanningItem ps)
        {
            //Look for body
            Structure structure = ps.StructureSet.Structures.FirstOrDefault(x => x.DicomType.ToUpper() == "BODY" || x.DicomType.ToUpper() == "EXTERNAL");

            //If null, look for structure id with body or external
            if (structure == null)
            {
                structure = ps.StructureSet.Structures.FirstOrDefault(x => x.Id.Trim().ToUpper().Contains("BODY") || x.Id.Trim().ToUpper().Contains("EXTERNAL"));
            }

            //If still null, use the first structure
            if (structure == null)

            {
                structure = ps.StructureSet.Structures.FirstOrDefault();
            }
            return structure;
        }

        public override string DisplayName
        {
            get
            {
                return "Orthogonal View";
            }
        }

        public override void SetOption(string key, string value)
        {
            // Dictionary.Add throws ArgumentException if the same key is set twice.
            m_options.Add(key, value);
        }

        public override IEnumerable<KeyValuePair<string, IEnumerable<string>>> AllowedOptions
        {
            get
            {
                // The list is empty, so no options are offered.
                return new List<KeyValuePair<string, IEnumerable<string>>>();
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Created lazily by the DesignTimeDetails getter.
        /// </summary>
        private IDesignTimeDetails m_designTimeDetails { get; set; }

        public override IDesignTimeDetails DesignTimeDetails
        {
            get
            {
                // Optionally, provide your own design time details implementation, which will be assigned to the instance of the script visual adapter.
                if (m_designTimeDetails == null)
                {
                    // Created on the first get and reused on every later get.
                    m_designTimeDetails = new IxlaTro_DesignTimeViewModel.ViewDesignTimeDetails();
                }

                return m_designTimeDetails;
            }
        }
        #endregion
    }
}
