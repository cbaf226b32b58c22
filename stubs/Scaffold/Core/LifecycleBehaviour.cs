// Stand-in for the studio framework's behaviour base class with life-cycle hooks (Scaffold.LifecycleBehaviour), written from this project's callers.
using UnityEngine;

namespace Scaffold
{
    /// <summary>
    /// A behaviour whose engine messages call overridable hooks: Awake -> OnAwake, Start -> OnStart,
    /// OnEnable -> OnActivated, OnDisable -> OnDeactivated, OnDestroy -> OnDestroyed.
    /// </summary>
    public abstract class LifecycleBehaviour : MonoBehaviour
    {
        void Awake() => OnAwake();

        void Start() => OnStart();

        void OnEnable() => OnActivated();

        void OnDisable() => OnDeactivated();

        void OnDestroy() => OnDestroyed();

        protected virtual void OnAwake()
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnActivated()
        {
        }

        protected virtual void OnDeactivated()
        {
        }

        protected virtual void OnDestroyed()
        {
        }
    }
}
