/*
 * Computes the pressure drop across a two-port valve by running a pipe-flow pressure solver over a
 * unit length with a method-specific correlation, while subclasses supply the K-factor and an
 * equivalent throat diameter. CalculatePressureDrop validates inputs, checks sonic flow at the
 * vena contracta area on the inlet or outlet stream depending on the sign of StepwiseFactor, and
 * calls calculateDP, which reads the drop and enthalpy change from the end port stream. The throat
 * diameter, diameter ratio, inlet angle and equivalent throat are kept consistent by the property
 * setters, and CheckGeometry either applies sizing defaults or validates their ranges.
 */
using System;

using BelneLia.Components.Utilities;
using BelneLia.Hydraulics.Utilities;
using BelneLia.Hydraulics.PropertyUtilities;
using BelneLia.Hydraulics.PipeFittingServer;
using BelneLia.Hydraulics.HTFSMethodLib;
using BelneLia.Hydraulics.CraneMethodLib;
using BelneLia.Hydraulics.FluidFlow;
using BelneLia.Hydraulics.AHResources;

namespace BelneLia.Hydraulics.PipeFittingServer
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public abstract class Valve : PipeFitting, IValve
    {
        /// <summary>
        /// Physical throat diameter; CheckGeometry requires it between 0 and the smaller port
        /// diameter unless sizing defaults replace it.
        /// </summary>
        protected double throatDiam;
        /// <summary>
        /// Cached result of calculateEquivalentThroatDiameter, refreshed by each geometry setter;
        /// the choking and minimum-diameter code calls the method afresh instead.
        /// </summary>
        protected double equivThroatDiam;
        /// <summary>
        /// Inlet angle in degrees, valid from 0 to 180; forced to 0 whenever the throat equals the
        /// pipe.
        /// </summary>
        protected double inletAngle;
        /// <summary>
        /// Loss coefficient, set directly through KFactor or by getKFactor.
        /// </summary>
        protected double K;
        protected double dh;
        /// <summary>
        /// Throat-to-pipe diameter ratio, e.g. 0.06 / 0.1 gives 0.6.
        /// </summary>
        protected double diameterRatio;

        /// <summary>
        /// The defaults make the throat equal to the pipe with no inlet angle.
        /// </summary>
        public Valve()
            : base(2)
        {
            InitialiseValve();
        }

        public Valve(double Diameter, IFlowStream StreamIn, IFlowStream StreamOut)
            : base(2)
        {
            Ports[0].Diameter.Value = Diameter;
            Ports[0].Stream = StreamIn;  
            Ports[1].Diameter.Value = Diameter;
            Ports[1].Stream = StreamOut;

            InitialiseValve();
        }

        /// <summary>
        /// InitialiseValve runs first because it resets the throat to the pipe diameter; the given
        /// throat, angle and ratio then overwrite those defaults before the equivalent throat is
        /// computed from them.
        /// </summary>
        public Valve(double Diameter, double ThroatDiam, double InletAngle
            , IFlowStream StreamIn, IFlowStream StreamOut)
            : base(2)
        {

            Ports[0].Diameter.Value = Diameter;
            Ports[0].Stream = StreamIn;  
            Ports[1].Diameter.Value = Diameter;
            Ports[1].Stream = StreamOut;

            InitialiseValve();

            throatDiam = ThroatDiam;
            inletAngle = InletAngle;
            diameterRatio = throatDiam / Diameter;

            equivThroatDiam = calculateEquivalentThroatDiameter();
        }

        private void InitialiseValve()
        {       
            inletAngle = 0;
            K = 0;
            dh = 0;
            throatDiam = Ports[0].Diameter.Value;
            diameterRatio = 1;
            equivThroatDiam = throatDiam;
        }

        /// <summary>
        /// Dispatches to the K calculation for the active method and stores it in K; HTFS is also
        /// the fallback for any unlisted method.
        /// </summary>
        public double getKFactor(IFlowStream stream, double MassFlux)
        {
            switch (methodType)
            {
                case MethodType.CraneMethod:
                    K = calculateKFactorWithCraneMethod();
                    break;

                case MethodType.Crane_HTFSMethod:
                    K = calculateKFactorWithCrane_HTFSMethod(stream, MassFlux);
                    break;

                case MethodType.HTFSMethod:
                default:
                    K = calculateKFactorWithHTFSMethod(stream, MassFlux);
                    break;
            }
            return K;
        }

        /// <summary>
        /// Subclasses supply these; calculateEquivalentThroatDiameter is called from every geometry
        /// setter, even before all geometry is set.
        /// </summary>
        protected abstract double calculateKFactorWithHTFSMethod(IFlowStream stream0, double MassFlux);
        protected abstract double calculateKFactorWithCraneMethod();
        public abstract double calculateEquivalentThroatDiameter();

        /// <summary>
        /// Single-phase streams use the phase 1 density; for multiphase, only the Crane method uses
        /// a homogeneous equivalent density, every other method the combined liquid density.
        /// </summary>
        private double getDensity(IFlowStream stream)
        {
            double density;
            if (stream.NumberOfPhases < 2)
            {
                density = stream.GetPhaseByID(1).Density.Value;
            }
            else
            {
                MethodType currentMethod = methodType;
                switch (currentMethod)
                {
                    case MethodType.CraneMethod:
                        density = Crane.CalculateHomogeneousEquivalentDensity(stream);
                        break;


                    case MethodType.HTFSMethod:
                        density = stream.CombinedLiquidPhase.Density.Value;
                        break;
                    case MethodType.Crane_HTFSMethod:
                        density = stream.CombinedLiquidPhase.Density.Value;
                        break;
                    default:
                        density = stream.CombinedLiquidPhase.Density.Value;
                        break;
                }

            }
            return density;
        }

        /// <summary>
        /// Solves for the end port stream over a unit length and reads the drop as end minus start
        /// pressure, also setting DH; DP stays 0 if no solver is made or the solve fails, and a
        /// choked state returns RealValue.FEMPTY.
        /// </summary>
        protected override double calculateDP(IFlowStream stream, double MassFlux)
        {
            double DP = 0;

            PipeFlowPressureSolver pfps = CreateIncompressibleSolver(methodType, stream);
            
            if (pfps != null)
            {
                IFlowStream stream1 = Ports[EndPortNo].Stream;
                if (pfps.CalculateUnknownStream(stream1, stream, 1.0, StepwiseFactor, FlowDirectionFactor))
                {
                    DP = stream1.GetPhaseByID(0).Pressure.Value - stream.GetPhaseByID(0).Pressure.Value;
                    DH = stream1.GetPhaseByID(0).Enthalpy.Value - stream.GetPhaseByID(0).Enthalpy.Value;
                } 
            }

            return IsChoked ? RealValue.FEMPTY : DP;
        }

        /// <summary>
        /// Builds the length-method solver with no heat flux, the pipe diameter at both ends, the
        /// required accuracy and the correlation for the method.
        /// </summary>
        protected override PipeFlowPressureSolver CreateIncompressibleSolver(MethodType lMethod, IFlowStream stream)
        {
            PipeFlowPressureSolver pfps =
                new PipeFlowPressureSolverLengthMethod();

            pfps.HeatFlux = 0;
            pfps.PhysicalPropertyPackage = physicalPropertyPackage;

            pfps.Accuracy = RequiredAccuracy;
            pfps.SetGeometricalParameters(PipeDiameter, PipeDiameter, 0);

            if (lMethod == MethodType.HTFSMethod)
            {
                // Only HTFS supplies a momentum energy function; IncludeKineticEnergy still
                // decides whether momentum energy is included.
                pfps.MomentumEnergyDelegate = new CalculateMomentumEnergyDelegate(HTFSUtility.MomentumEnergy);
            }

            pfps.IncludeMomentumEnergy = IncludeKineticEnergy;

            // Both step directions use the average gradient estimate.
            if (StepwiseFactor == 1)
            {
                pfps.GradientEstimate = GradientEstimateMethod.Average;
            }
            else
            {
                pfps.GradientEstimate = GradientEstimateMethod.Average;
            }

            pfps.Correlation = CreateCorrelation(lMethod, stream);


            // The solver shares this fitting's log only when that log is a MessageLogger.
            if (LogMessages is MessageLogger)
                pfps.Log = (MessageLogger)this.LogMessages;

            return pfps;
        }

        /// <summary>
        /// Tests choking for a given drop in three stages: a sonic check at the equivalent throat,
        /// then the vena contracta mass flux against the critical mass flux, then the pressure
        /// ratio after dp against the critical ratio.
        /// </summary>
        private bool checkChokingForValve(IFlowStream stream, double massFlux, double dp)
        {
            bool isChoking = false;
            try
            {
                double equiThroatDiam = calculateEquivalentThroatDiameter();
                double throatArea = HTFSUtility.FlowArea(equiThroatDiam);

                if (checkChoking)
                {		// implicit ideal gas assumption. Chisholm p124
                    isChoking = PipeFlowFunctions.isExcessSpeedOfSound(physicalPropertyPackage, stream, throatArea);
                }

                if (!isChoking)
                {
                    // Capping at 0.99 keeps the ratio below a full bore, e.g. an equivalent throat
                    // of 0.1 in a 0.1 pipe is treated as 0.99.
                    double bratio = equiThroatDiam / Ports[0].Diameter.Value;

                    if (bratio > 0.99)
                    {
                        bratio = 0.99;
                    }

                    // e.g. bratio 0.7 squares to 0.49, so a mass flux of 200 becomes about 408 at
                    // the throat.
                    double mcp = massFlux / (bratio * bratio);							//Idelchik, Diagram 4-18 line b "basic parameters"

                double vch = 0, mcn = 0; //OK to use this variable instead of mean=critical point in the contraction

                HTFSUtility.CalculateCriticalPressureRatioAndMassFlux(stream, physicalPropertyPackage, bratio, ref vch, ref mcn);

                // With no critical mass flux, the mass flux test effectively cannot trigger.
                if(mcn == RealValue.FEMPTY)
                {
                    mcn = 1e20;
                }
                    //intermediate check based on the mass flux at the throat, this should be a conservative but good check
                    if (mcp > 0.99 * mcn) //for some nozzle ratio close to one, mcp is close to mcn causing calculation to fail
                    {
                        //Locally High Pressure Gradients before the Point of Maximum Restriction                       
                        isChoking = true;

                    }
                    else
                    {
                        // Pressure ratio after the drop: dp 30000 at 100000 Pa gives 0.7, which
                        // chokes if the critical ratio vch is above that.
                        double vcp = 1 - dp / stream.GetPhaseByID(0).Pressure.Value;
                        if (vch != RealValue.FEMPTY && vcp < vch)
                        {
                            //Locally High Pressure Gradients before the Point of Maximum Restriction                                             
                            isChoking = true;
                        }
                    }

                }

                return isChoking;
            }
            catch (Exception ex)
            {
                // Any failure is rethrown with the method name, keeping the original as the inner
                // exception.
                throw new Exception(string.Format(Resources.MethodFailed, "checkChokingForValve"), ex);
            }
        }

        /// <summary>
        /// Changing the angle recomputes the equivalent throat.
        /// </summary>
        public double InletAngle
        {
            set
            {
                inletAngle = value;
                equivThroatDiam = calculateEquivalentThroatDiameter();
            }
            get
            {
                return inletAngle;
            }
        }

        /// <summary>
        /// Sets both ports; a nonpositive throat adopts the new pipe diameter, the ratio is updated
        /// for positive values, a ratio of exactly 1 clears the inlet angle, and the equivalent
        /// throat is recomputed.
        /// </summary>
        public double PipeDiameter
        {
            set
            {
                Ports[0].Diameter.Value = value;
                Ports[1].Diameter.Value = value;

                if (throatDiam <= 0)
                {
                    throatDiam = value;
                }
                if (value > 0)
                {
                    diameterRatio = throatDiam / value;
                }
                if (diameterRatio == 1)
                {
                    inletAngle = 0;
                }
                equivThroatDiam = calculateEquivalentThroatDiameter();
            }
            get
            {
                return Ports[0].Diameter.Value;
            }
        }

        /// <summary>
        /// The ratio is taken against port 0; an exact match with the pipe clears the inlet angle
        /// before the equivalent throat is recomputed.
        /// </summary>
        public double ThroatDiameter
        {
            set
            {
                throatDiam = value;
                if (value > 0)
                {
                    diameterRatio = value / Ports[0].Diameter.Value;
                }
                if (diameterRatio == 1)
                {
                    inletAngle = 0;
                }
                equivThroatDiam = calculateEquivalentThroatDiameter();
            }
            get
            {
                return throatDiam;
            }
        }


        /// <summary>
        /// Plain storage; getKFactor overwrites it on each call.
        /// </summary>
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

       /// <summary>
       /// Crane K scaled by a two-phase multiplier; streams with fewer than two phases get the
       /// Crane K unchanged.
       /// </summary>
       protected double calculateKFactorWithCrane_HTFSMethod(IFlowStream stream, double MassFlux)
        {
            double retK;
            retK = calculateKFactorWithCraneMethod();

            if (stream.NumberOfPhases < 2)
            {
                return retK;
            }

            IPhase liquidPhase = stream.CombinedLiquidPhase;
            IPhase gasPhase = stream.GetPhaseByType(PhaseType.Vapour);

            double R;

            // A viscosity ratio below 1000 uses Friedel, e.g. 1e-3 over 1e-5 is 100; otherwise
            // mass flux above 100 uses Chisholm, and lower fluxes use Martinelli with a
            // fitting-specific constant C, weighted by liquid mass fraction squared.
            if (liquidPhase.Viscosity.Value / gasPhase.Viscosity.Value < 1000)
            {
                R = TwoPhaseFlow.MultiplierOfFriedel(MassFlux, Ports[0].Diameter.Value, liquidPhase, gasPhase);
            }
            else if (MassFlux > 100)
            {
                R = TwoPhaseFlow.MultiplierOfChisholm(Math.Sqrt(liquidPhase.Density.Value / gasPhase.Density.Value)
                    , MassFlux, gasPhase.MassFraction.Value, 0);
            }
            else
            {
                double constC = getConstantC(liquidPhase.Density.Value, gasPhase.Density.Value, 
                    liquidPhase.Viscosity.Value, gasPhase.Viscosity.Value, gasPhase.MassFraction.Value, MassFlux);

                double xlm = TwoPhaseFlow.XLMParameter(Ports[0].Diameter.Value, MassFlux, 0
                    , gasPhase.MassFraction.Value, liquidPhase.Density.Value, gasPhase.Density.Value, 
                    liquidPhase.Viscosity.Value, gasPhase.Viscosity.Value);

                R = TwoPhaseFlow.MultiplierOfMartinelli(constC, xlm) * HTFSUtility.Square(liquidPhase.MassFraction.Value);
            }

            retK *=  R;

            return retK;
        }

       /// <summary>
       /// Virtual so subclasses can supply their own fitting's C; the default uses sudden
       /// contraction coefficients.
       /// </summary>
       protected virtual double getConstantC(double DensityL, double DensityG
        , double VisL, double VisG, double Quality, double MassFlux)
       {
            return TwoPhaseFlow.CoefficientCByFittingName("SuddenContraction", DensityL, DensityG, VisL, VisG
                                                        , Quality, MassFlux);
       }

        /// <summary>
        /// Vena contracta diameter: area scales with cc, so diameter scales with its square root,
        /// e.g. 0.05 with cc 0.64 gives 0.04.
        /// </summary>
        protected override double getMinimumDiameter()
        {
            double equiThroatDiam = calculateEquivalentThroatDiameter();
            double cc = SinglePhaseFlow.ContractionCoeff(
                Ports[0].Diameter.Value, equiThroatDiam);
            return equiThroatDiam * Math.Sqrt(cc);
        }

        /// <summary>
        /// In sizing modes with sizingWithDefault, the throat is reset to the inlet diameter and
        /// the angle to 0, each change logged; otherwise an out-of-range throat or angle logs and
        /// throws.
        /// </summary>
        protected override bool CheckGeometry()
        {
            bool geomOK = true;
            bool defaultsApplied = false;

            if (calculationMode == PipeFitting.CalculationMode.SizingFactorMode || 
                    calculationMode == PipeFitting.CalculationMode.SizingMode)
            {
                if (sizingWithDefault)
                {
                    if (throatDiam != Ports[0].Diameter.Value)
                    {
                        throatDiam = Ports[0].Diameter.Value;
                        LogMessage(MessageLogType.Information, Resources.ValveThroatSetToUpstream);
                    }

                    if (inletAngle != 0)
                    {
                        inletAngle = 0;
                        LogMessage(MessageLogType.Information, Resources.ValveInletAngleSetToZero);
                    }

                    defaultsApplied = true;
                }
            }

            if (!defaultsApplied)
            {
                if (throatDiam < 0 || throatDiam > Math.Min(Ports[0].Diameter.Value, Ports[1].Diameter.Value))
                {
                    LogStatus("ValveBadThroatDiamRange", StatusType.HdrError);
                    LogMessage(MessageLogType.Error, Resources.ValveBadThroatDiam1);
                    throw new Exception(Resources.ValveBadThroatDiam2);
                }

                if (inletAngle < 0 || inletAngle > 180)
                {
                    LogStatus("ValveInletAngle", StatusType.HdrError);
                    LogMessage(MessageLogType.Error, Resources.ValveBadInletAngle1);
                    throw new Exception(Resources.ValveBadInletAngle2);
                }
            }

            // check geometric info: roughness, length, etc
            if (geomOK)
            {
                geomOK = base.CheckGeometry();
            }

            return geomOK;
        }

        /// <summary>
        /// Returns the drop, or RealValue.FEMPTY when input checks fail; in pressure-drop mode a
        /// choked valve returns -1 or throws.
        /// </summary>
        public override double CalculatePressureDrop()
        {
            bool isCalcOK = true;
            double DP = 0;

            if (calculationMode == PipeFitting.CalculationMode.UnknownMode || calculationMode == PipeFitting.CalculationMode.PressureDropMode)
            {
                isCalcOK = CheckingForDPCalculation();
            }

            if (isCalcOK)         // inlet and outlet stream are calculated based on mass and not volume for throttle element
            {
                DPz = 0;
                DPf = 0; 
                DPa = 0;

                // Choking is judged at the vena contracta area, the equivalent throat area times
                // the contraction coefficient.
                IFlowStream stream0 = (IFlowStream)Ports[StartPortNo].Stream.Clone();
                double equiThroatDiam = calculateEquivalentThroatDiameter();
                double cc = SinglePhaseFlow.ContractionCoeff(
                    Ports[0].Diameter.Value, equiThroatDiam);
                double area = HTFSUtility.FlowArea(equiThroatDiam);



                // The inlet stream is checked only when StepwiseFactor is negative; positive steps
                // check the outlet stream later, once the drop is known.
                if (checkChoking && StepwiseFactor < 0)
                {
                    this.IsChoked = PipeFlowFunctions.isExcessSpeedOfSound(physicalPropertyPackage, stream0, area * cc);
                }

                
                if (!IsChoked)
                {
                    // The static pressure method assigns no drop across the valve.
                    if (methodType == MethodType.StaticPressureMethod)
                    {
                        DP = 0;
                    }
                    else
                    {
                        double area0 = HTFSUtility.FlowArea(Ports[0].Diameter.Value);
                        double massFlux = HTFSUtility.CalculateMassFlux(stream0.MassFlowrate.Value, area0);
                        DP = calculateDP(stream0, massFlux);
                    }
                    
                }

                if (calculationMode == PipeFitting.CalculationMode.PressureDropMode)
                {
                    // With positive StepwiseFactor the outlet stream is checked for sonic flow; a
                    // zero factor checks neither stream.
                    if (checkChoking && StepwiseFactor > 0)
                    {
                        IFlowStream stream1 = (IFlowStream)Ports[EndPortNo].Stream.Clone();
                        this.IsChoked = PipeFlowFunctions.isExcessSpeedOfSound(physicalPropertyPackage, stream1, area * cc);
                    }

                    if (IsChoked)
                    {
                        chokedLocation = ChokedLocationEnum.Throat;
                        // Positive steps estimate the choking state into the port streams and log
                        // it; otherwise a choked inlet specification throws.
                        if (StepwiseFactor > 0)
                        {
                            PipeFlowFunctions.getChokingCondition(physicalPropertyPackage, Ports[1].Stream, Ports[0].Stream,
                                Ports[0].Diameter.Value, getMinimumDiameter(), (int)methodType,
                                requiredAccuracy, StepwiseFactor);

                            LogMessage(MessageLogType.Error, Resources.FlowChokedUpstreamEstimated);
                        }
                        else
                        {
                            LogStatus("ChokedFlowInletSpec", StatusType.HdrError);
                            throw new Exception(Resources.ChokedFlowInletPSpec); 
                        }

                        // Non-design tasks and positive steps return -1.
                        if (task != TaskType.Design || StepwiseFactor > 0)
                        {
                            return -1;
                        }
                        else
                        {
                            throw new Exception(Resources.FatalErrorChoked);
                        }
                    }
                    else
                    {
                        updateOtherPort(CalculatedResult.PressureDrop, DP);
                    }

                }
                // Drops below 1e-6 in magnitude are returned as 0.
                if (Math.Abs(DP) < 1.0e-6)
                {
                    DP = 0;
                }
                return DP;
            }
            else
            {
                return RealValue.FEMPTY;
            }

        }

        /// <summary>
        /// Display name comes from the resources.
        /// </summary>
        public override string ToString()
        {
            return Resources.FittingValve;
        }
    }
}
