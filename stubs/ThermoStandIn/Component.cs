// Stand-in for the simulator host: a component of the host's simple fluid model (not the real host).
namespace ThermoStandIn
{
    /// <summary>The three kinds of component; each kind present forms its own phase.</summary>
    public enum ComponentKind { Gas, Hydrocarbon, Water }

    /// <summary>
    /// A component: an ideal gas (molar mass, Cp, viscosity) or an incompressible liquid
    /// (molar mass, density, Cp, viscosity, surface tension). SI units, Cp in J/(kg K).
    /// </summary>
    public class Component
    {
        public string Name { get; private set; }
        public ComponentKind Kind { get; private set; }
        public double MolarMass { get; private set; }
        public double Cp { get; private set; }
        public double Viscosity { get; private set; }
        public double Density { get; private set; }
        public double SurfaceTension { get; private set; }

        public static Component Gas(string name, double molarMass, double cp, double viscosity)
        {
            return new Component { Name = name, Kind = ComponentKind.Gas, MolarMass = molarMass, Cp = cp, Viscosity = viscosity };
        }

        public static Component Liquid(string name, ComponentKind kind, double molarMass, double density, double cp,
                                       double viscosity, double surfaceTension)
        {
            return new Component { Name = name, Kind = kind, MolarMass = molarMass, Density = density, Cp = cp,
                                   Viscosity = viscosity, SurfaceTension = surfaceTension };
        }

        /// <summary>Methane-like gas.</summary>
        public static Component Methane => Gas("Methane", 16.04, 2220, 1.1e-5);
        /// <summary>Air-like gas.</summary>
        public static Component Air => Gas("Air", 28.96, 1005, 1.8e-5);
        /// <summary>Decane-like hydrocarbon liquid.</summary>
        public static Component Decane => Liquid("Decane", ComponentKind.Hydrocarbon, 142.3, 730, 2200, 8.5e-4, 0.0238);
        /// <summary>Water.</summary>
        public static Component Water => Liquid("Water", ComponentKind.Water, 18.015, 998, 4180, 1.0e-3, 0.072);
    }
}
