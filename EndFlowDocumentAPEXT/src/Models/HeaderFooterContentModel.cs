/*
 * Per-page content for one corner of a header or footer band. It copies only the fields the design
 * model turned on, taking their text from the patient and user info. Page number and date text are
 * left empty here and filled in per page by the caller.
 */
namespace EndFlowDocumentAPEXT.Models
{
    public class HeaderFooterContentModel
    {
        public string PatientId { get; set; }
        public string PatientName { get; set; }
        public string PatientDOB { get; set; }
        public string UserName { get; set; }
        public string PageNumber { get; set; }
        public string CurrentDateTime { get; set; }
        public bool bPatientId { get; set; }
        public bool bPatientName { get; set; }
        public bool bPatientDOB { get; set; }
        public bool bUserName { get; set; }
        public bool bPageNumber { get; set; }
        public bool bDateTime { get; set; }
        public int CurrentPage { get; set; }
        public int PageCount { get; set; }

        /// <summary>
        /// Fields that are off keep a false flag and null text; e.g. a design with only the patient
        /// name on yields bPatientName true and PatientName set, all else unset.
        /// </summary>
        public HeaderFooterContentModel(HeaderInfo info, HeaderFooterDesignModel design)
        {
            if (design.bPatientId)
            {
                this.bPatientId = true;
                this.PatientId = info.PatientId;
            }
            if (design.bPatientName)
            {
                this.bPatientName = true;
                this.PatientName = info.PatientName;
            }
            if (design.bPatientDOB)
            {
                this.bPatientDOB = true;
                this.PatientDOB = info.PatientDOB;
            }
            if (design.bUserName)
            {
                this.bUserName = true;
                this.UserName = info.UserName;

            }
            // Only the flag is set here; BuildPage supplies the page number and date text.
            if (design.bPageNumber)
            {
                this.bPageNumber = true;
            }
            if (design.bDateTime)
            {
                this.bDateTime = true;
            }


        }
    }
}
