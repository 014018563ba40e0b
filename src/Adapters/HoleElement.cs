/*
 * Describes one depth point of a pipe or hole outline. The diameters are halved into positive and
 * negative radii so a section can be drawn symmetrically around a zero axis. Write turns a
 * pipe-section list into top and bottom point pairs inside a BindingList.
 */
namespace ReportDesigner.Adapters
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using SimulatorModel;

    public class HoleElement
    {
        public double ID { get; set; }

        public double OD { get; set; }

        [Browsable(true)]
        public double Depth { get; set; }

        public string Name_P { get; set; }

        public string Name_N { get; set; }

        public double OuterRadius_P
        {
            get
            {
                return this.OD / 2;
            }
        }

        public double OuterRadius_N
        {
            get
            {
                return -this.OD / 2;
            }
        }

        public double InnerRadius_P
        {
            get
            {
                return this.ID / 2;
            }
        }

        public double InnerRadius_N
        {
            get
            {
                return -this.ID / 2;
            }
        }

        /// <summary>
        /// Walks the sections from last to first, consuming aTotalLength from the bottom up. It
        /// inserts at the front so the list ends in source order. For example, sections of length
        /// 0, 500 and 300 with a total of 1000 give depth ranges 0–200, 200–700 and 700–1000. The
        /// first section always takes whatever length remains.
        /// </summary>
        public static void Write(IList<PipeSection> aDataSource, BindingList<HoleElement> aRecipient, double aTotalLength)
        {
            aRecipient.Clear();
            bool labelOnNegativeSide = false;
            for (int i = aDataSource.Count - 1; i >= 0; i--)
            {
                PipeSection section = aDataSource[i];
                // Skips sections without a pipe or with zero length, except the first section.
                if (section._Pipe != null && (section.Length != 0 || section == aDataSource.FirstOrDefault()))
                {
                    var length = System.Math.Min(section.Length, aTotalLength);
                    if (i == 0)
                    {
                        length = aTotalLength;
                    }

                    var label = string.Format("{0} - {1} x {2}", section._Pipe._PipeType.Name, section._Pipe.OD, section._Pipe.ID);
                    // Only the deeper point of each pair carries the label. Labels alternate
                    // sides, with the deepest kept section using the positive side.
                    aRecipient.Insert(0, new HoleElement { ID = section._Pipe.ID, OD = section._Pipe.OD, Depth = aTotalLength, Name_N = labelOnNegativeSide ? label : string.Empty, Name_P = !labelOnNegativeSide ? label : string.Empty });
                    aRecipient.Insert(0, new HoleElement { ID = section._Pipe.ID, OD = section._Pipe.OD, Depth = aTotalLength - length});

                    labelOnNegativeSide = !labelOnNegativeSide;
                    aTotalLength -= length;
                    if (aTotalLength <= 0.0)
                    {
                        break;
                    }
                }
            }

            aRecipient.ResetBindings();
        }

        public double MD
        {
            get
            {
                return this.Depth;
            }
        }
    }
}
