/*
 * Checks valve pressure drops for ball, butterfly, gate and globe valves against K-factor velocity
 * heads for water at 10 kg/s. The flux G is 10 / (0.7854 × 0.1023²) ≈ 1217 kg/m²s. Valves builds
 * the four types in a fixed order, fully or partly open, so an index picks the same type in either
 * set. Drop sets the property and method packages before calculating. The tests cover every
 * method, the extra loss of part opening, the total-pressure method, a refused part-open Crane
 * case, and a two-phase multiplier.
 */
using System;
using BelneLia.Hydraulics.PipeFittingServer;
using ThermoStandIn;
using Xunit;
using static PipeFittingServer.Tests.Fluids;

namespace PipeFittingServer.Tests
{
    public class ValveTests
    {
        const double D = 0.1023;
        static readonly double G = 10 / (Math.PI / 4 * D * D);

        static Valve[] Valves(Stream inlet, Stream outlet, bool partlyOpen)
        {
            if (!partlyOpen)
                return new Valve[] { new BallValve(D, inlet, outlet), new ButterflyValve(D, inlet, outlet), new GateValve(D, inlet, outlet), new GlobeValve(D, inlet, outlet) };
            // The order ball, butterfly, gate, globe must match the fully open array, because the
            // tests compare entries by index.
            return new Valve[] { new BallValve(D, D, 0, 50, inlet, outlet), new ButterflyValve(D, 1.0, 50, inlet, outlet),
                                 new GateValve(D, D, 0, 0.5, inlet, outlet), new GlobeValve(D, D, 0, 0.5, inlet, outlet) { } };
        }

        static double Drop(Valve valve, MethodType method)
        {
            valve.PhysicalPropertyPackage = Package;
            valve.MethodPackage = method;
            return valve.CalculatePressureDrop();
        }

        [Fact]
        public void EachValveLosesItsKVelocityHeadsByEveryMethod()
        {
            foreach (MethodType method in new[] { MethodType.HTFSMethod, MethodType.CraneMethod, MethodType.Crane_HTFSMethod })
                for (int i = 0; i < 4; i++)
                {
                    var inlet = Water(10, 5e5);
                    var outlet = Empty(inlet);
                    Valve valve = Valves(inlet, outlet, false)[i];
                    double dp = Drop(valve, method);
                    double k = valve.getKFactor(inlet, G);
                    // The drop is negative, −K·G²/(2ρ) with ρ = 998, and the outlet pressure is
                    // the inlet's 5e5 plus that drop.
                    Assert.Equal(-0.5 * k * G * G / 998, dp, 6);
                    Assert.Equal(5e5 + dp, P(outlet), 6);
                }
        }

        [Fact]
        public void AClosedDownValveLosesMore()
        {
            for (int i = 0; i < 4; i++)
            {
                var inlet = Water(10, 5e5);
                double open = Drop(Valves(inlet, Empty(inlet), false)[i], MethodType.HTFSMethod);
                double closed = Drop(Valves(inlet, Empty(inlet), true)[i], MethodType.HTFSMethod);
                // A partly open valve must lose more than twice the fully open one, compared by
                // magnitude since both drops are negative.
                Assert.True(Math.Abs(closed) > 2 * Math.Abs(open), $"valve {i}: {closed} against {open}");
            }
        }

        [Fact]
        public void TotalPressureMethodLeavesOnlyTheChangeOfSection()
        {
            var inlet = Water(10, 5e5);
            var outlet = Empty(inlet);
            // With equal inlet and outlet sections, this method gives a zero drop and the outlet
            // keeps 5e5.
            Assert.Equal(0, Drop(new GateValve(D, inlet, outlet), MethodType.TotalPressureMethod), 9);
            Assert.Equal(5e5, P(outlet), 6);
        }

        [Fact]
        public void PartOpeningByCraneIsRefused()
        {
            var inlet = Water(10, 5e5);
            var gate = new GateValve(D, D, 0, 0.5, inlet, Empty(inlet));
            // The thrown exception's innermost message must be the resource text for a partially
            // opened gate.
            Assert.Equal(BelneLia.Hydraulics.AHResources.Resources.PartiallyOpenedNotSupportedGate,
                         Root(Assert.Throws<Exception>(() => Drop(gate, MethodType.CraneMethod))));
        }

        [Fact]
        public void TwoPhaseValveTakesChisholmsMultiplier()
        {
            var inlet = GasLiquid(2, 10e5, 0.1);
            var outlet = Empty(inlet);
            var gate = new GateValve(D, inlet, outlet) { PhysicalPropertyPackage = Package, MethodPackage = MethodType.HTFSMethod };
            double dp = gate.CalculatePressureDrop();
            // rg is the ideal-gas methane density, 10e5 × 16.04 / (8314.46 × 300) ≈ 6.43 kg/m³,
            // and g ≈ 243 kg/m²s.
            double g = 2 / (Math.PI / 4 * D * D), rl = 730, rg = 10e5 * 16.04 / (8314.462618 * 300);
            // k = 300/Re + 0.10 with Re = gD/μ ≈ 29300, so k ≈ 0.110. phi follows Chisholm's
            // B·x(1−x) + x² with B = 0.5 and x = 0.1: 1 + 112.5 × 0.055 ≈ 7.19.
            double k = 300 / (g * D / 8.5e-4) + 0.10, phi = 1 + (rl / rg - 1) * (0.5 * 0.1 * 0.9 + 0.01);
            // The precision of 0 checks the drop only to whole pascals, as the hand values are
            // approximate.
            Assert.Equal(-0.5 * k * g * g / rl * phi, dp, 0);
        }
    }
}
