namespace BelneLia.Hydraulics.PipeFittingServer
{
    /// <summary>
    /// Ball Valve interface.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public interface IBallValve : IValve, IPipeFittings
    {
        /// <summary>
        /// Sets and gets ball valve opening angle, in degrees.
        /// </summary>
        /// <value>
        /// The opening angle, in degrees.
        /// </value>
        double OpenAngle { get; set;}

        /// <summary>
        /// Sets and gets ball valve blinded angle, in degrees.
        /// </summary>
        /// <value>
        /// The blinde angle, in degrees.
        /// </value>
        double BlindAngle { get; set;}
        
    }
}
