using System;
using com.ms.win32;
using Guid=System.Guid;
using String=System.String;
using ObrotroIdentityToken=com.obrotro.authentication.tokens.AccessToken;
using AccessConditions=com.obrotro.wing.types.AccessConditions;



namespace com.obrotro.wing.core
{
	///<summary>
	///
	///  This file defines the Context interface.  For every request a per session/screen/operation
	///  context is created automatically by StateManager, or by the client.
	///  
	///  The context can be used to query multiple Providers. Preferences may be set at the web client tier
	///  and specified/communicated in a WING context so the Aggregator and Provider direct the query results
	///  appropriately back to the client tier. 
	///
	/// Context caching: Each Provider (eg: Source, Transformer, Aggregator) can be "context" aware -- get previously
	///  set context at a particular level (Operation < Screen < Session) and build on previously collected information.
	///  Eg: 
	///  In case of Metaframe Plugin source, the federated login was set at a particular context level (Operation: 
	///  case of RPCE web client where a single updateResourceSet() supports multiple end-user screens, or Screen:
	///  ICA file reconnect operation that may show a set of applications as tabs). The plugin source sets up a
	///  "context aware source state" (a context aware object which makes sure to always return the "NEWEST" entry
	///  in the context based on the level specified) which is set first in the HashMap (available through
	///  Context.getScreenCache()). Whenever the Source or Provider go down, it can cache further data in
	///  ContextAwareSourceState object.
	///</summary>
	public interface Context
	{
		/// <summary> Retrieves an Access Token earlier inserted into the Context by an authentication mechanism,
		/// which is not part of WING. Providers can get this based on specific source name, and
		/// can then use the same to get further services (eg: ICA or Exchange password) from
		/// that source.
		/// </summary>
		/// <param name="sourceName">source associated with the access token
		/// </param>
		/// <returns> an Access Token associated with that source, or null, if none is found.
		/// </returns>
		ObrotroIdentityToken getAccessToken(String sourceName);

		/// <summary>Retrieves all current access conditions.</summary>
		/// <returns>non-null AccessConditions</returns>
		AccessConditions getAccessConditions();


		/// <summary>
		///  methods for locating preferences specified per session from the client tier by the User
		/// </summary>
		DeviceInfo getClientDeviceInfo();

		/// <summary>Accessor for session-based client preferences</summary>
		/// <returns>AccessPrefs</returns>
		AccessPrefs getAccessPrefs();

		/// <summary>Accessor for user permissions.</summary>
		UserEnvironmentAdaptor getUserEnvironment();

		/// <summary> Method to return a cache of class CacheType. This cache will be non-persistent for the
		/// life of the request. Key for each entry must be a string.   Values can be any objects.
		/// The cache is instantiated when necessary (no need to check for null).  
		/// (From WING 2.2) Type of cache can be one of <i>SESSION</i>, <i>SCREEN</i>, or 
		/// <i>OPERATION</i>.
		/// </summary>
		/// <param name="type">The type of cache that is to be returned in the callers current context.</param>
		/// <returns>Cache type. Will not be null.</returns>
		java.util.Map getCache(CacheType type);

		/// <returns> A name/value mapping that is created on a per Operation basis.
		/// A new Operation is created ONLY on create/start session, on re-connect, and on disconnect.
		/// Updates to resources in a Screen are considered part of the same operation, as the 
		/// same sources/providers are reused across the screens created as a result of an Operation.
		/// With potentially a single call to updateResourceSet() in WING API, and the ability to have
		/// non-ICA and ICA receivers on the client tier both link into the same WING tier. Imagine
		/// a custom client like RPCE which uses a single call to get to WING for MF applications,
		/// creates a couple of user screens, and then the user clicks a link that requires an ICA (or
		/// admin/config UI) screen to be updated (Source.updateResource() -> Source.getOptimizedICAFile()). 
		/// 
		/// Eg 1:  The Federated Sign-on credential (the user supplied username/password/domain) 
		/// needs to be cached in this cache until that user's config link (on an RPCE user screen) 
		/// is clicked, which requires getting a new ICA file.
		/// 
		/// Eg2: PSA (provider) wants to be able to keep a track of same set of servers that support
		/// App S and App R, and use them appropriately to create ICA entries for it's tabs.
		/// 
		/// Caching & scripting is highly useful, but incorrect use of it can cause programs to be too
		/// complex/bulky and behave incorrectly.
		/// </returns>
		java.util.Map getOperationCache();

		/// <returns># A name/value mapping that may be created PER SCREEN. This should be used with
		/// GUI clients that show run-time updates to a single screen (with multiple dynamic
		/// fields).  A new screen cache is created every time a call to something like
		/// updateResourceSet is called on WING, and at the end of it, it is removed, unless
		/// it was set in the "Shared" part of (session-level) Context (available from
		/// getCache(CacheType.SESSION)).
		/// </returns>
		java.util.Map getScreenCache();
	}
}
