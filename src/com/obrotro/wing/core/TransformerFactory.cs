using System;
using com.ms.win32;
using Guid=System.Guid;
using String=System.String;
using GlobalConfiguration=com.obrotro.wing.config.GlobalConfiguration;

namespace com.obrotro.wing.core
{
	///<summary>
	///
	///  This interface defines the transformer factory node interface.  Library files that implement
	///  WING transformer nodes should provide an implementation of this interface.  An implementing
	///  class must extend com.obrotro.wing.common.SourceBase.
	///</summary>
	///
	/// <seealso cref="com.obrotro.wing.core.Transformer">
	/// </seealso>
	public interface TransformerFactory
	{
		/// <summary>Gets an instance of a transformer. The created Transfomer instance MUST also
		/// implement Provider, and MUST extend TransformerBase</summary>
		/// <param name="params">the parameters for the source instance
		/// </param>
		/// <param name="globalConfig">Configuration saved from WING Administrative UI that applies to this service instance only</param>
		/// <returns> an instance of transformer
		/// </returns>
		Transformer createTransformer(StaticEnvironmentAdaptor staticEnv, Provider source, GlobalConfiguration globalConfig, java.util.Map @params);
	}
}
