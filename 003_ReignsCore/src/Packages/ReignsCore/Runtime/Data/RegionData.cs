/*
 * Unity asset that stores a region's name ID and its lists of city, town, village and river name
 * IDs, set in the inspector. Each list is exposed read-only so callers can read the IDs but can't
 * replace the arrays.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Packages.ReignsCore.Runtime.Data
{
    [CreateAssetMenu(menuName = "Reigns/New Region Data")]
    public class RegionData : ScriptableObject
    {
        [SerializeField] private string m_RegionNameID;
        public string RegionNameID => m_RegionNameID;

        /// <summary>
        /// Each array starts empty rather than null, so the read-only properties are never null on
        /// a fresh asset.
        /// </summary>
        [SerializeField] private string[] m_CityNameIDs = new string[0];
        public IReadOnlyCollection<string> CityNameIDs => m_CityNameIDs;

        [SerializeField] private string[] m_TownNameIDs = new string[0];
        public IReadOnlyCollection<string> TownNameIDs => m_TownNameIDs;

        [SerializeField] private string[] m_VillageNameIDs = new string[0];
        public IReadOnlyCollection<string> VillageNameIDs => m_VillageNameIDs;

        [SerializeField] private string[] m_RiverNameIDs = new string[0];
        public IReadOnlyCollection<string> RiverNameIDs => m_RiverNameIDs;
    }
}
