/*
 * Tests for swage fittings: sudden and gradual contractions and enlargements, vessel inlets and
 * outlets, compressible gas flow, and rejecting bad geometry. The expected values are in velocity
 * heads of the small end, built with density 998 and 10 kg/s. A Swage is set up by one shared
 * helper that picks the method and the compressible transition factor.
 */
using System;
using BelneLia.Hydraulics.PipeFittingServer;
using ThermoStandIn;
using Xunit;
using static PipeFittingServer.Tests.Fluids;

namespace PipeFittingServer.Tests
{
    public class SwageTests
    {
        /// <summary>
        /// Mass flux for the given flow through diameter d.
        /// </summary>
        static double Flux(double d, double flow = 10) => flow / (Math.PI / 4 * d * d);

        /// <summary>
        /// Transition defaults to 0.15; the gas test passes 0, 0.01 and 0.9 to switch between
        /// solvers.
        /// </summary>
        static double Drop(Swage swage, MethodType method, double transition = 0.15)
        {
            swage.PhysicalPropertyPackage = Package;
            swage.MethodPackage = method;
            swage.CompressibleTransitionFactor = transition;
            return swage.CalculatePressureDrop();
        }

        [Fact]
        public void ContractionsLoseKAndAccelerate()
        {
            // static drop = (K + 1 - b^4) G_small^2 / (2 rho), K on the small end
            double head = Flux(0.05) * Flux(0.05) / (2 * 998);
            // With b = 0.5, b⁴ = 0.0625, and the small-end head is about 5093² / 1996 ≈ 13 kPa.
            foreach (var make in new Func<Stream, Stream, Swage>[] {
                (i, o) => new SuddenContraction(0.1, 0.05, i, o), (i, o) => new GradualContraction(0.1, 0.05, 30, i, o) })
            {
                var inlet = Water(10, 5e5);
                var outlet = Empty(inlet);
                var swage = make(inlet, outlet);
                double dp = Drop(swage, MethodType.HTFSMethod);
                // The returned value is negative for a static loss.
                Assert.Equal(-(swage.getKFactor(inlet, Flux(0.05)) + 1 - 0.0625) * head, dp, 6);
                // Enthalpy takes up the kinetic change: velocity goes from about 1.28 to 5.10 m/s,
                // so H falls by about 12.2 J/kg.
                Assert.Equal(H(inlet) + 0.5 * (Math.Pow(Flux(0.1) / 998, 2) - Math.Pow(Flux(0.05) / 998, 2)), H(outlet), 6);
            }
            // Crane formula 2, K2 = 0.5 (1 - b^2) / b^4 on the large end
            var c = Water(10, 5e5);
            // K2 = 0.5 × 0.75 / 0.0625 = 6.0 on the large end; times b⁴ gives 0.375 small-end
            // heads.
            Assert.Equal(-(6.0 * 0.0625 + 1 - 0.0625) * head, Drop(new SuddenContraction(0.1, 0.05, c, Empty(c)), MethodType.CraneMethod), 6);
        }

        [Fact]
        public void EnlargementsRecoverPressure()
        {
            // Borda-Carnot: the static change is (1 - b^4) - (1 - b^2)^2 small-end heads, a rise
            double head = Flux(0.05) * Flux(0.05) / (2 * 998);
            var inlet = Water(10, 5e5);
            // (1 − 0.0625) − 0.5625 = 0.375 heads, a rise of about 4.9 kPa for both methods.
            Assert.Equal(((1 - 0.0625) - 0.5625) * head, Drop(new SuddenEnlargement(0.05, 0.1, inlet, Empty(inlet)), MethodType.HTFSMethod), 6);
            Assert.Equal(((1 - 0.0625) - 0.5625) * head, Drop(new SuddenEnlargement(0.05, 0.1, inlet, Empty(inlet)), MethodType.CraneMethod), 6);
            var gradual = new GradualEnlargement(0.05, 0.1, 10, inlet, Empty(inlet));
            double k = gradual.getKFactor(inlet, Flux(0.05));
            // The gradual enlargement's own K replaces the Borda-Carnot loss term.
            Assert.Equal(((1 - 0.0625) - k) * head, Drop(gradual, MethodType.HTFSMethod), 6);
            // an outlet into a vessel loses the velocity head it would recover: no static change
            Assert.Equal(0, Drop(new Outlet(0.1, 0, inlet, Empty(inlet)), MethodType.HTFSMethod), 0);
        }

        [Fact]
        public void InletsFromAVessel()
        {
            var inlet = Water(10, 5e5);
            // Ten diameters give b² = 0.01 and b⁴ = 1e-4, so k = 0.5 × 0.99^0.75.
            double head = Flux(0.05) * Flux(0.05) / (2 * 998), k = 0.5 * Math.Pow(1 - 0.01, 0.75);
            // the inlets are contractions from ten diameters
            Assert.Equal(-(k + 1 - 1e-4) * head, Drop(new BordaInlet(0.05, inlet, Empty(inlet)), MethodType.HTFSMethod), 6);
            Assert.Equal(-(k + 1 - 1e-4) * head, Drop(new FlushInlet(0.05, 0.002, inlet, Empty(inlet)), MethodType.HTFSMethod), 6);
        }

        [Fact]
        public void CompressibleGasContraction()
        {
            // Returns the outlet-minus-inlet difference for a gas contraction at the given
            // transition factor.
            double Run(double transition)
            {
                var inlet = Gas(2, 10e5);
                var outlet = Empty(inlet);
                Drop(new SuddenContraction(0.1, 0.05, inlet, outlet), MethodType.CraneMethod, transition);
                // adiabatic: the compressible solver keeps the stagnation enthalpy
                if (transition < 0.5) Assert.Equal(H(inlet) + 0.5 * Math.Pow(Flux(0.1, 2) / inlet.GetPhaseByID(0).Density.Value, 2),
                             H(outlet) + 0.5 * Math.Pow(Flux(0.05, 2) / outlet.GetPhaseByID(0).Density.Value, 2), 1);
                return P(outlet) - P(inlet);
            }
            // Factors 0 and 0.01 are both expected to use the compressible solver, and 0.9 the
            // incompressible one.
            double compressible = Run(0), pastTransition = Run(0.01), incompressible = Run(0.9);
            Assert.Equal(compressible, pastTransition, 6);
            Assert.NotEqual(compressible, incompressible, 0);
            // The two solvers must differ but stay within 25 % of each other.
            Assert.InRange(compressible / incompressible, 0.8, 1.25);

            // an enlargement solved from its known outlet: the inlet lies below it, and passes back to that outlet
            var outlet2 = Gas(2, 10e5);
            // Only the outlet is known; the inlet is given just the flow.
            var inlet2 = Empty(outlet2); inlet2.MassFlowrate.Value = 2;
            Drop(new SuddenEnlargement(0.05, 0.1, inlet2, outlet2), MethodType.CraneMethod, 0);
            // An enlargement raises pressure, so the back-solved inlet must lie more than 0.2 bar
            // below the outlet.
            Assert.True(P(inlet2) < 0.98e6);
            var forward = new Stream(inlet2.Components, inlet2.Fractions, 2, P(inlet2), T(inlet2));
            var after = Empty(forward);
            Drop(new SuddenEnlargement(0.05, 0.1, forward, after), MethodType.CraneMethod, 0);
            // Running forward from that inlet must return to 10 bar within 10 Pa.
            Assert.Equal(10e5, P(after), 10e5 * 1e-5);
        }

        [Fact]
        public void ContractionWithALargerOutletIsRefused()
        {
            var inlet = Water(10, 5e5);
            // Swapped diameters make the outlet larger, which a contraction refuses with this
            // message.
            var ex = Assert.Throws<Exception>(() => Drop(new SuddenContraction(0.05, 0.1, inlet, Empty(inlet)), MethodType.HTFSMethod));
            Assert.Equal("A contraction must have a smaller outlet diameter than inlet diameter.", Root(ex));
        }
    }
}
