/*
 * Shows the current card's question and its bearer name and title. The question label fades and
 * slides in and out with DOTween. Question text from the view model is staged in m_QuestionToShow
 * and only put on the label when Show runs. Show runs when any card view reaches the halfway point
 * of its flip, or when the view model refreshes. A choice hides the question, animated or not, and
 * narrative deactivation clears it at once. Child CardViews are cached in Awake for lookup by
 * index.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Scaffold;
using Scaffold.Audio;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

namespace Fentafen.Reigns.Jalnenor
{
	/// <summary>
	/// Card that displays the question and bearer of the narrative.
	/// </summary>
	public class NodeView : MonoBehaviour
	{
		// Serialized Fields ======================================================================

		[FormerlySerializedAs("question")]
		[SerializeField] private TextMeshProUGUI m_QuestionLabel;
		[FormerlySerializedAs("bearer")]
		[SerializeField] private TextMeshProUGUI m_BearerLabel;
		[FormerlySerializedAs("bearerTitle")]
		[SerializeField] private TextMeshProUGUI m_BearerTitle;

		// Runtime Fields =========================================================================

		// Services ---------------------------
		
		private Scaffold.ServiceRef<INarrativeViewModel> m_NarrativeVM;

		// Component Accessors ----------------

		private INarrativeViewModel NarrativeVM => m_NarrativeVM.Ref;

		// Questions --------------------------
		
		private Vector2 m_QuestionStartPosition;
		/// <summary>
		/// Staged question; comparing it with the label text tells Show whether it has to animate.
		/// </summary>
		private string m_QuestionToShow;

		// Card Views -------------------------

		private List<CardView> m_CardViews;

		// Awake / Start / OnDestroy ------------------------------------------------------------
		
		protected void Awake()
		{
			// Captured in Awake, before any tween moves the label; every ±50 slide offset is
			// relative to it.
			m_QuestionStartPosition = m_QuestionLabel.rectTransform.anchoredPosition;

			// A static event, so every NodeView hears every CardView flip. It is removed in
			// OnDestroy, because otherwise the static event would keep referencing this view.
			CardView.FlippedHalfWay += CardView_FlippedHalfWay;

			CacheCardViews();
		}

		protected void Start()
		{
			NarrativeVM.IsActive.Bind(NarrativeVM_IsActiveChanged);
			NarrativeVM.CurrentQuestion.Bind(NarrativeVM_CurrentQuestionChanged);
			NarrativeVM.CurrentBearerName.Bind(NarrativeVM_CurrentBearerNameChanged);
			NarrativeVM.CurrentBearerTitle.Bind(NarrativeVM_CurrentBearerTitleChanged);
			NarrativeVM.ChoiceMade += NarrativeVM_ChoiceMade;
            NarrativeVM.Refreshed += NarrativeVM_Refreshed;

			// Begins hidden: the question fades and slides out over 0.5 s, then HideInstant clears
			// the text.
			Hide(animate: true);
        }

		protected void OnDestroy()
		{
			NarrativeVM.IsActive.Unbind(NarrativeVM_IsActiveChanged);
			NarrativeVM.CurrentQuestion.Unbind(NarrativeVM_CurrentQuestionChanged);
			NarrativeVM.CurrentBearerName.Unbind(NarrativeVM_CurrentBearerNameChanged);
			NarrativeVM.CurrentBearerTitle.Unbind(NarrativeVM_CurrentBearerTitleChanged);
			NarrativeVM.ChoiceMade -= NarrativeVM_ChoiceMade;
            NarrativeVM.Refreshed -= NarrativeVM_Refreshed;

            CardView.FlippedHalfWay -= CardView_FlippedHalfWay;
        }
		// Runtime Methods ========================================================================

		public CardView GetCardView(int index)
		{
			// Index follows GetComponentsInChildren order, which is hierarchy order; an index out
			// of range throws.
			return m_CardViews[index];
		}
		
		private void Show()
		{
			m_BearerLabel.enabled = true;
			m_BearerTitle.enabled = true;

			// The same question is already on the label, e.g. a refresh with an unchanged
			// question, so it snaps visible at rest without replaying the animation.
			if (m_QuestionLabel.text == m_QuestionToShow)
			{
				m_QuestionLabel.color = m_QuestionLabel.color.SetA(1f);
				m_QuestionLabel.rectTransform.anchoredPosition = m_QuestionStartPosition.SetY(m_QuestionStartPosition.y);
				return;
			}

			// Completing the running tweens fires a pending hide fade's OnComplete (HideInstant)
			// now, so it can't later wipe the new text being set below.
			m_QuestionLabel.DOKill(true);
			m_QuestionLabel.text = m_QuestionToShow;

			// DOTween uses scaled time by default, so with time paused the tweens would not
			// advance; the label jumps straight to its final state instead.
			if (Time.timeScale > 0)
			{
				m_QuestionLabel.color = m_QuestionLabel.color.SetA(0f);
				m_QuestionLabel.DOFade(1f, 0.5f);
				// The new question starts transparent 50 units above and, over 0.5 s, slides down
				// to rest while fading in.
				m_QuestionLabel.rectTransform.anchoredPosition = m_QuestionStartPosition.SetY(m_QuestionStartPosition.y + 50);
				m_QuestionLabel.rectTransform.DOAnchorPosY(m_QuestionStartPosition.y, 0.5f);
			}
			else
			{
				m_QuestionLabel.color = m_QuestionLabel.color.SetA(1f);
				m_QuestionLabel.rectTransform.anchoredPosition = m_QuestionStartPosition;
			}
		}

		private void Hide(bool animate = true)
		{
			m_BearerLabel.enabled = false;
			m_BearerTitle.enabled = false;

			if (animate)
			{
				// Kills without completing, so a show tween stops where it is; the label is then
				// reset and slides 50 units below while fading out.
				m_QuestionLabel.DOKill();
				m_QuestionLabel.rectTransform.anchoredPosition = m_QuestionStartPosition;
				m_QuestionLabel.rectTransform.DOAnchorPosY(m_QuestionStartPosition.y - 50, 0.5f);

				m_QuestionLabel.color = m_QuestionLabel.color.SetA(1f);
				// After the fade, HideInstant clears the text and parks the label 50 units above,
				// ready for the next Show.
				m_QuestionLabel.DOFade(0, 0.5f).OnComplete(HideInstant);
			}
			else
			{
				// A non-animated hide leaves the label alone when it already shows the staged
				// question; only different text is cleared.
				if (m_QuestionLabel.text == m_QuestionToShow)
				{
					// Do nothing.
				}
				else
				{
					HideInstant();
				}
			}
		}

		public void ShowInstant()
		{
			m_QuestionLabel.color = m_QuestionLabel.color.SetA(1f);
			m_QuestionLabel.rectTransform.anchoredPosition = m_QuestionStartPosition.SetY(m_QuestionStartPosition.y);
		}

		public void HideInstant()
		{
			m_QuestionLabel.color = m_QuestionLabel.color.SetA(0f);
			m_QuestionLabel.rectTransform.anchoredPosition = m_QuestionStartPosition.SetY(m_QuestionStartPosition.y + 50);
			// Null text makes the next Show see a mismatch with any non-null staged question and
			// animate it in.
			m_QuestionLabel.text = null;
		}

		private void CacheCardViews()
		{
			// Cached once in Awake, so CardViews added later are not included.
			m_CardViews = GetComponentsInChildren<CardView>().ToList();
		}

        // Event Responses ========================================================================

        private void CardView_FlippedHalfWay()
		{
			Show();
		}

		private void NarrativeVM_IsActiveChanged(bool isActive)
		{
			// Only deactivation reacts here; showing waits for a card flip or a refresh.
			if (!isActive)
			{
				HideInstant();
			}
		}

		private void NarrativeVM_CurrentQuestionChanged(string question)
		{
			// Only stored here; it reaches the label on the next Show.
			m_QuestionToShow = question;
		}

		private void NarrativeVM_CurrentBearerNameChanged(string bearerName)
		{
			// The bearer labels update at once, but whether they are seen depends on Show and Hide
			// enabling them.
			m_BearerLabel.text = bearerName;
		}

		private void NarrativeVM_CurrentBearerTitleChanged(string bearerTitle)
		{
			m_BearerTitle.text = bearerTitle;
		}

		private void NarrativeVM_ChoiceMade(bool animate)
		{
			Hide(animate);
		}
		private void NarrativeVM_Refreshed()
		{
			Show();
		}

	}
}
