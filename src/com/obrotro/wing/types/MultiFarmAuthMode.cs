/*
 * A closed enumeration: the private constructor leaves the two static fields as the only
 * instances, so values compare by reference, and ToString gives each one's name.
 */
using String=System.String;

namespace com.obrotro.wing.types
{
	/// <summary>Multi-Farm Authentication Mode of an Aggregator.</summary>
	public sealed class MultiFarmAuthMode
	{
		private String name;
		private MultiFarmAuthMode(String name)
		{
			this.name = name;
		}

		public override String ToString()
		{
			return name;
		}

		public static readonly MultiFarmAuthMode HIGHEST_AVAILABLE = new MultiFarmAuthMode("HIGHEST_AVAILABLE"); // NOI18N
		public static readonly MultiFarmAuthMode LOWEST_AVAILABLE = new MultiFarmAuthMode("LOWEST_AVAILABLE"); // NOI18N
	}
}
