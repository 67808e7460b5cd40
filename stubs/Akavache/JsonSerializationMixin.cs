// Stand-in for the Akavache package: storing objects as JSON in a blob cache.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Text;
using Newtonsoft.Json;

namespace Akavache
{
    /// <summary>
    /// Stores objects in a blob cache as JSON. Each object's key is prefixed with its type's
    /// name, so GetAllObjects can find every object of a type.
    /// </summary>
    public static class JsonSerializationMixin
    {
        /// <summary>
        /// Stores the value under the key, replacing what was there.
        /// </summary>
        public static IObservable<Unit> InsertObject<T>(this IBlobCache blobCache, string key, T value)
        {
            var json = JsonConvert.SerializeObject(value);
            return blobCache.Insert(TypedKey<T>(key), Encoding.UTF8.GetBytes(json));
        }

        /// <summary>
        /// Reads the value stored under the key; fails with KeyNotFoundException when there is none.
        /// </summary>
        public static IObservable<T> GetObject<T>(this IBlobCache blobCache, string key)
        {
            return blobCache.Get(TypedKey<T>(key)).Select(Deserialize<T>);
        }

        /// <summary>
        /// Every stored object of type T.
        /// </summary>
        public static IObservable<IEnumerable<T>> GetAllObjects<T>(this IBlobCache blobCache)
        {
            var prefix = TypePrefix<T>();
            return blobCache.GetAllKeys()
                .SelectMany(keys => keys.Where(key => key.StartsWith(prefix, StringComparison.Ordinal)).ToList())
                .SelectMany(key => blobCache.Get(key))
                .Select(Deserialize<T>)
                .ToList()
                .Select(list => list.AsEnumerable());
        }

        private static T Deserialize<T>(byte[] data)
        {
            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(data));
        }

        private static string TypePrefix<T>() => typeof(T).FullName + ":";

        private static string TypedKey<T>(string key)
        {
            if (key == null)
                throw new ArgumentNullException(nameof(key));
            return TypePrefix<T>() + key;
        }
    }
}
