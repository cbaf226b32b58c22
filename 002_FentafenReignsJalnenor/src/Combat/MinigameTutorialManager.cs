/*
 * Runs the combat tutorial as a coroutine on real time. It shows header banners one after another
 * and waits for the player to move, attack and use a sign before going on. It holds spawning back
 * by registering itself as a block on jalnenor cards and signs, then lifts those blocks step by
 * step. Progress is counted from events: column changes count moves, monster health loss counts
 * attacks and Aard counts signs. Nothing runs until StartTutorial is called.
 */
using DG.Tweening;
using Scaffold;
using Scaffold.Input;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Fentafen.Reigns.Jalnenor.Combat
{
	public class MinigameTutorialManager : MonoBehaviour
	{
		private ServiceRef<CardManager> m_CardManager;
		private ServiceRef<MinigameManager> m_MinigameManager;
		private ServiceRef<SignSpawner> m_SignSpawner;
		private ServiceRef<CombatView> m_View;
		private ServiceRef<MinigameCardsEventManager> m_CardEventManager;
		private ServiceRef<BannerManager> m_BannerManager;
		private ServiceRef<IInputManager> m_InputManager;

		private Coroutine m_Coroutine;
		private bool m_IsRunning;

		private bool m_HasMovedLeft;
		private bool m_HasMovedRight;
		private int m_AttackCount;
		private int m_SignCount;

		private void Awake()
		{
			Services.Register(this);
		}

		public void Start()
		{
			m_CardEventManager.Ref.MonsterLosingHealthEvent += CardEventManager_MonsterLosingHealth;
			m_CardEventManager.Ref.AardEvent += CardEventManager_Aard;

			m_View.Ref.JalnenorColumnChanged += View_JalnenorColumnChanged;
		}

		private void OnDisable()
		{
			// Disabling the component mid-tutorial clears the running flag, lifts both spawn
			// blocks and sets the sign probability override to 0.
			m_IsRunning = false;
			AllowLightCards();
			AllowSigns(0);
		}

		private void OnDestroy()
		{
			if (m_CardEventManager.HasRef)
			{
				m_CardEventManager.Ref.MonsterLosingHealthEvent -= CardEventManager_MonsterLosingHealth;
				m_CardEventManager.Ref.AardEvent -= CardEventManager_Aard;
			}

			if (m_View.HasRef)
			{
				m_View.Ref.JalnenorColumnChanged -= View_JalnenorColumnChanged;
			}
		}

		public bool IsRunning => m_IsRunning;

		public bool IsMoveTaught => m_HasMovedLeft && m_HasMovedRight;

		public bool IsAttackTaught => m_AttackCount > 0;

		public bool IsSignsTaught => m_SignCount > 0;

		public void StartTutorial()
		{
			// Ends any previous run first, so no two coroutines share the counters.
			StopTutorial();
			m_Coroutine = StartCoroutine(Tutorial_Coroutine());
		}

		public void StopTutorial()
		{
			DismissBanner();
			if (m_Coroutine != null)
			{
				StopCoroutine(m_Coroutine);
				m_Coroutine = null;
			}
		}

		private void PreventSigns()
		{
			m_SignSpawner.Ref?.RegisterSpawnBlock(this);
		}

		private void AllowSigns(float probability)
		{
			if (m_SignSpawner.Ref != null)
			{
				m_SignSpawner.Ref.UnregisterSpawnBlock(this);
				// Set after the block is lifted; the tutorial passes 1 while teaching signs and 0
				// otherwise.
				m_SignSpawner.Ref.OverridenProbability = probability;
			}
		}

		private void PreventLightCards()
		{
			m_CardManager.Ref?.RegisterJalnenorCardSpawnBlock(this);
		}

		private void AllowLightCards()
		{
			m_CardManager.Ref?.UnregisterJalnenorCardSpawnBlock(this);
		}

		private void ShowBanner(string locID)
		{
			GeneralLoc loc = (global::LocalisationUtil.LocalisationManager.GetGeneralLoc(locID));
			string message = loc.GetValue();
			m_BannerManager.Ref?.RequestHeaderBanner(message, false);
		}

		private void DismissBanner()
		{
			m_BannerManager.Ref?.DismissHeaderBanner();
		}

		private IEnumerator Tutorial_Coroutine()
		{
			m_IsRunning = true;
			m_HasMovedLeft = false;
			m_HasMovedRight = false;
			m_AttackCount = 0;
			m_SignCount = 0;
			PreventLightCards();
			PreventSigns();

			// Real-time waits keep the pacing independent of Time.timeScale.
			yield return new WaitForSecondsRealtime(2f);
			ShowBanner("minigame_tutorial_intro");
			yield return new WaitForSecondsRealtime(3f);
			DismissBanner();
			yield return new WaitForSecondsRealtime(1f);

			// The movement step is taught only for input schemes other than mouse and keyboard;
			// with mouse and keyboard, IsMoveTaught may stay false.
			if (m_InputManager.Ref.Scheme != Schemes.MouseKeyboard)
			{
				ShowBanner("minigame_tutorial_turn_pointer");
				yield return WaitUntilWithMinDuration(() => IsMoveTaught, 3f);
				DismissBanner();
				yield return new WaitForSecondsRealtime(1f);
			}

			// Jalnenor cards start spawning only from this point on.
			AllowLightCards();
			ShowBanner("minigame_tutorial_avoiddamage");
			yield return new WaitForSecondsRealtime(3f);
			DismissBanner();
			yield return new WaitForSecondsRealtime(1f);

			ShowBanner("minigame_tutorial_attack");
			while (!IsAttackTaught)
			{
				yield return WaitUntilWithMinDuration(() => IsAttackTaught, 3f);
			}
			DismissBanner();
			yield return new WaitForSecondsRealtime(1f);

			// Jalnenor cards are blocked again while signs are taught, so signs are the only new
			// cards during this step.
			PreventLightCards();
			AllowSigns(1f);
			ShowBanner("minigame_tutorial_sign");
			while (!IsSignsTaught)
			{
				yield return WaitUntilWithMinDuration(() => IsSignsTaught, 3f);
				yield return new WaitForSecondsRealtime(1f);
			}
			DismissBanner();
			yield return new WaitForSecondsRealtime(1f);
			AllowSigns(0f);
			AllowLightCards();

			ShowBanner("minigame_tutorial_win");
			yield return new WaitForSecondsRealtime(3f);
			DismissBanner();

			m_IsRunning = false;
		}

		private IEnumerator WaitUntilWithMinDuration(Func<bool> condition, float minDuration)
		{
			// Waits at least minDuration real seconds and then until the condition is true, so a
			// banner stays up for that minimum even if the action was already done.
			float minTime = Time.realtimeSinceStartup + minDuration;
			while (Time.realtimeSinceStartup < minTime)
			{
				yield return null;
			}

			// A null condition yields null, which is not equal to false, so the loop ends right
			// after the minimum duration.
			while (condition?.Invoke() == false)
			{
				yield return null;
			}
		}

		/// <summary>
		/// Direction is read from the jalnenor's facing after the change; each side needs one move.
		/// </summary>
		private void View_JalnenorColumnChanged(Column newColumn, Column oldColumn)
		{
			m_HasMovedRight |= m_View.Ref.Jalnenor.IsFacingRight;
			m_HasMovedLeft |= !m_View.Ref.Jalnenor.IsFacingRight;
		}

		private void CardEventManager_MonsterLosingHealth(int value)
		{
			// Every monster health loss counts as an attack, whatever its source.
			m_AttackCount++;
		}

		private void CardEventManager_Aard(int columnID, int level)
		{
			// Only Aard events count as a sign use.
			m_SignCount++;
		}
	}
}
