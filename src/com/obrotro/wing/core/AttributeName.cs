using System;
using com.ms.win32;
using Guid=System.Guid;
using String=System.String;

namespace com.obrotro.wing.core
{
/// <summary>Contains standard attribute names that can be set on a resource</summary>
	public sealed class AttributeName
	{
		/// <summary>
		/// Each name is the reserved prefix plus a suffix, so ID is "Obrotro.Id"; Resource
		/// equality and hashing depend on this one.
		/// </summary>
		public const String ID = NamespacePrefix.OBROTRO + "Id"; // NOI18N
		public const String DISPLAY_PATH = NamespacePrefix.OBROTRO + "DisplayPath"; // NOI18N
		public const String DISPLAY_NAME = NamespacePrefix.OBROTRO + "DisplayName"; // NOI18N
		public const String DISPLAY_ICON = NamespacePrefix.OBROTRO + "DisplayIcon"; // NOI18N
		public const String MULTI_IMAGE_ICON = NamespacePrefix.OBROTRO + "MultiImageIcon"; // NOI18N
		public const String MULTI_IMAGE_ICON_INFO = NamespacePrefix.OBROTRO + "MultiImageIconInfo"; // NOI18N
		public const String DESCRIPTION = NamespacePrefix.OBROTRO + "Description"; // NOI18N
		/// <summary>
		/// NAME_OF_SOURCE and ID_AT_SOURCE are plain string keys; nothing here links them to a
		/// Source instance.
		/// </summary>
		public const String NAME_OF_SOURCE = NamespacePrefix.OBROTRO + "NameOfSource"; // NOI18N
		public const String ID_AT_SOURCE = NamespacePrefix.OBROTRO + "IdAtSource"; // NOI18N
		public const String ACCESS_URL = NamespacePrefix.OBROTRO + "AccessURL"; // NOI18N
		public const String ENABLED = NamespacePrefix.OBROTRO + "Enabled"; // NOI18N
		public const String RESOURCE_TYPE = NamespacePrefix.OBROTRO + "ResourceType"; // NOI18N

		/// <summary>
		/// The private constructor stops instances; the class only holds constants.
		/// </summary>
		private AttributeName() {}
	}
}
