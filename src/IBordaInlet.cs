namespace BelneLia.Hydraulics.PipeFittingServer
{
    /// <summary>
    /// Borda inlet interface.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public interface IBordaInlet : IContraction, ISwage, IPipeFittings
    {
    }
}
