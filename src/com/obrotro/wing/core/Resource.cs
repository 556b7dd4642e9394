using System;
using System.Collections;
using com.ms.win32;
using Guid=System.Guid;
using String=System.String;

namespace com.obrotro.wing.core
{
/// <summary> A simple contained for arbitrary named attributes. Resources are filtered
/// by Providers and Aggregators based on what their attributes are. If application
/// details (like the application name, icon, or description) are contained in resources, 
/// they must be described using the attributes mechanism.  Attributes and their
/// content should be described on a per Environment project basis.
/// 
/// Attributes are mappings between a name and a list of zero or more values
/// (expressed as a java.util.Map of lists in this interface).
/// The list of values may contain zero or more initial
/// or trailing empty strings (""); such strings are considered to be distinct values.
/// 
/// Resource.getAttribute will return null for all requests on
/// non-existent attributes.
/// 
/// Behaviors are kept in a separate map and are set and retrieved through the
/// behavior methods.
/// 
/// Resource objects are not guaranteed to be immutable (even if returned from a query).
/// Attributes and Behaviors can be added and removed from them dynamically. If
/// publishing a resource, it is important to take a snapshot of the resource in it's
/// current state before publishing it, in case the original resource is altered
/// after publishing it.
/// 
/// As an example of a snapshot, that method ResourceImpl.MemberwiseClone() can
/// be used to shallow-copy a resource. To deep copy a resource, then you would
/// additionally need to copy the Attributes and Behaviors Maps also.
/// </summary>
	public abstract class Resource
	{
		/// <summary> Get access to the attribute map.  The keys are the names of the attributes.
		/// The values are java.util.Lists which contain the values of the attributes.  All
		/// values must be single-element primitive values.  The List will have only one
		/// element if there is only one value associated with an attribute, ie: an application
		/// has one name, but "configured sessions" of the application may have multiple ports
		/// assoicated with them if multiple ICA sessions were created.
		/// 
		/// The map returned from this method may or may not be modifiable; in most cases,
		/// it should not be modified. Each Resource object should document whether it
		/// supports write access to the map or not.
		/// </summary>
		/// <returns> map of attribute name vs values
		/// </returns>
		public abstract java.util.Map getAttributesForRead();

		/// <summary> Get a name-to-java.util.List Map indicating the attributes a Resource has. The list
		/// will contain the set of values set as attributes for each attribute name.
		/// The list will contain 'null' entries if the attribute being set has null values.
		/// 
		/// The map returned from this method may or may not be modifiable. Each resource
		/// object should document whether it supports write access to the map or not.
		/// </summary>
		/// <returns> map of attribute names vs. values
		/// 
		/// </returns>
		public abstract java.util.Map getAttributesForWrite();

		/// <summary> Get a name-to-Behavior Map indicating the Behaviors a Resource has. 
		/// 
		/// The returned Map may or may not be modifiable; returned Maps should document
		/// whether it's okay to modify them. If not, you should copy them into a new
		/// map and then modify.
		/// </summary>
		/// <returns> Map of behavior names vs. Behaviors
		/// 
		/// </returns>
		public abstract java.util.Map getBehaviorsForRead();

		/// <summary> Get a name-to-Behavior Map indicating the Behaviors a Resource has. 
		/// 
		/// The returned Map may or may not be modifiable; returned Maps should document
		/// whether it's okay to modify them. If not, you should copy them into a new
		/// map and then modify.
		/// </summary>
		/// <returns> Map of behavior names vs. Behaviors
		/// 
		/// </returns>
		public abstract java.util.Map getBehaviorsForWrite();

		/// <summary> Test to see if the resource has an attribute with the given name.
		/// 
		/// </summary>
		/// <param name="name">the attribute name
		/// </param>
		/// <returns> true if there is an attribute by name
		/// 
		/// </returns>
		public bool hasAttribute(String name)
		{
			// True even when the list is empty or holds only nulls.
			return getAttributesForRead().containsKey(name);
		}

/// <summary> Returns the first attribute value set or null if the Resource
/// doesn't have the attribute. Note that if multiple values are set as an attribute,
/// this is the only way to get the first value of that attribute. This method
/// does not check for behavior values if an attribute is not found.
/// </summary>
/// <param name="name">the attribute name to lookup
/// 
/// </param>
/// <returns> value, or null if no value is found.
/// 
/// </returns>
		public Object getAttribute(String name)
		{
			java.util.List values = (java.util.List) getAttributesForRead().get(name);
			Object ret = null;
			// An empty list gives null, just like a missing attribute, so the two cannot be told
			// apart here.
			if (values != null && !values.isEmpty())
			{
				ret = values.get(0);
			}
			return ret;
		}

		/// <summary> Returns the first attribute value set as a boolean if the
		/// attribute exists, otherwise returns the default
		/// </summary>
		/// <param name="name">the attribute name to lookup</param>
		/// <param name="def">if the attribute does not exist</param>
		/// <returns>first attribute value as a boolean</returns>
		public virtual bool getBooleanAttribute(String name, bool def)
		{
			Object att = getAttribute(name);
			if (att == null)
				return def;
			// Only "true" in any case counts as true; any other value, "1" and "yes" included,
			// gives false rather than def.
			return String.Equals(att.ToString(), "true", StringComparison.OrdinalIgnoreCase);
		}

/// <summary>
		/// convenience method that returns the value of an attribute as a string
		/// </summary>
		/// <param name="name">attribute name
		/// </param>
		/// <seealso cref="Resource.getAttribute">
		/// </seealso>
		public String getAttributeString(String name)
		{
			Object o = getAttribute(name);
			String ret = null;
			if (o != null)
			{
				ret = o.ToString();
			}
			return ret;
		}

/// <summary> Returns all attribute values set. This method does not check for behavior
/// based attributes.
/// Returned values might contain null or empty arrays, and is NOT guaranteed
/// to be a deep copy of internal data. Be careful about modifying the contained
/// array or values.
/// 
/// </summary>
/// <param name="name">the attribute name to lookup
/// 
/// </param>
/// <returns> array of contained values
/// 
/// </returns>
		public Object[] getAttributeValues(String name)
		{
			java.util.List values = (java.util.List) getAttributesForRead().get(name);
			Object[] ret = null;
			if (values != null)
			{
				// A fresh array, but its elements are the same objects as in the map.
				ret = values.toArray();
			}
			return ret;
		}

		/// <summary>
		/// convenience method that returns the value of an attribute as a string
		/// </summary>
		/// <param name="name">attribute name
		/// </param>
		/// <seealso cref="Resource.getAttributeValues">
		/// </seealso>
		public String[] getAttributeStringValues(String name)
		{
			// Nulls stay null and are not turned into strings; QueryRule.match counts on this to
			// reject them.
			Object[] retval = getAttributeValues(name);
			String[] ret = null;
			if (retval != null)
			{
				ret = new String[retval.Length];
				for (int i = 0; i < retval.Length; ++i)
				{
					// Each element is converted with ToString, so values that are not strings
					// match by their text form.
					ret[i] = (retval[i] != null) ? retval[i].ToString() : null;
				}
			}
			return ret;
		}

		/// <summary>
		/// Return the names of the attributes set on this resource.  Behaviors are not included;
		/// they must be queried by getBehavior().
		/// </summary>
		/// <returns>Iterator for all of the programmatic attribute names (excluding behaviors).</returns>
		public java.util.Iterator getAttributeNames()
		{
			return getAttributesForRead().keySet().iterator();
		}

		/// <summary>
		/// Return the names of the Behaviors a Resource has.
		/// </summary>
		/// <returns>Iterator for all of the behavior names</returns>
		public java.util.Iterator getBehaviorNames()
		{
			return getBehaviorsForRead().keySet().iterator();
		}

		/// <summary>
		/// Sets a single value on a named attribute, replacing any previous values.
		/// </summary>
		public void setAttribute(String name, Object value)
		{
			// A fresh list each time, so values set before are dropped and not shared.
			var values = new java.util.ArrayList(1);
			values.add(0, value);
			getAttributesForWrite().put(name, values);
		}

		/// <summary> Set an array of attributes on a name.
		/// 
		/// </summary>
		/// <param name="name">the attribute to set
		/// </param>
		/// <param name="values">the values to set
		/// 
		/// </param>
		/// <seealso cref="setAttribute">
		/// </seealso>
		public void setAttributeValues(String name, Object[] values)
		{
			// Null is rejected; pass an empty array for an attribute that has no values.
			if (values == null)
			{
				throw new java.lang.IllegalArgumentException("Resource.setAttributeValues cannot have a null param");
			}
			var list = new java.util.ArrayList(values.Length);
			for (int i = 0; i < values.Length; ++i)
			{
				list.add(i, values[i]);
			}
			getAttributesForWrite().put(name, list);
		}

/// <summary>Append an attribute value onto the end of the list.
/// 
/// </summary>
/// <param name="name">the attribute name for which the value is to be appended
/// </param>
/// <param name="value">Object that should be appended to the attribute name's list.
/// 
/// 
/// </param>
/// <seealso cref="Resource.getAttributeValues">
/// </seealso>
		public void appendAttributeValue(String name, Object value)
		{
			// A write map is fetched here, so on a ResourceShield this copies before it appends.
			var list = (java.util.List) getAttributesForWrite().get(name);
			if (list == null)
			{
				// This goes through setAttribute so the new list is always modifiable.
				setAttribute(name, value);
			}
			else
			{
				// Appends to the stored list itself, so others holding that list see the change.
				list.add(value);
			}
		}

		/// <summary>Removes a named Attribute. You must use removeBehavior() to remove a behavior.
		/// 
		/// </summary>
		/// <param name="name">the attribute to remove
		/// 
		/// </param>
		public void  removeAttribute(String name)
		{
			getAttributesForWrite().remove(name);
		}

		/// <summary>Test if the Resource has a behavior</summary>
		public bool hasBehavior(String name)
		{
			return getBehaviorsForRead().containsKey(name);
		}

		/// <summary> Get a behavior with a given name. If the behaviors map
		/// has no such behavior with the name, null is returned.
		/// 
		/// </summary>
		/// <param name="name">the name of the Behavior to get.
		/// </param>
		/// <returns> the Behavior object for the given name
		/// 
		/// </returns>
		public Behavior getBehavior(String name)
		{
			return (Behavior) getBehaviorsForRead().get(name);
		}

		/// <summary> Set a named Behavior on a resource. The behavior should be serializable e.g. Contain variables
		/// that are container classes or Strings. Variables of this type must extend ContainerElement.  For example, a
		/// Behavior for keeping track of all of the servers hosting a MF application may do the following:
		/// 
		/// public ObrotroMutableInfoContainer getVariables(ObrotroContext context);
		/// {
		///	   ObrotroMutableInfoContainer container = new ObrotroMutableInfoContainer();
		///	   container.put(new InfoString("server1"));
		///	   container.put(new InfoString("server2"));
		///	   return container;
		/// }
		/// </summary>
		/// <param name="name"> The name of the behavior.</param>
		/// <param name="behavior"> Must not be null.</param>
		public void setBehavior(String name, Behavior behavior)
		{
			// Null is rejected so that getBehavior returning null always means the name is
			// missing.
			if (behavior == null)
			{
				throw new java.lang.IllegalArgumentException("Resource.setBehavior cannot have a null param");
			}
			this.getBehaviorsForWrite().put(name, behavior);
		}

		/// <summary>Remove a behavior with a given name.
		/// 
		/// </summary>
		/// <param name="name">name of the behavior to remove
		/// 
		/// </param>
		public void removeBehavior(String name)
		{
			this.getBehaviorsForWrite().remove(name);
		}
		
		///<summary>Defines two resources to be Equals if they have the same Obrotro.Id attribute. Throws
		///a RuntimeException if any resources are found without that attribute.
		///</summary>
		///<param name="ob">other resource to check</param>
		///<returns>true iff the resources are Equals (have the same Obrotro.Id attribute), false if otherwise</returns>
		public override bool Equals(Object ob)
		{
			if (!(ob is Resource))
			{
				return false;
			}
			else
			{
				Resource clientRes = (Resource) ob;
				String clientResId;
				String thisResId;
				{
					clientResId = clientRes.getAttributeString(AttributeName.ID);
					thisResId = getAttributeString(AttributeName.ID);
					// Comparing a resource that has no Id throws instead of returning false, so
					// any collection of resources needs every one to carry an Id.
					if (thisResId == null || clientResId == null)
					{
						throw new java.lang.RuntimeException("Resource with no " + AttributeName.ID + " attribute");
					}
					// The Id is compared ordinally and case-sensitively, and only the first value
					// counts.
					return clientResId.Equals(thisResId);
				}
			}
			
		}

///<summary>
/// generates the hash code for the object based on Obrotro.Id attribute. 
/// throws a RuntimeException if the resource has no Obrotro.Id attribute
///</summary>
		///<returns>the hash code</returns>
		public override int GetHashCode()
		{
			// Must follow Equals: the hash comes only from the first Id value, and a missing Id
			// throws.
			var thisResId = getAttributeString(AttributeName.ID);
			if (thisResId == null)
			{
				throw new java.lang.RuntimeException("Resource with no " + AttributeName.ID + " attribute");
			}
			return thisResId.GetHashCode();
		}

		/// <summary>Produces a shallow copy of this resource.
		/// </summary>
		/// <returns>a Copy of this resource.
		/// </returns>
		public virtual Object MemberwiseClone()
		{
			// A shallow copy: a ResourceImpl clone shares its attribute and behavior maps with the
			// original.
			return base.MemberwiseClone();
		}
	}
}
