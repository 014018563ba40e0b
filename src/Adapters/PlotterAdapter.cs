/*
 * Prepares chart data for a simulation process. Whenever the data source changes, it rebuilds
 * three lists: pipe outlines, hole outlines and the flow-regime split by depth. Outlines are
 * stored as symmetric depth-point pairs that range charts can bind to. DisplayFluids is called
 * separately with a chart. It replaces any fluid series already on the chart with range-area bands
 * built from the fluids in the hole, one series per run of the same mud and location. The palette
 * and the PumpedMuds order fix each fluid's colour.
 */
namespace ReportDesigner.Adapters
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using CalcLibrary;
    using CalcLibrary.WellDesign;
    using DevExpress.Utils;
    using DevExpress.XtraCharts;
    using DevExpress.XtraReports.UI;
    using EFCore;
    using ReportDesigner.Properties;
    using SimulatorModel;

    [DisplayNameRes(typeof(Resources), "Plotter")]
    public class PlotterAdapter : CustomDataAdapter<SimulationProcess>
    {
        public List<HoleElement> PipeSections { get; private set; } =
            new List<HoleElement>();

        public List<HoleElement> HoleSections { get; private set; } =
            new List<HoleElement>();

        public List<FlowMode> FlowModes { get; private set; } =
            new List<FlowMode>();

        /// <summary>
        /// Each construction section adds a top point and a bottom point. Pipe labels alternate
        /// sides, starting on the positive side, so neighbouring labels do not overlap.
        /// </summary>
        protected override void OnDataSourceChanged()
        {
            PipeSections.Clear();
            bool labelOnNegativeSide = false;
            if (DataSource != null && DataSource.WellConstruction != null)
            {
                foreach (WCPipeSection section in DataSource.WellConstruction.PipeSections)
                {
                    var label = string.Format("{0} - {1} x {2}", section._Pipe._PipeType.Name, section._Pipe.OD, section._Pipe.ID);
                    PipeSections.Add(new HoleElement { ID = section._Pipe.ID, OD = section._Pipe.OD, Depth = section.Top, Name_N = labelOnNegativeSide ? label : string.Empty, Name_P = !labelOnNegativeSide ? label : string.Empty });
                    PipeSections.Add(new HoleElement { ID = section._Pipe.ID, OD = section._Pipe.OD, Depth = section.Bottom});
                    labelOnNegativeSide = !labelOnNegativeSide;
                }
            }

            HoleSections.Clear();
            var converter = new EnumDescriptionConverter(typeof(WCDetailType));
            var units = string.Empty;
            if (CoreContext.CurrentUnitSystem != null)
            {
                // Units come from the symbol of the matching domain in the current unit system. If
                // no unit system is current, units stay empty.
                units = CoreContext.CurrentUnitSystem.Domains.FirstOrDefault(d => d._Domain._SystemId == 7000L)._UOM.Symbol;
            }

            if (DataSource != null && DataSource.WellConstruction != null && DataSource.WellConstruction.HoleSections.Count > 0)
            {
                // Every hole band shares an outer edge at 1.2 times the widest hole, so a 12
                // diameter gives 14.4. Each band runs from its own diameter to that shared edge.
                // Hole labels start on the negative side.
                var maxDiameter = DataSource.WellConstruction.HoleSections.Max(h => h.Diameter) * 1.2;
                labelOnNegativeSide = true;
                foreach (HoleSection section in DataSource.WellConstruction.HoleSections)
                {
                    var label = string.Format("{0} - {1} {2}", converter.ToDescription(section.SectionType), section.Diameter, units);
                    HoleSections.Add(new HoleElement { ID = section.Diameter, OD = maxDiameter, Depth = section.Top, Name_N = labelOnNegativeSide ? label : string.Empty, Name_P = !labelOnNegativeSide ? label : string.Empty });
                    HoleSections.Add(new HoleElement { ID = section.Diameter, OD = maxDiameter, Depth = section.Bottom});
                    labelOnNegativeSide = !labelOnNegativeSide;
                }
            }

            FillFlowMode();
        }

        private void FillFlowMode()
        {
            FlowModes.Clear();
            if (DataSource != null && DataSource.DataByDepth.Count > 0)
            {
                var flowLog = DataSource.DataByDepth;
                // The stack total is the larger of twice the average critical velocity and the
                // peak mud velocity. Laminar is the local critical velocity, and Turbulent is
                // whatever remains up to that total. For example, criticals 1 and 3 average 2,
                // giving 4; with a peak mud velocity of 3.5 the total is 4. A depth with critical
                // 1 then gets laminar 1 and turbulent 3.
                var velocity = System.Math.Max(flowLog.Sum(t => t.InsideAnnulas.CriticalVelocity) / flowLog.Count * 2.0, flowLog.Max(t => t.InsideAnnulas.MudVelocity));
                foreach (DepthData depthData in flowLog)
                {
                    FlowModes.Add(new FlowMode { Depth = depthData.MD, Laminar = depthData.InsideAnnulas.CriticalVelocity, Turbulent = velocity - depthData.InsideAnnulas.CriticalVelocity });
                    // The point at or below bit depth is still added, so the plot reaches the bit
                    // before the loop stops. With no well construction there is no bit, and every
                    // point is added.
                    if (depthData._MD >= DataSource.WellConstruction?._BitDepth)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Ten entries cycled in Repeat mode. The last five pair each of the first five colours
        /// with a different second colour.
        /// </summary>
        private Palette palette = new Palette(
                "Palette 1",
                PaletteScaleMode.Repeat,
                new PaletteEntry[]
                {
                    new PaletteEntry(Color.Olive, Color.Olive),
                    new PaletteEntry(Color.LightSalmon, Color.LightSalmon),
                    new PaletteEntry(Color.Teal, Color.Teal),
                    new PaletteEntry(Color.MediumSeaGreen, Color.MediumSeaGreen),
                    new PaletteEntry(Color.Brown, Color.Brown),
                    new PaletteEntry(Color.Olive, Color.AliceBlue),
                    new PaletteEntry(Color.LightSalmon, Color.Aquamarine),
                    new PaletteEntry(Color.Teal, Color.Azure),
                    new PaletteEntry(Color.MediumSeaGreen, Color.Cyan),
                    new PaletteEntry(Color.Brown, Color.DarkKhaki)
                });

        /// <summary>
        /// Builds a range point: the argument is a depth and the two values are the lower and upper
        /// edges of the band.
        /// </summary>
        private SeriesPoint InitializePoint(double Argument, double Value1, double Value2)
        {
            return new SeriesPoint(Argument, new double[] { Value1, Value2 });
        }

        /// <summary>
        /// Creates an empty range-area series with markers and labels hidden, partial transparency
        /// and a legend name taken from the fluid type. The series is tagged with its mud portion,
        /// and DisplayFluids relies on that tag both to remove stale fluid series and to show each
        /// mud only once in the legend.
        /// </summary>
        private Series InitializeSeries(MudPortion aMudPortion, XRChart chart)
        {
            var series = new Series(string.Empty, ViewType.RangeArea);
            (series.View as RangeAreaSeriesView).Marker1Visibility = DefaultBoolean.False;
            (series.View as RangeAreaSeriesView).Marker2Visibility = DefaultBoolean.False;
            series.LabelsVisibility = DefaultBoolean.False;
            // Colour follows the mud's position in PumpedMuds, so the same fluid keeps its colour
            // across series; -1 when it is not in the list. The position cycles through the
            // palette, so -1 takes its last entry.
            int index = DataSource.PumpedMuds.IndexOf(aMudPortion);
            series.View.Color = palette[(index % palette.Count + palette.Count) % palette.Count].Color;
            (series.View as RangeAreaSeriesView).Transparency = 135;
            series.LegendText = aMudPortion.FluidType != null ? aMudPortion.FluidType.Name : "Unknown";
            chart.Series.Add(series);
            series.Tag = aMudPortion;
            return series;
        }

        /// <summary>
        /// Requires DataSource to be set. Outline series without a MudPortion tag are left
        /// untouched; every fluid series is rebuilt from FluidsInHole on each call.
        /// </summary>
        public void DisplayFluids(XRChart chart)
        {
            MudDetail prevMud = null;
            Series insideCasingSeries = null, outsideCasingSeries = null;
            // Copies the series to a list first, because removing from chart.Series while
            // enumerating it directly would change the collection during the loop.
            foreach (var series in chart.Series.Cast<Series>().Where(t => t.Tag is MudPortion).ToList())
            {
                chart.Series.Remove(series);
            }

            foreach (MudDetail detail in DataSource.FluidsInHole)
            {
                // A new series starts whenever the mud portion or the location changes from the
                // previous detail, so each continuous run is drawn as one band. The legend is
                // shown only for the first series of a given mud portion.
                if (prevMud == null || prevMud.MudPortion != detail.MudPortion || prevMud.Location != detail.Location)
                {
                    insideCasingSeries = InitializeSeries(detail.MudPortion, chart);
                    insideCasingSeries.ShowInLegend = !chart.Series.Cast<Series>().Any(s => s != insideCasingSeries && s.Tag == detail.MudPortion);
                    if (detail.Location == InsideWellLocation.AnnulasWP)
                    {
                        outsideCasingSeries = InitializeSeries(detail.MudPortion, chart);
                        outsideCasingSeries.ShowInLegend = false;
                    }
                }

                switch (detail.Location)
                {
                    case InsideWellLocation.DrillPipe:
                    case InsideWellLocation.Annulas:
                        // Inside pipe or in an open annulus, the fluid fills the full width from
                        // -OD/2 to +OD/2 between TopMD and Bottom.
                        insideCasingSeries.Points.Add(InitializePoint(detail.TopMD, -detail.OD / 2, detail.OD / 2));
                        insideCasingSeries.Points.Add(InitializePoint(detail.Bottom, -detail.OD / 2, detail.OD / 2));
                        break;
                    case InsideWellLocation.AnnulasWP:
                        // With a pipe in the annulus, the fluid forms two bands that leave out the
                        // pipe: -OD/2 to -ID/2 and ID/2 to OD/2, so OD 8.5 and ID 5 give ±4.25 to
                        // ±2.5. Bottom is inserted at the front and then TopMD, which keeps each
                        // pair in top-to-bottom order. Later details end up ahead of earlier ones.
                        insideCasingSeries.Points.Insert(0, InitializePoint(detail.Bottom, -detail.OD / 2, -detail.ID / 2));
                        insideCasingSeries.Points.Insert(0, InitializePoint(detail.TopMD, -detail.OD / 2, -detail.ID / 2));
                        outsideCasingSeries.Points.Insert(0, InitializePoint(detail.Bottom, detail.ID / 2, detail.OD / 2));
                        outsideCasingSeries.Points.Insert(0, InitializePoint(detail.TopMD, detail.ID / 2, detail.OD / 2));
                        break;
                }

                prevMud = detail;
            }
        }
    }
}
