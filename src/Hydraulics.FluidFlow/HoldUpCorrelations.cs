using System;
using BelneLia.Hydraulics.FluidFlowInterfaceAndEnum;
using BelneLia.Hydraulics.PropertyUtilities;

namespace BelneLia.Hydraulics.FluidFlow
{
    /// <summary>No slip: the liquid hold-up is the liquid's share of the homogeneous volume.</summary>
    public class HomogeneousLiquidHoldUpCorrelation : ILiquidHoldUpCorrelation
    {
        public HomogeneousLiquidHoldUpCorrelation()
        {
        }

        public HomogeneousLiquidHoldUpCorrelation(IFlowStream stream, double diameter, double angle, double roughness)
        {
        }

        public double LiquidHoldUp(IFlowStream stream, double massFlux, double diameter, double angle)
        {
            return UserFrictionFactorCorrelation.HomogeneousHoldUp(stream);
        }

        /// <summary>Liquid hold-up of gas and liquid moving at the slip ratio S = u_gas / u_liquid.</summary>
        internal static double FromSlip(IFlowStream stream, Func<double, double, double, double> slip)
        {
            IPhase gas = stream.GetPhaseByType(PhaseType.Vapour), liquid = stream.CombinedLiquidPhase;
            if (gas == null) return 1.0;
            if (liquid == null) return 0.0;
            double x = gas.MassFraction.Value, rl = liquid.Density.Value, rg = gas.Density.Value;
            double s = slip(x, rl, rg);
            return 1.0 - 1.0 / (1.0 + s * (1 - x) / x * rg / rl);
        }
    }

    /// <summary>
    /// HTFS hold-up from the slip ratio of the fitting's flow (Chisholm): valves, contractions and pipes
    /// S = (1 + x (rho_l/rho_g - 1))^0.5; enlargements and bends S = (rho_l/rho_g)^0.25; an opening whose hydraulic
    /// diameter is at least twice the pipe's (Zivi) S = (rho_l/rho_g)^(1/3).
    /// </summary>
    public class HTFSLiquidHoldUpCorrelation : ILiquidHoldUpCorrelation
    {
        /// <summary>The kind of flow path.</summary>
        public enum FittingType { Valve, ButterflyValve, SuddenContraction, SuddenEnlargement, CircularBend, HydraulicDiameterGE2PipeDiameter }

        private readonly FittingType fittingType;

        /// <summary>A pipe.</summary>
        public HTFSLiquidHoldUpCorrelation() : this(null, 0, 0, 0, FittingType.Valve)
        {
        }

        public HTFSLiquidHoldUpCorrelation(IFlowStream stream, double diameter, double angle, double roughness)
            : this(stream, diameter, angle, roughness, FittingType.Valve)
        {
        }

        public HTFSLiquidHoldUpCorrelation(IFlowStream stream, double diameter, double angle, double roughness, FittingType fittingType)
        {
            this.fittingType = fittingType;
        }

        public double LiquidHoldUp(IFlowStream stream, double massFlux, double diameter, double angle)
        {
            switch (fittingType)
            {
                case FittingType.SuddenEnlargement:
                case FittingType.CircularBend:
                    return HomogeneousLiquidHoldUpCorrelation.FromSlip(stream, (x, rl, rg) => Math.Pow(rl / rg, 0.25));
                case FittingType.HydraulicDiameterGE2PipeDiameter:
                    return HomogeneousLiquidHoldUpCorrelation.FromSlip(stream, (x, rl, rg) => Math.Pow(rl / rg, 1.0 / 3));
                default:
                    return HomogeneousLiquidHoldUpCorrelation.FromSlip(stream, (x, rl, rg) => Math.Sqrt(1 + x * (rl / rg - 1)));
            }
        }
    }

    /// <summary>The Crane method takes the homogeneous density: no slip, for any fitting.</summary>
    public class CraneFittingLiquidHoldUpCorrelation : HomogeneousLiquidHoldUpCorrelation
    {
        public CraneFittingLiquidHoldUpCorrelation(IFlowStream stream, double diameter, string fittingName)
        {
        }
    }
}
