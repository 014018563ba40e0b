/*
 * Collects, for one hole depth, the pore and fracture densities, two bounds offset by the ECD
 * safety margin, and four result grids. Each grid is split by the third and fourth input-matrix
 * parameters through ThirdLevelValues.
 */
namespace ReportDesigner.Adapters
{
    using System.Collections.Generic;
    using System.Linq;
    using SimulatorModel;

    public class ProfileDataRecord
    {
        public ProfileDataRecord(IEnumerable<ProfileData> dataSource, double depth)
        {
            HoleDepth = depth;
            // Matches on exact equality of depth, so the depth must be one of the stored HoleDepth
            // values. With no match, every number stays zero and the grids stay empty.
            var q = dataSource.Where(t => t.HoleDepth == depth).ToList();
            if (q.FirstOrDefault() != null)
            {
                var map = q.FirstOrDefault().Owner;
                PoreEqDensity = q.FirstOrDefault().PoreEqDensity;
                FractureEqDensity = q.FirstOrDefault().FractureEqDensity;
                // The margin narrows the density range from both ends. Pore 1.10, fracture 1.50
                // and margin 0.05 give OWMin 1.15 and OWMax 1.45.
                OWMin = q.FirstOrDefault().PoreEqDensity + map.ECDSafetyMargin;
                OWMax = q.FirstOrDefault().FractureEqDensity - map.ECDSafetyMargin;
                // Each grid reads the same matching results but selects a different value from
                // them.
                TransportRatio.Read(q, v => v.TransportEfficiency, map.InputMatrix);
                ECD.Read(q, v => v.ECD, map.InputMatrix);
                CuttingsConcentration.Read(q, v => v.CuttingsVolume, map.InputMatrix);
                BedHeight.Read(q, v => v.BedHeight, map.InputMatrix);
            }
        }

        public double HoleDepth { get; private set; }

        public double PoreEqDensity { get; private set; }

        public double FractureEqDensity { get; private set; }

        public double OWMin { get; private set; }

        public double OWMax { get; private set; }

        public ThirdLevelValues ECD { get; private set; } = new ThirdLevelValues();

        public ThirdLevelValues CuttingsConcentration { get; private set; } = new ThirdLevelValues();

        public ThirdLevelValues BedHeight { get; private set; } = new ThirdLevelValues();

        public ThirdLevelValues TransportRatio { get; private set; } = new ThirdLevelValues();
    }
}
