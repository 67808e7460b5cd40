// Stand-in for Acr.UserDialogs' entry point (UserDialogs.Instance / IUserDialogs): each call opens
// a DialogRequest that stays pending for the phone (stubs/Phone) to show and answer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    /// <summary>The phone's dialogs.</summary>
    public interface IUserDialogs
    {
        /// <summary>Shows an alert; completes when the phone closes it.</summary>
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);

        /// <summary>Shows OK/Cancel; true when the phone presses OK.</summary>
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);

        /// <summary>Shows a list of options; gives the text of the one the phone chooses (the cancel text on cancel).</summary>
        Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons);

        /// <summary>Shows a calendar; gives whether OK was pressed and the date picked.</summary>
        Task<DatePromptResult> DatePromptAsync(DatePromptConfig config, CancellationToken? cancelToken = null);

        /// <summary>Shows the loading indicator until <see cref="HideLoading"/>.</summary>
        void ShowLoading(string title = null);

        /// <summary>Hides the loading indicator.</summary>
        void HideLoading();
    }

    /// <summary>
    /// Entry point: <see cref="Instance"/> for the app; <see cref="Pending"/> and
    /// <see cref="RequestAdded"/> for the phone.
    /// </summary>
    public static class UserDialogs
    {
        static readonly object Gate = new object();
        static readonly List<DialogRequest> PendingList = new List<DialogRequest>();

        /// <summary>The phone's dialogs.</summary>
        public static IUserDialogs Instance { get; } = new PhoneDialogs();

        /// <summary>Dialogs open now, oldest first (the last one is on top).</summary>
        public static IReadOnlyList<DialogRequest> Pending
        {
            get { lock (Gate) return PendingList.ToArray(); }
        }

        /// <summary>Raised (on the caller's thread) when the app opens a dialog.</summary>
        public static event EventHandler<DialogRequest> RequestAdded;

        internal static void Add(DialogRequest request)
        {
            lock (Gate) PendingList.Add(request);
            RequestAdded?.Invoke(null, request);
        }

        internal static void Remove(DialogRequest request)
        {
            lock (Gate) PendingList.Remove(request);
        }

        sealed class PhoneDialogs : IUserDialogs
        {
            public async Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
            {
                var request = new DialogRequest(DialogRequest.AlertKind, title, message, okText ?? AlertConfig.DefaultOkText, null);
                await Open(request, cancelToken);
            }

            public async Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
            {
                var request = new DialogRequest(DialogRequest.ConfirmKind, title, message,
                    okText ?? ConfirmConfig.DefaultOkText, cancelText ?? ConfirmConfig.DefaultCancelText);
                return await Open(request, cancelToken);
            }

            public async Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
            {
                var request = new DialogRequest(DialogRequest.ActionSheetKind, title, null, null,
                    cancel ?? ActionSheetConfig.DefaultCancelText, destructive, buttons);
                await Open(request, cancelToken);
                return request.Chosen;
            }

            public async Task<DatePromptResult> DatePromptAsync(DatePromptConfig config, CancellationToken? cancelToken = null)
            {
                if (config == null) throw new ArgumentNullException(nameof(config));
                var request = new DialogRequest(DialogRequest.DateKind, config.Title, null,
                    config.OkText ?? DatePromptConfig.DefaultOkText, config.CancelText ?? DatePromptConfig.DefaultCancelText,
                    minimumDate: config.MinimumDate, maximumDate: config.MaximumDate, selectedDate: config.SelectedDate);
                var ok = await Open(request, cancelToken);
                return new DatePromptResult(ok, request.SelectedDate);
            }

            public void ShowLoading(string title = null)
            {
                HideLoading();
                Add(new DialogRequest(DialogRequest.LoadingKind, title, null, null, null));
            }

            public void HideLoading()
            {
                foreach (var loading in Pending.Where(r => r.Kind == DialogRequest.LoadingKind))
                {
                    loading.Close();
                }
            }

            static Task<bool> Open(DialogRequest request, CancellationToken? cancelToken)
            {
                var token = cancelToken ?? CancellationToken.None;
                if (token.IsCancellationRequested)
                {
                    return Task.FromCanceled<bool>(token);
                }

                Add(request);
                if (token.CanBeCanceled)
                {
                    var registration = token.Register(() => request.Abort(token));
                    request.Completion.ContinueWith(_ => registration.Dispose(), TaskScheduler.Default);
                }

                return request.Completion;
            }
        }
    }
}
