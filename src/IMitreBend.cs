using Crane = BelneLia.Hydraulics.CraneMethodLib;

namespace BelneLia.Hydraulics.PipeFittingServer
{
	/// <summary>
	/// Defines methods and properties required to support mitre bend pipe fitting category
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public interface IMitreBend : IBend, IPipeFittings
	{
		//============================================================================================
		#region Methods of IMitreBend
		//============================================================================================



		#endregion



		//============================================================================================
		#region Properties of IMitreBend
		//============================================================================================

		/// <summary>
		/// Represents the number of cuts in a mitre bend
		/// </summary>
		int NumberOfCuts
		{
			// NumberOfCuts is an int, so the type alone does not rule out zero or negative counts.
			// Any validation lives in the implementing class.
			get;
			set;
		}

		/// <summary>
		/// Represents the number of guide vanes around a mitre bend
		/// </summary>
		int NumberOfGuideVanes
		{
			// Guide vanes are counted apart from cuts, so either count can change without the
			// other.
			get;
			set;
		}

		#endregion

	}
}
