/*
 * Holds one depth's laminar and turbulent velocity values for the flow-regime plot.
 */
namespace ReportDesigner.Adapters
{
    public class FlowMode
    {
        public double Depth { get; set; }

        public double Laminar { get; set; }

        public double Turbulent { get; set; }
    }
}
