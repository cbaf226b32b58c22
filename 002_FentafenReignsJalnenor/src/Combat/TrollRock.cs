/*
 * A rock that falls across two columns at once. Init places it midway between the two columns' top
 * cells and tweens it linearly to the midpoint of their footer cells over three ticks. Start picks
 * one random visual and a random spin rate, applied each frame in Update. When the tween ends, the
 * rock is destroyed, a smash effect spawns in both columns, and the Jalnenor loses one health if
 * its selected column is either of the two.
 */
#nullable enable
using DG.Tweening;
using Scaffold;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor.Combat
{
    public class TrollRock : MonoBehaviour
    {
        public int DurationInTicks => 3;
        
        [SerializeField] public GameObject[] m_Visuals = new GameObject[0];
        [SerializeField] public GameObject m_RockSmashVfx = null!;

        private ServiceRef<MinigameCardsEventManager> m_CardEventManager = default;
        private ServiceRef<MinigameManager> m_MinigameManager = default;

        private float m_Rotation = default;

        private void Start()
        {
            // The float overload includes both ends, so the spin is between -50 and 50 degrees per
            // second.
            m_Rotation = Random.Range(-50f, 50f);
            // The int overload excludes the upper bound, so visualID is always a valid index; with
            // an empty array the loop does nothing.
            var visualID = Random.Range(0, m_Visuals.Length);
            for (var i = 0; i < m_Visuals.Length; i++)
            {
                m_Visuals[i].Ref()?.SetActive(i == visualID);
            }
        }

        private void Update()
        {
            transform.Rotate(Vector3.forward, m_Rotation * Time.deltaTime);
        }

        public void Init(int column1ID, int column2ID)
        {
            var minigameManager = m_MinigameManager.Ref;
            var view = minigameManager.View;

            var headerCell1 = view.GetCellTransform(column1ID, 0);
            var headerCell2 = view.GetCellTransform(column2ID, 0);
            var start1 = RectTransformHelper.GetLocalPosition(headerCell1, transform.parent.GetRT());
            var start2 = RectTransformHelper.GetLocalPosition(headerCell2, transform.parent.GetRT());

            var footerCell1 = view.GetFooterCell(column1ID);
            var footerCell2 = view.GetFooterCell(column2ID);
            var end1 = RectTransformHelper.GetLocalPosition(footerCell1, transform.parent.GetRT());
            var end2 = RectTransformHelper.GetLocalPosition(footerCell2, transform.parent.GetRT());

            // Averaging places the rock between the columns: header x positions of 100 and 300
            // give a start x of 200.
            var start = (start1 + start2) * 0.5f;
            var end = (end1 + end2) * 0.5f;

            // The fixed three ticks are converted to seconds by the manager.
            var flightTime = minigameManager.FractionOfTickToSeconds(DurationInTicks);
            transform.localPosition = start;
            transform.rotation = Quaternion.Euler(0, 0, -1);
            transform.DOLocalMove(end, flightTime)
                .SetEase(Ease.Linear)
                .OnComplete(() =>
                {
                    // Destroy takes effect at the end of the frame, so the rest of this callback
                    // still runs.
                    Destroy(this.gameObject);

                    m_CardEventManager.Ref.SpawnVFX(m_RockSmashVfx, view.GetColumn(column1ID), 1, false);
                    m_CardEventManager.Ref.SpawnVFX(m_RockSmashVfx, view.GetColumn(column2ID), 1, false);

                    // JalnenorColumn may be null, so this throws if no column is selected when the
                    // rock lands.
                    var jalnenorColID = view.JalnenorColumn.Index;
                    if (jalnenorColID == column1ID || jalnenorColID == column2ID)
                    {
                        m_CardEventManager.Ref.JalnenorLosingHealth(1);
                    }
                });
        }
    }
}
