using System;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;

namespace EvroRa.Common
{
    /// <summary>
    /// Runs work whose failure must not take the app down: an exception is reported to App Center
    /// Crashes and goes no further.
    /// </summary>
    public static class RunSafe
    {
        /// <summary>
        /// Runs the action; an exception it throws is reported and swallowed.
        /// </summary>
        public static void SafeInvoke(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Runs and awaits the work; an exception it throws is reported and swallowed.
        /// </summary>
        public static async Task SafeInvoke(Func<Task> action)
        {
            try
            {
                await action();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
