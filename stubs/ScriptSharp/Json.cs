// Stand-in for Script#'s System.Serialization.Json: JSON.parse and JSON.stringify over script objects.
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace System.Serialization
{
    public static class Json
    {
        public static dynamic Parse(string text)
        {
            return new ScriptValue(Scripting.FromJson(JsonDocument.Parse(text).RootElement));
        }

        public static string Stringify(object o) { return Node(o)?.ToJsonString() ?? "null"; }

        private static JsonNode Node(object v)
        {
            switch (v)
            {
                case null: return null;
                case string s: return JsonValue.Create(s);
                case bool b: return JsonValue.Create(b);
                case IConvertible n when v.GetType().IsPrimitive:
                    double d = n.ToDouble(null);
                    return double.IsFinite(d) ? JsonValue.Create(d) : null;
                case Collections.IEnumerable list: return new JsonArray(list.Cast<object>().Select(Node).ToArray());
                default:
                    var o = new JsonObject();
                    foreach (var e in Scripting.Entries(v)) o[e.Key] = Node(e.Value);
                    return o;
            }
        }
    }
}
