namespace com.obrotro.authentication.tokens
{
	/// <summary>An access token put into a Context by an authentication mechanism.</summary>
	public interface AccessToken
	{
	}
}
