using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace EvroRa.Security.RNCryptor
{
	/// <summary>
	/// The RNCryptor data format's schema versions: the version byte at the start of a payload.
	/// </summary>
	public enum Schema : byte
	{
		V0 = 0,
		V1 = 1,
		V2 = 2
	}

	public enum AesMode
	{
		CTR,
		CBC
	}

	/// <summary>
	/// The parts of an RNCryptor payload: header (schema, options, salts, IV), ciphertext and HMAC.
	/// </summary>
	public class PayloadComponents
	{
		public byte[] schema;
		public byte[] options;
		public byte[] salt;
		public byte[] hmacSalt;
		public byte[] iv;
		public byte[] ciphertext;
		public byte[] hmac;
	}

	public interface IEncryptor
	{
		string Encrypt(string plaintext, string password);
	}

	/// <summary>
	/// What encryption and decryption in the RNCryptor format share: settings per schema, key
	/// derivation (PBKDF2-SHA1, 10,000 rounds, 256 bits), the header and the HMAC-SHA256.
	/// </summary>
	public abstract class Cryptor
	{
		private const int Pbkdf2Iterations = 10000;
		private const int KeyLength = 32;
		private const int PasswordOption = 1;

		protected AesMode aesMode;
		protected int options;
		protected Schema schema;

		protected Encoding TextEncoding => Encoding.UTF8;

		/// <summary>
		/// Schema 0 encrypts with AES-CTR; later schemas with AES-CBC. Every schema here is
		/// password based.
		/// </summary>
		protected void configureSettings(Schema schemaVersion)
		{
			schema = schemaVersion;
			aesMode = schemaVersion == Schema.V0 ? AesMode.CTR : AesMode.CBC;
			options = PasswordOption;
		}

		protected byte[] generateKey(byte[] salt, string password)
		{
			using (var pbkdf2 = new Rfc2898DeriveBytes(TextEncoding.GetBytes(password), salt, Pbkdf2Iterations))
			{
				return pbkdf2.GetBytes(KeyLength);
			}
		}

		protected byte[] assembleHeader(PayloadComponents components)
		{
			var header = new List<byte>();
			header.AddRange(components.schema);
			header.AddRange(components.options);
			header.AddRange(components.salt);
			header.AddRange(components.hmacSalt);
			header.AddRange(components.iv);
			return header.ToArray();
		}

		/// <summary>
		/// HMAC-SHA256 keyed from the HMAC salt: over header and ciphertext from schema 2 on, over
		/// the ciphertext alone before it.
		/// </summary>
		protected byte[] generateHmac(PayloadComponents components, string password)
		{
			var hmacMessage = new List<byte>();
			if (schema >= Schema.V2)
				hmacMessage.AddRange(assembleHeader(components));
			hmacMessage.AddRange(components.ciphertext);

			using (var hmac = new HMACSHA256(generateKey(components.hmacSalt, password)))
			{
				return hmac.ComputeHash(hmacMessage.ToArray());
			}
		}

		/// <summary>
		/// AES in counter mode: each 16-byte block is XORed with the encrypted counter, which
		/// starts at the IV and counts up little-endian.
		/// </summary>
		protected byte[] encryptAesCtrLittleEndianNoPadding(byte[] plaintext, byte[] key, byte[] iv)
		{
			var output = new byte[plaintext.Length];
			var counter = (byte[])iv.Clone();
			var keystream = new byte[16];

			using (var aes = Aes.Create())
			{
				aes.Mode = CipherMode.ECB;
				aes.Padding = PaddingMode.None;
				using (var encryptor = aes.CreateEncryptor(key, null))
				{
					for (int offset = 0; offset < plaintext.Length; offset += 16)
					{
						encryptor.TransformBlock(counter, 0, 16, keystream, 0);
						for (int i = 0; i < 16 && offset + i < plaintext.Length; i++)
							output[offset + i] = (byte)(plaintext[offset + i] ^ keystream[i]);

						for (int i = 0; i < counter.Length && ++counter[i] == 0; i++) { }
					}
				}
			}
			return output;
		}
	}
}
