/*
 * Holds reserved name prefixes for attributes and types; OBROTRO must stay const because
 * AttributeName and ResourceType build their const strings from it.
 */
using System;
using com.ms.win32;
using Guid=System.Guid;
using String=System.String;

namespace com.obrotro.wing.core
{
	/// <summary>Reserved namespace prefixes.</summary>
    public sealed class NamespacePrefix
    {
		public const String OBROTRO = "Obrotro."; // NOI18N
		public static readonly String MPS = OBROTRO + "MPS"; // NOI18N
		public static readonly String FOLDER = OBROTRO + "Folder"; // NOI18N

		private NamespacePrefix() {}
    }
}
