/*
 * Builds a list of every compendium death from one template and keeps each entry's revealed state
 * in step with the view model. Entries are created on the first showing and refreshed on every
 * showing and every language change. Clicking a revealed entry selects it and moves the compendium
 * to the death details page.
 */
using Scaffold;
using Scaffold.UI;
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

namespace Fentafen.Reigns.Jalnenor
{
	public class CompendiumDeathsView : CompendiumContentBaseView
	{
		[SerializeField]
		private DeathElementView m_ItemTemplate = null;

		private ServiceRef<IGameModel> m_GameModel = default(ServiceRef<IGameModel>);

		private readonly List<DeathElementView> m_Items = new List<DeathElementView>();

		private ServiceRef<CompendiumViewModel> m_CompendiumVM = default(ServiceRef<CompendiumViewModel>);

		protected override void OnAwake()
		{
			base.OnAwake();
			// The template stays hidden so that only its clones show in the list.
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
			// Items are built once and reused on later showings.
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
				foreach (DeathType death in m_CompendiumVM.Ref.GetDeaths())
				{
					DeathElementView item = Object.Instantiate(original: m_ItemTemplate, parent: m_ItemTemplate.transform.parent, instantiateInWorldSpace: false);
					item.name = $"Death #{(int)death}: {death}";
					item.Setup(death, isRevealed: false);
					item.gameObject.SetActive(true);
					// Each iteration captures its own item, so a click reports the clone that was
					// pressed.
					item.UIComponent.Ref()?.Clicked.AddListener((UIClickable _)=> {Item_Clicked (item);});
					m_Items.Add(item);
				}
			}
		}

		private void SyncItems()
		{
			// A cheat flag reveals every death when a cheats service is registered; otherwise this
			// is false.
			bool showAll = Services.Get<CheatsComponent>(false)?.GameState.ShowAllCompendiumItems ?? false;
			foreach (DeathElementView item in m_Items)
			{
				bool isMet = m_CompendiumVM.Ref.IsDeathMet(item.DeathID);
				item.Setup(item.DeathID, isMet || showAll);
			}
		}

		private void LocalisationUtil_LanguageChanged(int languageID)
		{
			// Re-running Setup rewrites the localised name, summary and description in the new
			// language.
			SyncItems();
		}

		private void Item_Clicked(DeathElementView item)
		{
			if (!(item == null) && item.IsRevealed)
			{
				// The selection is set before GoTo so that the details page already holds the new
				// ID when its screen shows.
				CompendiumVM.SelectedDeathID.Value = item.DeathID;
				CompendiumVM.GoTo(CompendiumViewModel.CompendiumState.DeathDetails);
			}
		}
	}
}
