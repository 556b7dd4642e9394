// Stand-in for the Java class library types that this code was written against.
namespace java.util
{
	public interface Iterator
	{
		bool hasNext();
		object next();
	}

	/// <summary>Walks over a snapshot of a collection's elements.</summary>
	internal sealed class ArrayIterator : Iterator
	{
		private readonly object[] elements;
		private int position;

		internal ArrayIterator(object[] elements)
		{
			this.elements = elements;
		}

		public bool hasNext()
		{
			return position < elements.Length;
		}

		public object next()
		{
			if (!hasNext())
				throw new System.InvalidOperationException("no more elements");
			return elements[position++];
		}
	}
}
