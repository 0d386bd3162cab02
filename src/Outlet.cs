/*
 * Models a pipe outlet as an enlargement into a downstream diameter 100 times the pipe diameter,
 * with a K factor that depends on flow direction: forward flow is treated as an exit and reverse
 * flow as a flush inlet whose loss depends on the radius at the outlet.
 */
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using BelneLia.Hydraulics.PropertyUtilities;
using BelneLia.Hydraulics.FluidFlowInterfaceAndEnum;
using BelneLia.Hydraulics.FluidFlow;
using BelneLia.Hydraulics.CraneMethodLib;
using BelneLia.Hydraulics.HTFSMethodLib;

namespace BelneLia.Hydraulics.PipeFittingServer
{
	/// <summary>
	/// Pipe outlet fitting.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class Outlet : Enlargement, IOutlet
	{
        private double radius ;
        #region constructors
        /// <summary>
        /// C_Tor
        /// </summary>
        public Outlet() : base()
        {
            InitialiseOutlet();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="Diameter"></param>
        /// <param name="RadiusAtOutlet"></param>
        /// <param name="StreamIn"></param>
        /// <param name="StreamOut"></param>
        public Outlet(double Diameter , double RadiusAtOutlet , IFlowStream StreamIn , IFlowStream StreamOut) : base(Diameter , Diameter * 100 , StreamIn , StreamOut)
        {
            InitialiseOutlet();
            // Assigned after InitialiseOutlet, which zeroes it; reversing the order would lose the
            // given radius.
            radius = RadiusAtOutlet ;
        }

        /// <summary>
        /// Initialise Outlet
        /// </summary>
        private void InitialiseOutlet()
        {
            radius = 0 ;
        }

        #endregion //constructors

        #region Outlet Property
        /// <summary>
        /// Radius at outlet
        /// </summary>
        public double RadiusAtOutlet
        {
            get
            {
                return radius ;
            }
            set
            {
                radius = value ;
            }
        }
        #endregion //Outlet Property

        #region protected methods

        /// <summary>
        /// Calculate K factor using Crane method
        /// </summary>
        /// <returns></returns>
        protected override double calculateKFactorWithCraneMethod()
        {
            // A positive direction factor gives K = 1; zero or negative uses the flush inlet K
            // with the radius-to-diameter ratio, such as 10 mm over 100 mm giving 0.1.
            if (FlowDirectionFactor > 0)
            {
                K = 1 ;
            }
            else
            {
                K = Crane.KFactorForFlushInlet(radius / Ports[0].Diameter.Value);
            }
            return K ;
        }

        /// <summary>
        /// Calculate K factor using HTFS method
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="massFlux"></param>
        /// <returns></returns>
        protected override double calculateKFactorWithHTFSMethod(IFlowStream stream, double massFlux)
        {
            // Here only a negative direction factor takes the flush inlet branch, so a factor of
            // exactly 0 counts as inlet in the Crane override but as exit here.
            if (FlowDirectionFactor < 0)
            {
                if (stream.NumberOfPhases < 2)
                {
                    // Single-phase streams use the viscosity of phase ID 1, multiphase ones that
                    // of the combined liquid.
                    return SinglePhaseFlow.KFactorForFlushInlet(Ports[0].Diameter.Value, radius, massFlux, stream.GetPhaseByID(1).Viscosity.Value);
                }
                else
                {
                    return  SinglePhaseFlow.KFactorForFlushInlet(Ports[0].Diameter.Value, radius, massFlux, stream.CombinedLiquidPhase.Viscosity.Value);
                }
            }
            else
            {
                // Forward flow uses the sudden enlargement K with 0.01, the pipe diameter divided
                // by the 100-times downstream diameter given to the base constructor.
                return SinglePhaseFlow.KFactorForSuddenEnlargement(0.01);
            }
        }
        #endregion

        #region overloads 

        /// <summary>
        /// Get a name of the fitting in a string format
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return AHResources.Resources.FittingOutlet;
        }
        #endregion	//OverLoads
	}
}
