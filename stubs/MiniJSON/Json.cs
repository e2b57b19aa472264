// Stand-in for MiniJSON's Json (MiniJSON script): Deserialize hands the parsing to System.Text.Json and
// returns MiniJSON's shapes: Dictionary<string, object>, List<object>, string, long (whole numbers) or
// double, bool, null. Text that is not JSON gives null.
using System.Collections.Generic;
using System.Text.Json;

public static class Json
{
    public static object Deserialize(string p_json)
    {
        if (p_json == null) return null;
        try
        {
            using (JsonDocument l_document = JsonDocument.Parse(p_json))
            {
                return convert(l_document.RootElement);
            }
        }
        catch (JsonException)
        {
            return null;
        }
    }

    private static object convert(JsonElement p_element)
    {
        switch (p_element.ValueKind)
        {
            case JsonValueKind.Object:
                Dictionary<string, object> l_object = new Dictionary<string, object>();
                foreach (JsonProperty l_property in p_element.EnumerateObject()) l_object[l_property.Name] = convert(l_property.Value);
                return l_object;
            case JsonValueKind.Array:
                List<object> l_array = new List<object>();
                foreach (JsonElement l_item in p_element.EnumerateArray()) l_array.Add(convert(l_item));
                return l_array;
            case JsonValueKind.String:
                return p_element.GetString();
            case JsonValueKind.Number:
                return p_element.TryGetInt64(out long l_long) ? (object)l_long : p_element.GetDouble();
            case JsonValueKind.True:
                return true;
            case JsonValueKind.False:
                return false;
            default:
                return null;
        }
    }
}
