// Stand-in for Unity's engine: script serialization as Unity applies it — which fields are
// serialized, serialized fields never left null, Instantiate's copy of a hierarchy (references
// inside the original point at the copy), and the filling of empty references with blank children.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Serializer
    {
        /// <summary>
        /// Unity's own nesting limit for serializable classes is 10 levels. This stub stops filling
        /// and copying at this lower depth, so a value nested deeper is left null or not copied.
        /// </summary>
        private const int MaxDepth = 7;
        private static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        // The serialized fields of a type and its bases: public or [SerializeField], not static,
        // readonly, const or [NonSerialized], of a type Unity serializes.
        public static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] result;
            if (s_Fields.TryGetValue(type, out result)) return result;
            var list = new List<FieldInfo>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
                    // Only public or [SerializeField] fields pass here, so a private field marked
                    // only with Unity's [SerializeReference] is dropped. Such fields of interface,
                    // abstract or object type also fail IsSerializable below, though Unity
                    // serializes them by reference.
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    // Unity serializes an auto-property's backing field marked with [field:
                    // SerializeField], but this stub skips every compiler-generated field, those
                    // included.
                    if (f.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false)) continue;
                    if (!IsSerializable(f.FieldType)) continue;
                    list.Add(f);
                }
            }
            result = list.ToArray();
            s_Fields[type] = result;
            return result;
        }

        public static bool IsSerializable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableElement(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableElement(t.GetGenericArguments()[0]);
            return IsSerializableElement(t);
        }

        private static bool IsSerializableElement(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (t == typeof(object)) return false;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray || t.IsInterface || t.IsAbstract || t.IsPointer || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return false;
            if (t.Namespace == "UnityEngine" && t.IsValueType) return true;
            return t.IsSerializable && !(t.IsGenericType && t.Namespace != null && t.Namespace.StartsWith("System", StringComparison.Ordinal));
        }

        private static bool IsPlainClass(Type t)
        {
            return !t.IsValueType && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !t.IsArray
                && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));
        }

        // Unity makes a serializable class without running a constructor when it has no parameterless one.
        public static object NewInstance(Type t)
        {
            if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(t, true);
            }
            return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
        }

        // Serialized strings, arrays, lists and serializable class instances are never null, as after Unity's deserialization.
        public static void FillDefaults(object target) { FillDefaults(target, 0); }

        private static void FillDefaults(object target, int depth)
        {
            if (depth > MaxDepth) return;
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                Type t = f.FieldType;
                if (t.IsValueType || typeof(Object).IsAssignableFrom(t)) continue;
                object value = f.GetValue(target);
                if (value != null)
                {
                    if (IsPlainClass(t) && depth < MaxDepth) FillDefaults(value, depth + 1);
                    continue;
                }
                if (t == typeof(string)) value = string.Empty;
                else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) value = NewInstance(t);
                else if (depth < MaxDepth)
                {
                    value = NewInstance(t);
                    FillDefaults(value, depth + 1);
                }
                if (value != null) f.SetValue(target, value);
            }
        }

        // Copies the serialized fields of one object onto another of the same type; Unity objects go through remap.
        public static void CopyFields(object source, object target, Func<Object, Object> remap)
        {
            foreach (FieldInfo f in SerializedFields(source.GetType()))
            {
                f.SetValue(target, CopyValue(f.GetValue(source), f.FieldType, remap, 0));
            }
        }

        private static object CopyValue(object value, Type type, Func<Object, Object> remap, int depth)
        {
            if (value == null) return null;
            Object uo = value as Object;
            if (uo != null || value is Object) return ReferenceEquals(uo, null) ? null : remap(uo);
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return value;
            if (depth > MaxDepth) return null;
            Array array = value as Array;
            if (array != null)
            {
                Type element = t.GetElementType();
                Array copy = Array.CreateInstance(element, array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), element, remap, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = t.GetGenericArguments()[0];
                IList copy = (IList)NewInstance(t);
                foreach (object item in (IList)value) copy.Add(CopyValue(item, element, remap, depth + 1));
                return copy;
            }
            if (t.IsValueType && t.Namespace == "UnityEngine") return value;
            object result = t.IsValueType ? value : NewInstance(t);
            if (t.IsValueType)
            {
                // A boxed copy whose fields are copied in turn.
                result = RuntimeHelpersCopy(value);
            }
            foreach (FieldInfo f in SerializedFields(t))
            {
                f.SetValue(result, CopyValue(f.GetValue(value), f.FieldType, remap, depth + 1));
            }
            return result;
        }

        private static object RuntimeHelpersCopy(object boxed)
        {
            MethodInfo clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
            return clone.Invoke(boxed, null);
        }

        // ---- empty references ----

        public static void FillEmptyReferences(Component c) { FillEmptyReferences(c, c, 0, null); }

        // leftEmpty: fields that the prefab set to null on purpose (by object), which stay empty.
        public static void FillEmptyReferences(Component c, Dictionary<object, HashSet<string>> leftEmpty) { FillEmptyReferences(c, c, 0, leftEmpty); }

        // Gives every empty GameObject / Transform / component reference among the serialized fields a
        // blank child of the owner's object, named after the field and holding that component; a
        // field of the owner's own type, or one the prefab left empty on purpose, stays empty.
        private static void FillEmptyReferences(Component owner, object target, int depth, Dictionary<object, HashSet<string>> leftEmpty)
        {
            // Unity leaves an unassigned reference field null and never creates objects to fill
            // it. Filling such fields with blank children happens only in this stub.
            if (depth > 3 || ReferenceEquals(owner, null) || owner.m_GameObject == null) return;
            HashSet<string> keepEmpty = null;
            if (leftEmpty != null) leftEmpty.TryGetValue(target, out keepEmpty);
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                if (keepEmpty != null && keepEmpty.Contains(f.Name)) continue;
                Type t = f.FieldType;
                object value = f.GetValue(target);
                if (IsPlainClass(t))
                {
                    if (value != null && t.IsSerializable && !typeof(Events.UnityEventBase).IsAssignableFrom(t)) FillEmptyReferences(owner, value, depth + 1, leftEmpty);
                    continue;
                }
                if (!typeof(GameObject).IsAssignableFrom(t) && !typeof(Component).IsAssignableFrom(t)) continue;
                if (value != null && !(value is Object && ((Object)value).m_Destroyed)) continue;
                if (t.IsAbstract || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) continue;
                if (t == owner.GetType()) continue;
                Object blank = BlankChild(owner.m_GameObject, f.Name, t);
                if (ReferenceEquals(blank, null)) continue;
                f.SetValue(target, blank);
                Component added = blank as Component;
                if (added != null && !(added is Transform))
                {
                    FillEmptyReferences(added, added, depth + 1, leftEmpty);
                }
            }
        }

        private static Object BlankChild(GameObject parent, string name, Type type)
        {
            var child = new GameObject(name, parent.m_IsAsset, false);
            if (parent.m_Transform is RectTransform || type == typeof(RectTransform))
            {
                child.m_Transform.ReplaceWith(new RectTransform());
            }
            child.m_Transform.SetParent(parent.m_Transform, false);
            if (type == typeof(GameObject)) return child;
            if (typeof(Transform).IsAssignableFrom(type)) return child.m_Transform;
            return child.AddComponent(type);
        }
    }

    // Object.Instantiate: copies a hierarchy with its components' serialized fields.
    internal static class Cloner
    {
        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (ReferenceEquals(original, null) || original.m_Destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject;
            if (source == null && original is Component) source = ((Component)original).m_GameObject;
            if (source == null) return original.CloneAsset();

            var map = new Dictionary<Object, Object>();
            GameObject clone;
            PlayerLoop.BeginBuild();
            try
            {
                clone = Copy(source, false, map);
                clone.name = source.name + "(Clone)";
                Transform ct = clone.m_Transform, st = source.m_Transform;
                if (position.HasValue)
                {
                    ct.localPosition = position.Value;
                    ct.localRotation = rotation.Value;
                    if (parent != null) ct.SetParent(parent, true);
                }
                else if (parent != null)
                {
                    if (worldPositionStays)
                    {
                        ct.localPosition = st.position;
                        ct.localRotation = st.rotation;
                        ct.localScale = st.lossyScale;
                    }
                    ct.SetParent(parent, worldPositionStays);
                }
                if (parent == null)
                {
                    clone.m_SceneHandle = SceneManagement.SceneManager.ActiveSceneHandle;
                    PlayerLoop.AddRoot(clone);
                }
            }
            finally
            {
                PlayerLoop.EndBuild();
            }
            PlayerLoop.RefreshTree(clone);
            Object result;
            map.TryGetValue(original, out result);
            return result;
        }

        // Copies a hierarchy (not yet placed anywhere); asset marks the copy as a prefab asset.
        internal static GameObject Copy(GameObject source, bool asset, Dictionary<Object, Object> map)
        {
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject copy = CopyTree(source, asset, map, pairs);
            Func<Object, Object> remap = o =>
            {
                Object to;
                return map.TryGetValue(o, out to) ? to : o;
            };
            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                Serializer.CopyFields(pair.Key, pair.Value, remap);
                Behaviour sb = pair.Key as Behaviour;
                if (sb != null) ((Behaviour)pair.Value).m_Enabled = sb.m_Enabled;
                pair.Value.OnAddedToGameObject();
            }
            return copy;
        }

        private static GameObject CopyTree(GameObject source, bool asset, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var copy = new GameObject(source.name, asset, false);
            copy.m_ActiveSelf = source.m_ActiveSelf;
            copy.layer = source.layer;
            copy.tag = source.tag;
            map[source] = copy;
            Transform st = source.m_Transform;
            if (st is RectTransform) copy.m_Transform.ReplaceWith(new RectTransform());
            Transform ct = copy.m_Transform;
            map[st] = ct;
            pairs.Add(new KeyValuePair<Component, Component>(st, ct));
            ct.m_LocalPosition = st.m_LocalPosition;
            ct.m_LocalRotation = st.m_LocalRotation;
            ct.m_LocalScale = st.m_LocalScale;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.m_GameObject = copy;
                copy.m_Components.Add(cc);
                map[c] = cc;
                pairs.Add(new KeyValuePair<Component, Component>(c, cc));
            }
            foreach (Transform child in st.m_Children)
            {
                GameObject cg = CopyTree(child.m_GameObject, asset, map, pairs);
                cg.m_Transform.m_Parent = ct;
                ct.m_Children.Add(cg.m_Transform);
            }
            return copy;
        }
    }
}
