// Stand-in for the DevExpress.Xpf.Reports.UserDesigner control, documents and commands.
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DevExpress.Xpf.Printing;
using DevExpress.XtraReports.UI;

namespace DevExpress.Xpf.Reports.UserDesigner;

public class ReportDesigner : Control
{
    static readonly Dictionary<Type, object[]> toolbox = new();
    /// <summary>
    /// The registration is only stored here, so no toolbox item appears, unlike in DevExpress.
    /// </summary>
    public static void RegisterControl<T>(Func<object> createDiagramItem, ImageSource toolboxImage, object extra) where T : XRControl =>
        toolbox[typeof(T)] = new object[] { createDiagramItem, toolboxImage, extra };
    public ReportDesignerDocument ActiveDocument { get; private set; }
    public ReportDesignerCommands Commands { get; set; }
    public IReportStorage ReportStorage { get; set; }
    /// <summary>
    /// Actions added here are never applied to any ribbon, unlike in DevExpress.
    /// </summary>
    public List<object> RibbonCustomizationActions { get; } = new();
    public event EventHandler<ReportDesignerDocumentEventArgs> DocumentOpened;
    public ReportDesignerDocument OpenDocument(XtraReport report)
    {
        ActiveDocument = new ReportDesignerDocument { Report = report, PreviewReport = report, Preview = new DocumentPreviewControl { DocumentSource = report } };
        DocumentOpened?.Invoke(this, new ReportDesignerDocumentEventArgs { Document = ActiveDocument });
        return ActiveDocument;
    }
}
public class ReportDesignerDocument { public XtraReport Report { get; set; } public XtraReport PreviewReport { get; set; } public object Preview { get; set; } }
public class ReportDesignerDocumentEventArgs : EventArgs { public ReportDesignerDocument Document { get; set; } }
public class ReportDesignerCommands
{
    public ReportDesignerCommands(ReportDesigner designer) => Designer = designer;
    protected ReportDesigner Designer { get; }
    public ICommand NewDocumentCommand { get; protected set; }
}
public static class DefaultBarItemNames { public const string HomePage = "HomePage"; }
