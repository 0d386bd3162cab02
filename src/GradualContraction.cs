/*
 * Models a gradual contraction between two diameters with a cone angle in degrees. The HTFS loss
 * factor depends only on the diameter ratio and that angle.
 */
using BelneLia.Hydraulics.PropertyUtilities;
using BelneLia.Hydraulics.HTFSMethodLib;
using System.Runtime.InteropServices;

namespace BelneLia.Hydraulics.PipeFittingServer
{
	[ComVisible(false)]
	public class GradualContraction:Contraction, IGradualContraction
	{
		#region constructors
		public GradualContraction():base()
		{
		}

		public GradualContraction(double UpstreamDiam, double DownstreamDiam, 
			double AngleDegree, IFlowStream streamIn, IFlowStream streamOut):
			base (UpstreamDiam, DownstreamDiam, streamIn,streamOut)
		{
			angle = AngleDegree;
		}
		#endregion

		#region Protected functions
		 /// <summary>
		 /// Stream and mass flux are ignored, so single-phase and two-phase flow get the same K.
		 /// </summary>
		 protected override double calculateKFactorWithHTFSMethod(IFlowStream stream0, double MassFlux)
		{
			return SinglePhaseFlow.KFactorForGradualContraction(diameterRatio, angle);
		}
		#endregion

		#region ToString()
		public override string ToString()
		{
			return AHResources.Resources.FittingGradualContraction;
		}
		#endregion
	}
}
