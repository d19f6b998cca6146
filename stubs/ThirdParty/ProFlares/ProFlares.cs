// Stands in for the ProFlares lens-flare plugin's namespace, which files import without using a member.
namespace Assets.ProFlares
{
    public static class ProFlaresMarker
    {
    }
}
