// Stand-in for the Microsoft.AppCenter package (Analytics): events are kept in memory and
// written to the trace, not sent anywhere.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Microsoft.AppCenter.Analytics
{
    /// <summary>
    /// Records the app's events.
    /// </summary>
    public static class Analytics
    {
        private static readonly object _gate = new object();
        private static readonly List<TrackedEvent> _trackedEvents = new List<TrackedEvent>();

        /// <summary>
        /// Every event tracked so far, oldest first.
        /// </summary>
        public static IReadOnlyList<TrackedEvent> TrackedEvents
        {
            get
            {
                lock (_gate)
                {
                    return _trackedEvents.ToArray();
                }
            }
        }

        /// <summary>
        /// Records an event with optional properties.
        /// </summary>
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            var trackedEvent = new TrackedEvent(name, properties, AppCenter.UserId);
            lock (_gate)
            {
                _trackedEvents.Add(trackedEvent);
            }

            Trace.WriteLine($"AppCenter event: {trackedEvent}");
        }
    }

    /// <summary>
    /// One event given to Analytics.TrackEvent.
    /// </summary>
    public class TrackedEvent
    {
        public TrackedEvent(string name, IDictionary<string, string> properties, string userId)
        {
            Name = name;
            Properties = properties == null
                ? new Dictionary<string, string>()
                : new Dictionary<string, string>(properties);
            UserId = userId;
            Time = DateTimeOffset.Now;
        }

        public string Name { get; }

        public IReadOnlyDictionary<string, string> Properties { get; }

        public string UserId { get; }

        public DateTimeOffset Time { get; }

        public override string ToString()
        {
            var properties = string.Join(", ", Properties.Select(p => $"{p.Key}={p.Value}"));
            return properties.Length == 0 ? Name : $"{Name} ({properties})";
        }
    }
}
