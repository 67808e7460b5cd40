using EvroRa.Logging;
using Microsoft.AppCenter.Analytics;
using System.Collections.Generic;

namespace EvroRa.ViewModel.Shared
{
    /// <summary>
    /// An ILogger that sends each Debug message to App Center Analytics as an event name with
    /// optional properties.
    /// </summary>
    public class AppCenterLogFactory : ILogger
    {
        public AppCenterLogFactory() { }

        public void Debug(string message, Dictionary<string, string> metaData = null)
        {
            Analytics.TrackEvent(message, metaData);
        }
    }
}
