// Stand-in for the engine's asset types Sprite, AudioClip, Material and TextAsset (UnityEngine): inert holders, written from this project's callers.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        internal Sprite() { }
    }

    public sealed class AudioClip : Object
    {
        internal AudioClip() { }

        // A blank clip has no samples.
        public float length => 0f;
    }

    public class Material : Object
    {
        internal Material() { }
    }

    public class TextAsset : Object
    {
        readonly string _text;

        internal TextAsset() : this("") { }
        public TextAsset(string text) { _text = text ?? ""; }

        public string text => _text;
    }
}
