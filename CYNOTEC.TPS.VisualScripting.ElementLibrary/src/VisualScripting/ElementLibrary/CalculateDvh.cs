/*
 * Computes cumulative DVHs for one or many plans against a single structure, a list of structures
 * or a whole structure set. Every overload funnels into the single-plan list overload, which
 * matches each structure by Id inside the plan's own structure set and then calls the
 * single-structure overload. That overload calls the plan's DVH method and records a
 * course\plan\structure label per result in a static dictionary, which GetDvhDetails later reads.
 * The iterator overloads are lazy, so no DVH is computed or recorded until the result is
 * enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using CYNOTEC.TPS.Common.Model.API;
using CYNOTEC.TPS.Common.Model.Types;
using CYNOTEC.TPS.VisualScripting.ElementInterface;

namespace CYNOTEC.TPS.VisualScripting.ElementLibrary
{
    public class CalculateDvh : VisualScriptElement
    {
        // Stores the course, plan and structure of each calculated dvh
        private static readonly Dictionary<DVHData, string> DvhDetails = new Dictionary<DVHData, string>();

        public override string DisplayName
        {
            get { return "Calculate DVH"; }
        }

        public CalculateDvh()
        {
            Description = new ElementDescription
            {
                ElementFunction = "Calculates the DVH points of all input Structure.",
                Inputs = "PlanSetup(s) + single Structure or multiple Structures or a StructureSet",
                Output = "DVHData points of all input Structures."
            };
            CategorizationTag = "DVH";
        }

        /// <summary>
        /// Leaves Description and CategorizationTag unset and does nothing with the host.
        /// </summary>
        public CalculateDvh(IVisualScriptElementRuntimeHost host)
        {
        }

        [ActionPackExecuteMethodAttribute]
// ReSharper disable once UnusedMember.Global
        public IEnumerable<DVHData> ExecuteCalculateDvh(PlanSetup plan, Structure inputStructure)
        {
            // A null plan or structure yields an empty sequence rather than throwing.
            if (plan == null || inputStructure == null)
                yield break;
            // Asks for a cumulative DVH with absolute dose and relative volume. A null result
            // yields nothing and records no details.
            var dvh = plan.GetDVHCumulativeData(inputStructure, DoseValuePresentation.Absolute, VolumePresentation.Relative, 1.0);
            if (dvh != null)
            {
              // The label joins the Ids with backslashes, so course "C1", plan "P1" and structure
              // "PTV" give "C1\P1\PTV". Dictionary.Add throws if an equal key is already stored.
              DvhDetails.Add(dvh, plan.Course.Id + "\\" + plan.Id + "\\" + inputStructure.Id);
              yield return dvh;
            }
        }

        [ActionPackExecuteMethodAttribute]
// ReSharper disable once UnusedMember.Global
        public IEnumerable<DVHData> ExecuteCalculateDvh(PlanSetup plan, IEnumerable<Structure> inputStructures)
        {
            if (plan != null)
            {
                // Without a structure set on the plan there is nothing to match against, so
                // nothing is yielded.
                if (plan.StructureSet == null)
                    yield break;
                foreach (var structure in inputStructures)
                {
                    // Resolves the input by Id to the plan's own structure. Inputs with no match
                    // are skipped silently, and SingleOrDefault throws if two structures in the
                    // plan's set share that Id.
                    var psStructure = plan.StructureSet.Structures.SingleOrDefault(ps => ps.Id == structure.Id);
                    if (psStructure != null)
                    {
                        foreach (var dvh in ExecuteCalculateDvh(plan, psStructure))
                            yield return dvh;
                    }
                }
            }
        }

        [ActionPackExecuteMethodAttribute]
// ReSharper disable once UnusedMember.Global
        public IEnumerable<DVHData> ExecuteCalculateDvh(PlanSetup plan, StructureSet inputSs)
        {
            // Not an iterator, so the null check runs at call time and returns an empty list
            // instead of a deferred sequence.
            return plan == null || inputSs == null
                       ? new List<DVHData>()
                       : ExecuteCalculateDvh(plan, inputSs.Structures);
        }

        [ActionPackExecuteMethodAttribute]
// ReSharper disable once UnusedMember.Global
        public IEnumerable<DVHData> ExecuteCalculateDvh(IEnumerable<PlanSetup> planSetups, IEnumerable<Structure> inputStructures)
        {
            // Materialises the structures once, so each plan re-reads the same list rather than
            // re-running the source query.
            var structures = (inputStructures as IList<Structure>) ?? inputStructures.ToList();
            return planSetups.SelectMany(plan => ExecuteCalculateDvh(plan, structures));
        }

        [ActionPackExecuteMethodAttribute]
// ReSharper disable once UnusedMember.Global
        public IEnumerable<DVHData> ExecuteCalculateDvh(IEnumerable<PlanSetup> planSetups, StructureSet inputStructureSet)
        {
            // The same structure set's structures are matched by Id in each plan's own set.
            return ExecuteCalculateDvh(planSetups, inputStructureSet.Structures);
        }

        /// <summary>
        /// Returns the course\plan\structure label recorded when the DVH was computed, or an empty
        /// string for data this class did not produce. Nothing in this class removes entries.
        /// </summary>
        public static string GetDvhDetails(DVHData data)
        {

            if (!DvhDetails.ContainsKey(data))
                return string.Empty;

            return DvhDetails[data];
        }

        private static void SetDvhDetails(DVHData data, string details)
        {
         
           // Overwrites an existing label instead of throwing as Add would.
           if (DvhDetails.ContainsKey(data))
             DvhDetails[data] = details;
           else
             DvhDetails.Add(data,details);
        }
    }
}
