/*
 * Bundles the settings of one report request as plain auto-properties with no logic; bools start
 * false, the int 0, and the references null until set.
 */
using System.Web;

namespace PelviNix.Layers.BLL
{
    public class ReportRequest
    {
        public ReportType ReportType { get; set; } 
        public QueryParameter QueryParameter{get;set;}
        public XAxisData XAxisData { get; set; }
        public GroupData GroupData { get; set; }
        public bool PopulateEmptyDate { get; set; }
        public bool GetDetailReportData { get; set; }
        public bool IsCustomReport { get; set; }
        public bool IsCustomReportDetails { get; set; }
        public string CustomReportSearchCriteria { get; set; }
        public int CustomReportColumnIndex { get; set; }
        public string CustomReportColumnName { get; set; }
       
    }
}
