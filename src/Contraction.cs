/*
 * Models a sudden contraction between two ports whose outlet is no larger than the inlet, with
 * diameterRatio holding outlet over inlet diameter. The geometry check and the port updates keep
 * both diameters and the ratio consistent, and fill one diameter from the other when only one is
 * known. Pressure drop is computed by a Crane path or an HTFS path. Both convert the inlet mass
 * flux to the outlet flux by dividing by the ratio squared, may flag choking, and store frictional
 * and acceleration parts in DPf and DPa. CreateCorrelation pairs each calculation method with
 * friction and liquid hold-up correlations for a sudden contraction.
 */
using System;
using System.Linq;
using BelneLia.Components.Utilities;
using BelneLia.Hydraulics.FluidFlowInterfaceAndEnum;
using BelneLia.Hydraulics.PropertyUtilities;
using System.Runtime.InteropServices;
using BelneLia.Hydraulics.HTFSMethodLib;
using BelneLia.Hydraulics.CraneMethodLib;
using BelneLia.Hydraulics.FluidFlow;
using BelneLia.Hydraulics.PipeFittingServer;
using BelneLia.Hydraulics.Utilities;

namespace BelneLia.Hydraulics.PipeFittingServer
{
    /// <summary>
    /// Represents an abrupt change of diameter from larger to smaller with a sharp reduction in the flow area.
    /// </summary>
    [ComVisible(false)]
    public abstract class Contraction : Swage, IContraction
    {
        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public Contraction()
        {
        }

        /// <summary>
        /// Constructs a 2 port contraction at a specified diameter and streams in and out.
        /// </summary>
        /// <param name="UpstreamDiam">Upstream port diameter in m.</param>
        /// <param name="DownstreamDiam">Downstream port diameter in m.</param>
        /// <param name="streamIn">Stream in at port 1.</param>
        /// <param name="streamOut">Stream at port 2.</param>
        public Contraction(double UpstreamDiam, double DownstreamDiam, IFlowStream streamIn, IFlowStream streamOut)
        {
            this.Ports[0].Diameter.Value = UpstreamDiam;
            this.Ports[0].Stream = streamIn;
            this.Ports[1].Diameter.Value = DownstreamDiam;
            this.Ports[1].Stream = streamOut;
            // The ratio is outlet over inlet, so a valid contraction gives a value in (0, 1]; for
            // example 0.2 m in and 0.1 m out gives 0.5.
            this.diameterRatio = DownstreamDiam / UpstreamDiam;
        }
        #endregion
        #region Interface Methods
        
        /// <summary>
        /// Implementation of abstract method in model base class.
        /// Checks fitting geometry.
        /// </summary>
        protected override bool CheckGeometry()
        {
            bool ok = true;
            // The diameter order is tested before any unknown check, and an outlet larger than the
            // inlet throws instead of returning false; equal diameters pass.
            if (this.Ports[1].Diameter.Value > this.Ports[0].Diameter.Value)
            {
                LogStatus("ContractionBadDiameters", StatusType.HdrError);
                LogMessage(MessageLogType.Error, "The outlet diameter must be smaller than the inlet diameter.");
                throw new Exception("A contraction must have a smaller outlet diameter than inlet diameter.");
            }
            // When both diameters are known the ratio is recomputed from them, so a stored ratio
            // never overrides given diameters.
            if (!(this.Ports[0].Diameter.IsUnknown || this.Ports[1].Diameter.IsUnknown))
            {
                this.diameterRatio = this.Ports[1].Diameter.Value / this.Ports[0].Diameter.Value;
            }
            else if (this.diameterRatio > 0 && this.diameterRatio <= 1)
            {
                // Only one diameter is known here, so the missing one comes from the stored ratio;
                // an inlet of 0.3 m with ratio 0.5 gives an outlet of 0.15 m.
                if (!(this.Ports[0].Diameter.IsUnknown))
                {
                    this.Ports[1].Diameter.Value = this.Ports[0].Diameter.Value * this.diameterRatio;
                }
                else
                {
                    this.Ports[0].Diameter.Value = this.Ports[1].Diameter.Value / this.diameterRatio;
                }
            }
            else
            {
                // With no usable ratio and a missing diameter the geometry stays undetermined, so
                // the base check is skipped and false is returned.
                ok = false;
            }
            if (ok)
            {
                // The base class checks run only once both diameters are set.
                ok = base.CheckGeometry();
            }
            return ok;
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Diameter used to calculate the source fitting diameter.
        /// </summary>
        protected override double getBodyDiameter()
        {
            // The inlet diameter serves as the body diameter. When only the outlet is known, the
            // inlet is rebuilt as outlet divided by ratio and stored on the port; for example 0.1
            // m / 0.5 = 0.2 m.
            if (Ports[0].Diameter.IsUnknown)
            {
                if (!this.Ports[1].Diameter.IsUnknown)
                {
                    if (this.diameterRatio > 0)
                    {
                        this.Ports[0].Diameter.Value = Ports[1].Diameter.Value / this.diameterRatio;
                    }
                    else
                    {
                        // A ratio of zero or below cannot be divided by, so the inlet is set equal
                        // to the outlet instead.
                        this.Ports[0].Diameter.Value = Ports[1].Diameter.Value;
                    }
                }
                else
                {
                    // Neither port diameter is known, so status and message are logged before the
                    // exception is thrown.
                    LogStatus("ThrottleUnknownDiameter", StatusType.HdrError);
                    LogMessage(MessageLogType.Error, AHResources.Resources.InOrOutDiamNeeded);
                    throw new Exception(AHResources.Resources.InOrOutDiamNeededContraction);
                }
            }
            return this.Ports[0].Diameter.Value;
        }

        protected override void updatePortDiameter(double D)
        {
            // Sets the inlet to D and scales the outlet by the ratio, so the ratio stays fixed
            // while the size changes.
            this.Ports[0].Diameter.Value = D;
            this.Ports[1].Diameter.Value = D * this.diameterRatio;
        }

        protected override double getKFactorForStaticPressureDrop(double Kt)
        {
            // Adds the kinetic term 1 - ratio^4 to the loss coefficient, so the result covers the
            // static pressure change from acceleration as well as friction. With ratio 0.5 and Kt
            // 0.5 this gives 0.5 + 1 - 0.0625 = 1.4375.
            return Kt + 1.0 - Math.Pow(this.diameterRatio, 4);
        }

        protected override double calculateKFactorWithCraneMethod()
        {
            // The Crane formula depends on the angle: 45 degrees or less uses the first formula
            // and anything wider the second. The result is stored in K as well as returned.
            if (this.angle <= 45)
            {
                this.K = Crane.KFactorFormula1(this.diameterRatio, 0.0, this.angle);
            }
            else
            {
                this.K = Crane.KFactorFormula2(this.diameterRatio, 0.0, this.angle);
            }
            return this.K;
        }

        protected override double calculateMultiplierWithCrane_HTFSMethod(IFlowStream stream, double massFlux)
        {
            IPhase liquidPhase = stream.CombinedLiquidPhase;
            IPhase vaporPhase = stream.GetPhaseByType(PhaseType.Vapor);
            double multiple;

            // Picks the two-phase multiplier. A liquid-to-vapor viscosity ratio under 1000 uses
            // Friedel at the inlet diameter. Otherwise a mass flux above 100 uses Chisholm with
            // the square root of the liquid-to-vapor density ratio, and a lower flux uses
            // Martinelli.
            if (liquidPhase.Viscosity.Value / vaporPhase.Viscosity.Value < 1000)
            {
                multiple = TwoPhaseFlow.MultiplierOfFriedel(massFlux, this.Ports[0].Diameter.Value, liquidPhase, vaporPhase);
            }
            else
            {
                if (massFlux > 100)
                {
                    multiple = TwoPhaseFlow.MultiplierOfChisholm(Math.Sqrt(liquidPhase.Density.Value / vaporPhase.Density.Value), massFlux, vaporPhase.MassFraction.Value, 0);
                }
                else
                {
                    double coeff1 = TwoPhaseFlow.CoefficientCByFittingName("SuddenContraction", liquidPhase.Density.Value, vaporPhase.Density.Value, liquidPhase.Viscosity.Value, vaporPhase.Viscosity.Value, vaporPhase.MassFraction.Value, massFlux);
                    double parameter = TwoPhaseFlow.XLMParameter(this.Ports[0].Diameter.Value, massFlux, 0, vaporPhase.MassFraction.Value, liquidPhase.Density.Value, vaporPhase.Density.Value, liquidPhase.Viscosity.Value, vaporPhase.Viscosity.Value);
                    // The Martinelli multiplier uses the sudden-contraction coefficient C and the
                    // XLM parameter at the inlet diameter, and is scaled by the liquid mass
                    // fraction squared.
                    multiple = HTFSUtility.Square(liquidPhase.MassFraction.Value) * TwoPhaseFlow.MultiplierOfMartinelli(coeff1, parameter);
                }
            }
            return multiple;
        }

        protected override double calculateMultiplierWithHTFSMethod(IFlowStream stream, double massFlux)
        {
            IPhase liquidPhase = stream.CombinedLiquidPhase;
            IPhase vaporPhase = stream.GetPhaseByType(PhaseType.Vapor);
            // The HTFS multiplier depends only on the two phase densities and the vapor mass
            // fraction.
            return TwoPhaseFlow.MultiplierOfMartinelliAtL0(liquidPhase.Density.Value, vaporPhase.Density.Value, vaporPhase.MassFraction.Value);
        }

        /// <summary>
        /// Uses HTFS formulas to calculate pressure drop.
        /// </summary>
        /// <param name="stream">Flow condition used to calculate.</param>
        /// <param name="massFlux">Mass flux used as a medium.</param>
        /// <returns>Pressure drop in Pa</returns>
        protected override double calculateDPWithHTFSMethod(IFlowStream stream, double massFlux)
        {
            double DP = RealValue.FEMPTY;
            double staticP = RealValue.FEMPTY;
            double frictionalP = RealValue.FEMPTY;
            double rho = RealValue.FEMPTY;
            double downStreamP;
            bool checkGasChokingForKNotZero = false;
            double criticalDP = RealValue.FEMPTY;
            double criticalMassFlux = RealValue.FEMPTY;
            // chokedMass is the outlet mass flux. The flow area shrinks by ratio squared, so an
            // inlet flux of 1000 at ratio 0.5 becomes 4000.
            double chokedMass = massFlux / (this.diameterRatio * this.diameterRatio);
            // The ideal-flow choking check runs only when checkChoking is set; otherwise IsChoked
            // keeps the value it already had.
            if (this.checkChoking)
            {
                this.IsChoked = HTFSUtility.CheckChokingForIdealFlowInContraction(stream, massFlux, this.diameterRatio);
            }

            if (!this.IsChoked)
            {
                // The upstream stagnation pressure is kept for the throat energy test further
                // down.
                double originalTotalP = HTFSUtility.CalculateStagnationPressure(stream, massFlux);
                bool isSinglePhaseLiquid = false;
                if (stream.NumberOfPhases == 1 && stream.GetPhaseByID(1).PhaseType == PhaseType.Liquid)
                {
                    isSinglePhaseLiquid = true;
                }
                rho = this.getDensity(stream);
                // K is evaluated at the outlet mass flux, and every loss term below is based on
                // chokedMass.
                this.K = this.getKFactor(stream, chokedMass);

                if (stream.NumberOfPhases > 1)
                {
                    // For more than one phase, the static K already includes the acceleration
                    // term. It is multiplied by the two-phase multiplier and applied at the outlet
                    // flux.
                    double ContractionLossKFactor = this.getKFactorForStaticPressureDrop(this.K);
                    double multiple = this.calculateMultiplierWithHTFSMethod(stream, chokedMass);
                    ContractionLossKFactor = ContractionLossKFactor * multiple;
                    staticP = 0.5 * ContractionLossKFactor * chokedMass * chokedMass / rho;
                }
                else
                {
                    // For one phase, the static drop is the frictional loss plus the rise in
                    // kinetic head from inlet flux to outlet flux at a single density.
                    frictionalP = 0.5 * this.K * chokedMass * chokedMass / rho;
                    staticP = 0.5 * (chokedMass * chokedMass / rho - massFlux * massFlux / rho);
                    staticP = frictionalP + staticP;
                }

                // first test for choking
                // if downstream pressure is very small the flow will be choked
                // the following is only reasonable when static pressure drop is much less than stagnation pressure
                // see "Flow of Fluids Through Valves, Fittings, and Pipes" page A-11

                if (Math.Abs(staticP / stream.GetPhaseByID(0).Pressure.Value) > 0.15)
                {
                    //use the contraction in incompressible flow to calculate critical flow
                    double ratioUpToDown = this.diameterRatio / Math.Sqrt(1 + Math.Sqrt(this.K));
                    // A static drop above 15 percent of inlet pressure triggers a compressibility
                    // check. ratioUpToDown shrinks the ratio by sqrt(1 + sqrt(K)) to model the
                    // throat, so ratio 0.5 and K 1 give 0.5 / 1.414 = 0.354, and the throat flux
                    // is massFlux over its square.
                    double criticalChokedMass = massFlux / (ratioUpToDown * ratioUpToDown);
                    // This call fills criticalDP and criticalMassFlux by reference. Its return
                    // value decides which limit the final choke test uses.
                    checkGasChokingForKNotZero = HTFSUtility.CalculateCriticalPressureRatioAndMassFlux(stream, this.physicalPropertyPackage, ratioUpToDown, ref criticalDP, ref criticalMassFlux);
                    if (criticalMassFlux == RealValue.FEMPTY)
                    {
                        // An empty critical flux is replaced by 1e20, so the comparisons below
                        // never choke on it.
                        criticalMassFlux = 1e20;
                    }

                    // A throat flux above the critical flux means choked flow.
                    if (criticalChokedMass > criticalMassFlux)
                    {
                        this.IsChoked = true;
                    }
                    else if (massFlux > (0.75 * criticalMassFlux) && !isSinglePhaseLiquid) // gas phase test
                    {
                        // Above 75 percent of the critical flux, and for anything but a single
                        // liquid phase, the throat pressure is found from a throat-to-upstream
                        // pressure ratio.
                        double pressureRatioThroatToUpstream = 0.0;
                        if (stream.NumberOfPhases < 2)
                        {
                            pressureRatioThroatToUpstream = SinglePhaseFlow.ThroatToUpstreamPressureRatioForContraction(stream, ratioUpToDown, massFlux, criticalDP);
                        }
                        else
                        {
                            // Method 1-3 for T-P flash vapor equilibrium assumption
                            pressureRatioThroatToUpstream = TwoPhaseFlow.ThroatToUpstreamPressureRatioForContraction(stream, this.diameterRatio, massFlux, criticalDP);
                        }

                        // A ratio of zero or below means no throat pressure was found; this is
                        // logged and treated as choking.
                        if (pressureRatioThroatToUpstream <= 0.0)
                        {
                            LogMessage(MessageLogType.Error, AHResources.Resources.CantFindPThroat);
                            this.IsChoked = true;
                        }
                        else
                        {
                            double throatPressure = pressureRatioThroatToUpstream * stream.GetPhaseByID(0).Pressure.Value;

                            // The throat state is found on a clone of the stream, flashed at
                            // constant entropy to the throat pressure.
                            IFlowStream vaporStream = (IFlowStream)stream.Clone();
                            this.physicalPropertyPackage.ReflashStreamWithSameComposition(vaporStream, FlashType.PS, throatPressure, vaporStream.GetPhaseByID(0).Entropy.Value);

                            // ratioThroatToDown relates throat to outlet diameter; with the
                            // figures above it is 0.354 / 0.5 = 0.707.
                            double ratioThroatToDown = ratioUpToDown / this.diameterRatio;

                            rho = HTFSUtility.CalculateEquivalentDensity(vaporStream, criticalChokedMass, 0);
                            // If the throat static pressure plus the throat dynamic head exceeds
                            // the upstream stagnation pressure, the energy balance cannot hold and
                            // the flow counts as choked.
                            if ((throatPressure + 0.5 * criticalChokedMass * criticalChokedMass / rho) > originalTotalP)
                            {
                                this.IsChoked = true;
                            }
                            else
                            {
                                // Otherwise the outlet pressure comes from a compressible
                                // expansion from throat to outlet, chosen by the throat state's
                                // phase count, and it replaces the static drop.
                                if (vaporStream.NumberOfPhases > 1)
                                {
                                    downStreamP = TwoPhaseFlow.DownstreamPressureForCompressibleEnlargement(vaporStream, this.physicalPropertyPackage, criticalChokedMass, ratioThroatToDown);
                                }
                                else
                                {
                                    downStreamP = SinglePhaseFlow.DownstreamPressureForCompressibleEnlargement(this.Ports[1].Diameter.Value, this.Ports[1].Diameter.Value * ratioThroatToDown, criticalChokedMass, vaporStream.GetPhaseByID(0).Pressure.Value, vaporStream.GetPhaseByType(PhaseType.Vapor).Density.Value, vaporStream.GetPhaseByType(PhaseType.Vapor).Cp.Value / vaporStream.GetPhaseByType(PhaseType.Vapor).Cv.Value);
                                }
                                staticP = stream.GetPhaseByID(0).Pressure.Value - downStreamP;
                            }
                        }
                    }
                }
            }
            
            // In the final choke test, the drop may not exceed inlet pressure times (1 -
            // criticalDP) when the critical call succeeded, or 60 percent of inlet pressure
            // otherwise. With 100000 Pa and criticalDP 0.53 the limit is 47000 Pa.
            if (this.IsChoked || ((checkGasChokingForKNotZero && Math.Abs(staticP) > stream.GetPhaseByID(0).Pressure.Value * (1 - criticalDP)) ||
                (!checkGasChokingForKNotZero && Math.Abs(staticP) > stream.GetPhaseByID(0).Pressure.Value * 0.6)))
            {
                this.IsChoked = true;
                this.chokedLocation = ChokedLocationEnum.Outlet;
                // A choked result is reported through IsChoked, chokedLocation at the outlet and
                // an empty static drop.
                staticP = RealValue.FEMPTY;
            }

            if (!this.IsChoked)
            {
                // check temperature if calculated from S-P flash
                calculateDH(stream, massFlux, staticP);
                // After calculateDH sets DH, the outlet state is a clone flashed at inlet pressure
                // less the static drop, with enthalpy lowered by DH times StepwiseFactor.
                IFlowStream downStream = (IFlowStream)stream.Clone();
                this.physicalPropertyPackage.ReflashStreamWithSameComposition(downStream, FlashType.HPFlash, downStream.GetPhaseByID(0).Pressure.Value - staticP, downStream.GetPhaseByID(0).Enthalpy.Value + this.DH * -1 * StepwiseFactor);

                // revise DPa to DP
                rho = HTFSUtility.CalculateEquivalentDensity(stream, massFlux, 0);
                double rhoo = HTFSUtility.CalculateEquivalentDensity(downStream, chokedMass, 0);
                // DPa is the acceleration term from inlet flux at inlet density to outlet flux at
                // the outlet equivalent density. The frictional part DP is what remains of the
                // static drop.
                DPa = 0.5 * (chokedMass * chokedMass / rhoo - massFlux * massFlux / rho);
                DP = staticP - DPa;

                // for a real reason, DP couldn't less than 0, 
                // unfortunately first stage doesn't reflect this so set DP = 0 for DPa only adjustment
                if (DP <= 0)
                {
                    DP = 0;
                }
                // Both parts are scaled by StepwiseFactor and stored. The method returns the
                // static drop, not DP.
                DPf = DP * this.StepwiseFactor;
                DPa = DPa * this.StepwiseFactor;
            }
            return staticP;
        }

        /// <summary>
        /// Uses the Crane method to calculate pressure drop.
        /// </summary>
        /// <param name="stream">Flow condition used to calculate.</param>
        /// <param name="massFlux">Mass flux used as a medium.</param>
        /// <returns>Pressure drop in Pa</returns>
        protected override double calculateDPWithCraneMethod(IFlowStream stream, double massFlux)
        {
            double DP = RealValue.FEMPTY;
            double velocityPT = RealValue.FEMPTY;
            double DPAcceleration = RealValue.FEMPTY;
            double rho = RealValue.FEMPTY;
            // The outlet flux is computed as in the HTFS path, but here it only feeds the choking
            // check and K.
            double chokedMass = massFlux / (this.diameterRatio * this.diameterRatio);

            if (this.checkChoking)
            {
                this.IsChoked = HTFSUtility.CheckChokingForIdealFlowInContraction(stream, massFlux, this.diameterRatio);
            }

            // A choked result skips the calculation and returns the empty value.
            if (!this.IsChoked)
            {
                this.K = this.getKFactor(stream, chokedMass);
                rho = getDensity(stream);

                // The velocity loss uses K with the inlet mass flux, and DPf stores it scaled by
                // StepwiseFactor. The acceleration term is taken as an absolute value, so it
                // always adds to the drop.
                velocityPT = 0.5 * this.K * massFlux * massFlux / rho;
                this.DPf = velocityPT * StepwiseFactor;
                DPAcceleration = Math.Abs(this.CalculateDPa(stream, massFlux, this.DPf));
                // The returned drop uses the unscaled velocity loss.
                DP = velocityPT + DPAcceleration;
            }

            return DP;
        }

        public override ICorrelationManager CreateCorrelation(MethodType lMethod, IFlowStream stream)
        {
            // Maps each calculation method to a friction correlation. The HTFS-based methods use
            // the sudden-contraction hold-up correlation, the Crane method a homogeneous one, and
            // the total pressure method a user friction factor of 0.0 with no hold-up. Any other
            // method returns null.
            ICorrelationManager returnC = null;
            ILiquidHoldUpCorrelation lHold = null;

            if (lMethod == MethodType.HTFSMethod)
            {
                lHold = new HTFSLiquidHoldUpCorrelation(stream, this.UpstreamPipeDiameter, 0, 0, HTFSLiquidHoldUpCorrelation.FittingType.SuddenContraction);
                returnC = new ContractionHTFSFrictionCorrelation(stream, this.UpstreamPipeDiameter, this.DownstreamPipeDiameter, this.Angle, lHold);
            }
            else if (lMethod == MethodType.Crane_HTFSMethod)
            {
                lHold = new HTFSLiquidHoldUpCorrelation(stream, this.UpstreamPipeDiameter, 0, 0, HTFSLiquidHoldUpCorrelation.FittingType.SuddenContraction);
                returnC = new ContractionCraneFrictionCorrelation(stream, this.UpstreamPipeDiameter, this.DownstreamPipeDiameter, this.Angle, lHold);
            }
            else if (lMethod == MethodType.CraneMethod)
            {
                lHold = new HomogeneousLiquidHoldUpCorrelation(stream, this.UpstreamPipeDiameter, 0, 0);
                returnC = new ContractionCraneFrictionCorrelation(stream, this.UpstreamPipeDiameter, this.DownstreamPipeDiameter, this.Angle, lHold);
            }
            else if (lMethod == MethodType.TotalPressureMethod)
            {
                returnC = new UserFrictionFactorCorrelation(stream, 0.0, this.UpstreamPipeDiameter, this.DownstreamPipeDiameter);
            }
            return returnC;
        }

        public override string ToString()
        {
            // Returns the localized display name from the resource table.
            return AHResources.Resources.FittingContraction;
        }
        #endregion
    }
}
