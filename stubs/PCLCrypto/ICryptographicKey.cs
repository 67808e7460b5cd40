// Stand-in for the PCLCrypto package: a key made by a symmetric algorithm provider.
namespace PCLCrypto
{
    /// <summary>
    /// A key for the cryptographic engine; made by ISymmetricKeyAlgorithmProvider.CreateSymmetricKey.
    /// </summary>
    public interface ICryptographicKey
    {
    }
}
