/*
 * Models a flush pipe inlet as a contraction from a notional upstream diameter ten times the pipe
 * diameter. The loss factor is driven by the inlet edge radius. Forward flow uses HTFS or Crane
 * correlations, and reverse flow uses a fixed K of 1.0.
 */
using BelneLia.Hydraulics.PropertyUtilities;
using BelneLia.Hydraulics.HTFSMethodLib;
using BelneLia.Hydraulics.CraneMethodLib;
using System.Runtime.InteropServices;

namespace BelneLia.Hydraulics.PipeFittingServer
{
	[ComVisible(false)]
	public class FlushInlet:Contraction, IFlushInlet
	{
		#region private members
		private double radius;
		#endregion

		#region constructors
		public FlushInlet():base()
		{
			InitialiseFlushInlet();
		}

		/// <summary>
		/// The base receives Diameter*10 as the large end, so a 0.1 pipe is treated as contracting
		/// from 1.0.
		/// </summary>
		public FlushInlet(double Diameter, double RadiusAtInlet, IFlowStream StreamIn,
			IFlowStream StreamOut):base(Diameter*10, Diameter, StreamIn, StreamOut)
		{
			// InitialiseFlushInlet zeroes the radius, so it must run before the supplied radius is
			// stored.
			InitialiseFlushInlet();
			radius = RadiusAtInlet;
		}

		private void InitialiseFlushInlet()
		{
			radius = 0;
		}
		#endregion

		#region Public properties
		public double RadiusAtInlet{get{return radius;} set{radius = value;}}
		#endregion

		#region Protected functions
		/// <summary>
		/// Single-phase streams take viscosity from phase 1, while multiphase streams use the
		/// combined liquid viscosity.
		/// </summary>
		protected override double calculateKFactorWithHTFSMethod(IFlowStream stream, double massFlux)
		{
			if(FlowDirectionFactor > 0 )
			{
				if(stream.NumberOfPhases < 2)
				{
					return SinglePhaseFlow.KFactorForFlushInlet(Ports[(int)PortNumber.SmallEndPort].Diameter.Value, radius, massFlux, stream.GetPhaseByID(1).Viscosity.Value);
				}
				else
				{
					return SinglePhaseFlow.KFactorForFlushInlet(Ports[(int)PortNumber.SmallEndPort].Diameter.Value, radius, massFlux, stream.CombinedLiquidPhase.Viscosity.Value);
				}
			}
			else
				return 1.0;
		}

		protected override double calculateKFactorWithCraneMethod()
		{
			if(FlowDirectionFactor > 0 )
			{
				// Crane uses the radius-to-diameter ratio, for example 0.01 / 0.1 = 0.1. The
				// result is also stored in K.
				K = Crane.KFactorForFlushInlet(radius/(Ports[(int)PortNumber.SmallEndPort].Diameter.Value));
			}
			else
			{
				K = 1.0;
			}

			return K;
		}
		#endregion

		#region ToString()
		public override string ToString()
		{
			return AHResources.Resources.FittingFlushInlet;
		}
		#endregion
	}
}
