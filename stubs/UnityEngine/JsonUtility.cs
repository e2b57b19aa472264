// Stand-in for UnityEngine.JsonUtility (Unity engine): JSON through System.Text.Json with Unity's choice of
// members: public fields and [SerializeField] private fields, no properties, nothing marked [NonSerialized].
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
            for (Type l_type = p_info.Type; l_type != null && l_type != typeof(object); l_type = l_type.BaseType)
            {
                foreach (FieldInfo l_field in l_type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool l_serialized = l_field.IsPublic
                        || Array.Exists(l_field.GetCustomAttributes(true), x => x.GetType().Name.StartsWith("SerializeField"));
                    if (!l_serialized || l_field.IsDefined(typeof(NonSerializedAttribute)) || l_field.IsInitOnly) continue;
                    JsonPropertyInfo l_property = p_info.CreateJsonPropertyInfo(l_field.FieldType, l_field.Name);
                    FieldInfo l_captured = l_field;
                    l_property.Get = x => l_captured.GetValue(x) ?? blank(l_captured.FieldType);
                    l_property.Set = (x, v) => l_captured.SetValue(x, v);
                    p_info.Properties.Add(l_property);
                }
            }
        }

        // As in Unity, a null string, array or list is written empty.
        private static object blank(Type p_type)
        {
            if (p_type == typeof(string)) return string.Empty;
            if (p_type.IsArray) return Array.CreateInstance(p_type.GetElementType(), 0);
            if (p_type.IsGenericType && p_type.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>)) return Activator.CreateInstance(p_type);
            return null;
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
