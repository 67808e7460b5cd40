namespace EvroRa.Services
{
    /// <summary>
    /// The platform's analytics service.
    /// </summary>
    public interface IAdobeAnalyticsService
    {
        void TrackAction(string action, string elementType, string elementName);
        void TrackState(string state, string elementType, string elementName);
    }
}
