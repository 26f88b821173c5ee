/*
 * Wraps System.Diagnostics.Process behind IProcess: ProcessRetriever looks up a process by id and
 * wraps it in a ProcessDelegate, returning null when the lookup throws, and ProcessDelegate
 * forwards HasExited, ProcessName, Id and Exited to the wrapped Process.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace Autodesk.Common
{
    /// <summary>
    /// Retrieves processes from the operating system by their id.
    /// </summary>
    internal sealed class ProcessRetriever : IProcessRetriever
    {
        public IProcess GetProcessById(int processId)
        {
            try
            {
                var process = Process.GetProcessById(processId);
                return process != null ? new ProcessDelegate(process) : null;
            }
            catch (InvalidOperationException)
            {
                return null;
            }
            catch (ArgumentException)
            {
                // Process.GetProcessById throws ArgumentException when no process with that id is
                // running, so a missing process yields null instead of an exception.
                return null;
            }
        }
    }

    /// <summary>
    /// Delegates calls to a contained Process object.
    /// </summary>
    internal sealed class ProcessDelegate : IProcess
    {
        public ProcessDelegate(Process process)
        {
            Process = process ?? throw new ArgumentNullException(nameof(process));
        }

        public Process Process { get; }

        public bool HasExited => Process.HasExited;

        public string ProcessName => Process.ProcessName;

        public int Id => Process.Id;

        [SuppressMessage(
            "Microsoft.Design",
            "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "We have to catch the outermost exception in order to safely handle all situations.")]
        public event EventHandler Exited
        {
            add
            {
                // Process raises Exited only while EnableRaisingEvents is true, so it is set
                // before the handler is attached; removing a handler leaves it set.
                Process.EnableRaisingEvents = true;
                Process.Exited += value;
            }
            remove => Process.Exited -= value;
        }
    }
}
