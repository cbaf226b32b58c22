// Stand-in for the studio framework's haptics (Scaffold.Haptics: HapticsEffect, IHapticsManager), written from this project's callers.
using UnityEngine;

namespace Scaffold.Haptics
{
    /// <summary>A haptics asset, played through the haptics service.</summary>
    public class HapticsEffect : ScriptableObject
    {
        public void Play()
        {
            if (Services.Get<IHapticsManager>(false) is HapticsManager haptics)
            {
                haptics.Play(this);
            }
        }
    }

    public interface IHapticsManager
    {
        bool IsSupported { get; }
    }

    /// <summary>
    /// The haptics service with no device: haptics are not supported, so an effect is not played; the last effect
    /// asked for is kept. Registers itself as <see cref="IHapticsManager"/> in Awake.
    /// </summary>
    public class HapticsManager : MonoBehaviour, IHapticsManager
    {
        public bool IsSupported => false;

        /// <summary>The effect most recently asked for.</summary>
        public HapticsEffect LastRequested { get; private set; }

        void Awake() => Services.Register<IHapticsManager>(this);

        void OnDestroy() => Services.Unregister<IHapticsManager>(this);

        internal void Play(HapticsEffect effect) => LastRequested = effect;
    }
}
