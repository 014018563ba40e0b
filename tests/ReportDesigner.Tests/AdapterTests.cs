using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using DevExpress.XtraCharts;
using DevExpress.XtraReports.UI;
using EFCore;
using ReportDesigner.Adapters;
using SimulatorModel;
using Xunit;
using Map = SimulatorModel.IntervalDrillingMap;

namespace ReportDesigner.Tests
{
    public class AdapterTests
    {
        static WCPipeSection Pipe(string type, double od, double id, double top, double bottom) =>
            new WCPipeSection { _Pipe = new Pipe { _PipeType = new PipeType { Name = type }, OD = od, ID = id }, Top = top, Bottom = bottom, Length = bottom - top };

        static DepthData At(double md, double critical, double mud) =>
            new DepthData { _MD = md, InsideAnnulas = new FlowData { CriticalVelocity = critical, MudVelocity = mud } };

        [Fact]
        public void PlotterAdapter_BuildsPipeAndHoleSections()
        {
            CoreContext.CurrentUnitSystem = Fixtures.Metric;
            var process = new SimulationProcess();
            var wc = process.WellConstruction;
            wc.PipeSections.AddRange(new[] { Pipe("DP", 5, 4, 0, 900), Pipe("HW", 5, 3, 900, 1000) });
            wc.HoleSections.Add(new HoleSection { SectionType = WCDetailType.Casing, Diameter = 10, Top = 0, Bottom = 500 });
            wc.HoleSections.Add(new HoleSection { SectionType = WCDetailType.OpenHole, Diameter = 8.5, Top = 500, Bottom = 1000 });
            var adapter = new PlotterAdapter { DataSource = process };

            Assert.Equal(new double[] { 0, 900, 900, 1000 }, adapter.PipeSections.Select(p => p.Depth));
            Assert.Equal(new[] { "DP - 5 x 4", null, "", null }, adapter.PipeSections.Select(p => p.Name_P));
            Assert.Equal(new[] { "", null, "HW - 5 x 3", null }, adapter.PipeSections.Select(p => p.Name_N));
            Assert.Equal(new double[] { 0, 500, 500, 1000 }, adapter.HoleSections.Select(p => p.Depth));
            Assert.All(adapter.HoleSections, h => Assert.Equal(12, h.OD, 9));
            Assert.Equal(new[] { "Casing - 10 in", null, "", null }, adapter.HoleSections.Select(p => p.Name_N));
            Assert.Equal(new[] { "", null, "Open hole - 8.5 in", null }, adapter.HoleSections.Select(p => p.Name_P));

            adapter.DataSource = process;
            Assert.Equal(4, adapter.PipeSections.Count);
            adapter.DataSource = new SimulationProcess();
            Assert.Empty(adapter.PipeSections.Concat(adapter.HoleSections));
        }

        [Fact]
        public void PlotterAdapter_FlowModesReachTheBitUnderOneScaleTop()
        {
            var process = new SimulationProcess { WellConstruction = { _BitDepth = 1000 }, DataByDepth = { At(0, 1, 1.5), At(500, 2, 2), At(1000, 1.5, 1), At(1500, 1.5, 1) } };
            var adapter = new PlotterAdapter { DataSource = process };
            // mean critical velocity 1.5, highest mud velocity 2: the top is 3
            Assert.Equal(new double[] { 0, 500, 1000 }, adapter.FlowModes.Select(f => f.Depth));
            Assert.Equal(new double[] { 1, 2, 1.5 }, adapter.FlowModes.Select(f => f.Laminar));
            Assert.All(adapter.FlowModes, f => Assert.Equal(3, f.Laminar + f.Turbulent));

            process.DataByDepth.ForEach(d => d.InsideAnnulas.MudVelocity = 4);
            adapter.DataSource = process;
            Assert.All(adapter.FlowModes, f => Assert.Equal(4, f.Laminar + f.Turbulent));

            // With no well construction there is no bit depth, and every point is plotted.
            process.WellConstruction = null;
            adapter.DataSource = process;
            Assert.Equal(4, adapter.FlowModes.Count);
        }

        static MudDetail Fluid(MudPortion mud, InsideWellLocation at, double top, double bottom) =>
            new MudDetail { MudPortion = mud, Location = at, TopMD = top, Bottom = bottom, OD = 8, ID = 4 };

        static object[] Points(Series s) => s.Points.Select(p => (object)$"{p.Argument}:{string.Join("/", p.Values)}").ToArray();

        [Fact]
        public void DisplayFluids_DrawsOneSeriesPerStretchAndReplacesThem()
        {
            MudPortion a = new MudPortion { FluidType = new FluidType { Name = "A" } }, b = new MudPortion { FluidType = new FluidType { Name = "B" } };
            var process = new SimulationProcess { PumpedMuds = { a, b } };
            process.FluidsInHole.AddRange(new[]
            {
                Fluid(a, InsideWellLocation.DrillPipe, 0, 100), Fluid(a, InsideWellLocation.DrillPipe, 100, 200),
                Fluid(b, InsideWellLocation.DrillPipe, 200, 300),
                Fluid(b, InsideWellLocation.AnnulasWP, 200, 300), Fluid(b, InsideWellLocation.AnnulasWP, 100, 200),
                Fluid(a, InsideWellLocation.Annulas, 300, 400)
            });
            var chart = new XRChart();
            var own = new Series("own", ViewType.Line);
            chart.Series.Add(own);
            var adapter = new PlotterAdapter { DataSource = process };
            adapter.DisplayFluids(chart);

            var fluids = chart.Series.Skip(1).ToList();
            Assert.Equal(new[] { "A", "B", "B", "B", "A" }, fluids.Select(s => s.LegendText));
            Assert.Equal(new[] { Color.Olive, Color.LightSalmon, Color.LightSalmon, Color.LightSalmon, Color.Olive }, fluids.Select(s => s.View.Color));
            Assert.Equal(new[] { true, true, false, false, false }, fluids.Select(s => s.ShowInLegend));
            Assert.Equal(new object[] { "0:-4/4", "100:-4/4", "100:-4/4", "200:-4/4" }, Points(fluids[0]));
            Assert.Equal(new object[] { "100:-4/-2", "200:-4/-2", "200:-4/-2", "300:-4/-2" }, Points(fluids[2]));
            Assert.Equal(new object[] { "100:2/4", "200:2/4", "200:2/4", "300:2/4" }, Points(fluids[3]));
            Assert.Equal(new object[] { "300:-4/4", "400:-4/4" }, Points(fluids[4]));

            adapter.DisplayFluids(chart);
            Assert.Same(own, chart.Series[0]);
            Assert.Equal(6, chart.Series.Count);

            // A mud that is not in the pumped list (index -1) cycles round to the last entry.
            process.FluidsInHole.Add(Fluid(new MudPortion(), InsideWellLocation.Annulas, 400, 500));
            adapter.DisplayFluids(chart);
            Assert.Equal(Color.Brown, chart.Series.Last().View.Color);
        }

        [Fact]
        public void SPWellConstruction_PairsInvestigatedSectionsWithPipeSections()
        {
            DSSection c1 = new DSSection(), c2 = new DSSection();
            var i1 = new DrillingInterval { Name = "I1", CasingStrings = { new CasingString { Sections = { c1, c2 } } } };
            var i2 = new DrillingInterval { Name = "I2" };
            var project = new Project { DrilledIntervals = { i1, i2, new DrillingInterval { Name = "I3" } } };
            i1.Project = i2.Project = project;
            var process = new SimulationProcess { Interval = i2 };
            var pipes = Enumerable.Range(0, 4).Select(i => Pipe("DP", 5, 4, i, i + 1)).ToList();
            process.WellConstruction.PipeSections.AddRange(pipes);
            var rows = new SPWellConstruction { DataSource = process }.Data;

            Assert.Equal(new[] { "I1", null, "I2", null }, rows.Select(r => r.Interval?.Name));
            Assert.Equal(new[] { c1, c2, null, null }, rows.Select(r => r.CasingSection));
            Assert.Equal(pipes, rows.Select(r => r.DrillStringComponent));

            process.Interval = null;
            rows = new SPWellConstruction { DataSource = process }.Data;
            Assert.Equal(pipes, rows.Select(r => r.DrillStringComponent));
            Assert.All(rows, r => Assert.Null(r.Interval ?? (object)r.CasingSection));

            process.Interval = i2;
            process.WellConstruction = null;
            rows = new SPWellConstruction { DataSource = process }.Data;
            Assert.Equal(new[] { "I1", null, "I2" }, rows.Select(r => r.Interval?.Name));
        }

        [Fact]
        public void IntervalDrillingMap_SplitsResultsByDepthAndInputLevels()
        {
            var map = new Map
            {
                ECDSafetyMargin = 0.1,
                InputMatrix =
                {
                    new VariableParameter(), new VariableParameter(),
                    new VariableParameter { Parameter = "FlowRate", Value1 = 1000, Value2 = 2000 },
                    new VariableParameter { Parameter = "RPM", Value1 = 3, Value2 = 1 }
                }
            };
            foreach (var depth in new double[] { 200, 100 })
                foreach (var flow in new double[] { 1000, 2000 })
                    foreach (var rpm in new double[] { 3, 1 })
                        map.Results.Add(new ProfileData
                        {
                            Owner = map, HoleDepth = depth, FlowRate = flow, RPM = rpm, PoreEqDensity = 1.1, FractureEqDensity = 1.9,
                            ECD = depth + flow / 100 - rpm, TransportEfficiency = rpm, CuttingsVolume = flow, BedHeight = depth
                        });
            var data = new Adapters.IntervalDrillingMap { DataSource = map }.Data;

            Assert.Equal(new double[] { 100, 200 }, data.Select(d => d.HoleDepth));
            var r = data[0];
            Assert.Equal(new[] { 1.1, 1.9 }, new[] { r.PoreEqDensity, r.FractureEqDensity });
            Assert.Equal(1.2, r.OWMin, 9);
            Assert.Equal(1.8, r.OWMax, 9);
            Assert.Equal(new double?[] { 107, 109, null, null }, new[] { r.ECD.Value1.Value1, r.ECD.Value1.Value2, r.ECD.Value1.Value3, r.ECD.Value1.Value4 });
            Assert.Equal(new double?[] { 217, 219, 219, 217 }, new[] { data[1].ECD.Value2.Value1, data[1].ECD.Value2.Value2, data[1].ECD.Value2.Min, data[1].ECD.Value2.Max });
            Assert.Null(r.ECD.Value3.Min);
            Assert.Equal(new double?[] { 3, 2000, 100 }, new[] { r.TransportRatio.Value2.Value1, r.CuttingsConcentration.Value2.Value2, r.BedHeight.Value1.Max });
        }

        static PipeSection Section(string type, double length) => new PipeSection { _Pipe = new Pipe { _PipeType = new PipeType { Name = type }, OD = 5, ID = 4 }, Length = length };

        [Fact]
        public void HoleElementWrite_StacksSectionsUpFromTheTotalLength()
        {
            var sections = new List<PipeSection> { Section("S0", 10), Section("S1", 0), Section("S2", 50), Section("S3", 30) };
            var recipient = new BindingList<HoleElement> { new HoleElement() };
            var events = new List<ListChangedType>();
            recipient.ListChanged += (s, e) => events.Add(e.ListChangedType);
            HoleElement.Write(sections, recipient, 200);

            Assert.Equal(ListChangedType.Reset, events.Last());
            Assert.Equal(new double[] { 0, 120, 120, 170, 170, 200 }, recipient.Select(h => h.Depth));
            Assert.Equal(new[] { null, "S0 - 5 x 4", null, "", null, "S3 - 5 x 4" }, recipient.Select(h => h.Name_P));
            Assert.Equal("S2 - 5 x 4", recipient[3].Name_N);

            HoleElement.Write(sections, recipient, 40);
            Assert.Equal(new double[] { 0, 10, 10, 40 }, recipient.Select(h => h.Depth));
        }

        [Fact]
        public void LocalStringRead_ReturnsCopies()
        {
            var report = new BaseReport { Localizations = { new LocalString { Code = "Depth", CultureName = "de", Value = "Tiefe" } } };
            var copy = LocalString.Read(report.Localizations).Single();
            Assert.Equal(new[] { "Depth", "de", "Tiefe" }, new[] { copy.Code, copy.CultureName, copy.Value });
            copy.Value = "changed";
            Assert.Equal("Tiefe", report.Localizations.Single().Value);
        }
    }
}
