// Stand-in for the Akavache package: the key/blob store the object methods are built on.
using System;
using System.Collections.Generic;
using System.Reactive;

namespace Akavache
{
    /// <summary>
    /// A store of byte blocks by key.
    /// </summary>
    public interface IBlobCache
    {
        /// <summary>
        /// Stores the block under the key, replacing what was there.
        /// </summary>
        IObservable<Unit> Insert(string key, byte[] data);

        /// <summary>
        /// Reads the block stored under the key; fails with KeyNotFoundException when there is none.
        /// </summary>
        IObservable<byte[]> Get(string key);

        /// <summary>
        /// Every key in the store.
        /// </summary>
        IObservable<IEnumerable<string>> GetAllKeys();
    }

    /// <summary>
    /// A blob cache whose blocks are encrypted on disk.
    /// </summary>
    public interface ISecureBlobCache : IBlobCache
    {
    }
}
