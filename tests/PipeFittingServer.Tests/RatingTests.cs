using System;
using BelneLia.Hydraulics.PipeFittingServer;
using ThermoStandIn;
using Xunit;
using static PipeFittingServer.Tests.Fluids;

namespace PipeFittingServer.Tests
{
    /// <summary>Rating and sizing of a valve through PipeFitting.Calculate.</summary>
    public class RatingTests
    {
        /// <summary>
        /// A 0.1 bar drop across a 5 cm globe valve.
        /// </summary>
        const double D = 0.05, Drop = 1e4;

        static GlobeValve Make(Stream inlet, Stream outlet) =>
            new GlobeValve(D, inlet, outlet) { PhysicalPropertyPackage = Package, MethodPackage = MethodType.HTFSMethod, PressureDrop = -Drop };

        /// <summary>The globe valve's loss at the flow and diameter, Pa.</summary>
        static double Loss(double flow, double diameter)
        {
            var s = Water(flow, 5e5);
            double g = flow / (Math.PI / 4 * diameter * diameter);
            // The K refers to the flux on the given diameter, and the head uses water at 998
            // kg/m3.
            return new GlobeValve(diameter, s, Empty(s)).getKFactor(s, g) * g * g / (2 * 998);
        }

        [Fact]
        public void BothPressuresAndTheDiameterGiveTheFlow()
        {
            // Both pressures and the diameter are known and both flows erased, so the flow is
            // rated.
            var inlet = Water(1, 5e5); inlet.MassFlowrate.Erase();
            var outlet = Water(1, 5e5 - Drop); outlet.MassFlowrate.Erase();
            var valve = Make(inlet, outlet);
            double factor;
            // the mass balance rates the flow; with everything then known Calculate gives the dimension factor
            Assert.Equal(CalculatedResult.DimensionFactor, valve.Calculate(out factor));
            // A factor of 1 means the given diameter already matches the rated flow.
            Assert.Equal(1, factor, 2);
            double flow = inlet.MassFlowrate.Value;
            Assert.Equal(flow, outlet.MassFlowrate.Value, 9);
            // The rated flow must reproduce the drop to within 0.2 %, i.e. 20 Pa.
            Assert.Equal(Drop, Loss(flow, D), Drop * 0.002);

            var i2 = Water(1, 5e5); i2.MassFlowrate.Erase();
            var o2 = Water(1, 5e5 - Drop); o2.MassFlowrate.Erase();
            Assert.Equal(flow, Make(i2, o2).CalculateMassFlowrate(), flow * 0.002);

            // two liquids and no vapour: the first guess takes the liquid's density
            Stream Mixed(double p) => new Stream(new[] { Component.Water, Component.Decane }, new[] { 0.5, 0.5 }, 1, p, 300);
            var i3 = Mixed(5e5); i3.MassFlowrate.Erase();
            var o3 = Mixed(5e5 - Drop); o3.MassFlowrate.Erase();
            double mixedFlow = Make(i3, o3).CalculateMassFlowrate();
            var check = Mixed(5e5); check.MassFlowrate.Value = mixedFlow;
            Assert.Equal(-Drop, Make(check, Empty(check)).CalculatePressureDrop(), Drop * 0.002);
        }

        [Fact]
        public void RatingReachesAFlowAboveFiveTimesItsFirstGuess()
        {
            GateValve Open(Stream inlet, Stream outlet) =>
                new GateValve(D, D, 0, 1.0, inlet, outlet) { PhysicalPropertyPackage = Package, MethodPackage = MethodType.HTFSMethod };
            var inlet = Water(1, 5e5); inlet.MassFlowrate.Erase();
            var outlet = Water(1, 4.7e5); outlet.MassFlowrate.Erase();
            var valve = Open(inlet, outlet);
            valve.PressureDrop = -3e4;
            double flow = valve.CalculateMassFlowrate();
            // the first guess is 1 m/s of water through the port; the 0.3 bar drop needs about 48 kg/s
            Assert.True(flow > 5 * 998 * Math.PI / 4 * D * D);
            var check = Water(flow, 5e5);
            var after = Empty(check);
            Open(check, after).CalculatePressureDrop();
            Assert.Equal(3e4, P(check) - P(after), 3e4 * 0.002);
        }

        [Fact]
        public void BothPressuresAndTheFlowGiveTheDiameter()
        {
            var inlet = Water(3, 5e5);
            var outlet = Water(3, 5e5 - Drop);
            var valve = Make(inlet, outlet);
            // Erasing one port's diameter leaves the flow and both pressures known, so Calculate
            // sizes the valve.
            valve.GetPort(1).Diameter.Erase();   // sizing starts from the other port's diameter
            double size;
            Assert.Equal(CalculatedResult.Dimension, valve.Calculate(out size));
            Assert.Equal(Drop, Loss(3, size), Drop * 0.002);
            Assert.Equal(size, valve.GetPort(1).Diameter.Value, 12);

            // a drop below the valve's loss at ten times the diameter cannot be matched: the sizing ends and aborts
            var small = Make(Water(3, 5e5), Water(3, 5e5 - 0.01));
            small.PressureDrop = -0.01;
            small.GetPort(1).Diameter.Erase();
            Assert.Equal(CalculatedResult.Dimension, small.Calculate(out size));
            // A size of 0 marks the aborted sizing.
            Assert.Equal(0, size);
        }

        [Fact]
        public void AllKnownGiveTheDimensionFactor()
        {
            var valve = Make(Water(3, 5e5), Water(3, 5e5 - Drop));
            double factor;
            Assert.Equal(CalculatedResult.DimensionFactor, valve.Calculate(out factor));
            // Factor times D is the diameter matching the drop; the port's own diameter is not
            // changed.
            Assert.Equal(Drop, Loss(3, factor * D), Drop * 0.002);
            Assert.Equal(D, valve.GetPort(0).Diameter.Value, 12);
        }
    }
}
