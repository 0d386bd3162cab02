namespace BelneLia.Hydraulics.FluidFlowInterfaceAndEnum
{
    /// <summary>
    /// How the friction factor of a pipe is found.
    /// </summary>
    public enum FrictionFactorMethodEnum
    {
        /// <summary>Laminar 64/Re below transition, Colebrook-White above.</summary>
        Automatic = 0
    }

    /// <summary>
    /// Whether the static head enters the pressure change.
    /// </summary>
    public enum StaticHeadContributionEnum
    {
        Include = 0,
        Ignore = 1
    }

    /// <summary>
    /// How the acceleration pressure change is treated.
    /// </summary>
    public enum AccelerationPressureMethodEnum
    {
        /// <summary>No acceleration term.</summary>
        Ignore = 0,
        /// <summary>The acceleration term, iterated with the outlet state.</summary>
        IncludeDP = 1,
        /// <summary>The acceleration term from the first outlet estimate, not iterated.</summary>
        IncludeButDoNotIterate = 2,
        /// <summary>The acceleration term at constant pressure (density change from the enthalpy change only).</summary>
        UseConstPressureMethod = 3
    }

    /// <summary>
    /// The flow regimes the pipe correlations report.
    /// </summary>
    public enum FlowRegimeEnum
    {
        /// <summary>The method does not define the regime.</summary>
        UndefinedFlow = 0,
        SinglePhase,
        // Beggs and Brill
        Segregated, Transition, Intermittent, Distributed,
        // Duns and Ros, Orkiszewski, Aziz-Govier-Fogarasi
        Bubble, Slug, Mist,
        // Mandhane; Tulsa
        Stratified, Wave, ElongatedBubble, Annular, DispersedBubble, StratifiedSmooth, StratifiedWavy, Bubbly,
        // oil-water patterns (Tulsa three-phase)
        OilWaterStratified, OilWaterStratifiedMixed, WaterInOilDispersion, OilInWaterDispersion
    }
}

namespace BelneLia.Hydraulics.FluidFlowInterfaceAndEnum
{
    using BelneLia.Hydraulics.PropertyUtilities;

    /// <summary>
    /// The correlation a pressure solver calls. The mass flux refers to the given diameter (the solver's inlet diameter).
    /// </summary>
    public interface ICorrelationManager
    {
        /// <summary>
        /// Frictional pressure gradient of the stream in its state, Pa per metre of the length the solver is given
        /// (a fitting is solved over length 1, so for a fitting it is the whole frictional loss); positive.
        /// </summary>
        double FrictionalPressureGradient(IFlowStream stream, double massFlux, double diameter);

        /// <summary>Liquid hold-up (liquid volume fraction), 0 to 1, for the gravity and acceleration terms.</summary>
        double LiquidHoldUp(IFlowStream stream, double massFlux, double diameter);
    }
    /// <summary>A liquid hold-up correlation.</summary>
    public interface ILiquidHoldUpCorrelation
    {
        /// <summary>Liquid hold-up (liquid volume fraction) at the mass flux in a pipe of the diameter (m) and inclination (degrees).</summary>
        double LiquidHoldUp(IFlowStream stream, double massFlux, double diameter, double angle);
    }
    /// <summary>A pipe's frictional pressure-gradient correlation.</summary>
    public interface IPressureGradientCorrelation
    {
        /// <summary>
        /// Frictional pressure gradient, Pa/m, of the stream at the mass flux in a pipe of the diameter (m), inclination
        /// (degrees) and roughness (m) at the liquid hold-up; reports the friction factor and Reynolds number it used.
        /// </summary>
        double FrictionalPressureGradient(IFlowStream stream, double massFlux, double diameter, double angle, double roughness,
            double holdUp, out double frictionFactor, out double reynoldsNumber);
    }

    /// <summary>A pipe's flow-regime correlation.</summary>
    public interface IFlowRegimeCorrelation
    {
        /// <summary>The flow regime of the stream at the mass flux in a pipe of the diameter (m) and inclination (degrees).</summary>
        FlowRegimeEnum FlowRegime(IFlowStream stream, double massFlux, double diameter, double angle);
    }
    /// <summary>A correlation that gives the equivalent length of a fitting.</summary>
    public interface IEquivalentLengthCorrelation
    {
        /// <summary>The equivalent pipe length, m.</summary>
        double CalculateEquivalentLength();
    }
}
