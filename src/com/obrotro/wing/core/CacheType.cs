using System;
using com.ms.win32;
using Guid=System.Guid;
using String=System.String;

namespace com.obrotro.wing.core
{
	/// <summary>Types of cache that can be optionally defined by an Environment.</summary>
	public sealed class CacheType
	{
		private  String name;
		private CacheType(String name)
		{
			this.name = name;
		}

        public override String ToString()
		{
			return name;
		}

	    /// <summary>
	    /// Instances are compared by reference, so these three are the only values; fromString maps
	    /// names back to them.
	    /// </summary>
	    public static readonly CacheType OPERATION = new CacheType("OPERATION"); // NOI18N
		public static readonly CacheType SCREEN = new CacheType("SCREEN"); // NOI18N
		public static readonly CacheType SESSION = new CacheType("SESSION"); // NOI18N

		/// <summary>Returns the cache type with the given name, or null if there is none.</summary>
		public static CacheType fromString(String str)
		{
			// The comparison is ordinal and case-sensitive, so "session" returns null, and a null
			// argument also yields null.
			if (OPERATION.ToString().Equals(str)) return OPERATION;
			if (SCREEN.ToString().Equals(str)) return SCREEN;
			if (SESSION.ToString().Equals(str)) return SESSION;
			return null;
		}
	}
}
