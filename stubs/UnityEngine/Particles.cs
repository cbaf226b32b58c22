// Stand-in for the engine's ParticleSystem (UnityEngine): keeps the main settings; nothing is emitted, so playing and stopping change nothing.
namespace UnityEngine
{
    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1,
    }

    public sealed class ParticleSystem : Component
    {
        float _duration = 5f;

        // Writes go straight to the particle system, as the engine's module structs do.
        public struct MainModule
        {
            readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system) { _system = system; }

            public float duration
            {
                get => _system._duration;
                set => _system._duration = value;
            }
        }

        public MainModule main => new MainModule(this);

        public void Play() { }
        public void Play(bool withChildren) { }
        public void Stop() { }
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) { }
    }
}
