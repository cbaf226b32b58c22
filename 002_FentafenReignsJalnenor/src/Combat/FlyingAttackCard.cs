/*
 * A monster attack that, on reaching row index 2, leaves the grid's tick movement and flies
 * straight to the footer cell of its column. It damages the jalnenor only if the jalnenor stands
 * in that column when the flight ends. While the card is in play, its wings flap every frame: the
 * left wing's z rotation bounces between about ±20 degrees and the right wing mirrors it. A static
 * count of enabled instances allows only one at a time to spawn, and a random roll against the
 * minigame's flying parameter further gates spawning. Flying grows the wings, tweens the card
 * downward and then unsubscribes it from ticks, so only the tween drives it from then on.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using DG.Tweening;
using Scaffold.UI;
using Scaffold;
using TMPro;

namespace Fentafen.Reigns.Jalnenor.Combat
{
    public class FlyingAttackCard : MonsterAttack
    {
        #region Fields

        [SerializeField]
        private float m_FlyProbability;

        [SerializeField]
        private GameObject m_Wings;
        [SerializeField]
        private Transform m_LeftWing;
        [SerializeField]
        private Transform m_RightWing;

        /// <summary>
        /// Current flap direction. It becomes -1 or +1 after the first bounce, but it starts at 9,
        /// so the first swing turns nine times faster until it reaches the limit.
        /// </summary>
        private float m_K = 9;
        private readonly float m_FlapSpeed = 90;
        private readonly float m_MaxRotation = 20;

        private bool m_IsWaitingToLand = false;

        /// <summary>
        /// Shared by all instances; OnEnable and OnDisable keep it equal to the number of enabled
        /// flying cards.
        /// </summary>
        static int ms_Count = 0;

        #endregion

        #region Unity methods

        protected override void Start()
        {
            base.Start();

            m_Wings.SetActive(false);
        }

        protected void OnEnable()
        {
            ms_Count++;
        }

        protected void OnDisable()
        {
            ms_Count--;
        }

        protected override void Update()
        {
            base.Update();

            float z = m_LeftWing.localEulerAngles.z;
            // localEulerAngles reports 0 to 360, so an angle of 340 is mapped to -20 for the limit
            // check.
            z = z > 180 ? z - 360 : z;

            if (Mathf.Abs(z) >= m_MaxRotation)
            {
                // At or past the limit, the flap turns back toward zero. For example, z = 22 gives
                // m_K = -1 and z = -21 gives m_K = +1.
                m_K = -Mathf.Sign(z);
            }

            m_LeftWing.Rotate(Vector3.forward, m_K * m_FlapSpeed * Time.deltaTime);
            // The right wing turns by the opposite angle, so the two wings stay mirrored.
            m_RightWing.Rotate(Vector3.forward, -m_K * m_FlapSpeed * Time.deltaTime);
        }

        public override bool CanBeSpawned
        {
            get
            {
                if (!base.CanBeSpawned)
                    return false;

                // Only max 1 flying card
                if (ms_Count > 0)
                    return false;

                // Spawn probability
                float probability = MinigameManager.Parameters.FlyingAttackProbability;
                if (Random.value >= probability)
                    return false;

                return true;
            }
        }

        #endregion

        #region Custom methods

        protected override void Tick()
        {
            // At row index 2 the card flies instead of moving. StartFlying unsubscribes from
            // ticks, so this Tick is not reached again.
            if (Cell.Index == 2)
            {
                StartFlying();
                return;
            }

            base.Tick();
        }

        private void StartFlying()
        {
            MinigameManager minigameManager = MinigameManager;
            CombatView view = this.MinigameManager.View;

            m_Wings.SetActive(true);
            Vector3 scale = m_Wings.transform.localScale;

            // The wings snap to zero scale and then grow back to their saved scale over a fifth of
            // a tick.
            m_Wings.transform.DOScale(Vector3.zero, 0);
            m_Wings.transform.DOScale(scale, minigameManager.FractionOfTickToSeconds(0.2f));

            Vector2 animationPosition = view.GetFooterCell(Column.Index).GetLocalPosition(transform.parent.GetRT());
            int rowsPassed = Cell.Index;

            // The flight takes half a tick per remaining row. With 6 rows and index 2, that is (6
            // - 2) * 0.5 = 2 ticks.
            float animationTime = minigameManager.FractionOfTickToSeconds((minigameManager.View.NumRows - rowsPassed) * 0.5f);
            transform.DOLocalMove(animationPosition, animationTime)
                .SetEase(Ease.Linear) 
                .OnComplete(() => 
                {
                    Disappear();

                    // Damage depends on where the jalnenor stands when the flight ends, not when it
                    // started.
                    if (view.JalnenorColumn.Index == Column.Index)
                    {
                        PlayHitVFX();
                        CardsEventManager.JalnenorLosingHealth(1);
                    }
                });

            // Ticks stop right away while the tween keeps running. The card keeps its grid cell
            // until Disappear clears it when the flight ends.
            Disable();
        }

        #endregion
    }
}
