// Stand-in for UnityEngine.Object (Unity engine): name, "destroyed is null" equality, Instantiate,
// Destroy, DontDestroyOnLoad, FindObjectOfType; also the attributes the scripts use and TextAsset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        private string m_name = "";
        internal bool m_destroyed;

        public virtual string name { get { return m_name; } set { m_name = value; } }

        public static implicit operator bool(Object p_object) { return !IsNull(p_object); }

        private static bool IsNull(Object p_object) { return (object)p_object == null || p_object.m_destroyed; }

        public static bool operator ==(Object p_a, Object p_b)
        {
            bool l_aNull = IsNull(p_a), l_bNull = IsNull(p_b);
            if (l_aNull || l_bNull) return l_aNull && l_bNull;
            return ReferenceEquals(p_a, p_b);
        }

        public static bool operator !=(Object p_a, Object p_b) { return !(p_a == p_b); }

        public override bool Equals(object p_other)
        {
            // Comparing with null gives the destroyed flag, as == does, but two distinct destroyed
            // objects are unequal here, while Unity's Equals, like ==, treats them as equal.
            if (p_other == null) return m_destroyed;
            return ReferenceEquals(this, p_other);
        }

        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        /// Clones the GameObject hierarchy of p_original (a GameObject or a component of one) into the
        /// active scene; references inside the copied tree point at the copies.
        public static T Instantiate<T>(T p_original) where T : Object
        {
            return (T)Instantiate((Object)p_original);
        }

        public static Object Instantiate(Object p_original)
        {
            if (IsNull(p_original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject l_source = p_original as GameObject ?? (p_original as Component)?.gameObject;
            // Unity can instantiate any Object, such as a Material or a ScriptableObject; this
            // stub throws for anything that is neither a GameObject nor a component on one.
            if (l_source == null) throw new ArgumentException("Only GameObjects and components can be instantiated here.");
            Dictionary<object, object> l_map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject l_clone = Serialization.CloneTree(l_source, l_map);
            l_clone.name = l_source.name + "(Clone)";
            if (l_source.transform.m_parent != null)
            {
                // a clone of a child is a root where the original is in the world
                l_clone.transform.position = l_source.transform.position;
                l_clone.transform.m_ez = l_source.transform.eulerAngles.z;
            }
            l_clone.m_scene = Engine.s_activeScene;
            Engine.MakeLive(l_clone);
            return (Object)l_map[p_original];
        }

        public static void Destroy(Object p_object, float p_delay = 0f)
        {
            if ((object)p_object == null) return;
            Engine.s_destroys.Add(new KeyValuePair<Object, float>(p_object, Time.time + p_delay));
        }

        public static void DontDestroyOnLoad(Object p_object)
        {
            GameObject l_go = p_object as GameObject ?? (p_object as Component)?.gameObject;
            if (l_go == null) return;
            // Unity accepts only a root GameObject or a component on one and warns otherwise; this
            // stub moves the root of whatever object it is given into Engine.s_dontDestroyScene.
            l_go.transform.root.gameObject.m_scene = Engine.s_dontDestroyScene;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type p_type)
        {
            Object[] l_all = FindObjectsOfType(p_type);
            return l_all.Length > 0 ? l_all[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Array.ConvertAll(FindObjectsOfType(typeof(T)), p_o => (T)p_o);
        }

        /// The live objects of that type on active GameObjects, oldest first.
        public static Object[] FindObjectsOfType(Type p_type)
        {
            List<Object> l_found = new List<Object>();
            foreach (GameObject l_go in Engine.s_objects)
            {
                if (l_go.m_destroyed || !l_go.activeInHierarchy) continue;
                if (p_type.IsInstanceOfType(l_go)) l_found.Add(l_go);
                foreach (Component l_c in l_go.m_components)
                    if (p_type.IsInstanceOfType(l_c) && !l_c.m_destroyed) l_found.Add(l_c);
            }
            return l_found.ToArray();
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute { }

    public class TextAsset : Object
    {
        public TextAsset() { }
        public TextAsset(string p_text) { text = p_text; }
        public string text { get; private set; } = "";
        public override string ToString() { return text; }
    }

    /// What Unity's serializer would do, as far as Instantiate and prefabs need it: which fields are
    /// serialized, copying them with references remapped, and filling serialized nulls.
    internal static class Serialization
    {
        private static readonly Assembly s_stubs = typeof(Object).Assembly;

        internal static GameObject CloneTree(GameObject p_source, Dictionary<object, object> p_map)
        {
            List<KeyValuePair<Component, Component>> l_pairs = new List<KeyValuePair<Component, Component>>();
            GameObject l_root = CloneNode(p_source, p_map, l_pairs);
            foreach (KeyValuePair<Component, Component> l_pair in l_pairs)
            {
                CopyFields(l_pair.Key, l_pair.Value, p_map, 0);
                if (l_pair.Key is Behaviour l_b) ((Behaviour)l_pair.Value).m_enabled = l_b.m_enabled;
            }
            return l_root;
        }

        private static GameObject CloneNode(GameObject p_source, Dictionary<object, object> p_map, List<KeyValuePair<Component, Component>> p_pairs)
        {
            Transform l_st = p_source.transform;
            GameObject l_go = new GameObject(p_source.name, l_st is RectTransform, false);
            l_go.m_activeSelf = p_source.m_activeSelf;
            l_st.CopyTo(l_go.transform);
            p_map[p_source] = l_go;
            p_map[l_st] = l_go.transform;
            foreach (Component l_c in p_source.m_components)
            {
                if (l_c is Transform || l_c.m_destroyed) continue;
                Component l_copy = (Component)Activator.CreateInstance(l_c.GetType(), true);
                l_copy.m_gameObject = l_go;
                l_go.m_components.Add(l_copy);
                p_map[l_c] = l_copy;
                p_pairs.Add(new KeyValuePair<Component, Component>(l_c, l_copy));
            }
            foreach (Transform l_child in l_st.m_children)
            {
                if (l_child.gameObject.m_destroyed) continue;
                GameObject l_c = CloneNode(l_child.gameObject, p_map, p_pairs);
                l_c.transform.m_parent = l_go.transform;
                l_go.transform.m_children.Add(l_c.transform);
            }
            return l_go;
        }

        private static bool IsEngineBase(Type p_type)
        {
            return p_type == null || p_type == typeof(object) || p_type == typeof(Object) || p_type == typeof(Component)
                || p_type == typeof(Behaviour) || p_type == typeof(MonoBehaviour);
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type p_type)
        {
            for (Type l_t = p_type; !IsEngineBase(l_t); l_t = l_t.BaseType)
                foreach (FieldInfo l_f in l_t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(l_f)) yield return l_f;
        }

        /// Unity's rule (public or [SerializeField], of a serializable type); a stand-in's own fields
        /// are all kept, as the engine keeps its components' state.
        private static bool IsSerialized(FieldInfo p_field)
        {
            if (p_field.IsDefined(typeof(NonSerializedAttribute), false) || p_field.IsLiteral || typeof(Delegate).IsAssignableFrom(p_field.FieldType)) return false;
            if (p_field.DeclaringType.Assembly == s_stubs) return true;
            if (!p_field.IsPublic && !p_field.IsDefined(typeof(SerializeField), true)) return false;
            return !p_field.IsInitOnly && IsSerializableType(p_field.FieldType);
        }

        internal static bool IsSerializableType(Type p_type)
        {
            // Every value type passes, and so does any one-dimensional array or List of a passing
            // type, a list of lists included; Unity skips a struct without [Serializable] and does
            // not serialize a nested array or list.
            if (p_type.IsPrimitive || p_type.IsEnum || p_type == typeof(string) || p_type.IsValueType) return true;
            if (typeof(Object).IsAssignableFrom(p_type)) return true;
            Type l_element = ElementType(p_type);
            if (l_element != null) return IsSerializableType(l_element);
            return IsSerializableClass(p_type);
        }

        internal static bool IsSerializableClass(Type p_type)
        {
            return p_type.IsClass && !p_type.IsAbstract && p_type.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(Object).IsAssignableFrom(p_type) && !typeof(Delegate).IsAssignableFrom(p_type)
                && p_type.Assembly != typeof(object).Assembly && !p_type.Assembly.GetName().Name.StartsWith("System");
        }

        /// The element type of an array or List&lt;T&gt;; null for anything else.
        internal static Type ElementType(Type p_type)
        {
            if (p_type.IsArray && p_type.GetArrayRank() == 1) return p_type.GetElementType();
            if (p_type.IsGenericType && p_type.GetGenericTypeDefinition() == typeof(List<>)) return p_type.GetGenericArguments()[0];
            return null;
        }

        private static void CopyFields(object p_source, object p_target, Dictionary<object, object> p_map, int p_depth)
        {
            foreach (FieldInfo l_f in SerializedFields(p_source.GetType()))
                l_f.SetValue(p_target, CopyValue(l_f.GetValue(p_source), p_map, p_depth + 1));
        }

        private static object CopyValue(object p_value, Dictionary<object, object> p_map, int p_depth)
        {
            if (p_value == null || p_value is string || p_value.GetType().IsValueType) return p_value;
            if (p_value is Object l_o) return p_map.TryGetValue(l_o, out object l_mapped) ? l_mapped : l_o;
            if (p_depth > 10) return p_value;
            Type l_type = p_value.GetType();
            if (p_value is Array l_array && ElementType(l_type) != null)
            {
                Array l_copy = Array.CreateInstance(l_type.GetElementType(), l_array.Length);
                for (int l_i = 0; l_i < l_array.Length; l_i++) l_copy.SetValue(CopyValue(l_array.GetValue(l_i), p_map, p_depth + 1), l_i);
                return l_copy;
            }
            if (ElementType(l_type) != null)
            {
                IList l_list = (IList)Activator.CreateInstance(l_type);
                foreach (object l_item in (IList)p_value) l_list.Add(CopyValue(l_item, p_map, p_depth + 1));
                return l_list;
            }
            if (!IsSerializableClass(l_type)) return p_value;
            object l_new = New(l_type);
            CopyFields(p_value, l_new, p_map, p_depth);
            return l_new;
        }

        internal static object New(Type p_type)
        {
            if (p_type.IsValueType || p_type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(p_type, true);
            return RuntimeHelpers.GetUninitializedObject(p_type);
        }

        /// What Unity's serializer puts in place of a null: an empty string, array or list, or a new
        /// [Serializable] object; null for any other type.
        internal static object Blank(Type p_type)
        {
            if (p_type == typeof(string)) return "";
            if (p_type.IsArray && ElementType(p_type) != null) return Array.CreateInstance(p_type.GetElementType(), 0);
            if (ElementType(p_type) != null) return Activator.CreateInstance(p_type);
            if (IsSerializableClass(p_type)) return New(p_type);
            return null;
        }

        /// As Unity's serializer does: a serialized string, array, list or [Serializable] object is never null.
        internal static void FillNulls(object p_target, int p_depth = 0)
        {
            if (p_target == null || p_depth > 7) return;
            foreach (FieldInfo l_f in SerializedFields(p_target.GetType()))
            {
                Type l_type = l_f.FieldType;
                object l_value = l_f.GetValue(p_target);
                if (l_value == null)
                {
                    l_value = Blank(l_type);
                    if (l_value == null) continue;
                    l_f.SetValue(p_target, l_value);
                }
                if (l_value is IList l_items && !(l_value is Object))
                {
                    foreach (object l_item in l_items)
                        if (l_item != null && IsSerializableClass(l_item.GetType())) FillNulls(l_item, p_depth + 1);
                }
                else if (IsSerializableClass(l_value.GetType())) FillNulls(l_value, p_depth + 1);
            }
        }
    }
}
