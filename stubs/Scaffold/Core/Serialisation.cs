// Stand-in for the studio framework's JSON text conversion (Scaffold.Serialisation), written from this project's callers.
using System;
using Newtonsoft.Json;

namespace Scaffold
{
    /// <summary>
    /// Turns values (plain data structs and classes, <see cref="JsonData"/> trees) into JSON text and back.
    /// Blank or unreadable text reads as the type's default value.
    /// </summary>
    public static class Serialisation
    {
        static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            Formatting = Formatting.Indented,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        };

        public static string ToJson(object value) => JsonConvert.SerializeObject(value, s_Settings);

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return default;
            }

            try
            {
                return JsonConvert.DeserializeObject<T>(json, s_Settings);
            }
            catch (JsonException e)
            {
                Log.Error($"Serialisation: cannot read {typeof(T).Name} from JSON: {e.Message}");
                return default;
            }
        }
    }
}
