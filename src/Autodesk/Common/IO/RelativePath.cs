using System;
using System.IO;

namespace Autodesk.Common.IO
{
    /// <summary>
    /// A path relative to some root.
    /// </summary>
    public sealed class RelativePath
    {
        /// <summary>
        /// Constructs the RelativePath.
        /// </summary>
        /// <param name="value">The relative path.</param>
        public RelativePath(string value)
        {
            Value = value;
        }

        /// <summary>
        /// Gets the relative path.
        /// </summary>
        public string Value { get; }

        /// <summary>
        /// Determines if this path is a descendent (at least one level below) of the given parent.
        /// </summary>
        /// <param name="parent">The parent path we're checking for containment.</param>
        /// <returns>True if this path starts with the parent followed by a directory separator and goes on past it.</returns>
        public bool IsDescendentOf(RelativePath parent)
        {
            // Paths are compared ignoring case, as Directory compares them.
            var prefix = parent.Value + Path.DirectorySeparatorChar;
            return Value.Length > prefix.Length && Value.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
        }
    }
}
