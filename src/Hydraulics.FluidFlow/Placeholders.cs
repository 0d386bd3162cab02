namespace BelneLia.Hydraulics.FluidFlow
{
    using System;
    using BelneLia.Hydraulics.PropertyUtilities;
    using BelneLia.Hydraulics.FluidFlowInterfaceAndEnum;
    public class TulsaUnifiedCorrelation : IPressureGradientCorrelation, ILiquidHoldUpCorrelation, IFlowRegimeCorrelation
    {
        public double LiquidHoldUp(IFlowStream stream, double massFlux, double diameter, double angle) { throw new NotImplementedException("issue F"); }
        public double FrictionalPressureGradient(IFlowStream stream, double massFlux, double diameter, double angle, double roughness, double holdUp, out double frictionFactor, out double reynoldsNumber) { throw new NotImplementedException("issue F"); }
        public FlowRegimeEnum FlowRegime(IFlowStream stream, double massFlux, double diameter, double angle) { throw new NotImplementedException("issue F"); }
        public bool TwoPhaseVersion { get; set; }
        internal FlowRegimeEnum WaterFlowRegime(IFlowStream stream, double massFlux, double diameter, double angle) { throw new NotImplementedException("issue F"); }
        internal double WaterHoldUp(IFlowStream stream, double massFlux, double diameter, double angle) { throw new NotImplementedException("issue F"); }
    }
}
