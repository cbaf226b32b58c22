/*
 * Holds the state of one reign in arrays indexed by enum value: headers, time, custom variables,
 * bearers, companions, deaths and tints, plus flags for bearers met and combats won or lost,
 * parallel link target and tick lists, a location and region indices. DataElements change the
 * state through ApplyValue, and Conditions test it through MatchContext, which uses CheckCondition
 * and MatchValue. Cleanup clamps negative values and drops expired links. Serialise and
 * Deserialise convert to and from JsonData, and CopyWithKeepElementsOnly starts the next context
 * from the values marked toKeep. The copy constructor and CopyWithKeepElementsOnly share this
 * context's arrays rather than cloning them.
 */
namespace ReignsCore.DoD
{
    using System.Collections.Generic;
    using System.Linq;
    using Scaffold;
    using UnityEngine;

    [System.Serializable]
    public class Context
    {
        [SerializeField] private ContextElement[] m_Header;
        [SerializeField] private ContextElement[] m_Time;
        [SerializeField] private ContextElement[] m_CustomVars;
        /// <summary>
        /// Bearer, companion and death slots are public fields, indexed by BearerType,
        /// CompanionType and DeathType, while header, time and custom slots are reached through the
        /// accessor regions.
        /// </summary>
        [SerializeField] public ContextElement[] bearer;
        [SerializeField] public ContextElement[] companions;
        [SerializeField] public ContextElement[] death;
        /// <summary>
        /// One counter per TintType; -1 marks a tint that TickTints leaves alone.
        /// </summary>
        [SerializeField] public int[] tints;
        [SerializeField] private bool[] m_BearersMet;
        [SerializeField] private bool[] m_CombatsWon;
        [SerializeField] private bool[] m_CombatsLost;
        /// <summary>
        /// linkTarget and linkTicks are parallel lists: entry i of each describes the same link, so
        /// both must always be added to and removed from together.
        /// </summary>
        [SerializeField] public List<int> linkTarget;
        [SerializeField] public List<int> linkTicks;
        [SerializeField] public LocationType location;
        [SerializeField] public int region;
        [SerializeField] public int regionCity;
        [SerializeField] public int regionTown;
        [SerializeField] public int regionVillage;
        [SerializeField] public int regionRiver;

        [System.Serializable]
        public class ContextElement
        {
            public bool toKeep;
            public int value;

            public ContextElement() { toKeep = false; value = 0; }
            public ContextElement(bool toKeep, int value)
            {
                this.toKeep = toKeep;
                this.value = value;
            }
            public void Set(bool toKeep, int value)
            {
                this.toKeep = toKeep;
                this.value = value;
            }
        }

        /// <summary>
        /// Sizes every array to its enum's member count, so an enum with 5 names gives 5 slots,
        /// each a fresh element with toKeep false and value 0. Tints start at 0, all flags start
        /// false, location starts at castle, and the link lists start empty with room for 8
        /// entries.
        /// </summary>
        public Context()
        {
            string[] names = System.Enum.GetNames(typeof(HeaderType));
            m_Header = new ContextElement[names.Length];
            for (int  i = 0; i < names.Length; i++) m_Header[i] = new ContextElement();

            names = System.Enum.GetNames(typeof(TimeType));
            m_Time = new ContextElement[System.Enum.GetNames(typeof(TimeType)).Length];
            for (int i = 0; i < names.Length; i++) m_Time[i] = new ContextElement();

            m_CustomVars = new ContextElement[System.Enum.GetNames(typeof(CustomType)).Length];
            for (int i = 0; i < m_CustomVars.Length; i++) m_CustomVars[i] = new ContextElement();

            bearer = new ContextElement[System.Enum.GetNames(typeof(BearerType)).Length];
            for (int i = 0; i < bearer.Length; i++) bearer[i] = new ContextElement();

            death = new ContextElement[System.Enum.GetNames(typeof(DeathType)).Length];
            for (int i = 0; i < death.Length; i++) death[i] = new ContextElement();
            
            names = System.Enum.GetNames(typeof(CompanionType));
            companions = new ContextElement[System.Enum.GetNames(typeof(CompanionType)).Length];
            for (int i = 0; i < names.Length; i++) companions[i] = new ContextElement();

            location = LocationType.castle;
            linkTarget = new List<int>(8);
            linkTicks = new List<int>(8);
            tints = new int[System.Enum.GetNames(typeof(TintType)).Length];
            m_BearersMet = new bool[System.Enum.GetNames(typeof(BearerType)).Length];
            m_CombatsWon = new bool[System.Enum.GetNames(typeof(BearerType)).Length];
            m_CombatsLost = new bool[System.Enum.GetNames(typeof(BearerType)).Length];
        }
        /// <summary>
        /// Stores the passed arrays as they are, so the caller and this context share them; the
        /// link lists always start empty here.
        /// </summary>
        public Context(ContextElement[] header, ContextElement[] time, ContextElement[] custom, ContextElement[] bearer, ContextElement[] companions, ContextElement[] death, int[] tints, bool[] bearersMet, bool[] combatWon, bool[] combatsLost, LocationType location, int region, int regionCity, int regionTown, int regionVillage, int regionRiver)
        {
            this.m_Header = header;
            this.m_Time = time;
            this.m_CustomVars = custom;
            this.bearer = bearer;
            this.tints = tints;
            this.companions = companions;
            this.death = death;
            linkTarget = new List<int>();
            linkTicks = new List<int>();
            m_BearersMet = bearersMet;
            m_CombatsWon = combatWon;
            m_CombatsLost = combatsLost;
            this.location = location;
            this.region = region;
            this.regionCity = regionCity;
            this.regionTown = regionTown;
            this.regionVillage = regionVillage;
            this.regionRiver = regionRiver;
        }

        /// <summary>
        /// Only the two link lists are new lists; every array field points at the source's array,
        /// so changing a slot through either context changes both.
        /// </summary>
        public Context(Context context)
        {
            m_Header = context.m_Header;
            m_Time = context.m_Time;
            m_CustomVars = context.m_CustomVars;
            bearer = context.bearer;
            location = context.location;
            tints = context.tints;
            companions = context.companions;
            death = context.death;
            linkTarget = new List<int>(context.linkTarget);
            linkTicks = new List<int>(context.linkTicks);
            m_BearersMet = context.m_BearersMet;
            m_CombatsWon = context.m_CombatsWon;
            m_CombatsLost = context.m_CombatsLost;
            location = context.location;
            region = context.region; 
            regionCity = context.regionCity;
            regionTown = context.regionTown;
            regionVillage = context.regionVillage;
            regionRiver = context.regionRiver;
        }

        /// <summary>
        /// Writes each array under a fixed key, with the flag arrays written as lists of the
        /// BearerType values whose flag is set. The death array is not among the written keys.
        /// </summary>
        public JsonData Serialise()
        {
            var write = new JsonData();
            write.WriteData("Headers", SerialisationUtil.ContextElements_ArrayToData<HeaderType>(m_Header));
            write.WriteData("Time", SerialisationUtil.ContextElements_ArrayToData<TimeType>(m_Time));
            write.WriteData("Custom", SerialisationUtil.ContextElements_ArrayToData<CustomType>(m_CustomVars));
            write.WriteData("Bearers", SerialisationUtil.ContextElements_ArrayToData<BearerType>(this.bearer));
            write.WriteData("Companions", SerialisationUtil.ContextElements_ArrayToData<CompanionType>(this.companions));
            write.WriteData("Tints", SerialisationUtil.Tints_IntArrayToData(this.tints));
            write.WriteIntArray("LinkTarget", this.linkTarget);
            write.WriteIntArray("LinkTicks", this.linkTicks);
            write.WriteEnumArray<BearerType>("BearersMet", SerialisationUtil.Bearers_BoolArrayToEnumArray(m_BearersMet));
            write.WriteEnumArray<BearerType>("CombatWon", SerialisationUtil.Bearers_BoolArrayToEnumArray(m_CombatsWon));
            write.WriteEnumArray<BearerType>("CombatLost", SerialisationUtil.Bearers_BoolArrayToEnumArray(m_CombatsLost));
            write.WriteEnum<LocationType>("Location", this.location);
            write.WriteInt("Region", this.region);
            write.WriteInt("RegionCity", this.regionCity);
            write.WriteInt("RegionTown", this.regionTown);
            write.WriteInt("RegionVillage", this.regionVillage);
            write.WriteInt("RegionRiver", this.regionRiver);
            return write;
        }

        /// <summary>
        /// Fills the existing arrays from the matching keys and ANDs each result into success.
        /// Because &amp;= does not short-circuit, every read still runs after a failure. The
        /// location and region reads don't affect the result.
        /// </summary>
        public bool Deserialise(JsonData data)
        {
            var success = true;

            success &= SerialisationUtil.ContextElements_DataToArray<HeaderType>(data.ReadData("Headers"), m_Header);
            success &= SerialisationUtil.ContextElements_DataToArray<TimeType>(data.ReadData("Time"), m_Time);
            success &= SerialisationUtil.ContextElements_DataToArray<CustomType>(data.ReadData("Custom"), m_CustomVars);
            success &= SerialisationUtil.ContextElements_DataToArray<BearerType>(data.ReadData("Bearers"), this.bearer);
            success &= SerialisationUtil.ContextElements_DataToArray<CompanionType>(data.ReadData("Companions"), this.companions);
            success &= SerialisationUtil.Tints_DataToIntArray(data.ReadData("Tints"), this.tints);
            success &= data.TryReadIntArray("LinkTarget", out var targets);
            // linkTarget and linkTicks are replaced with new lists from the stored arrays, so any
            // link in memory before the call is dropped.
            linkTarget = targets.ToList();
            success &= data.TryReadIntArray("LinkTicks", out var ticks);
            linkTicks = ticks.ToList();

            success &= SerialisationUtil.Bearers_EnumArrayToToBoolArray(data.ReadEnumArray<BearerType>("BearersMet"), m_BearersMet);
            success &= SerialisationUtil.Bearers_EnumArrayToToBoolArray(data.ReadEnumArray<BearerType>("CombatLost"), m_CombatsLost);
            success &= SerialisationUtil.Bearers_EnumArrayToToBoolArray(data.ReadEnumArray<BearerType>("CombatWon"), m_CombatsWon);

            data.TryReadEnum<LocationType>("Location", ref location);
            data.TryReadInt("Region", ref region);
            data.TryReadInt("RegionCity", ref regionCity);
            data.TryReadInt("RegionTown", ref regionTown);
            data.TryReadInt("RegionVillage", ref regionVillage);
            data.TryReadInt("RegionRiver", ref regionRiver);

            // Resizing to the current enum counts lets older save data load after enum members
            // were added or removed. A grown ContextElement array gains null slots, and a shrunk
            // one loses its trailing entries.
            System.Array.Resize<ContextElement>(ref m_Header, System.Enum.GetNames(typeof(HeaderType)).Length);
            System.Array.Resize<ContextElement>(ref m_Time, System.Enum.GetNames(typeof(TimeType)).Length);
            System.Array.Resize<ContextElement>(ref m_CustomVars, System.Enum.GetNames(typeof(CustomType)).Length);
            System.Array.Resize<ContextElement>(ref bearer, System.Enum.GetNames(typeof(BearerType)).Length);
            System.Array.Resize<ContextElement>(ref companions, System.Enum.GetNames(typeof(CompanionType)).Length);
            System.Array.Resize<ContextElement>(ref death, System.Enum.GetNames(typeof(DeathType)).Length);
            System.Array.Resize<int>(ref tints, System.Enum.GetNames(typeof(TintType)).Length);
            System.Array.Resize<bool>(ref m_BearersMet, System.Enum.GetNames(typeof(BearerType)).Length);
            System.Array.Resize<bool>(ref m_CombatsWon, System.Enum.GetNames(typeof(BearerType)).Length);
            System.Array.Resize<bool>(ref m_CombatsLost, System.Enum.GetNames(typeof(BearerType)).Length);

            return success;
        }

        #region Header
        public IReadOnlyCollection<ContextElement> Header
            => m_Header;

        /// <summary>
        /// Returns the element object itself, so changes made through it change this context.
        /// </summary>
        public ContextElement GetHeader(HeaderType headerID)
        {
            return m_Header[(int)headerID];
        }

        public int GetHeaderValue(HeaderType headerID)
        {
            return m_Header[(int)headerID].value;
        }

        public void SetHeaderValue(HeaderType headerID, int value)
        {
            m_Header[(int)headerID].value = value;
        }
        #endregion

        #region Time
        public IReadOnlyCollection<ContextElement> Time
            => m_Time;

        public ContextElement GetTime(TimeType timeID)
        {
            return m_Time[(int)timeID];
        }

        public int GetTimeValue(TimeType timeID)
        {
            return m_Time[(int)timeID].value;
        }

        public void SetTimeValue(TimeType timeID, int value)
        {
            m_Time[(int)timeID].value = value;
        }
        #endregion

        #region Custom
        /// <summary>
        /// Equals the array length; after Deserialise that is the CustomType member count.
        /// </summary>
        public int NumCustomVars
            => m_CustomVars.Length;

        public IReadOnlyCollection<ContextElement> CustomVars
            => m_CustomVars;

        public ContextElement GetCustomVar(CustomType customID)
        {
            return m_CustomVars[(int)customID];
        }

        public int GetCustomVarValue(CustomType customID)
        {
            return m_CustomVars[(int)customID].value;
        }

        public void SetCustomVarValue(CustomType customID, int value)
        {
            m_CustomVars[(int)customID].value = value;
        }

        /// <summary>
        /// Adds increment in place and returns the new total; for example, value 3 with the default
        /// increment becomes and returns 4.
        /// </summary>
        public int IncrementCustomVarValue(CustomType customID, int increment = 1)
        {
            m_CustomVars[(int)customID].value += increment;
            return m_CustomVars[(int)customID].value;
        }
        #endregion

        #region Bearers
        /// <summary>
        /// Counts every true flag, so a bearer and its collapsed portrait group each count once if
        /// both are set.
        /// </summary>
        public int NumBearersMet
            => m_BearersMet.Count(isMet => isMet);

        public IReadOnlyCollection<bool> BearersMet
            => m_BearersMet;

        /// <summary>
        /// True if the bearer itself or the group CollapseForPortraits maps it to has been met.
        /// </summary>
        public bool IsBearerMet(BearerType bearerID)
        {
            return m_BearersMet[(int)bearerID] || m_BearersMet[(int)BearerTypeHelper.CollapseForPortraits(bearerID)];
        }

        /// <summary>
        /// The bearer's own flag always becomes true, while isMet only controls its collapsed group
        /// flag; passing false therefore clears the group flag and still marks the bearer itself.
        /// </summary>
        public void SetBearerMet(BearerType bearerID, bool isMet = true)
        {
            m_BearersMet[(int)bearerID] = true; // Directly set as bearer WAS met
            m_BearersMet[(int)BearerTypeHelper.CollapseForPortraits(bearerID)] = isMet; // Apply to whole bearer collection
        }
        #endregion

        #region Combats Lost

        public int NumCombatsLost
            => m_CombatsLost.Count(isLost => isLost);

        public IReadOnlyCollection<bool> CombatsLost
            => m_CombatsLost;

        /// <summary>
        /// True if this combat or the group CollapseForVictories maps it to has been lost.
        /// </summary>
        public bool IsCombatLost(BearerType combatID)
        {
            return m_CombatsLost[(int)combatID] || m_CombatsLost[(int)BearerTypeHelper.CollapseForVictories(combatID)];
        }

        /// <summary>
        /// Marks both the combat itself and its collapsed victory group as lost.
        /// </summary>
        public void SetCombatLost(BearerType combatID)
        {
            m_CombatsLost[(int)combatID] = true; 
            m_CombatsLost[(int)BearerTypeHelper.CollapseForVictories(combatID)] = true;
        }
        #endregion

        #region Combats Won

        public int NumCombatsWon
            => m_CombatsWon.Count(isWon => isWon);

        public IReadOnlyCollection<bool> CombatsWon
            => m_CombatsWon;

        public bool IsCombatWon(BearerType combatID)
        {
            return m_CombatsWon[(int)combatID] || m_CombatsWon[(int)BearerTypeHelper.CollapseForVictories(combatID)];
        }

        /// <summary>
        /// Works like SetBearerMet: the combat's own flag is always set true, and isWon only sets
        /// the collapsed group flag.
        /// </summary>
        public void SetCombatWon(BearerType combatID, bool isWon = true)
        {
            m_CombatsWon[(int)combatID] = true; // Directly set as combat WAS won
            m_CombatsWon[(int)BearerTypeHelper.CollapseForVictories(combatID)] = isWon; // Apply to whole bearer collection
        }
        #endregion

        #region Reigns Specific Operations

        /// <summary>
        /// Builds the next reign's context. Elements without toKeep are zeroed, every tint is set
        /// to -1 and the combat flags start fresh, while met bearers, location and region carry
        /// over.
        /// </summary>
        public Context CopyWithKeepElementsOnly()
        {
            // Zeroes the unkept values in the given array itself and returns that same array, so
            // this context's slots are reset too, and the new context shares them.
            ContextElement[] GetKeepValues(ContextElement[] values)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    if (!values[i].toKeep)
                    {
                        values[i].value = 0;
                    }
                }
                return values;
            }

            var header = GetKeepValues(m_Header);
            var time = GetKeepValues(m_Time);
            var custom = GetKeepValues(m_CustomVars);
            var bearer = GetKeepValues(this.bearer);
            var companion = GetKeepValues(this.companions);
            var death = GetKeepValues(this.death);

            // thisTints is this context's own array, so both contexts see every tint reset to -1.
            var thisTints = this.tints;
            for (int i = 0; i < thisTints.Length; i++) thisTints[i] = -1; // Reset tints for new context
            var combatsWon = new bool[System.Enum.GetNames(typeof(BearerType)).Length];
            var combatsLost = new bool[System.Enum.GetNames(typeof(BearerType)).Length];

            return new Context(header, time, custom, bearer, companion, death, thisTints, m_BearersMet, combatsWon, combatsLost, this.location, this.region, this.regionCity, this.regionTown, this.regionVillage, this.regionRiver);
        }

        /// <summary>
        /// Routes one DataElement to the slot named by its type and uid. Types with no case here,
        /// such as seen or trigger, do nothing.
        /// </summary>
        public void ApplyValue(DataElement element)
        {
            // An element with op set replaces the value, and any other op adds to it. For example,
            // current 40 with add 5 gives 45, and set 5 gives 5. The slot is replaced by a new
            // element that takes its toKeep from the DataElement.
            ContextElement AdjustValue(DataElement element, int value)
            {
                value = element.op == ElementOp.set ? element.value : value + element.value;
                return new ContextElement(element.toKeep, value);
            }

            switch (element.type)
            {
                default:
                    break;
                case DataElementType.custom:
                    // The custom, header, time and companion cases index without a range check, so
                    // uid must be a valid index for its array.
                    m_CustomVars[element.uid] = AdjustValue(element, m_CustomVars[element.uid].value);
                    break;
                case DataElementType.header:
                    m_Header[element.uid] = AdjustValue(element, m_Header[element.uid].value);
                    break;
                case DataElementType.time:
                    m_Time[element.uid] = AdjustValue(element, m_Time[element.uid].value);
                    break;
                case DataElementType.bearer:
                    if (element.uid >= bearer.Length)
                    {
                        Log.Error($"Apply value bearer error: {element.uid} bigger than length: {bearer.Length}");
                        break;
                    }

                    bearer[element.uid] = AdjustValue(element, bearer[element.uid].value);
                    break;
                case DataElementType.link:
                    // A link whose target is already listed is skipped unless its value is 0. A
                    // value of 0 always appends, even when the target is listed, which adds a
                    // duplicate entry.
                    if (linkTarget.Count > 0 && linkTarget.Contains(element.uid) && element.value != 0) break;

                    linkTarget.Add(element.uid);
                    linkTicks.Add(element.value);
                    break;
                case DataElementType.tint:
                    // Tints are plain ints, so set replaces and any other op adds, with no toKeep
                    // to update.
                    tints[element.uid] = element.op == ElementOp.set ? element.value : tints[element.uid] + element.value;
                    break;
                case DataElementType.companion:
                    companions[element.uid] = AdjustValue(element, companions[element.uid].value);
                    break;
                case DataElementType.death:
                    if (element.uid >= death.Length)
                    {
                        Log.Error($"Apply value death error: {element.uid} bigger than length: {death.Length}");
                        break;
                    }
                    death[element.uid] = AdjustValue(element, death[element.uid].value);
                    break;
            }
        }

        /// <summary>
        /// Clamps every negative element value up to 0; for example, -3 becomes 0 and 7 stays 7.
        /// </summary>
        public void Cleanup()
        {
            ContextElement[] RemoveNegativeValues(ContextElement[] values)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    if (values[i].value < 0) values[i].value = 0;
                }
                return values;
            }

            m_Header = RemoveNegativeValues(m_Header);
            m_Time = RemoveNegativeValues(m_Time);
            m_CustomVars = RemoveNegativeValues(m_CustomVars);
            bearer = RemoveNegativeValues(bearer);
            companions = RemoveNegativeValues(companions);
            death = RemoveNegativeValues(death);

            // Walks backwards so RemoveAt doesn't shift entries not yet checked, and removes the
            // same index from both lists to keep them aligned.
            for (var i = linkTicks.Count - 1; i >= 0; i--)
            {
                if (linkTicks[i] < 0)
                {
                    linkTicks.RemoveAt(i);
                    linkTarget.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// The reign is lost when any header from human up to and including monster reaches 0
        /// or 100. For example, 0 or 100 loses, while 1 to 99 survives.
        /// </summary>
        public bool CheckLossCondition()
        {
            // The loop relies on every HeaderType member from human through monster having
            // consecutive values.
            for (int i = (int)HeaderType.human; i <= (int)HeaderType.monster; i++)
            {
                var headerValue = m_Header[i].value;
                if (headerValue <= 0 || headerValue >= 100)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A null condition list never matches, and an empty list always does. Otherwise the
        /// conditions are checked in order, and the first one that fails is returned with its
        /// comment. For example, with three conditions where the second fails, the third is never
        /// checked.
        /// </summary>
        public (bool isMatch, string comment) MatchContext(int nodeID, Condition[] conditions)
        {
            if (conditions == null)
                return (false, string.Empty);

            if (conditions.Length == 0)
                return (true, string.Empty);

            for (int i = 0; i < conditions.Length; i++)
            {
                var output = CheckCondition(nodeID, conditions[i]);
                if (!output.Item1)
                    return output;
            }

            return (true, string.Empty);

        }
        /// <summary>
        /// Only counters at 0 or above advance, so a tint left at -1 by CopyWithKeepElementsOnly
        /// stays inactive until a DataElement sets it.
        /// </summary>
        public void TickTints()
        {
            for (int i = 0; i < tints.Length; i++)
            {
                if (tints[i] >= 0) tints[i]++;
            }
        }

        public int GetTimeElement(TimeType type) => m_Time[(int)type].value;
        #endregion

        #region Private Methods
        /// <summary>
        /// Reads the slot named by the condition's element and compares it with MatchValue. Only
        /// the custom and bearer cases reject a uid of -1 or one past the array, and they return
        /// false with a comment naming the node. The seen case and any type without a case return
        /// false and log a warning.
        /// </summary>
        private (bool, string) CheckCondition(int nodeID, Condition cond)
        {
            string comment = string.Empty;
            DataElement element = cond.conditionElement;
            bool match = false;

            switch (element.type)
            {
                case DataElementType.custom:
                    if (element.uid >= m_CustomVars.Length || element.uid == -1)
                    {
                        comment = $"[CUSTOM] INVALID UID: {element.uid} | nodeID={nodeID}";
                        break;
                    }
                    match = MatchValue(m_CustomVars[element.uid].value, element.value, cond.condOp);
                    break;
                case DataElementType.header:
                    match = MatchValue(m_Header[element.uid].value, element.value, cond.condOp);
                    break;
                case DataElementType.time:
                    match = MatchValue(m_Time[element.uid].value, element.value, cond.condOp);
                    break;
                case DataElementType.bearer:
                    if (element.uid >= bearer.Length || element.uid == -1)
                    {
                        comment = $"[BEARER] INVALID UID:  {element.uid} | nodeID={nodeID}";
                        break;
                    }
                    match = MatchValue(bearer[element.uid].value, element.value, cond.condOp);
                    break;
                case DataElementType.companion:
                    match = MatchValue(companions[element.uid].value, element.value, cond.condOp);
                    break;
                case DataElementType.death:
                    match = MatchValue(death[element.uid].value, element.value, cond.condOp);
                    break;
                case DataElementType.seen:
                    match = false;
                    Log.Warning($"Seen Conditional - Not set up | nodeID={nodeID}");
                    break;
                case DataElementType.bearermet:
                    // Reads the bearer's own met flag only, without the portrait-group fallback
                    // that IsBearerMet adds.
                    match = m_BearersMet[element.uid];
                    break;
                default:
                    Log.Warning($"CheckCondition: {element.type} has no conditional check. Setting to false. | nodeID={nodeID}");
                    break;
            }

            return (match, comment);
        }

        /// <summary>
        /// Compares a slot value with a target. The not operator ignores the target and matches
        /// only when the value is 0; for example, value 0 matches and value 2 does not. The none
        /// operator and any unknown op never match.
        /// </summary>
        internal static bool MatchValue(int value, int target, CondOp op)
        {
            switch (op)
            {
                case CondOp.above:
                    return value > target;
                case CondOp.below:
                    return value < target;
                case CondOp.equal:
                    return value == target;
                case CondOp.not:
                    return value == 0;
                case CondOp.notequal:
                    return value != target;
                case CondOp.none:
                default:
                    return false;
            }
        }
        #endregion
    }
}
