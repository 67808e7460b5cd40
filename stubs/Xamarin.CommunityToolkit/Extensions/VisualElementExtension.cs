// Stand-in for Xamarin.CommunityToolkit's VisualElementExtension.DisplaySnackBarAsync: the snackbar
// is recorded for the phone (stubs/Phone) to show and completes after its Duration or when dismissed.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Extensions
{
    /// <summary>
    /// Snackbars: <see cref="DisplaySnackBarAsync"/> for the app; <see cref="Pending"/> and
    /// <see cref="RequestAdded"/> for the phone.
    /// </summary>
    public static class VisualElementExtension
    {
        static readonly object Gate = new object();
        static readonly List<SnackBarRequest> PendingList = new List<SnackBarRequest>();

        /// <summary>Snackbars shown now, oldest first.</summary>
        public static IReadOnlyList<SnackBarRequest> Pending
        {
            get { lock (Gate) return PendingList.ToArray(); }
        }

        /// <summary>Raised (on the caller's thread) when the app shows a snackbar.</summary>
        public static event EventHandler<SnackBarRequest> RequestAdded;

        /// <summary>
        /// Shows a snackbar over this element's screen; completes (false: no action tapped) when
        /// its Duration has passed or the user dismisses it.
        /// </summary>
        public static Task<bool> DisplaySnackBarAsync(this VisualElement visualElement, SnackBarOptions snackBarOptions)
        {
            if (snackBarOptions == null) throw new ArgumentNullException(nameof(snackBarOptions));

            var request = new SnackBarRequest(snackBarOptions);
            lock (Gate) PendingList.Add(request);
            RequestAdded?.Invoke(null, request);

            var duration = snackBarOptions.Duration > TimeSpan.Zero ? snackBarOptions.Duration : TimeSpan.Zero;
            Task.Delay(duration).ContinueWith(_ => request.Close(), TaskScheduler.Default);
            return request.Task;
        }

        internal static void Remove(SnackBarRequest request)
        {
            lock (Gate) PendingList.Remove(request);
        }
    }
}
