// Stands in for the RSG promises library's namespace, which ArenaObject imports without using a member.
namespace RSG
{
    public static class PromiseMarker
    {
    }
}
