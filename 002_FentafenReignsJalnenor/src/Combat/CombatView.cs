/*
 * Runs the combat board: a list of columns, footer cells below them, and the spawned Jalnenor and
 * Monster. It registers itself as a service in Awake and subscribes to MinigameManager's Started
 * and Ending events in Start. On Started it activates itself and replaces any earlier fighters
 * with fresh copies from the manager's settings. Two frames later it starts the column animations,
 * selects a random column and, on Easy difficulty, starts the tutorial. While the manager is
 * Running, left and right input turn the Jalnenor. The selected column is whichever has IsSelected
 * set.
 */
#nullable enable
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Scaffold;
using Scaffold.UI;

namespace Fentafen.Reigns.Jalnenor.Combat
{
    public class CombatView : MonoBehaviour
    {
        [SerializeField] private UIShowable m_Showable = null!;
        [SerializeField] private Transform m_SpawnPoint = null!;
        [SerializeField] private List<Column> m_Columns = null!;
        [SerializeField] private List<Transform> m_FooterCells = null!;
        [SerializeField] private GameObject m_Content = null!;
        [SerializeField] private GameObject m_JalnenorAnchor = null!;
        [SerializeField] private GameObject m_MonsterAnchor = null!;
        [SerializeField] private HealthView m_JalnenorHealthView = null!;

        private ServiceRef<MinigameManager> m_MinigameManager = default;
        private ServiceRef<CombatInputs> m_Inputs = default;
        private ServiceRef<MinigameTutorialManager> m_TutorialManager = default;
        /// <summary>
        /// Stays null until the first Started event spawns it.
        /// </summary>
        private Jalnenor m_Jalnenor = null!;
        private Monster m_Monster = null!;

        public delegate void ColumnSelectionDelegate(Column newColumn, Column oldColumn);

        public event ColumnSelectionDelegate? JalnenorColumnChanged;

        public void Awake()
        {
            Services.Register(this);
        }

        private void Start()
        {
            // If no manager is found at this point, the view never subscribes and so never spawns
            // fighters.
            if (m_MinigameManager.Ref != null)
            {
                m_MinigameManager.Ref.Started += MinigameManager_Started;
                m_MinigameManager.Ref.Ending += MinigameManager_Ending;
            }
        }

        private void OnDestroy()
        {
            Services.Unregister(this);

            if (m_MinigameManager.HasRef)
            {
                m_MinigameManager.Ref.Started -= MinigameManager_Started;
                m_MinigameManager.Ref.Ending -= MinigameManager_Ending;
            }
        }

        private void Update()
        {
            var minigameManager = m_MinigameManager.Ref;
            if (minigameManager == null)
                return;

            // Controls are ignored in every state other than Running.
            if (minigameManager.State != MinigameManager.CombatStates.Running)
                return;

            HandleControls();
        }

        public Jalnenor Jalnenor => m_Jalnenor;
        
        public Monster Monster => m_Monster;

        /// <summary>
        /// Scans the columns on each call. If several are flagged, the first wins; if none is, the
        /// result is null.
        /// </summary>
        public Column? JalnenorColumn => m_Columns.FirstOrDefault(c => c.IsSelected);

        public Transform SpawnPoint => m_SpawnPoint;

        public int NumColumns => m_Columns.Count;
        public IEnumerable<Column> Columns => m_Columns;
        /// <summary>
        /// Needs at least one column, and takes the row count from the first column alone.
        /// </summary>
        public int NumRows => m_Columns[0].NumCells;

        /// <summary>
        /// An out-of-range index returns null instead of throwing.
        /// </summary>
        public Column? GetColumn(int index) => m_Columns.ElementAtOrDefault(index);

        public void SetJalnenorColumn(int index)
        {
            var oldCol = JalnenorColumn;
            var newCol = GetColumn(index);

            // An invalid index changes nothing and raises no event.
            if (newCol != null)
            {
                oldCol.Ref()?.SetSelected(false);
                newCol.SetSelected(true);

                // oldCol is null when no column was selected before, so handlers must accept a
                // null old column.
                JalnenorColumnChanged?.Invoke(newCol, oldCol!);
            }
        }

        /// <summary>
        /// Unlike GetColumn, ElementAt throws for an out-of-range index; the result is null only
        /// when the footer list itself is null.
        /// </summary>
        public Transform? GetFooterCell(int columnID) => m_FooterCells?.ElementAt(columnID);

        public Transform? GetCellTransform(int columnID, int rowID)
        {
            var col = GetColumn(columnID);
            // A row index at or past the column's cell count falls back to the footer: with 3
            // cells, rows 3 and up return the footer cell. An invalid columnID leaves col null,
            // and this dereference throws.
            if (rowID >= col!.NumCells)
            {
                return GetFooterCell(columnID);
            }

            var cell = col.Ref()?.GetCell(rowID);
            return cell != null ? cell.transform : null;
        }

        public void Show()
        {
            m_Showable.Ref()?.Show();
        }

        public void Hide(bool instant)
        {
            m_Showable.Ref()?.Hide(instant);

            m_TutorialManager.Ref?.StopTutorial();
        }

        private void HandleControls()
        {
            // Facing can change only after the start coroutine has selected a column.
            if (JalnenorColumn == null)
                return;

            // Left is checked first, so pressing both directions turns the Jalnenor left.
            if (m_Inputs.Ref.IsLeft)
            {
                m_Jalnenor.IsFacingRight = false;
            }
            else if (m_Inputs.Ref.IsRight)
            {
                m_Jalnenor.IsFacingRight = true;
            }
        }

        private void MinigameManager_Started()
        {
            gameObject.SetActive(true);

            Destroy(m_Jalnenor.Ref()?.gameObject);
            Destroy(m_Monster.Ref()?.gameObject);

            m_Monster = Instantiate(m_MinigameManager.Ref!.Settings.Monster, m_MonsterAnchor.transform, false);
            m_Monster.name = m_MinigameManager.Ref.Settings.Monster.name;
            // Only the Jalnenor is given a health view; the Monster gets null.
            m_Monster.Init(this, null);

            m_Jalnenor = Instantiate(m_MinigameManager.Ref.Settings.Jalnenor, m_JalnenorAnchor.transform, false);
            m_Jalnenor.name = m_MinigameManager.Ref.Settings.Jalnenor.name;
            m_Jalnenor.Init(this, m_JalnenorHealthView);

            StartCoroutine(StartMinigame_Coroutine());
        }

        private void MinigameManager_Ending()
        {
            m_TutorialManager.Ref?.StopTutorial();
        }

        private IEnumerator StartMinigame_Coroutine()
        {
            // Because of the two-frame wait, the columns animate and a column is picked only after
            // the new fighters have existed for a frame.
            yield return null;
            yield return null;

            m_Columns.ForEach(c => c.StartMinigameAnimation());

            m_Columns.RandomElement().SetSelected(true);
            // SetSelected bypasses SetJalnenorColumn, so JalnenorColumnChanged is not raised. The
            // Jalnenor is therefore told directly, with no old column.
            m_Jalnenor.View_JalnenorColumnChanged(JalnenorColumn, null);

            if (m_MinigameManager.Ref.Settings.Difficulty == MinigameDifficulty.Easy)
            {
                m_TutorialManager.Ref?.StartTutorial();
            }
        }
    }
}
