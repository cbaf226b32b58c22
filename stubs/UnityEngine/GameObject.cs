// Stand-in for the engine's GameObject (UnityEngine): components, active flags and the transform hierarchy, written from this project's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The transform is the first component. activeInHierarchy is false under any inactive or asset
    /// ancestor, and SetActive hands changes to Engine, which wakes or sleeps the subtree.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform _transform;
        internal bool _activeSelf = true;
        internal bool dontDestroyOnLoad;
        internal bool isAsset; // a prefab-like object outside the scene: never active in hierarchy

        /// <summary>
        /// Any tag is accepted here, unlike Unity, which throws for a tag that is not defined.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            // Every new object gets a RectTransform here, unlike Unity, which gives it a plain
            // Transform.
            _transform = new RectTransform();
            _transform._go = this;
            this.components.Add(_transform);
            Engine.Register(this);
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed) return false;
                for (var t = _transform; t != null; t = t._parent)
                    if (!t._go._activeSelf || t._go.isAsset) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (destroyed || _activeSelf == value) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            Engine.OnHierarchyActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)Engine.AddComponent(this, typeof(T));
        public Component AddComponent(System.Type componentType) => Engine.AddComponent(this, componentType);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        internal Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in components)
                if (!c.destroyed && c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            CollectInChildren(this, includeInactive, list, true);
            return list.Count > 0 ? list[0] : default;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            CollectInChildren(this, includeInactive, list, false);
            return list.ToArray();
        }

        static bool CollectInChildren<T>(GameObject go, bool includeInactive, List<T> list, bool firstOnly)
        {
            if (go.destroyed || (!includeInactive && !go.activeInHierarchy)) return false;
            foreach (var c in go.components)
                if (!c.destroyed && c is T t)
                {
                    list.Add(t);
                    if (firstOnly) return true;
                }
            foreach (var child in go._transform._children.ToArray())
                if (CollectInChildren(child._go, includeInactive, list, firstOnly) && firstOnly) return true;
            return false;
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);

        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (var t = _transform; t != null; t = t._parent)
            {
                if (!includeInactive && !t._go.activeInHierarchy) continue;
                var c = t._go.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }
    }
}
