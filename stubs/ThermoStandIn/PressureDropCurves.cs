// Stand-in for the simulator host: the host's flare tip pressure drop curves (not the real host).
using System.Collections.Generic;
using BelneLia.Hydraulics.PropertyUtilities;

namespace ThermoStandIn
{
    /// <summary>
    /// Pressure drop curves of a flare tip, each a table of pressure drop (Pa) against mass flow (kg/s) for a gas of one
    /// molar mass and one density at the tip, read by linear interpolation (held at the ends).
    /// </summary>
    public class PressureDropCurves : IPressureDropCurveCollection
    {
        private readonly List<(double mw, double density, double[] flows, double[] drops)> curves = new List<(double, double, double[], double[])>();

        /// <summary>Adds a curve.</summary>
        public void Add(double molecularWeight, double density, double[] massFlows, double[] pressureDrops)
        {
            curves.Add((molecularWeight, density, massFlows, pressureDrops));
        }

        public int Count => curves.Count;
        public double MolecularWeight(int curve) => curves[curve].mw;
        public double Density(int curve) => curves[curve].density;

        public double PressureDrop(int curve, double massFlowrate)
        {
            var (_, _, x, y) = curves[curve];
            if (massFlowrate <= x[0]) return y[0];
            for (int i = 1; i < x.Length; i++)
                if (massFlowrate <= x[i]) return y[i - 1] + (y[i] - y[i - 1]) * (massFlowrate - x[i - 1]) / (x[i] - x[i - 1]);
            return y[y.Length - 1];
        }
    }
}
