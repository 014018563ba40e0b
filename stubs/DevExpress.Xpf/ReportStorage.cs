// Stand-in for the report designer storage interfaces and helpers (no WPF types).
using System;
using DevExpress.XtraReports.UI;

namespace DevExpress.Xpf.Reports.UserDesigner;

public interface IReportDesignerUI { }
public interface IReportSerializer { }
public interface IReportProvider { XtraReport GetReport(); }

public interface IReportStorage
{
    bool CanCreateNew();
    bool CanOpen();
    XtraReport CreateNew();
    XtraReport CreateNewSubreport();
    string GetErrorMessage(Exception exception);
    XtraReport Load(string reportID, IReportSerializer serializer);
    string Open(IReportDesignerUI designer);
    string Save(string reportID, IReportProvider reportProvider, bool saveAs, string reportTitle, IReportDesignerUI designer);
}

public static class ReportStorageExtensions
{
    public static XtraReport LoadOrFail(this IReportStorage storage, string reportID, IReportSerializer serializer) =>
        storage.Load(reportID, serializer) ?? throw new InvalidOperationException($"Report \"{reportID}\" cannot be loaded.");
    public static void ResolveSubreports(this IReportStorage storage, XtraReport report, IReportSerializer serializer, Func<XRSubreport, bool> filter)
    {
        void Walk(XRControl control)
        {
            if (control == null) return;
            foreach (var child in control.Controls)
            {
                if (child is XRSubreport sub && !string.IsNullOrEmpty(sub.ReportSourceUrl) && (filter == null || filter(sub)))
                    Walk(sub.ReportSource = storage.Load(sub.ReportSourceUrl, serializer));
                Walk(child);
            }
            if (control is Band band) band.SubBands.ForEach(Walk);
        }
        Walk(report);
    }
}
