// Stand-in for the Microsoft.AppCenter package (Crashes): errors are kept in memory and written
// to the trace, not sent anywhere.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Microsoft.AppCenter.Crashes
{
    /// <summary>
    /// Records the errors the app reports.
    /// </summary>
    public static class Crashes
    {
        private static readonly object _gate = new object();
        private static readonly List<TrackedError> _trackedErrors = new List<TrackedError>();

        /// <summary>
        /// Every error tracked so far, oldest first.
        /// </summary>
        public static IReadOnlyList<TrackedError> TrackedErrors
        {
            get
            {
                lock (_gate)
                {
                    return _trackedErrors.ToArray();
                }
            }
        }

        /// <summary>
        /// Records a handled error with optional properties.
        /// </summary>
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            if (exception == null)
                throw new ArgumentNullException(nameof(exception));

            var trackedError = new TrackedError(exception, properties, AppCenter.UserId);
            lock (_gate)
            {
                _trackedErrors.Add(trackedError);
            }

            Trace.WriteLine($"AppCenter error: {trackedError}");
        }
    }

    /// <summary>
    /// One error given to Crashes.TrackError.
    /// </summary>
    public class TrackedError
    {
        public TrackedError(Exception exception, IDictionary<string, string> properties, string userId)
        {
            Exception = exception;
            Properties = properties == null
                ? new Dictionary<string, string>()
                : new Dictionary<string, string>(properties);
            UserId = userId;
            Time = DateTimeOffset.Now;
        }

        public Exception Exception { get; }

        public IReadOnlyDictionary<string, string> Properties { get; }

        public string UserId { get; }

        public DateTimeOffset Time { get; }

        public override string ToString()
        {
            var properties = string.Join(", ", Properties.Select(p => $"{p.Key}={p.Value}"));
            var text = $"{Exception.GetType().Name}: {Exception.Message}";
            return properties.Length == 0 ? text : $"{text} ({properties})";
        }
    }
}
