/*
 * Selects how a flow quantity is expressed: molar, mass, standard volume or actual volume.
 */
namespace BelneLia.Hydraulics.PipeFittingServer
{
    public enum FlowBasisType
    {
        MolarFlow = 0,
        MassFlow = 1,
        StdVolumeFlow = 2,
        ActualVolumeFlow = 3
    }
}
