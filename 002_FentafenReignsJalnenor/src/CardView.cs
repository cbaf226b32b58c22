using System;
using DG.Tweening;
using Scaffold;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
	/// <summary>
	/// The card that shows the current node. When the narrative resumes, one card answers with a
	/// flip: at half way, while the card is edge-on, it runs the narrative view model's refresh
	/// callback so the next node is set up, then raises FlippedHalfWay so the question is shown.
	/// </summary>
	public class CardView : MonoBehaviour
	{
		/// <summary>
		/// Shared by every card view; raised when a card's flip passes its half.
		/// </summary>
		public static event Action FlippedHalfWay;

		// Serialized Fields ======================================================================

		[SerializeField] private float m_FlipDuration = 0.4f;

		// Runtime Fields =========================================================================

		/// <summary>
		/// Every card view hears the resume, but only the first one answers it, so the refresh
		/// callback runs once. Cleared when that card's flip ends.
		/// </summary>
		private static CardView s_FlippingCard;

		private ServiceRef<INarrativeViewModel> m_NarrativeVM;

		private INarrativeViewModel NarrativeVM => m_NarrativeVM.Ref;

		// OnEnable / OnDisable / OnDestroy -----------------------------------------------------

		// The card listens while it is shown: the narrative view shows it just before the resume.
		protected void OnEnable()
		{
			NarrativeVM.NarrativeResumed += NarrativeVM_NarrativeResumed;
		}

		protected void OnDisable()
		{
			if (m_NarrativeVM.HasRef)
			{
				NarrativeVM.NarrativeResumed -= NarrativeVM_NarrativeResumed;
			}
		}

		protected void OnDestroy()
		{

			if (s_FlippingCard == this)
			{
				s_FlippingCard = null;
			}
		}

		// Runtime Methods ========================================================================

		private void Flip(Action onHalfWay)
		{
			s_FlippingCard = this;

			transform.DOKill();
			transform.localScale = transform.localScale.SetX(1f);

			// With time scale at 0 the tweens would not advance, so the card turns at once.
			if (Time.timeScale <= 0)
			{
				FlipHalfWay(onHalfWay);
				EndFlip();
				return;
			}

			// The card narrows to edge-on, swaps its content, and widens again.
			float halfDuration = m_FlipDuration * 0.5f;
			Sequence sequence = DOTween.Sequence();
			sequence.Append(transform.DOScaleX(0f, halfDuration).SetEase(Ease.InSine));
			sequence.AppendCallback(() => FlipHalfWay(onHalfWay));
			sequence.Append(transform.DOScaleX(1f, halfDuration).SetEase(Ease.OutSine));
			sequence.OnComplete(EndFlip);
			sequence.OnKill(EndFlip);
		}

		private void FlipHalfWay(Action onHalfWay)
		{
			onHalfWay?.Invoke();
			FlippedHalfWay?.Invoke();
		}

		private void EndFlip()
		{
			if (s_FlippingCard == this)
			{
				s_FlippingCard = null;
			}
		}

		// Event Responses ========================================================================

		private void NarrativeVM_NarrativeResumed(Action refresh)
		{
			if (s_FlippingCard != null)
			{
				return;
			}

			Flip(refresh);
		}
	}
}
