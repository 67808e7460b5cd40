using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace EvroRa.Security.RNCryptor
{
	/// <summary>
	/// Output is base64 of header, ciphertext and HMAC, in that order. Each call draws new salts
	/// and a new IV, so encrypting the same text twice gives different results.
	/// </summary>
	public class Encryptor : Cryptor, IEncryptor
	{
		private Schema defaultSchemaVersion = Schema.V2;

		public Encryptor()
		{
		}

		/// <summary>
		/// Encrypts the value of the given string plaintext, using the provided password and the default schema version.
		/// </summary>
		/// <returns>The result of the encryption: a base64 encoded string.</returns>
		/// <param name="plaintext">The string to encrypt, encoded with UTF8.</param>
		/// <param name="password">The password to use when encrypting.</param>
		public string Encrypt(string plaintext, string password)
		{
			return Encrypt(plaintext, password, defaultSchemaVersion);
		}

		/// <summary>
		/// Encrypts the value of the given string plaintext, using the provided password and schema version.
		/// </summary>
		/// <returns>The result of the encryption: a base64 encoded string.</returns>
		/// <param name="plaintext">The string to encrypt, encoded with UTF8.</param>
		/// <param name="password">The password to use when encrypting.</param>
		/// <param name="schemaVersion">The version of the encryption/decryption schema to use.</param>
		public string Encrypt(string plaintext, string password, Schema schemaVersion)
		{
			// options and aesMode are read only after this call.
			configureSettings(schemaVersion);
			byte[] plaintextBytes = TextEncoding.GetBytes(plaintext);
			PayloadComponents payloadComponents = new PayloadComponents();
			payloadComponents.schema = new byte[] { (byte)schemaVersion };
			payloadComponents.options = new byte[] { (byte)options };
			payloadComponents.salt = generateRandomBytes(8);
			payloadComponents.hmacSalt = generateRandomBytes(8);
			// 16 bytes, one AES block; both salts are 8 bytes.
			payloadComponents.iv = generateRandomBytes(16);
			byte[] derivedKey = generateKey(payloadComponents.salt, password);

			switch (aesMode)
			{
				case AesMode.CTR:
					payloadComponents.ciphertext = encryptAesCtrLittleEndianNoPadding(
						plaintextBytes, derivedKey, payloadComponents.iv);

					break;
				case AesMode.CBC:
					payloadComponents.ciphertext = encryptAesCbcPkcs7(
						plaintextBytes, derivedKey, payloadComponents.iv);
					break;
			}

			// Computed after the ciphertext is set, since the components passed in include it.
			payloadComponents.hmac = generateHmac(payloadComponents, password);

			// Assemble encrypted payload. 
			List<byte> encryptedPayload = new List<byte>();
			encryptedPayload.AddRange(assembleHeader(payloadComponents));
			encryptedPayload.AddRange(payloadComponents.ciphertext);
			encryptedPayload.AddRange(payloadComponents.hmac);

			return Convert.ToBase64String(encryptedPayload.ToArray());
		}

		/// <summary>
		/// Encrypts the given plaintext value using AES-CBC with a PKCS7 padding scheme.
		///  </summary>
		/// <returns>The ciphertext of the given plaintext.</returns>
		/// <param name="plaintext">The value to encrypt.</param>
		/// <param name="key">The encryption key.</param>
		/// <param name="iv">The initialization vector.</param>
		private byte[] encryptAesCbcPkcs7(byte[] plaintext, byte[] key, byte[] iv)
		{
			var aes = System.Security.Cryptography.Aes.Create();
			aes.Mode = System.Security.Cryptography.CipherMode.CBC;
			aes.Padding = System.Security.Cryptography.PaddingMode.PKCS7;

			var encryptor = aes.CreateEncryptor(key, iv);

			byte[] encrypted;

			using (aes)
			{
				using (var ms = new System.IO.MemoryStream())
				{
					using (var encryptionStream = new System.Security.Cryptography.CryptoStream(ms, encryptor, CryptoStreamMode.Write))
					{
						encryptionStream.Write(plaintext, 0, plaintext.Length);
					}
					// ToArray runs after the CryptoStream is disposed, which writes the final
					// padded block. Output is the plaintext length rounded up to a multiple of 16:
					// 20 bytes give 32, 16 give 32 and 0 give 16.
					encrypted = ms.ToArray();
				}
			}
			return encrypted;
		}

		/// <summary>
		/// Generate a byte array of the given size with random values.
		/// </summary>
		/// <returns>The random byte array.</returns>
		/// <param name="length">The length of the array.</param>
		private byte[] generateRandomBytes(int length)
		{
			byte[] buffer = new byte[length];
			// Salts and IV come from a cryptographic generator so they cannot be predicted.
			var rng = new RNGCryptoServiceProvider();
			rng.GetBytes(buffer);
			return buffer;
		}
	}
}
