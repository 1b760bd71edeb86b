// Replacement for MiniJSON (Json.Serialize and Json.Deserialize), handing on to System.Text.Json: objects come back
// as Dictionary<string,object>, arrays as List<object>, whole numbers as long, other numbers as double.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null)
                return null;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json))
                    return Read(doc.RootElement);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static object Read(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject())
                        dict[p.Name] = Read(p.Value);
                    return dict;
                case JsonValueKind.Array:
                    List<object> list = new List<object>();
                    foreach (JsonElement item in e.EnumerateArray())
                        list.Add(Read(item));
                    return list;
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    long l;
                    if (e.TryGetInt64(out l))
                        return l;
                    return e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        public static string Serialize(object obj)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream))
                    Write(writer, obj);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        static void Write(Utf8JsonWriter w, object value)
        {
            // An enum is written here as its number, and a float is widened to double first, so
            // 0.1f comes out as 0.10000000149011612; MiniJSON writes an enum's name as a string
            // and a float in its own shortest form, 0.1.
            if (value == null)
                w.WriteNullValue();
            else if (value is string || value is char)
                w.WriteStringValue(value.ToString());
            else if (value is bool)
                w.WriteBooleanValue((bool)value);
            else if (value is IDictionary)
            {
                w.WriteStartObject();
                foreach (DictionaryEntry kv in (IDictionary)value)
                {
                    w.WritePropertyName(kv.Key.ToString());
                    Write(w, kv.Value);
                }
                w.WriteEndObject();
            }
            else if (value is IEnumerable)
            {
                // Any IEnumerable becomes an array here, while MiniJSON writes only an IList as an
                // array.
                w.WriteStartArray();
                foreach (object item in (IEnumerable)value)
                    Write(w, item);
                w.WriteEndArray();
            }
            else if (value is float || value is double || value is decimal)
                w.WriteNumberValue(System.Convert.ToDouble(value));
            else if (value is System.Enum)
                w.WriteNumberValue(System.Convert.ToInt64(value));
            else if (value is System.IConvertible)
                w.WriteNumberValue(System.Convert.ToInt64(value));
            else
                w.WriteStringValue(value.ToString());
        }
    }
}
