namespace ReportDesigner.Adapters
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// One ProfileDataRecord per distinct hole depth of the map's profile results, in depth order.
    /// </summary>
    public class IntervalDrillingMap : CustomDataAdapter<SimulatorModel.IntervalDrillingMap>
    {
        public List<ProfileDataRecord> Data { get; } = new List<ProfileDataRecord>();

        protected override void OnDataSourceChanged()
        {
            Data.Clear();
            if (DataSource == null) return;
            foreach (var lDepth in DataSource.Results.Select(t => t.HoleDepth).Distinct().OrderBy(t => t))
            {
                Data.Add(new ProfileDataRecord(DataSource.Results, lDepth));
            }
        }
    }
}
