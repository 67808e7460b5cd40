// Stand-in for the Akavache package: the secure cache, one file per entry, encrypted through
// the IEncryptionProvider registered with Splat.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Splat;

namespace Akavache
{
    /// <summary>
    /// Keeps each entry in its own file (named after a hash of its key) in a folder. A file holds
    /// the key, whether the block is encrypted, and the block.
    /// </summary>
    internal class FileBlobCache : ISecureBlobCache
    {
        private const string EntryExtension = ".entry";
        private readonly Func<string> _folder;
        private readonly object _gate = new object();

        public FileBlobCache(Func<string> folder)
        {
            _folder = folder;
        }

        public IObservable<Unit> Insert(string key, byte[] data)
        {
            if (key == null)
                throw new ArgumentNullException(nameof(key));
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            return Observable.StartAsync(async () =>
            {
                var provider = FindEncryptionProvider();
                var block = provider == null ? data : await provider.EncryptBlock(data);
                var entry = new Entry { Key = key, Encrypted = provider != null, Data = block };
                var json = JsonConvert.SerializeObject(entry);
                lock (_gate)
                {
                    var folder = _folder();
                    Directory.CreateDirectory(folder);
                    var path = EntryPath(folder, key);
                    var temp = path + ".tmp";
                    File.WriteAllText(temp, json, Encoding.UTF8);
                    if (File.Exists(path))
                        File.Delete(path);
                    File.Move(temp, path);
                }
            });
        }

        public IObservable<byte[]> Get(string key)
        {
            if (key == null)
                throw new ArgumentNullException(nameof(key));

            return Observable.StartAsync(async () =>
            {
                Entry entry;
                lock (_gate)
                {
                    entry = ReadEntry(EntryPath(_folder(), key));
                }

                if (entry == null || entry.Key != key)
                    throw new KeyNotFoundException($"The given key '{key}' was not present in the cache.");

                return await OpenBlock(entry);
            });
        }

        public IObservable<IEnumerable<string>> GetAllKeys()
        {
            return Observable.Start(() =>
            {
                lock (_gate)
                {
                    var folder = _folder();
                    if (!Directory.Exists(folder))
                        return Enumerable.Empty<string>();

                    return Directory.GetFiles(folder, "*" + EntryExtension)
                        .Select(ReadEntry)
                        .Where(entry => entry != null)
                        .Select(entry => entry.Key)
                        .ToList()
                        .AsEnumerable();
                }
            });
        }

        private static async Task<byte[]> OpenBlock(Entry entry)
        {
            if (!entry.Encrypted)
                return entry.Data;

            var provider = FindEncryptionProvider();
            if (provider == null)
                throw new InvalidOperationException(
                    "The entry is encrypted, but no IEncryptionProvider is registered with Splat.");

            return await provider.DecryptBlock(entry.Data);
        }

        private static IEncryptionProvider FindEncryptionProvider()
        {
            return Locator.Current.GetService(typeof(IEncryptionProvider)) as IEncryptionProvider;
        }

        private static Entry ReadEntry(string path)
        {
            if (!File.Exists(path))
                return null;

            return JsonConvert.DeserializeObject<Entry>(File.ReadAllText(path, Encoding.UTF8));
        }

        /// <summary>
        /// Each entry is kept in its own file, named by the lowercase hex SHA-256 of its key, in
        /// this stub, unlike Akavache, whose secure cache keeps its entries in one SQLite database.
        /// </summary>
        private static string EntryPath(string folder, string key)
        {
            using (var sha = SHA256.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
                var name = string.Concat(hash.Select(b => b.ToString("x2")));
                return Path.Combine(folder, name + EntryExtension);
            }
        }

        private class Entry
        {
            public string Key { get; set; }
            public bool Encrypted { get; set; }
            public byte[] Data { get; set; }
        }
    }
}
