// Stands in for the DevExpress 18.1 .repx layout serializer: a plain XML layout (System.Xml.Linq) of a report and its controls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Serialization;
using DevExpress.DataAccess.ObjectBinding;
using DevExpress.Utils.Serializing;
using DevExpress.XtraReports.Parameters;

namespace DevExpress.XtraReports.UI
{
    static class Layout
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        static string Aqn(Type t) => t.FullName + ", " + t.Assembly.GetName().Name;

        internal static Type FindType(string n)
        {
            if (string.IsNullOrEmpty(n)) return null;
            Type t = null;
            try
            {
                t = Type.GetType(n) ?? Type.GetType(n, a => AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(x => x.GetName().Name == a.Name), null);
            }
            catch { }
            var s = n.Split(',')[0].Trim();
            return t ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(s)).FirstOrDefault(x => x != null);
        }

        static bool Simple(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime);

        // A simple value goes to attribute V, any other through XmlSerializer as the only child.
        static XElement Val(string tag, Type t, object v)
        {
            var e = new XElement(tag);
            if (Simple(t)) e.SetAttributeValue("V", Convert.ToString(v, Inv));
            else
            {
                var d = new XDocument();
                using (var w = d.CreateWriter()) new XmlSerializer(t).Serialize(w, v);
                e.Add(d.Root);
            }
            return e;
        }

        static object Get(XElement e, Type t)
        {
            var v = (string)e.Attribute("V");
            if (v != null) return t.IsEnum ? Enum.Parse(t, v) : Convert.ChangeType(v, t, Inv);
            var x = e.Elements().FirstOrDefault();
            if (x == null) return null;
            using (var r = x.CreateReader()) return new XmlSerializer(t).Deserialize(r);
        }

        /// <summary>
        /// Only read-write, non-indexed properties marked XtraSerializableProperty are written
        /// here; DevExpress layouts also store read-only collection and content properties that
        /// carry that attribute.
        /// </summary>
        static IEnumerable<PropertyInfo> Props(Type t) => t.GetProperties().Where(p => Attribute.IsDefined(p, typeof(XtraSerializablePropertyAttribute)) && p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0);

        internal static XElement Save(XRControl c, string tag = "Report")
        {
            var e = new XElement(tag, new XAttribute("T", Aqn(c.GetType())));
            foreach (var p in Props(c.GetType()))
            {
                var v = p.GetValue(c, null);
                if (v != null) { var x = Val("P", p.PropertyType, v); x.SetAttributeValue("N", p.Name); e.Add(x); }
            }
            // A binding keeps just its property name and data member here; the format string that
            // DevExpress layouts write for each binding is not saved.
            foreach (var b in c.DataBindings) e.Add(new XElement("B", new XAttribute("P", b.PropertyName), new XAttribute("M", b.DataMember ?? "")));
            if (c is XtraReport r)
            {
                foreach (var p in r.Parameters)
                {
                    var v = p.Value;
                    var x = v == null ? new XElement("Param") : Val("Param", v.GetType(), v);
                    x.SetAttributeValue("N", p.Name);
                    x.SetAttributeValue("D", p.Description);
                    x.SetAttributeValue("Vis", p.Visible);
                    if (v != null) x.SetAttributeValue("T", Aqn(v.GetType()));
                    e.Add(x);
                }
                // An ObjectDataSource is the only data source kept, as its name and type;
                // DevExpress layouts also store other data source components.
                if (r.DataSource is ObjectDataSource o)
                {
                    var ty = o.DataSource as Type ?? o.DataSource?.GetType();
                    e.Add(new XElement("DS", new XAttribute("N", o.Name ?? ""), ty == null ? null : new XAttribute("T", Aqn(ty))));
                }
            }
            foreach (var k in c.Controls) e.Add(Save(k, "C"));
            if (c is Band band) foreach (var s in band.SubBands) e.Add(Save(s, "S"));
            return e;
        }

        internal static XRControl Load(XElement e, Type fallback)
        {
            var c = (XRControl)Activator.CreateInstance(FindType((string)e.Attribute("T")) ?? fallback, true);
            var r = c as XtraReport;
            r?.BeginInit();
            r?.Parameters.Clear();
            c.Controls.Clear();
            (c as Band)?.SubBands.Clear();
            foreach (var x in e.Elements())
                switch (x.Name.LocalName)
                {
                    case "P":
                        var p = Props(c.GetType()).FirstOrDefault(i => i.Name == (string)x.Attribute("N"));
                        p?.SetValue(c, Get(x, p.PropertyType), null);
                        break;
                    case "B": c.DataBindings.Add(new XRBinding((string)x.Attribute("P"), null, (string)x.Attribute("M"))); break;
                    case "C": c.Controls.Add(Load(x, typeof(XRControl))); break;
                    case "S": (c as Band)?.SubBands.Add((SubBand)Load(x, typeof(SubBand))); break;
                    case "Param":
                        var t = FindType((string)x.Attribute("T"));
                        r.Parameters.Add(new Parameter { Name = (string)x.Attribute("N"), Description = (string)x.Attribute("D"), Visible = (bool)x.Attribute("Vis"), Value = t == null ? null : Get(x, t) });
                        break;
                    case "DS":
                        var o = new ObjectDataSource { Name = (string)x.Attribute("N"), DataSource = FindType((string)x.Attribute("T")) };
                        r.ComponentStorage.Add(o);
                        r.DataSource = o;
                        break;
                }
            r?.EndInit();
            return c;
        }
    }
}
