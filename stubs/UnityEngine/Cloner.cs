// Stand-in for the engine's Instantiate (UnityEngine): copies an object tree with its components and serialized fields, remapping inner references.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldSpace)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            switch (original)
            {
                case GameObject go:
                    return CloneTree(go, parent, worldSpace, map);
                case Component c:
                    CloneTree(c._go, parent, worldSpace, map);
                    return (Object)map[c];
                case ScriptableObject so:
                    var copy = ScriptableObject.CreateInstance(so.GetType(), n => FieldSerialization.CopyFields(so, n, map, 0));
                    copy.name = so.name + "(Clone)";
                    return copy;
                default:
                    var shallow = original.CloneShallow();
                    shallow.name = original.name + "(Clone)";
                    return shallow;
            }
        }

        static GameObject CloneTree(GameObject original, Transform parent, bool worldSpace, Dictionary<object, object> map)
        {
            // 1. objects and empty components, built while the copy is inactive
            var root = CopyObjects(original, null, map);
            root.name = original.name + "(Clone)";
            root._activeSelf = false;
            // 2. field values, with references into the original tree pointing at the copies
            foreach (var pair in new List<KeyValuePair<object, object>>(map))
                if (pair.Key is Component from && !(from is Transform))
                {
                    var to = (Component)pair.Value;
                    FieldSerialization.CopyFields(from, to, map, 0);
                    if (from is Behaviour b) ((Behaviour)to)._enabled = b._enabled;
                }
            // 3. placement
            if (parent != null) root._transform.SetParent(parent, worldSpace);
            // 4. Awake/OnEnable of the whole copy, as when the components are added
            if (original._activeSelf) root.SetActive(true);
            return root;
        }

        static GameObject CopyObjects(GameObject original, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(original.name);
            map[original] = go;
            go.tag = original.tag;
            go._activeSelf = original._activeSelf;
            if (parent != null) go._transform.SetParent(parent, false);
            go._transform.CopyPlacement(original._transform);
            map[original._transform] = go._transform;
            foreach (var c in original.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy._go = go;
                go.components.Add(copy);
                if (copy is MonoBehaviour mb) Engine.behaviours.Add(mb);
                map[c] = copy;
            }
            foreach (var child in original._transform._children.ToArray())
                if (!child._go.destroyed) CopyObjects(child._go, go._transform, map);
            return go;
        }
    }
}
