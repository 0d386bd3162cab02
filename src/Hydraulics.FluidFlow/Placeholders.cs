namespace BelneLia.Hydraulics.FluidFlow
{
    using System;
    using BelneLia.Hydraulics.PropertyUtilities;
    using BelneLia.Hydraulics.FluidFlowInterfaceAndEnum;
    /// <summary>
    /// Where the solver evaluates the stream state for the gradient: at the inlet, at the outlet,
    /// averaged over both ends, or iterated until the ends agree. The other names map to one of these.
    /// </summary>
    public enum GradientEstimateMethod
    {
        Inlet = 0,
        Outlet = 1,
        Average = 2,
        Iterated = 3,
        Upstream = Inlet,
        Fast = Inlet,
        Downstream = Outlet,
        StandardEstimate = Average,
        TwoStep = Average,
        HomogeneousDensity = Average,
        HTFSGasFraction = Average,
        Liquid = Average,
        Enumerated = Average,
        Count_Based = Average,
        StartEndIteration = Iterated,
        InitialPressureMethod = Iterated
    }
    public class PipeCorrelationManager : ICorrelationManager
    {
        public double FrictionalPressureGradient(IFlowStream stream, double massFlux, double diameter) { throw new NotImplementedException("issue E"); }
        public double LiquidHoldUp(IFlowStream stream, double massFlux, double diameter) { throw new NotImplementedException("issue E"); }
        public PipeCorrelationManager(IPressureGradientCorrelation pressureGradient, ILiquidHoldUpCorrelation liquidHoldUp, IFlowRegimeCorrelation flowRegime, IFlowStream stream, double diameter, double length, double angle, double roughness) { throw new NotImplementedException("issue D"); }
        public FrictionFactorMethodEnum FrictionFactorMethod { get; set; }
        public double FittingCoeffA { get; set; }
        public double FittingCoeffB { get; set; }
        public double FittingRoughness { get; set; }
        public double PipeLengthMultiplier { get; set; }
        public bool UseAGAHead { get; set; }
        public FlowRegimeEnum EstimateFlowPattern() { throw new NotImplementedException("issue D"); }
        public FlowRegimeEnum EstimateWaterFlowPattern() { throw new NotImplementedException("issue D"); }
        public double CalculateLiquidHoldUp() { throw new NotImplementedException("issue D"); }
        public double CalculateWaterHoldUp() { throw new NotImplementedException("issue D"); }
        public double EquivalentPipeLength;
        public double UsedFrictionFactor;
        public double UsedReynoldsNumber;
    }
    public class TulsaUnifiedCorrelation : IPressureGradientCorrelation, ILiquidHoldUpCorrelation, IFlowRegimeCorrelation
    {
        public double LiquidHoldUp(IFlowStream stream, double massFlux, double diameter, double angle) { throw new NotImplementedException("issue F"); }
        public bool TwoPhaseVersion { get; set; }
    }
    public class AGFFlowRegimeCorrelation : IFlowRegimeCorrelation { }
    public class AGFLiquidHoldUpCorrelation : ILiquidHoldUpCorrelation
    {
        public double LiquidHoldUp(IFlowStream stream, double massFlux, double diameter, double angle) { throw new NotImplementedException("issue E"); }
    }
    public class AGFPressureGradientCorrelation : IPressureGradientCorrelation { }
    public class BeggsBrillFlowRegimeCorrelation : IFlowRegimeCorrelation { }
    public class BeggsBrillLiquidHoldUpCorrelation : ILiquidHoldUpCorrelation
    {
        public double LiquidHoldUp(IFlowStream stream, double massFlux, double diameter, double angle) { throw new NotImplementedException("issue E"); }
    }
    public class BeggsBrillPressureGradientCorrelation : IPressureGradientCorrelation { }
    public class CranePressureGradientCorrelation : IPressureGradientCorrelation { }
    public class DuklerLiquidHoldUpCorrelation : ILiquidHoldUpCorrelation
    {
        public double LiquidHoldUp(IFlowStream stream, double massFlux, double diameter, double angle) { throw new NotImplementedException("issue E"); }
    }
    public class DuklerPressureGradientCorrelation : IPressureGradientCorrelation { }
    public class DunsAndRosFlowRegimeCorrelation : IFlowRegimeCorrelation { }
    public class DunsAndRosLiquidHoldUpCorrelation : ILiquidHoldUpCorrelation
    {
        public double LiquidHoldUp(IFlowStream stream, double massFlux, double diameter, double angle) { throw new NotImplementedException("issue E"); }
    }
    public class DunsAndRosPressureGradientCorrelation : IPressureGradientCorrelation { }
    public class GAMPressureGradientCorrelation : IPressureGradientCorrelation { }
    public class HagedornBrownLiquidHoldUpCorrelation : ILiquidHoldUpCorrelation
    {
        public double LiquidHoldUp(IFlowStream stream, double massFlux, double diameter, double angle) { throw new NotImplementedException("issue E"); }
    }
    public class HagedornBrownPressureGradientCorrelation : IPressureGradientCorrelation { }
    public class HTFSPressureGradientCorrelation : IPressureGradientCorrelation { }
    public class LockhartMartinelliPressureGradientCorrelation : IPressureGradientCorrelation { }
    public class MandhaneFlowRegimeCorrelation : IFlowRegimeCorrelation { }
    public class ORKFlowRegimeCorrelation : IFlowRegimeCorrelation { }
    public class ORKLiquidHoldUpCorrelation : ILiquidHoldUpCorrelation
    {
        public double LiquidHoldUp(IFlowStream stream, double massFlux, double diameter, double angle) { throw new NotImplementedException("issue E"); }
    }
    public class ORKPressureGradientCorrelation : IPressureGradientCorrelation { }
}
