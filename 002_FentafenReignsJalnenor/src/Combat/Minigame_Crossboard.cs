/*
 * Declares the board surface material and the minigame difficulty levels, whose underlying values
 * rise from Tutorial through NightReaver.
 */
using DG.Tweening;
using MonsterLove.StateMachine;
using UnityEngine;
using Scaffold;
using Sequence = DG.Tweening.Sequence;

namespace Fentafen.Reigns.Jalnenor.Combat
{
    public enum MinigameBoardBackground {
        Stone,
        Wood,
    }

    public enum MinigameDifficulty
    {
        Tutorial,
        VeryEasy,
        Easy,
        Medium,
        Hard,
        VeryHard,
        NightReaver
    }
}
