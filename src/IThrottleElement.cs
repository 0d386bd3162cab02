using Crane = BelneLia.Hydraulics.CraneMethodLib;
namespace BelneLia.Hydraulics.PipeFittingServer
{
	/// <summary>
	/// Defines methods and properties required to support pipe fitting category throttle element
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public interface IThrottleElement : IPipeFittings
	{
		//============================================================================================
		#region Methods of IThrottleElement
		//============================================================================================

		#endregion

		//============================================================================================
		#region Properties of IThrottleElement
		//============================================================================================

		/// <summary>
		/// Represents the pipe diameter
		/// </summary>
		double PipeDiameter
		{
			get;
			set;
		}

		/// <summary>
		/// Represents Diameter of pipe throat
		/// </summary>
		double ThroatDiameter
		{
			// ThroatDiameter and PipeDiameter must share a unit, or the ratio below is
			// meaningless.
			get;
			set;
		}

		/// <summary>
		/// Returns throat by pipe diameter ratio
		/// </summary>
		double ThroatToPipeDiameterRatio
		{
			// This is read-only, so change it by setting the diameters. For example, a 25 throat
			// in a 100 pipe gives 0.25.
			get;
		}
		#endregion

	}
}
