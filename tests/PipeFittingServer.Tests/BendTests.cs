using System;
using BelneLia.Hydraulics.PipeFittingServer;
using ThermoStandIn;
using Xunit;
using static PipeFittingServer.Tests.Fluids;

namespace PipeFittingServer.Tests
{
    public class BendTests
    {
        const double D = 0.1023, Ft = 0.017;   // 4 in schedule 40
        /// <summary>
        /// Head is the velocity head G^2/(2 rho) of 10 kg/s through bore D, with 998 as the water
        /// density: G ≈ 1217 kg/(m2 s), so Head ≈ 742 Pa and 14 fT ≈ 177 Pa.
        /// </summary>
        static readonly double Head = Math.Pow(10 / (Math.PI / 4 * D * D), 2) / (2 * 998);

        /// <summary>
        /// Returns the pressure change, outlet less inlet, so every loss comes out negative.
        /// </summary>
        static double Drop(PipeFitting bend, MethodType method)
        {
            bend.PhysicalPropertyPackage = Package;
            bend.MethodPackage = method;
            return bend.CalculatePressureDrop();
        }

        [Fact]
        public void CircularBendByEachMethod()
        {
            var inlet = Water(10, 5e5);
            // Crane TP-410: a 90 degree bend of r/d = 1.5 is 14 fT
            var crane = new CircularBend(D, 90, 1.5 * D, inlet, Empty(inlet));
            Assert.Equal(-14 * Ft * Head, Drop(crane, MethodType.CraneMethod), 6);
            // For single-phase water, Crane-HTFS must give the plain Crane value.
            Assert.Equal(-14 * Ft * Head, Drop(new CircularBend(D, 90, 1.5 * D, inlet, Empty(inlet)), MethodType.Crane_HTFSMethod), 6);

            // Idelchik: A1 B1 + 0.0175 lambda (R/D) angle with A1 = 1 and B1 = 0.21 / 1.5^0.5 at 90 degrees
            var htfs = new CircularBend(D, 90, 1.5 * D, inlet, Empty(inlet));
            double dp = Drop(htfs, MethodType.HTFSMethod);
            // Reynolds number G D / mu with 1e-3 as the viscosity; the roughness of 0 below makes
            // the friction factor a smooth-pipe one.
            double re = 10 / (Math.PI / 4 * D * D) * D / 1e-3;
            double lambda = BelneLia.Hydraulics.HTFSMethodLib.SinglePhaseFlow.FrictionFactor(re, 0);
            // Checked to three places only, looser than the six used for the Crane values.
            Assert.Equal(-(0.21 / Math.Sqrt(1.5) + 0.0175 * lambda * 1.5 * 90) * Head, dp, 3);

            Assert.Equal(0, Drop(new CircularBend(D, 90, 1.5 * D, inlet, Empty(inlet)), MethodType.StaticPressureMethod));
            Assert.Equal(0, Drop(new CircularBend(D, 90, 1.5 * D, inlet, Empty(inlet)), MethodType.TotalPressureMethod), 9);

            // a loss greater than the inlet pressure: the solve fails, the drop is empty and the outlet is left unknown
            var low = Water(100, 1e5);
            var unsolved = Empty(low);
            // 100 kg/s through 0.05 m is G ≈ 50 900 kg/(m2 s), one velocity head ≈ 1.3e6 Pa, about
            // thirteen times the 1e5 Pa inlet.
            var failing = new CircularBend(0.05, 90, 0.075, low, unsolved) { PhysicalPropertyPackage = Package, MethodPackage = MethodType.HTFSMethod };
            double result;
            Assert.Equal(CalculatedResult.Failed, failing.Calculate(out result));
            // A failed solve must leave the outlet pressure unknown rather than writing a negative
            // value into it.
            Assert.True(unsolved.GetPhaseByID(0).Pressure.IsUnknown);
        }

        [Fact]
        public void MitreBendCutsAndGuideVanes()
        {
            var inlet = Water(10, 5e5);
            // Crane: a single 90 degree mitre is 60 fT; two cuts of 45 degrees are 2 x 15 fT; vanes take two thirds off
            Assert.Equal(-60 * Ft * Head, Drop(new MitreBend(D, 90, 0, inlet, Empty(inlet)), MethodType.CraneMethod), 6);
            var twoCuts = new MitreBend(D, 90, 0, inlet, Empty(inlet)) { NumberOfCuts = 2 };
            // 2 x 15 fT = 30 fT, half the single mitre.
            Assert.Equal(-30 * Ft * Head, Drop(twoCuts, MethodType.CraneMethod), 6);
            var vanes = new MitreBend(D, 90, 0, inlet, Empty(inlet)) { NumberOfGuideVanes = 3 };
            // Three vanes leave one third of 60 fT, that is 20 fT.
            Assert.Equal(-20 * Ft * Head, Drop(vanes, MethodType.CraneMethod), 6);

            // Idelchik's sharp 90 degree elbow: 0.95 sin^2(45) + 2.05 sin^4(45) = 0.9875, less with two cuts
            double single = Drop(new MitreBend(D, 90, 0, inlet, Empty(inlet)), MethodType.HTFSMethod);
            // Precision 0 compares to the nearest pascal: about 732 Pa expected.
            Assert.Equal(-0.9875 * Head, single, 0);
            // Drops are negative, so "greater" means a smaller loss with two cuts.
            Assert.True(Drop(new MitreBend(D, 90, 0, inlet, Empty(inlet)) { NumberOfCuts = 2 }, MethodType.HTFSMethod) > single);
            Assert.Equal(0, Drop(new MitreBend(D, 90, 0, inlet, Empty(inlet)), MethodType.StaticPressureMethod));
        }
    }
}
