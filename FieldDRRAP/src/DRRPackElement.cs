/*
 * Turns a plan into report blocks of reference images. Execute drops setup fields and splits the
 * remaining beams into groups of four. It wraps each group in one DRRView, bound to a
 * DRRDisplayViewModel built from the plan, that group and the settings held by DesignTimeDetails.
 * The settings object is created on first access and kept for the element's life, so the settings
 * the design screen edits are the ones Execute reads.
 */
namespace FieldDRRAP
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows.Documents;

    using CYNOTEC.TPS.Common.Model.API;
    using CYNOTEC.TPS.VisualScripting.ElementInterface;

    using FieldDRRAP.ViewModels;
    using FieldDRRAP.Views;

    /// <summary>
    /// Workflow element that shows the reference images of the plan's treatment beams, four to a block,
    /// with the body outline and, when the design data asks, the target outline.
    /// </summary>
    public class DRRPackElement : VisualScriptElement
    {
        public DRRPackElement() : base()
        {
            CategorizationTag = "GS Flow Reporting";
            Description = new ElementDescription { ElementFunction = "Show the DRRs of the treatment fields", Inputs = "Plan Setup", Output = "DRRs with body and target outlines" };
        }

        public DRRPackElement(IVisualScriptElementRuntimeHost host)
        {
        }

        public override bool RequiresDetailedView
        {
            get { return true; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [ActionPackExecuteMethod]
        public IEnumerable<BlockUIContainer> Execute(PlanSetup plan)
        {
            // Data returns the live, edited settings object, so this cast holds as long as
            // DesignTimeDetails is a DRRDesignTimeDetails.
            var drrDesignData = (DRRDesignViewModel.DRRDesignData)DesignTimeDetails.Data;
            var beams = plan.Beams.Where(b => !b.IsSetupField).ToList();
            var blocks = new List<BlockUIContainer>();
            // Six treatment beams give i = 0 and 4: the first block holds beams 0 to 3 and the
            // second holds beams 4 and 5. No treatment beams give an empty list.
            for (int i = 0; i < beams.Count; i += 4)
            {
                blocks.Add(new BlockUIContainer(new DRRView { DataContext = new DRRDisplayViewModel(plan, beams.Skip(i).Take(4), drrDesignData) }));
            }
            return blocks;
        }

        public override string DisplayName
        {
            get { return "Field DRRs"; }
        }

        private IDesignTimeDetails m_designTimeDetails;

        public override IDesignTimeDetails DesignTimeDetails
        {
            get { return m_designTimeDetails ?? (m_designTimeDetails = new DRRDesignViewModel.DRRDesignTimeDetails()); }
        }
    }
}
