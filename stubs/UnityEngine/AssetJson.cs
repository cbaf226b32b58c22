// Stand-in for the engine's asset deserialization (UnityEngine): JSON text written over an object's serialized fields with Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    internal static class AssetJson
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new SerializedFieldsResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            Converters = { new StringEnumConverter(), new AssetReferenceConverter() },
        };

        // Writes the JSON's values over the target's serialized fields; fields the JSON does not name keep their values.
        internal static void Overwrite(object target, string json, string source)
        {
            try
            {
                JsonConvert.PopulateObject(json, target, settings);
            }
            catch (Exception e)
            {
                Debug.LogError($"Could not read {source}: {e.Message}");
            }
        }

        // Only the engine's serialized fields, under their own names.
        sealed class SerializedFieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
                => new List<MemberInfo>(FieldSerialization.SerializedFields(objectType));

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = true;
                p.Writable = true;
                return p;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var c = base.CreateObjectContract(objectType);
                if (c.DefaultCreator == null && !objectType.IsAbstract && !objectType.IsInterface)
                    c.DefaultCreator = objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                        ? () => Activator.CreateInstance(objectType, true)
                        : () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(objectType);
                return c;
            }
        }

        // An engine-object field reads a string as a Resources path of that asset, and an inline JSON object as a new
        // ScriptableObject; any other value leaves the field as it is.
        sealed class AssetReferenceConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);
            public override bool CanWrite => false;

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                var token = JToken.Load(reader);
                if (token.Type == JTokenType.String) return Resources.Load((string)token, objectType);
                if (token.Type == JTokenType.Null) return null;
                if (token is JObject obj && typeof(ScriptableObject).IsAssignableFrom(objectType) && !objectType.IsAbstract)
                    return ScriptableObject.CreateInstance(objectType, so => Overwrite(so, obj.ToString(), objectType.Name));
                return existingValue;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
        }
    }
}
