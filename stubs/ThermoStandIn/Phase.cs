// Stand-in for the simulator host: a phase of a stand-in stream (not the real host).
using System;
using System.Collections.Generic;
using System.Linq;
using BelneLia.Hydraulics.PropertyUtilities;

namespace ThermoStandIn
{
    /// <summary>
    /// A phase computed from its components: an ideal gas, or an incompressible liquid whose enthalpy
    /// carries the flow work (P - P0)/rho. Phase 0 of a stream is the whole stream.
    /// </summary>
    public class Phase : IPhase
    {
        public const double R = 8314.462618, T0 = 298.15, P0 = 101325.0;

        internal readonly List<Component> Components = new List<Component>();
        internal readonly List<double> Fractions = new List<double>();   // mass fractions within the stream

        public Phase(PhaseType type)
        {
            PhaseType = type;
        }

        public IRealValue Pressure { get; } = new RealValue();
        public IRealValue Temperature { get; } = new RealValue();
        public IRealValue Enthalpy { get; } = new RealValue();
        public IRealValue Entropy { get; } = new RealValue();
        public IRealValue Density { get; } = new RealValue();
        public IRealValue Viscosity { get; } = new RealValue();
        public IRealValue MassFraction { get; } = new RealValue();
        public IRealValue MolarVapourFraction { get; } = new RealValue();
        public IRealValue MolecularWeight { get; } = new RealValue();
        public IRealValue Cp { get; } = new RealValue();
        public IRealValue Cv { get; } = new RealValue();
        public IRealValue SurfaceTension { get; } = new RealValue();
        public IRealValue SpeedOfSound { get; } = new RealValue();
        public int NumberOfCompounds => Components.Count;
        public PhaseType PhaseType { get; internal set; }

        internal double Share => Fractions.Sum();
        internal bool IsGas => PhaseType == PhaseType.Vapour;
        internal double Weighted(Func<Component, double> f) => Components.Select((c, i) => Fractions[i] * f(c)).Sum() / Share;
        internal double SpecificGasConstant => R / MolarMassOf();
        internal double MolarMassOf() => Share / Components.Select((c, i) => Fractions[i] / c.MolarMass).Sum();

        /// <summary>A state specification by name: P, T, H or S.</summary>
        internal IRealValue Spec(string name)
        {
            switch (name)
            {
                case "P": return Pressure;
                case "T": return Temperature;
                case "H": return Enthalpy;
                default: return Entropy;
            }
        }

        /// <summary>Computes the phase's properties at P and T.</summary>
        internal void Update(double p, double t)
        {
            double cp = Weighted(c => c.Cp);
            Pressure.Value = p;
            Temperature.Value = t;
            MassFraction.Value = Share;
            MolecularWeight.Value = MolarMassOf();
            Cp.Value = cp;
            if (IsGas)
            {
                double rg = SpecificGasConstant;
                Density.Value = p / (rg * t);
                Cv.Value = cp - rg;
                Enthalpy.Value = cp * (t - T0);
                Entropy.Value = cp * Math.Log(t / T0) - rg * Math.Log(p / P0);
                Viscosity.Value = Weighted(c => c.Viscosity);
                SpeedOfSound.Value = Math.Sqrt(cp / (cp - rg) * rg * t);
                SurfaceTension.Value = 0;
            }
            else
            {
                double rho = Share / Components.Select((c, i) => Fractions[i] / c.Density).Sum();
                Density.Value = rho;
                Cv.Value = cp;
                Enthalpy.Value = cp * (t - T0) + (p - P0) / rho;
                Entropy.Value = cp * Math.Log(t / T0);
                Viscosity.Value = Math.Exp(Weighted(c => Math.Log(c.Viscosity)));
                SurfaceTension.Value = Weighted(c => c.SurfaceTension);
                SpeedOfSound.Value = double.PositiveInfinity;
            }
        }
    }
}
