// Stand-in for DevExpress.Xpf.Printing.DocumentPreviewControl.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Mvvm;
using DevExpress.XtraReports.UI;
using Microsoft.Win32;

namespace DevExpress.Xpf.Printing;

public class DocumentPreviewControl : Control
{
    public static readonly DependencyProperty DocumentSourceProperty = Dp.Of<DocumentPreviewControl>(nameof(DocumentSource), (d, e) => ((DocumentPreviewControl)d).save.RaiseCanExecuteChanged());
    readonly DelegateCommand save;
    public DocumentPreviewControl() => save = new DelegateCommand(Save, () => DocumentSource != null);
    public object DocumentSource { get => GetValue(DocumentSourceProperty); set => SetValue(DocumentSourceProperty, value); }
    public ICommand SaveCommand => save;
    /// <summary>
    /// Saves the report layout as .repx here, while DevExpress's preview saves the built document.
    /// </summary>
    void Save()
    {
        var dlg = new SaveFileDialog { Filter = "Report (*.repx)|*.repx" };
        if (DocumentSource is XtraReport report && dlg.ShowDialog() == true) report.SaveLayoutToXml(dlg.FileName);
    }
}
