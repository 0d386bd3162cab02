/*
 * Checks a flare tip's pressure drop by three methods: a user friction factor applied to static or
 * to total pressure, and density-scaled pressure-drop curves. Make builds a 0.2 m tip with both
 * ports set to that diameter, passing curves only when a holder is given. Each test compares port
 * pressures and phase-0 densities with a closed form.
 */
using System;
using BelneLia.Hydraulics.PipeFittingServer;
using ThermoStandIn;
using Xunit;
using static PipeFittingServer.Tests.Fluids;

namespace PipeFittingServer.Tests
{
    public class FlareTipTests
    {
        const double Tip = 0.2;
        static readonly double Area = Math.PI / 4 * Tip * Tip;

        static FlareTip Make(Stream inlet, Stream outlet, MethodType method, IPressureDropCurveCollectionHolder curves = null)
        {
            var tip = new FlareTip(Tip, curves?.Curves) { PhysicalPropertyPackage = Package, MethodPackage = method };
            tip.GetPort(0).Stream = inlet;
            tip.GetPort(0).Diameter.Value = Tip;
            tip.GetPort(1).Stream = outlet;
            tip.GetPort(1).Diameter.Value = Tip;
            return tip;
        }

        /// <summary>
        /// Wraps a curve set so Make can take it as an optional argument and pass null curves when
        /// none is given.
        /// </summary>
        class IPressureDropCurveCollectionHolder { public PressureDropCurves Curves = new PressureDropCurves(); }

        static double Rho(Stream s) => s.GetPhaseByID(0).Density.Value;

        [Fact]
        public void StaticFrictionFactorLosesKVelocityHeads()
        {
            foreach (double flow in new[] { 1.0, 2.0 })
            {
                var inlet = Gas(flow, 1.2e5);
                var outlet = Empty(inlet);
                var tip = Make(inlet, outlet, MethodType.StaticFrictionFactorMethod);
                tip.UserFrictionFactor = 2;
                tip.CalculatePressureDrop();
                // Mass flux over the 0.2 m tip, whose area is about 0.0314 m2: 1 kg/s gives about
                // 31.8 kg/m2s.
                double g = flow / Area;
                // the loss averaged over the two ends, K G^2 / (2 rho)
                Assert.Equal(0.5 * 2 * g * g / 2 * (1 / Rho(inlet) + 1 / Rho(outlet)), P(inlet) - P(outlet), 0);
            }
        }

        [Fact]
        public void TotalFrictionFactorRecoversTheExitVelocityHead()
        {
            var inlet = Gas(2, 1.2e5);
            var staticOut = Empty(inlet);
            var s = Make(inlet, staticOut, MethodType.StaticFrictionFactorMethod);
            s.UserFrictionFactor = 2;
            s.CalculatePressureDrop();

            var totalOut = Empty(inlet);
            var t = Make(inlet, totalOut, MethodType.TotalFrictionFactorMethod);
            t.UserFrictionFactor = 2;
            t.CalculatePressureDrop();

            // the outlet, a thousand tip diameters wide, has recovered the tip's velocity head
            double head = Math.Pow(2 / Area, 2) / (2 * Rho(inlet));
            // Both tips share one inlet state, so their outlet pressures differ only by method:
            // the total method must sit one inlet velocity head higher, within 2 %.
            Assert.Equal(head, P(totalOut) - P(staticOut), head * 0.02);
        }

        [Fact]
        public void PressureCurveCorrectsTheCurveDensity()
        {
            var holder = new IPressureDropCurveCollectionHolder();
            // Curve points pair flow with drop, so 1 and 2 kg/s read 1000 and 4000 Pa here; this
            // curve's 0.6 enters the expected scaling below.
            holder.Curves.Add(16.04, 0.6, new[] { 0.0, 1, 2 }, new[] { 0.0, 1000, 4000 });
            holder.Curves.Add(28.96, 1.2, new[] { 0.0, 1, 2 }, new[] { 0.0, 800, 3200 });

            foreach (double flow in new[] { 1.0, 2.0 })
            {
                var outlet = Gas(flow, 1.0e5);
                // Here the outlet is the known end and the inlet carries only its mass flow, so
                // the tip solves for the upstream pressure.
                var inlet = Empty(outlet);
                inlet.MassFlowrate.Value = flow;
                Make(inlet, outlet, MethodType.PressureCurveMethod, holder).CalculatePressureDrop();
                double curve = flow == 1 ? 1000 : 4000;
                // methane reads the methane curve, scaled by 0.6 / rho averaged over the ends
                Assert.Equal(curve * 0.6 * 0.5 * (1 / Rho(inlet) + 1 / Rho(outlet)), P(inlet) - P(outlet), 0);
            }

            // with the pressure correction the tip density is taken at the discharge pressure: a larger loss
            var known = Gas(2, 1.0e5);
            var plain = Empty(known); plain.MassFlowrate.Value = 2;
            Make(plain, known, MethodType.PressureCurveMethod, holder).CalculatePressureDrop();
            var corrected = Empty(known); corrected.MassFlowrate.Value = 2;
            var tip = Make(corrected, known, MethodType.PressureCurveMethod, holder);
            tip.CurvePressureCorrection = true;
            tip.CalculatePressureDrop();
            Assert.True(P(corrected) > P(plain));
            // The drop must stay within 1 % of the curve value scaled by the discharge density
            // alone.
            Assert.Equal(4000 * 0.6 / Rho(known), P(corrected) - 1e5, 4000 * 0.6 / Rho(known) * 0.01);   // the tip's gas a little colder
        }
    }
}
