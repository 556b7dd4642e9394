using System;
using com.ms.win32;
using Guid=System.Guid;
using String=System.String;
using MultiFarmAuthMode=com.obrotro.wing.types.MultiFarmAuthMode;

namespace com.obrotro.wing.core
{
	/// <summary> This interface is used to construct an aggregator instance. This interface MUST
	/// be implemented by all aggregator module factories.
	/// </summary>
	public interface Aggregator:Provider
	{
		/// <returns> The list of Sources, in the order in which they might be returned.
		/// The order may or may not be the same as the order in which they are specified
		/// in a factory.
		/// </returns>
		java.util.List getSources();

        /// <summary>
        /// Multi-Farm Authentication Mode can be HIGHEST_AVAILABLE or LOWEST_AVAILABLE
        /// </summary>
        /// <returns>This will return either HIGHEST_AVAILABLE or LOWEST_AVAILABLE</returns>
	    MultiFarmAuthMode getMultiFarmAuthenticationMode();

        /// <summary>
        /// Some Aggregators (specifically PSA) allow for setting Multi-Farm Authentication Mode
        /// at run time to change MF based Discovery and Filtering behavior.
        /// </summary>
        /// <param name="mfAuthMode">the authentication mode to use</param>
	    void setMultiFarmAuthenticationMode(MultiFarmAuthMode mfAuthMode);
	}
}
