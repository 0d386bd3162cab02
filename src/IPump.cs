using Crane = BelneLia.Hydraulics.CraneMethodLib;

namespace BelneLia.Hydraulics.PipeFittingServer
{
	/// <summary>
	/// Defines methods and properties required to support pipe fitting category pump
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public interface IPump : IPipeFittings
	{
		//============================================================================================
		#region Methods of IPump
		//============================================================================================

		#endregion



		//============================================================================================
		#region Properties of IPump
		//============================================================================================

		/// <summary>
		/// Represents delta p across the pump
		/// </summary>
		double DeltaP
		{
			// DeltaP and PRatio are both settable. The interface does not tie one to the other.
			get;
			set;
		}

		/// <summary>
		/// Represents pressure ratio across pump
		/// </summary>
		double PRatio
		{
			get;
			set;
		}

		/// <summary>
		/// Represents efficiency of pump
		/// </summary>
		double Efficiency
		{
			// Efficiency has no stated range or unit here.
			get;
			set;
		}

		/// <summary>
		/// Represents constant A used for calculation based on user-defined polynomial curve.
		/// </summary>
		double CoeffA
		{
			// CoeffA to CoeffF are the constants of a single user-defined polynomial curve. Each
			// one is set on its own, so the curve is only consistent after all six have been
			// assigned.
			get;
			set;
		}

		/// <summary>
		/// Represents constant B used for calculation based on user-defined polynomial curve.
		/// </summary>
		double CoeffB
		{
			get;
			set;
		}

		/// <summary>
		/// Represents constant C used for calculation based on user-defined polynomial curve.
		/// </summary>
		double CoeffC
		{
			get;
			set;
		}

		/// <summary>
		/// Represents constant D used for calculation based on user-defined polynomial curve.
		/// </summary>
		double CoeffD
		{
			get;
			set;
		}

		/// <summary>
		/// Represents constant E used for calculation based on user-defined polynomial curve.
		/// </summary>
		double CoeffE
		{
			get;
			set;
		}

		/// <summary>
		/// Represents constant F used for calculation based on user-defined polynomial curve.
		/// </summary>
		double CoeffF
		{
			get;
			set;
		}
		/// <summary>
		/// Represents flow basis used for polynomial curve calculation.
		/// </summary>
		FlowBasisType PolyCurveFlowBasis
		{
			// This names the flow the polynomial is written against. Changing it without refitting
			// CoeffA to CoeffF changes what the curve means.
			get;
			set;
		}
		#endregion

	}
}
