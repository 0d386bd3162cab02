namespace BelneLia.Hydraulics.PipeFittingServer
{
    /// <summary>
    /// Sudden enlargement interface.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public interface ISuddenEnlargement : IEnlargement, ISwage, IPipeFittings
    {
    }
}
