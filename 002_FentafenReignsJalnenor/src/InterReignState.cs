using MonsterLove.StateMachine;
using Scaffold;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    /// <summary>
    /// Phases of the screen between reigns, in the order they appear.
    /// </summary>
    public enum InterReignState
    {
        // No state
        None,
        
        // Death sequence
        Death,
        
        // Rog states
        Onboarding,
        RunReview,
        Leveling,
        Unlocks,
        Ending,
        
        // Closing state before the scene finishes
        Complete
    }
}
