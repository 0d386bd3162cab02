/*
 * Checks a 0.1 m pipe orifice with a 0.05 m bore and a 0.003 m plate. It covers the drop each K
 * method gives on water, the two-phase and two-liquid cases, gas whose drop passes the
 * compressible transition, and the contraction-expansion method. Beta4 is (d/D)^4 = 0.0625, which
 * moves K between the orifice and pipe velocities.
 */
using System;
using BelneLia.Hydraulics.HTFSMethodLib;
using BelneLia.Hydraulics.PipeFittingServer;
using ThermoStandIn;
using Xunit;
using static PipeFittingServer.Tests.Fluids;

namespace PipeFittingServer.Tests
{
    public class OrificeTests
    {
        const double D = 0.1, d = 0.05, Beta4 = 0.0625;
        static double Flux(double dia, double flow) => flow / (Math.PI / 4 * dia * dia);

        static Orifice Make(Stream inlet, Stream outlet, MethodType method) =>
            new Orifice(D, d, 0.003, inlet, outlet) { PhysicalPropertyPackage = Package, MethodPackage = method };

        [Fact]
        public void OrificeLosesItsKByEachMethod()
        {
            // Pipe velocity head: 10 kg/s over 0.00785 m2 is about 1273 kg/m2s, giving about 812
            // Pa at 998 kg/m3. Dividing K by 0.0625 multiplies it by 16.
            double head = Flux(D, 10) * Flux(D, 10) / (2 * 998);
            foreach (var method in new[] { MethodType.HTFSMethod, MethodType.CraneMethod, MethodType.Crane_HTFSMethod })
            {
                var inlet = Water(10, 5e5);
                var orifice = Make(inlet, Empty(inlet), method);
                double dp = orifice.CalculatePressureDrop();
                // getKFactor refers to the orifice velocity; the drop to the pipe's
                Assert.Equal(-orifice.getKFactor(inlet, Flux(D, 10)) / Beta4 * head, dp, 6);
            }

            // two phases: Crane-HTFS takes the momentum volume of the HTFS slip, smaller than the homogeneous volume
            var wet = GasLiquid(2, 10e5, 0.1);
            double crane = Make(wet, Empty(wet), MethodType.CraneMethod).CalculatePressureDrop();
            double craneHtfs = Make(wet, Empty(wet), MethodType.Crane_HTFSMethod).CalculatePressureDrop();
            Assert.True(Math.Abs(craneHtfs) < Math.Abs(crane) && craneHtfs < 0);

            // two liquids and no vapour take no two-phase multiplier
            var mixed = new Stream(new[] { Component.Water, Component.Decane }, new[] { 0.5, 0.5 }, 10, 5e5, 300);
            double plate = SinglePhaseFlow.KFactorForOrifice(D, d, 0.003, Flux(D, 10), mixed.CombinedLiquidPhase.Viscosity.Value);
            // The library's plate K, taken on the combined liquid viscosity and multiplied by
            // Beta4, must match the fitting's own K.
            Assert.Equal(plate * Beta4, Make(mixed, Empty(mixed), MethodType.HTFSMethod).getKFactor(mixed, Flux(D, 10)), 9);
        }

        [Fact]
        public void GasPastTheCompressibleTransition()
        {
            double Upstream(double transition)
            {
                var outlet = Gas(1.15, 5e5);
                var inlet = Empty(outlet);
                // Only the mass flow is set on the inlet, so the orifice solves for the upstream
                // pressure from the known 5 bar outlet.
                inlet.MassFlowrate.Value = 1.15;
                var orifice = Make(inlet, outlet, MethodType.HTFSMethod);
                orifice.CompressibleTransitionFactor = transition;
                orifice.CalculatePressureDrop();
                return P(inlet);
            }
            double incompressible = Upstream(1), compressible = Upstream(0.15);
            // With factor 1 the drop exceeds 15 % of the upstream pressure, so the 0.15 run lies
            // past its transition and must shift the result by more than 1 %.
            Assert.True(incompressible - 5e5 > 0.15 * incompressible);   // past the transition
            Assert.True(compressible > 5e5 && Math.Abs(compressible - incompressible) > 0.01 * incompressible);
        }

        [Fact]
        public void ContractionThenExpansion()
        {
            // through the swages: a sudden contraction 0.5 (1 - n)^0.75 and a Borda-Carnot expansion (1 - n)^2, throat heads
            var inlet = Water(10, 5e5);
            var outlet = Empty(inlet);
            double dp = Make(inlet, outlet, MethodType.ContractionExpansionMethod).CalculatePressureDrop();
            // Throat flux is about 5093 kg/m2s, giving a head near 13000 Pa. K is 0.403 + 0.5625,
            // about 0.966, so the drop is about 12550 Pa.
            double throatHead = Flux(d, 10) * Flux(d, 10) / (2 * 998);
            Assert.Equal(-(0.5 * Math.Pow(0.75, 0.75) + 0.5625) * throatHead, dp, 3);
            Assert.Equal(5e5 + dp, P(outlet), 3);
        }
    }
}
