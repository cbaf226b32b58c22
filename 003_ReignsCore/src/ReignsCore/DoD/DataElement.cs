/*
 * A serializable value struct that describes one typed change or test: which kind of state (type),
 * which slot (uid), an amount and an operator, plus a keep flag and an extra string. Its builder
 * methods change the instance and return it, so calls can chain, and its string helpers turn the
 * type and uid into readable names for conditions and logs.
 */
namespace ReignsCore.DoD
{
    using UnityEngine;

    [System.Serializable]
    public struct DataElement
    {
        public DataElementType type;
        public int uid;
        public int value;
        public ElementOp op;
        public bool toKeep;
        public string extra;

        /// <summary>
        /// An element whose type is none counts as empty.
        /// </summary>
        public bool Valid() => type != DataElementType.none;

        public DataElement(DataElementType type, int uid, int value, ElementOp op, bool toKeep = false, string extra = "")
        {
            this.type = type;
            this.uid = uid;
            this.value = value;
            this.op = op;
            this.toKeep = toKeep;
            this.extra = extra;
        }

        /// <summary>
        /// Changes every field of this instance and returns a copy of the result; on a variable,
        /// both the variable and the returned copy hold the new values.
        /// </summary>
        public DataElement Override(DataElementType type, int uid, int value, ElementOp op, bool toKeep = false, string extra = "")
        {
            this.type = type;
            this.uid = uid;
            this.value = value;
            this.op = op;
            this.toKeep = toKeep;
            this.extra = extra;
            return this;
        }

        public DataElement SetValue(int value)
        {
            this.value = value;
            return this;
        }

        /// <summary>
        /// With set the value is replaced, and with add it is summed; for example, 10 with add 3
        /// gives 13. Any other operator, including none and Soft, leaves the value unchanged.
        /// </summary>
        public DataElement AdjustValue(int value, ElementOp op)
        {
            switch (op)
            {
                case ElementOp.set:
                    this.value = value;
                    break;
                case ElementOp.add:
                    this.value = this.value + value;
                    break;
            }

            return this;
        }

        public DataElement OverrideUID(int uid)
        {
            this.uid = uid;
            return this;
        }

        public DataElement OverrideExtra(string extra)
        {
            this.extra = extra;
            return this;
        }

        public (string value, string cellID, string type) StringifyForCondition()
            => ($"{value}", UIDtoString(type, uid), type.ToString());

        /// <summary>
        /// Casts uid to the enum that matches the type and uses its name. A uid outside that enum
        /// prints as its number. Link and seen uids print as plain numbers, and trigger always
        /// prints "Trigger". Any other type gives "UNKNOWN TYPE (uid)".
        /// </summary>
        public string UIDtoString(DataElementType type, int uid)
        {
            string uidName = string.Empty;
            switch (type)
            {
                case DataElementType.custom: uidName = ((CustomType)uid).ToString(); break;
                case DataElementType.header: uidName = ((HeaderType)uid).ToString(); break;
                case DataElementType.objective: uidName = ((ObjectiveType)uid).ToString(); break;
                case DataElementType.time: uidName = ((TimeType)uid).ToString(); break;
                case DataElementType.link: uidName = uid.ToString(); break;
                case DataElementType.seen: uidName = uid.ToString(); break;
                case DataElementType.tint: uidName = ((TintType)uid).ToString(); break;
                case DataElementType.bearer: uidName = ((BearerType)uid).ToString(); break;
                case DataElementType.companion: uidName = ((CompanionType)uid).ToString(); break;
                case DataElementType.musing: uidName = ((AudienceType)uid).ToString(); break;
                case DataElementType.trigger: uidName = "Trigger"; break;
                case DataElementType.death: uidName = ((DeathType)uid).ToString(); break;
                default: uidName = $"UNKNOWN TYPE ({uid})"; break;
            }

            return uidName;
        }

        public override string ToString() => Stringify();
        /// <summary>
        /// Shows set as "=" and add as "+". An add with a negative value is shown as "-" followed
        /// by the absolute value, so add -5 reads "- 5". A trigger's title is "Trigger:" followed
        /// by extra.
        /// </summary>
        public string Stringify()
        {
            var title = UIDtoString(type, uid);
            if (type == DataElementType.trigger) title = "Trigger:" + extra;
            var arithmatic = op == ElementOp.set ? "=" : "+";
            var val = value;

            if (op == ElementOp.add && value < 0)
            {
                arithmatic = "-";
                val = Mathf.Abs(val);
            }

            return $"[{type.ToString()}] {title} {arithmatic} {val}";
        }

        public (string type, string name) GetTypeAndTitle()
        {
            return (type.ToString(), UIDtoString(type, uid));
        }
    }
}
