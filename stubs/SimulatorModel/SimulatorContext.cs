// Stand-in for the maker's SimulatorModel database context, migrations configuration and string resources.
using System.Data.Entity;
using System.Data.Entity.Migrations;

namespace SimulatorModel
{
    public class SimulatorContext : EFCore.CoreContext
    {
        static SimulatorContext() { UseEffort(); Database.SetInitializer(new CreateDatabaseIfNotExists<SimulatorContext>()); }

        public SimulatorContext(string connectionString) : base(connectionString) { }

        public DbSet<Project> Projects { get; set; }

        public static class DomainIds
        {
            public const long Length = 1000;
            public const long Diameter = 7000;
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
            modelBuilder.Ignore(new[] { typeof(Rig), typeof(RigType), typeof(Stratum), typeof(Rock), typeof(WellConstruction), typeof(PipeSection),
                typeof(DSSection), typeof(WCPipeSection), typeof(Pipe), typeof(PipeType), typeof(HoleSection), typeof(WCDetail), typeof(DepthData),
                typeof(FlowData), typeof(MudPortion), typeof(FluidType), typeof(MudDetail), typeof(BaseTrippingMode), typeof(FluidProperties),
                typeof(Rheology), typeof(BaseResult), typeof(ProfileData), typeof(VariableParameter) });
            modelBuilder.Entity<Project>();
            modelBuilder.Entity<ProjectInitialMud>();
            modelBuilder.Entity<DrillingInterval>();
            modelBuilder.Entity<Wellbore>();
            modelBuilder.Entity<DrillString>();
            modelBuilder.Entity<CasingString>();
            modelBuilder.Entity<SimulationProcess>();
            modelBuilder.Entity<BaseFluidInHole>();
            modelBuilder.Entity<BasePumpingMode>();
            // CustomOptimization family: one table (TPH) with a discriminator.
            modelBuilder.Entity<CustomOptimization>();
            modelBuilder.Entity<BitJetsOptimization>();
            modelBuilder.Entity<ECDOptimization>();
            modelBuilder.Entity<TrippingOptimization>();
            modelBuilder.Entity<IntervalDrillingMap>();
            modelBuilder.Entity<DrillingModeTest>().HasOptional(t => t.Calculator).WithMany();
            modelBuilder.Entity<TrippingModeTest>();
            modelBuilder.Entity<DisplacementModeTest>();
            modelBuilder.Entity<CirculationModeTest>();
        }
    }
}

namespace SimulatorModel.Migrations
{
    public sealed class Configuration : DbMigrationsConfiguration<SimulatorContext>
    {
        static Configuration() { SimulatorContext.UseEffort(); }
        public Configuration() { AutomaticMigrationsEnabled = true; }
    }
}

namespace SimulatorModel.Properties
{
    public static class Resources
    {
        public static string DrillString => "Drill string";
        public static string Air => "Air";
        public static string Water => "Water";
        public static string Unknown => "Unknown";
        public static string WellConstruction => "Well construction";
    }
}
