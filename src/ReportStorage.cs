/*
 * Stores and lists report layout files (.repx) kept in a working folder, for the DevExpress WPF
 * report designer and for previews. Instance methods map between report IDs and file paths. An ID
 * is the path relative to the working folder when the file lies inside it, and the full path
 * otherwise. The static side registers custom expression functions and type translators once. It
 * then scans the default folder a single time, caches the reports that bind to an object type, and
 * pairs each one with a data source. It uses an identity translator when the types match exactly,
 * or a registered translator that turns the data source into the report's type.
 */
using DevExpress.Data.Filtering;
using DevExpress.XtraReports.Expressions;
using DevExpress.XtraReports.UI;
using DevExpress.Xpf.Reports.UserDesigner;
using EFCore;
using Microsoft.Win32;
using ReportDesigner.Functions;
using ReportDesigner.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace ReportDesigner
{
    public class ReportStorage : IReportStorage
    {
        public ReportStorage(string workingFolder)
        {
            WorkingFolder = workingFolder;
        }
        public ReportStorage()
        {
            WorkingFolder = DefaultWorkingFolder;
        }

        public bool CanCreateNew()
        {
            return true;
        }

        public bool CanOpen()
        {
            return true;
        }

        public XtraReport CreateNew()
        {
            throw new NotImplementedException();
        }

        public XtraReport CreateNewSubreport()
        {
            throw new NotImplementedException();
        }

        public string GetErrorMessage(Exception exception)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// An empty or null ID gives null. A file that does not load as a BaseReport also gives
        /// null, through the "as" cast.
        /// </summary>
        public XtraReport Load(string reportID, IReportSerializer designerReportSerializer)
        {
            // Load the necessary report.
            if (!string.IsNullOrEmpty(reportID))
                return XtraReport.FromFile(GetPath(reportID)) as BaseReport;

            return null;
        }

        /// <summary>
        /// Shows a file dialog that starts in the working folder. Returns the ID of the chosen
        /// file, or an empty string if the dialog is cancelled.
        /// </summary>
        public string Open(DevExpress.Xpf.Reports.UserDesigner.IReportDesignerUI designer)
        {
            OpenFileDialog lDlg = new OpenFileDialog();

            lDlg.InitialDirectory = WorkingFolder;
            lDlg.DefaultExt = ".repx";
            lDlg.Filter = string.Format("{0} (.repx)|*.repx", Resources.ReportFiles);

            var result = lDlg.ShowDialog();

            if (result.HasValue && result.Value)
            {
                return GetReportID(lDlg.FileName);
            }

            return string.Empty;
        }

        private string GetReportID(string path)
        {
            // The prefix includes the separator, so a sibling folder whose name merely starts with
            // the working folder's name is not stripped. For example, W\sub\a.repx becomes
            // "sub\a.repx".
            if (path.StartsWith(WorkingFolder + "\\"))
                return path.Remove(0, WorkingFolder.Length + 1);
            else
                return path;
        }

        private string GetPath(string reportID)
        {
            // Rooted IDs are used as they are; relative IDs are resolved against the working
            // folder.
            if (Path.IsPathRooted(reportID))
                return reportID;
            else
                return string.Format("{0}\\{1}", WorkingFolder, reportID);
        }

        public string Save(string reportID, IReportProvider reportProvider, bool saveAs, string reportTitle, DevExpress.Xpf.Reports.UserDesigner.IReportDesignerUI designer)
        {
            // The ID is expanded to a full path first. An empty ID becomes the working folder with
            // a trailing separator, which does not exist as a file, so the dialog is shown,
            // starting in the working folder.
            reportID = GetPath(reportID);
            // Save the modified report.
            if (File.Exists(reportID) && !saveAs)
            {
                reportProvider.GetReport().SaveLayoutToXml(reportID);
                return GetReportID(reportID);
            }

            SaveFileDialog lDlg = new SaveFileDialog();

            lDlg.DefaultExt = ".repx";
            lDlg.Filter = string.Format("{0} (.repx)|*.repx", Resources.ReportFiles);

            // A file outside the working folder is offered under its own path. Otherwise the
            // dialog opens in the working folder.
            if (!string.IsNullOrEmpty(reportID) && !reportID.StartsWith(WorkingFolder + "\\"))
            {
                lDlg.FileName = reportID;
            }
            else
                lDlg.InitialDirectory = WorkingFolder;

            if (lDlg.ShowDialog().GetValueOrDefault(false))
            {
                reportProvider.GetReport().SaveLayoutToXml(lDlg.FileName);
                return GetReportID(lDlg.FileName);
            }
            return string.Empty;
        }

        public string WorkingFolder { get; private set; }
        /// <summary>
        /// "Reports" is appended to the application base directory without adding a separator.
        /// </summary>
        public static string DefaultWorkingFolder { get; } = string.Format("{0}{1}", AppDomain.CurrentDomain.BaseDirectory, @"Reports");

        /// <summary>
        /// Runs once, before any static or instance use. It registers the functions that report
        /// expressions can call, and adds translators so reports built on SimulationProcess are
        /// offered for each of the four test types through their Calculator.
        /// </summary>
        static ReportStorage()
        {
            CustomFunctions.Register(new ConvertListToString());
            CustomFunctions.Register(new NameOfObjectType());
            CustomFunctions.Register(new SpecificationData());
            CustomFunctions.Register(new ObjectToString());
            CustomFunctions.Register(new EnumName());

            AddTranslator<SimulatorModel.DrillingModeTest, SimulatorModel.SimulationProcess>(t => t.Calculator);
            AddTranslator<SimulatorModel.TrippingModeTest, SimulatorModel.SimulationProcess>(t => t.Calculator);
            AddTranslator<SimulatorModel.DisplacementModeTest, SimulatorModel.SimulationProcess>(t => t.Calculator);
            AddTranslator<SimulatorModel.CirculationModeTest, SimulatorModel.SimulationProcess>(t => t.Calculator);
        }

        /// <summary>
        /// Filled on the first GetReports call and kept for the rest of the process. A later call
        /// with another folder still gets the reports of the first folder scanned.
        /// </summary>
        private static List<ReportInfo> availableReports { get; set; }

        public static IEnumerable<ReportInfo> GetReports(CustomEFObject dataSource)
        {
            return GetReports(dataSource, ReportStorage.DefaultWorkingFolder);
        }

        static List<MulticastDelegate> translators = new List<MulticastDelegate>();

        public static IEnumerable<ReportInfo> GetReports(CustomEFObject dataSource, string workingFolder)
        {
            if (availableReports == null)
            {
                availableReports = new List<ReportInfo>();

                foreach (var item in Directory.GetFiles(workingFolder))
                {
                    // The extension match is case-sensitive, so ".REPX" files are skipped.
                    if (Path.GetExtension(item).Equals(".repx"))
                    {
                        var lReport = XtraReport.FromFile(item);

                        // Only top-level BaseReports are listed, and only those whose
                        // ObjectDataSource names a Type. That type is what callers' data sources
                        // are matched against.
                        if (lReport is BaseReport && !(lReport as BaseReport).Nested && lReport.DataSource is DevExpress.DataAccess.ObjectBinding.ObjectDataSource && (lReport.DataSource as DevExpress.DataAccess.ObjectBinding.ObjectDataSource).DataSource is Type)
                        {
                            string lDisplayName = Path.GetFileNameWithoutExtension(item);

                            // A set DisplayName replaces the file name, and Localize's callback
                            // may then replace it with a translated form.
                            if (!string.IsNullOrEmpty((lReport as BaseReport).DisplayName))
                            {
                                (lReport as BaseReport).Localize(lDisplayName = (lReport as BaseReport).DisplayName, v => lDisplayName = v);
                            }

                            availableReports.Add(new ReportInfo()
                            {
                                Id = item,
                                DisplaName = lDisplayName,
                                DataSourceType = lReport.GetDataSourceType()
                            });
                        }
                    }
                }
            }

            List<ReportInfo> lRet = new List<ReportInfo>();

            // Reports whose data source type matches exactly get an identity translator. Each call
            // lists copies of the cached entries, so its translators stay its own.
            lRet.AddRange(availableReports.Where(t => t.DataSourceType.Equals(dataSource.GetType())).Select(t => t.Copy()));

            Func<CustomEFObject, CustomEFObject> lDirect = from => from;

            lRet.ForEach(t => t.Translator = lDirect);
           
            // A translator is chosen when its first parameter type equals the data source's exact
            // runtime type. Its return type picks the reports it serves. Subclasses do not match
            // in either direction.
            foreach (var ltranslator in translators.Where(t => t.Method.GetParameters()[0].ParameterType.Equals(dataSource.GetType())))
            {
                var lItems = availableReports.Where(t => t.DataSourceType.Equals(ltranslator.Method.ReturnType)).Select(t => t.Copy()).ToList();

                lItems.ForEach(t => t.Translator = ltranslator);

                lRet.AddRange(lItems);
            }

            return lRet;  
        }

        /// <summary>
        /// The order matters: the report is loaded, then its subreports are resolved, then it gets
        /// the data source after the report's translator has converted it. The preview window is
        /// shown without blocking.
        /// </summary>
        public static void PreviewReport(ReportInfo report, object dataSource)
        {
            ReportStorage lStorage = new ReportStorage();
            var lReport = lStorage.LoadOrFail(report.Id, null);

            lStorage.ResolveSubreports(lReport, null, null);

            lReport.SetDataSource(report.Translator.DynamicInvoke(dataSource));

            var lDlg = new PrintPreview();

            lDlg.PreviewControl.DocumentSource = lReport;
            lDlg.Show();
        }

        /// <summary>
        /// The delegate is kept as a MulticastDelegate, so GetReports can read its parameter and
        /// return types through reflection.
        /// </summary>
        public static void AddTranslator<From, To>(Func<From, To> aTranslator)
        {
            translators.Add(aTranslator);
        }
    }
    
    public class ReportInfo
    {
        public string Id { get; set; }
        public string DisplaName { get; set; }
        public Type DataSourceType { get; set; }

        /// <summary>
        /// Either the identity function or a registered translator. It is invoked dynamically on
        /// the caller's data source.
        /// </summary>
        public MulticastDelegate Translator { get; internal set; }

        /// <summary>
        /// A shallow copy, so setting Translator on a copy leaves the cached entry unchanged.
        /// </summary>
        internal ReportInfo Copy() => (ReportInfo)MemberwiseClone();
    }
}
