// Stand-in for the studio framework's extension methods (Scaffold.Extensions), written from this project's callers.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Scaffold
{
    public static class Extensions
    {
        /// <summary>The object itself, or null when it is a destroyed engine object, so that <c>x.Ref()?.M()</c> is safe.</summary>
        public static T Ref<T>(this T obj) where T : class
        {
            if (obj is Object engineObject && engineObject == null)
            {
                return null;
            }

            return obj;
        }

        // STRINGS ---

        public static bool IsNotNullOrWhiteSpace(this string text) => !string.IsNullOrWhiteSpace(text);

        /// <summary>The text without the suffix when it ends with it, else the text unchanged.</summary>
        public static string RemoveSuffix(this string text, string suffix)
            => !string.IsNullOrEmpty(suffix) && text.EndsWith(suffix, System.StringComparison.Ordinal) ? text.Substring(0, text.Length - suffix.Length) : text;

        /// <summary>Removes trailing white space (line breaks included) from the builder and returns it.</summary>
        public static StringBuilder TrimEnd(this StringBuilder builder)
        {
            var length = builder.Length;
            while (length > 0 && char.IsWhiteSpace(builder[length - 1]))
            {
                length--;
            }

            builder.Length = length;
            return builder;
        }

        // COLLECTIONS ---

        /// <summary>Adds the item unless the list already holds it.</summary>
        public static void AddDistinct<T>(this List<T> list, T item)
        {
            if (!list.Contains(item))
            {
                list.Add(item);
            }
        }

        /// <summary>A random element (engine random); the list must not be empty.</summary>
        public static T RandomElement<T>(this IList<T> list) => list[Random.Range(0, list.Count)];

        /// <summary>A random element (engine random), or the default when there is none.</summary>
        public static T RandomElementOrDefault<T>(this IList<T> list)
            => list == null || list.Count == 0 ? default : list[Random.Range(0, list.Count)];

        /// <summary>Puts the elements in a random order (engine random).</summary>
        public static void Shuffle<T>(this IList<T> list)
        {
            for (var i = list.Count - 1; i > 0; i--)
            {
                var j = Random.Range(0, i + 1);
                (list[i], list[j]) = (list[j], list[i]);
            }
        }

        // VECTORS AND COLOURS ---

        public static bool Approximately(this Vector2 a, Vector2 b) => Mathf.Approximately(a.x, b.x) && Mathf.Approximately(a.y, b.y);

        public static Vector2 SetX(this Vector2 v, float x) => new Vector2(x, v.y);

        public static Vector2 SetY(this Vector2 v, float y) => new Vector2(v.x, y);

        public static Vector3 SetX(this Vector3 v, float x) => new Vector3(x, v.y, v.z);

        public static Vector3 SetY(this Vector3 v, float y) => new Vector3(v.x, y, v.z);

        public static Color SetA(this Color c, float a) => new Color(c.r, c.g, c.b, a);

        // COMPONENTS ---

        /// <summary>The component's transform as a RectTransform (null when it is a plain Transform).</summary>
        public static RectTransform GetRT(this Component component) => component.transform as RectTransform;

        public static void SetAlpha(this CanvasGroup group, float alpha) => group.alpha = alpha;

        public static void SetColour(this UnityEngine.UI.Graphic graphic, Color colour) => graphic.color = colour;

        public static void SetEnabled(this Behaviour behaviour, bool enabled) => behaviour.enabled = enabled;
    }
}
