using System;
using BelneLia.Hydraulics.HTFSMethodLib;
using BelneLia.Hydraulics.PropertyUtilities;

namespace BelneLia.Hydraulics.CraneMethodLib
{
    /// <summary>
    /// The Crane method (Technical Paper 410): turbulent friction factor fT, the K-factor formulas 1 to 7 and the
    /// K factors of inlets, bends and orifices. The formulas give K2, on the velocity in the larger pipe, as Crane
    /// writes them (K2 = K1 / b^4, K1 on the smaller); formulas 5 to 7 take the K1 of a valve at its port.
    /// </summary>
    public static class Crane
    {
        /// <summary>Homogeneous equivalent density of the stream, kg/m3.</summary>
        public static double CalculateHomogeneousEquivalentDensity(IFlowStream stream)
        {
            return HTFSUtility.CalculateEquivalentDensity(stream, 0.0, 0.0);
        }

        /// <summary>
        /// Friction factor of clean commercial steel pipe in the zone of complete turbulence, fT, from Crane's table for the
        /// nominal size (1/2 to 24 in) whose schedule 40 inside diameter is nearest the diameter.
        /// </summary>
        public static double FrictionFactorInTurbulenceZone(double diameter)
        {
            double[] inside = { 0.0158, 0.0209, 0.0266, 0.0351, 0.0409, 0.0525, 0.0627, 0.0779, 0.1023, 0.1282, 0.1541,
                                0.2027, 0.2545, 0.3033, 0.3334, 0.3810, 0.4286, 0.4778, 0.5746 };
            double[] ft = { 0.027, 0.025, 0.023, 0.022, 0.021, 0.019, 0.018, 0.018, 0.017, 0.016, 0.015,
                            0.014, 0.014, 0.013, 0.013, 0.013, 0.012, 0.012, 0.012 };
            int nearest = 0;
            for (int i = 1; i < inside.Length; i++)
                if (Math.Abs(Math.Log(diameter / inside[i])) < Math.Abs(Math.Log(diameter / inside[nearest]))) nearest = i;
            return ft[nearest];
        }

        #region Formulas 1 to 7
        /// <summary>Formula 1, contraction up to 45 degrees: 0.8 sin(a/2)(1 - b^2) / b^4.</summary>
        public static double KFactorFormula1(double diameterRatio, double kFactor, double angle)
        {
            return 0.8 * HalfSine(angle) * (1 - diameterRatio * diameterRatio) / Math.Pow(diameterRatio, 4);
        }

        /// <summary>Formula 2, contraction from 45 to 180 degrees: 0.5 (1 - b^2) sin(a/2)^0.5 / b^4.</summary>
        public static double KFactorFormula2(double diameterRatio, double kFactor, double angle)
        {
            return 0.5 * (1 - diameterRatio * diameterRatio) * Math.Sqrt(HalfSine(angle)) / Math.Pow(diameterRatio, 4);
        }

        /// <summary>Formula 3, enlargement up to 45 degrees: 2.6 sin(a/2)(1 - b^2)^2 / b^4.</summary>
        public static double KFactorFormula3(double diameterRatio, double kFactor, double angle)
        {
            return 2.6 * HalfSine(angle) * Math.Pow(1 - diameterRatio * diameterRatio, 2) / Math.Pow(diameterRatio, 4);
        }

        /// <summary>Formula 4, enlargement from 45 to 180 degrees: (1 - b^2)^2 / b^4.</summary>
        public static double KFactorFormula4(double diameterRatio, double kFactor, double angle)
        {
            return Math.Pow(1 - diameterRatio * diameterRatio, 2) / Math.Pow(diameterRatio, 4);
        }

        /// <summary>Formula 5, reduced port up to 45 degrees: K1 / b^4 + formula 1 + formula 3.</summary>
        public static double KFactorFormula5(double diameterRatio, double kFactor, double angle)
        {
            return kFactor / Math.Pow(diameterRatio, 4) + KFactorFormula1(diameterRatio, 0, angle) + KFactorFormula3(diameterRatio, 0, angle);
        }

        /// <summary>Formula 6, reduced port from 45 to 180 degrees: K1 / b^4 + formula 2 + formula 4.</summary>
        public static double KFactorFormula6(double diameterRatio, double kFactor, double angle)
        {
            return kFactor / Math.Pow(diameterRatio, 4) + KFactorFormula2(diameterRatio, 0, angle) + KFactorFormula4(diameterRatio, 0, angle);
        }

        /// <summary>Formula 7, reduced seat at 180 degrees: K1 / b^4 + b (formula 2 + formula 4).</summary>
        public static double KFactorFormula7(double diameterRatio, double kFactor, double angle)
        {
            return kFactor / Math.Pow(diameterRatio, 4) + diameterRatio * (KFactorFormula2(diameterRatio, 0, 180) + KFactorFormula4(diameterRatio, 0, 180));
        }

        private static double HalfSine(double angle)
        {
            return Math.Sin(HTFSUtility.DegreesToRads(0.5 * angle));
        }
        #endregion

        #region Fittings
        /// <summary>Flush (rounded) inlet against r/d: 0.5, 0.28, 0.24, 0.15, 0.09 and 0.04 at 0, 0.02, 0.04, 0.06, 0.10, 0.15.</summary>
        public static double KFactorForFlushInlet(double radiusToDiameterRatio)
        {
            return SinglePhaseFlow.Interpolate(radiusToDiameterRatio, new[] { 0, 0.02, 0.04, 0.06, 0.10, 0.15 },
                                               new[] { 0.5, 0.28, 0.24, 0.15, 0.09, 0.04 });
        }

        /// <summary>Mitre bend: 2, 4, 8, 15, 25, 40 and 60 fT at 0, 15, 30, 45, 60, 75 and 90 degrees.</summary>
        public static double KFactorForMitreBend(double diameter, double angle)
        {
            return FrictionFactorInTurbulenceZone(diameter) * SinglePhaseFlow.Interpolate(angle,
                new double[] { 0, 15, 30, 45, 60, 75, 90 }, new double[] { 2, 4, 8, 15, 25, 40, 60 });
        }

        /// <summary>
        /// Pipe bend: K1 of a 90 degree bend against r/d (20, 14, 12, 12, 14, 17, 24, 30, 34, 38, 42, 50 fT at
        /// 1, 1.5, 2, 3, 4, 6, 8, 10, 12, 14, 16, 20); n = angle/90 bends of 90 degrees take
        /// (n - 1)(0.25 pi fT r/d + 0.5 K1) + K1, and a bend of less than 90 degrees K1 angle/90.
        /// </summary>
        public static double KFactorForPipeBend(double diameter, double radius, double angle)
        {
            double ft = FrictionFactorInTurbulenceZone(diameter), rd = radius / diameter;
            double k1 = ft * SinglePhaseFlow.Interpolate(rd, new double[] { 1, 1.5, 2, 3, 4, 6, 8, 10, 12, 14, 16, 20 },
                                                         new double[] { 20, 14, 12, 12, 14, 17, 24, 30, 34, 38, 42, 50 });
            double n = angle / 90.0;
            return n <= 1 ? k1 * n : (n - 1) * (0.25 * Math.PI * ft * rd + 0.5 * k1) + k1;
        }

        /// <summary>
        /// Thick-edged orifice on the pipe velocity (Rennels and Hudson):
        /// K0 = 0.183 + Cth (1.622 - b^2)^2 + (1 - Cth)(0.387 + (1 - b^2)^2),
        /// Cth = (1 - 0.5 (t/1.4d)^2.5 - 0.5 (t/1.4d)^3)^4.5 for t below 1.4 d, on the orifice velocity, over b^4.
        /// </summary>
        public static double KFactorForOrifice(double pipeDiameter, double throatDiameter, double plateThickness)
        {
            double b2 = Math.Pow(throatDiameter / pipeDiameter, 2), t = Math.Min(1.0, plateThickness / (1.4 * throatDiameter));
            double cth = Math.Pow(1 - 0.5 * Math.Pow(t, 2.5) - 0.5 * Math.Pow(t, 3), 4.5);
            double k0 = 0.183 + cth * Math.Pow(1.622 - b2, 2) + (1 - cth) * (0.387 + Math.Pow(1 - b2, 2));
            return k0 / (b2 * b2);
        }
        #endregion
    }
}
