// Stand-in for the engine's rendering components Canvas, CanvasGroup, Camera, SpriteRenderer and RectOffset (UnityEngine): inert holders of the values set on them.
using System;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        float _alpha = 1f;

        public float alpha
        {
            get => _alpha;
            set => _alpha = Mathf.Clamp01(value);
        }
    }

    public sealed class Camera : Behaviour
    {
        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var go in Engine.gameObjects)
                    if (go.tag == "MainCamera" && go.activeInHierarchy)
                    {
                        var cam = go.GetComponent<Camera>();
                        if (cam != null && cam.enabled) return cam;
                    }
                return null;
            }
        }
    }

    public sealed class SpriteRenderer : Component
    {
        public bool enabled { get; set; } = true;
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    [Serializable]
    public class RectOffset
    {
        [SerializeField] int m_Top, m_Bottom;

        public int top { get => m_Top; set => m_Top = value; }
        public int bottom { get => m_Bottom; set => m_Bottom = value; }
    }
}
