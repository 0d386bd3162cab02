namespace BelneLia.Hydraulics.CraneMethodLib
{
    using System;
    using BelneLia.Hydraulics.PropertyUtilities;
    public static class Crane
    {
        public static double CalculateHomogeneousEquivalentDensity(IFlowStream stream) { throw new NotImplementedException("issue B"); }
        public static double FrictionFactorInTurbulenceZone(double diameter) { throw new NotImplementedException("issue B"); }
        public static double KFactorForFlushInlet(double radiusToDiameterRatio) { throw new NotImplementedException("issue B"); }
        public static double KFactorForMitreBend(double diameter, double angle) { throw new NotImplementedException("issue B"); }
        public static double KFactorForOrifice(double pipeDiameter, double throatDiameter, double plateThickness) { throw new NotImplementedException("issue B"); }
        public static double KFactorForPipeBend(double diameter, double radius, double angle) { throw new NotImplementedException("issue B"); }
        public static double KFactorFormula1(double diameterRatio, double kFactor, double angle) { throw new NotImplementedException("issue B"); }
        public static double KFactorFormula2(double diameterRatio, double kFactor, double angle) { throw new NotImplementedException("issue B"); }
        public static double KFactorFormula3(double diameterRatio, double kFactor, double angle) { throw new NotImplementedException("issue B"); }
        public static double KFactorFormula4(double diameterRatio, double kFactor, double angle) { throw new NotImplementedException("issue B"); }
        public static double KFactorFormula5(double diameterRatio, double kFactor, double angle) { throw new NotImplementedException("issue B"); }
        public static double KFactorFormula6(double diameterRatio, double kFactor, double angle) { throw new NotImplementedException("issue B"); }
        public static double KFactorFormula7(double diameterRatio, double kFactor, double angle) { throw new NotImplementedException("issue B"); }
    }
}
