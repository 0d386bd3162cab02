namespace BelneLia.Hydraulics.PipeFittingServer
{
    /// <summary>
    /// Contraction interface.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public interface IContraction : ISwage, IPipeFittings
    {
    }
}
