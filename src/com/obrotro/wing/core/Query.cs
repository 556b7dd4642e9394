using System;
using System.Collections;
using com.ms.win32;
using Guid=System.Guid;
using String=System.String;
using com.obrotro.wing.util;

namespace com.obrotro.wing.core
{
/// <summary>A structured container for requesting application details from an Aggregator.
	/// This class logically ANDs the results of a set of <code>QueryRule</code>s.
	/// </summary>
	/// <seealso cref="QueryRule">
	/// </seealso>
	public sealed class Query
	{
		private java.util.Set queryRules;

		/// <summary> Construct a empty query.
		/// Resources will only match a query iff they match ALL query rules, so querying with no
		/// query rules will result in all resources matching. 
		/// </summary>
		/// <seealso cref="Query.addRule">
		/// </seealso>
		public Query()
		{
			// A new query has no rules, so filter lets every resource through.
			queryRules = new java.util.HashSet(5);
		}

		/// <summary> copy constructor</summary>
		/// <param name="query">the query to copy
		/// </param>
		public Query(Query query)
		{
			queryRules = new java.util.HashSet();
			// Only the set is copied; rules are shared, which is fine because QueryRule never
			// changes after construction.
			Sets.addAll(this.queryRules, query.queryRules);
		}

		/// <summary>After parsing and validation, filter the resources and return an array filtered resources</summary>
		/// <param name="toFilter">array of all possible resources
		/// </param>
		/// <returns> array of resources that satisfies this query object.
		/// </returns>
		public Resource[] filter(Resource[] toFilter)
		{
			java.util.ArrayList filteredResList = new java.util.ArrayList();
			// Order is kept, and a null array throws before the loop runs.
			for (int i = 0; i < toFilter.Length; ++i)
			{
				Resource curRes = toFilter[i];
				java.util.Iterator iter = queryRules.iterator();
				bool include = true;
				while (iter.hasNext())
				{
					QueryRule rule = (QueryRule) iter.next();
					if (!rule.test(curRes))
					{
						include = false;
						// Rules are ANDed, so the first failing rule excludes the resource without
						// testing the rest.
						break;
					}
				}
				if (include)
					filteredResList.add(curRes);
			}
			return (Resource[]) filteredResList.toArray(new Resource[0]);
		}

		/// <summary>Accessor for query rules</summary>
		///	<returns>Returns Query rules</returns>
		public java.util.Set getRules()
		{
			// This returns the live set, so callers that change it also change this query's
			// result, equality and hash.
			return queryRules;
		}
		
		/// <summary> Add a single query rule to this query.</summary>
		/// <param name="rule">rule to add
		/// </param>
		/// <seealso cref="addRule">
		/// </seealso>
		public void  addRule(QueryRule rule)
		{
			// The set is a HashSet, so adding an equal rule twice keeps just one.
			queryRules.add(rule);
		}

		///<summary>Test if one query object is the Equals as another</summary>
		///<param name="ob">query object to test
		///</param>
		/// <returns>returns true iff t.QueryRule has the Equals rules as this.QueryRule</returns>
		public override bool Equals(Object ob)
		{
			if (!(ob is Query))
			{
				return false;
			}
			Query t = (Query) ob;
			// Equality depends on QueryRule.Equals and GetHashCode.
			return queryRules.Equals(t.queryRules);
		}

		///<summary>the hash code for a query
		///</summary>
		///<returns>hash code
		///</returns>
		public override int GetHashCode()
		{
			int theHash = 0;
			java.util.Iterator iter = queryRules.iterator();
			while (iter.hasNext())
			{
				Object a = iter.next();
				// XOR does not depend on order, so equal sets hash the same however they are
				// iterated.
				theHash ^= a.GetHashCode();
			}
			return theHash;
		}

		/// <summary>Generates this query as a string</summary>
		/// <returns>String that represents this query</returns>
		public override String ToString()
		{
			String sb = "";
			java.util.Iterator iter = queryRules.iterator();
			while (iter.hasNext())
			{
				// Rules are joined as "(r1) AND (r2)"; an empty query gives "".
				if (sb.Length > 0)
					sb = sb + (" AND ");
				sb = sb + ("(" + iter.next()  + ")");
				}
			return sb;
		}
	}
}
