using System;
using BelneLia.Components.Utilities;
using BelneLia.Hydraulics.AHResources;
using BelneLia.Hydraulics.FluidFlowInterfaceAndEnum;
using BelneLia.Hydraulics.HTFSMethodLib;
using BelneLia.Hydraulics.PropertyUtilities;

namespace BelneLia.Hydraulics.FluidFlow
{
    /// <summary>
    /// Where the solver evaluates the stream state for the gradient: at the inlet, at the outlet,
    /// averaged over both ends, or iterated until the ends agree.
    /// </summary>
    public enum GradientEstimateMethod
    {
        Inlet = 0,
        Outlet = 1,
        Average = 2,
        Iterated = 3
    }
    /// <summary>Kinetic energy per unit mass of a stream at a mass flux, J/kg.</summary>
    public delegate double CalculateMomentumEnergyDelegate(IFlowStream stream, double massFlux);

    /// <summary>
    /// Solves the unknown stream at one end of a flow path from the known stream at the other: the frictional loss from
    /// the correlation, the static head, the reversible acceleration between the end sections and the energy balance.
    /// The unknown pressure is the known pressure plus StepwiseFactor x FlowDirectionFactor x the frictional loss, plus
    /// StepwiseFactor x the static head and the acceleration term (each the fall from port 0 to port 1).
    /// </summary>
    public class PipeFlowPressureSolver
    {
        /// <summary>
        /// Standard gravity, m/s2.
        /// </summary>
        private const double Gravity = 9.80665;

        /// <summary>Frictional, gravitational and accelerational pressure change of the last solve, Pa, end less start.</summary>
        public double FrictionPressureDrop;
        public double GravityPressureDrop;
        public double AccelerationPressureDrop;

        /// <summary>Creates a solver with the defaults: acceleration included, kinetic energy and enthalpy change computed.</summary>
        public PipeFlowPressureSolver()
        {
            Accuracy = 0.001;
            RatedFlowRatio = 1.0;
            CalculateEnthalpyChange = true;
            IncludeMomentumEnergy = true;
            IncludeAccelerationPressureDrop = AccelerationPressureMethodEnum.IncludeDP;
            StaticHeadMethod = StaticHeadContributionEnum.Include;
            GradientEstimate = GradientEstimateMethod.Iterated;
        }

        #region Properties
        /// <summary>Relative accuracy of the pressure.</summary>
        public double Accuracy { get; set; }
        /// <summary>The mass flow is scaled by this ratio.</summary>
        public double RatedFlowRatio { get; set; }
        /// <summary>False: the enthalpy changes by the heat only, not by the kinetic and potential energy.</summary>
        public bool CalculateEnthalpyChange { get; set; }
        /// <summary>Include the kinetic energy in the energy balance.</summary>
        public bool IncludeMomentumEnergy { get; set; }
        /// <summary>The kinetic energy function; HTFSUtility.MomentumEnergy when not set.</summary>
        public CalculateMomentumEnergyDelegate MomentumEnergyDelegate { get; set; }
        /// <summary>How the acceleration term is treated.</summary>
        public AccelerationPressureMethodEnum IncludeAccelerationPressureDrop { get; set; }
        /// <summary>True: a pressure recovery from deceleration is not taken.</summary>
        public bool IgnoreDeccelerationPressureDrop { get; set; }
        /// <summary>Whether the static head enters.</summary>
        public StaticHeadContributionEnum StaticHeadMethod { get; set; }
        /// <summary>Where the gradient is evaluated.</summary>
        public GradientEstimateMethod GradientEstimate { get; set; }
        /// <summary>Heat flux into the fluid through the wall, W/m2.</summary>
        public double HeatFlux { get; set; }
        /// <summary>Temperature outside the wall, K (0 when not set): the heat does not carry the fluid past it.</summary>
        public double ExternalTemperature { get; set; }
        /// <summary>Overall heat transfer coefficient to the external temperature, W/(m2 K).</summary>
        public double HeatTransferCoefficient { get; set; }
        /// <summary>The frictional correlation.</summary>
        public ICorrelationManager Correlation { get; set; }
        /// <summary>The property package.</summary>
        public IPhysicalPropertyPackage PhysicalPropertyPackage { get; set; }
        /// <summary>The log.</summary>
        public MessageLogger Log { get; set; }

        protected double InletDiameter { get; private set; }
        protected double OutletDiameter { get; private set; }
        protected double Angle { get; private set; }
        /// <summary>Mass flow at the unknown end, kg/s: its own where known, else the known end's.</summary>
        protected double UnknownEndMassFlow { get; private set; }
        #endregion

        /// <summary>Sets the diameters at port 0 and port 1 (m) and the inclination (degrees, rising from port 0).</summary>
        public void SetGeometricalParameters(double inletDiameter, double outletDiameter, double angle)
        {
            InletDiameter = inletDiameter;
            OutletDiameter = outletDiameter;
            Angle = angle;
        }

        /// <summary>
        /// Sets the unknown stream's pressure and enthalpy from the known stream over the length. StepwiseFactor is -1 when
        /// the known stream is at port 0, +1 when at port 1; flowDirectionFactor is -1 for flow from port 1 to port 0.
        /// </summary>
        public virtual bool CalculateUnknownStream(IFlowStream unknownStream, IFlowStream knownStream, double length,
            double stepwiseFactor, double flowDirectionFactor)
        {
            // Step adds to these, so each solve starts them at zero.
            FrictionPressureDrop = GravityPressureDrop = AccelerationPressureDrop = 0.0;
            double massFlow = Math.Abs(knownStream.MassFlowrate.Value) * RatedFlowRatio;
            UnknownEndMassFlow = unknownStream.MassFlowrate.IsUnknown ? massFlow : Math.Abs(unknownStream.MassFlowrate.Value) * RatedFlowRatio;
            IFlowStream state = (IFlowStream)knownStream.Clone();
            // An override of Segments may run Step, and must then reset the reported drops itself.
            int n = Segments(state, massFlow, length, stepwiseFactor, flowDirectionFactor);
            for (int i = 0; i < n; i++)
            {
                // the segment's ends, in the order of the march from the known end
                double a = stepwiseFactor < 0 ? (double)i / n : 1.0 - (double)i / n;
                double b = stepwiseFactor < 0 ? (double)(i + 1) / n : 1.0 - (double)(i + 1) / n;
                IFlowStream next = Step(state, massFlow, length / n, a, b, stepwiseFactor, flowDirectionFactor, Iterations);
                // A segment returns null once its pressure reaches zero; the unknown stream is
                // then left unset.
                if (next == null)
                {
                    Log?.Add(MessageLogType.Error, Resources.CalcNotFullyConverged);
                    return false;
                }
                state = next;
            }
            IPhase result = state.GetPhaseByID(0);
            // Only the pressure and enthalpy of the marched state pass to the unknown stream.
            PhysicalPropertyPackage.ReflashStreamWithSameComposition(unknownStream, FlashType.PressureEnthalpy,
                result.Pressure.Value, result.Enthalpy.Value);
            return true;
        }

        /// <summary>Number of segments of the march; one for a plain solver.</summary>
        protected virtual int Segments(IFlowStream known, double massFlow, double length, double stepwiseFactor, double flowDirectionFactor)
        {
            return 1;
        }

        /// <summary>How many times a segment is re-evaluated with its new end state.</summary>
        protected virtual int Iterations
        {
            get
            {
                // Average and Iterated re-evaluate with the new end state, so they get more
                // passes; convergence stops the loop earlier.
                return GradientEstimate == GradientEstimateMethod.Iterated || GradientEstimate == GradientEstimateMethod.Average ? 50 : 20;
            }
        }

        /// <summary>Diameter at the fraction of the path from port 0.</summary>
        protected double DiameterAt(double position)
        {
            // Linear taper: 0.1 m at port 0 and 0.2 m at port 1 give 0.15 m at 0.5.
            return InletDiameter + (OutletDiameter - InletDiameter) * position;
        }

        /// <summary>Mass flow at the fraction of the path from port 0: the known end's, changing linearly to the unknown end's.</summary>
        private double FlowAt(double position, double massFlow, double stepwiseFactor)
        {
            // The known end sits at position 0 when stepwiseFactor < 0, at 1 otherwise. Known 10
            // kg/s at port 1 and unknown 8 kg/s give 8.5 kg/s at position 0.25.
            return massFlow + (UnknownEndMassFlow - massFlow) * (stepwiseFactor < 0 ? position : 1 - position);
        }

        /// <summary>
        /// One segment from the state at position a to position b (fractions of the path from port 0): returns the end
        /// state, or null when the pressure falls to zero. The segment adds its terms to the reported pressure changes.
        /// </summary>
        protected IFlowStream Step(IFlowStream start, double massFlow, double length, double a, double b,
            double stepwiseFactor, double flowDirectionFactor, int iterations)
        {
            // The end fluxes serve the acceleration and the kinetic energy.
            double dA = DiameterAt(a), dB = DiameterAt(b), gA = FlowAt(a, massFlow, stepwiseFactor) / HTFSUtility.FlowArea(dA), gB = FlowAt(b, massFlow, stepwiseFactor) / HTFSUtility.FlowArea(dB);
            // The gradient uses the mean flow over the mean diameter.
            double dM = 0.5 * (dA + dB), flux = 0.5 * (FlowAt(a, massFlow, stepwiseFactor) + FlowAt(b, massFlow, stepwiseFactor)) / HTFSUtility.FlowArea(dM);
            double pA = start.GetPhaseByID(0).Pressure.Value, hA = start.GetPhaseByID(0).Enthalpy.Value;
            IFlowStream end = (IFlowStream)start.Clone();
            // NaN marks an acceleration not yet frozen.
            double fixedAcceleration = double.NaN, dpf = 0, dpz = 0, dpa = 0;
            double lastP = pA;
            // At least one pass runs even when iterations is zero.
            for (int k = 0; k < Math.Max(1, iterations); k++)
            {
                // the gradient and the static head where GradientEstimate says
                IFlowStream port0 = stepwiseFactor < 0 ? start : end, port1 = stepwiseFactor < 0 ? end : start;
                Func<IFlowStream, double> friction = s => Correlation == null ? 0.0 : Correlation.FrictionalPressureGradient(s, flux, dM);
                Func<IFlowStream, double> head = s => MixtureDensity(s, flux, dM) * Gravity * Math.Sin(HTFSUtility.DegreesToRads(Angle));
                // On the first pass the far end is not yet solved, so Average and Iterated start
                // from the known end.
                switch (k == 0 && GradientEstimate != GradientEstimateMethod.Inlet && GradientEstimate != GradientEstimateMethod.Outlet
                        ? GradientEstimateMethod.Inlet : GradientEstimate)
                {
                    case GradientEstimateMethod.Inlet:
                        // On pass 0, Inlet uses start even when start is at port 1.
                        IFlowStream at = k == 0 ? start : port0;
                        dpf = friction(at) * length; dpz = head(at) * length;
                        break;
                    case GradientEstimateMethod.Outlet:
                        at = k == 0 ? start : port1;
                        dpf = friction(at) * length; dpz = head(at) * length;
                        break;
                    default:
                        dpf = 0.5 * (friction(start) + friction(end)) * length;
                        dpz = 0.5 * (head(start) + head(end)) * length;
                        break;
                }
                var pipe = Correlation as PipeCorrelationManager;
                // The AGA head needs both ends' states, so it applies only from the second pass
                // and only to a stream without a liquid phase.
                if (pipe != null && pipe.UseAGAHead && k > 0 && start.CombinedLiquidPhase == null)
                    dpz = pipe.AGADensity(start, end) * Gravity * Math.Sin(HTFSUtility.DegreesToRads(Angle)) * length;
                // This comes after the AGA term, so switching the head off always wins.
                if (StaticHeadMethod != StaticHeadContributionEnum.Include) dpz = 0;

                // reversible acceleration between the section ends: fall from port 0 to port 1
                dpa = IncludeAccelerationPressureDrop == AccelerationPressureMethodEnum.Ignore ? 0.0 : Acceleration(start, end, gA, gB, stepwiseFactor);
                // The acceleration is frozen at its second-pass value, the first pass with a
                // solved far end.
                if (IncludeAccelerationPressureDrop == AccelerationPressureMethodEnum.IncludeButDoNotIterate)
                {
                    if (double.IsNaN(fixedAcceleration) && k > 0) fixedAcceleration = dpa;
                    if (!double.IsNaN(fixedAcceleration)) dpa = fixedAcceleration;
                }
                // dpa is the fall from port 0 to port 1; this product is negative when the
                // pressure rises along the flow.
                if (IgnoreDeccelerationPressureDrop && flowDirectionFactor * dpa < 0) dpa = 0;

                // Friction takes the flow direction. Head and acceleration are port-to-port falls
                // and take only the side of the known end.
                double pB = pA + stepwiseFactor * flowDirectionFactor * dpf + stepwiseFactor * dpz + stepwiseFactor * dpa;
                if (pB <= 0) return null;
                double hB = EndEnthalpy(start, end, hA, gA, gB, massFlow, length, dM, stepwiseFactor, flowDirectionFactor);
                PhysicalPropertyPackage.ReflashStreamWithSameComposition(end, FlashType.PressureEnthalpy, pB, hB);
                LimitByExternalTemperature(start, end);
                // Converged when a pass moves the pressure by at most Accuracy x 1 % of the start
                // pressure: 0.001 and 1e6 Pa give 10 Pa.
                if (k > 0 && Math.Abs(pB - lastP) <= Accuracy * 0.01 * pA) break;
                lastP = pB;
            }
            // Only the last pass's terms are reported.
            FrictionPressureDrop += stepwiseFactor * flowDirectionFactor * dpf;
            GravityPressureDrop += stepwiseFactor * dpz;
            AccelerationPressureDrop += stepwiseFactor * dpa;
            return end;
        }

        /// <summary>Density of the mixture with the correlation's hold-up, kg/m3.</summary>
        protected double MixtureDensity(IFlowStream stream, double massFlux, double diameter)
        {
            IPhase gas = stream.GetPhaseByType(PhaseType.Vapour), liquid = stream.CombinedLiquidPhase;
            // Unless both a vapour and a liquid phase exist, the density of phase 1 is taken.
            if (gas == null || liquid == null) return stream.GetPhaseByID(1).Density.Value;
            double holdUp = Correlation == null ? UserFrictionFactorCorrelation.HomogeneousHoldUp(stream) : Correlation.LiquidHoldUp(stream, massFlux, diameter);
            // Hold-up 0.2, liquid 800 and gas 10 kg/m3 give 168 kg/m3.
            return holdUp * liquid.Density.Value + (1 - holdUp) * gas.Density.Value;
        }

        /// <summary>Bernoulli's reversible pressure fall from port 0 to port 1, (u1^2 - u0^2) / (2 v), v averaged.</summary>
        private double Acceleration(IFlowStream start, IFlowStream end, double gA, double gB, double stepwiseFactor)
        {
            IFlowStream target = end;
            // The far end is evaluated at the start pressure with its own enthalpy, so the
            // acceleration does not depend on the pressure it helps to set.
            if (IncludeAccelerationPressureDrop == AccelerationPressureMethodEnum.UseConstPressureMethod)
            {
                target = (IFlowStream)end.Clone();
                PhysicalPropertyPackage.ReflashStreamWithSameComposition(target, FlashType.PressureEnthalpy,
                    start.GetPhaseByID(0).Pressure.Value, end.GetPhaseByID(0).Enthalpy.Value);
            }
            double vA = 1 / HTFSUtility.CalculateEquivalentDensity(start, gA, Angle), vB = 1 / HTFSUtility.CalculateEquivalentDensity(target, gB, Angle);
            // The change of u^2 over twice the mean v: u from 10 to 20 m/s with v of 0.1 m3/kg at
            // both ends gives 1500 Pa.
            double uA = gA * vA, uB = gB * vB, fall = (uB * uB - uA * uA) / (vA + vB);
            // start is port 1 when stepwiseFactor > 0, so the sign is turned to keep the fall from
            // port 0 to port 1.
            return stepwiseFactor < 0 ? fall : -fall;
        }

        /// <summary>
        /// Enthalpy at the segment's far end from the energy balance: the heat through the wall, the kinetic energy
        /// (IncludeMomentumEnergy) and the potential energy, the last two only when CalculateEnthalpyChange.
        /// </summary>
        private double EndEnthalpy(IFlowStream start, IFlowStream end, double hA, double gA, double gB, double massFlow,
            double length, double diameter, double stepwiseFactor, double flowDirectionFactor)
        {
            double flux = HeatFlux;
            // Wall transfer applies only when both values are positive, against the mean of the
            // two end temperatures.
            if (HeatTransferCoefficient > 0 && ExternalTemperature > 0)
                flux += HeatTransferCoefficient * (ExternalTemperature - 0.5 * (start.GetPhaseByID(0).Temperature.Value + end.GetPhaseByID(0).Temperature.Value));
            // Heat per unit mass is q pi D L / m: 1000 W/m2, D 0.1 m, L 10 m and 2 kg/s give 1571
            // J/kg. Zero flow takes no heat.
            double heat = massFlow > 0 ? flux * Math.PI * diameter * length / massFlow : 0.0;
            // Heat is added along the flow, so marching against the flow the enthalpy falls by it.
            if (!CalculateEnthalpyChange) return hA + flowDirectionFactor * -stepwiseFactor * heat;
            CalculateMomentumEnergyDelegate ke = MomentumEnergyDelegate ?? HTFSUtility.MomentumEnergy;
            double kinetic = IncludeMomentumEnergy ? ke(start, gA) - ke(end, gB) : 0.0;
            double rise = Gravity * length * Math.Sin(HTFSUtility.DegreesToRads(Angle));   // z1 - z0
            // Marching to port 1 (stepwiseFactor -1) the rise is taken off; marching to port 0 it
            // is added.
            return hA + kinetic - stepwiseFactor * (flowDirectionFactor * heat - rise);
        }

        /// <summary>The heat does not carry the fluid past the external temperature.</summary>
        private void LimitByExternalTemperature(IFlowStream start, IFlowStream end)
        {
            // No clamp without an external temperature or without any heat term.
            if (ExternalTemperature <= 0 || (HeatFlux == 0 && HeatTransferCoefficient == 0)) return;
            double tA = start.GetPhaseByID(0).Temperature.Value, tB = end.GetPhaseByID(0).Temperature.Value;
            // The ends lie on opposite sides of the external temperature; an end exactly at it is
            // left alone.
            if ((tA - ExternalTemperature) * (tB - ExternalTemperature) < 0)
                PhysicalPropertyPackage.ReflashStreamWithSameComposition(end, FlashType.PressureTemperature,
                    end.GetPhaseByID(0).Pressure.Value, ExternalTemperature);
        }
    }

    /// <summary>Marches the path in equal lengths of at most 10 m.</summary>
    public class PipeFlowPressureSolverLengthMethod : PipeFlowPressureSolver
    {
        protected override int Segments(IFlowStream known, double massFlow, double length, double stepwiseFactor, double flowDirectionFactor)
        {
            // 25 m gives 3 segments of 8.33 m. Above 1000 m the count stays at 100, so segments
            // exceed 10 m.
            return Math.Max(1, Math.Min(100, (int)Math.Ceiling(length / 10.0)));
        }
    }

    /// <summary>Marches the path in steps of at most 5 % of the known pressure, from a first estimate of the whole change.</summary>
    public class PipeFlowPressureSolverPressureMethod : PipeFlowPressureSolver
    {
        protected override int Segments(IFlowStream known, double massFlow, double length, double stepwiseFactor, double flowDirectionFactor)
        {
            double p = known.GetPhaseByID(0).Pressure.Value;
            // A single pass over the whole length from the known end estimates the pressure
            // change.
            IFlowStream end = Step(known, massFlow, length, stepwiseFactor < 0 ? 0 : 1, stepwiseFactor < 0 ? 1 : 0, stepwiseFactor, flowDirectionFactor, 1);
            // That pass added to the reported drops, which the march must not include.
            FrictionPressureDrop = GravityPressureDrop = AccelerationPressureDrop = 0.0;
            // A path whose pressure reaches zero gets the most segments.
            if (end == null) return 100;
            // 10 bar with an estimated change of 1.2 bar: 1.2 / 0.5 rounds up to 3 segments.
            return Math.Max(1, Math.Min(100, (int)Math.Ceiling(Math.Abs(end.GetPhaseByID(0).Pressure.Value - p) / (0.05 * p))));
        }
    }

    /// <summary>
    /// Evaluates the path once at the properties averaged over its ends: a predictor and a corrector pass, or, with
    /// DoInnerLoop, passes until the end state converges.
    /// </summary>
    public class PipeFlowPressureSolverAveragePropertiesMethod : PipeFlowPressureSolver
    {
        /// <summary>Iterate the average to convergence.</summary>
        public bool DoInnerLoop { get; set; }

        protected override int Iterations
        {
            // Two passes: the known end as predictor, then the average of both ends as corrector.
            get { return DoInnerLoop ? 50 : 2; }
        }

        public override bool CalculateUnknownStream(IFlowStream unknownStream, IFlowStream knownStream, double length,
            double stepwiseFactor, double flowDirectionFactor)
        {
            GradientEstimateMethod estimate = GradientEstimate;
            // Forced to Average for this call; the finally restores the caller's setting even when
            // the solve throws.
            GradientEstimate = GradientEstimateMethod.Average;
            try
            {
                return base.CalculateUnknownStream(unknownStream, knownStream, length, stepwiseFactor, flowDirectionFactor);
            }
            finally
            {
                GradientEstimate = estimate;
            }
        }
    }
}
