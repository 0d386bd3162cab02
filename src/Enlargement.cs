/*
 * Models a sudden enlargement between two ports whose outlet is no smaller than the inlet, with
 * diameterRatio holding inlet over outlet diameter so it stays in (0, 1]. The geometry check and
 * the port updates mirror the contraction with the ratio inverted, and fill a missing diameter
 * from the known one. The HTFS path converts the inlet flux to the lower outlet flux by
 * multiplying by the ratio squared, and its static drop can come out negative from pressure
 * recovery. The Crane path subtracts the acceleration term, and both paths store DPf and DPa.
 * CreateCorrelation pairs methods with sudden-enlargement correlations.
 */
using System;
using System.Linq;
using BelneLia.Components.Utilities;
using BelneLia.Hydraulics.FluidFlowInterfaceAndEnum;
using BelneLia.Hydraulics.PropertyUtilities;
using System.Runtime.InteropServices;
using BelneLia.Hydraulics.CraneMethodLib;
using BelneLia.Hydraulics.HTFSMethodLib;
using BelneLia.Hydraulics.FluidFlow;
using BelneLia.Hydraulics.PipeFittingServer;
using BelneLia.Hydraulics.Utilities;

namespace BelneLia.Hydraulics.PipeFittingServer
{
    /// <summary>
    /// Represents an abrupt change of diameter from smaller to larger with a sharp increase in the flow area.
    /// </summary>
    [ComVisible(false)]
    public abstract class Enlargement : Swage, IEnlargement
    {
        #region Constructors

        /// <summary>
        /// Default enlargement constructor.
        /// </summary>
        public Enlargement()
            : base()
        {
        }

        /// <summary>
        /// Constructs a 2 port enlargement at a specified diameter and streams in and out.
        /// </summary>
        /// <param name="UpstreamDiam">Port 1 diameter in m.</param>
        /// <param name="DownstreamDiam">Port 2 diameter in m.</param>
        /// <param name="streamIn">Uptsream port stream.</param>
        /// <param name="streamOut">Downstream port stream.</param>

        public Enlargement(double UpstreamDiam, double DownstreamDiam, IFlowStream streamIn, IFlowStream streamOut)
        {
            this.Ports[0].Diameter.Value = UpstreamDiam;
            this.Ports[0].Stream = streamIn;
            this.Ports[1].Diameter.Value = DownstreamDiam;
            this.Ports[1].Stream = streamOut;
            // For an enlargement the ratio is inlet over outlet, so 0.1 m in and 0.2 m out gives
            // 0.5.
            this.diameterRatio = UpstreamDiam / DownstreamDiam;
        }
        #endregion

        #region Interface Methods
        protected override bool CheckGeometry()
        {
            bool ok = true;
            // An inlet larger than the outlet throws before anything else is checked; equal
            // diameters pass.
            if (this.Ports[0].Diameter.Value > this.Ports[1].Diameter.Value)
            {
                LogStatus("EnlargementBadDiameters", StatusType.HdrError);
                LogMessage(MessageLogType.Error, AHResources.Resources.OutletSmallerError);
                throw new Exception(AHResources.Resources.OutletSmallerErrorEnlargement);
            }
            if (!(this.Ports[0].Diameter.IsUnknown || this.Ports[1].Diameter.IsUnknown))
            {
                // Known diameters always redefine the ratio.
                this.diameterRatio = Ports[0].Diameter.Value / Ports[1].Diameter.Value;
            }
            else if (this.diameterRatio > 0 && this.diameterRatio <= 1)
            {
                // With one diameter missing, the outlet is the inlet divided by the ratio, or the
                // inlet is the outlet times it; an outlet of 0.4 m at ratio 0.5 gives an inlet of
                // 0.2 m.
                if (!(this.Ports[0].Diameter.IsUnknown))
                {
                    this.Ports[1].Diameter.Value = Ports[0].Diameter.Value / this.diameterRatio;
                }
                else
                {
                    this.Ports[0].Diameter.Value = Ports[1].Diameter.Value * this.diameterRatio;
                }
            }
            else
            {
                // Without a usable ratio the geometry stays undetermined and the base check is
                // skipped.
                ok = false;
            }
            if (ok)
            {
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
            if (Ports[0].Diameter.IsUnknown)
            {
                if (!this.Ports[1].Diameter.IsUnknown)
                {
                    if (this.diameterRatio > 0)
                    {
                        // Rebuilds the inlet as outlet times ratio, so 0.2 m at 0.5 gives 0.1 m; a
                        // ratio of zero or below copies the outlet instead.
                        this.Ports[0].Diameter.Value = Ports[1].Diameter.Value * this.diameterRatio;
                    }
                    else
                    {
                        this.Ports[0].Diameter.Value = Ports[1].Diameter.Value;
                    }
                }
                else
                {
                    // With neither diameter known, the error is logged and then thrown.
                    LogStatus("ThrottleUnknownDiameter", StatusType.HdrError);
                    LogMessage(MessageLogType.Error, AHResources.Resources.InOrOutDiamNeeded);
                    throw new Exception(AHResources.Resources.InOrOutDiamNeededEnlargement);
                }
            }
            return this.Ports[0].Diameter.Value;
        }

        protected override void updatePortDiameter(double D)
        {
            this.Ports[0].Diameter.Value = D;
            // D sets the inlet, and dividing by the ratio makes the outlet larger while the ratio
            // stays fixed.
            this.Ports[1].Diameter.Value = D / this.diameterRatio;
        }

        protected override double getKFactorForStaticPressureDrop(double Kt)
        {
            // Subtracts the kinetic term 1 - ratio^4, so the static coefficient can go negative
            // for pressure recovery. Kt 0.5625 at ratio 0.5 gives 0.5625 - 1 + 0.0625 = -0.375.
            return Kt - 1.0 + Math.Pow(this.diameterRatio, 4);
        }

        protected override double calculateKFactorWithCraneMethod()
        {
            // Angles up to 45 degrees use the third Crane formula and wider ones the fourth. K
            // keeps the unscaled formula value, while the return value is multiplied by ratio^4, a
            // factor of 0.0625 at ratio 0.5.
            if (this.angle <= 45)
            {
                this.K = Crane.KFactorFormula3(this.diameterRatio, 0.0, this.angle);
            }
            else
            {
                this.K = Crane.KFactorFormula4(this.diameterRatio, 0.0, this.angle);
            }

            //the K formula below obtained from inlet velocity and diameter.
            return this.K * Math.Pow(this.diameterRatio, 4);
        }

        protected override double calculateMultiplierWithCrane_HTFSMethod(IFlowStream stream, double massFlux)
        {
            IPhase liquidPhase = stream.CombinedLiquidPhase;
            IPhase vaporPhase = stream.GetPhaseByType(PhaseType.Vapor);
            double multiple;

            // The multiplier is chosen as for the contraction, except that the Martinelli branch
            // uses the sudden-enlargement coefficient C.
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
                    double coeff1 = TwoPhaseFlow.CoefficientCByFittingName("SuddenEnlargement", liquidPhase.Density.Value, vaporPhase.Density.Value, liquidPhase.Viscosity.Value, vaporPhase.Viscosity.Value, vaporPhase.MassFraction.Value, massFlux);
                    double parameter = TwoPhaseFlow.XLMParameter(this.Ports[0].Diameter.Value, massFlux, 0, vaporPhase.MassFraction.Value, liquidPhase.Density.Value, vaporPhase.Density.Value, liquidPhase.Viscosity.Value, vaporPhase.Viscosity.Value);
                    multiple = HTFSUtility.Square(liquidPhase.MassFraction.Value) * TwoPhaseFlow.MultiplierOfMartinelli(coeff1, parameter);
                }
            }
            return multiple;
        }

        protected override double calculateMultiplierWithHTFSMethod(IFlowStream stream, double massFlux)
        {
            IPhase liquidPhase = stream.CombinedLiquidPhase;
            IPhase vaporPhase = stream.GetPhaseByType(PhaseType.Vapor);

            // The HTFS multiplier uses the enlargement formula with both phase densities and
            // viscosities, the vapor mass fraction and the flux.
            return TwoPhaseFlow.EnlargementTPMultiplier(liquidPhase.Density.Value, vaporPhase.Density.Value, liquidPhase.Viscosity.Value, vaporPhase.Viscosity.Value, vaporPhase.MassFraction.Value, massFlux, 0);
        }

        /// <summary>
        /// Uses HTFS formulas to calculate pressure loss.
        /// </summary>
        /// <param name="stream">Flow stream used to determine friction factor.</param>
        /// <param name="massFlux">Mass flow of stream.</param>
        /// <returns>Pressure loss in Pa</returns>
        protected override double calculateDPWithHTFSMethod(IFlowStream stream, double massFlux)
        {
            try
            {
                double DP = RealValue.FEMPTY;
                double staticP = RealValue.FEMPTY;
                double frictionalP = RealValue.FEMPTY;
                double rho;
                double KFactorForStaticPressureDrop;
                double downStreamP;

                // massFluxNew is the outlet flux. The area grows by 1 / ratio squared, so an inlet
                // flux of 1000 at ratio 0.5 becomes 250.
                double massFluxNew = massFlux * this.diameterRatio * this.diameterRatio;

                rho = getDensity(stream);
                if (stream.NumberOfPhases < 2)
                {
                    // For one phase, the static drop is the frictional loss at the inlet flux plus
                    // the kinetic change to the outlet flux, which is negative because the fluid
                    // slows down.
                    this.K = this.getKFactor(stream, massFlux);

                    frictionalP = 0.5 * this.K * massFlux * massFlux / rho;
                    staticP = 0.5 * (massFluxNew * massFluxNew / rho - massFlux * massFlux / rho);
                    staticP = frictionalP + staticP;
                }
                else
                {
                    // For more phases, the stream-and-flux overload of
                    // getKFactorForStaticPressureDrop supplies one coefficient applied at the
                    // inlet flux.
                    KFactorForStaticPressureDrop = getKFactorForStaticPressureDrop(stream, massFlux);
                    staticP = 0.5 * KFactorForStaticPressureDrop * massFlux * massFlux / rho;
                }

                // first test for choking
                // if downstream pressure is very small the flow will be choked
                // the following is only reasonable when static pressure drop is much less than stagnation pressure
                // see "Flow of Fluids Through Valves, Fittings, and Pipes" page A-11
                if (Math.Abs(staticP / stream.GetPhaseByID(0).Pressure.Value) > 0.15)
                {
                    // A drop above 15 percent of inlet pressure is recomputed for compressible
                    // flow. Single-phase flow uses the port diameters with the pressure, density
                    // and Cp/Cv ratio of phase 1, and two-phase flow uses the property package.
                    // The static drop becomes inlet pressure minus that downstream pressure.
                    if (stream.NumberOfPhases < 2)
                    {
                        IPhase vaporPhase = stream.GetPhaseByID(1);
                        downStreamP = SinglePhaseFlow.DownstreamPressureForCompressibleEnlargement(this.Ports[1].Diameter.Value, this.Ports[0].Diameter.Value, massFlux, vaporPhase.Pressure.Value, vaporPhase.Density.Value, vaporPhase.Cp.Value / vaporPhase.Cv.Value);
                    }
                    else
                    {
                        downStreamP = TwoPhaseFlow.DownstreamPressureForCompressibleEnlargement(stream, this.physicalPropertyPackage, massFlux, this.diameterRatio);
                    }
                    staticP = stream.GetPhaseByID(0).Pressure.Value - downStreamP;
                }

                // This method makes no choking check, so IsChoked only holds a value set before
                // the call.
                if (!IsChoked)
                {
                    // test downstreamStatic P and calculate new DPa
                    calculateDH(stream, massFlux, staticP);
                    // After calculateDH sets DH, the outlet state is a clone flashed at the
                    // reduced pressure with enthalpy raised by DH.
                    IFlowStream downStream = (IFlowStream)stream.Clone();
                    this.physicalPropertyPackage.ReflashStreamWithSameComposition(downStream, FlashType.HPFlash, downStream.GetPhaseByID(0).Pressure.Value - staticP, downStream.GetPhaseByID(0).Enthalpy.Value + this.DH);

                    rho = HTFSUtility.CalculateEquivalentDensity(stream, massFlux, 0);
                    double rhoo = HTFSUtility.CalculateEquivalentDensity(downStream, massFluxNew, 0);
                    // DPa is the kinetic change between inlet and outlet equivalent densities. The
                    // frictional remainder is floored at 0, and both parts are scaled by
                    // StepwiseFactor.
                    DPa = 0.5 * (massFluxNew * massFluxNew / rhoo - massFlux * massFlux / rho);
                    DP = staticP - DPa;

                    if (DP <= 0)
                    {
                        DP = 0;
                    }

                    this.DPf = DP * this.StepwiseFactor;
                    this.DPa = DPa * this.StepwiseFactor;
                }
                // The static drop is returned, not the stored DP.
                return staticP;
            }
            catch (Exception ex)
            {
                // Any failure is rethrown with the method name, keeping the original as the inner
                // exception.
                throw new Exception(String.Format(AHResources.Resources.MethodFailed, "Enlargement.calculateDPWithHTFSMethod"), ex);
            }
        }

        /// <summary>
        /// Uses the Crane method to calculate pressure loss.
        /// </summary>
        /// <param name="stream">Flow stream used to determine friction factor.</param>
        /// <param name="massFlux">Mass flow of stream.</param>
        /// <returns>Pressure loss in Pa</returns>
        protected override double calculateDPWithCraneMethod(IFlowStream stream, double massFlux)
        {
            double DP = RealValue.FEMPTY;
            double frictionalP = RealValue.FEMPTY;
            double DPAcceleration = RealValue.FEMPTY;
            double rho;

            // K is taken at the inlet flux. The acceleration term is forced negative because an
            // enlargement recovers pressure.
            this.K = this.getKFactor(stream, massFlux);

            rho = getDensity(stream);
            frictionalP = 0.5 * this.K * massFlux * massFlux / rho;
            DPAcceleration = -Math.Abs(this.CalculateDPa(stream, massFlux, frictionalP * this.StepwiseFactor));

            // The returned drop is unscaled, while DPf and DPa are stored scaled by
            // StepwiseFactor.
            DP = frictionalP + DPAcceleration;
            this.DPf = frictionalP * this.StepwiseFactor;
            this.DPa = DPAcceleration * this.StepwiseFactor;

            return DP;
        }

        public override ICorrelationManager CreateCorrelation(MethodType lMethod, IFlowStream stream)
        {
            // Uses the same method mapping as the contraction, with sudden-enlargement hold-up and
            // enlargement friction correlations; unmatched methods return null.
            ICorrelationManager returnCorrelation = null;
            ILiquidHoldUpCorrelation liquidHold = null;

            if (lMethod == MethodType.HTFSMethod)
            {
                liquidHold = new HTFSLiquidHoldUpCorrelation(stream, this.UpstreamPipeDiameter, 0, 0, HTFSLiquidHoldUpCorrelation.FittingType.SuddenEnlargement);
                returnCorrelation = new EnlargementHTFSFrictionCorrelation(stream, this.UpstreamPipeDiameter, this.DownstreamPipeDiameter, this.Angle, liquidHold);
            }
            else if (lMethod == MethodType.Crane_HTFSMethod)
            {
                liquidHold = new HTFSLiquidHoldUpCorrelation(stream, this.UpstreamPipeDiameter, 0, 0, HTFSLiquidHoldUpCorrelation.FittingType.SuddenEnlargement);
                returnCorrelation = new EnlargementCraneFrictionCorrelation(stream, this.UpstreamPipeDiameter, this.DownstreamPipeDiameter, this.Angle, liquidHold);
            }
            else if (lMethod == MethodType.CraneMethod)
            {
                liquidHold = new HomogeneousLiquidHoldUpCorrelation(stream, this.UpstreamPipeDiameter, 0, 0);
                returnCorrelation = new EnlargementCraneFrictionCorrelation(stream, this.UpstreamPipeDiameter, this.DownstreamPipeDiameter, this.Angle, liquidHold);
            }

            else if (lMethod == MethodType.TotalPressureMethod)
            {
                returnCorrelation = new UserFrictionFactorCorrelation(stream, 0.0, this.UpstreamPipeDiameter, this.DownstreamPipeDiameter);
            }
            return returnCorrelation;
        }

        public override string ToString()
        {
            // Returns the localized display name from the resource table.
            return AHResources.Resources.FittingEnlargement;
        }
        #endregion
    }
}
