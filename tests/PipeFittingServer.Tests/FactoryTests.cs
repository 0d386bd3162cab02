/*
 * Runs every type that a bend or valve factory lists through one check. The factory builds the
 * fitting on a 20 kg/s water inlet and an unknown outlet. Its ToString must give back the listed
 * type name, and the solved drop must be negative and equal the outlet pressure less 5e5 Pa.
 */
using System;
using BelneLia.Hydraulics.PipeFittingServer;
using BelneLia.Hydraulics.PropertyUtilities;
using Xunit;
using static PipeFittingServer.Tests.Fluids;

namespace PipeFittingServer.Tests
{
    public class FactoryTests
    {
        static void Check(string[] types, Func<int, FittingProperties> properties, Func<int, FittingProperties, StreamCollection, PipeFitting> create)
        {
            for (int type = 0; type < types.Length; type++)
            {
                var inlet = Water(20, 5e5);
                var outlet = Empty(inlet);
                var fitting = create(type, properties(type), new StreamCollection { inlet, outlet });
                Assert.Equal(types[type], fitting.ToString());
                fitting.PhysicalPropertyPackage = Package;
                double dp = fitting.CalculatePressureDrop();
                // The assertion message carries the type name and drop, so a failing index can be
                // identified.
                Assert.True(dp < 0, $"{types[type]}: {dp}");
                Assert.Equal(5e5 + dp, P(outlet), 6);
            }
        }

        [Fact]
        public void BendFactoryMakesEachBend()
        {
            Check(BendFactory.AvailableTypes(), BendFactory.GetProperties, BendFactory.CreateFitting);
        }

        [Fact]
        public void ValveFactoryMakesEachValve()
        {
            Check(ValveFactory.AvailableTypes(), ValveFactory.GetProperties, ValveFactory.CreateFitting);
        }
    }
}
