// Replacement for the JsonFx 1.x reader and writer the scripts call, handing on to Newtonsoft.Json:
// JSON object members map onto public fields by exact name, and public fields are written.
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace JsonFx
{
    namespace Json
    {
        public static class JsonReader
        {
            public static T Deserialize<T>(string value)
            {
                return JsonConvert.DeserializeObject<T>(value, JsonWriter.Settings);
            }
        }

        public static class JsonWriter
        {
            internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
            {
                ContractResolver = new DefaultContractResolver { IgnoreSerializableAttribute = true },
                MissingMemberHandling = MissingMemberHandling.Ignore,
            };

            public static string Serialize(object value)
            {
                return JsonConvert.SerializeObject(value, Settings);
            }
        }
    }
}
