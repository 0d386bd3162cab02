using TeeJunctionMethodLib = BelneLia.Hydraulics.TeeJunctionMethodLib;

namespace BelneLia.Hydraulics.PipeFittingServer
{
	/// <summary>
	/// Defines methods and properties required to support pipe fitting category tee junction
	/// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
	public interface ITeeJunction : IPipeFittings
    {
		//============================================================================================
		#region Methods of ITeeJunction
		//============================================================================================

		#endregion



		//============================================================================================
		#region Properties of ITeeJunction
		//============================================================================================

		/// <summary>
		/// Represents tee stream angle
		/// </summary>
		TeeJunctionMethodLib.TeeAngle Theta
		{
			// Settable here, unlike Style, which this interface exposes read-only.
			get;
			set;
		}
		/// <summary>
		/// Represent the Tee style:
		/// Bullhead or Lateral
		/// </summary>
		TeeJunctionMethodLib.TeeType Style
		{
			// No setter is declared, so the style cannot be changed through ITeeJunction.
			get;
		}

		/// <summary>
		/// Identifies the tee method package type
		/// </summary>
		TeeJunctionMethodLib.MethodTypeForTee MethodType
		{
			get;
			set;
		}

		/// <summary>
		/// Represents swage calculation method
		/// </summary>
		MethodType SwageCalculationMethod
		{
			// Chosen separately from MethodType, so the swage part of the loss can use a different
			// method from the tee itself.
			get;
			set;
		}

		/// <summary>
		/// Represents transition factor between two methods
		/// </summary>
		double SwageTransitionFactor
		{
			get;
			set;
		}

		/// <summary>
		/// Represents body diameter of tee junction
		/// </summary>
		double BodyDiameter
		{
			// Write-only here: no getter is declared, so the value cannot be read back through
			// ITeeJunction.
			set;
		}
		/// <summary>
		/// Identifies whether or not a user chooses extrapolation in Miller Chart
		/// </summary>
		TeeJunctionMethodLib.MillerChartExtrapolationType MillerChartExtrapolation
		{
			get;
			set;
		}

		/// <summary>
		/// Identifies whether or not a user chooses to clip the correction factor based on
		/// the area ratio cut off points
		/// </summary>
		bool MillerChartAreaLimited
		{
			get;
			set;
		}

		/// <summary>
		/// Identifies whether or not a user chooses partial body area for
		/// flow area
		/// </summary>
		bool PartialBodyAreaOnFlow
		{
			get;
			set;
		}
		#endregion

	}
}
