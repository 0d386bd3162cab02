namespace BelneLia.Hydraulics.PipeFittingServer
{
    /// <summary>
    /// Gate valve interface.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public interface IGateValve : IValve, IPipeFittings
    {
        /// <summary>
        /// Sets and gets openness of the gate.
        /// </summary>
        /// <value>
        /// The Openness, in percentage, which is between 0.0 and 1.0
        /// </value>
        double Openness { get; set;}

    }
}
