// Stand-in for the studio framework's RectTransform helper (Scaffold.RectTransformHelper), written from this project's callers.
using UnityEngine;

namespace Scaffold
{
    public static class RectTransformHelper
    {
        /// <summary>Where the transform's pivot lies in the local space of another rect (e.g. for moving a sibling there).</summary>
        public static Vector3 GetLocalPosition(this Transform transform, RectTransform space)
        {
            if (transform == null) return Vector3.zero;
            return space != null ? space.InverseTransformPoint(transform.position) : transform.position;
        }
    }
}
