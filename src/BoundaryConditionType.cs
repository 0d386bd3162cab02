/*
 * Identifies which kind of boundary condition applies: unknown, inlet, outlet or partial.
 */
namespace BelneLia.Hydraulics.PipeFittingServer
{
    public enum BoundaryConditionType
    {
        UnknownBC = 0,
        InletBC = 1,
        OutletBC = 2,
        PartialBC = 3
    }
}
