using System.Runtime.InteropServices;
using System.Xml.Serialization;
using BelneLia.Hydraulics.PropertyUtilities;
using BelneLia.Hydraulics.FluidFlowInterfaceAndEnum;
using BelneLia.Hydraulics.FluidFlow;

namespace BelneLia.Hydraulics.PipeFittingServer
{
	/// <summary>
	/// Gradual enlargement pipe fitting.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class GradualEnlargement : Enlargement, IGradualEnlargement
	{
        /// <summary>
        /// C_Tor of GradualEnlargement
        /// </summary>
        public GradualEnlargement() : base()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="UpstreamDiam">Diameter of upstream pipe</param>
        /// <param name="DownstreamDiam">Diameter of downstream pipe</param>
        /// <param name="AngleDegree">Angle between inclined face and riser pipe</param>
        /// <param name="streamIn">Inlet stream of gradual enlargement </param>
        /// <param name="streamOut">Outlet stream of gradual enlargement</param>
        public GradualEnlargement(double UpstreamDiam , double DownstreamDiam , double AngleDegree , IFlowStream streamIn , IFlowStream streamOut)  : 
	        base(UpstreamDiam , DownstreamDiam , streamIn , streamOut)
        {
            // The angle is stored as given, in degrees and unchecked, and reaches
            // KFactorForGradualEnlargement unchanged.
            angle = AngleDegree ;
        }

        /// <summary>
        /// Calculate K factor (pressure loss coefficient) for gradual enlargement using HTFS method
        /// </summary>
        /// <param name="stream0"></param>
        /// <param name="MassFlux"></param>
        /// <returns></returns>
        protected override double calculateKFactorWithHTFSMethod(IFlowStream stream0, double MassFlux)
        {          
            // The coefficient depends only on geometry, the base class diameter ratio and the
            // angle, so the stream and mass flux are not used here.
            return HTFSMethodLib.SinglePhaseFlow.KFactorForGradualEnlargement(diameterRatio, angle);
        }

        #region overloads
        /// <summary>
        /// Get a name of the fitting in a string format
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // The display name comes from the resource file, not the type name.
            return AHResources.Resources.FittingGradualEnlargement;
        }
        #endregion //Overloads 
	}
}
