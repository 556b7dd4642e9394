using System;
using com.ms.win32;
using Guid=System.Guid;
using String=System.String;

namespace com.obrotro.wing.core
{
	/// <summary>This is the default WING implementation of the Resource interace. It provides basic local
	/// functionality of attribute setting/getting, but does not implement publishing and subscribing. 
	/// </summary>
	public sealed class ResourceImpl:Resource
	{
		private java.util.Map attributes;
		private java.util.Map behaviors;

		public ResourceImpl()
		{
			// Read and write return the same map, so a write is seen by readers straight away.
			attributes = new java.util.HashMap(15);
			behaviors = new java.util.HashMap(5);
		}

		public override java.util.Map getAttributesForRead() { return attributes; }
        public override java.util.Map getAttributesForWrite() { return attributes; }
		public override java.util.Map getBehaviorsForRead() { return behaviors; }
		public override java.util.Map getBehaviorsForWrite() { return behaviors; }
	}
}
