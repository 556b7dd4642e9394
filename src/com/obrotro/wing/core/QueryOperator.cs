using System;
using com.ms.win32;
using Guid=System.Guid;
using String=System.String;

namespace com.obrotro.wing.core
{
	/// <summary>A simple comparison operator to be used when using <code>Query</code> and <code>QueryRules</code>.
	/// </summary>
	/// <seealso cref="Query">
	/// </seealso>
	/// <seealso cref="QueryRule">
	/// </seealso>
	///<summary>
	///
	///  This file contains the QueryOperator class, which is used to evaluate comparison operators in
	///  WING queries.  There should be a constant for every comparison operator supported by WING.
	///</summary>
	public sealed class QueryOperator
	{
	    /// <summary>
	    /// Operators are compared by reference in QueryRule, so each new operator must be a single
	    /// shared instance and get its own branch in QueryRule.match.
	    /// </summary>
	    public static readonly QueryOperator HAS_VALUE = new QueryOperator("has value"); // NOI18N
		/// <summary>
		/// Prefix matching is ordinal, and an empty prefix matches any non-null value.
		/// </summary>
		public static readonly QueryOperator HAS_VALUE_STARTING = new QueryOperator("has value starting with"); // NOI18N

		private QueryOperator(String name)
		{
			this.name = name;
		}

        public override String ToString()
		{
			return name;
		}

		private String name;
	}
}
