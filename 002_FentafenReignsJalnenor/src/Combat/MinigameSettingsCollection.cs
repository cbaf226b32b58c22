/*
 * An asset listing minigame settings in inspector order, exposed only as a count and an
 * enumeration.
 */
#nullable enable
using System.Collections.Generic;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor.Combat
{
    [CreateAssetMenu(menuName = "Reigns/Combat/Minigame Settings Collection")]
    public class MinigameSettingsCollection : ScriptableObject
    {
        [SerializeField] private MinigameSettings[] m_Items = new MinigameSettings[0];

        public int Count => m_Items.Length;
        public IEnumerable<MinigameSettings> All => m_Items;
    }
}
