/*
 * Plain data holders for header values and the multipliers applied to them. HeaderState seeds all
 * four header types with zero, so reads on any of them succeed.
 */
using System.Collections.Generic;

namespace Fentafen.Reigns.Jalnenor
{
    public class HeaderState
    {
        public Dictionary<HeaderType, int> Values = new Dictionary<HeaderType, int>();

        /// <summary>
        /// Seeding means an initializer like `Values = { [k] = v }` goes through the indexer and
        /// overwrites these zeros rather than throwing on a duplicate key.
        /// </summary>
        public HeaderState()
        {
            Values.Add(HeaderType.human, 0);
            Values.Add(HeaderType.nonhuman, 0);
            Values.Add(HeaderType.sorcerer, 0);
            Values.Add(HeaderType.monster, 0);
        }
    }

    public class HeaderStateChange
    {
        public HeaderChangeType ChangeType;
        public string ChangeDescription;
        /// <summary>
        /// Starts with all four headers at zero.
        /// </summary>
        public HeaderState Header = new HeaderState();
    }

    [System.Serializable]
    public class HeaderValueMultiplier
    {
        public HeaderType Header;
        public MultiplierDelta Delta;
        public float Value;
    }

    public class HeaderMultiplier
    {
        public HeaderType Header;
        public int InitialValue;
        /// <summary>
        /// Each entry holds one deed's multipliers and their total.
        /// </summary>
        public List<DeedMultiplier> DeedMultipliers;
        public float TotalMultiplier;
        public int FinalValue;
    }

    public class DeedMultiplier
    {
        public string DeedName;
        public List<float> Multipliers;
        public float TotalMultiplier;
    }
}
