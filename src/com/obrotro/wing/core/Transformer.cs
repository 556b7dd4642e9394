using System;
using com.ms.win32;
using Guid=System.Guid;
using String=System.String;


namespace com.obrotro.wing.core
{
	///<summary>
	///
	///  This file defines the Transformer interface.  All transformer modules must implement this interface
	///  to receive further WING functionality.
	///</summary>
	public interface Transformer:Provider
	{
		/// <summary> 
		/// Gets the underlying source of a transformer.
		/// </summary>
		/// <returns> Source instance wrapped in a transformer
		/// </returns>
		Provider getSource();
		
		/// <summary>Sets the underlying source of a transformer.</summary>
		void  setSource(Provider value);
	}
}
