using System;
using com.ms.win32;
using Guid=System.Guid;
using String=System.String;
using ConfigurationException=com.obrotro.wing.config.ConfigurationException;
using GlobalConfiguration=com.obrotro.wing.config.GlobalConfiguration;

namespace com.obrotro.wing.core
{
	///<summary>
	///
	///  This interface defines the source provider factory node interface.  Library files that
	///  implement WING source nodes should provide an implementation of this interface.  An implementing
	///  class must extend com.obrotro.wing.common.SourceBase.
	///</summary>
	///
	///<seealso cref="com.obrotro.wing.core.Source">
	///</seealso>
	public interface SourceFactory
	{
		/// <summary>Gets an instance of a Source. Source instances always must implement
		/// Provider (and therefore Component) and specifically, SourceImpl.
		/// </summary>
		/// <param name="staticEnv">the static environment of the factory
		/// </param>
		/// <param name="params">the parameters for the source instance
		/// </param>
		/// <returns> an instance of source. If this source retreieval fails, it throws a
		/// ConfigurationException.
		/// </returns>
		Source createSource(StaticEnvironmentAdaptor staticEnv, GlobalConfiguration globalConfig, java.util.Map @params) /*throws ConfigurationException*/;
	}
}
