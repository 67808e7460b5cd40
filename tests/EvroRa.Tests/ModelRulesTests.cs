/*
 * Checks model rules directly: ApiResponse success, PaymentCardStatus conversions, the RNCryptor
 * v2 payload the Encryptor writes, and the Akavache secure cache behind the app's password
 * provider. The cryptography test rebuilds both keys with PBKDF2, then verifies the HMAC and the
 * AES decryption without the app's own decryptor.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Akavache;
using EvroRa.Enums;
using EvroRa.Providers;
using EvroRa.Resources;
using EvroRa.Security.RNCryptor;
using EvroRa.Services;
using Xunit;

namespace EvroRa.Tests
{
    /// <summary>
    /// Rules of the models, DTOs and helpers that the jobs rest on.
    /// </summary>
    public class ModelRulesTests
    {
        /// <summary>
        /// Success needs code A000 and a status that is null or "S". Status "E" fails, and any
        /// other code fails even with no status.
        /// </summary>
        [Theory]
        [InlineData("A000", null, true)]
        [InlineData("A000", "S", true)]
        [InlineData("A000", "E", false)]
        [InlineData("R002", null, false)]
        public void ApiResponseSucceedsOnlyOnA000WithBlankOrSuccessStatus(string code, string status, bool expected)
        {
            Assert.Equal(expected, new ApiResponse { WebSuccessFail = code, ResultStatus = status }.IsSuccessful);
        }

        [Fact]
        public void PaymentCardStatusMapsCodesAndLabels()
        {
            // Implicit conversions from a code or from a label return the shared instances, which
            // Assert.Same checks by reference.
            PaymentCardStatus lost = 2953;
            // An unknown code still converts to an instance carrying its value, while FromValue
            // rejects it with InvalidOperationException.
            PaymentCardStatus unknown = 4242;

            Assert.Same(PaymentCardStatus.Lost, lost);
            Assert.Equal(Strings.CardLost, lost.DisplayName);
            Assert.Equal(4242, unknown.Value);
            Assert.Same(PaymentCardStatus.Suspended, (PaymentCardStatus)Strings.CardSuspended);
            Assert.Throws<InvalidOperationException>(() => Enumeration.FromValue<PaymentCardStatus>(4242));
        }

        [Fact]
        public void EncryptorWritesAnRNCryptorV2PayloadThatThePasswordOpens()
        {
            var payload = Convert.FromBase64String(new Encryptor().Encrypt("sessionId=42", "secret"));
            // Layout: bytes 0-1 hold version and options, 2-9 the encryption salt, 10-17 the HMAC
            // salt and 18-33 the IV, followed by the ciphertext and a 32-byte HMAC. The 34-byte
            // header plus the 32-byte trailer gives the 66 subtracted.
            var header = payload.Take(34).ToArray();
            var ciphertext = payload.Skip(34).Take(payload.Length - 66).ToArray();
            byte[] Key(int saltAt) => Rfc2898DeriveBytes.Pbkdf2("secret"u8, header.AsSpan(saltAt, 8), 10000, HashAlgorithmName.SHA1, 32);

            Assert.Equal(new byte[] { 2, 1 }, header.Take(2));
            // The HMAC covers the header and the ciphertext, keyed from the salt at offset 10.
            Assert.Equal(payload.Skip(payload.Length - 32), HMACSHA256.HashData(Key(10), payload.Take(payload.Length - 32).ToArray()));
            using var aes = Aes.Create();
            aes.Key = Key(2);
            Assert.Equal("sessionId=42", System.Text.Encoding.UTF8.GetString(aes.DecryptCbc(ciphertext, header.Skip(18).ToArray())));
        }

        [Fact]
        public async Task SecureCacheKeepsObjectsEncryptedThroughTheAppsProvider()
        {
            var provider = new PasswordProtectedEncryptionProvider();
            provider.SetPassword("YOUR_CACHE_ENCRYPTION_PASSWORD");
            // Registering the provider with Splat is what BlobCache.Secure encrypts through. The
            // temp data directory keeps this cache apart from other runs.
            Splat.Locator.CurrentMutable.Register(() => provider, typeof(IEncryptionProvider));
            BlobCache.DataDirectory = Directory.CreateTempSubdirectory().FullName;

            await BlobCache.Secure.InsertObject("touchIdToken", "token-123");

            Assert.Equal("token-123", await BlobCache.Secure.GetObject<string>("touchIdToken"));
            // No file in the cache folder may contain the token as plain text.
            Assert.DoesNotContain(Directory.EnumerateFiles(BlobCache.DataDirectory, "*", SearchOption.AllDirectories),
                file => File.ReadAllText(file).Contains("token-123"));
            // A missing key throws KeyNotFoundException rather than returning null.
            await Assert.ThrowsAsync<System.Collections.Generic.KeyNotFoundException>(async () => await BlobCache.Secure.GetObject<string>("missing"));
        }
    }
}
