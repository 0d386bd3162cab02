using System;
using BelneLia.Hydraulics.PropertyUtilities;
using BelneLia.Hydraulics.FluidFlowInterfaceAndEnum;
using BelneLia.Hydraulics.FluidFlow;
using BelneLia.Components.Utilities;
using AHResources = BelneLia.Hydraulics.AHResources;
using BelneLia.Hydraulics.Utilities;

namespace BelneLia.Hydraulics.PipeFittingServer
{
    ///<summary>
	///This class defines an island pipe fitting element of compressor type.
	///</summary>
    [Serializable]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Compressor : PipeFitting, ICompressor
    {
        /// <summary>
        /// Efficiency is in percent: 75.0 means 75 %, and CheckGeometry accepts only values above 0
        /// and up to 100.
        /// </summary>
        double deltaP, pRatio, efficiency;

        #region class constructor and finaliser

        /// <summary>
		/// <see cref="Compressor"/> class constructor.
		/// </summary>
        public Compressor()
            : base(2)
        {
            // Runs after base(2) has created the two ports, so the defaults apply to a fully built
            // fitting.
            this.InitialiseCompressor();
        }

        /// <summary>
		/// <see cref="Compressor"/> class constructor, with the given 
        /// diameter, inlet stream and outlet stream as the fitting attribute variables.
		/// </summary>
        /// <param name="Diameter">Pipe diameter, in m.</param>
        /// <param name="streamIn">Inlet stream to the fitting.</param>
        /// <param name="streamOut">Outlet stream from the fitting.</param>
        public Compressor(double Diameter, IFlowStream streamIn, IFlowStream streamOut)
            : base(2)
        {
            // Port 0 is the inlet and port 1 the outlet, and both share one diameter.
            this.Ports[0].Diameter.Value = Diameter;
            this.Ports[0].Stream = streamIn;
            this.Ports[1].Diameter.Value = Diameter;
            this.Ports[1].Stream = streamOut;

            this.InitialiseCompressor();
        }

        /// <summary>
        /// The compressor has 2 properties Delta P and P Ratio.
        /// Delta P is initialised to 0 and P Ratio to 1.
        /// Default Efficiency is now 75 %
        /// </summary>
        private void InitialiseCompressor()
        {
            // A deltaP of 0 and a ratio of 1 both give zero pressure change, so an unset
            // compressor is neutral under either method.
            deltaP = 0.0;
            pRatio = 1.0;
            efficiency = 75.0;
        }


        #endregion

        #region Class members and class properties

        public double DeltaP
        {
            get { return deltaP; }
            set
            {
                deltaP = value;
            }
        }

        public double PRatio
        {
            get { return pRatio; }
            set
            {
                pRatio = value;
            }
        }

        public double Efficiency
        {
            get { return efficiency; }
            set
            {
                efficiency = value;
            }
        }

        #endregion

        #region class methods
        #region Private methods of the Fitting class

        /// <summary>
        /// Before the calculation, check the fitting's geometry, 
        /// </summary>
        protected override bool CheckGeometry()
        {
            // Range errors below throw rather than return. The return value only ever carries the
            // base class result.
            bool failed = true;
            if (efficiency <= 0.0)
            {
                LogStatus("CompressorNegativeEff", StatusType.HdrError);
                LogMessage(MessageLogType.CriticalError, AHResources.Resources.NegativeEffErr);
                throw (new System.Exception(AHResources.Resources.NegativeEffErrComp));
            }

            if (efficiency > 100.0)
            {
                LogStatus("CompressorTooLargeEff", StatusType.HdrError);
                LogMessage(MessageLogType.CriticalError, AHResources.Resources.EffGreaterThan100Err);
                throw (new System.Exception(AHResources.Resources.EffGreaterThan100ErrComp));
            }

            // Only negative ratios are rejected here. A ratio between 0 and 1 passes.
            if (pRatio < 0.0)
            {
                LogStatus("CompressorNegativeRatio", StatusType.HdrError);
                LogMessage(MessageLogType.CriticalError, AHResources.Resources.NegativePRatioErr);
                throw (new System.Exception(AHResources.Resources.NegativePRatioErrComp));
            }

            failed = base.CheckGeometry();

            return failed;
        }

        #endregion

        #region Methods overloaded from PipeFitting

        /// <summary>
        /// Calculate the fitting's pressure drop (or boost) along the solving direction.
        /// </summary>
        /// <returns>
        /// Compressor's pressure drop (boost), Pa.
        /// </returns>
        public override double CalculatePressureDrop()
        {
            bool succeeded = true;

            // Inputs are checked only in unknown or pressure-drop mode. Other modes go straight to
            // the calculation.
            if (calculationMode == CalculationMode.UnknownMode ||
                calculationMode == CalculationMode.PressureDropMode)
            {
                succeeded = CheckingForDPCalculation();
            }

            if (succeeded)
            {
                double dp = 0;
                // Any method other than direct delta-P or pressure ratio leaves dp at 0.
                if (methodType == MethodType.DirectDeltaPMethod)
                {
                    // A negative product means the solve runs against the flow, so dp is +deltaP.
                    // Along the flow it is -deltaP, a negative drop, i.e. a boost.
                    if (StepwiseFactor * FlowDirectionFactor < 0)
                        dp = deltaP;
                    else
                        dp = -deltaP;
                }
                else if (methodType == MethodType.PressureRatioMethod)
                {
                    // Uses the phase 0 pressure at the start port. Example: ratio 2 at 100 kPa
                    // gives dp = +100 kPa against the flow and -50 kPa along it.
                    if (StepwiseFactor * FlowDirectionFactor < 0)
                        dp = (pRatio - 1) * (Ports[StartPortNo].Stream.GetPhaseByID(0).Pressure.Value);
                    else
                        dp = -(1.0 - 1.0 / pRatio) * (Ports[StartPortNo].Stream.GetPhaseByID(0).Pressure.Value);
                }

                // Only pressure-drop mode pushes the result to the other port.
                if (this.calculationMode == CalculationMode.PressureDropMode)
                {
                    updateOtherPort(CalculatedResult.PressureDrop, dp);
                }

                return dp;
            }

            // FEMPTY tells the caller that the pre-calculation check failed.
            return RealValue.FEMPTY;
        }

        #endregion

        #region virtual methods

        /// <summary>
        /// Create numerical model for the fitting resistance and holdup calculations.
        /// </summary>
        /// <param name="lMethod">Calculation method.</param>
        /// <param name="stream">Inlet stream of the fitting.</param>
        /// <returns>
        /// Numerical model of the fitting.
        /// </returns>
        protected override PipeFlowPressureSolver CreateIncompressibleSolver(MethodType lMethod, IFlowStream stream)
        {
            PipeFlowPressureSolver r = null;

            r = new PipeFlowPressureSolverLengthMethod();

            // Only a factor of exactly 1.0 selects the outlet gradient. Any other value, including
            // -1, selects the inlet.
            if (this.StepwiseFactor == 1.0)
            {
                r.GradientEstimate = GradientEstimateMethod.Outlet;
            }
            else
            {
                r.GradientEstimate = GradientEstimateMethod.Inlet;
            }

            r.HeatFlux = 0;
            r.PhysicalPropertyPackage = physicalPropertyPackage;
            r.Accuracy = this.RequiredAccuracy;
            double diameter = this.Ports[0].Diameter.Value;
            r.SetGeometricalParameters(diameter, diameter, 0);
            r.IncludeMomentumEnergy = this.IncludeKineticEnergy;
            r.Correlation = this.CreateCorrelation(lMethod, stream);

            // The log is attached only when the logger is a MessageLogger. Otherwise the solver
            // runs without one.
            if (this.LogMessages is MessageLogger)
            {
                r.Log = (MessageLogger)this.LogMessages;
            }

            return r;
        }

        /// <summary>
        /// Serialize an instance of <see cref="Compressor"/> to its 
        /// string representation.
        /// </summary>
        /// <returns>
        /// Serialized string of <see cref="Compressor"/>.
        /// </returns>
        public override string ToString()
        {
            return AHResources.Resources.FittingCompressor;
        }

        #endregion

        #endregion
    }
}
