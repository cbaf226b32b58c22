/*
 * Holds a song-puzzle carousel card's view references plus per-card data set by its owner. When
 * the card's toggle turns on, it invokes OnCarouselItemChanged with CarouselIndex and false.
 * Turning the toggle off raises nothing, and with no toggleable nothing is subscribed.
 */
using Scaffold;
using Scaffold.Bindings;
using Scaffold.UI;
using UnityEngine;


namespace Fentafen.Reigns.Jalnenor {
	public class SongPuzzleCarouselItemView : MonoBehaviour {

		[SerializeField]
		private ObjectiveCardView m_ObjectiveCardView = null;

		[SerializeField]
		private UIComponent m_UIComponent = null;

		[SerializeField]
		private CanvasGroup m_CanvasGroup = null;

		public System.Action<int, bool> OnCarouselItemChanged;

		public ObjectiveCardView ObjectiveCard => m_ObjectiveCardView;
		public string DeedName { get; set; }
		public string DeedLyrics { get; set; }
		public int CarouselIndex { get; set; }
		public UIComponent UIComponent => m_UIComponent;
		public CanvasGroup CardCanvasGroup => m_CanvasGroup;
		/// <summary>
		/// This is separate from CarouselIndex. Only CarouselIndex is passed to
		/// OnCarouselItemChanged here.
		/// </summary>
		public int Index { get; set; }

		private ServiceRef<SongPuzzleViewModel> m_SongPuzzleVM;

		private void Start() {
			if (UIComponent.Toggleable != null) {
				UIComponent.Toggleable.IsToggledChanged.AddListener(Toggleable_IsToggledChanged);
			}
		}

		private void Toggleable_IsToggledChanged(UIToggleable toggleable, bool isToggled) {
			if (isToggled) {
				OnCarouselItemChanged?.Invoke(CarouselIndex, false);
			}
		}
	}
}
