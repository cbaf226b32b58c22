using UnityEngine;
using DG.Tweening;
using Scaffold;

namespace Fentafen.Reigns.Jalnenor.Combat
{
	/// <summary>
	/// Base for column signs: fires on the jalnenor landing, and is removed on a column hit, a
	/// hurtful column or the end of the minigame.
	/// </summary>
	public abstract class MinigameSign : MinigameAction
	{

		[SerializeField]
		private GameObject m_Vfx;
		[SerializeField]
		private GameObject m_UpgradedVfx;

		private Column m_Column;
		public Column Column => m_Column;
		public void Init(Column column)
		{
			m_Column = column;
		}

		private bool m_IsActivated;
		/// <summary>
		/// Checked by SignSpawner after a sign and column are picked; false cancels that spawn.
		/// </summary>
		public abstract bool CanBeSpawned();


		protected GameObject Vfx => m_Vfx;
		protected GameObject UpgradedVfx => m_UpgradedVfx;

		protected void Start()
		{
			// Subscribed in Start, so Init must set the column before the first landing event.
			CardsEventManager.JalnenorLandingEvent += CardsEventManager_JalnenorLanding;
			CardsEventManager.ColumnHitEvent += CardsEventManager_ColumnHit;
			
			MinigameManager.Ending += MinigameManager_Ending;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			
			CardsEventManager.JalnenorLandingEvent -= CardsEventManager_JalnenorLanding;
			CardsEventManager.ColumnHitEvent -= CardsEventManager_ColumnHit;
			
			MinigameManager.Ending -= MinigameManager_Ending;
		}

		private void Update()
		{
			if (m_IsActivated)
				return;
			
			// Needs Init to have run, since m_Column is read every frame.
			if (m_Column.IsHurtful)
			{
				// Destroy the sign when its column becomes hurtful
				MinigameManager_Ending();
				return;
			}
		}

		/// <summary>
		/// Called when the Jalnenor lands on the column.
		/// By default, deactivates the sign.
		/// </summary>
		protected virtual void Activate()
		{
			// Guards against a second landing event before the object is destroyed.
			if (m_IsActivated)
				return;
			
			// SetLink ties the fade to this object, but the object is destroyed in this same
			// frame, so the fade barely shows.
			var group = GetComponent<CanvasGroup>().Ref();
			if (group != null)
				group.DOFade(0, MinigameManager.FractionOfTickToSeconds()).SetLink(gameObject);

			m_IsActivated = true;
			Deactivate();
		}

		/// <summary>
		/// Destroy this object, which in most cases makes the sign disappear.
		/// </summary>
		private void Deactivate()
		{
			// Set here as well because Deactivate is also reached from ending, column hit and
			// Update without going through Activate.
			m_IsActivated = true;
			Destroy(gameObject);
		}

		private void MinigameManager_Ending()
		{
			Deactivate();
		}

		private void CardsEventManager_JalnenorLanding(Column column)
		{
			// Deactivate the sign only if it landed in us.
			if (m_Column == column)
				Activate();
		}

		private void CardsEventManager_ColumnHit(Column column)
		{
			// Deactivate the sign only if our column was hit.
			if (m_Column == column)
				Deactivate();
		}
	}
}
