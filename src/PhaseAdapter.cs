using DevExpress.XtraCharts;

namespace ReportDesigner
{
    public partial class PhaseAdapter
    {
        /// <summary>
        /// Tags the series with this adapter, so AddTrippingPhases and AddDisplacementPhases find it
        /// again, and gives it one bar from Value1 to Value2 at Argument, Width wide.
        /// </summary>
        private void Bind(Series series)
        {
            series.Tag = this;
            series.Name = Name;
            (series.View as BarSeriesView).BarWidth = Width;
            series.Points.Add(new SeriesPoint(Argument, Value1, Value2) { ToolTipHint = Description });
        }
    }
}
