/*
 * A monster attack that can arm a charge and then jump straight to the last row of its column.
 * Each Tick takes one of three paths: it hands over to the base movement, it arms the charge, or
 * it fires the charge. While the charge is armed, CanMove is false and Direction reports straight
 * ahead, (0, 1), so other cards' blocking checks see this card as staying in its current cell.
 * Spawning is gated by a random roll against the minigame's charge parameter.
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
    public class ChargeAttack : MonsterAttack
    {
        #region Fields

        [SerializeField]
        private float m_ChargeProbability = 0.8f;

        [SerializeField]
        private GameObject m_ChargeParticles = null;

        [SerializeField]
        private ParticleSystem m_ChargeIndicator = null;

        private bool m_ReadyToCharge;

        #endregion

        protected void Awake()
        {
            m_ChargeParticles.SetActive(false);
        }

        public override bool CanMove => base.CanMove && !m_ReadyToCharge;

        public override Vector2 Direction => !m_ReadyToCharge ? base.Direction : new Vector2(0, 1);

        public override bool CanBeSpawned
        {
            get
            {
                if (!base.CanBeSpawned)
                    return false;

                // Random.value lies in [0, 1], so a parameter of 0.3 lets about 30% of spawn
                // checks pass. This roll uses the minigame parameter, not m_ChargeProbability.
                if (Random.value >= MinigameManager.Parameters.ChargeProbability)
                    return false;

                return true;
            }
        }

        protected override void Tick()
        {
            // The per-tick flags are reset here because the charge branches below return without
            // calling the base Tick.
            m_IsBlocked = false;
            MovedThisTick = false;

            if (Cell.IsLastRow)
            {
                base.Tick();
                return;
            }

            if (m_ReadyToCharge)
            {
                // The charge fires only when no spawned card's next cell is the last cell of this
                // column. Otherwise the card stays armed and tries again on the next tick. Once it
                // has charged, it sits on the last row, so later ticks take the first branch.
                Cell targetCell = Column.Cells.Last();
                if (CardManager.SpawnedCards.All(s => !s.GetCellsFromDirection().Contains(targetCell)))
                {
                    m_ChargeParticles.SetActive(true);
                    m_ChargeIndicator.Stop();

                    MoveToCell(Column.Cells.Last());
                    return;
                }
            }

            // Arming needs a roll below m_ChargeProbability (0.8 by default) and a row index of at
            // most 2. Arming uses up the tick without moving the card.
            if (Random.value < m_ChargeProbability && !m_ReadyToCharge && Cell.Index <= 2)
            {
                m_ReadyToCharge = true;
                m_ChargeIndicator.Play();
                return;
            }

            // An armed card whose target cell was claimed reaches this point and does nothing this
            // tick.
            if (!m_ReadyToCharge)
            {
                m_ChargeParticles.SetActive(false);
                base.Tick();
            }
        }
    }
}
