/*
 * Base card that moves down a grid of columns and cells in response to the minigame's tick events,
 * from the first cell of its column to a footer cell below the last row. Init places the card,
 * flips it face up and subscribes it to ticks. Move works out the next cell from Direction, stays
 * put if a heavier card is heading for the same cell, and tweens the card across. On the last row,
 * Move plays an exit animation instead, and the card lands on the footer, where subclasses add
 * their damage. Status events (aard, poison breath, spectral fog) arrive through the cards event
 * manager. A cell's Card field points back at its occupant and is kept in step by ApplyCardToCell.
 */
using System.Collections;
using System.Collections.Generic;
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
    public class MinigameCard : MinigameAction
    {
        #region Fields

        [SerializeField]
        private bool m_CanBePoisoned = true;

        [SerializeField] 
        private GameObject m_HitVFX = null;

        [SerializeField] 
        private GameObject m_MissVFX = null;

        [SerializeField]
        private GameObject m_Front = null;

        [SerializeField]
        private CanvasGroup m_CanvasGroup = null;

        [SerializeField]
        private GameObject m_Single = null;

        [SerializeField]
        private GameObject m_Poison = null;

        private CombatAttackSettings m_Settings;

        /// <summary>
        /// Counts the Move calls that got past the enabled and last-row checks, whether or not the
        /// card was blocked. It feeds into Weight.
        /// </summary>
        private int m_Step = 0;
        private bool m_MovedThisTick = false;

        private int m_RootsCount = 0;

        private Column m_Column;
        private Cell m_Cell;
        private bool m_IsEnabled = false;

        // Poisoning
        private Color m_BackgroundColor;
        private Color m_PoisonedColor;
        private bool m_IsPoisoned = false;

        /// <summary>
        /// Set by Move when a heavier card claims the target cell. While it is set, CanMove is
        /// false and GetCellsFromDirection reports the current cell.
        /// </summary>
        protected bool m_IsBlocked = false;

        #endregion

        #region Properties

        public CombatAttackSettings Settings => m_Settings;

        public virtual bool CanBeSpawned => true;

        public virtual bool CanMove => !m_IsBlocked;

        public bool MovedThisTick { get => m_MovedThisTick; set => m_MovedThisTick = value; }

        public int Step => m_Step;

        public virtual Vector2 Direction => new Vector2(0, 1);

        /// <summary>
        /// Priority when cards compete for a cell. The row index dominates at 10 per row, then half
        /// the step count, then a random tiebreak under 0.1 that is re-rolled on each read, then +5
        /// if another card occupies the cell ahead. For example, index 3, step 4 and no card ahead
        /// give 30 + 2 + 2 + r, about 34.
        /// </summary>
        public float Weight => 10 * m_Cell.Index + 2 + m_Step / 2f + Random.value / 10f + (PrecedingCard ? 5 : 0);

        protected int RootsCount { get => m_RootsCount; set => m_RootsCount = value; }

        protected Column Column => m_Column;

        protected Cell Cell => m_Cell;

        protected GameObject HitVFX => m_HitVFX;

        protected GameObject MissVFX => m_MissVFX;

        protected bool IsRooted => m_RootsCount > 0;

        private bool PrecedingCard => GetCellsFromDirection().Any(cell => cell.Card != null && cell.Card != this);

        protected Color BackgroundColor { get => m_BackgroundColor; set => m_BackgroundColor = value; }

        protected Color PoisonedColor { get => m_PoisonedColor; set => m_PoisonedColor = value; }

        #endregion
        #region Methods

        /// <summary>
        /// Returns the cell the card will hold after this tick. That is its current cell if it
        /// already moved, is blocked, or ignores half ticks during a half tick; nothing on the last
        /// row; otherwise one cell ahead.
        /// </summary>
        public IEnumerable<Cell> GetCellsFromDirection(bool halfTick = false)
        {
            if (m_MovedThisTick || !CanMove)
            {
                foreach (Cell c in GetCurrentCells())
                    yield return c;
            }
            else if (halfTick && !m_Settings.ReactToHalfTick)
            {
                foreach (Cell c in GetCurrentCells())
                    yield return c;
            }
            else
            {
                if (m_Cell.IsLastRow)
                    yield break;

                Cell next = null;
                Column column = null;
                // At a grid edge, a sideways move falls back to the other neighbour, so x = -1 in
                // the first column uses the next column. Any x other than ±1 keeps the current
                // column.
                switch (Direction.x)
                {
                    case -1:
                        column = (m_Column.PreviousColumn ?? m_Column.NextColumn);
                        break;
                    case 1:
                        column = (m_Column.NextColumn ?? m_Column.PreviousColumn);
                        break;
                    default:
                        column = m_Column;
                        break;
                }

                // The row advances by Direction.y. For example, (1, 1) from index 2 in column 0
                // targets index 3 of column 1.
                next = column.GetCell(m_Cell.Index + (int)Direction.y);

                yield return next;
            }
        }

        private IEnumerable<Cell> GetCurrentCells()
        {
            yield return m_Cell;
        }

        public virtual void Init(CombatAttackSettings settings, Column column)
        {
            // Disappear only starts a coroutine, so the rest of Init still runs.
            if (MinigameManager.State != MinigameManager.CombatStates.Running)
            {
                // Magically disappear
                Disappear();
            }

            m_Column = column;
            m_Settings = settings;

            m_Cell = m_Column.Cells.First();
            m_Cell.Card = this;

            if (m_Front != null)
            {
                m_Front.GetComponent<UIRoundedImage>().FillColour = m_BackgroundColor;
            }

            m_Step = 0;
            transform.position = m_Cell.transform.position;

            m_Poison.SetActive(false);

            // Enable comes last, so no tick reaches the card before its cell and settings are set.
            StartCoroutine(FlipCard_Coroutine());
            Enable();
        }

        /// <summary>
        /// CanMove and GetCellsFromDirection read these flags. If they stayed set, the card would
        /// keep reporting its current cell as its target.
        /// </summary>
        public void ClearMovementState()
        {
            m_IsBlocked = false;
            m_MovedThisTick = false;
        }

        public void Move(bool halfTick = false)
        {
            if (!m_IsEnabled)
                return;

            // On the last row the card targets no cell. It frees its cell and exits, landing on
            // the jalnenor only if its column is selected.
            if (m_Cell.IsLastRow)
            {
                ApplyCardToCell(null);
                StartCoroutine(PlayExitAnimation_Coroutine(m_Column.IsSelected));
                return;
            }

            // The targets are read before m_MovedThisTick is set, because after that
            // GetCellsFromDirection returns the current cell.
            Cell[] cells = GetCellsFromDirection(halfTick).ToArray();
            Cell nextCell = cells.First();

            // Another card is in the way only if its next cell overlaps this card's target and its
            // Weight is strictly higher. The query is deferred until Any(), after the flags below
            // are set, so this card's own Weight is computed from its current cell.
            IEnumerable<MinigameCard> cardsInWay = CardManager.SpawnedCards.Where(card => {
                if (card != this)
                {
                    if (card.GetCellsFromDirection().Any(cell => cells.Contains(cell)))
                        return card.Weight > Weight;
                }

                return false;
            });

            // The step is counted and the tick is used up even when the card ends up blocked.
            m_MovedThisTick = true;
            m_Step++;

            if (cardsInWay.Any())
            {
                m_IsBlocked = true;
                return;
            }

            MoveToCell(nextCell);
        }

        public void PlayFlyOffAnimation()
        {
            StartCoroutine(FlyOff_Coroutine());
        }

        public void FlyOff()
        {
            StartCoroutine(FlyOff_Coroutine());
        }

        // Magically disappear
        public void Disappear(bool instant = false)
        {
            StartCoroutine(Disappear_Coroutine(instant));
        }

        /// <summary>
        /// Status events stay subscribed until OnDestroy, whereas the tick events follow Enable and
        /// Disable.
        /// </summary>
        protected virtual void Start()
        {
            if (MinigameManager != null)
            {
                MinigameManager.Ending += MinigameManager_EndingMinigame;
            }

            if (CardsEventManager != null)
            {
                CardsEventManager.AardEvent += CardsEventManager_Aard;
                CardsEventManager.PoisonBreathEvent += CardsEventManager_PoisonBreath;
                CardsEventManager.SpectralFogEvent += CardsEventManager_SpectralFog;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (MinigameManager != null)
            {
                MinigameManager.Ending -= MinigameManager_EndingMinigame;
                // For safeguard
                MinigameManager.HalfTicked -= MinigameManager_HalfTick;
                MinigameManager.Ticked -= MinigameManager_Tick;
            }

            if (CardsEventManager != null)
            {
                CardsEventManager.AardEvent -= CardsEventManager_Aard;
                CardsEventManager.PoisonBreathEvent -= CardsEventManager_PoisonBreath;
                CardsEventManager.SpectralFogEvent -= CardsEventManager_SpectralFog;
            }
        }

        private void Enable()
        {
            // This guard stops the tick handlers from being added twice, so each tick calls Tick
            // once.
            if (m_IsEnabled)
                return;

            m_IsEnabled = true;
            MinigameManager.HalfTicked += MinigameManager_HalfTick;
            MinigameManager.Ticked += MinigameManager_Tick;
        }

        protected void Disable()
        {
            if (!m_IsEnabled)
                return;

            m_IsEnabled = false;
            MinigameManager.HalfTicked -= MinigameManager_HalfTick;
            MinigameManager.Ticked -= MinigameManager_Tick;
        }

        // Do something on a half tick, if settings allow so.
        protected virtual void HalfTick()
        {
            // While the manager reports Axii, half ticks are ignored; full ticks still reach Tick.
            if (MinigameManager.HasAxii)
                return;

            if (m_Settings?.ReactToHalfTick ?? false)
                Tick();
        }

        // Do something on a tick. Default does nothing.
        protected virtual void Tick()
        {

        }

        // When card lands on a footer tile
        protected virtual void OnLandedOnFooterTile(bool isOnJalnenor)
        {
            // The base landing plays the hit effect on the jalnenor and deals 1 damage only if the
            // card is poisoned.
            if (isOnJalnenor)
            {
                PlayHitVFX();
                if (m_IsPoisoned)
                    CardsEventManager.JalnenorLosingHealth(1);
            }
        }

        protected virtual void PlayHitVFX()
        {
            if (m_HitVFX == null)
                return;

            CardsEventManager.SpawnVFX(m_HitVFX,
                m_Column, 1, false);
        }

        protected virtual void PlayMissVFX()
        {
            if (m_MissVFX == null)
                return;

            CardsEventManager.SpawnVFX(m_MissVFX,
                m_Column, 1, false);
        }

        protected bool MoveToCell(Cell cell, bool aard = false)
        {
            // The old cell is cleared before m_Cell is reassigned and the new cell is claimed
            // after, so only the new cell points at this card.
            ApplyCardToCell(null);
            m_Cell = cell;
            m_Column = cell.Column;
            ApplyCardToCell(this);

            AnimateToCell(cell, aard);

            return true;
        }

        private void ApplyCardToCell(MinigameCard card)
        {
            if (m_Cell == null)
                return;

            m_Cell.Card = card;
        }

        protected virtual void AnimateToCell(Cell cell, bool aard)
        {
            // The slide lasts 0.6 of a tick (1 + 0 - 0.4). The sequence is linked to the game
            // object, so it is killed when the object is destroyed.
            Vector2 cellPosition = cell.transform.GetLocalPosition(transform.parent.GetRT());
            float timeFactor = 0;

            Sequence sequence = DOTween.Sequence().SetLink(gameObject);
            float speedFactor = 0;

            float time = MinigameManager.FractionOfTickToSeconds(1 + speedFactor - 0.4f);
            sequence.Insert(timeFactor, transform.DOLocalMove(cellPosition, time)
                .SetEase(Ease.OutQuad));
        }

        #endregion
        #region Status

        protected virtual void OnAard(int columnID, int level, bool isInBlowAway)
        {
            // Override normally
        }

        private void OnSpectralFog()
        {
            StartCoroutine(FlipCard_Coroutine(true));
        }

        private void OnPoisonBreath()
        {
            // Cards that opt out, or that already sit on the last row, are not poisoned.
            if (!m_CanBePoisoned || m_Cell.IsLastRow)
                return;

            m_IsPoisoned = true;

            m_Poison.SetActive(true);

            if (m_Front != null)
            {
                m_Front.GetComponent<UIRoundedImage>().FillColour = m_PoisonedColor;
            }
        }

        #endregion
        #region Callbacks

        private void MinigameManager_HalfTick()
        {
            HalfTick();
        }

        private void MinigameManager_Tick()
        {
            Tick();
        }

        private void CardsEventManager_Aard(int columnID, int level)
        {
            // Level 0 catches only its own column, while any higher level also catches the
            // adjacent columns. For example, aard at column 2 with level 1 reaches columns 1 to 3.
            int distance = Mathf.Abs(columnID - Column.Index);
            bool isInBlowAway = level > 0 ? distance <= 1 : distance == 0;

            OnAard(columnID, level, isInBlowAway);
        }

        private void CardsEventManager_SpectralFog()
        {
            OnSpectralFog();
        }

        private void CardsEventManager_PoisonBreath()
        {
            OnPoisonBreath();
        }

        private void MinigameManager_EndingMinigame()
        {
            StartCoroutine(Disappear_Coroutine(true));
        }

        #endregion

        /// <summary>
        /// The card starts at 180 degrees, turns edge-on at 90, switches the front's visibility
        /// while unseen, and then turns to 0, with each half taking 0.4 of a tick. With flipBack
        /// the front ends up hidden, and a card whose front is already hidden is skipped.
        /// </summary>
        private IEnumerator FlipCard_Coroutine(bool flipBack = false)
        {
            if (flipBack && !m_Front.activeSelf)
                yield break;

            m_Front.Ref()?.SetActive(flipBack);
            float time = MinigameManager.FractionOfTickToSeconds(0.4f);

            Sequence seq = DOTween.Sequence().SetLink(gameObject);
            seq
                .Append(transform.Ref()?.DOLocalRotate(new Vector3(0, 180, 0), 0))
                .Append(transform.Ref()?.DOLocalRotate(new Vector3(0, 90, 0), time))
                .AppendCallback(() => {
                    m_Front.Ref()?.SetActive(!flipBack);
                })
                .Append(transform.Ref()?.DOLocalRotate(new Vector3(0, 0, 0), time));
            // The coroutine ends after one frame while the sequence keeps running.
            yield return null;
        }

        protected IEnumerator PlayExitAnimation_Coroutine(bool isOnJalnenor)
        {
            // Tick handling stops first, so Move is not called again during the 0.6-tick slide to
            // the footer.
            Disable();
            if (isOnJalnenor)
            {
                Vector2 cellPosition = CombatView.GetFooterCell(Column.Index).transform.GetLocalPosition(transform.parent.GetRT());

                transform.DOLocalMove(cellPosition, MinigameManager.FractionOfTickToSeconds(0.6f))
                    .SetEase(Ease.OutQuad).SetLink(gameObject);

                yield return new WaitForSeconds(MinigameManager.FractionOfTickToSeconds(0.6f));
                // The landing is reported before OnLandedOnFooterTile, where subclasses apply
                // damage.
                CardsEventManager.CardLandingOnJalnenor(this, m_Column);
            }
            else
            {
                Vector2 cellPosition = CombatView.GetFooterCell(Column.Index).transform.GetLocalPosition(transform.parent.GetRT());

                transform.DOLocalMove(cellPosition, MinigameManager.FractionOfTickToSeconds(0.6f))
                    .SetEase(Ease.OutQuad).SetLink(gameObject);

                yield return new WaitForSeconds(MinigameManager.FractionOfTickToSeconds(0.6f));
            }

            OnLandedOnFooterTile(isOnJalnenor);

            Disappear(false);
        }

        protected IEnumerator Disappear_Coroutine(bool instant = false)
        {
            // The cell is freed at once, so other cards can claim it during the fade. With instant
            // set, the object is destroyed in the same call, right after the fade starts.
            Disable();
            ApplyCardToCell(null);

            m_CanvasGroup.Ref()?.DOFade(0, MinigameManager.FractionOfTickToSeconds(0.5f)).SetLink(gameObject);

            if (!instant)
                yield return new WaitForSeconds(MinigameManager.FractionOfTickToSeconds(0.5f));

            DOTween.Kill(gameObject);
            Destroy(gameObject);

        }

        protected IEnumerator FlyOff_Coroutine()
        {
            Disable();

            DOTween.Kill(gameObject);

            Vector3 flyOffOffset = new Vector3(Random.Range(-200, 200), Random.Range(300, 600), 0);

            transform.DOLocalMove(transform.localPosition + flyOffOffset, 1)
                .SetEase(Ease.InQuad);

            // One random sign is shared by all three axes, and each axis gets up to 100 degrees.
            float sign = Mathf.Sign(0.5f - Random.value);
            Vector3 flyOffRotation = new Vector3(
                sign * Random.value * 100, 
                sign * Random.value * 100, 
                sign * Random.value * 100
            );

            transform.DORotate(flyOffRotation, 1)
                .SetEase(Ease.InQuad);

            m_CanvasGroup.Ref()?.DOFade(0, 1)
                .SetLink(gameObject)
                .SetEase(Ease.InQuad);

            // The wait uses real time, so the one-second delay ignores the time scale.
            yield return new WaitForSecondsRealtime(1f);

            DOTween.Kill(gameObject);
            Destroy(gameObject);
        }
    }
}
