/*
 * Names the quantity a fitting calculation produced; Failed is -1, Partial is 0 and NoResult is 6.
 */
namespace BelneLia.Hydraulics.PipeFittingServer
{
    public enum CalculatedResult
    {
        Failed = -1,
        Partial = 0,
        Pressure = 1,
        PressureDrop = 2,
        MassFlowrate = 3,
        Dimension = 4,
        DimensionFactor = 5,
        NoResult = 6
    }
}
