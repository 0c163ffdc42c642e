/*
 * Builds labelled patient and user text from the script context for the header and footer fields.
 */
using CYNOTEC.TPS.Common.Model.API;

namespace EndFlowDocumentAPEXT.Models
{
    public class HeaderInfo
    {
        public string PatientId { get; set; }
        public string PatientName { get; set; }
        public string PatientDOB { get; set; }
        public string UserName { get; set; }
        /// <summary>
        /// Null-conditional reads mean a missing context or patient yields only the label, e.g.
        /// "Patient Id: "; the comma appears only with a first name, giving "Patient Name: Last,
        /// First".
        /// </summary>
        public HeaderInfo(ScriptContext context)
        {
            PatientId = "Patient Id: " + context?.Patient?.Id;
            PatientName = "Patient Name: " + context?.Patient?.LastName + (string.IsNullOrEmpty(context?.Patient?.FirstName) ? "" : ", ") + context?.Patient?.FirstName;
            // The birth date is formatted as a short date in the current culture, or left blank
            // when absent.
            PatientDOB = "Patient DOB: " + (context?.Patient?.DateOfBirth != null ? context?.Patient?.DateOfBirth.Value.ToShortDateString() : "");
            UserName = "User: " + context?.CurrentUser?.Name;
        }
    }


}
