/*
 * Abstract base for two-port bends: it holds bend angle, radius, a nominal K and a pressure floor,
 * validates geometry, and computes pressure drop either through an incompressible pipe-flow solver
 * or through three direct routines (Crane, Crane-HTFS, stepwise HTFS). The direct routines rely on
 * the subclass's CalculateKAndf for K and the friction factor. Both ports share one diameter, port
 * 0 as inlet and port 1 as outlet. Results are written to the shared fields DPf, DPa, DH and
 * IsChoked, and the choked flag also stops the HTFS march.
 */
using System;
using BelneLia.Components.Utilities;
using BelneLia.Hydraulics.PropertyUtilities;
using BelneLia.Hydraulics.FluidFlow;
using BelneLia.Hydraulics.HTFSMethodLib;
using BelneLia.Hydraulics.CraneMethodLib;
using BelneLia.Hydraulics.FluidFlowInterfaceAndEnum;
using BelneLia.Hydraulics.Utilities;

namespace BelneLia.Hydraulics.PipeFittingServer
{
    using AHResources;

    /// <summary>
    /// Bend class is the base class of smooth bend, mitre bend and welding bend.
    /// It inherit from PipeFitting Class and implements IBend Interface
    /// </summary>

    [System.Runtime.InteropServices.ComVisible(false)]
    public abstract class Bend : PipeFitting, IBend
    {

        /// <summary> the bending angle </summary>
        protected double angle;
        /// <summary> the bending radius, for non-standard pipefittings </summary>
        protected double radius;
        /// <summary> the resistance coefficient of the bending </summary>
        protected double K;
        /// <summary>
        /// Pressure floor for the HTFS march; a step whose pressure falls below it marks the flow
        /// as choked at the outlet.
        /// </summary>
        private double lowestPressure;

        /// <summary>
        /// Calculate the K factor and friction factor of the pipe fitting with its parameters
        /// </summary>
        /// <param name="MassFlux">mass flux in the pipe fitting : kg/s/m2</param>
        /// <param name="K">loss coefficient </param>
        /// <param name="f">friction factor </param>
        /// <param name="stream">a clone of the inlet stream </param>
        public abstract void CalculateKAndf(IFlowStream stream, double MassFlux, out double K, out double f);


        /// <summary> Default Constructor </summary>
        public Bend()
            : base(2)
        {
            InitialiseBend();

        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="Diameter"> Bend diameter</param>
        /// <param name="StreamIn"> Inlet stream </param>
        /// <param name="StreamOut"> Outlet stream </param>
        public Bend(double Diameter, IFlowStream StreamIn, IFlowStream StreamOut)
            : base(2)
        {
            // Both ports get the same diameter, so the bend has no area change; the inlet stream
            // goes on port 0 and the outlet stream on port 1.
            Ports[0].Diameter.Value = Diameter;
            Ports[0].Stream = StreamIn;

            Ports[1].Diameter.Value = Diameter;
            Ports[1].Stream = StreamOut;

            // Called after the port diameters are set, so the default radius is three diameters;
            // for example, 0.2 gives 0.6.
            InitialiseBend();
        }


        /// <summary> Constructor. It defines the four basic parameters: bend diameter, bending angle, bending radius,inlet stream and outlet stream   </summary>
        /// <param name="Diameter"> Bend diameter</param>
        /// <param name="Angle"> Bending angle </param>
        /// <param name="Radius"> Bending radius </param>
        /// <param name="StreamIn"> Inlet stream </param>
        /// <param name="StreamOut"> Outlet stream </param>
        public Bend(double Diameter, double Angle, double Radius, IFlowStream StreamIn, IFlowStream StreamOut)
            : base(2)
        {
            Ports[0].Diameter.Value = Diameter;
            Ports[0].Stream = StreamIn;

            Ports[1].Diameter.Value = Diameter;
            Ports[1].Stream = StreamOut;

            InitialiseBend();
            // Defaults are applied first, so the given angle and radius override 90 and three
            // diameters.
            this.angle = Angle;
            this.radius = Radius;
        }

        private void InitialiseBend()
        {
            // Default is a 90 degree bend with a zero nominal K and a floor of 10000 in the
            // stream's pressure units.
            angle = 90;
            radius = Ports[0].Diameter.Value * 3;
            K = 0;
            lowestPressure = 10000;

        }


        #region "Public properties"


        /// <summary> Angle property </summary>
        public double Angle { get { return angle; } set { angle = value; } }

        /// <summary> Radius property</summary>
        public double Radius { get { return radius; } set { radius = value; } }

        /// <summary> Gets or sets the nominal K factor.</summary>
        public double KFactor { get { return K; } set { K = value; } }

        /// <summary> Gets or sets the lowest pressure.</summary>
        public double LowestPressure { get { return lowestPressure; } set { lowestPressure = value; } }


        #endregion

        #region "Protected methods"


        /// <summary> This method is used to check geometric properties of the fitting </summary>
        protected override bool CheckGeometry()
        {
            bool ok = true;
            // A zero radius is accepted; only a negative one throws. The angle must lie in 0 to
            // 180 inclusive.
            if (radius < 0)
            {
                LogStatus("BendNegativeRadius", StatusType.HdrError);
                LogMessage(MessageLogType.Critical, Resources.NegativeRadiusWarning);
                throw new Exception(Resources.NegativeRadiusWarningB);
            }

            if (angle < 0 || angle > 180)
            {
                LogStatus("BendTooLargeAngle", StatusType.HdrError);
                LogMessage(MessageLogType.Critical, Resources.AngleAbove180Warning);
                throw new Exception(Resources.AngleAbove180WarningB);
            }

            ok = base.CheckGeometry();

            return ok;
        }

        /// <summary> Calculate the pressure drop of the pipe fitting </summary>
        public override double CalculatePressureDrop()
        {
            var ok = true;
            // Pre-checks run only in pressure-drop or unknown mode; in other modes ok stays true.
            if (calculationMode == CalculationMode.PressureDropMode || calculationMode == CalculationMode.UnknownMode)
                ok = CheckingForDPCalculation();
            if (ok)
            {
                DPz = 0;
                double dp = 0;
                DH = 0.0;

                // The static pressure method reports no drop and builds no solver.
                if (methodType == MethodType.StaticPressureMethod)
                {
                    dp = 0.0;
                }
                else
                {
                    var stream0 = Ports[StartPortNo].Stream;
                    var pipeFlow = CreateIncompressibleSolver(methodType, stream0);

                    if (pipeFlow != null)
                    {
                        var stream1 = Ports[EndPortNo].Stream;
                        // Equivalent length defaults to 1 when the correlation cannot supply one.
                        double L_eq = 1;
                        var calc = pipeFlow.Correlation as IEquivalentLengthCorrelation;
                        if (calc != null)
                            L_eq = calc.CalculateEquivalentLength();

                        // The solver fills stream1 from stream0; dp and DH are outlet minus inlet
                        // on phase ID 0, and a solver failure returns FEMPTY.
                        if (pipeFlow.CalculateUnknownStream(stream1, stream0, L_eq, StepwiseFactor, FlowDirectionFactor))
                        {
                            dp = stream1.GetPhaseByID(0).Pressure.Value - stream0.GetPhaseByID(0).Pressure.Value;
                            DH = stream1.GetPhaseByID(0).Enthalpy.Value - stream0.GetPhaseByID(0).Enthalpy.Value;
                        }
                        else
                            return RealValue.FEMPTY;
                    }
                }


                // Only pressure-drop mode handles choking and updates the other port.
                if (calculationMode == CalculationMode.PressureDropMode)
                {
                    if (IsChoked)
                    {
                        // With a positive StepwiseFactor the choking condition is estimated and
                        // logged; otherwise it throws. After estimating, non-design tasks return
                        // -1 and design tasks throw.
                        if (StepwiseFactor > 0)
                        {
                            PipeFlowFunctions.getChokingCondition(physicalPropertyPackage, Ports[1].Stream, Ports[0].Stream, Ports[0].Diameter.Value, getMinimumDiameter(), (int)methodType, requiredAccuracy, StepwiseFactor);
                            LogMessage(MessageLogType.Critical, Resources.FlowChokedUpstreamEstimated);
                        }
                        else
                        {
                            LogStatus("ChokedFlowInletSpec", StatusType.HdrError);
                            throw new Exception(Resources.ChokedFlowInletPSpec);
                        }
                        if (task != TaskType.Design)
                        {
                            return -1;
                        }
                        else
                            throw new Exception(Resources.FatalErrorChoked);
                    }
                    else
                        updateOtherPort(CalculatedResult.PressureDrop, dp);
                }


                return dp;
            }
            else
                return RealValue.FEMPTY;
        }


        /// <summary>  This method creates the incompressible solver </summary>
        /// <param name="stream">stream to be cloned</param>
        /// <param name="lMethod"> The method type</param>
        protected override PipeFlowPressureSolver CreateIncompressibleSolver(MethodType lMethod, IFlowStream stream)
        {
            // HTFS uses a pressure-stepping solver with the HTFS momentum-energy delegate; every
            // other method uses a length-stepping solver.
            PipeFlowPressureSolver pipeFlow = null;
            if (lMethod == MethodType.HTFSMethod)
            {
                pipeFlow = new PipeFlowPressureSolverPressureMethod();

                pipeFlow.MomentumEnergyDelegate = new CalculateMomentumEnergyDelegate(HTFSMethodLib.HTFSUtility.MomentumEnergy);
                pipeFlow.GradientEstimate = GradientEstimateMethod.Average;

            }
            else
            {
                pipeFlow = new PipeFlowPressureSolverLengthMethod();

                if (StepwiseFactor == 1)
                    pipeFlow.GradientEstimate = GradientEstimateMethod.Average;
                else
                    pipeFlow.GradientEstimate = GradientEstimateMethod.Average;
            }



            pipeFlow.HeatFlux = 0;
            pipeFlow.PhysicalPropertyPackage = physicalPropertyPackage;
            pipeFlow.Accuracy = RequiredAccuracy;
            double d = Ports[0].Diameter.Value;
            // Inlet and outlet diameters are both the port 0 diameter, matching the two equal
            // ports set by the constructors.
            pipeFlow.SetGeometricalParameters(d, d, 0.0);
            pipeFlow.IncludeMomentumEnergy = this.IncludeKineticEnergy;
            pipeFlow.Correlation = CreateCorrelation(lMethod, stream);
            // The log is attached only when the logger is the concrete MessageLogger.
            if (LogMessages is MessageLogger) pipeFlow.Log = (MessageLogger)LogMessages;
            return pipeFlow;

        }


        /// <summary>
        /// Works on a clone of the start-port stream. G = mass flow / port area and DPf =
        /// 0.5*K*G^2/rho_m, signed by the step and direction factors; for example, K 0.3, G 1000
        /// and rho_m 1000 give 150. Returns FEMPTY when choked.
        /// </summary>
        protected double CalculateDPWithCraneMethod()
        {
            var port = Ports[StartPortNo];
            IFlowStream stream0 = (IFlowStream)port.Stream.Clone();
            double Area0 = HTFSUtility.FlowArea(port.Diameter.Value);
            double MassFlux = HTFSUtility.CalculateMassFlux(stream0.MassFlowrate.Value, Area0);
            double friction_f;
            double K;
            CalculateKAndf(stream0, MassFlux, out K, out friction_f);

            double rho_m = Crane.CalculateHomogeneousEquivalentDensity(stream0);

            DPf = 0.5 * K * MassFlux * MassFlux / rho_m * this.StepwiseFactor * this.FlowDirectionFactor;

            DPa = CalculateDPa(stream0, MassFlux, DPf);

            if (!IsChoked)
                return DPf + DPa;
            else
                return RealValue.FEMPTY;
        }

        /// <summary>
        /// Single-phase or liquid-only flow uses 0.5*K*G^2 over the equivalent density at angle 0;
        /// gas-liquid flow combines separate liquid and gas terms.
        /// </summary>
        protected double CalculateDPWithCrane_HTFSMethod()
        {
            var port = Ports[StartPortNo];

            IFlowStream stream0 = (IFlowStream)port.Stream.Clone();
            double Area0 = HTFSUtility.FlowArea(port.Diameter.Value);
            double MassFlux = HTFSUtility.CalculateMassFlux(stream0.MassFlowrate.Value, Area0);

            double friction_f;
            double K;
            CalculateKAndf(stream0, MassFlux, out K, out friction_f);


            var equivRho = HTFSUtility.CalculateEquivalentDensity(stream0, MassFlux, 0);



            if (stream0.NumberOfPhases < 2)
            {
                DPf = 0.5 * K * MassFlux * MassFlux / equivRho * StepwiseFactor * FlowDirectionFactor;
            }
            else if (stream0.GetPhaseByType(PhaseType.VaporOrGas) == null)
            {
                DPf = 0.5 * K * MassFlux * MassFlux / equivRho * StepwiseFactor * FlowDirectionFactor;
            }
            else
            {
                // friction_ l
                double phi = MassFlux * (1 - stream0.GetPhaseByType(PhaseType.VaporOrGas).MassFraction.Value);
                // Liquid term uses the liquid share of the mass flux and the combined liquid
                // density; the gas term below mirrors it with the gas fraction and gas density.
                double friction_l = 0.5 * K * phi * phi / stream0.CombinedLiquidPhase.Density.Value;


                // friction_ gas
                double phi_v = MassFlux * stream0.GetPhaseByType(PhaseType.VaporOrGas).MassFraction.Value;
                double friction_g = 0.5 * K * phi_v * phi_v / stream0.GetPhaseByType(PhaseType.VaporOrGas).Density.Value;

                // friction_ 2
                double C = TwoPhaseFlow.CoefficientCFor90DegreeBend(stream0.CombinedLiquidPhase.Density.Value, stream0.GetPhaseByType(PhaseType.VaporOrGas).Density.Value, radius / port.Diameter.Value);

                // Liquid and gas terms are combined with the bend coefficient C from the density
                // ratio and radius/diameter; for example, fl 100, fg 25 and C 2 give 100 + 2*50 +
                // 25 = 225.
                DPf = (friction_l + C * Math.Sqrt(friction_l * friction_g) + friction_g) * StepwiseFactor * FlowDirectionFactor;
            }

            DPa = CalculateDPa(stream0, MassFlux, DPf);

            if (!IsChoked)
                return DPf + DPa;
            else
                return RealValue.FEMPTY;
        }


        /// <summary>
        /// Marches along the bend's equivalent length in pressure steps, reflashing the stream at
        /// each step, and stops when the length is covered or the flow chokes; returns FEMPTY if
        /// choked.
        /// </summary>
        protected double CalculateDPWithHTFSMethod()
        {
            double dp = RealValue.FEMPTY;
            // Starting step size as a fraction of current pressure, adapted by the inner loop.
            double frac = 0.05;



            //initial conditions
            var port = Ports[StartPortNo];
            IFlowStream stream0 = (IFlowStream)port.Stream.Clone();

            double Area0 = HTFSUtility.FlowArea(port.Diameter.Value);
            double MassFlux = HTFSUtility.CalculateMassFlux(stream0.MassFlowrate.Value, Area0);

            double dpl = 0;
            double friction_f = 0;
            double K = 0;
            CalculateKAndf(stream0, MassFlux, out K, out friction_f);

            // Equivalent length from K = 4*f*L/D; for example, K 0.3, D 0.1 and f 0.005 give 1.5.
            dpl = 0.25 * K * port.Diameter.Value / friction_f;

            IFlowStream lastStream = (IFlowStream)stream0.Clone();

            IFlowStream newStream = (IFlowStream)lastStream.Clone();
            double calculatedLength = 0;
            double deltaP = 0.0;
            double total_dp = 0.0;
            double last_dp = 0.0;
            double newP = 0.0;
            double deltaH = 0.0;
            double rho2 = 0.0;

            double rho = 0.0;
            var int_iteration = 0;
            int sig_dp = 1;

            while (calculatedLength < dpl && !IsChoked)
            {
                double dpz = 0.0;
                int_iteration++;

                // The first step takes gradient and density from the inlet; later steps start from
                // the previous step's outlet stream, gradient and density.
                if (calculatedLength < 1e-6)
                {
                    last_dp = HTFSUtility.CalculateFrictionalPressureGradientInBend(lastStream, port.Diameter.Value, MassFlux, friction_f, K, radius) * FlowDirectionFactor;
                    rho = HTFSUtility.CalculateEquivalentDensity(lastStream, MassFlux, angle);
                }
                else
                {
                    lastStream = (IFlowStream)newStream.Clone();
                    last_dp = total_dp;
                    rho = rho2;
                }

                double dl = 1.0;
                deltaP = 0;

                // Seeds rho2 on the first step so the first acceleration term is zero.
                if (rho2 <= 0) rho2 = rho;
                int iteration2 = 0;
                // Refines one step until two successive lengths differ by at most
                // requiredAccuracy*dpl, with at most 10 tries.
                while (dl > requiredAccuracy * dpl && iteration2 < 10)
                {
                    iteration2++;

                    newP = lastStream.GetPhaseByID(0).Pressure.Value * (1 + StepwiseFactor * frac);

                    // The sign of the pressure change follows the gradient and acceleration; the
                    // 1e-5 keeps it nonzero when deltaP is still 0. For example, P 200000, frac
                    // 0.05 and a positive sign give newP 190000.
                    sig_dp = Math.Sign(last_dp * (deltaP + 1e-5) + dpz);

                    newP = lastStream.GetPhaseByID(0).Pressure.Value * (1 - StepwiseFactor * sig_dp * frac);


                    if (newP < lowestPressure)
                    {
                        IsChoked = true;
                        chokedLocation = ChokedLocationEnum.Outlet;
                        break;
                    }

                    // Despite its name, deltaH holds the step's pressure change, signed by
                    // StepwiseFactor.
                    deltaH = (lastStream.GetPhaseByID(0).Pressure.Value - newP) * -StepwiseFactor;

                    // The returned value is used as the enthalpy for the PH reflash at newP.
                    var drho = TwoPhaseFlow.Enthalpy(lastStream.GetPhaseByID(0).Enthalpy.Value, 0.00, 0, MassFlux, port.Diameter.Value, deltaP, newStream.MassFlowrate.Value, rho, rho2, 0);



                    physicalPropertyPackage.ReflashStreamWithSameComposition(newStream, FlashType.PH, newP, drho);

                    CalculateKAndf(newStream, MassFlux, out K, out friction_f);
                    total_dp = HTFSUtility.CalculateFrictionalPressureGradientInBend(newStream, port.Diameter.Value, MassFlux, friction_f, K, radius) * FlowDirectionFactor;


                    rho2 = HTFSUtility.CalculateEquivalentDensity(newStream, MassFlux, angle);

                    // Acceleration pressure change from the density change across the step.
                    dpz = 0.5 * MassFlux * MassFlux * (1.0 / rho2 - 1.0 / rho) * -StepwiseFactor;

                    // Step length is (pressure change minus acceleration) over the mean gradient;
                    // for example, 10000 with gradients 5000 and 5400 gives about 1.92.
                    double newL = Math.Abs((deltaH - dpz) / (0.5 * (last_dp + total_dp)));

                    // deltaP holds the step length, so dl is the change between successive length
                    // estimates.
                    dl = Math.Abs(newL - deltaP);

                    // Shrinks frac by 0.75 if one step overshoots the whole length, and grows it
                    // by 1.25 if the step is under 1% of the length or under one diameter.
                    if (newL > dpl && frac >= 0.05) frac *= 0.75; else if (newL < dpl / 100.0 || (newL / port.Diameter.Value) < 1.0) frac *= 1.25;

                    // Only positive lengths are accepted as the step length.
                    if (newL > 0) deltaP = newL;
                }

                calculatedLength += deltaP;

                if (checkChoking)
                {
                    // Sonic check on the port flow area; the choke is placed at the inlet for a
                    // positive StepwiseFactor and at the outlet otherwise.
                    IsChoked = PipeFlowFunctions.isExcessSpeedOfSound(physicalPropertyPackage, newStream, Area0);
                    if (IsChoked == true)
                    {
                        if (StepwiseFactor > 0) chokedLocation = ChokedLocationEnum.Inlet;
                        else chokedLocation = ChokedLocationEnum.Outlet;
                    }
                }

            }

            if (!IsChoked)
            {
                // On overshoot, the last step's pressure and enthalpy are scaled by (dpl - length
                // before step)/step length; for example, 1.5, 1.2 and 0.5 give 0.6.
                if ((calculatedLength - dpl) > requiredAccuracy * dpl)
                {
                    deltaH *= (dpl - (calculatedLength - deltaP)) / deltaP;
                    newP = lastStream.GetPhaseByID(0).Pressure.Value + StepwiseFactor * deltaH;
                    var newH = lastStream.GetPhaseByID(0).Enthalpy.Value + (newStream.GetPhaseByID(0).Enthalpy.Value - lastStream.GetPhaseByID(0).Enthalpy.Value) * (dpl - (calculatedLength - deltaP)) / deltaP;
                    physicalPropertyPackage.ReflashStreamWithSameComposition(newStream, FlashType.PH, newP, newH);
                }

                dp = newStream.GetPhaseByID(0).Pressure.Value - stream0.GetPhaseByID(0).Pressure.Value;

                double rho1 = HTFSUtility.CalculateEquivalentDensity(stream0, MassFlux, angle);
                rho2 = HTFSUtility.CalculateEquivalentDensity(newStream, MassFlux, angle);
                // Acceleration drop from inlet and outlet densities; the friction drop is what
                // remains after DPa and DPz.
                DPa = -0.5 * MassFlux * MassFlux * (1.0 / rho2 - 1.0 / rho1);
                DPf = dp - DPa - DPz;

                DH = newStream.GetPhaseByID(0).Enthalpy.Value - stream0.GetPhaseByID(0).Enthalpy.Value;


                return dp;
            }
            else
                return RealValue.FEMPTY;
        }



        #endregion

        #region "Public methods"


        /// <summary> Put the bend to a string </summary>
        public override string ToString()
        {
            // Returns the localised fitting name from resources.
            return Resources.FittingBend;
        }



        #endregion

    }
}
