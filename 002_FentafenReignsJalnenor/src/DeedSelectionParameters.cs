/*
 * Holds pause lengths and a text-reveal speed for deed selection, serialized inline in whatever
 * owns an instance.
 */
using System;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    [Serializable] public class DeedSelectionParameters {
        public float InitialPause = 0.5f;
        public float SpacingPause = 0.25f;
        public float BackgroundRevealPause = 1f;
        public float PreCardThrowPause = 1f;
        public float TextRevealSpeed = 0.025f;
    }
}
