namespace BelneLia.Hydraulics.PipeFittingServer
{
    /// <summary>
    /// Butterfly Valve interface.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public interface IButterflyValve : IValve, IPipeFittings
    {
        /// <summary>
        /// Sets and gets butterfly valve opening angle, in degrees.
        /// </summary>
        /// <value>
        /// The opening angle, in degrees.
        /// </value>
        double OpenAngle { get; set; }

        /// <summary>
        /// Sets and gets butterfly valve disc diameter to pipe diameter ratio.
        /// </summary>
        /// <value>
        /// disk diameter to pipe diameter ratio.
        /// </value>
        double DiscToPipeDiameterRatio { get; set; }

    }

}
