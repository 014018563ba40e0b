/*
 * Lets the user pick an entity of a given type by walking down its chain of owners one level at a
 * time. The constructor builds one DataLevel per step by following each type's EFOwnership
 * property to its Owner type. Level 0 holds the root type, loaded straight from the context, and
 * the last level holds the requested type. AvailableObjects lists the candidates for the active
 * level by passing the previous level's selection to that level's GetObjects. Setting Selected
 * stores the choice and clears every deeper selection, and Next and Back move activeLevel.
 */
using EFCore;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Input;
using System.ComponentModel;
using SimulatorModel;
using System.Linq;
using System.Data.Entity;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;

namespace ReportDesigner {
    public class DataNavigator : INotifyPropertyChanged {
        /// <summary>
        /// Base for the navigator's commands: it subscribes to the owner's PropertyChanged, so any
        /// property notification makes bound controls query CanExecute again.
        /// </summary>
        internal abstract class CustomNavigatorCommand : System.Windows.Input.ICommand {
            protected DataNavigator owner;
            public event EventHandler CanExecuteChanged;

            public CustomNavigatorCommand(DataNavigator aOwner) {
                owner = aOwner;
                owner.PropertyChanged += Owner_PropertyChanged;
            }

            private void Owner_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
                CanExecuteChanged?.Invoke(this, new EventArgs());
            }

            public abstract bool CanExecute(object parameter);

            public abstract void Execute(object parameter);
        }

        internal class NextCommand : CustomNavigatorCommand {
            public NextCommand(DataNavigator aOwner) : base(aOwner) { }

            public override void Execute(object parameter) {
                // The field is incremented before the call, so SetActiveLevel gets the new level;
                // CanExecute keeps it below dataLevels.Count and requires a selection for the next
                // level to query with.
                owner.SetActiveLevel(++owner.activeLevel);
            }

            public override bool CanExecute(object parameter) {
                // Enabled only when a deeper level exists and the current level has a selection to
                // feed that level's GetObjects.
                return owner.activeLevel < owner.dataLevels.Count - 1 && owner.Selected != null;
            }
        }

        internal class BackCommand : CustomNavigatorCommand {
            public BackCommand(DataNavigator aOwner) : base(aOwner) { }

            public override void Execute(object parameter) {
                owner.SetActiveLevel(--owner.activeLevel);
            }

            public override bool CanExecute(object parameter) {
                return owner.activeLevel > 0;
            }
        }
        private CoreContext context;
        private int activeLevel;
        /// <summary>
        /// True only while SetActiveLevel raises its all-properties notification; any Selected
        /// assignment a listener makes during that time is ignored.
        /// </summary>
        private bool activeLevelChanging;
        private List<DataLevel> dataLevels = new List<DataLevel>();
        internal class DataLevel {
            internal Func<CustomEFObject, IList<CustomEFObject>> GetObjects { get; set; }
            internal CustomEFObject Selected { get; set; }
        }

        public DataNavigator(Type aDataSourceType, CoreContext aContext) {
            Next = new NextCommand(this);
            Back = new BackCommand(this);
            context = aContext;
            BuildDataLevels(aDataSourceType);
        }

        /// <summary>
        /// Recurses into the owner type before adding its own level, so owners always come first:
        /// if C is owned by B and B by A, the levels are A, B, C. Needs a public parameterless
        /// constructor for Activator.CreateInstance.
        /// </summary>
        void BuildDataLevels(Type aDataSourceType) {
            var lEntityObject = Activator.CreateInstance(aDataSourceType);
            var lOwnerShipProperty = aDataSourceType.GetProperties().FirstOrDefault(t => t.PropertyType.IsSubclassOfGeneric(typeof(EFOwnership<,>)));

            if(lOwnerShipProperty == null) {
                // Load runs first because DbSet.Local only holds entities the context already
                // tracks.
                context.Set(aDataSourceType).Load();
                Func<CustomEFObject, IList<CustomEFObject>> lGetObjects = aObject => context.Set(aDataSourceType).Local.Cast<CustomEFObject>().ToList();
                dataLevels.Add(new DataLevel() { GetObjects = lGetObjects });
            }
            else {
                // The ownership object is read once from a throwaway instance and captured by the
                // lambda below.
                var lOwnerShip = lOwnerShipProperty.GetValue(lEntityObject, null);
                BuildDataLevels(lOwnerShipProperty.PropertyType.GetProperty("Owner").PropertyType);
                // Calls GetList through reflection with the parent selection, then keeps only
                // items of aDataSourceType or its subclasses.
                Func<CustomEFObject, IList<CustomEFObject>> lGetObjects = aObject => (lOwnerShip.GetType().GetMethod("GetList", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(lOwnerShip, new object[] { aObject }) as IEnumerable<CustomEFObject>).Where(t => t.GetType().Equals(aDataSourceType) || t.GetType().IsSubclassOf(aDataSourceType)).ToList();
                dataLevels.Add(new DataLevel() { GetObjects = lGetObjects });
            }
        }

        /// <summary>
        /// Raises PropertyChanged with an empty name, which refreshes all bindings, while the guard
        /// blocks Selected writes. It then raises "Selected" again after the guard is lifted.
        /// </summary>
        private void SetActiveLevel(int activeLevel) {
            this.activeLevel = activeLevel;
            activeLevelChanging = true;
            try {
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(string.Empty));
            }
            finally {
                activeLevelChanging = false;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("Selected"));
            }
        }

        public string Path {
            get {
                ObjectToStringConverter lOTSC = new ObjectToStringConverter();
                // Joins the selections of levels 0 to activeLevel with backslashes; a level with
                // no selection is still included, converted from null.
                return string.Join<object>("\\", dataLevels.Take(activeLevel + 1).Select(t => lOTSC.Convert(t.Selected, null, null, null)));
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public IList<CustomEFObject> AvailableObjects {
            get {
                // The root level gets null as its parent; every other level is filtered by the
                // selection one level up.
                return activeLevel == 0 ? dataLevels[activeLevel].GetObjects(null) : dataLevels[activeLevel].GetObjects(dataLevels[activeLevel - 1].Selected);
            }
        }

        public CustomEFObject Selected {
            get {
                return dataLevels[activeLevel].Selected;
            }
            set {
                if(activeLevelChanging) return;
                dataLevels[activeLevel].Selected = value;
                // Deeper choices depended on the old selection, so they are reset to null.
                for(int i = activeLevel + 1; i < dataLevels.Count; i++) {
                    dataLevels[i].Selected = null;
                }
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("Path"));
            }
        }

        public ICommand Next { get; private set; }
        public ICommand Back { get; private set; }
    }
}
