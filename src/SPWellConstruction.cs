/*
 * Builds a flat list of rows for a well-construction report from a SimulationProcess. Each row
 * pairs a drilling interval, a casing section and a drill-string pipe section by position. The
 * list is rebuilt whenever the adapter's data source changes.
 */
using EFCore;
using SimulatorModel;
using System.Collections.Generic;
using System.Linq;
using SimulatorModel.Properties;

namespace ReportDesigner
{
    [DisplayNameRes(typeof(Resources), "WellConstruction")]
    public class SPWellConstruction : CustomDataAdapter<SimulationProcess>
    {
        public List<WSRecord> Data { get; } = new List<WSRecord>();

        /// <summary>
        /// Clearing first keeps earlier rows from piling up when the data source is replaced.
        /// </summary>
        protected override void OnDataSourceChanged()
        {
            Data.Clear();
            int i = 0;
            var investigated = new List<KeyValuePair<DrillingInterval, DSSection>>();
            // Intervals are taken in project order up to the process's own interval. Each earlier
            // interval adds its first casing section, and then one extra row per further section
            // with a null interval. The matching interval adds only its first section and ends the
            // scan. With no interval set, nothing is collected.
            if (DataSource.Interval != null)
                foreach (var interval in DataSource.Project.DrilledIntervals)
                    if (interval == DataSource.Interval)
                    {
                        var inv = new InvestigatedInterval(interval._TopMD, DataSource.WellConstruction?._HoleDepth ?? interval._BottomMD, interval);
                        investigated.Add(new KeyValuePair<DrillingInterval, DSSection>(interval, interval.CasingString?.Sections.FirstOrDefault()));
                        break;
                    }
                    else
                    {
                        investigated.Add(new KeyValuePair<DrillingInterval, DSSection>(interval, interval.CasingString?.Sections.FirstOrDefault()));
                        if (interval.CasingString != null)
                            for (int j = 1; j < interval.CasingString.Sections.Count; j++)
                                investigated.Add(new KeyValuePair<DrillingInterval, DSSection>(null, interval.CasingString.Sections[j]));
                    }

            // Index i walks the collected pairs and the pipe sections together, padding the
            // shorter side with nulls. For example, 3 pairs and 5 pipe sections give 5 rows, and
            // the last two hold only a pipe section.
            while (true)
            {
                DrillingInterval interval = null;
                DSSection section = null;
                if (investigated.Count > i)
                {
                    interval = investigated[i].Key;
                    section = investigated[i].Value;
                }
                WCPipeSection pipeSection = null;
                if (DataSource.WellConstruction != null)
                    if (DataSource.WellConstruction.PipeSections.Count > i)
                        pipeSection = DataSource.WellConstruction.PipeSections[i];
                // The loop ends at the first index where all three values are null.
                if (pipeSection == null && interval == null && section == null)
                    break;
                Data.Add(new WSRecord(interval, section, pipeSection));
                i++;
            }
        }

        /// <summary>
        /// Copies a DrillingInterval through ReadFrom, using a filter that matches only the
        /// CasingString property name. It then replaces the top and bottom measured depths with the
        /// given values.
        /// </summary>
        public class InvestigatedInterval : DrillingInterval
        {
            public InvestigatedInterval(double top, double bottom, DrillingInterval DataSource)
            {
                ReadFrom((CustomEFObject)DataSource, new ReadContext(this, DataSource.Context), (o, p) => p.Equals(nameof(CasingString)));
                base._TopMD = top;
                base._BottomMD = bottom;
            }
        }
    }

    /// <summary>
    /// A single report row. Any of its three parts may be null when the source lists differ in
    /// length.
    /// </summary>
    public class WSRecord
    {
        public WSRecord(DrillingInterval interval, DSSection section, WCPipeSection component)
        {
            Interval = interval;
            CasingSection = section;
            DrillStringComponent = component;
        }

        public DrillingInterval Interval { get; }
        public DSSection CasingSection { get; }
        public WCPipeSection DrillStringComponent { get; }
    }
}
