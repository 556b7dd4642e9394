using System;
using com.ms.win32;
using Guid=System.Guid;
using String=System.String;
using AccessTokenValidator=com.obrotro.wing.AccessTokenValidator;
using AccountFormatConverter=com.obrotro.wing.AccountFormatConverter;
using IdentityInfoRequester=com.obrotro.wing.IdentityInfoRequester;
using PasswordChanger=com.obrotro.wing.PasswordChanger;

namespace com.obrotro.wing.core
{
	///<summary>
	///
	///  This file defines the Source interface.  All Source modules must implement this interface
	///  to receive further WING functionality.
	///</summary>
	///
	/// <seealso cref="Provider">
	/// </seealso>
	public interface Source:Provider, PasswordChanger, AccessTokenValidator, AccountFormatConverter, IdentityInfoRequester
	{
		/// <returns> friendly display name of the source
		/// </returns>
		String getName();
	}
}
