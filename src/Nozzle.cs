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
	/// Nozzle pipe fitting.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class Nozzle : ThrottleElement, INozzle
	{
        /// <summary>
        /// C_Tor
        /// </summary>
        public Nozzle() : base()
		{
		}
        /// <summary>
        /// C_Tor
        /// </summary>
        /// <param name="PipeDiam"></param>
        /// <param name="ThroatDiam"></param>
        /// <param name="streamIn"></param>
        /// <param name="streamOut"></param>
        public Nozzle(double PipeDiam , double ThroatDiam , IFlowStream streamIn , IFlowStream streamOut)  : 
			base(PipeDiam , ThroatDiam , streamIn , streamOut)
		{
		}

        /// <summary>
        /// Calculate K factor using HTFS method
        /// </summary>
        /// <param name="stream0"></param>
        /// <param name="MassFlux"></param>
        /// <returns></returns>
        protected override double calculateKFactorWithHTFSMethod(IFlowStream stream0, double MassFlux)
        {         
            // Depends only on port 0 and throat diameters; MassFlux is not used. The result is
            // also stored in the K field.
            K = SinglePhaseFlow.KFactorForNozzle(Ports[0].Diameter.Value , throatDiam);            
            // The two-phase multiplier needs a vapor phase. A stream with several phases but no
            // vapor keeps the single-phase K.
            if (stream0.NumberOfPhases > 1 && stream0.GetPhaseByType(PhaseType.Vapor) != null)
            {
                double fa = TwoPhaseFlow.ValvePlateMultiplier(stream0.CombinedLiquidPhase.Density.Value, stream0.GetPhaseByType(PhaseType.Vapor).Density.Value, stream0.GetPhaseByType(PhaseType.Vapor).MassFraction.Value);
                K = K * fa;
            }
            return K ;
        }

        /// <summary>
        /// Crane
        /// </summary>
        /// <returns></returns>
        protected override double calculateKFactorWithCraneMethod()
        {
             return 0;            
        }

        /// <summary>
        /// Crane_HTFSMethod
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="MassFlux"></param>
        /// <returns></returns>
        protected override double calculateKFactorWithCrane_HTFSMethod(IFlowStream stream , double MassFlux)
        {
            return 0;
        }

        #region overloads
        /// <summary>
        /// Get a name of the fitting
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return AHResources.Resources.FittingNozzle;
        }
        #endregion //overloads
	}
}
