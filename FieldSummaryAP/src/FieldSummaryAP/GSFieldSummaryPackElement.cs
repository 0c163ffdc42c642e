/*
 * Builds the field report for a plan. Execute takes a planning item and returns a list of WPF
 * BlockUIContainer blocks, each holding a FieldDetailsView table or a MessageView notice. The
 * selected columns come from the design-time details object, which the DesignTimeDetails getter
 * creates on first read. Execute reads the backing property m_designTimeDetails directly, so it
 * relies on DesignTimeDetails having been read first. For a plan sum, each member plan gets its
 * own tables, tagged with its Id. A single plan gets untagged tables.
 */
namespace FieldSummaryAP
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Media;

    using CYNOTEC.TPS.Common.Model.API;
    using CYNOTEC.TPS.VisualScripting.ElementInterface;

    using FieldSummaryAP.ViewModels;
    using FieldSummaryAP.Views;
    using StructureDetailAP.ViewModels;
    using StructureDetailAP.Views;


    public class GSFieldSummaryPackElement : VisualScriptElement
    {
        /// <summary>
        /// Sets the category and description shown for the element in the authoring UI.
        /// </summary>
        public GSFieldSummaryPackElement() : base()
        {
            CategorizationTag = "GS Flow Reporting";
            Description = new ElementDescription { ElementFunction = "Provide summary table for field information", Inputs = "Plan Setup", Output = "Summary Table for Field Details" };
        }

        /// <summary>
        /// This overload calls the base constructor implicitly and not the parameterless one above,
        /// so CategorizationTag and Description stay unset here.
        /// </summary>
        public GSFieldSummaryPackElement(IVisualScriptElementRuntimeHost host)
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
            get { return true; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [ActionPackExecuteMethod]
        public IEnumerable<BlockUIContainer> Execute(PlanningItem ps)
        {
            List<BlockUIContainer> blocks = new List<BlockUIContainer>();
            // The cast throws InvalidCastException if the design-time data is not a
            // FieldSummaryDetails, and it runs before the null check on the plan.
            var fieldDetails = (FieldSummaryDesignViewModel.FieldSummaryDetails)m_designTimeDetails.Data;

            // A null plan produces a single message block at font size 16 and no tables.
            if (ps == null)
            {
                blocks.Add(new BlockUIContainer(new StructureDetailAP.Views.MessageView() { DataContext = new MessageViewModel("Plan is null", 16) }));
            }
            else
            {
                PlanSum sumPlan;

                if (ps is PlanSum)
                {
                    sumPlan = ps as PlanSum;
                    // Member plans are listed from most to fewest fractions, and each is flagged
                    // as part of a sum so its Id is added to the table title.
                    foreach (PlanSetup pi in sumPlan.PlanSetups.OrderByDescending(p => p.NumberOfFractions))
                    {
                        AddPlanToSummary(pi, blocks, fieldDetails, true);
                    }
                }
                else
                {
                    // Any item that is not a PlanSum is taken as a PlanSetup; an item of another
                    // type becomes null here.
                    PlanSetup plan = ps as PlanSetup;
                    AddPlanToSummary(plan, blocks, fieldDetails, false);
                }
            }

            return blocks;
        }

        /// <summary>
        /// Appends one or two FieldDetailsView blocks for one plan, or a message block when the
        /// plan has no beams.
        /// </summary>
        private static void AddPlanToSummary(PlanSetup ps, List<BlockUIContainer> blocks, FieldSummaryDesignViewModel.FieldSummaryDetails fieldDetails, bool sumPlan)
        {
            if (!ps.Beams.Any())
            {
                blocks.Add(new BlockUIContainer(new MessageView() { DataContext = new MessageViewModel("Plan contains no beams", 16) }));
                return;
            }

            // When fewer than 8 entries are selected across both lists, one combined table is
            // built; otherwise each list gets its own table. For example, 5 details plus 2
            // geometries gives 7, so one table; 6 plus 3 gives 9, so two.
            if (fieldDetails.FieldDetails.Count(fd => fd.bSelected) + fieldDetails.FieldGeometries.Count(fd => fd.bSelected) < 8)
            {
                var allFields = fieldDetails.FieldDetails.ToList();

                // Skip(1) leaves the first geometry entry out of the combined list whether or not
                // it is selected, so it never becomes a column there.
                allFields.AddRange(fieldDetails.FieldGeometries.Skip(1).ToList());

                blocks.Add(new BlockUIContainer(new FieldDetailsView
                {
                    DataContext = new FieldDetailsViewModel("Field Details " + (sumPlan ? " - [" + ps.Id + "]" : ""), fieldDetails.bSetupFields, allFields, ps),
                    Margin = new Thickness(20,20,0,0)
                }));
            }
            else
            {
                // A list gets its own table only when more than one of its entries is selected.
                // With 8 details and 1 geometry selected, only the details table is added.
                if (fieldDetails.FieldDetails.Count(fd => fd.bSelected) > 1)
                {
                    blocks.Add(new BlockUIContainer(new FieldDetailsView
                    {
                        DataContext = new FieldDetailsViewModel("Field Details " + (sumPlan ? " - [" + ps.Id + "]" : ""), fieldDetails.bSetupFields, fieldDetails.FieldDetails, ps),
                        Margin = new Thickness(0, 20, 0, 0)
                    }));
                }
                if (fieldDetails.FieldGeometries.Count(fd => fd.bSelected) > 1)
                {
                    blocks.Add(new BlockUIContainer(new FieldDetailsView
                    {
                        DataContext = new FieldDetailsViewModel("Field Geometry", fieldDetails.bSetupFields, fieldDetails.FieldGeometries, ps),
                        Margin = new Thickness(0, 20, 0, 0)
                    }));
                }
            }
        }
        // Specify the display name of the element in the 
        // Visual Script Authoring UI
        public override string DisplayName
        {
            get
            {
                return "Field Summary";
            }
        }

        /// <summary>
        /// Stays null until the DesignTimeDetails getter is first read.
        /// </summary>
        private IDesignTimeDetails m_designTimeDetails { get; set; }

        // Expose the design data that the Design Mode of the VS Author will
        // use to preview the UI without having to run the visual script 
        public override IDesignTimeDetails DesignTimeDetails
        {
            get
            {
                // Created once and then reused, so the selections made in design mode are the ones
                // Execute later reads.
                if (m_designTimeDetails == null)
                {
                    m_designTimeDetails = new FieldSummaryDesignViewModel.FieldSummaryDesignTimeDetails();
                }
                return m_designTimeDetails;
            }
        }
    }
}
