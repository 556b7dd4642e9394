namespace com.obrotro.wing.core
{
	/// <summary>The static environment handed to the factories.</summary>
	public interface StaticEnvironmentAdaptor
	{
	}
}
