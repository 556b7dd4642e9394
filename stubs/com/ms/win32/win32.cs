// Stand-in for the Java class library types that this code was written against: every file
// imports this namespace and none uses a type of it, so it holds one empty type to exist.
namespace com.ms.win32
{
	internal static class Namespace
	{
	}
}
