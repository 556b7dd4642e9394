namespace com.obrotro.wing.core
{
	/// <summary>The client device of a Context.</summary>
	public interface DeviceInfo
	{
	}
}
