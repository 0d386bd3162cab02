using System;
using BelneLia.Hydraulics.FluidFlowInterfaceAndEnum;
using BelneLia.Hydraulics.HTFSMethodLib;
using BelneLia.Hydraulics.PropertyUtilities;

namespace BelneLia.Hydraulics.FluidFlow
{
    /// <summary>
    /// The loss of a flare tip read from the host's pressure drop curves at the mass flow, each curve corrected from
    /// its gas density to the stream's as a velocity head (the loss at one mass flow goes as 1 / rho), then interpolated
    /// between the curves on the molar mass. With PressureCorrection the stream's density at the tip is taken at the
    /// reference (discharge) pressure.
    /// </summary>
    public class PressureDropCurveCalculation : ICorrelationManager
    {
        /// <summary>How the curves are corrected for the gas density.</summary>
        public enum DensityMethod
        {
            /// <summary>The loss scales as the velocity head at the mass flow, 1 / rho.</summary>
            VelocityHead
        }

        private readonly IPressureDropCurveCollection curves;

        /// <summary>The curves for the stream.</summary>
        public PressureDropCurveCalculation(IFlowStream stream, IPressureDropCurveCollection curves)
        {
            this.curves = curves;
            DensityCorrectionMethod = DensityMethod.VelocityHead;
        }

        /// <summary>The density correction.</summary>
        public DensityMethod DensityCorrectionMethod { get; set; }
        /// <summary>Take the stream's density at the reference pressure.</summary>
        public bool PressureCorrection { get; set; }
        /// <summary>The discharge pressure of the tip, Pa.</summary>
        public double ReferencePressure { get; set; }

        /// <summary>The curves' loss at the mass flow, Pa (the solver's length is 1).</summary>
        public double FrictionalPressureGradient(IFlowStream stream, double massFlux, double diameter)
        {
            double massFlow = massFlux * HTFSUtility.FlowArea(diameter);
            IPhase whole = stream.GetPhaseByID(0);
            double density = HTFSUtility.CalculateEquivalentDensity(stream, massFlux, 0);
            if (PressureCorrection && ReferencePressure > 0)
                density *= ReferencePressure / whole.Pressure.Value;
            double mw = whole.MolecularWeight.Value;
            int below = -1, above = -1;
            for (int i = 0; i < curves.Count; i++)
            {
                if (curves.MolecularWeight(i) <= mw && (below < 0 || curves.MolecularWeight(i) > curves.MolecularWeight(below))) below = i;
                if (curves.MolecularWeight(i) >= mw && (above < 0 || curves.MolecularWeight(i) < curves.MolecularWeight(above))) above = i;
            }
            if (below < 0) below = above;
            if (above < 0) above = below;
            double lossBelow = Corrected(below, massFlow, density), lossAbove = Corrected(above, massFlow, density);
            double span = curves.MolecularWeight(above) - curves.MolecularWeight(below);
            return span <= 0 ? lossBelow : lossBelow + (lossAbove - lossBelow) * (mw - curves.MolecularWeight(below)) / span;
        }

        /// <summary>No slip.</summary>
        public double LiquidHoldUp(IFlowStream stream, double massFlux, double diameter)
        {
            return UserFrictionFactorCorrelation.HomogeneousHoldUp(stream);
        }

        private double Corrected(int curve, double massFlow, double density)
        {
            return curves.PressureDrop(curve, massFlow) * curves.Density(curve) / density;
        }
    }
}
