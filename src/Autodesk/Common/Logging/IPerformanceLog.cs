using System.Collections.Generic;

namespace Autodesk.Common.Logging
{
    /// <summary>
    /// Records the time a section of the application takes.
    /// </summary>
    public interface IPerformanceLog
    {
        /// <summary>
        /// Adds the given properties and values to the performance log.
        /// These will be logged at the end of the controlled code section.
        /// </summary>
        void AddCustomProperties(IEnumerable<KeyValuePair<string, string>> customProperties);
    }
}
