/*
 * Reads four results along the fourth input-matrix parameter and derives Min and Max from them.
 * Read passes each of the four values in inputMatrix[3] to another Read overload, together with a
 * setter that stores the result in Value1 to Value4. It then pairs each input value with its
 * result. ThirdLevelValues calls Read once per third-level value, with results already filtered.
 */
namespace ReportDesigner.Adapters
{
    using System.Collections.Generic;
    using System.Linq;
    using SimulatorModel;

    public partial class ForthLevelValues
    {
        public void Read<T>(IEnumerable<T> dataSource, System.Func<T, double> getValue, IList<VariableParameter> inputMatrix) where T : BaseResult
        {
            this.Read(dataSource, getValue, inputMatrix[3].Value1, inputMatrix[3].Parameter, v => Value1 = v);
            this.Read(dataSource, getValue, inputMatrix[3].Value2, inputMatrix[3].Parameter, v => Value2 = v);
            this.Read(dataSource, getValue, inputMatrix[3].Value3, inputMatrix[3].Parameter, v => Value3 = v);
            this.Read(dataSource, getValue, inputMatrix[3].Value4, inputMatrix[3].Parameter, v => Value4 = v);
            // Min and Max are the results at the smallest and largest non-null input values, not
            // the extremes of the results. For example, inputs 10, null, 30, 20 give Min = the
            // result for 10 and Max = the result for 30.
            var pairs = new[]
            {
                    new KeyValuePair<double?, double?>(inputMatrix[3].Value1, Value1),
                    new KeyValuePair<double?, double?>(inputMatrix[3].Value2, Value2),
                    new KeyValuePair<double?, double?>(inputMatrix[3].Value3, Value3),
                    new KeyValuePair<double?, double?>(inputMatrix[3].Value4, Value4)
                    }.Where(t => t.Key.HasValue);
            // If none of the four input values is set, Min and Max keep whatever they held before.
            if (pairs.Count() > 0)
            {
                var ordered = pairs.OrderBy(t => t.Key.Value).ToList();
                this.Min = ordered.FirstOrDefault().Value;
                if (ordered.Count > 0)
                {
                    this.Max = ordered.LastOrDefault().Value;
                }
            }
        }

        public double? Value1 { get; set; }

        public double? Value2 { get; set; }

        public double? Value3 { get; set; }

        public double? Value4 { get; set; }

        public double? Min { get; private set; }

        public double? Max { get; private set; }
    }
}
