/*
 * A bow that stands in one column and, on each minigame tick until it has fired, shoots with
 * chance m_FireProbability. Init places it at row 2 of its column. FireArrow tweens the arrow from
 * there to the column's footer over one and a half ticks, swaps the bow visuals and plays the shot
 * sound. Until a hit happens, Update deals damage once when the arrow comes within m_HitThreshold
 * of the Jalnenor. Either that hit or the end of the flight fades the arrow and destroys the bow
 * one second later.
 */
#nullable enable
using UnityEngine;
using Scaffold;
using DG.Tweening;
using UnityEngine.Serialization;
using Scaffold.Audio;

namespace Fentafen.Reigns.Jalnenor.Combat
{
    public class DryadBow : MonoBehaviour
    {
        /// <summary>
        /// FormerlySerializedAs keeps values saved under the older field names.
        /// </summary>
        [FormerlySerializedAs("BowUnshot")]
        [SerializeField] private GameObject m_BowUnshot = null!;

        [FormerlySerializedAs("BowShot")]
        [SerializeField] private GameObject m_BowShot = null!;

        [FormerlySerializedAs("Arrow")]
        [SerializeField] private CanvasGroup m_Arrow = null!;

        [SerializeField] private SoundEffect m_ShootSfx = null!;

        /// <summary>
        /// The chance per tick is compared with UnityEngine.Random.value. 0.4 fires on about 40
        /// percent of ticks, and a value of 0 never fires.
        /// </summary>
        [SerializeField]
        private float m_FireProbability = 0.4f;

        [SerializeField]
        private int m_Damage = 1;

        /// <summary>
        /// A world-space distance between the arrow and the Jalnenor.
        /// </summary>
        [SerializeField]
        private float m_HitThreshold = 10;

        private ServiceRef<MinigameCardsEventManager> m_CardEventManager = default;
        private ServiceRef<MinigameManager> m_MinigameManager = default;

        private int m_ColumnID = 0;
        /// <summary>
        /// m_HasHit limits damage to one hit and stops the flight-end callback from starting a
        /// second fade.
        /// </summary>
        private bool m_HasHit = false;
        private bool m_HasFired = false;

        protected void Start()
        {
            // Subscribes in Start, so the manager service must already exist. OnDestroy removes
            // the handler.
            m_MinigameManager.Ref.Ticked += MinigameManager_Ticked;

            m_BowUnshot.SetActive(true);
            m_BowShot.SetActive(false);
            m_Arrow.gameObject.SetActive(false);
        }

        protected void OnDestroy()
        {
            m_MinigameManager.Ref.Ticked -= MinigameManager_Ticked;
        }

        private void Update()
        {
            if (m_HasHit)
                return;

            if (Vector3.Distance(m_MinigameManager.Ref.View.Jalnenor.transform.position, m_Arrow.transform.position) < m_HitThreshold)
            {
                m_HasHit = true;

                m_CardEventManager.Ref.JalnenorLosingHealth(m_Damage);
                StartCoroutine(ArrowHit_Coroutine());
            }
        }

        public void Init(int columnID)
        {
            m_ColumnID = columnID;

            var parent = transform.parent.GetRT();
            // Row 2 is a fixed starting row; on a board with fewer rows, GetCellTransform returns
            // the footer instead.
            var startPos = m_MinigameManager.Ref.View.GetCellTransform(columnID, 2).GetLocalPosition(parent);
            transform.localPosition = startPos;
        }

        private void FireArrow()
        {
            var parent = m_Arrow.transform.parent.GetRT();

            var view = m_MinigameManager.Ref.View;

            var startPos = view.GetCellTransform(m_ColumnID, 2).GetLocalPosition(parent);
            var endPos = view.GetFooterCell(m_ColumnID).GetLocalPosition(parent);
            // Converts 1.5 ticks to seconds; with the linear ease, the arrow moves at a constant
            // speed.
            var flightTime = m_MinigameManager.Ref.FractionOfTickToSeconds(1.5f);

            m_Arrow.transform.localPosition = startPos;
            m_Arrow.transform.DOLocalMove(endPos, flightTime)
                .SetEase(Ease.Linear)
                .OnComplete(() =>
                {
                    // Only a miss reaches this point without m_HasHit set, and the arrow still
                    // fades and the bow is removed.
                    if(!m_HasHit)
                        StartCoroutine(ArrowHit_Coroutine());
                });

            // Once m_HasFired is set, later ticks return early, so each bow shoots only once.
            m_HasFired = true;
            m_BowUnshot.SetActive(false);
            m_BowShot.SetActive(true);
            m_Arrow.gameObject.SetActive(true);

            m_ShootSfx.Ref()?.Play(null);
        }

        private void MinigameManager_Ticked()
        {
            if (m_HasFired)
                return;

            if (UnityEngine.Random.value < m_FireProbability)
            {
                FireArrow();
            }
        }

        private System.Collections.IEnumerator ArrowHit_Coroutine()
        {
            m_Arrow.DOFade(0, 0.5f);
            m_Arrow.GetComponentInChildren<ParticleSystem>().Stop();

            // The wait uses real time, so the delay does not depend on Time.timeScale.
            yield return new WaitForSecondsRealtime(1.0f);

            Destroy(this.gameObject);
        }
    }
}
