/*
 * Lists combat minigame backdrops; None is value zero, so default(MinigameBackground) is None.
 */
using DG.Tweening;
using MonsterLove.StateMachine;
using Scaffold;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor.Combat
{
    public enum MinigameBackground
    {
        None,
        Swamps,
        Mountains,
        Village,
        City,
        Forest,
        Road,
        Night,
        Underwater
    }
}
