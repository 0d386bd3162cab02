using System;
using BelneLia.Hydraulics.PropertyUtilities;

namespace BelneLia.Hydraulics.HTFSMethodLib
{
    /// <summary>
    /// Two-phase (gas-liquid) flow functions: homogeneous density and energy, the multipliers of Friedel, Chisholm and
    /// Lockhart-Martinelli, and compressible flow through contractions and enlargements.
    /// </summary>
    public static class TwoPhaseFlow
    {
        /// <summary>
        /// Standard gravity in m/s2, used for the elevation term of the energy balance and for
        /// Friedel's Froude number.
        /// </summary>
        private const double Gravity = 9.80665;

        #region Homogeneous flow
        /// <summary>Homogeneous density: 1 / (x / rho_g + (1 - x) / rho_l).</summary>
        public static double HomogeneousEquivalentDensity(double liquidDensity, double gasDensity, double quality)
        {
            // Quality is the gas mass fraction, so 0 gives the liquid density and 1 the gas
            // density. With rho_l 1000, rho_g 10 and x 0.5 the result is 1 / (0.05 + 0.0005) =
            // 19.8 kg/m3.
            return 1.0 / (quality / gasDensity + (1 - quality) / liquidDensity);
        }

        /// <summary>Kinetic energy per unit mass of the homogeneous mixture, J/kg.</summary>
        public static double MomentumEnergyOfMixture(double massFlux, double quality, double liquidDensity, double gasDensity)
        {
            return SinglePhaseFlow.MomentumEnergy(massFlux, HomogeneousEquivalentDensity(liquidDensity, gasDensity, quality));
        }

        /// <summary>
        /// Enthalpy after a length of flow, J/kg, from the steady energy balance: the heat flux (W/m2) over the wall
        /// pi D L for the mass flow, the rise of the inclined length against gravity (angle in degrees), the change of
        /// kinetic energy from density1 to density2 at the mass flux, and a specific work added.
        /// </summary>
        public static double Enthalpy(double enthalpy, double heatFlux, double angle, double massFlux, double diameter,
            double length, double massFlowrate, double density1, double density2, double work)
        {
            // The heat is spread over the absolute mass flow, so a reversed flow keeps the sign of
            // the heat flux. A zero flow drops the heat term instead of dividing by zero.
            double heat = massFlowrate != 0 ? heatFlux * Math.PI * diameter * length / Math.Abs(massFlowrate) : 0.0;
            // A positive angle is a rise and lowers the enthalpy; a negative angle adds to it.
            double rise = Gravity * length * Math.Sin(HTFSUtility.DegreesToRads(angle));
            // The kinetic term is positive when density2 exceeds density1, since the stream slows
            // and its velocity returns as enthalpy.
            return enthalpy + heat - rise + 0.5 * massFlux * massFlux * (1 / (density1 * density1) - 1 / (density2 * density2)) + work;
        }
        #endregion

        #region Multipliers
        /// <summary>Homogeneous two-phase multiplier on the all-liquid loss: 1 + x (rho_l / rho_g - 1).</summary>
        public static double MultiplierOfMartinelliAtL0(double liquidDensity, double gasDensity, double quality)
        {
            // x 0 gives 1 and x 1 gives rho_l / rho_g. With a ratio of 100 and x 0.1 the
            // multiplier is 1 + 0.1 * 99 = 10.9.
            return 1 + quality * (liquidDensity / gasDensity - 1);
        }

        /// <summary>
        /// Chisholm's multiplier for thin plates and valve plates on the all-liquid loss:
        /// 1 + (rho_l / rho - 1)(B x (1 - x) + x^2), B = 0.5.
        /// </summary>
        public static double ValvePlateMultiplier(double liquidDensity, double phaseDensity, double phaseMassFraction)
        {
            // This passes the density ratio itself, not the square root that MultiplierOfChisholm
            // takes.
            return ChisholmB(0.5, liquidDensity / phaseDensity, phaseMassFraction);
        }

        /// <summary>
        /// Chisholm's B-coefficient multiplier for pipe flow (option 0: n = 0.25), with B from Gamma = (rho_l/rho_g)^0.5
        /// and the mass flux: 1 + (Gamma^2 - 1)(B x^0.875 (1 - x)^0.875 + x^1.75).
        /// </summary>
        public static double MultiplierOfChisholm(double densityRatioSqrt, double massFlux, double quality, int option)
        {
            double gamma = densityRatioSqrt, g = Math.Abs(massFlux), n = 0.25, b;
            // B falls as the mass flux rises, and the bands nearly meet at their edges. With Gamma
            // 5 and G 1000 kg/(m2 s), B = 2400 / 1000 = 2.4, and at G 500 both branches give 4.8.
            if (gamma <= 9.5)
                b = g <= 500 ? 4.8 : g < 1900 ? 2400 / g : 55 / Math.Sqrt(g);
            else if (gamma < 28)
                b = g <= 600 ? 520 / (gamma * Math.Sqrt(g)) : 21 / gamma;
            else
                b = 15000 / (gamma * gamma * Math.Sqrt(g));
            // With n 0.25 the exponent is 0.875, and the last power is x^1.75.
            double e = (2 - n) / 2;
            return 1 + (gamma * gamma - 1) * (b * Math.Pow(quality, e) * Math.Pow(1 - quality, e) + Math.Pow(quality, 2 - n));
        }

        /// <summary>Friedel's (1979) multiplier on the all-liquid frictional loss.</summary>
        public static double MultiplierOfFriedel(double massFlux, double diameter, IPhase liquidPhase, IPhase gasPhase)
        {
            double rl = liquidPhase.Density.Value, rg = gasPhase.Density.Value, ml = liquidPhase.Viscosity.Value, mg = gasPhase.Viscosity.Value;
            // The quality counts only this gas and this liquid, so a third phase in the stream
            // does not dilute it.
            double x = gasPhase.MassFraction.Value / (gasPhase.MassFraction.Value + liquidPhase.MassFraction.Value);
            double g = Math.Abs(massFlux);
            // Both friction factors take the full mass flux, as if each phase flowed alone at the
            // whole rate.
            double fl = SinglePhaseFlow.FrictionFactor(SinglePhaseFlow.ReynoldsNumber(g, diameter, ml), 0);
            double fg = SinglePhaseFlow.FrictionFactor(SinglePhaseFlow.ReynoldsNumber(g, diameter, mg), 0);
            double rh = HomogeneousEquivalentDensity(rl, rg, x);
            double e = (1 - x) * (1 - x) + x * x * rl * fg / (rg * fl);
            double f = Math.Pow(x, 0.78) * Math.Pow(1 - x, 0.224);
            // 1 - mg/ml must be positive, because Math.Pow returns NaN for a negative base with a
            // fractional exponent.
            double h = Math.Pow(rl / rg, 0.91) * Math.Pow(mg / ml, 0.19) * Math.Pow(1 - mg / ml, 0.7);
            // The Froude and Weber numbers both use the homogeneous density.
            double fr = g * g / (Gravity * diameter * rh * rh);
            double we = g * g * diameter / (liquidPhase.SurfaceTension.Value * rh);
            return e + 3.24 * f * h / (Math.Pow(fr, 0.045) * Math.Pow(we, 0.035));
        }

        /// <summary>
        /// Lockhart-Martinelli parameter X = ((dp/dz)_l / (dp/dz)_g)^0.5 of the phases flowing alone, with each
        /// phase's friction factor at its own Reynolds number (option 0: smooth pipe).
        /// </summary>
        public static double XLMParameter(double diameter, double massFlux, int option, double quality, double liquidDensity,
            double gasDensity, double liquidViscosity, double gasViscosity)
        {
            // Each phase takes its own share of the mass flux, so X falls as the quality rises.
            double gl = Math.Abs(massFlux) * (1 - quality), gg = Math.Abs(massFlux) * quality;
            double fl = SinglePhaseFlow.FrictionFactor(SinglePhaseFlow.ReynoldsNumber(gl, diameter, liquidViscosity), 0);
            double fg = SinglePhaseFlow.FrictionFactor(SinglePhaseFlow.ReynoldsNumber(gg, diameter, gasViscosity), 0);
            return Math.Sqrt(fl * gl * gl / liquidDensity / (fg * gg * gg / gasDensity));
        }

        /// <summary>Lockhart-Martinelli liquid multiplier with Chisholm's C: 1 + C / X + 1 / X^2.</summary>
        public static double MultiplierOfMartinelli(double constC, double xlm)
        {
            // As X grows the multiplier tends to 1, the all-liquid loss.
            return 1 + constC / xlm + 1 / (xlm * xlm);
        }

        /// <summary>
        /// Chisholm's C of a fitting, C = (B (Gamma^2 - 1) + 2) / Gamma with Gamma = (rho_l/rho_g)^0.5 and the fitting's
        /// B: GateValve 1.5, GlobeValve 2.3, ThinPlate 0.5; a sudden contraction takes Chisholm's
        /// C = (1 + (C2 - 1)((rho_l - rho_g)/rho_l)^0.5)(Gamma + 1/Gamma) with C2 = 0.5; any other fitting B = 1 (homogeneous).
        /// </summary>
        public static double CoefficientCByFittingName(string fittingName, double liquidDensity, double gasDensity,
            double liquidViscosity, double gasViscosity, double quality, double massFlux)
        {
            double gamma = Math.Sqrt(liquidDensity / gasDensity);
            // Names match case-sensitively. Any other name, null included, takes the default B of
            // 1.
            switch (fittingName)
            {
                case "GateValve": return CFromB(1.5, gamma);
                case "GlobeValve": return CFromB(2.3, gamma);
                case "ThinPlate": return CFromB(0.5, gamma);
                case "SuddenContraction":
                    // The first factor is 1 - 0.5 sqrt((rho_l - rho_g) / rho_l), which nears 0.5
                    // when rho_l is far above rho_g.
                    return (1 + (0.5 - 1) * Math.Sqrt((liquidDensity - gasDensity) / liquidDensity)) * (gamma + 1 / gamma);
                default: return CFromB(1.0, gamma);
            }
        }

        /// <summary>Chisholm's C of a 90 degree bend, B = 1 + 2.2 / (K90 (2 + R/D)), K90 = 0.21 / (R/D)^0.5 (Idelchik).</summary>
        public static double CoefficientCFor90DegreeBend(double liquidDensity, double gasDensity, double radiusToDiameterRatio)
        {
            // R/D is floored at 0.5, so K90 is at most 0.297. With R/D 1, K90 is 0.21 and B = 1 +
            // 2.2 / 0.63 = 4.49.
            double rd = Math.Max(radiusToDiameterRatio, 0.5);
            double k90 = 0.21 / Math.Sqrt(rd);
            return CFromB(1 + 2.2 / (k90 * (2 + rd)), Math.Sqrt(liquidDensity / gasDensity));
        }

        /// <summary>
        /// Two-phase multiplier of a sudden enlargement's loss on the all-liquid loss (separated flow, Chisholm's slip
        /// S = (1 + x (rho_l/rho_g - 1))^0.5 for option 0): rho_l (x^2 / (rho_g a) + (1-x)^2 / (rho_l (1-a))), a the void fraction.
        /// </summary>
        public static double EnlargementTPMultiplier(double liquidDensity, double gasDensity, double liquidViscosity,
            double gasViscosity, double quality, double massFlux, int option)
        {
            double x = quality;
            // An all-liquid stream returns 1 before the void fraction divides by x.
            if (x <= 0) return 1.0;
            double slip = Math.Sqrt(1 + x * (liquidDensity / gasDensity - 1));
            double a = 1 / (1 + (1 - x) / x * gasDensity / liquidDensity * slip);
            return liquidDensity * (x * x / (gasDensity * a) + (1 - x) * (1 - x) / (liquidDensity * (1 - a)));
        }

        private static double ChisholmB(double b, double densityRatio, double x)
        {
            return 1 + (densityRatio - 1) * (b * x * (1 - x) + x * x);
        }

        private static double CFromB(double b, double gamma)
        {
            return (b * (gamma * gamma - 1) + 2) / gamma;
        }
        #endregion

        #region Compressible flow
        /// <summary>Throat to upstream pressure ratio of a gas-liquid stream through a contraction (homogeneous frozen flow).</summary>
        public static double ThroatToUpstreamPressureRatioForContraction(IFlowStream stream, double diameterOrRatio,
            double massFlux, double criticalPressureRatio)
        {
            return new HTFSUtility.Expansion(stream).ThroatPressureRatio(diameterOrRatio, massFlux, criticalPressureRatio);
        }

        /// <summary>
        /// Pressure downstream of a sudden enlargement of a gas-liquid stream whose small-section mass flux is given,
        /// diameterRatio the small to large diameter: the momentum balance p2 = p1 + G1^2 s (v1 - s v2) with the homogeneous
        /// volume v2 of the stream flashed at p2 and its enthalpy less the kinetic energy gained, iterated.
        /// </summary>
        public static double DownstreamPressureForCompressibleEnlargement(IFlowStream stream, IPhysicalPropertyPackage ppp,
            double massFlux, double diameterRatio)
        {
            // s is the small to large area ratio. p1 comes from phase 0, the whole stream.
            double s = diameterRatio * diameterRatio, p1 = stream.GetPhaseByID(0).Pressure.Value;
            double v1 = HTFSUtility.SpecificVolume(stream), h0 = HTFSUtility.CalculateStagnationSpecificEnthalpy(stream, massFlux);
            // The flashes work on a clone, so the caller's stream keeps its state.
            IFlowStream downstream = (IFlowStream)stream.Clone();
            // Starting v2 at v1 makes the first pass the incompressible recovery p1 + G^2 s (1 -
            // s) v1.
            double v2 = v1, p2 = p1;
            for (int i = 0; i < 50; i++)
            {
                p2 = p1 + massFlux * massFlux * s * (v1 - s * v2);
                // The velocity in the large section is G s v2, so its kinetic energy comes off the
                // stagnation enthalpy.
                ppp.ReflashStreamWithSameComposition(downstream, FlashType.PressureEnthalpy, p2, h0 - 0.5 * Math.Pow(massFlux * s * v2, 2));
                double next = HTFSUtility.SpecificVolume(downstream);
                // On a relative change below 1e-9 the loop stops, keeping the p2 worked from the
                // previous volume. After 50 passes without that, the last p2 returns unconverged.
                if (Math.Abs(next - v2) < 1e-9 * v2) break;
                v2 = next;
            }
            return p2;
        }
        #endregion
    }
}
