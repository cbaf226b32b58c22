// Stand-in for the studio framework's drag tracker (Scaffold.UI.UIDraggable), written from this project's callers.
using UnityEngine;

namespace Scaffold.UI
{
    /// <summary>Whether a pointer is dragging the element. Headless runs have no pointer drags, so it stays false.</summary>
    public class UIDraggable : MonoBehaviour
    {
        public bool IsDragging { get; private set; }
    }
}
