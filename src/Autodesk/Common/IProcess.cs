using System;
using System.Diagnostics;

namespace Autodesk.Common
{
    /// <summary>
    /// The members of a process that the process cache reads.
    /// </summary>
    internal interface IProcess
    {
        /// <summary>
        /// Gets the underlying Process object.
        /// </summary>
        Process Process { get; }

        /// <summary>
        /// Gets whether the process has exited.
        /// </summary>
        bool HasExited { get; }

        /// <summary>
        /// Gets the name of the process.
        /// </summary>
        string ProcessName { get; }

        /// <summary>
        /// Gets the Id of the process.
        /// </summary>
        int Id { get; }

        /// <summary>
        /// Occurs when the process exits.
        /// </summary>
        event EventHandler Exited;
    }
}
