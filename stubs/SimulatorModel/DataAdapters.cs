// Stand-in for the maker's DataAdapters converters: rheology rows and cuttings-bed intervals.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using SimulatorModel;

namespace DataAdapters
{
    public class RheologyParameter
    {
        public string NameWithUOM { get; set; }
        public double Value { get; set; }
    }

    public class RheologyToListConverter
    {
        public class RheologyParameters : List<RheologyParameter> { }

        // One row per double property of the rheology: "Name, unit" (unit from [Description]) and its value.
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return null;
            var rows = new RheologyParameters();
            foreach (var p in value.GetType().GetProperties().Where(p => p.PropertyType == typeof(double)).OrderBy(p => p.MetadataToken))
            {
                var unit = p.GetCustomAttributes(typeof(DescriptionAttribute), true).OfType<DescriptionAttribute>().FirstOrDefault()?.Description;
                rows.Add(new RheologyParameter { NameWithUOM = string.IsNullOrEmpty(unit) ? p.Name : p.Name + ", " + unit, Value = (double)p.GetValue(value, null) });
            }
            return rows;
        }
    }

    public class CuttingsBedInterval
    {
        public string Interval { get; set; }
        public double Height { get; set; }
    }

    public class BedHeightToIntervalsConverter
    {
        // Consecutive depth points with a cuttings bed (BedHeight > 0) make one interval.
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var result = new List<CuttingsBedInterval>();
            DepthData first = null, last = null;
            double height = 0;
            Action close = () => { if (first != null) result.Add(new CuttingsBedInterval { Interval = $"{first.MD} - {last.MD}", Height = height }); first = null; };
            foreach (var d in value as IEnumerable<DepthData> ?? Enumerable.Empty<DepthData>())
            {
                if (d.BedHeight > 0)
                {
                    if (first == null) { first = d; height = 0; }
                    last = d;
                    height = Math.Max(height, d.BedHeight);
                }
                else close();
            }
            close();
            return result;
        }
    }
}
