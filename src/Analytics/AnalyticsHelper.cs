using System.Collections.Generic;

namespace EvroRa.Analytics
{
    /// <summary>
    /// Records what the user sees and does as App Center Analytics events. The event name says
    /// what happened ("PageView: Home", "UserTapped: LogIn", "SystemAction: LoggedOut"); the
    /// properties say where.
    /// </summary>
    public static class AnalyticsHelper
    {
        /// <summary>
        /// The user opened a page.
        /// </summary>
        public static void Track(PageName page)
        {
            TrackEvent($"PageView: {page}", new Dictionary<string, string>
            {
                { "Page", page.ToString() }
            });
        }

        /// <summary>
        /// The user opened a page, coming from another one.
        /// </summary>
        public static void Track(PageName page, PageName previousPage)
        {
            TrackEvent($"PageView: {page}", new Dictionary<string, string>
            {
                { "Page", page.ToString() },
                { "PreviousPage", previousPage.ToString() }
            });
        }

        /// <summary>
        /// The user tapped something on a page.
        /// </summary>
        public static void Track(UserTapped tapped, PageName page)
        {
            TrackEvent($"UserTapped: {tapped}", new Dictionary<string, string>
            {
                { "Page", page.ToString() }
            });
        }

        /// <summary>
        /// The app did something on its own while the page was showing.
        /// </summary>
        public static void Track(SystemAction action, PageName page)
        {
            TrackEvent($"SystemAction: {action}", new Dictionary<string, string>
            {
                { "Page", page.ToString() }
            });
        }

        /// <summary>
        /// The app did something on its own, for a reason (e.g. a logout after the session
        /// expired).
        /// </summary>
        public static void Track(SystemAction action, PageName page, Reason reason)
        {
            TrackEvent($"SystemAction: {action}", new Dictionary<string, string>
            {
                { "Page", page.ToString() },
                { "Reason", reason.ToString() }
            });
        }

        private static void TrackEvent(string name, Dictionary<string, string> properties)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent(name, properties);
        }
    }
}
