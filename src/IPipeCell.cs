using Crane = BelneLia.Hydraulics.CraneMethodLib;

namespace BelneLia.Hydraulics.PipeFittingServer
{
	/// <summary>
	/// Defines methods and properties required to support pipecell pipefitting category
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public interface IPipeCell : IPipeFittings
	{
		//============================================================================================
		#region Methods of IPipeCell
		//============================================================================================

		#endregion



		//============================================================================================
		#region Properties of IPipeCell
		//============================================================================================

		/// <summary>
		/// Represents the pipe length of pipe cell
		/// </summary>
		PropertyUtilities.IRealValue Length
		{
			// Length is an IRealValue while the other pipe-cell quantities are plain doubles, so
			// callers read and set it through that wrapper.
			get;
			set;
		}

		/// <summary>
		/// Represents the pipe angle of pipecell
		/// </summary>
		double Angle
		{
			// This Angle has no unit in its summary, unlike ISwage.Angle, which is stated in
			// degrees.
			get;
			set;
		}

		/// <summary>
		/// Represents pipe roughness of pipecell
		/// </summary>
		double Roughness
		{
			get;
			set;
		}

		/// <summary>
		/// Represents friction factor of pipecell
		/// </summary>
		double FrictionFactor
		{
			get;
			set;
		}

		/// <summary>
		/// Represents HTC of pipecell
		/// </summary>
		double HTC
		{
			get;
			set;
		}

		/// <summary>
		/// Represents heat flux of pipecell
		/// </summary>
		double HeatFlux
		{
			get;
			set;
		}

		/// <summary>
		/// Represents external temperature of pipecell
		/// </summary>
		double ExternalTemperature
		{
			get;
			set;
		}

		/// <summary>
		/// Represents external thermal restance of pipecell
		/// </summary>
		double ExternalThermalResistance
		{
			get;
			set;
		}

		/// <summary>
		/// Represents estimated pressure ratio of pipecell
		/// </summary>
		double EstimatedPressureRatio
		{
			get;
			set;
		}

		/// <summary>
		/// Represents lowest pressure of pipecell
		/// </summary>
		double LowestPressure
		{
			get;
			set;
		}

		/// <summary>
		/// Represents friction factor method of pipecell
		/// </summary>
		FluidFlowInterfaceAndEnum.FrictionFactorMethodEnum FrictionFactorMethod
		{
			// The friction factor, static head and acceleration method enums are separate
			// settings, so each can be changed without touching the others.
			get;
			set;
		}

		/// <summary>
		/// Represents static head method of pipecell
		/// </summary>
		FluidFlowInterfaceAndEnum.StaticHeadContributionEnum StaticHeadMethod
		{
			get;
			set;
		}

		/// <summary>
		/// Represents acceleration method of pipecell
		/// </summary>
		FluidFlowInterfaceAndEnum.AccelerationPressureMethodEnum AccelerationMethod
		{
			get;
			set;
		}

		/// <summary>
		/// Represents fitting cofficient a of pipecell
		/// </summary>
		double FittingCoeffA
		{
			get;
			set;
		}

		/// <summary>
		/// Represents fitting cofficient b of pipecell
		/// </summary>
		double FittingCoeffB
		{
			get;
			set;
		}

		/// <summary>
		/// Represents fitting roughness of pipecell
		/// </summary>
		double FittingRoughness
		{
			get;
			set;
		}

		/// <summary>
		/// Represents length multiplier of pipecell
		/// </summary>
		double LengthMultiplier
		{
			get;
			set;
		}

		/// <summary>
		/// Represents equivalent length of pipecell
		/// </summary>
		double EquivalentLength
		{
			// EquivalentLength has only a getter, unlike LengthMultiplier, so callers cannot
			// assign it directly.
			get;
		}

		/// <summary>
		/// Represents reynolds number of pipecell
		/// </summary>
		double ReynoldsNumber
		{
			// ReynoldsNumber, LiquidHoldup and WaterHoldup also have no setter, so callers can
			// only read them.
			get;
		}

		/// <summary>
		/// Represents liquid holdup of pipecell
		/// </summary>
		double LiquidHoldup
		{
			get;
		}

		/// <summary>
		/// Represents water holdup of pipecell
		/// </summary>
		double WaterHoldup
		{
			get;
		}

		/// <summary>
		/// Represents usage of AGA head in pipecell
		/// </summary>
		bool UseAGAHead
		{
			// UseAGAHead is a separate flag from StaticHeadMethod. The interface does not say how
			// the two combine.
			get;
			set;
		}
		#endregion

	}
}
