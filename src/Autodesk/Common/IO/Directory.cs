using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Autodesk.Common.Logging;

namespace Autodesk.Common.IO
{
    /// <summary>
    /// Provides enhanced directory operation capabilities beyond
    /// the standard System.Io.Directory class.
    /// </summary>
    [SuppressMessage("CA1052", "This is expected to be a shim", Justification = "This class define's additional motif specific methods")]
    public static class Directory
    {
        /// <summary>
        /// This is the result of the delete filter. It controls how each file is handled in
        /// DeleteDirectoryWithReadOnlyFiles.
        /// </summary>
        public enum DeleteFilterResult
        {
            /// <summary>
            /// Don't delete the file.  This file will be copied.
            /// </summary>
            DoNotDelete,

            /// <summary>
            /// Delete the file but send it to the recycle bin first.
            /// </summary>
            SendToRecycleBin,

            /// <summary>
            /// Delete the file permanently.
            /// </summary>
            DeletePermanently
        }

        /// <summary>
        /// This matches the classic Windows MAX_PATH. IsDescendentOf skips the trailing separator
        /// on paths near this length.
        /// </summary>
        private const int MaxPath = 260;

        /// <summary>
        /// Gets the directory of the executing assembly.
        /// </summary>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1062:Validate arguments of public methods",
            Justification = "GetExecutingAssembly does not return null.")]
        [SuppressMessage(
            "Microsoft.Naming",
            "CA1726:UsePreferredTerms",
            MessageId = "Directory",
            Justification = "We are defining specific directories.")]
        public static string AssemblyDirectory
        {
            get
            {
                // CodeBase is a file URI. The path is unescaped so that, for example, %20 becomes
                // a space before the directory name is taken.
                var uri = new UriBuilder(new Uri(Assembly.GetExecutingAssembly().CodeBase));
                return Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path));
            }
        }

        /// <summary>
        /// These are the characters IsValidRelativePath rejects.
        /// </summary>
        private static readonly char[] InvalidCharsForRelativePaths = Path.GetInvalidPathChars();

        /// <summary>
        /// This is the platform directory separator, a backslash on Windows.
        /// </summary>
        private static readonly char[] DirectorySeparator = new[] { Path.DirectorySeparatorChar };

        /// <summary>
        /// Gets path on disk to a given path relative to the given root path.
        /// </summary>
        /// <param name="root">The root path.</param>
        /// <param name="fullPath">The absolute source path.</param>
        /// <param name="mappings">Possible mappings to use.</param>
        /// <param name="pathRelativeTo">The relative path.</param>
        /// <param name="mappingsWereUsed">Were the mappings used to get this path.</param>
        /// <param name="maxPathLength">Maximum custom name length.  Set this to 0 for UNLIMITED!!!</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="root" /> is <see langword="null" />.  <paramref name="fullPath" /> is <see langword="null" />.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <paramref name="root" /> is a list of characters not valid for path names.
        /// - or -
        /// <paramref name="fullPath" /> is a list of characters not valid for path names.
        /// - or -
        /// <paramref name="fullPath" /> is not rooted at <paramref name="root" />
        /// </exception>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Checked for null in the beginning of the method.")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "Local variable.")]
        [CLSCompliant(false)]
        public static string RelativePathFromFullPath(
            string root,
            string fullPath,
            IEnumerable<Mapping<string, string>> mappings,
            RelativePath pathRelativeTo,
            out bool mappingsWereUsed,
            int maxPathLength)
        {
            // Shares logic with the Try variant. Only the null result, meaning not under root and
            // not mapped, becomes an exception here.
            var result = TryGetRelativePathFromFullPath(
                root,
                fullPath,
                mappings,
                pathRelativeTo,
                out mappingsWereUsed,
                maxPathLength);

            // An unmatched path is reported as ArgumentOutOfRangeException, not the
            // ArgumentException the docs list.
            return result ?? throw new ArgumentOutOfRangeException(nameof(fullPath));
        }

        /// <summary>
        /// Gets path on disk to a given path relative to the given root path.
        /// </summary>
        /// <param name="root">The root path.</param>
        /// <param name="fullPath">The absolute source path.</param>
        /// <param name="mappings">Possible mappings to use.</param>
        /// <param name="maxPathLength">Maximum custom name length.  Set this to 0 for UNLIMITED!!!</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="root" /> is <see langword="null" />.  <paramref name="fullPath" /> is <see langword="null" />.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <paramref name="root" /> is a list of characters not valid for path names.
        /// - or -
        /// <paramref name="fullPath" /> is a list of characters not valid for path names.
        /// - or -
        /// <paramref name="fullPath" /> is not rooted at <paramref name="root" />
        /// </exception>
        public static string RelativePathFromFullPath(
            string root,
            string fullPath,
            IEnumerable<Mapping<string, string>> mappings,
            int maxPathLength)
        {
            // The mappings-used flag is not needed by this overload and is discarded.
            return RelativePathFromFullPath(
                root,
                fullPath,
                mappings,
                new RelativePath(""),
                out _,
                maxPathLength);
        }

        /// <summary>
        /// Gets a path on disk to a given path relative to the given root path.
        /// </summary>
        /// <param name="root">The root path.</param>
        /// <param name="fullPath">The absolute source path.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="root" /> is <see langword="null" />.  <paramref name="fullPath" /> is <see langword="null" />.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <paramref name="root" /> is a list of characters not valid for path names.
        /// - or -
        /// <paramref name="fullPath" /> is a list of characters not valid for path names.
        /// - or -
        /// <paramref name="fullPath" /> is not rooted at <paramref name="root" />
        /// </exception>
        public static string RelativePathFromFullPath(string root, string fullPath)
        {
            // With no mappings, any fullPath outside root throws. With maxPathLength 0 no
            // shortening is done.
            return RelativePathFromFullPath(root, fullPath, null, 0);
        }
        
        /// <summary>
        /// Gets a partial path on disk for a given path relative to the given root path.
        /// </summary>
        /// <param name="root">The root path.</param>
        /// <param name="fullPath">The absolute source path.</param>
        /// <param name="mappings">Possible mappings to use.</param>
        /// <param name="pathRelativeTo">The relative path.</param>
        /// <param name="mappingsWereUsed">Were the mappings used to get this path.</param>
        /// <param name="maxPathLength">Maximum custom name length.</param>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="root" /> is <see langword="null" />.  <paramref name="fullPath" /> is <see langword="null" />.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// <paramref name="root" /> is a list of characters not valid for path names.
        /// - or -
        /// <paramref name="fullPath" /> is a list of characters not valid for path names.
        /// - or -
        /// <paramref name="fullPath" /> is not rooted at <paramref name="root" />
        /// </exception>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1062:Validate arguments of public methods",
            MessageId = "1",
            Justification = "Checked for null in the beginning of the method.")]
        [SuppressMessage(
            "Microsoft.Design",
            "CA1062:Validate arguments of public methods",
            MessageId = "2",
            Justification = "Local variable.")]
        [CLSCompliant(false)]
        public static string TryGetRelativePathFromFullPath(
            string root,
            string fullPath,
            IEnumerable<Mapping<string, string>> mappings,
            RelativePath pathRelativeTo,
            out bool mappingsWereUsed,
            int maxPathLength)
        {
            // Empty or whitespace strings are reported as ArgumentNullException too.
            if (string.IsNullOrWhiteSpace(root))
            {
                throw new ArgumentNullException(nameof(root));
            }

            if (string.IsNullOrWhiteSpace(fullPath))
            {
                throw new ArgumentNullException(nameof(fullPath));
            }

            if (pathRelativeTo == null)
            {
                throw new ArgumentNullException(nameof(pathRelativeTo));
            }

            // The delimiter is kept as a string so the ordinal string methods below can use it.
            var delimiter = Path.DirectorySeparatorChar.ToString(CultureInfo.InvariantCulture);
            var relativePath = string.Empty;
            mappingsWereUsed = false;

            //// Just incase our paths include a trailing dir slashes we test by trimming them
            //// in future comparisons.
            var trimmedRoot = root.TrimEnd(Path.DirectorySeparatorChar);
            // Only trailing separators are trimmed, and only for the equality test. The prefix
            // test uses the untrimmed fullPath.
            var trimmedSourcePath = fullPath.TrimEnd(Path.DirectorySeparatorChar);

            //// Make sure the given root path has a trailing dir slash.
            if (!root.EndsWith(delimiter, true, CultureInfo.InvariantCulture))
            {
                // A trailing separator stops a sibling from matching as a prefix. For example,
                // C:\ab does not match root C:\a.
                root = root + delimiter;
            }

            // Root compared with itself gives an empty string, not null.
            if (trimmedSourcePath.Equals(trimmedRoot, StringComparison.OrdinalIgnoreCase))
            {
                // Special Case : source is same location with a dir slash appended, so return empty path.
                relativePath = string.Empty;
            }
            else if (fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase))
            {
                // This is a source path that is below our root path so we remove the root path from this source path.
                relativePath = fullPath.Remove(0, root.Length);
            }
            else if (mappings != null && mappings.Any())
            {
                // The first mapping whose source prefixes the path wins. A wildcard match is kept,
                // but later mappings still get a chance to override it.
                foreach (var mapping in mappings)
                {
                    // The source is trimmed at its end and one separator added back, so a
                    // mapping for C:\x matches C:\x\... but not C:\xy.
                    var source = mapping.Source.TrimEnd(Path.DirectorySeparatorChar);
                    // The "*" source matches any path by stripping its root. It is not given a
                    // separator.
                    var isWild = source.Equals("*", StringComparison.OrdinalIgnoreCase);
                    if (!isWild)
                    {
                        source = source + delimiter;
                    }

                    var destination = Directory.Trim(mapping.Destination, delimiter);

                    // The source keeps its leading separator, so a source written as \x
                    // matches paths that start with \x\.
                    if (fullPath.StartsWith(source, StringComparison.OrdinalIgnoreCase))
                    {
                        relativePath = TryShortenPathWithMappings(
                            fullPath.Remove(0, source.Length),
                            pathRelativeTo,
                            destination,
                            delimiter,
                            maxPathLength);

                        // This flag tells callers the result came from a mapping destination, not
                        // the root.
                        mappingsWereUsed = true;

                        break;
                    }
                    else if (isWild)
                    {
                        // A wildcard result is overwritten if a later explicit mapping matches.
                        relativePath = TryShortenPathWithMappings(
                            Directory.RemovePathRoot(fullPath),
                            pathRelativeTo,
                            destination,
                            delimiter,
                            maxPathLength);

                        mappingsWereUsed = true;
                    }
                }

                // Mappings existed but none applied, which is the same failure as having no
                // mappings.
                if (!mappingsWereUsed)
                {
                    return null;
                }
            }
            else
            {
                return null;
            }

            // One leading separator is removed here. The Trim call below also removes any left at
            // either end.
            if (relativePath.StartsWith(delimiter, StringComparison.OrdinalIgnoreCase))
            {
                relativePath = relativePath.Remove(0, delimiter.Length);
            }

            // remove any slashes at either end.
            relativePath = relativePath.Trim(Path.DirectorySeparatorChar);
            return relativePath;
        }

        /// <summary>
        /// Gets a partial path on disk for a given path relative to the given root path.
        /// </summary>
        /// <param name="root">The root path.</param>
        /// <param name="fullPath">The absolute source path.</param>
        /// <param name="mappings">Possible mappings to use.</param>
        /// <param name="maxPathLength">Maximum custom name length.</param>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="root" /> is <see langword="null" />.  <paramref name="fullPath" /> is <see langword="null" />.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// <paramref name="root" /> is a list of characters not valid for path names.
        /// - or -
        /// <paramref name="fullPath" /> is a list of characters not valid for path names.
        /// - or -
        /// <paramref name="fullPath" /> is not rooted at <paramref name="root" />
        /// </exception>
        public static string TryGetRelativePathFromFullPath(
            string root,
            string fullPath,
            IEnumerable<Mapping<string, string>> mappings,
            int maxPathLength)
        {
            // Returns null rather than throwing when the path is neither under root nor mapped.
            return TryGetRelativePathFromFullPath(
                root,
                fullPath,
                mappings,
                new RelativePath(""),
                out _,
                maxPathLength);
        }
        
        /// <summary>
        /// Combines the mapped destination with the given path, shortening the path to fit the maximum length.
        /// </summary>
        private static string TryShortenPathWithMappings(
            string path,
            RelativePath pathRelativeTo,
            string mappingRelativePath,
            string delimiter,
            int maxPathLength)
        {
            // Combine drops pathRelativeTo if the mapping destination is rooted.
            var mappingRelative = System.IO.Path.Combine(pathRelativeTo.Value, mappingRelativePath);
            if (!mappingRelative.EndsWith(delimiter, StringComparison.OrdinalIgnoreCase))
            {
                mappingRelative += delimiter;
            }

            //// At this point we have the relative path, we know we don't need to get the path from an absolute path.
            var relative = path;
            // Only the length of the mapped prefix is counted. The remaining length budget goes to
            // the path.
            var totalPathLength = mappingRelative.Length;

            //// Only shorten if our mapped destination folders fit within the maximum length.
            if (totalPathLength <= maxPathLength)
            {
                // For example, maxPathLength 50 with a 20-character prefix leaves 30 characters
                // for the path.
                var newMaxPathLength = maxPathLength - totalPathLength;
                // When maxPathLength is 0, or the prefix is too long for the limit, this step is
                // skipped and the path stays unshortened.
                relative = Directory.TryShortenPath(path, newMaxPathLength);
            }

            relative = System.IO.Path.Combine(mappingRelative, relative);
            return relative;
        }
        
        /// <summary>
        /// Trims a string of the given delimiter.
        /// </summary>
        private static string Trim(string stringToTrim, string delimiter)
        {
            // At most one delimiter is removed from each end. Compare this with string.Trim, which
            // removes all of them.
            if (stringToTrim.StartsWith(delimiter, StringComparison.OrdinalIgnoreCase))
            {
                stringToTrim = stringToTrim.Remove(0, delimiter.Length);
            }

            if (stringToTrim.EndsWith(delimiter, StringComparison.OrdinalIgnoreCase))
            {
                stringToTrim = stringToTrim.Substring(0, stringToTrim.Length - delimiter.Length);
            }

            return stringToTrim;
        }
        
        /// <summary>
        /// Determines if the given candidateFileOrFolder path is a descendent (at least
        /// one folder below) of the given parent folder.
        /// </summary>
        /// <param name="candidateFileOrFolder">The file or folder that we're checking is a descendent.</param>
        /// <param name="parentFolder">The parent folder we're checking for containment.</param>
        /// <returns>True if the candidate is a descendent of the parent, false otherwise.</returns>
        public static bool IsDescendentOf(string candidateFileOrFolder, string parentFolder)
        {
            return IsDescendentOf(candidateFileOrFolder, parentFolder, true);
        }

        /// <summary>
        /// Determines if the given candidateFileOrFolder path is a descendent (at least
        /// one folder below) of the given parent folder.
        /// </summary>
        /// <param name="candidateFileOrFolder">The file or folder that we're checking is a descendent.</param>
        /// <param name="parentFolder">The parent folder we're checking for containment.</param>
        /// <param name="expandEnvironmentVariablesInPaths">Whether the passed strings should be treated as containing
        /// environment variables (%appdata%, %programfiles%, etc.)</param>
        /// <returns>True if the candidate is a descendent of the parent, false otherwise.</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId="1", Justification="Local variable.")]
        public static bool IsDescendentOf(
            string candidateFileOrFolder,
            string parentFolder,
            bool expandEnvironmentVariablesInPaths)
        {
            // Null is rejected. Empty input fails the rooted-path check below.
            if (candidateFileOrFolder == null)
            {
                throw new ArgumentNullException(nameof(candidateFileOrFolder));
            }

            if (parentFolder == null)
            {
                throw new ArgumentNullException(nameof(parentFolder));
            }

            // Variables are expanded first, so %APPDATA%\x is compared as the real path.
            var fileOrFolderToCheck = expandEnvironmentVariablesInPaths
                ? Environment.ExpandEnvironmentVariables(candidateFileOrFolder)
                : candidateFileOrFolder;

            var folderName = expandEnvironmentVariablesInPaths
                ? Environment.ExpandEnvironmentVariables(parentFolder)
                : parentFolder;

            if (!Path.IsPathRooted(fileOrFolderToCheck))
            {
                throw new ArgumentException("path must be rooted", nameof(candidateFileOrFolder));
            }

            if (!Path.IsPathRooted(folderName))
            {
                throw new ArgumentException("path must be rooted", nameof(parentFolder));
            }

            // strip off an existing path separator in order to check size
            fileOrFolderToCheck = fileOrFolderToCheck.TrimEnd(DirectorySeparator);
            folderName = folderName.TrimEnd(DirectorySeparator);

            // A path at or near MaxPath gets no trailing separator. The StartsWith check can then
            // give a different result for it.
            if (fileOrFolderToCheck.Length + 1 < MaxPath)
            {
                fileOrFolderToCheck += Path.DirectorySeparatorChar;
            }

            // The parent always ends in a separator. For example, C:\ab is not a descendant of
            // C:\a, because C:\ab\ does not start with C:\a\.
            folderName += Path.DirectorySeparatorChar;

            // Normalizing resolves . and .. segments, so C:\a\..\b is compared as C:\b.
            fileOrFolderToCheck = NormalizeOrIgnore(fileOrFolderToCheck, candidateFileOrFolder);
            folderName = NormalizeOrIgnore(folderName, parentFolder);

            // Equal paths are excluded, so a folder is never its own descendant.
            return fileOrFolderToCheck.StartsWith(folderName, StringComparison.OrdinalIgnoreCase)
                && !fileOrFolderToCheck.Equals(folderName, StringComparison.OrdinalIgnoreCase);
        }
        
        /// <summary>
        /// Shortens the path by removing leading folders until it fits within the maximum length.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <paramref name="maxPathLength" /> is less than 0.
        /// </exception>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId="1", Justification="Local variable.")]
        internal static string TryShortenPath(string path, int maxPathLength)
        {
            // A negative limit throws. A limit of 0 removes leading folders until only the last
            // one remains.
            if (maxPathLength < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(maxPathLength));
            }

            if (path.Length > maxPathLength)
            {
                var delimiter = Path.DirectorySeparatorChar.ToString(CultureInfo.InvariantCulture);
                // Empty segments are kept, so a leading separator produces an empty first folder.
                var folders = path.Split(new[] { delimiter }, StringSplitOptions.None);
                var parentStringLength = path.Length;

                // The running length subtracts each folder name with its separator.
                while (parentStringLength > maxPathLength)
                {
                    // The last segment is never removed, even if it alone is longer than the
                    // limit.
                    if (folders.Length == 1)
                    {
                        break;
                    }

                    // remove the folder but put a back slash back.
                    parentStringLength -= folders[0].Length + delimiter.Length;
                    folders = folders.Skip(1).ToArray();
                }

                // Leading folders are dropped. For example, a\bb\ccc with limit 5 gives ccc.
                path = string.Join(delimiter, folders);
            }

            return path;
        }

        /// <summary>
        /// Determines the best location for the given path based on its path root.
        /// </summary>
        public static string RemovePathRoot(string path)
        {
            if (path == null)
            {
                throw new ArgumentNullException(nameof(path));
            }

            var relativePath = path;

            // remove "documents and settings/username"
            var userRoot = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            // The user profile prefix is removed first, so paths under different users' profiles
            // reduce to the same relative form. It must end at a separator, so C:\Users\bobby is
            // not taken as under C:\Users\bob.
            if ((relativePath + Path.DirectorySeparatorChar).StartsWith(userRoot + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                relativePath = relativePath.Remove(0, userRoot.Length).TrimStart(Path.DirectorySeparatorChar);
            }

            // Removes the root, leaving the remaining path.  The next dir should be the company or username.
            // This is to clean up paths to maintain a uniform look for custom name generation.
            if (Path.IsPathRooted(relativePath))
            {
                // On Windows this may be a drive such as C:\ or a UNC share root.
                var pathRoot = Path.GetPathRoot(relativePath);

                var index = relativePath.IndexOf(pathRoot, StringComparison.OrdinalIgnoreCase);

                if (index >= 0)
                {
                    // Separators left after the root are trimmed, so the result never starts with
                    // one.
                    relativePath = relativePath.Remove(0, index + pathRoot.Length).TrimStart(Path.DirectorySeparatorChar);
                }
            }

            return relativePath;
        }

        /// <summary>
        /// Determines a source to destination path from a given relative source path and given mappings.
        /// The result will be based on the combined result of the given default location and the relative source path.
        /// </summary>
        /// <param name="sourcePath">A given source path to find a destination path for using the given mappings.</param>
        /// <param name="defaultLocation">The default/relative location that will be used in the
        /// case when the given mappings doesn't produce a path given the sourcePath.</param>
        /// <param name="mappings">A collection of mapping objects that are used to assist in determining the new path.</param>
        /// <returns>The newly calculated path based on the given defaultLocation and sourcePath.  If the path
        /// could not be fully calculated using the mappings, the base result will be the defaultLocation combined with the sourcePath.</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="defaultLocation" /> is <see langword="null" />.
        /// </exception>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1062:Validate arguments of public methods",
            Justification = "Null checks on the params.")]
        [CLSCompliant(false)]
        public static RelativePath RelativePathFromRelativePath(
            RelativePath sourcePath,
            RelativePath defaultLocation,
            IEnumerable<Mapping<string, string>> mappings)
        {
            // A null or empty source path is rejected as ArgumentNullException.
            if (sourcePath == null || string.IsNullOrEmpty(sourcePath.Value))
            {
                throw new ArgumentNullException(nameof(sourcePath));
            }

            if (defaultLocation == null)
            {
                throw new ArgumentNullException(nameof(defaultLocation));
            }

            if (mappings == null)
            {
                // Null mappings are treated as none, so the default location is always used.
                mappings = Enumerable.Empty<Mapping<string, string>>();
            }

            RelativePath destinationPath = null;

            // go through each mapping, seeing if it will get us where we want to go.
            foreach (var mapping in mappings)
            {
                var target = new RelativePath(mapping.Destination);
                var source = new RelativePath(mapping.Source);

                var isWild = source.Value.Equals("*", StringComparison.OrdinalIgnoreCase);

                // Mappings are checked in order and the first matching source wins. A wildcard
                // that appears earlier wins over a later specific mapping.
                if (sourcePath.IsDescendentOf(source))
                {
                    // The +1 skips the separator after the source prefix. For example, source a
                    // and path a\b\c give target\b\c.
                    destinationPath = new RelativePath(System.IO.Path.Combine(target.Value, sourcePath.Value.Remove(0, source.Value.Length + 1)));
                    break;
                }

                if (isWild)
                {
                    destinationPath = new RelativePath(System.IO.Path.Combine(target.Value, sourcePath.Value));
                    break;
                }
            }

            // No mapping applied, so the default location is put in front instead.
            if (destinationPath == null)
            {
                // then the mapping couldn't do anything with it, add it to to the front.
                if (string.IsNullOrEmpty(defaultLocation.Value))
                {
                    // it looks like our default path is empty and the source path doesn't satisfy any
                    // mapping, so take the source path as the destination
                    destinationPath = sourcePath;
                }
                else
                {
                    // The custom name will now exist at this location using the following path.
                    destinationPath = new RelativePath(
                        System.IO.Path.Combine(defaultLocation.Value, sourcePath.Value));
                }
            }

            return destinationPath;
        }

        /// <summary>
        /// Validates that a relative path does not try to navigate outside its root path.
        /// </summary>
        /// <param name="path">
        /// A relative path to validate.
        /// </param>
        /// <returns>
        /// Returns true if the relative path is valid, false if it is not.
        /// </returns>
        public static bool IsValidRelativePath(string path)
        {
            // Null is reported as invalid and does not throw.
            if (path == null)
            {
                return false;
            }

            // UNC paths are not allowed
            var p = path;
            // UNC paths start with \\ and are rejected.
            if (p.StartsWith(@"\\", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            // Only the first slash is dropped here, so //x then goes through the later checks as
            // /x.
            if (p.StartsWith("//", StringComparison.OrdinalIgnoreCase))
            {
                p = p.Substring(1);
            }

            // Paths local to the root are never allowed
            if (p.StartsWith("\\", StringComparison.OrdinalIgnoreCase))
            {
                // A leading backslash is removed, so \x is checked as the relative path x.
                p = p.Substring(1);
            }

            // Paths starting with ".." always point below the root
            if (p.StartsWith("..", StringComparison.OrdinalIgnoreCase))
            {
                // This also rejects a first segment like ..foo, because only the prefix is tested.
                return false;
            }

            // Paths containing ".." can point below or above the base depending on the specifics of the path
            // To find out we need to enumerate all logical path parts to figure out if we end below or above the base at the end
            if ((p.IndexOf('.') >= 0) && p.Contains(".."))
            {
                // Forward slashes are mapped to backslashes, so both kinds of separator split
                // segments.
                var normalizedPath = p
                    .Replace('/', '\\');

                // Every segment counts toward depth, including empty or "." ones. For example,
                // a\..\.. goes +1, 0, -1 and is rejected.
                var pathParts = normalizedPath.Split(new[] { '\\' });

                var navPos = 0;
                foreach (var pathPart in pathParts)
                {
                    // A segment that starts or ends with .. counts as going up, for example "x.."
                    // too.
                    if (pathPart.StartsWith("..", StringComparison.OrdinalIgnoreCase)
                        || pathPart.EndsWith("..", StringComparison.OrdinalIgnoreCase))
                    {
                        --navPos;
                    }
                    else
                    {
                        ++navPos;
                    }

                    // The path is rejected as soon as the depth goes below the start. It need not
                    // be checked only at the end.
                    if (navPos < 0)
                    {
                        return false;
                    }
                }
            }

            // Making sure the path does not contain illegal characters
            return p.IndexOfAny(InvalidCharsForRelativePaths) < 0;
        }

        /// <summary>
        /// Wraps a delegate in an error handling mechanism for handling file io delegates.
        /// </summary>
        private static bool DoIoAction(
            Action action,
            ILogger logger,
            string scope)
        {
            try
            {
                action();
                return true;
            }
            //// We do not want to catch the IDE exceptions below
            //// "System.IO.FileLoadException"
            catch (IOException ex)
            {
                // Only FileLoadException itself is rethrown. Other IOException types are logged
                // and return false.
                if (ex.GetType() == typeof(FileLoadException))
                {
                    // Let this exception propagate to the IDE.
                    throw;
                }

                // Don't actually throw the exception, since someone will catch it.  instead log it.
                logger?.Log(
                    LogType.Warning,
                    null,
                    null,
                    ex,
                    "IOException during " + scope);
            }
            catch (UnauthorizedAccessException ex)
            {
                logger?.Log(
                    LogType.Error,
                    null,
                    null,
                    ex,
                    "UnauthorizedAccessException during " + scope);
            }

            // Indicated a handled exception was thrown.
            return false;
        }

        /// <summary>
        /// Deletes a file from the file system allowing the option to send the file to the recycle bin.
        /// </summary>
        /// <param name="path">The path which is to be deleted.</param>
        /// <param name="sendToRecycleBin">True if the file should also be sent to the recycle bin, false otherwise.</param>
        /// <param name="logger">The logger to use for any errors.</param>
        /// <param name="callerMemberName">Name of the callers method (use compiler magic not specified by the caller).</param>
        /// <returns>True if the file was deleted false otherwise.</returns>
        internal static bool FileDelete(string path, bool sendToRecycleBin, ILogger logger, [CallerMemberName] string callerMemberName = "")
        {
            return DoIoAction(
                () =>
                {
                    // Read-only files cannot be deleted, so that flag is cleared first.
                    var atts = System.IO.File.GetAttributes(path);
                    if (atts.HasFlag(FileAttributes.ReadOnly))
                    {
                        // XOR is used only when the flag is set, so it always clears it.
                        System.IO.File.SetAttributes(path, atts ^ FileAttributes.ReadOnly);
                    }

                    if (sendToRecycleBin)
                    {
                        // This sends the file to the recycle bin. File here is not System.IO.File.
                        File.SilentRecycle(path);
                    }
                    else
                    {
                        System.IO.File.Delete(path);
                    }
                },
                logger,
                callerMemberName);
        }

        /// <summary>
        /// Deletes a directory from the file system.
        /// </summary>
        private static bool DirectoryDelete(string path, ILogger logger, [CallerMemberName] string callerMemberName = "")
        {
            return DoIoAction(
                () =>
                {
                    var di = new DirectoryInfo(path);
                    // A read-only directory is made writable before deletion.
                    if (di.Attributes.HasFlag(FileAttributes.ReadOnly))
                    {
                        di.Attributes &= ~FileAttributes.ReadOnly;
                    }

                    // This is a non-recursive delete, so it fails on a folder that still has
                    // contents. That failure is logged and returns false.
                    System.IO.Directory.Delete(path);
                },
                logger,
                callerMemberName);
        }

        /// <summary>
        /// Deletes a directory.  This handles deleting directories that contain read only files/directories.
        /// File System Watcher listeners may block the operation for a while, but should release soon
        /// This should enable the delete to work fine.
        /// </summary>
        /// <param name="path">The path to remove.</param>
        /// <param name="recursive">If recursive the sub folders will also be removed.</param>
        public static void DeleteDirectoryWithReadOnlyFiles(string path, bool recursive)
        {
            // This overload runs with no filter and no logger.
            DeleteDirectoryWithReadOnlyFiles(path, recursive, false, null);
        }

        /// <summary>
        /// This overload runs with no filter and with the given logger.
        /// </summary>
        public static void DeleteDirectoryWithReadOnlyFiles(string path, bool recursive, ILogger logger)
        {
            DeleteDirectoryWithReadOnlyFiles(path, recursive, false, logger);
        }

        /// <summary>
        /// Deletes a directory.  This handles deleting directories that contain read only files/directories.
        /// File System Watcher listeners may block the operation for a while, but should release soon
        /// This should enable the delete to work fine.
        /// </summary>
        /// <param name="path">The path to remove.</param>
        /// <param name="recursive">If recursive the sub folders will also be removed.</param>
        /// <param name="contentsOnly">Only delete the contents, don't delete the directory itself.</param>
        public static void DeleteDirectoryWithReadOnlyFiles(string path, bool recursive, bool contentsOnly)
        {
            // This overload runs with no filter and no logger. Every file is deleted.
            DeleteDirectoryWithReadOnlyFiles(path, recursive, contentsOnly, null);
        }

        public static void DeleteDirectoryWithReadOnlyFiles(string path, bool recursive, bool contentsOnly, ILogger logger)
        {
            // This overload gives the filter no callback data and does not return a list of files
            // left undeleted.
            DeleteDirectoryWithReadOnlyFiles(path, recursive, contentsOnly, null, null, null, logger);
        }

        /// <summary>
        /// Deletes a directory.  This handles deleting directories that contain read only files/directories.
        /// File System Watcher listeners may block the operation for a while, but should release soon
        /// This should enable the delete to work fine.
        /// </summary>
        /// <param name="path">The path to remove.</param>
        /// <param name="recursive">If recursive the sub folders will also be removed.</param>
        /// <param name="contentsOnly">Only delete the contents, don't delete the directory itself.</param>
        /// <param name="okToDeleteFilter">A function which determines whether a file can be deleted or not.</param>
        /// <param name="filesNotDeleted">This param is inout, and will be supplied by the application, and will be
        /// added to of the files not deleted because of the user supplied 'filter' function.</param>
        public static void DeleteDirectoryWithReadOnlyFiles(
            string path,
            bool recursive,
            bool contentsOnly,
            Func<string, HashSet<string>, object, DeleteFilterResult> okToDeleteFilter,
            object callbackData,
            HashSet<string> filesNotDeleted)
        {
            // This overload passes no logger, so I/O failures are counted in filesNotDeleted but
            // not logged.
            DeleteDirectoryWithReadOnlyFiles(path, recursive, contentsOnly, okToDeleteFilter, callbackData, filesNotDeleted, null);
        }

        /// <summary>
        /// Deletes a directory.  This handles deleting directories that contain read only files/directories.
        /// File System Watcher listeners may block the operation for a while, but should release soon
        /// This should enable the delete to work fine.
        /// </summary>
        /// <param name="path">The path to remove.</param>
        /// <param name="recursive">If recursive the sub folders will also be removed.</param>
        /// <param name="contentsOnly">Only delete the contents, don't delete the directory itself.</param>
        /// <param name="okToDeleteFilter">A function which determines whether a file can be deleted or not.</param>
        /// <param name="filesNotDeleted">This param is inout, and will be supplied by the application, and will be
        /// added to of the files not deleted because of the user supplied 'filter' function.</param>
        /// <param name="logger">The optional logger that will record exceptions.</param>
        public static void DeleteDirectoryWithReadOnlyFiles(
            string path,
            bool recursive,
            bool contentsOnly,
            Func<string, HashSet<string>, object, DeleteFilterResult> okToDeleteFilter,
            object callbackData,
            HashSet<string> filesNotDeleted,
            ILogger logger)
        {
            // A private set is made when the caller passes none, so the checks below still work.
            if (filesNotDeleted == null)
            {
                filesNotDeleted = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            }

            // Avoid unnecessary operations to delete/show exceptions if we can.
            if (!System.IO.Directory.Exists(path))
            {
                // A missing folder is not an error.
                return;
            }

            try
            {
                var files = System.IO.Directory.GetFiles(path);

                foreach (var file in files)
                {
                    var shouldSendToRecycleBin = false;

                    // see if the plugin wants to save this file
                    if (okToDeleteFilter != null)
                    {
                        // The filter receives the shared set and can see or change what has been
                        // kept so far.
                        var filterResult = okToDeleteFilter(file, filesNotDeleted, callbackData);

                        if (filterResult == DeleteFilterResult.DoNotDelete)
                        {
                            // save the file for the caller
                            filesNotDeleted.Add(file);

                            // Don't delete the file, because this filter wants us to save it.
                            continue;
                        }

                        if (filterResult == DeleteFilterResult.SendToRecycleBin)
                        {
                            shouldSendToRecycleBin = true;
                        }
                    }

                    // A file that failed to delete is also recorded, which keeps its parent folder
                    // from being deleted.
                    if (!FileDelete(file, shouldSendToRecycleBin, logger, nameof(DeleteDirectoryWithReadOnlyFiles)))
                    {
                        filesNotDeleted.Add(file);
                    }
                }

                if (recursive)
                {
                    // The folder may be gone by this point, for example if another process removed
                    // it.
                    if (System.IO.Directory.Exists(path))
                    {
                        var subfolders = System.IO.Directory.GetDirectories(path);
                        foreach (var folder in subfolders)
                        {
                            // Subfolders are always removed in full, because contentsOnly applies
                            // only at the top level. They share the same set, so kept files bubble
                            // up to their parents.
                            DeleteDirectoryWithReadOnlyFiles(folder, recursive, false, okToDeleteFilter, callbackData, filesNotDeleted, logger);
                        }
                    }
                }

                // Only remove the directory if we want and the filter is ok if the directory is empty.
                if (!contentsOnly && !filesNotDeleted.Any(f => f.StartsWith(path.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)))
                {
                    if (!DirectoryDelete(path, logger, nameof(DeleteDirectoryWithReadOnlyFiles)))
                    {
                        // Folders that were not deleted are recorded in the same set as files.
                        // This stops their parents from being deleted.
                        filesNotDeleted.Add(path);
                    }
                }
                else if (!contentsOnly)
                {
                    // The directory was not deleted since the files weren't deleted, so add it back to the directories not deleted.
                    filesNotDeleted.Add(path);
                }
            }
            catch (DirectoryNotFoundException ex)
            {
                // The folder disappearing partway through is expected and is only logged at debug
                // level.
                logger?.Log(
                    LogType.Debug,
                    null,
                    null,
                    ex,
                    "DirectoryNotFoundException during DeleteDirectoryWithReadOnlyFiles");
            }
            catch (UnauthorizedAccessException ex)
            {
                logger?.Log(
                    LogType.Error,
                    null,
                    null,
                    ex,
                    "UnauthorizedAccessException during DeleteDirectoryWithReadOnlyFiles");
            }
        }
        
        /// <summary>
        /// Returns a normalized path for comparision.
        /// </summary>
        /// <param name="path">the path to normalize.</param>
        /// <returns>A string that represents a normalized path.</returns>
        public static string NormalizePath(string path)
        {
            if (path == null)
            {
                throw new ArgumentNullException(nameof(path));
            }

            // Upper-casing makes the comparison case-insensitive, so the result is only meant for
            // comparing paths, not for opening them.
            return Path.GetFullPath(path)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                .ToUpperInvariant();
        }

        /// <summary>
        /// Copies a directory and its contents to another location.
        /// </summary>
        /// <param name="sourcePath">THe source path.</param>
        /// <param name="destinationPath">The destinationPath.</param>
        public static void CopyDirectory(string sourcePath, string destinationPath)
        {
            // Create the destination directory
            System.IO.Directory.CreateDirectory(destinationPath);

            // Get the files in the source directory and copy to the destination directory
            foreach (var file in System.IO.Directory.GetFiles(sourcePath))
            {
                // File.Copy is called without overwrite, so an existing target file throws. The
                // copy then stops partway through.
                var targetFilePath = Path.Combine(destinationPath, Path.GetFileName(file));

                System.IO.File.Copy(file, targetFilePath);
            }

            // Recursive copy
            foreach (var directory in System.IO.Directory.GetDirectories(sourcePath))
            {
                // Each source subfolder is copied under the same name in the destination.
                var newDestinationDir = Path.Combine(destinationPath, Path.GetFileName(directory));

                CopyDirectory(directory, newDestinationDir);
            }
        }

        /// <summary>
        /// Returns the full path of the specified path, or throws an InvalidOperationException
        /// if the path could not be normalized.
        /// </summary>
        /// <param name="path">The absolute path</param>
        /// <param name="originalPath">The original path (can be equal to <paramref name="path"/></param>
        /// <returns>The normalized path.</returns>
        internal static string NormalizeOrIgnore(string path, string originalPath)
        {
            try
            {
                // A malformed path throws InvalidOperationException with both path strings. Other
                // exceptions from GetFullPath propagate unchanged.
                return System.IO.Path.GetFullPath(path);
            }
            catch (Exception ex) when (ex is NotSupportedException || ex is System.Security.SecurityException)
            {
                throw new InvalidOperationException(
                        "Unexpected Path.GetFullPath exception.  Path: " + path + " Original Path: " + originalPath,
                        ex);
            }
        }
    }
}
