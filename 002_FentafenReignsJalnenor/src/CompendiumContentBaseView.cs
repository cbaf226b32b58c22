/*
 * Base class for compendium content panels. It forwards the UIScreenView's showing, focused,
 * unfocused and hidden events to virtual hooks that subclasses override, and sends back-button
 * clicks to the CompendiumViewModel. Screen events are subscribed in OnAwake and removed in
 * OnDestroyed, so the hooks run only while this object exists.
 */
namespace Fentafen.Reigns.Jalnenor
{
	using Scaffold;
	using Scaffold.UI;
	using Scaffold.UIScreens;
	using UnityEngine;

	/// <summary>
	/// Handles content within the compendium menu
	/// </summary>
	public class CompendiumContentBaseView: LifecycleBehaviour
	{
		[SerializeField] private UIScreenView m_Screen;
		[SerializeField] private UIComponent m_BackButton;

		/// <summary>
		/// If no screen is assigned, none of the OnScreen hooks are ever called.
		/// </summary>
		protected override void OnAwake()
		{
			base.OnAwake();
			if (m_Screen != null)
			{
				m_Screen.Showing += Screen_Showing;
				m_Screen.Focused += Screen_Focused;
				m_Screen.Unfocused += Screen_Unfocused;
				m_Screen.Hidden += Screen_Hidden;
			}
		}

		protected override void OnStart()
		{
			base.OnStart();
			if (m_BackButton != null)
			{
				m_BackButton.Clicked.AddListener(BackButton_Clicked);
			}
		}

		protected override void OnDestroyed()
		{
			base.OnDestroyed();
			if (m_Screen != null)
			{
				m_Screen.Showing -= Screen_Showing;
				m_Screen.Focused -= Screen_Focused;
				m_Screen.Unfocused -= Screen_Unfocused;
				m_Screen.Hidden -= Screen_Hidden;
			}
		}

		protected virtual void OnScreenShowing()
		{
		}

		protected virtual void OnScreenFocused()
		{
		}

		protected virtual void OnScreenUnfocused()
		{
		}

		protected virtual void OnScreenHidden()
		{
		}

		#region Implementation

		private void Screen_Showing(IUIScreenView screen)
		{
			OnScreenShowing();
		}

		private void Screen_Focused(IUIScreenView screen)
		{
			OnScreenFocused();
		}

		private void Screen_Unfocused(IUIScreenView screen)
		{
			OnScreenUnfocused();
		}

		private void Screen_Hidden(IUIScreenView screen)
		{
			OnScreenHidden();
		}

		/// <summary>
		/// CompendiumVM is looked up through the service reference on each access, so the view
		/// model must be registered by the time the button is clicked.
		/// </summary>
		private void BackButton_Clicked(UIClickable button)
		{
			CompendiumVM.GoBack();
		}

		protected CompendiumViewModel CompendiumVM => m_CompendiumVM.Ref;
		private ServiceRef<CompendiumViewModel> m_CompendiumVM;

		#endregion
	}
}
