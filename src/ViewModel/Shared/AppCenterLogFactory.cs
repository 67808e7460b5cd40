/*
 * Sends log calls to App Center. Message overloads become Analytics events and exception overloads
 * become Crashes errors, whatever the level. Only the Debug overloads forward metadata; Info and
 * Error send just the message or exception.
 */
using EvroRa.Logging;
using Microsoft.AppCenter.Analytics;
using System.Collections.Generic;

namespace EvroRa.ViewModel.Shared
{
    public class AppCenterLogFactory : ILogger
    {
        public AppCenterLogFactory() { }

        public void Debug(string message, Dictionary<string, string> metaData = null)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent(message, metaData);
        }

        public void Debug(System.Exception exc, Dictionary<string, string> metaData = null)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(exc, metaData);
        }

        public void Info(string message)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent(message);
        }

        public void Info(System.Exception exc)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(exc);
        }

        /// <summary>
        /// An error message is still recorded as an ordinary analytics event, not as a crash error.
        /// </summary>
        public void Error(string message)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent(message);
        }

        public void Error(System.Exception exc)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(exc);
        }
    }
}
