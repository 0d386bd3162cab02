using Crane = BelneLia.Hydraulics.CraneMethodLib;

namespace BelneLia.Hydraulics.PipeFittingServer
{
	/// <summary>
	/// Defines methods and properties required to support valve pipe fitting category
	/// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
	public interface IValve : IPipeFittings
	{
		//============================================================================================
		#region Methods of IValve
		//============================================================================================
		#endregion

		//============================================================================================
		#region Properties of IValve
		//============================================================================================

		/// <summary>
		/// Represents diameter of valve pipe
		/// </summary>
		double PipeDiameter
		{
			// PipeDiameter and ThroatDiameter have the same names as in IThrottleElement. A class
			// implementing both interfaces meets each pair with one property unless it implements
			// them explicitly.
			get;
			set;
		}
		/// <summary>
		/// Represents Diameter at the valve throat
		/// </summary>
		double ThroatDiameter
		{
			get;
			set;
		}
		/// <summary>
		/// Represents KFactor of valve
		/// </summary>
		double KFactor
		{
			get;
			set;
		}
		/// <summary>
		/// Represents inlet angle of valve
		/// </summary>
		double InletAngle
		{
			// InletAngle has no unit in its summary, unlike ISwage.Angle, which is in degrees.
			get;
			set;
		}
		#endregion
	}
}
