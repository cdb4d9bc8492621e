// Stand-in for Windows.Foundation.Collections.ValueSet: a string-keyed dictionary that, like the
// Windows Runtime one, holds only property values (null, strings, primitives, Guid, DateTimeOffset,
// TimeSpan, arrays, ValueSets) and throws on a duplicate Add.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Windows.Foundation.Collections
{
    /// <summary>
    /// Raises no MapChanged event, unlike the Windows Runtime ValueSet, which is an observable map
    /// and reports each change.
    /// </summary>
    public sealed class ValueSet : IDictionary<string, object>
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        private static object Checked(object value)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value is Guid || value is DateTimeOffset
                || value is TimeSpan || value is Array || value is ValueSet)
                return value;
            throw new ArgumentException($"A ValueSet cannot hold a value of type {value.GetType()}.");
        }

        public object this[string key] { get => values[key]; set => values[key] = Checked(value); }
        public ICollection<string> Keys => values.Keys;
        public ICollection<object> Values => values.Values;
        public int Count => values.Count;
        public bool IsReadOnly => false;
        public void Add(string key, object value) => values.Add(key, Checked(value));
        public void Add(KeyValuePair<string, object> item) => Add(item.Key, item.Value);
        public void Clear() => values.Clear();
        public bool Contains(KeyValuePair<string, object> item) => ((ICollection<KeyValuePair<string, object>>)values).Contains(item);
        public bool ContainsKey(string key) => values.ContainsKey(key);
        public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex) => ((ICollection<KeyValuePair<string, object>>)values).CopyTo(array, arrayIndex);
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public bool Remove(string key) => values.Remove(key);
        public bool Remove(KeyValuePair<string, object> item) => ((ICollection<KeyValuePair<string, object>>)values).Remove(item);
        public bool TryGetValue(string key, out object value) => values.TryGetValue(key, out value);
    }
}
