// Stand-in for the engine's player loop (UnityEngine): life-cycle calls, activation, deferred destruction and frames, written from this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Engine holds the scene's objects and behaviours and drives them. AddComponent and activation
    /// changes call Wake and Sleep, and Destroy requests wait in pendingDestroy. RunFrame runs
    /// Start, coroutines, Update, LateUpdate and the due destroys in FramePhase order, and
    /// coroutines read phase as it goes.
    /// </summary>
    internal enum FramePhase { Idle, Start, FixedUpdate, Update, LateUpdate, EndOfFrame, Destroy }

    internal static class Engine
    {
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<Transform> roots = new List<Transform>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static FramePhase phase = FramePhase.Idle;

        // Placeholder objects made for a component's empty fields; the ones the host has replaced before the
        // component first wakes (a prefab's, once its file is read) are destroyed then, so they never run.
        sealed class Placeholder
        {
            internal object target;
            internal FieldInfo field;
            internal Object value;
            internal GameObject created;
        }

        static readonly Dictionary<Component, List<Placeholder>> placeholders = new Dictionary<Component, List<Placeholder>>(ReferenceEqualityComparer.Instance);

        internal static void Register(GameObject go)
        {
            gameObjects.Add(go);
            roots.Add(go._transform);
        }

        internal static void RecordPlaceholder(Component owner, object target, FieldInfo field, Object value, GameObject created)
        {
            if (!placeholders.TryGetValue(owner, out var list)) placeholders[owner] = list = new List<Placeholder>();
            list.Add(new Placeholder { target = target, field = field, value = value, created = created });
        }

        internal static void DropReplacedPlaceholders(Component c)
        {
            if (!placeholders.Remove(c, out var list)) return;
            foreach (var p in list)
                if (!ReferenceEquals(p.field.GetValue(p.target), p.value)) DestroyNow(p.created);
        }

        internal static bool IsInAsset(GameObject go)
        {
            for (var t = go._transform; t != null; t = t._parent)
                if (t._go.isAsset) return true;
            return false;
        }

        // Types of the engine stand-in itself (not filled like scene objects).
        internal static bool IsEngineType(Type t)
        {
            var ns = t.Namespace ?? "";
            return ns == "UnityEngine" || ns.StartsWith("UnityEngine.") || ns == "TMPro" || ns.StartsWith("Unity.") || ns.StartsWith("DG.Tweening");
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (Object.IsNull(go)) throw new NullReferenceException("AddComponent on a destroyed GameObject");
            if (typeof(Transform).IsAssignableFrom(type)) return go._transform;
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface)
                throw new ArgumentException($"AddComponent: {type.Name} is not a concrete component type");
            var c = (Component)Activator.CreateInstance(type, true);
            c._go = go;
            go.components.Add(c);
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            if (!IsEngineType(type)) FieldSerialization.FillSerializedFields(c, c, 0);
            if (!c.destroyed && go.activeInHierarchy) Wake(c);
            return c;
        }

        // Awake once, then OnEnable when the behaviour is enabled.
        internal static void Wake(Component c)
        {
            if (c.destroyed) return;
            if (!c.awoken)
            {
                DropReplacedPlaceholders(c);
                c.awoken = true;
                Invoke(c, "Awake");
            }
            if (c.destroyed || !c._go.activeInHierarchy) return;
            if (c is Behaviour b && b._enabled && !c.enableDelivered)
            {
                c.enableDelivered = true;
                Invoke(c, "OnEnable");
            }
        }

        static void Sleep(Component c)
        {
            if (c.enableDelivered)
            {
                c.enableDelivered = false;
                Invoke(c, "OnDisable");
            }
            if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
        }

        internal static void OnHierarchyActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (wasActive == now) return;
            if (now) ActivateTree(go);
            else DeactivateTree(go);
        }

        static void ActivateTree(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                Wake(c);
            }
            foreach (var child in go._transform._children.ToArray())
                if (child._go._activeSelf && child._go.activeInHierarchy) ActivateTree(child._go);
        }

        static void DeactivateTree(GameObject go)
        {
            foreach (var c in go.components.ToArray()) Sleep(c);
            foreach (var child in go._transform._children.ToArray())
                if (child._go._activeSelf) DeactivateTree(child._go);
        }

        internal static void OnBehaviourEnabledChanged(Behaviour b)
        {
            if (b.destroyed || !b._go.activeInHierarchy) return;
            if (b._enabled) Wake(b);
            else if (b.enableDelivered)
            {
                b.enableDelivered = false;
                Invoke(b, "OnDisable");
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, delay)));
        }

        static void ProcessPendingDestroys()
        {
            for (int guard = 0; guard < 16; guard++)
            {
                var due = pendingDestroy.FindAll(p => p.Value <= Time.time);
                if (due.Count == 0) return;
                pendingDestroy.RemoveAll(p => p.Value <= Time.time);
                foreach (var p in due) DestroyNow(p.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the Transform component is not allowed; destroy the GameObject instead.");
                    return;
                case Component c:
                    Sleep(c);
                    if (c.awoken) Invoke(c, "OnDestroy");
                    placeholders.Remove(c);
                    c._go.components.Remove(c);
                    if (c is MonoBehaviour mb) behaviours.Remove(mb);
                    c.destroyed = true;
                    break;
                default:
                    if (obj is ScriptableObject)
                    {
                        Invoke(obj, "OnDisable");
                        Invoke(obj, "OnDestroy");
                    }
                    obj.destroyed = true;
                    break;
            }
            pendingDestroy.RemoveAll(p => ReferenceEquals(p.Key, obj));
        }

        static void DestroyGameObject(GameObject go)
        {
            var all = new List<GameObject>();
            Collect(go, all);
            if (go.activeInHierarchy) DeactivateTree(go);
            foreach (var g in all)
                foreach (var c in g.components.ToArray())
                {
                    if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
                    if (c.awoken && !c.destroyed) Invoke(c, "OnDestroy");
                }
            var t = go._transform;
            if (t._parent != null) t._parent._children.Remove(t);
            else roots.Remove(t);
            foreach (var g in all)
            {
                foreach (var c in g.components)
                {
                    c.destroyed = true;
                    placeholders.Remove(c);
                    if (c is MonoBehaviour mb) behaviours.Remove(mb);
                }
                g.destroyed = true;
                gameObjects.Remove(g);
            }
        }

        static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (var child in go._transform._children) Collect(child._go, into);
        }

        // Finds a method by name on the type or its bases, any access level, with the given parameter types.
        internal static MethodInfo FindMethod(Type type, string name, Type[] parameters)
        {
            var key = (type, name, parameters.Length);
            if (methodCache.TryGetValue(key, out var cached)) return cached;
            MethodInfo found = null;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
            {
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, parameters, null);
                if (found != null) break;
            }
            methodCache[key] = found;
            return found;
        }

        // Calls a life-cycle method if the object has one; an exception is logged, as the engine does, and the loop goes on.
        internal static object Invoke(object target, string method, params object[] args)
        {
            var types = args.Length == 0 ? Type.EmptyTypes : Array.ConvertAll(args, a => a.GetType());
            var m = FindMethod(target.GetType(), method, types);
            if (m == null) return null;
            try
            {
                return m.Invoke(target, args.Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        static void CallEach(MonoBehaviour[] list, string method)
        {
            foreach (var b in list)
                if (b.started && b.isActiveAndEnabled) Invoke(b, method);
        }

        internal static void RunFrame(float deltaTime)
        {
            Time.Advance(deltaTime);
            phase = FramePhase.Start;
            // Start, before the first Update of each behaviour (also for the ones created by another Start)
            for (int guard = 0; guard < 8; guard++)
            {
                bool any = false;
                foreach (var b in behaviours.ToArray())
                {
                    if (b.started || !b.awoken || !b.isActiveAndEnabled) continue;
                    b.started = true;
                    any = true;
                    if (Invoke(b, "Start") is IEnumerator routine) b.StartCoroutine(routine);
                }
                if (!any) break;
            }
            var snapshot = behaviours.ToArray();
            // Behaviours get no FixedUpdate call here, and the fixed step runs once per frame,
            // unlike Unity, which calls FixedUpdate on every physics step, none or several times a
            // frame.
            phase = FramePhase.FixedUpdate;
            Coroutines.Resume(FramePhase.FixedUpdate);
            phase = FramePhase.Update;
            CallEach(snapshot, "Update");
            Coroutines.Resume(FramePhase.Update);
            phase = FramePhase.LateUpdate;
            CallEach(snapshot, "LateUpdate");
            phase = FramePhase.EndOfFrame;
            Coroutines.Resume(FramePhase.EndOfFrame);
            // Due destroys run after end-of-frame coroutines, unlike Unity, which destroys before
            // rendering and so before WaitForEndOfFrame resumes; here those coroutines still see
            // objects destroyed that frame.
            phase = FramePhase.Destroy;
            ProcessPendingDestroys();
            phase = FramePhase.Idle;
        }

        internal static void Broadcast(string method, object[] args, bool activeOnly)
        {
            foreach (var b in behaviours.ToArray())
            {
                if (b.destroyed || !b.awoken || (activeOnly && !b.isActiveAndEnabled)) continue;
                Invoke(b, method, args);
            }
        }
    }
}
