namespace BelneLia.Components.Utilities
{
    /// <summary>
    /// The kind of a logged message. The fittings use two families of names; each alias stands for one meaning.
    /// </summary>
    public enum MessageLogType
    {
        Information = 0,
        Warning = 1,
        Error = 2,
        Critical = 3,
        mltInformation = Information,
        LogInfo = Information,
        Message = Information,
        mltWarning = Warning,
        mltError = Error,
        LogError = Error,
        LogOperError = Error,
        CriticalError = Critical
    }

    /// <summary>
    /// A log that the caller hands to a fitting to collect its messages.
    /// </summary>
    public interface IMessageLog
    {
        /// <summary>Adds a message of the given kind.</summary>
        void Add(MessageLogType aType, string aMessage);
    }
}
