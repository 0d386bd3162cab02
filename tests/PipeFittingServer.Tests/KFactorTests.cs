using System;
using BelneLia.Hydraulics.HTFSMethodLib;
using BelneLia.Hydraulics.PipeFittingServer;
using Xunit;
using static PipeFittingServer.Tests.Fluids;

namespace PipeFittingServer.Tests
{
    /// <summary>The public getKFactor of each fitting class by the HTFS, Crane and Crane-HTFS methods.</summary>
    public class KFactorTests
    {
        const double D4 = 0.1023;   // 4 in schedule 40; Crane's fT for 4 in is 0.017
        /// <summary>
        /// A shared inlet at 5e5 Pa and 300 K; the valves and swages only read it.
        /// </summary>
        static readonly ThermoStandIn.Stream Flow = Water(10, 5e5);

        /// <summary>
        /// Mass flux of 10 kg/s through bore d; Re uses 1e-3 as the viscosity, so Re(D4) ≈ 1.24e5
        /// and 300/Re ≈ 0.0024.
        /// </summary>
        static double Flux(double d) => 10 / (Math.PI / 4 * d * d);
        static double Re(double d) => Flux(d) * d / 1e-3;

        /// <summary>
        /// Results are ordered HTFS, Crane, Crane-HTFS: k[0], k[1], k[2].
        /// </summary>
        static double[] AllMethods(Func<MethodType, double> k) =>
            new[] { k(MethodType.HTFSMethod), k(MethodType.CraneMethod), k(MethodType.Crane_HTFSMethod) };

        /// <summary>
        /// Each helper switches the fitting's MethodPackage in place and leaves it on Crane-HTFS.
        /// </summary>
        static double[] ValveK(Valve v) => AllMethods(m => { v.MethodPackage = m; return v.getKFactor(Flow, Flux(D4)); });
        static double[] SwageK(Swage s, double flux) => AllMethods(m => { s.MethodPackage = m; return s.getKFactor(Flow, flux); });
        static double[] ThrottleK(ThrottleElement t) => AllMethods(m => { t.MethodPackage = m; return t.getKFactor(Flow, Flux(0.1)); });

        [Fact]
        public void Valves()
        {
            double ft = 0.017, re = Re(D4);
            var cases = new (Valve valve, double htfs, double craneFt)[]
            {
                (new GateValve(D4, Flow, Empty(Flow)), 300 / re + 0.10, 8),
                (new GlobeValve(D4, Flow, Empty(Flow)), 1500 / re + 4.0, 340),
                (new BallValve(D4, Flow, Empty(Flow)), 300 / re + 0.10, 3),
                (new ButterflyValve(D4, Flow, Empty(Flow)), 800 / re + 0.25, 45),
            };
            foreach (var (valve, htfs, craneFt) in cases)
            {
                double[] k = ValveK(valve);
                Assert.Equal(htfs, k[0], 6);
                // For example, the gate's 8 fT is 0.136.
                Assert.Equal(craneFt * ft, k[1], 12);                    // Crane TP-410
                Assert.Equal(k[1], k[2], 12);                            // single phase: no two-phase multiplier
            }

            // Crane's butterfly bands by size: an 8 in bore (0.2027 m) takes 45 fT, a 16 in bore (0.381 m) 25 fT
            foreach (var (bore, craneFt) in new[] { (0.2027, 45.0), (0.381, 25.0) })
            {
                var inlet = Water(10, 5e5);
                var butterfly = new ButterflyValve(bore, inlet, Empty(inlet)) { PhysicalPropertyPackage = Package, MethodPackage = MethodType.CraneMethod };
                // fT is read from Crane for each bore instead of the 0.017 of 4 in.
                double g = Flux(bore), k = craneFt * BelneLia.Hydraulics.CraneMethodLib.Crane.FrictionFactorInTurbulenceZone(bore);
                Assert.Equal(k, butterfly.getKFactor(inlet, g), 12);
                // The drop is -K G^2 / (2 rho) with 998 as the density.
                Assert.Equal(-0.5 * k * g * g / 998, butterfly.CalculatePressureDrop(), 6);
            }

            // a half-open gate adds the jet loss (1/(Cc n) - 1)^2, Cc = 1/(1 + 0.639 (1 - n)^0.5)
            var half = new GateValve(D4, D4, 0, 0.5, Flow, Empty(Flow)) { MethodPackage = MethodType.HTFSMethod };
            // At an opening of 0.5, Cc ≈ 0.689, and the jet term (1/0.344 - 1)^2 ≈ 3.62.
            double cc = 1 / (1 + 0.639 * Math.Sqrt(0.5));
            Assert.Equal(300 / re + 0.10 + Math.Pow(1 / (cc * 0.5) - 1, 2), half.getKFactor(Flow, Flux(D4)), 6);

            // reduced port, Crane formula 5: K1/b^4 + 0.8 sin(a/2)(1-b^2)/b^4 + 2.6 sin(a/2)(1-b^2)^2/b^4
            var reduced = new GateValve(D4, 0.8 * D4, 30, Flow, Empty(Flow)) { MethodPackage = MethodType.CraneMethod };
            // b = 0.8 and a = 30 degrees, so sin(a/2) = sin 15; the formula holds no Reynolds
            // term, so a flux of 0 is passed. Expected K ≈ 0.727.
            double b2 = 0.64, s = Math.Sin(Math.PI / 12), k1 = reduced.getKFactor(Flow, 0);
            Assert.Equal((8 * 0.017 + 0.8 * s * (1 - b2) + 2.6 * s * (1 - b2) * (1 - b2)) / (b2 * b2), k1, 9);

            // two phases: Crane-HTFS multiplies Crane's K by Friedel's multiplier
            var wet = GasLiquid(2, 10e5, 0.1);
            var gate = new GateValve(D4, wet, Empty(wet)) { MethodPackage = MethodType.Crane_HTFSMethod };
            double twoPhase = gate.getKFactor(wet, Flux(D4) / 5);
            gate.MethodPackage = MethodType.CraneMethod;
            // Same bore and a fifth of the flux for both calls; only the method differs.
            Assert.True(twoPhase > 5 * gate.getKFactor(wet, Flux(D4) / 5));
        }

        [Fact]
        public void Swages()
        {
            // Tol is relative above 1 and absolute below; n is the area ratio 0.25. The
            // contraction K is 0.5 x 0.75^0.75 ≈ 0.403, and Crane's 0.5 x 0.75 / 0.0625 = 6.0 is
            // on the small end.
            double g = Flux(0.05), re = Re(0.05);
            // sudden contraction 0.1 -> 0.05: Idelchik 0.5 (1 - n)^0.75; Crane formula 2, 0.5 (1 - b^2) / b^4
            Assert.Equal(new[] { 0.5 * Math.Pow(0.75, 0.75), 6.0, 6.0 }, SwageK(new SuddenContraction(0.1, 0.05, Flow, Empty(Flow)), g), new Tol(1e-9));
            // 0.8 x sin 15 x 0.75 / 0.0625 ≈ 2.48 for a 30 degree cone.
            double gc = SwageK(new GradualContraction(0.1, 0.05, 30, Flow, Empty(Flow)), g)[1];
            Assert.Equal(0.8 * Math.Sin(Math.PI / 12) * 0.75 / 0.0625, gc, 9);
            // Borda inlet: Hooper 160/Re + 1.0; Crane 0.78
            Assert.Equal(new[] { 160 / re + 1.0, 0.78, 0.78 }, SwageK(new BordaInlet(0.05, Flow, Empty(Flow)), g), new Tol(1e-9));
            // flush inlet with r/d = 0.04: Idelchik 0.26, Crane 0.24
            Assert.Equal(new[] { 160 / re + 0.26, 0.24, 0.24 }, SwageK(new FlushInlet(0.05, 0.002, Flow, Empty(Flow)), g), new Tol(1e-9));
            // sudden enlargement 0.05 -> 0.1: Borda-Carnot (1 - n)^2 on the small end by both methods
            Assert.Equal(new[] { 0.5625, 0.5625, 0.5625 }, SwageK(new SuddenEnlargement(0.05, 0.1, Flow, Empty(Flow)), g), new Tol(1e-9));
            double[] ge = SwageK(new GradualEnlargement(0.05, 0.1, 20, Flow, Empty(Flow)), g);
            // 20 degrees is a half angle of 10, so pi/18 here; (1 - 0.25)^2 = 0.5625.
            Assert.Equal(3.2 * Math.Pow(Math.Tan(Math.PI / 18), 1.25) * 0.5625 + 0.02 / (8 * Math.Sin(Math.PI / 18)) * (1 - 0.0625), ge[0], 9);
            Assert.Equal(2.6 * Math.Sin(Math.PI / 18) * 0.5625, ge[1], 9);
            // outlet: the whole velocity head is lost
            Assert.Equal(new[] { Math.Pow(1 - 1e-4, 2), 1.0, 1.0 }, SwageK(new Outlet(0.1, 0, Flow, Empty(Flow)), Flux(0.1)), new Tol(1e-9));
        }

        [Fact]
        public void Throttles()
        {
            // orifice d/D = 0.5, 3 mm plate: Idelchik 4-12 and the thick-edged orifice, both on the orifice velocity
            double[] orifice = ThrottleK(new Orifice(0.1, 0.05, 0.003, Flow, Empty(Flow)));
            // l is plate thickness over bore, 3 mm / 50 mm = 0.06.
            double n = 0.25, l = 0.06, tau = (2.4 - l) * Math.Pow(10, -(0.25 + 0.535 * Math.Pow(l, 8) / (0.05 + Math.Pow(l, 8))));
            // The orifice Reynolds number is twice the pipe's: velocity 1/n = 4 times and diameter
            // half.
            double lambda = SinglePhaseFlow.FrictionFactor(Re(0.1) / n * 0.5, 0);
            Assert.Equal(0.5 * Math.Pow(0.75, 0.75) + tau * Math.Pow(0.75, 1.375) + 0.5625 + lambda * l, orifice[0], 6);
            double cth = Math.Pow(1 - 0.5 * Math.Pow(l / 1.4, 2.5) - 0.5 * Math.Pow(l / 1.4, 3), 4.5);
            Assert.Equal(0.183 + cth * Math.Pow(1.622 - n, 2) + (1 - cth) * (0.387 + 0.5625), orifice[1], 9);
            // Single phase again, so Crane-HTFS equals Crane exactly.
            Assert.Equal(orifice[1], orifice[2], 12);
            // a sharp orifice in a wall loses about 1/Cc^2 = 2.7 velocity heads of its jet
            Assert.InRange(ThrottleK(new Orifice(1, 0.01, 0, Flow, Empty(Flow)))[1], 2.6, 2.9);

            // nozzle: (0.05 + (1 - n)^2) / n^2 on the pipe velocity; the Crane forms give none
            Assert.Equal(new[] { 9.8, 0, 0 }, ThrottleK(new Nozzle(0.1, 0.05, Flow, Empty(Flow))), new Tol(1e-9));
        }

        [Fact]
        public void CriticalFlowOfAnIdealGasMatchesTheClassicalRatio()
        {
            // air, gamma 1.4: P*/P0 = (2/(gamma+1))^(gamma/(gamma-1)) = 0.5283 for a small throat
            var air = new ThermoStandIn.Stream(new[] { ThermoStandIn.Component.Air }, new[] { 1.0 }, 1, 5e5, 300);
            // ratio and flux are outputs through ref; they start at 0 only because ref needs them
            // assigned.
            double ratio = 0, flux = 0;
            Assert.True(HTFSUtility.CalculateCriticalPressureRatioAndMassFlux(air, Package, 0.01, ref ratio, ref flux));
            // Phase 1 is the first real phase, here the only one, the vapour.
            double gamma = air.GetPhaseByID(1).Cp.Value / air.GetPhaseByID(1).Cv.Value;
            Assert.Equal(Math.Pow(2 / (gamma + 1), gamma / (gamma - 1)), ratio, 4);
            double rho = air.GetPhaseByID(1).Density.Value;
            // The choked flux checked to the nearest kg/(m2 s).
            Assert.Equal(Math.Sqrt(gamma * 5e5 * rho * Math.Pow(2 / (gamma + 1), (gamma + 1) / (gamma - 1))), flux, 0);
            // a liquid has no critical point
            Assert.False(HTFSUtility.CalculateCriticalPressureRatioAndMassFlux(Flow, Package, 0.5, ref ratio, ref flux));
        }

        class Tol : System.Collections.Generic.IEqualityComparer<double>
        {
            readonly double tol;
            public Tol(double tol) { this.tol = tol; }
            /// <summary>
            /// Relative tolerance for values above 1 in size, absolute below, so expected zeros
            /// still match.
            /// </summary>
            public bool Equals(double a, double b) => Math.Abs(a - b) <= tol * Math.Max(1, Math.Abs(b));
            /// <summary>
            /// A constant hash sends every pair to Equals, which is all the element-wise array
            /// compare uses.
            /// </summary>
            public int GetHashCode(double a) => 0;
        }
    }
}
