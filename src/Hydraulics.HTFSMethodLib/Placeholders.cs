namespace BelneLia.Hydraulics.HTFSMethodLib
{
    using System;
    using BelneLia.Hydraulics.PropertyUtilities;
    public static class HTFSUtility
    {
        public static bool CalculateCriticalPressureRatioAndMassFlux(IFlowStream stream, IPhysicalPropertyPackage ppp, double diameterRatio, ref double criticalPressureRatio, ref double criticalMassFlux) { throw new NotImplementedException("issue B"); }
        public static double CalculateEquivalentDensity(IFlowStream stream, double massFlux, double angle) { throw new NotImplementedException("issue B"); }
        public static double CalculateFrictionalPressureGradientInBend(IFlowStream stream, double diameter, double massFlux, double frictionFactor, double kFactor, double radius) { throw new NotImplementedException("issue B"); }
        public static double CalculateMassFlux(double massFlowrate, double area) { throw new NotImplementedException("issue B"); }
        public static double CalculateStagnationPressure(IFlowStream stream, double massFlux) { throw new NotImplementedException("issue B"); }
        public static double CalculateStagnationSpecificEnthalpy(IFlowStream stream, double massFlux) { throw new NotImplementedException("issue B"); }
        public static bool CheckChokingForIdealFlowInContraction(IFlowStream stream, double massFlux, double diameterRatio) { throw new NotImplementedException("issue B"); }
        public static double DegreesToRads(double degrees) { throw new NotImplementedException("issue B"); }
        public static double FlowArea(double diameter) { throw new NotImplementedException("issue B"); }
        public static double MomentumEnergy(IFlowStream stream, double massFlux) { throw new NotImplementedException("issue B"); }
        public static double Square(double x) { throw new NotImplementedException("issue B"); }
    }
    public static class SinglePhaseFlow
    {
        public static double ContractionCoeff(double pipeDiameter, double throatDiameter) { throw new NotImplementedException("issue B"); }
        public static double DownstreamPressureForCompressibleEnlargement(double downstreamDiameter, double upstreamDiameter, double massFlux, double pressure, double density, double cpOverCv) { throw new NotImplementedException("issue B"); }
        public static double FrictionFactor(double reynoldsNumber, double relativeRoughness) { throw new NotImplementedException("issue B"); }
        public static double KFactorForBallValve(double pipeDiameter, double throatDiameter, double massFlux, double openAngle, double blindAngle, double viscosity) { throw new NotImplementedException("issue B"); }
        public static double KFactorForBordaInlet(double diameter, double massFlux, double viscosity) { throw new NotImplementedException("issue B"); }
        public static double KFactorForButterflyValve(double pipeDiameter, double throatDiameter, double massFlux, double openAngle, double viscosity) { throw new NotImplementedException("issue B"); }
        public static double KFactorForCircularBend(double diameter, double massFlux, double roughness, double radius, double angle, double viscosity) { throw new NotImplementedException("issue B"); }
        public static double KFactorForFlushInlet(double diameter, double radius, double massFlux, double viscosity) { throw new NotImplementedException("issue B"); }
        public static double KFactorForGateValve(double pipeDiameter, double throatDiameter, double massFlux, double openness, double viscosity) { throw new NotImplementedException("issue B"); }
        public static double KFactorForGlobeValve(double pipeDiameter, double throatDiameter, double massFlux, double openness, double viscosity) { throw new NotImplementedException("issue B"); }
        public static double KFactorForGradualContraction(double diameterRatio, double angle) { throw new NotImplementedException("issue B"); }
        public static double KFactorForGradualEnlargement(double diameterRatio, double angle) { throw new NotImplementedException("issue B"); }
        public static double KFactorForMitreBend(double diameter, double radius, int numberOfCuts, double massFlux, double angle, double viscosity) { throw new NotImplementedException("issue B"); }
        public static double KFactorForNozzle(double pipeDiameter, double throatDiameter) { throw new NotImplementedException("issue B"); }
        public static double KFactorForOrifice(double pipeDiameter, double throatDiameter, double plateThickness, double massFlux, double viscosity) { throw new NotImplementedException("issue B"); }
        public static double KFactorForSuddenContraction(double diameterRatio) { throw new NotImplementedException("issue B"); }
        public static double KFactorForSuddenEnlargement(double diameterRatio) { throw new NotImplementedException("issue B"); }
        public static double MomentumEnergy(double massFlux, double density) { throw new NotImplementedException("issue B"); }
        public static double ReynoldsNumber(double massFlux, double diameter, double viscosity) { throw new NotImplementedException("issue B"); }
        public static double ThroatToUpstreamPressureRatioForContraction(IFlowStream stream, double diameterOrRatio, double massFlux, double criticalPressureRatio) { throw new NotImplementedException("issue B"); }
    }
    public static class TwoPhaseFlow
    {
        public static double CoefficeCByFittingsName(string fittingName, double liquidDensity, double gasDensity, double liquidViscosity, double gasViscosity, double quality, double massFlux) { throw new NotImplementedException("issue B"); }
        public static double CoefficeCFor90DegreeBend(double liquidDensity, double gasDensity, double radiusToDiameterRatio) { throw new NotImplementedException("issue B"); }
        public static double DownstreamPressureForCompressibleEnlargement(IFlowStream stream, IPhysicalPropertyPackage ppp, double massFlux, double diameterRatio) { throw new NotImplementedException("issue B"); }
        public static double EnlargementTPMultiplier(double liquidDensity, double gasDensity, double liquidViscosity, double gasViscosity, double quality, double massFlux, int option) { throw new NotImplementedException("issue B"); }
        public static double Enthalpy(double enthalpy, double a2, double a3, double massFlux, double diameter, double deltaP, double massFlowrate, double density1, double density2, double a10) { throw new NotImplementedException("issue B"); }
        public static double HomogeneousEquivalentDensity(double liquidDensity, double gasDensity, double quality) { throw new NotImplementedException("issue B"); }
        public static double MomentumEnergyOfMixture(double massFlux, double quality, double liquidDensity, double gasDensity) { throw new NotImplementedException("issue B"); }
        public static double MultiplierOfChisholm(double densityRatioSqrt, double massFlux, double quality, int option) { throw new NotImplementedException("issue B"); }
        public static double MultiplierOfFriedel(double massFlux, double diameter, IPhase liquidPhase, IPhase gasPhase) { throw new NotImplementedException("issue B"); }
        public static double MultiplierOfMartinelli(double constC, double xlm) { throw new NotImplementedException("issue B"); }
        public static double MultiplierOfMartinelliAtL0(double liquidDensity, double gasDensity, double quality) { throw new NotImplementedException("issue B"); }
        public static double ThroatToUpstreamPressureRatioForContraction(IFlowStream stream, double diameterOrRatio, double massFlux, double criticalPressureRatio) { throw new NotImplementedException("issue B"); }
        public static double ValvePlateMultiplier(double liquidDensity, double phaseDensity, double phaseMassFraction) { throw new NotImplementedException("issue B"); }
        public static double XLMParameter(double diameter, double massFlux, int option, double quality, double liquidDensity, double gasDensity, double liquidViscosity, double gasViscosity) { throw new NotImplementedException("issue B"); }
    }
    /// <summary>The port numbers of a two-port fitting.</summary>
    public enum PortNumber { InletPort = 0, DownstreamPort = 1, SmallEndPort = 1 }
    /// <summary>The port numbers of a nozzle.</summary>
    public enum NozzlePortNumbers { UpstreamPort = 0, DownstreamPort = 1 }
}
