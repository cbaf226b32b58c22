/*
 * Animates a crow from the top cell of a column down to that column's footer cell, and damages the
 * jalnenor the first time the crow comes within range. Init places the crow and starts the tween,
 * Update checks the distance every frame, and the object is destroyed when the tween completes.
 */
using DG.Tweening;
using Scaffold;
using UnityEngine;
using UnityEngine.Serialization;

namespace Fentafen.Reigns.Jalnenor.Combat
{
	/// <summary>
	/// Falls down a column over a fixed number of ticks and deals crow damage once if it passes
	/// close to the jalnenor.
	/// </summary>
	public class Crow : MonoBehaviour
	{
		private ServiceRef<MinigameCardsEventManager> m_CardEventManager;
		private ServiceRef<MinigameManager> m_MinigameManager;

		[FormerlySerializedAs("HitThreshold")]
		[SerializeField] public float m_HitThreshold = 10f;
		/// <summary>
		/// Set on the first hit, so each crow deals damage at most once.
		/// </summary>
		private bool m_HasHit;

		private void Update()
		{
			if (m_HasHit)
			{
				return;
			}

			if (Vector3.Distance(m_MinigameManager.Ref.View.Jalnenor.transform.position, transform.position) < m_HitThreshold)
			{
				m_HasHit = true;
				m_CardEventManager.Ref.JalnenorLosingHealth(m_MinigameManager.Ref.Parameters.CrowDamage);
			}
		}

		public int DurationInTicks => 3;

		public void Init(int columnID)
		{
			CombatView combatView = m_MinigameManager.Ref.View;
			Vector2 targetLocalPoint = combatView.GetCellTransform(columnID, 0).GetLocalPosition(transform.parent.GetRT());
			Vector2 destinationLocalPoint = combatView.GetFooterCell(columnID).GetLocalPosition(transform.parent.GetRT());
			// The trip spans three ticks at the current tick interval: at 0.5 s per tick it takes
			// 1.5 s.
			float duration = m_MinigameManager.Ref.FractionOfTickToSeconds(DurationInTicks);

			transform.localPosition = targetLocalPoint;
			transform.rotation = Quaternion.Euler(0, 0, -1);
			transform.DOLocalMove(destinationLocalPoint, duration, false).SetEase(Ease.Linear)
				.OnComplete(() => Destroy(gameObject));
		}
	}
}
