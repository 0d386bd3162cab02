/*
 * An Enlargement whose HTFS-method K factor comes from the sudden-enlargement correlation of the
 * HTFS method library, fed only the inherited diameterRatio.
 */
using HTFSMethodLib = BelneLia.Hydraulics.HTFSMethodLib;
using BelneLia.Hydraulics.PropertyUtilities;

namespace BelneLia.Hydraulics.PipeFittingServer
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class SuddenEnlargement : Enlargement,ISuddenEnlargement
	{
		#region Constructors

		public SuddenEnlargement()
		{
		}

		public SuddenEnlargement(double UpstreamDiam, double DownstreamDiam, IFlowStream streamIn, IFlowStream streamOut) : 
			base(UpstreamDiam, DownstreamDiam, streamIn, streamOut)
		{
		}
		#endregion

		#region Implementations of abstract methods
		protected override double calculateKFactorWithHTFSMethod(
			IFlowStream stream0, double MassFlux)
		{
            // The result depends on diameterRatio alone, so the same geometry gives the same K for
            // any stream or mass flux.
            return HTFSMethodLib.SinglePhaseFlow.KFactorForSuddenEnlargement(diameterRatio);
		}

		public override string ToString()
		{
			return AHResources.Resources.FittingSuddenEnlargement;
		}
		#endregion
	}
}
