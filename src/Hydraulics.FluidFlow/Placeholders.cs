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
    public class HomogeneousLiquidHoldUpCorrelation : ILiquidHoldUpCorrelation
    {
        public HomogeneousLiquidHoldUpCorrelation() { throw new NotImplementedException("issue D"); }
        public HomogeneousLiquidHoldUpCorrelation(IFlowStream stream, double diameter, double a3, double a4) { throw new NotImplementedException("issue D"); }
    }
    public class HTFSLiquidHoldUpCorrelation : ILiquidHoldUpCorrelation
    {
        public enum FittingType { ButterflyValve, CircularBend, HydraulicDiameterGE2PipeDiameter, SuddenContraction, SuddenEnlargement, Valve }
        public HTFSLiquidHoldUpCorrelation() { throw new NotImplementedException("issue D"); }
        public HTFSLiquidHoldUpCorrelation(IFlowStream stream, double diameter, double a3, double a4) { throw new NotImplementedException("issue D"); }
        public HTFSLiquidHoldUpCorrelation(IFlowStream stream, double diameter, double a3, double a4, FittingType fittingType) { throw new NotImplementedException("issue D"); }
    }
    public class CraneFittingLiquidHoldUpCorrelation : ILiquidHoldUpCorrelation
    {
        public CraneFittingLiquidHoldUpCorrelation(IFlowStream stream, double diameter, string fittingName) { throw new NotImplementedException("issue D"); }
    }
    public class TulsaUnifiedCorrelation : IPressureGradientCorrelation, ILiquidHoldUpCorrelation, IFlowRegimeCorrelation
    {
        public bool TwoPhaseVersion { get; set; }
    }
    public class AGFFlowRegimeCorrelation : IFlowRegimeCorrelation { }
    public class AGFLiquidHoldUpCorrelation : ILiquidHoldUpCorrelation { }
    public class AGFPressureGradientCorrelation : IPressureGradientCorrelation { }
    public class BeggsBrillFlowRegimeCorrelation : IFlowRegimeCorrelation { }
    public class BeggsBrillLiquidHoldUpCorrelation : ILiquidHoldUpCorrelation { }
    public class BeggsBrillPressureGradientCorrelation : IPressureGradientCorrelation { }
    public class CranePressureGradientCorrelation : IPressureGradientCorrelation { }
    public class DuklerLiquidHoldUpCorrelation : ILiquidHoldUpCorrelation { }
    public class DuklerPressureGradientCorrelation : IPressureGradientCorrelation { }
    public class DunsAndRosFlowRegimeCorrelation : IFlowRegimeCorrelation { }
    public class DunsAndRosLiquidHoldUpCorrelation : ILiquidHoldUpCorrelation { }
    public class DunsAndRosPressureGradientCorrelation : IPressureGradientCorrelation { }
    public class GAMPressureGradientCorrelation : IPressureGradientCorrelation { }
    public class HagedornBrownLiquidHoldUpCorrelation : ILiquidHoldUpCorrelation { }
    public class HagedornBrownPressureGradientCorrelation : IPressureGradientCorrelation { }
    public class HTFSPressureGradientCorrelation : IPressureGradientCorrelation { }
    public class LockhartMartinelliPressureGradientCorrelation : IPressureGradientCorrelation { }
    public class MandhaneFlowRegimeCorrelation : IFlowRegimeCorrelation { }
    public class ORKFlowRegimeCorrelation : IFlowRegimeCorrelation { }
    public class ORKLiquidHoldUpCorrelation : ILiquidHoldUpCorrelation { }
    public class ORKPressureGradientCorrelation : IPressureGradientCorrelation { }
    public class BallValveCraneFrictionCorrelation : ICorrelationManager
    { public BallValveCraneFrictionCorrelation(IFlowStream stream, double pipeDiameter, double throatDiameter, double inletAngle, double openAngle, double blindAngle, ILiquidHoldUpCorrelation holdUp) { throw new NotImplementedException("issue D"); }
      public double FrictionalPressureGradient(IFlowStream stream, double massFlux, double diameter) { throw new NotImplementedException("issue D"); }
      public double LiquidHoldUp(IFlowStream stream, double massFlux, double diameter) { throw new NotImplementedException("issue D"); } }
    public class BallValveHTFSFrictionCorrelation : ICorrelationManager
    { public BallValveHTFSFrictionCorrelation(IFlowStream stream, double pipeDiameter, double throatDiameter, double inletAngle, double openAngle, double blindAngle, ILiquidHoldUpCorrelation holdUp) { throw new NotImplementedException("issue D"); }
      public double FrictionalPressureGradient(IFlowStream stream, double massFlux, double diameter) { throw new NotImplementedException("issue D"); }
      public double LiquidHoldUp(IFlowStream stream, double massFlux, double diameter) { throw new NotImplementedException("issue D"); } }
    public class ButterflyValveCraneFrictionCorrelation : ICorrelationManager
    { public ButterflyValveCraneFrictionCorrelation(IFlowStream stream, double pipeDiameter, double inletAngle, double openAngle, double discToPipeDiameterRatio, ILiquidHoldUpCorrelation holdUp) { throw new NotImplementedException("issue D"); }
      public double FrictionalPressureGradient(IFlowStream stream, double massFlux, double diameter) { throw new NotImplementedException("issue D"); }
      public double LiquidHoldUp(IFlowStream stream, double massFlux, double diameter) { throw new NotImplementedException("issue D"); } }
    public class ButterflyValveHTFSFrictionCorrelation : ICorrelationManager
    { public ButterflyValveHTFSFrictionCorrelation(IFlowStream stream, double pipeDiameter, double inletAngle, double openAngle, double discToPipeDiameterRatio, ILiquidHoldUpCorrelation holdUp) { throw new NotImplementedException("issue D"); }
      public double FrictionalPressureGradient(IFlowStream stream, double massFlux, double diameter) { throw new NotImplementedException("issue D"); }
      public double LiquidHoldUp(IFlowStream stream, double massFlux, double diameter) { throw new NotImplementedException("issue D"); } }
    public class CircularBendCraneFrictionCorrelation : ICorrelationManager
    { public CircularBendCraneFrictionCorrelation(IFlowStream stream, double diameter, double radius, double angle, double roughness, ILiquidHoldUpCorrelation holdUp) { throw new NotImplementedException("issue D"); }
      public double FrictionalPressureGradient(IFlowStream stream, double massFlux, double diameter) { throw new NotImplementedException("issue D"); }
      public double LiquidHoldUp(IFlowStream stream, double massFlux, double diameter) { throw new NotImplementedException("issue D"); } }
    public class CircularBendHTFSFrictionCorrelation : ICorrelationManager
    { public CircularBendHTFSFrictionCorrelation(IFlowStream stream, double diameter, double radius, double angle, double roughness, ILiquidHoldUpCorrelation holdUp) { throw new NotImplementedException("issue D"); }
      public double FrictionalPressureGradient(IFlowStream stream, double massFlux, double diameter) { throw new NotImplementedException("issue D"); }
      public double LiquidHoldUp(IFlowStream stream, double massFlux, double diameter) { throw new NotImplementedException("issue D"); } }
    public class ContractionCraneFrictionCorrelation : ICorrelationManager
    { public ContractionCraneFrictionCorrelation(IFlowStream stream, double upstreamDiameter, double downstreamDiameter, double angle, ILiquidHoldUpCorrelation holdUp) { throw new NotImplementedException("issue D"); }
      public double FrictionalPressureGradient(IFlowStream stream, double massFlux, double diameter) { throw new NotImplementedException("issue D"); }
      public double LiquidHoldUp(IFlowStream stream, double massFlux, double diameter) { throw new NotImplementedException("issue D"); } }
    public class ContractionHTFSFrictionCorrelation : ICorrelationManager
    { public ContractionHTFSFrictionCorrelation(IFlowStream stream, double upstreamDiameter, double downstreamDiameter, double angle, ILiquidHoldUpCorrelation holdUp) { throw new NotImplementedException("issue D"); }
      public double FrictionalPressureGradient(IFlowStream stream, double massFlux, double diameter) { throw new NotImplementedException("issue D"); }
      public double LiquidHoldUp(IFlowStream stream, double massFlux, double diameter) { throw new NotImplementedException("issue D"); } }
    public class EnlargementCraneFrictionCorrelation : ICorrelationManager
    { public EnlargementCraneFrictionCorrelation(IFlowStream stream, double upstreamDiameter, double downstreamDiameter, double angle, ILiquidHoldUpCorrelation holdUp) { throw new NotImplementedException("issue D"); }
      public double FrictionalPressureGradient(IFlowStream stream, double massFlux, double diameter) { throw new NotImplementedException("issue D"); }
      public double LiquidHoldUp(IFlowStream stream, double massFlux, double diameter) { throw new NotImplementedException("issue D"); } }
    public class EnlargementHTFSFrictionCorrelation : ICorrelationManager
    { public EnlargementHTFSFrictionCorrelation(IFlowStream stream, double upstreamDiameter, double downstreamDiameter, double angle, ILiquidHoldUpCorrelation holdUp) { throw new NotImplementedException("issue D"); }
      public double FrictionalPressureGradient(IFlowStream stream, double massFlux, double diameter) { throw new NotImplementedException("issue D"); }
      public double LiquidHoldUp(IFlowStream stream, double massFlux, double diameter) { throw new NotImplementedException("issue D"); } }
    public class GateValveCraneFrictionCorrelation : ICorrelationManager
    { public GateValveCraneFrictionCorrelation(IFlowStream stream, double pipeDiameter, double throatDiameter, double inletAngle, double openness, ILiquidHoldUpCorrelation holdUp) { throw new NotImplementedException("issue D"); }
      public double FrictionalPressureGradient(IFlowStream stream, double massFlux, double diameter) { throw new NotImplementedException("issue D"); }
      public double LiquidHoldUp(IFlowStream stream, double massFlux, double diameter) { throw new NotImplementedException("issue D"); } }
    public class GateValveHTFSFrictionCorrelation : ICorrelationManager
    { public GateValveHTFSFrictionCorrelation(IFlowStream stream, double pipeDiameter, double throatDiameter, double inletAngle, double openness, ILiquidHoldUpCorrelation holdUp) { throw new NotImplementedException("issue D"); }
      public double FrictionalPressureGradient(IFlowStream stream, double massFlux, double diameter) { throw new NotImplementedException("issue D"); }
      public double LiquidHoldUp(IFlowStream stream, double massFlux, double diameter) { throw new NotImplementedException("issue D"); } }
    public class GlobeValveCraneFrictionCorrelation : ICorrelationManager
    { public GlobeValveCraneFrictionCorrelation(IFlowStream stream, double pipeDiameter, double throatDiameter, double inletAngle, double openness, ILiquidHoldUpCorrelation holdUp) { throw new NotImplementedException("issue D"); }
      public double FrictionalPressureGradient(IFlowStream stream, double massFlux, double diameter) { throw new NotImplementedException("issue D"); }
      public double LiquidHoldUp(IFlowStream stream, double massFlux, double diameter) { throw new NotImplementedException("issue D"); } }
    public class GlobeValveHTFSFrictionCorrelation : ICorrelationManager
    { public GlobeValveHTFSFrictionCorrelation(IFlowStream stream, double pipeDiameter, double throatDiameter, double inletAngle, double openness, ILiquidHoldUpCorrelation holdUp) { throw new NotImplementedException("issue D"); }
      public double FrictionalPressureGradient(IFlowStream stream, double massFlux, double diameter) { throw new NotImplementedException("issue D"); }
      public double LiquidHoldUp(IFlowStream stream, double massFlux, double diameter) { throw new NotImplementedException("issue D"); } }
    public class MitreBendCraneFrictionCorrelation : ICorrelationManager
    { public MitreBendCraneFrictionCorrelation(IFlowStream stream, double diameter, double radius, double angle, int numberOfCuts, int numberOfGuideVanes, ILiquidHoldUpCorrelation holdUp) { throw new NotImplementedException("issue D"); }
      public double FrictionalPressureGradient(IFlowStream stream, double massFlux, double diameter) { throw new NotImplementedException("issue D"); }
      public double LiquidHoldUp(IFlowStream stream, double massFlux, double diameter) { throw new NotImplementedException("issue D"); } }
    public class MitreBendHTFSFrictionCorrelation : ICorrelationManager
    { public MitreBendHTFSFrictionCorrelation(IFlowStream stream, double diameter, double radius, double angle, int numberOfCuts, int numberOfGuideVanes, ILiquidHoldUpCorrelation holdUp) { throw new NotImplementedException("issue D"); }
      public double FrictionalPressureGradient(IFlowStream stream, double massFlux, double diameter) { throw new NotImplementedException("issue D"); }
      public double LiquidHoldUp(IFlowStream stream, double massFlux, double diameter) { throw new NotImplementedException("issue D"); } }
    public class OrificeCraneFrictionCorrelation : ICorrelationManager
    { public OrificeCraneFrictionCorrelation(IFlowStream stream, double pipeDiameter, double throatDiameter, double plateThickness, ILiquidHoldUpCorrelation holdUp) { throw new NotImplementedException("issue D"); }
      public double FrictionalPressureGradient(IFlowStream stream, double massFlux, double diameter) { throw new NotImplementedException("issue D"); }
      public double LiquidHoldUp(IFlowStream stream, double massFlux, double diameter) { throw new NotImplementedException("issue D"); } }
    public class OrificeHTFSFrictionCorrelation : ICorrelationManager
    { public OrificeHTFSFrictionCorrelation(IFlowStream stream, double pipeDiameter, double throatDiameter, double plateThickness, ILiquidHoldUpCorrelation holdUp) { throw new NotImplementedException("issue D"); }
      public double FrictionalPressureGradient(IFlowStream stream, double massFlux, double diameter) { throw new NotImplementedException("issue D"); }
      public double LiquidHoldUp(IFlowStream stream, double massFlux, double diameter) { throw new NotImplementedException("issue D"); } }
}
