using System;
using com.ms.win32;
using Guid=System.Guid;
using String=System.String;

namespace com.obrotro.wing.core
{
/// <summary>
	/// The result to a single query.  It encapsulates the results retrieved as a <i>Resource[]</i>, and the status of the
	/// results, expressed as a <i>QueryStatus</i>.
	/// </summary>
	/// <seealso cref="Resource">
	/// </seealso>
	/// <seealso cref="QueryStatus">
	/// </seealso>
	///<summary>
	///
	///  This file defines the QueryResult interface.  It is used to contain results to a query executed by
	///  Aggregator and Provider nodes within a WING tree.
	///</summary>
	public sealed class QueryResult
	{
		/// <summary>
		/// Create a new query result. The QueryStatus will default to <i>QueryStatus.FULL</i>.
		/// </summary>
		/// <param name="resources">Resource[]. Cannot be null.</param>
		public QueryResult(Resource[] resources)
		{
			// Rejecting null here means getResources never returns null.
			if (resources == null)
			{
				throw new java.lang.IllegalArgumentException("resources must be non-null");
			}
			this.resources = resources;
			// Single-argument results are always FULL; use the other constructor for a partial
			// status.
			this.status = QueryStatus.FULL;
		}

        /// <summary>
        /// Create a new query result
        /// </summary>
        /// <param name="resources">
        /// Resource[]. Cannot be null.
        /// </param>
        /// <param name="status">
        /// QueryStatus. Cannot be null.
        /// </param>
		public QueryResult(Resource[] resources, QueryStatus status)
		{
			if (resources == null)
			{
				throw new java.lang.IllegalArgumentException("resources must be non-null");
			}
			if (status == null)
			{
				throw new java.lang.IllegalArgumentException("status must be non-null");
			}
			this.resources = resources;
			this.status = status;
		}

        /// <summary>Get the contained resources</summary>
        public Resource[] getResources()
		{
			return resources;
		}

        /// <summary>Get the result status</summary>
        public QueryStatus getStatus()
		{
			return status;
		}
		/// <summary>
		/// The caller's array is kept as it is, with no copy, so changes to it later show through.
		/// </summary>
		private Resource[] resources; // of Resource
		private QueryStatus status;
		/// <summary>
		/// The empty result.  This is defined to be a QueryResult with no resources
		/// and a status of <i>QueryStatus.FULL</i>.
		/// </summary>
		/// <returns>
		/// The result
		/// </returns>
		public static QueryResult empty()
		{
			return EMPTY;
		}

		/// <summary>
		/// A shared instance; its array is empty, so nobody can change it through getResources.
		/// </summary>
		private static readonly QueryResult EMPTY = new QueryResult(new Resource[0]);

		/// <summary>
		/// The N/A (not applicable) result.  Some aggregators might choose
		/// to use this result to indicate when they do not have information for a query.
		/// This is defined to be a QueryResult with no resources and a status of
		/// <i>QueryStatus.NOT_APPLICABLE</i>.</summary>
		/// <returns>The result</returns>
		public static QueryResult notApplicable()
		{
			return NOT_APPLICABLE;
		}

		/// <summary>
		/// Both of these have no resources; only the status tells "none found" apart from "not
		/// applicable".
		/// </summary>
		private static readonly QueryResult NOT_APPLICABLE = new QueryResult(new Resource[0],
		                                                                     QueryStatus.NOT_APPLICABLE);
	}
}
