/*
 * Models a flare tip as a two-port fitting whose pressure change is solved as a notional pipe,
 * with the tip diameter as its bore and 1000 times that as its length. CalculatePressureDrop
 * validates the fitting, optionally tests the inlet for choking, and works on a clone of the
 * upstream stream. calculateDP builds a solver through CreateIncompressibleSolver, which in turn
 * obtains its friction model from CreateCorrelation. That model is either the user's pressure-drop
 * curves or a user friction factor. In pressure-drop mode, the result is passed on to the other
 * port, or a choked condition is estimated or reported.
 */
using System;

using BelneLia.Hydraulics.PropertyUtilities;
using BelneLia.Hydraulics.FluidFlowInterfaceAndEnum;
using BelneLia.Hydraulics.FluidFlow;
using BelneLia.Hydraulics.HTFSMethodLib;
using BelneLia.Components.Utilities;
using System.Runtime.InteropServices;
using BelneLia.Hydraulics.Utilities;

namespace BelneLia.Hydraulics.PipeFittingServer
{
	[ComVisible(false)]
	public class FlareTip : PipeFitting, IFlareTip, IPipeFittings
	{
		#region internal variables
		// Properties of Flare: relevant for both calculation modes
		private IPressureDropCurveCollection mPressureCurves = null;
		/// <summary>
		/// Passed to the curve calculation as its PressureCorrection switch.
		/// </summary>
		private bool mCurveCorrection = false;
		/// <summary>
		/// Used both as the solver diameter and, scaled by 1000, as its length.
		/// </summary>
		private double mTipDiameter;
		/// <summary>
		/// The friction factor handed to UserFrictionFactorCorrelation for both friction-factor
		/// methods.
		/// </summary>
		private double mUserK = 0.0;

		// Properties of Flare: use only for sizing to blend between Ds and Dp
		// The method of the swage calculation and its compressible transition factor
		private MethodType mSwageMethod;
		private double mSwageTransitionFactor = 0;
		#endregion

		#region Constructors
		/// <summary>
		/// Two ports. The tip diameter starts as the library's empty marker until it is set.
		/// </summary>
		public FlareTip():base(2)
		{
			mPressureCurves = null;
			mTipDiameter = RealValue.FEMPTY;
		}

		public FlareTip(double tDiameter, IPressureDropCurveCollection curves):
			base(2)
		{
			mTipDiameter = tDiameter;
			this.mPressureCurves = curves;
		}
		#endregion

		#region IFlareTip Properties
		public IPressureDropCurveCollection PressureDropCurves
		{
			get
			{
				return mPressureCurves;
			}
			set
			{
				mPressureCurves = value;
			}
		}

		public bool CurvePressureCorrection
		{
			get
			{
				return mCurveCorrection;
			}
			set
			{
				mCurveCorrection = value;
			}
		}

		public double TipDiameter
		{
			get
			{
				return mTipDiameter;
			}
			set
			{
				mTipDiameter = value;
			}
		}

		public double UserFrictionFactor
		{
			get
			{
				return mUserK;
			}
			set
			{
				mUserK = value;
			}
		}	

			
		// The method of the swage calculation
		public MethodType SwageCalculationMethod
		{
			get
			{
				return mSwageMethod;
			}
			set
			{
				mSwageMethod = value;
			}
		}

		public double SwageTransitionFactor
		{
			get
			{
				return mSwageTransitionFactor;
			}
			set
			{
				mSwageTransitionFactor = value;
			}
		}
		
		#endregion

		#region Overridden functions
		/// <summary>
		/// An unknown port diameter in unknown or sizing mode returns false, meaning the fitting is
		/// not ready yet. In every other mode it logs and throws. Too few in or out ports is always
		/// logged but only throws for a Design task; otherwise the method still returns true. Any
		/// exception, including those raised here, is rethrown wrapped in a message naming this
		/// method.
		/// </summary>
		protected override bool CheckGeometry()
		{
			bool boolGeometry;
			
			try
			{
				int countInPorts = 0;
				int countOutPorts = 0;
				
				for(int i = 0; i < NoOfPorts; i++)
				{
					if(Ports[i].Diameter.IsUnknown)
					{
						if(calculationMode == CalculationMode.UnknownMode || calculationMode == CalculationMode.SizingMode)
						{
							boolGeometry = false;
							return boolGeometry;
						}
						else
						{
							string message = AHResources.Resources.PleaseSetDiam;					
							LogMessage(MessageLogType.Error, message);
							throw new Exception(message);
						}
					}
					else
					{
						if(Ports[i].Type == PortType.In)
						{
							countInPorts = countInPorts + 1;
						}
						else if(Ports[i].Type == PortType.Out)
						{
							countOutPorts = countOutPorts + 1;
						}
					}
				}
			
				if(countInPorts < 1 || countOutPorts < 1)
				{
					string message = AHResources.Resources.Need1In1Out;				
					LogMessage(MessageLogType.Error, message);
					
					if(task == TaskType.Design)
					{
						throw new Exception(message);
					}
				}
				boolGeometry = true;
				return boolGeometry;
			}
			catch(Exception exp)
			{
				throw new Exception(String.Format(AHResources.Resources.MethodFailed, "CheckGeometry"), exp);
			}
		}

		public override double CalculatePressureDrop()
		{
			bool boolCheck = true;
			double rDP = 0;
			// Pre-calculation checks run only in unknown or pressure-drop mode; other modes go
			// straight to the calculation.
			if(calculationMode == CalculationMode.UnknownMode || calculationMode == CalculationMode.PressureDropMode)
			{
				boolCheck = CheckingForDPCalculation();
			}
			if(boolCheck)
			{
				// Reversed flow is only warned about, and the calculation continues.
				if(FlowDirectionFactor < 0.0)
				{
					// We have to check against the user if necessary to reverse flow
					LogMessage(MessageLogType.Warning, AHResources.Resources.RevFlowFlareTip);
				}
				
				// Resets the static, friction and acceleration components. Only DH is set by
				// calculateDP.
				DPz = 0;
				DPf = 0;
				DPa = 0;
				// Get the upstream stream
				IFlowStream stream0 = Ports[StartPortNo].Stream;
				
				// Calculate the mass flux
				double area = HTFSUtility.FlowArea(Ports[(int)PortNumber.InletPort].Diameter.Value);
			
				// When choking checks are off, IsChoked keeps whatever value it already holds.
				if(checkChoking)
				{
					// Check choked flow
					IsChoked = PipeFlowFunctions.isExcessSpeedOfSound(physicalPropertyPackage, stream0, area);
				}
				if(!IsChoked)
				{
					// The solver works on a clone, so the upstream port's stream keeps its own
					// state.
					IFlowStream stream = (IFlowStream)stream0.Clone();
					double area0 = HTFSUtility.FlowArea(Ports[(int)PortNumber.InletPort].Diameter.Value);
					double MassFlux = HTFSUtility.CalculateMassFlux(stream.MassFlowrate.Value, area0);

					// calculate the pressure back out as usual
					rDP = calculateDP(stream, MassFlux);
				}

				// A choked inlet with a positive stepwise factor gets an estimated upstream
				// condition from getChokingCondition and an error message, while rDP stays 0.
				// Without a stepwise factor, the method throws.
				if(calculationMode == CalculationMode.PressureDropMode)
				{
					// Check choked flow
					if(IsChoked)
					{
						// Check if we can calculate for downstream
						if(StepwiseFactor > 0)
						{
							PipeFlowFunctions.getChokingCondition(physicalPropertyPackage, Ports[(int)PortNumber.DownstreamPort].Stream, Ports[(int)PortNumber.InletPort].Stream, 
								Ports[(int)PortNumber.InletPort].Diameter.Value, getMinimumDiameter(), 
								(int)methodType, requiredAccuracy, StepwiseFactor); 
						
							// Give a message 
							LogMessage(MessageLogType.Error, AHResources.Resources.FlowChokedUpstreamEstimated);
						}
						else
						{
							// We have to raise an error
							LogStatus("ChokedFlowInletSpec", StatusType.HdrError);
							throw new Exception(AHResources.Resources.ChokedFlowInletPSpec);
						}
					}
					else
					{
						updateOtherPort(CalculatedResult.PressureDrop, rDP);
					}
				}
			}
			// Returns 0 when the checks fail or the flow is choked.
			return rDP;
		}
		
		/// <summary>
		/// Only the curve and the two friction-factor methods produce a value; any other method
		/// returns 0. The outlet port's stream is passed as the unknown stream, and its pressure
		/// and enthalpy are read after a successful solve. The result is therefore outlet minus
		/// inlet pressure, which is negative when pressure falls. A failed solve leaves rDP at 0
		/// and DH unchanged.
		/// </summary>
		protected override double calculateDP(IFlowStream stream, double MassFlux)
		{
			double rDP = 0;

			if(methodType == MethodType.PressureCurveMethod ||
				methodType == MethodType.StaticFrictionFactorMethod ||
				methodType == MethodType.TotalFrictionFactorMethod)
			{
				// Create the solver
				PipeFlowPressureSolver solver = CreateIncompressibleSolver(methodType, stream);
				if(solver != null)
				{
					IFlowStream outlet = Ports[EndPortNo].Stream;
		
					if(solver.CalculateUnknownStream(outlet, stream, 1.0, 
						StepwiseFactor, FlowDirectionFactor))
					{
						// Worked - get the end pressure
						rDP = outlet.GetPhaseByID(0).Pressure.Value - stream.GetPhaseByID(0).Pressure.Value;

						DH = outlet.GetPhaseByID(0).Enthalpy.Value - stream.GetPhaseByID(0).Enthalpy.Value;
					}
				}
			}
			return rDP;
		}

		/// <summary>
		/// For curves, the reference pressure is the current downstream pressure, and density is
		/// corrected by the velocity-head method. Both friction methods use the tip diameter, with
		/// a length of 1000 times it, matching the solver geometry. Any other method returns null.
		/// </summary>
		public override ICorrelationManager CreateCorrelation(MethodType lMethod, IFlowStream stream)
		{
			ICorrelationManager Manager = null;
			if(lMethod == MethodType.PressureCurveMethod)
			{
				Manager = new PressureDropCurveCalculation(stream, PressureDropCurves);

				// Copy any properties to the calculation
				PressureDropCurveCalculation c = (PressureDropCurveCalculation)Manager;
				c.ReferencePressure = OutletPressure();
				c.PressureCorrection = CurvePressureCorrection;
				c.DensityCorrectionMethod = PressureDropCurveCalculation.DensityMethod.VelocityHead;
			}
			else if(lMethod == MethodType.TotalFrictionFactorMethod
				|| lMethod == MethodType.StaticFrictionFactorMethod)
			{
				Manager = new UserFrictionFactorCorrelation(stream, UserFrictionFactor,
					TipDiameter, 1000.0 * TipDiameter);
			}
			return Manager;
		}
		
		/// <summary>
		/// Geometry is the tip diameter with length 1000 times that, for example 0.5 gives 500, and
		/// no heat flux. Acceleration pressure drop is ignored for the static friction and curve
		/// methods, while the total friction method keeps the solver's default. The fitting's
		/// logger is shared only when it is a MessageLogger.
		/// </summary>
		protected override PipeFlowPressureSolver CreateIncompressibleSolver(MethodType lMethod, IFlowStream stream)
		{
			// Create the base tools we need
			PipeFlowPressureSolver solver = new PipeFlowPressureSolverLengthMethod();
			solver.HeatFlux = 0;
			solver.PhysicalPropertyPackage = physicalPropertyPackage;
			solver.Accuracy = RequiredAccuracy;

			solver.SetGeometricalParameters(TipDiameter, 1000.0 * TipDiameter, 0);

			solver.GradientEstimate = GradientEstimateMethod.Average;
			// Create a correlation manager, set it into the solver
			solver.Correlation = CreateCorrelation(lMethod, stream);
			if(lMethod == MethodType.StaticFrictionFactorMethod
				|| lMethod == MethodType.PressureCurveMethod)
			{
				solver.IncludeAccelerationPressureDrop = AccelerationPressureMethodEnum.Ignore;
			}

			solver.IncludeMomentumEnergy = IncludeKineticEnergy;
			solver.RatedFlowRatio = RatedFlowRatio;

			// log messages
			if(this.LogMessages is BelneLia.Hydraulics.PropertyUtilities.MessageLogger)
			{
				solver.Log = (BelneLia.Hydraulics.PropertyUtilities.MessageLogger)this.LogMessages;
			}
			return solver;
		}
		#endregion

		#region Internal member functions
		/// <summary>
		/// Reads the phase 0 pressure of the downstream port's stream, which serves as the curve
		/// reference pressure.
		/// </summary>
		internal double OutletPressure()
		{
			IFlowStream outStream = Ports[(int)NozzlePortNumbers.DownstreamPort].Stream;
			return outStream.GetPhaseByID(0).Pressure.Value;
		}
		#endregion
	}
}
