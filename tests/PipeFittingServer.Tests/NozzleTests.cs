using System;
using BelneLia.Hydraulics.HTFSMethodLib;
using BelneLia.Hydraulics.PipeFittingServer;
using BelneLia.Hydraulics.PropertyUtilities;
using Xunit;
using static PipeFittingServer.Tests.Fluids;

namespace PipeFittingServer.Tests
{
    public class NozzleTests
    {
        /// <summary>
        /// Diameter ratio 0.5 gives the area ratio n = 0.25 that KNozzle is built on.
        /// </summary>
        const double D = 0.1, d = 0.05;
        static readonly double Area = Math.PI / 4 * D * D;
        // Idelchik nozzle, pipe velocity: (0.05 + (1 - n)^2) / n^2 with n = 0.25
        static readonly double KNozzle = (0.05 + 0.75 * 0.75) / (0.25 * 0.25);

        static Nozzle Make(ThermoStandIn.Stream inlet, ThermoStandIn.Stream outlet) =>
            new Nozzle(D, d, inlet, outlet) { PhysicalPropertyPackage = Package, MethodPackage = MethodType.HTFSMethod };

        [Fact]
        public void LiquidLosesHalfKRhoUSquared()
        {
            var inlet = Water(10, 5e5);
            var outlet = Empty(inlet);
            double dp = Make(inlet, outlet).CalculatePressureDrop();
            // g is the mass flux on the pipe area: 10 / 0.007854 = 1273 kg/(m2 s), so 0.5 * 9.8 *
            // 1273^2 / 998 is about 7959 Pa.
            double g = 10 / Area, expected = 0.5 * 9.8 * g * g / 998;   // 7959 Pa
            Assert.Equal(9.8, KNozzle, 12);
            Assert.Equal(-expected, dp, 3);
            Assert.Equal(5e5 - expected, P(outlet), 3);
            Assert.Equal(H(inlet), H(outlet), 3);   // adiabatic, same velocity at both ports

            // water and decane, two liquids and no vapour: the mixture's density, no two-phase multiplier
            var mixed = new ThermoStandIn.Stream(new[] { ThermoStandIn.Component.Water, ThermoStandIn.Component.Decane }, new[] { 0.5, 0.5 }, 10, 5e5, 300);
            // Homogeneous density from the mass fractions: 1 / (0.000501 + 0.000685) is about 843
            // kg/m3.
            double rho = 1 / (0.5 / 998 + 0.5 / 730);
            Assert.Equal(-0.5 * 9.8 * g * g / rho, Make(mixed, Empty(mixed)).CalculatePressureDrop(), 3);

            // a liquid losing over 15 % of its inlet pressure has no gas throat to choke
            var low = Water(14, 1e5);
            var nozzle = Make(low, Empty(low));
            g = 14 / Area;
            // A 15601 Pa drop is 15.6 % of the 1e5 Pa inlet, just past the 15 % share the gas
            // transition uses.
            Assert.Equal(-0.5 * 9.8 * g * g / 998, nozzle.CalculatePressureDrop(), 3);   // 15601 Pa
            Assert.False(nozzle.IsChoked);
        }

        [Fact]
        public void GasBelowTransitionUsesItsDensity()
        {
            var inlet = Gas(1, 10e5);
            var outlet = Empty(inlet);
            var nozzle = Make(inlet, outlet);
            nozzle.CalculatePressureDrop();
            // Ideal-gas methane at 10 bar and 300 K: about 6.43 kg/m3.
            double rho = 10e5 * 16.04 / (8314.462618 * 300), g = 1 / Area;
            double expected = 0.5 * KNozzle * g * g / rho;
            Assert.Equal(10e5 - expected, P(outlet), 0);
            Assert.False(nozzle.IsChoked);
            Assert.True(T(outlet) < 300.0 && T(outlet) > 299.9);   // the faster outlet gas is a little colder
        }

        [Fact]
        public void GasLiquidTakesChisholmsPlateMultiplier()
        {
            var inlet = GasLiquid(2, 10e5, 0.1);
            var outlet = Empty(inlet);
            Make(inlet, outlet).CalculatePressureDrop();
            double rhoG = 10e5 * 16.04 / (8314.462618 * 300), rhoL = 730, x = 0.1, g = 2 / Area;
            // With x = 0.1 the bracket is 0.5 * 0.1 * 0.9 + 0.01 = 0.055, applied to the
            // liquid-density loss.
            double phi = 1 + (rhoL / rhoG - 1) * (0.5 * x * (1 - x) + x * x);
            double expected = 0.5 * KNozzle * phi * g * g / rhoL;
            Assert.Equal(10e5 - expected, P(outlet), 0);
        }

        [Fact]
        public void SonicThroatChokesAndEstimatesTheUpstreamState()
        {
            // the methane throat velocity passes its speed of sound (about 450 m/s)
            var outlet = Gas(8, 10e5);
            var inlet = Empty(outlet);
            var log = new MessageLogger();
            var nozzle = Make(inlet, outlet);
            nozzle.LogMessages = log;
            // A return of -1 marks a choked throat; the pressure drop is not a number to use.
            Assert.Equal(-1, nozzle.CalculatePressureDrop());
            Assert.True(nozzle.IsChoked);
            Assert.Equal(ChokedLocationEnum.Throat, nozzle.ChokedLocation);
            Assert.Equal("ChokedFlow", log.GetDiagnostic());
            // the upstream state passes the flow as critical flow through the throat
            double ratio = 0, flux = 0;
            Assert.True(HTFSUtility.CalculateCriticalPressureRatioAndMassFlux(inlet, Package, d / D, ref ratio, ref flux));
            // The critical mass flux times the throat area must give back the 8 kg/s through the
            // nozzle.
            Assert.Equal(8, flux * Math.PI / 4 * d * d, 2);
            Assert.True(P(inlet) > 10e5);

            var knownInlet = Gas(8, 10e5);
            // With the inlet already known there is no upstream state to estimate, so a choked
            // throat throws instead of returning -1.
            var ex = Assert.Throws<Exception>(() => Make(knownInlet, Empty(knownInlet)).CalculatePressureDrop());
            Assert.Equal(BelneLia.Hydraulics.AHResources.Resources.ChokedFlowInletPSpec, Root(ex));

            // a liquid has no critical flow: the upstream estimate fails rather than keep its trial pressure
            var water = Water(10, 2e5);
            Assert.Throws<Exception>(() => BelneLia.Hydraulics.FluidFlow.PipeFlowFunctions.getChokingUpstreamCondition(Package, water, Empty(water), D, d, 0, 1e-4));
        }
    }
}
