namespace com.obrotro.wing.types
{
	/// <summary>The current access conditions of a Context.</summary>
	public interface AccessConditions
	{
	}
}
