/*
 * Holds the metric rows edited at design time and read by CalculateDvhMetrics, stored as a list of
 * structure ID, objective string and goal fields that can be serialized to XML.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CYNOTEC.TPS.VisualScripting.ReportActionPack
{
    [XmlRoot ("DetailsData")]
    [System.Serializable]
    public class DvhMetricsData
    {
        public List<Metric> DvhMetricLimits = new List<Metric>();
        public struct Metric
        {
            public string StructureId { get; set; }
            public string DvhObjective { get; set; }
            public string Goal { get; set; }
            public string Must { get; set; }
            public string Priority { get; set; }
        }
    }
}
