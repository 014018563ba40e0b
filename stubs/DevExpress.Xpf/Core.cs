// Stand-in for DevExpress.Xpf.Core and Docking: XAML namespaces, windows, helpers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;

[assembly: XmlnsDefinition(Xmlns.Uri + "core", "DevExpress.Xpf.Core")]
[assembly: XmlnsDefinition(Xmlns.Uri + "bars", "DevExpress.Xpf.Bars")]
[assembly: XmlnsDefinition(Xmlns.Uri + "ribbon", "DevExpress.Xpf.Ribbon")]
[assembly: XmlnsDefinition(Xmlns.Uri + "editors", "DevExpress.Xpf.Editors.Settings")]
[assembly: XmlnsDefinition(Xmlns.Uri + "reports/userdesigner", "DevExpress.Xpf.Reports.UserDesigner")]
[assembly: XmlnsDefinition(Xmlns.Uri + "grid", "DevExpress.Xpf.Grid")]
[assembly: XmlnsDefinition(Xmlns.Uri + "printing", "DevExpress.Xpf.Printing")]
static class Xmlns { internal const string Uri = "http://schemas.devexpress.com/winfx/2008/xaml/"; }
static class Dp
{
    internal static DependencyProperty Of<T>(string name, PropertyChangedCallback changed = null, bool twoWay = false) =>
        DependencyProperty.Register(name, typeof(object), typeof(T), new FrameworkPropertyMetadata(null, twoWay ? FrameworkPropertyMetadataOptions.BindsTwoWayByDefault : 0, changed));
}

namespace DevExpress.Xpf.Core
{
    public class DXWindow : Window { }
    public class ThemedWindow : Window { }
    /// <summary>
    /// Here setting these only stores the values; DevExpress applies ApplicationThemeName as the
    /// application's theme.
    /// </summary>
    public static class ApplicationThemeHelper { public static bool UseLegacyDefaultTheme { get; set; } public static string ApplicationThemeName { get; set; } }
    public class ImageSelectorExtension : MarkupExtension
    {
        public Uri Source { get; set; }
        public Uri SvgSource { get; set; }
        /// <summary>
        /// SvgSource is ignored here, while DevExpress can supply the SVG image.
        /// </summary>
        public override object ProvideValue(IServiceProvider provider) => Source == null ? null : new BitmapImage(Source);
    }
}

namespace DevExpress.Xpf.Core.Native
{
    public static class LayoutTreeHelper
    {
        public static IEnumerable<DependencyObject> GetVisualChildren(DependencyObject parent) =>
            Enumerable.Range(0, parent is Visual ? VisualTreeHelper.GetChildrenCount(parent) : 0)
                .Select(i => VisualTreeHelper.GetChild(parent, i)).SelectMany(c => new[] { c }.Concat(GetVisualChildren(c)));
    }
    public static class LayoutHelper
    {
        public static FrameworkElement FindElementByType(FrameworkElement root, Type type) =>
            new[] { root }.Concat(LayoutTreeHelper.GetVisualChildren(root)).OfType<FrameworkElement>().FirstOrDefault(type.IsInstanceOfType);
    }
    public static class AssemblyHelper
    {
        public static Uri GetResourceUri(Assembly assembly, string path)
        {
            _ = System.IO.Packaging.PackUriHelper.UriSchemePack; // registers pack://
            return new Uri($"pack://application:,,,/{assembly.GetName().Name};component/{path.TrimStart('/')}");
        }
    }
}

namespace DevExpress.Xpf.Docking
{
    public class DockLayoutManager : System.Windows.Controls.Control { }
    public static class DockLayoutManagerExtension
    {
        /// <summary>
        /// This stub searches only the loaded visual tree, so an item not yet shown gives null,
        /// while DevExpress's GetItem looks among the manager's layout items.
        /// </summary>
        public static FrameworkElement GetItem(this DockLayoutManager manager, string name) =>
            Core.Native.LayoutTreeHelper.GetVisualChildren(manager).OfType<FrameworkElement>().FirstOrDefault(e => e.Name == name);
    }
}
