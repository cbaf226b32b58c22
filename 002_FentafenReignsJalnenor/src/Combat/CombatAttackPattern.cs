/*
 * Stores an attack pattern as a grid of text rows set in the Unity inspector, and turns one
 * character of it into a cell kind. Rows may have different lengths, and any coordinate outside
 * the row list or outside its row reads as empty.
 */
#nullable enable
using System;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor.Combat
{
    [Serializable]
    public class CombatAttackPattern
    {
        public int NumRows => m_Rows.Length;

        public enum PatternCells
        {
            None = 0,
            Monster,
            Jalnenor
        }

        [SerializeField] private string[] m_Rows = new string[0];

        /// <summary>
        /// Rows are checked first, then the column against that row's own length, so uneven rows
        /// work: with rows "M." and "MSG", GetCell(2, 0) is None and GetCell(2, 1) is Jalnenor.
        /// </summary>
        public PatternCells GetCell(int columnID, int rowID)
        {
            if (rowID < 0)
                return PatternCells.None;

            if (rowID >= m_Rows.Length)
                return PatternCells.None;

            var row = m_Rows[rowID];

            if (columnID < 0)
                return PatternCells.None;

            if (columnID >= row.Length)
                return PatternCells.None;

            var ch = row[columnID];

            switch (ch)
            {
                case 'M': return PatternCells.Monster;
                // Both 'S' and 'G' mark a jalnenor cell.
                case 'S': return PatternCells.Jalnenor;
                case 'G': return PatternCells.Jalnenor;
                // Matching is case-sensitive, so any other character, including lowercase 'm',
                // reads as None.
                default: return PatternCells.None;
            }
        }
    }
}
