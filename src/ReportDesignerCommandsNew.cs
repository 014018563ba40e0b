using DevExpress.Mvvm;
using DevExpress.Xpf.Reports.UserDesigner;

namespace ReportDesigner
{
    /// <summary>
    /// The designer's commands, with "New report" asking for the data type in NewReport and opening
    /// the report it returns; a cancelled dialog opens nothing.
    /// </summary>
    public class ReportDesignerCommandsNew : ReportDesignerCommands
    {
        public ReportDesignerCommandsNew(DevExpress.Xpf.Reports.UserDesigner.ReportDesigner designer)
            : base(designer)
        {
            NewDocumentCommand = new DelegateCommand(() =>
            {
                var lReport = NewReport.Execute();
                if (lReport != null) designer.OpenDocument(lReport);
            });
        }
    }
}
