using BelneLia.Hydraulics.PropertyUtilities;

namespace BelneLia.Hydraulics.PipeFittingServer
{
    /// <summary>
    /// Pipe Bend interface.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public interface IBend : IPipeFittings
    {
        /// <summary>
        /// Sets and gets the angle during through which the flow turns.
        /// </summary>
        /// <value>
        /// The angle, in degree.
        /// </value>
        double Angle { get; set;}

        /// <summary>
        /// Sets and gets the K-factor of the bend fitting.
        /// </summary>
        /// <value>
        /// The K factor of the bend fitting.
        /// </value>
        double KFactor { get; set;}

        /// <summary>
        /// Sets and gets the smooth radius of the bend.
        /// </summary>
        /// <value> 
        /// The radius, in meters.
        /// </value>
        double Radius { get; set;}

        /// <summary>
        /// Sets and gets the lowest pressure allowed by the actual D-P.
        /// </summary>
        /// <value>
        /// The lowest pressure, in Pa.
        /// </value>
        double LowestPressure { get; set; }
    }
}
