// Stand-in for the PCLCrypto package: opening a symmetric algorithm and making its keys.
using System;

namespace PCLCrypto
{
    /// <summary>
    /// Opens symmetric algorithms.
    /// </summary>
    public interface ISymmetricKeyAlgorithmProviderFactory
    {
        /// <summary>
        /// The provider for the algorithm.
        /// </summary>
        ISymmetricKeyAlgorithmProvider OpenAlgorithm(SymmetricAlgorithm algorithm);
    }

    /// <summary>
    /// One symmetric algorithm; makes its keys.
    /// </summary>
    public interface ISymmetricKeyAlgorithmProvider
    {
        /// <summary>
        /// A key from the key material (16, 24 or 32 bytes for AES).
        /// </summary>
        ICryptographicKey CreateSymmetricKey(byte[] keyMaterial);
    }

    internal class SymmetricKeyAlgorithmProviderFactory : ISymmetricKeyAlgorithmProviderFactory
    {
        public ISymmetricKeyAlgorithmProvider OpenAlgorithm(SymmetricAlgorithm algorithm)
        {
            if (algorithm != SymmetricAlgorithm.AesEcbPkcs7)
                throw new NotSupportedException($"Algorithm {algorithm} is not supported.");
            return new SymmetricKeyAlgorithmProvider(algorithm);
        }
    }

    internal class SymmetricKeyAlgorithmProvider : ISymmetricKeyAlgorithmProvider
    {
        private readonly SymmetricAlgorithm _algorithm;

        public SymmetricKeyAlgorithmProvider(SymmetricAlgorithm algorithm)
        {
            _algorithm = algorithm;
        }

        public ICryptographicKey CreateSymmetricKey(byte[] keyMaterial)
        {
            if (keyMaterial == null)
                throw new ArgumentNullException(nameof(keyMaterial));
            if (keyMaterial.Length != 16 && keyMaterial.Length != 24 && keyMaterial.Length != 32)
                throw new ArgumentException("AES keys are 16, 24 or 32 bytes long.", nameof(keyMaterial));
            return new SymmetricCryptographicKey(_algorithm, (byte[])keyMaterial.Clone());
        }
    }

    internal class SymmetricCryptographicKey : ICryptographicKey
    {
        public SymmetricCryptographicKey(SymmetricAlgorithm algorithm, byte[] keyMaterial)
        {
            Algorithm = algorithm;
            KeyMaterial = keyMaterial;
        }

        public SymmetricAlgorithm Algorithm { get; }

        public byte[] KeyMaterial { get; }
    }
}
