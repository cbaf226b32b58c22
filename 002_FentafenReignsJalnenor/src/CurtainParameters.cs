/*
 * Holds curtain drop and raise times with their DOTween eases, a dropped scale and a main-menu
 * delay, all serialized inline in their owner.
 */
using System;
using UnityEngine;
using DG.Tweening;

namespace Fentafen.Reigns.Jalnenor {
    [Serializable] public class CurtainParameters {
        public float DropTime = 2f;
        public Ease DropEase = Ease.OutBack;
        public float RaiseTime = 2f;
        public Ease RaiseEase = Ease.InBack;
        public float DroppedScale = 1.2f;
        public float MainMenuDelay = 1f;
    }
}
