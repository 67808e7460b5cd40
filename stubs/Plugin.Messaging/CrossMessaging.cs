// Stand-in for Plugin.Messaging's CrossMessaging.Current: the phone's mail app. SendEmail opens a
// composer that stays pending for the phone (stubs/Phone) to show, then send or discard.
using System;
using System.Collections.Generic;

namespace Plugin.Messaging
{
    /// <summary>
    /// Entry point: <see cref="Current"/> for the app; <see cref="Pending"/>,
    /// <see cref="RequestAdded"/> and <see cref="Sent"/> for the phone.
    /// </summary>
    public static class CrossMessaging
    {
        static readonly object Gate = new object();
        static readonly List<EmailRequest> PendingList = new List<EmailRequest>();
        static readonly List<IEmailMessage> SentList = new List<IEmailMessage>();

        /// <summary>The phone's messaging apps.</summary>
        public static IMessaging Current { get; } = new PhoneMessaging();

        /// <summary>Mail composers open now, oldest first.</summary>
        public static IReadOnlyList<EmailRequest> Pending
        {
            get { lock (Gate) return PendingList.ToArray(); }
        }

        /// <summary>Emails the user sent, oldest first.</summary>
        public static IReadOnlyList<IEmailMessage> Sent
        {
            get { lock (Gate) return SentList.ToArray(); }
        }

        /// <summary>Raised (on the caller's thread) when the app opens the mail composer.</summary>
        public static event EventHandler<EmailRequest> RequestAdded;

        internal static void Close(EmailRequest request, bool send)
        {
            lock (Gate)
            {
                PendingList.Remove(request);
                if (send)
                {
                    SentList.Add(request.Email);
                }
            }
        }

        sealed class PhoneMessaging : IMessaging
        {
            public IEmailTask EmailMessenger { get; } = new PhoneEmail();
        }

        sealed class PhoneEmail : IEmailTask
        {
            public bool CanSendEmail => true;

            public void SendEmail(IEmailMessage email)
            {
                if (email == null) throw new ArgumentNullException(nameof(email));
                var request = new EmailRequest(email);
                lock (Gate) PendingList.Add(request);
                RequestAdded?.Invoke(null, request);
            }
        }
    }
}
