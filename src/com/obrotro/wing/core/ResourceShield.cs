/*
 * Wraps a resource so that edits land on a private copy: reads pass through to the wrapped
 * resource until a write map is first asked for, after which this object copies that map once and
 * serves both reads and writes from the copy. Attributes and behaviors are copied independently,
 * so writing attributes still leaves behaviors read through.
 */
using System;
using System.Collections;
using com.ms.win32;
using Guid=System.Guid;
using String=System.String;

namespace com.obrotro.wing.core
{
/// <summary>This class encapsulates an existing resource and protects the wrapped
/// resource from modification.
/// </summary>
	public sealed class ResourceShield:Resource
	{
		private Resource wrapped;
		private java.util.Map attributes;
		private java.util.Map behaviors;

		public ResourceShield(Resource toWrap)
		{
			attributes = null;
			behaviors = null;
			wrapped = toWrap;
		}

		public override java.util.Map getAttributesForRead()
		{
			// Before any write, reads return the wrapped resource's own map, so changes made there
			// still show through.
			if (attributes == null)
				return wrapped.getAttributesForRead();
			return attributes;
		}

		public override java.util.Map getAttributesForWrite()
		{
			if (attributes == null)
			{
				java.util.Map originals = wrapped.getAttributesForRead();
				var copies = new java.util.HashMap(originals.size());
			    var keysEnum = originals.keySet().iterator();
				while (keysEnum.hasNext())
				{
                    var key = keysEnum.next();
					// Each value list is copied too, so appending to an attribute here leaves the
					// wrapped list alone; the values themselves are shared.
					var original = (java.util.List)originals.get(key);

					// A null list in the original stays null in the copy.
					copies.put(key, original == null ? null : new java.util.ArrayList(original));
				}
				attributes = copies;
			}
			return attributes;
		}

		public override java.util.Map getBehaviorsForRead()
		{
			if (behaviors == null)
				return wrapped.getBehaviorsForRead();
			return behaviors;
		}

		public override java.util.Map getBehaviorsForWrite()
		{
			if (behaviors == null)
			{
				behaviors = new java.util.HashMap();
				// Only the map is copied; the Behavior objects stay shared with the wrapped
				// resource.
				behaviors.putAll(wrapped.getBehaviorsForRead());
			}
			return behaviors;
		}
	}
}
