/*
 * Runs the two- and three-phase Tulsa unified model on one pipe cell and checks the regime and
 * holdup figures it reports. Run builds a 0.1 m by 20 m cell at a given angle with a fixed
 * roughness. It then calculates the pressure drop, which writes the regime onto the outlet stream
 * and the holdups onto the cell. TwoPhase puts methane with 1 unit of decane through Run. The
 * tests compare the regime and holdup across gas rates and slopes, then check the water pattern
 * and water holdup of the three-phase variant.
 */
using System;
using BelneLia.Hydraulics.FluidFlowInterfaceAndEnum;
using BelneLia.Hydraulics.PipeFittingServer;
using ThermoStandIn;
using Xunit;
using static PipeFittingServer.Tests.Fluids;

namespace PipeFittingServer.Tests
{
    public class TulsaTests
    {
        /// <summary>
        /// The property package, method and roughness are set in the initializer, so they are in
        /// place before CalculatePressureDrop reads them.
        /// </summary>
        static PipeCell Run(Stream inlet, MethodType method, double angle, out Stream outlet)
        {
            outlet = Empty(inlet);
            var pipe = new PipeCell(0.1, 20, angle, inlet, outlet) { PhysicalPropertyPackage = Package, MethodPackage = method, Roughness = 4.57e-5 };
            pipe.CalculatePressureDrop();
            return pipe;
        }

        static (string regime, double holdUp) TwoPhase(double gas, double angle)
        {
            var inlet = new Stream(new[] { Component.Methane, Component.Decane }, new[] { gas, 1.0 }, gas + 1.0, 20e5, 300);
            Stream outlet;
            var pipe = Run(inlet, MethodType.TulsaUnifiedModel2P, angle, out outlet);
            // The regime must come back the same on both streams, so either stream can be used to
            // read it.
            Assert.Equal(outlet.FlowRegime, inlet.FlowRegime);
            return (outlet.FlowRegime, pipe.LiquidHoldup);
        }

        [Fact]
        public void GasRateMovesTheRegimeFromStratifiedToSlugToAnnular()
        {
            // 1 kg/s of decane with 0.1, 0.3 and 1 kg/s of methane at 20 bar in a 0.1 m line
            var flat = new[] { TwoPhase(0.1, 0), TwoPhase(0.3, 0), TwoPhase(1.0, 0) };
            Assert.StartsWith("Stratified", flat[0].regime);
            Assert.Equal("Slug", flat[1].regime);
            Assert.Equal("Annular", flat[2].regime);
            // Holdup has to fall strictly as the gas rate rises, from stratified to slug to
            // annular.
            Assert.True(flat[0].holdUp > flat[1].holdUp && flat[1].holdUp > flat[2].holdUp);

            // a small upward slope holds the liquid back: slug flow until the gas carries an annular film
            var rising = new[] { TwoPhase(0.1, 2), TwoPhase(1.0, 2) };
            Assert.Equal("Slug", rising[0].regime);
            Assert.Equal("Annular", rising[1].regime);
            // At a 2 degree rise, the low-gas holdup may not drop below 80% of the flat stratified
            // value, and it must exceed the annular holdup.
            Assert.True(rising[0].holdUp > flat[0].holdUp * 0.8 && rising[0].holdUp > rising[1].holdUp);
        }

        [Fact]
        public void ThreePhaseReportsTheWaterPatternAndHoldUp()
        {
            var components = new[] { Component.Methane, Component.Decane, Component.Water };
            var slow = new Stream(components, new[] { 0.02, 0.5, 0.5 }, 1.02, 20e5, 300);
            Stream slowOut;
            var layered = Run(slow, MethodType.TulsaUnifiedModel3P, 0, out slowOut);
            Assert.Equal(FlowRegimeEnum.OilWaterStratified.ToString(), slowOut.WaterFlowRegime);
            // Water volume fraction of the liquid, using densities of 998 and 730: 5.010e-4 /
            // (5.010e-4 + 6.849e-4) ≈ 0.4225.
            double cut = 0.5 / 998 / (0.5 / 998 + 0.5 / 730);
            // In the layered case, water is weighted 1.2 to 1 against oil: 0.507 / (0.507 +
            // 0.5775) ≈ 0.4675 of the liquid holdup, matched to 9 digits.
            Assert.Equal(1.2 * cut / (1.2 * cut + 1 - cut) * layered.LiquidHoldup, layered.WaterHoldup, 9);

            // A mass ratio of 20 water to 5 oil, 25 times the slow liquid rate, has to give an
            // oil-in-water dispersion.
            var fast = new Stream(components, new[] { 0.2, 5, 20 }, 25.2, 20e5, 300);
            Stream fastOut;
            var dispersed = Run(fast, MethodType.TulsaUnifiedModel3P, 0, out fastOut);
            Assert.Equal(FlowRegimeEnum.OilInWaterDispersion.ToString(), fastOut.WaterFlowRegime);
            Assert.True(dispersed.WaterHoldup < dispersed.LiquidHoldup && dispersed.WaterHoldup > 0);

            // the two-phase version leaves the oil-water pattern undefined
            Stream twoOut;
            // The slow inlet stream is reused here, with a new outlet.
            Run(slow, MethodType.TulsaUnifiedModel2P, 0, out twoOut);
            Assert.Equal(FlowRegimeEnum.UndefinedFlow.ToString(), twoOut.WaterFlowRegime);
        }
    }
}
