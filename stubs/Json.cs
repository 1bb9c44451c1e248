/*
 * Stand-ins for the JSON helpers MiniJSON (Json.Deserialize) and DeJson (Serializer.Serialize),
 * which hand on to System.Text.Json.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        /// <summary>Objects, arrays, strings, long or double, bool and null; null for text that is not JSON.</summary>
        public static object Deserialize(string json)
        {
            // A null string reaches JsonDocument.Parse, which throws ArgumentNullException instead
            // of returning null as MiniJSON does for null input.
            try
            {
                using (JsonDocument document = JsonDocument.Parse(json))
                {
                    return Convert(document.RootElement);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static object Convert(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    return element.EnumerateObject().ToDictionary(var => var.Name, var => Convert(var.Value));
                case JsonValueKind.Array:
                    return element.EnumerateArray().Select(Convert).ToList();
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    return element.TryGetInt64(out long value) ? value : (object)element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}

namespace DeJson
{
    public class Serializer
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            IncludeFields = true,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        /// <summary>Writes the object's public fields as JSON.</summary>
        public static string Serialize(object obj)
        {
            return JsonSerializer.Serialize(obj, obj.GetType(), Options);
        }
    }
}
