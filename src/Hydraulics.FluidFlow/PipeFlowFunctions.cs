using System;
using BelneLia.Hydraulics.AHResources;
using BelneLia.Hydraulics.HTFSMethodLib;
using BelneLia.Hydraulics.PropertyUtilities;

namespace BelneLia.Hydraulics.FluidFlow
{
    /// <summary>
    /// Choking checks of a stream through a flow area.
    /// </summary>
    public static class PipeFlowFunctions
    {
        /// <summary>True when the stream's velocity through the area, m / (rho A), passes its speed of sound.</summary>
        public static bool isExcessSpeedOfSound(IPhysicalPropertyPackage ppp, IFlowStream stream, double area)
        {
            IPhase whole = stream.GetPhaseByID(0);
            // The mass flow is unsigned, so the check holds for either flow direction.
            double velocity = Math.Abs(stream.MassFlowrate.Value) / (whole.Density.Value * area);
            return velocity > whole.SpeedOfSound.Value;
        }

        /// <summary>
        /// With the downstream state known, sets the upstream state at which the flow through the restriction is just
        /// choked (see getChokingUpstreamCondition).
        /// </summary>
        public static void getChokingCondition(IPhysicalPropertyPackage ppp, IFlowStream downstream, IFlowStream upstream,
            double diameter, double minimumDiameter, int methodType, double accuracy, double stepwiseFactor)
        {
            // Acts only for a known end at port 1; otherwise upstream is left as it is.
            if (stepwiseFactor > 0)
                getChokingUpstreamCondition(ppp, downstream, upstream, diameter, minimumDiameter, methodType, accuracy);
        }

        /// <summary>
        /// Sets the upstream state at which the mass flow through the restriction of minimumDiameter, in a pipe of the
        /// diameter, is the critical flow: the upstream pressure is raised or lowered until the critical mass flux times
        /// the throat area is the mass flow, at the downstream stagnation enthalpy. Throws when no such state is found.
        /// </summary>
        public static void getChokingUpstreamCondition(IPhysicalPropertyPackage ppp, IFlowStream downstream, IFlowStream upstream,
            double diameter, double minimumDiameter, int methodType, double accuracy)
        {
            double massFlow = Math.Abs(downstream.MassFlowrate.Value);
            // The kinetic energy is taken at the pipe flux, the critical flow at the throat area.
            double pipeFlux = massFlow / HTFSUtility.FlowArea(diameter), throatArea = HTFSUtility.FlowArea(minimumDiameter);
            // The stagnation enthalpy is carried unchanged from downstream to upstream.
            double h0 = HTFSUtility.CalculateStagnationSpecificEnthalpy(downstream, pipeFlux);
            double p = downstream.GetPhaseByID(0).Pressure.Value, h = h0;
            upstream.MassFlowrate.Value = massFlow;
            for (int i = 0; i < 100; i++)
            {
                ppp.ReflashStreamWithSameComposition(upstream, FlashType.PressureEnthalpy, p, h);
                // Upstream static enthalpy is h0 less the kinetic energy at the current upstream
                // state, so it lags one pass behind the pressure.
                h = h0 - HTFSUtility.MomentumEnergy(upstream, pipeFlux);
                double ratio = 0, critical = 0;
                // A failed critical flow calculation ends the search, which then throws.
                if (!HTFSUtility.CalculateCriticalPressureRatioAndMassFlux(upstream, ppp, minimumDiameter / diameter, ref ratio, ref critical))
                    break;
                // The critical flux scales roughly with the upstream pressure, so p is scaled by
                // required over available flow: 10 kg/s against 8 kg/s raises p by 25 %.
                double next = p * massFlow / (critical * throatArea);
                // Relative tolerance on the pressure.
                if (Math.Abs(next - p) < accuracy * p)
                {
                    ppp.ReflashStreamWithSameComposition(upstream, FlashType.PressureEnthalpy, next, h);
                    return;
                }
                p = next;
            }
            // Reached after 100 passes or a failed critical flow calculation.
            throw new Exception(string.Format(Resources.MethodFailed, "PipeFlowFunctions.getChokingUpstreamCondition"));
        }
    }
}
