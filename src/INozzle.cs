namespace BelneLia.Hydraulics.PipeFittingServer
{
    /// <summary>
    /// Nozzle interface.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public interface INozzle : IThrottleElement, IPipeFittings
    {
    }
}
