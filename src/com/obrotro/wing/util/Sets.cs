namespace com.obrotro.wing.util
{
	/// <summary>Helpers for java.util.Set.</summary>
	public sealed class Sets
	{
		/// <summary>Adds every element of from to to.</summary>
		public static void addAll(java.util.Set to, java.util.Set from)
		{
			java.util.Iterator iter = from.iterator();
			while (iter.hasNext())
			{
				to.add(iter.next());
			}
		}

		private Sets() {}
	}
}
