/*
 * Checks DataNavigator, which starts at projects and steps down through owned objects, one level
 * per Next, until it reaches a requested type. Each test seeds two parallel project trees whose
 * names end in 1 or 2, so lookups by exact name tell the branches apart. The first test walks one
 * branch forward and back while checking the Next/Back commands and Path. The second test drives
 * the navigator to the bottom level for each registered type and checks what is listed there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EFCore;
using SimulatorModel;
using Xunit;

namespace ReportDesigner.Tests
{
    public class NavigatorTests
    {
        // Two projects saved through one context; the navigator reads them through a new one.
        static SimulatorContext Seeded()
        {
            // The GUID makes the connection name unique for each call, so every seeding starts
            // from its own store.
            var cs = "navigator-" + Guid.NewGuid();
            using (var context = new SimulatorContext(cs))
            {
                foreach (var n in new[] { "1", "2" })
                {
                    // The same process object sits in the interval's SimulationProcesses and in
                    // the DrillingModeTest's Calculator, so the second test can check that link
                    // after reading it back.
                    var process = new SimulationProcess { Name = "S" + n, Fluids = { new BaseFluidInHole { Name = "F" + n } } };
                    var interval = new DrillingInterval
                    {
                        Name = "I" + n,
                        SimulationProcesses = { process },
                        Wellbores = { new Wellbore { Name = "W" + n } },
                        DrillStrings = { new DrillString { Name = "D" + n } },
                        CasingStrings = { new CasingString { Name = "C" + n } },
                        Optimizations =
                        {
                            new BitJetsOptimization { Name = "B" + n }, new ECDOptimization { Name = "E" + n },
                            new TrippingOptimization { Name = "T" + n }, new IntervalDrillingMap { Name = "M" + n },
                            new DrillingModeTest { Name = "DM" + n, Calculator = process }, new TrippingModeTest { Name = "TM" + n }
                        }
                    };
                    context.Projects.Add(new Project { Name = "P" + n, DrilledIntervals = { interval }, InitialMuds = { new ProjectInitialMud { Name = "IM" + n } } });
                }
                context.SaveChanges();
            }
            // The using block has already disposed the seeding context, so only this new context
            // is handed to the navigator.
            return new SimulatorContext(cs);
        }

        /// <summary>
        /// Names are sorted, so assertions don't depend on the order in which the context returns
        /// objects.
        /// </summary>
        static IEnumerable<string> Names(DataNavigator navigator) => navigator.AvailableObjects.Select(t => t.Name).OrderBy(t => t);

        /// <summary>
        /// Single throws when the name is missing or appears twice, so each Pick also checks that
        /// the name is unique at the current level.
        /// </summary>
        static void Pick(DataNavigator navigator, string name) => navigator.Selected = navigator.AvailableObjects.Single(t => t.Name == name);

        [Fact]
        public void DataNavigator_WalksDownTheOwnerChain()
        {
            var navigator = new DataNavigator(typeof(SimulationProcess), Seeded());
            Assert.Equal(new[] { "P1", "P2" }, Names(navigator));
            // At the root nothing is selected yet, so Next is disabled, and Back is disabled
            // because there is no level above.
            Assert.False(navigator.Next.CanExecute(null));
            Assert.False(navigator.Back.CanExecute(null));

            Pick(navigator, "P2");
            navigator.Next.Execute(null);
            Assert.Equal(new[] { "I2" }, Names(navigator));
            // Stepping down clears the selection, so Next is disabled again until an interval is
            // picked.
            Assert.False(navigator.Next.CanExecute(null));
            Pick(navigator, "I2");
            navigator.Next.Execute(null);
            Pick(navigator, "S2");
            Assert.Equal(typeof(SimulationProcess), navigator.Selected.GetType());
            Assert.False(navigator.Next.CanExecute(null));
            // Path joins the selected names of each level with backslashes: P2, then I2, then S2.
            Assert.Equal("P2\\I2\\S2", navigator.Path);

            navigator.Back.Execute(null);
            Assert.Equal("P2\\I2", navigator.Path);
            navigator.Back.Execute(null);
            Pick(navigator, "P1");
            navigator.Next.Execute(null);
            // After going back to the projects and choosing P1, Next opens P1's intervals with
            // nothing selected, so Path ends in a separator ("P1\") and only I1 is listed.
            Assert.Null(navigator.Selected);
            Assert.Equal("P1\\", navigator.Path);
            Assert.Equal(new[] { "I1" }, Names(navigator));
        }

        [Fact]
        public void DataNavigator_ReachesEveryRegisteredTypeWithItsOwnClass()
        {
            var context = Seeded();
            var types = new[]
            {
                typeof(DrillingInterval), typeof(Wellbore), typeof(ProjectInitialMud), typeof(DrillString), typeof(CasingString),
                typeof(CustomOptimization), typeof(BitJetsOptimization), typeof(DrillingModeTest), typeof(ECDOptimization),
                typeof(TrippingOptimization), typeof(IntervalDrillingMap), typeof(SimulationProcess), typeof(BaseFluidInHole)
            };
            // For each type, the loop takes the first object at every level until Next is
            // disabled; the last level must list only instances of that type from that type's
            // assembly.
            foreach (var type in types)
            {
                var navigator = new DataNavigator(type, context);
                Pick(navigator, "P1");
                while (navigator.Next.CanExecute(null))
                {
                    navigator.Next.Execute(null);
                    navigator.Selected = navigator.AvailableObjects.First();
                }
                Assert.NotEmpty(navigator.AvailableObjects);
                Assert.All(navigator.AvailableObjects, t => Assert.True(type.IsAssignableFrom(t.GetType()) && t.GetType().Assembly == type.Assembly));
            }
            var modeTests = new DataNavigator(typeof(DrillingModeTest), context);
            Pick(modeTests, "P1");
            modeTests.Next.Execute(null);
            Pick(modeTests, "I1");
            modeTests.Next.Execute(null);
            // The mode-test level lists TM1 next to DM1.
            Assert.Equal(new[] { "DM1", "TM1" }, Names(modeTests));
            // The Calculator read back through the navigator's context is the process saved as S1.
            Assert.Equal("S1", ((DrillingModeTest)modeTests.AvailableObjects.First(t => t.Name == "DM1")).Calculator.Name);
        }
    }
}
