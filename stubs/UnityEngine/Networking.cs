// Stand-in for the Unity engine's UnityEngine.Networking namespace, which the scripts import
// without using any of its members.
namespace UnityEngine.Networking
{
	internal static class NetworkingNamespace
	{
	}
}
