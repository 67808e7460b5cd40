// Stand-in for the PCLCrypto package: the static entry points the app uses.
namespace PCLCrypto
{
    /// <summary>
    /// Symmetric algorithms and the engine that runs them.
    /// </summary>
    public static class WinRTCrypto
    {
        /// <summary>
        /// Opens symmetric algorithms.
        /// </summary>
        public static ISymmetricKeyAlgorithmProviderFactory SymmetricKeyAlgorithmProvider { get; } =
            new SymmetricKeyAlgorithmProviderFactory();

        /// <summary>
        /// Encrypts and decrypts with a key.
        /// </summary>
        public static ICryptographicEngine CryptographicEngine { get; } = new CryptographicEngine();
    }

    /// <summary>
    /// Key derivation.
    /// </summary>
    public static class NetFxCrypto
    {
        /// <summary>
        /// Derives key bytes from a password (PBKDF2).
        /// </summary>
        public static IDeriveBytes DeriveBytes { get; } = new DeriveBytes();
    }
}
