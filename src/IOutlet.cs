using Crane = BelneLia.Hydraulics.CraneMethodLib;

namespace BelneLia.Hydraulics.PipeFittingServer
{
	/// <summary>
	/// Summary description for IOutlet.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
    public interface IOutlet : IEnlargement, ISwage, IPipeFittings
	{
		#region Properties of IOutlet

        /// <summary>
        /// Represents the radius at the outlet of pipe
        /// </summary>
        double RadiusAtOutlet
        {
            // An implementing class must also satisfy IEnlargement and ISwage, including ISwage's
            // KFactor, Angle and both pipe diameters.
            get;
            set;
        }
		#endregion

		#region Methods of IOutlet
		//============================================================================================


		#endregion
	}
}
