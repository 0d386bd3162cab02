namespace BelneLia.Hydraulics.PipeFittingServer
{
    /// <summary>
    /// Circular bend interface.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public interface ICircularBend : IBend, IPipeFittings
    {
        /// <summary>
        /// Sets and gets the roughness of the bend.
        /// </summary>
        double Roughness { get; set; }
    }
}
