// Stand-in for the maker's SimulatorModel entities: the owner chain stored through SimulatorContext.
using System;
using System.Collections.Generic;
using System.Linq;
using EFCore;
using static SimulatorModel.SimulatorContext;

namespace SimulatorModel
{
    public class Project : CustomEFObject
    {
        public UnitSystem UnitSystem { get; set; }
        public List<DrillingInterval> DrilledIntervals { get; set; } = new List<DrillingInterval>();
        public List<ProjectInitialMud> InitialMuds { get; set; } = new List<ProjectInitialMud>();
        public Rig Rig { get; set; }
        public List<Stratum> Lithology { get; set; }
        public Project() { Rig = new Rig(); Lithology = new List<Stratum>(); }
    }

    public class ProjectInitialMud : CustomEFObject
    {
        public Project Project { get; set; }
        public EFOwnership<ProjectInitialMud, Project> Ownership => new EFOwnership<ProjectInitialMud, Project>(this);
    }

    public class DrillingInterval : CustomEFObject
    {
        public Project Project { get; set; }
        public EFOwnership<DrillingInterval, Project> Ownership => new EFOwnership<DrillingInterval, Project>(this);
        public double _TopMD { get; set; }
        public double _BottomMD { get; set; }
        public double TopMD => GetMeasured(_TopMD, DomainIds.Length);
        public double BottomMD => GetMeasured(_BottomMD, DomainIds.Length);
        public List<Wellbore> Wellbores { get; set; } = new List<Wellbore>();
        public List<DrillString> DrillStrings { get; set; } = new List<DrillString>();
        public List<CasingString> CasingStrings { get; set; } = new List<CasingString>();
        public List<CustomOptimization> Optimizations { get; set; } = new List<CustomOptimization>();
        public List<SimulationProcess> SimulationProcesses { get; set; } = new List<SimulationProcess>();
        public Wellbore Wellbore => Wellbores.FirstOrDefault();
        public CasingString CasingString => CasingStrings.FirstOrDefault();
    }

    public class Wellbore : CustomEFObject
    {
        public DrillingInterval Interval { get; set; }
        public EFOwnership<Wellbore, DrillingInterval> Ownership => new EFOwnership<Wellbore, DrillingInterval>(this);
        public double _Inclination { get; set; } // degrees from vertical, constant along the well; 0 = vertical
        double Cos => Math.Cos(_Inclination * Math.PI / 180);
        public double GetTVD(double md) => md * Cos;
        // The MD at a true vertical depth, not deeper than depth (when depth > 0).
        public double GetMD(double tvd, double depth)
        {
            var md = Cos > 1e-9 ? tvd / Cos : depth;
            return depth > 0 ? Math.Min(md, depth) : md;
        }
    }

    public class DrillString : CustomEFObject
    {
        public DrillingInterval Interval { get; set; }
        public EFOwnership<DrillString, DrillingInterval> Ownership => new EFOwnership<DrillString, DrillingInterval>(this);
        public List<DSSection> Sections { get; set; } = new List<DSSection>();
    }

    public class CasingString : CustomEFObject
    {
        public DrillingInterval Interval { get; set; }
        public EFOwnership<CasingString, DrillingInterval> Ownership => new EFOwnership<CasingString, DrillingInterval>(this);
        public List<DSSection> Sections { get; set; } = new List<DSSection>();
    }

    public class CustomOptimization : CustomEFObject
    {
        public DrillingInterval Interval { get; set; }
        public EFOwnership<CustomOptimization, DrillingInterval> Ownership => new EFOwnership<CustomOptimization, DrillingInterval>(this);
    }

    public class BitJetsOptimization : CustomOptimization { }
    public class ECDOptimization : CustomOptimization { }
    public class TrippingOptimization : CustomOptimization { }

    public class IntervalDrillingMap : CustomOptimization
    {
        public double ECDSafetyMargin { get; set; }
        public List<VariableParameter> InputMatrix { get; set; } = new List<VariableParameter>();
        public List<ProfileData> Results { get; set; } = new List<ProfileData>();
    }

    public class DrillingModeTest : CustomOptimization
    {
        public SimulationProcess Calculator { get; set; }
    }

    public class TrippingModeTest : DrillingModeTest
    {
        public List<BaseTrippingMode> Phases { get; set; } = new List<BaseTrippingMode>();
    }

    public class DisplacementModeTest : DrillingModeTest
    {
        public List<BasePumpingMode> Phases { get; set; } = new List<BasePumpingMode>();
    }

    public class CirculationModeTest : DrillingModeTest { }

    public class BaseTrippingMode : CustomEFObject
    {
        public TrippingModeTest Test { get; set; }
        public EFOwnership<BaseTrippingMode, TrippingModeTest> Ownership => new EFOwnership<BaseTrippingMode, TrippingModeTest>(this);
        public double _Top { get; set; }
        public double _Bottom { get; set; }
        public double Top => GetMeasured(_Top, DomainIds.Length);
        public double Bottom => GetMeasured(_Bottom, DomainIds.Length);
        public double Velocity { get; set; }
        public override string ToString() => $"{Top}-{Bottom} x {Velocity}";
    }

    public class BasePumpingMode : CustomEFObject
    {
        public DisplacementModeTest Test { get; set; }
        public EFOwnership<BasePumpingMode, DisplacementModeTest> Ownership => new EFOwnership<BasePumpingMode, DisplacementModeTest>(this);
        public double VolumeToBePumped { get; set; }
        public double FlowRate { get; set; }
        public override string ToString() => $"{VolumeToBePumped} x {FlowRate}";
    }

    public class SimulationProcess : CustomEFObject
    {
        public DrillingInterval Interval { get; set; }
        public EFOwnership<SimulationProcess, DrillingInterval> Ownership => new EFOwnership<SimulationProcess, DrillingInterval>(this);
        public Project Project => Interval?.Project;
        public List<BaseFluidInHole> Fluids { get; set; } = new List<BaseFluidInHole>();
        public WellConstruction WellConstruction { get; set; } = new WellConstruction();
        public List<DepthData> DataByDepth { get; set; } = new List<DepthData>();
        public List<MudPortion> PumpedMuds { get; set; } = new List<MudPortion>();
        public List<MudDetail> FluidsInHole { get; set; } = new List<MudDetail>();
    }

    public class BaseFluidInHole : CustomEFObject
    {
        public SimulationProcess Process { get; set; }
        public EFOwnership<BaseFluidInHole, SimulationProcess> Ownership => new EFOwnership<BaseFluidInHole, SimulationProcess>(this);
        public double TopMD { get; set; }
        public double Bottom { get; set; }
    }
}
