namespace BelneLia.Hydraulics.PipeFittingServer
{
    /// <summary>
    /// Gradual contraction interface.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public interface IGradualContraction : IContraction, ISwage, IPipeFittings
    {
    }
}
