// Stand-in for the phone's mail composer (Plugin.Messaging's SendEmail): the composed email stays
// pending until the phone (stubs/Phone) sends or discards it.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Plugin.Messaging
{
    /// <summary>
    /// The mail composer opened with an email the app composed: the phone shows it and the user
    /// sends it (<see cref="Answer(bool)"/> true, or the Send button) or discards it
    /// (<see cref="Cancel"/>). It sits in <see cref="CrossMessaging.Pending"/> until then; sent
    /// emails go to <see cref="CrossMessaging.Sent"/>.
    /// </summary>
    public sealed class EmailRequest
    {
        /// <summary>The kind of this request.</summary>
        public const string EmailKind = "email";

        /// <summary>The composer's send button.</summary>
        public const string SendText = "Send";

        /// <summary>The composer's discard button.</summary>
        public const string DiscardText = "Discard";

        readonly TaskCompletionSource<bool> _tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        internal EmailRequest(IEmailMessage email)
        {
            Email = email;
        }

        /// <summary>Always "email".</summary>
        public string Kind => EmailKind;

        /// <summary>The subject line.</summary>
        public string Title => Email.Subject;

        /// <summary>The body.</summary>
        public string Message => Email.Message;

        /// <summary>The recipients.</summary>
        public IReadOnlyList<string> To => Email.To;

        /// <summary>The email as the app composed it.</summary>
        public IEmailMessage Email { get; }

        /// <summary>The composer's buttons: Send, Discard.</summary>
        public IReadOnlyList<string> Options { get; } = new[] { SendText, DiscardText };

        /// <summary>True once sent or discarded.</summary>
        public bool IsAnswered => _tcs.Task.IsCompleted;

        /// <summary>Completes when the composer closes: true when the email was sent.</summary>
        public Task<bool> Task => _tcs.Task;

        /// <summary>Sends the email (true) or discards it (false).</summary>
        public void Answer(bool send)
        {
            if (IsAnswered)
            {
                throw new InvalidOperationException("This email is already closed.");
            }

            CrossMessaging.Close(this, send);
            _tcs.TrySetResult(send);
        }

        /// <summary>Presses Send or Discard.</summary>
        /// <exception cref="ArgumentException">Neither button has this text.</exception>
        public void Answer(string optionText)
        {
            var text = optionText?.Trim();
            if (string.Equals(text, SendText, StringComparison.OrdinalIgnoreCase)) Answer(true);
            else if (string.Equals(text, DiscardText, StringComparison.OrdinalIgnoreCase)) Answer(false);
            else throw new ArgumentException($"The mail composer has no option \"{optionText}\"; its options are {SendText}, {DiscardText}.", nameof(optionText));
        }

        /// <summary>Discards the email.</summary>
        public void Cancel() => Answer(false);

        /// <inheritdoc />
        public override string ToString() => $"{Kind}: to {string.Join(", ", To)}: {Title}";
    }
}
