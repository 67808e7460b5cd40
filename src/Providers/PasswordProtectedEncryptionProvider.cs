/*
 * Encrypts and decrypts cache blocks with AES, using a key derived from a password stored on the
 * instance. EncryptBlock and DecryptBlock wrap the synchronous AES methods in observables. Each
 * AES call derives the key again from the stored password and the class's shared salt, so
 * SetPassword must run before any block is processed.
 */
using Akavache;
using PCLCrypto;
using System;
using System.Reactive.Linq;

namespace EvroRa.Providers
{
    public class PasswordProtectedEncryptionProvider : IPasswordProtectedEncryptionProvider, IEncryptionProvider
    {
        public void SetPassword(string password)
        {
            _password = password;
        }

        /// <summary>
        /// Derives keyLengthInBytes bytes from the password and salt using MinIterationCount
        /// iterations; the default of 32 bytes gives an AES-256 key.
        /// </summary>
        public byte[] CreateDerivedKey(string password, byte[] salt, int keyLengthInBytes = 32)
        {
            var derivedKey = PCLCrypto.NetFxCrypto.DeriveBytes.GetBytes(password, salt, MinIterationCount, keyLengthInBytes);
            return derivedKey;
        }

        public IObservable<byte[]> DecryptBlock(byte[] block)
        {
            // Observable.Start runs the work on a scheduler and emits a single result, so failures
            // reach subscribers as OnError; _password is read when the work runs.
            return Observable.Start(() => DecryptAes(block, _password, _salt));
        }

        public IObservable<byte[]> EncryptBlock(byte[] block)
        {
            return Observable.Start(() => EncryptAes(block, _password, _salt));
        }

        public byte[] EncryptAes(byte[] data, string password, byte[] salt)
        {
            var key = CreateDerivedKey(password, salt);
            // PKCS7 pads to whole 16-byte blocks, so 20 input bytes encrypt to 32 bytes, and 16
            // input bytes also encrypt to 32.
            var provider = WinRTCrypto.SymmetricKeyAlgorithmProvider.OpenAlgorithm(SymmetricAlgorithm.AesEcbPkcs7);
            ICryptographicKey symmetricKey = provider.CreateSymmetricKey(key);
            byte[] encrypted = WinRTCrypto.CryptographicEngine.Encrypt(symmetricKey, data);
            return encrypted;
        }

        public byte[] DecryptAes(byte[] data, string password, byte[] salt)
        {
            var key = CreateDerivedKey(password, salt);
            var provider = WinRTCrypto.SymmetricKeyAlgorithmProvider.OpenAlgorithm(SymmetricAlgorithm.AesEcbPkcs7);
            ICryptographicKey symmetricKey = provider.CreateSymmetricKey(key);
            byte[] decrypted = WinRTCrypto.CryptographicEngine.Decrypt(symmetricKey, data);
            return decrypted;
        }

        private const int MinIterationCount = 2048;

        private string _password;

        private static readonly byte[] _salt = new byte[]
        {
            0,0,0,0,0,0,0,0
        };
    }
}
