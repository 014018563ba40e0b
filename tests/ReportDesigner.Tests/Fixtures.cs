/*
 * Shared builders for the report tests. Two unit systems are defined here, and tests assign them
 * to CoreContext.CurrentUnitSystem before printing. Reports are built over an ObjectDataSource,
 * with the controls placed in a detail band. Bound creates data-bound controls, and Texts reads
 * back the printed page text after CreateDocument. WorkingFolder makes sure the default report
 * folder holds the landscape container that stored reports are merged into.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DevExpress.DataAccess.ObjectBinding;
using DevExpress.XtraReports.UI;
using EFCore;
using Xunit;

// Unit systems and the UI culture are process-wide, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ReportDesigner.Tests
{
    static class Fixtures
    {
        /// <summary>
        /// The two systems differ only in the length symbol and factor, so a test that switches
        /// between them sees only the length placeholder change.
        /// </summary>
        public static UnitSystem Metric = Units("m", 1), Imperial = Units("ft", 3.28084);

        /// <summary>
        /// Each system has two domains: system id 1000 gets the given symbol and factor, and system
        /// id 7000 gets "in" with no factor set.
        /// </summary>
        public static UnitSystem Units(string length, double factor) => new UnitSystem
        {
            Name = length,
            Domains =
            {
                new UnitSystemDomain { _Domain = new Domain { _SystemId = 1000 }, _UOM = new UOM { Symbol = length, Factor = factor } },
                new UnitSystemDomain { _Domain = new Domain { _SystemId = 7000 }, _UOM = new UOM { Symbol = "in" } }
            }
        };

        public static T Report<T>(object dataSource, params XRControl[] detail) where T : XtraReport, new()
        {
            // The data source may be an instance or a Type, since tests pass both; either way it
            // is wrapped in an ObjectDataSource.
            var r = new T { DataSource = new ObjectDataSource { DataSource = dataSource } };
            // A new detail band is added only when T's own layout has none, so reports that define
            // their own band keep it and receive the controls there.
            if (!r.Bands.OfType<DetailBand>().Any()) r.Bands.Add(new DetailBand());
            r.Bands.OfType<DetailBand>().First().Controls.AddRange(detail);
            return r;
        }

        public static BaseReport Report(object dataSource, params XRControl[] detail) => Report<BaseReport>(dataSource, detail);

        public static T Bound<T>(string member, string text = "") where T : XRControl, new()
        {
            var c = new T { Text = text };
            // Binds the control's Text to the data member; the optional text remains as the
            // starting Text, which a format string can then use.
            c.DataBindings.Add(new XRBinding("Text", null, member));
            return c;
        }

        /// <summary>
        /// The test host's base directory has no trailing separator, so ReportStorage's default
        /// folder is "&lt;bin&gt;Reports" here; the shipped container is copied there once.
        /// </summary>
        public static string WorkingFolder()
        {
            var lContainers = Path.Combine(ReportStorage.DefaultWorkingFolder, "Containers");
            Directory.CreateDirectory(lContainers);
            var lTarget = Path.Combine(lContainers, "Landscape.repx");
            // The copy happens only when the target is missing, so repeated calls reuse the first
            // copy taken from the bin folder's Reports\Containers.
            if (!File.Exists(lTarget)) File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Reports", "Containers", "Landscape.repx"), lTarget);
            return ReportStorage.DefaultWorkingFolder;
        }

        /// <summary>
        /// Gathers the text bricks of every page in page order; the list is empty until
        /// CreateDocument has run.
        /// </summary>
        public static List<string> Texts(this XtraReport r) => r.Pages.SelectMany(p => p.Texts).ToList();
    }
}
