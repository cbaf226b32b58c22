// Stand-in for the engine's Transform and RectTransform (UnityEngine): the hierarchy and plain 2D/3D placement, written from this project's callers.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        internal Vector3 _localPosition;
        internal Quaternion _localRotation = Quaternion.identity;
        internal Vector3 _localScale = Vector3.one;

        internal Transform() { }

        public Transform parent
        {
            get => _parent;
            set => SetParent(value, true);
        }

        public int childCount => _children.Count;

        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException here, not the
        /// UnityException that Unity throws.
        /// </summary>
        public Transform GetChild(int index) => _children[index];

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, _parent)) return;
            for (var t = p; t != null; t = t._parent)
                if (ReferenceEquals(t, this)) return; // cannot parent under itself
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool was = _go.activeInHierarchy;
            if (_parent != null) _parent._children.Remove(this);
            else Engine.roots.Remove(this);
            _parent = p;
            if (p != null) p._children.Add(this);
            else Engine.roots.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = p != null ? p.lossyScale : Vector3.one;
                _localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            Engine.OnHierarchyActiveChanged(_go, was);
        }

        static float Div(float a, float b) => b == 0f ? a : a / b;

        List<Transform> Siblings => _parent != null ? _parent._children : Engine.roots;

        public void SetSiblingIndex(int index)
        {
            var s = Siblings;
            s.Remove(this);
            if (index < 0) index = 0;
            if (index > s.Count) index = s.Count;
            s.Insert(index, this);
        }

        /// <summary>
        /// This enumerates a copy taken when the loop starts, so children moved or added during the
        /// loop do not affect it. Unity's enumerator reads the live children by index.
        /// </summary>
        public IEnumerator GetEnumerator() => _children.ToArray().GetEnumerator();

        public Vector3 localPosition
        {
            get => _localPosition;
            set => _localPosition = value;
        }

        public Quaternion localRotation
        {
            get => _localRotation;
            set => _localRotation = value;
        }

        public Vector3 localScale
        {
            get => _localScale;
            set => _localScale = value;
        }

        public Vector3 localEulerAngles
        {
            get => _localRotation.eulerAngles;
            set => _localRotation = Quaternion.Euler(value);
        }

        public Vector3 position
        {
            get => _parent == null ? _localPosition : _parent.TransformPoint(_localPosition);
            set => _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
            set => _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        internal Vector3 lossyScale
        {
            get
            {
                var s = _localScale;
                for (var t = _parent; t != null; t = t._parent) s = Vector3.Scale(s, t._localScale);
                return s;
            }
        }

        internal Vector3 TransformPoint(Vector3 p)
        {
            var local = _localPosition + _localRotation * Vector3.Scale(_localScale, p);
            return _parent == null ? local : _parent.TransformPoint(local);
        }

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            if (_parent != null) p = _parent.InverseTransformPoint(p);
            var q = Quaternion.Inverse(_localRotation) * (p - _localPosition);
            return new Vector3(Div(q.x, _localScale.x), Div(q.y, _localScale.y), Div(q.z, _localScale.z));
        }

        internal virtual void CopyPlacement(Transform from)
        {
            _localPosition = from._localPosition;
            _localRotation = from._localRotation;
            _localScale = from._localScale;
        }

        // Turns about an axis given in local space, by degrees.
        public void Rotate(Vector3 axis, float angle) => _localRotation = _localRotation * Quaternion.AngleAxis(angle, axis);
    }

    // Every object of the stand-in carries a RectTransform (the game is all UI), so casts and GetComponent<RectTransform>() work everywhere.
    // Anchors and pivot stay centred: anchoredPosition is the local position in the plane, and the rect is sizeDelta around it.
    public sealed class RectTransform : Transform
    {
        Vector2 _sizeDelta = new Vector2(100f, 100f);

        public Vector2 sizeDelta
        {
            get => _sizeDelta;
            set => _sizeDelta = value;
        }

        public Vector2 anchoredPosition
        {
            get => new Vector2(_localPosition.x, _localPosition.y);
            set => _localPosition = new Vector3(value.x, value.y, _localPosition.z);
        }

        public Rect rect => new Rect(-_sizeDelta.x / 2f, -_sizeDelta.y / 2f, _sizeDelta.x, _sizeDelta.y);

        internal override void CopyPlacement(Transform from)
        {
            base.CopyPlacement(from);
            if (from is RectTransform r) _sizeDelta = r._sizeDelta;
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            var r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }
    }
}
