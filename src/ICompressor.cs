namespace BelneLia.Hydraulics.PipeFittingServer
{
    /// <summary>
    /// Compressor Interface
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public interface ICompressor : IPipeFittings
    {        
        /// <summary>
        /// Sets specified pressure drop across a compressor.
        /// </summary>
        /// <value>
        /// It should be non-negative. The unit is M-N-Sec, and unit symbol is Pa.
        /// </value>
        double DeltaP { get; set;}

        /// <summary>
        /// Sets pressure ratio specified across a compressor.
        /// </summary>
        /// <value>
        /// Non-negative? ending pressure/stating pressure >= 1.
        /// </value>
        double PRatio { get; set;}

        /// <summary>
        /// Sets specified efficiency across a compressor.
        /// </summary>
        /// <value>
        /// Efficiency between 0.0 and 1.0.
        /// </value>
        double Efficiency { get; set;}    
    }
}
