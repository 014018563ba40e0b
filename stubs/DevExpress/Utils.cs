// Stands in for DevExpress 18.1 Utils, Export, Data.Filtering, XtraReports expressions/localization, DataAccess.ObjectBinding and Charts.Native.
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.Utils { public enum DefaultBoolean { True, False, Default } }

namespace DevExpress.Utils.Serializing
{
    [AttributeUsage(AttributeTargets.Property)]
    public class XtraSerializablePropertyAttribute : Attribute { }
}

namespace DevExpress.XtraReports.Localization { public enum ReportStringId { Design_CategoryData } }

namespace DevExpress.XtraReports
{
    public class SRCategoryAttribute : CategoryAttribute
    {
        /// <summary>
        /// The category text is the id's enum member name in this stub, while the library shows a
        /// localized string for the id.
        /// </summary>
        public SRCategoryAttribute(Localization.ReportStringId id) : base(id.ToString()) { }
    }
}

namespace DevExpress.Export
{
    public enum ExportType { WYSIWYG, DataAware }
    public static class ExportSettings { public static ExportType DefaultExportType { get; set; } }
}

namespace DevExpress.Data.Filtering
{
    public interface ICustomFunctionOperator
    {
        string Name { get; }
        object Evaluate(params object[] operands);
    }
}

namespace DevExpress.XtraReports.Expressions
{
    using DevExpress.Data.Filtering;
    public static class CustomFunctions
    {
        static readonly Dictionary<string, ICustomFunctionOperator> all = new Dictionary<string, ICustomFunctionOperator>();
        public static void Register(ICustomFunctionOperator f) { lock (all) all[f.Name] = f; }
        public static ICustomFunctionOperator Find(string name) { lock (all) return name != null && all.TryGetValue(name, out var f) ? f : null; }
    }
}

namespace DevExpress.DataAccess.ObjectBinding
{
    /// <summary>
    /// Only DataSource and Name exist in this stub; the library class also has DataMember and
    /// Constructor settings.
    /// </summary>
    public class ObjectDataSource
    {
        public object DataSource { get; set; }
        public string Name { get; set; }
    }
}

namespace DevExpress.Charts.Native
{
    public interface ISeries { }
    public interface IPane { GRect2D? MappingBounds { get; } }
    public struct GRect2D
    {
        public GRect2D(int left, int top, int width, int height) { Left = left; Top = top; Width = width; Height = height; }
        public int Left { get; }
        public int Top { get; }
        public int Width { get; }
        public int Height { get; }
    }
}
