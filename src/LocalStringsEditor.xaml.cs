/*
 * Shows a modal window for editing a report's localized strings and writes them back only when the
 * user confirms. Execute fills the window's LocalStrings list from the report through
 * LocalString.Read, then opens it with ShowDialog.
 */
using DevExpress.Xpf.Printing;
using DevExpress.XtraReports.UI;
using ReportDesigner.Properties;
using System.Windows;
using System.Windows.Controls;

namespace ReportDesigner
{
    /// <summary>
    /// LocalStringsEditor.xaml 的交互逻辑
    /// </summary>
    public partial class LocalStringsEditor : Window
    {
        public LocalStringsEditor()
        {
            InitializeComponent();
        }

        public static bool Execute(BaseReport report)
        {
            LocalStringsEditor window = new LocalStringsEditor();
            window.LocalStrings.ItemsSource = LocalString.Read(report.Localizations);

            if (window.ShowDialog() == true)
            {
                // The report is changed only on this OK path, so a cancelled dialog leaves
                // Localizations as they were.
                report.Localizations = LocalString.Read(window.LocalStrings.ItemsSource as System.Collections.Generic.List<LocalString>);
                return true;
            }
            else
                return false;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window and makes ShowDialog in Execute return false.
            this.DialogResult = false;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // Returning true from ShowDialog lets Execute copy the edited items back.
            this.DialogResult = true;
        }
    }
}
