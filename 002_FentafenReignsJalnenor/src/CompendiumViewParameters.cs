/*
 * Holds selected and deselected item scales, a scaling time and one DOTween ease; both default
 * scales keep z at 1.
 */
using UnityEngine;
using DG.Tweening;

namespace Fentafen.Reigns.Jalnenor
{
    [System.Serializable] public class CompendiumViewParameters
    {
        public Vector3 selectedItemScale = new Vector3(1.2f, 1.2f, 1f);
        public Vector3 deselectedItemScale = new Vector3(1f, 1f, 1f);
        public float selectionScalingTime = 0.2f;
        public Ease ease = Ease.InOutBack;
    }
}
