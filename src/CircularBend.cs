using System;
using BelneLia.Hydraulics.PropertyUtilities;
using BelneLia.Hydraulics.FluidFlowInterfaceAndEnum;
using BelneLia.Hydraulics.FluidFlow;
using BelneLia.Hydraulics.CraneMethodLib;
using BelneLia.Hydraulics.HTFSMethodLib;
using AHResources = BelneLia.Hydraulics.AHResources;

namespace BelneLia.Hydraulics.PipeFittingServer
{
    ///<summary>
    /// This class defines an island pipe fitting element of circular type.
    /// </summary>
    [Serializable]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class CircularBend : Bend, ICircularBend
    {
        /// <summary>
        /// Absolute roughness in the same length unit as the diameter. The friction factor uses
        /// roughness / diameter, and the default of zero gives a smooth wall.
        /// </summary>
        private double roughness;

        /// <summary>
       /// <see cref="CircularBend"/> class constructor.
       /// </summary>
        public CircularBend()
            : base()
        {
            InitialiseCircularBend();
        }

        /// <summary>
       /// <see cref="CircularBend"/> class constructor, with the given 
       /// Diameter, inlet stream and outlet stream as the fitting attribute variables.
       /// </summary>
        /// <param name="Diameter">Pipe diameter</param>
        /// <param name="StreamIn">Inlet to the pipe fitting</param>
        /// <param name="StreamOut">Outlet to the pipe fitting</param>
        public CircularBend(double Diameter, IFlowStream StreamIn, IFlowStream StreamOut)
            : base(Diameter, StreamIn, StreamOut)
        {
            InitialiseCircularBend();
        }

        /// <summary>
       /// <see cref="CircularBend"/> class constructor, with the given 
       /// Diameter, angle, radius, inlet stream and outlet stream as the fitting attribute variables.
       /// </summary>
        /// <param name="Diameter">Pipe diameter</param>
        /// <param name="Angle">Angle, rad.</param>
        /// <param name="Radius">Bend radius of circle, in m.</param>
        /// <param name="StreamIn">Inlet to the pipe fitting</param>
        /// <param name="StreamOut">Outlet to the pipe fitting</param>
        public CircularBend(
            double Diameter, double Angle, double Radius,
            IFlowStream StreamIn, IFlowStream StreamOut)
            : base(Diameter, Angle, Radius, StreamIn, StreamOut)
        {
            InitialiseCircularBend();
        }

        public double Roughness
        {
            get { return roughness; }
            set { roughness = value; }
        }

        private void InitialiseCircularBend()
        {
            roughness = 0.0;
        }

        ///<summary>
        /// Calculate the K factor and friction factor for a bend.
        ///</summary>
        public override void CalculateKAndf(IFlowStream stream, double MassFlux,
            out double K, out double f)
        {
            // A negative start port means no solving direction has been set yet. Port 0 is used
            // instead so the Ports lookup below stays in range.
            if (StartPortNo < 0)
            {
                StartPortNo = 0;
            }

            double diameter = Ports[StartPortNo].Diameter.Value;

            // Crane methods take K from the geometry alone and leave f as FEMPTY, so callers must
            // not use f as a number on these paths.
            if (methodType == MethodType.CraneMethod || methodType == MethodType.Crane_HTFSMethod)
            {
                K = Crane.KFactorForPipeBend(diameter,
                    radius, angle);
                f = RealValue.FEMPTY;
            }
            else
            {
                double viscosity;
                // With fewer than two phases, the phase with ID 1 supplies the viscosity.
                // Otherwise the combined liquid viscosity is used for both K and f.
                if (stream.NumberOfPhases < 2)
                {
                    viscosity = stream.GetPhaseByID(1).Viscosity.Value;
                }
                else
                {
                    viscosity = stream.CombinedLiquidPhase.Viscosity.Value;
                }

                K = SinglePhaseFlow.KFactorForCircularBend(diameter, MassFlux, roughness,
                    radius, angle, viscosity);
                double reynolds = SinglePhaseFlow.ReynoldsNumber (MassFlux, diameter, viscosity);
                // Relative roughness, e.g. 4.5e-5 m / 0.1 m = 4.5e-4.
                f = SinglePhaseFlow.FrictionFactor(reynolds, roughness / diameter);
            }
        }

        /// <summary>
       /// Create numerical model for the fitting resistance and holdup calculations.
       /// </summary>
       /// <param name="lMethod">Calculation method, which determines whether to 
       /// use HTFS correlations or Crane correlations.</param>
       /// <param name="stream">Inlet stream of the fitting.</param>
       /// <returns>
       /// Numerical model of the fitting.
       /// </returns>
        public override ICorrelationManager CreateCorrelation(MethodType lMethod, IFlowStream stream)
        {
            ICorrelationManager result = null;
            ILiquidHoldUpCorrelation holdup = null;

            // The model always takes port 0's diameter, whatever the solving direction.
            double diameter = Ports[0].Diameter.Value;
            if (lMethod == MethodType.HTFSMethod)
            {
                holdup = new HTFSLiquidHoldUpCorrelation(stream, diameter, 0, 0, HTFSLiquidHoldUpCorrelation.FittingType.CircularBend);
                result = new CircularBendHTFSFrictionCorrelation(stream, diameter, Radius, Angle, Roughness, holdup);
            }
            else if (lMethod == MethodType.Crane_HTFSMethod)
            {
                holdup = new CraneFittingLiquidHoldUpCorrelation(stream, diameter, "SuddenContraction");
                result = new CircularBendCraneFrictionCorrelation(stream, diameter, Radius, Angle, Roughness,
                    holdup);
            }
            else if (lMethod == MethodType.CraneMethod)
            {
                holdup = new HomogeneousLiquidHoldUpCorrelation(stream, diameter, 0, 0);
                result = new CircularBendCraneFrictionCorrelation(stream, diameter, Radius, Angle, Roughness,
                    holdup);
            }
            else if (lMethod == MethodType.TotalPressureMethod)
            {
                // The total-pressure method has no hold-up model and passes a zero friction value,
                // with the same diameter at both ends.
                result = new UserFrictionFactorCorrelation(stream, 0, diameter, diameter);
            }

            // Any method not listed above returns null.
            return result;
        }

        /// <summary>
       /// Serialize an instance of <see cref="CircularBend"/> to its 
       /// string representation.
       /// </summary>
       /// <returns>
       /// Serialized string of <see cref="CircularBend"/>.
       /// </returns>
        public override string ToString()
        {
            return AHResources.Resources.FittingCircularBend;
        }
    }
}
