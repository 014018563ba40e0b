/*
 * Applies theme and export defaults before any window opens. The first command-line argument, if
 * given, replaces the saved connection string Settings.Default.UserCS. A "ru" folder in the
 * working directory switches the UI culture to Russian.
 */
using System;
using System.Linq;
using System.Windows;
using DevExpress.XtraReports.UI;
using DevExpress.Xpf.Reports.UserDesigner;
using ReportDesigner.Properties;
using DevExpress.Xpf.Core;
using System.Globalization;
using System.Threading;
using DevExpress.DataAccess.ObjectBinding;
using DevExpress.Export;
using System.IO;
using DevExpress.Xpf.Core.Native;
using SimulatorModel;
using System.Data.Entity.Migrations;
using DevExpress.Data.Filtering;
using WpfControls;
using DevExpress.Xpf.Grid;
using DevExpress.Mvvm;
using System.Runtime.CompilerServices;
using System.Deployment.Application;
using DevExpress.Utils;
using DevExpress.Xpf.Reports.UserDesigner.XRDiagram;

namespace ReportDesigner {
    /// <summary>
    /// Логика взаимодействия для App.xaml
    /// </summary>
    public partial class App : Application {

        public App() {
            // Set in the constructor so it is in place before OnStartup and the main window apply
            // any theme.
            ApplicationThemeHelper.UseLegacyDefaultTheme = true;
        }

        protected override void OnStartup(StartupEventArgs e) {
            ExportSettings.DefaultExportType = ExportType.WYSIWYG;
            ApplicationThemeHelper.ApplicationThemeName = "Office2007Silver";
            if(e.Args.Count() > 0)
                Settings.Default.UserCS = e.Args[0];
            // A relative path, so the check is made against the current working directory.
            if(Directory.Exists("ru"))
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("ru", true);
            base.OnStartup(e);
        }
    }
}
