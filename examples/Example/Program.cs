/*
 * Runs the library's main helpers once each and prints what they return. First it clamps a number,
 * looks up its own process, and round-trips a list through XML. Then it builds a small tree in a
 * random temp folder and turns paths in it into relative paths. It copies the tree inside a
 * PerformanceLog scope and deletes the copy through a filter that decides each file's fate. The
 * steps depend on that order, since the copy must exist before the delete. The last step removes
 * the whole temp folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.Common;
using Autodesk.Common.IO;
using Autodesk.Common.Logging;
using Autodesk.Common.Runtime.Serialization;
using Directory = Autodesk.Common.IO.Directory;

namespace Example
{
    /// <summary>
    /// Uses each part of the library once, on files it makes in a temp folder, and prints what it gives.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Writes log entries to the console. The library's caller hands its own logger in.
        /// </summary>
        private sealed class ConsoleLogger : ILogger
        {
            /// <summary>
            /// Prints only the severity, the raw template and the custom properties; tags and the
            /// template's property values are ignored, so placeholders appear unfilled.
            /// </summary>
            public void Log(
                LogType logType,
                IEnumerable<string> tags,
                IEnumerable<KeyValuePair<string, string>> customProperties,
                string messageTemplate,
                params object[] propertyValues)
            {
                Console.WriteLine($"{logType}: {messageTemplate} [{string.Join(", ", customProperties)}]");
            }

            /// <summary>
            /// Prints the exception's message after the template, which is how a failed delete
            /// reported to this logger reaches the console.
            /// </summary>
            public void Log(
                LogType logType,
                IEnumerable<string> tags,
                IEnumerable<KeyValuePair<string, string>> customProperties,
                Exception exception,
                string messageTemplate)
            {
                Console.WriteLine($"{logType}: {messageTemplate}: {exception.Message}");
            }
        }

        private static void Main()
        {
            // 15 is above the upper bound, so this prints 10.
            Console.WriteLine("Clamp(15, 0, 10) = " + Autodesk.Common.Math.Clamp(15, 0, 10));

            // The running process is live, so a snapshot is returned here; the tests show the
            // cache gives null only once a process has exited.
            var self = new ProcessCache().GetProcessSnapshotById(Environment.ProcessId);
            Console.WriteLine($"This process: {self.Id} {self.ProcessName}");

            // A List<string> serializes to an XML string and deserializes back to the same items,
            // so "Back" prints "a, b".
            var xml = DataContractSerializer.SerializeAsXmlString(new List<string> { "a", "b" });
            Console.WriteLine("As XML: " + xml);
            Console.WriteLine("Back: " + string.Join(", ", DataContractSerializer.DeserializeFromXmlString<List<string>>(xml)));

            // A random folder under the temp path keeps separate runs from colliding; everything
            // below is created inside it.
            var root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var source = Path.Combine(root, "source");
            System.IO.Directory.CreateDirectory(Path.Combine(source, "sub"));
            System.IO.File.WriteAllText(Path.Combine(source, "keep.txt"), "kept");
            System.IO.File.WriteAllText(Path.Combine(source, "sub", "recycle.txt"), "recycled");
            System.IO.File.WriteAllText(Path.Combine(source, "sub", "delete.txt"), "deleted");

            var file = Path.Combine(source, "sub", "delete.txt");
            var mappings = new[] { new Mapping<string, string>(source, "mapped") };
            // The file lies under root, so this strips root and prints source/sub/delete.txt.
            Console.WriteLine("Relative to the root: " + Directory.RelativePathFromFullPath(root, file));
            // root/other is not an ancestor of the file, so the mapping applies: its source prefix
            // is replaced by "mapped", giving mapped/sub/delete.txt.
            Console.WriteLine("Through a mapping: " + Directory.RelativePathFromFullPath(Path.Combine(root, "other"), file, mappings, 0));

            var logger = new ConsoleLogger();
            var copy = Path.Combine(root, "copy");
            // The log writes a start entry now and an end entry with the duration when the using
            // block disposes it, so the copy is what gets timed.
            using (var log = new PerformanceLog(logger, LogType.Debug, null, null, "Copying the tree"))
            {
                Directory.CopyDirectory(source, copy);
                // Properties added inside the block are logged with the end entry, so the copy
                // path appears on the closing line.
                log.AddCustomProperties(new[] { new KeyValuePair<string, string>("Copy", copy) });
            }

            var filesNotDeleted = new HashSet<string>();
            // Third argument false deletes the folder itself rather than only its contents, unless
            // a kept file pins it.
            Directory.DeleteDirectoryWithReadOnlyFiles(
                copy,
                true,
                false,
                (path, notDeleted, data) => Path.GetFileName(path) switch
                {
                    "keep.txt" => Directory.DeleteFilterResult.DoNotDelete,
                    "recycle.txt" => Directory.DeleteFilterResult.SendToRecycleBin,
                    _ => Directory.DeleteFilterResult.DeletePermanently,
                },
                null,
                filesNotDeleted,
                logger);
            // keep.txt is kept, and the tests show each folder above a kept file is reported too,
            // so this lists copy/keep.txt and copy.
            Console.WriteLine("Not deleted: " + string.Join(", ", filesNotDeleted));
            // sub held no kept file, so it is gone. Only keep.txt remains, while recycle.txt sits
            // in the user's trash even after root is removed below.
            Console.WriteLine("Left in the copy: " + string.Join(", ", System.IO.Directory.GetFileSystemEntries(copy, "*", SearchOption.AllDirectories)));

            System.IO.Directory.Delete(root, true);
        }
    }
}
