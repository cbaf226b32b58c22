/*
 * Shows the selected deed in full, with its counter on. A button flips between the deed's effect
 * and its lyrics once the deed's rating in the current game is at least 3. Each showing or
 * selection change resets both toggles to off.
 */
using Scaffold;
using Scaffold.UI;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
	public class CompendiumDeedDetailsView : CompendiumContentBaseView
	{
		[SerializeField]
		private DeedElementView m_Item = null;

		[SerializeField]
		private UIComponent m_Button = null;

		private ServiceRef<IGameModel> m_GameModel = default(ServiceRef<IGameModel>);

		private ServiceRef<CompendiumViewModel> m_CompendiumVM = default(ServiceRef<CompendiumViewModel>);

		private ObjectiveType m_DeedID;

		protected override void OnStart()
		{
			base.OnStart();
			CompendiumVM.SelectedDeedID.Bind(CompendiumVM_SelectedDeedIDChanged);
			m_Button.Ref()?.Clicked?.AddListener(Button_Clicked);
		}

		protected override void OnScreenShowing()
		{
			base.OnScreenShowing();
			Sync();
		}

		private void CompendiumVM_SelectedDeedIDChanged(ObjectiveType deedID)
		{
			m_DeedID = deedID;
			Sync();
		}

		private void Button_Clicked(UIClickable button)
		{
			if (m_GameModel.Ref.CurrentGame.ObjectiveRatings[(int)m_DeedID] >= 3)
			{
				// Starting with both off, one press shows the effect and hides the lyrics, and the
				// next press shows the lyrics and hides the effect.
				m_Item.ShowEffect = !m_Item.ShowEffect;
				m_Item.ShowLyrics = !m_Item.ShowEffect;
			}
		}

		private void Sync()
		{
			m_Item.Setup(m_DeedID, true, false, false, true);
		}
	}
}
