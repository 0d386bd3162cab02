using System;
using BelneLia.Hydraulics.FluidFlowInterfaceAndEnum;
using BelneLia.Hydraulics.HTFSMethodLib;
using BelneLia.Hydraulics.PropertyUtilities;

namespace BelneLia.Hydraulics.TeeJunctionMethodLib
{
    /// <summary>
    /// The loss of one leg of a tee, K times the velocity head of the combined flow in the body, for the solver's length 1.
    /// TeeJunction loads it with the main inlet, main outlet and branch streams, the body and branch diameters, the
    /// side angle and the tee type: Standard (the branch flows in: combining), Reverse (the branch flows out: dividing),
    /// Y (the branch is the common outlet: combining) and AntiY (the common inlet: dividing). q is the side leg's share of the combined flow.
    /// </summary>
    public class TeePressureDropCorrelation : ICorrelationManager
    {
        public double BodyDiameter { get; set; }
        public double BranchDiameter { get; set; }
        public IFlowStream BranchStream { get; set; }
        public IFlowStream MainInletStream { get; set; }
        public IFlowStream MainOutletStream { get; set; }
        /// <summary>The branch's angle to the main inlet, degrees.</summary>
        public double SideAngle { get; set; }
        public TeeType TypeOfTee { get; set; }

        /// <summary>True when the flows combine in the tee.</summary>
        protected bool Combining => TypeOfTee == TeeType.Standard || TypeOfTee == TeeType.Y;

        /// <summary>The side leg's share of the combined flow.</summary>
        protected double FlowRatio
        {
            get
            {
                double branch = Math.Abs(BranchStream.MassFlowrate.Value), main = Math.Abs(MainInletStream.MassFlowrate.Value);
                if (TypeOfTee == TeeType.Y || TypeOfTee == TeeType.AntiY) return Math.Min(1, main / branch);
                return Math.Min(1, branch / Math.Max(main, Math.Abs(MainOutletStream.MassFlowrate.Value)));
            }
        }

        /// <summary>Branch to body area ratio.</summary>
        protected double AreaRatio => HTFSUtility.Square(BranchDiameter / BodyDiameter);

        /// <summary>The leg's loss coefficient on the combined flow's velocity head.</summary>
        protected virtual double KFactor() => 0.0;

        /// <summary>K G3^2 / (2 rho), G3 the combined flow over the body area, Pa.</summary>
        public double FrictionalPressureGradient(IFlowStream stream, double massFlux, double diameter)
        {
            double combined = TypeOfTee == TeeType.Y || TypeOfTee == TeeType.AntiY ? Math.Abs(BranchStream.MassFlowrate.Value)
                : Math.Max(Math.Abs(MainInletStream.MassFlowrate.Value), Math.Abs(MainOutletStream.MassFlowrate.Value));
            double g = combined / HTFSUtility.FlowArea(BodyDiameter);
            return KFactor() * g * g / (2 * HTFSUtility.CalculateEquivalentDensity(stream, g, 0));
        }

        /// <summary>No slip.</summary>
        public double LiquidHoldUp(IFlowStream stream, double massFlux, double diameter)
        {
            return FluidFlow.UserFrictionFactorCorrelation.HomogeneousHoldUp(stream);
        }
    }

    /// <summary>
    /// Miller's charts (Internal Flow Systems) for the run, read off for a sharp 90 degree tee of equal areas against the
    /// flow ratio q; a smaller branch adds q^2 (1/psi^2 - 1) heads to the branch leg, psi at least 0.2 when AreaLimited,
    /// and an angled branch scales its turning by 1 - cos(angle). Values beyond the charts are held at their ends
    /// (ExtrapolationOff).
    /// </summary>
    public class MillerMainMainDPCorrelation : TeePressureDropCorrelation
    {
        private static readonly double[] Q = { 0, 0.2, 0.4, 0.6, 0.8, 1.0 };
        private static readonly double[] Combining = { 0.04, 0.17, 0.3, 0.41, 0.51, 0.6 };
        private static readonly double[] Dividing = { 0.0, 0.0, 0.04, 0.12, 0.25, 0.4 };

        public bool AreaLimited { get; set; }
        public MillerChartExtrapolationType ExtrapolationMethod { get; set; }

        protected override double KFactor() => SinglePhaseFlow.Interpolate(FlowRatio, Q, base.Combining ? Combining : Dividing);
    }

    /// <summary>Miller's charts for the branch (see MillerMainMainDPCorrelation).</summary>
    public class MillerMainSideDPCorrelation : TeePressureDropCorrelation
    {
        private static readonly double[] Q = { 0, 0.2, 0.4, 0.6, 0.8, 1.0 };
        private static readonly double[] Combining = { -0.92, -0.38, 0.1, 0.47, 0.72, 0.92 };
        private static readonly double[] Dividing = { 0.95, 0.88, 0.89, 0.95, 1.1, 1.28 };

        public bool AreaLimited { get; set; }
        public MillerChartExtrapolationType ExtrapolationMethod { get; set; }

        protected override double KFactor()
        {
            double q = FlowRatio, psi = AreaLimited ? Math.Max(0.2, AreaRatio) : AreaRatio;
            double turning = 1 - Math.Cos(HTFSUtility.DegreesToRads(SideAngle));
            return SinglePhaseFlow.Interpolate(q, Q, base.Combining ? Combining : Dividing) * turning + q * q * (1 / (psi * psi) - 1);
        }
    }

    /// <summary>
    /// Gardel's formulas for the run (Idelchik's statement): combining 0.03 (1 - q)^2 - q^2 (1 + 1.62 (cos a / psi - 1)
    /// - 0.38 (1 - psi)) + (2 - psi) q (1 - q); dividing 0.03 (1 - q)^2 + 0.35 q^2 - 0.2 q (1 - q).
    /// </summary>
    public class GardelMainMainDPCorrelation : TeePressureDropCorrelation
    {
        protected override double KFactor()
        {
            double q = FlowRatio, psi = AreaRatio, cos = Math.Cos(HTFSUtility.DegreesToRads(SideAngle));
            return Combining ? 0.03 * (1 - q) * (1 - q) - q * q * (1 + 1.62 * (cos / psi - 1) - 0.38 * (1 - psi)) + (2 - psi) * q * (1 - q)
                             : 0.03 * (1 - q) * (1 - q) + 0.35 * q * q - 0.2 * q * (1 - q);
        }
    }

    /// <summary>
    /// Gardel's formulas for the branch: combining -0.92 (1 - q)^2 - q^2 (1.2 (cos a / psi - 1) + 0.8 (1 - 1/psi^2)
    /// - (1 - psi) cos a / psi) + (2 - psi) q (1 - q); dividing 0.95 (1 - q)^2 + q^2 (1.3 cot(a/2) - 0.3 + (0.4 - 0.1 psi) / psi^2)
    /// + 0.4 q (1 - q)(1 + 1/psi) cot(a/2).
    /// </summary>
    public class GardelMainSideDPCorrelation : TeePressureDropCorrelation
    {
        protected override double KFactor()
        {
            double q = FlowRatio, psi = AreaRatio, a = HTFSUtility.DegreesToRads(SideAngle), cos = Math.Cos(a), cot = 1 / Math.Tan(a / 2);
            return Combining
                ? -0.92 * (1 - q) * (1 - q) - q * q * (1.2 * (cos / psi - 1) + 0.8 * (1 - 1 / (psi * psi)) - (1 - psi) * cos / psi) + (2 - psi) * q * (1 - q)
                : 0.95 * (1 - q) * (1 - q) + q * q * (1.3 * cot - 0.3 + (0.4 - 0.1 * psi) / (psi * psi)) + 0.4 * q * (1 - q) * (1 + 1 / psi) * cot;
        }
    }

    /// <summary>
    /// The partial-flow method for the run: the leg loses the velocity head of its own flow through its share of the body
    /// area (the area in proportion to its flow), which is the combined flow's velocity head.
    /// </summary>
    public class SimpleMainMainDPCorrelation : TeePressureDropCorrelation
    {
        protected override double KFactor() => 1.0;
    }

    /// <summary>The partial-flow method for the branch (see SimpleMainMainDPCorrelation).</summary>
    public class SimpleMainSideDPCorrelation : TeePressureDropCorrelation
    {
        protected override double KFactor() => 1.0;
    }
}
