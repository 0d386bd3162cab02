using System;
using BelneLia.Hydraulics.CraneMethodLib;
using BelneLia.Hydraulics.FluidFlowInterfaceAndEnum;
using BelneLia.Hydraulics.HTFSMethodLib;
using BelneLia.Hydraulics.PropertyUtilities;

namespace BelneLia.Hydraulics.FluidFlow
{
    /// <summary>
    /// The frictional loss of a fitting, Pa, for the solver's length 1, from its K on a reference diameter. The HTFS forms
    /// take the all-liquid loss K G^2 / (2 rho_l) times the fitting's HTFS two-phase multiplier; the Crane forms take
    /// K G^2 v / 2 with the two-phase momentum volume v = x^2 / (a rho_g) + (1 - x)^2 / ((1 - a) rho_l), a the void of
    /// the hold-up correlation given (the homogeneous volume when it has no slip).
    /// </summary>
    public abstract class FittingFrictionCorrelation : ICorrelationManager
    {
        private readonly ILiquidHoldUpCorrelation holdUp;

        /// <param name="referenceDiameter">The diameter the K refers to.</param>
        protected FittingFrictionCorrelation(double referenceDiameter, ILiquidHoldUpCorrelation holdUp)
        {
            ReferenceDiameter = referenceDiameter;
            // A null hold-up falls back to the homogeneous correlation.
            this.holdUp = holdUp ?? new HomogeneousLiquidHoldUpCorrelation();
        }

        protected double ReferenceDiameter { get; private set; }

        /// <summary>The fitting's loss, Pa, at the mass flux on the reference diameter.</summary>
        protected abstract double Loss(IFlowStream stream, double massFlux);

        public virtual double FrictionalPressureGradient(IFlowStream stream, double massFlux, double diameter)
        {
            // The flux on the given diameter is moved to the reference diameter by the area ratio:
            // flow on 0.1 m with a 0.05 m reference gives 4 times the flux.
            return Loss(stream, massFlux * HTFSUtility.Square(diameter / ReferenceDiameter));
        }

        public double LiquidHoldUp(IFlowStream stream, double massFlux, double diameter)
        {
            return holdUp.LiquidHoldUp(stream, massFlux * HTFSUtility.Square(diameter / ReferenceDiameter), ReferenceDiameter, 0);
        }

        /// <summary>Viscosity for a K: the fluid's, or the liquid's in two phases.</summary>
        protected static double Viscosity(IFlowStream stream)
        {
            // A single phase is read from phase ID 1, two phases from the combined liquid.
            return stream.NumberOfPhases < 2 ? stream.GetPhaseByID(1).Viscosity.Value : stream.CombinedLiquidPhase.Viscosity.Value;
        }

        /// <summary>The HTFS loss: K G^2 / (2 rho) in one phase, K G^2 / (2 rho_l) times the multiplier in two.</summary>
        protected static double HtfsLoss(IFlowStream stream, double kFactor, double massFlux, Func<IPhase, IPhase, double> multiplier)
        {
            IPhase gas = stream.GetPhaseByType(PhaseType.Vapour), liquid = stream.CombinedLiquidPhase;
            // If either the gas or the liquid is missing, the loss is single phase on the density
            // of phase ID 1 and the multiplier is never called.
            if (gas == null || liquid == null)
                return 0.5 * kFactor * massFlux * massFlux / stream.GetPhaseByID(1).Density.Value;
            return 0.5 * kFactor * massFlux * massFlux / liquid.Density.Value * multiplier(liquid, gas);
        }

        /// <summary>The Crane loss, K G^2 v / 2 with the momentum volume of the hold-up.</summary>
        protected double CraneLoss(IFlowStream stream, double kFactor, double massFlux)
        {
            IPhase gas = stream.GetPhaseByType(PhaseType.Vapour), liquid = stream.CombinedLiquidPhase;
            // The homogeneous volume is kept unless both phases exist and the void lies strictly
            // between 0 and 1; this avoids dividing by a zero phase fraction.
            double v = 1 / HTFSUtility.CalculateEquivalentDensity(stream, massFlux, 0);
            if (gas != null && liquid != null)
            {
                double x = gas.MassFraction.Value, a = 1 - LiquidHoldUp(stream, massFlux, ReferenceDiameter);
                // As an example, x 0.1, a 0.5, rho_g 10 and rho_l 1000 give v = 0.002 + 0.00162 =
                // 0.00362 m3/kg.
                if (a > 0 && a < 1) v = x * x / (a * gas.Density.Value) + (1 - x) * (1 - x) / ((1 - a) * liquid.Density.Value);
            }
            return 0.5 * kFactor * massFlux * massFlux * v;
        }

        /// <summary>Chisholm's plate multiplier for valves and throttles.</summary>
        protected static double PlateMultiplier(IPhase liquid, IPhase gas)
        {
            return TwoPhaseFlow.ValvePlateMultiplier(liquid.Density.Value, gas.Density.Value, gas.MassFraction.Value);
        }

        /// <summary>Crane's K of a valve of full-bore K1 = n fT with a reduced port (formulas 5 to 7).</summary>
        protected static double CraneValveK(double pipeDiameter, double throatDiameter, double inletAngle, double ftMultiple, bool globe)
        {
            // Full-bore K1 = n fT. A beta of 1 or above returns K1 unchanged; otherwise globe
            // valves use formula 7, and other valves use formula 5 below 45 degrees and formula 6
            // from 45.
            double k1 = ftMultiple * Crane.FrictionFactorInTurbulenceZone(pipeDiameter), beta = throatDiameter / pipeDiameter;
            if (beta >= 1) return k1;
            if (globe) return Crane.KFactorFormula7(beta, k1, inletAngle);
            return inletAngle < 45 ? Crane.KFactorFormula5(beta, k1, inletAngle) : Crane.KFactorFormula6(beta, k1, inletAngle);
        }
    }

    #region Valves
    /// <summary>Ball valve, HTFS: SinglePhaseFlow.KFactorForBallValve with Chisholm's plate multiplier.</summary>
    public class BallValveHTFSFrictionCorrelation : FittingFrictionCorrelation
    {
        private readonly double throat, openAngle, blindAngle;
        public BallValveHTFSFrictionCorrelation(IFlowStream stream, double pipeDiameter, double throatDiameter, double inletAngle, double openAngle, double blindAngle, ILiquidHoldUpCorrelation holdUp)
            : base(pipeDiameter, holdUp) { throat = throatDiameter; this.openAngle = openAngle; this.blindAngle = blindAngle; }
        protected override double Loss(IFlowStream stream, double g) =>
            HtfsLoss(stream, SinglePhaseFlow.KFactorForBallValve(ReferenceDiameter, throat, g, openAngle, blindAngle, Viscosity(stream)), g, PlateMultiplier);
    }

    /// <summary>Ball valve, Crane: 3 fT, reduced ports by formulas 5 and 6.</summary>
    public class BallValveCraneFrictionCorrelation : FittingFrictionCorrelation
    {
        private readonly double k;
        public BallValveCraneFrictionCorrelation(IFlowStream stream, double pipeDiameter, double throatDiameter, double inletAngle, double openAngle, double blindAngle, ILiquidHoldUpCorrelation holdUp)
            : base(pipeDiameter, holdUp) { k = CraneValveK(pipeDiameter, throatDiameter, inletAngle, 3, false); }
        protected override double Loss(IFlowStream stream, double g) => CraneLoss(stream, k, g);
    }

    /// <summary>Butterfly valve, HTFS: SinglePhaseFlow.KFactorForButterflyValve of the disc, with Chisholm's plate multiplier.</summary>
    public class ButterflyValveHTFSFrictionCorrelation : FittingFrictionCorrelation
    {
        private readonly double openAngle, disc;
        /// <summary>
        /// The disc diameter is the given ratio times the pipe diameter.
        /// </summary>
        public ButterflyValveHTFSFrictionCorrelation(IFlowStream stream, double pipeDiameter, double inletAngle, double openAngle, double discToPipeDiameterRatio, ILiquidHoldUpCorrelation holdUp)
            : base(pipeDiameter, holdUp) { this.openAngle = openAngle; disc = discToPipeDiameterRatio * pipeDiameter; }
        protected override double Loss(IFlowStream stream, double g) =>
            HtfsLoss(stream, SinglePhaseFlow.KFactorForButterflyValve(ReferenceDiameter, disc, g, openAngle, Viscosity(stream)), g, PlateMultiplier);
    }

    /// <summary>Butterfly valve, Crane: 45 fT up to 8 in, 35 fT up to 14 in, 25 fT above (bores below the 8 and 14 in outside diameters).</summary>
    public class ButterflyValveCraneFrictionCorrelation : FittingFrictionCorrelation
    {
        private readonly double k;
        public ButterflyValveCraneFrictionCorrelation(IFlowStream stream, double pipeDiameter, double inletAngle, double openAngle, double discToPipeDiameterRatio, ILiquidHoldUpCorrelation holdUp)
            : base(pipeDiameter, holdUp)
        {
            // The thresholds are in metres; the size class sets the multiple of fT.
            k = (pipeDiameter < 0.2191 ? 45 : pipeDiameter < 0.3556 ? 35 : 25) * Crane.FrictionFactorInTurbulenceZone(pipeDiameter);
        }
        protected override double Loss(IFlowStream stream, double g) => CraneLoss(stream, k, g);
    }

    /// <summary>Gate valve, HTFS: SinglePhaseFlow.KFactorForGateValve with Chisholm's plate multiplier.</summary>
    public class GateValveHTFSFrictionCorrelation : FittingFrictionCorrelation
    {
        private readonly double throat, openness;
        public GateValveHTFSFrictionCorrelation(IFlowStream stream, double pipeDiameter, double throatDiameter, double inletAngle, double openness, ILiquidHoldUpCorrelation holdUp)
            : base(pipeDiameter, holdUp) { throat = throatDiameter; this.openness = openness; }
        protected override double Loss(IFlowStream stream, double g) =>
            HtfsLoss(stream, SinglePhaseFlow.KFactorForGateValve(ReferenceDiameter, throat, g, openness, Viscosity(stream)), g, PlateMultiplier);
    }

    /// <summary>Gate valve, Crane: 8 fT, reduced ports by formulas 5 and 6.</summary>
    public class GateValveCraneFrictionCorrelation : FittingFrictionCorrelation
    {
        private readonly double k;
        public GateValveCraneFrictionCorrelation(IFlowStream stream, double pipeDiameter, double throatDiameter, double inletAngle, double openness, ILiquidHoldUpCorrelation holdUp)
            : base(pipeDiameter, holdUp) { k = CraneValveK(pipeDiameter, throatDiameter, inletAngle, 8, false); }
        protected override double Loss(IFlowStream stream, double g) => CraneLoss(stream, k, g);
    }

    /// <summary>Globe valve, HTFS: SinglePhaseFlow.KFactorForGlobeValve with Chisholm's plate multiplier.</summary>
    public class GlobeValveHTFSFrictionCorrelation : FittingFrictionCorrelation
    {
        private readonly double throat, openness;
        public GlobeValveHTFSFrictionCorrelation(IFlowStream stream, double pipeDiameter, double throatDiameter, double inletAngle, double openness, ILiquidHoldUpCorrelation holdUp)
            : base(pipeDiameter, holdUp) { throat = throatDiameter; this.openness = openness; }
        protected override double Loss(IFlowStream stream, double g) =>
            HtfsLoss(stream, SinglePhaseFlow.KFactorForGlobeValve(ReferenceDiameter, throat, g, openness, Viscosity(stream)), g, PlateMultiplier);
    }

    /// <summary>Globe valve, Crane: 340 fT, a reduced seat by formula 7.</summary>
    public class GlobeValveCraneFrictionCorrelation : FittingFrictionCorrelation
    {
        private readonly double k;
        public GlobeValveCraneFrictionCorrelation(IFlowStream stream, double pipeDiameter, double throatDiameter, double inletAngle, double openness, ILiquidHoldUpCorrelation holdUp)
            : base(pipeDiameter, holdUp) { k = CraneValveK(pipeDiameter, throatDiameter, inletAngle, 340, true); }
        protected override double Loss(IFlowStream stream, double g) => CraneLoss(stream, k, g);
    }
    #endregion

    #region Bends
    /// <summary>
    /// A bend's loss spread over its equivalent length K D / f (IEquivalentLengthCorrelation), so that the solver's
    /// gradient times that length is the loss.
    /// </summary>
    public abstract class BendFrictionCorrelation : FittingFrictionCorrelation, IEquivalentLengthCorrelation
    {
        private readonly IFlowStream stream;

        protected BendFrictionCorrelation(IFlowStream stream, double diameter, ILiquidHoldUpCorrelation holdUp) : base(diameter, holdUp)
        {
            this.stream = stream;
        }

        /// <summary>K and the Darcy friction factor at the mass flux.</summary>
        protected abstract void KAndFrictionFactor(IFlowStream stream, double massFlux, out double k, out double f);

        /// <summary>The equivalent length K D / f at the constructor's stream, m.</summary>
        public double CalculateEquivalentLength()
        {
            // The equivalent length always uses the flow of the stream given to the constructor,
            // not the stream passed to the gradient.
            double g = Math.Abs(stream.MassFlowrate.Value) / HTFSUtility.FlowArea(ReferenceDiameter), k, f;
            KAndFrictionFactor(stream, g, out k, out f);
            // For example K 0.3, D 0.1 m and f 0.02 give 1.5 m.
            return k * ReferenceDiameter / f;
        }

        public override double FrictionalPressureGradient(IFlowStream stream, double massFlux, double diameter)
        {
            // The whole loss is divided by the equivalent length, so the solver's gradient times
            // that length gives back the loss.
            return base.FrictionalPressureGradient(stream, massFlux, diameter) / CalculateEquivalentLength();
        }
    }

    /// <summary>Circular bend, HTFS: Idelchik's K; two phases through HTFSUtility's bend gradient (Chisholm's bend B).</summary>
    public class CircularBendHTFSFrictionCorrelation : BendFrictionCorrelation
    {
        private readonly double radius, angle, roughness;
        public CircularBendHTFSFrictionCorrelation(IFlowStream stream, double diameter, double radius, double angle, double roughness, ILiquidHoldUpCorrelation holdUp)
            : base(stream, diameter, holdUp) { this.radius = radius; this.angle = angle; this.roughness = roughness; }

        protected override void KAndFrictionFactor(IFlowStream stream, double g, out double k, out double f)
        {
            double mu = Viscosity(stream);
            k = SinglePhaseFlow.KFactorForCircularBend(ReferenceDiameter, g, roughness, radius, angle, mu);
            // The friction factor uses the relative roughness on the reference diameter.
            f = SinglePhaseFlow.FrictionFactor(SinglePhaseFlow.ReynoldsNumber(g, ReferenceDiameter, mu), roughness / ReferenceDiameter);
        }

        protected override double Loss(IFlowStream stream, double g)
        {
            double k, f;
            KAndFrictionFactor(stream, g, out k, out f);
            // the Fanning gradient over the equivalent length K D / (4 f_F) is the whole loss
            return HTFSUtility.CalculateFrictionalPressureGradientInBend(stream, ReferenceDiameter, g, f / 4, k, radius) * k * ReferenceDiameter / f;
        }
    }

    /// <summary>Circular bend, Crane: KFactorForPipeBend on fT.</summary>
    public class CircularBendCraneFrictionCorrelation : BendFrictionCorrelation
    {
        private readonly double radius, angle;
        public CircularBendCraneFrictionCorrelation(IFlowStream stream, double diameter, double radius, double angle, double roughness, ILiquidHoldUpCorrelation holdUp)
            : base(stream, diameter, holdUp) { this.radius = radius; this.angle = angle; }

        protected override void KAndFrictionFactor(IFlowStream stream, double g, out double k, out double f)
        {
            k = Crane.KFactorForPipeBend(ReferenceDiameter, radius, angle);
            f = Crane.FrictionFactorInTurbulenceZone(ReferenceDiameter);
        }

        protected override double Loss(IFlowStream stream, double g) => CraneLoss(stream, Crane.KFactorForPipeBend(ReferenceDiameter, radius, angle), g);
    }

    /// <summary>Guide vanes cut a sharp elbow's loss to about a third (Idelchik 6-31: 0.4 with thin vanes against 1.2).</summary>
    internal static class GuideVanes
    {
        /// <summary>
        /// Any number of vanes above zero gives the same third; zero or fewer leaves K unchanged.
        /// </summary>
        internal static double Factor(int numberOfGuideVanes) => numberOfGuideVanes > 0 ? 1.0 / 3 : 1.0;
    }

    /// <summary>Mitre bend, HTFS: SinglePhaseFlow.KFactorForMitreBend, guide vanes, homogeneous two-phase multiplier.</summary>
    public class MitreBendHTFSFrictionCorrelation : BendFrictionCorrelation
    {
        private readonly double radius, angle;
        private readonly int cuts, vanes;
        public MitreBendHTFSFrictionCorrelation(IFlowStream stream, double diameter, double radius, double angle, int numberOfCuts, int numberOfGuideVanes, ILiquidHoldUpCorrelation holdUp)
            : base(stream, diameter, holdUp) { this.radius = radius; this.angle = angle; cuts = numberOfCuts; vanes = numberOfGuideVanes; }

        protected override void KAndFrictionFactor(IFlowStream stream, double g, out double k, out double f)
        {
            double mu = Viscosity(stream);
            k = SinglePhaseFlow.KFactorForMitreBend(ReferenceDiameter, radius, cuts, g, angle, mu) * GuideVanes.Factor(vanes);
            // A relative roughness of 0 gives the smooth-pipe friction factor.
            f = SinglePhaseFlow.FrictionFactor(SinglePhaseFlow.ReynoldsNumber(g, ReferenceDiameter, mu), 0);
        }

        protected override double Loss(IFlowStream stream, double g)
        {
            double k, f;
            KAndFrictionFactor(stream, g, out k, out f);
            return HtfsLoss(stream, k, g, (l, v) => TwoPhaseFlow.MultiplierOfMartinelliAtL0(l.Density.Value, v.Density.Value, v.MassFraction.Value));
        }
    }

    /// <summary>Mitre bend, Crane: each of the cuts turns angle / cuts (KFactorForMitreBend), guide vanes.</summary>
    public class MitreBendCraneFrictionCorrelation : BendFrictionCorrelation
    {
        private readonly double k;
        public MitreBendCraneFrictionCorrelation(IFlowStream stream, double diameter, double radius, double angle, int numberOfCuts, int numberOfGuideVanes, ILiquidHoldUpCorrelation holdUp)
            : base(stream, diameter, holdUp)
        {
            // A cut count below 1 is treated as 1. Each cut turns angle / n, so 90 degrees in 3
            // cuts is 3 times the K of a 30 degree mitre.
            int n = Math.Max(1, numberOfCuts);
            k = n * Crane.KFactorForMitreBend(diameter, angle / n) * GuideVanes.Factor(numberOfGuideVanes);
        }

        protected override void KAndFrictionFactor(IFlowStream stream, double g, out double k, out double f)
        {
            k = this.k;
            f = Crane.FrictionFactorInTurbulenceZone(ReferenceDiameter);
        }

        protected override double Loss(IFlowStream stream, double g) => CraneLoss(stream, k, g);
    }
    #endregion

    #region Swages
    /// <summary>
    /// Contraction, HTFS: sudden at 180 degrees, gradual below (Idelchik), on the small end's velocity, with the
    /// homogeneous multiplier on the all-liquid loss.
    /// </summary>
    public class ContractionHTFSFrictionCorrelation : FittingFrictionCorrelation
    {
        private readonly double beta, angle;
        public ContractionHTFSFrictionCorrelation(IFlowStream stream, double upstreamDiameter, double downstreamDiameter, double angle, ILiquidHoldUpCorrelation holdUp)
            : base(upstreamDiameter, holdUp) { beta = downstreamDiameter / upstreamDiameter; this.angle = angle; }
        protected override double Loss(IFlowStream stream, double g)
        {
            double k = angle >= 180 ? SinglePhaseFlow.KFactorForSuddenContraction(beta) : SinglePhaseFlow.KFactorForGradualContraction(beta, angle);
            // The reference is the large upstream end, so dividing the flux by beta^2 puts the
            // HTFS K on the small end's velocity: at beta 0.5 the flux is 4 g.
            return HtfsLoss(stream, k, g / (beta * beta), (l, v) => TwoPhaseFlow.MultiplierOfMartinelliAtL0(l.Density.Value, v.Density.Value, v.MassFraction.Value));
        }
    }

    /// <summary>Contraction, Crane: formula 1 to 45 degrees, formula 2 above, on the large end's velocity.</summary>
    public class ContractionCraneFrictionCorrelation : FittingFrictionCorrelation
    {
        private readonly double k;
        public ContractionCraneFrictionCorrelation(IFlowStream stream, double upstreamDiameter, double downstreamDiameter, double angle, ILiquidHoldUpCorrelation holdUp)
            : base(upstreamDiameter, holdUp)
        {
            double beta = downstreamDiameter / upstreamDiameter;
            // The Crane forms take the large end's velocity, so the flux is used unscaled.
            k = angle <= 45 ? Crane.KFactorFormula1(beta, 0, angle) : Crane.KFactorFormula2(beta, 0, angle);
        }
        protected override double Loss(IFlowStream stream, double g) => CraneLoss(stream, k, g);
    }

    /// <summary>
    /// Enlargement, HTFS: sudden (Borda-Carnot) at 180 degrees, gradual below (Idelchik), on the small end's velocity,
    /// with the separated-flow enlargement multiplier on the all-liquid loss.
    /// </summary>
    public class EnlargementHTFSFrictionCorrelation : FittingFrictionCorrelation
    {
        private readonly double beta, angle;
        /// <summary>
        /// Here beta is upstream over downstream, below 1 for an enlargement, and the reference is
        /// the small upstream end.
        /// </summary>
        public EnlargementHTFSFrictionCorrelation(IFlowStream stream, double upstreamDiameter, double downstreamDiameter, double angle, ILiquidHoldUpCorrelation holdUp)
            : base(upstreamDiameter, holdUp) { beta = upstreamDiameter / downstreamDiameter; this.angle = angle; }
        protected override double Loss(IFlowStream stream, double g)
        {
            double k = angle >= 180 ? SinglePhaseFlow.KFactorForSuddenEnlargement(beta) : SinglePhaseFlow.KFactorForGradualEnlargement(beta, angle);
            return HtfsLoss(stream, k, g, (l, v) => TwoPhaseFlow.EnlargementTPMultiplier(l.Density.Value, v.Density.Value,
                l.Viscosity.Value, v.Viscosity.Value, v.MassFraction.Value, g, 0));
        }
    }

    /// <summary>Enlargement, Crane: formula 3 to 45 degrees, formula 4 above, on the large end's velocity.</summary>
    public class EnlargementCraneFrictionCorrelation : FittingFrictionCorrelation
    {
        private readonly double k, beta;
        public EnlargementCraneFrictionCorrelation(IFlowStream stream, double upstreamDiameter, double downstreamDiameter, double angle, ILiquidHoldUpCorrelation holdUp)
            : base(upstreamDiameter, holdUp)
        {
            beta = upstreamDiameter / downstreamDiameter;
            k = angle <= 45 ? Crane.KFactorFormula3(beta, 0, angle) : Crane.KFactorFormula4(beta, 0, angle);
        }
        /// <summary>
        /// Multiplying by beta^2 moves the small end's flux to the large end: at beta 0.5 the flux
        /// is g / 4.
        /// </summary>
        protected override double Loss(IFlowStream stream, double g) => CraneLoss(stream, k, g * beta * beta);
    }
    #endregion

    #region Orifice
    /// <summary>Orifice, HTFS: Idelchik's thick-edged orifice on the pipe velocity, with Chisholm's plate multiplier.</summary>
    public class OrificeHTFSFrictionCorrelation : FittingFrictionCorrelation
    {
        private readonly double throat, thickness;
        public OrificeHTFSFrictionCorrelation(IFlowStream stream, double pipeDiameter, double throatDiameter, double plateThickness, ILiquidHoldUpCorrelation holdUp)
            : base(pipeDiameter, holdUp) { throat = throatDiameter; thickness = plateThickness; }
        protected override double Loss(IFlowStream stream, double g) =>
            HtfsLoss(stream, SinglePhaseFlow.KFactorForOrifice(ReferenceDiameter, throat, thickness, g, Viscosity(stream)), g, PlateMultiplier);
    }

    /// <summary>Orifice, Crane: the thick-edged orifice of Crane.KFactorForOrifice on the pipe velocity.</summary>
    public class OrificeCraneFrictionCorrelation : FittingFrictionCorrelation
    {
        private readonly double k;
        public OrificeCraneFrictionCorrelation(IFlowStream stream, double pipeDiameter, double throatDiameter, double plateThickness, ILiquidHoldUpCorrelation holdUp)
            : base(pipeDiameter, holdUp) { k = Crane.KFactorForOrifice(pipeDiameter, throatDiameter, plateThickness); }
        protected override double Loss(IFlowStream stream, double g) => CraneLoss(stream, k, g);
    }
    #endregion
}
