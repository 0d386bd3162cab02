using Crane = BelneLia.Hydraulics.CraneMethodLib;

namespace BelneLia.Hydraulics.PipeFittingServer
{
	/// <summary>
	/// Defines signature for pressure difference methods
	/// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
	public interface IPressureDifferenceMethod
	{
		//============================================================================================
		#region Methods of IPressureDifferenceMethod
		//============================================================================================

		/// <summary>
		/// gets pressure difference between two ports
		/// </summary>
		/// <param name="PortIndex1"></param>
		/// <param name="PortIndex2"></param>
		/// <returns></returns>
		double GetPressureDifference(int PortIndex1, int PortIndex2);

		#endregion
	}
}
