/*
 * Turns simulator phases into chart bars and binds data into DevExpress report charts.
 * PhaseAdapter places each tripping or pumping mode on the X axis by its centre and width, with
 * the mode's velocity or flow rate as the bar's height, then hands itself to Bind. ChartExt adds
 * chart helpers: binding series to data, building step-shaped area data, sizing strips and axes to
 * fit, and colouring a secondary Y axis to match its series.
 */
using DevExpress.XtraCharts;
using DevExpress.XtraReports.UI;
using ReportDesigner;
using SimulatorModel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace ReportDesigner
{
    public partial class PhaseAdapter
    {
        public PhaseAdapter(Series series, BaseTrippingMode dataSource)
        {
            // The bar is centred halfway between Top and Bottom. For example, Top 100 and Bottom
            // 300 give Argument 200 and Width 200.
            Argument = dataSource.Top + (dataSource.Bottom - dataSource.Top) / 2;
            Width = dataSource.Bottom - dataSource.Top;
            Value1 = 0;
            Value2 = dataSource.Velocity;
            // Each "x" in the label becomes a line break, so the name can wrap onto several lines.
            Name = dataSource.ToString().Replace("x", "\n");
            Description = dataSource.ToString();
            Bind(series);
        }

        public PhaseAdapter(Series series, BasePumpingMode dataSource)
        {
            // Pumping modes sit one after another along the volume axis. The start of this bar is
            // the sum of the volumes of the modes ahead of it in the owner list, found by
            // reference. If this mode is not in the list, every volume is summed.
            var lVolume = (dataSource.GetOwnerList() as IEnumerable<BasePumpingMode>).TakeWhile(t => !object.ReferenceEquals(t, dataSource)).Sum(t => t.VolumeToBePumped);

            // For example, earlier volumes of 10 and 20 and this mode's 30 give Argument 45 and
            // Width 30.
            Argument = lVolume + dataSource.VolumeToBePumped / 2;
            Width = dataSource.VolumeToBePumped;
            Value1 = 0;
            Value2 = dataSource.FlowRate;
            Name = dataSource.ToString();
            Description = dataSource.ToString();
            Bind(series);
        }

        public double Argument { get; set; }
        public double Value1 { get; set; }
        public double Value2 { get; set; }
        public double Width { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }

    public static class ChartExt
    {
        public static void BindSeries(this XRChart aChart, string aSeries, object aDataSource, string aArgument, params string[] aValue)
        {
            aChart.Series[aSeries].BindToData(aDataSource, aArgument, aValue);
        }

        /// <summary>
        /// Builds a step line: each item adds two points with its value, one at the previous
        /// argument and one at its own argument. For example, a start of 0 and items (10, 5) and
        /// (25, 7) give (0,5), (10,5), (10,7), (25,7). An empty source binds nothing, so the series
        /// keeps whatever it had.
        /// </summary>
        public static void BindAreaSeries<T>(this XRChart aChart, string aSeries, IEnumerable<T> aDataSource, double aInitialArgument, Func<T, double> aArgument, Func<T, double> aValue)
        {
            if (aDataSource.Count() > 0)
            {
                var lSource = new KeyValuePair<double, double>[aDataSource.Count() * 2];

                var lIndex = 0;

                foreach (var lItem in aDataSource)
                {
                    lSource[lIndex] = new KeyValuePair<double, double>(aInitialArgument, aValue(lItem));

                    // The argument is carried forward, so the next item's step starts where this
                    // one ends.
                    aInitialArgument = aArgument(lItem);

                    lSource[lIndex + 1] = new KeyValuePair<double, double>(aInitialArgument, aValue(lItem));
                    lIndex += 2;
                }

                aChart.BindSeries(aSeries, lSource, "Key", "Value");
            }
        }

        public static void SetMinMaxLimit(this Strip aStrip, double aMin, double aMax)
        {
            // The maximum is raised first, so the new minimum is never above the old maximum while
            // it is set.
            aStrip.MaxLimit.AxisValue = double.MaxValue;
            aStrip.MinLimit.AxisValue = Math.Min(aMin, aMax);
            aStrip.MaxLimit.AxisValue = Math.Max(aMin, aMax);
        }

        public static void MakeStripsVisible(this Axis2D aAxis)
        {
            // Enumerable.Min and Max throw on an empty sequence, so the axis needs at least one
            // strip.
            var lMin = aAxis.Strips.Min(t => t.MinLimit.Value);
            var lMax = aAxis.Strips.Max(t => t.MaxLimit.Value);

            // The axis range only grows: it is widened to cover every strip and never narrowed.
            aAxis.WholeRange.SetMinMaxValues(Math.Min((double)aAxis.WholeRange.MinValue, lMin), Math.Max((double)aAxis.WholeRange.MaxValue, lMax));
        }

        public static Axis2D GetAxisY(this XRChart aChart, string aName)
        {
            // Returns the first Y axis with this exact name, or null if none matches.
            return (aChart.Diagram as XYDiagram).GetAllAxesY().FirstOrDefault(t => t.Name.Equals(aName));
        }

        public static Color GetPaletteColor(this XRChart aChart, string aSeries)
        {
            // The palette is asked for one entry per series, and the series' position picks its
            // colour.
            return aChart.GetPaletteEntries(aChart.Series.Count)[aChart.Series.IndexOf(aChart.GetSeriesByName(aSeries))].Color;
        }

        public static void MatchColor(this XRChart aChart, string aAxis, string aSeries)
        {
            // Only secondary Y axes are searched here. The axis line, title and labels all take
            // the series' colour.
            var lAxisY = (aChart.Diagram as XYDiagram).SecondaryAxesY.GetAxisByName(aAxis);
            var lSeries = aChart.GetSeriesByName(aSeries);
            var palette = aChart.GetPaletteEntries(aChart.Series.Count);
            var lLabel = lAxisY.Label;
            Color lColor;

            lAxisY.Title.TextColor = lAxisY.Color = lColor = palette[aChart.Series.IndexOf(lSeries)].Color;
            lLabel.TextColor = lColor;
        }
    }
}
