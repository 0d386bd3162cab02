using System.Collections.ObjectModel;

namespace BelneLia.Hydraulics.PropertyUtilities
{
    /// <summary>
    /// The type of a phase. Vapor and VaporOrGas name the vapour.
    /// </summary>
    public enum PhaseType
    {
        /// <summary>
        /// Vapor and VaporOrGas share the value 0, so a switch can hold only one of these three
        /// labels. Which name ToString prints for 0 is not fixed.
        /// </summary>
        Vapour = 0,
        Liquid = 1,
        Aqueous = 2,
        Solid = 3,
        Vapor = Vapour,
        VaporOrGas = Vapour
    }

    /// <summary>
    /// The two specifications of a flash. Aliases name the same flash.
    /// </summary>
    public enum FlashType
    {
        /// <summary>
        /// 0 is the value of an unset FlashType, so an unassigned flash reads as UnknownFlash.
        /// </summary>
        UnknownFlash = 0,
        PressureTemperature = 1,
        PressureEnthalpy = 2,
        PressureEntropy = 3,
        PressureVapourFraction = 4,
        TemperatureEnthalpy = 5,
        TemperatureEntropy = 6,
        EnthalpyVapourFraction = 7,
        /// <summary>
        /// Each alias equals the value of its full name and compares equal to it. An alias cannot
        /// stand beside its full name as a switch case.
        /// </summary>
        TPFlash = PressureTemperature,
        TemperatureAndPressure = PressureTemperature,
        PH = PressureEnthalpy,
        HPFlash = PressureEnthalpy,
        PS = PressureEntropy
    }

    /// <summary>
    /// The rigour of the flash calculations.
    /// </summary>
    public enum FlashCalculationLevelEnum
    {
        /// <summary>
        /// Basic is 0 and so is the level of an unset field.
        /// </summary>
        Basic = 0,
        Rigorous = 1
    }

    /// <summary>
    /// A phase of a stream, or (phase 0) the whole stream. SI units.
    /// </summary>
    public interface IPhase
    {
        /// <summary>Pressure, Pa.</summary>
        IRealValue Pressure { get; }
        /// <summary>Temperature, K.</summary>
        IRealValue Temperature { get; }
        /// <summary>Specific enthalpy, J/kg.</summary>
        IRealValue Enthalpy { get; }
        /// <summary>Specific entropy, J/(kg K).</summary>
        IRealValue Entropy { get; }
        /// <summary>Density, kg/m3.</summary>
        IRealValue Density { get; }
        /// <summary>Dynamic viscosity, Pa s.</summary>
        IRealValue Viscosity { get; }
        /// <summary>The phase's share of the stream's mass.</summary>
        IRealValue MassFraction { get; }
        /// <summary>Molar vapour fraction of the stream.</summary>
        IRealValue MolarVapourFraction { get; }
        /// <summary>Molar mass, kg/kmol.</summary>
        IRealValue MolecularWeight { get; }
        /// <summary>Heat capacity at constant pressure, J/(kg K).</summary>
        IRealValue Cp { get; }
        /// <summary>Heat capacity at constant volume, J/(kg K).</summary>
        IRealValue Cv { get; }
        /// <summary>Surface tension against the gas, N/m.</summary>
        IRealValue SurfaceTension { get; }
        /// <summary>Speed of sound, m/s.</summary>
        IRealValue SpeedOfSound { get; }
        /// <summary>Number of compounds in the phase.</summary>
        int NumberOfCompounds { get; }
        /// <summary>The type of the phase.</summary>
        PhaseType PhaseType { get; }
    }

    /// <summary>
    /// A material stream at a port, handed in by the caller.
    /// </summary>
    public interface IFlowStream : System.ICloneable
    {
        /// <summary>Mass flow rate, kg/s.</summary>
        IRealValue MassFlowrate { get; }
        /// <summary>Number of phases present.</summary>
        int NumberOfPhases { get; }
        /// <summary>All liquid together.</summary>
        IPhase CombinedLiquidPhase { get; }
        /// <summary>Phase 0 is the whole stream; 1..NumberOfPhases its phases.</summary>
        IPhase GetPhaseByID(int phaseId);
        /// <summary>The phase of the type, or null when the stream lacks it.</summary>
        IPhase GetPhaseByType(PhaseType phaseType);
        /// <summary>Copies the composition, not the state.</summary>
        void CopyStreamComposition(IFlowStream source);
        /// <summary>The gas-liquid flow regime.</summary>
        string FlowRegime { get; set; }
        /// <summary>The oil-water flow regime.</summary>
        string WaterFlowRegime { get; set; }
    }

    /// <summary>
    /// The physical property package of the caller.
    /// </summary>
    public interface IPhysicalPropertyPackage
    {
        /// <summary>The rigour of the flashes.</summary>
        FlashCalculationLevelEnum FlashLevel { get; set; }
        /// <summary>Sets the stream's state from two specifications.</summary>
        void ReflashStreamWithSameComposition(IFlowStream stream, FlashType flashType, double spec1, double spec2);
    }

    /// <summary>
    /// The pressure drop curves of a flare tip, kept by the caller: each curve gives the pressure drop against the
    /// mass flow of a gas of one molar mass and one density at the tip.
    /// </summary>
    public interface IPressureDropCurveCollection
    {
        /// <summary>Number of curves.</summary>
        int Count { get; }
        /// <summary>Molar mass of the curve's gas, kg/kmol.</summary>
        double MolecularWeight(int curve);
        /// <summary>Density of the curve's gas at the tip, kg/m3.</summary>
        double Density(int curve);
        /// <summary>The curve's pressure drop at the mass flow, Pa.</summary>
        double PressureDrop(int curve, double massFlowrate);
    }

    /// <summary>
    /// The streams handed to a fitting factory, inlet first.
    /// </summary>
    public class StreamCollection : Collection<IFlowStream>
    {
        /// <summary>The stream at the index.</summary>
        public IFlowStream Item(int index)
        {
            // The Collection indexer throws ArgumentOutOfRangeException for an index outside 0 to
            // Count - 1. Index 0 is the inlet stream.
            return this[index];
        }
    }
}
