using BelneLia.Components.Utilities;
using BelneLia.Hydraulics.PropertyUtilities;
using BelneLia.Hydraulics.HTFSMethodLib;

namespace BelneLia.Hydraulics.PipeFittingServer
{
    /// <summary>
    /// BordaInlet class inherits from Contraction. It implements IBordaInlet Interface
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class BordaInlet : Contraction, IBordaInlet
    {

        /// <summary> Default Constructor </summary>
        public BordaInlet()
        {

        }


        /// <summary>
        /// Constructor. Specify the default K factor and assume the geometry as all equals to diameter, except the length is 10 times of the diameter.
        /// </summary>
        /// <param name="Diameter">Inlet Diameter</param>
        /// <param name="StreamIn">Inlet Stream</param>
        /// <param name="StreamOut">Outlet Stream</param>
        public BordaInlet(double Diameter, IFlowStream StreamIn, IFlowStream StreamOut)
            : base(Diameter * 10, Diameter, StreamIn, StreamOut)
        {

        }

        protected override double calculateKFactorWithCraneMethod()
        {
            // A positive FlowDirectionFactor gives 0.78, and zero or negative gives 1, so flow
            // direction alone picks the Crane factor.
            if (FlowDirectionFactor > 0)
                K = 0.78;
            else
                K = 1;
            // The factor is also stored in K before it is returned.
            return K;
        }

        protected override double calculateKFactorWithHTFSMethod(IFlowStream stream, double massFlux)
        {
            // Positive direction uses the correlation on the Ports[1] diameter. Two or more phases
            // use the combined liquid viscosity instead of phase 1. Otherwise 1 is returned and K
            // is not assigned.
            if (FlowDirectionFactor > 0)
                if (stream.NumberOfPhases < 2)
                    return SinglePhaseFlow.KFactorForBordaInlet(Ports[1].Diameter.Value, massFlux, stream.GetPhaseByID(1).Viscosity.Value);
                else
                    return SinglePhaseFlow.KFactorForBordaInlet(Ports[1].Diameter.Value, massFlux, stream.CombinedLiquidPhase.Viscosity.Value);
            else
                return 1;
        }
        /// <summary> Put the object to string </summary>
        public override string ToString()
        {
            return AHResources.Resources.FittingBordaInlet;
        }
    }
}
