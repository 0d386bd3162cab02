/*
 * Tests for PipeCell pressure-drop and heat calculations on a 0.1023 m line carrying 10 kg/s
 * unless stated. They cover the single-phase friction factor, static head, fittings, two-phase
 * methods, heat input and loss, and rating the flow from a fixed drop. Each test builds fresh
 * inlet and outlet streams, runs the cell, then checks the outlet against hand formulas.
 */
using System;
using BelneLia.Hydraulics.PipeFittingServer;
using BelneLia.Hydraulics.FluidFlowInterfaceAndEnum;
using ThermoStandIn;
using Xunit;
using static PipeFittingServer.Tests.Fluids;

namespace PipeFittingServer.Tests
{
    public class PipeCellTests
    {
        const double D = 0.1023, L = 100, Roughness = 4.57e-5;
        /// <summary>
        /// Mass flux of 10 kg/s through D, about 1216.6 kg/m²s.
        /// </summary>
        static readonly double G = 10 / (Math.PI / 4 * D * D);

        /// <summary>
        /// Every test cell shares the property package and roughness; angle defaults to horizontal
        /// and length to L.
        /// </summary>
        static PipeCell Make(Stream inlet, Stream outlet, MethodType method, double angle = 0, double length = L) =>
            new PipeCell(D, length, angle, inlet, outlet) { PhysicalPropertyPackage = Package, MethodPackage = method, Roughness = Roughness };

        [Fact]
        public void LiquidLineFollowsDarcyWeisbach()
        {
            // Crane and HTFS are both expected to give the same single-phase Colebrook result.
            foreach (var method in new[] { MethodType.CraneMethod, MethodType.HTFSMethod })
            {
                var inlet = Water(10, 5e5);
                var outlet = Empty(inlet);
                var pipe = Make(inlet, outlet, method);
                pipe.CalculatePressureDrop();
                double f = pipe.FrictionFactor, re = pipe.ReynoldsNumber;
                // The expected value takes viscosity as 1e-3 Pa·s, so Re ≈ 1216.6 × 0.1023 / 0.001
                // ≈ 1.24e5.
                Assert.Equal(G * D / 1e-3, re, 3);
                // The solved f must satisfy the implicit Colebrook-White equation to six places.
                Assert.Equal(1 / Math.Sqrt(f), -2 * Math.Log10(Roughness / D / 3.7 + 2.51 / (re * Math.Sqrt(f))), 6);
                // Moody: about 0.0195 for e/D = 0.00045 at Re 1.2e5; dp = f L/D G^2 / (2 rho)
                Assert.InRange(f, 0.019, 0.020);
                // With density 998, the velocity head is about 741.5 Pa; times L/D ≈ 977.5 and f ≈
                // 0.0195, the drop is about 14 kPa.
                Assert.Equal(f * L / D * G * G / (2 * 998), P(inlet) - P(outlet), 3);
                // With no fittings and no multiplier, the equivalent length is just the physical
                // length.
                Assert.Equal(L, pipe.EquivalentLength, 9);
                // A single-phase liquid gets no regime, so the outlet carries the UndefinedFlow
                // name.
                Assert.Equal(FlowRegimeEnum.UndefinedFlow.ToString(), outlet.FlowRegime);
            }
        }

        [Fact]
        public void InclinedLineAddsTheStaticHead()
        {
            // Friction is the same flat and inclined, so the difference is only ρ g L sin30° ≈ 4.9
            // bar; the 10 bar inlet keeps the outlet positive.
            var inlet = Water(10, 10e5);
            var flatOut = Empty(inlet);
            Make(inlet, flatOut, MethodType.CraneMethod).CalculatePressureDrop();
            var upOut = Empty(inlet);
            Make(inlet, upOut, MethodType.CraneMethod, 30).CalculatePressureDrop();
            Assert.Equal(998 * 9.80665 * L * 0.5, P(flatOut) - P(upOut), 3);
        }

        [Fact]
        public void FittingsAndLengthMultiplierRaiseTheDrop()
        {
            var inlet = Water(10, 5e5);
            var plain = Empty(inlet);
            var basePipe = Make(inlet, plain, MethodType.CraneMethod);
            basePipe.CalculatePressureDrop();
            var outlet = Empty(inlet);
            var pipe = Make(inlet, outlet, MethodType.CraneMethod);
            pipe.FittingCoeffA = 2;
            pipe.FittingCoeffB = 30;          // K = 2 + 30 fT, fT at the fitting roughness
            pipe.FittingRoughness = Roughness;
            pipe.LengthMultiplier = 1.5;
            pipe.CalculatePressureDrop();
            // The fully turbulent factor fT is taken at Re 1e9.
            double ft = BelneLia.Hydraulics.HTFSMethodLib.SinglePhaseFlow.FrictionFactor(1e9, Roughness / D);
            // K is turned into pipe length with the line's own friction factor, then added to the
            // multiplied length.
            Assert.Equal(1.5 * L + (2 + 30 * ft) * D / pipe.FrictionFactor, pipe.EquivalentLength, 6);
            // f and G are unchanged, so the drop scales linearly with equivalent length.
            Assert.Equal((P(inlet) - P(plain)) * pipe.EquivalentLength / L, P(inlet) - P(outlet), 3);
        }

        [Fact]
        public void GasLiquidLineByEachMethod()
        {
            var methods = new[] { MethodType.BeggsBrillMethod, MethodType.DunsRosMethod, MethodType.AzizGovierFogarasiMethod,
                MethodType.GregoryAzizMandhaneMethod, MethodType.OrkiszewskiMethod, MethodType.LockhartMartinelliMethod,
                MethodType.HagedornBrownMethod, MethodType.DuklerMethod };
            foreach (var method in methods)
            {
                // Fresh streams on each call keep the flat and vertical runs from sharing outlet
                // state.
                double Drop(double angle, out PipeCell pipe, out Stream outlet)
                {
                    var inlet = GasLiquid(5, 20e5, 0.05);
                    outlet = Empty(inlet);
                    pipe = Make(inlet, outlet, method, angle, 50);
                    pipe.CalculatePressureDrop();
                    return P(inlet) - P(outlet);
                }
                PipeCell flat, up;
                Stream flatOut, upOut;
                double horizontal = Drop(0, out flat, out flatOut), vertical = Drop(90, out up, out upOut);
                // The vertical run adds the mixture's hydrostatic head, so its drop must exceed
                // the horizontal one.
                Assert.True(vertical > horizontal && horizontal > 0, $"{method}: {horizontal} {vertical}");
                Assert.InRange(up.LiquidHoldup, 0.0, 1.0);
                Assert.True(up.LiquidHoldup > 0, method.ToString());
                // These three methods are expected to leave the regime undefined, and all the
                // others to set one.
                bool definesRegimes = method != MethodType.LockhartMartinelliMethod && method != MethodType.HagedornBrownMethod && method != MethodType.DuklerMethod;
                Assert.Equal(definesRegimes, flatOut.FlowRegime != FlowRegimeEnum.UndefinedFlow.ToString());
            }
        }

        [Fact]
        public void BeggsBrillRegimesAndHoldUp()
        {
            string Regime(double flow, double x, out double holdUp)
            {
                var inlet = GasLiquid(flow, 20e5, x);
                var outlet = Empty(inlet);
                var pipe = Make(inlet, outlet, MethodType.BeggsBrillMethod, 0, 10);
                pipe.CalculatePressureDrop();
                holdUp = pipe.LiquidHoldup;
                return outlet.FlowRegime;
            }
            double h1, h2;
            // 0.1 kg/s with x 0.05 is expected to be segregated, and 60 kg/s with x 0.01
            // distributed.
            Assert.Equal("Segregated", Regime(0.1, 0.05, out h1));
            Assert.Equal("Distributed", Regime(60, 0.01, out h2));
            // the no-slip liquid fraction bounds the hold-up from below
            Assert.True(h1 > h2);
        }

        [Fact]
        public void HeatFluxSetsTheOutletTemperature()
        {
            var inlet = Water(10, 5e5);
            var outlet = Empty(inlet);
            var pipe = Make(inlet, outlet, MethodType.CraneMethod);
            pipe.HeatFlux = 20000;   // W/m2 into the water
            Assert.True(pipe.MakeEnergyBalance());
            // Heat per kilogram is q π D L / flow = 20000 × 32.14 / 10 ≈ 64.3 kJ/kg, about a 15.4
            // K rise at cp 4180.
            double heat = 20000 * Math.PI * D * L / 10;
            Assert.Equal(H(inlet) + heat, H(outlet), 3);
            Assert.True(T(outlet) > 300 + 0.99 * heat / 4180);

            var cooled = Empty(inlet);
            var lossy = Make(inlet, cooled, MethodType.CraneMethod);
            lossy.HTC = 500;
            lossy.ExternalTemperature = 280;
            lossy.CalculatePressureDrop();
            // With HTC 500 to a 280 K ambient, the outlet must cool at least 0.1 K below the 300 K
            // inlet but not below the ambient.
            Assert.InRange(T(cooled), 280, 300 - 0.1);
        }

        [Fact]
        public void RatingReturnsTheFlow()
        {
            // Erasing the flow at both ends leaves only the two pressures, so Calculate must rate
            // the flow.
            var inlet = Water(1, 5e5); inlet.MassFlowrate.Erase();
            var outlet = Water(1, 5e5 - 2e4); outlet.MassFlowrate.Erase();
            var pipe = Make(inlet, outlet, MethodType.CraneMethod);
            // A loss is given as a negative drop, matching the sign CalculatePressureDrop returns.
            pipe.PressureDrop = -2e4;
            double factor;
            pipe.Calculate(out factor);
            double flow = inlet.MassFlowrate.Value, g = flow / (Math.PI / 4 * D * D);
            var check = Make(Water(flow, 5e5), Empty(inlet), MethodType.CraneMethod);
            // Rerunning with the rated flow must reproduce the −20 kPa within 0.2 %.
            Assert.Equal(-2e4, check.CalculatePressureDrop(), 2e4 * 0.002);
        }
    }
}
