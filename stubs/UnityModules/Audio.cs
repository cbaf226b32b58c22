// Stand-in for the engine's audio mixer assets (UnityEngine.Audio), written from this project's callers.
namespace UnityEngine.Audio
{
    /// <summary>A mixer asset; the headless engine plays no sound, so it holds nothing.</summary>
    public class AudioMixer : Object
    {
    }
}
