namespace com.obrotro.wing.core
{
	/// <summary>User permissions of a Context.</summary>
	public interface UserEnvironmentAdaptor
	{
	}
}
