// Stand-in for the studio framework's image binding view (Scaffold.Bindings.ImageView), written from this project's callers.
using UnityEngine;

namespace Scaffold.Bindings
{
    /// <summary>The image part of a UI item (the callers only pass it along).</summary>
    public class ImageView : MonoBehaviour
    {
    }
}
