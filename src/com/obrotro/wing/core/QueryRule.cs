using System;
using com.ms.win32;
using Guid=System.Guid;
using String=System.String;
using com.obrotro.wing.util;


namespace com.obrotro.wing.core
{
/// <summary>This class stores (immutable) rules for performing queries on a Resource.
	/// QueryRules are made up of an attribute name, a comparison operator, and some values.
	/// These rules are combined together in a Query class.
	/// </summary>
	/// <seealso cref="Query">
	/// </seealso>
///<summary>
///
///  This file contains the QueryRule class, which is used to express rules in WING 
///	 queries.
///</summary>
	public sealed class QueryRule
	{
		/// <summary> Construct a query rule
		/// </summary>
		///  <param name="attrName">The name of an attribute to compare against. Can be null.
		///  </param>
		///  <param name="operator">The type of comparison to be made (e.g. QueryOperator.HAS_VALUE).
		///  This must not be null.
		///  </param>
		///  <param name="values">The array of values to be matched against the attribute values; all values of the
		///  QueryRule attribute set parameter are evaluated individually using the QueryOperator, and the results are
		///  ORed.   Therefore, the resource will match this QueryRule if any of the resource's attribute matches with
		///  the QueryRule attribute.  Can be null, in which case <code>test()</code> will always return false.
		///  </param>
		/// <seealso cref="ValueMatching">
		/// </seealso>
		/// <seealso cref="QueryOperator">
		/// </seealso>
		public QueryRule(String attrName, QueryOperator @operator, String[] values)
		{
			// Only the operator is checked; a null attribute name is allowed.
			if (@operator == null)
			{
				throw new java.lang.IllegalArgumentException("operator must be non-null");
			}
			this.attrName = attrName;
			this.@operator = @operator;
			this.values = values;
		}

		/// <summary>Pass a resource through this QueryRule and see if it passes the test</summary>
		/// <param name="r">the resource to run the rule on
		/// </param>
		/// <seealso cref="Resource">
		/// </seealso>
		public bool test(Resource r)
		{
			// A missing attribute gives null and so fails; the values are OR'ed.
			String[] resValues = r.getAttributeStringValues(attrName);
			if (resValues == null)
			{
				return false;
			}

			for (int i = 0; i < resValues.Length; i++)
			{
				if (match(resValues[i]))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>Checks whether a single value to be compared to matches this rule</summary>
		private bool match(String testValue)
		{
			// Null values make every test fail, and so does a null entry in the resource.
			if (testValue == null || values == null)
			{
				return false;
			}

			for (int i = 0; i < values.Length; ++i)
			{
				String val = values[i];

				if (match(testValue, this.@operator, val))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>Executes a query comparison between lhs and rhs strings and returns the result</summary>
		/// <param name="lhs">first operand
		/// </param>
		/// <param name="operator">comparison type
		/// </param>
		/// <param name="rhs">second operand
		/// </param>
		/// <returns> result of the logical expression
		/// </returns>
		private static bool match(String lhs, QueryOperator @operator, String rhs)
		{
			if ((lhs == null) || (rhs == null))
				return false;

			// Reference comparison works because operators are shared singletons.
			if (@operator == QueryOperator.HAS_VALUE)
			{
				return lhs.Equals(rhs);
			}
			else if (@operator == QueryOperator.HAS_VALUE_STARTING)
			{
				// The empty-prefix check is kept apart so its result does not hang on how
				// StartsWith treats "".
				return (rhs.Length == 0 || lhs.StartsWith(rhs, StringComparison.Ordinal));
			}

			// An operator with no branch here matches nothing.
			return false;
		}

		/// <summary>Accessor for the getAttributeName</summary>
		/// <returns>Attribute name
		/// </returns>
		public String getAttributeName()
		{
			return attrName;
		}

		/// <summary>Accessor for the getOperator</summary>
		/// <returns>query Operator
		/// </returns>
		public QueryOperator getOperator()
		{
			return @operator;
		}

		/// <summary>Accessor for the getValues</summary>
		/// <returns>array of values of this rule
		/// </returns>
		public String[] getValues()
		{
			return values;
		}

		/// <summary>Test if this query rule has the Equals content as another</summary>
		/// <param name="ob">query rule to test
		/// </param>
		/// <returns> true if ther rule has the Equals content as this
		/// </returns>
		public override bool Equals(Object ob)
		{
			if (!(ob is QueryRule))
			{
				return false;
			}
			QueryRule t = (QueryRule) ob;
			// Values are compared as sets, so order and duplicates do not matter; this stays in
			// line with the XOR hash.
			return ((String.Equals(attrName, t.attrName) &&
				@operator.Equals(t.@operator) &&
				CtxArrays.areEqualSets(values, t.values)) );
		}

		/// <summary>
		/// Determines if the query rule invoked on is superset of the passed QueryRule. The query rule
		/// "has a" rule is considered a superset of "has value starting with" rule. The Attribute names
		/// must match and the values to be queried should form a <b>super set</b> in the query rule.
		/// Eg: Given the query rule A that is being invoked with A.isSuperSet(B) : 
		/// <code>
		/// A (HAS_VALUE, {a, b, c})  B (HAS_VALUE, {a,b})  => return true
		/// A (HAS_VALUE_STARTING, {a, b, c})  B (HAS_VALUE, {a, a1, a2})  => return true
		/// A (HAS_VALUE_STARTING, {a, b, c})  B (HAS_VALUE_STARTING, {a, a1, a2})  => return true
		///	A (HAS_VALUE_STARTING, {a, b, c})  B (HAS_VALUE_STARTING, {a1, a2})  => return true
		///	A (HAS_VALUE, {a, b, c})  B (HAS_VALUE_STARTING, {a1, a2})  => return false
		///	A (HAS_VALUE, {a, b, c})  B (HAS_VALUE, {d})  => return false
		///	A (HAS_VALUE, {a}) B (HAS_VALUE, {a, b}) => return false
		/// </code>
		/// </summary>
		/// <param name="testRule">Query rule that is being tested as a subset</param>
		/// <returns>true, iff the current query rule obj is a superset of the passed subset (test) rule</returns>
		public bool isSuperSet(QueryRule testRule)
		{
			// null rule is always a subset, hence return false
			// Also in case this (i.e source of comparison) has a null attribute name (subset), then return false
			if ((testRule == null) || (this.attrName == null)) {
				// A null testRule or a null own name means no superset; a null testRule name also
				// fails the next test.
				return false;
			} else if (!this.attrName.Equals(testRule.attrName)) {
				// combine the two rules only if the attribute names are the same
				return false;
			}
			// Works for both operator combinations; for example HAS_VALUE above HAS_VALUE_STARTING
			// is refused.
			if (!firstIsSuperSet(this.@operator, testRule.@operator)) {
				// not the same operator, op for super must be "has value starting with"
				// and op for subset must be "has value". But if the current object does not have
				// a superset operator (as understood by this function) then return false
				return false;
			}
			// Each value is checked with this rule's operator, with the target value as lhs and
			// the source value as prefix.
			if (!firstIsSuperSet(this.values, testRule.values, this.@operator)) {
				// current list of values (source) is not a superset of the list of values in the subset (passed) rule
				return false;
			}
			return true;
		}


		/// <summary>
		/// Returns true if the source operator is considered a super set of (contains) the target operator.
		/// A operator that is understood as a super set of another operator by this class is:
		/// Has_value_starting is a super set of has_value operator. So if the source is has_value_starting, 
		/// then a target with operator has_value or has_value_starting is considered a superset. And if 
		/// the source is has_value, then only the same operator is considered a superset.
		/// </summary>
		/// <param name="sourceOp">Op that is "containing"</param>
		/// <param name="targetOp">Op that is "contained</param>
		/// <returns>True iff the sourceop is of the same type as targetOp or is "has_value_starting" and targetOp is "has_value"</returns>
		private static bool firstIsSuperSet(QueryOperator sourceOp, QueryOperator targetOp) {
			// Equals is not overridden in QueryOperator, so this is reference equality.
			if (sourceOp.Equals(targetOp) || 
				(sourceOp.Equals(QueryOperator.HAS_VALUE_STARTING) && targetOp.Equals(QueryOperator.HAS_VALUE))) {
				// for rule sets to be super set they should be (since for now we don't parse boolean expression)
				// "=" -> "=", "starting with" -> "=" , "starting with" -> "starting with"
				return true;
			}
			else {
				// cannot determine if the source rule is a superset.
				return false;
			}
		}

		/// <summary>
		/// Testes if the second array is a subset of first, using the operator passed.
		/// </summary>
		/// <param name="sourceSet">Containing array</param>
		/// <param name="targetSet">Contained array</param>
		/// <param name="op">operator used to compare the values</param>
		/// <returns>True iff targetSet is subset of sourceSet</returns>
		private static bool firstIsSuperSet(String[] sourceSet, String[] targetSet, QueryOperator op) {
			// Null on either side means no superset, even when both are null.
			if ((sourceSet == null) || (targetSet == null)) {
				return false;
			}
			// An empty targetSet gives true straight away, so any non-null source is a superset of
			// it.
			for (int i = 0; i < targetSet.Length; i++) {
				// iterate though all testValues in the target array
				bool found = false;
				for (int j = 0; j < sourceSet.Length; j++) {
					// iterate through all source values (stop when the value is found)
					if (match(targetSet[i], op, sourceSet[j])) {
						// found the match for the item in the test array
						found = true;
						break;
					}
				}
				if (!found) {
					// check for if the value has been found, and if not stop searching (since it is sufficient
					// that one of them does not match
					return false;
				}
			}
			return true;
		}

		/// <summary>Recalculates the hash code for this rule</summary>
		/// <returns> hash code
		/// </returns>
		public override int GetHashCode()
		{
			// A null name hashes as 0.
			return (attrName != null ? attrName.GetHashCode() : 0) ^ @operator.GetHashCode() ^ hashValues();
		}

		/// <summary> Hash the array of values to be matched against this rule.
		/// </summary>
		private int hashValues()
		{
			var hash = -1426018007;
			if (values != null)
			{
				for (int i = 0; i < values.Length; ++i)
				{
					// test each one and combine them along with any other values currently hashed.
					// A repeated value is hashed once, as Equals does not count repeats.
					if (System.Array.IndexOf(values, values[i]) < i)
						continue;
					var vhash = (values[i] != null) ? values[i].GetHashCode() : -3076811;
					hash = hash ^ vhash;
				}
			}
			return hash;
		}

		public override String ToString()
		{
			return attrName + " " + @operator + " " + valuesToString();
		}

		private String valuesToString()
		{
			if (values == null)
			{
				// A null array shows as "<NULL>", which keeps it apart from an empty array, shown
				// as "".
				return "\"" + NULL_VALUE + "\"";
			}

			if (values.Length < 1)
			{
				return "\"\"";
			}
			else
			{
				String str = "";
				for (int i = 0; i < values.Length; ++i)
				{
					String v = (values[i] != null) ? values[i] : NULL_VALUE;
					if (i > 0)
					{
						// Example: {x, null} prints as "x" OR "<NULL>".
						str += " OR ";
					}
					str += ('"' + v + '"');
				}
				return str;
			}
		}

		private String attrName;
		private QueryOperator @operator;
		private String[] values;

		/// <summary>so we don't rely on default String.toString which might choke on nulls</summary>
		private const String NULL_VALUE = "<NULL>";
	}
}
