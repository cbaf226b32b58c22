/*
 * A board column that owns an ordered list of cells, links to its neighbour columns, and tracks
 * two timed effects: sonic wave and fire breath. The effects are set from card-event notifications
 * and counted down by Tick. Start subscribes to those events and initialises the cells, flagging
 * the last one. Update fades a hit indicator in while a monster card sits on the last cell. On
 * minigame start, the deck cards are moved to the view's spawn point, and StartMinigameAnimation
 * tweens them onto the header cell.
 */
using System.Linq;
using DG.Tweening;
using UnityEngine;
using System.Collections.Generic;
using Scaffold;
using Scaffold.Audio;
using System;


namespace Fentafen.Reigns.Jalnenor.Combat {

    public class Column : MonoBehaviour
    {
        [SerializeField] private int m_Index;
        [SerializeField] private Column m_PreviousColumn;
        [SerializeField] private Column m_NextColumn;
        [SerializeField] private List<Cell> m_Cells;

        [SerializeField] private SoundEffect m_SpawnedSfx;
        [SerializeField] private List<GameObject> m_DeckCards;

        [SerializeField] private CanvasGroup m_HitIndicator;
        [SerializeField] private MinigameSign m_Sign;

        private ServiceRef<MinigameCardsEventManager> m_CardsEventManager;
        private ServiceRef<MinigameManager> m_MinigameManager;
        private ServiceRef<CombatView> m_View;


        private bool m_IsSelected;
        private int m_SonicWaveDuration;
        private int m_FireBreathDuration;



        #region MONOBEHAVIOUR
        protected void Start() {
            if(m_MinigameManager.Ref != null) {
                m_MinigameManager.Ref.Started += MinigameManager_Started;
            }

            if(m_CardsEventManager.Ref != null) {
                m_CardsEventManager.Ref.FireBreathEvent += CardsEventManager_FireBreath;
                m_CardsEventManager.Ref.SonicWaveEvent += CardsEventManager_SonicWave;
            }

            // All cells except the last get their list index; the last gets its index plus the
            // last-row flag. Last() needs at least one cell in the list.
            m_Cells.SkipLast(1).ToList().ForEach(c => c.Init(this, m_Cells.IndexOf(c)));
            m_Cells.Last().Init(this, m_Cells.Count - 1, true);
        }

        protected void OnDestroy() {
            if(m_MinigameManager.Ref != null) {
                m_MinigameManager.Ref.Started -= MinigameManager_Started;
            }

            if(m_CardsEventManager.HasRef) {
                m_CardsEventManager.Ref.FireBreathEvent -= CardsEventManager_FireBreath;
                m_CardsEventManager.Ref.SonicWaveEvent -= CardsEventManager_SonicWave;
            }
        }

        protected void Update() {
            // The indicator fades in at 1 per second until alpha reaches 0.2, and fades out at 4
            // per second once no monster card is on the last cell.
            bool isMonster = m_Cells.Last().Card is MonsterCard;
            if(isMonster && m_HitIndicator.alpha < 0.2f) {
                m_HitIndicator.alpha += Time.deltaTime;
            }
            else if (!isMonster && m_HitIndicator.alpha > 0) {
                m_HitIndicator.alpha -= Time.deltaTime * 4;
            }
        }
        #endregion

        #region PROPERTIES
        public bool IsSelected { get { return m_IsSelected; } }

        public int Index { get { return m_Index; } }
        public Column PreviousColumn { get { return m_PreviousColumn; } }
        public Column NextColumn { get { return m_NextColumn; } }

        public bool IsSuperLoud { get { return m_SonicWaveDuration > 0;  } }
        public bool IsHurtful { get { return m_FireBreathDuration > 0; } }
        public int HurtfulDamage { get { 
                // Damage comes from the minigame parameters and only while fire breath lasts.
                if(m_FireBreathDuration > 0) return m_MinigameManager.Ref.Parameters.FireBreathDamage;
                return 0;
            } }

        public int NumCells { get { return m_Cells.Count;  } }
        public IEnumerable<Cell> Cells { get { return m_Cells;  } }

        public MinigameSign Sign { get { return m_Sign; } set { m_Sign = value; } }
        #endregion

        #region PUBLIC API
        public Cell GetCell(int index) {
            // Out-of-range indices return null instead of throwing.
            return m_Cells.ElementAtOrDefault(index);
        }

        public void SetSelected(bool value) {
            m_IsSelected = value;
        }

        public void StartMinigameAnimation() {
            int i = 0;
            foreach(GameObject card in m_DeckCards) {
                // The header cell's position is converted into each card's parent space. Tween
                // time grows by 0.08 s per card: card 0 takes 0 s and card 3 takes 0.24 s.
                Vector2 target = m_Cells.First().transform.GetLocalPosition(card.transform.parent.GetRT());
                card.transform.DOLocalMove(target, i * 0.08f).SetEase(Ease.InOutCirc);
                i++;
            }
            m_IsSelected = false;
            m_SpawnedSfx.Play();
        }
        #endregion

        #region EFFECTS
        public void Tick() {
            // Each effect drops by one per tick and is floored at 0. An effect set to 3 stays
            // active until the third Tick.
            m_SonicWaveDuration = Math.Max(0, m_SonicWaveDuration - 1);
            m_FireBreathDuration = Math.Max(0, m_FireBreathDuration - 1);
        }
        #endregion
        #region EVENTS
        private void MinigameManager_Started() {
            m_SonicWaveDuration = 0;
            m_FireBreathDuration = 0;
            foreach(GameObject card in m_DeckCards) {
                card.transform.position = m_View.Ref.SpawnPoint.position;
            }
        }

        private void CardsEventManager_FireBreath(Column column, int duration) {
            if(column == this) {
                // Every column receives these events, so only the matching one reacts. Max stops a
                // shorter new effect from cutting a longer one short.
                m_FireBreathDuration = Mathf.Max(m_FireBreathDuration, duration);
            }
        }
        private void CardsEventManager_SonicWave(Column column, int duration) {
            if(column == this) {
                m_SonicWaveDuration = Mathf.Max(m_SonicWaveDuration, duration);
            }
        }
        #endregion


        
    }

    
}
