/*
 * Checks a gas pipe cell by its isothermal and adiabatic methods. The friction factor is checked
 * against Colebrook-White and the drop against the integrated isothermal equation. The two methods
 * must agree at low velocity, and fittings plus a length multiplier must lengthen the line. An
 * unknown length and a 95 degree incline must be refused. Make builds a 0.1 m cell with fixed
 * roughness from the given streams, length, method and angle.
 */
using System;
using BelneLia.Hydraulics.AHResources;
using BelneLia.Hydraulics.PipeFittingServer;
using ThermoStandIn;
using Xunit;
using static PipeFittingServer.Tests.Fluids;

namespace PipeFittingServer.Tests
{
    public class GasPipeCellTests
    {
        const double D = 0.1, Roughness = 4.57e-5;

        static PipeCell Make(Stream inlet, Stream outlet, double length, MethodType method, double angle = 0) =>
            new PipeCell(D, length, angle, inlet, outlet) { PhysicalPropertyPackage = Package, MethodPackage = method, Roughness = Roughness };

        [Fact]
        public void IsothermalGasLineSatisfiesTheIsothermalFlowEquation()
        {
            var inlet = Gas(5, 50e5);
            var outlet = Empty(inlet);
            var pipe = Make(inlet, outlet, 1000, MethodType.IsothermalGasMethod);
            pipe.CalculatePressureDrop();

            // Flux is 5 kg/s over 0.00785 m2, about 637 kg/m2s, so the Reynolds check implies a
            // viscosity of 1.1e-5 Pa s and Re near 5.8e6.
            double g = 5 / (Math.PI / 4 * D * D), p1 = P(inlet), p2 = P(outlet), rho1 = inlet.GetPhaseByID(0).Density.Value;
            double f = pipe.FrictionFactor, re = pipe.ReynoldsNumber;
            Assert.Equal(g * D / 1.1e-5, re, 0);
            // Colebrook-White holds for the friction factor used
            Assert.Equal(1 / Math.Sqrt(f), -2 * Math.Log10(Roughness / D / 3.7 + 2.51 / (re * Math.Sqrt(f))), 6);
            // P1^2 - P2^2 = G^2 (P1/rho1) (f L/D + 2 ln(P1/P2))
            Assert.Equal(p1 * p1 - p2 * p2, g * g * p1 / rho1 * (f * 1000 / D + 2 * Math.Log(p1 / p2)), 1e-6 * p1 * p1);
            Assert.Equal(300, T(outlet), 6);
            Assert.Equal(1000, pipe.EquivalentLength, 9);
            Assert.InRange(p2, 30e5, 45e5);

            // rising 30 degrees from the known inlet: the enthalpy falls by g L sin(30)
            var risen = Empty(inlet);
            // The fresh inlet has the same state, so H(inlet) from the first run still serves. Sin
            // 30 turns 1000 m into 500 m of rise, or 4903 J/kg.
            Make(Gas(5, 50e5), risen, 1000, MethodType.IsothermalGasMethod, 30).CalculatePressureDrop();
            Assert.Equal(H(inlet) - 9.80665 * 500, H(risen), 3);
        }

        [Fact]
        public void IsothermalAndAdiabaticAgreeAtLowMachAndPartAtHigh()
        {
            double Drop(MethodType m, double flow, double p, double length)
            {
                var inlet = Gas(flow, p);
                var outlet = Empty(inlet);
                Make(inlet, outlet, length, m).CalculatePressureDrop();
                return p - P(outlet);
            }
            double lowIso = Drop(MethodType.IsothermalGasMethod, 5, 50e5, 1000), lowAdi = Drop(MethodType.AdiabaticGasMethod, 5, 50e5, 1000);
            Assert.Equal(lowIso, lowAdi, lowIso * 0.01);
            // The second case runs at a fifth of the pressure on a tenth of the length, and the
            // two methods must then differ by more than 2 %.
            double highIso = Drop(MethodType.IsothermalGasMethod, 4.3, 10e5, 100), highAdi = Drop(MethodType.AdiabaticGasMethod, 4.3, 10e5, 100);
            Assert.True(Math.Abs(highIso - highAdi) > 0.02 * highIso);
        }

        [Fact]
        public void FittingsAndLengthMultiplierLengthenTheLine()
        {
            var inlet = Gas(5, 50e5);
            var plainOut = Empty(inlet);
            Make(inlet, plainOut, 1000, MethodType.AdiabaticGasMethod).CalculatePressureDrop();

            var outlet = Empty(inlet);
            var pipe = Make(inlet, outlet, 1000, MethodType.AdiabaticGasMethod);
            pipe.FittingCoeffA = 50;
            pipe.LengthMultiplier = 1.2;
            pipe.CalculatePressureDrop();
            // Equivalent length is the multiplied length plus 50 diameters over the friction
            // factor. With f near 0.0165 that is 1200 m plus about 303 m.
            Assert.Equal(1200 + 50 * D / pipe.FrictionFactor, pipe.EquivalentLength, 6);
            Assert.True(P(outlet) < P(plainOut));
        }

        [Fact]
        public void UnknownLengthOrSteepInclinationIsRefused()
        {
            var inlet = Gas(5, 50e5);
            var noLength = Make(inlet, Empty(inlet), 100, MethodType.IsothermalGasMethod);
            // Erasing the length leaves it unknown. The refusal arrives as an exception whose
            // innermost message is the one compared.
            noLength.Length.Erase();
            Assert.Equal(Resources.PipeLengthNeeded2, Root(Assert.Throws<Exception>(() => noLength.CalculatePressureDrop())));

            var steep = Make(inlet, Empty(inlet), 100, MethodType.IsothermalGasMethod, 95);
            Assert.Equal(Resources.PipeInclineTooLarge2, Root(Assert.Throws<Exception>(() => steep.CalculatePressureDrop())));
        }
    }
}
