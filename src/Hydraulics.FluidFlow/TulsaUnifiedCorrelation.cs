using System;
using BelneLia.Hydraulics.FluidFlowInterfaceAndEnum;
using BelneLia.Hydraulics.HTFSMethodLib;
using BelneLia.Hydraulics.PropertyUtilities;

namespace BelneLia.Hydraulics.FluidFlow
{
    /// <summary>
    /// A compact form of the Tulsa unified mechanistic model (Zhang et al. 2003) for gas-liquid flow at any inclination:
    /// dispersed bubble by Barnea's criterion; stratified flow from the Taitel-Dukler momentum balance of the two layers,
    /// smooth or wavy, until the Kelvin-Helmholtz limit, beyond which a thick film gives slug and a thin one annular flow
    /// (the annular film from its own momentum balance with Wallis's interfacial friction); in steep upflow bubbly,
    /// slug and annular flow by Taitel, Barnea and Dukler. Slug flow takes the unit's hold-up from the gas balance with the
    /// slug body's Gregory hold-up, the translational velocity 1.2 vm + Bendiksen's drift and the bubbles' velocity in the
    /// body. The three-phase version (TwoPhaseVersion false) treats oil and water as one liquid for the gas-liquid split and
    /// reports the oil-water pattern (Trallero's four patterns by the liquid's velocity and water cut) and water hold-up.
    /// </summary>
    public class TulsaUnifiedCorrelation : IPressureGradientCorrelation, ILiquidHoldUpCorrelation, IFlowRegimeCorrelation
    {
        /// <summary>True: gas-liquid; false: gas-oil-water.</summary>
        public bool TwoPhaseVersion { get; set; }

        public FlowRegimeEnum FlowRegime(IFlowStream stream, double massFlux, double diameter, double angle)
        {
            var p = new PipeFlow(stream, massFlux, diameter, angle);
            double hl;
            return p.TwoPhase ? Solve(p, 0, out hl) : FlowRegimeEnum.SinglePhase;
        }

        public double LiquidHoldUp(IFlowStream stream, double massFlux, double diameter, double angle)
        {
            var p = new PipeFlow(stream, massFlux, diameter, angle);
            if (!p.TwoPhase) return p.SinglePhaseHoldUp;
            double hl;
            Solve(p, 0, out hl);
            return hl;
        }

        public double FrictionalPressureGradient(IFlowStream stream, double massFlux, double diameter, double angle, double roughness,
            double holdUp, out double frictionFactor, out double reynoldsNumber)
        {
            var p = new PipeFlow(stream, massFlux, diameter, angle);
            if (!p.TwoPhase) return p.SinglePhase(roughness, out frictionFactor, out reynoldsNumber);
            double hl;
            FlowRegimeEnum regime = Solve(p, roughness, out hl);
            double rhoS = p.RhoL * hl + p.RhoG * (1 - hl), muS = p.MuL * hl + p.MuG * (1 - hl);
            reynoldsNumber = rhoS * p.Vm * diameter / muS;
            frictionFactor = p.Friction(reynoldsNumber, roughness);
            switch (regime)
            {
                case FlowRegimeEnum.StratifiedSmooth:
                case FlowRegimeEnum.StratifiedWavy:
                    return Layers(p, roughness, Stratified(p, roughness)).WallShear;
                case FlowRegimeEnum.Annular:
                    return Layers(p, roughness, -Film(p, roughness)).WallShear;
                case FlowRegimeEnum.Slug:
                    double hls = SlugBodyHoldUp(p), rhoLs = p.RhoL * hls + p.RhoG * (1 - hls);
                    double re = rhoLs * p.Vm * diameter / (p.MuL * hls + p.MuG * (1 - hls));
                    frictionFactor = p.Friction(re, roughness);
                    return frictionFactor * rhoLs * p.Vm * p.Vm / (2 * diameter) * Math.Min(1, hl / hls);
                default:
                    return frictionFactor * rhoS * p.Vm * p.Vm / (2 * diameter);
            }
        }

        /// <summary>The oil-water pattern: stratified below the liquid's mixing velocity, dispersed above, by the water cut.</summary>
        internal FlowRegimeEnum WaterFlowRegime(IFlowStream stream, double massFlux, double diameter, double angle)
        {
            IPhase water = stream.GetPhaseByType(PhaseType.Aqueous), oil = stream.GetPhaseByType(PhaseType.Liquid);
            if (water == null || oil == null) return FlowRegimeEnum.UndefinedFlow;
            var p = new PipeFlow(stream, massFlux, diameter, angle);
            double cut = WaterCut(stream);
            // Trallero: the layers mix when the liquid's velocity passes (drho g D / rho)^0.5 / 2, disperse at twice that
            double mixing = 0.5 * Math.Sqrt(Math.Abs(water.Density.Value - oil.Density.Value) * PipeFlow.Gravity * diameter / p.RhoL);
            if (p.Vsl < mixing) return FlowRegimeEnum.OilWaterStratified;
            if (p.Vsl < 2 * mixing) return FlowRegimeEnum.OilWaterStratifiedMixed;
            return cut > 0.5 ? FlowRegimeEnum.OilInWaterDispersion : FlowRegimeEnum.WaterInOilDispersion;
        }

        /// <summary>The water hold-up: the water's share of the liquid hold-up, the water layer slower in stratified flow.</summary>
        internal double WaterHoldUp(IFlowStream stream, double massFlux, double diameter, double angle)
        {
            if (stream.GetPhaseByType(PhaseType.Aqueous) == null) return 0.0;
            double cut = WaterCut(stream), hl = LiquidHoldUp(stream, massFlux, diameter, angle);
            bool layered = WaterFlowRegime(stream, massFlux, diameter, angle) == FlowRegimeEnum.OilWaterStratified;
            // in layers the heavier water lags the oil: slip 1.2 (oil over water)
            double share = layered ? 1.2 * cut / (1.2 * cut + (1 - cut)) : cut;
            return share * hl;
        }

        private static double WaterCut(IFlowStream stream)
        {
            IPhase water = stream.GetPhaseByType(PhaseType.Aqueous), liquid = stream.CombinedLiquidPhase;
            return water == null ? 0 : water.MassFraction.Value / water.Density.Value / (liquid.MassFraction.Value / liquid.Density.Value);
        }

        #region The unified model
        /// <summary>The regime and its liquid hold-up.</summary>
        private static FlowRegimeEnum Solve(PipeFlow p, double roughness, out double holdUp)
        {
            double drho = p.RhoL - p.RhoG, bubble = Math.Pow(PipeFlow.Gravity * p.Sigma * drho / (p.RhoL * p.RhoL), 0.25);
            // Barnea: turbulence breaks the gas into dispersed bubbles
            double f = p.Friction(p.RhoNs * p.Vm * p.Diameter / p.MuNs, roughness);
            double dmax = 2 * Math.Sqrt(0.4 * p.Sigma / (drho * PipeFlow.Gravity)) * Math.Pow(p.RhoL / p.Sigma, 0.6)
                          * Math.Pow(2 * f / (4 * p.Diameter), 0.4) * Math.Pow(p.Vm, 1.2);
            if (p.Vsg / p.Vm <= 0.52 && dmax >= 0.725 + 4.15 * Math.Sqrt(p.Vsg / p.Vm))
            {
                holdUp = p.Lambda;
                return FlowRegimeEnum.DispersedBubble;
            }
            if (p.Angle > 60)
            {
                // Taitel, Barnea and Dukler: annular when the gas lifts the largest drops; bubbly below a void of 0.25
                if (p.Vsg > 3.1 * Math.Pow(p.Sigma * PipeFlow.Gravity * drho / (p.RhoG * p.RhoG), 0.25))
                {
                    holdUp = AnnularHoldUp(p, roughness);
                    return FlowRegimeEnum.Annular;
                }
                if (p.Diameter > 19 * Math.Sqrt(drho * p.Sigma / (p.RhoL * p.RhoL * PipeFlow.Gravity)) && p.Vsl > 3 * p.Vsg - 1.15 * bubble)
                {
                    holdUp = p.HoldUpFromDrift(1.2, 1.53 * bubble * p.Sin);
                    return FlowRegimeEnum.Bubbly;
                }
                holdUp = SlugHoldUp(p, bubble);
                return FlowRegimeEnum.Slug;
            }
            double h = Stratified(p, roughness);
            if (Stable(p, h))
            {
                holdUp = Layers(p, roughness, h).HoldUp;
                return Wavy(p, h) ? FlowRegimeEnum.StratifiedWavy : FlowRegimeEnum.StratifiedSmooth;
            }
            if (h < 0.35)
            {
                holdUp = AnnularHoldUp(p, roughness);
                return FlowRegimeEnum.Annular;
            }
            holdUp = SlugHoldUp(p, bubble);
            return FlowRegimeEnum.Slug;
        }

        /// <summary>Gregory's liquid hold-up of the slug body, 1 / (1 + (vm / 8.66)^1.39).</summary>
        private static double SlugBodyHoldUp(PipeFlow p) => 1 / (1 + Math.Pow(p.Vm / 8.66, 1.39));

        /// <summary>The slug unit's hold-up from the gas balance: (vt H_LS + v_GS (1 - H_LS) - vsg) / vt.</summary>
        private static double SlugHoldUp(PipeFlow p, double bubble)
        {
            double hls = SlugBodyHoldUp(p), gd = Math.Sqrt(PipeFlow.Gravity * p.Diameter);
            double cos = Math.Cos(HTFSUtility.DegreesToRads(p.Angle));
            double vt = 1.2 * p.Vm + 0.54 * gd * cos + 0.35 * gd * p.Sin;
            double vgs = 1.2 * p.Vm + 1.53 * bubble * p.Sin;
            return Math.Min(hls, Math.Max(p.Lambda, (vt * hls + vgs * (1 - hls) - p.Vsg) / vt));
        }

        private static double AnnularHoldUp(PipeFlow p, double roughness) => Layers(p, roughness, -Film(p, roughness)).HoldUp;

        /// <summary>The stratified liquid level h/D from the layers' combined momentum balance (bisection).</summary>
        private static double Stratified(PipeFlow p, double roughness) => Root(h => Layers(p, roughness, h).Balance, 1e-4, 1 - 1e-4);

        /// <summary>The annular film thickness over D from the film's momentum balance (bisection).</summary>
        private static double Film(PipeFlow p, double roughness) => Root(d => Layers(p, roughness, -d).Balance, 1e-6, 0.499);

        private static double Root(Func<double, double> f, double lo, double hi)
        {
            double flo = f(lo);
            if (Math.Sign(flo) == Math.Sign(f(hi))) return Math.Abs(flo) < Math.Abs(f(hi)) ? lo : hi;
            for (int i = 0; i < 100; i++)
            {
                double mid = 0.5 * (lo + hi), fm = f(mid);
                if (Math.Sign(fm) == Math.Sign(flo)) { lo = mid; flo = fm; } else hi = mid;
            }
            return 0.5 * (lo + hi);
        }

        /// <summary>Layer geometry, shears and momentum balance: a stratified level h/D (positive) or an annular film d/D (negative).</summary>
        private static (double HoldUp, double Balance, double WallShear) Layers(PipeFlow p, double roughness, double level)
        {
            double d = p.Diameter, a = Math.PI * d * d / 4, aL, sL, sG, sI;
            if (level >= 0)
            {
                double phi = 2 * Math.Acos(1 - 2 * level);
                aL = d * d / 8 * (phi - Math.Sin(phi));
                sL = d * phi / 2;
                sG = d * (Math.PI - phi / 2);
                sI = d * Math.Sin(phi / 2);
            }
            else
            {
                double film = -level * d;
                aL = Math.PI * (d * film - film * film);
                sL = Math.PI * d;
                sG = 0;
                sI = Math.PI * (d - 2 * film);
            }
            double aG = a - aL, vL = p.Vsl * a / aL, vG = p.Vsg * a / aG;
            double fL = p.Friction(p.RhoL * vL * 4 * aL / sL / p.MuL, roughness);
            double fG = p.Friction(p.RhoG * vG * 4 * aG / (sG + sI) / p.MuG, roughness);
            double fI = level >= 0 ? fG : fG * (1 + 300 * -level);   // Wallis for the annular film
            double tL = fL * p.RhoL * vL * vL / 8, tG = fG * p.RhoG * vG * vG / 8, tI = fI * p.RhoG * (vG - vL) * Math.Abs(vG - vL) / 8;
            double balance = tG * sG / aG - tL * sL / aL + tI * sI * (1 / aL + 1 / aG) - (p.RhoL - p.RhoG) * PipeFlow.Gravity * p.Sin;
            return (aL / a, balance, (tL * sL + tG * sG) / a);
        }

        /// <summary>Taitel and Dukler's Kelvin-Helmholtz criterion for the stratified level.</summary>
        private static bool Stable(PipeFlow p, double h)
        {
            double aT = Math.PI / 4, phi = 2 * Math.Acos(1 - 2 * h), aL = (phi - Math.Sin(phi)) / 8, aG = aT - aL;
            double cos = Math.Cos(HTFSUtility.DegreesToRads(p.Angle));
            double froude2 = p.RhoG / (p.RhoL - p.RhoG) * p.Vsg * p.Vsg / (p.Diameter * PipeFlow.Gravity * Math.Max(cos, 1e-6));
            double dAdh = Math.Sqrt(1 - Math.Pow(2 * h - 1, 2)), uG = aT / aG;
            return froude2 * uG * uG * dAdh / ((1 - h) * (1 - h) * aG) < 1;
        }

        /// <summary>Taitel and Dukler's wave criterion, K = F Re_sl^0.5 against 2 / (U_G (U_L s)^0.5), s = 0.01.</summary>
        private static bool Wavy(PipeFlow p, double h)
        {
            double aT = Math.PI / 4, phi = 2 * Math.Acos(1 - 2 * h), aL = (phi - Math.Sin(phi)) / 8, aG = aT - aL;
            double cos = Math.Cos(HTFSUtility.DegreesToRads(p.Angle));
            double f = Math.Sqrt(p.RhoG / (p.RhoL - p.RhoG)) * p.Vsg / Math.Sqrt(p.Diameter * PipeFlow.Gravity * Math.Max(cos, 1e-6));
            double k = f * Math.Sqrt(p.RhoL * p.Vsl * p.Diameter / p.MuL);
            return k >= 2 / (aT / aG * Math.Sqrt(aT / aL * 0.01));
        }
        #endregion
    }
}
