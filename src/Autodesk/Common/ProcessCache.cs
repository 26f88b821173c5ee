using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;

namespace Autodesk.Common
{
    /// <summary>
    /// Provides cached access to Process objects to avoid multiple queries of the same process object.
    /// Queries processes by their id's.
    /// </summary>
    public sealed class ProcessCache
    {
        /// <summary>
        /// Retrieval goes through this interface rather than straight to Process.GetProcessById, so
        /// the OS lookup can be replaced.
        /// </summary>
        private readonly IProcessRetriever _processRetriever;
        /// <summary>
        /// The key is the process id. An entry is dropped when its process exits, or when a lookup
        /// finds it has exited.
        /// </summary>
        private readonly ConcurrentDictionary<int, IProcess> _idToProcess = new ConcurrentDictionary<int, IProcess>();

        /// <summary>
        /// Constructs the ProcessCache.
        /// </summary>
        public ProcessCache()
            : this(new ProcessRetriever())
        {
        }

        /// <summary>
        /// Constructs the ProcessCache.
        /// </summary>
        /// <param name="processRetriever">An implementation of IProcessRetriever used to retrieve processes.</param>
        internal ProcessCache(IProcessRetriever processRetriever)
        {
            // A null retriever is rejected here, so later calls never need to check it.
            _processRetriever = processRetriever ?? throw new ArgumentNullException(nameof(processRetriever));
        }

        /// <summary>
        /// Retrieves a process from the cache with the given id and returns the replicated Process object.
        /// </summary>
        /// <param name="processId">The process id to look for.</param>
        /// <returns>The Process object if a process with the given id exists, null otherwise.</returns>
        public Process GetProcessById(int processId)
        {
            // Returns null when no live process has this id. An IProcess with no Process property
            // is not handled.
            return GetIProcessById(processId)?.Process;
        }

        /// <summary>
        /// Retrieves a process from the cache with the given id.
        /// </summary>
        /// <param name="processId">The process id to look for.</param>
        /// <returns>The process with the given id if a process exists with that id, null otherwise.</returns>
        private IProcess GetIProcessFromCache(int processId)
        {
            // A miss here only means the id is not cached. The caller then falls back to the
            // retriever.
            if (!_idToProcess.TryGetValue(processId, out var process))
            {
                return null;
            }

            // Process ids can be reused after exit, so an exited entry is removed rather than
            // returned for a new process with the same id.
            if (process.HasExited)
            {
                // clean up the exited process...
                _idToProcess.TryRemove(processId, out _);
                return null;
            }

            // found a non-null process in the cache
            return process;
        }

        /// <summary>
        /// Adds a process to the cache with the given id.
        /// If the process exists in the cache already then no new process is cached.
        /// </summary>
        private IProcess AddProcessToCache(IProcess process, int processId)
        {
            // Reading HasExited can throw, so the handler hookup and the exit check share one try.
            try
            {
                // The handler is attached before the HasExited check. A process that exits between
                // the two is still removed from the cache.
                process.Exited += (sender, e) =>
                {
                    // clean up exited process...
                    _idToProcess.TryRemove(processId, out _);
                };

                // skip exited processes
                if (process.HasExited)
                {
                    return null;
                }
            }
            catch (InvalidOperationException)
            {
                // InvalidOperationException means there is no process to query, so nothing is
                // cached.
                return null;
            }
            catch (Win32Exception)
            {
                // Win32Exception means the exit state cannot be read. The process is returned to
                // the caller but never cached.
                return process;
            }

            // TryAdd keeps an entry another thread cached first. This call still returns its own
            // instance.
            _idToProcess.TryAdd(processId, process);
            return process;
        }

        /// <summary>
        /// Retrieves an IProcess from the cache with the given id and returns the replicated Process object.
        /// </summary>
        /// <param name="processId">The process id to look for.</param>
        /// <returns>The Process object if a process with the given id exists, null otherwise.</returns>
        private IProcess GetIProcessById(int processId)
        {
            // The cache is checked first, so a live process is only retrieved once.
            var process = GetIProcessFromCache(processId);

            if (process != null)
            {
                return process;
            }

            process = _processRetriever.GetProcessById(processId);
            if (process == null)
            {
                return null;
            }

            return AddProcessToCache(process, processId);
        }

        /// <summary>
        /// Retrieves a process from the cache with the given id and returns a snapshot of the Process object.
        /// </summary>
        /// <param name="processId">The process id to look for.</param>
        /// <returns>A snapshot of the Process object if a process with the given id exists, null otherwise.</returns>
        public ProcessSnapshot GetProcessSnapshotById(int processId)
        {
            // Snapshot creation reads Id and ProcessName, which can throw if the process is gone.
            // That case gives null, like an unknown id.
            var process = GetIProcessById(processId);

            try
            {
                return process != null ? new ProcessSnapshot(process) : null;
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        /// <summary>
        /// Clears the cache by removing all items from the cache.
        /// </summary>
        public void Clear()
        {
            // Exited handlers already attached stay attached. They may later remove an id that has
            // been cached again.
            _idToProcess.Clear();
        }
    }
}
