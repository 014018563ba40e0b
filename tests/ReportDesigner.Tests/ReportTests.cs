/*
 * Exercises BaseReport printing and its supporting services. Unit placeholders such as {Length}
 * are replaced with the current unit system's symbol in labels, table cells and chart titles and
 * axes, and they are resolved again on each CreateDocument. Localization keys with the prefixes
 * ls:, sm: and rep: are resolved by UI culture, with a culture-less fallback. Further tests cover
 * enum descriptions, subreports bound to the master row, merging stored layouts into a printed
 * document, ReportStorage loading and listing, and registration of custom functions. The unit
 * system and the UI culture are process-wide, which is why parallel test runs are disabled.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using DevExpress.DataAccess.ObjectBinding;
using DevExpress.XtraCharts;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.Expressions;
using DevExpress.XtraReports.Parameters;
using DevExpress.XtraReports.UI;
using EFCore;
using SimulatorModel;
using Xunit;

namespace ReportDesigner.Tests
{
    public class ReportTests
    {
        /// <summary>
        /// Two entries share the code Depth: one tied to "de", and one with no culture that serves
        /// as the fallback for every other culture.
        /// </summary>
        static BaseReport Localized() => new BaseReport
        {
            Localizations =
            {
                new LocalString { Code = "Depth", CultureName = "de", Value = "Tiefe" },
                new LocalString { Code = "Depth", Value = "Depth" }
            }
        };

        [Fact]
        public void Print_UnitPlaceholdersFollowTheUnitSystem()
        {
            CoreContext.CurrentUnitSystem = Fixtures.Metric;
            var cell = Fixtures.Bound<XRTableCell>("_TopMD");
            // The doubled braces are escapes in the format string, so formatting 5 gives "5
            // {Length}", and the placeholder then becomes "5 m".
            cell.TextFormatString = "{0} {{Length}}";
            var row = new XRTableRow();
            row.Controls.AddRange(new XRControl[] { cell, new XRTableCell { Text = "Top, {Length}" } });
            var table = new XRTable();
            table.Controls.Add(row);
            var chart = new XRChart();
            chart.Titles.Add(new ChartTitle { Lines = new[] { "Hole {Length}" } });
            var axis = ((XYDiagram)chart.Diagram).AxisY;
            axis.Title.Text = "Depth, {Length}";
            var report = Fixtures.Report(new DrillingInterval { _TopMD = 5 }, new XRLabel { Text = "Depth, {Length}" }, table, chart);

            report.CreateDocument();
            // The label comes first, then the table cells in row order; the chart adds no entry to
            // Texts, so its title and axis are checked on the objects themselves.
            Assert.Equal(new[] { "Depth, m", "5 m", "Top, m" }, report.Texts());
            Assert.Equal("Depth, m", axis.Title.Text);
            Assert.Equal("Hole m", chart.Titles[0].Lines[0]);

            CoreContext.CurrentUnitSystem = Fixtures.Imperial;
            // The same report is rebuilt under Imperial and shows "ft", so substitution keeps the
            // placeholder available for later prints.
            report.CreateDocument();
            Assert.Equal(new[] { "Depth, ft", "5 ft", "Top, ft" }, report.Texts());
            Assert.Equal("Depth, ft", axis.Title.Text);
            Assert.Equal("Hole ft", chart.Titles[0].Lines[0]);
        }

        [Fact]
        public void HandleText_BeforePrint_SetsUnitSymbolsOnPrint()
        {
            CoreContext.CurrentUnitSystem = Fixtures.Metric;
            var viaReport = new XRLabel { Text = "Top {Length}" };
            var viaToolkit = new XRLabel { Text = "Bottom {Length}" };
            // The instance handler and the static toolkit handler are attached to a plain
            // XtraReport, showing that the substitution does not need a BaseReport as host.
            viaReport.BeforePrint += new BaseReport().HandleText_BeforePrint;
            viaToolkit.BeforePrint += ReportsToolkit.HandleText_BeforePrint;
            var report = Fixtures.Report<XtraReport>(new Project(), viaReport, viaToolkit);
            report.CreateDocument();
            Assert.Equal(new[] { "Top m", "Bottom m" }, report.Texts());
        }

        [Fact]
        public void Localize_ReplacesEveryKeyByCultureWithFallback()
        {
            var report = Localized();
            var saved = Thread.CurrentThread.CurrentUICulture;
            try
            {
                string text = null;
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
                // "de-DE" matches the entry for the neutral culture "de"; "fr-FR" has no entry and
                // falls back to the culture-less value.
                report.Localize("ls:Depth, m", v => text = v);
                Assert.Equal("Tiefe, m", text);
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr-FR");
                report.Localize("ls:Depth, m", v => text = v);
                Assert.Equal("Depth, m", text);
                // sm: and rep: keys resolve without the report's own entries (DrillString becomes
                // "Drill string"), several keys in one string are each replaced, and surrounding
                // markup such as <br> is kept.
                report.Localize("sm:DrillString and rep:Plotter: ls:Depth<br>", v => text = v);
                Assert.Equal("Drill string and Plotter: Depth<br>", text);
                report.Localize("Details: ls:Depth", v => text = v);
                Assert.Equal("Details: Depth", text);
                report.Localize("sm:NoSuchKey", v => text = v);
                // An unknown key yields its own text with the prefix removed.
                Assert.Equal("NoSuchKey", text);
            }
            finally { Thread.CurrentThread.CurrentUICulture = saved; }
        }

        [Fact]
        public void Localize_CoversBandsChartsAndParameters()
        {
            var report = Localized();
            var chart = new XRChart();
            chart.Titles.Add(new ChartTitle { Lines = new[] { "ls:Depth" } });
            var diagram = (XYDiagram)chart.Diagram;
            var secondary = new SecondaryAxisY("s");
            diagram.SecondaryAxesY.Add(secondary);
            secondary.Title.Text = "ls:Depth";
            diagram.AxisX.Strips.Add(new Strip { LegendText = "ls:Depth" });
            diagram.AxisY.ConstantLines.Add(new ConstantLine());
            diagram.AxisY.ConstantLines[0].Title.Text = "ls:Depth";
            chart.Series.Add(new Series { LegendTextPattern = "ls:Depth" });
            var cell = new XRTableCell { Text = "ls:Depth" };
            var label = new XRLabel { Text = "ls:Depth", Bookmark = "ls:Depth" };
            var sub = new SubBand();
            sub.Controls.Add(cell);
            report.Bands.OfType<DetailBand>().First().SubBands.Add(sub);
            report.Bands.OfType<DetailBand>().First().Controls.AddRange(new XRControl[] { label, chart });
            report.Parameters.Add(new Parameter { Name = "p", Description = "ls:Depth" });

            // The argument-less Localize visits sub-band cells, label text and bookmark, chart
            // title lines, secondary axis titles, strip legend text, constant line titles, series
            // legend patterns and parameter descriptions.
            report.Localize();
            Assert.All(new[] { cell.Text, label.Text, label.Bookmark, chart.Titles[0].Lines[0], secondary.Title.Text, diagram.AxisX.Strips[0].LegendText,
                diagram.AxisY.ConstantLines[0].Title.Text, chart.Series[0].LegendTextPattern, report.Parameters[0].Description }, t => Assert.Equal("Depth", t));

            var offered = Localized();
            offered.Parameters.Add(new Parameter { Name = "p", Description = "ls:Depth" });
            offered.DataSource = new ObjectDataSource { DataSource = new Project() };
            // No explicit Localize call is made here; building the document alone localizes the
            // parameter description.
            offered.CreateDocument();
            Assert.Equal("Depth", offered.Parameters[0].Description);
        }

        [Fact]
        public void EnumCell_PrintsDescription()
        {
            // The enum-bound cell prints the value's description ("Open hole") rather than the
            // member name.
            var report = Fixtures.Report(new HoleSection { SectionType = WCDetailType.OpenHole }, Fixtures.Bound<XRTableCell>("SectionType"));
            report.CreateDocument();
            Assert.Equal(new[] { "Open hole" }, report.Texts());
        }

        /// <summary>
        /// The subreport's source is a report over a Type that prints the Name of its row; a null
        /// DataMember leaves the subreport to bind to the master row itself.
        /// </summary>
        static xrSubreportExt Nested(Type type, string dataMember = null) => new xrSubreportExt
        {
            DataMember = dataMember,
            ReportSource = Fixtures.Report(type, Fixtures.Bound<XRLabel>("Name"))
        };

        [Fact]
        public void NestedReport_BindsToTheMasterRow()
        {
            var project = new Project { Name = "P1" };
            var interval = new DrillingInterval { Name = "I1", Project = project };
            var process = new SimulationProcess { Name = "S1", Interval = interval };
            // The master row is a process. "Project" as DataMember reaches P1, the process report
            // prints S1, and the interval report prints I1 even though the project's
            // DrilledIntervals list is still empty at this point, so the interval comes from the
            // process.
            var master = Fixtures.Report(process, Nested(typeof(Project), "Project"), Nested(typeof(SimulationProcess)), Nested(typeof(DrillingInterval)));
            master.CreateDocument();
            Assert.Equal(new[] { "P1", "S1", "I1" }, master.Texts());

            project.DrilledIntervals.AddRange(new[] { interval, new DrillingInterval { Name = "I2" } });
            // The detail report band repeats for each element of DrilledIntervals, and the
            // subreport in each row binds to that row's interval, giving I1 and then I2.
            var detail = new DetailReportBand { DataMember = "DrilledIntervals" };
            detail.Controls.Add(new DetailBand());
            detail.Controls[0].Controls.Add(Nested(typeof(DrillingInterval)));
            var byBand = Fixtures.Report(project);
            byBand.Bands.Add(detail);
            byBand.CreateDocument();
            Assert.Equal(new[] { "I1", "I2" }, byBand.Texts());
        }

        static string Store(string id, XtraReport report)
        {
            // The layout is saved under WorkingFolder with the id as its file name; Merge and
            // Merge_NC later load it by that id.
            report.SaveLayoutToXml(Path.Combine(Fixtures.WorkingFolder(), id));
            return id;
        }

        static BaseReport Child()
        {
            var child = Fixtures.Report(typeof(Project), new XRLabel { Text = "child", Bookmark = "Section" });
            child.Parameters.Add(new Parameter { Name = "Scale", Value = 1 });
            return child;
        }

        [Fact]
        public void Merge_AppendsContainerPagesUnderTheParentBookmark()
        {
            var id = Store("MergeChild.repx", Child());
            var master = Fixtures.Report(new Project(), new XRLabel { Text = "master", Bookmark = "Results" });
            master.Localizations.Add(new LocalString { Code = "Depth", Value = "Tiefe" });
            master.CreateDocument();
            // The caption "ls:Depth" is localized through the master's entries to "Tiefe". It
            // prints before the child's pages and becomes a bookmark under "Results", next to the
            // child's own "Section" bookmark.
            master.Merge(id, "", "Results", "ls:Depth");

            Assert.Equal(new[] { "master", "Tiefe", "child" }, master.Texts());
            var parent = master.PrintingSystem.Document.BookmarkNodes.Single();
            Assert.Equal(new[] { "Tiefe", "Section" }, parent.Nodes.Select(n => n.Text));

            // An unknown parent bookmark does not stop the merge; the plain caption "Again" and a
            // second copy of the child are still appended.
            master.Merge(id, "", "Unknown", "Again");
            Assert.Equal(new[] { "master", "Tiefe", "child", "Again", "child" }, master.Texts());
        }

        /// <summary>A stored report that prints its Scale parameter.</summary>
        public class ScaledReport : BaseReport
        {
            protected override void BeforeReportPrint()
            {
                base.BeforeReportPrint();
                // The control is found by name anywhere in the report, and it prints the Scale
                // value in effect at print time.
                FindControl("scale", true).Text = "scale " + Parameters["Scale"].Value;
            }
        }

        [Fact]
        public void MergeNC_AppendsPagesAndPassesParametersByName()
        {
            var child = Fixtures.Report<ScaledReport>(typeof(Project), new XRLabel { Name = "scale", Bookmark = "Section" });
            child.Parameters.Add(new Parameter { Name = "Scale", Value = 1 });
            var id = Store("MergeNcChild.repx", child);
            var master = Fixtures.Report(new Project(), new XRLabel { Bookmark = "Results" });
            master.Parameters.Add(new Parameter { Name = "Scale", Value = 5 });
            master.CreateDocument();
            // The master's Scale of 5 replaces the child's stored value of 1, matched by parameter
            // name; the master's own label has no text, so only "scale 5" is printed.
            master.Merge_NC(id, null, "Results");
            Assert.Equal(new[] { "scale 5" }, master.Texts());
            // The child's "Section" bookmark ends up as the only node under the master's
            // "Results".
            Assert.Equal("Section", master.PrintingSystem.Document.BookmarkNodes.Single().Nodes.Single().Text);
        }

        [Fact]
        public void ReportStorage_LoadsAndListsReportsForAnObject()
        {
            // A fresh temporary folder keeps these layouts apart from the shared working folder.
            var folder = Path.Combine(Path.GetTempPath(), "reports-" + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            var storage = new ReportStorage(folder);
            var projectReport = Fixtures.Report(typeof(Project));
            projectReport.DisplayName = "ls:Depth";
            projectReport.Localizations.Add(new LocalString { Code = "Depth", Value = "Tiefe" });
            projectReport.SaveLayoutToXml(Path.Combine(folder, "project.repx"));
            var nested = Fixtures.Report(typeof(Project));
            nested.Nested = true;
            nested.SaveLayoutToXml(Path.Combine(folder, "nested.repx"));
            var processReport = Fixtures.Report(typeof(SimulationProcess));
            processReport.DisplayName = "Mode test";
            processReport.SaveLayoutToXml(Path.Combine(folder, "process.repx"));
            Fixtures.Report<XtraReport>(typeof(Project)).SaveLayoutToXml(Path.Combine(folder, "plain.repx"));

            // Only a layout saved from a BaseReport loads; a plain XtraReport layout and an empty
            // name both give null.
            Assert.IsType<BaseReport>(storage.Load("project.repx", null));
            Assert.Null(storage.Load("plain.repx", null));
            Assert.Null(storage.Load("", null));

            var project = new Project();
            // Of the four layouts, only project.repx is offered for a Project: the nested one, the
            // plain one and the process one are left out. Its display name is localized with the
            // report's own entries, and its Translator returns the object unchanged.
            var forProject = ReportStorage.GetReports(project, folder).Single();
            Assert.Equal("Tiefe", forProject.DisplaName);
            Assert.Same(project, forProject.Translator.DynamicInvoke(project));

            var test = new DrillingModeTest { Calculator = new SimulationProcess() };
            // A report over SimulationProcess is offered for a DrillingModeTest, and its
            // Translator maps the test to its Calculator.
            var forTest = ReportStorage.GetReports(test, folder).Single();
            Assert.Equal(typeof(SimulationProcess), forTest.DataSourceType);
            Assert.Equal("Mode test", forTest.DisplaName);
            Assert.Same(test.Calculator, forTest.Translator.DynamicInvoke(test));
            // Listing reports for a TrippingModeTest that has no Calculator leaves the earlier
            // result's Translator unchanged.
            ReportStorage.GetReports(new TrippingModeTest(), folder);
            Assert.Same(test.Calculator, forTest.Translator.DynamicInvoke(test));
        }

        [Fact]
        public void CustomFunctions_AreRegisteredByName()
        {
            // Constructing a ReportStorage is what registers the functions looked up below; the
            // folder name plays no other part here.
            new ReportStorage("unused");
            object Call(string name, params object[] args) => CustomFunctions.Find(name).Evaluate(args);
            Assert.Equal("1, 2", Call("ConvertListToString", new List<int> { 1, 2 }));
            // Without a second argument the separator is ", "; the optional argument replaces it.
            Assert.Equal("1; 2", Call("ConvertListToString", new List<int> { 1, 2 }, "; "));
            Assert.Equal("Plotter", Call("NameOfObjectType", new Adapters.PlotterAdapter()));
            // The second argument is a dotted property path followed from the first argument.
            Assert.Equal("P1", Call("SpecificationData", new DrillingInterval { Project = new Project { Name = "P1" } }, "Project.Name"));
            Assert.Equal("I1", Call("ObjectToString", new DrillingInterval { Name = "I1" }));
            Assert.Equal("Problem zone", Call("EnumName", WCDetailType.Problem));
        }
    }
}
