/*
 * Checks that the process cache finds a live child process by id, both directly and as a snapshot.
 * It then checks that both lookups return null once the child has exited, or when the id has no
 * process.
 */
using System.Diagnostics;
using Xunit;

namespace Autodesk.Common.Tests
{
    public class ProcessCacheTests
    {
        [Fact]
        public void FindsLiveProcessAndNothingOnceItHasExited()
        {
            var cache = new ProcessCache();
            // sleep stays alive long enough for the lookups; killing it and waiting makes sure it
            // has exited before the null checks.
            using (var child = Process.Start("sleep", "30"))
            {
                Assert.Equal("sleep", cache.GetProcessById(child.Id).ProcessName);
                var snapshot = cache.GetProcessSnapshotById(child.Id);
                Assert.Equal(child.Id, snapshot.Id);
                Assert.Equal("sleep", snapshot.ProcessName);

                child.Kill();
                child.WaitForExit();

                Assert.Null(cache.GetProcessById(child.Id));
                Assert.Null(cache.GetProcessSnapshotById(child.Id));
            }

            // The test assumes no process has this id, so the lookup returns null.
            Assert.Null(cache.GetProcessById(int.MaxValue));
        }
    }
}
