/*
 * Shows one active deed as an objective card and relays its toggle state. SetupCard fills the card
 * from a SelectionData and a star rating, Select toggles it on, and each toggle change is raised
 * again through IsToggledChanged with this view as the sender, so a parent holding several views
 * can tell which one changed.
 */
namespace Fentafen.Reigns.Jalnenor
{
	using System;
	using Scaffold;
	using Scaffold.UI;
	using TMPro;
	using UnityEngine;

	public class ActiveDeedView: MonoBehaviour
	{
		[SerializeField] private UIComponent m_UIComponent;
		[SerializeField] private ObjectiveCardView m_ObjectiveCardView;

		protected void Start()
		{
			m_ObjectiveCardView.Init();
			m_UIComponent.IsToggledChanged.AddListener(UIComponent_IsToggledChanged);
		}

		public ObjectiveCardView ObjectiveCard => m_ObjectiveCardView;
		public SelectionData DeedInfo => m_SelectionData;

		public void SetupCard(SelectionData data)
		{
			m_SelectionData = data;
			m_ObjectiveCardView.CardImage.sprite = m_SelectionData.image;
			m_ObjectiveCardView.ObjectiveIndex = data.index;
			// The rating falls back to 0 when no DeedEffectManager is available; data.index also
			// serves as the ObjectiveType value.
			var rating = m_DeedEffectManager.Ref?.GetCurrentRating((ObjectiveType)data.index) ?? 0;
			m_ObjectiveCardView.RefreshStarRating(rating);
		}

		public void Select()
		{
			m_UIComponent.Toggleable.SetIsToggled(true, true, false);
		}

		public event Action<ActiveDeedView, bool> IsToggledChanged;

		#region Implementation

		private void UIComponent_IsToggledChanged(UIToggleable toggleable, bool isToggled)
		{
			IsToggledChanged?.Invoke(this, isToggled);
		}

		private ServiceRef<IGameModel> m_GameModel;
		private ServiceRef<DeedEffectManager> m_DeedEffectManager;
		private SelectionData m_SelectionData;
		#endregion
	}
}
