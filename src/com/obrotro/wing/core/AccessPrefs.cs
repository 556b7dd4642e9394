namespace com.obrotro.wing.core
{
	/// <summary>Session-based client preferences of a Context.</summary>
	public interface AccessPrefs
	{
	}
}
