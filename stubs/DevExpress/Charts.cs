// Stands in for DevExpress 18.1 XtraCharts and XRChart: charts as data containers (series, views, diagram, axes, strips, palette).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using DevExpress.Charts.Native;
using DevExpress.Utils;
using DevExpress.XtraReports.UI;

namespace DevExpress.XtraCharts
{
    /// <summary>
    /// Clone here copies field references only, so a cloned axis, pane or strip shares its
    /// collections and limits with the original, while DevExpress's Clone gives an independent
    /// copy.
    /// </summary>
    public class ChartElement { public virtual ChartElement Clone() => (ChartElement)MemberwiseClone(); }

    public enum ViewType { Bar, Line, RangeArea }

    public class SeriesPoint
    {
        public SeriesPoint(object argument, params double[] values) { Argument = argument; Values = values ?? new double[0]; }
        public object Argument { get; set; }
        public double[] Values { get; set; }
        public string ToolTipHint { get; set; }
    }
    public class SeriesPointCollection : Collection<SeriesPoint> { }

    public class Series : ChartElement, ISeries
    {
        public Series() { View = new BarSeriesView(); }
        public Series(string name, ViewType viewType)
        {
            Name = name;
            View = viewType == ViewType.RangeArea ? new RangeAreaSeriesView() : viewType == ViewType.Line ? new LineSeriesView() : (SeriesViewBase)new BarSeriesView();
        }
        public string Name { get; set; } = "";
        public SeriesViewBase View { get; set; }
        public SeriesPointCollection Points { get; private set; } = new SeriesPointCollection();
        public object Tag { get; set; }
        public bool Visible { get; set; } = true;
        public bool ShowInLegend { get; set; } = true;
        public string CrosshairLabelPattern { get; set; }
        public string LegendTextPattern { get; set; }
        public string LegendText { get; set; }
        public DefaultBoolean LabelsVisibility { get; set; } = DefaultBoolean.Default;

        // One point per item; argument and values are read by member name.
        public void BindToData(object dataSource, string argumentMember, params string[] valueMembers)
        {
            Points.Clear();
            foreach (var i in Engine.Rows(dataSource))
                Points.Add(new SeriesPoint(Engine.Path(i, argumentMember), valueMembers.Select(m => Convert.ToDouble(Engine.Path(i, m))).ToArray()));
        }

        public override ChartElement Clone()
        {
            var s = (Series)base.Clone();
            s.Tag = null;
            s.View = View?.Clone() as SeriesViewBase;
            s.Points = new SeriesPointCollection();
            foreach (var p in Points) s.Points.Add(new SeriesPoint(p.Argument, (double[])p.Values.Clone()) { ToolTipHint = p.ToolTipHint });
            return s;
        }
    }

    public class SeriesCollection : Collection<Series>
    {
        public Series this[string name] => this.FirstOrDefault(s => s.Name == name);
    }

    public class SeriesViewBase : ChartElement { public Color Color { get; set; } }
    public class BarSeriesView : SeriesViewBase
    {
        public Axis2D AxisY { get; set; }
        public XYDiagramPaneBase Pane { get; set; }
        public double BarWidth { get; set; } = 0.6;
    }
    public class RangeAreaSeriesView : SeriesViewBase
    {
        public int Transparency { get; set; }
        public DefaultBoolean Marker1Visibility { get; set; } = DefaultBoolean.Default;
        public DefaultBoolean Marker2Visibility { get; set; } = DefaultBoolean.Default;
    }
    public class LineSeriesView : SeriesViewBase { }

    public enum PaletteScaleMode { Repeat, Extrapolate }
    public class PaletteEntry
    {
        public PaletteEntry(Color color, Color color2) { Color = color; Color2 = color2; }
        public Color Color { get; set; }
        public Color Color2 { get; set; }
    }
    public class Palette
    {
        readonly PaletteEntry[] entries;
        public Palette(string name, PaletteScaleMode mode, PaletteEntry[] entries) { Name = name; ScaleMode = mode; this.entries = entries; }
        public string Name { get; }
        public PaletteScaleMode ScaleMode { get; }
        public int Count => entries.Length;
        public PaletteEntry this[int i] => entries[i];
    }

    public class ChartTitle { public string[] Lines { get; set; } = new string[0]; }
    public class ChartTitleCollection : Collection<ChartTitle> { }

    public abstract class Diagram : ChartElement { }

    public class XYDiagramPaneBase : ChartElement, IPane
    {
        public string Name { get; set; }
        public bool Visible { get; set; } = true;
        public GRect2D? MappingBounds { get; set; }
    }
    public class XYDiagramPane : XYDiagramPaneBase { }
    public class XYDiagramPaneCollection : Collection<XYDiagramPane>
    {
        public XYDiagramPane GetPaneByName(string name) => this.FirstOrDefault(p => p.Name == name);
    }

    public class XYDiagram2D : Diagram
    {
        public XYDiagramPane DefaultPane { get; } = new XYDiagramPane { Name = "Default Pane" };
        public XYDiagramPaneCollection Panes { get; } = new XYDiagramPaneCollection();
    }

    public class XYDiagram : XYDiagram2D
    {
        public AxisX AxisX { get; } = new AxisX { Name = "Primary AxisX" };
        public AxisY AxisY { get; } = new AxisY { Name = "Primary AxisY" };
        public SecondaryAxisXCollection SecondaryAxesX { get; } = new SecondaryAxisXCollection();
        public SecondaryAxisYCollection SecondaryAxesY { get; } = new SecondaryAxisYCollection();
        public IEnumerable<Axis2D> GetAllAxesY() => new Axis2D[] { AxisY }.Concat(SecondaryAxesY);
    }

    public class AxisTitle { public string Text { get; set; } = ""; public Color TextColor { get; set; } }
    public class AxisLabel { public Color TextColor { get; set; } }

    public class AxisRangeBase
    {
        /// <summary>
        /// Nothing computes ranges from data in this stub, so an automatic range keeps MinValue and
        /// MaxValue at 0.0, while DevExpress derives them from the series.
        /// </summary>
        public bool Auto { get; set; } = true;
        public object MinValue { get; set; } = 0.0;
        public object MaxValue { get; set; } = 0.0;
        public void SetMinMaxValues(object min, object max) { MinValue = min; MaxValue = max; Auto = false; }
    }
    public class WholeAxisRange : AxisRangeBase { }
    public class VisualAxisRange : AxisRangeBase { }

    public class Axis2D : ChartElement
    {
        public string Name { get; set; } = "";
        public AxisTitle Title { get; } = new AxisTitle();
        public AxisLabel Label { get; } = new AxisLabel();
        public Color Color { get; set; }
        public StripCollection Strips { get; } = new StripCollection();
        public ConstantLineCollection ConstantLines { get; } = new ConstantLineCollection();
        public WholeAxisRange WholeRange { get; } = new WholeAxisRange();
        public VisualAxisRange VisualRange { get; } = new VisualAxisRange();
    }
    public class Axis : Axis2D { }
    public class AxisXBase : Axis { }
    public class AxisYBase : Axis { }
    public class AxisX : AxisXBase { }
    public class AxisY : AxisYBase { }
    public class SecondaryAxisX : AxisXBase { public SecondaryAxisX(string name = "") { Name = name; } }
    public class SecondaryAxisY : AxisYBase { public SecondaryAxisY(string name = "") { Name = name; } }
    public class SecondaryAxisXCollection : Collection<SecondaryAxisX>
    {
        public SecondaryAxisX GetAxisByName(string name) => this.FirstOrDefault(a => a.Name == name);
    }
    public class SecondaryAxisYCollection : Collection<SecondaryAxisY>
    {
        public SecondaryAxisY GetAxisByName(string name) => this.FirstOrDefault(a => a.Name == name);
    }

    public class StripLimit
    {
        readonly Strip owner;
        readonly bool min;
        object value;
        internal StripLimit(Strip owner, bool min, object v) { this.owner = owner; this.min = min; value = v; }
        public object AxisValue
        {
            get => value;
            set
            {
                var other = min ? owner.MaxLimit : owner.MinLimit;
                if (other != null && Strip.Wrong(min ? value : other.value, min ? other.value : value))
                    throw new ArgumentException(min ? "The minimum limit of a strip can't be above its maximum." : "The maximum limit of a strip can't be below its minimum.");
                this.value = value;
            }
        }
        public double Value => Convert.ToDouble(AxisValue);
    }

    public class Strip : ChartElement
    {
        public Strip() : this("", 0.0, 1.0) { }
        public Strip(string name, object min, object max)
        {
            if (Wrong(min, max)) throw new ArgumentException("The minimum limit of a strip can't be above its maximum.");
            Name = name;
            MinLimit = new StripLimit(this, true, min);
            MaxLimit = new StripLimit(this, false, max);
        }
        public string Name { get; set; }
        public StripLimit MinLimit { get; }
        public StripLimit MaxLimit { get; }
        public string LegendText { get; set; } = "";
        public string AxisLabelText { get; set; } = "";
        public bool ShowInLegend { get; set; } = true;
        public bool ShowAxisLabel { get; set; }
        public Color Color { get; set; }
        public object Tag { get; set; }

        // True when both limits are numbers and the minimum is above the maximum.
        internal static bool Wrong(object min, object max)
        {
            try { return min != null && max != null && Convert.ToDouble(min) > Convert.ToDouble(max); }
            catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException) { return false; }
        }
    }
    public class StripCollection : Collection<Strip> { }

    public class ConstantLineTitle { public string Text { get; set; } = ""; }
    public class ConstantLine : ChartElement { public ConstantLineTitle Title { get; } = new ConstantLineTitle(); }
    public class ConstantLineCollection : Collection<ConstantLine> { }
}

namespace DevExpress.XtraReports.UI
{
    using DevExpress.XtraCharts;

    public class XRChart : XRControl
    {
        static readonly Color[] palette = { Color.SteelBlue, Color.IndianRed, Color.OliveDrab, Color.Goldenrod, Color.MediumPurple, Color.Teal, Color.Chocolate, Color.SlateGray };
        public SeriesCollection Series { get; } = new SeriesCollection();
        public ChartTitleCollection Titles { get; } = new ChartTitleCollection();
        public Diagram Diagram { get; set; } = new XYDiagram();
        public Series GetSeriesByName(string name) => Series[name];
        /// <summary>
        /// Colours come from a fixed list of eight that repeats, with Color2 equal to Color: a
        /// count of 10 gives the eight, then SteelBlue and IndianRed, and a negative count gives
        /// none. DevExpress takes the entries from the chart's palette.
        /// </summary>
        public PaletteEntry[] GetPaletteEntries(int count) => Enumerable.Range(0, Math.Max(count, 0)).Select(i => new PaletteEntry(palette[i % palette.Length], palette[i % palette.Length])).ToArray();

        // When the chart prints, its panes are mapped onto the chart's size.
        internal override void PrintKids(XtraReport r, object row)
        {
            // Every pane, the default one and hidden ones included, gets the whole chart area
            // here, while DevExpress lays out the visible panes so each gets its own part.
            if (Diagram is XYDiagram2D d)
                foreach (var p in d.Panes.Cast<XYDiagramPaneBase>().Concat(new[] { d.DefaultPane }))
                    p.MappingBounds = new GRect2D(0, 0, (int)WidthF, (int)HeightF);
            base.PrintKids(r, row);
        }
    }
}
