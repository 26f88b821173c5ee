/*
 * Tests the Directory helpers on Unix-style paths and on real files in a temp folder. The path
 * tests cover stripping a root, mappings with a "*" fallback, length limits, descendant checks,
 * validity checks and normalization. The file tests cover copying and filtered deletion, including
 * sending files to a redirected trash. Each test builds its trees under a fresh root that Dispose
 * deletes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.Common.IO;
using Xunit;
using Directory = Autodesk.Common.IO.Directory;

namespace Autodesk.Common.Tests
{
    public class DirectoryTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own random root, and
        /// Dispose removes it afterwards.
        /// </summary>
        private readonly string _root =
            System.IO.Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        public void Dispose()
        {
            System.IO.Directory.Delete(_root, true);
        }

        /// <summary>
        /// Makes the folder name under the test root holding a.txt and sub/b.txt.
        /// </summary>
        private string MakeTree(string name)
        {
            var tree = Path.Combine(_root, name);
            System.IO.Directory.CreateDirectory(Path.Combine(tree, "sub"));
            System.IO.File.WriteAllText(Path.Combine(tree, "a.txt"), "a");
            System.IO.File.WriteAllText(Path.Combine(tree, "sub", "b.txt"), "b");
            return tree;
        }

        [Fact]
        public void AssemblyDirectoryIsFolderOfLibrary()
        {
            Assert.Equal(Path.GetDirectoryName(typeof(Directory).Assembly.Location), Directory.AssemblyDirectory);
        }

        [Fact]
        public void RelativePathFromFullPathStripsRoot()
        {
            // The root and the separator after it are stripped, leaving a/b.txt.
            Assert.Equal("a/b.txt", Directory.RelativePathFromFullPath("/r", "/r/a/b.txt"));
            // A root with a trailing separator that names the path itself gives an empty relative
            // path.
            Assert.Equal("", Directory.RelativePathFromFullPath("/r/", "/r"));
            // "/rx" shares the text "/r" but not at a separator, so the path is not under the root
            // and the Try form returns null.
            Assert.Null(Directory.TryGetRelativePathFromFullPath("/r", "/rx/a", null, 0));
            // The non-Try form throws for the same input instead of returning null.
            Assert.Throws<ArgumentOutOfRangeException>(() => Directory.RelativePathFromFullPath("/r", "/rx/a"));
        }

        [Fact]
        public void RelativePathFromFullPathUsesMappings()
        {
            // The "*" entry acts as a catch-all, and it is listed first to show that the exact
            // source match still wins.
            var mappings = new[] { new Mapping<string, string>("*", "m"), new Mapping<string, string>("/data/src", "dst") };

            // /data/src matches its mapping exactly, so its prefix becomes dst and the result is
            // dst/a.txt.
            Assert.Equal("dst/a.txt", Directory.TryGetRelativePathFromFullPath("/r", "/data/src/a.txt", mappings, 0));
            // /data/srcx is not under /data/src, so it falls to "*": the whole path without its
            // leading separator goes under m.
            Assert.Equal("m/data/srcx/a", Directory.TryGetRelativePathFromFullPath("/r", "/data/srcx/a", mappings, 0));
            // Without the catch-all, an unmatched path gives null.
            Assert.Null(Directory.TryGetRelativePathFromFullPath("/r", "/data/srcx/a", new[] { mappings[1] }, 0));
        }

        [Fact]
        public void RelativePathFromFullPathShortensToMaxLength()
        {
            var mappings = new[] { new Mapping<string, string>("*", "m") };

            // m/aa/bb/cc is exactly 10 characters, so it fits the limit unchanged.
            Assert.Equal("m/aa/bb/cc", Directory.TryGetRelativePathFromFullPath("/r", "/x/aa/bb/cc", mappings, 10));
            // With a limit of 5, folders after the mapped prefix are dropped until the result
            // fits: m/bb/cc is 7 characters, so bb goes too, leaving m/cc.
            Assert.Equal("m/cc", Directory.TryGetRelativePathFromFullPath("/r", "/x/aa/bb/cc", mappings, 5));
        }

        [Fact]
        public void RelativePathFromRelativePathMapsOrUsesDefault()
        {
            var mappings = new[] { new Mapping<string, string>("src", "dst") };
            var defaultLocation = new RelativePath("def");

            Assert.Equal("dst/a/b.txt", Directory.RelativePathFromRelativePath(new RelativePath("src/a/b.txt"), defaultLocation, mappings).Value);
            // srcx is not under src, so the path is placed under the default location instead.
            Assert.Equal("def/srcx/a", Directory.RelativePathFromRelativePath(new RelativePath("srcx/a"), defaultLocation, mappings).Value);
            // An empty default leaves an unmatched path as it was.
            Assert.Equal("srcx/a", Directory.RelativePathFromRelativePath(new RelativePath("srcx/a"), new RelativePath(""), mappings).Value);
        }

        [Fact]
        public void IsDescendentOfNeedsAFolderBelowTheParent()
        {
            // Sets a variable so the next check shows that variables in the candidate path are
            // expanded before comparing.
            Environment.SetEnvironmentVariable("COMMON_TESTS_PARENT", "/a/b");

            Assert.True(Directory.IsDescendentOf("/a/b/c", "/a/b"));
            Assert.True(Directory.IsDescendentOf("%COMMON_TESTS_PARENT%/c", "/a/b"));
            // /a/bc only shares text with /a/b and is not inside it.
            Assert.False(Directory.IsDescendentOf("/a/bc", "/a/b"));
            // A trailing separator with nothing after it is the parent itself, not a descendant.
            Assert.False(Directory.IsDescendentOf("/a/b/", "/a/b"));
            // ".." is resolved first, so /a/b/../c is /a/c, outside /a/b.
            Assert.False(Directory.IsDescendentOf("/a/b/../c", "/a/b"));
            // A relative argument throws, and the assertion checks which parameter is named.
            Assert.Throws<ArgumentException>("candidateFileOrFolder", () => Directory.IsDescendentOf("c", "/a"));
            Assert.Throws<ArgumentException>("parentFolder", () => Directory.IsDescendentOf("/a/c", "a"));
        }

        [Fact]
        public void RemovePathRootDropsUserProfileOrRoot()
        {
            var home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

            // A path under the user profile loses the whole profile prefix.
            Assert.Equal("docs/a.txt", Directory.RemovePathRoot(Path.Combine(home, "docs", "a.txt")));
            Assert.Equal("opt/x", Directory.RemovePathRoot("/opt/x"));
            // home followed by "x" is a sibling of the profile, not inside it, so only the leading
            // root separator is removed.
            Assert.Equal(
                Path.Combine(home.TrimStart(Path.DirectorySeparatorChar) + "x", "a.txt"),
                Directory.RemovePathRoot(Path.Combine(home + "x", "a.txt")));
        }

        [Fact]
        public void IsValidRelativePathRejectsPathsLeavingTheirStart()
        {
            Assert.True(Directory.IsValidRelativePath("a/b"));
            // a/../b climbs out of a but stays within the start, so it is valid.
            Assert.True(Directory.IsValidRelativePath("a/../b"));
            Assert.False(Directory.IsValidRelativePath("../x"));
            // The second ".." climbs past the starting folder.
            Assert.False(Directory.IsValidRelativePath("a/../../x"));
            Assert.False(Directory.IsValidRelativePath("./../../x"));
            // A UNC share path is not relative and is rejected.
            Assert.False(Directory.IsValidRelativePath(@"\\server\share"));
            Assert.False(Directory.IsValidRelativePath(null));
        }

        [Fact]
        public void NormalizePathResolvesAndUpperCases()
        {
            // Resolves "." and "..", drops the trailing separator and upper-cases, turning
            // /a/./b/../c/ into /A/C.
            Assert.Equal("/A/C", Directory.NormalizePath("/a/./b/../c/"));
        }

        [Fact]
        public void CopyDirectoryCopiesWholeTree()
        {
            var copy = Path.Combine(_root, "copy");

            Directory.CopyDirectory(MakeTree("tree"), copy);

            Assert.Equal("a", System.IO.File.ReadAllText(Path.Combine(copy, "a.txt")));
            Assert.Equal("b", System.IO.File.ReadAllText(Path.Combine(copy, "sub", "b.txt")));
        }

        [Fact]
        public void DeleteDirectoryRemovesTreeWithReadOnlyFile()
        {
            var tree = MakeTree("tree");
            // The read-only file checks that deletion clears or overrides the attribute instead of
            // failing.
            System.IO.File.SetAttributes(Path.Combine(tree, "sub", "b.txt"), FileAttributes.ReadOnly);

            Directory.DeleteDirectoryWithReadOnlyFiles(tree, true);
            Assert.False(System.IO.Directory.Exists(tree));

            // A missing folder is no error.
            Directory.DeleteDirectoryWithReadOnlyFiles(tree, true);
        }

        [Fact]
        public void DeleteDirectoryContentsOnlyKeepsFolder()
        {
            var tree = MakeTree("tree");

            // Third argument true empties the folder but keeps the folder itself.
            Directory.DeleteDirectoryWithReadOnlyFiles(tree, true, true);

            Assert.Empty(System.IO.Directory.GetFileSystemEntries(tree));
        }

        [Fact]
        public void DeleteDirectoryKeepsWhatFilterKeeps()
        {
            var tree = MakeTree("tree");
            var kept = Path.Combine(tree, "sub", "b.txt");
            var filesNotDeleted = new HashSet<string>();

            Directory.DeleteDirectoryWithReadOnlyFiles(
                tree,
                true,
                false,
                (file, notDeleted, data) => file == kept ? Directory.DeleteFilterResult.DoNotDelete : Directory.DeleteFilterResult.DeletePermanently,
                null,
                filesNotDeleted);

            Assert.True(System.IO.File.Exists(kept));
            Assert.False(System.IO.File.Exists(Path.Combine(tree, "a.txt")));
            // A kept file also keeps each folder above it up to the root, and all of them are
            // reported.
            Assert.True(filesNotDeleted.SetEquals(new[] { kept, Path.Combine(tree, "sub"), tree }));

            // A kept file whose name starts with a folder's name does not keep that folder.
            var other = MakeTree("other");
            // sub.txt starts with the folder name sub but is a separate file, so it must not keep
            // sub alive.
            var besideSub = Path.Combine(other, "sub.txt");
            System.IO.File.WriteAllText(besideSub, "c");

            Directory.DeleteDirectoryWithReadOnlyFiles(
                other,
                true,
                false,
                (file, notDeleted, data) => file == besideSub ? Directory.DeleteFilterResult.DoNotDelete : Directory.DeleteFilterResult.DeletePermanently,
                null,
                null);

            Assert.False(System.IO.Directory.Exists(Path.Combine(other, "sub")));
        }

        [Fact]
        public void DeleteDirectorySendsToTrashWithoutOverwriting()
        {
            // Outside Windows, the local application data folder follows XDG_DATA_HOME, so the
            // trash lands under the test root. The finally block restores the variable for other
            // tests.
            var dataHome = Path.Combine(_root, "data");
            var previous = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
            try
            {
                // The same tree name is trashed twice, so the second a.txt collides with the first
                // and must get a numbered name.
                for (var i = 0; i < 2; i++)
                {
                    Directory.DeleteDirectoryWithReadOnlyFiles(
                        MakeTree("trash me"),
                        true,
                        false,
                        (file, notDeleted, data) => Directory.DeleteFilterResult.SendToRecycleBin,
                        null,
                        null);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", previous);
            }

            Assert.False(System.IO.Directory.Exists(Path.Combine(_root, "trash me")));
            // The second copy is stored as a.2.txt, with the number before the extension.
            Assert.Equal("a", System.IO.File.ReadAllText(Path.Combine(dataHome, "Trash", "files", "a.2.txt")));
            // The first copy keeps the plain name, so its info file is a.txt.trashinfo.
            var info = System.IO.File.ReadAllLines(Path.Combine(dataHome, "Trash", "info", "a.txt.trashinfo"));
            Assert.Equal("[Trash Info]", info[0]);
            // Each path segment is percent-escaped while the slashes stay, so the space in "trash
            // me" becomes %20.
            Assert.Equal("Path=" + _root.Replace(" ", "%20") + "/trash%20me/a.txt", info[1]);
            Assert.Matches(@"^DeletionDate=\d{4}-\d\d-\d\dT\d\d:\d\d:\d\d$", info[2]);
        }
    }
}
