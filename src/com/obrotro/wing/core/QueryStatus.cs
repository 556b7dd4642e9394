using System;
using com.ms.win32;
using Guid=System.Guid;
using String=System.String;

namespace com.obrotro.wing.core
{
	/// <summary>
	/// Query status object which indicates how complete the set of query results are.
	/// </summary>
	/// <seealso cref="QueryResult">
	/// </seealso>
	///<summary>
	///
	///  This file defines the QueryStatus interface.  Results to queries in WING may have
	///  different status depending on the current state of the tree and the query itself.  Aggregators
	///  can merge results together using their status.
	///</summary>
	public sealed class QueryStatus
	{
		/// <summary>
		/// Precedence rises in order NOT_APPLICABLE 0, FULL 1, PARTIAL_PERSISTENT 2,
		/// PARTIAL_TEMPORARY 3; mergers rely on this ranking.
		/// </summary>
		public static readonly QueryStatus NOT_APPLICABLE = new QueryStatus("NOT_APPLICABLE", 0);
		public static readonly QueryStatus FULL = new QueryStatus("FULL", 1);
		public static readonly QueryStatus PARTIAL_PERSISTENT = new QueryStatus("PARTIAL_PERSISTENT", 2);
		public static readonly QueryStatus PARTIAL_TEMPORARY = new QueryStatus("PARTIAL_TEMPORARY", 3);

		/// <returns>
		/// True iff this query status has a higher precedence than that specified in the argument.
		/// </returns>
		public bool isHigherPrecedenceThan(QueryStatus toComp)
		{
			// Null is rejected instead of being treated as the lowest rank.
			if (toComp == null)
			{
				throw new java.lang.IllegalArgumentException("Cannot compare to null");
			}
			// The comparison is strict, so equal statuses are not higher than one another.
			return this.precedence > toComp.precedence;
		}

        /// <summary>Strings for debugging only</summary>
        public override String ToString()
		{
			return name;
		}

		private readonly String name;
		private readonly int precedence;

		private QueryStatus(String name, int precedence)
		{
			this.name = name;
			this.precedence = precedence;
		}
	}
}
