/*
 * Describes one connection point of a pipe fitting: its diameter, the flow stream through it and
 * its direction. Fittings return ports from GetPort and GetPortByType, and ports can be cloned.
 */
using System;

namespace BelneLia.Hydraulics.PipeFittingServer
{
	/// <summary>
	/// Defines methods and properties a port should have to support pipe fitting framework
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public interface IPort : ICloneable
	{
		//============================================================================================
		#region Methods of IPort
		//============================================================================================

		#endregion



		//============================================================================================
		#region Properties of IPort
		//============================================================================================
		PropertyUtilities.IRealValue Diameter
		{
			get;
			set;
		}

		PropertyUtilities.IFlowStream Stream
		{
			get;
			set;
		}

		/// <summary>
		/// In is 1, Out is -1, and Unknown is 0, which is also the default value of PortType.
		/// </summary>
		PortType Type
		{
			get;
			set;
		}

		#endregion
	}
}
