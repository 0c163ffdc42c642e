/*
 * Builds the binding model for one report row. SetBooleans turns the saved property selections
 * into flags, then SetValues fills in text only for the flagged properties. The one-argument
 * constructor stops after the flags, giving a model with selections but no structure values. The
 * three-argument constructor also reads the structure and, for dose columns, the plan's cumulative
 * DVH. Properties that are not selected stay null or false, and the flags must be set before the
 * values because SetValues decides what to read from them.
 */
using System;
using System.Linq;
using CYNOTEC.TPS.Common.Model.API;
using CYNOTEC.TPS.Common.Model.Types;

namespace StructureDetailAP
{
    public class StructureTableViewModel
    {

        StructureDesignViewModel.StructureDetails _structureDetails;

        public bool bVolume { get; set; }
        public bool bCode { get; set; }
        public bool bDicomType { get; set; }
        public bool bHighRes { get; set; }
        public bool bGaps { get; set; }
        public bool bMinDose { get; set; }
        public bool bMeanDose { get; set; }
        public bool bMaxDose { get; set; }
        public string StructureId { get; set; }
        public string Volume { get; set; }
        public string Code { get; set; }
        public string Type { get; set; }
        public bool HighRes { get; set; }
        public string Gaps { get; set; }
        public string MinDose { get; set; }
        public string MeanDose { get; set; }
        public string MaxDose { get; set; }

        /// <summary>
        /// A plain field that defaults to true and is not changed before SetValues runs in the
        /// constructor, so the structure Id is always filled.
        /// </summary>
        public bool bStructureId = true;
        


        public StructureTableViewModel(StructureDesignViewModel.StructureDetails structureDetails)
        {
            _structureDetails = structureDetails;
            SetBooleans();
        }

        public StructureTableViewModel(
            StructureDesignViewModel.StructureDetails structureDetails,
            Structure structure,
            PlanningItem plan)
        {
            _structureDetails = structureDetails;
            SetBooleans();
            SetValues(structure, plan);
        }

        private void SetValues(Structure structure, PlanningItem plan)
        {
            if (bStructureId)
            {
                StructureId = structure.Id;
            }
            if (bVolume)
            {
                // One decimal place in the current culture; for example, a volume of 12.345
                // becomes "12.3".
                Volume = structure.Volume.ToString("F1");
            }

            // Only the first code is shown; a structure without codes leaves Code null.
            if (bCode && structure.StructureCodeInfos.Any())
            {
                Code = structure.StructureCodeInfos.First().Code;
            }

            if (bDicomType)
            {
                Type = structure.DicomType;
            }

            if (bHighRes)
            {
                HighRes = structure.IsHighResolution;
            }

            // The three doses are computed together, so checking only Max Dose still fills Min and
            // Mean.
            if (bMinDose || bMeanDose || bMaxDose)
            {
                // An empty structure skips the DVH query and shows a dash in all three doses.
                if (structure.IsEmpty)
                {
                    MaxDose = MeanDose = MinDose = "-";
                }
                else
                {
                    DVHData data = plan.GetDVHCumulativeData(structure, DoseValuePresentation.Absolute, VolumePresentation.Relative, 1);
                    if (data != null)
                    {
                        MinDose = data.MinDose.ToString();
                        MeanDose = data.MeanDose.ToString();
                        MaxDose = data.MaxDose.ToString();
                    }
                    else
                    {
                        // A null DVH result is handled the same way as an empty structure.
                        MaxDose = MeanDose = MinDose = "-";
                    }
                }
            }
        }

        /// <summary>
        /// Matches names exactly and case-sensitively against the strings SetDefaults uses. An
        /// unknown name is ignored, a missing name leaves its flag false, and a repeated name takes
        /// the value of its last entry.
        /// </summary>
        private void SetBooleans()
        {
            foreach (StructurePropertyModel structureProperty in _structureDetails.StructureProperties)
            {
                if(structureProperty.PropertyName == "Volume")
                {
                    bVolume = structureProperty.bPropertyChecked;
                }

                if (structureProperty.PropertyName == "Structure Code")
                {
                    bCode = structureProperty.bPropertyChecked;
                }

                if (structureProperty.PropertyName == "DICOM Type")
                {
                    bDicomType = structureProperty.bPropertyChecked;
                }

                if (structureProperty.PropertyName == "High Resolution")
                {
                    bHighRes = structureProperty.bPropertyChecked;
                }

                if (structureProperty.PropertyName == "Min Dose")
                {
                    bMinDose = structureProperty.bPropertyChecked;
                }

                if (structureProperty.PropertyName == "Mean Dose")
                {
                    bMeanDose = structureProperty.bPropertyChecked;
                }

                if (structureProperty.PropertyName == "Max Dose")
                {
                    bMaxDose = structureProperty.bPropertyChecked;
                }
            }
        
        
        }

    }
}
