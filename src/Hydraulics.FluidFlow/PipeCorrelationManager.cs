using System;
using BelneLia.Hydraulics.FluidFlowInterfaceAndEnum;
using BelneLia.Hydraulics.HTFSMethodLib;
using BelneLia.Hydraulics.PropertyUtilities;

namespace BelneLia.Hydraulics.FluidFlow
{
    /// <summary>
    /// A pipe's correlation for the solver: the pressure-gradient, hold-up and flow-regime correlations of the method for
    /// the pipe's diameter, length, inclination and roughness. The pipe's fittings add K = FittingCoeffA + FittingCoeffB
    /// x fT (fT fully turbulent at FittingRoughness) as the equivalent length K D / f, and the length is scaled by
    /// PipeLengthMultiplier. After a solve it reports the flow pattern, hold-ups, equivalent length, friction factor
    /// and Reynolds number of the last state it was given.
    /// </summary>
    public class PipeCorrelationManager : ICorrelationManager
    {
        private readonly IPressureGradientCorrelation pressureGradient;
        private readonly ILiquidHoldUpCorrelation liquidHoldUp;
        private readonly IFlowRegimeCorrelation flowRegime;
        private readonly double diameter, length, angle, roughness;
        private IFlowStream lastStream;
        private double lastFlux;

        /// <summary>The equivalent length, m, friction factor and Reynolds number of the last evaluation.</summary>
        public double EquivalentPipeLength;
        public double UsedFrictionFactor;
        public double UsedReynoldsNumber;

        public PipeCorrelationManager(IPressureGradientCorrelation pressureGradient, ILiquidHoldUpCorrelation liquidHoldUp,
            IFlowRegimeCorrelation flowRegime, IFlowStream stream, double diameter, double length, double angle, double roughness)
        {
            this.pressureGradient = pressureGradient;
            this.liquidHoldUp = liquidHoldUp ?? new HomogeneousLiquidHoldUpCorrelation();
            this.flowRegime = flowRegime;
            this.diameter = diameter;
            this.length = length;
            this.angle = angle;
            this.roughness = roughness;
            lastStream = stream;
            PipeLengthMultiplier = 1.0;
        }

        public FrictionFactorMethodEnum FrictionFactorMethod { get; set; }
        public double FittingCoeffA { get; set; }
        public double FittingCoeffB { get; set; }
        public double FittingRoughness { get; set; }
        public double PipeLengthMultiplier { get; set; }
        /// <summary>The static head of a gas by the AGA average pressure.</summary>
        public bool UseAGAHead { get; set; }

        /// <summary>The pipe's gradient over its equivalent length, per metre of its length, Pa/m.</summary>
        public double FrictionalPressureGradient(IFlowStream stream, double massFlux, double diameter)
        {
            lastStream = stream;
            lastFlux = massFlux * HTFSUtility.Square(diameter / this.diameter);
            double f, re;
            double gradient = pressureGradient.FrictionalPressureGradient(stream, lastFlux, this.diameter, angle, roughness,
                liquidHoldUp.LiquidHoldUp(stream, lastFlux, this.diameter, angle), out f, out re);
            double k = FittingCoeffA + FittingCoeffB * SinglePhaseFlow.FrictionFactor(1e9, FittingRoughness / this.diameter);
            EquivalentPipeLength = length * PipeLengthMultiplier + (f > 0 ? k * this.diameter / f : 0);
            UsedFrictionFactor = f;
            UsedReynoldsNumber = re;
            return length > 0 ? gradient * EquivalentPipeLength / length : gradient;
        }

        public double LiquidHoldUp(IFlowStream stream, double massFlux, double diameter)
        {
            return liquidHoldUp.LiquidHoldUp(stream, massFlux * HTFSUtility.Square(diameter / this.diameter), this.diameter, angle);
        }

        /// <summary>The flow regime; UndefinedFlow where the method defines none.</summary>
        public FlowRegimeEnum EstimateFlowPattern()
        {
            return flowRegime == null ? FlowRegimeEnum.UndefinedFlow : flowRegime.FlowRegime(lastStream, lastFlux, diameter, angle);
        }

        /// <summary>The oil-water pattern: the Tulsa three-phase model's, UndefinedFlow for the other methods.</summary>
        public FlowRegimeEnum EstimateWaterFlowPattern()
        {
            var tulsa = flowRegime as TulsaUnifiedCorrelation;
            return tulsa != null && !tulsa.TwoPhaseVersion ? tulsa.WaterFlowRegime(lastStream, lastFlux, diameter, angle) : FlowRegimeEnum.UndefinedFlow;
        }

        /// <summary>The liquid hold-up.</summary>
        public double CalculateLiquidHoldUp()
        {
            return liquidHoldUp.LiquidHoldUp(lastStream, lastFlux, diameter, angle);
        }

        /// <summary>The water hold-up: the Tulsa three-phase model's, else the water's share of the liquid hold-up.</summary>
        public double CalculateWaterHoldUp()
        {
            var tulsa = liquidHoldUp as TulsaUnifiedCorrelation;
            if (tulsa != null && !tulsa.TwoPhaseVersion) return tulsa.WaterHoldUp(lastStream, lastFlux, diameter, angle);
            IPhase water = lastStream.GetPhaseByType(PhaseType.Aqueous), liquid = lastStream.CombinedLiquidPhase;
            if (water == null) return 0.0;
            double share = water.MassFraction.Value / water.Density.Value / (liquid.MassFraction.Value / liquid.Density.Value);
            return share * CalculateLiquidHoldUp();
        }

        /// <summary>Density of a gas's static head between two states: the ideal gas at the AGA average pressure
        /// 2/3 (P1 + P2 - P1 P2 / (P1 + P2)) and the mean temperature.</summary>
        internal double AGADensity(IFlowStream start, IFlowStream end)
        {
            IPhase a = start.GetPhaseByID(0), b = end.GetPhaseByID(0);
            double p1 = a.Pressure.Value, p2 = b.Pressure.Value, pAvg = 2.0 / 3 * (p1 + p2 - p1 * p2 / (p1 + p2));
            double tAvg = 0.5 * (a.Temperature.Value + b.Temperature.Value);
            return a.Density.Value * pAvg / p1 * a.Temperature.Value / tAvg;
        }
    }
}
