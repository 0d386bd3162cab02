using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using BelneLia.Hydraulics.PropertyUtilities;
using BelneLia.Hydraulics.FluidFlowInterfaceAndEnum;
using AH = BelneLia.Hydraulics.AHResources;
using BelneLia.Hydraulics.FluidFlow;
using BelneLia.Hydraulics.CraneMethodLib;
using BelneLia.Hydraulics.HTFSMethodLib;
using MessageLogType = BelneLia.Components.Utilities.MessageLogType;
using BelneLia.Hydraulics.Utilities;

namespace BelneLia.Hydraulics.PipeFittingServer
{
	/// <summary>
	/// Mitre bend pipe fitting.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class MitreBend : Bend, IMitreBend
	{
        /// <summary>
        /// Number of cuts
        /// </summary>
        private int nCuts ;

        /// <summary>
        /// Number of guide vanes
        /// </summary>
        private int nGuideVanes ;

        #region constructors
        /// <summary>
        /// C stor for MitreBend
        /// </summary>
        public MitreBend() : base()
		{
			// Every constructor ends here, so a new bend always starts with one cut and no guide
			// vanes, whatever the base constructor set.
			InitialiseMitreBend() ;
		}

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="Diameter"></param>
        /// <param name="StreamIn"></param>
        /// <param name="StreamOut"></param>
        public MitreBend( double Diameter , IFlowStream StreamIn , IFlowStream StreamOut ) : base(Diameter , StreamIn , StreamOut)
		{
			InitialiseMitreBend() ;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="Diameter"></param>
        /// <param name="Angle"></param>
        /// <param name="Radius"></param>
        /// <param name="StreamIn"></param>
        /// <param name="StreamOut"></param>
        public MitreBend(double Diameter, double Angle, double Radius, IFlowStream StreamIn, IFlowStream StreamOut)
            : base(Diameter, Angle, Radius, StreamIn, StreamOut)
        {
            InitialiseMitreBend();
        }
        #endregion //constructors

        #region Mitre Bend Property
        /// <summary>
        /// The number of cuts in the mitre bend, NumberOfCuts = 1 reprents square/sharp elbow
        /// </summary>
        public int NumberOfCuts
        {
            get
            {
                return nCuts ;
            }
            set
            {
                // The radius default is applied only in this setter. It reads both Ports[0] and
                // Ports[1], so both ports need diameters before more than one cut is set.
                nCuts = value ;
                if (nCuts > 1 && radius <= 0)
                {
                    // Uses the larger of the two port diameters. For example, ports of 0.10 and
                    // 0.15 give a radius of 3 * 0.15 = 0.45.
                    radius = Math.Max(Ports[0].Diameter.Value, Ports[1].Diameter.Value) * 3 ;
                    LogMessage(MessageLogType.Message, "The radius of the mitre bend has been set to 3 * pipe diameter by default.");
                }
            }
        }

        /// <summary>
        /// Number of guide vanes
        /// </summary>
        public int NumberOfGuideVanes
        {
            get
            {
                return nGuideVanes ;
            }
            set
            {
                nGuideVanes = value ;
            }
        }
        #endregion //Mitre Bend Property

        #region protected methods
        /// <summary>
        /// check geometry
        /// </summary>
        /// <returns></returns>
        protected override bool  CheckGeometry()
        {
            bool status = true ;
            // Radius and angle rules apply only to multi-cut bends; a single cut skips both
            // checks.
            if (nCuts > 1)
            {
                if (radius <= 0)
                {
                    LogStatus("BendNegativeRadius", StatusType.HdrError);
                    LogMessage(MessageLogType.Error, AH.Resources.NegativeRadiusWarning);                   
                    // Fails by throwing rather than by returning false, so callers get an
                    // exception for a non-positive radius.
                    throw new Exception(AH.Resources.NegativeRadiusWarningB);
                }
                if (angle != 90)
                {
                    LogMessage(MessageLogType.Message, AH.Resources.BendAngle90MoreThan1Cut);
                    // Overwrites the stored angle, so the base check and later K calculations all
                    // see 90.
                    angle = 90 ;
                }
            }
            // Nothing above sets status to false, so the base geometry check always runs.
            if (status)
            {
                status = base.CheckGeometry();
            }

            return status ;
        }

        /// <summary>
        /// initialise variable for class
        /// </summary>
        private void InitialiseMitreBend()
        {
            nCuts = 1 ;
            nGuideVanes = 0 ; 
        }
        #endregion //protected methods

        #region public methods

        /// <summary>
        /// Calculation of K factor (pressure loss factor based on kinetic energy) and  Darcy' friction factor
        /// </summary>
        /// <param name="stream">a fluid stream passing the pipe element</param>
        /// <param name="MassFlux">mass flow rate in kg/m^2/s</param>
        /// <param name="K">pass by reference to K</param>
        /// <param name="f">pass by reference to Darcy friction factor</param>
        /// <remarks>
        /// Pressure loss factor OR K factor is defined as pressure drop ratio of
        /// "real" pipe fitting to a straight pipe of the same diameter. 
        /// For example, the pressure drop over a sudden enlargement pipe fitting is 
        /// obviously higher than the pressure drop over a normal pipe, because of 
        /// a flow separation occurred after the sudden enlargement.
        /// This factor in fact represents the influence of "real world" physical geometry on a pressure drop. 
        /// The "real world (not ideal) geometry" does influence turbulent intensity. 
        /// Any change in turbulent intensity affects the pressure drop.  
        /// Most importantly, this factor does not relates to any specific flow regime (single phase, or even 
        /// flow inclination). Therefore is convenient to use. 
        /// Darcy friction factor is also termed as "Moody or Blasius" friction factor , which is also defined as
        /// ratio of pressure drop ration of a straigt pipe to the same pipe with a specified length:
        /// d (pressure)/ d (length) = (Darcy friction factor) * (density) * (velocity^2) / d(diameter) * 2
        /// This variable is set to zero for most pipefittings in this library.     
        /// </remarks>
        public override void CalculateKAndf(IFlowStream stream , double MassFlux , out double K , out double f)
        {
            // Changes StartPortNo itself, not just a local copy, so later calls also read port 0.
            if (StartPortNo < 0)
            {
                StartPortNo = 0 ;
            }
            double dw = Ports[StartPortNo].Diameter.Value ; 
            // Both Crane variants take K from diameter and angle only. Cuts, radius, vanes and
            // flow are ignored, and f is left empty.
            if (methodType == MethodType.CraneMethod || methodType == MethodType.Crane_HTFSMethod)
            {
                K =  Crane.KFactorForMitreBend(dw, angle);
                f = RealValue.FEMPTY ;                
            }
            else
            {
                double viscosity;
                // A single-phase stream reads the phase with ID 1; multiphase streams use the
                // combined liquid viscosity.
                if (stream.NumberOfPhases < 2)
                {
                    viscosity = stream.GetPhaseByID(1).Viscosity.Value;               
                }
                else
                {
                    viscosity = stream.CombinedLiquidPhase.Viscosity.Value;
                }
                
                K = BelneLia.Hydraulics.HTFSMethodLib.SinglePhaseFlow.KFactorForMitreBend(dw, radius, nCuts, MassFlux, angle, viscosity);
                double rey = BelneLia.Hydraulics.HTFSMethodLib.SinglePhaseFlow.ReynoldsNumber(MassFlux , dw , viscosity);
                f = BelneLia.Hydraulics.HTFSMethodLib.SinglePhaseFlow.FrictionFactor(rey , 0) ;                
            }
        }

        /// <summary>
        /// Create a correlation
        /// </summary>
        /// <param name="lMethod"></param>
        /// <param name="stream"></param>
        /// <returns></returns>
        public override ICorrelationManager CreateCorrelation(MethodType lMethod,IFlowStream stream)
        {
            ICorrelationManager  corr = null ;            
            ILiquidHoldUpCorrelation holdup = null;                        
            // Always uses port 0's diameter, whatever StartPortNo is.
            double DownstreamDiameter = Ports[0].Diameter.Value ; 
            if (lMethod == MethodType.HTFSMethod)
            {
                holdup = new HTFSLiquidHoldUpCorrelation(stream , DownstreamDiameter , 0 , 0);
                corr = new MitreBendHTFSFrictionCorrelation(stream , DownstreamDiameter , Radius , Angle  , NumberOfCuts , NumberOfGuideVanes , holdup);
            }
            else if (lMethod == MethodType.Crane_HTFSMethod)
            {
                holdup = new CraneFittingLiquidHoldUpCorrelation(stream , DownstreamDiameter , "SuddenContraction");
                corr = new MitreBendCraneFrictionCorrelation(stream , DownstreamDiameter , Radius , Angle  , NumberOfCuts , NumberOfGuideVanes , holdup);
            }
            else if (lMethod == MethodType.CraneMethod)
            {
                holdup = new HomogeneousLiquidHoldUpCorrelation(stream , DownstreamDiameter , 0 , 0);
                corr = new MitreBendCraneFrictionCorrelation(stream , DownstreamDiameter , Radius , Angle  , NumberOfCuts , NumberOfGuideVanes , holdup);
            }
            else if (lMethod == MethodType.TotalPressureMethod)
            {                
                // This method has no holdup correlation.
                corr = new UserFrictionFactorCorrelation(stream , 0 , DownstreamDiameter , DownstreamDiameter);
            }            
            // Null for any method not listed above.
            return corr ;
        }   

      	#endregion	

        #region standard methods	
        /// <summary>
        /// Get a name of the fitting in a string format.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return AH.Resources.FittingMitreBend;
        }
        #endregion //standard methods
    }
}
