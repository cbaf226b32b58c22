// Stand-in for the engine's persistent events (UnityEngine.Events: UnityEvent, UnityAction), written from this project's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>Listener list shared by the event types; Invoke walks a copy so listeners may add or remove listeners.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        // Runtime listeners are not serialized, so a copied event starts without them.
        [NonSerialized]
        private List<Delegate> m_Listeners;

        private List<Delegate> Listeners => m_Listeners ??= new List<Delegate>();

        protected void Add(Delegate listener)
        {
            if (listener != null)
            {
                Listeners.Add(listener);
            }
        }

        /// <summary>
        /// Removes only the last matching registration, while Unity's RemoveListener removes every
        /// runtime listener with the same target and method.
        /// </summary>
        protected void Remove(Delegate listener)
        {
            var index = Listeners.LastIndexOf(listener);
            if (index >= 0)
            {
                Listeners.RemoveAt(index);
            }
        }

        protected Delegate[] Snapshot() => Listeners.ToArray();

        public void RemoveAllListeners() => Listeners.Clear();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);

        public void Invoke()
        {
            foreach (var listener in Snapshot())
            {
                ((UnityAction)listener)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);

        public void Invoke(T0 arg0)
        {
            foreach (var listener in Snapshot())
            {
                ((UnityAction<T0>)listener)(arg0);
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (var listener in Snapshot())
            {
                ((UnityAction<T0, T1>)listener)(arg0, arg1);
            }
        }
    }
}
