namespace com.obrotro.wing
{
	/// <summary>Base of every Provider.</summary>
	public interface Component
	{
	}
}
