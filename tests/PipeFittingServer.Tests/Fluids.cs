using System;
using ThermoStandIn;

namespace PipeFittingServer.Tests
{
    /// <summary>Streams of the host stand-in for the tests.</summary>
    static class Fluids
    {
        public static readonly PropertyPackage Package = new PropertyPackage();

        /// <summary>
        /// One component at mass fraction 1, at 300 K unless given.
        /// </summary>
        public static Stream Water(double massFlow, double p, double t = 300.0) =>
            new Stream(new[] { Component.Water }, new[] { 1.0 }, massFlow, p, t);

        /// <summary>
        /// Same as Water but with methane, so the stream is a single vapour phase.
        /// </summary>
        public static Stream Gas(double massFlow, double p, double t = 300.0) =>
            new Stream(new[] { Component.Methane }, new[] { 1.0 }, massFlow, p, t);

        /// <summary>Methane and decane; gasMassFraction is the quality.</summary>
        public static Stream GasLiquid(double massFlow, double p, double gasMassFraction, double t = 300.0) =>
            new Stream(new[] { Component.Methane, Component.Decane }, new[] { gasMassFraction, 1 - gasMassFraction }, massFlow, p, t);

        /// <summary>A stream of the same composition with its state and flow unknown.</summary>
        public static Stream Empty(Stream like) => new Stream(like.Components, like.Fractions);

        /// <summary>
        /// Phase 0 is the whole stream, not one of its phases.
        /// </summary>
        public static double P(Stream s) => s.GetPhaseByID(0).Pressure.Value;
        public static double T(Stream s) => s.GetPhaseByID(0).Temperature.Value;
        public static double H(Stream s) => s.GetPhaseByID(0).Enthalpy.Value;

        /// <summary>The innermost message of an exception chain.</summary>
        public static string Root(Exception ex)
        {
            while (ex.InnerException != null) ex = ex.InnerException;
            // The tests compare this innermost text with a resource string, so layers the server
            // adds around it do not matter.
            return ex.Message;
        }
    }
}
