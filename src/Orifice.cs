/*
 * Models an orifice plate as a throttle element and works out the pressure change across it by the
 * method held in methodType. CalculatePressureDrop is the entry point: it checks the input, may
 * test for choking at the throat area, then returns zero for the static pressure method, chains
 * two swage calculations through the throat for the contraction-expansion method, or hands over to
 * calculateDP. calculateDP runs the length-method solver from CreateIncompressibleSolver, whose
 * friction model comes from CreateCorrelation, and may redo the result with the two-pass
 * compressible solver. The K factor overrides scale library values by the fourth power of the
 * throat-to-pipe diameter ratio and add two-phase multipliers.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using BelneLia.Hydraulics.PropertyUtilities;
using BelneLia.Hydraulics.FluidFlowInterfaceAndEnum;
using BelneLia.Hydraulics.FluidFlow;
using BelneLia.Hydraulics.HTFSMethodLib;
using BelneLia.Hydraulics.CraneMethodLib;
using AH = BelneLia.Hydraulics.AHResources;
using MessageLogType = BelneLia.Components.Utilities.MessageLogType;
using BelneLia.Hydraulics.Utilities;

namespace BelneLia.Hydraulics.PipeFittingServer
{
	/// <summary>
	/// Orifice plate pipe fitting.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
    public class Orifice : ThrottleElement, IOrifice
	{

        /// <summary>
        /// Calculation method for calculating pressure loss across a swage where hydraulic diameter affects friction loss 
        /// </summary>
        private MethodType mSwageMethod;
                        
        /// <summary>
        /// Plate thickness of orifice plate
        /// </summary>
        private double plateThickness;        

        /// <summary>
        /// Constructor
        /// </summary>
        public Orifice() : base()
		{
			// A default-constructed orifice starts with zero plate thickness, which is passed
			// unchanged to the K factor and correlation calls until PlateThickness is set.
			plateThickness = 0 ;			
		}

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="PipeDiam"></param>
        /// <param name="ThroatDiam"></param>
        /// <param name="PlateThickness"></param>
        /// <param name="streamIn"></param>
        /// <param name="streamOut"></param>
        public Orifice(double PipeDiam , double ThroatDiam , double PlateThickness , IFlowStream streamIn , IFlowStream streamOut)  : 
			base(PipeDiam , ThroatDiam , streamIn , streamOut)
		{
			// Stored as given with no range check; zero or negative values reach the library K
			// factor calls unchanged.
			plateThickness = PlateThickness;			
		}

        #region Orifice Properties

        /// <summary>
        /// Plate thickness of the Orifice
        /// </summary>
        public double PlateThickness
        {
            get
            {
				return plateThickness;
			}
			set
			{
				 plateThickness = value ;				
			}
		}

        /// <remarks>
        /// This property defines the method for calculating swage pressure drop
        /// </remarks>
        public MethodType SwageCalculationMethod
        {
            get
            {
                return mSwageMethod;
            }
            set
            {
                // Only read by the ContractionExpansionMethod branch of CalculatePressureDrop;
                // neither constructor assigns it, so it holds the enum's default value until set.
                mSwageMethod = value;
            }
        }
        #endregion  //EquipmentProperties

        #region overloads

        /// <summary>
        /// calculate pressure drop across orifice based on static pressure and total pressure method
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// A breakdown of total pressure drop into shock loss, straigt pipe loss and area change loss effects is performed for swage
        /// For contraction expansion method. Plate loss across an orifice plate is the sum of the pressure changes of two swages
        /// </remarks>
        public override double CalculatePressureDrop()
        {
            // status stays true in any other calculation mode, so the input check only runs in
            // unknown or pressure-drop mode; a failed check skips all work and returns 0.
            bool status = true;
            double DP = 0;           
            if (calculationMode == BelneLia.Hydraulics.PipeFittingServer.PipeFitting.CalculationMode.UnknownMode || calculationMode == BelneLia.Hydraulics.PipeFittingServer.PipeFitting.CalculationMode.PressureDropMode)
            {               
                status = CheckingForDPCalculation();
            }
            if (status)
            {
                // Reverse flow is only logged as a warning; the calculation still goes ahead.
                if (FlowDirectionFactor < 0)
                {
                    LogMessage(MessageLogType.Warning, AH.Resources.NonSymmetricOrifice);
                }
                // Cleared here because the contraction-expansion branch adds to these with +=, so
                // values from an earlier call would otherwise carry over.
                DPz = 0;
                DPf = 0;
                DPa = 0;
                // The inlet state is a clone of the start port's stream; the end port stream is
                // the one the solvers fill in.
                IFlowStream thisStream = (IFlowStream)Ports[StartPortNo].Stream.Clone();
                double throatArea = HTFSUtility.FlowArea(throatDiam);
                // The inlet choking test runs only for a negative StepwiseFactor; a positive one
                // is tested at the outlet further down, and with StepwiseFactor of exactly 0
                // neither test runs, so IsChoked keeps its previous value.
                if (checkChoking && StepwiseFactor < 0)
                {
                    IsChoked = PipeFlowFunctions.isExcessSpeedOfSound(physicalPropertyPackage, thisStream, throatArea);
                }
                if (!IsChoked)
                {
                    // Mass flux is based on the Ports[0] diameter and is only used by calculateDP
                    // in the final branch.
                    double downstreamArea = HTFSUtility.FlowArea(Ports[0].Diameter.Value);
                    double massFlux = HTFSUtility.CalculateMassFlux(thisStream.MassFlowrate.Value, downstreamArea);
                    DP = 0;
                    if (this.methodType == MethodType.StaticPressureMethod)
                    {
                        DP = 0;
                    }
                    else if (this.methodType == MethodType.ContractionExpansionMethod)
                    {                        
                        // Step 1 contraction
                        IFlowStream clonedStream = (IFlowStream)thisStream.Clone();
                        (bool solved, double friction, double shock, double dz) contraction = SwageCalculation(clonedStream, ThroatDiameter, thisStream,Ports[StartPortNo].Diameter.Value, SwageCalculationMethod, CompressibleTransitionFactor, StepwiseFactor);
                       
                        // The contraction call above writes the throat state into clonedStream; if
                        // it fails, the expansion is skipped and DP stays 0.
                        if (contraction.solved)
                        {
                            // Drops are downstream minus upstream pressure of phase 0, so a loss
                            // comes out negative: 300 kPa in and 280 kPa at the throat give -20
                            // kPa.
                            double pdrop = clonedStream.GetPhaseByID(0).Pressure.Value - thisStream.GetPhaseByID(0).Pressure.Value;
                            DP += pdrop;
                            DPf += contraction.friction;
                            DPa += contraction.shock;
                            DPz += contraction.dz;
                            // Step 2 expansion
                            (bool solved, double friction, double shock, double dz) expansion =  SwageCalculation(Ports[EndPortNo].Stream, Ports[EndPortNo].Diameter.Value, clonedStream, ThroatDiameter, SwageCalculationMethod, CompressibleTransitionFactor, StepwiseFactor);
                            // The expansion call above runs from the throat state in clonedStream
                            // to the end port diameter and writes into the end port stream; if it
                            // fails, DP holds only the contraction part.
                            if (expansion.solved)
                            {
                                
                                double pdrop1 = Ports[EndPortNo].Stream.GetPhaseByID(0).Pressure.Value - clonedStream.GetPhaseByID(0).Pressure.Value;
                                DP += pdrop1;
                                DPf += expansion.friction;
                                DPa += expansion.shock;
                                DPz += expansion.dz;
                            }
                        }                        
                    }
                    else
                    {                        
                        DP = calculateDP(thisStream, massFlux);                                               
                    }
                }               
                // In unknown mode the result is only returned; the choking reaction and the update
                // of the other port happen only in pressure-drop mode.
                if (calculationMode == BelneLia.Hydraulics.PipeFittingServer.PipeFitting.CalculationMode.PressureDropMode)
                {
                    // For a positive StepwiseFactor choking is tested on a clone of the end port
                    // stream, the state just computed.
                    if (checkChoking && StepwiseFactor > 0)
                    {
                        IFlowStream thisStreamQ = (IFlowStream)Ports[EndPortNo].Stream.Clone();                        
                        IsChoked = PipeFlowFunctions.isExcessSpeedOfSound(physicalPropertyPackage, thisStreamQ, throatArea);
                    }
                    if (IsChoked)
                    {
                        // With a positive StepwiseFactor the choking condition is estimated on the
                        // port streams and logged as an error; otherwise an exception is thrown at
                        // once, so the task check below is only reached in the positive case.
                        if (StepwiseFactor > 0)
                        {
                            PipeFlowFunctions.getChokingCondition(physicalPropertyPackage, Ports[1].Stream, Ports[0].Stream, Ports[0].Diameter.Value, getMinimumDiameter(), (int)methodType, requiredAccuracy, StepwiseFactor);
                            LogMessage(MessageLogType.Error, AH.Resources.FlowChokedUpstreamEstimated);
                        }
                        else
                        {
                            LogStatus("ChokedFlowInletSpec" , StatusType.HdrError);
                            throw new Exception(AH.Resources.ChokedFlowInletPSpec);
                        }
                        // After an estimated choke a non-design task returns -1 in place of a
                        // pressure drop and skips the port update, while a design task stops with
                        // an exception.
                        if (task != TaskType.Design)
                        {
                            return -1;
                        }
                        else
                        {
                            throw new Exception(AH.Resources.FatalErrorChoked);
                        }                        
                    }                    
                    // Hands DP to updateOtherPort as the pressure-drop result; this is skipped on
                    // the -1 and exception paths above.
                    updateOtherPort(CalculatedResult.PressureDrop, DP);
                }
            }
            return DP;
        }

        /// <summary>
        /// calculate pressure drop across orifice based on user request method
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="MassFlux"></param>
        /// <returns></returns>
        protected override double calculateDP(IFlowStream stream, double MassFlux)
        {            
            double pressureDrop = 0;            
            // This flag ends up true when the incompressible solve succeeded but either stream
            // lacks a vapor phase, and then the compressible refinement is skipped; if the solver
            // is null or fails it stays false.
            bool CalculationNotCompleted = false;
            PipeFlowPressureSolver lpSolver = CreateIncompressibleSolver(methodType, stream);
            if (lpSolver != null)
            {
                IFlowStream Port1Stream = Ports[EndPortNo].Stream;
                // The end port stream is solved from the inlet stream over a unit length;
                // pressureDrop and DH are outlet minus inlet.
                if (lpSolver.CalculateUnknownStream(Port1Stream, stream, 1, StepwiseFactor, FlowDirectionFactor))
                {
                    pressureDrop = Port1Stream.GetPhaseByID(0).Pressure.Value - stream.GetPhaseByID(0).Pressure.Value;
                    DH = Port1Stream.GetPhaseByID(0).Enthalpy.Value - stream.GetPhaseByID(0).Enthalpy.Value ;
                    CalculationNotCompleted = (stream.GetPhaseByType(PhaseType.Vapor) == null || Port1Stream.GetPhaseByType(PhaseType.Vapor) == null) ;
                }
            }

            if (! CalculationNotCompleted)
            {
                // The refinement applies only to the HTFS method with a transition factor in [0,
                // 1), and only when the relative drop reaches that factor: a -60 kPa drop on a 500
                // kPa inlet gives 0.12, which triggers it for a factor of 0.1 but not 0.15.
                bool CompressibleMethod = methodType == MethodType.HTFSMethod && CompressibleTransitionFactor >= 0 && CompressibleTransitionFactor < 1 ;
                double InletPressure = stream.GetPhaseByID(0).Pressure.Value;
                if (CompressibleMethod && Math.Abs(pressureDrop / InletPressure) >= CompressibleTransitionFactor)
                {
                    //compressible flow transition, if compresibility approximation has caused deviation from the original P2 input.
                    IFlowStream Port1Stream = (IFlowStream)stream.Clone();
                    // The result goes into a clone of the inlet stream, so only pressureDrop and
                    // DH are replaced and the end port stream keeps the incompressible values; the
                    // call returns false unless StepwiseFactor is exactly 1, and then the
                    // incompressible result stands.
                    if (CompressiblePressureCalculation(Port1Stream, stream, 1, StepwiseFactor, FlowDirectionFactor))
                    {
                        pressureDrop = Port1Stream.GetPhaseByID(0).Pressure.Value - stream.GetPhaseByID(0).Pressure.Value;
                        DH = Port1Stream.GetPhaseByID(0).Enthalpy.Value - stream.GetPhaseByID(0).Enthalpy.Value;
                    }
                }
            }            
            return pressureDrop;
        }

        /// <summary>
        /// Create a correlation
        /// </summary>
        /// <param name="lMethod"></param>
        /// <param name="stream"></param>
        /// <returns></returns>
        public override ICorrelationManager CreateCorrelation(MethodType lMethod , IFlowStream stream)
        {
            ICorrelationManager corr = null ;            
            ILiquidHoldUpCorrelation holdup = null ;            
            // HTFS and Crane_HTFS share the HTFS hold-up model; Crane and Crane_HTFS share the
            // Crane friction model but differ in hold-up; the total pressure method gets a user
            // friction factor correlation with no hold-up.
            if (lMethod == MethodType.HTFSMethod)
            {                
                holdup = new HTFSLiquidHoldUpCorrelation(stream, PipeDiameter , 0 , 0, HTFSLiquidHoldUpCorrelation.FittingType.HydraulicDiameterGE2PipeDiameter);
                corr = new OrificeHTFSFrictionCorrelation(stream , PipeDiameter , ThroatDiameter , PlateThickness, holdup);
            }
            else if (lMethod == MethodType.CraneMethod)
            {                
                holdup = new HomogeneousLiquidHoldUpCorrelation(stream , PipeDiameter , 0 , 0);
                corr = new OrificeCraneFrictionCorrelation(stream , PipeDiameter , ThroatDiameter , PlateThickness, holdup);
            }
            else if (lMethod == MethodType.Crane_HTFSMethod)
            {                
                holdup = new HTFSLiquidHoldUpCorrelation(stream , PipeDiameter , 0 , 0, HTFSLiquidHoldUpCorrelation.FittingType.HydraulicDiameterGE2PipeDiameter);
                corr = new OrificeCraneFrictionCorrelation(stream , PipeDiameter , ThroatDiameter , PlateThickness, holdup);
            }
            else if (lMethod == MethodType.TotalPressureMethod)
            {                
                corr = new UserFrictionFactorCorrelation(stream , 0 , PipeDiameter , PipeDiameter);
            }            
            // Any other method returns null, which CreateIncompressibleSolver passes on to the
            // solver as its correlation.
            return corr ;
        }

        /// <summary>
        /// create the incompressible solver
        /// </summary>
        /// <param name="lMethod"></param>
        /// <param name="stream"></param>
        /// <returns></returns>
        protected override PipeFlowPressureSolver CreateIncompressibleSolver(MethodType lMethod, IFlowStream stream)
        {
            // The solver gets the pipe diameter at both geometry positions and no heat flux; the
            // throat diameter reaches it only through the correlation built below.
            PipeFlowPressureSolver lpSolver = new PipeFlowPressureSolverLengthMethod();
            lpSolver.HeatFlux = 0;
            lpSolver.PhysicalPropertyPackage = physicalPropertyPackage;
            lpSolver.Accuracy = RequiredAccuracy;            
            lpSolver.SetGeometricalParameters(PipeDiameter, PipeDiameter, 0);
            if (lMethod == MethodType.HTFSMethod)
            {
                // Only HTFS gets the momentum energy delegate; other methods leave it unset here.
                lpSolver.MomentumEnergyDelegate = HTFSUtility.MomentumEnergy;
            }
            lpSolver.IncludeMomentumEnergy = IncludeKineticEnergy;
            // A StepwiseFactor of exactly 1 iterates the gradient; any other value estimates it
            // from the inlet.
            if (StepwiseFactor == 1)
            {
                lpSolver.GradientEstimate = GradientEstimateMethod.Iterated;
            }
            else
            {
                lpSolver.GradientEstimate = GradientEstimateMethod.Inlet;
            }
            lpSolver.RatedFlowRatio = RatedFlowRatio;            
            lpSolver.Correlation = CreateCorrelation(lMethod, stream);
            // The log is attached only when LogMessages is a MessageLogger; otherwise the solver
            // gets none from here.
            if (LogMessages is MessageLogger)
            {
                lpSolver.Log = (MessageLogger)LogMessages;
            }            
            return lpSolver;
        }

        /// <summary>
        /// Compressible pressure calculator
        /// </summary>
        /// <param name="unknownStream"></param>
        /// <param name="knownStream"></param>
        /// <param name="fittingLength"></param>
        /// <param name="stepFactor"></param>
        /// <param name="flowFactor"></param>
        /// <returns></returns>
        /// <remarks>
        /// An additional step has been implemented to improve accuracy of two phase flow calculation   
        /// </remarks>
        protected override bool CompressiblePressureCalculation(IFlowStream unknownStream , IFlowStream knownStream , double fittingLength , double stepFactor , double flowFactor)
        {
            CompressibleHTFSPressureSolver lpSolver = new BelneLia.Hydraulics.FluidFlow.CompressibleHTFSPressureSolver();
            lpSolver.HeatFlux = 0 ;
            lpSolver.PhysicalPropertyPackage = physicalPropertyPackage ;
            lpSolver.Accuracy = RequiredAccuracy ;            
            lpSolver.MomentumEnergyDelegate = HTFSUtility.MomentumEnergy ;
            lpSolver.UseIdealGasApproximation = false;
            lpSolver.UseVenaContracta = false;
            lpSolver.RatedFlowRatio = RatedFlowRatio ;
            bool status = false;
            // Nothing is solved unless stepFactor is exactly 1; any other value returns false
            // without calling the solver.
            if (stepFactor == 1)
            {
                // First pass with the throat diameter given first, computing unknownStream from
                // the known stream.
                lpSolver.SetGeometricalParameters(ThroatDiameter, PipeDiameter, 0);
                status = lpSolver.CalculateUnknownStream(unknownStream, knownStream, fittingLength, stepFactor, flowFactor);
                if (status)
                {
                    // The first result is cloned because the second pass overwrites unknownStream
                    // while reading its input; with the diameters swapped, the final unknownStream
                    // is the product of both passes.
                    IFlowStream firstStream = (IFlowStream)unknownStream.Clone();
                    lpSolver.SetGeometricalParameters(PipeDiameter, ThroatDiameter, 0);
                    status = lpSolver.CalculateUnknownStream(unknownStream, firstStream, fittingLength, stepFactor, flowFactor);
                }                
            }            
            return status;
        }

        /// <summary> 
        /// calculate K factor using HTFSmethod
        /// </summary>
        /// <param name="stream0"></param>
        /// <param name="MassFlux"></param>
        /// <returns></returns>
        protected override double calculateKFactorWithHTFSMethod(IFlowStream stream0, double MassFlux)
        {
            double visc;
            // A single-phase stream takes the viscosity of phase ID 1, a multiphase stream that of
            // the combined liquid.
            if (stream0.NumberOfPhases < 2)
            {
                visc = stream0.GetPhaseByID(1).Viscosity.Value;                
            }
            else
            {
                visc = stream0.CombinedLiquidPhase.Viscosity.Value ;
            }
            K = SinglePhaseFlow.KFactorForOrifice(Ports[0].Diameter.Value , throatDiam , plateThickness , MassFlux , visc);
            // The library K is rescaled by the fourth power of the throat-to-Ports[0] diameter
            // ratio: a 50 mm throat in a 100 mm pipe gives 0.5^4 = 0.0625, so a library value of
            // 40 becomes 2.5.
            double cix = throatDiam / Ports[0].Diameter.Value;
            K = K * Math.Pow(cix, 4);
            // The two-phase multiplier is applied only when a vapor phase is present; the result
            // is also kept in the K field.
            if (stream0.NumberOfPhases > 1 && stream0.GetPhaseByType(PhaseType.Vapor) != null)
            {
                double ParaK = TwoPhaseFlow.ValvePlateMultiplier(stream0.CombinedLiquidPhase.Density.Value, stream0.GetPhaseByType(PhaseType.Vapor).Density.Value, stream0.GetPhaseByType(PhaseType.Vapor).MassFraction.Value);
                K = K * ParaK;
            }
            return K ;
        }

        /// <summary>
        /// Calculate K factor using Crane's method
        /// </summary>
        /// <returns></returns>
        protected override double calculateKFactorWithCraneMethod()
        {
            // Same fourth-power diameter-ratio scaling as the HTFS override; this value is also
            // the base for Crane_HTFS.
            double KOrifice = Crane.KFactorForOrifice(Ports[0].Diameter.Value , throatDiam , plateThickness);
            double cix = throatDiam / Ports[0].Diameter.Value;
            return KOrifice * Math.Pow(cix, 4);
        }

        /// <summary>
        /// Calculate K factor using Crane_HTFS method
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="MassFlux"></param>
        /// <returns></returns>
        protected override double calculateKFactorWithCrane_HTFSMethod(IFlowStream stream , double MassFlux)
        {
            double kFactor = calculateKFactorWithCraneMethod();
            // Single-phase flow keeps the Crane value; two or more phases multiply it by a
            // two-phase factor chosen below.
            if (stream.NumberOfPhases < 2)
            {
                return kFactor;
            }

            IPhase liquidPhase = stream.CombinedLiquidPhase ;
            IPhase vaporPhase = stream.GetPhaseByType(PhaseType.Vapor) ;

            double fm; 
            // Friedel is used when liquid viscosity is less than 1000 times vapor viscosity;
            // otherwise the choice depends on mass flux.
            if (liquidPhase.Viscosity.Value / vaporPhase.Viscosity.Value < 1000)
            {
                fm = TwoPhaseFlow.MultiplierOfFriedel(MassFlux, Ports[0].Diameter.Value, liquidPhase, vaporPhase);
            }
            else
            {
                // Above a mass flux of 100, Chisholm's multiplier uses the square root of the
                // density ratio, such as 1000 over 10 giving 10; at 100 or below, Martinelli's
                // multiplier with the thin plate coefficient is scaled by the squared liquid mass
                // fraction, such as 0.8 giving 0.64.
                if (MassFlux > 100)
                {
                    double lockhartPrime = Math.Sqrt(liquidPhase.Density.Value / vaporPhase.Density.Value);                    
                    fm = TwoPhaseFlow.MultiplierOfChisholm(lockhartPrime, MassFlux, vaporPhase.MassFraction.Value, 0);
                }
                else
                {
                    double ctp = TwoPhaseFlow.CoefficientCByFittingName("ThinPlate", liquidPhase.Density.Value, vaporPhase.Density.Value, liquidPhase.Viscosity.Value, vaporPhase.Viscosity.Value, vaporPhase.MassFraction.Value, MassFlux);
                    double xlm = TwoPhaseFlow.XLMParameter(Ports[0].Diameter.Value , MassFlux, 0,  vaporPhase.MassFraction.Value, liquidPhase.Density.Value, vaporPhase.Density.Value, liquidPhase.Viscosity.Value, vaporPhase.Viscosity.Value);
                    fm = TwoPhaseFlow.MultiplierOfMartinelli(ctp, xlm) * HTFSUtility.Square(liquidPhase.MassFraction.Value);                    
                }
            }           
            kFactor *= fm;
            return kFactor;
        }

        #endregion  //Overloads

        #region Overrides

        /// <summary>
        /// Get a name of the fitting
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return AHResources.Resources.FittingOrifice;
        }
        #endregion //Overrides

    }
}
