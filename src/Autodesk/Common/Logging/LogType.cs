namespace Autodesk.Common.Logging
{
    /// <summary>
    /// The severity of a log entry.
    /// </summary>
    public enum LogType
    {
        /// <summary>
        /// Diagnostic detail, such as an expected failure.
        /// </summary>
        Debug,

        /// <summary>
        /// A problem that was handled.
        /// </summary>
        Warning,

        /// <summary>
        /// A failure.
        /// </summary>
        Error
    }
}
