/*
 * Splits results along the third input-matrix parameter. For each of the four values set in
 * inputMatrix[2], it keeps only the results whose value for that parameter equals it. It then
 * passes them to the matching ForthLevelValues, which splits them further along the fourth
 * parameter. Together they form up to a four-by-four grid of results.
 */
namespace ReportDesigner.Adapters
{
    using System.Collections.Generic;
    using System.Linq;
    using SimulatorModel;

    public class ThirdLevelValues
    {
        public void Read<T>(IEnumerable<T> dataSource, System.Func<T, double> getValue, IList<VariableParameter> inputMatrix) where T : BaseResult
        {
            if (inputMatrix[2].Value1.HasValue)
            {
                // The equality test is exact, and the filter is lazy, so it runs inside
                // ForthLevelValues.Read. A value left null leaves its ForthLevelValues unchanged.
                this.Value1.Read(dataSource.Where(t => t.GetValue(inputMatrix[2].Parameter, false) == inputMatrix[2].Value1.Value), getValue, inputMatrix);
            }

            if (inputMatrix[2].Value2.HasValue)
            {
                this.Value2.Read(dataSource.Where(t => t.GetValue(inputMatrix[2].Parameter, false) == inputMatrix[2].Value2.Value), getValue, inputMatrix);
            }

            if (inputMatrix[2].Value3.HasValue)
            {
                this.Value3.Read(dataSource.Where(t => t.GetValue(inputMatrix[2].Parameter, false) == inputMatrix[2].Value3.Value), getValue, inputMatrix);
            }

            if (inputMatrix[2].Value4.HasValue)
            {
                this.Value4.Read(dataSource.Where(t => t.GetValue(inputMatrix[2].Parameter, false) == inputMatrix[2].Value4.Value), getValue, inputMatrix);
            }
        }

        public ForthLevelValues Value1 { get; private set; } = new ForthLevelValues();

        public ForthLevelValues Value2 { get; private set; } = new ForthLevelValues();

        public ForthLevelValues Value3 { get; private set; } = new ForthLevelValues();

        public ForthLevelValues Value4 { get; private set; } = new ForthLevelValues();
    }
}
