// Stand-in for the RenroTix SimpleJSON package (not the real package), handing on to Newtonsoft.Json:
// objects become Hashtable, arrays ArrayList, numbers double.
using System.Collections;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RenroTix.SimpleJSON
{
    public static class JSON
    {
        /// <summary>Null, with success false, when the text does not parse.</summary>
        public static object JsonDecode(string json, ref bool success)
        {
            try
            {
                var value = Convert(JToken.Parse(json));
                success = true;
                return value;
            }
            catch (JsonException)
            {
                success = false;
                return null;
            }
        }

        public static string JsonEncode(object value) { return JsonConvert.SerializeObject(value); }

        static object Convert(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    var table = new Hashtable();
                    foreach (var property in (JObject)token) table[property.Key] = Convert(property.Value);
                    return table;
                case JTokenType.Array:
                    var list = new ArrayList();
                    foreach (var item in token) list.Add(Convert(item));
                    return list;
                case JTokenType.Integer:
                case JTokenType.Float:
                    return token.Value<double>();
                case JTokenType.Boolean:
                    return token.Value<bool>();
                case JTokenType.Null:
                    return null;
                default:
                    return token.ToString();
            }
        }
    }
}
