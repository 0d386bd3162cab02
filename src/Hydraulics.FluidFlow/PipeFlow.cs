using System;
using BelneLia.Hydraulics.HTFSMethodLib;
using BelneLia.Hydraulics.PropertyUtilities;

namespace BelneLia.Hydraulics.FluidFlow
{
    /// <summary>
    /// The quantities the pipe-flow correlations share: the phases' properties, the superficial velocities, the no-slip
    /// liquid fraction and the dimensionless groups of Duns and Ros, for the stream at a mass flux in a pipe.
    /// </summary>
    internal class PipeFlow
    {
        internal const double Gravity = 9.80665;

        internal readonly IFlowStream Stream;
        internal readonly double MassFlux, Diameter, Angle, Sin;
        internal readonly bool TwoPhase;
        internal readonly double X, RhoL, RhoG, MuL, MuG, Sigma, Vsl, Vsg, Vm, Lambda, RhoNs, MuNs;

        internal PipeFlow(IFlowStream stream, double massFlux, double diameter, double angle)
        {
            Stream = stream;
            MassFlux = Math.Abs(massFlux);
            Diameter = diameter;
            Angle = angle;
            Sin = Math.Sin(HTFSUtility.DegreesToRads(angle));
            IPhase gas = stream.GetPhaseByType(PhaseType.Vapour), liquid = stream.CombinedLiquidPhase;
            TwoPhase = gas != null && liquid != null;
            IPhase fluid = stream.GetPhaseByID(1);
            X = gas == null ? 0 : gas.MassFraction.Value;
            RhoL = liquid == null ? fluid.Density.Value : liquid.Density.Value;
            RhoG = gas == null ? fluid.Density.Value : gas.Density.Value;
            MuL = liquid == null ? fluid.Viscosity.Value : liquid.Viscosity.Value;
            MuG = gas == null ? fluid.Viscosity.Value : gas.Viscosity.Value;
            Sigma = liquid == null ? 0.02 : Math.Max(liquid.SurfaceTension.Value, 1e-4);
            Vsl = MassFlux * (1 - X) / RhoL;
            Vsg = MassFlux * X / RhoG;
            Vm = Vsl + Vsg;
            Lambda = Vm > 0 ? Vsl / Vm : 1 - X;
            if (gas == null) Lambda = 1;
            if (liquid == null) Lambda = 0;
            RhoNs = RhoL * Lambda + RhoG * (1 - Lambda);
            MuNs = MuL * Lambda + MuG * (1 - Lambda);
        }

        /// <summary>Liquid and gas velocity numbers and the diameter and liquid viscosity numbers (Duns and Ros).</summary>
        internal double NLv => Vsl * Math.Pow(RhoL / (Gravity * Sigma), 0.25);
        internal double NGv => Vsg * Math.Pow(RhoL / (Gravity * Sigma), 0.25);
        internal double Nd => Diameter * Math.Sqrt(RhoL * Gravity / Sigma);
        internal double NL => MuL * Math.Pow(Gravity / (RhoL * Math.Pow(Sigma, 3)), 0.25);
        /// <summary>Froude number of the mixture, vm^2 / (g D).</summary>
        internal double Froude => Vm * Vm / (Gravity * Diameter);

        /// <summary>Darcy friction factor at the Reynolds number and roughness.</summary>
        internal double Friction(double reynolds, double roughness) => SinglePhaseFlow.FrictionFactor(reynolds, roughness / Diameter);

        /// <summary>Single phase: the Darcy gradient f G^2 / (2 rho D).</summary>
        internal double SinglePhase(double roughness, out double f, out double re)
        {
            double rho = Stream.GetPhaseByID(1).Density.Value;
            re = SinglePhaseFlow.ReynoldsNumber(MassFlux, Diameter, Stream.GetPhaseByID(1).Viscosity.Value);
            f = Friction(re, roughness);
            return f * MassFlux * MassFlux / (2 * rho * Diameter);
        }

        /// <summary>Liquid hold-up for a slip velocity vs = u_gas - u_liquid.</summary>
        internal double HoldUpFromSlip(double vs)
        {
            if (vs <= 1e-12) return Lambda;
            return (vs - Vm + Math.Sqrt((Vm - vs) * (Vm - vs) + 4 * vs * Vsl)) / (2 * vs);
        }

        /// <summary>Liquid hold-up of gas rising through liquid with u_gas = c0 vm + drift.</summary>
        internal double HoldUpFromDrift(double c0, double drift) => Math.Max(Lambda, 1 - Vsg / (c0 * Vm + drift));

        /// <summary>The liquid hold-up of a phase-less stream: 1 for a liquid, 0 for a gas.</summary>
        internal double SinglePhaseHoldUp => Stream.CombinedLiquidPhase == null ? 0.0 : 1.0;
    }
}
