/*
 * Hosts a report preview window and generates the report's pages once the window has loaded.
 */
using System.Windows;
using DevExpress.Xpf.Core;
using DevExpress.XtraReports.UI;
using WpfControls;

namespace ReportDesigner
{
    public partial class PrintPreview : ThemedWindow
    {
        public PrintPreview()
        {
            InitializeComponent();
            WindowLayoutHandler.Handle(this);
        }

        /// <summary>
        /// CreateDocument runs only when a document source has been assigned. That source is
        /// treated as an XtraReport.
        /// </summary>
        private void ThemedWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (PreviewControl.DocumentSource != null)
                (PreviewControl.DocumentSource as XtraReport).CreateDocument();
        }
    }
}
