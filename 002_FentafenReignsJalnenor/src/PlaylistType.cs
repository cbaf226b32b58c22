/*
 * Legacy playlist enum; its Obsolete attribute makes every use a build warning.
 */
using System;
using DG.Tweening;
using MonsterLove.StateMachine;
using Scaffold;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Playables;

[Obsolete]
public enum PlaylistType
{
    None,
    Battle,
    Calm,
    Intense,
    LucyCalm,
    LucyIntense
}
