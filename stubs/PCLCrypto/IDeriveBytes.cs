// Stand-in for the PCLCrypto package: PBKDF2 key derivation through Rfc2898DeriveBytes.
using System;
using System.Security.Cryptography;

namespace PCLCrypto
{
    /// <summary>
    /// Derives key bytes from a password.
    /// </summary>
    public interface IDeriveBytes
    {
        /// <summary>
        /// countBytes bytes derived from the password and salt by PBKDF2 (HMAC-SHA1) with the
        /// given number of iterations.
        /// </summary>
        byte[] GetBytes(string password, byte[] salt, int iterations, int countBytes);
    }

    internal class DeriveBytes : IDeriveBytes
    {
        public byte[] GetBytes(string password, byte[] salt, int iterations, int countBytes)
        {
            if (password == null)
                throw new ArgumentNullException(nameof(password));
            if (salt == null)
                throw new ArgumentNullException(nameof(salt));

            using (var pbkdf2 = new Rfc2898DeriveBytes(password, salt, iterations))
            {
                return pbkdf2.GetBytes(countBytes);
            }
        }
    }
}
