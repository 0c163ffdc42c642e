/*
 * Adds a CT image table to a visual scripting flow as a script element. The element holds one
 * design-time details object, a CTDesignDetails, which stores the user's field and layout choices.
 * At run time Execute reads those choices as a CTDetails snapshot, builds a CTViewModel from the
 * plan's structure set image, and wraps either a vertical or a horizontal table view in one
 * BlockUIContainer for the report. DesignTimeDetails must be read, or m_designTimeDetails set,
 * before Execute runs, because Execute uses the backing property directly.
 */
using System.Collections.Generic;
using System.Windows.Documents;
using CYNOTEC.TPS.Common.Model.API;
using CYNOTEC.TPS.VisualScripting.ElementInterface;
using CTTableAP.Views;
using CTTableAP.ViewModels;
using System.Runtime.CompilerServices;

[assembly: ActionPackDLL]
namespace CTTableAP
{
    public class CTDetailPackElement : VisualScriptElement
    {
        public IDesignTimeDetails m_designTimeDetails { get; set; }
        /// <summary>
        /// The first read creates the object and every later read returns the same one, so the host
        /// and Execute share one CTDesignDetails and its settings.
        /// </summary>
        public override IDesignTimeDetails DesignTimeDetails
        {
            get
            {
                if (m_designTimeDetails == null)
                {
                    m_designTimeDetails = new CTDesignViewModel.CTDesignDetails();
                }
                return m_designTimeDetails;
            }
        }

        /// <summary>
        /// Filled only by SetOption, which uses Add, so each key may be stored only once.
        /// </summary>
        private IDictionary<string, string> m_options = new Dictionary<string, string>();
        public CTDetailPackElement()
        {
            Description = new ElementDescription()
            {
                ElementFunction = "Create a table of CT data",
                Inputs = "CT Image",
                Output = "IEnumerable<BlockUIContainer> for flow reporting"
            };
            CategorizationTag = "GS Flow Reporting";
        }

        /// <summary>
        /// Passes the host to the base element; unlike the parameterless constructor, it sets no
        /// Description or CategorizationTag.
        /// </summary>
        public CTDetailPackElement(IVisualScriptElementRuntimeHost host)
            : base(host)
        {

        }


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

        public override bool RequiresDetailedView
        {
            get
            {
                return true;
            }
        }

        [ActionPackExecuteMethod]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<BlockUIContainer> Execute(PlanningItem ps)
        {
            List<BlockUIContainer> blocks = new List<BlockUIContainer>();
            // Reading Data copies the current editing flags into the CTDetails snapshot, so the
            // table shows the settings as they are when Execute runs.
            CTDesignViewModel.CTDetails data = m_designTimeDetails.Data as CTDesignViewModel.CTDetails;

            // Null, empty or "Vertical" all pick the vertical CTView; any other value, such as
            // "Horizontal", goes to CTHorizontalView.
            if (string.IsNullOrEmpty(data.Orientation) || data.Orientation == "Vertical")
            {
                // This CTViewModel is the top-level class in ViewModels that formats the image,
                // not the nested design-time class; the margin puts 20 units of space above the
                // table.
                blocks.Add(new BlockUIContainer(
                    new CTView
                    {
                        DataContext = new CTViewModel(ps.StructureSet.Image, data),
                    })
                    { Margin = new System.Windows.Thickness(0, 20, 0, 0) });
            }
            else
            {
                blocks.Add(new BlockUIContainer(
                    new CTHorizontalView
                    {
                        DataContext = new CTViewModel(ps.StructureSet.Image, data),
                    })
                    { Margin = new System.Windows.Thickness(0, 20, 0, 0) });
            }
            return blocks;
        }
        public override string DisplayName
        {
            get
            {
                return "CTTable";
            }
        }

        public override void SetOption(string key, string value)
        {
            // A repeated key makes Dictionary.Add throw ArgumentException.
            m_options.Add(key, value);
        }

        public override IEnumerable<KeyValuePair<string, IEnumerable<string>>> AllowedOptions
        {
            get
            {
                // An empty array, so the element offers no options.
                return new KeyValuePair<string, IEnumerable<string>>[]
                {
                };
            }
        }
    }

}
