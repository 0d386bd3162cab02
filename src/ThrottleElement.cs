/*
 * Computes the pressure drop across a two-port throttling fitting whose throat is narrower than
 * the pipe, leaving the K-factor to subclasses through three method-specific abstract calls.
 * CalculatePressureDrop validates inputs, checks the inlet stream for sonic flow at the throat,
 * converts the mass flowrate to a mass flux on the pipe area and passes it to calculateDP.
 * calculateDP turns K into a pressure drop, and when that drop exceeds 15% of inlet pressure for
 * vapour or multiphase flow it reworks the drop through throat and recovery conditions, flagging
 * choking. The fields K, throatDiam and diameterRatio are shared by the property setters, the
 * geometry check and the calculations.
 */
using System;

using BelneLia.Components.Utilities;
using BelneLia.Hydraulics.Utilities;
using BelneLia.Hydraulics.PropertyUtilities;
using BelneLia.Hydraulics.PipeFittingServer;
using BelneLia.Hydraulics.HTFSMethodLib;
using BelneLia.Hydraulics.FluidFlow;
using BelneLia.Hydraulics.AHResources;

namespace BelneLia.Hydraulics.PipeFittingServer
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public abstract class ThrottleElement : PipeFitting, IThrottleElement
    {
        /// <summary>
        /// Loss coefficient from the last getKFactor call; the parameterless constructor sets it to
        /// RealValue.FEMPTY, while the diameter constructor leaves it at 0 until getKFactor runs.
        /// </summary>
        protected double K;

        /// <summary>
        /// Throat diameter; diameterRatio is this divided by the port 0 diameter, e.g. 0.05 / 0.1
        /// gives 0.5, and CheckGeometry recomputes the ratio if the two have drifted apart.
        /// </summary>
        protected double throatDiam;
        protected double diameterRatio;

        /// <summary>
        /// The base creates two ports; until ThroatDiameter is set, the throat matches the port 0
        /// diameter and the ratio is 1.
        /// </summary>
        public ThrottleElement()
            : base(2)
        {
            InitialiseThrottleElement();
        }

        /// <summary>
        /// Both ports get the same pipe diameter and the ratio is computed directly, so PipeDiam
        /// must be nonzero.
        /// </summary>
        public ThrottleElement(double PipeDiam, double ThroatDiam, IFlowStream streamIn, IFlowStream streamOut)
            : base(2)
        {
            Ports[0].Diameter.Value = PipeDiam;
            Ports[0].Stream = streamIn;
            Ports[1].Diameter.Value = PipeDiam;
            Ports[1].Stream = streamOut;

            throatDiam = ThroatDiam;
            diameterRatio = ThroatDiam / PipeDiam;
        }

        private void InitialiseThrottleElement()
        {
            K = RealValue.FEMPTY;
            throatDiam = Ports[0].Diameter.Value;
            diameterRatio = 1;
        }

        /// <summary>
        /// Returns the pressure drop from a mass flux on the pipe area, or RealValue.FEMPTY when
        /// the flow is found choked; along the way it sets IsChoked, K, DPa and DPf and calls
        /// calculateDH.
        /// </summary>
        protected override double calculateDP(IFlowStream stream, double MassFlux)
        {
            // The ideal-flow contraction check uses the throat-to-pipe ratio; it only runs when
            // choking checks are enabled, otherwise IsChoked keeps its earlier value.
            if (checkChoking)
            {
                IsChoked = HTFSUtility.CheckChokingForIdealFlowInContraction(stream, MassFlux, diameterRatio);
            }

            double DP = 0;
            // isUpstreamCMExist, vch and mcn are filled only by the compressible branch below; vch
            // is the critical pressure ratio that selects the final choke threshold.
            bool isUpstreamCMExist = false;
            double vch = RealValue.FEMPTY;
            double mcn = RealValue.FEMPTY;
            
            if (!IsChoked)
            {
                K = getKFactor(stream, MassFlux);

                // Vena contracta ratio: with diameterRatio 0.5 and K 4, sqrt(K) is 2, so 0.5 /
                // sqrt(3) is about 0.289.
                double venaContractaRatio = diameterRatio / Math.Sqrt(1.0 + Math.Sqrt(K));  //Idelchik: Eq.4:10
                // Mass flux at the vena contracta; continuing the example, 100 divided by 0.289
                // squared (about 0.0833) gives about 1200.
                double mcp = MassFlux / (venaContractaRatio * venaContractaRatio);
                double density = getDensity(stream);    

                // Incompressible drop from K; for K 4, mass flux 100 and density 1000 this is 0.5
                // * 4 * 10000 / 1000 = 20 Pa.
                DP = 0.5 * K * MassFlux * MassFlux / density;

                // Only drops above 15% of inlet pressure get the compressible treatment; at 100000
                // Pa the 20 Pa example keeps the K-based result.
                if ((DP / stream.GetPhaseByID(0).Pressure.Value) > 0.15)        // Idelchik, p191, Chapter 4 5th paragraph, upstream velocity >= 0.5 Warning: flow can be into chock
                {
                    // Entered for multiphase streams or when phase 1 is vapour; a single liquid
                    // phase keeps the K-based drop.
                    if (stream.NumberOfPhases != 1 || stream.GetPhaseByID(1).PhaseType == PhaseType.Vapour)
                    {
                        // Fills vch and mcn for the vena contracta ratio; the returned flag later
                        // decides which choke threshold applies.
                        isUpstreamCMExist = HTFSUtility.CalculateCriticalPressureRatioAndMassFlux(stream, physicalPropertyPackage, venaContractaRatio, ref vch, ref mcn);     // p90, Idelchik

                        // A missing critical mass flux is replaced by a huge value, so the
                        // comparison below effectively cannot declare choking.
                        if (mcn == RealValue.FEMPTY)
                        {
                            mcn = 1e+20;
                        }

                        // Choked when the vena contracta mass flux reaches 99% of the critical
                        // mass flux.
                        if (mcp > 0.99 * mcn) 
                        { 
                            //Locally High Pressure Gradients before the Point of Maximum Restriction
                            IsChoked = true;
                        }
                        if (!IsChoked)
                        {
                            //calculate the pressure, velocity at the throat on basis of ideal liquid flow
                            //(in the article point of the maximum restriction is point c)
                            double vcp = 0;
                            //the calculation should be done by phases
                            if (stream.NumberOfPhases < 2)
                            {
                                // vcp is the throat-to-upstream pressure ratio; single-phase
                                // vapour and two-phase flow use separate correlations, and any
                                // other case leaves it at 0.
                                if (stream.GetPhaseByID(1).PhaseType == PhaseType.Vapour)
                                {
                                    vcp = SinglePhaseFlow.ThroatToUpstreamPressureRatioForContraction(stream, venaContractaRatio, MassFlux, vch);
                                }
                            }
                            else
                            {
                                vcp = TwoPhaseFlow.ThroatToUpstreamPressureRatioForContraction(stream, venaContractaRatio, MassFlux, vch);
                            }

                            // A nonpositive ratio means no throat pressure was found; this is
                            // logged and treated as choking, so the method returns
                            // RealValue.FEMPTY.
                            if (vcp <= 0)
                            {
                                LogMessage(MessageLogType.Error, Resources.CantFindPThroat);
                                IsChoked = true;
                            }
                            else 
                            {
                                // Throat pressure, e.g. ratio 0.8 at 200000 Pa gives 160000 Pa; a
                                // clone of the stream is reflashed there at the upstream entropy,
                                // an isentropic expansion.
                                double pcp = vcp * stream.GetPhaseByID(0).Pressure.Value;
                                IFlowStream streamAtThroat = (IFlowStream)stream.Clone();
                                physicalPropertyPackage.ReflashStreamWithSameComposition(streamAtThroat, FlashType.PS, pcp, stream.GetPhaseByID(1).Entropy.Value);

                                // The sonic check uses the geometric throat area, not the vena
                                // contracta area.
                                double area = HTFSUtility.FlowArea(throatDiam);
                                IsChoked = PipeFlowFunctions.isExcessSpeedOfSound(physicalPropertyPackage, streamAtThroat, area);

                                if (!IsChoked)
                                {
                                    // pc is the pressure recovered downstream after the jet
                                    // re-expands into the pipe.
                                    double pc;
                                    if (streamAtThroat.NumberOfPhases < 2)
                                    {
                                        IPhase fluidAtThroat = streamAtThroat.GetPhaseByID(1);
                                        if (fluidAtThroat.PhaseType == PhaseType.Vapour)
                                        {
                                            // Vapour recovery uses the throat pressure, throat
                                            // density and the Cp/Cv ratio.
                                            pc = SinglePhaseFlow.DownstreamPressureForCompressibleEnlargement(PipeDiameter,
                                                        throatDiam, mcp, fluidAtThroat.Pressure.Value, fluidAtThroat.Density.Value,
                                                        fluidAtThroat.Cp.Value/ fluidAtThroat.Cv.Value); 
                                        }
                                        else
                                        {
                                            // Liquid recovery follows Bernoulli: throat pressure
                                            // plus half the fall in mass flux squared over density
                                            // from vena contracta to pipe.
                                            pc = pcp + 0.5 * (mcp * mcp - MassFlux * MassFlux) / fluidAtThroat.Density.Value;
                                        }
                                    }
                                    else
                                    {
                                        pc = TwoPhaseFlow.DownstreamPressureForCompressibleEnlargement(streamAtThroat, physicalPropertyPackage, mcp, venaContractaRatio);
                                    }
                                    // The intermediate pcp cancels, so the drop is inlet pressure
                                    // minus the recovered pressure pc.
                                    DP = stream.GetPhaseByID(0).Pressure.Value - pcp +(pcp-pc);    
                                }
                                 
                            }   
                        }
                    }
                }
            }

            // Without a critical ratio, a drop above 60% of inlet pressure counts as choked; with
            // one, a drop above inlet pressure times (1 - vch), e.g. 47000 Pa for vch 0.53 at
            // 100000 Pa.
            if (IsChoked
                || (isUpstreamCMExist && Math.Abs(DP) > stream.GetPhaseByID(0).Pressure.Value * (1.0 - vch))
                || (!isUpstreamCMExist && Math.Abs(DP) > stream.GetPhaseByID(0).Pressure.Value * 0.6))
            {
                IsChoked = true;
                chokedLocation = ChokedLocationEnum.Throat;
                // Choked results are reported as RealValue.FEMPTY with the location fixed at the
                // throat.
                DP = RealValue.FEMPTY;
            }

            if (!IsChoked)
            {
                // calculateDH must run before CalculateDPa, which reads DH to reflash the outlet
                // state.
                calculateDH(stream, MassFlux, DP);

                DPa = CalculateDPa(stream, MassFlux, DP);
                // DPf is the scaled total minus the acceleration part, so the returned DP is the
                // drop times StepwiseFactor and FlowDirectionFactor, split between friction and
                // acceleration.
                DPf = DP * StepwiseFactor * FlowDirectionFactor - DPa;
                DP = DPf + DPa;
            }
            return DP;
        }

        /// <summary>
        /// Reflashes a clone of the inlet stream at the outlet pressure and enthalpy, takes
        /// equivalent densities by the active method and applies the change in mass flux squared
        /// over density.
        /// </summary>
        protected override double CalculateDPa(IFlowStream streamIn, double MIn, double dp)
        {
            double pressureOut = streamIn.GetPhaseByID(0).Pressure.Value - dp;
            double enthalpyOut = streamIn.GetPhaseByID(0).Enthalpy.Value + DH;
            // With equal port diameters MOut equals MIn; a 0.1 inlet and 0.05 outlet would give
            // four times MIn.
            double MOut = MIn * Math.Pow(Ports[0].Diameter.Value / Ports[1].Diameter.Value, 2);

            IFlowStream streamOut = (IFlowStream)streamIn.Clone();

            double densityIn, densityOut;
            // HTFS uses a flux-dependent equivalent density, every other method the Crane
            // homogeneous density.
            if (methodType == MethodType.HTFSMethod)
            {
                densityIn = HTFSUtility.CalculateEquivalentDensity(streamIn, MIn, 0.0);
            }
            else
            {
                densityIn = BelneLia.Hydraulics.CraneMethodLib.Crane.CalculateHomogeneousEquivalentDensity(streamIn);
            }
            physicalPropertyPackage.ReflashStreamWithSameComposition(streamOut, FlashType.PH, pressureOut, enthalpyOut);

             if (methodType == MethodType.HTFSMethod)
            {
                 densityOut = HTFSUtility.CalculateEquivalentDensity(streamOut, MOut, 0.0);
            }
            else
            {
                densityOut = BelneLia.Hydraulics.CraneMethodLib.Crane.CalculateHomogeneousEquivalentDensity(streamOut);
            }

             // Positive when the outlet is less dense, e.g. MIn = MOut = 100 with densities 10 and
             // 8 gives 0.5 * (1250 - 1000) = 125 Pa before the step and direction factors.
             DPa = 0.5 * (MOut * MOut / densityOut - MIn * MIn / densityIn) * StepwiseFactor * FlowDirectionFactor;
             return DPa;
        }


        /// <summary>
        /// Hides the base PipeDiameter; setting it resizes both ports and updates the ratio only
        /// when both diameters are positive, otherwise the old ratio stays until CheckGeometry
        /// realigns it.
        /// </summary>
        public new double PipeDiameter
        {
            set
            {
                Ports[0].Diameter.Value = value;
                Ports[1].Diameter.Value = value;
                if (value > 0 && throatDiam > 0)
                {
                    diameterRatio = throatDiam / value;
                }
            }
            get
            {
                return Ports[0].Diameter.Value;
            }
        }

        /// <summary>
        /// Setting the throat updates the ratio only when both values are positive; otherwise the
        /// old ratio remains.
        /// </summary>
        public double ThroatDiameter
        {
            set
            {
                throatDiam = value;

                if (value > 0 && PipeDiameter > 0)
                {
                    diameterRatio = value / PipeDiameter;
                }
            }
            get
            {
                return throatDiam;
            }
        }

        /// <summary>
        /// Read-only; kept current by the constructors, setters, updatePortDiameter and
        /// CheckGeometry.
        /// </summary>
        public double ThroatToPipeDiameterRatio
        {
            get
            {
                return diameterRatio;
            }
        }

        /// <summary>
        /// Logs and throws when the throat is negative or wider than the inlet; otherwise realigns
        /// diameterRatio and defers to the base check.
        /// </summary>
        protected override bool CheckGeometry()
        {
            bool geomOK = true;

            if (throatDiam > Ports[0].Diameter.Value || throatDiam < 0)
            {
                LogStatus("ThrottleBadThroatDiam", StatusType.HdrError);
                LogMessage(MessageLogType.Error, Resources.ThrottleBadThroatDiam1);
                throw new Exception(Resources.ThrottleBadThroatDiam2);
            }

            if (diameterRatio != throatDiam / Ports[0].Diameter.Value)
            {
                diameterRatio = throatDiam / Ports[0].Diameter.Value;
            }

            if (geomOK)
            {
                geomOK = base.CheckGeometry();
            }

            return geomOK;
        }

        /// <summary>
        /// Validates in unknown and pressure-drop modes, works on a clone of the start port stream,
        /// converts its mass flowrate to a mass flux on the port 0 area and delegates to
        /// calculateDP.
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
                // Reverse flow only logs a warning; the calculation continues.
                if (FlowDirectionFactor < 0)	
                {
                    LogMessage(MessageLogType.Warning, Resources.NonSymmetricOrifice); 
                }

                // Component drops are cleared so values from a previous call are not carried into
                // this one.
                DPz = 0;
                DPf = 0; 
                DPa = 0;

                IFlowStream stream0 = (IFlowStream)Ports[StartPortNo].Stream.Clone();

                double area = HTFSUtility.FlowArea(throatDiam);

                // Initial sonic check on the inlet stream at the throat area; if choked,
                // calculateDP is skipped and DP stays 0.
                if (checkChoking)
                {
                    this.IsChoked = PipeFlowFunctions.isExcessSpeedOfSound(physicalPropertyPackage, stream0, area);
                }


                if (!IsChoked)
                {
                    double area0 = HTFSUtility.FlowArea(Ports[0].Diameter.Value);
                    double massFlux = HTFSUtility.CalculateMassFlux(stream0.MassFlowrate.Value, area0);

                    if (StartPortNo < 1)
                    {
                        DP = calculateDP(stream0, massFlux);
                    }

                    else
                    {
                        DP = calculateDP(stream0, massFlux);
                    }

                }

                // Only pressure-drop mode reacts to choking or passes the result to the other
                // port; other modes just return DP, which may be RealValue.FEMPTY.
                if (calculationMode == PipeFitting.CalculationMode.PressureDropMode)
                {
                    if (IsChoked)
                    {
                        chokedLocation = ChokedLocationEnum.Throat;
                        // With positive StepwiseFactor the upstream state that would just choke is
                        // estimated into the port streams; otherwise a choked inlet specification
                        // throws.
                        if (StepwiseFactor > 0)
                        {
                            PipeFlowFunctions.getChokingUpstreamCondition(physicalPropertyPackage, Ports[1].Stream, Ports[0].Stream,
                                Ports[0].Diameter.Value, getMinimumDiameter(), (int)methodType, requiredAccuracy);

                            LogMessage(MessageLogType.Error, Resources.FlowChokedUpstreamEstimated);
                        }
                        else
                        {
                            LogStatus("ChokedFlowInletSpec", StatusType.HdrError);
                            throw new Exception(Resources.ChokedFlowInletPSpec);
                        }

                        // Outside design tasks a choked result returns -1; in design it is fatal.
                        if (task != TaskType.Design)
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
            }
            return DP;
        }

        protected override double getBodyDiameter()
        {

            // Returns the port 0 diameter, copying it from port 1 when only port 0 is unknown;
            // throws when both are unknown.
            if(Ports[0].Diameter.IsUnknown)
            {
                if (Ports[1].Diameter.IsUnknown)
                {
                    // both inlet and outlet diameter is unknown, error
                    LogStatus("ThrottleUnknownDiameter", StatusType.HdrError);
                    LogMessage(MessageLogType.Error, Resources.InOrOutDiamNeeded);
                    throw new Exception(Resources.InOrOutDiamNeededThrottle);
                }
                else
                {
                    Ports[0].Diameter.Value = Ports[1].Diameter.Value;
                }
            }

            return Ports[0].Diameter.Value;
        }



        /// <summary>
        /// Resizes both ports and scales the throat to keep the ratio, e.g. D 0.2 with ratio 0.5
        /// gives a 0.1 throat.
        /// </summary>
        protected override void updatePortDiameter(double D)
        {
            Ports[0].Diameter.Value = D;
            Ports[1].Diameter.Value = D;

            throatDiam = D * diameterRatio;
        }



        /// <summary>
        /// Dispatches to the subclass K calculation for the active method and stores the result in
        /// K; HTFS is also the fallback for any unlisted method.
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

        protected abstract double calculateKFactorWithHTFSMethod(IFlowStream stream0, double MassFlux);
        protected abstract double calculateKFactorWithCraneMethod();
        protected abstract double calculateKFactorWithCrane_HTFSMethod(IFlowStream stream, double MassFlux);

        /// <summary>
        /// Single-phase streams use the phase 1 density; multiphase streams use the combined liquid
        /// density.
        /// </summary>
        protected double getDensity(IFlowStream stream)
        {
            double density;
            if (stream.NumberOfPhases < 2)
            {
                density = stream.GetPhaseByID(1).Density.Value;

            }
            else
            {
                density = stream.CombinedLiquidPhase.Density.Value;
            }
            return density;
        }
        /// <summary>
        /// The throat diameter is the minimum diameter handed to the choking estimate.
        /// </summary>
        protected override double getMinimumDiameter()
        {
            try
            {
                return throatDiam;  
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Display name comes from the resources.
        /// </summary>
        public override string ToString()
        {
            return Resources.FittingThrottleElement;
        }
    }
}
