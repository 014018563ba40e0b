// Stand-in for DevExpress.Xpf.Bars, Ribbon and Editors.Settings.
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using DevExpress.Xpf.Bars;

namespace DevExpress.Xpf.Editors.Settings
{
    public class BaseEditSettings : DependencyObject { }
    public class ComboBoxEditSettings : BaseEditSettings
    {
        public static readonly DependencyProperty ItemsSourceProperty = Dp.Of<ComboBoxEditSettings>(nameof(ItemsSource));
        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
    }
}

namespace DevExpress.Xpf.Bars
{
    public class BarItem : FrameworkContentElement
    {
        public static readonly DependencyProperty ContentProperty = Dp.Of<BarItem>(nameof(Content));
        public static readonly DependencyProperty CommandProperty = Dp.Of<BarItem>(nameof(Command));
        public object Content { get => GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
    }
    public class BarButtonItem : BarItem { }
    public class BarEditItem : BarItem
    {
        public static readonly DependencyProperty EditValueProperty = Dp.Of<BarEditItem>(nameof(EditValue), twoWay: true);
        public object EditValue { get => GetValue(EditValueProperty); set => SetValue(EditValueProperty, value); }
        /// <summary>
        /// EditWidth and EditSettings are plain properties in this stub, so a XAML binding on them
        /// fails, while DevExpress registers both as dependency properties.
        /// </summary>
        public double EditWidth { get; set; }
        public Editors.Settings.BaseEditSettings EditSettings { get; set; }
    }
    [ContentProperty(nameof(Element))]
    public class InsertAction { public string ContainerName { get; set; } public object Element { get; set; } }
}

namespace DevExpress.Xpf.Ribbon
{
    [ContentProperty(nameof(Items))]
    public class RibbonPageGroup : FrameworkContentElement
    {
        public string Caption { get; set; }
        public ObservableCollection<BarItem> Items { get; } = new();
    }
}
