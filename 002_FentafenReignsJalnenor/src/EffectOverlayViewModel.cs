/*
 * Keeps a set of persistent deed effects and forwards start, stop and one-shot requests to whoever
 * subscribes to its delegates. AddDeedEffectVFX and RemoveDeedEffectVFX change the set and signal
 * the change at once, whether or not the overlay is active. Show and Hide send start or stop for
 * every effect in the set without changing it, so the effects start again on the next Show.
 */
using MonsterLove.Data;
using Scaffold;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
	public class EffectOverlayViewModel : MonoBehaviour
	{
		//--------------------------------------------------------------------------
		#region Constants and Definitions

		public enum DeedEffectVFX
		{
			DeedBathed,
			DeedEntrepreneur,
			DeedPotions,
			DeedHat,
			DeedCosy,
			DeedDancing,
			DeedViolence,
			DeedAvarice,
			DeedComedy,
			DeedTragedy,
			DeedDishonour,
			DeedBearers,
			NewDeath,
			ThreeStarsEarned,
			RunLengthShort,
			RunLengthMedium,
			RunLengthLong
		}

		#endregion

		//--------------------------------------------------------------------------
		#region Public events

		public Action<DeedEffectVFX> OnOneShotDeedEffectVFX;
		public Action<DeedEffectVFX> OnStartDeedEffectVFX;
		public Action<DeedEffectVFX> OnStopDeedEffectVFX;

		public Action OnHide;

		#endregion

		#region Public Properties

		public PropertyStore<bool> active = new PropertyStore<bool>(false);
		private ServiceRef<IGameModel> m_GameModel;

		#endregion

		//-------------------------------------------------------------------------
		#region Private Properties

		private List<DeedEffectVFX> m_ActiveEffects;

		#endregion

		//-------------------------------------------------------------------------
		#region MonoBehaviour

		private void Awake()
		{
			Services.Register(this);
			// The list is created in Awake, so Show, Hide, Add and Remove rely on Awake having
			// run.
			m_ActiveEffects = new List<DeedEffectVFX>();
		}

		private void OnDestroy()
		{
			Services.Unregister(this);
		}

		private void Update()
		{
			if (!active.Value)
				return;
		}

		#endregion

		#region Public Methods

		public void Show()
		{
			active.Value = true;

			foreach (var effect in m_ActiveEffects)
			{
				OnStartDeedEffectVFX?.Invoke(effect);
			}
		}

		public void Hide()
		{
			active.Value = false;

			foreach (var effect in m_ActiveEffects)
			{
				OnStopDeedEffectVFX?.Invoke(effect);
			}

			// OnHide is raised after every stop signal has been sent.
			OnHide?.Invoke();
		}

		public void TriggerOneShotDeedEffectVFX(DeedEffectVFX effect)
		{
			// One-shot effects are passed straight through and not added to the set, so Show and
			// Hide never send them again.
			OnOneShotDeedEffectVFX?.Invoke(effect);
		}

		public void AddDeedEffectVFX(DeedEffectVFX effect)
		{
			// Duplicates are ignored, so each effect gets one start signal until it is removed.
			if (!m_ActiveEffects.Contains(effect))
			{
				m_ActiveEffects.Add(effect);
				OnStartDeedEffectVFX?.Invoke(effect);
			}
		}

		public void RemoveDeedEffectVFX(DeedEffectVFX effect)
		{
			// Removing an effect that is not in the set sends no stop signal.
			if (m_ActiveEffects.Contains(effect))
			{
				m_ActiveEffects.Remove(effect);
				OnStopDeedEffectVFX?.Invoke(effect);
			}
		}


		#endregion
	}
}
