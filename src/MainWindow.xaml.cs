/*
 * Hosts the DevExpress report designer and binds reports to objects from the simulation database.
 * When an opened report asks for data, Report_DataSourceDemanded makes sure a connection string
 * exists, prompting through AdjustConnection if needed. It then runs ConnectToExisting, creates a
 * SimulatorContext, lets the user pick an object with wOpenDialog and binds it through
 * ReportsToolkit.SetDataSource. openDataSource either repeats that path or reopens the dialog, and
 * a unit-system change rebuilds the preview. A popup beside the field list lets the user copy the
 * name or data member of the row under the mouse.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using DevExpress.XtraReports.UI;
using DevExpress.Xpf.Printing;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Ribbon;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Reports.UserDesigner;
using DevExpress.Xpf.Bars;
using System.Windows.Controls.Primitives;
using System.Reflection;
using ReportDesigner.Properties;
using System.IO;
using System.Configuration;
using System.Threading;
using System.Globalization;
using Microsoft.Win32;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Core.Native;
using SimulatorModel;
using WpfControls;
using System.Windows.Media.Effects;
using System.Windows.Markup;
using System.Reflection.Emit;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.Infrastructure;
using System.Windows.Threading;
using System.Data.Entity;
using EFCore;
using DevExpress.DataAccess.ObjectBinding;
using DevExpress.Mvvm;
using System.Data.Entity.Migrations;
using System.ComponentModel.Design;
using DevExpress.Data;
using System.Data.Entity.Validation;
using DevExpress.Xpf.Reports.UserDesigner.XRDiagram;
using DevExpress.Utils;

namespace ReportDesigner {
    public partial class MainWindow : DXWindow, INotifyPropertyChanged {
        public MainWindow() {
            // These three commands are enabled only when an active document has a preview whose
            // Save command can run.
            ConfigureDB = new DelegateCommand(AdjustConnection, () => ReportDesigner.ActiveDocument != null && ReportDesigner.ActiveDocument.Preview != null && (ReportDesigner.ActiveDocument.Preview as DocumentPreviewControl).SaveCommand.CanExecute(null));
            OpenDataSource = new DelegateCommand(openDataSource, () => ReportDesigner.ActiveDocument != null && ReportDesigner.ActiveDocument.Preview != null && (ReportDesigner.ActiveDocument.Preview as DocumentPreviewControl).SaveCommand.CanExecute(null));
            // Has no execute action; it only reports whether the unit-system editor should be
            // usable.
            UnitSystem = new DelegateCommand(null, () => ReportDesigner.ActiveDocument != null && ReportDesigner.ActiveDocument.Preview != null && (ReportDesigner.ActiveDocument.Preview as DocumentPreviewControl).SaveCommand.CanExecute(null));
            LocalizeCommand = new DelegateCommand(Localize);
            EditLocalStringsCommand = new DelegateCommand(EditLocalStrings);

            // Subscribed before InitializeComponent, so unit-system changes are tracked from the
            // start.
            CoreContext.CurrentUnitSystemChanged += CoreContext_CurrentUnitSystemChanged;
            try {
                InitializeComponent();
            } catch(Exception e) {
                MessageBox.Show(e.Message);
                if(e.InnerException != null)
                    MessageBox.Show(e.InnerException.Message);
                throw e;
            }
            // The version suffix is added only if the assembly has a title attribute. A
            // network-deployed (ClickOnce) copy shows its deployment version; any other copy shows
            // the assembly version.
            if(Assembly.GetExecutingAssembly().GetCustomAttributes(true).OfType<System.Reflection.AssemblyTitleAttribute>().FirstOrDefault() != null) {
                if(System.Deployment.Application.ApplicationDeployment.IsNetworkDeployed) {
                    Title += string.Format(" (ver. {0})", System.Deployment.Application.ApplicationDeployment.CurrentDeployment.CurrentVersion);
                }
                else {
                    Title += string.Format(" (ver. {0})", Assembly.GetExecutingAssembly().GetName().Version);
                }
            }
            ReportDesigner.Commands = new ReportDesignerCommandsNew(ReportDesigner);

            // Layouts live in a Reports folder under the application base directory; it is created
            // on first run so ReportStorage has somewhere to save.
            string lRepDir = string.Format("{0}{1}", AppDomain.CurrentDomain.BaseDirectory, "Reports");
            if(!Directory.Exists(lRepDir))
                Directory.CreateDirectory(lRepDir);
            ReportDesigner.ReportStorage = new ReportStorage(lRepDir);
            // Takes the subreport toolbox image, raster and SVG, from the DevExpress designer
            // assembly so xrSubreportExt looks like the built-in subreport.
            ImageSource imageSource = (ImageSource)new DevExpress.Xpf.Core.ImageSelectorExtension {
                Source = AssemblyHelper.GetResourceUri(typeof(DevExpress.Xpf.Reports.UserDesigner.ReportDesigner).Assembly, "Images/Toolbox32x32/XRSubreport.png"),
                SvgSource = AssemblyHelper.GetResourceUri(typeof(DevExpress.Xpf.Reports.UserDesigner.ReportDesigner).Assembly, "Images/SVG/Controls/XRSubreport.svg")
            }.ProvideValue(null);

            // Registers xrSubreportExt in the toolbox with a default diagram item and the
            // subreport image.
            DevExpress.Xpf.Reports.UserDesigner.ReportDesigner.RegisterControl<xrSubreportExt>(() => new DefaultXRControlDiagramItem(), imageSource, null);

            WpfControls.WindowLayoutHandler.Handle(this);
            ReportDesigner.Loaded += ReportDesigner_Loaded;
        }

        /// <summary>
        /// Depth-first search of the visual tree for the first FrameworkElement with the given
        /// name; returns null if the start is not a FrameworkElement or nothing matches.
        /// </summary>
        private UIElement FindChild(DependencyObject parent, string name) {
            if(!(parent is FrameworkElement))
                return null;
            UIElement lChild = null;
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for(int i = 0; i < childrenCount; i++) {
                var child = VisualTreeHelper.GetChild(parent, i);
                if(child is FrameworkElement) {
                    if((child as FrameworkElement).Name == name)
                        lChild = child as UIElement;
                    else
                        lChild = FindChild(child, name);
                    if(lChild != null)
                        break;
                }
            }
            return lChild;
        }



        /// <summary>
        /// Holds the cell the popup should anchor to once it closes, because its anchor is not
        /// moved while it is open.
        /// </summary>
        UIElement pendingPlacementTarget = null;
        private void FieldList_PreviewMouseDown(object sender, MouseButtonEventArgs e) {
            // A click drops any pending anchor, so the popup does not reappear on the old cell.
            pendingPlacementTarget = null;
            tlPopup.PlacementTarget = null;
        }

        private void FieldList_PreviewMouseMove(object sender, MouseEventArgs e) {
            // Finds FieldListPanel in the designer's dock layout, then its TreeListControl, then
            // the row under the mouse.
            var lFieldListPanel = DockLayoutManagerExtension.GetItem(LayoutTreeHelper.GetVisualChildren(ReportDesigner).OfType<DevExpress.Xpf.Docking.DockLayoutManager>().First(), "FieldListPanel");
            TreeListControl TLC = LayoutHelper.FindElementByType((FrameworkElement)lFieldListPanel, typeof(TreeListControl)) as TreeListControl;
            int rh = (TLC.View.CalcHitInfo(e.GetPosition(TLC))).RowHandle;
            object tag = TLC.GetRow(rh);
            if(TLC != null && TLC.Columns.Count > 0) {

                // The same row as before needs no new content or anchor.
                if(tag == tlPopup.DataContext) return;
                tlPopup.DataContext = tag;
                // Root nodes of the field list get the dsPopup content; every other row gets
                // flPopup.
                if(tag != null && tag.GetType().Name.Equals("FieldListRootNode"))
                    tlPopup.Child = FindResource("dsPopup") as UIElement;
                else
                    tlPopup.Child = FindResource("flPopup") as UIElement;
                LightweightCellEditor curCell = TLC.View.GetCellElementByMouseEventArgs(e) as LightweightCellEditor;

                // If the popup is closed, it anchors to the new cell and opens there. If it is open, the
                // anchor is cleared and the cell is kept in pendingPlacementTarget for Popup_Closed to apply.
                if(curCell != tlPopup.PlacementTarget) {
                    if(!tlPopup.IsOpen) {
                        tlPopup.PlacementTarget = curCell;
                        tlPopup.IsOpen = curCell != null;
                    }
                    else {
                        pendingPlacementTarget = curCell;
                        tlPopup.PlacementTarget = null;
                    }
                }
            }
        }

        /// <summary>
        /// Attaches the popup handlers to the designer's field list once its template is loaded.
        /// </summary>
        private void ReportDesigner_Loaded(object sender, RoutedEventArgs e) {
            UIElement lFieldList = FindChild(ReportDesigner, "FieldListPanel");
            if(lFieldList != null) {
                lFieldList.PreviewMouseMove += FieldList_PreviewMouseMove;
                lFieldList.PreviewMouseDown += FieldList_PreviewMouseDown;
            }
        }

        private void Popup_Closed(object sender, EventArgs e) {
            // Applies the anchor saved while the popup was open, or null after a mouse press.
            tlPopup.PlacementTarget = pendingPlacementTarget;
        }

        private void CoreContext_CurrentUnitSystemChanged(object sender, EventArgs e) {
            // The preview is rebuilt only if an open report is already bound to an object; while it
            // holds only a Type, or has no object data source, there is no data to reload.
            ObjectDataSource lODS = ReportDesigner.ActiveDocument?.Report.DataSource as ObjectDataSource;
            if(lODS != null && !(lODS.DataSource is Type))
                ReportDesigner.ActiveDocument.PreviewReport.CreateDocument();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void ReportDesigner_DocumentOpened(object sender, ReportDesignerDocumentEventArgs e) {
            // Each opened document's report gets the handler, so asking for data opens the
            // connection and object-picking flow.
            e.Document.Report.DataSourceDemanded += Report_DataSourceDemanded;
        }

        /// <summary>
        /// Offers only connecting to an existing database, with updates turned off. A non-empty
        /// result is saved to the settings; an empty one leaves the stored string unchanged.
        /// </summary>
        public static void AdjustConnection() {
            List<CustomDBAction> lCustomActions = new List<CustomDBAction>();
            lCustomActions.Add(new ConnectToExisting(Settings.Default.UserCS, new SimulatorModel.Migrations.Configuration()) { AllowUpdate = false });
            string lConnection = wConfigureDB.Execute(Settings.Default.UserCS, lCustomActions.ToArray());
            if(!string.IsNullOrEmpty(lConnection)) {
                Settings.Default.UserCS = lConnection;
                Settings.Default.Save();
            }
        }

        public void Localize() {
            // The report's Localize runs under English UI culture, and the user's culture is
            // restored afterwards.
            var lCI = Thread.CurrentThread.CurrentUICulture;
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en", true);
            try {
                (ReportDesigner.ActiveDocument?.Report as BaseReport)?.Localize();
            }
            finally {
                Thread.CurrentThread.CurrentUICulture = lCI;
            }
        }

        public void EditLocalStrings() {
            if(ReportDesigner.ActiveDocument?.Report is BaseReport lReport)
                LocalStringsEditor.Execute(lReport);
        }

        public ICommand ConfigureDB { get; private set; }

        public ICommand OpenDataSource { get; private set; }

        public ICommand UnitSystem { get; private set; }

        public ICommand LocalizeCommand { get; private set; }

        public ICommand EditLocalStringsCommand { get; private set; }

        public SimulatorModel.SimulatorContext Context { get; private set; }

        private void Report_DataSourceDemanded(object sender, EventArgs e) {
            // Acts only when the report's ObjectDataSource still holds a Type, meaning it
            // describes a shape but has no object bound yet.
            if((sender as XtraReport).DataSource is ObjectDataSource && ((sender as XtraReport).DataSource as ObjectDataSource).DataSource is Type) {
                try {
                    if(string.IsNullOrEmpty(Settings.Default.UserCS)) {
                        AdjustConnection();
                    }
                    // Still empty after the prompt means no connection was chosen; the exception
                    // skips straight to the error box.
                    if(string.IsNullOrEmpty(Settings.Default.UserCS)) {
                        throw new ApplicationException(string.Empty);
                    }
                    ConnectToExisting lAction = new ConnectToExisting(Settings.Default.UserCS, new SimulatorModel.Migrations.Configuration());
                    lAction.Execute();

                    // Each call replaces Context and tells bindings it changed.
                    Context = new SimulatorModel.SimulatorContext(Settings.Default.UserCS);
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Context"));
                }
                catch(Exception ex) {
                    System.Windows.MessageBox.Show(Application.Current.MainWindow, ex.Message, Application.ResourceAssembly.GetName().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                // Context may remain from an earlier successful call, so the object dialog can
                // still open after this attempt fails.
                if(Context != null) {
                    object resp = wOpenDialog.Execute(ReportsToolkit.GetDataSourceType(sender as XtraReport), Context);
                    if(resp != null) {
                        if(resp is CustomEFObject) {
                            CustomEFObject lCO = resp as CustomEFObject;
                            // Walks the owner chain of the picked object and copies each Project's
                            // unit system into the ribbon editor.
                            while(lCO != null) {
                                if(lCO is Project) {
                                    // The handler is detached around the assignment, so any
                                    // CurrentUnitSystemChanged it raises does not rebuild the
                                    // preview before the report is bound.
                                    CoreContext.CurrentUnitSystemChanged -= CoreContext_CurrentUnitSystemChanged;
                                    beiUnitSystem.EditValue = (lCO as Project).UnitSystem;
                                    CoreContext.CurrentUnitSystemChanged += CoreContext_CurrentUnitSystemChanged;
                                }
                                lCO = lCO.GetOwner();
                            }
                        }
                        // Binds whatever the dialog returned, even when it is not a
                        // CustomEFObject.
                        ReportsToolkit.SetDataSource(sender as XtraReport, resp);
                    }
                }
            }
        }

        private void openDataSource() {
            ObjectDataSource lODS = ReportDesigner.ActiveDocument.Report.DataSource as ObjectDataSource;
            // A report without an object data source has no object to pick.
            if(lODS == null)
                return;
            // An already-bound report reopens the dialog with the current Context and rebuilds the
            // preview if a new object was chosen.
            if(!(lODS.DataSource is Type)) {
                object resp = wOpenDialog.Execute(ReportsToolkit.GetDataSourceType(ReportDesigner.ActiveDocument.Report), Context);
                if(resp != null) {
                    ReportsToolkit.SetDataSource(ReportDesigner.ActiveDocument.Report, resp);
                    ReportDesigner.ActiveDocument.PreviewReport.CreateDocument();
                }
            }
            else {
                // An unbound report holds its Type here, so the preview is rebuilt only when the
                // demand path actually bound an object.
                object lds = lODS.DataSource;
                Report_DataSourceDemanded(ReportDesigner.ActiveDocument.Report, new EventArgs());
                if(lODS.DataSource != lds)
                    ReportDesigner.ActiveDocument.PreviewReport.CreateDocument();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e) {
            // The Tag is bound to the row's DisplayName or DataMember, so its text is what gets
            // copied.
            if(sender is System.Windows.Controls.Button && (sender as System.Windows.Controls.Button).Tag != null) {
                Clipboard.SetText((sender as System.Windows.Controls.Button).Tag.ToString());
            }
        }
    }
}
