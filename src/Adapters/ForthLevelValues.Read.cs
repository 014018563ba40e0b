namespace ReportDesigner.Adapters
{
    using System.Collections.Generic;
    using System.Linq;
    using SimulatorModel;

    public partial class ForthLevelValues
    {
        /// <summary>
        /// Sets the slot to the value of the record whose fourth-level parameter equals aValue; null
        /// when aValue is null or no record matches.
        /// </summary>
        private void Read<T>(IEnumerable<T> dataSource, System.Func<T, double> getValue, double? aValue, string parameter, System.Action<double?> setter) where T : BaseResult
        {
            var lRecord = aValue.HasValue ? dataSource.FirstOrDefault(t => t.GetValue(parameter, false) == aValue.Value) : null;
            setter(lRecord != null ? getValue(lRecord) : (double?)null);
        }
    }
}
