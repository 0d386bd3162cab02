namespace BelneLia.Hydraulics.TeeJunctionMethodLib
{
    /// <summary>
    /// The angle between the branch and the run of a tee.
    /// </summary>
    public enum TeeAngle
    {
        PlaneAngle90Degree = 0,
        Standard30Deg = 1,
        Standard45Deg = 2,
        Standard60Deg = 3,
        Reverse120Deg = 4,
        Reverse135Deg = 5,
        Reverse150Deg = 6
    }

    /// <summary>
    /// The type of a tee: dividing (standard), combining (reverse) or a Y junction.
    /// </summary>
    public enum TeeType
    {
        None = 0,
        Standard = 1,
        Reverse = 2,
        Y = 3,
        AntiY = 4
    }

    /// <summary>
    /// The method of a tee's pressure drop.
    /// </summary>
    public enum MethodTypeForTee
    {
        IdealFlow = 0,
        FullFlow = 1,
        Miller = 2,
        Gardel = 3,
        PartialFlow = 4
    }

    /// <summary>
    /// How Miller's charts are read outside their range.
    /// </summary>
    public enum MillerChartExtrapolationType
    {
        /// <summary>Values are held at the chart's edge.</summary>
        ExtrapolationOff = 0
    }
}
