using BelneLia.Hydraulics.PropertyUtilities;

namespace BelneLia.Hydraulics.PipeFittingServer
{
    /// <summary>
    /// Flare tip interface. ComVisible(false) keeps it out of COM, as with the other fitting
    /// interfaces, so COM clients cannot reach the curves, tip diameter or swage settings.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public interface IFlareTip : IPipeFittings
    {
        /// <summary>
        /// Gets and Sets the pressure drop curves.
        /// </summary>
        IPressureDropCurveCollection PressureDropCurves { get; set; }

        /// <summary>
        /// Gets and Sets the choice of pressure correction.
        /// </summary>
        bool CurvePressureCorrection { get; set;}

        /// <summary>
        /// Gets and Sets the tip diameter of the flare.
        /// </summary>
        double TipDiameter { get; set;}

        /// <summary>
        /// usr1Fact
        /// </summary>
        double UserFrictionFactor { get; set; }

        /// <summary>
        /// Gets and Sets the select method.
        /// </summary>
        MethodType SwageCalculationMethod { get; set; }

        /// <summary>
        /// Gets and Sets the swage transition factor.
        /// </summary>
        double SwageTransitionFactor { get; set; }
    }
}
