// Stand-in for Script#'s dictionaries: System.Collections.Dictionary, a script object of string keys and any values,
// and System.Collections.Generic.Dictionary<TKey,TValue>; a missing key reads null or default, foreach walks a snapshot.
extern alias bcl;
using System.Linq;

namespace System.Collections
{
    public sealed class Dictionary : IScriptObject
    {
        /// <summary>
        /// Keys keep insertion order here, whereas a JavaScript object lists integer-like keys
        /// first, in ascending order.
        /// </summary>
        private readonly bcl::System.Collections.Generic.OrderedDictionary<string, object> _items = new();

        public Dictionary() { }

        public Dictionary(params object[] nameValuePairs)
        {
            for (int i = 0; i + 1 < nameValuePairs.Length; i += 2) _items[(string)nameValuePairs[i]] = nameValuePairs[i + 1];
        }

        public object this[string key]
        {
            get { return key != null && _items.TryGetValue(key, out object v) ? v : null; }
            // A null key throws here; a script object would store the value under the key "null".
            set { _items[key] = value; }
        }

        public int Count { get { return _items.Count; } }

        public Generic.IEnumerator<DictionaryItem> GetEnumerator()
        {
            return _items.Select(e => new DictionaryItem(e.Key, e.Value)).ToList().GetEnumerator();
        }

        Generic.KeyValuePair<string, object>[] IScriptObject.Entries() { return _items.ToArray(); }
        void IScriptObject.Put(string key, object value) { _items[key] = value; }
        void IScriptObject.Remove(string key) { _items.Remove(key); }
    }

    public sealed class DictionaryItem
    {
        public readonly string Key;
        public readonly object Value;

        public DictionaryItem(string key, object value) { Key = key; Value = value; }

        public static implicit operator Generic.KeyValuePair<string, string>(DictionaryItem e)
        {
            return new(e.Key, e.Value == null ? null : Scripting.Text(e.Value));
        }
    }
}

namespace System.Collections.Generic
{
    public sealed class Dictionary<TKey, TValue> : IScriptObject
    {
        private readonly bcl::System.Collections.Generic.OrderedDictionary<TKey, TValue> _items = new();

        public TValue this[TKey key]
        {
            get { return key != null && _items.TryGetValue(key, out TValue v) ? v : default; }
            set { _items[key] = value; }
        }

        public int Count { get { return _items.Count; } }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() { return _items.ToList().GetEnumerator(); }

        public static implicit operator Dictionary<TKey, TValue>(Dictionary d)
        {
            return (Dictionary<TKey, TValue>)Scripting.To(d, typeof(Dictionary<TKey, TValue>));
        }

        KeyValuePair<string, object>[] IScriptObject.Entries()
        {
            return _items.Select(e => KeyValuePair.Create(Scripting.Text(e.Key), (object)e.Value)).ToArray();
        }
        void IScriptObject.Put(string key, object value) { _items[(TKey)Scripting.To(key, typeof(TKey))] = (TValue)Scripting.To(value, typeof(TValue)); }
        void IScriptObject.Remove(string key) { _items.Remove((TKey)Scripting.To(key, typeof(TKey))); }
    }

    // what the compiler calls for anonymous types' Equals and GetHashCode
    public class EqualityComparer<T>
    {
        public static EqualityComparer<T> Default { get; } = new EqualityComparer<T>();
        public virtual bool Equals(T x, T y) { return object.Equals(x, y); }
        public virtual int GetHashCode(T obj) { return obj == null ? 0 : obj.GetHashCode(); }
    }
}
