/*
 * Tests for the PipeFitting base behaviour, using a pump with a fixed 1 bar rise: mass balance,
 * choosing the boundary condition, and reading port pressures. Inconsistent flows only return
 * false by default, but the Design task turns them into an exception.
 */
using System;
using BelneLia.Hydraulics.AHResources;
using BelneLia.Hydraulics.PipeFittingServer;
using BelneLia.Hydraulics.PropertyUtilities;
using Xunit;
using static PipeFittingServer.Tests.Fluids;

namespace PipeFittingServer.Tests
{
    public class PipeFittingTests
    {
        static Pump MakePump(ThermoStandIn.Stream inlet, ThermoStandIn.Stream outlet) =>
            new Pump(0.1, inlet, outlet) { PhysicalPropertyPackage = Package, MethodPackage = MethodType.DirectDeltaPMethod, DeltaP = 1e5 };

        [Fact]
        public void MakeMassBalanceFillsTheUnknownPort()
        {
            var inlet = Water(4, 2e5);
            var outlet = Empty(inlet);
            var pump = MakePump(inlet, outlet);

            // The known 4 kg/s is copied to the empty outlet port.
            Assert.True(pump.MakeMassBalance());
            Assert.Equal(4, outlet.MassFlowrate.Value, 12);
            Assert.Equal(PortType.Out, pump.GetPort(1).Type);
        }

        [Fact]
        public void MakeMassBalanceRefusesInconsistentFlows()
        {
            var inlet = Water(4, 2e5);
            var outlet = Water(5, 3e5);
            var pump = MakePump(inlet, outlet);
            // Inlet 4 and outlet 5 kg/s conflict; without the Design task the call only reports
            // failure.
            Assert.False(pump.MakeMassBalance());

            pump.Task = TaskType.Design;
            var ex = Assert.Throws<Exception>(() => pump.MakeMassBalance());
            Assert.Equal(Resources.InconsistentMassFlow, Root(ex));
        }

        [Fact]
        public void BoundaryConditionPicksTheKnownPort()
        {
            var known = Water(4, 2e5);
            // A fully specified inlet gives InletBC, and a fully specified outlet gives OutletBC.
            Assert.Equal(BoundaryConditionType.InletBC, MakePump(known, Empty(known)).BoundaryCondition);
            Assert.Equal(BoundaryConditionType.OutletBC, MakePump(Empty(known), known).BoundaryCondition);

            var partial = Empty(known);
            // Only a pressure is set here, so neither port is complete and the condition is
            // PartialBC.
            partial.GetPhaseByID(0).Pressure.Value = 2e5;
            var pump = MakePump(partial, Empty(known));
            Assert.Equal(BoundaryConditionType.PartialBC, pump.BoundaryCondition);
        }

        [Fact]
        public void GetPressureReturnsAKnownPortOrCalculatesTheOther()
        {
            var inlet = Water(4, 2e5);
            var outlet = Empty(inlet);
            var pump = MakePump(inlet, outlet);
            Assert.Equal(2e5, pump.GetPressure(0));
            // The unknown outlet is computed as 2e5 + 1e5, and an index beyond the two ports gives
            // FEMPTY.
            Assert.Equal(3e5, pump.GetPressure(1), 6);
            Assert.Equal(RealValue.FEMPTY, pump.GetPressure(2));
        }
    }
}
