// Stand-in for Plugin.Messaging's email types (IEmailMessage, EmailMessageBuilder, IEmailTask,
// IMessaging): the email the app composes for the phone's mail app.
using System;
using System.Collections.Generic;

namespace Plugin.Messaging
{
    /// <summary>An email composed by the app.</summary>
    public interface IEmailMessage
    {
        /// <summary>The recipients.</summary>
        IReadOnlyList<string> To { get; }

        /// <summary>The subject line.</summary>
        string Subject { get; }

        /// <summary>The body.</summary>
        string Message { get; }
    }

    /// <summary>Builds an <see cref="IEmailMessage"/>.</summary>
    public class EmailMessageBuilder
    {
        readonly List<string> _to = new List<string>();
        string _subject = string.Empty;
        string _body = string.Empty;

        /// <summary>Adds a recipient.</summary>
        public EmailMessageBuilder To(string to)
        {
            if (!string.IsNullOrWhiteSpace(to))
            {
                _to.Add(to.Trim());
            }

            return this;
        }

        /// <summary>Sets the subject line.</summary>
        public EmailMessageBuilder Subject(string subject)
        {
            _subject = subject ?? string.Empty;
            return this;
        }

        /// <summary>Sets the body.</summary>
        public EmailMessageBuilder Body(string body)
        {
            _body = body ?? string.Empty;
            return this;
        }

        /// <summary>The email built so far.</summary>
        public IEmailMessage Build() => new EmailMessage(_to.ToArray(), _subject, _body);

        sealed class EmailMessage : IEmailMessage
        {
            public EmailMessage(IReadOnlyList<string> to, string subject, string message)
            {
                To = to;
                Subject = subject;
                Message = message;
            }

            public IReadOnlyList<string> To { get; }
            public string Subject { get; }
            public string Message { get; }

            public override string ToString() => $"To: {string.Join(", ", To)}; Subject: {Subject}";
        }
    }

    /// <summary>The phone's mail app.</summary>
    public interface IEmailTask
    {
        /// <summary>Whether the phone can send email.</summary>
        bool CanSendEmail { get; }

        /// <summary>Opens the mail app's composer with this email.</summary>
        void SendEmail(IEmailMessage email);
    }

    /// <summary>The phone's messaging apps.</summary>
    public interface IMessaging
    {
        /// <summary>The mail app.</summary>
        IEmailTask EmailMessenger { get; }
    }
}
