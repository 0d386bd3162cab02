/*
 * Models a two-port pipe fitting where the bore changes between an upstream and a downstream pipe,
 * and computes the pressure drop across it. Setting the port diameters keeps a small-to-big
 * diameter ratio up to date. CalculatePressureDrop checks mode, flow direction and choking at the
 * smaller bore, then hands off to calculateDP. calculateDP runs an incompressible length-method
 * solver and, for the Crane method, may redo the step with a compressible HTFS solver; both record
 * friction, gravity and acceleration parts in DPf, DPz and DPa. Subclasses supply the
 * method-specific K factor, two-phase multiplier and static-drop conversion, which the public
 * helpers select by methodType.
 */
using System;
using CraneMethodLib = BelneLia.Hydraulics.CraneMethodLib;
using HTFSMethodLib = BelneLia.Hydraulics.HTFSMethodLib;
using FluidFlow = BelneLia.Hydraulics.FluidFlow;
using BelneLia.Components.Utilities;
using BelneLia.Hydraulics.PropertyUtilities;
using Utilities = BelneLia.Hydraulics.Utilities;

namespace BelneLia.Hydraulics.PipeFittingServer
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public abstract class Swage : PipeFitting, ISwage
	{
		#region Class Variables
		/// <summary>
		/// Last K factor: starts as FEMPTY, and is overwritten by getKFactor or the KFactor setter.
		/// </summary>
		protected double K;
		/// <summary>
		/// CheckGeometry accepts 0 to 180; at 90 or more the compressible solver applies a vena
		/// contracta.
		/// </summary>
		protected double angle;
		/// <summary>
		/// Always the smaller diameter over the larger, so it lies in (0, 1] and does not depend on
		/// flow direction; 1.0 means no bore change.
		/// </summary>
		protected double diameterRatio;
		#endregion

		/// <summary>
		/// Per-method hooks supplied by subclasses; getKFactor, getTwoPhaseFlowMultiplier and the
		/// static-drop overload dispatch to the K, multiplier and static-drop hooks.
		/// </summary>
		protected abstract double calculateDPWithHTFSMethod(IFlowStream stream, double massFlux);
		protected abstract double calculateDPWithCraneMethod(IFlowStream stream, double massFlux);
		protected abstract double calculateKFactorWithHTFSMethod(IFlowStream stream0, double MassFlux);
		protected abstract double calculateKFactorWithCraneMethod();
		protected abstract double calculateMultiplierWithCrane_HTFSMethod(IFlowStream stream, double massFlux);
		protected abstract double calculateMultiplierWithHTFSMethod(IFlowStream stream, double massFlux);
		protected abstract double getKFactorForStaticPressureDrop(double Kt);
		#region Constructors
		/// <summary>
		/// Two ports: index 0 is upstream and index 1 is downstream throughout this class.
		/// </summary>
		public Swage() : base(2)
		{
			InitialiseSwage();
		} //end of Swage constructor
		private void InitialiseSwage()
		{
			angle = 180.0;
			K = RealValue.FEMPTY;
			// A ratio of 1 makes CalculatePressureDrop return a zero drop until both diameters
			// have been set.
			diameterRatio = 1.0;
		} //end of InitialiseSwage()
		#endregion

		#region Properties
		public double KFactor
		{
			set
			{
				K = value;
			}
			get
			{
				return K;
			}
		}

		public double Angle
		{
			set
			{
				this.angle = value;
			}
			get
			{
				return this.angle;
			}
		}

		public double UpstreamPipeDiameter
		{
			get
			{
				return Ports[0].Diameter.Value;
			}
			// The ratio is recomputed only once the other port's diameter is known, so the two
			// diameters may be set in either order.
			set
			{
				Ports[0].Diameter.Value = value;
				double upstreamDiameter = this.Ports[0].Diameter.Value;
				double downstreamDiameter = this.Ports[1].Diameter.Value;
				if (!this.Ports[1].Diameter.IsUnknown)
				{
					// Example: upstream 100 and downstream 50 give 50 / 100 = 0.5; swapping them
					// gives the same 0.5.
					this.diameterRatio = Math.Min(upstreamDiameter, downstreamDiameter) / Math.Max(upstreamDiameter, downstreamDiameter);
				} //end if
			} //end of set()		
		} //end of UpstreamPipeDiameter

		public double DownstreamPipeDiameter
		{
			get
			{
				return Ports[1].Diameter.Value;
			}
			set
			{
				Ports[1].Diameter.Value = value;
				double upstreamDiameter = this.Ports[0].Diameter.Value;
				double downstreamDiameter = this.Ports[1].Diameter.Value;
				if (!this.Ports[0].Diameter.IsUnknown)
				{
					this.diameterRatio = Math.Min(upstreamDiameter, downstreamDiameter) / Math.Max(upstreamDiameter, downstreamDiameter);
				} //end if
			} //end of set()
		} //end of DownstreamPipeDiameter


		public double SmallToBigDiameterRatio
		{
			get { return this.diameterRatio; }
		}
		#endregion

		#region Implementations of abstract methods

		/// <summary>
		/// An out-of-range angle logs and throws rather than returning false, so a returned status
		/// is always true.
		/// </summary>
		protected override bool CheckGeometry()
		{
			bool status = true;
			if (angle < 0 || angle > 180)
			{
				LogStatus("SwageBadAngleRange", Utilities.StatusType.HdrError);
				LogMessage(MessageLogType.Error, AHResources.Resources.Angle0to180);
				throw new Exception(AHResources.Resources.Angle0to180Swage);
			}
			return status;
		} // end of CheckGeometry()

		public override double CalculatePressureDrop()
		{
			try
			{
				bool doCalc = true;
				double DPt = 0.0;

				if (this.calculationMode == CalculationMode.UnknownMode || this.calculationMode == CalculationMode.PressureDropMode)
				{
					// In unknown or pressure-drop mode, CheckingForDPCalculation decides whether
					// there is enough data to calculate.
					doCalc = CheckingForDPCalculation();
				}

				// A negative direction factor is logged as an error; in a design task it throws,
				// otherwise the calculation is skipped and FEMPTY is returned.
				if (this.FlowDirectionFactor < 0)
				{
					LogMessage(MessageLogType.Error, AHResources.Resources.CreateExpansion);
					if (this.task == TaskType.Design)
					{
						throw new Exception(AHResources.Resources.CreateExpansionFE);
					}
					else
					{
						doCalc = false;
					}
				} // end if

				if (doCalc)
				{
					// check to see whether need calculation or not
					if (Math.Abs(this.diameterRatio - 1.0) < this.requiredAccuracy)
					{
						DPt = 0.0;
					} //end if
					else
					{
						// Reset the component drops so values from an earlier call do not leak
						// into this result.
						this.DPz = 0.0;
						this.DPf = 0.0;
						this.DPa = 0.0;

						// create a copy of the inlet flow stream
						IFlowStream stream0 = (IFlowStream)Ports[this.StartPortNo].Stream.Clone();
						// Choking is tested on the flow area of the smaller diameter, which is the
						// throat of the fitting.
						double area = HTFSMethodLib.HTFSUtility.FlowArea(Math.Min(Ports[0].Diameter.Value, Ports[1].Diameter.Value));
						if (this.checkChoking)
							this.IsChoked = FluidFlow.PipeFlowFunctions.isExcessSpeedOfSound(this.physicalPropertyPackage, stream0, area);
						if (!this.IsChoked)
						{
							if (this.methodType == MethodType.StaticPressureMethod)
							{
								DPt = 0.0;
							}
							else
							{
								// Despite its name, d is the upstream flow area; the mass flux is
								// the mass flow rate over that area.
								double d = HTFSMethodLib.HTFSUtility.FlowArea(Ports[0].Diameter.Value);
								double massFlux = HTFSMethodLib.HTFSUtility.CalculateMassFlux(stream0.MassFlowrate.Value, d);
								DPt = this.calculateDP(stream0, massFlux);
							} //end of else
						} //end of if
					} //end of else
					if (this.calculationMode == CalculationMode.PressureDropMode)
					{
						// A choked pressure-drop run always ends here: it either estimates the
						// choking condition and then returns FEMPTY or throws (design task), or
						// throws at once when StepwiseFactor is not positive.
						if (this.IsChoked)
						{
							this.chokedLocation = ChokedLocationEnum.Throat;
							if (this.StepwiseFactor > 0)
							{								
								FluidFlow.PipeFlowFunctions.getChokingCondition(
									physicalPropertyPackage, this.Ports[1].Stream, 
									this.Ports[0].Stream, 
									this.Ports[0].Diameter.Value, 
									this.getMinimumDiameter(), (int)this.methodType,
									this.requiredAccuracy, this.StepwiseFactor);
								this.LogMessage(MessageLogType.Error, AHResources.Resources.FlowChokedUpstreamEstimated);
							} // end if
							else
							{
								this.LogStatus("ChokedFlowInletSpec", Utilities.StatusType.HdrError);
								throw new Exception(AHResources.Resources.ChokedFlowInletPSpec);
							} // end else

							if (this.task != TaskType.Design)
							{
								return RealValue.FEMPTY;
							} // end if
							else
							{
								throw new Exception(AHResources.Resources.FatalErrorChoked);
							} // end else
						} // end if

						// An unchoked result is pushed to the other port so its stream reflects
						// the computed drop.
						this.updateOtherPort(CalculatedResult.PressureDrop, DPt);
					} // end if
					return DPt;
				}// end of if
				else
				{
					return RealValue.FEMPTY;
				} // end of else
			} // end of Try
			catch (Exception e)
			{
				// Every exception above, including the deliberate ones, is rethrown wrapped with
				// this method's name as the inner cause.
				throw new Exception(string.Format(AHResources.Resources.MethodFailed, "Swage.CalculatePressureDrop"), e);
			} // end of Catch
		} // end of CalculatePressureDrop()


		protected override double calculateDP(IFlowStream stream, double massFlux)
		{
			try
			{
				double retval = RealValue.FEMPTY;
				// Crane with a transition factor of exactly 0 skips the incompressible solve and
				// goes straight to the compressible one.
				bool isAlwaysCompressible = this.methodType == MethodType.CraneMethod && this.CompressibleTransitionFactor == 0.0;
				if (!isAlwaysCompressible)
				{
					FluidFlow.PipeFlowPressureSolver mySolver =
						this.CreateIncompressibleSolver(this.methodType, stream);
					if (mySolver != null)
					{
						// The solver writes into the end port's stream; the result is its pressure
						// minus the inlet pressure, and DH is the enthalpy change.
						IFlowStream stream1 = this.Ports[EndPortNo].Stream;

						if (mySolver.CalculateUnknownStream(stream1, stream, 1.0,
							this.StepwiseFactor, this.FlowDirectionFactor))
						{
							retval = stream1.GetPhaseByID(0).Pressure.Value -
								stream.GetPhaseByID(0).Pressure.Value;
							this.DH = stream1.GetPhaseByID(0).Enthalpy.Value -
								stream.GetPhaseByID(0).Enthalpy.Value;
							this.DPf = mySolver.FrictionPressureDrop;
							this.DPz = mySolver.GravityPressureDrop;
							this.DPa = mySolver.AccelerationPressureDrop;
						}
					} //end of if (solver != null)
				}

				// A factor strictly between 0 and 1 sets the relative drop at which Crane switches
				// to compressible flow.
				bool hasCompressibleTransition = this.methodType == MethodType.CraneMethod &&
					this.CompressibleTransitionFactor > 0 && this.CompressibleTransitionFactor < 1;

				double P0 = stream.GetPhaseByID(0).Pressure.Value;
				// Example: P0 = 1000 and an incompressible retval of -150 give |retval / P0| =
				// 0.15, so a factor of 0.1 triggers the compressible rerun.
				if (isAlwaysCompressible ||
					(hasCompressibleTransition && Math.Abs(retval / P0) >= this.CompressibleTransitionFactor))
				{
					IFlowStream outStream = (IFlowStream)stream.Clone();
					if (this.CompressiblePressureCalculation(outStream, stream, 1.0,
						this.StepwiseFactor, this.FlowDirectionFactor))
					{
						retval = outStream.GetPhaseByID(0).Pressure.Value -
							stream.GetPhaseByID(0).Pressure.Value;
						this.DH = outStream.GetPhaseByID(0).Enthalpy.Value -
							stream.GetPhaseByID(0).Enthalpy.Value;
					}
					else
					{
						// On compressible failure only a warning is logged, and retval keeps its
						// incompressible value.
						this.LogStatus("AhCompSwageFail",
							Utilities.StatusType.Warn);
					}
				}
				return retval;
			}
			catch (Exception e)
			{
				throw new Exception(string.Format(AHResources.Resources.MethodFailed, "Swage.calculateDP"), e);
			}
		}

		/// <summary>
		/// Builds a zero-length, zero-heat-flux solver; only Crane attaches the HTFS
		/// momentum-energy delegate, and the gradient is estimated at the inlet only when
		/// StepwiseFactor is exactly 1.
		/// </summary>
		protected override FluidFlow.PipeFlowPressureSolver
			CreateIncompressibleSolver(MethodType lMethod, IFlowStream stream)
		{
			FluidFlow.PipeFlowPressureSolver mySolver = new FluidFlow.PipeFlowPressureSolverLengthMethod();
			mySolver.HeatFlux = 0.0;
			mySolver.PhysicalPropertyPackage = this.physicalPropertyPackage;
			mySolver.Accuracy = this.RequiredAccuracy;
			mySolver.SetGeometricalParameters(this.UpstreamPipeDiameter, this.DownstreamPipeDiameter, 0.0);
			if (lMethod == MethodType.CraneMethod)
			{
				mySolver.MomentumEnergyDelegate = new FluidFlow.CalculateMomentumEnergyDelegate(
					HTFSMethodLib.HTFSUtility.MomentumEnergy);
			}
			mySolver.IncludeMomentumEnergy = this.IncludeKineticEnergy;
			if (this.StepwiseFactor == 1)
				mySolver.GradientEstimate = FluidFlow.GradientEstimateMethod.Inlet;
			else
				mySolver.GradientEstimate = FluidFlow.GradientEstimateMethod.Outlet;
			mySolver.RatedFlowRatio = this.RatedFlowRatio;
			mySolver.Correlation = this.CreateCorrelation(lMethod, stream);
			// The solver gets a log only when LogMessages is a MessageLogger; otherwise no log is
			// set on it.
			if (this.LogMessages is PropertyUtilities.MessageLogger)
			{
				mySolver.Log = (PropertyUtilities.MessageLogger)this.LogMessages;
			}
			return mySolver;
		}

		/// <summary>
		/// Always uses the HTFS compressible solver with real-gas properties and momentum energy,
		/// whatever methodType is; the component drops are updated only when the solve succeeds.
		/// </summary>
		protected override bool
			CompressiblePressureCalculation(IFlowStream unknownStream,
			IFlowStream knownStream, double fittingLength, double stepFactor, double flowFactor)
		{
			FluidFlow.CompressibleHTFSPressureSolver mySolver =
				new FluidFlow.CompressibleHTFSPressureSolver();
			mySolver.HeatFlux = 0.0;
			mySolver.PhysicalPropertyPackage = this.physicalPropertyPackage;
			mySolver.Accuracy = this.RequiredAccuracy;
			mySolver.SetGeometricalParameters(this.UpstreamPipeDiameter, 
				this.DownstreamPipeDiameter, 0.0);
			mySolver.MomentumEnergyDelegate = new FluidFlow.CalculateMomentumEnergyDelegate(
				HTFSMethodLib.HTFSUtility.MomentumEnergy);
			mySolver.UseIdealGasApproximation = false;
			if (this.Angle < 90)
				mySolver.UseVenaContracta = false;
			else
				mySolver.UseVenaContracta = true;
			mySolver.RatedFlowRatio = this.RatedFlowRatio;
			bool status = mySolver.CalculateUnknownStream(unknownStream, 
				knownStream, fittingLength, stepFactor, flowFactor);
			if (status)
			{
				this.DPf = mySolver.FrictionPressureDrop;
				this.DPz = mySolver.GravityPressureDrop;
				this.DPa = mySolver.AccelerationPressureDrop;
			}
			return status;
		}
		#endregion

		#region Public Methods 
		/// <summary>
		/// The three Crane variants use the geometry-only Crane K, and all other methods use the
		/// HTFS K from stream and flux. A negative result is clamped to 0 and stored in K.
		/// </summary>
		public double getKFactor(IFlowStream stream, double MassFlux)
		{
			switch (methodType)
			{
				case MethodType.CraneMethod:
				case MethodType.Crane_HTFSMethod:
				case MethodType.Crane_ISOMethod:
					K = this.calculateKFactorWithCraneMethod();
					break;
				default:
					K = this.calculateKFactorWithHTFSMethod(stream,MassFlux);
					break;
			}
			if (K<0)
				K = 0;
			return K;
		} // end of getKFactor()

		/// <summary>
		/// Pure Crane applies no two-phase correction (multiplier 1.0); Crane_HTFS and the
		/// remaining methods use their own subclass calculations.
		/// </summary>
		protected double getTwoPhaseFlowMultiplier(IFlowStream stream, double massFlux)
		{
			double DDt = 1.0;

			switch(methodType)
			{
				case MethodType.CraneMethod:
					DDt = 1.0;
					break;
				case MethodType.Crane_HTFSMethod:
					DDt = this.calculateMultiplierWithCrane_HTFSMethod(stream, massFlux);
					break;
				default:
					DDt = this.calculateMultiplierWithHTFSMethod(stream, massFlux);
					break;
			}
			return DDt;
		} // end of getTwoPhaseFlowMultiplier()

		/// <summary>
		/// Turns the fitting K into a static-drop K through the subclass hook, and scales it by the
		/// two-phase multiplier only when the stream has more than one phase.
		/// </summary>
		protected double getKFactorForStaticPressureDrop(IFlowStream stream, double massFlux)
		{
			double Kt = this.getKFactor(stream, massFlux);
			double DDPs = this.getKFactorForStaticPressureDrop(Kt);
			if (stream.NumberOfPhases > 1)
			{
				double DDt = this.getTwoPhaseFlowMultiplier(stream, massFlux);
				DDPs *= DDt;
			}
			return DDPs;
		} // end of getKFactorForStaticPressureDrop() 

		/// <summary>
		/// Single-phase streams read the density of phase ID 1. Two-phase streams use the
		/// homogeneous equivalent density under Crane, and the combined liquid density otherwise.
		/// </summary>
		protected double getDensity(IFlowStream stream)
		{
			double DDt;
			if (stream.NumberOfPhases < 2)
			{
				DDt = stream.GetPhaseByID(1).Density.Value;
			}
			else
			{
				switch(methodType)
				{
					case MethodType.CraneMethod:
						DDt = CraneMethodLib.Crane.
							CalculateHomogeneousEquivalentDensity(stream);
						break;
					default:
						DDt = stream.CombinedLiquidPhase.Density.Value;
						break;
				} // end of switch(methodType)
			}
			
			return DDt;
		} // end of getDensity()

		/// <summary>
		/// Fixed-point iteration for the acceleration drop: reflash the outlet at the current
		/// pressure and enthalpy, update density, DPa, pressure and enthalpy, and repeat until
		/// density and enthalpy settle.
		/// </summary>
		protected override double CalculateDPa(IFlowStream stream0, 
			double MassFlux, double dpf)
		{
			double pOut, hOut;
			pOut = stream0.GetPhaseByID(0).Pressure.Value + dpf;
			hOut = stream0.GetPhaseByID(0).Enthalpy.Value;

			double stagnationEnthalpy = HTFSMethodLib.HTFSUtility.
				CalculateStagnationSpecificEnthalpy(stream0, MassFlux);
			double momentumEnergy = 0.0;

			double massFluxOut;
			// Flux scales with the area ratio: in a contraction with ratio 0.5 the outlet flux is
			// 4 times the inlet flux, and in an expansion it is 0.25 times.
			if (Ports[0].Diameter.Value>Ports[1].Diameter.Value)
				massFluxOut = MassFlux / (this.diameterRatio * this.diameterRatio);
			else
				massFluxOut = MassFlux * this.diameterRatio * this.diameterRatio;

			IFlowStream outStream = (IFlowStream)stream0.Clone();
			double dIn;

			if (methodType == MethodType.CraneMethod)
				dIn = CraneMethodLib.Crane.
					CalculateHomogeneousEquivalentDensity(stream0);
			else
				dIn = HTFSMethodLib.HTFSUtility.
					CalculateEquivalentDensity(stream0, MassFlux, 0.0);

			double dOut = dIn;
			double dOutLast = dOut;
			// The differences start at the full density and enthalpy values, so the first loop
			// test is made against those values rather than against zero.
			double dDifferent0 = dOut;

			double hLast = 0.0;
			double hDifferent0 = hOut;
			while((dDifferent0 > requiredAccuracy * dIn) ||
				(hDifferent0 > Math.Abs(hOut) * requiredAccuracy))
			{
				// An outlet pressure below 0.1 is treated as choking: the fitting is flagged, DPa
				// becomes FEMPTY and the loop stops.
				if (pOut < 0.1)
				{
					this.IsChoked = true;
					this.DPa = PropertyUtilities.RealValue.FEMPTY;
					break;
				}
				this.physicalPropertyPackage.ReflashStreamWithSameComposition(outStream,
					PropertyUtilities.FlashType.TPFlash, pOut, hOut);
				if (methodType == MethodType.CraneMethod)
					dOut = CraneMethodLib.Crane.
						CalculateHomogeneousEquivalentDensity(outStream);
				else
					dOut = HTFSMethodLib.HTFSUtility.
						CalculateEquivalentDensity(outStream, massFluxOut, 0.0);
				// DPa = 0.5 * (Gout^2 / dOut - Gin^2 / dIn), signed by the stepwise and direction
				// factors.
				this.DPa = 0.5 * ((massFluxOut * massFluxOut / dOut) - 
					(MassFlux * MassFlux / dIn)) * StepwiseFactor*FlowDirectionFactor;
				pOut = stream0.GetPhaseByID(0).Pressure.Value + dpf + this.DPa;
				if (outStream.NumberOfPhases < 2)
				{
					momentumEnergy = HTFSMethodLib.SinglePhaseFlow.
						MomentumEnergy(massFluxOut, 
						outStream.GetPhaseByID(1).Density.Value);
				}
				else
				{
					PropertyUtilities.IPhase PL, PV;
					PL = outStream.CombinedLiquidPhase;
					PV = outStream.GetPhaseByType(PropertyUtilities.PhaseType.Vapour);
					momentumEnergy = HTFSMethodLib.TwoPhaseFlow.
						MomentumEnergyOfMixture(massFluxOut, 
						PV.MassFraction.Value,
						PL.Density.Value, PV.Density.Value);
				}

				// Outlet enthalpy is the inlet stagnation enthalpy minus the outlet kinetic
				// (momentum) energy, which balances energy with no heat flux.
				hOut = stagnationEnthalpy - momentumEnergy;

				dDifferent0 = Math.Abs(dOut - dOutLast);
				// hLast starts at 0, so the first enthalpy difference is |hOut| itself.
				hDifferent0 = Math.Abs(hOut - hLast);
				dOutLast = dOut;
				hLast = hOut;
			}
			// DH is left unchanged when the iteration ended in choking.
			if (!IsChoked)
				this.DH = hOut - stream0.GetPhaseByID(0).Enthalpy.Value;

			return this.DPa;
		}
		#endregion

		#region Other Public Methods
		/// <summary>
		/// Returns the display name from resources, not any state of the fitting.
		/// </summary>
		public override string ToString()
		{
			return AHResources.Resources.FittingSwage;
		}
		#endregion
	}


} //end of namespace BelneLia.Hydraulics.PipeFittingServer
