namespace Autodesk.Common
{
    /// <summary>
    /// Retrieves processes by their id.
    /// </summary>
    internal interface IProcessRetriever
    {
        /// <summary>
        /// Retrieves the process with the given id.
        /// </summary>
        /// <param name="processId">The process id to look for.</param>
        /// <returns>The process if one exists with that id, null otherwise.</returns>
        IProcess GetProcessById(int processId);
    }
}
