// Stand-in for UnityEngine.JsonUtility (Unity engine): JSON through System.Text.Json with the fields Unity's
// serializer takes (Serialization.SerializedFields): public and [SerializeField] ones, no properties.
using System;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions s_options = new JsonSerializerOptions
        {
            NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { unityFields } }
        };

        private static void unityFields(JsonTypeInfo p_info)
        {
            if (p_info.Kind != JsonTypeInfoKind.Object) return;
            p_info.Properties.Clear();
            // As in Unity, a null string, array, list or [Serializable] object is written empty.
            foreach (FieldInfo l_field in Serialization.SerializedFields(p_info.Type))
            {
                JsonPropertyInfo l_property = p_info.CreateJsonPropertyInfo(l_field.FieldType, l_field.Name);
                l_property.Get = x => l_field.GetValue(x) ?? Serialization.Blank(l_field.FieldType);
                l_property.Set = (x, v) => l_field.SetValue(x, v);
                p_info.Properties.Add(l_property);
            }
        }

        public static string ToJson(object p_object)
        {
            if (p_object == null) return string.Empty;
            return JsonSerializer.Serialize(p_object, p_object.GetType(), s_options);
        }

        public static T FromJson<T>(string p_json)
        {
            return JsonSerializer.Deserialize<T>(p_json, s_options);
        }
    }
}
