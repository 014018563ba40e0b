// Stand-in for the maker's SimulatorModel plain (unmapped) data: well construction, depth logs, rig, lithology, fluids, results.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using EFCore;
using static SimulatorModel.SimulatorContext;

namespace SimulatorModel
{
    public class WellConstruction
    {
        public List<WCPipeSection> PipeSections { get; set; } = new List<WCPipeSection>();
        public List<HoleSection> HoleSections { get; set; } = new List<HoleSection>();
        public double _BitDepth { get; set; }
        public double _HoleDepth { get; set; }
    }

    public class PipeType { public string Name { get; set; } public override string ToString() => Name; }

    public class Pipe
    {
        public PipeType _PipeType { get; set; }
        public double OD { get; set; }
        public double ID { get; set; }
    }

    public class PipeSection
    {
        public Pipe _Pipe { get; set; }
        public double Length { get; set; }
    }

    public class DSSection : PipeSection { public double _Position { get; set; } }

    public class WCPipeSection : PipeSection
    {
        public double Top { get; set; }
        public double Bottom { get; set; }
    }

    public enum WCDetailType
    {
        [Description("Open hole")] OpenHole,
        [Description("Casing")] Casing,
        [Description("Problem zone")] Problem
    }

    public class HoleSection
    {
        public WCDetailType SectionType { get; set; }
        public double Diameter { get; set; }
        public double Top { get; set; }
        public double Bottom { get; set; }
    }

    public class WCDetail
    {
        public string Name { get; set; }
        public WCDetailType DetailType { get; set; }
        public double TopMD { get; set; }
        public double Bottom { get; set; }
        public double OD { get; set; }
        public double ID { get; set; }
        public double IR => ID / 2;
        public double OR => OD / 2;
    }

    public class FlowData
    {
        public double CriticalVelocity { get; set; }
        public double MudVelocity { get; set; }
    }

    public class DepthData
    {
        public double _MD { get; set; }
        public double MD => UnitSystem.ToMeasured(_MD, DomainIds.Length);
        public double BedHeight { get; set; }
        public FlowData InsideAnnulas { get; set; } = new FlowData();
    }

    public class FluidType { public string Name { get; set; } public override string ToString() => Name; }

    public class MudPortion { public FluidType FluidType { get; set; } }

    public enum InsideWellLocation { DrillPipe, Annulas, AnnulasWP }

    public class MudDetail
    {
        public MudPortion MudPortion { get; set; }
        public InsideWellLocation Location { get; set; }
        public double TopMD { get; set; }
        public double Bottom { get; set; }
        public double OD { get; set; }
        public double ID { get; set; }
    }

    public enum RigLocation { Onshore, Fixed, Floating }

    public class RigType { public string Name { get; set; } public RigLocation Location { get; set; } }

    public class Rig
    {
        public RigType _RigType { get; set; }
        public double AirGap { get; set; }
        public double SeaDepth { get; set; }
        public double RKBDepth => AirGap + SeaDepth; // rotary table to sea bottom (ground for onshore rigs)
    }

    public class Rock
    {
        public string Name { get; set; }
        public byte[] _Picture { get; set; }
        public override string ToString() => Name;
    }

    public class Stratum
    {
        public double _Top { get; set; }
        public double _Bottom { get; set; }
        public double Top => UnitSystem.ToMeasured(_Top, DomainIds.Length);
        public double Bottom => UnitSystem.ToMeasured(_Bottom, DomainIds.Length);
        public Rock Rock { get; set; }
    }

    public class Rheology
    {
        [Description("cP")] public double PV { get; set; }
        [Description("Pa")] public double YP { get; set; }
        [Description("Pa*s^n")] public double K { get; set; }
        public double N { get; set; } = 1;
    }

    public class FluidProperties { public Rheology Rheology { get; set; } = new Rheology(); }

    public class BaseResult
    {
        public double GetValue(string parameter, bool throwIfMissing)
        {
            var v = CoreExtensions.GetValue(this, parameter);
            if (v is IConvertible && !(v is string)) return Convert.ToDouble(v);
            if (throwIfMissing) throw new ArgumentException($"{GetType().Name} has no numeric value at '{parameter}'.");
            return double.NaN;
        }
    }

    public class ProfileData : BaseResult
    {
        public IntervalDrillingMap Owner { get; set; }
        public double HoleDepth { get; set; }
        public double FlowRate { get; set; }
        public double RPM { get; set; }
        public double PoreEqDensity { get; set; }
        public double FractureEqDensity { get; set; }
        public double TransportEfficiency { get; set; }
        public double ECD { get; set; }
        public double CuttingsVolume { get; set; }
        public double BedHeight { get; set; }
    }

    public class VariableParameter
    {
        public string Parameter { get; set; }
        public double? Value1 { get; set; }
        public double? Value2 { get; set; }
        public double? Value3 { get; set; }
        public double? Value4 { get; set; }
    }
}
