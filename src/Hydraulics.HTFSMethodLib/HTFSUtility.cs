using System;
using BelneLia.Hydraulics.PropertyUtilities;

namespace BelneLia.Hydraulics.HTFSMethodLib
{
    /// <summary>
    /// General HTFS flow functions: areas, mass flux, stagnation state, equivalent density and critical flow.
    /// </summary>
    public static class HTFSUtility
    {
        #region Geometry and simple functions
        /// <summary>Flow area of a circular section, m2.</summary>
        public static double FlowArea(double diameter)
        {
            return 0.25 * Math.PI * diameter * diameter;
        }

        /// <summary>Mass flux, kg/(m2 s).</summary>
        public static double CalculateMassFlux(double massFlowrate, double area)
        {
            return massFlowrate / area;
        }

        /// <summary>The square of x.</summary>
        public static double Square(double x)
        {
            return x * x;
        }

        /// <summary>Degrees to radians.</summary>
        public static double DegreesToRads(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }
        #endregion

        #region Stream state
        /// <summary>
        /// Homogeneous (no-slip) equivalent density of the stream, kg/m3: 1/rho = sum of phase mass fraction / phase density.
        /// With no slip between the phases neither the mass flux nor the inclination changes it.
        /// </summary>
        public static double CalculateEquivalentDensity(IFlowStream stream, double massFlux, double angle)
        {
            return 1.0 / SpecificVolume(stream);
        }

        /// <summary>Kinetic energy per unit mass at the mass flux, J/kg (the CalculateMomentumEnergyDelegate).</summary>
        public static double MomentumEnergy(IFlowStream stream, double massFlux)
        {
            double v = SpecificVolume(stream);
            return 0.5 * massFlux * massFlux * v * v;
        }

        /// <summary>Stagnation specific enthalpy, J/kg: h + u^2/2.</summary>
        public static double CalculateStagnationSpecificEnthalpy(IFlowStream stream, double massFlux)
        {
            return stream.GetPhaseByID(0).Enthalpy.Value + MomentumEnergy(stream, massFlux);
        }

        /// <summary>Stagnation pressure, Pa: P + G^2/(2 rho) with the homogeneous density.</summary>
        public static double CalculateStagnationPressure(IFlowStream stream, double massFlux)
        {
            return stream.GetPhaseByID(0).Pressure.Value + 0.5 * massFlux * massFlux * SpecificVolume(stream);
        }

        /// <summary>Homogeneous specific volume of the stream from its phases, m3/kg.</summary>
        internal static double SpecificVolume(IFlowStream stream)
        {
            double v = 0.0;
            for (int i = 1; i <= stream.NumberOfPhases; i++)
            {
                IPhase phase = stream.GetPhaseByID(i);
                v += phase.MassFraction.Value / phase.Density.Value;
            }
            return v;
        }
        #endregion

        #region Critical flow
        /// <summary>
        /// True when the mass flux through the contraction (massFlux / diameterRatio^2) passes the critical
        /// mass flux of ideal isentropic flow from the stream's state.
        /// </summary>
        public static bool CheckChokingForIdealFlowInContraction(IFlowStream stream, double massFlux, double diameterRatio)
        {
            double ratio = 0, critical = RealValue.FEMPTY;
            if (!new Expansion(stream).Critical(diameterRatio, ref ratio, ref critical))
                return false;
            return massFlux / (diameterRatio * diameterRatio) > critical;
        }

        /// <summary>
        /// Critical (throat to upstream) pressure ratio and critical mass flux at the throat, kg/(m2 s), of the stream
        /// flowing from the pipe through a restriction of the given diameter ratio: isentropic ideal gas for a gas,
        /// homogeneous frozen flow for gas and liquid together. Returns false, with the flux empty, when there is no
        /// critical point (a liquid).
        /// </summary>
        public static bool CalculateCriticalPressureRatioAndMassFlux(IFlowStream stream, IPhysicalPropertyPackage ppp,
            double diameterRatio, ref double criticalPressureRatio, ref double criticalMassFlux)
        {
            return new Expansion(stream).Critical(diameterRatio, ref criticalPressureRatio, ref criticalMassFlux);
        }
        #endregion

        #region Bends
        /// <summary>
        /// Frictional pressure gradient in a bend, Pa/m: 2 f G^2 / (rho_L0 D) with the Fanning friction factor f,
        /// times Chisholm's two-phase multiplier for a bend, whose B = 1 + 2.2 / (K (2 + R/D)).
        /// Over the bend's equivalent length K D / (4 f) it gives K G^2 / (2 rho).
        /// </summary>
        public static double CalculateFrictionalPressureGradientInBend(IFlowStream stream, double diameter, double massFlux,
            double frictionFactor, double kFactor, double radius)
        {
            IPhase gas = stream.GetPhaseByType(PhaseType.Vapour);
            IPhase liquid = stream.CombinedLiquidPhase;
            if (gas == null || liquid == null)
                return 2.0 * frictionFactor * massFlux * massFlux * SpecificVolume(stream) / diameter;
            double x = gas.MassFraction.Value;
            double b = 1.0 + 2.2 / (kFactor * (2.0 + radius / diameter));
            double phi2 = 1.0 + (liquid.Density.Value / gas.Density.Value - 1.0) * (b * x * (1 - x) + x * x);
            return 2.0 * frictionFactor * massFlux * massFlux / (liquid.Density.Value * diameter) * phi2;
        }
        #endregion

        /// <summary>
        /// Isentropic expansion of the stream from its state, the gas an ideal gas of constant Cp/Cv and the liquid
        /// incompressible, both at one velocity (homogeneous frozen flow).
        /// </summary>
        internal class Expansion
        {
            private readonly double p1, x, vGas, vLiquid, gamma;

            internal Expansion(IFlowStream stream)
            {
                IPhase gas = stream.GetPhaseByType(PhaseType.Vapour);
                IPhase liquid = stream.CombinedLiquidPhase;
                p1 = stream.GetPhaseByID(0).Pressure.Value;
                x = gas == null ? 0.0 : gas.MassFraction.Value;
                vGas = gas == null ? 0.0 : 1.0 / gas.Density.Value;
                vLiquid = liquid == null ? 0.0 : 1.0 / liquid.Density.Value;
                gamma = gas == null ? 1.4 : gas.Cp.Value / gas.Cv.Value;
            }

            /// <summary>Specific volume at the pressure ratio r, m3/kg.</summary>
            internal double Volume(double r)
            {
                return x * vGas * Math.Pow(r, -1.0 / gamma) + (1 - x) * vLiquid;
            }

            /// <summary>The integral of v dP from r P1 to P1, J/kg.</summary>
            internal double Work(double r)
            {
                return x * vGas * p1 * gamma / (gamma - 1) * (1 - Math.Pow(r, (gamma - 1) / gamma))
                       + (1 - x) * vLiquid * p1 * (1 - r);
            }

            /// <summary>Throat mass flux at the pressure ratio r, for a throat of diameter ratio beta to the pipe.</summary>
            internal double ThroatMassFlux(double r, double beta)
            {
                double v = Volume(r), b4 = Math.Pow(beta, 4), v1 = Volume(1);
                return Math.Sqrt(2 * Work(r) / (v * v - b4 * v1 * v1));
            }

            /// <summary>The maximum throat mass flux over the pressure ratio (golden-section search).</summary>
            internal bool Critical(double beta, ref double ratio, ref double massFlux)
            {
                if (x <= 0)
                {
                    ratio = 0;
                    massFlux = RealValue.FEMPTY;
                    return false;
                }
                double a = 1e-6, b = 1 - 1e-9, g = (Math.Sqrt(5) - 1) / 2;
                double c = b - g * (b - a), d = a + g * (b - a);
                for (int i = 0; i < 100 && b - a > 1e-10; i++)
                {
                    if (ThroatMassFlux(c, beta) > ThroatMassFlux(d, beta)) { b = d; } else { a = c; }
                    c = b - g * (b - a);
                    d = a + g * (b - a);
                }
                ratio = 0.5 * (a + b);
                massFlux = ThroatMassFlux(ratio, beta);
                return true;
            }

            /// <summary>
            /// Throat to upstream pressure ratio at which the energy balance passes the pipe's mass flux through the
            /// throat (throat flux G / beta^2), found between the critical ratio and 1; 0 when none exists.
            /// </summary>
            internal double ThroatPressureRatio(double beta, double massFlux, double criticalRatio)
            {
                double gt = massFlux / (beta * beta), v1 = Volume(1);
                Func<double, double> f = r => Work(r) - 0.5 * (gt * gt * Volume(r) * Volume(r) - massFlux * massFlux * v1 * v1);
                double lo = criticalRatio > 0 && criticalRatio < 1 ? criticalRatio : 1e-6, hi = 1.0;
                if (f(lo) < 0) return 0.0;
                for (int i = 0; i < 200 && hi - lo > 1e-12; i++)
                {
                    double mid = 0.5 * (lo + hi);
                    if (f(mid) >= 0) lo = mid; else hi = mid;
                }
                return 0.5 * (lo + hi);
            }
        }
    }
}
