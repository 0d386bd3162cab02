namespace BelneLia.Hydraulics.Utilities
{
    /// <summary>
    /// Diagnostic status levels passed to PipeFitting.LogStatus.
    /// </summary>
    public static class StatusType
    {
        /// <summary>An error that stops the calculation.</summary>
        public const int HdrError = 500;
        /// <summary>A warning, such as choked flow.</summary>
        public const int Warn = 200;
    }
}
