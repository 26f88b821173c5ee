using System;

namespace Autodesk.Common
{
    /// <summary>
    /// Allows reading properties of a process without requiring direct access to the process object itself.
    /// </summary>
    public sealed class ProcessSnapshot
    {
        /// <summary>
        /// Gets the Id of the process.
        /// </summary>
        /// <value>The process identifier.</value>
        public int Id { get; }

        /// <summary>
        /// Gets the name of the process.
        /// </summary>
        public string ProcessName { get; }

        /// <summary>
        /// Constructs the ProcessSnapshot.
        /// </summary>
        /// <param name="process">The process to create a snapshot of.</param>
        internal ProcessSnapshot(IProcess process)
        {
            // Values are copied once at construction, so the snapshot stays readable after the
            // process exits.
            var p = process ?? throw new ArgumentNullException(nameof(process));
            Id = p.Id;
            ProcessName = p.ProcessName;
        }
    }
}
