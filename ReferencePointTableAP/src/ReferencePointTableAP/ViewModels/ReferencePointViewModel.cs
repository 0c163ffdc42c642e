/*
 * Builds the rows and column widths for one plan's reference point table. The constructor reads
 * the plan's reference points and decides each of the seven column widths from the chosen flags.
 * It then creates one ReferencePointModel per point, and every row carries those same widths.
 */
using ReferencePointTableAP.Models;
using System.Collections.ObjectModel;
using System.Windows;
using System.Linq;
using CYNOTEC.TPS.Common.Model.API;
using CYNOTEC.TPS.Common.Model.Types;

namespace ReferencePointTableAP.ViewModels
{
    public class ReferencePointViewModel
    {
        public int WidthId { get; set; }
        public int WidthLocation { get; set; }
        public int WidthPatientVolumeId { get; set; }
        public int WidthDailyDoseLimit { get; set; }

        public GridLength ColWidth1 { get; set; }
        public GridLength ColWidth2 { get; set; }
        public GridLength ColWidth3 { get; set; }
        public GridLength ColWidth4 { get; set; }
        public GridLength ColWidth5 { get; set; }
        public GridLength ColWidth6 { get; set; }
        public GridLength ColWidth7 { get; set; }



        private ExternalPlanSetup ExternalPlanSetup { get; set; }

       public ObservableCollection<ReferencePointModel> LRefPoints { get; set; }

        public ReferencePointViewModel(PlanSetup ps, ReferencePointDesignViewModel.ReferencePointDetails refPointDetails)
        {
            // Only external beam plans are handled here. The cast yields null for any other plan
            // type, whose table then has no rows.
            this.ExternalPlanSetup = ps as ExternalPlanSetup;
            // For a plan that is not an ExternalPlanSetup, the null-conditional falls back to an
            // empty sequence, so no row is built and bLocation is false.
            var referencePoints = this.ExternalPlanSetup?.ReferencePoints ?? Enumerable.Empty<ReferencePoint>();

            // True when at least one point has a location in this plan. The location and both dose
            // columns depend on it, because only located points get those values.
            bool bLocation = referencePoints.Any(b => b.HasLocation(this.ExternalPlanSetup));


            // A chosen column gets star width and a hidden one 0 pixels. With all seven shown the
            // shares are 1,1,1,1,2,1,1, so location takes 2/8 of the width.
            ColWidth1 = refPointDetails.bShowId ? new GridLength(1, GridUnitType.Star) : new GridLength(0, GridUnitType.Pixel);
            ColWidth2 = refPointDetails.bFractionDoseLimit ? new GridLength(1, GridUnitType.Star) : new GridLength(0, GridUnitType.Pixel);
            ColWidth3 = refPointDetails.bShowDailyDoseLimit ? new GridLength(1, GridUnitType.Star) : new GridLength(0, GridUnitType.Pixel);
            ColWidth4 = refPointDetails.bTotalDoseLimit ? new GridLength(1, GridUnitType.Star) : new GridLength(0, GridUnitType.Pixel);
            // Example: location ticked but no point located in the plan gives a 0-pixel location
            // column.
            ColWidth5 = (refPointDetails.bShowLocation & bLocation) ? new GridLength(2, GridUnitType.Star) : new GridLength(0, GridUnitType.Pixel);
            ColWidth6 = (refPointDetails.bPlannedDose & bLocation) ? new GridLength(1, GridUnitType.Star) : new GridLength(0, GridUnitType.Pixel);
            ColWidth7 = (refPointDetails.bTotalDose & bLocation) ? new GridLength(1, GridUnitType.Star) : new GridLength(0, GridUnitType.Pixel);
            LRefPoints = new ObservableCollection<ReferencePointModel>();
            foreach (var refPoint in referencePoints)
            {
                // ps itself is passed rather than ExternalPlanSetup; the loop only runs for
                // external plans, so both refer to the same plan here.
                LRefPoints.Add(new ReferencePointModel(refPoint, ps, ColWidth1, ColWidth2, ColWidth3, ColWidth4, ColWidth5, ColWidth6, ColWidth7));
            }
        }
    }
}
