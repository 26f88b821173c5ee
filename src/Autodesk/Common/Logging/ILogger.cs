using System;
using System.Collections.Generic;

namespace Autodesk.Common.Logging
{
    /// <summary>
    /// Writes log entries. The caller of the library supplies the implementation.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Logs a message built from a template and its property values.
        /// </summary>
        /// <param name="logType">The severity of the entry.</param>
        /// <param name="tags">Tags for the entry, may be null.</param>
        /// <param name="customProperties">Properties for the entry, may be null.</param>
        /// <param name="messageTemplate">The message template.</param>
        /// <param name="propertyValues">The values of the template's properties.</param>
        void Log(
            LogType logType,
            IEnumerable<string> tags,
            IEnumerable<KeyValuePair<string, string>> customProperties,
            string messageTemplate,
            params object[] propertyValues);

        /// <summary>
        /// Logs an exception with a message.
        /// </summary>
        /// <param name="logType">The severity of the entry.</param>
        /// <param name="tags">Tags for the entry, may be null.</param>
        /// <param name="customProperties">Properties for the entry, may be null.</param>
        /// <param name="exception">The exception to log.</param>
        /// <param name="messageTemplate">The message template.</param>
        void Log(
            LogType logType,
            IEnumerable<string> tags,
            IEnumerable<KeyValuePair<string, string>> customProperties,
            Exception exception,
            string messageTemplate);
    }
}
