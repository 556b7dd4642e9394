namespace com.obrotro.wing.config
{
	/// <summary>Thrown by a factory that cannot create its instance.</summary>
	public class ConfigurationException : System.Exception
	{
	}
}
