// Stands in for Unity's engine: JsonUtility (public and [SerializeField] fields) and WWW.EscapeURL.
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private sealed class FieldResolver : DefaultContractResolver
        {
            protected override System.Collections.Generic.IList<JsonProperty> CreateProperties(System.Type type, MemberSerialization memberSerialization)
            {
                return type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsNotSerialized)
                    .Select(f =>
                    {
                        JsonProperty p = CreateProperty(f, memberSerialization);
                        p.Readable = true;
                        p.Writable = true;
                        return p;
                    })
                    .ToList();
            }
        }

        private static readonly JsonSerializerSettings s_settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };

        public static string ToJson(object obj, bool prettyPrint = false)
        {
            return obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, s_settings);
        }

        public static T FromJson<T>(string json)
        {
            // Newtonsoft also accepts a top-level array here, which Unity's JsonUtility rejects.
            return JsonConvert.DeserializeObject<T>(json, s_settings);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonConvert.PopulateObject(json, objectToOverwrite, s_settings);
        }
    }

    public class WWW
    {
        public static string EscapeURL(string s)
        {
            return System.Net.WebUtility.UrlEncode(s);
        }
    }
}
