using System;
using com.ms.win32;
using Guid=System.Guid;
using String=System.String;
using GlobalConfiguration=com.obrotro.wing.config.GlobalConfiguration;

namespace com.obrotro.wing.core
{
	///<summary>
	///
	///  This interface defines the aggregator factory node interface.  Library files that implement
	///  WING aggregator nodes should provide an implementation of this interface.  An implementing
	///  class must extend com.obrotro.wing.common.AggregatorBase.
	///</summary>
	///
	/// <seealso cref="com.obrotro.wing.core.Aggregator">
	/// </seealso>
	public interface AggregatorFactory
	{
		/// <summary>Gets an instance of an aggregator. The created Aggregator instance MUST also
		/// implement Provider, and MUST extend AggregatorBase</summary>
		/// <param name="staticEnv">the static environment for the factory
		/// </param>
		/// <param name="sources">a list of source names and instances, Must not be null
		/// </param>
		/// <param name="globalConfig">These are the Global Configuration static for the Current WING Server instance as specified on the "Defaults" page of the configuration UI
		/// </param>
		/// <param name="params">a list of parameters, Must not be null
		/// </param>
		/// <returns> an instance of the aggregator
		/// </returns>        
		Aggregator createAggregator(StaticEnvironmentAdaptor staticEnv, Provider[] sources, GlobalConfiguration globalConfig, java.util.Map @params);
	}
}
