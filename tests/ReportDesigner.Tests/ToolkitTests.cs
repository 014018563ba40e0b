/*
 * Covers the static ReportsToolkit helpers and the chart extension methods. These include
 * data-source handling for entity and adapter types, unit placeholder substitution, filling table
 * rows from sequences, and building chart series for tripping phases, displacement phases, the
 * drill string and lithology. Chart lookups driven by report parameters are covered as well. Small
 * local helpers render tables, series points, bar widths, strip limits and axis ranges as compact
 * strings, so each expectation is one literal. Several helpers are called twice in a row to show
 * that a repeat call replaces the earlier output instead of adding to it.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using DevExpress.DataAccess.ObjectBinding;
using DevExpress.Utils;
using DevExpress.XtraCharts;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.Parameters;
using DevExpress.XtraReports.UI;
using EFCore;
using ReportDesigner.Adapters;
using SimulatorModel;
using Xunit;

namespace ReportDesigner.Tests
{
    public class ToolkitTests
    {
        /// <summary>
        /// Builds a table of rows by cells, with all cells empty.
        /// </summary>
        static XRTable Table(int rows, int cells)
        {
            var table = new XRTable();
            for (var r = 0; r < rows; r++)
            {
                var row = new XRTableRow();
                for (var c = 0; c < cells; c++) row.Controls.Add(new XRTableCell());
                table.Controls.Add(row);
            }
            return table;
        }

        /// <summary>
        /// Each row becomes its cell texts joined by "|", so an empty two-cell row reads "|".
        /// </summary>
        static string[] Texts(XRTable table) => table.Rows.Select(r => string.Join("|", r.Cells.Select(c => c.Text))).ToArray();

        static string Points(Series s) => string.Join(" ", s.Points.Select(p => p.Argument + ":" + string.Join(",", p.Values)));

        /// <summary>
        /// Adds the bar width after "/": "200:0,5/200" means argument 200, values 0 and 5, width
        /// 200.
        /// </summary>
        static string Bar(Series s) => Points(s) + "/" + ((BarSeriesView)s.View).BarWidth;

        static string Limits(Strip s) => $"{s.MinLimit.Value}-{s.MaxLimit.Value}";

        static object[] Range(Axis2D a) => new[] { a.WholeRange.MinValue, a.WholeRange.MaxValue };

        [Fact]
        public void DataSource_EntityOrAdapterTypeOrInstance()
        {
            CoreContext.CurrentUnitSystem = Fixtures.Metric;
            var entity = Fixtures.Report(typeof(Project));
            // For a Type data source, GetDataSourceType returns that type; SetDataSource then puts
            // the instance in its place.
            Assert.Equal(typeof(Project), entity.GetDataSourceType());
            var project = new Project();
            entity.SetDataSource(project);
            Assert.Same(project, ((ObjectDataSource)entity.DataSource).DataSource);
            Assert.Equal(typeof(Project), entity.GetDataSourceType());
            Assert.Same(project, ReportsToolkit.GetDataSource(entity));

            var adapted = Fixtures.Report(typeof(PlotterAdapter));
            var ods = (ObjectDataSource)adapted.DataSource;
            // An adapter type reports the type it adapts (SimulationProcess) rather than itself.
            Assert.Equal(typeof(SimulationProcess), adapted.GetDataSourceType());
            var process = new SimulationProcess();
            adapted.SetDataSource(process);
            var adapter = Assert.IsType<PlotterAdapter>(ods.DataSource);
            Assert.Same(process, adapter.DataSource);
            Assert.Equal(typeof(SimulationProcess), adapted.GetDataSourceType());
            adapted.SetDataSource(process = new SimulationProcess());
            // A second SetDataSource reuses the same adapter and only swaps the wrapped process,
            // and GetDataSource returns the process rather than the adapter.
            Assert.Same(adapter, ods.DataSource);
            Assert.Same(process, ReportsToolkit.GetDataSource(adapted));
        }

        [Fact]
        public void MeasureUnit_CellsAndChartAxisTitles()
        {
            CoreContext.CurrentUnitSystem = Fixtures.Metric;
            // Under Metric, the domain with system id 1000 gives the length symbol "m".
            Assert.Equal("m", ReportsToolkit.GetMeasureUnit(1000));
            var cell = new XRTableCell { Text = "Top, {Length}" };
            var chart = new XRChart();
            var diagram = (XYDiagram)chart.Diagram;
            var secondaryY = new SecondaryAxisY("y2");
            diagram.SecondaryAxesY.Add(secondaryY);
            diagram.AxisX.Title.Text = "Depth, {Length}";
            diagram.AxisY.Title.Text = "OD, {Diameter}";
            secondaryY.Title.Text = "ID, {Diameter}";
            ReportsToolkit.HandleText_BeforePrint(cell, new PrintEventArgs());
            // Passing the chart as sender rewrites the titles of the primary axes and of the
            // secondary axis; {Diameter} resolves to the fixture's "in".
            ReportsToolkit.HandleText_BeforePrint(chart, new PrintEventArgs());
            Assert.Equal("Top, m", cell.Text);
            Assert.Equal(new[] { "Depth, m", "OD, in", "ID, in" }, new Axis2D[] { diagram.AxisX, diagram.AxisY, secondaryY }.Select(a => a.Title.Text));
        }

        [Fact]
        public void RheologyTable_FillsFromRowUpToTableEnd()
        {
            var table = Table(3, 2);
            // Starting at row 1 leaves row 0 untouched; each following row gets a name with its
            // unit and the value, for PV first and then YP.
            ReportsToolkit.RheologyTable_BeforePrint(new FluidProperties { Rheology = { PV = 20, YP = 7 } }, table, 1);
            Assert.Equal(new[] { "|", "PV, cP|20", "YP, Pa|7" }, Texts(table));
        }

        [Fact]
        public void FillTable_StopsAtToRowOrWhenSourceRunsOut()
        {
            var table = Table(4, 2);
            // Rows 1 and 2 are filled and the source then runs out, so row 3 stays empty; each
            // selector fills the next cell of the row.
            ReportsToolkit.FillTable(new[] { "a", "b" }, table, 1, 3, s => s, s => s.ToUpper());
            Assert.Equal(new[] { "|", "a|A", "b|B", "|" }, Texts(table));

            table = Table(3, 1);
            // The end row is inclusive: rows 0 and 1 are filled, and "c" is dropped even though
            // row 2 exists.
            ReportsToolkit.FillTable(new[] { "a", "b", "c" }, table, 0, 1, s => s);
            Assert.Equal(new[] { "a", "b", "" }, Texts(table));
        }

        [Fact]
        public void HCSummaryTable_ListsCuttingsBedIntervals()
        {
            CoreContext.CurrentUnitSystem = Fixtures.Metric;
            var process = new SimulationProcess();
            // Zero bed heights at 100 and 400 separate the runs: 200–300 (heights 0.1 and 0.3)
            // shows 0.3, and the single point 500 gives "500 - 500" with 0.2.
            foreach (var (md, bed) in new[] { (100, 0.0), (200, 0.1), (300, 0.3), (400, 0.0), (500, 0.2) })
                process.DataByDepth.Add(new DepthData { _MD = md, BedHeight = bed });
            var table = Table(4, 2);
            ReportsToolkit.HCSummaryTable_BeforePrint(process, table, 1, 3);
            // Only two runs exist for rows 1 to 3, so the last row stays blank.
            Assert.Equal(new[] { "|", "200 - 300|0.3", "500 - 500|0.2", "|" }, Texts(table));
        }

        [Fact]
        public void Get3d_RendersTheProcess()
        {
            Assert.Equal(new Size(320, 240), ReportsToolkit.Get3d(new SimulationProcess()).Size);
        }

        static (XRChart, Series) PhaseChart()
        {
            var chart = new XRChart();
            var template = new Series("template", ViewType.Bar) { Visible = false };
            // The hidden template has its own secondary Y axis and pane; each phase series must
            // reuse both.
            template.View = new BarSeriesView { AxisY = new SecondaryAxisY("speed"), Pane = new XYDiagramPane() };
            chart.Series.Add(template);
            return (chart, template);
        }

        [Fact]
        public void AddTrippingPhases_OneBarPerPhaseReplacingEarlierOnes()
        {
            CoreContext.CurrentUnitSystem = Fixtures.Metric;
            var (chart, template) = PhaseChart();
            var phases = new[]
            {
                new BaseTrippingMode { _Top = 100, _Bottom = 300, Velocity = 5 },
                new BaseTrippingMode { _Top = 500, _Bottom = 500 },
                new BaseTrippingMode { _Top = 700, _Bottom = 600 },
                new BaseTrippingMode { _Top = 600, _Bottom = 1000, Velocity = 2 }
            };
            // 100–300 at velocity 5 becomes a bar at the midpoint 200, with width 200 and values 0
            // and 5; 600–1000 gives 800, width 400. The 500–500 and 700–600 phases, which also
            // have no velocity, add no bar.
            ReportsToolkit.AddTrippingPhases(phases, chart, template);
            var added = chart.Series.Where(s => s.Tag is PhaseAdapter).ToList();
            Assert.Equal(new[] { "200:0,5/200", "800:0,2/400" }, added.Select(Bar));
            var tv = (BarSeriesView)template.View;
            // The added bars are visible and share the template's axis and pane.
            Assert.All(added, s => Assert.Equal((true, tv.AxisY, tv.Pane), (s.Visible, ((BarSeriesView)s.View).AxisY, ((BarSeriesView)s.View).Pane)));

            ReportsToolkit.AddTrippingPhases(phases.Take(1), chart, template);
            // The second call removes the earlier phase series. The remaining series is named from
            // top-bottom and velocity ("100-300 \n 5"), and the template stays in place.
            Assert.Equal(new[] { "template", "100-300 \n 5" }, chart.Series.Select(s => s.Name));
        }

        [Fact]
        public void AddDisplacementPhases_LaysVolumesEndToEnd()
        {
            var (chart, template) = PhaseChart();
            var test = new DisplacementModeTest();
            foreach (var volume in new[] { 10, 0, 20, 8 })
                test.Phases.Add(new BasePumpingMode { Test = test, VolumeToBePumped = volume, FlowRate = volume + 1 });
            ReportsToolkit.AddDisplacementPhases(test.Phases, chart, template);
            ReportsToolkit.AddDisplacementPhases(test.Phases, chart, template);
            // Adding the phases twice still leaves three phase series.
            Assert.Equal(new[] { "5:0,11/10", "20:0,21/20", "34:0,9/8" }, chart.Series.Where(s => s.Tag is PhaseAdapter).Select(Bar));
        }

        [Fact]
        public void AddDrillString_MirroredAreasFromBitToSurface()
        {
            var chart = new XRChart();
            chart.Series.Add(new Series("hole", ViewType.RangeArea));
            ReportsToolkit.AddDrillString(null, 1500, chart, null, null);
            ReportsToolkit.AddDrillString(new DrillString(), 0, chart, null, null);
            // A null string or a zero depth adds no series.
            Assert.Single(chart.Series);

            Pipe P(string name, double od, double id) => new Pipe { _PipeType = new PipeType { Name = name }, OD = od, ID = id };
            var drillString = new DrillString
            {
                Sections =
                {
                    new DSSection { _Position = 0, Length = 1000, _Pipe = P("DP", 5, 4) },
                    new DSSection { _Position = 1, Length = 200, _Pipe = P("HW", 6, 3) }
                }
            };
            ReportsToolkit.AddDrillString(drillString, 1500, chart, null, null);
            Assert.Equal(new[] { "Drill string", "hole", "Drill string" }, chart.Series.Select(s => s.Name));
            // At depth 1500 the HW section takes the bottom 200 (1300–1500), and DP fills 0–1300
            // although its length is 1000. The left series holds -OD/2 and -ID/2, e.g. DP with OD
            // 5 and ID 4 gives -2.5 and -2.
            Assert.Equal("0:-2.5,-2 1300:-2.5,-2 1300:-3,-1.5 1500:-3,-1.5", Points(chart.Series[0]));
            Assert.Equal("0:2,2.5 1300:2,2.5 1300:1.5,3 1500:1.5,3", Points(chart.Series[2]));
            // One mirrored series is inserted before "hole" and one appended after it, and only
            // the first of the two appears in the legend.
            Assert.Equal(new[] { true, true, false }, chart.Series.Select(s => s.ShowInLegend));
        }

        static byte[] Png()
        {
            var stream = new MemoryStream();
            // Builds a 2×2 PNG, used as a rock picture.
            new Bitmap(2, 2).Save(stream, ImageFormat.Png);
            return stream.ToArray();
        }

        static DrillingInterval Interval(Rig rig, params Stratum[] strata)
        {
            var project = new Project { Rig = rig };
            project.Lithology.AddRange(strata);
            return new DrillingInterval { Project = project, Wellbores = { new Wellbore() } };
        }

        static Stratum Layer(double top, double bottom, string rock = null, byte[] picture = null) =>
            new Stratum { _Top = top, _Bottom = bottom, Rock = rock == null ? null : new Rock { Name = rock, _Picture = picture } };

        [Fact]
        public void AddLithology_AirWaterAndStrataDownToTheDrilledDepth()
        {
            CoreContext.CurrentUnitSystem = Fixtures.Metric;
            // The floating rig's air gap of 20 and sea depth of 100 give Air 0–20 and Water
            // 20–120. Clay lies wholly above 120 and gets no strip, and the rockless layer is
            // clipped to start at 120.
            var interval = Interval(new Rig { _RigType = new RigType { Location = RigLocation.Floating }, AirGap = 20, SeaDepth = 100 },
                Layer(0, 100, "Clay"), Layer(100, 600), Layer(600, 900, "Limestone-dolomite", Png()),
                Layer(900, 2000, "Shale", new byte[0]), Layer(2000, 3000, "Salt"));
            var chart = new XRChart();
            var diagram = (XYDiagram)chart.Diagram;
            var axis = new SecondaryAxisX("lith");
            axis.Strips.Add(new Strip());
            diagram.SecondaryAxesX.Add(axis);
            diagram.AxisX.VisualRange.SetMinMaxValues(0.0, 1500.0);

            ReportsToolkit.AddLithology(interval, 1500, null, chart, null, "lith");
            // The long rock name is shortened to "Limestone...". Only a rock with picture data
            // keeps the Rock as strip Tag, so the empty Shale picture does not. Shale is cut at
            // the drilled depth of 1500, Salt is dropped, and the strip already on the axis is
            // replaced.
            Assert.Equal(new[] { "Air 0-20 False", "Water 20-120 False", "Unknown 120-600 False", "Limestone... 600-900 True", "Shale 900-1500 False" },
                axis.Strips.Select(s => $"{s.AxisLabelText} {Limits(s)} {s.Tag is Rock}"));
            // The axis range is fixed to the primary axis's visual range, 0 to 1500.
            Assert.False(axis.WholeRange.Auto);
            Assert.Equal(new object[] { 0.0, 1500.0 }, Range(axis));
        }

        [Fact]
        public void AddLithology_PrintPlacesOneTiledPicturePerRockStrip()
        {
            CoreContext.CurrentUnitSystem = Fixtures.Metric;
            var interval = Interval(new Rig(), Layer(0, 600), Layer(600, 900, "Sand", Png()), Layer(900, 3000, "Shale"));
            // 286 * 1.049 makes the container about 300 high.
            var chart = new XRChart { WidthF = 400, HeightF = 286 };
            var container = new XRPanel();
            ReportsToolkit.AddLithology(interval, 3000, container, chart, null, null);
            // The second call still leaves a single picture, so earlier pictures are replaced.
            ReportsToolkit.AddLithology(interval, 3000, container, chart, null, null);
            Fixtures.Report(new Project(), chart).CreateDocument();

            var picture = Assert.IsType<XRPictureBox>(Assert.Single(container.Controls));
            Assert.Equal(300, container.HeightF, 1);
            Assert.Equal(ImageSizeMode.Tile, picture.Sizing);
            // With a 300-high container for 3000 of depth, Sand at 600–900 maps to top
            // 600/3000×300 = 60 and height 300/3000×300 = 30.
            Assert.Equal(60, picture.TopF, 1);
            Assert.Equal(30, picture.HeightF, 1);
            Assert.Equal(container.WidthF, picture.WidthF);
            Assert.Equal(new Size(2, 2), picture.Image.Size);
        }

        [Fact]
        public void ChartHelpers_FollowTheReportParameters()
        {
            var chart = new XRChart();
            // A chart not yet placed in a report has no report.
            Assert.Null(ReportsToolkit.Chart.GetReport(chart));
            var pane = new XYDiagramPane { Name = "p", Visible = false };
            ((XYDiagram)chart.Diagram).Panes.Add(pane);
            foreach (var name in new[] { "a", "b" }) chart.Series.Add(new Series(name, ViewType.Line));
            var report = Fixtures.Report(new Project(), chart);
            report.Parameters.Add(new Parameter { Name = "on", Value = true });
            report.Parameters.Add(new Parameter { Name = "off", Value = false });
            Assert.Same(report, ReportsToolkit.Chart.GetReport(chart));

            ReportsToolkit.Chart.SetLabelsVisibility(chart, "on", "a");
            ReportsToolkit.Chart.SetLabelsVisibility(chart, "off", "b");
            // A parameter that is true sets the series labels to False, and a false parameter sets
            // them to True.
            Assert.Equal(DefaultBoolean.False, chart.Series[0].LabelsVisibility);
            Assert.Equal(DefaultBoolean.True, chart.Series[1].LabelsVisibility);

            ReportsToolkit.Chart.SetPaneVisibilityBasedOnParameter(chart, "p", "on");
            // A null pane name targets the default pane, which the false parameter hides; pane "p"
            // follows "on" and becomes visible.
            ReportsToolkit.Chart.SetPaneVisibilityBasedOnParameter(chart, null, "off");
            Assert.True(pane.Visible);
            Assert.False(((XYDiagram)chart.Diagram).DefaultPane.Visible);
        }

        [Fact]
        public void MatchColor_PaintsTheSecondaryAxisInItsSeriesColour()
        {
            var chart = new XRChart();
            var axis = new SecondaryAxisY("y2");
            ((XYDiagram)chart.Diagram).SecondaryAxesY.Add(axis);
            foreach (var name in new[] { "a", "b", "c" }) chart.Series.Add(new Series(name, ViewType.Line));
            chart.Series[2].View.Color = Color.Lime;
            Color[] Painted() => new[] { axis.Color, axis.Title.TextColor, axis.Label.TextColor };

            // Series "b" has no colour of its own, so it takes palette entry 1; "c" keeps its
            // explicit Lime. The axis line, title and labels all follow the series.
            var paletteB = chart.GetPaletteEntries(3)[1].Color;
            Assert.Equal(paletteB, chart.GetPaletteColor("b"));
            ReportsToolkit.Chart.MatchColor(chart, "y2", "b");
            Assert.All(Painted(), c => Assert.Equal(paletteB, c));
            ReportsToolkit.Chart.MatchColor(chart, "y2", "c");
            Assert.All(Painted(), c => Assert.Equal(Color.Lime, c));
            // The extension-method form gives the same result as the toolkit call.
            chart.MatchColor("y2", "b");
            Assert.All(Painted(), c => Assert.Equal(paletteB, c));
        }

        [Fact]
        public void BindAreaSeries_BuildsStepsAndLeavesAnEmptySourceUnbound()
        {
            var chart = new XRChart();
            chart.Series.Add(new Series("s", ViewType.Line));
            chart.BindAreaSeries("s", new[] { (100.0, 1.0), (250.0, 2.0) }, 0, t => t.Item1, t => t.Item2);
            var steps = Points(chart.Series[0]);
            // Starting at argument 0, each value holds until the next boundary, so a boundary
            // appears twice: at 100 the value steps from 1 to 2.
            Assert.Equal("0:1 100:1 100:2 250:2", steps);
            chart.BindAreaSeries("s", new (double, double)[0], 0, t => t.Item1, t => t.Item2);
            // An empty source leaves the points of the earlier call in place.
            Assert.Equal(steps, Points(chart.Series[0]));
        }

        [Fact]
        public void StripsAndAxes_LimitsRangesAndLookup()
        {
            var strip = new Strip("s", 0.0, 1.0);
            // Limits given in reverse order are stored low to high.
            strip.SetMinMaxLimit(900, 600);
            Assert.Equal("600-900", Limits(strip));
            strip.SetMinMaxLimit(10, 20);
            Assert.Equal("10-20", Limits(strip));

            var chart = new XRChart();
            var diagram = (XYDiagram)chart.Diagram;
            var axis = new SecondaryAxisY("y2");
            diagram.SecondaryAxesY.Add(axis);
            axis.WholeRange.SetMinMaxValues(0.0, 100.0);
            axis.Strips.Add(strip);
            // The whole range widens only when a strip lies outside it: 10–20 fits in 0–100, while
            // -5–150 stretches it.
            axis.MakeStripsVisible();
            Assert.Equal(new object[] { 0.0, 100.0 }, Range(axis));
            axis.Strips.Add(new Strip("t", -5.0, 150.0));
            axis.MakeStripsVisible();
            Assert.Equal(new object[] { -5.0, 150.0 }, Range(axis));

            // The primary axis is found under the name "Primary AxisY", and secondary axes by
            // their own names.
            Assert.Same(diagram.AxisY, chart.GetAxisY("Primary AxisY"));
            Assert.Same(axis, chart.GetAxisY("y2"));
        }
    }
}
