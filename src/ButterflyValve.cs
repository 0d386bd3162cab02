using System;
using BelneLia.Hydraulics.PropertyUtilities;
using BelneLia.Hydraulics.FluidFlowInterfaceAndEnum;
using BelneLia.Components.Utilities;
using BelneLia.Hydraulics.HTFSMethodLib;
using BelneLia.Hydraulics.FluidFlow;
using BelneLia.Hydraulics.CraneMethodLib;
using AHResources = BelneLia.Hydraulics.AHResources;
using BelneLia.Hydraulics.Utilities;

namespace BelneLia.Hydraulics.PipeFittingServer
{
    ///<summary>
	///This class defines an island pipe fitting element of butteryfly valve type.
	///</summary>
    [Serializable]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ButterflyValve : Valve, IButterflyValve
    {
        /// <summary>
        /// Angles are in degrees. discToPipeDR is disc diameter over pipe diameter.
        /// </summary>
        private double openAngle, discToPipeDR;

        /// <summary>
		/// <see cref="ButterflyValve"/> class constructor.
		/// </summary>
        public ButterflyValve()
            : base()
        {
            InitialiseButterflyValve();
        }

        /// <summary>
		/// <see cref="ButterflyValve"/> class constructor, with the given 
        /// parameters as attribute variables.
		/// </summary>
        /// <param name="Diameter">Pipe diameter.</param>
        /// <param name="StreamIn">Inlet stream to the fitting.</param>
        /// <param name="StreamOut">Outlet stream from the fitting.</param>
        public ButterflyValve(double Diameter, IFlowStream StreamIn, IFlowStream StreamOut)
            : base(Diameter, StreamIn, StreamOut)
        {
            InitialiseButterflyValve();
        }

        /// <summary>
		/// <see cref="ButterflyValve"/> class constructor, with the given 
        /// diameter, disc to pipe diameter ratio, inlet stream and outlet stream as the fitting attribute variables.
		/// </summary>
        /// <param name="Diameter">Throat diameter</param>
        /// <param name="DiscToPipeDR">Ratio of disc diameter to pipe diameter.</param>
        /// <param name="StreamIn">Inlet stream to the fitting.</param>
        /// <param name="StreamOut">Outlet stream from the fitting.</param>
        public ButterflyValve(double Diameter, double DiscToPipeDR, IFlowStream StreamIn, IFlowStream StreamOut)
            : base(Diameter, Diameter * DiscToPipeDR, 0, StreamIn, StreamOut)
        {
            InitialiseButterflyValve();
            // Overrides the default ratio of 1.0 from InitialiseButterflyValve, so equivThroatDiam
            // is computed afterwards.
            discToPipeDR = DiscToPipeDR;
            equivThroatDiam = calculateEquivalentThroatDiameter();
        }

        /// <summary>
		/// <see cref="ButterflyValve"/> class constructor, with the given 
        /// diameter, disc to pipe diameter ratio, open angle, inlet stream and outlet stream as the fitting attribute variables.
		/// </summary>
        /// <param name="Diameter">Throat diameter</param>
        /// <param name="DiscToPipeDR">Ratio of disc diameter to pipe diameter.</param>
        /// <param name="OpenAngle">Open angle</param>
        /// <param name="StreamIn">Inlet stream to the fitting.</param>
        /// <param name="StreamOut">Outlet stream from the fitting.</param>
        public ButterflyValve(double Diameter, double DiscToPipeDR, double OpenAngle, IFlowStream StreamIn, IFlowStream StreamOut)
            : base(Diameter, Diameter * DiscToPipeDR, 0, StreamIn, StreamOut)
        {
            openAngle = OpenAngle;
            discToPipeDR = DiscToPipeDR;
            equivThroatDiam = calculateEquivalentThroatDiameter();
        }

        /// <summary>
		/// The open angle of the butterfly valve
		/// </summary>
        public double OpenAngle
        {
            get { return openAngle; }
            set
            {
                openAngle = value;
                equivThroatDiam = calculateEquivalentThroatDiameter();
            }
        }

        /// <summary>
		/// The ratio of the diameter of butterfly disc to the diameter of pipe.  
		/// </summary>
        public double DiscToPipeDiameterRatio
        {
            get { return discToPipeDR; }
            set
            {
                discToPipeDR = value;
                equivThroatDiam = calculateEquivalentThroatDiameter();
            }
        }

        /// <summary>
		/// Initialise some local variables for the class.
		/// </summary>
        private void InitialiseButterflyValve()
        {
            openAngle = 90.0;
            discToPipeDR = 1.0;
        }

        /// <summary>
		/// Check and set the pipe fitting's geometry.
		/// </summary>
		/// <returns>
		/// true if the geometry is correct and successfully set; otherwise, false.
		/// </returns>
        protected override bool CheckGeometry()
        {
            bool succeeded = true;
            // Unlike the ball valve, the open-angle range check still runs after sizing defaults
            // are applied; 90 always passes it. The HTFS method accepts 10 to 90, and every other
            // method accepts only exactly 90.
            if ((calculationMode == CalculationMode.SizingFactorMode) ||
                (calculationMode == CalculationMode.SizingMode))
            {
                if (sizingWithDefault)
                {
                    if (openAngle != 90.0)
                    {
                        openAngle = 90.0;
                        LogMessage(MessageLogType.Warning, AHResources.Resources.OpeningAngleSetTo90);
                    }
                }
            }

            if (methodType == MethodType.HTFSMethod)
            {
                if (openAngle < 10.0 || openAngle > 90.0)
                {
                    LogStatus("ValveBadOpenAngleRange", StatusType.HdrError);
                    LogMessage(MessageLogType.CriticalError, AHResources.Resources.OpeningAngleNotBetween10And90);
                    throw (new System.Exception(AHResources.Resources.OpeningAngleNotBetween10And90B));
                }
            }
            else
            {
                if (openAngle != 90.0)
                {
                    LogStatus("ValvePartiallyOpenUnsupported", StatusType.HdrError);
                    LogMessage(MessageLogType.CriticalError, AHResources.Resources.PartiallyOpenedNotSupported);
                    throw (new System.Exception(AHResources.Resources.PartiallyOpenedNotSupportedButterfly));
                }
            }

            if (methodType == MethodType.HTFSMethod)
            {
                // The HTFS method accepts ratios from 0.98 to 1.0. Outside that range the Design
                // task throws, and other tasks reset the ratio to 1.0 with a warning status.
                if (discToPipeDR < 0.98 || discToPipeDR > 1.0)
                {
                    LogStatus("ValveBadDiscPipeRatioRange", StatusType.Warn);
                    LogMessage(MessageLogType.CriticalError, AHResources.Resources.DiscToPipeRatioSetTo1);
                    if (task == TaskType.Design)
                        throw (new System.Exception(AHResources.Resources.InvalidDiscToPipeRatio));
                    discToPipeDR = 1.0;
                }
            }
            else
            {
                // Other methods reset any ratio other than 1.0 to 1.0, with a message but no
                // status.
                if (discToPipeDR != 1.0)
                {
                    LogMessage(MessageLogType.CriticalError, AHResources.Resources.DefaultDiscToPipeRatio1);
                    discToPipeDR = 1.0;
                }
            }

            if (succeeded)
                succeeded = base.CheckGeometry();

            return succeeded;
        }

        /// <summary>
		/// Calculate the fitting's K factor with HTFS Piping method.
		/// </summary>
		/// <param name="stream0">Inlet stream of the fitting.</param>
		/// <param name="MassFlux">Mass flow rate in the fitting, kg/s.</param>
		/// <returns>
		/// The fitting's K factor.
		/// </returns>
        protected override double calculateKFactorWithHTFSMethod(IFlowStream stream0, double MassFlux)
        {
            // A single phase uses the viscosity of phase ID 1. Several phases without an aqueous
            // phase use the combined liquid viscosity. With an aqueous phase, the K is scaled by a
            // multiplier built from the combined liquid density and the aqueous density and mass
            // fraction.
            double result;

            if (stream0.NumberOfPhases < 2)
            {
                result = SinglePhaseFlow.KFactorForButterflyValve(
                    this.Ports[0].Diameter.Value,
                    this.throatDiam,
                    MassFlux,
                    openAngle,
                    stream0.GetPhaseByID(1).Viscosity.Value);
            }
            else
            {
                if (stream0.GetPhaseByType(PhaseType.Aqueous) == null)
                {
                    result = SinglePhaseFlow.KFactorForButterflyValve(
                        this.Ports[0].Diameter.Value,
                        this.throatDiam,
                        MassFlux,
                        openAngle,
                        stream0.CombinedLiquidPhase.Viscosity.Value);
                }
                else
                {
                    double kw;
                    kw = SinglePhaseFlow.KFactorForButterflyValve(
                        this.Ports[0].Diameter.Value,
                        this.throatDiam,
                        MassFlux,
                        openAngle,
                        stream0.CombinedLiquidPhase.Viscosity.Value);
                    double fRatio;
                    fRatio = TwoPhaseFlow.ValvePlateMultiplier(
                        stream0.CombinedLiquidPhase.Density.Value,
                        stream0.GetPhaseByType(PhaseType.Aqueous).Density.Value,
                        stream0.GetPhaseByType(PhaseType.Aqueous).MassFraction.Value);
                    result = kw * fRatio;
                }
            }

            return result;
        }

        /// <summary>
		/// Calculate the fitting's K factor with Crane Method.
		/// </summary>
		/// <returns>
		/// The fitting's K factor.
		/// </returns>
        protected override double calculateKFactorWithCraneMethod()
        {
            // Crane K is 45 f below a diameter of 0.2191, 35 f below 0.3556 and 25 f otherwise.
            // Example: diameter 0.25 and f 0.015 give 0.525. The inherited K is assigned as well
            // as returned.
            double valveDiam = this.Ports[0].Diameter.Value;
            double f = Crane.FrictionFactorInTurbulenceZone(valveDiam);
            if (valveDiam < 0.2191)
                K = 45 * f;
            else
                if (valveDiam < 0.3556)
                    K = 35 * f;
                else
                    K = 25 * f;
            return K;
        }


        public override double calculateEquivalentThroatDiameter()
        {
            // Open area fraction is 1 − r²·cos(angle). At 90 degrees it is about 1, so the result
            // is throatDiam. At 60 degrees with r = 1 it is 0.5, so the result is about 0.707 ×
            // throatDiam. At 0 degrees with r = 1 it is 0.
            double af = 1 - (discToPipeDR * discToPipeDR * Math.Cos(HTFSUtility.DegreesToRads(openAngle)));
            return throatDiam * (Math.Sqrt(af));
        }

        /// <summary>
		/// Create numerical model for the fitting resistance and holdup calculations.
		/// </summary>
		/// <param name="lMethod">Calculation method, which determines whether to 
        /// use HTFS correlations or Crane correlations.</param>
		/// <param name="stream">Inlet stream of the fitting.</param>
		/// <returns>
		/// Numerical model of the fitting.
		/// </returns>
        public override ICorrelationManager CreateCorrelation(MethodType lMethod, IFlowStream stream)
        {
            // Holdup uses the butterfly valve fitting type for the HTFS and Crane_HTFS methods and
            // the homogeneous model for the Crane method. No throat diameter is passed. Other
            // methods return null.
            ICorrelationManager result = null;
            ILiquidHoldUpCorrelation holdup = null;
            if (lMethod == MethodType.HTFSMethod)
            {
                holdup = new HTFSLiquidHoldUpCorrelation(stream, PipeDiameter, 0, 0,
                    HTFSLiquidHoldUpCorrelation.FittingType.ButterflyValve);
                result = new ButterflyValveHTFSFrictionCorrelation(stream, PipeDiameter, InletAngle, OpenAngle,
                    DiscToPipeDiameterRatio, holdup);
            }
            else if (lMethod == MethodType.Crane_HTFSMethod)
            {
                holdup = new HTFSLiquidHoldUpCorrelation(stream, PipeDiameter, 0, 0,
                    HTFSLiquidHoldUpCorrelation.FittingType.ButterflyValve);
                result = new ButterflyValveCraneFrictionCorrelation(stream, PipeDiameter, InletAngle, OpenAngle,
                    DiscToPipeDiameterRatio, holdup);
            }
            else if (lMethod == MethodType.CraneMethod)
            {
                holdup = new HomogeneousLiquidHoldUpCorrelation(stream, PipeDiameter, 0, 0);
                result = new ButterflyValveCraneFrictionCorrelation(stream, PipeDiameter, InletAngle, OpenAngle,
                    DiscToPipeDiameterRatio, holdup);
            }
            else if (lMethod == MethodType.TotalPressureMethod)
            {
                result = new UserFrictionFactorCorrelation(stream, 0, PipeDiameter, PipeDiameter);
            }

            return result;
        }

        /// <summary>
		/// Serialize an instance of <see cref="ButterflyValve"/> to its 
        /// string representation.
		/// </summary>
		/// <returns>
		/// Serialized string of <see cref="ButterflyValve"/>.
		/// </returns>
        public override string ToString()
        {
            return AHResources.Resources.FittingButterflyValve;
        }
    }
}
