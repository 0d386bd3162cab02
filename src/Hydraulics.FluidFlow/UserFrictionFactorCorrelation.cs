using BelneLia.Hydraulics.FluidFlowInterfaceAndEnum;
using BelneLia.Hydraulics.HTFSMethodLib;
using BelneLia.Hydraulics.PropertyUtilities;

namespace BelneLia.Hydraulics.FluidFlow
{
    /// <summary>
    /// A loss of a user K on the velocity head at the inlet diameter, K G^2 / (2 rho) with the homogeneous density.
    /// With K = 0 the solver's change of section from the inlet to the outlet diameter is all that is left.
    /// </summary>
    public class UserFrictionFactorCorrelation : ICorrelationManager
    {
        private readonly double kFactor, inletDiameter;

        /// <summary>The user K on the inlet diameter; the outlet diameter is the solver's.</summary>
        public UserFrictionFactorCorrelation(IFlowStream stream, double frictionFactor, double inletDiameter, double outletDiameter)
        {
            kFactor = frictionFactor;
            this.inletDiameter = inletDiameter;
        }

        /// <summary>K G_in^2 / (2 rho), Pa.</summary>
        public double FrictionalPressureGradient(IFlowStream stream, double massFlux, double diameter)
        {
            double g = massFlux * HTFSUtility.Square(diameter / inletDiameter);
            return 0.5 * kFactor * g * g / HTFSUtility.CalculateEquivalentDensity(stream, g, 0);
        }

        /// <summary>No slip: the liquid volume fraction of the homogeneous stream.</summary>
        public double LiquidHoldUp(IFlowStream stream, double massFlux, double diameter)
        {
            return HomogeneousHoldUp(stream);
        }

        /// <summary>The liquid volume fraction of the stream without slip.</summary>
        internal static double HomogeneousHoldUp(IFlowStream stream)
        {
            IPhase liquid = stream.CombinedLiquidPhase;
            if (liquid == null) return 0.0;
            return liquid.MassFraction.Value / liquid.Density.Value * HTFSUtility.CalculateEquivalentDensity(stream, 0, 0);
        }
    }
}
