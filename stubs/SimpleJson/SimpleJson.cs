// Stand-in for the simple-json library, of which src/SimpleJson holds one file:
// only DeserializeObject, which the client calls. The framework's JavaScriptSerializer
// parses and writes; an object comes back as a dictionary whose ToString() is its JSON
// text again, an array as a list.
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;

namespace SimpleJson
{
    public static class SimpleJson
    {
        private static readonly JavaScriptSerializer serializer = new JavaScriptSerializer();

        public static object DeserializeObject(string json)
        {
            return Wrap(serializer.DeserializeObject(json));
        }

        private static object Wrap(object value)
        {
            var dict = value as IDictionary<string, object>;
            if (dict != null)
            {
                var obj = new JsonObject();
                foreach (var pair in dict)
                {
                    obj[pair.Key] = Wrap(pair.Value);
                }
                return obj;
            }
            var array = value as object[];
            return array == null ? value : array.Select(Wrap).ToList();
        }

        private class JsonObject : Dictionary<string, object>
        {
            public override string ToString()
            {
                return serializer.Serialize(this);
            }
        }
    }
}
