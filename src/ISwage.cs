using Crane = BelneLia.Hydraulics.CraneMethodLib;

namespace BelneLia.Hydraulics.PipeFittingServer
{
	/// <summary>
	/// Summary description for ISwage.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
    public interface ISwage : IPipeFittings
	{

		#region Properties of ISwage

		/// <summary>
		/// Represents the K-Factor
		/// </summary>
		double KFactor
		{
			get;
			set;
		}

		/// <summary>
		/// Represents angle in degrees
		/// </summary>
		double Angle
		{
			// Angle is in degrees, not radians.
			get;
			set;
		}

		/// <summary>
		/// Represents Diameter in upstream pipe
		/// </summary>
		double UpstreamPipeDiameter
		{
			get;
			set;
		}

		/// <summary>
		/// Represents Diameter in downstream pipe
		/// </summary>
		double DownstreamPipeDiameter
		{
			get;
			set;
		}

		/// <summary>
		/// Represents ratio of small to big diameter
		/// </summary>
		double SmallToBigDiameterRatio
		{
			// This is read-only and follows from the two pipe diameters, per its summary. For
			// example, 50 and 100 give 0.5 whichever side is the smaller.
			get;
		}
		#endregion

		#region Methods of ISwage
		//============================================================================================

		#endregion
	}
}
