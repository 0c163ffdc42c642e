/*
 * Action pack element that turns a plan and a set of structures into report blocks. Execute reads
 * the user's property selections from the design-time details and returns a heading. After it
 * comes either one message saying why nothing can be reported, or one table view and then one
 * detail view per structure. The design-time details object is created on the first read of
 * DesignTimeDetails and kept for the element's lifetime.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using CYNOTEC.TPS.Common.Model.API;
using System.Collections;
using System.Linq;
using CYNOTEC.TPS.VisualScripting.ElementInterface;

namespace StructureDetailAP
{
    public class StructureDetailPackElement : VisualScriptElement
    {
        public StructureDetailPackElement() {
            Description = new ElementDescription() {
                ElementFunction = "Report Structure Details.",
                Inputs = "PlanningItem (PlanSetup or PlanSum) and IEnumerable<Structure> containing structures you want reported. Filtering structures is encouraged prior to this action pack.",
                Output = "IEnumerable<BlockUIContainer> containing structure details including dose metrics, volumes, and other structure properties."
            };
            CategorizationTag = "GS Flow Reporting";
        }

        /// <summary>
        /// Ignores the host and leaves Description and CategorizationTag unset, unlike the
        /// parameterless constructor.
        /// </summary>
        public StructureDetailPackElement(IVisualScriptElementRuntimeHost host) { }
        public override bool RequiresRuntimeConsole { get { return false; } }

        public override bool RequiresDatabaseModifications { get { return false; } }

        public override bool RequiresDetailedView { get { return true; } }

        [ActionPackExecuteMethod]
        public IEnumerable<BlockUIContainer> Execute(PlanningItem plan, IEnumerable<Structure> structures)
        {

            List<BlockUIContainer> uiElements = new List<BlockUIContainer>();

            // The heading goes first in every result, including the early returns below.
            uiElements.Add(new BlockUIContainer(new Views.MessageView()  
            {
                DataContext = new ViewModels.MessageViewModel("Structure Details", 16),
                Margin = new Thickness(0,20,0,0)
            }));
                    

            // Reads the backing field rather than the DesignTimeDetails property, so that property
            // must have been read at least once before Execute runs. The Data getter takes a
            // snapshot of the current editable selections.
            StructureDesignViewModel.StructureDetails data = (StructureDesignViewModel.StructureDetails)m_designTimeDetails.Data;

            // Each check below returns the heading plus one message, so a missing plan or an empty
            // structure set gives two blocks and no table.
            if (plan == null)
            {
                uiElements.Add(new BlockUIContainer(new Views.MessageView()
                {
                    DataContext = new ViewModels.MessageViewModel("Plan is null", 12),
                }));

                return uiElements;
            }

            if (structures.Any() == false)
            {
                uiElements.Add(new BlockUIContainer(new Views.MessageView()
                {
                    DataContext = new ViewModels.MessageViewModel("Structure collection is empty", 12),
                }));

                return uiElements;
            }

            // Built from the selections alone, without a structure, so its model carries the flags
            // but no values.
            uiElements.Add(new BlockUIContainer(new StructureTableView() { DataContext = new StructureTableViewModel(data) }));

            foreach (Structure structure in structures)
            {
                // Each structure gets its own model sharing the same selections; with three
                // structures the result holds five blocks.
                uiElements.Add(new BlockUIContainer(new StructureDetailView() { DataContext = new StructureTableViewModel(data, structure, plan) }));
            }

            return uiElements;
            
        }

        public override string DisplayName
        {
            get
            {
                return "Structure Details";
            }
        }

        private IDictionary<string, string> m_options = new Dictionary<string, string>();

        public override void SetOption(string key, string value)
        {
            // Dictionary.Add throws ArgumentException when the same key is set twice.
            m_options.Add(key, value);
        }

        public override IEnumerable<KeyValuePair<string, IEnumerable<string>>> AllowedOptions
        {
            get { return new KeyValuePair<string, IEnumerable<string>>[] { }; }
        }

        IDesignTimeDetails m_designTimeDetails { get; set; }
        /// <summary>
        /// Created on first read, and the same instance is returned afterward, so edits persist
        /// across reads.
        /// </summary>
        public override IDesignTimeDetails DesignTimeDetails { get { if (m_designTimeDetails == null) m_designTimeDetails = new StructureDesignViewModel.StructureDesignDetails(); return m_designTimeDetails; } }
    }
}
