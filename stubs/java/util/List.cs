// Stand-in for the Java class library types that this code was written against.
using System;
using System.Collections.Generic;

namespace java.util
{
	public interface List
	{
		bool add(object o);
		void add(int index, object o);
		object get(int index);
		bool isEmpty();
		object[] toArray();
		object[] toArray(object[] a);
	}

	public class ArrayList : List
	{
		private readonly List<object> elements;

		public ArrayList()
		{
			elements = new List<object>();
		}

		public ArrayList(int capacity)
		{
			elements = new List<object>(capacity);
		}

		public ArrayList(List source)
		{
			elements = new List<object>(source.toArray());
		}

		public bool add(object o)
		{
			elements.Add(o);
			return true;
		}

		public void add(int index, object o)
		{
			elements.Insert(index, o);
		}

		public object get(int index)
		{
			return elements[index];
		}

		public bool isEmpty()
		{
			return elements.Count == 0;
		}

		public object[] toArray()
		{
			return elements.ToArray();
		}

		/// <summary>Returns a new array of the given array's element type, so that the caller
		/// can cast it to that array type.</summary>
		public object[] toArray(object[] a)
		{
			var result = (object[])Array.CreateInstance(a.GetType().GetElementType(), elements.Count);
			elements.CopyTo(result);
			return result;
		}
	}
}
