using System;
using com.ms.win32;
using Guid=System.Guid;
using String=System.String;

namespace com.obrotro.wing.core
{
/// <summary>Defines types of resource.</summary>
	public sealed class ResourceType
	{
		/// <summary>the folder resource</summary>
		public const String FOLDER = NamespacePrefix.OBROTRO + "Folder"; // NOI18N
		
		/// <summary>
		/// Holds constants only; FOLDER comes out as "Obrotro.Folder".
		/// </summary>
		private ResourceType() {}
	}
}
