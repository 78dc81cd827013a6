// Part of the stand-in of the Unity engine: UnityEngine.Audio, UnityEngine.Rendering and UnityEngine.Assertions. src only
// names these namespaces in `using` lines and calls nothing in them; one real type each makes the namespace exist.
namespace UnityEngine.Audio
{
    public class AudioMixer : Object { }
}

namespace UnityEngine.Rendering
{
    public sealed class SortingGroup : Behaviour { }
}

namespace UnityEngine.Assertions
{
    public static class Assert { }
}
