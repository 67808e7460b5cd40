// Stand-in for the PCLCrypto package: encrypting and decrypting with a symmetric key, through
// System.Security.Cryptography.
using System;
using System.Security.Cryptography;

namespace PCLCrypto
{
    /// <summary>
    /// Encrypts and decrypts data with a key.
    /// </summary>
    public interface ICryptographicEngine
    {
        /// <summary>
        /// The data encrypted with the key.
        /// </summary>
        byte[] Encrypt(ICryptographicKey key, byte[] data);

        /// <summary>
        /// The data decrypted with the key.
        /// </summary>
        byte[] Decrypt(ICryptographicKey key, byte[] data);
    }

    internal class CryptographicEngine : ICryptographicEngine
    {
        public byte[] Encrypt(ICryptographicKey key, byte[] data)
        {
            using (var aes = CreateAes(key))
            using (var encryptor = aes.CreateEncryptor())
            {
                return encryptor.TransformFinalBlock(Require(data), 0, data.Length);
            }
        }

        public byte[] Decrypt(ICryptographicKey key, byte[] data)
        {
            using (var aes = CreateAes(key))
            using (var decryptor = aes.CreateDecryptor())
            {
                return decryptor.TransformFinalBlock(Require(data), 0, data.Length);
            }
        }

        private static Aes CreateAes(ICryptographicKey key)
        {
            if (!(key is SymmetricCryptographicKey symmetricKey))
                throw new ArgumentException("The key was not made by this library.", nameof(key));

            var aes = Aes.Create();
            aes.Mode = CipherMode.ECB;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = symmetricKey.KeyMaterial;
            return aes;
        }

        private static byte[] Require(byte[] data)
        {
            return data ?? throw new ArgumentNullException(nameof(data));
        }
    }
}
