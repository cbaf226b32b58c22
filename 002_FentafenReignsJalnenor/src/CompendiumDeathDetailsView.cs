/*
 * Displays the death that the compendium view model has selected, always fully revealed. The bound
 * selection is cached in m_DeathID, and each selection change and each screen showing redraw the
 * single item.
 */
using Scaffold;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
	public class CompendiumDeathDetailsView : CompendiumContentBaseView
	{
		[SerializeField]
		private DeathElementView m_Item = null;

		private ServiceRef<IGameModel> m_GameModel = default(ServiceRef<IGameModel>);

		private ServiceRef<CompendiumViewModel> m_CompendiumVM = default(ServiceRef<CompendiumViewModel>);

		private DeathType m_DeathID;

		protected override void OnStart()
		{
			base.OnStart();
			CompendiumVM.SelectedDeathID.Bind(CompendiumVM_SelectedDeathIDChanged);
		}

		protected override void OnScreenShowing()
		{
			base.OnScreenShowing();
			Sync();
		}

		private void CompendiumVM_SelectedDeathIDChanged(DeathType deathID)
		{
			m_DeathID = deathID;
			Sync();
		}

		private void Sync()
		{
			// The entry is always revealed because the deaths list only selects entries that are
			// already revealed.
			m_Item.Setup(m_DeathID, true);
		}
	}
}
