namespace com.obrotro.wing
{
	/// <summary>Thrown by a Provider whose access conditions or identity were insufficient.</summary>
	public class AccessTokenException : System.Exception
	{
	}
}
