/*
 * Subreport control with a serializable DataMember. Just before printing, it hands DataMember to
 * the nested report when that report is a BaseReport, where it selects which member of the
 * master's value feeds the subreport.
 */
using System.Drawing.Design;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.Native;
using DevExpress.Utils.Serializing;

namespace ReportDesigner
{
    public class xrSubreportExt : XRSubreport
    {
        private string dataMember;

        public xrSubreportExt()
            : base()
        {
        }

        [DevExpress.XtraReports.SRCategory(DevExpress.XtraReports.Localization.ReportStringId.Design_CategoryData), XtraSerializableProperty]
        public string DataMember
        {
            get { return dataMember; }
            set { dataMember = value; }
        }

        protected override void BeforeReportPrint()
        {
            if (ReportSource is BaseReport) (ReportSource as BaseReport).MasterReportDataMember = DataMember;
            base.BeforeReportPrint();
        }
    }
}
