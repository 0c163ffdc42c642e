namespace FieldSummaryAP.Models
{
    /// <summary>
    /// One beam property that can become a column of the field summary, and whether it is selected.
    /// </summary>
    public class FieldSummaryModel
    {
        public string PropertyName { get; set; }
        public bool bSelected { get; set; }
    }
}
