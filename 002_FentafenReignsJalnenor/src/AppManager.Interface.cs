/*
 * Lists the application's top-level states as AppStates and declares IAppManager, which reports
 * the current and previous state and offers title, slot-load and reboot calls.
 */
using MonsterLove.StateMachine;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public enum AppStates
    {
        None,
        Splash,
        Title,
        Narrative,
        InterReign,
        Ending,
        Combat,
        StartSelection,
        UnlockSelection,
        Orientation,
        SongMap,
        SongPuzzle,
        PostEnding
    }

    public interface IAppManager
    {
        AppStates CurrentState { get; }
        AppStates LastState { get; }

        void GoToTitle();
        void LoadGame(int slotID);
        void Reboot();
    }
}
