using System.Collections.Generic;
using BelneLia.Components.Utilities;

namespace BelneLia.Hydraulics.PropertyUtilities
{
    /// <summary>
    /// The library's own message log: it keeps the messages it is given and the last diagnostic status.
    /// </summary>
    public class MessageLogger : IMessageLog
    {
        private string diagnostic;

        /// <summary>The messages added, in order.</summary>
        public List<KeyValuePair<MessageLogType, string>> Messages { get; } = new List<KeyValuePair<MessageLogType, string>>();

        /// <summary>The level of the diagnostic status.</summary>
        public int DiagnosticLevel { get; private set; }

        /// <summary>Adds a message of the given kind.</summary>
        public void Add(MessageLogType aType, string aMessage)
        {
            Messages.Add(new KeyValuePair<MessageLogType, string>(aType, aMessage));
        }

        /// <summary>Sets the diagnostic status and its level.</summary>
        public void AddDiagnostic(string status, int level)
        {
            diagnostic = status;
            DiagnosticLevel = level;
        }

        /// <summary>Returns the diagnostic status, or null when none is set.</summary>
        public string GetDiagnostic()
        {
            return diagnostic;
        }

        /// <summary>Clears the diagnostic status.</summary>
        public void Clear()
        {
            diagnostic = null;
            DiagnosticLevel = 0;
        }
    }
}
