namespace com.obrotro.wing
{
	/// <summary>Implemented by Sources.</summary>
	public interface AccessTokenValidator
	{
	}
}
