using System;
using BelneLia.Hydraulics.PropertyUtilities;

namespace BelneLia.Hydraulics.HTFSMethodLib
{
    /// <summary>
    /// Single-phase flow functions and the HTFS loss coefficients (K) of the fittings, from Idelchik's Handbook of
    /// Hydraulic Resistance, with the Reynolds-number term of Hooper's two-K method (K1/Re) where the fitting has one.
    /// A valve's or throttle's K refers to the pipe velocity; a swage's K to the velocity in its small end.
    /// </summary>
    public static class SinglePhaseFlow
    {
        #region Friction
        /// <summary>Reynolds number G D / mu.</summary>
        public static double ReynoldsNumber(double massFlux, double diameter, double viscosity)
        {
            return Math.Abs(massFlux) * diameter / viscosity;
        }

        /// <summary>Darcy friction factor: 64/Re when laminar (Re below 2000), Colebrook-White when turbulent.</summary>
        public static double FrictionFactor(double reynoldsNumber, double relativeRoughness)
        {
            if (reynoldsNumber <= 0) return 0.0;
            if (reynoldsNumber < 2000) return 64.0 / reynoldsNumber;
            double f = 0.02;
            for (int i = 0; i < 50; i++)
            {
                double next = Math.Pow(-2.0 * Math.Log10(relativeRoughness / 3.7 + 2.51 / (reynoldsNumber * Math.Sqrt(f))), -2);
                if (Math.Abs(next - f) < 1e-12) return next;
                f = next;
            }
            return f;
        }

        /// <summary>Kinetic energy per unit mass of a single phase, J/kg: G^2 / (2 rho^2).</summary>
        public static double MomentumEnergy(double massFlux, double density)
        {
            return 0.5 * massFlux * massFlux / (density * density);
        }
        #endregion

        #region Contractions and enlargements
        /// <summary>Contraction coefficient of the jet into the throat (Chisholm): 1 / (1 + 0.639 (1 - sigma)^0.5).</summary>
        public static double ContractionCoeff(double pipeDiameter, double throatDiameter)
        {
            double sigma = Math.Pow(throatDiameter / pipeDiameter, 2);
            return 1.0 / (1.0 + 0.639 * Math.Sqrt(Math.Max(0.0, 1 - sigma)));
        }

        /// <summary>Sudden contraction (Idelchik 4-9): 0.5 (1 - n)^0.75, n the area ratio, small-end velocity.</summary>
        public static double KFactorForSuddenContraction(double diameterRatio)
        {
            return 0.5 * Math.Pow(1 - diameterRatio * diameterRatio, 0.75);
        }

        /// <summary>Sudden enlargement (Borda-Carnot): (1 - n)^2, small-end velocity.</summary>
        public static double KFactorForSuddenEnlargement(double diameterRatio)
        {
            return Math.Pow(1 - diameterRatio * diameterRatio, 2);
        }

        /// <summary>
        /// Conical contraction of total angle a (Idelchik 5-23):
        /// (-0.0125 n^4 + 0.0224 n^3 - 0.00723 n^2 + 0.00444 n - 0.00745)(a^3 - 2 pi a^2 - 10 a) + friction, a in radians.
        /// </summary>
        public static double KFactorForGradualContraction(double diameterRatio, double angle)
        {
            double n = diameterRatio * diameterRatio, a = HTFSUtility.DegreesToRads(angle);
            double local = (-0.0125 * Math.Pow(n, 4) + 0.0224 * Math.Pow(n, 3) - 0.00723 * n * n + 0.00444 * n - 0.00745)
                           * (a * a * a - 2 * Math.PI * a * a - 10 * a);
            return local + ConeFriction(n, angle);
        }

        /// <summary>
        /// Conical diffuser of total angle a (Idelchik 5-2): 3.2 tan(a/2)^1.25 (1 - n)^2, at most the Borda-Carnot
        /// loss (1 - n)^2 above about 40 degrees, plus friction.
        /// </summary>
        public static double KFactorForGradualEnlargement(double diameterRatio, double angle)
        {
            double n = diameterRatio * diameterRatio;
            double phi = Math.Min(1.0, 3.2 * Math.Pow(Math.Tan(HTFSUtility.DegreesToRads(0.5 * angle)), 1.25));
            return phi * (1 - n) * (1 - n) + ConeFriction(n, angle);
        }

        /// <summary>Friction in a cone (Idelchik): lambda / (8 sin(a/2)) (1 - n^2), lambda = 0.02.</summary>
        private static double ConeFriction(double n, double angle)
        {
            double s = Math.Sin(HTFSUtility.DegreesToRads(0.5 * angle));
            return s <= 0 ? 0.0 : 0.02 / (8 * s) * (1 - n * n);
        }

        /// <summary>
        /// Pressure downstream of a sudden enlargement of gas from the upstream (small) to the downstream diameter:
        /// momentum p1 A2 + G1^2 A1 / rho1 = p2 A2 + G2^2 A2 / rho2 and energy of an ideal gas of ratio gamma,
        /// solved for the subsonic downstream state. G1 is the mass flux in the small section.
        /// </summary>
        public static double DownstreamPressureForCompressibleEnlargement(double downstreamDiameter, double upstreamDiameter,
            double massFlux, double pressure, double density, double cpOverCv)
        {
            double s = Math.Pow(upstreamDiameter / downstreamDiameter, 2), g1 = massFlux, g2 = s * g1, v1 = 1.0 / density;
            double k = cpOverCv / (cpOverCv - 1);
            double a = 0.5 * g2 * g2 * (2 * k - 1);                  // a v2^2 - b v2 + e = 0
            double b = k * (pressure + g1 * g1 * s * v1);
            double e = k * pressure * v1 + 0.5 * g1 * g1 * v1 * v1;
            double disc = b * b - 4 * a * e;
            if (a <= 0 || disc < 0)
                return pressure + g1 * g1 * s * v1 - g2 * g2 * v1;  // incompressible momentum balance
            double v2 = (b - Math.Sqrt(disc)) / (2 * a);
            return pressure + g1 * g1 * s * v1 - g2 * g2 * v2;
        }

        /// <summary>Throat to upstream pressure ratio of a gas flowing through a contraction of the diameter ratio (isentropic).</summary>
        public static double ThroatToUpstreamPressureRatioForContraction(IFlowStream stream, double diameterOrRatio,
            double massFlux, double criticalPressureRatio)
        {
            return new HTFSUtility.Expansion(stream).ThroatPressureRatio(diameterOrRatio, massFlux, criticalPressureRatio);
        }
        #endregion

        #region Inlets
        /// <summary>Borda (re-entrant) inlet: K = 160/Re + 1.0 (Idelchik 3-1; Hooper).</summary>
        public static double KFactorForBordaInlet(double diameter, double massFlux, double viscosity)
        {
            return TwoK(160, 1.0, massFlux, diameter, viscosity);
        }

        /// <summary>Flush inlet rounded to radius r (Idelchik 3-4, r/D table) plus 160/Re (Hooper).</summary>
        public static double KFactorForFlushInlet(double diameter, double radius, double massFlux, double viscosity)
        {
            double k = Interpolate(radius / diameter, new[] { 0, 0.01, 0.02, 0.03, 0.04, 0.05, 0.06, 0.08, 0.12, 0.16, 0.2 },
                                   new[] { 0.5, 0.44, 0.37, 0.31, 0.26, 0.22, 0.20, 0.15, 0.09, 0.06, 0.03 });
            return TwoK(160, k, massFlux, diameter, viscosity);
        }
        #endregion

        #region Valves
        /// <summary>
        /// Gate valve: the open valve (Hooper: 300/Re + 0.10) plus the loss of the jet through the opening of area
        /// openness x (d/D)^2 of the pipe, (1/(Cc n) - 1)^2.
        /// </summary>
        public static double KFactorForGateValve(double pipeDiameter, double throatDiameter, double massFlux, double openness, double viscosity)
        {
            return TwoK(300, 0.10, massFlux, pipeDiameter, viscosity)
                   + Restriction(pipeDiameter, openness * Math.Pow(throatDiameter / pipeDiameter, 2));
        }

        /// <summary>Globe valve: the open valve (Hooper: 1500/Re + 4.0) over openness^2 (area grows with the lift), plus the port restriction.</summary>
        public static double KFactorForGlobeValve(double pipeDiameter, double throatDiameter, double massFlux, double openness, double viscosity)
        {
            return TwoK(1500, 4.0, massFlux, pipeDiameter, viscosity) / (openness * openness)
                   + Restriction(pipeDiameter, Math.Pow(throatDiameter / pipeDiameter, 2));
        }

        /// <summary>
        /// Ball valve: the open valve (Hooper: 300/Re + 0.10) plus the restriction of the opening, whose area is the
        /// bore's times sin((open - blind)/2) / sin((90 - blind)/2).
        /// </summary>
        public static double KFactorForBallValve(double pipeDiameter, double throatDiameter, double massFlux, double openAngle, double blindAngle, double viscosity)
        {
            double open = Math.Sin(HTFSUtility.DegreesToRads(0.5 * Math.Max(0, openAngle - blindAngle)))
                          / Math.Sin(HTFSUtility.DegreesToRads(0.5 * (90 - blindAngle)));
            return TwoK(300, 0.10, massFlux, pipeDiameter, viscosity)
                   + Restriction(pipeDiameter, open * Math.Pow(throatDiameter / pipeDiameter, 2));
        }

        /// <summary>
        /// Butterfly valve: the open disc (Hooper: 800/Re + 0.25) plus the restriction of the free area
        /// 1 - (d/D)^2 cos(opening), d the disc diameter, opening 90 degrees when fully open.
        /// </summary>
        public static double KFactorForButterflyValve(double pipeDiameter, double throatDiameter, double massFlux, double openAngle, double viscosity)
        {
            double n = 1 - Math.Pow(throatDiameter / pipeDiameter, 2) * Math.Cos(HTFSUtility.DegreesToRads(openAngle));
            return TwoK(800, 0.25, massFlux, pipeDiameter, viscosity) + Restriction(pipeDiameter, n);
        }

        /// <summary>Loss of a jet through an opening of area ratio n to the pipe: (1/(Cc n) - 1)^2, pipe velocity.</summary>
        private static double Restriction(double pipeDiameter, double n)
        {
            if (n >= 1) return 0.0;
            double cc = ContractionCoeff(pipeDiameter, pipeDiameter * Math.Sqrt(n));
            return Math.Pow(1 / (cc * n) - 1, 2);
        }
        #endregion

        #region Bends
        /// <summary>
        /// Circular bend (Idelchik 6-1): A1 B1 + 0.0175 lambda (R/D) angle, A1 from the angle
        /// (0.9 sin(a) to 70, 1 at 90, 0.7 + 0.35 a/90 from 100), B1 = 0.21 / (R/D)^2.5 below R/D = 1 and 0.21 / (R/D)^0.5 above,
        /// lambda the Darcy friction factor at the Reynolds number and roughness.
        /// </summary>
        public static double KFactorForCircularBend(double diameter, double massFlux, double roughness, double radius, double angle, double viscosity)
        {
            double rd = radius / diameter;
            double a1 = angle <= 70 ? 0.9 * Math.Sin(HTFSUtility.DegreesToRads(angle))
                      : angle >= 100 ? 0.7 + 0.35 * angle / 90 : Interpolate(angle, new double[] { 70, 90, 100 }, new[] { 0.9 * Math.Sin(HTFSUtility.DegreesToRads(70)), 1.0, 0.7 + 0.35 * 100 / 90 });
            double b1 = rd < 1 ? 0.21 / Math.Pow(Math.Max(rd, 0.5), 2.5) : 0.21 / Math.Sqrt(rd);
            double lambda = FrictionFactor(ReynoldsNumber(massFlux, diameter, viscosity), roughness / diameter);
            return a1 * b1 + 0.0175 * lambda * rd * angle;
        }

        /// <summary>
        /// Mitre bend of n cuts (Idelchik 6-5): each cut turns angle/n with the sharp-elbow loss
        /// 0.95 sin^2(d/2) + 2.05 sin^4(d/2), plus friction over the centre line of radius R.
        /// </summary>
        public static double KFactorForMitreBend(double diameter, double radius, int numberOfCuts, double massFlux, double angle, double viscosity)
        {
            int n = Math.Max(1, numberOfCuts);
            double s = Math.Sin(HTFSUtility.DegreesToRads(0.5 * angle / n));
            double lambda = FrictionFactor(ReynoldsNumber(massFlux, diameter, viscosity), 0.0);
            return n * (0.95 * s * s + 2.05 * Math.Pow(s, 4)) + lambda * radius * HTFSUtility.DegreesToRads(angle) / diameter;
        }
        #endregion

        #region Throttles
        /// <summary>
        /// Thick-edged orifice (Idelchik 4-12), pipe velocity:
        /// (0.5 (1-n)^0.75 + tau (1-n)^1.375 + (1-n)^2 + lambda l/d) / n^2, tau from the thickness ratio l/d.
        /// </summary>
        public static double KFactorForOrifice(double pipeDiameter, double throatDiameter, double plateThickness, double massFlux, double viscosity)
        {
            double n = Math.Pow(throatDiameter / pipeDiameter, 2), l = plateThickness / throatDiameter;
            double tau = (2.4 - l) * Math.Pow(10, -(0.25 + 0.535 * Math.Pow(l, 8) / (0.05 + Math.Pow(l, 8))));
            double lambda = FrictionFactor(ReynoldsNumber(massFlux / n, throatDiameter, viscosity), 0.0);
            return (0.5 * Math.Pow(1 - n, 0.75) + Math.Max(0, tau) * Math.Pow(1 - n, 1.375) + Math.Pow(1 - n, 2) + lambda * l) / (n * n);
        }

        /// <summary>Nozzle in a pipe (Idelchik 4-10): smooth inlet (0.05) and the expansion of the jet, (0.05 + (1 - n)^2) / n^2, pipe velocity.</summary>
        public static double KFactorForNozzle(double pipeDiameter, double throatDiameter)
        {
            double n = Math.Pow(throatDiameter / pipeDiameter, 2);
            return (0.05 + (1 - n) * (1 - n)) / (n * n);
        }
        #endregion

        /// <summary>Hooper's two-K form, K1/Re + Kinf.</summary>
        private static double TwoK(double k1, double kInf, double massFlux, double diameter, double viscosity)
        {
            double re = ReynoldsNumber(massFlux, diameter, viscosity);
            return (re > 0 ? k1 / re : 0.0) + kInf;
        }

        /// <summary>Linear interpolation in a table, held at its ends.</summary>
        internal static double Interpolate(double x, double[] xs, double[] ys)
        {
            if (x <= xs[0]) return ys[0];
            for (int i = 1; i < xs.Length; i++)
                if (x <= xs[i]) return ys[i - 1] + (ys[i] - ys[i - 1]) * (x - xs[i - 1]) / (xs[i] - xs[i - 1]);
            return ys[ys.Length - 1];
        }
    }
}
