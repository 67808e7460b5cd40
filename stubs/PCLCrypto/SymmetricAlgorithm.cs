// Stand-in for the PCLCrypto package: the symmetric algorithms the app opens.
namespace PCLCrypto
{
    /// <summary>
    /// A symmetric cipher with its mode and padding.
    /// </summary>
    public enum SymmetricAlgorithm
    {
        /// <summary>
        /// AES in ECB mode with PKCS7 padding.
        /// </summary>
        AesEcbPkcs7,
    }
}
