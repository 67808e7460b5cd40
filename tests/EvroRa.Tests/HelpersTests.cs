/*
 * Calls the helper classes directly and checks their output independently of the app. The
 * encrypted address part is decrypted here with AES and PBKDF2, claim ids are decoded from base64,
 * and the web-view marker constants are matched against sample addresses. The free-text and
 * settings helpers are called with edge inputs. The settings test writes real preferences under a
 * unique key and removes that key in finally.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using EvroRa.Helpers;
using Xamarin.Essentials;
using Xunit;

namespace EvroRa.Tests
{
    /// <summary>
    /// DisableParallelization keeps this collection from running alongside any other collection
    /// while the settings test writes to preferences.
    /// </summary>
    [CollectionDefinition(nameof(HelpersTests), DisableParallelization = true)]
    public class HelpersTestsCollection
    {
    }

    /// <summary>
    /// Rules of the helpers the jobs rest on: encrypted web addresses, encoded claim ids, the
    /// sign-in web view's markers, free-text checks and settings kept between runs. Run alone,
    /// since the settings test uses the phone's preferences folder.
    /// </summary>
    [Collection(nameof(HelpersTests))]
    public class HelpersTests
    {
        [Fact]
        public void EncryptedAddressPartIsUrlSafeAndOpensWithTheServersPassword()
        {
            // The encrypted text is placed in a query and read back through Uri.Query, so the test
            // checks what survives inside an address.
            var data = new Uri("https://portal.example/viewer?data=" + EncryptUtils.Encrypt("sessionId=S-1&jobId=E-100")).Query.Substring("?data=".Length);
            // The part is percent-escaped base64; unescaping it and then decoding gives the raw
            // payload.
            var payload = Convert.FromBase64String(Uri.UnescapeDataString(data));
            // The key is PBKDF2 with SHA-1, 10000 rounds and 32 bytes, salted with payload bytes 2
            // to 9. This is the same layout the Encryptor test in ModelRulesTests checks.
            var key = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes("YOUR_URL_ENCRYPTION_PASSWORD"), payload.AsSpan(2, 8).ToArray(), 10000, HashAlgorithmName.SHA1, 32);
            using var aes = Aes.Create();
            aes.Key = key;

            // None of +, / , = or & may appear raw, so the value cannot split or break the query.
            Assert.DoesNotContain(data, c => "+/=&".Contains(c));
            // Bytes 18 to 33 are the IV. The ciphertext runs from byte 34 to 32 bytes before the
            // end, where the HMAC begins.
            Assert.Equal("sessionId=S-1&jobId=E-100", Encoding.UTF8.GetString(aes.DecryptCbc(payload[34..^32], payload[18..34])));
        }

        [Fact]
        public void EncodedChargeIdDecodesToTheNumberTheDocumentsCallSends()
        {
            // The id arrives as base64 of its decimal text.
            var encoded = Convert.ToBase64String(Encoding.UTF8.GetBytes("90210"));

            // Whatever DecodeClaimId returns must convert to the number 90210.
            Assert.Equal(90210L, Convert.ToInt64(DecodeClaims.DecodeClaimId(encoded)));
        }

        [Fact]
        public void SignInMarkersOnlyMatchTheirOwnPages()
        {
            const string host = "http://127.0.0.1:5080";
            var login = host + "/portal/hsid/mobile/login?url=mobile%3FiosType%3DAndroid%26uniqueDeviceToken%3Dd1";
            var skip = host + "/portal/hsid/mobile/skip/callback?state=:/%3FiosType%3DAndroid%26uniqueDeviceToken%3Dd1&sessionId=S-1";
            var callback = host + Constants.Callback + "?state=1";
            var redirects = new[] { Constants.SkipCallback, Constants.TargetCallback, Constants.InitUrl };

            // No redirect marker may appear in the login, skip or plain callback address, so each
            // marker matches only its own page.
            Assert.All(new[] { login, skip, callback }, page => Assert.DoesNotContain(redirects, page.Contains));
            Assert.DoesNotContain(Constants.Callback, login + skip);
            // The text after the skip marker's = is the session id.
            Assert.Equal("S-1", (host + Constants.SkipCallback + "S-1").Split('=')[1]);
            // Removing the prefix's length from a tel: link leaves the bare number, which requires
            // PhoneUrlPrefix to be four characters long.
            Assert.Equal("8005550100", "tel:8005550100".Remove(0, Constants.PhoneUrlPrefix.Length));
            // The login error code must differ from every listed response code.
            Assert.DoesNotContain(Constants.LoginErrorCode, new[] { "A000", "A001", "R001", "R002", "E001", "S001", "P001", "M001", "H001", "H002", "H003" });
        }

        [Fact]
        public void FreeTextChecksRejectNonAsciiMemosAndEmojiButKeepAccentedNames()
        {
            Assert.Equal("Invoice #12-A", CharLimiter.PureAscii("Invoice #12-A"));
            // Non-ASCII characters are dropped, not replaced: the accented e vanishes and the
            // space stays.
            Assert.Equal("Caf 12", CharLimiter.PureAscii("Caf\u00e9 12"));
            Assert.True(EmoticonHelper.HasUnsupportedCharacter("Thanks \U0001F600"));
            // A heart followed by a variation selector counts as unsupported. Accented letters,
            // apostrophes and hyphens do not, and null reports false.
            Assert.True(EmoticonHelper.HasUnsupportedCharacter("\u2764\uFE0F"));
            Assert.False(EmoticonHelper.HasUnsupportedCharacter("Jos\u00e9 O'Brien-Smith"));
            Assert.False(EmoticonHelper.HasUnsupportedCharacter(null));
        }

        [Fact]
        public void SettingsAreKeptInPreferencesAndReadBackAsSaved()
        {
            var key = "HelpersTests." + Guid.NewGuid();
            try
            {
                // An unset key reads as false and as an empty string.
                Assert.False(SettingsHelper.GetSettingsBoolean(key));
                Assert.Equal(string.Empty, SettingsHelper.GetSettingsString(key));

                SettingsHelper.SaveSettings(key, true);
                Assert.True(SettingsHelper.GetSettingsBoolean(key));

                SettingsHelper.SaveSettings(key, "42");
                Assert.Equal("42", Preferences.Get(key, null));
                // A non-boolean string stored under the key reads as false.
                Assert.False(SettingsHelper.GetSettingsBoolean(key));

                // Saving null removes the key instead of storing an empty value.
                SettingsHelper.SaveSettings(key, (string)null);
                Assert.False(Preferences.ContainsKey(key));
            }
            finally
            {
                // Removing the key in finally keeps it from lingering in preferences when an
                // assertion fails.
                Preferences.Remove(key);
            }
        }
    }
}
