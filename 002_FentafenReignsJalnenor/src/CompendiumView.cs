/*
 * Opens and closes the compendium's UI screens in response to its view model and plays open and
 * close sounds. It registers itself as a service on awake. At start it binds to the view model's
 * active flag, which shows or hides the root and the main screen, and subscribes to the view
 * model's state changes. A forward state change opens the screen for that state, while any
 * backward change closes the current screen. Subscriptions are removed on destroy only when the
 * view model reference still resolves.
 */
using System;
using Scaffold;
using Scaffold.Audio;
using Scaffold.UIScreens;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
	public class CompendiumView : LifecycleBehaviour
	{
		[SerializeField]
		private GameObject m_Root = null;

		[SerializeField]
		private SoundEffect m_OpenSfx = null;

		[SerializeField]
		private SoundEffect m_CloseSfx = null;

		private ServiceRef<CompendiumViewModel> m_CompendiumVM = default(ServiceRef<CompendiumViewModel>);

		private ServiceRef<IScreenManager> m_ScreenManager = default(ServiceRef<IScreenManager>);

		private CompendiumViewModel CompendiumVM => m_CompendiumVM.Ref;

		protected override void OnAwake()
		{
			base.OnAwake();
			Services.Register(this);
		}

		protected override void OnStart()
		{
			base.OnStart();
			CompendiumViewModel compendiumVM = CompendiumVM;
			// Without a view model nothing is bound, and the compendium never opens from here.
			if (compendiumVM != null)
			{
				compendiumVM.IsActive.Bind(CompendiumVM_IsActiveChanged);
				compendiumVM.StateChanged += CompendiumVM_StateChanged;
			}
		}

		protected override void OnDestroyed()
		{
			base.OnDestroyed();
			Services.Unregister(this);
			// Unsubscribing only happens when the view model reference is still available.
			if (m_CompendiumVM.HasRef)
			{
				CompendiumVM.IsActive.Unbind(CompendiumVM_IsActiveChanged);
				CompendiumVM.StateChanged -= CompendiumVM_StateChanged;
			}
		}

		private void Show()
		{
			m_Root.SetActive(true);
			// Showing always opens the base "compendium" screen.
			m_ScreenManager.Ref?.OpenScreen("compendium");
		}

		private void Hide()
		{
			m_Root.SetActive(false);
			// Hiding closes every open screen, not only the compendium ones.
			m_ScreenManager.Ref?.CloseAll();
		}

		private void CompendiumVM_IsActiveChanged(bool isVisible)
		{
			if (isVisible)
			{
				Show();
			}
			else
			{
				Hide();
			}
		}

		private void CompendiumVM_StateChanged(CompendiumViewModel.CompendiumState state, bool isForwards)
		{
			if (isForwards)
			{
				// A state not listed here opens nothing and plays no sound.
				switch (state)
				{
				// Stats, ActiveDeeds and Settings reopen the base compendium screen without
				// autoAddBack, while the sub-pages pass autoAddBack: true.
				case CompendiumViewModel.CompendiumState.Stats:
					m_ScreenManager.Ref?.OpenScreen("compendium");
					Extensions.Ref(m_OpenSfx)?.Play();
					break;
				case CompendiumViewModel.CompendiumState.Victories:
					m_ScreenManager.Ref?.OpenScreen("compendium.victories", autoAddBack: true);
					Extensions.Ref(m_OpenSfx)?.Play();
					break;
				case CompendiumViewModel.CompendiumState.VictoryDetails:
					m_ScreenManager.Ref?.OpenScreen("compendium.victory.details", autoAddBack: true);
					Extensions.Ref(m_OpenSfx)?.Play();
					break;
				case CompendiumViewModel.CompendiumState.Deaths:
					m_ScreenManager.Ref?.OpenScreen("compendium.deaths", autoAddBack: true);
					Extensions.Ref(m_OpenSfx)?.Play();
					break;
				case CompendiumViewModel.CompendiumState.DeathDetails:
					m_ScreenManager.Ref?.OpenScreen("compendium.death.details", autoAddBack: true);
					Extensions.Ref(m_OpenSfx)?.Play();
					break;
				case CompendiumViewModel.CompendiumState.Bearers:
					m_ScreenManager.Ref?.OpenScreen("compendium.bearers", autoAddBack: true);
					Extensions.Ref(m_OpenSfx)?.Play();
					break;
				case CompendiumViewModel.CompendiumState.BearerDetails:
					m_ScreenManager.Ref?.OpenScreen("compendium.bearer.details", autoAddBack: true);
					Extensions.Ref(m_OpenSfx)?.Play();
					break;
				case CompendiumViewModel.CompendiumState.Deeds:
					m_ScreenManager.Ref?.OpenScreen("compendium.deeds", autoAddBack: true);
					Extensions.Ref(m_OpenSfx)?.Play();
					break;
				case CompendiumViewModel.CompendiumState.DeedDetails:
					m_ScreenManager.Ref?.OpenScreen("compendium.deed.details", autoAddBack: true);
					Extensions.Ref(m_OpenSfx)?.Play();
					break;
				case CompendiumViewModel.CompendiumState.ActiveDeeds:
					m_ScreenManager.Ref?.OpenScreen("compendium");
					Extensions.Ref(m_OpenSfx)?.Play();
					break;
				case CompendiumViewModel.CompendiumState.Settings:
					m_ScreenManager.Ref?.OpenScreen("compendium");
					Extensions.Ref(m_OpenSfx)?.Play();
					break;
				case CompendiumViewModel.CompendiumState.Credits:
					m_ScreenManager.Ref?.OpenScreen("compendium.credits", autoAddBack: true);
					Extensions.Ref(m_OpenSfx)?.Play();
					break;
				}
			}
			else
			{
				// Any backward change closes just the current screen, whichever state it leads to.
				m_ScreenManager.Ref?.Close();
				Extensions.Ref(m_CloseSfx)?.Play();
			}
		}
	}
}
