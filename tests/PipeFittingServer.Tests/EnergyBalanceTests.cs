/*
 * Checks the energy balance of fittings in two cases. A sudden enlargement with a known inlet and
 * a pressure-only outlet must solve the outlet enthalpy. A pump with both ports fully known must
 * flag their unequal enthalpies, by logging or by throwing depending on its task.
 */
using System;
using System.Linq;
using BelneLia.Hydraulics.AHResources;
using BelneLia.Hydraulics.PipeFittingServer;
using BelneLia.Hydraulics.PropertyUtilities;
using Xunit;
using static PipeFittingServer.Tests.Fluids;

namespace PipeFittingServer.Tests
{
    public class EnergyBalanceTests
    {
        [Fact]
        public void UnknownPortTakesTheStagnationEnthalpyLessItsKineticEnergy()
        {
            var inlet = Water(10, 5e5);
            var outlet = Empty(inlet);
            outlet.GetPhaseByID(0).Pressure.Value = 4.9e5;
            var swage = new SuddenEnlargement(0.05, 0.1, inlet, outlet) { PhysicalPropertyPackage = Package };

            Assert.True(swage.MakeEnergyBalance());
            // The outlet bore is twice the inlet, so its area is four times larger and uOut is a
            // quarter of uIn: about 5.10 and 1.28 m/s at 998 kg/m3, a kinetic difference near 12.2
            // J/kg.
            double uIn = 10 / (998 * Math.PI / 4 * 0.05 * 0.05), uOut = uIn / 4;
            Assert.Equal(H(inlet) + 0.5 * (uIn * uIn - uOut * uOut), H(outlet), 1);
            Assert.Equal(4.9e5, P(outlet));
        }

        [Fact]
        public void InconsistentKnownPortsAreReported()
        {
            var log = new MessageLogger();
            var pump = new Pump(0.1, Water(10, 5e5, 300), Water(10, 5e5, 320)) { PhysicalPropertyPackage = Package, LogMessages = log };
            pump.MakeEnergyBalance();
            Assert.Contains(log.Messages, m => m.Value == Resources.InconsistentEnergy);

            // The same inconsistent ports now make MakeEnergyBalance throw, and the message is
            // found at the innermost exception.
            pump.Task = TaskType.Design;
            Assert.Equal(Resources.InconsistentEnergy, Root(Assert.Throws<Exception>(() => pump.MakeEnergyBalance())));

            var consistent = new MessageLogger();
            new Pump(0.1, Water(10, 5e5, 300), Water(10, 5e5, 300)) { PhysicalPropertyPackage = Package, LogMessages = consistent }.MakeEnergyBalance();
            Assert.DoesNotContain(consistent.Messages, m => m.Value == Resources.InconsistentEnergy);
        }
    }
}
