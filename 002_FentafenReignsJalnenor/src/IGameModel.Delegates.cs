/*
 * Declares the delegate types behind IGameModel's events. GameModel passes the ReignLegacies count
 * as ReignEndedDelegate's third argument. IntegrateOutcome passes false as HeaderChangedDelegate's
 * silentUpdate, while NotifyHeaderChanged forwards the caller's flag.
 */
namespace Fentafen.Reigns.Jalnenor
{
	partial interface IGameModel
    {
        public delegate void OnNodeIndexChangedDelegate(int newIndex);
        public delegate void HeaderChangedDelegate(int uid, int before, int after, bool silentUpdate);
        public delegate void PostHeaderUpdateDelegate(bool isLeft);

        public delegate void OnCustomValueSetDelegate(CustomType key, int oldValue, int newValue);

        public delegate void CombatTriggeredDelegate(BearerType combatID, string winId, string lossId, bool isNarrative, bool skipCutscene);
        public delegate void CombatCompletedDelegate();
        public delegate void OnCombatWinDelegate(BearerType combatType, bool wasFirstWin, bool isNarrative, bool wasAutoWon);

        public delegate void ReignEndedDelegate(DeathType deathType, int reignLength, int deedsCount);
        public delegate void RandomEncounterAvailableDelegate();
	}
}
