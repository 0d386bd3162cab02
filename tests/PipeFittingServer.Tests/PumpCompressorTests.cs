/*
 * Tests for Pump and Compressor pressure methods: a direct rise, a pressure ratio, and a
 * polynomial head curve on three flow bases. Each method is solved from whichever port is fully
 * known. A final table checks that bad efficiencies or ratios both throw the fitting-specific
 * message and log the generic one.
 */
using System;
using System.Linq;
using BelneLia.Components.Utilities;
using BelneLia.Hydraulics.AHResources;
using BelneLia.Hydraulics.PipeFittingServer;
using BelneLia.Hydraulics.PropertyUtilities;
using ThermoStandIn;
using Xunit;
using static PipeFittingServer.Tests.Fluids;

namespace PipeFittingServer.Tests
{
    public class PumpCompressorTests
    {
        /// <summary>
        /// No DeltaP is set here; each test supplies its method's own parameter.
        /// </summary>
        static Pump MakePump(Stream inlet, Stream outlet, MethodType method) =>
            new Pump(0.1, inlet, outlet) { PhysicalPropertyPackage = Package, MethodPackage = method };

        [Fact]
        public void PumpDirectDeltaPSetsOutletFromKnownInlet()
        {
            var inlet = Water(10, 2e5);
            var outlet = Empty(inlet);
            var pump = MakePump(inlet, outlet, MethodType.DirectDeltaPMethod);
            pump.DeltaP = 5e5;

            // A pump rise comes back positive, and the outlet is 2e5 + 5e5.
            Assert.Equal(5e5, pump.CalculatePressureDrop());
            Assert.Equal(7e5, P(outlet), 6);
            Assert.Equal(10, outlet.MassFlowrate.Value, 9);
            // isenthalpic: the liquid's flow work lowers T by dP/(rho cp)
            Assert.Equal(H(inlet), H(outlet), 6);
            // The drop is 5e5 / (998 × 4180), about 0.12 K.
            Assert.Equal(300 - 5e5 / (998 * 4180), T(outlet), 6);
        }

        [Fact]
        public void PumpDirectDeltaPSetsInletFromKnownOutlet()
        {
            var outlet = Water(10, 7e5);
            var inlet = Empty(outlet);
            // The inlet is otherwise empty, so its flow must still be given for the back
            // calculation.
            inlet.MassFlowrate.Value = 10;
            var pump = MakePump(inlet, outlet, MethodType.DirectDeltaPMethod);
            pump.DeltaP = 5e5;

            // Solved from the outlet, the returned value is negative, and the inlet ends at 7e5 −
            // 5e5.
            Assert.Equal(-5e5, pump.CalculatePressureDrop());
            Assert.Equal(BoundaryConditionType.OutletBC, pump.BoundaryCondition);
            Assert.Equal(2e5, P(inlet), 6);
        }

        [Fact]
        public void PumpPressureRatioWorksFromEitherPort()
        {
            var inlet = Water(10, 2e5);
            var outlet = Empty(inlet);
            var pump = MakePump(inlet, outlet, MethodType.PressureRatioMethod);
            pump.PRatio = 3;
            pump.CalculatePressureDrop();
            // Forward, the outlet is 3 × 2e5; backward, the inlet is 6e5 / 3.
            Assert.Equal(6e5, P(outlet), 6);

            var knownOut = Water(10, 6e5);
            var unknownIn = Empty(knownOut);
            var back = MakePump(unknownIn, knownOut, MethodType.PressureRatioMethod);
            back.PRatio = 3;
            back.CalculatePressureDrop();
            Assert.Equal(2e5, P(unknownIn), 6);
        }

        [Theory]
        [InlineData(FlowBasisType.MassFlow, 10.0)]
        [InlineData(FlowBasisType.MolarFlow, 10.0 / 18.015)]
        [InlineData(FlowBasisType.ActualVolumeFlow, 10.0 / 998)]
        public void PumpPolynomialCurveUsesItsFlowBasis(FlowBasisType basis, double q)
        {
            var inlet = Water(10, 2e5);
            var outlet = Empty(inlet);
            var pump = MakePump(inlet, outlet, MethodType.PolynomialCurveMethod);
            pump.PolyCurveFlowBasis = basis;
            pump.CoeffA = 300;   // head as energy per mass, J/kg
            pump.CoeffB = -2;
            pump.CoeffC = -0.5;

            // Head A + Bq + Cq² in J/kg, times density; on mass basis q = 10 gives 230 J/kg, or
            // 229,540 Pa.
            double expected = 998 * (300 - 2 * q - 0.5 * q * q);
            Assert.Equal(expected, pump.CalculatePressureDrop(), 6);
            Assert.Equal(2e5 + expected, P(outlet), 6);
        }

        [Fact]
        public void CompressorDirectDeltaPAndPressureRatio()
        {
            var inlet = Gas(2, 10e5);
            var outlet = Empty(inlet);
            // The compressor adds 4e5 to the 10 bar inlet.
            var c = new Compressor(0.2, inlet, outlet) { PhysicalPropertyPackage = Package, MethodPackage = MethodType.DirectDeltaPMethod, DeltaP = 4e5 };
            c.CalculatePressureDrop();
            Assert.Equal(14e5, P(outlet), 6);
            Assert.Equal(300, T(outlet), 6);   // ideal gas: same enthalpy, same temperature

            var knownOut = Gas(2, 20e5);
            var unknownIn = Empty(knownOut);
            var r = new Compressor(0.2, unknownIn, knownOut) { PhysicalPropertyPackage = Package, MethodPackage = MethodType.PressureRatioMethod, PRatio = 2 };
            r.CalculatePressureDrop();
            // With ratio 2 the unknown inlet is 20e5 / 2.
            Assert.Equal(10e5, P(unknownIn), 6);
        }

        [Fact]
        public void InvalidEfficiencyOrRatioThrowsAndLogs()
        {
            // Each case pairs a fitting-specific thrown message with a generic logged one;
            // efficiency 0 counts as invalid, and above 100 is rejected.
            var cases = new (Func<MessageLogger, PipeFitting> make, string thrown, string logged)[]
            {
                (log => new Pump(0.1, Water(10, 2e5), Empty(Water(1, 1e5))) { Efficiency = 0, LogMessages = log }, Resources.NegativeEffErrPump, Resources.NegativeEffErr),
                (log => new Pump(0.1, Water(10, 2e5), Empty(Water(1, 1e5))) { Efficiency = 101, LogMessages = log }, Resources.EffGreaterThan100ErrPump, Resources.EffGreaterThan100Err),
                (log => new Pump(0.1, Water(10, 2e5), Empty(Water(1, 1e5))) { PRatio = -1, MethodPackage = MethodType.PressureRatioMethod, LogMessages = log }, Resources.NegativePRatioErrPump, Resources.NegativePRatioErr),
                (log => new Compressor(0.1, Gas(1, 2e5), Empty(Gas(1, 1e5))) { Efficiency = -5, LogMessages = log }, Resources.NegativeEffErrComp, Resources.NegativeEffErr),
                (log => new Compressor(0.1, Gas(1, 2e5), Empty(Gas(1, 1e5))) { Efficiency = 120, LogMessages = log }, Resources.EffGreaterThan100ErrComp, Resources.EffGreaterThan100Err),
                (log => new Compressor(0.1, Gas(1, 2e5), Empty(Gas(1, 1e5))) { PRatio = -2, LogMessages = log }, Resources.NegativePRatioErrComp, Resources.NegativePRatioErr),
            };
            foreach (var (make, thrown, logged) in cases)
            {
                var log = new MessageLogger();
                var fitting = make(log);
                // The package is set after construction, so the factory only has to fix the bad
                // parameter.
                fitting.PhysicalPropertyPackage = Package;
                var ex = Assert.Throws<Exception>(() => fitting.CalculatePressureDrop());
                Assert.Equal(thrown, Root(ex));
                // The logged message may be recorded as either Error or Critical.
                Assert.Contains(log.Messages, m => m.Value == logged && m.Key == MessageLogType.Error || m.Value == logged && m.Key == MessageLogType.Critical);
                // Each failure is expected to leave the logger at diagnostic level 500.
                Assert.Equal(500, log.DiagnosticLevel);
            }
        }
    }
}
