// Stand-in for the Java class library types that this code was written against.
using System.Collections.Generic;

namespace java.util
{
	public interface Map
	{
		object get(object key);
		object put(object key, object value);
		object remove(object key);
		bool containsKey(object key);
		Set keySet();
		int size();
		void putAll(Map m);
	}

	/// <summary>A map keyed by the keys' own Equals and GetHashCode; null is a valid key, and
	/// get gives null for a missing key.</summary>
	public class HashMap : Map
	{
		private static readonly object NullKey = new object();
		private readonly Dictionary<object, object> entries;

		public HashMap()
		{
			entries = new Dictionary<object, object>();
		}

		public HashMap(int capacity)
		{
			entries = new Dictionary<object, object>(capacity);
		}

		public object get(object key)
		{
			return entries.TryGetValue(key ?? NullKey, out object value) ? value : null;
		}

		public object put(object key, object value)
		{
			object previous = get(key);
			entries[key ?? NullKey] = value;
			return previous;
		}

		public object remove(object key)
		{
			return entries.Remove(key ?? NullKey, out object value) ? value : null;
		}

		public bool containsKey(object key)
		{
			return entries.ContainsKey(key ?? NullKey);
		}

		public Set keySet()
		{
			var keys = new HashSet(entries.Count);
			foreach (object key in entries.Keys)
				keys.add(key == NullKey ? null : key);
			return keys;
		}

		public int size()
		{
			return entries.Count;
		}

		public void putAll(Map m)
		{
			Iterator keys = m.keySet().iterator();
			while (keys.hasNext())
			{
				object key = keys.next();
				put(key, m.get(key));
			}
		}
	}
}
