// Stand-in for the simulator host: a material stream of gas, hydrocarbon-liquid and water components (not the real host).
using System;
using System.Collections.Generic;
using System.Linq;
using BelneLia.Hydraulics.PropertyUtilities;

namespace ThermoStandIn
{
    /// <summary>
    /// A stream of components given by mass fraction. Each kind present forms one phase (vapour, liquid,
    /// aqueous, in that order). Its state is empty until set through SetState or a flash.
    /// </summary>
    public class Stream : IFlowStream
    {
        private Component[] components;
        private double[] fractions;
        private Phase whole;
        private List<Phase> phases;
        private Phase liquid;

        /// <summary>A stream of the components and mass fractions, its state and flow unknown.</summary>
        public Stream(Component[] components, double[] massFractions)
        {
            SetComposition(components, massFractions);
        }

        /// <summary>A stream at P (Pa) and T (K) with its mass flow (kg/s).</summary>
        public Stream(Component[] components, double[] massFractions, double massFlow, double p, double t)
            : this(components, massFractions)
        {
            MassFlowrate.Value = massFlow;
            SetState(p, t);
        }

        public IRealValue MassFlowrate { get; private set; } = new RealValue();
        public int NumberOfPhases => phases.Count;
        public IPhase CombinedLiquidPhase => liquid;
        public string FlowRegime { get; set; }
        public string WaterFlowRegime { get; set; }
        /// <summary>The components and their mass fractions.</summary>
        public Component[] Components => components;
        public double[] Fractions => fractions;

        public IPhase GetPhaseByID(int phaseId)
        {
            return phaseId == 0 ? whole : phases[phaseId - 1];
        }

        public IPhase GetPhaseByType(PhaseType phaseType)
        {
            return phases.FirstOrDefault(p => p.PhaseType == phaseType);
        }

        public object Clone()
        {
            Stream copy = new Stream(components, fractions);
            copy.MassFlowrate.AssignFrom(MassFlowrate);
            copy.FlowRegime = FlowRegime;
            copy.WaterFlowRegime = WaterFlowRegime;
            if (!whole.Pressure.IsUnknown && !whole.Temperature.IsUnknown && !whole.Density.IsUnknown)
                copy.SetState(whole.Pressure.Value, whole.Temperature.Value);
            else
                foreach (var v in new[] { "P", "T", "H", "S" })
                    copy.Spec(v).AssignFrom(whole.Spec(v));
            return copy;
        }

        public void CopyStreamComposition(IFlowStream source)
        {
            Stream s = (Stream)source;
            Phase old = whole;
            SetComposition(s.components, s.fractions);
            foreach (var v in new[] { "P", "T", "H", "S" })
                Spec(v).AssignFrom(old.Spec(v));
            if (!old.Density.IsUnknown) SetState(whole.Pressure.Value, whole.Temperature.Value);
        }

        /// <summary>Sets P (Pa) and T (K) and computes every property from the model.</summary>
        public void SetState(double p, double t)
        {
            foreach (Phase ph in phases) ph.Update(p, t);
            if (liquid != null) liquid.Update(p, t);
            whole.Pressure.Value = p;
            whole.Temperature.Value = t;
            whole.MassFraction.Value = 1.0;
            whole.Enthalpy.Value = phases.Sum(ph => ph.Share * ph.Enthalpy.Value);
            whole.Entropy.Value = phases.Sum(ph => ph.Share * ph.Entropy.Value);
            whole.Density.Value = 1.0 / phases.Sum(ph => ph.Share / ph.Density.Value);
            whole.Cp.Value = phases.Sum(ph => ph.Share * ph.Cp.Value);
            whole.Cv.Value = phases.Sum(ph => ph.Share * ph.Cv.Value);
            whole.Viscosity.Value = phases.Sum(ph => ph.Share * ph.Viscosity.Value);
            whole.MolecularWeight.Value = whole.MolarMassOf();
            Phase gas = phases.FirstOrDefault(ph => ph.IsGas);
            whole.MolarVapourFraction.Value = gas == null ? 0.0 : gas.Share * whole.MolecularWeight.Value / gas.MolecularWeight.Value;
            whole.SurfaceTension.Value = liquid == null ? 0.0 : liquid.SurfaceTension.Value;
            // homogeneous frozen mixture, the liquid incompressible: c^2 = v^2 gamma P / (x v_gas)
            whole.SpeedOfSound.Value = gas == null ? double.PositiveInfinity
                : Math.Sqrt(gas.Cp.Value / gas.Cv.Value * p / (gas.Share / gas.Density.Value)) / whole.Density.Value;
            foreach (Phase ph in phases) ph.MolarVapourFraction.AssignFrom(whole.MolarVapourFraction);
        }

        /// <summary>Heat capacity of the stream, J/(kg K).</summary>
        internal double TotalCp => phases.Sum(ph => ph.Share * ph.Weighted(c => c.Cp));
        /// <summary>Liquid volume per kg of stream, m3/kg: the pressure term of the enthalpy.</summary>
        internal double LiquidVolume => phases.Where(ph => !ph.IsGas).Sum(ph => ph.Components.Select((c, i) => ph.Fractions[i] / c.Density).Sum());
        /// <summary>Gas constant per kg of stream, J/(kg K): the pressure term of the entropy.</summary>
        internal double GasConstant => phases.Where(ph => ph.IsGas).Sum(ph => ph.Share * ph.SpecificGasConstant);

        private IRealValue Spec(string name) => whole.Spec(name);

        private void SetComposition(Component[] comps, double[] massFractions)
        {
            if (comps.Length != massFractions.Length) throw new ArgumentException("one mass fraction per component");
            double sum = massFractions.Sum();
            components = (Component[])comps.Clone();
            fractions = massFractions.Select(f => f / sum).ToArray();
            whole = new Phase(PhaseType.Liquid);
            phases = new List<Phase>();
            liquid = null;
            var kinds = new[] { ComponentKind.Gas, ComponentKind.Hydrocarbon, ComponentKind.Water };
            var types = new[] { PhaseType.Vapour, PhaseType.Liquid, PhaseType.Aqueous };
            for (int k = 0; k < 3; k++)
            {
                Phase ph = new Phase(types[k]);
                for (int i = 0; i < components.Length; i++)
                {
                    if (components[i].Kind != kinds[k] || fractions[i] <= 0) continue;
                    ph.Components.Add(components[i]);
                    ph.Fractions.Add(fractions[i]);
                    if (k > 0)
                    {
                        liquid = liquid ?? new Phase(PhaseType.Liquid);
                        liquid.Components.Add(components[i]);
                        liquid.Fractions.Add(fractions[i]);
                    }
                    whole.Components.Add(components[i]);
                    whole.Fractions.Add(fractions[i]);
                }
                if (ph.Components.Count > 0) phases.Add(ph);
            }
            whole.PhaseType = phases[0].PhaseType;
        }
    }
}
