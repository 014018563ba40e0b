/*
 * Shows a themed dialog that lists report data-source types as a parent/child hierarchy and builds
 * a new report bound to the chosen type. A static constructor fills one shared list through
 * RegisterType. Execute hands that list to the `tlc` control and shows the dialog modally. If the
 * user confirms, Execute wraps the selected type in an ObjectDataSource on a BaseReport; otherwise
 * it returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DevExpress.DataAccess.ObjectBinding;
using EFCore;
using ReportDesigner.Adapters;
using SimulatorModel;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;

namespace ReportDesigner
{
    public partial class NewReport : ThemedWindow
    {
        /// <summary>
        /// Shared by every dialog instance and filled once by the static constructor; entries keep
        /// their registration order.
        /// </summary>
        static IList<ReportType> registeredTypes;

        public NewReport()
        {
            InitializeComponent();
            WpfControls.WindowLayoutHandler.Handle(this);
        }

        /// <summary>
        /// A parent must be registered before its children, because RegisterType only finds parents
        /// already in the list. An unregistered parent leaves the child as a root.
        /// </summary>
        static NewReport()
        {
            registeredTypes = new List<ReportType>();
            RegisterType(typeof(Project));
            RegisterType(typeof(DrillingInterval));
            RegisterType(typeof(Wellbore));
            RegisterType(typeof(ProjectInitialMud));
            RegisterType(typeof(DrillString));
            RegisterType(typeof(CasingString));

            RegisterType(typeof(CustomOptimization));
            RegisterType(typeof(BitJetsOptimization), typeof(CustomOptimization));
            RegisterType(typeof(DrillingModeTest), typeof(CustomOptimization));
            RegisterType(typeof(ECDOptimization), typeof(CustomOptimization));
            RegisterType(typeof(TrippingOptimization), typeof(CustomOptimization));
            RegisterType(typeof(SimulatorModel.IntervalDrillingMap), typeof(CustomOptimization));
            RegisterType(typeof(SimulationProcess));

            RegisterType(typeof(BaseFluidInHole));

            // Registered as the open generic type, so derived adapters can name
            // `CustomDataAdapter<>` as their parent.
            RegisterType(typeof(CustomDataAdapter<>));
            RegisterType(typeof(SPWellConstruction), typeof(CustomDataAdapter<>));
            RegisterType(typeof(PlotterAdapter), typeof(CustomDataAdapter<>));
            RegisterType(typeof(Adapters.IntervalDrillingMap), typeof(CustomDataAdapter<>));
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        public static DevExpress.XtraReports.UI.XtraReport Execute()
        {
            var nr = new NewReport();
            nr.tlc.ItemsSource = registeredTypes;
            // ShowDialog returns a nullable bool, so a closed window (null) and cancel (false)
            // both fall through to return null.
            var dialog = nr.ShowDialog();
            if (dialog == true)
            {
                var report = new BaseReport();
                var dataSource = new ObjectDataSource();
                dataSource.DataSource = (nr.tlc.SelectedItem as ReportType)._Type;
                // Adding the data source to ComponentStorage as well as assigning DataSource
                // registers it as a component of the report.
                report.ComponentStorage.Add(dataSource);
                report.DataSource = dataSource;
                return report;
            }
            return null;
        }

        /// <summary>
        /// The parent is found by exact Type equality, taking the first match. A null parent
        /// matches no entry, because every entry has a non-null type, so the new entry becomes a
        /// root.
        /// </summary>
        public static void RegisterType(Type type, Type parent = null)
        {
            ReportType rt = registeredTypes.FirstOrDefault(t => t._Type == parent);
            registeredTypes.Add(new ReportType(type, rt));
        }

        public class ReportType
        {
            public ReportType(Type type, ReportType parent = null)
            {
                _Type = type;
                Parent = parent;
            }

            public string Name => _Type.GetDisplayName();
            public string Code => _Type.Name;
            public Guid Id => _Type.GUID;

            /// <summary>
            /// Roots report Guid.Empty. Children report their parent type's GUID, so the flat list
            /// can be arranged as a tree by Id/ParentId.
            /// </summary>
            public Guid ParentId => Parent == null ? Guid.Empty : Parent._Type.GUID;
            public ReportType Parent { get; }

            public Type _Type { get; }
        }

        /// <summary>
        /// A double-click confirms the selection just like the button does.
        /// </summary>
        private void TreeListView_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            DialogResult = true;
        }
    }

}
