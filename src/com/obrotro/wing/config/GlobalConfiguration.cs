namespace com.obrotro.wing.config
{
	/// <summary>The global configuration handed to the factories.</summary>
	public interface GlobalConfiguration
	{
	}
}
