namespace BelneLia.Hydraulics.TeeJunctionMethodLib
{
    using System;
    using BelneLia.Hydraulics.PropertyUtilities;
    using BelneLia.Hydraulics.FluidFlowInterfaceAndEnum;
    public class TeePressureDropCorrelation : ICorrelationManager   // reached via `correlation as TeePressureDropCorrelation`
    {
        public double BodyDiameter { get; set; }
        public double BranchDiameter { get; set; }
        public IFlowStream BranchStream { get; set; }
        public IFlowStream MainInletStream { get; set; }
        public IFlowStream MainOutletStream { get; set; }
        public double SideAngle { get; set; }
        public TeeType TypeOfTee { get; set; }
        public double FrictionalPressureGradient(IFlowStream stream, double massFlux, double diameter) { throw new NotImplementedException("issue G"); }
        public double LiquidHoldUp(IFlowStream stream, double massFlux, double diameter) { throw new NotImplementedException("issue G"); }
    }
    public class MillerMainMainDPCorrelation : TeePressureDropCorrelation
    {
        public bool AreaLimited { get; set; }
        public MillerChartExtrapolationType ExtrapolationMethod { get; set; }
    }
    public class MillerMainSideDPCorrelation : TeePressureDropCorrelation
    {
        public bool AreaLimited { get; set; }
        public MillerChartExtrapolationType ExtrapolationMethod { get; set; }
    }
    public class GardelMainMainDPCorrelation : TeePressureDropCorrelation { }
    public class GardelMainSideDPCorrelation : TeePressureDropCorrelation { }
    public class SimpleMainMainDPCorrelation : TeePressureDropCorrelation { }
    public class SimpleMainSideDPCorrelation : TeePressureDropCorrelation { }
}
