/*
 * One cell of a column that records its column, its row index, whether it is the last row, and the
 * card currently on it. Init colours the background: index 0 gets the header colour, and other
 * rows alternate in a checkerboard by the parity of column index plus row index.
 */
using Scaffold;
using UnityEngine;
using UnityEngine.UI;

namespace Fentafen.Reigns.Jalnenor.Combat {
    public class Cell : MonoBehaviour
    {
        [SerializeField] private Color m_HeaderColour;
        [SerializeField] private Color m_EvenColour;
        [SerializeField] private Color m_OddColour;
        [SerializeField] private Image m_BgImage;

        private Column m_Column;
        private int m_Index;
        private bool m_IsLastRow;
        private MinigameCard m_Card;

        public Column Column { get { return m_Column; } }
        public int Index { get { return m_Index; } }
        public bool IsLastRow { get { return m_IsLastRow; } }
        /// <summary>
        /// Clamped at 0, so the header cell returns itself.
        /// </summary>
        public Cell PreviousInColumn { get { return m_Column.GetCell(Mathf.Max(0, m_Index - 1)); } }
        public MinigameCard Card { get { return m_Card; } set { m_Card = value; } }
        public void Init(Column column, int index, bool isLastRow = false) {
            m_Column = column;
            m_Index = index;
            m_IsLastRow = isLastRow;

            bool isHeader = index == 0;
            bool isEven = (column.Index + index) % 2 == 0;
            if (isHeader) m_BgImage.SetColour(m_HeaderColour);
            else if(isEven) m_BgImage.SetColour(m_EvenColour);
            else m_BgImage.SetColour(m_OddColour);

        }
    }
}
