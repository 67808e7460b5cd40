// Stand-in for Plugin.Fingerprint's CrossFingerprint.Current: the phone's biometric sensor, set up
// by the phone (stubs/Phone) through Availability and SensorType; each prompt is a pending
// FingerprintRequest.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint
{
    /// <summary>
    /// Entry point: <see cref="Current"/> for the app; <see cref="Availability"/>,
    /// <see cref="SensorType"/>, <see cref="Pending"/> and <see cref="RequestAdded"/> for the phone.
    /// </summary>
    public static class CrossFingerprint
    {
        static readonly object Gate = new object();
        static readonly List<FingerprintRequest> PendingList = new List<FingerprintRequest>();

        /// <summary>The phone's biometric sensor.</summary>
        public static IFingerprint Current { get; } = new PhoneFingerprint();

        /// <summary>The phone's setting: whether it has a sensor with an enrolled finger (default Available).</summary>
        public static FingerprintAvailability Availability { get; set; } = FingerprintAvailability.Available;

        /// <summary>The phone's setting: the kind of sensor it has (default Fingerprint).</summary>
        public static AuthenticationType SensorType { get; set; } = AuthenticationType.Fingerprint;

        /// <summary>Biometric prompts open now, oldest first.</summary>
        public static IReadOnlyList<FingerprintRequest> Pending
        {
            get { lock (Gate) return PendingList.ToArray(); }
        }

        /// <summary>Raised (on the caller's thread) when the app opens a biometric prompt.</summary>
        public static event EventHandler<FingerprintRequest> RequestAdded;

        internal static void Remove(FingerprintRequest request)
        {
            lock (Gate) PendingList.Remove(request);
        }

        sealed class PhoneFingerprint : IFingerprint
        {
            public Task<FingerprintAvailability> GetAvailabilityAsync(bool allowAlternativeAuthentication = false)
                => System.Threading.Tasks.Task.FromResult(SensorType == AuthenticationType.None ? FingerprintAvailability.NoSensor : Availability);

            public async Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false)
                => await GetAvailabilityAsync(allowAlternativeAuthentication) == FingerprintAvailability.Available;

            public Task<AuthenticationType> GetAuthenticationTypeAsync()
                => System.Threading.Tasks.Task.FromResult(Availability == FingerprintAvailability.NoSensor ? AuthenticationType.None : SensorType);

            public async Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig, CancellationToken cancellationToken = default)
            {
                if (authRequestConfig == null) throw new ArgumentNullException(nameof(authRequestConfig));

                var availability = await GetAvailabilityAsync();
                if (availability != FingerprintAvailability.Available)
                {
                    return new FingerprintAuthenticationResult
                    {
                        Status = FingerprintAuthenticationResultStatus.NotAvailable,
                        ErrorMessage = "Biometric sign-in is not available: " + availability + ".",
                    };
                }

                cancellationToken.ThrowIfCancellationRequested();
                var request = new FingerprintRequest(authRequestConfig, SensorType);
                lock (Gate) PendingList.Add(request);
                RequestAdded?.Invoke(null, request);

                using (cancellationToken.Register(() => request.Abort(cancellationToken)))
                {
                    return await request.Task;
                }
            }
        }
    }
}
