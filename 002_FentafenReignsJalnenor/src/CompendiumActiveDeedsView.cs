/*
 * Shows the objectives chosen for the current reign as one to three deed cards in the compendium,
 * along with the title, effect and objective text of the selected card. SyncItems rebuilds the
 * cards from ObjectiveSelectionViewModel each time the view is activated or its screen shows.
 * SelectDeed updates the labels, the stacking order and the view model's SelectedActiveDeedID. It
 * is reached from SyncItems restoring the saved index, from a card being toggled on, and from a
 * change to SelectedActiveDeedID.
 */
namespace Fentafen.Reigns.Jalnenor
{
	using System;
	using System.Collections.Generic;
	using Scaffold.UIScreens;
	using TMPro;
	using UnityEngine;
	using UnityEngine.Serialization;
	using Scaffold;
	using Scaffold.UI;

	public class CompendiumActiveDeedsView: CompendiumContentBaseView
	{
		[SerializeField] private GameObject m_EmptyPanel;
		[SerializeField] private GameObject m_DetailsPanel;
		[FormerlySerializedAs("m_ObjectiveViews")]
		[SerializeField] private List<ActiveDeedView> m_DeedViews;
		[SerializeField] private List<Transform> m_OneDeedLayout;
		[SerializeField] private List<Transform> m_TwoDeedLayout;
		[SerializeField] private List<Transform> m_ThreeDeedLayout;
		[SerializeField] private TextMeshProUGUI m_TitleLabel;
		[SerializeField] private TextMeshProUGUI m_EffectLabel;
		[SerializeField] private TextMeshProUGUI m_ObjectiveLabel;

		private ServiceRef<IGameModel> m_GameModel;

		protected override void OnStart()
		{
			base.OnStart();
			// Cards stay hidden until SyncItems places the ones that are needed.
			foreach (ActiveDeedView view in m_DeedViews)
			{
				view.gameObject.SetActive(false);
			}

			if (CompendiumVM != null)
			{
				CompendiumVM.SelectedActiveDeedID.Bind(CompendiumVM_SelectedActiveDeedIDChanged);
			}

			foreach (ActiveDeedView view in m_DeedViews)
			{
				view.IsToggledChanged += DeedView_IsToggledChanged;
			}
		}

		protected override void OnActivated()
		{
			base.OnActivated();
			SyncItems();
		}
		
		protected override void OnDestroyed()
		{
			base.OnDestroyed();

			if (CompendiumVM != null)
			{
				CompendiumVM.SelectedActiveDeedID.Unbind(CompendiumVM_SelectedActiveDeedIDChanged);
			}
		}

		protected override void OnScreenShowing()
		{
			base.OnScreenShowing();
			SyncItems();
		}

		protected void SyncItems()
		{
			DeedEffectManager effectManager = Services.Get<DeedEffectManager>(false);
			ObjectiveSelectionViewModel objSelection = Services.Get<ObjectiveSelectionViewModel>(false);
			SelectionData[] selectedObjs = objSelection?.Selection;

			// do we have active objectives? if not, then show the empty panel.
			bool isEmpty = selectedObjs == null || selectedObjs.Length == 0;

			m_EmptyPanel.Ref()?.SetActive(isEmpty);
			m_DetailsPanel.Ref()?.SetActive(!isEmpty);
			// Every card is hidden first, so cards left over from a longer earlier selection do
			// not stay visible.
			foreach (ActiveDeedView view in m_DeedViews)
			{
				view.gameObject.SetActive(false);
			}

			if (!isEmpty)
			{
				List<Transform> layout;
				int count = selectedObjs.Length;
				// Three or more selections all use the three-card layout.
				switch (count)
				{
					case 1:
						layout = m_OneDeedLayout;
						break;
					case 2:
						layout = m_TwoDeedLayout;
						break;
					default:
						layout = m_ThreeDeedLayout;
						break;
				} 
				
				int i = 0;
				foreach (SelectionData selectionData in selectedObjs)
				{
					// Cards and layout slots are matched by position: with two selections, cards 0
					// and 1 take the positions and rotations of slots 0 and 1 in m_TwoDeedLayout.
					ActiveDeedView view = m_DeedViews[i];
					view.gameObject.SetActive(true);
					view.transform.localPosition = layout[i].localPosition;
					view.transform.localRotation = layout[i].localRotation;
					view.SetupCard(selectionData);

					ObjectiveFrame objFrame = effectManager.Get((ObjectiveType)selectionData.index).Parameters.frame;
					view.ObjectiveCard.SetFrame(objFrame);
					i++;
				}

				// Restores the saved choice, limited to the last card shown.
				int savedIndex = CompendiumVM?.SelectedActiveDeedID ?? 0;
				// For example, a saved index of 2 with two cards gives Mathf.Min(2, 1) = 1, which
				// is the second card.
				SelectDeed(Mathf.Min(savedIndex, count - 1));
			}

			SelectionHelper.SetSelected(m_DeedViews[CompendiumVM?.SelectedActiveDeedID ?? 0].gameObject);
		}

		private void SelectDeed(int index)
		{
			ActiveDeedView view = m_DeedViews[index];
			view.Select();

			m_TitleLabel.Ref()?.SetText(view.DeedInfo.title);
			m_EffectLabel.Ref()?.SetText(view.DeedInfo.effect);
			m_ObjectiveLabel.Ref()?.SetText(view.DeedInfo.objective);

			// The view model is written only when the index differs, so an unchanged selection is
			// not written back.
			if (CompendiumVM != null && CompendiumVM.SelectedActiveDeedID.Value != index)
			{
				CompendiumVM.SelectedActiveDeedID.Value = index;
			}

			// adjust the sibling indices to order properly
			switch (index)
			{
				// The selected card gets sibling index 3, so it is drawn last and appears above
				// the others. Selecting card 1 orders them 0, 2, 1 from back to front. Any other
				// index leaves the order as it was.
				case 0:
					m_DeedViews[0].transform.SetSiblingIndex(3);
					m_DeedViews[1].transform.SetSiblingIndex(2);
					m_DeedViews[2].transform.SetSiblingIndex(1);
					break;
				case 1:
					m_DeedViews[0].transform.SetSiblingIndex(1);
					m_DeedViews[1].transform.SetSiblingIndex(3);
					m_DeedViews[2].transform.SetSiblingIndex(2);
					break;
				case 2:
					m_DeedViews[0].transform.SetSiblingIndex(1);
					m_DeedViews[1].transform.SetSiblingIndex(2);
					m_DeedViews[2].transform.SetSiblingIndex(3);
					break;
			}
		}

		private void DeedView_IsToggledChanged(ActiveDeedView view, bool isToggled)
		{
			// Only a card turning on changes the selection. A view that is not in m_DeedViews
			// gives -1 from IndexOf and is ignored.
			if (!isToggled) return;
			int index = m_DeedViews.IndexOf(view);
			if (index < 0) return;
			SelectDeed(index);
		}

		private void CompendiumVM_SelectedActiveDeedIDChanged(int index)
		{
			SelectDeed(index);
		}
	}
}
