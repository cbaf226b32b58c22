// Stand-in for the engine's Component, Behaviour, MonoBehaviour and ScriptableObject (UnityEngine), written from this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Components reach lookups through their GameObject _go, and Engine sets the awoken,
    /// enableDelivered and started flags so Awake, OnEnable and Start each run once per component;
    /// ScriptableObject.CreateInstance fills serialized fields before it calls Awake and OnEnable.
    /// </summary>
    public class Component : Object
    {
        internal GameObject _go;
        // life-cycle bookkeeping used by the frame loop
        internal bool awoken;
        internal bool enableDelivered;
        internal bool started;

        public GameObject gameObject => _go;
        public Transform transform => _go?._transform;

        internal override string GetName() => _go != null ? _go.name : base.GetName();
        internal override void SetName(string value)
        {
            if (_go != null) _go.name = value;
            else base.SetName(value);
        }

        public T GetComponent<T>() => _go.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => _go.TryGetComponent(out component);
        public T[] GetComponents<T>() => _go.GetComponents<T>();
        public T GetComponentInChildren<T>() => _go.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => _go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => _go.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => _go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => _go.GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => _go.GetComponentInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                Engine.OnBehaviourEnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled => !destroyed && _enabled && _go != null && _go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine);

        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(this, routine);
        public void StopCoroutine(IEnumerator routine) => Coroutines.Stop(this, routine);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type) => CreateInstance(type, null);

        // Same as CreateInstance, but lets the caller write serialized values before Awake/OnEnable run (used by asset loading).
        internal static ScriptableObject CreateInstance(Type type, Action<ScriptableObject> fill)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            FieldSerialization.FillSerializedFields(so, null, 0);
            fill?.Invoke(so);
            // what the written values left empty is filled as the engine fills it
            if (fill != null) FieldSerialization.FillSerializedFields(so, null, 0);
            Engine.Invoke(so, "Awake");
            Engine.Invoke(so, "OnEnable");
            return so;
        }
    }
}
