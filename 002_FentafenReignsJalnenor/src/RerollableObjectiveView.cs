/*
 * Shows one selectable objective card and plays its redraw animation. Turning its toggle on calls
 * DeedHighlightedHandler, which lets the owning screen react to highlighting. Reroll runs a timed
 * flip sequence that swaps in the new card data halfway through and calls the completion action at
 * the end.
 */
using System;
using DG.Tweening;
using Fentafen.Reigns;
using Scaffold;
using Scaffold.Audio;
using Scaffold.UI;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
	public class RerollableObjectiveView : MonoBehaviour
	{
		[SerializeField] ObjectiveCardView m_ObjectiveCardView;
		[SerializeField] CanvasGroup m_CanvasGroup;
		[SerializeField] public UIComponent _selectButton;

		[SerializeField] private SoundEffect m_RerollClickedSFX;
		[SerializeField] private SoundEffect m_CardRerolledSFX;
		[SerializeField] private SoundEffect m_CardFlippedSFX;

		/// <summary>
		/// X scale that the card returns to after each flip.
		/// </summary>
		private const float m_SelectedScale = 1.25f;

		public Action DeedHighlightedHandler;

		public CanvasGroup CardCanvasGroup => m_CanvasGroup;

		void Start()
		{
			_selectButton.Toggleable.IsToggledChanged.AddListener(Toggleable_IsToggledChanged);
		}

		public void SetupCard(SelectionData data)
		{
			m_ObjectiveCardView.CardImage.sprite = data.image;
			// The data index is cast to ObjectiveType to look up the card frame from the deed
			// effect manager.
			var frame = Services.Get<DeedEffectManager>().Get((ObjectiveType)data.index).Parameters.frame;
			m_ObjectiveCardView.ObjectiveIndex = data.index;
			m_ObjectiveCardView.RefreshStarRating(-1);
			m_ObjectiveCardView.SetFrame(frame);
		}

		/// <summary>
		/// Only a change to toggled-on fires the handler, so switching a card off does not trigger
		/// a highlight.
		/// </summary>
		private void Toggleable_IsToggledChanged(UIToggleable toggleable, bool isToggled)
		{
			if (isToggled)
			{
				DeedHighlightedHandler?.Invoke();
			}
		}

		public void SetToggled(bool toggled = true)
		{
			_selectButton.Toggleable.IsToggled = toggled;
		}

		/// <summary>
		/// Timeline in seconds: 0 click sound; 0.25 flip, X scale to 0; 0.45 card back shown, scale
		/// back to 1.25; 0.65 shake and reroll sound; 0.95 flip to 0; 1.15 new data shown, scale to
		/// 1.25; 1.35 onRerolled is invoked.
		/// </summary>
		public void Reroll(SelectionData selectionData, Action onRerolled)
		{
			var seq = DOTween.Sequence();
			float interval = 0.0f;
			float tweenTime = 0.2f;
			Ease initialEase = Ease.InCubic;
			Ease finalEase = Ease.OutCubic;

			seq.PrependInterval(interval);
			seq.InsertCallback(interval, () =>
			{
				m_RerollClickedSFX.Play();
			});
			interval += 0.25f;
			seq.InsertCallback(interval, () =>
			{
				m_CardFlippedSFX.Play();
			});
			seq.Insert(interval, transform.DOScaleX(0.0f, tweenTime).SetEase(initialEase));
			interval += tweenTime;

			seq.InsertCallback(interval, ShowCardback);
			seq.Insert(interval, transform.DOScaleX(m_SelectedScale, tweenTime).SetEase(finalEase));
			interval += tweenTime;
			seq.Insert(interval, transform.DOShakePosition(0.3f, 40, 50, 90));
			seq.InsertCallback(interval, () =>
			{
				m_CardRerolledSFX.Play();
			});
			interval += 0.3f;

			seq.InsertCallback(interval, () =>
			{
				m_CardFlippedSFX.Play();
			});
			seq.Insert(interval, transform.DOScaleX(0.0f, tweenTime).SetEase(initialEase));
			interval += tweenTime;

			seq.InsertCallback(interval, () =>
			{
				ChangeCardImage(selectionData);
			});
			seq.Insert(interval, transform.DOScaleX(m_SelectedScale, tweenTime).SetEase(finalEase));
			interval += tweenTime;
			seq.InsertCallback(interval, onRerolled.Invoke);
		}

		void ShowCardback()
		{
			m_ObjectiveCardView.ShowCardback();
			m_ObjectiveCardView.ShowFrame(false);
			m_ObjectiveCardView.ShowStarRating(false);
		}

		void ChangeCardImage(SelectionData selectionData)
		{
			SetupCard(selectionData);
			m_ObjectiveCardView.ShowFrame(true);
			m_ObjectiveCardView.ShowStarRating(true);
		}
	}
}
