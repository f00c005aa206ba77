// Stand-in for Prism's IParameters and ParametersBase (Prism.Core): the key/value bag behind navigation and dialog parameters.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace Prism.Common
{
    public interface IParameters : IEnumerable<KeyValuePair<string, object>>
    {
        void Add(string key, object value);

        bool ContainsKey(string key);

        int Count { get; }

        IEnumerable<string> Keys { get; }

        T GetValue<T>(string key);

        IEnumerable<T> GetValues<T>(string key);

        bool TryGetValue<T>(string key, out T value);

        object this[string key] { get; }
    }

    /// <summary>
    /// Ordered key/value pairs; a key may repeat. <see cref="GetValue{T}"/> answers <c>default</c> for a missing
    /// key and converts text (from an address's query) to the asked type.
    /// </summary>
    public abstract class ParametersBase : IParameters
    {
        private readonly List<KeyValuePair<string, object>> entries = new List<KeyValuePair<string, object>>();

        protected ParametersBase()
        {
        }

        /// <summary>Reads a query such as <c>?selectedTab=OverviewPage&amp;IsNew=true</c> (the leading '?' is optional).</summary>
        protected ParametersBase(string query)
        {
            if (string.IsNullOrWhiteSpace(query))
            {
                return;
            }
            foreach (var pair in query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var separator = pair.IndexOf('=');
                var key = Uri.UnescapeDataString(separator < 0 ? pair : pair.Substring(0, separator));
                var value = separator < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(separator + 1).Replace('+', ' '));
                Add(key, value);
            }
        }

        public object this[string key]
        {
            get
            {
                foreach (var entry in entries)
                {
                    if (entry.Key == key)
                    {
                        return entry.Value;
                    }
                }
                return null;
            }
        }

        public int Count => entries.Count;

        public IEnumerable<string> Keys => entries.Select(entry => entry.Key);

        public void Add(string key, object value)
        {
            entries.Add(new KeyValuePair<string, object>(key, value));
        }

        public bool ContainsKey(string key)
        {
            return entries.Any(entry => entry.Key == key);
        }

        public T GetValue<T>(string key)
        {
            return TryGetValue(key, out T value) ? value : default;
        }

        public IEnumerable<T> GetValues<T>(string key)
        {
            return entries.Where(entry => entry.Key == key).Select(entry => ConvertValue<T>(entry.Value)).ToList();
        }

        public bool TryGetValue<T>(string key, out T value)
        {
            foreach (var entry in entries)
            {
                if (entry.Key == key)
                {
                    value = ConvertValue<T>(entry.Value);
                    return true;
                }
            }
            value = default;
            return false;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return entries.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override string ToString()
        {
            return entries.Count == 0
                ? string.Empty
                : "?" + string.Join("&", entries.Select(entry => Uri.EscapeDataString(entry.Key) + "=" + Uri.EscapeDataString(Convert.ToString(entry.Value, CultureInfo.InvariantCulture) ?? string.Empty)));
        }

        private static T ConvertValue<T>(object value)
        {
            if (value == null)
            {
                return default;
            }
            if (value is T typed)
            {
                return typed;
            }
            var targetType = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (value is string text)
            {
                if (targetType.IsEnum)
                {
                    return (T)Enum.Parse(targetType, text, true);
                }
                var converter = TypeDescriptor.GetConverter(targetType);
                if (converter.CanConvertFrom(typeof(string)))
                {
                    return (T)converter.ConvertFromInvariantString(text);
                }
            }
            if (targetType.IsEnum)
            {
                return (T)Enum.ToObject(targetType, value);
            }
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(targetType))
            {
                return (T)Convert.ChangeType(value, targetType, CultureInfo.InvariantCulture);
            }
            throw new InvalidCastException($"The parameter value of type {value.GetType()} is not a {typeof(T)}.");
        }
    }
}
