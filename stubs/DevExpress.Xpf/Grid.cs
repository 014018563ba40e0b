// Stand-in for DevExpress.Xpf.Grid: grid and tree list controls, columns and views.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DevExpress.Xpf.Grid;

public enum AutoGenerateColumnsMode { None, AddNew }
public class ItemChangedEventArgs : EventArgs { public object OldItem { get; set; } public object NewItem { get; set; } }
public class SelectedItemChangedEventArgs : ItemChangedEventArgs { }
public class CurrentItemChangedEventArgs : ItemChangedEventArgs { }
public delegate void SelectedItemChangedEventHandler(object sender, SelectedItemChangedEventArgs e);
public delegate void CurrentItemChangedEventHandler(object sender, CurrentItemChangedEventArgs e);
public class RowDoubleClickEventArgs : EventArgs { public int RowHandle { get; set; } }
public delegate void RowDoubleClickEventHandler(object sender, RowDoubleClickEventArgs e);
public class RowData { public object Row { get; set; } }
public class GridCellData { public RowData RowData { get; set; } }
public class LightweightCellEditor : FrameworkElement { }
public class TreeListViewHitInfo { public int RowHandle { get; set; } }
public class ColumnBase : DependencyObject { public string FieldName { get; set; } }
public class GridColumn : ColumnBase { public DataTemplateSelector CellTemplateSelector { get; set; } }
public class TreeListColumn : ColumnBase { }
public class GridColumnCollection : ObservableCollection<GridColumn> { }

public abstract class DataControlBase : Control
{
    public static readonly DependencyProperty ItemsSourceProperty = Dp.Of<DataControlBase>(nameof(ItemsSource), (d, e) => (d as GridControl)?.AddColumns());
    public static readonly DependencyProperty SelectedItemProperty = Dp.Of<DataControlBase>(nameof(SelectedItem), (d, e) => (d as GridControl)?.RaiseChanged(e), true);
    public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
    public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
    internal List<object> Rows => (ItemsSource as IEnumerable)?.Cast<object>().ToList() ?? new();
    /// <summary>
    /// Row handles here are plain positions in ItemsSource order (handle 2 is the third item, and a
    /// handle past the end gives null), while DevExpress maps handles through sorting, grouping and
    /// filtering.
    /// </summary>
    public object GetRow(int rowHandle) => Rows.ElementAtOrDefault(rowHandle);
}

public abstract class DataViewBase : DependencyObject
{
    DataControlBase owner;
    public event RowDoubleClickEventHandler RowDoubleClick;
    internal void Attach(DataControlBase control)
    {
        owner = control;
        control.MouseDoubleClick += (s, e) => { int h = HitRow(e.GetPosition(control)); if (h >= 0) RowDoubleClick?.Invoke(this, new() { RowHandle = h }); };
    }
    protected int HitRow(Point point) => owner?.Rows.IndexOf((VisualTreeHelper.HitTest(owner, point)?.VisualHit as FrameworkElement)?.DataContext) ?? -1;
    public FrameworkElement GetCellElementByMouseEventArgs(MouseEventArgs e)
    {
        for (var d = e.OriginalSource as Visual; d != null; d = VisualTreeHelper.GetParent(d) as Visual)
            if (d is LightweightCellEditor cell) return cell;
        return null;
    }
}

public class TableView : DataViewBase { public bool ShowGroupPanel { get; set; } public bool AutoWidth { get; set; } }

/// <summary>
/// KeyFieldName and ParentFieldName are only stored in this stub, so rows stay a flat list, while
/// DevExpress builds the node tree from them.
/// </summary>
public class TreeListView : DataViewBase
{
    public string KeyFieldName { get; set; }
    public string ParentFieldName { get; set; }
    public bool AutoExpandAllNodes { get; set; }
    public bool AllowEditing { get; set; }
    public TreeListViewHitInfo CalcHitInfo(Point point) => new() { RowHandle = HitRow(point) };
}

public class GridControl : DataControlBase
{
    public GridColumnCollection Columns { get; } = new();
    TableView view;
    public TableView View { get => view; set { view = value; value?.Attach(this); } }
    public AutoGenerateColumnsMode AutoGenerateColumns { get; set; }
    public event SelectedItemChangedEventHandler SelectedItemChanged;
    public event CurrentItemChangedEventHandler CurrentItemChanged;
    /// <summary>
    /// Both events fire on every SelectedItem change here, because this stub has no separate
    /// CurrentItem as DevExpress does.
    /// </summary>
    internal void RaiseChanged(DependencyPropertyChangedEventArgs e)
    {
        SelectedItemChanged?.Invoke(this, new() { OldItem = e.OldValue, NewItem = e.NewValue });
        CurrentItemChanged?.Invoke(this, new() { OldItem = e.OldValue, NewItem = e.NewValue });
    }
    internal void AddColumns()
    {
        var type = Rows.FirstOrDefault()?.GetType();
        if (type != null && AutoGenerateColumns == AutoGenerateColumnsMode.AddNew)
            foreach (var p in type.GetProperties())
                if (!Columns.Any(c => c.FieldName == p.Name)) Columns.Add(new GridColumn { FieldName = p.Name });
    }
}

public class TreeListControl : DataControlBase
{
    public ObservableCollection<TreeListColumn> Columns { get; } = new();
    TreeListView view;
    public TreeListView View { get => view; set { view = value; value?.Attach(this); } }
}
