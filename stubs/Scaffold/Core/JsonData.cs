// Stand-in for the studio framework's save-data tree (Scaffold.JsonData), written from this project's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Scaffold
{
    /// <summary>
    /// A JSON object node with typed writes and reads. Enums are stored by name, arrays as JSON arrays, child
    /// nodes as nested objects. A read of a missing or mistyped key fails (Try*) or gives the default.
    /// Its JSON text comes from <see cref="Serialisation"/>.
    /// </summary>
    [JsonConverter(typeof(JsonDataConverter))]
    public class JsonData
    {
        readonly JObject m_Object;

        public JsonData()
        {
            m_Object = new JObject();
        }

        internal JsonData(JObject jsonObject)
        {
            m_Object = jsonObject;
        }

        // WRITES ---

        public void WriteInt(string key, int value) => m_Object[key] = value;

        public void WriteBool(string key, bool value) => m_Object[key] = value;

        public void WriteEnum<TEnum>(string key, TEnum value) where TEnum : struct, Enum => m_Object[key] = EnumName(value);

        public void WriteData(string key, JsonData data) => m_Object[key] = data == null ? JValue.CreateNull() : data.m_Object;

        public void WriteIntArray(string key, IEnumerable<int> values) => m_Object[key] = new JArray(values.Cast<object>().ToArray());

        public void WriteBoolArray(string key, bool[] values) => m_Object[key] = new JArray(values.Cast<object>().ToArray());

        public void WriteFloatArray(string key, float[] values) => m_Object[key] = new JArray(values.Cast<object>().ToArray());

        public void WriteStringArray(string key, string[] values) => m_Object[key] = values == null ? JValue.CreateNull() : new JArray(values.Cast<object>().ToArray());

        public void WriteEnumArray<TEnum>(string key, IEnumerable<TEnum> values) where TEnum : struct, Enum
            => m_Object[key] = new JArray(values.Select(value => (object)EnumName(value)).ToArray());

        public void WriteDataArray(string key, IEnumerable<JsonData> values)
            => m_Object[key] = new JArray(values.Select(value => value == null ? (JToken)JValue.CreateNull() : value.m_Object).ToArray());

        // READS ---

        public bool TryReadInt(string key, ref int value)
        {
            if (Get(key, JTokenType.Integer) is JValue token)
            {
                value = token.Value<int>();
                return true;
            }

            return false;
        }

        public bool TryReadBool(string key, ref bool value)
        {
            if (Get(key, JTokenType.Boolean) is JValue token)
            {
                value = token.Value<bool>();
                return true;
            }

            return false;
        }

        public bool TryReadEnum<TEnum>(string key, ref TEnum value) where TEnum : struct, Enum
        {
            if (m_Object.TryGetValue(key, out var token) && TryParseEnum(token, out TEnum parsed))
            {
                value = parsed;
                return true;
            }

            return false;
        }

        public bool TryReadIntArray(string key, out int[] values) => TryReadArray(key, JTokenType.Integer, token => token.Value<int>(), out values);

        public bool TryReadFloatArray(string key, out float[] values)
        {
            if (Get(key, JTokenType.Array) is JArray array && array.All(token => token.Type == JTokenType.Float || token.Type == JTokenType.Integer))
            {
                values = array.Select(token => token.Value<float>()).ToArray();
                return true;
            }

            values = null;
            return false;
        }

        public bool TryReadStringArray(string key, out string[] values) => TryReadArray(key, JTokenType.String, token => token.Value<string>(), out values);

        /// <summary>Reads into the given array when there is one (as many entries as both have), else into a new array.</summary>
        public bool TryReadBoolArray(string key, ref bool[] values)
        {
            if (!TryReadArray(key, JTokenType.Boolean, token => token.Value<bool>(), out bool[] read))
            {
                return false;
            }

            if (values == null)
            {
                values = read;
            }
            else
            {
                Array.Copy(read, values, Math.Min(read.Length, values.Length));
            }

            return true;
        }

        public bool TryReadData(string key, out JsonData data)
        {
            data = ReadData(key);
            return data != null;
        }

        public bool TryReadDataArray(string key, out JsonData[] data)
            => TryReadArray(key, JTokenType.Object, token => new JsonData((JObject)token), out data);

        public int ReadInt(string key, int defaultValue = 0)
        {
            var value = defaultValue;
            TryReadInt(key, ref value);
            return value;
        }

        public bool ReadBool(string key)
        {
            var value = false;
            TryReadBool(key, ref value);
            return value;
        }

        public TEnum ReadEnum<TEnum>(string key, TEnum defaultValue) where TEnum : struct, Enum
        {
            var value = defaultValue;
            TryReadEnum(key, ref value);
            return value;
        }

        /// <summary>The child node under the key, or null when there is none.</summary>
        public JsonData ReadData(string key) => Get(key, JTokenType.Object) is JObject child ? new JsonData(child) : null;

        /// <summary>The enum values stored under the key (entries that name no value are left out), or null when there is no array.</summary>
        public IEnumerable<TEnum> ReadEnumArray<TEnum>(string key) where TEnum : struct, Enum
        {
            if (!(Get(key, JTokenType.Array) is JArray array))
            {
                return null;
            }

            var values = new List<TEnum>();
            foreach (var token in array)
            {
                if (TryParseEnum(token, out TEnum value))
                {
                    values.Add(value);
                }
                else
                {
                    Log.Warning($"JsonData: '{token}' in '{key}' is not a {typeof(TEnum).Name}");
                }
            }

            return values;
        }

        // HELPERS ---

        JToken Get(string key, JTokenType type) => m_Object.TryGetValue(key, out var token) && token.Type == type ? token : null;

        bool TryReadArray<T>(string key, JTokenType elementType, Func<JToken, T> read, out T[] values)
        {
            if (Get(key, JTokenType.Array) is JArray array && array.All(token => token.Type == elementType || (elementType == JTokenType.String && token.Type == JTokenType.Null)))
            {
                values = array.Select(read).ToArray();
                return true;
            }

            values = null;
            return false;
        }

        static string EnumName<TEnum>(TEnum value) where TEnum : struct, Enum => value.ToString();

        static bool TryParseEnum<TEnum>(JToken token, out TEnum value) where TEnum : struct, Enum
        {
            switch (token.Type)
            {
                case JTokenType.String:
                    return Enum.TryParse(token.Value<string>(), false, out value);
                case JTokenType.Integer:
                    value = (TEnum)Enum.ToObject(typeof(TEnum), token.Value<long>());
                    return true;
                default:
                    value = default;
                    return false;
            }
        }

        /// <summary>Writes and reads a node as its plain JSON object.</summary>
        sealed class JsonDataConverter : JsonConverter<JsonData>
        {
            public override void WriteJson(JsonWriter writer, JsonData value, JsonSerializer serializer)
            {
                if (value == null)
                {
                    writer.WriteNull();
                }
                else
                {
                    value.m_Object.WriteTo(writer);
                }
            }

            public override JsonData ReadJson(JsonReader reader, Type objectType, JsonData existingValue, bool hasExistingValue, JsonSerializer serializer)
            {
                var token = JToken.Load(reader);
                return token is JObject jsonObject ? new JsonData(jsonObject) : null;
            }
        }
    }
}
