// Stand-in for the engine's base Object (UnityEngine): names, the "destroyed equals null" rule, Destroy and Instantiate, written from this project's callers.
using System;

namespace UnityEngine
{
    public class Object
    {
        string _name = "";
        internal bool destroyed;

        public string name
        {
            get => GetName();
            set => SetName(value);
        }

        internal virtual string GetName() => _name;
        internal virtual void SetName(string value) => _name = value ?? "";

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);

        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        public override string ToString() => IsNull(this) ? "null" : $"{name} ({GetType().Name})";

        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            if (target is Component c) target = c.gameObject;
            // This sets the flag on any GameObject, including one that has a parent. Unity keeps
            // only root objects across scene loads and warns for the others.
            if (target is GameObject go) go.dontDestroyOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original, null, false);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Instantiate(original, parent, false);

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
            => (T)Cloner.Instantiate(original, parent, instantiateInWorldSpace);

        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
            => Cloner.Instantiate(original, parent, worldPositionStays);

        internal Object CloneShallow()
        {
            var copy = (Object)MemberwiseClone();
            copy.destroyed = false;
            return copy;
        }
    }
}
