using System;
using com.ms.win32;
using Guid=System.Guid;
using String=System.String;
using Component=com.obrotro.wing.Component;
using AccessTokenException=com.obrotro.wing.AccessTokenException;
using SourceIOException=com.obrotro.wing.SourceIOException;


namespace com.obrotro.wing.core
{
	///<summary>
	///
	///  A Provider is the basic building block of any WING service.  It provides a wrapper that will
	///  encapsulate it's ability to return Resources provided by providers underneath it in the WING
	///  tree topology.  Provider instances always define a single query method from which providers
	///  will execute queries and return results of those queries.  As well, Providers define a dispose
	///  method for cleaning up resources referenced by the provider.  This interface is designed to be
	///  generic enough such that instances of this interface will be service agnostic.
	///</summary>
	public interface Provider:Component
	{
		/// <summary> Queries for a set of Resources.
		/// . It is expected that Source nodes will typically return all resources from which they can provide
		/// access to remotely-hosted executables AND content (although they are	expected to filter on
		/// the client's access conditions).  Transformer, Aggregator and Provider nodes should generally return 
		/// only the subsets of resources as the filter and transformer algorithms they employ permit. 
		/// </summary>
		/// <param name="query">the Operation to execute
		/// </param>
		/// <param name="env">The environment which contains state information for the call.
		/// 
		/// </param>
		/// <exception cref="AccessTokenException">if a call to the Provider had insufficient access conditions 
		/// or identity from some source or service. This exception indicates that the provider did a look up AND MAY have
		/// tried to do a look up in a non-interactive fashion. To force re-authenication, please see getAccessConditions() 
		/// method on the context, and check if the server has already tried to force re-auth on that source or service
		/// </exception>
		/// <exception cref="SourceIOException">if any data source the provider interacts with throws a data error
		/// </exception>
		
		QueryResult findResources(Query query, Context env);

		/// <summary> Disposes of any heavy-weight resources used by the provider such that
		/// next query on this provide Get "cold started".  grain of cold starting 
		/// can vary from Em to Em -- the Source Resource Pool cold start
		/// feature can cold start large chunks (eg: queued) when it loses track of many
		/// resources
		/// This method should return without having to perform a blocking operation.
		/// </summary>
		void dispose();
	}
}
