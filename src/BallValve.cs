/*
 * Models a ball valve: it keeps an open angle and a blind angle, turns a partly open ball into an
 * equivalent throat diameter, checks the angles against the chosen method, and supplies K factors
 * and friction correlations for the HTFS, Crane, Crane-HTFS and total-pressure methods. Every
 * constructor and both angle setters recompute equivThroatDiam, so it always follows the current
 * angles and throatDiam. CheckGeometry validates the valve's own angles first and then hands over
 * to the base check.
 */
using System;
using BelneLia.Components.Utilities;
using BelneLia.Hydraulics.PropertyUtilities;
using BelneLia.Hydraulics.FluidFlow;
using BelneLia.Hydraulics.FluidFlowInterfaceAndEnum;
using BelneLia.Hydraulics.CraneMethodLib;
using BelneLia.Hydraulics.HTFSMethodLib;
using BelneLia.Hydraulics.Utilities;

namespace BelneLia.Hydraulics.PipeFittingServer
{
    using AHResources;

    /// <summary>
    /// The Class of BallValve.It inherits from the Valve Class.
    /// It implement the IBallValve Interface
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class BallValve : Valve, IBallValve
    {
        /// <summary>
        /// Open angle in degrees; 90 means fully open, and only at exactly 90 is the equivalent
        /// throat diameter equal to throatDiam.
        /// </summary>
        private double openAngle;
        /// <summary>
        /// Blind angle in degrees; CheckGeometry requires it to lie between 5 and 45, and the open
        /// angle under HTFS may not fall below it.
        /// </summary>
        private double blindAngle;

        /// <summary> Default constructor </summary>
        public BallValve()
        {
            InitialiseBallValve();
        }

        public BallValve(double Diameter, IFlowStream StreamIn, IFlowStream StreamOut)
            : base(Diameter, StreamIn, StreamOut)
        {
            InitialiseBallValve();
        }

        public BallValve(double Diameter, double ThroatDiam, double InletAngle, IFlowStream StreamIn, IFlowStream StreamOut)
            : base(Diameter, ThroatDiam, InletAngle, StreamIn, StreamOut)
        {
            InitialiseBallValve();
        }

        public BallValve(double Diameter, double ThroatDiam, double InletAngle, double OpenAngle, IFlowStream StreamIn, IFlowStream StreamOut)
            : base(Diameter, ThroatDiam, InletAngle, StreamIn, StreamOut)
        {
            // Defaults run first and set openAngle to 90, so after the open angle is overwritten
            // the equivalent diameter must be recomputed; blindAngle stays at its default of 10.
            this.InitialiseBallValve();
            this.openAngle = OpenAngle;

            this.equivThroatDiam = this.calculateEquivalentThroatDiameter();
        }

        #region "public properties"

        /// <summary> Gets or sets the open angle for the ball valve </summary>
        public double OpenAngle { get { return openAngle; } set { openAngle = value; equivThroatDiam = calculateEquivalentThroatDiameter(); } }

        /// <summary> Gets or sets the blind angle, 10 degree default. </summary>
        public double BlindAngle { get { return blindAngle; } set { blindAngle = value; equivThroatDiam = calculateEquivalentThroatDiameter(); } }


        #endregion


        #region "private methods"

        private void InitialiseBallValve()
        {

            // Fully open with a 10 degree blind angle, so the equivalent diameter starts equal to
            // throatDiam.
            this.openAngle = 90;
            this.blindAngle = 10;
            this.equivThroatDiam = this.calculateEquivalentThroatDiameter();
        }


        #endregion

        #region "Protected methods"

        protected override bool CheckGeometry()
        {

            var ok = true;
            var openAngleDefaulted = false;

            // In the two sizing modes with sizingWithDefault, the open angle is forced to 90 with
            // a warning and the open-angle range checks below are skipped.
            if (this.calculationMode == CalculationMode.SizingMode || this.calculationMode == CalculationMode.SizingFactorMode)
            {
                if (sizingWithDefault)
                {
                    if (openAngle != 90)
                    {
                        openAngle = 90;
                        LogMessage(MessageLogType.Warning, Resources.OpeningAngleSetTo90);
                    }
                    openAngleDefaulted = true;
                }
            }

            if (!openAngleDefaulted)
            {
                // Only the HTFS method accepts a partly open valve, with blindAngle <= openAngle
                // <= 90; every other method throws unless the valve is fully open.
                if (methodType == MethodType.HTFSMethod)
                {

                    if (openAngle < blindAngle || openAngle > 90)
                    {
                        LogStatus("ValveBadOpenAngleBlindRange", StatusType.HdrError);
                        LogMessage(MessageLogType.Critical, Resources.OpeningAngleNotBetweenBlindAnd90);
                        throw new Exception(Resources.OpeningAngleNotBetweenBlindAnd90B);
                    }

                }
                else
                {
                    if (openAngle != 90)
                    {
                        LogStatus("ValvePartiallyOpenUnsupported", StatusType.HdrError);
                        LogMessage(MessageLogType.Critical, Resources.PartiallyOpenedNotSupported);
                        throw new Exception(Resources.PartiallyOpenedNotSupportedBall);
                    }
                }
            }


            // The blind angle range is enforced for every method, even when the open angle was
            // defaulted.
            if (ok)
                if (blindAngle < 5 || blindAngle > 45)
                {
                    LogStatus("ValveBadBlindAngleRange", StatusType.HdrError);
                    LogMessage(MessageLogType.Critical, Resources.BlindAngleNotBetween5And45);
                    throw new Exception(Resources.BlindAngleNotBetween5And45B);
                }
            if (ok)
            {
                ok = base.CheckGeometry();
            }

            return ok;
        }


        /// <summary>
        /// Single phase uses the viscosity of phase ID 1; several phases without vapour use the
        /// combined liquid viscosity; gas-liquid flow multiplies the liquid-based K by a two-phase
        /// multiplier from liquid density, gas density and gas mass fraction.
        /// </summary>
        protected override double calculateKFactorWithHTFSMethod(IFlowStream stream0, double MassFlux)
        {
            double k;
            if (stream0.NumberOfPhases < 2)
                k = SinglePhaseFlow.KFactorForBallValve(Ports[0].Diameter.Value, throatDiam, MassFlux, openAngle, blindAngle, stream0.GetPhaseByID(1).Viscosity.Value);
            else if (stream0.GetPhaseByType(PhaseType.VaporOrGas) == null)
            {
                k = SinglePhaseFlow.KFactorForBallValve(Ports[0].Diameter.Value, throatDiam, MassFlux, openAngle, blindAngle, stream0.CombinedLiquidPhase.Viscosity.Value);

            }
            else
            {
                var singleK = SinglePhaseFlow.KFactorForBallValve(Ports[0].Diameter.Value, throatDiam, MassFlux, openAngle, blindAngle, stream0.CombinedLiquidPhase.Viscosity.Value);

                var multiplier = TwoPhaseFlow.ValvePlateMultiplier(stream0.CombinedLiquidPhase.Density.Value, stream0.GetPhaseByType(PhaseType.VaporOrGas).Density.Value, stream0.GetPhaseByType(PhaseType.VaporOrGas).MassFraction.Value);

                k = singleK * multiplier;
            }
            return k;

        }

        protected override double calculateKFactorWithCraneMethod()
        {
            // ft is the turbulent-zone friction factor for the port diameter, and K1 is three
            // times it; for example, ft 0.018 gives K1 0.054.
            var ft = Crane.FrictionFactorInTurbulenceZone(Ports[0].Diameter.Value);
            var ftOverft1 = 3;

            var K1 = ftOverft1 * ft;

            double K;
            // A full bore with diameterRatio 1 uses K1 directly; a reduced bore uses formula 5 for
            // inlet angles below 45 degrees and formula 6 otherwise.
            if (diameterRatio == 1)
                K = K1;
            else if (inletAngle < 45)
                K = Crane.KFactorFormula5(diameterRatio, K1, inletAngle);
            else
                K = Crane.KFactorFormula6(diameterRatio, K1, inletAngle);

            return K;
        }

        public override double calculateEquivalentThroatDiameter()
        {
            // An exact comparison, so any open angle other than 90 takes the geometric path.
            if (openAngle == 90)
                return throatDiam;

            // Throat radius is r = throatDiam/2; b is the central angle of a circular segment, h
            // its chord distance from the centre, and Ah = 0.5*b*r^2 - h*sqrt(r^2-h^2) is sector
            // minus triangle. Example: throatDiam 0.1, blind 10, open 50 gives A about 0.0204, b
            // about 1.874 rad, h about 0.0403, Ah about 0.00115.
            var A = 0.5 * throatDiam / Math.Sin(HTFSUtility.DegreesToRads(0.5 * (90 - blindAngle))) * Math.Sin(HTFSUtility.DegreesToRads(0.5 * (openAngle - blindAngle))) * Math.Cos(HTFSUtility.DegreesToRads(90 - openAngle));

            var b = 4 * Math.Asin(Math.Sqrt(A / throatDiam));
            var h = A / Math.Tan(0.25 * b);

            var Ah = 0.5 * b * Math.Pow(0.5 * throatDiam, 2) - h * Math.Sqrt(Math.Pow(0.5 * throatDiam, 2) - (h * h));

            // Two segments make up the open area, and it is turned into the diameter of a circle
            // of that area; the example gives A1 about 0.0023 and a diameter of about 0.054.
            var A1 = 2 * Ah;

            return Math.Sqrt((4 * A1) / Math.PI);
        }

        /// <summary>
        /// HTFS pairs HTFS hold-up with HTFS friction, Crane-HTFS pairs HTFS hold-up with Crane
        /// friction, Crane uses homogeneous hold-up, and total pressure uses a user friction factor
        /// of 0 with no hold-up; any other method returns null.
        /// </summary>
        public override ICorrelationManager CreateCorrelation(MethodType lMethod, IFlowStream stream)
        {
            ICorrelationManager correlation = null;
            ILiquidHoldUpCorrelation hu = null;
            if (lMethod == MethodType.HTFSMethod)
            {
                hu = new HTFSLiquidHoldUpCorrelation(stream, PipeDiameter, 0.0, 0.0, HTFSLiquidHoldUpCorrelation.FittingType.Valve);
                correlation = new BallValveHTFSFrictionCorrelation(stream, PipeDiameter, ThroatDiameter, InletAngle, OpenAngle, BlindAngle, hu);

            }
            else if (lMethod == MethodType.Crane_HTFSMethod)
            {
                hu = new HTFSLiquidHoldUpCorrelation(stream, PipeDiameter, 0.0, 0.0, HTFSLiquidHoldUpCorrelation.FittingType.Valve);
                correlation = new BallValveCraneFrictionCorrelation(stream, PipeDiameter, ThroatDiameter, InletAngle, OpenAngle, BlindAngle, hu);

            }
            else if (lMethod == MethodType.CraneMethod)
            {
                hu = new HomogeneousLiquidHoldUpCorrelation(stream, PipeDiameter, 0.0, 0.0);
                correlation = new BallValveCraneFrictionCorrelation(stream, PipeDiameter, ThroatDiameter, InletAngle, OpenAngle, BlindAngle, hu);
            }
            else if (lMethod == MethodType.TotalPressureMethod)
            {
                correlation = new UserFrictionFactorCorrelation(stream, 0, PipeDiameter, PipeDiameter);

            }


            return correlation;
        }

        #endregion


        #region "Public methods"

        /// <summary>
        /// Returns the localised fitting name from resources.
        /// </summary>
        public override string ToString()
        {
            return Resources.FittingBallValve;
        }

        #endregion
    }
}
