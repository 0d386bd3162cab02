using System;
using BelneLia.Hydraulics.HTFSMethodLib;
using BelneLia.Hydraulics.PropertyUtilities;

namespace BelneLia.Hydraulics.FluidFlow
{
    /// <summary>
    /// Compressible flow through a change of section (HTFS): isentropic acceleration from the upstream section to the
    /// throat (the smaller section, or its vena contracta with UseVenaContracta), then the momentum balance of the sudden
    /// expansion from the throat to the downstream section; the enthalpy keeps the stagnation enthalpy. A throat flux
    /// past the critical flux chokes the flow (the solve fails).
    /// </summary>
    public class CompressibleHTFSPressureSolver
    {
        private double inletDiameter, outletDiameter;

        /// <summary>Frictional (irreversible), gravitational and accelerational (reversible) pressure change, Pa, end less start.</summary>
        public double FrictionPressureDrop;
        public double GravityPressureDrop;
        public double AccelerationPressureDrop;

        public CompressibleHTFSPressureSolver()
        {
            Accuracy = 0.001;
            RatedFlowRatio = 1.0;
        }

        public double Accuracy { get; set; }
        public double RatedFlowRatio { get; set; }
        /// <summary>Heat flux into the fluid through the wall of the fitting (length 1), W/m2.</summary>
        public double HeatFlux { get; set; }
        /// <summary>The kinetic energy function; HTFSUtility.MomentumEnergy when not set.</summary>
        public CalculateMomentumEnergyDelegate MomentumEnergyDelegate { get; set; }
        public IPhysicalPropertyPackage PhysicalPropertyPackage { get; set; }
        /// <summary>True: the throat state from the ideal-gas isentrope; false: from a P-S flash.</summary>
        public bool UseIdealGasApproximation { get; set; }
        /// <summary>True: a contraction's jet contracts to Cc times the small section.</summary>
        public bool UseVenaContracta { get; set; }

        /// <summary>The diameters at port 0 and port 1, m.</summary>
        public void SetGeometricalParameters(double inletDiameter, double outletDiameter, double angle)
        {
            this.inletDiameter = inletDiameter;
            this.outletDiameter = outletDiameter;
        }

        /// <summary>Sets the unknown stream from the known; false when the flow chokes.</summary>
        public bool CalculateUnknownStream(IFlowStream unknownStream, IFlowStream knownStream, double length,
            double stepwiseFactor, double flowDirectionFactor)
        {
            // The magnitude of the flow is used throughout; the direction comes only from
            // flowDirectionFactor.
            double massFlow = Math.Abs(knownStream.MassFlowrate.Value) * RatedFlowRatio;
            double dUp = flowDirectionFactor > 0 ? inletDiameter : outletDiameter, dDown = flowDirectionFactor > 0 ? outletDiameter : inletDiameter;
            // Wall heat per unit mass, J/kg: HeatFlux times the mean-diameter wall area over the
            // mass flow. At 1000 W/m2, diameters 0.1 and 0.2 m, length 1 and 2 kg/s this is about
            // 235.6 J/kg. Zero flow adds no heat and avoids a division by zero.
            double heat = massFlow > 0 ? HeatFlux * Math.PI * 0.5 * (dUp + dDown) * length / massFlow : 0.0;
            IFlowStream upstream, downstream;
            // When the march direction and the flow direction have opposite signs the known stream
            // is upstream, so the downstream state follows directly; otherwise the upstream
            // pressure must be searched for.
            if (stepwiseFactor * flowDirectionFactor < 0)
            {
                upstream = knownStream;
                downstream = Downstream(knownStream, massFlow, dUp, dDown, heat);
                if (downstream == null) return false;
            }
            else
            {
                // the upstream pressure whose downstream pressure is the known one (bisection; a choked trial is too low;
                // below the known pressure where the downstream section recovers pressure)
                double pd = knownStream.GetPhaseByID(0).Pressure.Value, hd = knownStream.GetPhaseByID(0).Enthalpy.Value;
                // This is the stagnation enthalpy at the upstream end: the known static enthalpy
                // plus its kinetic energy, less the heat added on the way.
                double h0 = hd + KineticEnergy(knownStream, massFlow / HTFSUtility.FlowArea(dDown)) - heat;
                // Trials are flashed on a clone so the known stream is never altered.
                IFlowStream trial = (IFlowStream)knownStream.Clone();
                Func<double, double> miss = pu =>
                {
                    // The first flash gives a density at the trial pressure; the second takes the
                    // static enthalpy as stagnation less kinetic energy at that density, a single
                    // fixed-point pass.
                    PhysicalPropertyPackage.ReflashStreamWithSameComposition(trial, FlashType.PressureEnthalpy, pu, h0);
                    PhysicalPropertyPackage.ReflashStreamWithSameComposition(trial, FlashType.PressureEnthalpy, pu,
                        h0 - KineticEnergy(trial, massFlow / HTFSUtility.FlowArea(dUp)));
                    IFlowStream d = Downstream(trial, massFlow, dUp, dDown, heat);
                    // A choked trial returns -pd, always negative, so bisection treats it as an
                    // upstream pressure that is too low.
                    return d == null ? -pd : d.GetPhaseByID(0).Pressure.Value - pd;
                };
                double lo = pd, hi = 2 * pd;
                // The bracket starts at [pd, 2 pd]; lo is halved while it still overshoots, since
                // pressure recovery in an enlargement can leave the upstream pressure below pd.
                // Each widening is capped at 60 steps.
                for (int i = 0; i < 60 && miss(lo) > 0; i++) { hi = lo; lo *= 0.5; }
                for (int i = 0; i < 60 && miss(hi) < 0; i++) { lo = hi; hi *= 2; }
                // Bisection stops once the bracket is narrower than 1e-3 Accuracy pd; at Accuracy
                // 0.001 and pd 1e5 Pa that is 0.1 Pa.
                for (int i = 0; i < 200 && hi - lo > 1e-3 * Accuracy * pd; i++)
                {
                    double mid = 0.5 * (lo + hi);
                    if (miss(mid) < 0) lo = mid; else hi = mid;
                }
                // Re-evaluating at hi leaves trial flashed at the bracket end that does not
                // undershoot, and trial becomes the upstream stream.
                miss(hi);
                upstream = trial;
                downstream = knownStream;
            }
            IFlowStream result = stepwiseFactor * flowDirectionFactor < 0 ? downstream : upstream;
            PhysicalPropertyPackage.ReflashStreamWithSameComposition(unknownStream, FlashType.PressureEnthalpy,
                result.GetPhaseByID(0).Pressure.Value, result.GetPhaseByID(0).Enthalpy.Value);
            // Reference equality tells Report which end was known, and so which way to sign the
            // drops.
            Report(upstream, downstream, massFlow, dUp, dDown, knownStream == upstream);
            return true;
        }

        /// <summary>The downstream state of the upstream stream, or null when the throat chokes.</summary>
        private IFlowStream Downstream(IFlowStream upstream, double massFlow, double dUp, double dDown, double heat)
        {
            double gUp = massFlow / HTFSUtility.FlowArea(dUp), pUp = upstream.GetPhaseByID(0).Pressure.Value;
            double dThroat = Math.Min(dUp, dDown);
            // Scaling the diameter by sqrt(Cc) makes the throat area Cc times the small section's
            // area.
            if (UseVenaContracta && dDown < dUp) dThroat *= Math.Sqrt(SinglePhaseFlow.ContractionCoeff(dUp, dDown));
            // Continuity gives the throat flux from the area ratio: at beta 0.5 it is four times
            // the upstream flux.
            double beta = dThroat / dUp, gThroat = gUp / (beta * beta);

            IFlowStream throat = (IFlowStream)upstream.Clone();
            var expansion = new HTFSUtility.Expansion(upstream);
            double vThroat = HTFSUtility.SpecificVolume(upstream), pThroat = pUp;
            // With beta at 1 or above there is no acceleration, and the throat keeps the upstream
            // pressure and volume.
            if (beta < 1)
            {
                double ratio = 0, critical = 0;
                bool hasCritical = expansion.Critical(beta, ref ratio, ref critical);
                // A throat flux above the critical flux means choked flow, so this returns null.
                if (hasCritical && gThroat > critical) return null;
                double r = expansion.ThroatPressureRatio(beta, gUp, hasCritical ? ratio : 0);
                if (r <= 0) return null;
                pThroat = r * pUp;
                if (UseIdealGasApproximation)
                    vThroat = expansion.Volume(r);
                else
                {
                    PhysicalPropertyPackage.ReflashStreamWithSameComposition(throat, FlashType.PressureEntropy, pThroat,
                        upstream.GetPhaseByID(0).Entropy.Value);
                    vThroat = HTFSUtility.SpecificVolume(throat);
                }
            }
            double pDown = pThroat;
            if (dThroat < dDown)
            {
                IPhase gas = throat.GetPhaseByType(PhaseType.Vapour);
                double s = HTFSUtility.Square(dThroat / dDown);
                // With no vapour this is the incompressible sudden-enlargement momentum balance,
                // with s the area ratio: pDown = pThroat + G^2 s v (1 - s).
                if (gas == null)
                    pDown = pThroat + gThroat * gThroat * s * vThroat * (1 - s);
                else if (throat.NumberOfPhases == 1)
                    pDown = SinglePhaseFlow.DownstreamPressureForCompressibleEnlargement(dDown, dThroat, gThroat, pThroat, 1 / vThroat, gas.Cp.Value / gas.Cv.Value);
                else
                {
                    // The throat clone is flashed here because with UseIdealGasApproximation it
                    // would still hold the upstream state.
                    PhysicalPropertyPackage.ReflashStreamWithSameComposition(throat, FlashType.PressureEntropy, pThroat, upstream.GetPhaseByID(0).Entropy.Value);
                    pDown = TwoPhaseFlow.DownstreamPressureForCompressibleEnlargement(throat, PhysicalPropertyPackage, gThroat, dThroat / dDown);
                }
            }
            if (pDown <= 0) return null;
            double gDown = massFlow / HTFSUtility.FlowArea(dDown);
            // The stagnation enthalpy is conserved apart from the wall heat, and the downstream
            // static enthalpy is that value less the downstream kinetic energy.
            double h0 = upstream.GetPhaseByID(0).Enthalpy.Value + KineticEnergy(upstream, gUp) + heat;
            IFlowStream downstream = (IFlowStream)upstream.Clone();
            double h = h0;
            // Kinetic energy depends on the density, which depends on the enthalpy, so this
            // iterates at most 20 times to a relative 1e-6 with a floor of 1 J/kg. On reaching the
            // cap the last flash is returned.
            for (int i = 0; i < 20; i++)
            {
                PhysicalPropertyPackage.ReflashStreamWithSameComposition(downstream, FlashType.PressureEnthalpy, pDown, h);
                double next = h0 - KineticEnergy(downstream, gDown);
                if (Math.Abs(next - h) < 1e-6 * Math.Max(1, Math.Abs(h))) break;
                h = next;
            }
            return downstream;
        }

        private double KineticEnergy(IFlowStream stream, double massFlux)
        {
            // When no delegate is set, HTFSUtility.MomentumEnergy is used.
            return (MomentumEnergyDelegate ?? HTFSUtility.MomentumEnergy)(stream, massFlux);
        }

        /// <summary>The reversible (Bernoulli) part is acceleration, the rest friction; signed end less start.</summary>
        private void Report(IFlowStream upstream, IFlowStream downstream, double massFlow, double dUp, double dDown, bool upstreamKnown)
        {
            double vU = HTFSUtility.SpecificVolume(upstream), vD = HTFSUtility.SpecificVolume(downstream);
            double uU = massFlow / HTFSUtility.FlowArea(dUp) * vU, uD = massFlow / HTFSUtility.FlowArea(dDown) * vD;
            double change = downstream.GetPhaseByID(0).Pressure.Value - upstream.GetPhaseByID(0).Pressure.Value;
            // This is Bernoulli with the mean density 2 / (vU + vD): -(mean density) (uD^2 - uU^2)
            // / 2.
            double reversible = -(uD * uD - uU * uU) / (vU + vD);
            // When marching from downstream to upstream, end less start is the negative of
            // downstream less upstream.
            double sign = upstreamKnown ? 1 : -1;
            AccelerationPressureDrop = sign * reversible;
            FrictionPressureDrop = sign * (change - reversible);
            GravityPressureDrop = 0;
        }
    }
}
