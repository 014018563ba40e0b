/*
 * Lets the user pick one object of a given type by browsing a DataNavigator in a grid. Rows of the
 * requested type are drawn with the data-source template, and all other rows with the folder
 * template. Double-clicking a row moves the navigator further in when it can, and otherwise
 * accepts the dialog. The Open button is enabled only when something is selected and the navigator
 * cannot go further. Execute returns the navigator's selection when the dialog is accepted, or
 * null when it is cancelled.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using EFCore;
using System;
using System.Windows;
using System.Windows.Controls;

namespace ReportDesigner
{
    public partial class wOpenDialog : DXWindow
    {
        public wOpenDialog()
        {
            InitializeComponent();

            WpfControls.WindowLayoutHandler.Handle(this, null);
        }

        public static object Execute(Type aDataSourceType, CoreContext aContext)
        {
            wOpenDialog lOD = new wOpenDialog();

            lOD.Owner = Application.Current.MainWindow;
            // The title names the requested type, using its display name.
            lOD.Title = string.Format(Properties.Resources.SelectDataSource_F1, aDataSourceType.GetDisplayName());
            lOD.DataContext = new DataNavigator(aDataSourceType, aContext);

            lOD.gcName.CellTemplateSelector = new TemplateSelector(item =>
            {
                var lItemV = item as GridCellData;

                // The type match is exact. Rows without data, or of any other type, get the folder
                // template.
                if (lItemV.RowData.Row != null && lItemV.RowData.Row.GetType().Equals(aDataSourceType))
                    return lOD.Resources["dtDataSource"] as DataTemplate;

                return lOD.Resources["dtFolder"] as DataTemplate;
            });

            if (lOD.ShowDialog().GetValueOrDefault(false))
            {
                return (lOD.DataContext as DataNavigator).Selected;
            }

            return null;
        }

        public Object Selected
        {
            get
            {
                return null;
            }
        }

        private void GridControl_SelectedItemChanged(object sender, SelectedItemChangedEventArgs e)
        {

        }

        private void BOpen_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void TableView_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            // Rows that can still be navigated into are opened rather than accepted.
            if ((this.DataContext as DataNavigator).Next.CanExecute(null))
            {
                (this.DataContext as DataNavigator).Next.Execute(null);
            }
            else
                this.DialogResult = true;
        }

        internal class TemplateSelector : DataTemplateSelector
        {
            private Func<object, DataTemplate> getTemplate = null;

            internal TemplateSelector(Func<object, DataTemplate> getTemplate)
            {
                this.getTemplate = getTemplate;
            }

            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                return getTemplate(item);
            }
        }

        private void GridControl_CurrentItemChanged(object sender, CurrentItemChangedEventArgs e)
        {
            (sender as GridControl).SelectedItem = e.NewItem;

            // Open is enabled only for a final choice: something is selected and the navigator has
            // no deeper level to enter.
            bOpen.IsEnabled = (this.DataContext as DataNavigator).Selected != null && !(this.DataContext as DataNavigator).Next.CanExecute(null);
        }
    }
}
