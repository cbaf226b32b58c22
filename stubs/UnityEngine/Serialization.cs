// Stand-in for the engine's field serialization (UnityEngine): which fields are serialized, scene-like filling of empty fields, and Instantiate's copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class FieldSerialization
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        /// <summary>
        /// Unity's serializer follows up to 10 levels of nested classes. Filling and copying here
        /// give up sooner: FillSerializedFields returns and CopyValue yields null once depth passes
        /// 7.
        /// </summary>
        const int MaxClassDepth = 7;
        const int MaxPlaceholderDepth = 3;
        static int placeholderDepth;
        // objects made for placeholders just now, with the GameObject that was created for each
        static readonly Dictionary<Object, GameObject> createdObjects = new Dictionary<Object, GameObject>(ReferenceEqualityComparer.Instance);

        static bool IsEngineBase(Type t) =>
            t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
            || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(ValueType);

        // Public or [SerializeField]/[SerializeReference] instance fields of serializable types, including inherited private ones.
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var cached)) return cached;
            var list = new List<FieldInfo>();
            var chain = new List<Type>();
            for (var t = type; t != null && !IsEngineBase(t); t = t.BaseType) chain.Insert(0, t);
            foreach (var t in chain)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    bool byRef = f.IsDefined(typeof(SerializeReference), false);
                    if (!(f.IsPublic || byRef || f.IsDefined(typeof(SerializeField), false))) continue;
                    if (byRef ? f.FieldType.IsValueType : !IsSerializableType(f.FieldType, true)) continue;
                    list.Add(f);
                }
            var arr = list.ToArray();
            fieldCache[type] = arr;
            return arr;
        }

        static bool IsSystemType(Type t) => (t.Namespace ?? "").StartsWith("System");

        internal static bool IsSerializableType(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return t != typeof(IntPtr) && t != typeof(UIntPtr);
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsPointer) return false;
            if (t.IsArray) return allowCollection && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), false);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return allowCollection && IsSerializableType(t.GetGenericArguments()[0], false);
            if (t.IsGenericTypeDefinition || IsSystemType(t)) return false;
            if (Engine.IsEngineType(t)) return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract;
        }

        // ---- scene-like filling of empty serialized fields ----

        // owner: the component whose object carries placeholders (null for assets).
        internal static void FillSerializedFields(object target, Component owner, int depth)
        {
            if (depth > MaxClassDepth) return;
            foreach (var f in SerializedFields(target.GetType()))
            {
                if (f.IsDefined(typeof(SerializeReference), false)) continue;
                if (f.FieldType.IsValueType)
                {
                    // a [Serializable] struct of the project's holds fields to fill as well
                    if (f.FieldType.IsPrimitive || f.FieldType.IsEnum || Engine.IsEngineType(f.FieldType) || IsSystemType(f.FieldType)) continue;
                    var boxed = f.GetValue(target);
                    FillSerializedFields(boxed, owner, depth + 1);
                    f.SetValue(target, boxed);
                    continue;
                }
                var current = f.GetValue(target);
                if (current != null)
                {
                    // a [Serializable] class already made by an initialiser is filled inside as well
                    if (!(current is Object) && !(current is string) && !(current is IEnumerable) && !Engine.IsEngineType(current.GetType()) && IsSerializableType(current.GetType(), false))
                        FillSerializedFields(current, owner, depth + 1);
                    // nor is an element of an array or list of [Serializable] classes ever null: each is made and filled
                    else if (current is IList list && (f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.IsGenericType ? f.FieldType.GetGenericArguments()[0] : null) is Type e
                        && !e.IsValueType && e != typeof(string) && !typeof(Object).IsAssignableFrom(e) && !Engine.IsEngineType(e) && IsSerializableType(e, false))
                        for (int i = 0; i < list.Count; i++)
                            if (list[i] == null) list[i] = Placeholder(e, f.Name, target, owner, depth);
                            else FillSerializedFields(list[i], owner, depth + 1);
                    continue;
                }
                // Unity leaves an unassigned Object reference null, but here ObjectPlaceholder
                // makes a GameObject, component or asset for it. Empty strings, arrays, lists and
                // new class instances are made as Unity does.
                var v = Placeholder(f.FieldType, f.Name, target, owner, depth);
                if (v == null) continue;
                f.SetValue(target, v);
                if (v is Object o && createdObjects.Remove(o, out var created) && owner != null)
                    Engine.RecordPlaceholder(owner, target, f, o, created);
            }
        }

        static object Placeholder(Type t, string fieldName, object target, Component owner, int depth)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            if (typeof(Object).IsAssignableFrom(t)) return ObjectPlaceholder(t, fieldName, target, owner);
            if (t.IsAbstract || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                return null;
            var o = Activator.CreateInstance(t, true);
            FillSerializedFields(o, owner, depth + 1);
            return o;
        }

        static object ObjectPlaceholder(Type t, string fieldName, object target, Component owner)
        {
            if (placeholderDepth >= MaxPlaceholderDepth) return null;
            placeholderDepth++;
            try
            {
                bool asAsset = owner == null || Object.IsNull(owner) || fieldName.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
                if (t == typeof(GameObject))
                {
                    var g = NewChild(fieldName, owner, asAsset);
                    createdObjects[g] = g;
                    return g;
                }
                if (typeof(Component).IsAssignableFrom(t))
                {
                    // a field of a base type (Component, Behaviour, MonoBehaviour) says nothing about what it should hold
                    if (t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) return null;
                    if (!asAsset && !typeof(Transform).IsAssignableFrom(t))
                    {
                        // Unity never wires an empty field to an existing component. This stub may
                        // hand back one already on the owner's object, or for project types on a
                        // parent, that no other field of the target holds.
                        var reuse = FindReusable(t, target, owner);
                        if (reuse != null) return reuse;
                    }
                    if (t.IsAbstract) return null;
                    var go = NewChild(fieldName, owner, asAsset);
                    var made = typeof(Transform).IsAssignableFrom(t) ? go.transform : Engine.AddComponent(go, t);
                    createdObjects[made] = go;
                    return made;
                }
                if (t.IsAbstract) return null;
                if (typeof(ScriptableObject).IsAssignableFrom(t))
                {
                    var so = ScriptableObject.CreateInstance(t);
                    so.name = fieldName;
                    return so;
                }
                if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
                var asset = (Object)Activator.CreateInstance(t, true);
                asset.name = fieldName;
                return asset;
            }
            finally
            {
                placeholderDepth--;
            }
        }

        // Placeholder objects: a child of the owner's object, or (for prefabs and assets) an object outside the scene.
        static GameObject NewChild(string fieldName, Component owner, bool asAsset)
        {
            var go = new GameObject(fieldName);
            if (asAsset) go.isAsset = true;
            else go.transform.SetParent(owner.transform, false);
            return go;
        }

        // A component already on the object (engine types) or on it and its parents (project types) that no other field of the target holds.
        static Component FindReusable(Type t, object target, Component owner)
        {
            var held = new HashSet<object>(ReferenceEqualityComparer.Instance);
            foreach (var f in SerializedFields(target.GetType()))
                if (!f.FieldType.IsValueType && f.GetValue(target) is Component c) held.Add(c);
            bool parentsToo = !Engine.IsEngineType(t);
            for (var tr = owner.transform; tr != null; tr = parentsToo ? tr._parent : null)
            {
                foreach (var c in tr._go.components)
                    if (!c.destroyed && t.IsInstanceOfType(c) && !ReferenceEquals(c, owner) && !held.Contains(c)) return c;
            }
            return null;
        }

        // ---- copies made by Instantiate ----

        internal static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate) return v is Delegate ? null : v;
            if (depth > MaxClassDepth) return null;
            if (map.TryGetValue(v, out var done)) return done;
            if (v is Array arr)
            {
                var copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v)
                {
                    var c = CopyValue(e, map, depth + 1);
                    if (c != null || e == null) copy.Add(c);
                }
                return copy;
            }
            if (IsSystemType(t) || !IsSerializableType(t, false)) return v;
            if (t.IsValueType && Engine.IsEngineType(t)) return v;
            object n = t.IsValueType ? Activator.CreateInstance(t) : Activator.CreateInstance(t, true);
            // Two fields sharing one plain object still share one copy here, because the map
            // returns the first copy. Unity's field serialization gives each field its own copy,
            // except for [SerializeReference] fields.
            if (!t.IsValueType) map[v] = n;
            CopyFields(v, n, map, depth + 1);
            return n;
        }

        // Copies the serialized fields (for engine types: every field of its own) from one object to another.
        internal static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
        {
            var t = from.GetType();
            IEnumerable<FieldInfo> fields = Engine.IsEngineType(t) ? AllOwnFields(t) : SerializedFields(t);
            foreach (var f in fields)
            {
                if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
            }
        }

        static IEnumerable<FieldInfo> AllOwnFields(Type type)
        {
            for (var t = type; t != null && !IsEngineBase(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsLiteral) yield return f;
        }
    }
}
