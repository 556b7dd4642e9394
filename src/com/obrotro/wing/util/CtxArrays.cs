using System.Collections.Generic;
using String=System.String;

namespace com.obrotro.wing.util
{
	/// <summary>Helpers for arrays.</summary>
	public sealed class CtxArrays
	{
		/// <summary>True iff both arrays hold the same values, order and repeats not counted;
		/// two nulls are equal, a null and an array are not.</summary>
		public static bool areEqualSets(String[] a, String[] b)
		{
			if (a == null || b == null)
			{
				return a == b;
			}
			return new HashSet<String>(a).SetEquals(b);
		}

		private CtxArrays() {}
	}
}
