namespace com.obrotro.wing
{
	/// <summary>Thrown by a Provider when a data source it reads fails.</summary>
	public class SourceIOException : System.Exception
	{
	}
}
