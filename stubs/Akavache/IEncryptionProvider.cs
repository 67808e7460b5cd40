// Stand-in for the Akavache package: the encryption hook the secure cache looks up through Splat.
using System;

namespace Akavache
{
    /// <summary>
    /// Encrypts and decrypts each block the secure cache writes or reads. Register one with
    /// Splat (Locator.CurrentMutable.Register) before the cache is used; without one the cache
    /// keeps its blocks as they are.
    /// </summary>
    public interface IEncryptionProvider
    {
        /// <summary>
        /// Encrypts a block before it is written.
        /// </summary>
        IObservable<byte[]> EncryptBlock(byte[] block);

        /// <summary>
        /// Decrypts a block after it is read.
        /// </summary>
        IObservable<byte[]> DecryptBlock(byte[] block);
    }
}
