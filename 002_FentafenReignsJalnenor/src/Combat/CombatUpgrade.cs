/*
 * A read-only asset for one combat upgrade: its type, level, optional icon, the number of wins
 * needed, and the description key that CombatEndView passes to its text component.
 */
#nullable enable
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor.Combat
{
    [CreateAssetMenu(menuName = "Reigns/Combat/Upgrade")]
    public class CombatUpgrade : ScriptableObject
    {
        /// <summary>
        /// Every field defaults to zero or null and nothing here checks the values.
        /// </summary>
        [SerializeField] private UpgradeTypes m_Type = default;
        [SerializeField] private int m_Level = default;
        [SerializeField] private string? m_DescriptionID = default;
        [SerializeField] private Sprite? m_Icon = default;
        [SerializeField] private int m_WinsNeeded = default;

        public UpgradeTypes UpgradeType => m_Type;
        public int Level => m_Level;
        public string? DescriptionID => m_DescriptionID;
        public Sprite? Icon => m_Icon;
        public int WinsNeeded => m_WinsNeeded;
    }
}
