namespace BelneLia.Hydraulics.PipeFittingServer
{
    /// <summary>
    /// Enlargement interface.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public interface IEnlargement : ISwage, IPipeFittings
    {
    }
}
