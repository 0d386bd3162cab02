using Crane = BelneLia.Hydraulics.CraneMethodLib;

namespace BelneLia.Hydraulics.PipeFittingServer
{
	/// <summary>
	/// Defines methods and properies required to support pipe fitting category Globe Valve
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public interface IGlobeValve : IValve , IPipeFittings
	{
		//============================================================================================
		#region Methods of IGlobeValve
		//============================================================================================




		#endregion



		//============================================================================================
		#region Properties of IGlobeValve
		//============================================================================================
		
		/// <summary>
		/// Represents the opening of valve
		/// </summary>
		double Openness
		{
			// Openness is a plain double with both accessors. The interface sets no range or unit,
			// so any bounds check belongs to the implementing class.
			get;
			set;
		}


		#endregion

	}
}
