namespace BelneLia.Hydraulics.PipeFittingServer
{
    /// <summary>
    /// Flush inlet interface.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public interface IFlushInlet : IContraction, ISwage, IPipeFittings
    {
        /// <summary>
        /// Sets and gets the radius between the inside of the flush inlet and the 
        /// cut plane of the vessel.
        /// </summary>
        /// <value>
        /// The radius, in meters.
        /// </value>
        double RadiusAtInlet { get; set; }
        
    }
}
