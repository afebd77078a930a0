// Stand-in for the Facebook SDK's MiniJSON: Newtonsoft.Json does the work, and the results have
// MiniJSON's shapes (Dictionary<string, object>, List<object>, string, long, double, bool, null).
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Facebook.MiniJSON
{
    public static class Json
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

        /// <summary>Text that is not JSON gives null.</summary>
        public static object Deserialize(string json)
        {
            try { return Plain(JsonConvert.DeserializeObject<JToken>(json, settings)); }
            catch (JsonReaderException) { return null; }
        }

        static object Plain(JToken token)
        {
            if (token is JObject o) return o.Properties().ToDictionary(p => p.Name, p => Plain(p.Value));
            if (token is JArray a) return a.Select(Plain).ToList();
            return token == null ? null : ((JValue)token).Value;
        }

        public static string Serialize(object obj) { return JsonConvert.SerializeObject(obj); }
    }
}
