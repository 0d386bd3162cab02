using System;

using BelneLia.Components.Utilities;

using BelneLia.Hydraulics.PropertyUtilities;
using BelneLia.Hydraulics.HTFSMethodLib;
using BelneLia.Hydraulics.FluidFlow;
using BelneLia.Hydraulics.FluidFlowInterfaceAndEnum;
using BelneLia.Hydraulics.Utilities;

namespace BelneLia.Hydraulics.PipeFittingServer
{
    /// <summary>
    /// PipeCell class that calculates the pressure drop over a straight pipe cell
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public class PipeCell : PipeFitting, IPipeCell
    {
        #region Private Data

        private IRealValue length;
        private double angle;
        private double roughness;
        private double frictionFactor;

        private double htc;
        private double heatFlux;
        private double externalTemp;
        private double Rto;
        private bool isAdiabatic;
        private double pRatio;
        private double lowestPressure;

        private FrictionFactorMethodEnum mFrictionFactorMethod;
        private AccelerationPressureMethodEnum mAccelerationMethod;
        private StaticHeadContributionEnum mStaticHeadMethod;
        private double mFittingCoeffA;
        private double mFittingCoeffB;
        private double mFittingRoughness;
        private double mLengthMultiplier;
        private double mEquivLength;
        private double mRe;
        private double mLiquidHoldup;
        private double mWaterHoldup;
        private bool mUseAGAHead;

        #endregion Private Data

        #region Constructors

        /// <summary>
        /// Creates a new instance of the PipeCell class 
        /// </summary>
        public PipeCell()
            : base(2)
        {
            InitialisePipeCell();
        }

        /// <summary>
        /// Creates a new instance of the PipeCell class 
        /// </summary>
        /// <param name="Diameter">The diameter</param>
        /// <param name="Length">The pipe length</param>
        /// <param name="Angle">The pipe angle</param>
        /// <param name="StreamIn">The inlet stream</param>
        /// <param name="StreamOut">The outlet stream</param>
        public PipeCell(double Diameter, double Length, double Angle, IFlowStream StreamIn, IFlowStream StreamOut)
            : base(2)
        {
            // Both ports get the same diameter, and the calculation reads only the start port
            // diameter.
            this.Ports[0].Diameter.Value = Diameter;
            this.Ports[0].Stream = StreamIn;

            this.Ports[1].Diameter.Value = Diameter;
            this.Ports[1].Stream = StreamOut;

            // InitialisePipeCell creates the length object, so it must run before Length is
            // assigned. It does not touch the ports set above.
            InitialisePipeCell();
            length.Value = Length;
            angle = Angle;
        }


        /// <summary>
        /// Creates a new instance of the PipeCell class 
        /// </summary>
        /// <param name="PortIn">The inlet port</param>
        /// <param name="PortOut">The outlet port</param>
        /// <param name="Length">The pipe length</param>
        /// <param name="Angle">The pipe angle</param>

        public PipeCell(IPort PortIn, IPort PortOut, double Length, double Angle)
            : base(new IPort[] { PortIn, PortOut })
        {
            // InitialisePipeCell must run before the length is assigned, because it replaces the
            // length object.
            InitialisePipeCell();
            length.Value = Length;
            angle = Angle;
        }

        #endregion Constructors

        #region Interface Implementation

        #region IPipeCell Members
        /// <summary>
        /// Gets or sets the pipe length
        /// </summary>

        public IRealValue Length
        {
            get { return length; }
            set { length = value; }
        }

        /// <summary>
        /// Gets or sets the angle of the pipe expresed in degrees
        /// </summary>
        public double Angle
        {
            get { return angle; }
            set { angle = value; }
        }

        /// <summary>
        /// Gets or sets the pipe roughness
        /// </summary>
        public double Roughness
        {
            get { return roughness; }
            set { roughness = value; }
        }

        /// <summary>
        /// Used to return the used friction factor by the calculation.
        /// </summary>
        public double FrictionFactor
        {
            get { return frictionFactor; }

            set { frictionFactor = value; }
        }

        /// <summary>
        /// Get or sets the  heat transfer coefficient of the pipe material.
        /// </summary>
        public double HTC
        {

            get { return htc; }
            set
            {
                htc = value;
                if (value > 0)
                    this.isAdiabatic = false;
            }
        }
        /// <summary>
        /// Gets or sets the  heat loss rate of the pipe.
        /// </summary>
        public double HeatFlux
        {
            get { return heatFlux; }
            set
            {
                heatFlux = value;
                // Only a nonzero value other than RealValue.FEMPTY clears the adiabatic flag.
                // Setting zero or FEMPTY leaves the flag as it was, so this setter never makes the
                // cell adiabatic again.
                if (Math.Abs(value) > 0 && value != RealValue.FEMPTY)
                    isAdiabatic = false;
            }
        }
        /// <summary>
        /// Gets or sets the temperature of the pipe exterior region.
        /// </summary>
        public double ExternalTemperature
        {
            get { return externalTemp; }
            set
            {
                // This is the only setter that can set isAdiabatic back to true. A value of zero
                // or below makes the cell adiabatic even if HTC, HeatFlux or
                // ExternalThermalResistance were set earlier, so the order of assignment matters.
                externalTemp = value;
                if (value > 0)
                { this.isAdiabatic = false; }
                else
                { this.isAdiabatic = true; }
            }
        }
        /// <summary>
        /// Gets or sets the thermal resistance of the exterior region.
        /// </summary>
        public double ExternalThermalResistance
        {
            get { return Rto; }
            set
            {
                Rto = value;
                if (value > 0)
                    this.isAdiabatic = false;
            }
        }

        /// <summary>
        /// Get and sets the estimates pressure ratio over the pipe at the upstream pressure.
        /// </summary>
        public double EstimatedPressureRatio
        {
            get { return pRatio; }
            set
            {
                // Accepted values run from 0.01 to 0.1 inclusive. Anything outside throws and
                // leaves the previous ratio in place.
                if ((value > 0.1) || (value < 0.01))
                    throw new ArgumentOutOfRangeException("EstimatedPressureRatio", value, "should in the range of 0.1 - 0.01");
                pRatio = value;
            }
        }
        /// <summary>
        /// Gets and sets the limit applied to the calculated downstream pressure.
        /// </summary>
        public double LowestPressure
        {
            get { return lowestPressure; }
            set { lowestPressure = value; }
        }

        /// <summary>
        /// Used to set the friction factor calculation method used by the fittig. This property should be left default in most instance.
        /// </summary>
        public FrictionFactorMethodEnum FrictionFactorMethod
        {
            get { return mFrictionFactorMethod; }
            set { mFrictionFactorMethod = value; }
        }

        /// <summary>
        /// Used to set the method of calculation of the acceleration pressure drop in the pipe. This should be left default for most instance.
        /// </summary>
        public AccelerationPressureMethodEnum AccelerationMethod
        {
            get { return mAccelerationMethod; }
            set { mAccelerationMethod = value; }
        }

        /// <summary>
        /// Gets and sets the static head calcualtion method used by the PipeCell. This parameter should be left default in most instances.
        /// </summary>
        public StaticHeadContributionEnum StaticHeadMethod
        {
            get { return mStaticHeadMethod; }
            set { mStaticHeadMethod = value; }
        }

        /// <summary>
        /// Gets and sets the varialbel A of the fitting model. This is usually applicable to K-Style fitting.
        /// </summary>
        public double FittingCoeffA
        {
            get { return mFittingCoeffA; }
            set { mFittingCoeffA = value; }
        }

        /// <summary>
        /// Gets and sets the varialbe B of the fitting model. This is usually applied to K-Style fitting.
        /// </summary>
        public double FittingCoeffB
        {
            get { return mFittingCoeffB; }
            set { mFittingCoeffB = value; }
        }

        /// <summary>
        /// Gets and sets the equivalent fitting roughness. This value is usually applicable to the K-Style fitting.
        /// </summary>
        public double FittingRoughness
        {
            get { return mFittingRoughness; }
            set { mFittingRoughness = value; }
        }

        /// <summary>
        /// Gets and sets the multiplier applied to the pipe length. This is usually left default unless a length multiplier is needed to account for imperfection in the calculation.
        /// </summary>
        public double LengthMultiplier
        {
            get { return mLengthMultiplier; }
            set { mLengthMultiplier = value; }
        }

        /// <summary>
        /// Gets the equivaelnt length of pipe from this PipeCell.
        /// </summary>
        public double EquivalentLength
        {
            get { return mEquivLength; }
        }

        /// <summary>
        /// Gets the Reynolds number of the fluid during the last pressure calculation.
        /// </summary>
        public double ReynoldsNumber
        {
            get { return mRe; }
        }

        /// <summary>
        /// Gets the liquid holdup in the pipe
        /// </summary>
        public double LiquidHoldup
        {
            get { return mLiquidHoldup; }
        }

        /// <summary>
        /// Gets the water holdup inside the pipe
        /// </summary>
        public double WaterHoldup
        {
            get { return mWaterHoldup; }
        }

        /// <summary>
        /// Gets and sets a flag that determines whether to use the AGA Head Equation
        /// </summary>
        public bool UseAGAHead
        {
            get { return mUseAGAHead; }
            set { mUseAGAHead = value; }
        }

        #endregion


        /// <summary>
        /// Calculates the downstream or upstream pressure  given the geometry, material and method options.
        /// </summary>
        /// <returns>Calculated pressure drop.</returns>
        /// <seealso cref="PipeFitting.CalculationMode">Calculation mode.</seealso>
        public override double CalculatePressureDrop()
        {
            bool check = true;
            double calculatedPressureDrop = RealValue.FEMPTY;

            try
            {
                // Geometry and input checks run only in unknown or pressure drop mode. Other modes
                // go straight to the solve.
                if (this.calculationMode == CalculationMode.UnknownMode || this.calculationMode == CalculationMode.PressureDropMode)
                {
                    check = CheckingForDPCalculation();
                }

                if (check)
                {
                    // The flow area and both solvers use the start port diameter only, so the cell
                    // is treated as having a single constant bore.
                    double area = HTFSUtility.FlowArea(this.Ports[this.StartPortNo].Diameter.Value);

                    IFlowStream streamIn = this.Ports[this.StartPortNo].Stream;
                    IFlowStream streamOut = this.Ports[this.EndPortNo].Stream;

                    // The inlet check runs before any solve, so a choked inlet skips both solvers
                    // and calculatedPressureDrop stays RealValue.FEMPTY.
                    if (this.checkChoking == true)
                        this.IsChoked = PipeFlowFunctions.isExcessSpeedOfSound(physicalPropertyPackage, streamIn, area);

                    if (!this.IsChoked)
                    {
                        calculatedPressureDrop = 0;
                        this.DH = 0;

                        if (this.methodType == MethodType.AdiabaticGasMethod || this.methodType == MethodType.IsothermalGasMethod)
                        {
                            if (this.CompressiblePressureCalculation(streamOut, streamIn, this.Length.Value, this.StepwiseFactor, this.FlowDirectionFactor))
                            {
                                // The sign is outlet minus inlet, so a falling pressure along the
                                // flow gives a negative value.
                                calculatedPressureDrop = streamOut.GetPhaseByID(0).Pressure.Value -
                                                         streamIn.GetPhaseByID(0).Pressure.Value;

                                // DH is the enthalpy change from inlet to outlet of the first
                                // phase.
                                this.DH = streamOut.GetPhaseByID(0).Enthalpy.Value - streamIn.GetPhaseByID(0).Enthalpy.Value;

                                // The gas solvers give no split into friction, gravity and
                                // acceleration, so all three are marked empty rather than left
                                // from an earlier run.
                                this.DPf = RealValue.FEMPTY;
                                this.DPz = RealValue.FEMPTY;
                                this.DPa = RealValue.FEMPTY;
                            }
                        }
                        else
                        {

                            PipeFlowPressureSolver solver = this.CreateIncompressibleSolver(this.methodType, streamIn);

                            if (solver != null && solver.CalculateUnknownStream(streamOut, streamIn,
                                this.Length.Value, this.StepwiseFactor, this.FlowDirectionFactor))
                            {

                                // Choking is checked again at the outlet after the solve, because
                                // the inlet check alone does not cover the state the solver
                                // produced.
                                if (this.checkChoking == true)
                                    this.IsChoked = PipeFlowFunctions.isExcessSpeedOfSound(physicalPropertyPackage, streamOut, area);

                                calculatedPressureDrop = streamOut.GetPhaseByID(0).Pressure.Value -
                                                         streamIn.GetPhaseByID(0).Pressure.Value;

                                this.DH = streamOut.GetPhaseByID(0).Enthalpy.Value - streamIn.GetPhaseByID(0).Enthalpy.Value;

                                // This cast holds only because CreateIncompressibleSolver assigns
                                // the result of CreateCorrelation, which always returns a
                                // PipeCorrelationManager. An override returning another type would
                                // fail here.
                                FlowRegimeEnum fr = ((PipeCorrelationManager)solver.Correlation).EstimateFlowPattern();
                                // Both streams receive the same regime, since the cell is solved
                                // with one average state.
                                streamIn.FlowRegime = fr.ToString();
                                streamOut.FlowRegime = fr.ToString();

                                FlowRegimeEnum wfr = ((PipeCorrelationManager)solver.Correlation).EstimateWaterFlowPattern();
                                streamIn.WaterFlowRegime = wfr.ToString();
                                streamOut.WaterFlowRegime = wfr.ToString();

                                mLiquidHoldup = ((PipeCorrelationManager)solver.Correlation).CalculateLiquidHoldUp();
                                mWaterHoldup = ((PipeCorrelationManager)solver.Correlation).CalculateWaterHoldUp();

                                this.DPf = solver.FrictionPressureDrop;
                                this.DPz = solver.GravityPressureDrop;
                                this.DPa = solver.AccelerationPressureDrop;

                                // The equivalent length, friction factor and Reynolds number are
                                // refreshed only after a successful solve. On failure they keep
                                // their last values.
                                this.mEquivLength = ((PipeCorrelationManager)solver.Correlation).EquivalentPipeLength;
                                this.frictionFactor = ((PipeCorrelationManager)solver.Correlation).UsedFrictionFactor;
                                this.mRe = ((PipeCorrelationManager)solver.Correlation).UsedReynoldsNumber;
                            }
                        }
                    }

                    if (this.calculationMode == CalculationMode.PressureDropMode)
                    {

                        if (IsChoked)
                        {

                            if (this.StepwiseFactor > 0)
                            {
                                PipeFlowFunctions.getChokingCondition(physicalPropertyPackage, this.Ports[1].Stream, this.Ports[0].Stream,
                                    this.Ports[0].Diameter.Value, getMinimumDiameter(),
                                    (int)this.methodType,
                                    this.requiredAccuracy,
                                    this.StepwiseFactor
                                    );

                                this.LogMessage(MessageLogType.Error, AHResources.Resources.FlowChokedUpstreamEstimated);
                            }
                            else
                            {
                                this.LogStatus("ChokedFlowInletSpec", StatusType.HdrError);
                                throw new Exception(AHResources.Resources.ChokedFlowInletPSpec);
                            }

                            // Control reaches this point only with StepwiseFactor above zero,
                            // because the other branch has already thrown. -1 is returned in place
                            // of a pressure drop.
                            if (this.task != TaskType.Design || this.StepwiseFactor > 0)
                                return -1;
                            else
                                throw new Exception(AHResources.Resources.ChokedFlowTxt);
                        }
                        // The other port is updated only for an unchoked result in pressure drop
                        // mode.
                        this.updateOtherPort(CalculatedResult.PressureDrop, calculatedPressureDrop);
                    }

                    return calculatedPressureDrop;
                }
                else
                    return 0;
            }
            catch (Exception ex)
            {
                // The original exception is kept as the inner exception, and the method name is
                // added to the message.
                throw new Exception(string.Format(AHResources.Resources.MethodFailed, "PipeCell.CalculatePressureDrop"), ex);
            }
        }

        protected override bool CompressiblePressureCalculation(IFlowStream unknownStream, IFlowStream knownStream,
                double fittingLength, double stepFactor, double flowFactor)
        {
            bool check = false;

            // Only the two gas methods are handled here. Any other method returns false without
            // touching either stream.
            if (this.methodType == MethodType.IsothermalGasMethod || this.methodType == MethodType.AdiabaticGasMethod)
            {
                GasPressureSolver solver = null;

                if (this.methodType == MethodType.IsothermalGasMethod)
                    solver = new IsothermalGasPressureSolver();
                else if (this.methodType == MethodType.AdiabaticGasMethod)
                    solver = new AdiabaticGasPressureSolver();

                if (solver != null)
                {
                    solver.PipeRoughness = this.Roughness;
                    solver.Accuracy = this.RequiredAccuracy;
                    double diameter = this.Ports[this.StartPortNo].Diameter.Value;
                    // The same diameter is given for both ends, matching the constant-bore
                    // assumption.
                    solver.SetGeometricalParameters(diameter, diameter, this.Angle);
                    solver.PhysicalPropertyPackage = this.physicalPropertyPackage;
                    solver.FrictionFactorMethod = this.mFrictionFactorMethod;
                    solver.IncludeMomentumEnergy = this.IncludeKineticEnergy;
                    solver.FittingCoeffA = this.FittingCoeffA;
                    solver.FittingCoeffB = this.FittingCoeffB;
                    solver.FittingRoughness = this.FittingRoughness;
                    solver.PipeLengthMultiplier = this.LengthMultiplier;
                    solver.RatedFlowRatio = this.RatedFlowRatio;

                    check = solver.CalculateUnknownStream(unknownStream, knownStream, fittingLength, stepFactor, flowFactor);
                    if (check)
                    {
                        this.mEquivLength = solver.EquivalentPipeLength;
                        this.frictionFactor = solver.UsedFrictionFactor;
                        this.mRe = solver.UsedReynoldsNumber;
                        // The gas solvers do not estimate a flow pattern, so both streams are
                        // marked undefined. The holdups keep their previous values.
                        knownStream.FlowRegime = FlowRegimeEnum.UndefinedFlow.ToString();
                        unknownStream.FlowRegime = FlowRegimeEnum.UndefinedFlow.ToString();
                    }
                }
            }
            return check;
        }

        /// <summary>
        /// Creates a flow correlation for this <c>PipeCell</c> when the selected two-phase flow model is also a correlation dependent. Otherwise, returns one that produces zero output all the time.
        /// </summary>
        /// <param name="lMethod">The flow method. This parameter can be used for switch off unused model to speed up the calculation.</param>
        /// <param name="stream">The fluid stream going through the <c>PipeCell</c>.</param>
        /// <returns>A flow correlation for this <c>PipeCell</c>.</returns>
        public override ICorrelationManager CreateCorrelation(MethodType lMethod, IFlowStream stream)
        {
            IPressureGradientCorrelation pgCorr;
            ILiquidHoldUpCorrelation hdCorr;
            IFlowRegimeCorrelation frCorr;

            // The correlation is chosen from the cell's methodType field. The default branch
            // covers every method without its own case, using the HTFS correlations.
            switch (this.methodType)
            {
                case MethodType.CraneMethod:
                    pgCorr = new CranePressureGradientCorrelation();
                    hdCorr = new HomogeneousLiquidHoldUpCorrelation();
                    // A null flow regime correlation is passed for methods that have no regime
                    // model of their own.
                    frCorr = null;
                    break;
                case MethodType.DunsRosMethod:
                    pgCorr = new DunsAndRosPressureGradientCorrelation();
                    hdCorr = new DunsAndRosLiquidHoldUpCorrelation();
                    frCorr = new DunsAndRosFlowRegimeCorrelation();
                    break;
                case MethodType.AzizGovierFogarasiMethod:
                    pgCorr = new AGFPressureGradientCorrelation();
                    hdCorr = new AGFLiquidHoldUpCorrelation();
                    frCorr = new AGFFlowRegimeCorrelation();
                    break;
                case MethodType.GregoryAzizMandhaneMethod:
                    pgCorr = new GAMPressureGradientCorrelation();
                    hdCorr = new HomogeneousLiquidHoldUpCorrelation();
                    frCorr = new MandhaneFlowRegimeCorrelation();
                    break;
                case MethodType.OrkiszewskiMethod:
                    pgCorr = new ORKPressureGradientCorrelation();
                    hdCorr = new ORKLiquidHoldUpCorrelation();
                    frCorr = new ORKFlowRegimeCorrelation();
                    break;
                case MethodType.LockhartMartinelliMethod:
                    pgCorr = new LockhartMartinelliPressureGradientCorrelation();
                    hdCorr = new HomogeneousLiquidHoldUpCorrelation();
                    frCorr = null;
                    break;
                case MethodType.HagedornBrownMethod:
                    pgCorr = new HagedornBrownPressureGradientCorrelation();
                    hdCorr = new HagedornBrownLiquidHoldUpCorrelation();
                    frCorr = null;
                    break;
                case MethodType.DuklerMethod:
                    pgCorr = new DuklerPressureGradientCorrelation();
                    hdCorr = new DuklerLiquidHoldUpCorrelation();
                    frCorr = null;
                    break;
                case MethodType.BeggsBrillMethod:
                    pgCorr = new BeggsBrillPressureGradientCorrelation();
                    hdCorr = new BeggsBrillLiquidHoldUpCorrelation();
                    frCorr = new BeggsBrillFlowRegimeCorrelation();
                    break;
                case MethodType.TulsaUnifiedModel2P:
                    pgCorr = new TulsaUnifiedCorrelation();
                    ((TulsaUnifiedCorrelation)pgCorr).TwoPhaseVersion = true;
                    hdCorr = (TulsaUnifiedCorrelation)pgCorr;
                    frCorr = (TulsaUnifiedCorrelation)pgCorr;
                    break;
                case MethodType.TulsaUnifiedModel3P:
                    pgCorr = new TulsaUnifiedCorrelation();
                    ((TulsaUnifiedCorrelation)pgCorr).TwoPhaseVersion = false;
                    hdCorr = (TulsaUnifiedCorrelation)pgCorr;
                    frCorr = (TulsaUnifiedCorrelation)pgCorr;
                    break;
                default:
                    pgCorr = new HTFSPressureGradientCorrelation();
                    hdCorr = new HTFSLiquidHoldUpCorrelation();
                    frCorr = null;
                    break;
            }

            double diameter = this.Ports[this.StartPortNo].Diameter.Value;

            return new PipeCorrelationManager(pgCorr, hdCorr, frCorr, stream, diameter, this.Length.Value, this.Angle, this.Roughness)
            {
                FrictionFactorMethod = this.FrictionFactorMethod, 
                FittingCoeffA = FittingCoeffA, 
                FittingCoeffB = FittingCoeffB, 
                FittingRoughness = FittingRoughness, 
                PipeLengthMultiplier = this.LengthMultiplier, 
                UseAGAHead = this.mUseAGAHead
            };
        }

        protected override PipeFlowPressureSolver CreateIncompressibleSolver(MethodType lMethod, IFlowStream stream)
        {
            PipeFlowPressureSolver solver;
            // Every method type ends up with the average-properties solver with its inner loop
            // switched off.
            switch (this.methodType)
            {
                default:
                    {
                        solver = new PipeFlowPressureSolverAveragePropertiesMethod();
                        (solver as PipeFlowPressureSolverAveragePropertiesMethod).DoInnerLoop = false;
                        break;
                    }
            }

            // With isAdiabatic set, any HeatFlux, HTC or external temperature values are ignored
            // and only a zero heat flux is passed on.
            if (this.isAdiabatic)
                solver.HeatFlux = 0;
            else
            {
                solver.HeatFlux = this.HeatFlux;
                solver.ExternalTemperature = this.externalTemp;
                // The pipe coefficient and the exterior resistance are combined in series. For
                // example, htc = 10 and Rto = 0.05 give 1 / (0.1 + 0.05) ≈ 6.67. When htc is zero
                // the coefficient is zero, whatever Rto holds.
                solver.HeatTransferCoefficient = this.htc > 0 ? 1 / (1 / this.htc + this.Rto) : 0;
            }

            solver.PhysicalPropertyPackage = this.physicalPropertyPackage;
            solver.Accuracy = this.RequiredAccuracy;

            double diameter = this.Ports[this.StartPortNo].Diameter.Value;
            solver.SetGeometricalParameters(diameter, diameter, this.Angle);
            solver.IncludeMomentumEnergy = this.IncludeKineticEnergy;
            solver.StaticHeadMethod = this.StaticHeadMethod;
            solver.GradientEstimate = GradientEstimateMethod.Average;
            solver.IncludeAccelerationPressureDrop = this.AccelerationMethod;
            // The enthalpy change is not computed by this solver. DH is taken afterwards from the
            // stream enthalpies.
            solver.CalculateEnthalpyChange = false;

            // Deceleration pressure drop is ignored only for the Dukler method.
            if (this.methodType == MethodType.DuklerMethod) 
                solver.IgnoreDeccelerationPressureDrop = true;
            else 
                solver.IgnoreDeccelerationPressureDrop = false;

            solver.RatedFlowRatio = this.RatedFlowRatio;
            solver.Correlation = CreateCorrelation(lMethod, stream);

            // The log is passed on only when the logger is a MessageLogger. Otherwise the solver
            // keeps its own log setting.
            if (this.LogMessages is MessageLogger)
                solver.Log = (MessageLogger)this.LogMessages;

            return solver;

        }
        #endregion Interface Implementation


        /// <summary>
        /// Check all of the geomtrical and options data across the pipeCell
        /// </summary>
        /// <returns>true if all of the inputs is correct otherwise false</returns>
        protected override bool CheckGeometry()
        {
            bool check = true;

            // A missing length throws after logging, rather than returning false, so the caller
            // never sees a false result for this case.
            if (this.length.IsUnknown)
            {
                this.LogStatus("PipeLengthRequired", StatusType.HdrError);
                this.LogMessage(MessageLogType.Error, AHResources.Resources.PipeLengthNeeded1);
                throw new Exception(AHResources.Resources.PipeLengthNeeded2);
            }

            // The angle is in degrees and must lie between -90 and 90 inclusive.
            if (Math.Abs(this.angle) > 90)
            {
                this.LogStatus("PipeBadInclinationAngleRange", StatusType.HdrError);
                this.LogMessage(MessageLogType.Error, AHResources.Resources.PipeInclineTooLarge1);
                throw new Exception(AHResources.Resources.PipeInclineTooLarge2);
            }

            check = base.CheckGeometry();

            return check;
        }

        /// <summary>
        /// Performs energy balance across the pipeCell and updates the state of the outlet stream
        /// </summary>
        /// <returns>true if calculation is ok otherwise false</returns>
        public override bool MakeEnergyBalance()
        {
            try
            {
                bool check = false;

                // This test reads htc and heatFlux directly, not isAdiabatic. A nonzero value runs
                // the full Calculate, so the outlet state comes from the pressure solve rather
                // than the base energy balance.
                if (this.htc != 0 || this.heatFlux != 0)
                {
                    double value;
                    CalculatedResult result = this.Calculate(out value);

                    if (result != CalculatedResult.Failed && result != CalculatedResult.NoResult)
                        check = true;
                }
                else
                    check = base.MakeEnergyBalance();

                return check;
            }
            catch (Exception e)
            {
                throw new Exception(string.Format(AHResources.Resources.MethodFailed, "PipeCell.MakeEnergyBalance"), e);
            }
        }

        #region Private Function

        /// <summary>
        /// Initialised all PipeCell variables
        /// </summary>
        private void InitialisePipeCell()
        {
            length = new RealValue();
            angle = 0;
            roughness = 0;
            frictionFactor = 0;

            htc = 0;
            heatFlux = 0;
            externalTemp = 0;
            Rto = 0;
            // A new cell starts adiabatic until one of the heat transfer setters clears the flag.
            this.isAdiabatic = true;
            // The default of 0.025 lies inside the range that EstimatedPressureRatio accepts.
            this.pRatio = 0.025;
            this.lowestPressure = 1e4;

            mFrictionFactorMethod = FrictionFactorMethodEnum.Automatic;
            mStaticHeadMethod = StaticHeadContributionEnum.Include;
            mAccelerationMethod = AccelerationPressureMethodEnum.IncludeButDoNotIterate;
            mFittingCoeffA = 0;
            mFittingCoeffB = 0;
            mFittingRoughness = 0;
            // A multiplier of 1 leaves the pipe length unchanged.
            mLengthMultiplier = 1;
            // The holdups stay empty until a successful incompressible solve sets them.
            mLiquidHoldup = RealValue.FEMPTY;
            mWaterHoldup = RealValue.FEMPTY;
        }
        #endregion Private Function

        #region Overrides
        public override string ToString()
        {
            return AHResources.Resources.FittingPipeCell ;
        }
        #endregion
    }
}
