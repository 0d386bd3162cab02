namespace BelneLia.Hydraulics.PipeFittingServer
{
    /// <summary>
    /// Gradual enlargement interface.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public interface IGradualEnlargement : IEnlargement, ISwage, IPipeFittings
    {
    }
}
