/*
 * Awards game achievements by listening to events from the narrative, game model, inter-reign,
 * deed, ending and song puzzle services, and re-checking the matching conditions each time one
 * fires. Start subscribes the handlers and OnDestroy removes the same ones. Both return early when
 * there is no narrative view model, so in that case nothing is hooked. Each handler calls one or
 * more Check methods. These test a predicate against compendium or game model state and pass the
 * serialized Achievement to CompleteAchievement, which skips any that are already complete.
 */
using System.Linq;
using Scaffold;
using Scaffold.Achievements;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class AchievementsMonitor : MonoBehaviour
    {
        /// <summary>
        /// Achievement assets assigned in the Inspector. Any left unassigned is ignored by the null
        /// check in CompleteAchievement.
        /// </summary>
        [SerializeField] private Achievement m_AllBearersMet;
        [SerializeField] private Achievement m_AllDeathsMet;
        [SerializeField] private Achievement m_Die100Times;
        [SerializeField] private Achievement m_AllDeedsUnlocked;
        [SerializeField] private Achievement m_AllDeeds3Starred;
        [SerializeField] private Achievement m_Ending1TrueGeralt;
        [SerializeField] private Achievement m_Ending2TrueDandelion;
        [SerializeField] private Achievement m_Ending3HiddenGeralt;
        [SerializeField] private Achievement m_Ending4TragicDandelion;
        [SerializeField] private Achievement m_Ending5DandelionRomantic;
        [SerializeField] private Achievement m_Level19;
        [SerializeField] private Achievement m_LevelMax;
        [SerializeField] private Achievement m_AllSongPuzzlesCompleted;
        [SerializeField] private Achievement m_SurviveLessThan5Days;
        [SerializeField] private Achievement m_SurviveMoreThan100Days;
        [SerializeField] private Achievement m_Win100Fights;
        [SerializeField] private Achievement m_WinAllFights;
        
        /// <summary>
        /// Service handles. The optional ones are null-checked before use, while the game model is
        /// dereferenced directly wherever it is read.
        /// </summary>
        private ServiceRef<IAchievementsManager> m_AchievementsManager;
        private ServiceRef<INarrativeViewModel> m_NarrativeVM;
        private ServiceRef<IGameModel> m_GameModel;
        private ServiceRef<CompendiumViewModel> m_CompendiumVM;
        private ServiceRef<DeedEffectManager> m_DeedEffectManager;
        private ServiceRef<InterReignViewModel> m_InterReignVM;
        private ServiceRef<Fentafen.Reigns.Jalnenor.Combat.MinigameManager> m_MinigameManager;
        private ServiceRef<BannerManager> m_BannerManager;
        private ServiceRef<EndingViewModel> m_EndingVM;
        private ServiceRef<SongPuzzleViewModel> m_SongPuzzleVM;
        private ServiceRef<AchievementBannerView> m_AchievementBannerView;

        protected void Start ()
        {
            // Without a narrative view model nothing is subscribed, and the matching check in
            // OnDestroy skips unsubscribing.
            if (m_NarrativeVM.Ref == null)
                return;

            m_NarrativeVM.Ref.BearerChanged += NarrativeVM_BearerChanged;
            // Once the narrative view model is present, the game model is used without a check
            // here and in every Check method that reads it.
            m_GameModel.Ref.ReignEnded += GameModel_ReignEnded;
            m_GameModel.Ref.OnCombatWin += GameModel_CombatWin;

            // The remaining event sources are optional and are only hooked when they resolve.
            if (m_InterReignVM.Ref != null)
            {
                m_InterReignVM.Ref.LevelChanged += InterReignVM_LevelChanged;
            }

            if (m_DeedEffectManager.Ref != null)
            {
                m_DeedEffectManager.Ref.OnObjectiveRatingsUpdated += DeedEffectManager_ObjectiveRatingsUpdated;
            }

            if (m_EndingVM.Ref != null)
            {
                m_EndingVM.Ref.EndingTriggered += EndingVM_EndingTriggered;
            }

            if (m_SongPuzzleVM.Ref != null)
            {
                m_SongPuzzleVM.Ref.OnComplete += SongPuzzleVM_Complete;
                m_SongPuzzleVM.Ref.OnEnding += SongPuzzleVM_Ending;
            }
        }

        protected void OnDestroy ()
        {
            // Mirrors Start so that every handler added there is removed, and the services no
            // longer call into this component once it is destroyed.
            if (m_NarrativeVM.HasRef == false)
                return;

            m_NarrativeVM.Ref.BearerChanged -= NarrativeVM_BearerChanged;
            m_GameModel.Ref.ReignEnded -= GameModel_ReignEnded;
            m_GameModel.Ref.OnCombatWin -= GameModel_CombatWin;
            
            if (m_InterReignVM.Ref != null)
            {
                m_InterReignVM.Ref.LevelChanged -= InterReignVM_LevelChanged;
            }

            if (m_DeedEffectManager.HasRef)
            {
                m_DeedEffectManager.Ref.OnObjectiveRatingsUpdated -= DeedEffectManager_ObjectiveRatingsUpdated;
            }

            if (m_EndingVM.HasRef)
            {
                m_EndingVM.Ref.EndingTriggered -= EndingVM_EndingTriggered;
            }

            if (m_SongPuzzleVM.HasRef)
            {
                m_SongPuzzleVM.Ref.OnComplete -= SongPuzzleVM_Complete;
                m_SongPuzzleVM.Ref.OnEnding -= SongPuzzleVM_Ending;
            }
        }

        /// <summary>
        /// Marks an achievement complete and raises a big banner with its Title, Description and
        /// completed icon. A null achievement is ignored. When the manager reports the achievement
        /// as already complete nothing happens, so repeated events do not repeat the banner.
        /// </summary>
        private void CompleteAchievement(Achievement achievement)
        {
            if (achievement == null)
                return;

            // With no achievements manager, the null-coalescing falls back to false and the method
            // carries on.
            bool alreadyCompleted = m_AchievementsManager.Ref?.IsComplete(achievement) ?? false;
            if (alreadyCompleted)
                return;

            var title = global::LocalisationUtil.LocalisationManager.GetGeneralLoc(achievement.Title).GetValue();
            var description = global::LocalisationUtil.LocalisationManager.GetGeneralLoc(achievement.Description).GetValue();

            m_AchievementsManager.Ref?.SetCompleted(achievement, true, true);

            m_BannerManager.Ref?.RequestBigBanner(achievement.Title, achievement.Description, achievement.CompletedIcon);
        }

        private void CheckAll()
        {
            CheckBearers();
            CheckDeaths();
            CheckDeeds();
            CheckLevel();
            CheckSongPuzzles();
            CheckDaysSurvived();
            CheckFights();
        }

        private void CheckBearers()
        {
            if (AreAllBearersMet())
            {
                CompleteAchievement(m_AllBearersMet);
            }
        }

        private void CheckDeaths()
        {
            if (AreAllDeathsMet())
            {
                CompleteAchievement(m_AllDeathsMet);
            }

            // Deaths are counted as stored reign legacies, so the 100th legacy meets the
            // threshold.
            if (HasDiedNTimes(100))
            {
                CompleteAchievement(m_Die100Times);
            }
        }

        private void CheckDeeds()
        {
            if (AreAllDeedsUnlocked())
            {
                CompleteAchievement(m_AllDeedsUnlocked);
            }

            if (AreAllDeeds3Starred())
            {
                CompleteAchievement(m_AllDeeds3Starred);
            }
        }

        private void CheckLevel()
        {
            if (HasReachedLevel(19))
            {
                CompleteAchievement(m_Level19);
            }

            // Both thresholds are tested independently. Level 36, for example, passes 36 >= 19 and
            // 36 >= 35, so it completes both achievements in one call.
            if (HasReachedLevel(35))
            {
                CompleteAchievement(m_LevelMax);
            }
        }

        private void CheckSongPuzzles()
        {
            if (AreAllSongPuzzlesCompleted())
            {
                CompleteAchievement(m_AllSongPuzzlesCompleted);
            }
        }

        private void CheckDaysSurvived()
        {
            // Days are read from the current context's time values at the moment a check runs.
            int days = m_GameModel.Ref.CurrentContext.GetTimeValue(TimeType.days);

            // The short-survival award needs the GameOverCheckTimes counter above 1 as well as
            // fewer than 5 days. With 3 days and a counter of 1 it does not qualify; with a
            // counter of 2 it does.
            if (m_GameModel.Ref.CurrentContext.GetTimeValue(TimeType.GameOverCheckTimes) > 1 && days < 5)
            {
                CompleteAchievement(m_SurviveLessThan5Days);
            }

            // This test is strictly greater than 100, so exactly 100 days does not count.
            if (days > 100)
            {
                CompleteAchievement(m_SurviveMoreThan100Days);
            }
        }

        private void CheckFights()
        {
            if (HasWonNFights(100))
            {
                CompleteAchievement(m_Win100Fights);
            }

            if (AreAllFightsWon())
            {
                CompleteAchievement(m_WinAllFights);
            }
        }

        private bool AreAllBearersMet()
        {
            // Each compendium-based predicate returns false when the compendium view model is
            // missing.
            return m_CompendiumVM.Ref?.GetHasMetAllBearers() ?? false;
        }

        private bool AreAllDeathsMet()
        {
            return m_CompendiumVM.Ref?.GetHasMetAllDeaths() ?? false;
        }

        private bool HasDiedNTimes(int threshold)
        {
            return m_GameModel.Ref.CurrentGame.ReignLegacies.Count >= threshold;
        }

        private bool AreAllDeedsUnlocked()
        {
            return m_CompendiumVM.Ref?.GetHasUnlockedAllDeeds() ?? false;
        }

        private bool AreAllDeeds3Starred()
        {
            return m_CompendiumVM.Ref?.GetHasCompletedAllDeeds() ?? false;
        }

        private bool HasReachedLevel(int threshold)
        {
            // The level is read from the context's custom variable, not taken from the
            // LevelChanged argument.
            return m_GameModel.Ref.CurrentContext.GetCustomVarValue(CustomType.level) >= threshold;
        }

        private bool AreAllSongPuzzlesCompleted()
        {
            // Counts the entries equal to the Complete progress value.
            int numCompleted = m_GameModel.Ref.CurrentGame.SongPuzzleState.Where(state => state == (int)SongPuzzleViewModel.SongPuzzleProgress.Complete).Count();
            // The target is two less than the array length, so two entries may stay incomplete.
            // With 12 entries, 10 must be Complete; because >= is used, completing all 12 also
            // passes.
            int numSongPuzzles = m_GameModel.Ref.CurrentGame.SongPuzzleState.Length - 2;
            return numCompleted >= numSongPuzzles;
        }

        private bool HasWonNFights(int threshold)
        {
            // Uses the cumulative win total kept on the current game.
            return m_GameModel.Ref.CurrentGame.CombatTotalWins >= threshold;
        }

        private bool AreAllFightsWon()
        {
            return m_CompendiumVM.Ref?.GetHasWonAllCombats() ?? false;
        }

        /// <summary>
        /// The sprite arguments are unused. A bearer change only re-tests the all-bearers
        /// condition.
        /// </summary>
        private void NarrativeVM_BearerChanged(Sprite body, Sprite eyes, Sprite blink)
        {
            CheckBearers();
        }

        /// <summary>
        /// The event arguments are ignored. Deaths, days survived and level are all re-read from
        /// the game model.
        /// </summary>
        private void GameModel_ReignEnded(DeathType deathID, int endAge, int numReigns)
        {
            CheckDeaths();
            CheckDaysSurvived();
            CheckLevel();
        }

        /// <summary>
        /// Only the win count and the compendium's all-combats flag are re-checked. The combat
        /// details passed in play no part.
        /// </summary>
        private void GameModel_CombatWin(BearerType bearerID, bool isNewVictory, bool isNarrative, bool wasAutoWon)
        {
            CheckFights();
        }

        private void InterReignVM_LevelChanged(int newLevel)
        {
            CheckLevel();
        }

        private void DeedEffectManager_ObjectiveRatingsUpdated()
        {
            CheckDeeds();
        }

        /// <summary>
        /// Maps each ending to its own achievement. An ending type not listed here awards nothing.
        /// </summary>
        private void EndingVM_EndingTriggered(EndingType endingType)
        {
            switch (endingType)
            {
                case EndingType.GeraltTrue:
                    {
                        CompleteAchievement(m_Ending1TrueGeralt);
                        break;
                    }
                case EndingType.DandelionTrue:
                    {
                        CompleteAchievement(m_Ending2TrueDandelion);
                        break;
                    }
                case EndingType.GeraltHidden:
                    {
                        CompleteAchievement(m_Ending3HiddenGeralt);
                        break;
                    }
                case EndingType.DandelionTragic:
                    {
                        CompleteAchievement(m_Ending4TragicDandelion);
                        break;
                    }
                case EndingType.DandelionRomantic:
                    {
                        CompleteAchievement(m_Ending5DandelionRomantic);
                        break;
                    }
            }
        }

        private void SongPuzzleVM_Complete()
        {
            CheckSongPuzzles();
        }

        /// <summary>
        /// Reaching a song puzzle ending triggers the same recount as completing one.
        /// </summary>
        private void SongPuzzleVM_Ending()
        {
            CheckSongPuzzles();
        }
    }
}
