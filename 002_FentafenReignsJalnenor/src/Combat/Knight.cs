/*
 * Monster that now and then raises a shield for a set number of ticks and blocks damage while it
 * is up. Tick either counts the shield down, lowering it when the count hits zero, or rolls
 * KnightShieldProbability to raise it. While protected, a health loss event never reaches the base
 * handler: the shield shakes and a block sound plays instead. OnEnable starts the shield lowered
 * and scaled to zero.
 */
using Fentafen.Reigns.Jalnenor.Combat;
using UnityEngine;
using Scaffold.Audio;
using Scaffold;
using DG.Tweening;

namespace Fentafen.Reigns.Jalnenor.Combat
{
	public class Knight : Monster
	{
		[SerializeField]
		private GameObject m_Shield;
		[SerializeField]
		private Transform m_LoweredPosition;
		[SerializeField]
		private Transform m_RisenPosition;
		[SerializeField]
		private SoundEffect m_BlockSfx;

		private int m_ShieldCount;
		protected void OnEnable()
		{
			m_Shield.transform.localPosition = m_LoweredPosition.localPosition;
			m_Shield.transform.localScale = Vector3.zero;
		}

		/// <summary>
		/// False while shielded, which also keeps FinisherAttack cards from spawning.
		/// </summary>
		public override bool CanBeHurt => !IsProtected;

		public bool IsProtected => m_ShieldCount > 0;

		public override void Tick()
		{
			base.Tick();

			if (m_ShieldCount > 0)
			{
				m_ShieldCount--;

				if (m_ShieldCount == 0)
				{
					LowerShield();
				}
			}
			else
			{
				if (Random.value < MinigameManager.Parameters.KnightShieldProbability)
				{
					RaiseShield();
				}
			}
		}

		protected override void CardsEventManager_LosingHealth(int value)
		{
			if (IsProtected)
			{
				var duration = MinigameManager.FractionOfTickToSeconds();

				var strength = new Vector3(15, 15, 0);
				var vibrato = 10;
				var randomness = 90;

				m_Shield.transform.DOShakePosition(
					duration, strength,
					vibrato, randomness
				);

				m_BlockSfx.Ref()?.Play();
			}
			else
			{
				base.CardsEventManager_LosingHealth(value);
			}
		}

		private void RaiseShield()
		{
			m_Shield.transform.localPosition = m_LoweredPosition.localPosition;
			m_Shield.transform.localScale = Vector3.zero;

			var duration = MinigameManager.FractionOfTickToSeconds(.2f);
			m_Shield.transform.DOScale(1f, duration).SetEase(Ease.OutBack);
			m_Shield.transform.DOLocalMove(m_RisenPosition.localPosition, duration).SetEase(Ease.OutBack);

			// With a duration of 3, the following ticks count 2, 1, then 0, lowering the shield on
			// the third tick.
			m_ShieldCount = MinigameManager.Parameters.KnightShieldDuration;
		}

		private void LowerShield()
		{
			m_Shield.transform.localPosition = m_RisenPosition.localPosition;
			m_Shield.transform.localScale = Vector3.one;

			var duration = MinigameManager.FractionOfTickToSeconds(.3f);
			m_Shield.transform.DOScale(0f, duration).SetEase(Ease.InBack);
			m_Shield.transform.DOLocalMove(m_LoweredPosition.localPosition, duration).SetEase(Ease.InBack);
		}
	}
}
