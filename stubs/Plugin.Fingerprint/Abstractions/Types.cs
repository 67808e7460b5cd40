// Stand-in for Plugin.Fingerprint.Abstractions: what the biometric sensor offers, the prompt's
// texts and the outcome of a prompt.
namespace Plugin.Fingerprint.Abstractions
{
    /// <summary>Whether biometric sign-in can be used on this phone.</summary>
    public enum FingerprintAvailability
    {
        /// <summary>A sensor is there and a finger (or face) is enrolled.</summary>
        Available,
        /// <summary>The phone has no biometric sensor.</summary>
        NoSensor,
        /// <summary>A sensor is there but nothing is enrolled.</summary>
        NoFingerprint,
        /// <summary>The user refused the app the use of the sensor.</summary>
        Denied,
        /// <summary>The availability could not be told.</summary>
        Unknown,
    }

    /// <summary>The kind of biometric sensor.</summary>
    public enum AuthenticationType
    {
        /// <summary>No sensor.</summary>
        None,
        /// <summary>A fingerprint sensor.</summary>
        Fingerprint,
        /// <summary>Face recognition.</summary>
        Face,
    }

    /// <summary>How a biometric prompt ended.</summary>
    public enum FingerprintAuthenticationResultStatus
    {
        /// <summary>Not known.</summary>
        Unknown,
        /// <summary>The user was recognised.</summary>
        Succeeded,
        /// <summary>The user was not recognised.</summary>
        Failed,
        /// <summary>The user cancelled the prompt (or the app did).</summary>
        Canceled,
        /// <summary>No prompt could be shown: see <see cref="FingerprintAvailability"/>.</summary>
        NotAvailable,
    }

    /// <summary>The texts of a biometric prompt.</summary>
    public class AuthenticationRequestConfiguration
    {
        /// <summary>A prompt with this title and reason.</summary>
        public AuthenticationRequestConfiguration(string title, string reason)
        {
            Title = title;
            Reason = reason;
        }

        /// <summary>The prompt's title.</summary>
        public string Title { get; }

        /// <summary>Why the app asks, shown under the title.</summary>
        public string Reason { get; }

        /// <summary>The prompt's cancel button.</summary>
        public string CancelTitle { get; set; } = "Cancel";
    }

    /// <summary>How a biometric prompt ended.</summary>
    public class FingerprintAuthenticationResult
    {
        /// <summary>True when the user was recognised.</summary>
        public bool Authenticated => Status == FingerprintAuthenticationResultStatus.Succeeded;

        /// <summary>How the prompt ended.</summary>
        public FingerprintAuthenticationResultStatus Status { get; set; }

        /// <summary>Why it failed; null on success.</summary>
        public string ErrorMessage { get; set; }
    }
}
