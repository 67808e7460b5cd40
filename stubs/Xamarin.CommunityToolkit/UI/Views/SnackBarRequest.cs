// Stand-in for the phone's snackbar (Xamarin.CommunityToolkit's DisplaySnackBarAsync): shown by the
// phone (stubs/Phone) until its Duration passes or the user dismisses it.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views.Options;

namespace Xamarin.CommunityToolkit.UI.Views
{
    /// <summary>
    /// A snackbar the phone shows at the bottom of the screen. It sits in
    /// <see cref="VisualElementExtension.Pending"/> until its <see cref="Duration"/> has passed
    /// or the phone dismisses it (<see cref="Cancel"/>).
    /// </summary>
    public sealed class SnackBarRequest
    {
        /// <summary>The kind of this request.</summary>
        public const string SnackBarKind = "snackbar";

        readonly TaskCompletionSource<bool> _tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        internal SnackBarRequest(SnackBarOptions options)
        {
            Options = options;
            Message = options.MessageOptions?.Message;
            Duration = options.Duration;
        }

        /// <summary>Always "snackbar".</summary>
        public string Kind => SnackBarKind;

        /// <summary>No title.</summary>
        public string Title => null;

        /// <summary>The text shown.</summary>
        public string Message { get; }

        /// <summary>How long it stays.</summary>
        public TimeSpan Duration { get; }

        /// <summary>The options as the app gave them (colours, corner radius).</summary>
        public SnackBarOptions Options { get; }

        /// <summary>True once it has gone.</summary>
        public bool IsAnswered => _tcs.Task.IsCompleted;

        /// <summary>Completes when it goes: false, as no action was tapped.</summary>
        public Task<bool> Task => _tcs.Task;

        /// <summary>The user swipes it away.</summary>
        public void Cancel()
        {
            if (IsAnswered)
            {
                throw new InvalidOperationException("This snackbar has already gone.");
            }

            Close();
        }

        /// <inheritdoc />
        public override string ToString() => $"{Kind}: {Message}";

        internal void Close()
        {
            VisualElementExtension.Remove(this);
            _tcs.TrySetResult(false);
        }
    }
}
