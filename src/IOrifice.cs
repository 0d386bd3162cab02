using Crane = BelneLia.Hydraulics.CraneMethodLib;

namespace BelneLia.Hydraulics.PipeFittingServer
{
	/// <summary>
	/// Defines methods and properties required to support orifice pipe fitting category
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public interface IOrifice : IThrottleElement, IPipeFittings
	{
		//============================================================================================
		#region Methods of IOrifice
		//============================================================================================



		#endregion



		//============================================================================================
		#region Properties of IOrifice
		//============================================================================================

		/// <summary>
		/// Represents the plate thickness of orifice
		/// </summary>
		double PlateThickness
		{
			// PlateThickness sits beside the pipe and throat diameters inherited from
			// IThrottleElement. No unit is fixed here.
			get;
			set;
		}

		/// <summary>
		/// Method of pressure change calculation within swage
		/// </summary>
		MethodType SwageCalculationMethod
		{
			// This is settable, so the swage calculation method can be chosen per orifice rather
			// than fixed for the whole category.
			get;
			set;
		}
		#endregion

	}
}
