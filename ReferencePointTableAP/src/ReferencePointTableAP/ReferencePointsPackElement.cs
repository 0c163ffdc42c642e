/*
 * Exposes the reference point table as a visual scripting element that takes a plan and returns
 * report blocks. Execute reads the column choices from the design-time details, then returns
 * exactly one block. That block is a message when the plan, its structure set or its image is
 * missing, and otherwise the table view bound to a new ReferencePointViewModel. DesignTimeDetails
 * creates the details object on first access and keeps it, so the checkboxes set in the editor are
 * what Execute later reads through its Data snapshot.
 */
using System.Collections.Generic;
using CYNOTEC.TPS.VisualScripting.ElementInterface;
using CYNOTEC.TPS.Common.Model.API;
using CYNOTEC.TPS.Common.Model.Types;
using TestAP_1.Views;
using TestAP_1.ViewModels;
using ReferencePointTableAP.ViewModels;
using System.Windows.Documents;

namespace ReferencePointTableAP
{
    public class ReferencePointsPackElement : VisualScriptElement
    {

        public ReferencePointsPackElement()
        {
            // Documentation information
            Description = new ElementDescription()
            {
                ElementFunction = "Fill in",
                Inputs = "Plan Setup",
                Output = "IEnumerable<BlockUIContainer> for flow reporting"
            };

            // Categorization for the Visual Scripting Editor
            CategorizationTag = "GS Flow Reporting";
        }

        /// <summary>
        /// Leaves Description and CategorizationTag unset; only the parameterless constructor fills
        /// them.
        /// </summary>
        public ReferencePointsPackElement(IVisualScriptElementRuntimeHost host)
        {
        }

        public override bool RequiresRuntimeConsole
        {
            get { return false; }
        }

        public override bool RequiresDatabaseModifications
        {
            get { return false; }
        }

        // This must be set to true for User Interface Element
        public override bool RequiresDetailedView
        {
            get
            {
                return true;
            }
        }

        // CLI Execution of the Visual Scripting Element
        [ActionPackExecuteMethodAttribute]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerable<BlockUIContainer> Execute(PlanSetup ps)
        {
            var returnValue = new List<BlockUIContainer>();

            // Reads m_designTimeDetails directly rather than through DesignTimeDetails, so it must
            // already be set before Execute runs. Its Data getter copies the current checkbox
            // flags into a ReferencePointDetails.
            ReferencePointDesignViewModel.ReferencePointDetails data = m_designTimeDetails.Data as ReferencePointDesignViewModel.ReferencePointDetails;
            if (ps == null)
            {
                returnValue.Add(new BlockUIContainer(new MessageView()
                {
                    DataContext = new MessageViewModel("Plan is null", 12)
                }));

            }
            else if (ps.StructureSet == null || ps.StructureSet?.Image == null)
            {
                // Checked before the table is built because every ReferencePointModel converts
                // positions through ps.StructureSet.Image.
                returnValue.Add(new BlockUIContainer(new MessageView()
                {
                    DataContext = new MessageViewModel("Structure set or Image is null", 12)
                }));

            }
            else
            {
                // Only this branch uses data; it must be a ReferencePointDetails, because the view
                // model reads its flags without a null check.
                returnValue.Add(new BlockUIContainer(new ReferencePointTableAP.Views.ReferencePointView()
                {
                    DataContext = new ReferencePointViewModel(ps, data)
                })
                {
                    // Only the table block gets this 20-unit space above it; the message blocks
                    // get no margin.
                    Margin = new System.Windows.Thickness(0, 20, 0, 0)
                }
                );
            }

            return returnValue;
        }

        // Gets the display name of this visual scripting element
        public override string DisplayName
        {
            get { return "Reference Points"; }
        }

        // Sets the options of this visual scripting element based on a specified key-value pair
        public override void SetOption(string key, string value)
        {
            // Dictionary.Add throws ArgumentException if the same key is set twice.
            m_options.Add(key, value);
        }
        private IDictionary<string, string> m_options = new Dictionary<string, string>();
        #region Design-Time Experience Details

        // Gets a list of allowed options
        public override IEnumerable<KeyValuePair<string, IEnumerable<string>>> AllowedOptions
        {
            get
            {
                // An empty array, so the editor offers no options for this element.
                return new KeyValuePair<string, IEnumerable<string>>[] {
                    };
            }
        }

        // Holds the Design Details of this visual scripting element
        public IDesignTimeDetails m_designTimeDetails
        {
            get; set;
        }
        // Gets the DesignTimeDetails of this visual scripting element
        public override IDesignTimeDetails DesignTimeDetails
        {
            get
            {
                if (m_designTimeDetails == null)
                {
                    // Created on first access and kept, so later calls return the same details
                    // with their checkbox state.
                    m_designTimeDetails = new ReferencePointDesignViewModel.ReferencePointDesignDetails();
                }

                return m_designTimeDetails;
            }
        }
        #endregion
    }
}
