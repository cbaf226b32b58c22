/*
 * Lists every compendium deed as clones of one hidden template. An entry is revealed only when the
 * view model reports the deed unlocked or a cheat shows all entries. The list is built on the
 * first showing and refreshed on each showing and each language change. A click on a revealed
 * entry selects it and opens the deed details page.
 */
using Scaffold;
using Scaffold.UI;
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

namespace Fentafen.Reigns.Jalnenor
{
	public class CompendiumDeedsListView : CompendiumContentBaseView
	{
		[SerializeField]
		private DeedElementView m_ItemTemplate = null;

		private ServiceRef<IGameModel> m_GameModel = default(ServiceRef<IGameModel>);

		private readonly List<DeedElementView> m_Items = new List<DeedElementView>();

		private ServiceRef<CompendiumViewModel> m_CompendiumVM = default(ServiceRef<CompendiumViewModel>);

		protected override void OnAwake()
		{
			base.OnAwake();
			// Only the clones are meant to show, so the template itself is hidden.
			m_ItemTemplate.Ref()?.gameObject.SetActive(false);
		}

		protected override void OnStart()
		{
			base.OnStart();
			LocalisationUtil.LanguageChanged += LocalisationUtil_LanguageChanged;
		}

		protected override void OnDestroyed()
		{
			base.OnDestroyed();
			LocalisationUtil.LanguageChanged -= LocalisationUtil_LanguageChanged;
		}

		protected override void OnScreenShowing()
		{
			base.OnScreenShowing();
			if (m_Items.Count == 0)
			{
				CreateItems();
			}
			SyncItems();
		}

		private void CreateItems()
		{
			if (!(m_ItemTemplate == null))
			{
				foreach (ObjectiveType deed in m_CompendiumVM.Ref.GetDeeds())
				{
					DeedElementView item = Object.Instantiate(original: m_ItemTemplate, parent: m_ItemTemplate.transform.parent, instantiateInWorldSpace: false);
					item.name = $"Deed #{(int)deed}: {deed}";
					// New entries start hidden, with effect, lyrics and counter off, until
					// SyncItems reveals them.
					item.Setup(deed, isRevealed: false, showEffect: false, showLyrics: false, showCounter: false);
					item.gameObject.SetActive(true);
					item.UIComponent.Ref()?.Clicked.AddListener((UIClickable _)=> {Item_Clicked (item);});
					m_Items.Add(item);
				}
			}
		}

		protected void SyncItems()
		{
			// This is false when no cheats service is registered.
			bool showAll = Services.Get<CheatsComponent>(false)?.GameState.ShowAllCompendiumItems ?? false;
			foreach (DeedElementView item in m_Items)
			{
				bool isUnlocked = m_CompendiumVM.Ref.IsDeedUnlocked(item.DeedID);
				// The list never shows effect, lyrics or counter; those belong to the details
				// page.
				item.Setup(item.DeedID, isUnlocked || showAll, showEffect: false, showLyrics: false, showCounter: false);
			}
		}

		private void LocalisationUtil_LanguageChanged(int languageID)
		{
			SyncItems();
		}

		private void Item_Clicked(DeedElementView item)
		{
			if (!(item == null) && item.IsRevealed)
			{
				// Selecting before GoTo lets the details page read the new ID when it opens.
				CompendiumVM.SelectedDeedID.Value = item.DeedID;
				CompendiumVM.GoTo(CompendiumViewModel.CompendiumState.DeedDetails);
			}
		}
	}
}
