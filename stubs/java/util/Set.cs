// Stand-in for the Java class library types that this code was written against.
using System.Collections.Generic;
using System.Linq;

namespace java.util
{
	public interface Set
	{
		bool add(object o);
		Iterator iterator();
	}

	/// <summary>A set whose elements are compared by their own Equals and GetHashCode; it equals
	/// any other HashSet with the same elements.</summary>
	public class HashSet : Set
	{
		private readonly HashSet<object> elements = new HashSet<object>();

		public HashSet()
		{
		}

		public HashSet(int capacity)
		{
			elements.EnsureCapacity(capacity);
		}

		public bool add(object o)
		{
			return elements.Add(o);
		}

		public Iterator iterator()
		{
			return new ArrayIterator(elements.ToArray());
		}

		public override bool Equals(object o)
		{
			return o is HashSet other && elements.SetEquals(other.elements);
		}

		public override int GetHashCode()
		{
			int hash = 0;
			foreach (object e in elements)
				hash += e == null ? 0 : e.GetHashCode();
			return hash;
		}
	}
}
