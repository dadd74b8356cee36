// Stand-in for Unity's engine: reads the placeholder prefabs that take the place of Unity's
// prefab assets. A prefab is a JSON text file:
//   { "name": "Startbox", "active": true, "tag": "Untagged", "layer": 5,
//     "components": [ { "type": "StartBox", "enabled": true, "fields": { "maxCount": 3, "closeButton": "@Content/Close" } } ],
//     "children": [ { "name": "Content", "components": [ { "type": "UnityEngine.RectTransform" } ], "children": [] } ] }
// "type" is a full type name looked up in every loaded assembly. Every object has a Transform;
// a UnityEngine.RectTransform component replaces it. "fields" sets fields or properties by name
// (an engine component's "fontSize" is its serialized m_FontSize, as in Unity's own prefabs).
// Values: numbers, strings, booleans; enums by name ("A, B" for flags) or number; vectors,
// quaternions (3 numbers = Euler angles), colours and rects as arrays or objects ({"x":..}); a
// colour also as "#RRGGBB[AA]"; arrays and lists as arrays; serializable classes as objects.
// A reference is "@path" (the object at that path inside the prefab, "@" the root; the
// component of the field's type on it, added if missing) or an asset path: "Assets/..." (a file)
// or a Resources path; null leaves a reference empty (it is not filled). A ScriptableObject asset is a .asset file { "type": ..., "fields": { ... } }
// read the same way. A UnityEvent (e.g. a Button's onClick) is a list of "@path:Method" or
// "@path:Method:argument" calls; an argument "@path" is the object at that path. Empty serialized references are then filled with blank children.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class PrefabLoader
    {
        private static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        // Builds the prefab asset in the file; null (with an error) if it can't be read.
        public static GameObject Load(string file)
        {
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
                {
                    return Build(doc.RootElement, Path.GetFileNameWithoutExtension(file), file);
                }
            }
            catch (Exception e) when (e is JsonException || e is IOException || e is InvalidOperationException || e is FormatException)
            {
                Debug.LogError("[PrefabLoader] " + file + ": " + e.Message);
                return null;
            }
        }

        // A ScriptableObject asset: made, given its fields, then woken (Awake, OnEnable) as Unity does.
        public static ScriptableObject LoadScriptableObject(string file)
        {
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
                {
                    JsonElement root = doc.RootElement, v;
                    string typeName = root.TryGetProperty("type", out v) ? v.GetString() : null;
                    Type type = FindType(typeName);
                    if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type))
                    {
                        Debug.LogError("[PrefabLoader] " + file + ": no ScriptableObject type " + typeName);
                        return null;
                    }
                    var so = (ScriptableObject)Activator.CreateInstance(type, true);
                    so.name = Path.GetFileNameWithoutExtension(file);
                    Serializer.FillDefaults(so);
                    if (root.TryGetProperty("fields", out v)) SetMembers(so, v, null, file, null);
                    Messages.Call(so, "Awake");
                    Messages.Call(so, "OnEnable");
                    return so;
                }
            }
            catch (Exception e) when (e is JsonException || e is IOException || e is InvalidOperationException || e is FormatException)
            {
                Debug.LogError("[PrefabLoader] " + file + ": " + e.Message);
                return null;
            }
        }

        private class Pending
        {
            public Component component;
            public JsonElement fields;
        }

        private static GameObject Build(JsonElement root, string defaultName, string file)
        {
            var pending = new List<Pending>();
            var leftEmpty = new Dictionary<object, HashSet<string>>(ReferenceEqualityComparer.Instance);
            GameObject go;
            PlayerLoop.BeginBuild();
            try
            {
                go = BuildObject(root, null, defaultName, pending, file);
                foreach (Pending p in pending) SetMembers(p.component, p.fields, go, file, leftEmpty);
                foreach (Component c in go.GetComponentsInChildren<Component>(true))
                {
                    if (!(c is Transform)) Serializer.FillEmptyReferences(c, leftEmpty);
                }
            }
            finally
            {
                PlayerLoop.EndBuild();
            }
            return go;
        }

        private static GameObject BuildObject(JsonElement e, Transform parent, string defaultName, List<Pending> pending, string file)
        {
            JsonElement v;
            string name = e.TryGetProperty("name", out v) ? v.GetString() : defaultName;
            var go = new GameObject(name, true, false);
            if (parent != null) go.m_Transform.SetParent(parent, false);
            if (e.TryGetProperty("active", out v)) go.m_ActiveSelf = v.GetBoolean();
            if (e.TryGetProperty("tag", out v)) go.tag = v.GetString();
            if (e.TryGetProperty("layer", out v)) go.layer = v.GetInt32();
            if (e.TryGetProperty("components", out v))
            {
                foreach (JsonElement ce in v.EnumerateArray())
                {
                    JsonElement tv;
                    string typeName = ce.TryGetProperty("type", out tv) ? tv.GetString() : null;
                    Type type = FindType(typeName);
                    if (type == null || !typeof(Component).IsAssignableFrom(type))
                    {
                        Debug.LogWarning("[PrefabLoader] " + file + ": no component type " + typeName);
                        continue;
                    }
                    Component c;
                    if (type == typeof(Transform) || type == typeof(RectTransform))
                    {
                        if (type == typeof(RectTransform)) go.AddComponent(type);
                        c = go.transform;
                    }
                    else
                    {
                        c = go.AddComponent(type);
                    }
                    if (c == null) continue;
                    JsonElement ev;
                    if (ce.TryGetProperty("enabled", out ev) && c is Behaviour) ((Behaviour)c).m_Enabled = ev.GetBoolean();
                    JsonElement fv;
                    if (ce.TryGetProperty("fields", out fv)) pending.Add(new Pending { component = c, fields = fv });
                }
            }
            if (e.TryGetProperty("children", out v))
            {
                foreach (JsonElement child in v.EnumerateArray()) BuildObject(child, go.m_Transform, "GameObject", pending, file);
            }
            return go;
        }

        // A type by full name in any loaded assembly (for UnityEngine types the short name does too).
        internal static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            Type found;
            if (s_Types.TryGetValue(name, out found)) return found;
            foreach (string candidate in new[] { name, "UnityEngine." + name, "UnityEngine.UI." + name })
            {
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    found = a.GetType(candidate, false);
                    if (found != null) break;
                }
                if (found != null) break;
            }
            s_Types[name] = found;
            return found;
        }

        // leftEmpty (if given) collects the fields set to null, which the empty-reference fill skips.
        private static void SetMembers(object target, JsonElement fields, GameObject root, string file, Dictionary<object, HashSet<string>> leftEmpty)
        {
            if (fields.ValueKind != JsonValueKind.Object) return;
            foreach (JsonProperty p in fields.EnumerateObject())
            {
                MemberInfo member = FindMember(target.GetType(), p.Name);
                // A name with no matching member is warned about and skipped here, while Unity's
                // own deserializer passes over data for a field that no longer exists without any
                // message.
                if (member == null)
                {
                    Debug.LogWarning("[PrefabLoader] " + file + ": " + target.GetType().Name + " has no field " + p.Name);
                    continue;
                }
                FieldInfo f = member as FieldInfo;
                PropertyInfo prop = member as PropertyInfo;
                Type type = f != null ? f.FieldType : prop.PropertyType;
                if (f != null && leftEmpty != null && p.Value.ValueKind == JsonValueKind.Null)
                {
                    HashSet<string> names;
                    if (!leftEmpty.TryGetValue(target, out names)) leftEmpty[target] = names = new HashSet<string>();
                    names.Add(f.Name);
                }
                try
                {
                    if (typeof(UnityEventBase).IsAssignableFrom(type))
                    {
                        object ev = f != null ? f.GetValue(target) : prop.GetValue(target);
                        if (ev == null)
                        {
                            ev = Activator.CreateInstance(type, true);
                            if (f != null) f.SetValue(target, ev); else prop.SetValue(target, ev);
                        }
                        AddCalls((UnityEventBase)ev, p.Value, root, file);
                        continue;
                    }
                    object value = Convert(p.Value, type, root, file, leftEmpty);
                    if (f != null) f.SetValue(target, value);
                    else prop.SetValue(target, value);
                }
                catch (Exception e) when (!(e is OutOfMemoryException))
                {
                    Debug.LogWarning("[PrefabLoader] " + file + ": can't set " + target.GetType().Name + "." + p.Name + ": " + e.Message);
                }
            }
        }

        // A field or settable property by name; for engine components also their serialized m_Name field.
        private static MemberInfo FindMember(Type type, string name)
        {
            return FindMemberNamed(type, name) ?? (name.Length > 0 ? FindMemberNamed(type, "m_" + char.ToUpperInvariant(name[0]) + name.Substring(1)) : null);
        }

        private static MemberInfo FindMemberNamed(Type type, string name)
        {
            // Asking for Public and NonPublic members lets any non-readonly instance field be
            // filled, whatever its attributes, unlike Unity's serializer, which fills only public
            // fields and fields marked SerializeField, and skips those marked NonSerialized.
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, flags);
                if (f != null && !f.IsInitOnly) return f;
                PropertyInfo p = t.GetProperty(name, flags);
                // A writable property is set through its setter, so setter code runs while the
                // prefab is read, while Unity's serializer writes only fields and never calls a
                // property setter.
                if (p != null && p.CanWrite && p.GetIndexParameters().Length == 0) return p;
            }
            return null;
        }

        private static float F(JsonElement e, int index, string name)
        {
            JsonElement v;
            if (e.ValueKind == JsonValueKind.Array) return index < e.GetArrayLength() ? e[index].GetSingle() : 0f;
            return e.TryGetProperty(name, out v) ? v.GetSingle() : 0f;
        }

        internal static object Convert(JsonElement v, Type type, GameObject root, string file, Dictionary<object, HashSet<string>> leftEmpty)
        {
            // A JSON null gives null for any reference type here, a serializable class included,
            // while Unity's serializer does not keep null in a plain serializable-class field and
            // gives it a new instance with default values instead.
            if (v.ValueKind == JsonValueKind.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (type == typeof(bool)) return v.ValueKind == JsonValueKind.Number ? v.GetDouble() != 0 : v.GetBoolean();
            if (type.IsEnum)
            {
                if (v.ValueKind == JsonValueKind.Number) return Enum.ToObject(type, v.GetInt64());
                return Enum.Parse(type, v.GetString().Replace('|', ','), true);
            }
            if (type.IsPrimitive)
            {
                object n = v.ValueKind == JsonValueKind.String ? (object)v.GetString() : v.GetDouble();
                return System.Convert.ChangeType(n, type, CultureInfo.InvariantCulture);
            }
            if (type == typeof(Vector2)) return new Vector2(F(v, 0, "x"), F(v, 1, "y"));
            if (type == typeof(Vector3)) return new Vector3(F(v, 0, "x"), F(v, 1, "y"), F(v, 2, "z"));
            if (type == typeof(Vector4)) return new Vector4(F(v, 0, "x"), F(v, 1, "y"), F(v, 2, "z"), F(v, 3, "w"));
            if (type == typeof(Quaternion))
            {
                if (v.ValueKind == JsonValueKind.Array && v.GetArrayLength() == 3) return Quaternion.Euler(F(v, 0, "x"), F(v, 1, "y"), F(v, 2, "z"));
                return new Quaternion(F(v, 0, "x"), F(v, 1, "y"), F(v, 2, "z"), F(v, 3, "w"));
            }
            if (type == typeof(Rect)) return new Rect(F(v, 0, "x"), F(v, 1, "y"), F(v, 2, "width"), F(v, 3, "height"));
            if (type == typeof(Color) || type == typeof(Color32))
            {
                Color c = v.ValueKind == JsonValueKind.String ? ParseColor(v.GetString())
                    : new Color(F(v, 0, "r"), F(v, 1, "g"), F(v, 2, "b"), v.ValueKind == JsonValueKind.Array && v.GetArrayLength() < 4 ? 1f : F(v, 3, "a"));
                if (v.ValueKind == JsonValueKind.Object && !v.TryGetProperty("a", out _)) c.a = 1f;
                return type == typeof(Color) ? (object)c : (Color32)c;
            }
            if (typeof(Object).IsAssignableFrom(type)) return Reference(v.GetString(), type, root, file);
            if (type.IsArray)
            {
                Type element = type.GetElementType();
                Array a = Array.CreateInstance(element, v.GetArrayLength());
                int i = 0;
                foreach (JsonElement item in v.EnumerateArray()) a.SetValue(Convert(item, element, root, file, leftEmpty), i++);
                return a;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(type);
                foreach (JsonElement item in v.EnumerateArray()) list.Add(Convert(item, element, root, file, leftEmpty));
                return list;
            }
            object instance = Serializer.NewInstance(type);
            Serializer.FillDefaults(instance);
            SetMembers(instance, v, root, file, leftEmpty);
            return instance;
        }

        private static Color ParseColor(string s)
        {
            s = s.TrimStart('#');
            Func<int, float> at = i => int.Parse(s.Substring(i, 2), NumberStyles.HexNumber) / 255f;
            return new Color(at(0), at(2), at(4), s.Length >= 8 ? at(6) : 1f);
        }

        private static Object Reference(string s, Type type, GameObject root, string file)
        {
            if (string.IsNullOrEmpty(s)) return null;
            if (s[0] == '@')
            {
                GameObject target = Target(s.Substring(1), root, file);
                if (target == null) return null;
                if (type == typeof(GameObject) || type == typeof(Object)) return target;
                // A RectTransform, or any other non-abstract component, that an "@path" reference
                // names but the target lacks is added to the target here, while Unity's
                // deserializer only links components that already exist and does not add any.
                if (typeof(Transform).IsAssignableFrom(type))
                {
                    if (type == typeof(RectTransform) && !(target.transform is RectTransform)) target.AddComponent(typeof(RectTransform));
                    return target.transform;
                }
                Component c = target.GetComponent(type);
                if (c == null && !type.IsAbstract) c = target.AddComponent(type);
                return c;
            }
            // An asset: a file under Assets/ or a Resources path.
            Type loadType = typeof(Component).IsAssignableFrom(type) ? typeof(GameObject) : type;
            Object asset;
            if (s.StartsWith("Assets/", StringComparison.OrdinalIgnoreCase))
            {
                string full = AssetStore.FullPath(s);
                asset = File.Exists(full) || AssetStore.IsPlaceholderType(type) ? AssetStore.LoadFile(full, loadType) : null;
            }
            else
            {
                asset = Resources.Load(s, loadType);
            }
            if (ReferenceEquals(asset, null))
            {
                Debug.LogWarning("[PrefabLoader] " + file + ": no asset " + s);
                return null;
            }
            if (typeof(Component).IsAssignableFrom(type)) return ((GameObject)asset).GetComponent(type);
            return asset;
        }

        private static GameObject Target(string path, GameObject root, string file)
        {
            if (root == null)
            {
                Debug.LogWarning("[PrefabLoader] " + file + ": @" + path + " names no object outside a prefab");
                return null;
            }
            path = path.Trim('/');
            if (path.Length == 0 || path == ".") return root;
            Transform t = root.transform.Find(path);
            if (t == null)
            {
                Debug.LogWarning("[PrefabLoader] " + file + ": no object at @" + path);
                return null;
            }
            return t.gameObject;
        }

        // "@path:Method" or "@path:Method:argument" (a value, or "@path" for an object): a persistent call to the first component on that object with the method.
        private static void AddCalls(UnityEventBase ev, JsonElement calls, GameObject root, string file)
        {
            IEnumerable<JsonElement> items = calls.ValueKind == JsonValueKind.Array ? (IEnumerable<JsonElement>)calls.EnumerateArray() : new[] { calls };
            foreach (JsonElement item in items)
            {
                string spec = item.GetString();
                string[] parts = spec.Split(new[] { ':' }, 3);
                if (parts.Length < 2 || !parts[0].StartsWith("@", StringComparison.Ordinal))
                {
                    Debug.LogWarning("[PrefabLoader] " + file + ": bad call " + spec);
                    continue;
                }
                GameObject target = Target(parts[0].Substring(1), root, file);
                if (target == null) continue;
                Object owner = null;
                MethodInfo method = null;
                foreach (Component c in target.m_Components)
                {
                    method = PersistentCall.FindMethod(c.GetType(), parts[1], parts.Length > 2);
                    if (method != null)
                    {
                        owner = c;
                        break;
                    }
                }
                if (method == null)
                {
                    method = PersistentCall.FindMethod(typeof(GameObject), parts[1], parts.Length > 2);
                    owner = target;
                }
                if (method == null)
                {
                    Debug.LogWarning("[PrefabLoader] " + file + ": no method " + parts[1] + " on @" + parts[0].Substring(1));
                    continue;
                }
                bool objectArgument = parts.Length > 2 && parts[2].StartsWith("@", StringComparison.Ordinal);
                ev.AddPersistentCall(new PersistentCall(owner, parts[1], parts.Length > 2 && !objectArgument ? parts[2] : null,
                    objectArgument ? Target(parts[2].Substring(1), root, file) : null));
            }
        }
    }
}
