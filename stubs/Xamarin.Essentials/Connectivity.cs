// Stand-in for the Xamarin.Essentials package: the phone's network state, which the stand-in
// phone sets.
using System;

namespace Xamarin.Essentials
{
    /// <summary>
    /// How far the phone's network reaches.
    /// </summary>
    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet,
    }

    /// <summary>
    /// The new network state, given with Connectivity.ConnectivityChanged.
    /// </summary>
    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access)
        {
            NetworkAccess = access;
        }

        public NetworkAccess NetworkAccess { get; }
    }

    /// <summary>
    /// The phone's network state.
    /// </summary>
    public static class Connectivity
    {
        /// <summary>
        /// The current network state; Internet until the phone says otherwise.
        /// </summary>
        public static NetworkAccess NetworkAccess { get; private set; } = NetworkAccess.Internet;

        /// <summary>
        /// Raised when the network state changes.
        /// </summary>
        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        /// <summary>
        /// For the stand-in phone and tests: changes the network state and raises
        /// ConnectivityChanged when it differs.
        /// </summary>
        public static void SetNetworkAccess(NetworkAccess access)
        {
            if (NetworkAccess == access)
                return;
            NetworkAccess = access;
            ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(access));
        }
    }
}
