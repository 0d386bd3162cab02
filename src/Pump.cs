/*
 * Models a two-port pump whose signed pressure change comes from one of three methods chosen by
 * methodType: a fixed deltaP, a pressure ratio applied to the start-port pressure, or a polynomial
 * curve in flow scaled by density. CheckGeometry rejects a bad efficiency or ratio before the base
 * checks run. CalculatePressureDrop picks the sign from StepwiseFactor times FlowDirectionFactor
 * and, in PressureDropMode, passes the result to the other port. CreateIncompressibleSolver builds
 * the solver used for the incompressible case.
 */
using System;
using FluidFlow = BelneLia.Hydraulics.FluidFlow;
using BelneLia.Components.Utilities;
using BelneLia.Hydraulics.PropertyUtilities;
using Utilities = BelneLia.Hydraulics.Utilities;

namespace BelneLia.Hydraulics.PipeFittingServer
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class Pump : PipeFitting, IPump
	{
		#region PRIVATE DATA
		private double deltaP;
		private double pRatio;
		private double efficiency;
		//poly curve coefficients
		private double coeffA;
		private double coeffB;
		private double coeffC;
		private double coeffD;
		private double coeffE;
		private double coeffF;
		/// <summary>
		/// InitialisePump does not set this, so it starts at the enum's zero value until
		/// PolyCurveFlowBasis is assigned.
		/// </summary>
		private FlowBasisType mPolyCurveFlowBasis;
		#endregion

		public Pump():base(2)
		{
			InitialisePump();
		}

		public Pump(double Diameter, IFlowStream streamIn, IFlowStream streamOut) : base(2)
		{
			// Inlet and outlet share one diameter; CreateIncompressibleSolver reads only Ports[0].
			Ports[0].Diameter.Value = Diameter;
			Ports[0].Stream = streamIn;
			Ports[1].Diameter.Value = Diameter;
			Ports[1].Stream = streamOut;
			InitialisePump();
		}

		private void InitialisePump()
		{
			deltaP = 0;
			pRatio = 1.0;
			// Efficiency is a percentage: CheckGeometry accepts only values above 0 and up to 100,
			// so this default passes.
			efficiency = 75.0;
			coeffA = 0;
			coeffB = 0;
			coeffC = 0;
			coeffD = 0;
			coeffE = 0;
			coeffF = 0;
		} //end of InitialisePump()

		#region Properties
		public double DeltaP
		{
			set
			{
				this.deltaP = value;
			}
			get
			{
				return this.deltaP;
			}
		}

		public double PRatio
		{
			set
			{
				this.pRatio = value;
			}
			get
			{
				return this.pRatio;
			}
		}

		public double Efficiency
		{
			set
			{
				this.efficiency = value;
			}
			get
			{
				return this.efficiency;
			}
		}

		public double CoeffA
		{
			set
			{
				this.coeffA = value;
			}
			get
			{
				return this.coeffA;
			}
		}

		public double CoeffB
		{
			set
			{
				this.coeffB = value;
			}
			get
			{
				return this.coeffB;
			}
		}

		public double CoeffC
		{
			set
			{
				this.coeffC = value;
			}
			get
			{
				return this.coeffC;
			}
		}

		public double CoeffD
		{
			set
			{
				this.coeffD = value;
			}
			get
			{
				return this.coeffD;
			}
		}

		public double CoeffE
		{
			set
			{
				this.coeffE = value;
			}
			get
			{
				return this.coeffE;
			}
		}
		public double CoeffF
		{
			set
			{
				this.coeffF = value;
			}
			get { return this.coeffF; }
		}

		//poliCurveFlowBasis property
		public FlowBasisType PolyCurveFlowBasis
		{
			set { this.mPolyCurveFlowBasis = value; }
			get { return this.mPolyCurveFlowBasis; }
		}
		#endregion

		#region Override Methods
		protected override bool CheckGeometry()
		{
			bool status = true;
			// Each failed check logs a status and a message and then throws. The base checks
			// therefore run only when all pump checks pass, and the returned status is the base
			// result alone.
			if (efficiency <= 0)
			{
				LogStatus("PumpNegativeEff", Utilities.StatusType.HdrError);
				LogMessage(MessageLogType.Error, AHResources.Resources.NegativeEffErr);
				throw new Exception(AHResources.Resources.NegativeEffErrPump);
			}
			else if (efficiency > 100)
			{
				LogStatus("PumpTooLargeEff", Utilities.StatusType.HdrError);
				LogMessage(MessageLogType.Error, AHResources.Resources.EffGreaterThan100Err);
				throw new Exception(AHResources.Resources.EffGreaterThan100ErrPump);
			}
			// The ratio is checked only when it will be used. Zero passes this check, and then
			// 1/pRatio makes the result negative infinity in the branch taken when StepwiseFactor
			// times FlowDirectionFactor is not negative.
			if (this.methodType == MethodType.PressureRatioMethod && pRatio < 0)
			{
				LogStatus("PumpNegativeRatio", Utilities.StatusType.HdrError);
				LogMessage(MessageLogType.Error, AHResources.Resources.NegativePRatioErr);
				throw new Exception(AHResources.Resources.NegativePRatioErrPump);
			}
			status = base.CheckGeometry();
			return status;
		}

		public override double CalculatePressureDrop()
		{
			bool doCalc = true;
			// Only in UnknownMode and PressureDropMode can CheckingForDPCalculation stop the
			// calculation; in any other mode the pump always computes. When it is stopped, the
			// result is RealValue.FEMPTY.
			if (this.calculationMode == CalculationMode.UnknownMode || this.calculationMode == CalculationMode.PressureDropMode)
			{
				doCalc = CheckingForDPCalculation();
			}
			if (doCalc)
			{
				// use methodType to calculate deltaP
				double DPt = 0;
				// A methodType other than these three leaves DPt at 0.
				switch (methodType)
				{
					case MethodType.DirectDeltaPMethod:
						// A negative product of StepwiseFactor and FlowDirectionFactor returns
						// +deltaP, and a zero or positive product returns -deltaP. For deltaP =
						// 50000 with both factors 1, the result is -50000.
						if ((StepwiseFactor * FlowDirectionFactor) < 0)
						{
							DPt = deltaP;
						} // end if
						else
						{
							DPt = -deltaP;
						} //end else
						break;
					case MethodType.PressureRatioMethod:
						// With start-port pressure P, the two branches give rP − P and P/r − P.
						// For r = 2 and P = 100000 Pa, that is +100000 and −50000.
						if ((StepwiseFactor * FlowDirectionFactor) < 0)
						{
							DPt = (pRatio -1) * Ports[this.StartPortNo].Stream.GetPhaseByID(0).Pressure.Value;
						} // end if
						else
						{
							DPt = -(1.0 - 1.0/pRatio) * Ports[this.StartPortNo].Stream.GetPhaseByID(0).Pressure.Value;
						} // end else
						break;
					case MethodType.PolynomialCurveMethod:
						double actualFlowRate = 0.0;
						// Flow Q is mass flow divided by molecular weight, mass flow itself, or
						// mass flow divided by density. Any other basis leaves Q at 0, so DPt
						// reduces to density times coeffA.
						switch (mPolyCurveFlowBasis)
						{
							case FlowBasisType.MolarFlow:
								actualFlowRate = Ports[StartPortNo].Stream.MassFlowrate.Value / Ports[this.StartPortNo].Stream.GetPhaseByID(0).MolecularWeight.Value;
								break;
							case FlowBasisType.MassFlow:
								actualFlowRate = Ports[StartPortNo].Stream.MassFlowrate.Value;
								break;
							case FlowBasisType.ActualVolumeFlow:
								actualFlowRate = Ports[StartPortNo].Stream.MassFlowrate.Value / Ports[this.StartPortNo].Stream.GetPhaseByID(0).Density.Value;
								break;
						} //end switch()
						double Q2 = actualFlowRate * actualFlowRate;
						double Q3 = actualFlowRate * Q2;
						// DPt = rho (A + BQ + CQ² + DQ³ + EQ⁴ + FQ⁵), with Q3·Q and Q3·Q2 giving
						// the fourth and fifth powers. For example, A = 10, B = 2, Q = 3 and the
						// rest 0 give 16 rho.
						DPt = Ports[this.StartPortNo].Stream.GetPhaseByID(0).Density.Value * (this.coeffA + this.coeffB * actualFlowRate + this.coeffC * Q2 + this.coeffD * Q3 + this.coeffE * Q3 * actualFlowRate + this.coeffF * Q3 * Q2);
						// Unlike the two methods above, a zero product keeps the curve's sign
						// here; only a positive product negates it.
						if ((StepwiseFactor * FlowDirectionFactor) > 0)
						{
							DPt = -DPt;
						}
						break;
				} //end switch()
				
				// Only PressureDropMode pushes the result to the other port; in UnknownMode the
				// value is returned without that update.
				if (this.calculationMode == CalculationMode.PressureDropMode)
				{
					this.updateOtherPort(CalculatedResult.PressureDrop, DPt);
				} // end if
				return DPt;
			}
			else
			{
				return RealValue.FEMPTY;
			}
		} //end of CalculatePressureDrop()


		protected override FluidFlow.PipeFlowPressureSolver
			CreateIncompressibleSolver(MethodType lMethod, IFlowStream stream)
		{
			FluidFlow.PipeFlowPressureSolver mySolver = null;
			mySolver = new FluidFlow.PipeFlowPressureSolverLengthMethod();

			// A StepwiseFactor of exactly 1 takes the gradient estimate at the inlet, and any
			// other value takes it at the outlet.
			if (this.StepwiseFactor == 1)
				mySolver.GradientEstimate = FluidFlow.GradientEstimateMethod.Inlet;
			else
				mySolver.GradientEstimate = FluidFlow.GradientEstimateMethod.Outlet;

			mySolver.HeatFlux = 0.0;
			mySolver.PhysicalPropertyPackage = this.physicalPropertyPackage;
			mySolver.Accuracy = this.RequiredAccuracy;

			double myDiameter = this.Ports[0].Diameter.Value;
			// Both ends use Ports[0]'s diameter, matching the equal diameters set by the
			// constructor.
			mySolver.SetGeometricalParameters(myDiameter, myDiameter, 0.0);
			mySolver.IncludeMomentumEnergy = this.IncludeKineticEnergy;
			mySolver.Correlation = this.CreateCorrelation(lMethod, stream);
			// The solver gets the log only when LogMessages is a MessageLogger; otherwise its Log
			// keeps whatever the solver set.
			if (this.LogMessages is PropertyUtilities.MessageLogger)
			{
				mySolver.Log = (PropertyUtilities.MessageLogger)LogMessages;
			}
			return mySolver;
		}

		#endregion

		#region Other Public Methods

		public override string ToString()
		{
			return AHResources.Resources.FittingPump;
		}

		#endregion
	}
}
