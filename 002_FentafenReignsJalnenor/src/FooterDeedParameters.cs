/*
 * Holds one value for footer deeds, a base scale that defaults to 0.7.
 */
using System;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor {
    [Serializable] public class FooterDeedParameters {
        public float baseScale = 0.7f;
    }
}
