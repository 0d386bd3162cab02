/*
 * Models a globe valve as a Valve with an opening fraction. The effective throat diameter is the
 * throat diameter times the square root of openness, recomputed whenever openness is assigned
 * through the property or a constructor. CheckGeometry enforces the method's openness rules before
 * chaining to the base checks. The K-factor overrides and CreateCorrelation pick HTFS or Crane
 * style models.
 */
using System;
using BelneLia.Hydraulics.PropertyUtilities;
using BelneLia.Hydraulics.HTFSMethodLib;
using BelneLia.Hydraulics.CraneMethodLib;
using BelneLia.Hydraulics.FluidFlow;
using BelneLia.Hydraulics.FluidFlowInterfaceAndEnum;
using BelneLia.Components.Utilities;
using System.Runtime.InteropServices;
using BelneLia.Hydraulics.Utilities;

namespace BelneLia.Hydraulics.PipeFittingServer
{
	[ComVisible(false)]
	public class GlobeValve:Valve, IGlobeValve
	{
		#region private members
		private double openness;
		#endregion

		#region constructors
		public GlobeValve():base()
		{
			InitialiseGlobeValve();
		}

		public GlobeValve(double Diameter, IFlowStream StreamIn, IFlowStream StreamOut):
			base(Diameter, StreamIn, StreamOut)
		{
			InitialiseGlobeValve();
		}

		public GlobeValve(double Diameter, double ThroatDiam, double InletAngle,
			IFlowStream StreamIn, IFlowStream StreamOut):base(Diameter, ThroatDiam, InletAngle,StreamIn, StreamOut)
		{
			InitialiseGlobeValve();
		}

		public GlobeValve(double Diameter, double ThroatDiam, double InletAngle, double Openness,
			IFlowStream StreamIn, IFlowStream StreamOut):base(Diameter, ThroatDiam, InletAngle,StreamIn, StreamOut)
		{
			openness = Openness;
			// Openness is taken from the argument here rather than defaulting to 1.0, so the
			// equivalent throat reflects it immediately.
			equivThroatDiam = calculateEquivalentThroatDiameter();
		}
		#endregion

		#region Public properties
		/// <summary>
		/// For example, throat 0.08 at openness 0.25 gives 0.04, which is a quarter of the throat
		/// area.
		/// </summary>
		public double Openness{get{return openness;}set{openness = value; equivThroatDiam = calculateEquivalentThroatDiameter();}}
		private void InitialiseGlobeValve()
		{
			openness = 1.0;
			equivThroatDiam = calculateEquivalentThroatDiameter();
		}
		#endregion

		#region Overridden functions
		/// <summary>
		/// Sizing with defaults resets a partial opening to 1.0 and reports it as information.
		/// Otherwise, HTFS allows openness from 0.06 to 1.0, and every other method demands a fully
		/// open valve; violations log and throw.
		/// </summary>
		protected override bool CheckGeometry()
		{
			bool boolGeometry = true;

			if((calculationMode == CalculationMode.SizingFactorMode || calculationMode == CalculationMode.SizingMode) && sizingWithDefault)
			{
				// If we are sizing with defaults then be flexible about the opening but reset if needed
				if(openness != 1.0)
				{
					openness = 1.0;
					LogMessage(MessageLogType.Information, AHResources.Resources.ValveOpeningSetTo1);
				}
			}
			else
			{
				if(this.methodType == MethodType.HTFSMethod)
				{
					if(openness < 0.06 || openness > 1.0)
					{
						LogStatus("ValveGlobeBadOpennessRange", StatusType.HdrError);
						LogMessage(MessageLogType.Error, AHResources.Resources.ValveOpeningLimitGlobe);
						throw new Exception(AHResources.Resources.ValveOpeningLimitGlobe2);
					}
				}
				else if(openness != 1.0)
				{
					LogStatus("ValvePartiallyOpenUnsupported", StatusType.HdrError);
					LogMessage(MessageLogType.Error, AHResources.Resources.PartiallyOpenedNotSupported);
					throw new Exception(AHResources.Resources.PartiallyOpenedNotSupportedGlobe);
				}
			}
		
			// Add any other checks and chain up to base class
			if(boolGeometry)
				boolGeometry = base.CheckGeometry();

			return boolGeometry;
		}

		/// <summary>
		/// A single-phase stream uses phase 1 viscosity, and a stream without a liquid phase uses
		/// the combined liquid viscosity. Two-phase flow scales that single-phase K by the valve
		/// plate multiplier R, computed from the combined and liquid densities and the liquid mass
		/// fraction.
		/// </summary>
		protected override double calculateKFactorWithHTFSMethod(IFlowStream stream0, double MassFlux)
		{

			if(stream0.NumberOfPhases < 2)
			{
				K = SinglePhaseFlow.KFactorForGlobeValve(Ports[(int)PortNumber.InletPort].Diameter.Value,
					throatDiam, MassFlux, openness, stream0.GetPhaseByID(1).Viscosity.Value);
			}
			else if(stream0.GetPhaseByType(PhaseType.Liquid) == null)
			{
				// single phase vapor
				K = SinglePhaseFlow.KFactorForGlobeValve(Ports[(int)PortNumber.InletPort].Diameter.Value,
					throatDiam, MassFlux, openness, stream0.CombinedLiquidPhase.Viscosity.Value);
			}
			else
			{
				double K1 = SinglePhaseFlow.KFactorForGlobeValve(Ports[(int)PortNumber.InletPort].Diameter.Value,
					throatDiam, MassFlux, openness, stream0.CombinedLiquidPhase.Viscosity.Value);

				double R = TwoPhaseFlow.ValvePlateMultiplier(stream0.CombinedLiquidPhase.Density.Value,
					stream0.GetPhaseByType(PhaseType.Liquid).Density.Value,
					stream0.GetPhaseByType(PhaseType.Liquid).MassFraction.Value);

				K = K1 * R;
				
			}
			return K;
		}

		/// <summary>
		/// The base resistance is 340 times the turbulent friction factor, for example 340 × 0.018
		/// = 6.12. A throat exactly equal to the inlet diameter keeps that value. Any other throat
		/// applies formula 7 with the diameter ratio, whatever the inlet angle.
		/// </summary>
		protected override double calculateKFactorWithCraneMethod()
		{
			double friction = Crane.FrictionFactorInTurbulenceZone(Ports[(int)PortNumber.InletPort].Diameter.Value);

			// this is the resistance factor for globe valve
			double tempK = 340 * friction;
			
			if(throatDiam == Ports[(int)PortNumber.InletPort].Diameter.Value)
				K = tempK;
			else
				K = Crane.KFactorFormula7(throatDiam/(Ports[(int)PortNumber.InletPort].Diameter.Value), tempK, inletAngle);

			return K;
		}

		public override double calculateEquivalentThroatDiameter()
		{
			return throatDiam * System.Math.Sqrt(openness);
		}

		protected override double getConstantC(double DensityL, double DensityG, double VisL, double VisG, double Quality, double MassFlux)
		{
			return TwoPhaseFlow.CoefficientCByFittingName("GlobeValve", DensityL,DensityG, VisL, VisG, Quality, MassFlux);
		}

		/// <summary>
		/// HTFS and Crane_HTFS use the HTFS valve hold-up, and Crane uses a homogeneous hold-up.
		/// The total pressure method gets a zero user friction factor over one pipe diameter. Any
		/// other method returns null.
		/// </summary>
		public override ICorrelationManager CreateCorrelation(MethodType lMethod, IFlowStream stream)
		{
			ICorrelationManager correlation = null;
			ILiquidHoldUpCorrelation holdup = null;
			
			if(lMethod == MethodType.HTFSMethod)
			{
				holdup = new HTFSLiquidHoldUpCorrelation(stream, PipeDiameter, 0,0, HTFSLiquidHoldUpCorrelation.FittingType.Valve);
				correlation = new GlobeValveHTFSFrictionCorrelation(stream,this.PipeDiameter, this.ThroatDiameter, this.InletAngle,this.Openness, holdup);
			}
			else if(lMethod == MethodType.Crane_HTFSMethod)
			{
				holdup = new HTFSLiquidHoldUpCorrelation(stream, PipeDiameter, 0,0, HTFSLiquidHoldUpCorrelation.FittingType.Valve);
				correlation = new GlobeValveCraneFrictionCorrelation(stream,this.PipeDiameter, ThroatDiameter, InletAngle, this.Openness, holdup);
			}
			else if(lMethod == MethodType.CraneMethod)
			{
				holdup = new HomogeneousLiquidHoldUpCorrelation(stream, PipeDiameter, 0,0);
				correlation = new GlobeValveCraneFrictionCorrelation(stream,this.PipeDiameter, ThroatDiameter, InletAngle,this.Openness, holdup);
			}
			else if(lMethod == MethodType.TotalPressureMethod)
			{
				// Create the user friction correlation
				correlation = new UserFrictionFactorCorrelation(stream, 0, PipeDiameter,PipeDiameter );
			}
			
			return correlation;
		}
		#endregion

		#region ToString()
		public override string ToString()
		{
			return AHResources.Resources.FittingGlobeValve;
		}
		#endregion
	}
}
