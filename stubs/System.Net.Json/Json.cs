// Stand-in for the System.Net.Json library: JsonObject, JsonObjectCollection and a text parser,
// the members the scripts call, handing the parsing on to Newtonsoft.Json.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace System.Net.Json
{
    public class JsonObject
    {
        private readonly object value;

        public JsonObject(string name, object value)
        {
            Name = name;
            this.value = value;
        }

        public string Name { get; set; }

        public virtual object GetValue() => value;
    }

    public class JsonObjectCollection : JsonObject
    {
        private readonly List<JsonObject> items;

        public JsonObjectCollection(string name, IEnumerable<JsonObject> items) : base(name, null)
        {
            this.items = items.ToList();
        }

        public JsonObject this[int index] => items[index];

        public JsonObject this[string name] => items.FirstOrDefault(i => i.Name == name);

        public int Count => items.Count;

        public override object GetValue() => items;
    }

    public class JsonTextParser
    {
        public JsonObject Parse(string text) => Convert(null, JToken.Parse(text));

        private static JsonObject Convert(string name, JToken token) => token switch
        {
            JObject o => new JsonObjectCollection(name, o.Properties().Select(p => Convert(p.Name, p.Value))),
            JArray a => new JsonObjectCollection(name, a.Select(t => Convert(null, t))),
            JValue v => new JsonObject(name, v.Value),
            _ => new JsonObject(name, null),
        };
    }
}
