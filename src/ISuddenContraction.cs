namespace BelneLia.Hydraulics.PipeFittingServer
{
    /// <summary>
    /// Sudden contraction interface.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public interface ISuddenContraction : IContraction, ISwage, IPipeFittings
    {
    }
}
