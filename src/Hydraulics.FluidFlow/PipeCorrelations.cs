/*
 * Provides the frictional pressure-gradient, liquid hold-up and flow-regime correlations for
 * multiphase pipe flow. Each public entry point wraps its arguments in a PipeFlow. When that flow
 * is not two-phase, it returns PipeFlow's single-phase gradient, hold-up or
 * FlowRegimeEnum.SinglePhase. Otherwise it hands over to internal static helpers that hold each
 * method's formulas, and methods share these helpers: Orkiszewski and Aziz reuse the Duns and Ros
 * limits and mist gradient, and Gregory, Aziz and Mandhane picks among Lockhart and Martinelli,
 * Dukler and Crane by Mandhane's regime. Gradient methods take the hold-up as an argument, so the
 * caller works it out first. The classes keep no mutable state; the only shared data are the
 * static read-only chart tables.
 */
using System;
using BelneLia.Hydraulics.FluidFlowInterfaceAndEnum;
using BelneLia.Hydraulics.HTFSMethodLib;
using BelneLia.Hydraulics.PropertyUtilities;

namespace BelneLia.Hydraulics.FluidFlow
{
    /// <summary>Crane: Darcy's gradient with the friction factor of the no-slip mixture.</summary>
    public class CranePressureGradientCorrelation : IPressureGradientCorrelation
    {
        /// <summary>
        /// The hold-up argument is not read: the two-phase branch treats the mixture as having no
        /// slip.
        /// </summary>
        public double FrictionalPressureGradient(IFlowStream stream, double massFlux, double diameter, double angle, double roughness,
            double holdUp, out double frictionFactor, out double reynoldsNumber)
        {
            var p = new PipeFlow(stream, massFlux, diameter, angle);
            if (!p.TwoPhase) return p.SinglePhase(roughness, out frictionFactor, out reynoldsNumber);
            // G D / mu_ns with G the total mass flux, the same as rho_ns vm D / mu_ns because G =
            // rho_ns vm.
            reynoldsNumber = p.MassFlux * diameter / p.MuNs;
            frictionFactor = p.Friction(reynoldsNumber, roughness);
            // Darcy's f G^2 / (2 rho D) equals f rho v^2 / (2 D) because v = G / rho; the density
            // is the no-slip mixture's.
            return frictionFactor * p.MassFlux * p.MassFlux / (2 * p.RhoNs * diameter);
        }
    }

    /// <summary>HTFS: the all-liquid gradient times Friedel's multiplier (Chisholm's B when mu_l / mu_g passes 1000).</summary>
    public class HTFSPressureGradientCorrelation : IPressureGradientCorrelation
    {
        public double FrictionalPressureGradient(IFlowStream stream, double massFlux, double diameter, double angle, double roughness,
            double holdUp, out double frictionFactor, out double reynoldsNumber)
        {
            var p = new PipeFlow(stream, massFlux, diameter, angle);
            if (!p.TwoPhase) return p.SinglePhase(roughness, out frictionFactor, out reynoldsNumber);
            // The Reynolds number uses the whole mass flux with the liquid viscosity, which is the
            // all-liquid basis that Friedel's multiplier scales.
            reynoldsNumber = p.MassFlux * diameter / p.MuL;
            frictionFactor = p.Friction(reynoldsNumber, roughness);
            IPhase liquid = stream.CombinedLiquidPhase, gas = stream.GetPhaseByType(PhaseType.Vapour);
            // The viscosity ratio chooses the multiplier. For water against steam, 1e-3 / 1.2e-5
            // is about 83, so Friedel applies; for an oil of 2 Pa s against a gas of 1.5e-5 the
            // ratio is about 133000, so Chisholm applies, with sqrt(rho_l / rho_g) as its first
            // argument.
            double phi = p.MuL / p.MuG < 1000 ? TwoPhaseFlow.MultiplierOfFriedel(p.MassFlux, diameter, liquid, gas)
                : TwoPhaseFlow.MultiplierOfChisholm(Math.Sqrt(p.RhoL / p.RhoG), p.MassFlux, p.X, 0);
            // The all-liquid Darcy gradient, on the liquid density, multiplied by the chosen
            // two-phase multiplier.
            return frictionFactor * p.MassFlux * p.MassFlux / (2 * p.RhoL * diameter) * phi;
        }
    }

    /// <summary>
    /// Lockhart and Martinelli: the liquid-alone gradient times 1 + C/X + 1/X^2, C = 20, 12, 10 or 5 as the liquid and
    /// gas flowing alone are turbulent or laminar (Chisholm).
    /// </summary>
    public class LockhartMartinelliPressureGradientCorrelation : IPressureGradientCorrelation
    {
        public double FrictionalPressureGradient(IFlowStream stream, double massFlux, double diameter, double angle, double roughness,
            double holdUp, out double frictionFactor, out double reynoldsNumber)
        {
            var p = new PipeFlow(stream, massFlux, diameter, angle);
            if (!p.TwoPhase) return p.SinglePhase(roughness, out frictionFactor, out reynoldsNumber);
            return Gradient(p, roughness, out frictionFactor, out reynoldsNumber);
        }

        /// <summary>
        /// Gregory, Aziz and Mandhane also calls this directly for its separated regimes, so the
        /// helper takes a prepared PipeFlow instead of a stream.
        /// </summary>
        internal static double Gradient(PipeFlow p, double roughness, out double frictionFactor, out double reynoldsNumber)
        {
            // gl and gg are the liquid and gas shares of the total mass flux, split by p.X; each
            // phase is then treated as if it flowed alone in the full bore.
            double gl = p.MassFlux * (1 - p.X), gg = p.MassFlux * p.X;
            double reL = gl * p.Diameter / p.MuL, reG = gg * p.Diameter / p.MuG;
            double fl = p.Friction(reL, roughness), fg = p.Friction(reG, roughness);
            double dpL = fl * gl * gl / (2 * p.RhoL * p.Diameter), dpG = fg * gg * gg / (2 * p.RhoG * p.Diameter);
            // Martinelli's parameter is the square root of the liquid-alone gradient over the
            // gas-alone gradient.
            double x = Math.Sqrt(dpL / dpG);
            // Turbulence is judged at Re 2000 for each phase. For example, reL = 5000 with reG =
            // 1500 gives C = 12, and both laminar give 5.
            double c = reL > 2000 ? (reG > 2000 ? 20 : 10) : (reG > 2000 ? 12 : 5);
            // The reported friction factor and Reynolds number are the liquid-alone ones, which
            // match the gradient the multiplier is applied to.
            frictionFactor = fl;
            reynoldsNumber = reL;
            return dpL * (1 + c / x + 1 / (x * x));
        }
    }

    #region Beggs and Brill
    /// <summary>Beggs and Brill (1973, with the 1977 regime map): segregated, transition, intermittent, distributed.</summary>
    public class BeggsBrillFlowRegimeCorrelation : IFlowRegimeCorrelation
    {
        public FlowRegimeEnum FlowRegime(IFlowStream stream, double massFlux, double diameter, double angle)
        {
            // Single-phase flow is reported as its own regime before the map is consulted.
            var p = new PipeFlow(stream, massFlux, diameter, angle);
            return p.TwoPhase ? Regime(p) : FlowRegimeEnum.SinglePhase;
        }

        internal static FlowRegimeEnum Regime(PipeFlow p)
        {
            // lambda is the no-slip liquid fraction and the map's boundaries are powers of it. At
            // lambda = 0.2 they come to L1 about 194, L2 about 0.049, L3 about 1.03 and L4 about
            // 25600.
            double l = p.Lambda, fr = p.Froude;
            double l1 = 316 * Math.Pow(l, 0.302), l2 = 0.0009252 * Math.Pow(l, -2.4684), l3 = 0.1 * Math.Pow(l, -1.4516), l4 = 0.5 * Math.Pow(l, -6.738);
            // The tests must run in this order, because each later test assumes the earlier ones
            // failed. With lambda = 0.2: Fr = 0.03 is segregated, Fr = 0.5 is transition, Fr = 300
            // is distributed, and Fr = 2 falls through to intermittent.
            if ((l < 0.01 && fr < l1) || (l >= 0.01 && fr < l2)) return FlowRegimeEnum.Segregated;
            if (l >= 0.01 && fr <= l3) return FlowRegimeEnum.Transition;
            if ((l < 0.4 && fr >= l1) || (l >= 0.4 && fr > l4)) return FlowRegimeEnum.Distributed;
            return FlowRegimeEnum.Intermittent;
        }
    }

    /// <summary>
    /// Beggs and Brill hold-up: a lambda^b / Fr^c in a horizontal pipe (not below lambda), times the inclination factor
    /// 1 + C (sin 1.8t - sin^3 1.8t / 3), C = (1 - lambda) ln(d lambda^e NLv^f Fr^g); a transition blends segregated
    /// and intermittent.
    /// </summary>
    public class BeggsBrillLiquidHoldUpCorrelation : ILiquidHoldUpCorrelation
    {
        public double LiquidHoldUp(IFlowStream stream, double massFlux, double diameter, double angle)
        {
            var p = new PipeFlow(stream, massFlux, diameter, angle);
            if (!p.TwoPhase) return p.SinglePhaseHoldUp;
            FlowRegimeEnum regime = BeggsBrillFlowRegimeCorrelation.Regime(p);
            // Outside the transition, the hold-up of the regime's own coefficients is used, capped
            // at 1.
            if (regime != FlowRegimeEnum.Transition) return Math.Min(1, HoldUp(p, regime));
            // The weight a is 1 at the segregated boundary L2 and 0 at L3. For lambda = 0.2 and Fr
            // = 0.5, a = (1.034 - 0.5) / (1.034 - 0.049), about 0.54.
            double l = p.Lambda, l2 = 0.0009252 * Math.Pow(l, -2.4684), l3 = 0.1 * Math.Pow(l, -1.4516), a = (l3 - p.Froude) / (l3 - l2);
            return Math.Min(1, a * HoldUp(p, FlowRegimeEnum.Segregated) + (1 - a) * HoldUp(p, FlowRegimeEnum.Intermittent));
        }

        private static double HoldUp(PipeFlow p, FlowRegimeEnum regime)
        {
            double l = p.Lambda, fr = p.Froude;
            // The constants a, b and c of the horizontal hold-up. Any regime other than segregated
            // or intermittent, distributed included, takes the third set.
            double[] abc = regime == FlowRegimeEnum.Segregated ? new[] { 0.98, 0.4846, 0.0868 }
                         : regime == FlowRegimeEnum.Intermittent ? new[] { 0.845, 0.5351, 0.0173 } : new[] { 1.065, 0.5824, 0.0609 };
            // The horizontal hold-up is never allowed below the no-slip fraction lambda.
            double h0 = Math.Max(l, abc[0] * Math.Pow(l, abc[1]) / Math.Pow(fr, abc[2]));
            // Downhill flow uses one set for every regime. Uphill distributed flow has no set, so
            // it keeps the horizontal value.
            double[] defg = p.Angle < 0 ? new[] { 4.7, -0.3692, 0.1244, -0.5056 }
                          : regime == FlowRegimeEnum.Segregated ? new[] { 0.011, -3.768, 3.539, -1.614 }
                          : regime == FlowRegimeEnum.Intermittent ? new[] { 2.96, 0.305, -0.4473, 0.0978 } : null;
            // A horizontal pipe needs no inclination factor, which also avoids taking the
            // logarithm.
            if (defg == null || p.Angle == 0) return h0;
            // C is floored at 0, so a negative logarithm cannot shrink the inclination factor
            // below 1.
            double c = Math.Max(0, (1 - l) * Math.Log(defg[0] * Math.Pow(l, defg[1]) * Math.Pow(p.NLv, defg[2]) * Math.Pow(fr, defg[3])));
            // The angle is in degrees. At 50 degrees, sin(1.8 x 50 degrees) = 1 and the factor
            // becomes 1 + 2C/3.
            double s = Math.Sin(HTFSUtility.DegreesToRads(1.8 * p.Angle));
            return h0 * (1 + c * (s - s * s * s / 3));
        }
    }

    /// <summary>
    /// Beggs and Brill gradient: f_n e^S rho_ns vm^2 / (2 D), f_n of the no-slip mixture, S from y = lambda / HL^2.
    /// </summary>
    public class BeggsBrillPressureGradientCorrelation : IPressureGradientCorrelation
    {
        public double FrictionalPressureGradient(IFlowStream stream, double massFlux, double diameter, double angle, double roughness,
            double holdUp, out double frictionFactor, out double reynoldsNumber)
        {
            var p = new PipeFlow(stream, massFlux, diameter, angle);
            if (!p.TwoPhase) return p.SinglePhase(roughness, out frictionFactor, out reynoldsNumber);
            // The no-slip Reynolds number: the mixture moving at vm with the no-slip density and
            // viscosity.
            reynoldsNumber = p.RhoNs * p.Vm * diameter / p.MuNs;
            // y compares the no-slip fraction with the square of the hold-up passed by the caller;
            // y = 1 gives ln y = 0 and so S = 0.
            double y = p.Lambda / (holdUp * holdUp), ln = Math.Log(y);
            // For y between 1 and 1.2 the logarithmic form is used in place of the rational fit.
            // At y = 1.1, S = ln(2.42 - 1.2), about 0.20, so the friction rises by e^0.2.
            double s = y > 1 && y < 1.2 ? Math.Log(2.2 * y - 1.2) : ln / (-0.0523 + 3.182 * ln - 0.8725 * ln * ln + 0.01853 * Math.Pow(ln, 4));
            // The reported friction factor already carries the factor e^S, so it is the two-phase
            // value used in the gradient.
            frictionFactor = p.Friction(reynoldsNumber, roughness) * Math.Exp(s);
            return frictionFactor * p.RhoNs * p.Vm * p.Vm / (2 * diameter);
        }
    }
    #endregion

    #region Duns and Ros
    /// <summary>
    /// Duns and Ros: regimes by the gas velocity number against the bubble limit L1 + L2 NLv, the slug limit 50 + 36 NLv
    /// and the mist limit 75 + 84 NLv^0.75; slip from the charts' F1 to F7 (read-off values, interpolated).
    /// </summary>
    public class DunsAndRosFlowRegimeCorrelation : IFlowRegimeCorrelation
    {
        public FlowRegimeEnum FlowRegime(IFlowStream stream, double massFlux, double diameter, double angle)
        {
            var p = new PipeFlow(stream, massFlux, diameter, angle);
            return p.TwoPhase ? Regime(p) : FlowRegimeEnum.SinglePhase;
        }

        /// <summary>
        /// L1 and L2 of the bubble limit are read off against Nd, each on its own axis;
        /// SinglePhaseFlow.Interpolate maps Nd onto these points.
        /// </summary>
        private static readonly double[] NdAxis1 = { 0, 16, 20, 30, 40, 50, 70, 275 }, L1 = { 2, 2, 1.9, 1.6, 1.25, 1.1, 1, 1 };
        private static readonly double[] NdAxis2 = { 7.5, 20, 30, 40, 50, 60, 100, 275 }, L2 = { 0.5, 0.75, 0.9, 1, 1.1, 1.1, 1.11, 1.11 };
        /// <summary>
        /// The common NL axis for all seven chart rows of F.
        /// </summary>
        private static readonly double[] NlAxis = { 0.002, 0.006, 0.007, 0.01, 0.02, 0.04, 0.05, 0.1, 0.2, 0.4, 2 };
        /// <summary>
        /// Row k - 1 holds chart Fk: F1 to F4 feed the bubble slip and F5 to F7 the slug slip.
        /// </summary>
        private static readonly double[][] F =
        {
            new[] { 1.3, 1.3, 1.3, 1.3, 1.3, 1.5, 1.65, 2, 2, 1.8, 0.9 },
            new[] { 0.25, 0.25, 0.25, 0.25, 0.28, 0.45, 0.6, 0.95, 1, 0.98, 0.7 },
            new[] { 0.8, 0.9, 1, 1.3, 1.9, 2.5, 3, 3.25, 3.5, 3.75, 4 },
            new double[] { -20, 5, 10, 25, 38, 50, 52, 55, 55, 55, 55 },
            new[] { 0.22, 0.2, 0.19, 0.18, 0.15, 0.1, 0.09, 0.07, 0.06, 0.065, 0.1 },
            new[] { 0.8, 0.5, 0.4, 0.2, 0.1, 0.4, 0.6, 1.2, 1.7, 2.0, 2.2 },
            new[] { 0.14, 0.1, 0.09, 0.08, 0.06, 0.045, 0.04, 0.032, 0.025, 0.02, 0.018 },
        };

        /// <summary>
        /// i runs from 1 to 7, so row i - 1 is read; 0 or 8 would fall outside the array.
        /// </summary>
        internal static double Chart(int i, double nl) => SinglePhaseFlow.Interpolate(nl, NlAxis, F[i - 1]);
        internal static double SlugLimit(PipeFlow p) => 50 + 36 * p.NLv;
        internal static double MistLimit(PipeFlow p) => 75 + 84 * Math.Pow(p.NLv, 0.75);

        /// <summary>
        /// The gas velocity number is tested against rising limits: bubble, then slug, then mist.
        /// Between the slug and mist limits the flow is in transition.
        /// </summary>
        internal static FlowRegimeEnum Regime(PipeFlow p)
        {
            double ngv = p.NGv;
            double bubble = SinglePhaseFlow.Interpolate(p.Nd, NdAxis1, L1) + SinglePhaseFlow.Interpolate(p.Nd, NdAxis2, L2) * p.NLv;
            if (ngv < bubble) return FlowRegimeEnum.Bubble;
            if (ngv < SlugLimit(p)) return FlowRegimeEnum.Slug;
            return ngv < MistLimit(p) ? FlowRegimeEnum.Transition : FlowRegimeEnum.Mist;
        }

        /// <summary>Liquid hold-up from the dimensionless slip of the regime; no slip in mist, blended in the transition.</summary>
        internal static double HoldUp(PipeFlow p, FlowRegimeEnum regime)
        {
            double nlv = p.NLv, ngv = p.NGv, nl = p.NL, nd = p.Nd, s;
            switch (regime)
            {
                case FlowRegimeEnum.Bubble:
                    // Bubble slip: F1 + F2 NLv + (F3 - F4 / Nd) (NGv / (1 + NLv))^2, with every F
                    // read at the same NL.
                    s = Chart(1, nl) + Chart(2, nl) * nlv + (Chart(3, nl) - Chart(4, nl) / nd) * Math.Pow(ngv / (1 + nlv), 2);
                    break;
                case FlowRegimeEnum.Slug:
                    s = (1 + Chart(5, nl)) * (Math.Pow(ngv, 0.982) + 0.029 * nd + Chart(6, nl)) / Math.Pow(1 + Chart(7, nl) * nlv, 2);
                    break;
                case FlowRegimeEnum.Transition:
                    // The weight a is 1 at the slug limit and 0 at the mist limit. With NLv = 1
                    // the limits are 86 and 159, so NGv = 122.5 gives a = 0.5.
                    double ls = SlugLimit(p), lm = MistLimit(p), a = (lm - ngv) / (lm - ls);
                    return a * HoldUp(p, FlowRegimeEnum.Slug) + (1 - a) * p.Lambda;
                default:
                    return p.Lambda;
            }
            // A negative slip is clamped to 0. Dividing by (rho_l / (g sigma))^0.25 turns the
            // dimensionless slip into a velocity before HoldUpFromSlip; the result is capped at 1.
            return Math.Min(1, p.HoldUpFromSlip(Math.Max(0, s) / Math.Pow(p.RhoL / (PipeFlow.Gravity * p.Sigma), 0.25)));
        }

        /// <summary>Friction of the liquid-continuous regimes f1 f2 / f3 rho_l vsl vm / (2 D), or of the gas core in mist.</summary>
        internal static double Gradient(PipeFlow p, FlowRegimeEnum regime, double roughness, out double f, out double re)
        {
            // In mist flow only the gas is taken to move, at its superficial velocity, with gas
            // density and viscosity in Darcy's form.
            if (regime == FlowRegimeEnum.Mist)
            {
                re = p.RhoG * p.Vsg * p.Diameter / p.MuG;
                f = p.Friction(re, roughness);
                return f * p.RhoG * p.Vsg * p.Vsg / (2 * p.Diameter);
            }
            re = p.RhoL * p.Vsl * p.Diameter / p.MuL;
            // The liquid superficial velocity is floored at 1e-12 so the ratio r stays finite when
            // there is almost no liquid.
            double f1 = p.Friction(re, roughness), r = p.Vsg / Math.Max(p.Vsl, 1e-12);
            // f2 is read against log10(f1 r Nd^(2/3)). The floor of 1e-3 keeps the logarithm
            // finite and puts tiny arguments at the chart's first point, -3.
            double f2 = SinglePhaseFlow.Interpolate(Math.Log10(Math.Max(f1 * r * Math.Pow(p.Nd, 2.0 / 3), 1e-3)),
                                                    new double[] { -3, -2, -1, 0, 1, 2 }, new[] { 1.0, 0.98, 0.85, 0.55, 0.3, 0.2 });
            // This combines f1, f2 and the gas-to-liquid velocity ratio into the friction factor
            // of the liquid-continuous regimes.
            f = f1 * f2 / (1 + f1 * Math.Sqrt(r / 50));
            double liquid = f * p.RhoL * p.Vsl * p.Vm / (2 * p.Diameter);
            if (regime != FlowRegimeEnum.Transition) return liquid;
            // The transition blends the slug-side liquid gradient with the mist gradient, using
            // the same weight a as the hold-up.
            double ls = SlugLimit(p), lm = MistLimit(p), a = (lm - p.NGv) / (lm - ls), fm, rem;
            return a * liquid + (1 - a) * Gradient(p, FlowRegimeEnum.Mist, roughness, out fm, out rem);
        }
    }

    /// <summary>Duns and Ros hold-up.</summary>
    public class DunsAndRosLiquidHoldUpCorrelation : ILiquidHoldUpCorrelation
    {
        public double LiquidHoldUp(IFlowStream stream, double massFlux, double diameter, double angle)
        {
            var p = new PipeFlow(stream, massFlux, diameter, angle);
            return p.TwoPhase ? DunsAndRosFlowRegimeCorrelation.HoldUp(p, DunsAndRosFlowRegimeCorrelation.Regime(p)) : p.SinglePhaseHoldUp;
        }
    }

    /// <summary>Duns and Ros gradient.</summary>
    public class DunsAndRosPressureGradientCorrelation : IPressureGradientCorrelation
    {
        public double FrictionalPressureGradient(IFlowStream stream, double massFlux, double diameter, double angle, double roughness,
            double holdUp, out double frictionFactor, out double reynoldsNumber)
        {
            var p = new PipeFlow(stream, massFlux, diameter, angle);
            if (!p.TwoPhase) return p.SinglePhase(roughness, out frictionFactor, out reynoldsNumber);
            return DunsAndRosFlowRegimeCorrelation.Gradient(p, DunsAndRosFlowRegimeCorrelation.Regime(p), roughness, out frictionFactor, out reynoldsNumber);
        }
    }
    #endregion

    #region Orkiszewski
    /// <summary>
    /// Orkiszewski: bubble below Griffith's limit LB = 1.071 - 0.2218 vm^2/D (US units, at least 0.13), slug to the Duns
    /// and Ros slug limit, then Duns and Ros's transition and mist.
    /// </summary>
    public class ORKFlowRegimeCorrelation : IFlowRegimeCorrelation
    {
        public FlowRegimeEnum FlowRegime(IFlowStream stream, double massFlux, double diameter, double angle)
        {
            var p = new PipeFlow(stream, massFlux, diameter, angle);
            return p.TwoPhase ? Regime(p) : FlowRegimeEnum.SinglePhase;
        }

        internal static FlowRegimeEnum Regime(PipeFlow p)
        {
            // Griffith's limit with vm in m/s and D in m: 0.2218 / 0.3048 gives 0.7277, because
            // vm^2 / D carries a single length unit. The limit never drops below 0.13.
            double lb = Math.Max(0.13, 1.071 - 0.7277 * p.Vm * p.Vm / p.Diameter);
            // The bubble test compares the gas share of the mixture velocity, vsg / vm, with the
            // limit.
            if (p.Vsg / p.Vm < lb) return FlowRegimeEnum.Bubble;
            FlowRegimeEnum duns = DunsAndRosFlowRegimeCorrelation.Regime(p);
            // Bubble flow has already been decided by Griffith's test, so a Duns and Ros bubble
            // answer is reported as slug.
            return duns == FlowRegimeEnum.Bubble ? FlowRegimeEnum.Slug : duns;
        }

        /// <summary>Griffith's bubble hold-up (slip 0.8 ft/s) or the slug density's, or Duns and Ros's.</summary>
        internal static double HoldUp(PipeFlow p, FlowRegimeEnum regime)
        {
            if (regime == FlowRegimeEnum.Bubble)
            {
                // vs is 0.8 ft/s in m/s. The hold-up is the root of Griffith's quadratic, with the
                // discriminant floored at 0 so the square root stays real.
                double vs = 0.2438, a = 1 + p.Vm / vs;
                return Math.Max(p.Lambda, 1 - 0.5 * (a - Math.Sqrt(Math.Max(0, a * a - 4 * p.Vsg / vs))));
            }
            if (regime == FlowRegimeEnum.Slug)
                return Math.Min(1, Math.Max(p.Lambda, (SlugDensity(p) - p.RhoG) / (p.RhoL - p.RhoG)));
            return DunsAndRosFlowRegimeCorrelation.HoldUp(p, regime);
        }

        /// <summary>Slug density (rho_l (vsl + vb) + rho_g vsg)/(vm + vb) + rho_l G, vb = 0.35 (g D)^0.5.</summary>
        internal static double SlugDensity(PipeFlow p)
        {
            double vb = BubbleRise(p);
            // The first term is the mixture density implied by the bubble rise velocity vb. The
            // distribution coefficient then adds rho_l times its value, which may be negative.
            return (p.RhoL * (p.Vsl + vb) + p.RhoG * p.Vsg) / (p.Vm + vb) + p.RhoL * Distribution(p);
        }

        private static double BubbleRise(PipeFlow p) => 0.35 * Math.Sqrt(PipeFlow.Gravity * p.Diameter);

        /// <summary>Orkiszewski's liquid distribution coefficient for a water-continuous slug (mu in cP, D and vm in ft).</summary>
        private static double Distribution(PipeFlow p)
        {
            // The fits are dimensional, so viscosity is converted from Pa s to cP and the diameter
            // and velocity from metres to feet.
            double mu = p.MuL * 1000, d = p.Diameter / 0.3048, vm = p.Vm / 0.3048;
            if (vm < 10)
                return Math.Max(-0.065 * vm, 0.013 * Math.Log10(mu) / Math.Pow(d, 1.38) - 0.681 + 0.232 * Math.Log10(vm) - 0.428 * Math.Log10(d));
            double g = 0.045 * Math.Log10(mu) / Math.Pow(d, 0.799) - 0.709 - 0.162 * Math.Log10(vm) - 0.888 * Math.Log10(d);
            double vb = BubbleRise(p);
            // At higher velocities the floor is -vb / (vm + vb) (1 - rho_g / rho_l); the SI vb and
            // vm are used here because only their ratio matters.
            return Math.Max(g, -vb / (p.Vm + vb) * (1 - p.RhoG / p.RhoL));
        }

        internal static double Gradient(PipeFlow p, FlowRegimeEnum regime, double holdUp, double roughness, out double f, out double re)
        {
            if (regime == FlowRegimeEnum.Bubble)
            {
                // Bubble flow uses the in-situ liquid velocity, the superficial velocity divided
                // by the hold-up the caller passes.
                double vl = p.Vsl / holdUp;
                re = p.RhoL * vl * p.Diameter / p.MuL;
                f = p.Friction(re, roughness);
                return f * p.RhoL * vl * vl / (2 * p.Diameter);
            }
            if (regime == FlowRegimeEnum.Slug)
            {
                double vb = BubbleRise(p);
                re = p.RhoL * p.Vm * p.Diameter / p.MuL;
                f = p.Friction(re, roughness);
                // The slug-flow friction is the liquid Darcy gradient at vm, scaled by the same
                // liquid fraction and distribution terms as the slug density.
                return f * p.RhoL * p.Vm * p.Vm / (2 * p.Diameter) * ((p.Vsl + vb) / (p.Vm + vb) + Distribution(p));
            }
            // Transition and mist reuse the Duns and Ros gradient unchanged.
            return DunsAndRosFlowRegimeCorrelation.Gradient(p, regime, roughness, out f, out re);
        }
    }

    /// <summary>Orkiszewski hold-up.</summary>
    public class ORKLiquidHoldUpCorrelation : ILiquidHoldUpCorrelation
    {
        public double LiquidHoldUp(IFlowStream stream, double massFlux, double diameter, double angle)
        {
            var p = new PipeFlow(stream, massFlux, diameter, angle);
            return p.TwoPhase ? ORKFlowRegimeCorrelation.HoldUp(p, ORKFlowRegimeCorrelation.Regime(p)) : p.SinglePhaseHoldUp;
        }
    }

    /// <summary>Orkiszewski gradient.</summary>
    public class ORKPressureGradientCorrelation : IPressureGradientCorrelation
    {
        public double FrictionalPressureGradient(IFlowStream stream, double massFlux, double diameter, double angle, double roughness,
            double holdUp, out double frictionFactor, out double reynoldsNumber)
        {
            var p = new PipeFlow(stream, massFlux, diameter, angle);
            if (!p.TwoPhase) return p.SinglePhase(roughness, out frictionFactor, out reynoldsNumber);
            return ORKFlowRegimeCorrelation.Gradient(p, ORKFlowRegimeCorrelation.Regime(p), holdUp, roughness, out frictionFactor, out reynoldsNumber);
        }
    }
    #endregion

    #region Aziz, Govier and Fogarasi
    /// <summary>
    /// Aziz, Govier and Fogarasi: the map of Nx = vsg (rho_g/0.0764)^(1/3) [(rho_l/62.4)(72/sigma)]^(1/4) against
    /// Ny = vsl [(rho_l/62.4)(72/sigma)]^(1/4) (ft/s, lb/ft3, dyn/cm): bubble below N1 = 0.51 (100 Ny)^0.172, slug
    /// below N2 = 8.6 + 3.8 Ny, mist above N3 = 70 (100 Ny)^-0.152 (26.5 from Ny = 4), transition between.
    /// </summary>
    public class AGFFlowRegimeCorrelation : IFlowRegimeCorrelation
    {
        public FlowRegimeEnum FlowRegime(IFlowStream stream, double massFlux, double diameter, double angle)
        {
            var p = new PipeFlow(stream, massFlux, diameter, angle);
            return p.TwoPhase ? Regime(p) : FlowRegimeEnum.SinglePhase;
        }

        internal static void Map(PipeFlow p, out double nx, out double n2, out double n3, out double n1)
        {
            // The scale converts SI inputs to the map's units: 999.5 kg/m3 is 62.4 lb/ft3, 0.072
            // N/m is 72 dyn/cm, and dividing by 0.3048 turns m/s into ft/s.
            double scale = Math.Pow(p.RhoL / 999.5 * (0.072 / p.Sigma), 0.25) / 0.3048;
            double ny = p.Vsl * scale;
            // 1.2237 kg/m3 is the map's 0.0764 lb/ft3 reference gas density.
            nx = p.Vsg * Math.Pow(p.RhoG / 1.2237, 1.0 / 3) * scale;
            n1 = 0.51 * Math.Pow(100 * ny, 0.172);
            // From Ny = 4 both N2 and N3 are pinned at 26.5, so the transition band closes there.
            n2 = ny < 4 ? 8.6 + 3.8 * ny : 26.5;
            n3 = ny < 4 ? 70 * Math.Pow(100 * ny, -0.152) : 26.5;
        }

        internal static FlowRegimeEnum Regime(PipeFlow p)
        {
            double nx, n1, n2, n3;
            // The outputs come in the order nx, n2, n3, n1, which matches Map's parameter list.
            Map(p, out nx, out n2, out n3, out n1);
            if (nx < n1) return FlowRegimeEnum.Bubble;
            if (nx < n2) return FlowRegimeEnum.Slug;
            return nx < n3 ? FlowRegimeEnum.Transition : FlowRegimeEnum.Mist;
        }

        /// <summary>Bubbles rise at 1.2 vm + 1.41 (sigma g drho / rho_l^2)^0.25, slugs at 1.2 vm + 0.345 (g D drho / rho_l)^0.5.</summary>
        internal static double HoldUp(PipeFlow p, FlowRegimeEnum regime)
        {
            double drho = p.RhoL - p.RhoG;
            switch (regime)
            {
                case FlowRegimeEnum.Bubble:
                    // Drift flux with a distribution factor of 1.2 and the bubble rise velocity;
                    // the slug case below uses the Taylor bubble rise velocity, which depends on
                    // the diameter.
                    return p.HoldUpFromDrift(1.2, 1.41 * Math.Pow(p.Sigma * PipeFlow.Gravity * drho / (p.RhoL * p.RhoL), 0.25));
                case FlowRegimeEnum.Slug:
                    return p.HoldUpFromDrift(1.2, 0.345 * Math.Sqrt(PipeFlow.Gravity * p.Diameter * drho / p.RhoL));
                case FlowRegimeEnum.Transition:
                    double nx, n1, n2, n3;
                    Map(p, out nx, out n2, out n3, out n1);
                    // The weight a is 1 at N2 and 0 at N3, blending the slug hold-up with the
                    // no-slip lambda, as the Duns and Ros transition does.
                    double a = (n3 - nx) / (n3 - n2);
                    return a * HoldUp(p, FlowRegimeEnum.Slug) + (1 - a) * p.Lambda;
                default:
                    return p.Lambda;
            }
        }

        internal static double Gradient(PipeFlow p, FlowRegimeEnum regime, double holdUp, double roughness, out double f, out double re)
        {
            if (regime == FlowRegimeEnum.Mist || regime == FlowRegimeEnum.Transition)
                return DunsAndRosFlowRegimeCorrelation.Gradient(p, regime == FlowRegimeEnum.Mist ? regime : FlowRegimeEnum.Slug, roughness, out f, out re);
            re = p.RhoL * p.Vm * p.Diameter / p.MuL;
            f = p.Friction(re, roughness);
            // Bubble flow uses the mixture density at the given hold-up; slug flow counts the
            // liquid alone, rho_l HL.
            double rho = regime == FlowRegimeEnum.Bubble ? p.RhoL * holdUp + p.RhoG * (1 - holdUp) : p.RhoL * holdUp;
            return f * rho * p.Vm * p.Vm / (2 * p.Diameter);
        }
    }

    /// <summary>Aziz, Govier and Fogarasi hold-up.</summary>
    public class AGFLiquidHoldUpCorrelation : ILiquidHoldUpCorrelation
    {
        public double LiquidHoldUp(IFlowStream stream, double massFlux, double diameter, double angle)
        {
            var p = new PipeFlow(stream, massFlux, diameter, angle);
            return p.TwoPhase ? AGFFlowRegimeCorrelation.HoldUp(p, AGFFlowRegimeCorrelation.Regime(p)) : p.SinglePhaseHoldUp;
        }
    }

    /// <summary>Aziz, Govier and Fogarasi gradient: f rho vm^2 / (2 D) in bubble and slug flow, Duns and Ros in mist.</summary>
    public class AGFPressureGradientCorrelation : IPressureGradientCorrelation
    {
        public double FrictionalPressureGradient(IFlowStream stream, double massFlux, double diameter, double angle, double roughness,
            double holdUp, out double frictionFactor, out double reynoldsNumber)
        {
            var p = new PipeFlow(stream, massFlux, diameter, angle);
            if (!p.TwoPhase) return p.SinglePhase(roughness, out frictionFactor, out reynoldsNumber);
            return AGFFlowRegimeCorrelation.Gradient(p, AGFFlowRegimeCorrelation.Regime(p), holdUp, roughness, out frictionFactor, out reynoldsNumber);
        }
    }
    #endregion

    #region Hagedorn and Brown
    /// <summary>
    /// Hagedorn and Brown hold-up from the curve fits of their charts: CNL of NL, HL/psi of
    /// NLv / NGv^0.575 (P/Pa)^0.1 CNL / Nd, psi of NGv NL^0.38 / Nd^2.14; not below lambda.
    /// </summary>
    public class HagedornBrownLiquidHoldUpCorrelation : ILiquidHoldUpCorrelation
    {
        public double LiquidHoldUp(IFlowStream stream, double massFlux, double diameter, double angle)
        {
            var p = new PipeFlow(stream, massFlux, diameter, angle);
            if (!p.TwoPhase) return p.SinglePhaseHoldUp;
            // NGv is floored at 1e-9 so its power of -0.575 stays finite when there is almost no
            // gas.
            double nl = p.NL, nd = p.Nd, ngv = Math.Max(p.NGv, 1e-9);
            // The rational fit of the CNL chart against NL.
            double cnl = (0.0019 + 0.0322 * nl - 0.6642 * nl * nl + 4.9951 * Math.Pow(nl, 3)) / (1 - 10.0147 * nl + 33.8696 * nl * nl + 277.2817 * Math.Pow(nl, 3));
            // The chart's abscissa; pressure is taken from phase 0 of the stream and made relative
            // to 101325 Pa.
            double h = p.NLv / Math.Pow(ngv, 0.575) * Math.Pow(stream.GetPhaseByID(0).Pressure.Value / 101325, 0.1) * cnl / nd;
            double ratio = Math.Sqrt((0.0047 + 1123.32 * h + 729489.64 * h * h) / (1 + 1097.1566 * h + 722153.97 * h * h));
            // The secondary abscissa is capped at 0.09, the end of the psi chart fit.
            double b = Math.Min(0.09, ngv * Math.Pow(nl, 0.38) / Math.Pow(nd, 2.14));
            // psi is never below 1, so the correction only raises the hold-up.
            double psi = Math.Max(1, (1.0886 - 69.9473 * b + 2334.3497 * b * b - 12896.683 * Math.Pow(b, 3)) / (1 - 53.4401 * b + 1517.9369 * b * b - 8419.8115 * Math.Pow(b, 3)));
            // The hold-up is kept between the no-slip lambda and 1.
            return Math.Min(1, Math.Max(p.Lambda, ratio * psi));
        }
    }

    /// <summary>Hagedorn and Brown gradient: f rho_ns^2 vm^2 / (2 rho_s D), f at rho_ns vm D / (mu_l^HL mu_g^(1-HL)).</summary>
    public class HagedornBrownPressureGradientCorrelation : IPressureGradientCorrelation
    {
        public double FrictionalPressureGradient(IFlowStream stream, double massFlux, double diameter, double angle, double roughness,
            double holdUp, out double frictionFactor, out double reynoldsNumber)
        {
            var p = new PipeFlow(stream, massFlux, diameter, angle);
            if (!p.TwoPhase) return p.SinglePhase(roughness, out frictionFactor, out reynoldsNumber);
            // The slip density is weighted linearly by hold-up; the viscosity is weighted
            // geometrically, as mu_l^HL mu_g^(1-HL).
            double rhoS = p.RhoL * holdUp + p.RhoG * (1 - holdUp), muS = Math.Pow(p.MuL, holdUp) * Math.Pow(p.MuG, 1 - holdUp);
            reynoldsNumber = p.RhoNs * p.Vm * diameter / muS;
            frictionFactor = p.Friction(reynoldsNumber, roughness);
            // The no-slip density appears squared over the slip density. When the hold-up equals
            // lambda, the two densities agree and this reduces to the homogeneous Darcy gradient.
            return frictionFactor * p.RhoNs * p.RhoNs * p.Vm * p.Vm / (2 * rhoS * diameter);
        }
    }
    #endregion

    #region Dukler
    /// <summary>
    /// Dukler's hold-up (case II) from Hughmark's chart: the void is K (1 - lambda), K a read-off of
    /// Z = Re^(1/6) Fr^(1/8) / lambda^(1/4), iterated with the Reynolds number of the hold-up's mixture.
    /// </summary>
    public class DuklerLiquidHoldUpCorrelation : ILiquidHoldUpCorrelation
    {
        public double LiquidHoldUp(IFlowStream stream, double massFlux, double diameter, double angle)
        {
            var p = new PipeFlow(stream, massFlux, diameter, angle);
            return p.TwoPhase ? HoldUp(p) : p.SinglePhaseHoldUp;
        }

        internal static double HoldUp(PipeFlow p)
        {
            // The iteration starts from the no-slip fraction. Each pass recomputes the Reynolds
            // number from the current hold-up's density and viscosity and then reads K afresh.
            double hl = p.Lambda;
            for (int i = 0; i < 20; i++)
            {
                double re = p.Diameter * p.Vm * (p.RhoL * hl + p.RhoG * (1 - hl)) / (p.MuL * hl + p.MuG * (1 - hl));
                double z = Math.Pow(re, 1.0 / 6) * Math.Pow(p.Froude, 0.125) / Math.Pow(p.Lambda, 0.25);
                double k = SinglePhaseFlow.Interpolate(z, new[] { 1.3, 1.5, 2, 3, 4, 5, 6, 8, 10, 15, 20, 40, 70, 130 },
                    new[] { 0.185, 0.225, 0.325, 0.49, 0.605, 0.675, 0.72, 0.767, 0.78, 0.808, 0.83, 0.88, 0.93, 0.98 });
                // The void fraction is K (1 - lambda), so the hold-up is one minus that.
                double next = 1 - k * (1 - p.Lambda);
                // The iteration stops when two passes agree to within 1e-9. After 20 passes it
                // returns the last estimate.
                if (Math.Abs(next - hl) < 1e-9) return next;
                hl = next;
            }
            return hl;
        }
    }

    /// <summary>
    /// Dukler case II: 2 f rho_k vm^2 / D, f = f0 (1 + y / (1.281 - 0.478 y + 0.444 y^2 - 0.094 y^3 + 0.00843 y^4)),
    /// y = -ln lambda, f0 = 0.0014 + 0.125 Re^-0.32 (Fanning) at Re = rho_k vm D / mu_ns,
    /// rho_k = rho_l lambda^2 / HL + rho_g (1 - lambda)^2 / (1 - HL).
    /// </summary>
    public class DuklerPressureGradientCorrelation : IPressureGradientCorrelation
    {
        public double FrictionalPressureGradient(IFlowStream stream, double massFlux, double diameter, double angle, double roughness,
            double holdUp, out double frictionFactor, out double reynoldsNumber)
        {
            var p = new PipeFlow(stream, massFlux, diameter, angle);
            if (!p.TwoPhase) return p.SinglePhase(roughness, out frictionFactor, out reynoldsNumber);
            return Gradient(p, holdUp, out frictionFactor, out reynoldsNumber);
        }

        internal static double Gradient(PipeFlow p, double holdUp, out double frictionFactor, out double reynoldsNumber)
        {
            // The hold-up is kept inside (1e-6, 1 - 1e-6) so neither term of rho_k divides by
            // zero.
            double hl = Math.Min(Math.Max(holdUp, 1e-6), 1 - 1e-6), l = p.Lambda;
            double rhoK = p.RhoL * l * l / hl + p.RhoG * (1 - l) * (1 - l) / (1 - hl);
            reynoldsNumber = rhoK * p.Vm * p.Diameter / p.MuNs;
            // y = -ln lambda is 0 for an all-liquid no-slip mixture, where the correction term
            // vanishes.
            double y = -Math.Log(l);
            double f = (0.0014 + 0.125 * Math.Pow(reynoldsNumber, -0.32)) * (1 + y / (1.281 - 0.478 * y + 0.444 * y * y - 0.094 * Math.Pow(y, 3) + 0.00843 * Math.Pow(y, 4)));
            // The fit is a Fanning factor, so it is reported multiplied by 4 as a Darcy factor;
            // the gradient 2 f rho v^2 / D uses the Fanning value.
            frictionFactor = 4 * f;
            return 2 * f * rhoK * p.Vm * p.Vm / p.Diameter;
        }
    }
    #endregion

    #region Gregory, Aziz and Mandhane
    /// <summary>
    /// Mandhane, Gregory and Aziz's horizontal map on the superficial velocities (ft/s): dispersed bubble above vsl 14,
    /// annular above vsg 50, stratified below vsl 0.5 and vsg 10, wave below vsl 0.5, elongated bubble below vsg 3, slug
    /// elsewhere (straight lines between the map's read-off corners).
    /// </summary>
    public class MandhaneFlowRegimeCorrelation : IFlowRegimeCorrelation
    {
        public FlowRegimeEnum FlowRegime(IFlowStream stream, double massFlux, double diameter, double angle)
        {
            var p = new PipeFlow(stream, massFlux, diameter, angle);
            return p.TwoPhase ? Regime(p) : FlowRegimeEnum.SinglePhase;
        }

        internal static FlowRegimeEnum Regime(PipeFlow p)
        {
            // The map's lines are in ft/s, so the SI superficial velocities are divided by 0.3048.
            double vsl = p.Vsl / 0.3048, vsg = p.Vsg / 0.3048;
            // The tests run in this order. For example, vsl = 1 ft/s with vsg = 5 ft/s passes none
            // of the first three and is slug; with vsg = 2 ft/s it would be elongated bubble.
            if (vsl >= 14 && vsg < 50) return FlowRegimeEnum.DispersedBubble;
            if (vsg >= 50) return FlowRegimeEnum.Annular;
            if (vsl < 0.5) return vsg < 10 ? FlowRegimeEnum.Stratified : FlowRegimeEnum.Wave;
            return vsg < 3 ? FlowRegimeEnum.ElongatedBubble : FlowRegimeEnum.Slug;
        }
    }

    /// <summary>
    /// Gregory, Aziz and Mandhane: the gradient of the regime's method on Mandhane's map: Lockhart and Martinelli for
    /// stratified, wave and annular flow, Dukler for slug and elongated bubble flow, the homogeneous Darcy gradient for
    /// dispersed bubbles.
    /// </summary>
    public class GAMPressureGradientCorrelation : IPressureGradientCorrelation
    {
        public double FrictionalPressureGradient(IFlowStream stream, double massFlux, double diameter, double angle, double roughness,
            double holdUp, out double frictionFactor, out double reynoldsNumber)
        {
            var p = new PipeFlow(stream, massFlux, diameter, angle);
            if (!p.TwoPhase) return p.SinglePhase(roughness, out frictionFactor, out reynoldsNumber);
            switch (MandhaneFlowRegimeCorrelation.Regime(p))
            {
                case FlowRegimeEnum.Slug:
                case FlowRegimeEnum.ElongatedBubble:
                    // Slug and elongated bubble flow use Dukler's own iterated hold-up, not the
                    // hold-up passed in.
                    return DuklerPressureGradientCorrelation.Gradient(p, DuklerLiquidHoldUpCorrelation.HoldUp(p), out frictionFactor, out reynoldsNumber);
                case FlowRegimeEnum.DispersedBubble:
                    // Dispersed bubbles are treated as a homogeneous mixture through a new Crane
                    // correlation, which builds its own PipeFlow from the original arguments.
                    return new CranePressureGradientCorrelation().FrictionalPressureGradient(stream, massFlux, diameter, angle, roughness, holdUp, out frictionFactor, out reynoldsNumber);
                default:
                    // Stratified, wave and annular flow, and any other regime, fall to Lockhart
                    // and Martinelli.
                    return LockhartMartinelliPressureGradientCorrelation.Gradient(p, roughness, out frictionFactor, out reynoldsNumber);
            }
        }
    }
    #endregion
}
