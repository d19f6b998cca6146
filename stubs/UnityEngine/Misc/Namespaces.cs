// Stands in for Unity's engine: namespaces the game imports without using their types.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static void IsTrue(bool condition, string message = null)
        {
            if (!condition)
            {
                Debug.LogError("Assertion failed. " + message);
            }
        }
    }
}

namespace UnityEngine.Networking
{
    internal static class NamespaceMarker
    {
    }
}

namespace UnityEngine.TextCore
{
    internal static class NamespaceMarker
    {
    }
}
