// Stand-in for the maker's EFCore library: EF6 base entity, ownership, context on the Effort in-memory database, units, type helpers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace EFCore
{
    public abstract class CustomEFObject
    {
        public long Id { get; set; }
        public string Name { get; set; }
        [NotMapped] public CoreContext Context { get; set; }
        public override string ToString() => Name;

        object GetOwnership() => GetType().GetProperties().FirstOrDefault(p => p.PropertyType.IsSubclassOfGeneric(typeof(EFOwnership<,>)))?.GetValue(this, null);

        public CustomEFObject GetOwner()
        {
            var o = GetOwnership();
            return o?.GetType().GetProperty("Owner").GetValue(o, null) as CustomEFObject;
        }

        public IEnumerable GetOwnerList()
        {
            var o = GetOwnership();
            return o == null ? null : (IEnumerable)o.GetType().GetMethod("GetList").Invoke(o, new object[] { GetOwner() });
        }

        public double GetMeasured(double value, long domainId) => UnitSystem.ToMeasured(value, domainId);

        public void ReadFrom(CustomEFObject source, ReadContext context, Func<object, string, bool> skip)
        {
            foreach (var p in source.GetType().GetProperties().Where(p => p.CanRead && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0))
            {
                if (skip != null && skip(source, p.Name)) continue;
                var t = GetType().GetProperties().FirstOrDefault(q => q.Name == p.Name && q.GetSetMethod() != null && q.PropertyType.IsAssignableFrom(p.PropertyType));
                t?.SetValue(this, p.GetValue(source, null), null);
            }
        }
    }

    public class ReadContext
    {
        public ReadContext(CustomEFObject target, CoreContext context) { Target = target; Context = context; }
        public CustomEFObject Target { get; }
        public CoreContext Context { get; }
    }

    public class EFOwnership<TObject, TOwner> where TObject : CustomEFObject where TOwner : CustomEFObject
    {
        static readonly PropertyInfo ownerProperty = typeof(TObject).GetProperties()
            .Where(p => p.PropertyType == typeof(TOwner) && p.GetIndexParameters().Length == 0).OrderBy(p => p.CanWrite ? 0 : 1).FirstOrDefault();
        static readonly PropertyInfo listProperty = typeof(TOwner).GetProperties()
            .Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(List<>) && p.PropertyType.GetGenericArguments()[0].IsAssignableFrom(typeof(TObject)))
            .OrderBy(p => p.PropertyType.GetGenericArguments()[0] == typeof(TObject) ? 0 : 1).FirstOrDefault();

        public EFOwnership(TObject obj) { Object = obj; }
        public TObject Object { get; }
        public TOwner Owner => Object == null ? null : ownerProperty?.GetValue(Object, null) as TOwner;

        public IList<TObject> GetList(TOwner owner)
        {
            if (owner == null) return new List<TObject>();
            owner.Context?.LoadOwned(owner);
            var list = listProperty?.GetValue(owner, null);
            return list as IList<TObject> ?? (list as IEnumerable)?.OfType<TObject>().ToList() ?? new List<TObject>();
        }
    }

    public class CoreContext : DbContext
    {
        static CoreContext() { UseEffort(); Database.SetInitializer(new CreateDatabaseIfNotExists<CoreContext>()); }

        // Effort adds its provider to EF's configuration, which must happen before anything else uses EF.
        protected internal static void UseEffort() => Effort.Provider.EffortProviderConfiguration.RegisterProvider();

        public CoreContext(string connectionString) : base(Effort.DbConnectionFactory.CreatePersistent(connectionString), true)
        {
            Configuration.ProxyCreationEnabled = false;
            Configuration.LazyLoadingEnabled = false;
            ObjectContext.ObjectMaterialized += (s, e) => { if (e.Entity is CustomEFObject o) o.Context = this; };
            Set<UnitSystem>().Include("Domains._Domain").Include("Domains._UOM").Load();
        }

        ObjectContext ObjectContext => ((IObjectContextAdapter)this).ObjectContext;

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.Entity<UnitSystem>();
            modelBuilder.Entity<UnitSystemDomain>();
            modelBuilder.Entity<Domain>();
            modelBuilder.Entity<UOM>();
        }

        public IList<UnitSystem> UnitSystems => Set<UnitSystem>().Local;

        public override int SaveChanges()
        {
            foreach (var e in ChangeTracker.Entries<CustomEFObject>()) e.Entity.Context = this;
            return base.SaveChanges();
        }

        // Loads the mapped collection navigations of a tracked entity and, in turn, of the entities in them.
        internal void LoadOwned(object owner, HashSet<object> done = null)
        {
            done = done ?? new HashSet<object>();
            if (!done.Add(owner)) return;
            var items = (ObjectItemCollection)ObjectContext.MetadataWorkspace.GetItemCollection(DataSpace.OSpace);
            var type = items.GetItems<EntityType>().FirstOrDefault(t => items.GetClrType(t) == owner.GetType());
            if (type == null) return;
            var entry = Entry(owner);
            if (entry.State != EntityState.Unchanged && entry.State != EntityState.Modified) return;
            foreach (var nav in type.NavigationProperties.Where(n => n.ToEndMember.RelationshipMultiplicity == RelationshipMultiplicity.Many))
            {
                var c = entry.Collection(nav.Name);
                if (!c.IsLoaded) c.Load();
                foreach (var child in ((IEnumerable)c.CurrentValue).Cast<object>().ToList()) LoadOwned(child, done);
            }
        }

        static UnitSystem currentUnitSystem;
        public static event EventHandler CurrentUnitSystemChanged;
        public static UnitSystem CurrentUnitSystem
        {
            get => currentUnitSystem;
            set
            {
                if (currentUnitSystem == value) return;
                currentUnitSystem = value;
                CurrentUnitSystemChanged?.Invoke(null, EventArgs.Empty);
            }
        }
    }

    public class UnitSystem : CustomEFObject
    {
        public List<UnitSystemDomain> Domains { get; set; } = new List<UnitSystemDomain>();
        internal UOM FindUOM(long domainId) => Domains.FirstOrDefault(d => d._Domain != null && d._Domain._SystemId == domainId)?._UOM;
        static double Factor(long domainId)
        {
            var u = CoreContext.CurrentUnitSystem?.FindUOM(domainId);
            return u == null || u.Factor == 0 ? 1 : u.Factor;
        }
        public static double ToSource(double value, long domainId) => value / Factor(domainId);
        public static double ToMeasured(double value, long domainId) => value * Factor(domainId);
    }

    public class UnitSystemDomain : CustomEFObject
    {
        public Domain _Domain { get; set; }
        public UOM _UOM { get; set; }
    }

    public class Domain : CustomEFObject
    {
        public long _SystemId { get; set; }
        public static string GetCurrentOUMSymbol(UnitSystem unitSystem, long domainId) => (unitSystem ?? CoreContext.CurrentUnitSystem)?.FindUOM(domainId)?.Symbol ?? "";
    }

    public class UOM : CustomEFObject
    {
        public string Symbol { get; set; }
        public double Factor { get; set; } = 1; // measured = stored * Factor
    }

    public static class CoreExtensions
    {
        public static bool IsSubclassOfGeneric(this Type type, Type generic)
        {
            for (var t = type; t != null; t = t.BaseType)
                if (t.IsGenericType && t.GetGenericTypeDefinition() == generic) return true;
            return false;
        }

        public static string GetDisplayName(this Type type)
        {
            var name = type.GetCustomAttributes(typeof(DisplayNameAttribute), true).OfType<DisplayNameAttribute>().FirstOrDefault()?.DisplayName;
            return string.IsNullOrEmpty(name) ? type.Name : name;
        }

        public static object GetValue(this object obj, string path)
        {
            foreach (var part in (path ?? "").Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (obj == null) return null;
                obj = obj.GetType().GetProperties().FirstOrDefault(p => p.Name == part && p.GetIndexParameters().Length == 0)?.GetValue(obj, null);
            }
            return obj;
        }

        internal static string Resource(Type type, string name) =>
            type?.GetProperty(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)?.GetValue(null, null) as string ?? name;
    }

    public class DisplayNameRes : DisplayNameAttribute
    {
        readonly Type type; readonly string name;
        public DisplayNameRes(Type resourceType, string resourceName) { type = resourceType; name = resourceName; }
        public override string DisplayName => CoreExtensions.Resource(type, name);
    }

    public class DescriptionRes : DescriptionAttribute
    {
        readonly Type type; readonly string name;
        public DescriptionRes(Type resourceType, string resourceName) { type = resourceType; name = resourceName; }
        public override string Description => CoreExtensions.Resource(type, name);
    }

    public class ObjectToStringConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value?.ToString() ?? "";
    }
}
