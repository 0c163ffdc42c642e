/*
 * Builds one summary row from a beam. The constructor maps each requested column name through
 * GetValue and keeps the caller's order, so Values lines up with the header list it was given.
 * Numbers are formatted with one decimal in the current culture.
 */
namespace FieldSummaryAP.Models
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    using CYNOTEC.TPS.Common.Model.API;

    /// <summary>
    /// One row of the field summary: the values of a beam for the named properties, in column order.
    /// </summary>
    public class FieldDisplayModel
    {
        public List<string> Values { get; set; }

        public FieldDisplayModel(Beam beam, List<string> propertyNames)
        {
            // Duplicate names give duplicate cells, and an empty name list gives an empty row.
            Values = propertyNames.Select(name => GetValue(beam, name)).ToList();
        }

        /// <summary>
        /// Angles and jaws come from the first control point; lengths are shown in cm.
        /// </summary>
        private static string GetValue(Beam beam, string propertyName)
        {
            // Null when the beam has no control points; the angle and jaw cases then show a dash
            // instead of failing.
            var controlPoint = beam.ControlPoints.FirstOrDefault();
            switch (propertyName)
            {
                case "Field ID": return beam.Id;
                case "Technique": return beam.Technique?.Id;
                case "Machine": return beam.TreatmentUnit?.Id;
                case "Energy": return beam.EnergyModeDisplayName;
                case "MU": return beam.Meterset.Value.ToString("F1", CultureInfo.CurrentCulture);
                case "Dose Rate": return beam.DoseRate.ToString(CultureInfo.CurrentCulture);
                // Divides by 10 for the cm column, so an SSD of 950 gives "95.0", with the decimal
                // separator of the current culture.
                case "SSD [cm]": return (beam.SSD / 10).ToString("F1", CultureInfo.CurrentCulture);
                case "Gantry": return controlPoint == null ? "-" : beam.GantryAngleToUser(controlPoint.GantryAngle).ToString("F1", CultureInfo.CurrentCulture);
                case "Collimator": return controlPoint == null ? "-" : beam.CollimatorAngleToUser(controlPoint.CollimatorAngle).ToString("F1", CultureInfo.CurrentCulture);
                case "Couch": return controlPoint == null ? "-" : beam.PatientSupportAngleToUser(controlPoint.PatientSupportAngle).ToString("F1", CultureInfo.CurrentCulture);
                case "Jaws [cm]": return controlPoint == null ? "-" : beam.JawPositionsToUserString(controlPoint.JawPositions);
                // Any name this switch doesn't match, including a misspelt column, shows as a
                // dash.
                default: return "-";
            }
        }
    }
}
