/*
 * Checks that a performance log writes a start entry when created and an end entry when disposed.
 * Both entries share one PerformanceGroupId. The end entry also carries the added custom
 * properties and a Duration that parses as a TimeSpan.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Common.Logging;
using Xunit;

namespace Autodesk.Common.Tests
{
    public class PerformanceLogTests
    {
        /// <summary>
        /// Keeps a copy of the properties of each entry, since the performance log reuses its list.
        /// </summary>
        private sealed class RecordingLogger : ILogger
        {
            public List<Dictionary<string, string>> Entries { get; } = new List<Dictionary<string, string>>();

            public void Log(
                LogType logType,
                IEnumerable<string> tags,
                IEnumerable<KeyValuePair<string, string>> customProperties,
                string messageTemplate,
                params object[] propertyValues)
            {
                Entries.Add(customProperties.ToDictionary(p => p.Key, p => p.Value));
            }

            public void Log(
                LogType logType,
                IEnumerable<string> tags,
                IEnumerable<KeyValuePair<string, string>> customProperties,
                Exception exception,
                string messageTemplate)
            {
                // The exception overload throws, so the test fails if the performance log reports
                // an exception.
                throw new NotSupportedException();
            }
        }

        [Fact]
        public void LogsStartAndEndWithSameGroupId()
        {
            var logger = new RecordingLogger();
            // The constructor logs at once, which is why one entry exists before the block ends.
            using (var log = new PerformanceLog(logger, LogType.Debug, null, null, "Section {Name}", "x"))
            {
                Assert.Single(logger.Entries);
                log.AddCustomProperties(new[] { new KeyValuePair<string, string>("Items", "3") });
            }

            Assert.Equal(2, logger.Entries.Count);
            var start = logger.Entries[0];
            var end = logger.Entries[1];
            // The start entry holds only the group id; custom properties are added later and
            // appear only at the end.
            Assert.Equal(new[] { "PerformanceGroupId" }, start.Keys);
            // The shared id ties the start and end entries of one section together.
            Assert.Equal(start["PerformanceGroupId"], end["PerformanceGroupId"]);
            Assert.Equal("3", end["Items"]);
            Assert.True(TimeSpan.TryParse(end["Duration"], out _));
        }
    }
}
