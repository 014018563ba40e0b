/*
 * Binds data to DevExpress reports and fills report controls and charts while they print. The
 * data-source members look inside an ObjectDataSource and, when it holds a CustomDataAdapter<>
 * type or instance, read or write the adapter's DataSource property by reflection instead of the
 * adapter itself. The BeforePrint helpers swap "{Domain}" placeholders in texts and axis titles
 * for the current unit symbol, and fill table rows from converter output. The chart helpers
 * rebuild phase, drill-string and lithology series and strips. AddLithology stores a LithInfo in
 * the chart's Tag and subscribes Chart_AfterPrint, which reads that Tag back, so AddLithology must
 * run on a chart before it prints.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DevExpress.XtraReports.UI;
using System.Drawing.Printing;
using DevExpress.XtraCharts;
using DevExpress.XtraReports.Parameters;
using DevExpress.DataAccess.ObjectBinding;
using System.Linq;
using DataAdapters;
using SimulatorModel;
using static SimulatorModel.SimulatorContext;
using EFCore;
using DevExpress.XtraPrinting;
using System.IO;
using System.Reflection;
using ReportDesigner.Adapters;
using CalcLibrary.WellDesign;
using DevExpress.Charts.Native;

namespace ReportDesigner
{
    /// <summary>
    /// Holds no fields; any state these helpers keep lives in report objects, such as chart Tags
    /// and event subscriptions.
    /// </summary>
    public static class ReportsToolkit
    {
        //Data source
        public static Type GetDataSourceType(this XtraReport aReport)
        {
            // Only an ObjectDataSource is inspected; any other report source gives null. An
            // instance that is neither a CustomEFObject nor an adapter also falls through to null.
            if (aReport.DataSource is ObjectDataSource)
            {
                ObjectDataSource lDataSource = aReport.DataSource as ObjectDataSource;
                if (lDataSource.DataSource is Type)
                {
                    Type lType = (aReport.DataSource as ObjectDataSource).DataSource as Type;
                    if (CoreExtensions.IsSubclassOfGeneric(lType, typeof(CustomDataAdapter<>)))
                    {
                        // The declared type of the adapter's DataSource property is returned in
                        // place of the adapter type, so callers see the wrapped model type.
                        lType = lType.GetProperty("DataSource").PropertyType;
                    }
                    return lType;
                }

                if (lDataSource.DataSource is CustomEFObject)
                {
                    return lDataSource.DataSource.GetType();
                }
                else if (lDataSource.DataSource != null && CoreExtensions.IsSubclassOfGeneric(lDataSource.DataSource.GetType(), typeof(CustomDataAdapter<>)))
                {
                    return lDataSource.DataSource.GetType().GetProperty("DataSource").PropertyType;
                }
            }
            return null;
        }
        /// <summary>
        /// Reports whose source is not an ObjectDataSource are left unchanged. When the
        /// ObjectDataSource holds only a type, that type is replaced by an instance: a new adapter
        /// wrapping dataSource, or dataSource itself.
        /// </summary>
        public static void SetDataSource(this XtraReport aReport, object dataSource)
        {
            if (aReport.DataSource is ObjectDataSource)
            {
                ObjectDataSource lDataSource = aReport.DataSource as ObjectDataSource;
                if (lDataSource.DataSource is Type)
                {
                    Type lType = lDataSource.DataSource as Type;
                    if (CoreExtensions.IsSubclassOfGeneric(lType, typeof(CustomDataAdapter<>)))
                    {
                        // Activator needs a public parameterless constructor on the adapter type.
                        // The instance is stored before its property is set, so the property is
                        // set on the object the report will use, and a later call takes the else
                        // branch and reuses this adapter.
                        lDataSource.DataSource = Activator.CreateInstance(lType);
                        lType.GetProperty("DataSource").SetValue(lDataSource.DataSource, dataSource, null);
                    }
                    else
                    {
                        lDataSource.DataSource = dataSource;
                    }
                }
                else
                {
                    if (lDataSource.DataSource != null && CoreExtensions.IsSubclassOfGeneric(lDataSource.DataSource.GetType(), typeof(CustomDataAdapter<>)))
                    {
                        lDataSource.DataSource.GetType().GetProperty("DataSource").SetValue(lDataSource.DataSource, dataSource, null);
                    }
                    else
                    {
                        lDataSource.DataSource = dataSource;
                    }
                }
            }
        }
        /// <summary>
        /// Mirrors SetDataSource: an adapter instance is unwrapped to its DataSource property
        /// value. A Type stored at design time is not an adapter instance, so the Type object
        /// itself is returned.
        /// </summary>
        public static System.Object GetDataSource(XtraReport aReport)
        {
            if (aReport.DataSource is ObjectDataSource)
            {
                ObjectDataSource lDataSource = aReport.DataSource as ObjectDataSource;
                if (lDataSource.DataSource != null)
                {
                    if (CoreExtensions.IsSubclassOfGeneric(lDataSource.DataSource.GetType(), typeof(CustomDataAdapter<>)))
                    {
                        return lDataSource.DataSource.GetType().GetProperty("DataSource").GetValue(lDataSource.DataSource, null);
                    }
                    else
                    {
                        return lDataSource.DataSource;
                    }
                }
            }
            return null;
        }

        //Measure Unit
        public static string GetMeasureUnit(long aDomainId)
        {
            return Domain.GetCurrentOUMSymbol(null, aDomainId);
        }
        public static void SetMeasureUnit(string aText, Action<string> aSetter)
        {
            // Texts with no '{' are left as they are and the setter is never called.
            if (aText.Contains('{'))
            {
                // Takes the name between the first '{' and the first '}'. For "Depth, {Length}"
                // this gives "Length".
                string lDomain = aText.Substring(aText.IndexOf('{') + 1, aText.IndexOf('}') - aText.IndexOf('{') - 1);
                // The name must match a public static field of DomainIds, and that field's boxed
                // value must be a long for this unboxing cast to succeed.
                long lDomainId = (long)(typeof(DomainIds).GetField(lDomain).GetValue(null));
                // Every occurrence of that same placeholder becomes {0}, so "Depth, {Length}"
                // becomes "Depth, {0}" and is then formatted with the unit symbol of that domain.
                aText = aText.Replace("{" + lDomain + "}", "{0}");
                aSetter(String.Format(aText, Domain.GetCurrentOUMSymbol(null, lDomainId)));
            }
        }
        /// <summary>
        /// Meant to be attached as a BeforePrint handler. Once resolved, a control's text no longer
        /// holds the placeholder it had.
        /// </summary>
        public static void HandleText_BeforePrint(object sender, PrintEventArgs e)
        {
            if (sender is XRTableCell)
                SetMeasureUnit((sender as XRTableCell).Text, (v) => (sender as XRTableCell).Text = v);

            if (sender is XRLabel)
                SetMeasureUnit((sender as XRLabel).Text, (v) => (sender as XRLabel).Text = v);

            if (sender is XRChart && (sender as XRChart).Diagram is XYDiagram)
            {
                // Only the axis title is processed, for the primary X axis, then each secondary X
                // axis, then the primary Y axis, then each secondary Y axis.
                Action<Axis> processAxis = (aAxis) =>
                {
                    SetMeasureUnit(aAxis.Title.Text, (v) => aAxis.Title.Text = v);
                };

                processAxis(((sender as XRChart).Diagram as XYDiagram).AxisX);
                foreach (Axis lAxis in ((sender as XRChart).Diagram as XYDiagram).SecondaryAxesX)
                {
                    processAxis(lAxis);
                }
                processAxis(((sender as XRChart).Diagram as XYDiagram).AxisY);
                foreach (Axis lAxis in ((sender as XRChart).Diagram as XYDiagram).SecondaryAxesY)
                {
                    processAxis(lAxis);
                }
            }
        }
        #region RheologyTable_BeforePrint
        /// <summary>
        /// A null fluidProperties, or converter output that is not RheologyParameters, leaves the
        /// table untouched.
        /// </summary>
        public static void RheologyTable_BeforePrint(FluidProperties fluidProperties, XRTable table, int fromRow)
        {
            if (fluidProperties != null)
            {
                var lData = new RheologyToListConverter().Convert(fluidProperties.Rheology, null, null, null) as RheologyToListConverter.RheologyParameters;
                if (lData != null)
                {
                    int lRow = fromRow;
                    foreach (var rh in lData)
                    {
                        // When the rows run out, the remaining parameters are still iterated but
                        // not written, so a short table silently drops them.
                        if (lRow < table.Rows.Count)
                        {
                            var lTableRow = table.Rows[lRow];
                            // Column 0 gets the name with its unit and column 1 gets the value, so
                            // each row needs at least two cells.
                            lTableRow.Cells[0].Text = rh.NameWithUOM;
                            lTableRow.Cells[1].Text = rh.Value.ToString();
                            lRow++;
                        }
                    }
                }
            }
        }
        #endregion
        #region HCSummaryTable_BeforePrint
        public static void FillTable<T>(IEnumerable<T> aDataSource, XRTable aTable, int aFromRow, int aToRow, params Func<T, object>[] aValues)
        {
            // The fill ends when MoveNext reports the source has run out. A null element in the
            // middle also stops the fill early. Rows from aFromRow to aToRow inclusive are filled,
            // and each row has one cell per selector.
            var lEnumerator = aDataSource.GetEnumerator();
            int lRow = aFromRow;
            while (lRow <= aToRow && lEnumerator.MoveNext())
            {
                if (lEnumerator.Current == null)
                {
                    break;
                }
                var lTableRow = aTable.Rows[lRow];
                int lColumn = 0;
                foreach (var lValue in aValues)
                {
                    // Selector i writes cell i, so every filled row needs at least as many cells
                    // as there are selectors.
                    lTableRow.Cells[lColumn].Text = lValue(lEnumerator.Current).ToString();
                    lColumn++;
                }
                lRow++;
            }
        }

        public static void HCSummaryTable_BeforePrint(SimulationProcess dataSource, XRTable table, int fromRow, int toRow)
        {
            if (dataSource == null)
                return;
            // Column 0 receives each bed interval's Interval and column 1 its Height, limited to
            // rows fromRow through toRow.
            FillTable<CuttingsBedInterval>(new BedHeightToIntervalsConverter().Convert(dataSource.DataByDepth, null, null, null) as IEnumerable<CuttingsBedInterval>, table, fromRow, toRow, t => t.Interval, t =>t.Height);
        }
        #endregion
        #region Get3d
        public static System.Drawing.Image Get3d(SimulationProcess dataSource)
        {
            // A new ucWell3D is created for each call, and only the image it produces is returned.
            return (new ucWell3D()).MakeW3DScreen(dataSource);

        }
        #endregion
        #region ShowTrippingChartPhases
        public static void AddTrippingPhases(IEnumerable<BaseTrippingMode> phases, XRChart chart, Series template)
        {
            // Every series whose Tag holds a PhaseAdapter is removed, one per query, so the
            // collection is never changed while it is being enumerated. Phase series added by
            // AddDisplacementPhases are removed here too, and the reverse also holds.
            while (true)
            {
                ISeries lSer = chart.Series.FirstOrDefault(t => t is Series && (t as Series).Tag is PhaseAdapter);
                if (lSer == null)
                    break;
                chart.Series.Remove(lSer as Series);
            }

            foreach (var phase in phases)
            {
                // Phases with no positive extent (_Bottom not greater than _Top) get no series.
                if (phase._Bottom > phase._Top)
                {
                    Series lSeries = template.Clone() as Series;
                    lSeries.Visible = true;
                    // The copy is added to the chart first; its view's Y axis and pane are then
                    // set to those of the template's view.
                    chart.Series.Add(lSeries);
                    (lSeries.View as BarSeriesView).AxisY = (template.View as BarSeriesView).AxisY;
                    (lSeries.View as BarSeriesView).Pane = (template.View as BarSeriesView).Pane;
                    lSeries.CrosshairLabelPattern = "{}{S}";
                    // The adapter is not stored in a local; a series is found again by the removal
                    // loop only if its Tag holds a PhaseAdapter.
                    new PhaseAdapter(lSeries, phase);
                }
            }
        }
        public static void AddDisplacementPhases(IEnumerable<BasePumpingMode> phases, XRChart chart, Series template)
        {
            while (true)
            {
                ISeries lSer = chart.Series.FirstOrDefault(t => t is Series && (t as Series).Tag is PhaseAdapter);
                if (lSer == null)
                    break;
                chart.Series.Remove(lSer as Series);
            }

            foreach (var phase in phases)
            {
                // Only phases with a positive VolumeToBePumped are drawn. Unlike tripping phases,
                // the copied view's axis and pane are not reassigned.
                if (phase.VolumeToBePumped > 0)
                {
                    Series lSeries = template.Clone() as Series;
                    lSeries.Visible = true;
                    chart.Series.Add(lSeries);
                    lSeries.CrosshairLabelPattern = "{}{S}";
                    new PhaseAdapter(lSeries, phase);
                }
            }
        }
        #endregion
        #region ShowNWellBoreGeometryElement


        /// <summary>
        /// Builds a range-area band from TopMD to Bottom between IR and OR scaled by aMultiplier.
        /// With IR 2, OR 3 and multiplier -1 the band spans -2 to -3. The fill colour is chosen by
        /// DetailType.
        /// </summary>
        private static Series AddDetail(SimulatorModel.WCDetail aDetail, int aMultiplier)
        {
            Series lDetailSeries = new Series();
            lDetailSeries.View = new RangeAreaSeriesView();
            (lDetailSeries.View as RangeAreaSeriesView).Transparency = 30;
            lDetailSeries.CrosshairLabelPattern = "{HINT}";
            var lPoint = new SeriesPoint(aDetail.TopMD, aDetail.IR * aMultiplier, aDetail.OR * aMultiplier);
            lDetailSeries.LabelsVisibility = DevExpress.Utils.DefaultBoolean.True;
            // Both points carry the same hint, which the "{HINT}" crosshair pattern shows.
            lPoint.ToolTipHint = String.Format("{0} - {1} x {2}", aDetail.Name, aDetail.OD, aDetail.ID);
            (lDetailSeries.View as RangeAreaSeriesView).Marker1Visibility = (lDetailSeries.View as RangeAreaSeriesView).Marker2Visibility = DevExpress.Utils.DefaultBoolean.True;
            lDetailSeries.Points.Add(lPoint);
            lPoint = new SeriesPoint(aDetail.Bottom, aDetail.IR * aMultiplier, aDetail.OR * aMultiplier);
            lPoint.ToolTipHint = String.Format("{0} - {1} x {2}", aDetail.Name, aDetail.OD, aDetail.ID);
            lDetailSeries.Points.Add(lPoint);
            switch (aDetail.DetailType)
            {
                case WCDetailType.Casing:
                    (lDetailSeries.View as RangeAreaSeriesView).Color = System.Drawing.Color.SteelBlue;
                    break;
                case WCDetailType.Problem:
                    (lDetailSeries.View as RangeAreaSeriesView).Color = System.Drawing.Color.Silver;
                    break;
                default:
                    (lDetailSeries.View as RangeAreaSeriesView).Color = System.Drawing.Color.DarkGray;
                    break;
            }
            return lDetailSeries;
        }
        #endregion
        #region ShowDrillString
        /// <summary>
        /// Nothing is drawn for a missing drill string or a non-positive depth.
        /// </summary>
        public static void AddDrillString(DrillString drillString, double depth, XRChart chart, string pane, string axisY)
        {
            if (drillString == null || depth <= 0)
                return;
            bool lSwitch = false;
            var lElements = new List<HoleElement>();

            // Sections are walked from the highest _Position to the lowest, starting at the bottom
            // depth and moving up by each section's length.
            foreach (var lSection in drillString.Sections.OrderByDescending(t => t._Position))
            {
                string lLabel = string.Format("{0} - {1} x {2}", lSection._Pipe._PipeType.Name, lSection._Pipe.OD, lSection._Pipe.ID);

                // Each section adds a labelled bottom point and an unlabelled top point, both
                // inserted at the front, so the finished list runs from the top down. The label
                // alternates between the N and P sides so that neighbouring labels sit on opposite
                // sides.
                lElements.Insert(0, new HoleElement() { ID = lSection._Pipe.ID, OD = lSection._Pipe.OD, Depth = depth, Name_N = (lSwitch ? lLabel : string.Empty), Name_P = (!lSwitch ? lLabel : string.Empty) });
                depth -= lSection.Length;
                // Depth is clamped to zero when it runs out, or when the section is the first in
                // Sections. Example: depth 1000, a 300-long section, then an 800-long one, gives
                // points 0, 700, 700 (label N) and 1000 (label P).
                if (depth <= 0 || lSection == drillString.Sections.First())
                {
                    depth = 0;
                }
                lElements.Insert(0, new HoleElement() { ID = lSection._Pipe.ID, OD = lSection._Pipe.OD, Depth = depth });
                lSwitch = !lSwitch;
                if (depth <= 0)
                {
                    break;
                }
            }
            // The N-side series is inserted at index 0 and appears in the legend; the P-side
            // series below mirrors it with the radii in reverse order and is hidden from the
            // legend.
            Series lSeries = new Series(SimulatorModel.Properties.Resources.DrillString, ViewType.RangeArea);
            lElements.ForEach(t => lSeries.Points.Add(new SeriesPoint(t.Depth, t.OuterRadius_N, t.InnerRadius_N)));
            lSeries.LabelsVisibility = DevExpress.Utils.DefaultBoolean.True;
            (lSeries.View as RangeAreaSeriesView).Color = System.Drawing.Color.CadetBlue;
            (lSeries.View as RangeAreaSeriesView).Transparency = 70;
            (lSeries.View as RangeAreaSeriesView).Marker1Visibility = (lSeries.View as RangeAreaSeriesView).Marker2Visibility = DevExpress.Utils.DefaultBoolean.True;
            chart.Series.Insert(0, lSeries);

            lSeries = new Series(SimulatorModel.Properties.Resources.DrillString, ViewType.RangeArea);
            lSeries.LabelsVisibility = DevExpress.Utils.DefaultBoolean.True;
            lSeries.ShowInLegend = false;
            lElements.ForEach(t => lSeries.Points.Add(new SeriesPoint(t.Depth, t.InnerRadius_P, t.OuterRadius_P)));
            (lSeries.View as RangeAreaSeriesView).Color = System.Drawing.Color.CadetBlue;
            (lSeries.View as RangeAreaSeriesView).Transparency = 70;
            (lSeries.View as RangeAreaSeriesView).Marker1Visibility = (lSeries.View as RangeAreaSeriesView).Marker2Visibility = DevExpress.Utils.DefaultBoolean.True;
            chart.Series.Add(lSeries);
        }
        #endregion
        #region ShowNLithology
        /// <summary>
        /// Carries AddLithology's results to Chart_AfterPrint through the chart's Tag. It is stored
        /// boxed and read back by unboxing.
        /// </summary>
        internal struct LithInfo
        {
            internal DrillingInterval DataSource;
            internal double depth;
            internal XYDiagramPaneBase pane;
            internal AxisXBase axis;
            internal XRPanel container;
        }
        /// <summary>
        /// Pane and axis fall back to the defaults when no name is given. Existing strips on the
        /// axis are cleared, so each call rebuilds them.
        /// </summary>
        public static void AddLithology(DrillingInterval DataSource, double depth, XRPanel container, XRChart chart, string pane, string axis)
        {
            XYDiagramPaneBase lPane = String.IsNullOrEmpty(pane) ? (chart.Diagram as XYDiagram).DefaultPane : (chart.Diagram as XYDiagram).Panes.GetPaneByName(pane);
            AxisXBase lAxis = String.IsNullOrEmpty(axis) ? (chart.Diagram as XYDiagram).AxisX : (chart.Diagram as XYDiagram).SecondaryAxesX.GetAxisByName(axis);

            lAxis.Strips.Clear();
            // The axis range is fixed to the primary X axis's visual range, so the strips line up
            // with the plotted data.
            lAxis.WholeRange.Auto = false;
            lAxis.WholeRange.MinValue = (chart.Diagram as XYDiagram).AxisX.VisualRange.MinValue;
            lAxis.WholeRange.MaxValue = (chart.Diagram as XYDiagram).AxisX.VisualRange.MaxValue;
            // Without a container, no pictures are overlaid and the chart's Tag is not changed.
            if (container != null)
            {
                // Removed first, so repeated calls on the same chart subscribe it only once.
                chart.AfterPrint -= Chart_AfterPrint;
                chart.AfterPrint += Chart_AfterPrint;
                chart.Tag = new LithInfo() { DataSource = DataSource, depth = depth, pane = lPane, axis = lAxis, container = container };
            }

            Rig lRig = DataSource.Project.Rig;
            // The air strip spans 0 to AirGap.
            if (lRig.AirGap > 0)
            {
                Strip lStrip = new Strip("", 0, lRig.AirGap);
                lStrip.AxisLabelText = SimulatorModel.Properties.Resources.Air;
                lStrip.ShowInLegend = false;
                lStrip.ShowAxisLabel = false;
                lStrip.Color = System.Drawing.Color.LightSkyBlue;
                lAxis.Strips.Add(lStrip);
            }

            // The water strip spans AirGap to RKBDepth, and only for floating rigs with a positive
            // SeaDepth.
            if (lRig._RigType?.Location == RigLocation.Floating && lRig.SeaDepth > 0)
            {
                Strip lStrip = new Strip("", DataSource.Project.Rig.AirGap, DataSource.Project.Rig.RKBDepth);
                lStrip.AxisLabelText = SimulatorModel.Properties.Resources.Water;
                lStrip.Color = System.Drawing.Color.LightSeaGreen;
                lStrip.ShowInLegend = false;
                lStrip.ShowAxisLabel = false;
                lAxis.Strips.Add(lStrip);
            }
            if (DataSource.Wellbore != null)
            {
                double lTVDDepth = 0;
                // The given depth is converted to source units, turned into a TVD, and converted
                // back by GetMeasured, so lTVDDepth can be compared with the strata's Top and
                // Bottom.
                double lDepth = UnitSystem.ToSource(depth, DomainIds.Length);
                lTVDDepth = DataSource.Wellbore.GetTVD(lDepth);
                lTVDDepth = DataSource.GetMeasured(lTVDDepth, DomainIds.Length);
                foreach (Stratum lStratum in DataSource.Project.Lithology)
                {
                    double lTop = lStratum.Top;
                    double lBottom = lStratum.Bottom;
                    // The loop stops at the first stratum whose Top is at or beyond the TVD, so
                    // any strata after it are skipped.
                    if (lTop >= lTVDDepth)
                        break;

                    // _Top and _Bottom are passed to GetMD with the source-unit depth, and the
                    // result is converted back by GetMeasured. A stratum that reaches past the TVD
                    // is cut off at the given depth.
                    lTop = DataSource.GetMeasured(DataSource.Wellbore.GetMD(lStratum._Top, lDepth), DomainIds.Length);
                    if (lBottom >= lTVDDepth)
                    {
                        lBottom = depth;
                    }
                    else
                    {
                        lBottom = DataSource.GetMeasured(DataSource.Wellbore.GetMD(lStratum._Bottom, lDepth), DomainIds.Length);
                    }
                    // Zero-height strata and strata ending at or above RKBDepth are skipped; a
                    // stratum crossing RKBDepth is clipped to start there.
                    if (lTop == lBottom || lBottom <= DataSource.Project.Rig.RKBDepth)
                        continue;
                    lTop = Math.Max(lTop, DataSource.Project.Rig.RKBDepth);
                    Strip lStrip = new Strip(lStratum.Rock != null ? lStratum.Rock.Name : SimulatorModel.Properties.Resources.Unknown, lTop, lBottom);
                    lStrip.ShowInLegend = false;
                    lStrip.ShowAxisLabel = true;
                    lStrip.AxisLabelText = lStratum.Rock != null ? lStratum.Rock.Name : SimulatorModel.Properties.Resources.Unknown;
                    // Labels over 12 characters are cut to their first 9 characters plus "...",
                    // giving 12 in all. For example, a 15-character name keeps its first 9
                    // characters.
                    if (lStrip.AxisLabelText.Length > 12)
                        lStrip.AxisLabelText = lStrip.AxisLabelText.Substring(0, 9) + "...";
                    if (lStratum.Rock != null && lStratum.Rock._Picture != null && lStratum.Rock._Picture.Count() > 0)
                    {
                        // Only rocks with picture bytes are tagged; Chart_AfterPrint draws
                        // pictures for tagged strips only.
                        lStrip.Tag = lStratum.Rock;
                    }
                    lAxis.Strips.Add(lStrip);
                }
            }
        }

        private static void Chart_AfterPrint(object sender, EventArgs e)
        {
            // The Tag must hold a LithInfo, which only AddLithology with a container stores; any
            // other Tag makes this unboxing cast throw.
            LithInfo lInfo = (LithInfo)(sender as XRChart).Tag;
            double lUnityLbl = 1.049; // На сколько надо умножить dpi, чтобы считать системную координату отвертлой
            var lRockStrips = lInfo.axis.Strips.Cast<Strip>().Where(t => t.Tag is Rock);
            var lPaneBounds = (lInfo.pane as IPane).MappingBounds.Value;
            // With no rock strips, nothing is added and the container is not moved or resized.
            if (lRockStrips.Count() == 0)
                return;
            // The container is placed over the pane's mapping bounds, scaled by lUnityLbl.
            lInfo.container.LeftF = Convert.ToSingle(lPaneBounds.Left * lUnityLbl);
            lInfo.container.TopF = Convert.ToSingle(lPaneBounds.Top * lUnityLbl);
            lInfo.container.WidthF = Convert.ToSingle(lPaneBounds.Width * lUnityLbl);
            lInfo.container.HeightF = Convert.ToSingle(lPaneBounds.Height * lUnityLbl);
            lInfo.container.BackColor = System.Drawing.Color.Transparent;
            foreach (var strip in lRockStrips)
            {
                XRPictureBox lPicture = new XRPictureBox();
                lInfo.container.Controls.Add(lPicture);
                lPicture.Sizing = ImageSizeMode.Tile;
                lPicture.LeftF = 0;
                // Positions are fractions of lInfo.depth measured from zero. With a container
                // height of 500, a depth of 2000 and a strip from 400 to 600, the picture has top
                // 100 and height 50.
                lPicture.TopF = Convert.ToSingle(lInfo.container.HeightF * ((double)strip.MinLimit.AxisValue / lInfo.depth));
                lPicture.WidthF = Convert.ToSingle(lInfo.container.WidthF);
                lPicture.HeightF = Convert.ToSingle(lInfo.container.HeightF * (((double)strip.MaxLimit.AxisValue - (double)strip.MinLimit.AxisValue) / lInfo.depth));
                // The stream is left open, since an image reads its stream for as long as it lives.
                MemoryStream lStream = new MemoryStream((strip.Tag as Rock)._Picture);
                lPicture.Image = System.Drawing.Image.FromStream(lStream);
            }
        }
        #endregion
        #region OtherChart

        public static class Chart
        {
            /// <summary>
            /// Walks up the Parent chain to the first XtraReport, and returns null if the chain
            /// ends without one.
            /// </summary>
            public static XtraReport GetReport(XRControl control)
            {
                if (control == null)
                    return null;
                if (control is XtraReport)
                    return control as XtraReport;
                else
                    return GetReport(control.Parent);
            }
            /// <summary>
            /// Gives the named secondary Y axis the colour of the named series, on its line, title
            /// and labels. An explicit LineSeriesView colour is used when it is set; otherwise the
            /// colour is the palette entry at the series' index, from a palette sized to the series
            /// count.
            /// </summary>
            public static void MatchColor(Object aChart, string aAxis, string aSeries)
            {
                if (aChart is XRChart)
                {
                    SecondaryAxisY lAxis = ((aChart as XRChart).Diagram as XYDiagram).SecondaryAxesY.GetAxisByName(aAxis);

                    Series lSeries = (aChart as XRChart).GetSeriesByName(aSeries);
                    System.Drawing.Color lColor = System.Drawing.Color.Empty;

                    if (lSeries.View is LineSeriesView && (lSeries.View as LineSeriesView).Color != System.Drawing.Color.Empty)
                    {
                        lColor = (lSeries.View as LineSeriesView).Color;
                    }
                    if (lColor == System.Drawing.Color.Empty)
                    {
                        lColor = (aChart as XRChart).GetPaletteEntries((aChart as XRChart).Series.Count)[(aChart as XRChart).Series.IndexOf(lSeries)].Color;
                    }
                    AxisLabel lLabel = lAxis.Label;
                    lAxis.Title.TextColor = lAxis.Color = lColor;
                    lLabel.TextColor = lColor;
                }
            }
            public static void SetLabelsVisibility(XRChart chart, string parameter, params string[] series)
            {
                XtraReport lReport = GetReport(chart);
                foreach (var s in series)
                {
                    // The logic is inverted: a true parameter hides the labels. The parameter must
                    // hold a bool, or the cast throws.
                    chart.GetSeriesByName(s).LabelsVisibility = (bool)lReport.Parameters[parameter].Value ? DevExpress.Utils.DefaultBoolean.False : DevExpress.Utils.DefaultBoolean.True;
                }
            }
            public static void SetPaneVisibilityBasedOnParameter(XRChart chart, string pane, string parameter)
            {
                XtraReport lReport = GetReport(chart);
                var lPane = String.IsNullOrEmpty(pane) ? (chart.Diagram as XYDiagram).DefaultPane : (chart.Diagram as XYDiagram).Panes.GetPaneByName(pane);
                // The pane is shown only while the bool parameter is true.
                lPane.Visible = (bool)lReport.Parameters[parameter].Value;
            }
        }
        #endregion
    }
}
