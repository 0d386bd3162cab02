using System;
using BelneLia.Hydraulics.FluidFlowInterfaceAndEnum;
using BelneLia.Hydraulics.HTFSMethodLib;
using BelneLia.Hydraulics.PropertyUtilities;

namespace BelneLia.Hydraulics.FluidFlow
{
    /// <summary>
    /// Compressible flow of a gas in a pipe of constant diameter over its equivalent length
    /// L x PipeLengthMultiplier + K D / f, K = FittingCoeffA + FittingCoeffB x fT (fT fully turbulent at FittingRoughness),
    /// the friction factor f by FrictionFactorMethod at the known end's Reynolds number, and the static head of the
    /// mean density. IsothermalGasPressureSolver and AdiabaticGasPressureSolver give the flow equation.
    /// </summary>
    public abstract class GasPressureSolver
    {
        /// <summary>
        /// Standard gravity, m/s2.
        /// </summary>
        private const double Gravity = 9.80665;
        private double diameter, angle;

        /// <summary>The equivalent length, friction factor and Reynolds number of the last solve.</summary>
        public double EquivalentPipeLength;
        public double UsedFrictionFactor;
        public double UsedReynoldsNumber;

        protected GasPressureSolver()
        {
            Accuracy = 0.001;
            RatedFlowRatio = 1.0;
            PipeLengthMultiplier = 1.0;
            IncludeMomentumEnergy = true;
        }

        public double Accuracy { get; set; }
        public double RatedFlowRatio { get; set; }
        public bool IncludeMomentumEnergy { get; set; }
        public double PipeRoughness { get; set; }
        public double FittingCoeffA { get; set; }
        public double FittingCoeffB { get; set; }
        public double FittingRoughness { get; set; }
        public double PipeLengthMultiplier { get; set; }
        public FrictionFactorMethodEnum FrictionFactorMethod { get; set; }
        public IPhysicalPropertyPackage PhysicalPropertyPackage { get; set; }

        /// <summary>The pipe's diameter (m) and inclination (degrees, rising from port 0).</summary>
        public void SetGeometricalParameters(double inletDiameter, double outletDiameter, double angle)
        {
            // The pipe is taken as of one diameter, the inlet's; the outlet diameter does not
            // enter.
            diameter = inletDiameter;
            this.angle = angle;
        }

        /// <summary>
        /// Sets the unknown stream from the known over the length; false when the flow chokes. stepwiseFactor is -1 when
        /// the known stream is at port 0; flowDirectionFactor is -1 for flow from port 1 to port 0.
        /// </summary>
        public bool CalculateUnknownStream(IFlowStream unknownStream, IFlowStream knownStream, double length,
            double stepwiseFactor, double flowDirectionFactor)
        {
            IPhase known = knownStream.GetPhaseByID(0);
            // Unsigned mass flux on the pipe area: the direction is carried by the two factors.
            double g = Math.Abs(knownStream.MassFlowrate.Value) * RatedFlowRatio / HTFSUtility.FlowArea(diameter);
            UsedReynoldsNumber = SinglePhaseFlow.ReynoldsNumber(g, diameter, known.Viscosity.Value);
            UsedFrictionFactor = SinglePhaseFlow.FrictionFactor(UsedReynoldsNumber, PipeRoughness / diameter);
            // A Reynolds number of 1e9 stands for fully turbulent flow, giving fT at the fitting
            // roughness.
            double ft = SinglePhaseFlow.FrictionFactor(1e9, FittingRoughness / diameter);
            double k = FittingCoeffA + FittingCoeffB * ft;
            // K D / f is the length whose f L / D equals K: K = 0.5, D = 0.1 m and f = 0.02 add
            // 2.5 m.
            EquivalentPipeLength = length * PipeLengthMultiplier + k * diameter / UsedFrictionFactor;
            double fld = UsedFrictionFactor * EquivalentPipeLength / diameter;

            double p, h;
            // The known end is upstream when the factors differ in sign: known at port 0 (-1) with
            // flow from port 0 (+1), or known at port 1 (+1) with flow from port 1 (-1).
            if (!Solve(knownStream, g, fld, stepwiseFactor * flowDirectionFactor < 0, out p, out h)) return false;
            // This first flash leaves out the head, because the head needs the unknown end's
            // density.
            PhysicalPropertyPackage.ReflashStreamWithSameComposition(unknownStream, FlashType.PressureEnthalpy, p, h);
            // The head uses the physical length, not the equivalent one.
            double head = 0.5 * (known.Density.Value + unknownStream.GetPhaseByID(0).Density.Value) * Gravity * length
                          * Math.Sin(HTFSUtility.DegreesToRads(angle));
            // The enthalpy moves by the potential energy g L sin(angle), on the same side as the
            // pressure.
            if (head != 0)
                PhysicalPropertyPackage.ReflashStreamWithSameComposition(unknownStream, FlashType.PressureEnthalpy,
                    p + stepwiseFactor * head, h + stepwiseFactor * Gravity * length * Math.Sin(HTFSUtility.DegreesToRads(angle)));
            // Also false when the head takes the pressure to zero or below.
            return unknownStream.GetPhaseByID(0).Pressure.Value > 0;
        }

        /// <summary>The unknown end's pressure and enthalpy from the known end, over f L / D; false when choked.</summary>
        protected abstract bool Solve(IFlowStream known, double massFlux, double fld, bool knownIsUpstream, out double p, out double h);

        /// <summary>Root of f between lo and hi by bisection, f(lo) and f(hi) of opposite signs.</summary>
        protected static double Bisect(Func<double, double> f, double lo, double hi)
        {
            double flo = f(lo);
            // Stops after 200 halvings or once the interval is within 1e-12 of hi. No sign change
            // is checked, so the caller must bracket the root.
            for (int i = 0; i < 200 && Math.Abs(hi - lo) > 1e-12 * Math.Abs(hi); i++)
            {
                double mid = 0.5 * (lo + hi), fm = f(mid);
                // An exact zero at mid moves hi.
                if (Math.Sign(fm) == Math.Sign(flo)) { lo = mid; flo = fm; } else hi = mid;
            }
            return 0.5 * (lo + hi);
        }
    }

    /// <summary>
    /// Isothermal flow of an ideal gas: P_up^2 - P_down^2 = G^2 (P/rho) (f L/D + 2 ln(P_up/P_down)), the logarithm the
    /// acceleration (IncludeMomentumEnergy); the temperature stays.
    /// </summary>
    public class IsothermalGasPressureSolver : GasPressureSolver
    {
        protected override bool Solve(IFlowStream known, double massFlux, double fld, bool knownIsUpstream, out double p, out double h)
        {
            IPhase state = known.GetPhaseByID(0);
            // For an isothermal ideal gas P/rho stays constant along the pipe, so the known end's
            // value serves both ends.
            double pk = state.Pressure.Value, c = pk / state.Density.Value, g2c = massFlux * massFlux * c;
            double accel = IncludeMomentumEnergy ? 2 : 0;
            Func<double, double, double> phi = (pu, pd) => pu * pu - pd * pd - g2c * (fld + accel * Math.Log(pu / pd));
            p = h = 0;
            if (knownIsUpstream)
            {
                // the subsonic root lies above the choking pressure, where phi is greatest: P = G (P/rho)^0.5
                double lo = accel > 0 ? Math.Sqrt(g2c) : 1e-9 * pk;
                // phi(pk, pk) = -G^2 (P/rho) fL/D is negative, so a bracket needs phi(pk, lo) >=
                // 0; otherwise the flow chokes.
                if (lo >= pk || phi(pk, lo) < 0) return false;
                p = Bisect(pd => phi(pk, pd), lo, pk);
            }
            else
            {
                double hi = pk;
                while (phi(hi, pk) < 0) hi *= 2;
                p = Bisect(pu => phi(pu, pk), pk, hi);
            }
            IFlowStream end = (IFlowStream)known.Clone();
            // The temperature stays the known end's; only the enthalpy comes from the flash.
            PhysicalPropertyPackage.ReflashStreamWithSameComposition(end, FlashType.PressureTemperature, p, state.Temperature.Value);
            h = end.GetPhaseByID(0).Enthalpy.Value;
            return true;
        }
    }

    /// <summary>
    /// Adiabatic (Fanno) flow of an ideal gas of the known end's Cp/Cv: f L/D = F(M_up) - F(M_down),
    /// F(M) = (1 - M^2)/(g M^2) + (g + 1)/(2 g) ln((g + 1) M^2 / (2 + (g - 1) M^2)); the enthalpy keeps the stagnation
    /// enthalpy (IncludeMomentumEnergy).
    /// </summary>
    public class AdiabaticGasPressureSolver : GasPressureSolver
    {
        protected override bool Solve(IFlowStream known, double massFlux, double fld, bool knownIsUpstream, out double p, out double h)
        {
            IPhase state = known.GetPhaseByID(0);
            // Mach number at the known end, with u = G / rho.
            double gamma = state.Cp.Value / state.Cv.Value, u = massFlux / state.Density.Value, mach = u / state.SpeedOfSound.Value;
            // F falls as M rises below 1 and is zero at M = 1, so the Mach number rises
            // downstream.
            Func<double, double> fanno = m => (1 - m * m) / (gamma * m * m)
                + (gamma + 1) / (2 * gamma) * Math.Log((gamma + 1) * m * m / (2 + (gamma - 1) * m * m));
            p = h = 0;
            double other;
            if (knownIsUpstream)
            {
                double target = fanno(mach) - fld;
                // A negative target means f L/D exceeds the length to sonic flow, so the flow is
                // choked.
                if (mach >= 1 || target < 0) return false;
                // The downstream Mach number lies between the known one and 1.
                other = Bisect(m => fanno(m) - target, mach, 1);
            }
            else
            {
                double target = fanno(mach) + fld;
                if (mach >= 1) return false;
                // The upstream Mach number lies below the known one.
                other = Bisect(m => fanno(m) - target, 1e-9, mach);
            }
            // Static temperature ratio, other end over known end, at constant stagnation
            // temperature.
            double tRatio = (2 + (gamma - 1) * mach * mach) / (2 + (gamma - 1) * other * other);
            // P_other / P_known = (M_known / M_other) (T_other / T_known)^0.5.
            p = state.Pressure.Value * mach / other * Math.Sqrt(tRatio);
            double uOther = u * other / mach * Math.Sqrt(tRatio);
            // h + u^2/2 is kept: a rise in u from 100 to 200 m/s lowers h by 15000 J/kg.
            h = state.Enthalpy.Value + (IncludeMomentumEnergy ? 0.5 * (u * u - uOther * uOther) : 0.0);
            return true;
        }
    }
}
