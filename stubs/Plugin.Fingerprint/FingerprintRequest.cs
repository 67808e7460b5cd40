// Stand-in for the phone's biometric prompt (Plugin.Fingerprint's AuthenticateAsync): the prompt
// stays pending until the phone (stubs/Phone) answers `touch yes|no` or cancels it.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint
{
    /// <summary>
    /// One biometric prompt the phone must show: its title, reason and cancel button, and the task
    /// the app awaits. It sits in <see cref="CrossFingerprint.Pending"/> until answered.
    /// </summary>
    public sealed class FingerprintRequest
    {
        /// <summary>The kind of this request.</summary>
        public const string FingerprintKind = "fingerprint";

        readonly TaskCompletionSource<FingerprintAuthenticationResult> _tcs =
            new TaskCompletionSource<FingerprintAuthenticationResult>(TaskCreationOptions.RunContinuationsAsynchronously);

        internal FingerprintRequest(AuthenticationRequestConfiguration config, AuthenticationType sensor)
        {
            Title = config.Title;
            Message = config.Reason;
            CancelText = config.CancelTitle;
            Sensor = sensor;
            Options = new[] { CancelText };
        }

        /// <summary>Always "fingerprint".</summary>
        public string Kind => FingerprintKind;

        /// <summary>The prompt's title.</summary>
        public string Title { get; }

        /// <summary>Why the app asks.</summary>
        public string Message { get; }

        /// <summary>The prompt's cancel button.</summary>
        public string CancelText { get; }

        /// <summary>The buttons shown: the cancel button.</summary>
        public IReadOnlyList<string> Options { get; }

        /// <summary>The sensor the prompt asks for (fingerprint or face).</summary>
        public AuthenticationType Sensor { get; }

        /// <summary>True once answered.</summary>
        public bool IsAnswered => _tcs.Task.IsCompleted;

        /// <summary>The outcome the app gets, once answered.</summary>
        public Task<FingerprintAuthenticationResult> Task => _tcs.Task;

        /// <summary>The user touched the sensor: recognised (true) or not (false).</summary>
        public void Answer(bool recognised)
        {
            Complete(recognised
                ? new FingerprintAuthenticationResult { Status = FingerprintAuthenticationResultStatus.Succeeded }
                : new FingerprintAuthenticationResult { Status = FingerprintAuthenticationResultStatus.Failed, ErrorMessage = "Not recognised." });
        }

        /// <summary>Presses the prompt's button with this text (its cancel button).</summary>
        /// <exception cref="ArgumentException">The prompt has no such button.</exception>
        public void Answer(string optionText)
        {
            if (!string.Equals(optionText?.Trim(), CancelText?.Trim(), StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException($"The biometric prompt has no option \"{optionText}\"; its only button is {CancelText}.", nameof(optionText));
            }

            Cancel();
        }

        /// <summary>The user cancelled the prompt.</summary>
        public void Cancel()
        {
            Complete(new FingerprintAuthenticationResult { Status = FingerprintAuthenticationResultStatus.Canceled, ErrorMessage = "Cancelled by the user." });
        }

        /// <inheritdoc />
        public override string ToString() => $"{Kind}: {Title} {Message} [{CancelText}]";

        internal void Abort(CancellationToken token)
        {
            CrossFingerprint.Remove(this);
            _tcs.TrySetCanceled(token);
        }

        void Complete(FingerprintAuthenticationResult result)
        {
            if (IsAnswered)
            {
                throw new InvalidOperationException("This biometric prompt is already closed.");
            }

            CrossFingerprint.Remove(this);
            if (!_tcs.TrySetResult(result))
            {
                throw new InvalidOperationException("This biometric prompt is already closed.");
            }
        }
    }
}
