// Stand-in for the Unity engine (UnityEngine and its UI/TMPro namespaces); filled in by the engine stand-in work.
namespace UnityEngine
{
    public class Object
    {
    }
}

namespace UnityEngine.UI
{
    public class Text : Object
    {
    }
}
