using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

namespace Autodesk.Common.Logging
{
    /// <summary>
    /// Class for recording time a certain section in the application during the duration.
    /// </summary>
    public class PerformanceLog : IPerformanceLog, IDisposable
    {
        private readonly LogType _logType;
        private readonly IEnumerable<string> _tags;
        private readonly string _messageTemplate;
        private readonly object[] _propertyValues;
        private readonly ILogger _logger;

        /// <summary>
        /// Both the start and end entries are logged from this list. Properties added later appear
        /// only in the end entry.
        /// </summary>
        private readonly List<KeyValuePair<string, string>> _customProperties =
            new List<KeyValuePair<string, string>>();

        private readonly Stopwatch _stopWatch = new Stopwatch();

        /// <summary>
        /// The same id is written to the start and end entries, so the two can be paired.
        /// </summary>
        private readonly Guid _id = Guid.NewGuid();

        public PerformanceLog(
            ILogger logger,
            LogType logType,
            IEnumerable<string> tags,
            IEnumerable<KeyValuePair<string, string>> customProperties,
            string messageTemplate,
            params object[] propertyValues)
        {
            // A null logger is not checked here, so the Log call below would throw.
            _logger = logger;
            _logType = logType;
            _tags = tags;
            _messageTemplate = messageTemplate;
            _propertyValues = propertyValues;

            if (customProperties != null)
            {
                _customProperties.AddRange(customProperties);
            }

            // This is added after the caller's properties, so the group id is always the last
            // start property.
            _customProperties.Add(
                new KeyValuePair<string, string>(
                    "PerformanceGroupId",
                    _id.ToString("", CultureInfo.InvariantCulture)));

            // Note: We don't add the duration property at in this log since
            // it may not tell about whether this log was cut short.  If the process
            // crashed or force exits not all performance logs will be completed.
            // The unmatched logs can indicate where the program crashed.
            _logger.Log(_logType, _tags, _customProperties, _messageTemplate, _propertyValues);

            // This must be at the bottom of the constructor.
            _stopWatch.Start();
        }

        /// <summary>
        /// Elapsed keeps advancing until Dispose stops the stopwatch.
        /// </summary>
        protected TimeSpan ElapsedTime => _stopWatch.Elapsed;

        /// <summary>
        /// Subclasses can override this to change how the end entry is written. The default uses
        /// the same log type and tags as the start entry.
        /// </summary>
        protected virtual void LogFinalResult(
            IEnumerable<KeyValuePair<string, string>> customProperties,
            string messageTemplate,
            object[] propertyValues)
        {
            _logger.Log(_logType, _tags, customProperties, messageTemplate, propertyValues);
        }

        /// <summary>
        /// Adds the given properties and values to the the performance log.
        /// These will be logged at the end of the controlled code section.
        /// </summary>
        public void AddCustomProperties(IEnumerable<KeyValuePair<string, string>> customProperties)
        {
            // Null is ignored, so callers can pass optional property sets without checking them.
            if (customProperties != null)
            {
                _customProperties.AddRange(customProperties);
            }
        }

        #region IDisposable implementation

        public void Dispose()
        {
            Dispose(true);
            // The class has no finalizer, but this stops one in a derived class from running after
            // Dispose.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The guard is only for disposing == true. Each call to Dispose adds another Duration and
        /// logs again.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Stopping first keeps the logged duration from including the end logging itself.
                _stopWatch.Stop();

                // The "g" format of a TimeSpan uses the current culture's decimal separator, for
                // example 0:00:01.5 or 0:00:01,5.
                _customProperties.Add(
                    new KeyValuePair<string, string>("Duration", ElapsedTime.ToString("g", CultureInfo.CurrentCulture)));

                // Since Dispose is called when the using block terminates, it's
                // at a stage to make the final log that data was collected in this code section.
                LogFinalResult(_customProperties, _messageTemplate, _propertyValues);
            }
        }

        #endregion
    }
}
