/*
 * Extends Akavache's IEncryptionProvider with a SetPassword method that takes the password as a
 * string.
 */
using Akavache;

namespace EvroRa.Providers
{
    public interface IPasswordProtectedEncryptionProvider : IEncryptionProvider
    {
        void SetPassword(string password);
    }
}
