// Stands in for DevExpress 18.1 XtraReports.UI: controls, bands, XtraReport and a plain print engine (CreateDocument).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using DevExpress.DataAccess.ObjectBinding;
using DevExpress.Utils.Serializing;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.Parameters;

namespace DevExpress.XtraReports.UI
{
    public delegate void BindingEventHandler(object sender, BindingEventArgs e);
    public class BindingEventArgs : EventArgs { public object Value { get; set; } }

    public class XRBinding
    {
        public XRBinding(string propertyName, object dataSource, string dataMember) { PropertyName = propertyName; DataSource = dataSource; DataMember = dataMember; }
        public string PropertyName { get; set; }
        public object DataSource { get; set; }
        public string DataMember { get; set; }
    }

    public class XRControlCollection : Collection<XRControl>
    {
        readonly XRControl owner;
        public XRControlCollection(XRControl owner) { this.owner = owner; }
        public void AddRange(IEnumerable<XRControl> items) { foreach (var c in items) Add(c); }
        protected override void InsertItem(int i, XRControl c) { base.InsertItem(i, c); c.Parent = owner; }
        protected override void SetItem(int i, XRControl c) { base.SetItem(i, c); c.Parent = owner; }
        protected override void RemoveItem(int i) { this[i].Parent = null; base.RemoveItem(i); }
    }

    static class Engine
    {
        // Rows of a data source: an IEnumerable gives its items, an object one row, a Type or null none.
        internal static List<object> Rows(object d)
        {
            if (d is ObjectDataSource o) d = o.DataSource;
            return d == null || d is Type ? new List<object>() : d is IEnumerable e && !(d is string) ? e.Cast<object>().ToList() : new List<object> { d };
        }

        internal static object Path(object o, string path)
        {
            if (!string.IsNullOrEmpty(path))
                foreach (var n in path.Split('.'))
                {
                    if (o == null) return null;
                    var t = o.GetType();
                    var p = t.GetProperties().FirstOrDefault(x => x.Name == n && x.GetIndexParameters().Length == 0);
                    o = p != null ? p.GetValue(o, null) : t.GetField(n)?.GetValue(o);
                }
            return o;
        }
    }

    public class XRControl
    {
        string text = "", format = "";
        protected XRControlCollection fXRControls;
        public XRControl() { fXRControls = new XRControlCollection(this); }

        [XtraSerializableProperty] public string Name { get; set; }
        [XtraSerializableProperty] public string Text { get => text; set => text = value ?? ""; }
        [XtraSerializableProperty] public string TextFormatString { get => format; set => format = value ?? ""; }
        [XtraSerializableProperty] public string Bookmark { get; set; }
        [XtraSerializableProperty] public float LeftF { get; set; }
        [XtraSerializableProperty] public float TopF { get; set; }
        [XtraSerializableProperty] public float WidthF { get; set; }
        [XtraSerializableProperty] public float HeightF { get; set; }
        public object Tag { get; set; }
        public Color BackColor { get; set; }
        public XRControl Parent { get; internal set; }
        public XRControlCollection Controls => fXRControls;
        public List<XRBinding> DataBindings { get; } = new List<XRBinding>();

        public event PrintEventHandler BeforePrint;
        public event EventHandler AfterPrint;
        public event BindingEventHandler EvaluateBinding;

        internal virtual IEnumerable<XRControl> Kids => fXRControls;

        protected virtual void BeforeReportPrint() { foreach (var c in Kids.ToList()) c.BeforeReportPrint(); }

        // Prints this control on report r with the given current data row.
        internal virtual void Print(XtraReport r, object row)
        {
            var pe = new PrintEventArgs();
            BeforePrint?.Invoke(this, pe);
            if (pe.Cancel) return;
            foreach (var b in DataBindings.ToList())
            {
                var e = new BindingEventArgs { Value = Engine.Path(b.DataSource == null || b.DataSource is ObjectDataSource ? row : b.DataSource, b.DataMember) };
                EvaluateBinding?.Invoke(this, e);
                SetValue(b.PropertyName, e.Value);
            }
            if (Text != "") r.Page.Texts.Add(Text);
            if (!string.IsNullOrEmpty(Bookmark)) r.PrintingSystem.Document.BookmarkNodes.Add(new BookmarkNode(Bookmark));
            PrintKids(r, row);
            AfterPrint?.Invoke(this, EventArgs.Empty);
        }

        internal virtual void PrintKids(XtraReport r, object row) { foreach (var c in Kids.ToList()) c.Print(r, row); }

        void SetValue(string n, object v)
        {
            if (n == "Text") { Text = TextFormatString != "" ? string.Format(TextFormatString, v) : Convert.ToString(v); return; }
            var p = GetType().GetProperty(n);
            if (p != null) p.SetValue(this, v == null || p.PropertyType.IsInstanceOfType(v) ? v : Convert.ChangeType(v, Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType), null);
        }

        internal XRControl Find(string n, bool deep)
        {
            foreach (var c in Kids)
            {
                if (c.Name == n) return c;
                var f = deep ? c.Find(n, true) : null;
                if (f != null) return f;
            }
            return null;
        }
    }

    public class XRLabel : XRControl { }
    public class XRTableCell : XRControl { }
    public class XRTableRow : XRControl { public List<XRTableCell> Cells => Controls.OfType<XRTableCell>().ToList(); }
    public class XRTable : XRControl { public List<XRTableRow> Rows => Controls.OfType<XRTableRow>().ToList(); }
    public class XRPanel : XRControl { }
    public class XRPictureBox : XRControl
    {
        [XtraSerializableProperty] public ImageSizeMode Sizing { get; set; }
        public Image Image { get; set; }
    }

    public class XRSubreport : XRControl
    {
        public XtraReport ReportSource { get; set; }
        [XtraSerializableProperty] public string ReportSourceUrl { get; set; }

        /// <summary>
        /// This stub ignores ReportSourceUrl and prints only a ReportSource set in code. DevExpress
        /// instead loads the subreport from that URL when no ReportSource is set.
        /// </summary>
        internal override void PrintKids(XtraReport r, object row)
        {
            var s = ReportSource;
            if (s != null)
            {
                s.MasterReport = r;
                s.Run();
                r.Pages.AddRange(s.Pages);
                r.PrintingSystem.Document.BookmarkNodes.AddRange(s.PrintingSystem.Document.BookmarkNodes);
            }
            base.PrintKids(r, row);
        }
    }

    public class Band : XRControl
    {
        public List<SubBand> SubBands { get; } = new List<SubBand>();
        internal override IEnumerable<XRControl> Kids => fXRControls.Concat(SubBands);
    }
    public class SubBand : Band { }
    public class TopMarginBand : Band { }
    public class DetailBand : Band { }
    public class BottomMarginBand : Band { }

    public class DetailReportBand : Band
    {
        object current;
        [XtraSerializableProperty] public string DataMember { get; set; }
        public object GetCurrentRow() => current;

        // Child bands print once per item of the DataMember collection on the master row.
        internal override void PrintKids(XtraReport r, object row)
        {
            foreach (var i in Engine.Rows(Engine.Path(row, DataMember))) { current = i; base.PrintKids(r, i); }
            current = null;
        }
    }

    public class XtraReport : XRControl, ISupportInitialize
    {
        public object DataSource { get; set; }
        public event EventHandler DataSourceDemanded;
        public XRControlCollection Bands => fXRControls;
        [XtraSerializableProperty] public string Version { get; set; }
        [XtraSerializableProperty] public string DisplayName { get; set; }
        public ParameterCollection Parameters { get; } = new ParameterCollection();
        public List<object> ComponentStorage { get; } = new List<object>();
        public XtraReport MasterReport { get; set; }
        public PageList Pages { get; } = new PageList();
        public PrintingSystem PrintingSystem { get; } = new PrintingSystem();

        internal Page Page { get { if (Pages.Count == 0) Pages.Add(new Page()); return Pages.Last(); } }

        public void BeginInit() { }
        public void EndInit() { }
        /// <summary>
        /// The body is empty in this stub, unlike DevExpress, where FillDataSource fills the
        /// report's data source.
        /// </summary>
        public void FillDataSource() { }
        public XRControl FindControl(string name, bool deep) => Find(name, deep);

        public void CreateDocument()
        {
            DataSourceDemanded?.Invoke(this, EventArgs.Empty);
            var infos = Parameters.Where(p => p.Visible).Select(p => new ParameterInfo(p)).ToList();
            RaiseParametersRequestBeforeShow(infos);
            OnParametersRequestSubmit(new ParametersRequestEventArgs(infos));
            Run();
        }

        internal void Run()
        {
            BeforeReportPrint();
            Pages.Clear();
            PrintingSystem.Document.BookmarkNodes.Clear();
            Pages.Add(new Page());
            Print(this, null);
        }

        internal override void PrintKids(XtraReport r, object row)
        {
            var rows = Engine.Rows(DataSource);
            foreach (var b in Kids.ToList())
                if (b is DetailBand) foreach (var x in rows) b.Print(this, x);
                else b.Print(this, rows.FirstOrDefault());
        }

        protected virtual void RaiseParametersRequestBeforeShow(IList<ParameterInfo> infos) => OnParametersRequestBeforeShow(new ParametersRequestEventArgs(infos));
        protected virtual void OnParametersRequestBeforeShow(ParametersRequestEventArgs e) { }
        protected virtual void OnParametersRequestSubmit(ParametersRequestEventArgs e) { }

        /// <summary>
        /// In this stub, the file has the element scheme built by Layout.Save: T, P, B, C, S, Param
        /// and DS. It is not the XML that the DevExpress layout serializer writes, so layout files
        /// do not carry over between the two.
        /// </summary>
        public void SaveLayoutToXml(string path) => Layout.Save(this).Save(path);
        public static XtraReport FromFile(string path) => (XtraReport)Layout.Load(System.Xml.Linq.XDocument.Load(path).Root, typeof(XtraReport));
    }
}
