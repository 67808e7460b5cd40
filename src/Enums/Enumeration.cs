using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace EvroRa.Enums
{
    /// <summary>
    /// Base for enumeration classes: each value is a public static readonly field of the derived
    /// class, with a number and a label.
    /// </summary>
    public abstract class Enumeration
    {
        public int Value { get; private set; }
        public string DisplayName { get; private set; }

        protected Enumeration() { }

        protected Enumeration(int value, string displayName)
        {
            Value = value;
            DisplayName = displayName;
        }

        public override string ToString() => DisplayName;

        public override bool Equals(object obj) => obj is Enumeration other && other.GetType() == GetType() && other.Value == Value;

        public override int GetHashCode() => Value.GetHashCode();

        public static IEnumerable<T> GetAll<T>() where T : Enumeration
        {
            return typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly)
                .Where(f => f.FieldType == typeof(T))
                .Select(f => (T)f.GetValue(null));
        }

        /// <summary>
        /// The declared value with this number; throws when there is none.
        /// </summary>
        public static T FromValue<T>(int value) where T : Enumeration
        {
            return Parse<T>(item => item.Value == value, value.ToString());
        }

        /// <summary>
        /// The first declared value with this label; throws when there is none.
        /// </summary>
        public static T FromDisplayName<T>(string displayName) where T : Enumeration
        {
            return Parse<T>(item => item.DisplayName == displayName, displayName);
        }

        /// <summary>
        /// The declared value with this number, else the one numbered defaultValue, else an
        /// unlabelled value carrying defaultValue.
        /// </summary>
        public static T FromValueOrDefault<T>(int value, int defaultValue) where T : Enumeration
        {
            var all = GetAll<T>().ToList();
            var match = all.FirstOrDefault(item => item.Value == value) ?? all.FirstOrDefault(item => item.Value == defaultValue);
            if (match != null)
                return match;

            var unknown = (T)Activator.CreateInstance(typeof(T), true);
            unknown.Value = defaultValue;
            return unknown;
        }

        private static T Parse<T>(Func<T, bool> predicate, string description) where T : Enumeration
        {
            var match = GetAll<T>().FirstOrDefault(predicate);
            if (match == null)
                throw new InvalidOperationException($"'{description}' is not a valid {typeof(T).Name}.");
            return match;
        }
    }
}
