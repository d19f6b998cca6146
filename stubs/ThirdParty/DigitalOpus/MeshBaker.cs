// Stands in for the Mesh Baker plugin's namespaces, which files import without using a member.
namespace DigitalOpus.MB.Core
{
    public static class MeshBakerMarker
    {
    }
}

namespace DigitalOpus.MB.Core.SceneStitcher
{
    public static class SceneStitcherMarker
    {
    }
}
