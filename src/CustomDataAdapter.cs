/*
 * Holds a data source of type T and calls the subclass's OnDataSourceChanged on every assignment
 * to DataSource, even when the same value is assigned again.
 */
using EFCore;

namespace ReportDesigner
{
    [DisplayNameRes(typeof(Properties.Resources), "DataAdapters")]
    public abstract class CustomDataAdapter<T>
    {
        private T dataSource;
        
        public T DataSource
        {
            get { return dataSource; }
            set
            {
                dataSource = value;
                OnDataSourceChanged();
            }
        }

        protected abstract void OnDataSourceChanged();
    }
}
