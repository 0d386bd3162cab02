/*
 * Models a gate valve as a Valve with an opening fraction. The effective throat diameter is the
 * throat diameter times the square root of openness, recomputed whenever openness is assigned
 * through the property or a constructor. CheckGeometry enforces the permitted openness for the
 * chosen method before chaining to the base checks. The K-factor overrides and CreateCorrelation
 * select between HTFS and Crane style models.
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
	public class GateValve:Valve, IGateValve
	{
		#region private members
		private double openness;
		#endregion

		#region constructors
		public GateValve():base()
		{
			InitialiseGateValve();
		}

		public GateValve(double Diameter, IFlowStream StreamIn, IFlowStream StreamOut):
			base(Diameter, StreamIn, StreamOut)
		{
			InitialiseGateValve();
		}

		public GateValve(double Diameter, double ThroatDiam, double InletAngle,
			IFlowStream StreamIn, IFlowStream StreamOut):base(Diameter, ThroatDiam, InletAngle,StreamIn, StreamOut)
		{
			InitialiseGateValve();
		}

		public GateValve(double Diameter, double ThroatDiam, double InletAngle, double Openness,
			IFlowStream StreamIn, IFlowStream StreamOut):base(Diameter, ThroatDiam, InletAngle,StreamIn, StreamOut)
		{
			openness = Openness;
			// This constructor sets openness directly instead of calling InitialiseGateValve, so
			// the supplied value is used for the equivalent throat.
			equivThroatDiam = calculateEquivalentThroatDiameter();
		}
		#endregion

		#region Public properties
		/// <summary>
		/// Throat area scales linearly with openness. For example, throat 0.1 at openness 0.25
		/// gives an equivalent diameter of 0.05.
		/// </summary>
		public double Openness{get{return openness;}set{openness = value; equivThroatDiam = calculateEquivalentThroatDiameter();}}
		private void InitialiseGateValve()
		{
			openness = 1.0;
			equivThroatDiam = calculateEquivalentThroatDiameter();
		}
		#endregion

		#region Overridden functions
		/// <summary>
		/// When sizing with defaults, any partial opening is reset to fully open and reported as
		/// information. Otherwise, HTFS accepts openness from 0.1 to 1.0, and every other method
		/// requires exactly 1.0; violations log and throw.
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
					if(openness < 0.1 || openness > 1.0)
					{
						LogStatus("ValveGateBadOpennessRange", StatusType.HdrError);
						LogMessage(MessageLogType.Error, AHResources.Resources.ValveOpeningLimitGate);
						throw new Exception(AHResources.Resources.ValveOpeningLimitGate2);
					}
				}
				else if(openness != 1.0)
				{
					LogStatus("ValvePartiallyOpenUnsupported", StatusType.HdrError);
					LogMessage(MessageLogType.Error, AHResources.Resources.PartiallyOpenedNotSupported);
					throw new Exception(AHResources.Resources.PartiallyOpenedNotSupportedGate);
				}
			}
		
			// Add any other checks and chain up to base class
			if(boolGeometry)
				boolGeometry = base.CheckGeometry();

			return boolGeometry;
		}

		/// <summary>
		/// A single-phase stream uses phase 1 viscosity. A stream with no liquid phase uses the
		/// combined liquid viscosity. A two-phase stream multiplies that single-phase K by the
		/// valve plate multiplier R. Openness is passed separately alongside the full throat
		/// diameter.
		/// </summary>
		protected override double calculateKFactorWithHTFSMethod(IFlowStream stream0, double MassFlux)
		{
			if(stream0.NumberOfPhases < 2)
			{
				K = SinglePhaseFlow.KFactorForGateValve(Ports[(int)PortNumber.InletPort].Diameter.Value,
					throatDiam, MassFlux, openness, stream0.GetPhaseByID(1).Viscosity.Value);
			}
			else if(stream0.GetPhaseByType(PhaseType.Liquid) == null)
			{
				// single phase vapor
				K = SinglePhaseFlow.KFactorForGateValve(Ports[(int)PortNumber.InletPort].Diameter.Value,
					throatDiam, MassFlux, openness, stream0.CombinedLiquidPhase.Viscosity.Value);
			}
			else
			{
				double K1 = SinglePhaseFlow.KFactorForGateValve(Ports[(int)PortNumber.InletPort].Diameter.Value,
					throatDiam, MassFlux, openness, stream0.CombinedLiquidPhase.Viscosity.Value);

				double R = TwoPhaseFlow.ValvePlateMultiplier(stream0.CombinedLiquidPhase.Density.Value,
					stream0.GetPhaseByType(PhaseType.Liquid).Density.Value,
					stream0.GetPhaseByType(PhaseType.Liquid).MassFraction.Value);

				K = K1 * R;
				
			}

			return K;
				
		}

		/// <summary>
		/// The base resistance is 8 times the turbulent friction factor, for example 8 × 0.018 =
		/// 0.144. diameterRatio is computed only while it is negative, then reused. A ratio of
		/// exactly 1 means full bore. Otherwise, inlet angles below 45 degrees use formula 5 and
		/// larger ones use formula 6.
		/// </summary>
		protected override double calculateKFactorWithCraneMethod()
		{
			
			double friction = Crane.FrictionFactorInTurbulenceZone(Ports[(int)PortNumber.InletPort].Diameter.Value);

			double tempK = 8.0 * friction;

			if(diameterRatio < 0)
				diameterRatio = throatDiam/(Ports[(int)PortNumber.InletPort].Diameter.Value);

			if(diameterRatio == 1.0)
				K = tempK;
			else
			{
				if(inletAngle < 45.0)
					K = Crane.KFactorFormula5(diameterRatio, tempK, inletAngle);
				else
					K = Crane.KFactorFormula6(diameterRatio, tempK, inletAngle);
			}

			return K;

		}

		/// <summary>
		/// Openness 1.0 returns the throat diameter unchanged.
		/// </summary>
		public override double calculateEquivalentThroatDiameter()
		{
			return throatDiam * System.Math.Sqrt(openness);
		}

		protected override double getConstantC(double DensityL, double DensityG, double VisL, double VisG, double Quality, double MassFlux)
		{
			return TwoPhaseFlow.CoefficientCByFittingName("GateValve", DensityL,DensityG, VisL, VisG, Quality, MassFlux);
		}

		/// <summary>
		/// HTFS and Crane_HTFS use the HTFS valve hold-up model, while Crane uses a homogeneous
		/// hold-up. The total pressure method uses a zero user friction factor, with the pipe
		/// diameter as both diameter and length. Any other method returns null.
		/// </summary>
		public override ICorrelationManager CreateCorrelation(MethodType lMethod, IFlowStream stream)
		{
			ICorrelationManager correlation = null;
			ILiquidHoldUpCorrelation holdup = null;
			
			if(lMethod == MethodType.HTFSMethod)
			{
				holdup = new HTFSLiquidHoldUpCorrelation(stream, PipeDiameter, 0,0, HTFSLiquidHoldUpCorrelation.FittingType.Valve);
				correlation = new GateValveHTFSFrictionCorrelation(stream,this.PipeDiameter, ThroatDiameter, InletAngle,this.Openness, holdup);
			}
			else if(lMethod == MethodType.Crane_HTFSMethod)
			{
				holdup = new HTFSLiquidHoldUpCorrelation(stream, PipeDiameter, 0,0, HTFSLiquidHoldUpCorrelation.FittingType.Valve);
				correlation = new GateValveCraneFrictionCorrelation(stream,this.PipeDiameter, ThroatDiameter, InletAngle,this.Openness, holdup);
			}
			else if(lMethod == MethodType.CraneMethod)
			{
				holdup = new HomogeneousLiquidHoldUpCorrelation(stream, PipeDiameter, 0,0);
				correlation = new GateValveCraneFrictionCorrelation(stream,this.PipeDiameter, ThroatDiameter, InletAngle,this.Openness, holdup);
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
			return AHResources.Resources.FittingGateValve;
		}
		#endregion
	}
}
