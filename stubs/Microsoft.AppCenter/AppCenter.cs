// Stand-in for the Microsoft.AppCenter package: starting the telemetry service. Nothing is sent
// anywhere; the services record what they are given in memory.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Microsoft.AppCenter
{
    /// <summary>
    /// Starts the telemetry services and names the user their records belong to.
    /// </summary>
    public static class AppCenter
    {
        private static readonly object _gate = new object();
        private static readonly List<Type> _startedServices = new List<Type>();

        /// <summary>
        /// The app secret given to Start, or null before it.
        /// </summary>
        public static string AppSecret { get; private set; }

        /// <summary>
        /// The user id given to SetUserId; added to each record made after it.
        /// </summary>
        public static string UserId { get; private set; }

        /// <summary>
        /// The services passed to Start (typeof(Analytics), typeof(Crashes)).
        /// </summary>
        public static IReadOnlyList<Type> StartedServices
        {
            get
            {
                lock (_gate)
                {
                    return _startedServices.ToArray();
                }
            }
        }

        /// <summary>
        /// Starts the given services with the app secret.
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
            services = services ?? new Type[0];
            lock (_gate)
            {
                AppSecret = appSecret;
                foreach (var service in services)
                {
                    if (service != null && !_startedServices.Contains(service))
                        _startedServices.Add(service);
                }
            }

            Trace.WriteLine($"AppCenter: started {string.Join(", ", services.Select(s => s?.Name))}");
        }

        /// <summary>
        /// Names the user that later records belong to.
        /// </summary>
        public static void SetUserId(string userId)
        {
            UserId = userId;
            Trace.WriteLine($"AppCenter: user id {userId}");
        }
    }
}
