// Stand-in for Plugin.Fingerprint's IFingerprint: asks the phone's biometric sensor.
using System.Threading;
using System.Threading.Tasks;

namespace Plugin.Fingerprint.Abstractions
{
    /// <summary>The phone's biometric sensor.</summary>
    public interface IFingerprint
    {
        /// <summary>Whether biometric sign-in can be used now.</summary>
        Task<FingerprintAvailability> GetAvailabilityAsync(bool allowAlternativeAuthentication = false);

        /// <summary>True when <see cref="GetAvailabilityAsync"/> gives Available.</summary>
        Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false);

        /// <summary>The kind of sensor: None when there is none.</summary>
        Task<AuthenticationType> GetAuthenticationTypeAsync();

        /// <summary>Shows the biometric prompt; completes when the user touches the sensor or cancels.</summary>
        Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig, CancellationToken cancellationToken = default);
    }
}
