namespace com.obrotro.wing.core
{
	/// <summary>A named behavior of a resource, supplied by the library's callers.</summary>
	public interface Behavior
	{
	}
}
