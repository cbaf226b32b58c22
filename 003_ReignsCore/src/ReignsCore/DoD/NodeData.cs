/*
 * Unity asset that stores per-node data as parallel arrays: index i of each array describes node
 * i, covering validity, visibility, conditions, weights, tints, the effect lists applied on load
 * and on each answer, and the bearer's type, trait and variation. Each array starts with one entry
 * per PortraitType member, and numNodes reports the count from the valid array.
 */
namespace ReignsCore.DoD
{
    using Scaffold;
    using UnityEngine;

    [CreateAssetMenu(menuName = "Reigns/New Node Data")]
    public class NodeData : ScriptableObject
    {
        public string[] aliasKeys;
        public DataGroup<int>[] aliasValues;

        public bool[] valid = new bool[(int)PortraitType._Length];
        public bool[] counted = new bool[(int)PortraitType._Length];
        public bool[] hidden = new bool[(int)PortraitType._Length];
        public string[] alias = new string[(int)PortraitType._Length];
        public LocationType[] region = new LocationType[(int)PortraitType._Length];
        /// <summary>
        /// DataGroup entries in these arrays start as default values until they are filled in.
        /// </summary>
        public DataGroup<Condition>[] conditions = new DataGroup<Condition>[(int)PortraitType._Length];
        public int[] lockTurn = new int[(int)PortraitType._Length];
        public int[] weight = new int[(int)PortraitType._Length];
        public DataGroup<int>[] tint = new DataGroup<int>[(int)PortraitType._Length];

        public DataGroup<DataElement>[] load = new DataGroup<DataElement>[(int)PortraitType._Length];
        public DataGroup<DataElement>[] yes = new DataGroup<DataElement>[(int)PortraitType._Length];
        public DataGroup<DataElement>[] no = new DataGroup<DataElement>[(int)PortraitType._Length];
        public DataGroup<DataElement>[] superlike = new DataGroup<DataElement>[(int)PortraitType._Length];
        public bool[] superlikeDisabled = new bool[(int)PortraitType._Length];
        public BearerType[] bearerType = new BearerType[(int)PortraitType._Length];
        public TraitType[] bearerTrait = new TraitType[(int)PortraitType._Length];
        public string[] bearerVariation = new string[(int)PortraitType._Length];

        /// <summary>
        /// Counts nodes from valid alone, so the other arrays must keep the same length to be
        /// indexed by node.
        /// </summary>
        public int numNodes => valid.Length;
    }
}
