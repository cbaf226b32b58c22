// Stand-in for engine namespaces that the project's files import but take nothing from (UnityEngine.Assertions, UnityEngine.Playables, Unity.Mathematics): one plain type each, so the imports resolve.
namespace UnityEngine.Assertions
{
    /// <summary>The engine's assertion helpers; no member is called by the project.</summary>
    public static class Assert
    {
    }
}

namespace UnityEngine.Playables
{
    /// <summary>The engine's timeline player component; no member is called by the project.</summary>
    public class PlayableDirector : Behaviour
    {
    }
}

namespace Unity.Mathematics
{
    /// <summary>The math library's function holder; no member is called by the project.</summary>
    public static class math
    {
    }
}
