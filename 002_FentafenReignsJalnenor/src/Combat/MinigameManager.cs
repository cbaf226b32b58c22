/*
 * Runs the combat minigame's clock. While a fight is running, Update turns Time.time into ticks
 * and half-ticks. The tick interval comes from a rhythm that speeds up as the monster loses
 * health, and from a speed factor clamped to at most 1. Each tick drives the columns, jalnenor,
 * monster, card manager and sign spawner in a fixed order and then raises Ticked. Half-ticks fall
 * midway between ticks. Fights begin from the game model's CombatTriggered event. EndCombat shows
 * the end screen with any upgrade earned, and ExitMinigame reports the result back. Accessibility
 * speed and skip are exposed as console variables.
 */
using DG.Tweening;
using Fentafen.Reigns.Jalnenor.Automation;
using Scaffold.Input;
using Scaffold;
using Scaffold.Audio;
using Scaffold.Console;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

namespace Fentafen.Reigns.Jalnenor.Combat
{
	public class MinigameManager : MonoBehaviour
	{
		public delegate void TickedDelegate();
		public delegate void HalfTickedDelegate();
		public delegate void SpeedChangingDelegate();
		public delegate void StartedDelegate();
		public delegate void EndingDelegate();

		public event TickedDelegate Ticked;
		public event HalfTickedDelegate HalfTicked;
		public event SpeedChangingDelegate SpeedChanging;
		public event StartedDelegate Started;
		public event EndingDelegate Ending;

		public enum CombatStates
		{
			None,
			Running,
			End
		}

		[SerializeField] private MinigameSettingsCollection m_AllCombats;
		[SerializeField] private MinigameSettings m_Settings;
		[SerializeField] private int m_Rhythm;
		[SerializeField] private int m_OverridenRhythm;
		[SerializeField] private SoundEffect m_TickSfx;

		private ServiceRef<IGameModel> m_GameModel;
		private ServiceRef<MinigameUpgradeManager> m_MinigameUpgradeManager;
		private ServiceRef<CardManager> m_CardManager;
		private ServiceRef<MinigameCardsEventManager> m_CardsEventManager;
		private ServiceRef<SignSpawner> m_SignSpawner;
		private ServiceRef<CombatView> m_CombatView;
		private ServiceRef<DesignerVarsComponent> m_DesignerVars;
		private ServiceRef<CheatsComponent> m_Cheats;
		private ServiceRef<CombatEndView> m_CombatEndView;
		private ServiceRef<CompendiumViewModel> m_CompendiumVM;

		private CombatStates m_State;
		/// <summary>
		/// Set through the combat_speed console variable, which limits it to between 0.75 and 1.
		/// </summary>
		private float m_AccessibilitySpeedFactor = 1f;
		private string m_WinAlias;
		private string m_LossAlias;
		private bool m_IsNarrative;
		private float m_NextTickAt;
		private float m_NextHalfTickAt;
		private int m_HitStun;
		/// <summary>
		/// Speed multipliers keyed by owner; adding again for the same owner replaces its earlier
		/// value.
		/// </summary>
		private readonly Dictionary<object, float> m_SpeedModifiers = new();
		private bool m_SkipCombat;
		/// <summary>
		/// Ticks of the Axii effect still left; while this is positive, ticks are slowed by the
		/// Axii speed factor.
		/// </summary>
		private int m_AxiiTicksRemaining = 0;
		/// <summary>
		/// Seconds between ticks, recomputed on every running frame; FractionOfTickToSeconds and
		/// SecondsToFractionOfTick read this cached value.
		/// </summary>
		private float m_TickInterval;

		public void Awake()
		{
			Services.Register(this);
		}

		public void Start()
		{
			if (m_GameModel.Ref != null)
			{
				m_GameModel.Ref.CombatTriggered += GameModel_CombatTriggered;
			}

			if (m_CardsEventManager.Ref != null)
			{
				m_CardsEventManager.Ref.AxiiEvent += CardsEventManager_Axii;
			}

			RegisterCVars();
		}

		private void OnDestroy()
		{
			if (m_GameModel.HasRef)
			{
				m_GameModel.Ref.CombatTriggered -= GameModel_CombatTriggered;
			}

			if (m_CardsEventManager.HasRef)
			{
				m_CardsEventManager.Ref.AxiiEvent -= CardsEventManager_Axii;
			}

			Services.Unregister(this);

			UnregisterCVars();
		}

		public void Update()
		{
			if (AutomatedTesting.IsRunning)
			{
				return;
			}

			if (m_State != CombatStates.Running)
			{
				return;
			}

			// While hit stun is positive no ticks fire; a tick that fell due in the meantime fires
			// on the first frame after the stun ends.
			if (m_HitStun > 0)
			{
				return;
			}

			
			// Ticks per minute become seconds per tick: a rhythm of 120 gives 0.5 s, and a speed
			// factor of 0.5 stretches that to 1 s. The factor never exceeds 1, so it can only slow
			// the clock.
			m_TickInterval = (60f / Rhythm) / GetSpeedFactor();
			// StartCombat sets both times to NaN, which is not a normal float. The first tick is
			// therefore scheduled one interval after the first running frame, and the first
			// half-tick half an interval after that.
			if (!float.IsNormal(m_NextTickAt) || !float.IsNormal(m_NextHalfTickAt))
			{
				m_NextTickAt = Time.time + m_TickInterval;
				m_NextHalfTickAt = m_NextTickAt + m_TickInterval * 0.5f;
			}

			if (Time.time >= m_NextTickAt)
			{
				if (m_AxiiTicksRemaining > 0)
				{
					m_AxiiTicksRemaining--;
					// AxiiEnded fires only on the tick that brings the count down to zero.
					if (m_AxiiTicksRemaining == 0)
					{
						m_CardsEventManager.Ref?.AxiiEnded();
					}
				}

				{ // Rhythm update
					float normalisedHealth = (float)View.Monster.CurrentHealth / m_Settings.MaxMonsterHealth;
					float normalisedJalnenorHealth = (float)View.Jalnenor.CurrentHealth / m_Settings.MaxJalnenorHealth;
					// Monster damage counts fully and jalnenor damage subtracts a quarter. Example:
					// monster at 40% and jalnenor at 60% give 0.6 - 0.1 = 0.5, which is not above
					// 0.5, so the starting rhythm stays.
					float normalisedDiff = Mathf.Max(0, (1 - normalisedHealth) - 0.25f * (1 - normalisedJalnenorHealth));
					int newRhythm = normalisedDiff > 0.5f ? m_Settings.FasterRhythm : m_Settings.StartingRhythm;
					// SpeedChanging is raised before m_Rhythm changes, so listeners still read the
					// old BaseRhythm. The new rhythm enters m_TickInterval on the next frame, so
					// the next tick is still scheduled with this frame's interval.
					if (!Mathf.Approximately(newRhythm, m_Rhythm))
					{
						SpeedChanging?.Invoke();
						m_Rhythm = newRhythm;
					}
				}

				foreach (Column column in View.Columns)
				{
					column.Tick();
				}

				Jalnenor.Ref()?.Tick();
				Monster.Ref()?.Tick();
				m_CardManager.Ref?.Tick();
				m_SignSpawner.Ref.Tick();
				// Scheduled from the current time rather than from the missed deadline, so a late
				// frame shifts every later tick instead of catching up.
				m_NextTickAt = Time.time + m_TickInterval;
				m_TickSfx.Ref()?.Play();
				Ticked?.Invoke();
			}

			if (Time.time >= m_NextHalfTickAt)
			{
				View.Jalnenor.Ref()?.HalfTick();
				View.Monster.Ref()?.HalfTick();
				m_CardManager.Ref?.HalfTick();
				// If a tick fired this frame, m_NextTickAt has already moved on, so half-ticks
				// land midway between ticks. For example, with ticks every 1 s starting at 1 s,
				// half-ticks fall at 1.5 s, 2.5 s and so on.
				m_NextHalfTickAt = m_NextTickAt + m_TickInterval * 0.5f;
				HalfTicked?.Invoke();
			}
		}

		public CombatStates State => m_State;
		public CombatView View => m_CombatView;
		public Jalnenor Jalnenor => View.Ref()?.Jalnenor;
		public Monster Monster => View.Ref()?.Monster;
		public IEnumerable<MinigameSettings> AllCombats => m_AllCombats.All;
		public MinigameSettings Settings => m_Settings;
		public CombatCheats Cheats => m_Cheats.Ref?.Combat;
		public CombatParameters Parameters => m_DesignerVars.Ref?.GameFeel.Combat;
		/// <summary>
		/// A positive override, from cheats or the serialized field, replaces the rhythm computed
		/// from health.
		/// </summary>
		public int Rhythm => OverridenRhythm > 0 ? OverridenRhythm : m_Rhythm;

		public int BaseRhythm => m_Rhythm;
		/// <summary>
		/// A positive cheat value wins; otherwise the serialized override applies, where zero or
		/// less means no override.
		/// </summary>
		public int OverridenRhythm => (Cheats?.OverrideRhythm ?? 0) > 0 ? Cheats.OverrideRhythm : m_OverridenRhythm;
		public bool IsRhythmOverriden => OverridenRhythm > 0f;
		public float TickInterval => m_TickInterval;
		public float NextTickAt => m_NextTickAt;
		public float NextHalfTickAt => m_NextHalfTickAt;
		public bool HasAxii => m_AxiiTicksRemaining > 0;

		public bool IsToBeSkipped(BearerType bearerID)
		{
			// Before the combat tutorial is completed, the final battle is never skipped, whatever
			// the skip setting.
			if (bearerID == BearerType.FinalBattle)
			{
				IGameModel gameModel = m_GameModel.Ref;
				bool tutorialCompleted = gameModel.CurrentGame.CombatTutorialCompleted;
				if (!tutorialCompleted)
				{
					return false;
				}
			}

			return m_SkipCombat;
		}

		public float FractionOfTickToSeconds(float fractionOfTick = 1f)
		{
			// Non-positive input gives 0; for example, 3 ticks at a 0.5 s interval give 1.5 s.
			if (fractionOfTick <= 0)
			{
				return 0;
			}

			return fractionOfTick * m_TickInterval;
		}

		public float SecondsToFractionOfTick(float seconds)
		{
			if (seconds <= 0)
			{
				return 0;
			}

			// The inverse of FractionOfTickToSeconds: 1.5 s at a 0.5 s interval is 3 ticks.
			return seconds / m_TickInterval;
		}

		public void AddSpeedModifier(object owner, float modifier)
		{
			// A null key would make the dictionary throw, so null owners are ignored.
			if (owner == null)
			{
				return;
			}

			m_SpeedModifiers[owner] = modifier;
		}

		public void RemoveSpeedModifier(object owner)
		{
			if (owner == null)
			{
				return;
			}

			m_SpeedModifiers.Remove(owner);
		}

		/// <summary>
		/// Resets per-fight state; the NaN times make Update schedule the first tick afresh.
		/// Started is raised last, after the music and views are switched, so listeners see the new
		/// Settings.
		/// </summary>
		private void StartCombat(MinigameSettings settings)
		{
			m_Settings = settings;
			m_Rhythm = m_Settings.StartingRhythm;
			m_State = CombatStates.Running;
			m_NextTickAt = float.NaN;
			m_NextHalfTickAt = float.NaN;
			m_HitStun = 0;
			m_AxiiTicksRemaining = 0;
			Services.Get<BackgroundMusicManager>(false)?.PlayCombat(settings.Difficulty);
			m_CombatEndView.Ref?.Hide(true);
			m_CombatView.Ref?.Show();

			Started?.Invoke();
		}

		public void EndCombat()
		{
			// The player wins if the jalnenor still has health left when the combat ends.
			bool isWin = View.Jalnenor.CurrentHealth > 0;

			CompendiumViewModel compendium = m_CompendiumVM.Ref;
			// A win is unique only if the compendium does not already list these settings as won.
			bool isUniqueWin = isWin && !compendium.IsCombatWon(m_Settings.Id);

			m_State = CombatStates.End;
			Ending?.Invoke();

			CombatUpgrade upgrade = m_MinigameUpgradeManager.Ref.GetNextUpgrade();
			int numUniqueWins = m_MinigameUpgradeManager.Ref.GetNumUniqueWins() + 1; // Because we haven't yet incremented the counter
			// The upgrade screen appears only when this unique win brings the count to exactly the
			// next upgrade's wins needed. With 2 unique wins and an upgrade needing 3, this win
			// makes 3 and shows it.
			bool upgradeAvailable = isUniqueWin && upgrade != null && upgrade.WinsNeeded == numUniqueWins;
			if (upgradeAvailable)
			{
				m_CombatView.Ref?.Hide(false);
				m_CombatEndView.Ref?.Show(true, upgrade);
			}
			else
			{
				m_CombatView.Ref?.Hide(false);
				m_CombatEndView.Ref?.Show(isWin);
			}
		}

		public void ExitMinigame(bool isWin = true)
		{
			m_CombatView.Ref?.Hide(false);
			m_CombatEndView.Ref?.Hide(false);

			// Setting the state back to None stops Update from ticking.
			m_State = CombatStates.None;

			string alias = isWin ? m_WinAlias : m_LossAlias;
			// Reports the result with the settings' own id and the alias that matches the outcome.
			m_GameModel.Ref?.CombatComplete(m_Settings.Id, isWin, m_IsNarrative, IsToBeSkipped(m_Settings.Id), alias);
		}

		/// <summary>
		/// When autoWin is set or no settings match, the fight is skipped and reported as a win at
		/// once. m_Settings may then be null, in which case completion is reported with the bearer id.
		/// </summary>
		private void GameModel_CombatTriggered(BearerType bearerID, string winAlias, string lossAlias, bool isNarrative, bool autoWin)
		{
			MinigameSettings[] settingsVariants = m_AllCombats.All.Where(c => c.Id == bearerID).ToArray();

			m_IsNarrative = isNarrative;
			m_WinAlias = winAlias;
			m_LossAlias = lossAlias;

			// For now, just picking the first one by default
			MinigameSettings toPlay = settingsVariants.FirstOrDefault();

			// Override for tutorial - either play tutorial or one match
			if (bearerID == BearerType.FinalBattle)
			{
				// After the tutorial is completed, the first non-tutorial variant is played;
				// before that, the tutorial variant is played.
				if (m_GameModel.Ref.CurrentGame.CombatTutorialCompleted)
				{
					// Selects the first difficulty
					toPlay = settingsVariants.FirstOrDefault(s => s.Difficulty != MinigameDifficulty.Tutorial);
				}
				else
				{
					toPlay = settingsVariants.FirstOrDefault(s => s.Difficulty == MinigameDifficulty.Tutorial);
				}
			}

			if (!autoWin && toPlay != null)
			{
				StartCombat(toPlay);
			}
			else
			{
				m_Settings = toPlay;
				if (toPlay != null)
				{
					ExitMinigame(true);
				}
				else
				{
					m_GameModel.Ref?.CombatComplete(bearerID, true, m_IsNarrative, IsToBeSkipped(bearerID), m_WinAlias);
				}
			}
		}

		private void CardsEventManager_Axii(int level)
		{
			// A level above zero gives 20 ticks of Axii, otherwise 10; a new Axii restarts the
			// count instead of adding to it.
			m_AxiiTicksRemaining = level > 0 ? 20 : 10;
		}

		private float GetSpeedFactor()
		{
			float combatSpeedFactor = m_AccessibilitySpeedFactor;
			// If the designer vars are missing, the Axii factor falls back to 0.5.
			float axiiSpeedFactor = (m_AxiiTicksRemaining > 0) ? (m_DesignerVars.Ref?.GameFeel.Combat.AxiiSpeed ?? 0.5f) : 1f;

			float combinedSpeedModifier = 1f;
			foreach (float modifier in m_SpeedModifiers.Values)
			{
				combinedSpeedModifier *= modifier;
			}


			// Example: accessibility 0.75, Axii 0.5 and no modifiers give 0.375. The clamp keeps
			// the result between 0.1 and 1, so modifiers above 1 cannot push ticks faster than the
			// base rhythm.
			float factor = Mathf.Clamp(combatSpeedFactor * axiiSpeedFactor * combinedSpeedModifier, 0.1f, 1f);
			return factor;
		}

		private void RegisterCVars()
		{
			// Without a console variable manager, the accessibility settings keep their defaults:
			// speed 1 and no skip.
			if (Services.Get<ICVarManager>(false) is not { } cvarManager)
			{
				return;
			}

			cvarManager.Register(new FloatCVar("combat_speed", this, "Combat speed for accessibility", () => m_AccessibilitySpeedFactor, value => m_AccessibilitySpeedFactor = value, new FloatRange(0.75f, 1f)));
			cvarManager.Register(new BoolCVar("combat_skip", this, "Combat skip for accessibility", () => m_SkipCombat, value => m_SkipCombat = value));
		}

		private void UnregisterCVars()
		{
			if (Services.Get<ICVarManager>(false) is not { } cvarManager)
			{
				return;
			}

			// Removes every console variable registered with this manager as owner.
			cvarManager.UnregisterAll(this);
		}
	}
}
