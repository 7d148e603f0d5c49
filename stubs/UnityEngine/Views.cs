// Stand-in for the Unity 4 engine (UnityEngine): the prefab and asset files that Resources.Load
// reads in place of Unity's serialized ones.
//
// A view (NAME.prefab) is JSON: an object {"name", "active", "tag", "layer", "position", "euler",
// "scale", "components": [{"type": "ClassName", field: value, ...}], "children": [...]}. Field
// values: numbers, strings, booleans, enum names, [x, y, z] vectors and [r, g, b, a] colours,
// arrays, objects for [Serializable] classes, and references: "path" (an object of the same view,
// "" or "." being its root), "path#Type" (a component on it), "res:Name" (another asset). A sprite,
// clip, texture, material or font is its name: a blank placeholder. Behaviours take "enabled".
// "path#Type:1" is the second such component. A reference field that the view leaves empty, of
// type GameObject (a blank inactive child) or of an engine or NGUI component type (a blank active
// child holding it), is filled with a child named after the field; arrays and lists start empty.
// Fields of the game's own component types stay empty, as "None" in the inspector.
// A ScriptableObject (NAME.asset) is JSON {"type": "ClassName", field: value, ...}.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// The loader always creates a brand-new object for a named art reference (see Reference),
    /// whereas in Unity a serialized reference points to the asset itself.
    /// </summary>
    static class Views
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

        static Type FindType(string name)
        {
            Type t;
            if (s_types.TryGetValue(name, out t)) return t;
            foreach (Type candidate in typeof(Views).Assembly.GetTypes())
                if (candidate.Name == name && (candidate.Namespace == null || candidate.Namespace == "UnityEngine")) t = candidate;
            if (t == null) throw new InvalidOperationException("view names an unknown type " + name);
            return s_types[name] = t;
        }

        internal static ScriptableObject LoadAsset(string name, string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
            {
                ScriptableObject so = (ScriptableObject)Activator.CreateInstance(FindType(doc.RootElement.GetProperty("type").GetString()), true);
                so.name = name;
                new Loader(null).Fill(so, doc.RootElement);
                return so;
            }
        }

        internal static GameObject LoadView(string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
            {
                Loader loader = new Loader(null);
                GameObject root = loader.Build(doc.RootElement, null);
                loader.Root = root;
                loader.Assign();
                return root;
            }
        }

        class Loader
        {
            public GameObject Root;
            readonly List<KeyValuePair<object, JsonElement>> m_pending = new List<KeyValuePair<object, JsonElement>>();

            public Loader(GameObject root) { Root = root; }

            public GameObject Build(JsonElement e, Transform parent)
            {
                JsonElement v;
                GameObject go = new GameObject(e.TryGetProperty("name", out v) ? v.GetString() : "GameObject", false);
                if (e.TryGetProperty("active", out v)) go.m_activeSelf = v.GetBoolean();
                if (e.TryGetProperty("tag", out v)) go.tag = v.GetString();
                if (e.TryGetProperty("layer", out v)) go.layer = v.GetInt32();
                if (parent != null) go.transform.SetParent(parent, false);
                if (e.TryGetProperty("position", out v)) go.transform.localPosition = (Vector3)Value(typeof(Vector3), v);
                if (e.TryGetProperty("euler", out v)) go.transform.localEulerAngles = (Vector3)Value(typeof(Vector3), v);
                if (e.TryGetProperty("scale", out v)) go.transform.localScale = (Vector3)Value(typeof(Vector3), v);
                if (e.TryGetProperty("components", out v))
                    foreach (JsonElement c in v.EnumerateArray())
                    {
                        Type type = FindType(c.GetProperty("type").GetString());
                        Component comp = type == typeof(Transform) ? go.transform : (Component)Activator.CreateInstance(type, true);
                        if (comp != go.transform) go.Attach(comp);
                        m_pending.Add(new KeyValuePair<object, JsonElement>(comp, c));
                    }
                if (e.TryGetProperty("children", out v))
                    foreach (JsonElement child in v.EnumerateArray()) Build(child, go.transform);
                return go;
            }

            public void Assign()
            {
                foreach (KeyValuePair<object, JsonElement> p in m_pending) Fill(p.Key, p.Value);
                foreach (KeyValuePair<object, JsonElement> p in m_pending) FillBlanks((Component)p.Key, 0);
            }

            public void Fill(object target, JsonElement e)
            {
                foreach (JsonProperty p in e.EnumerateObject())
                {
                    if (p.Name == "type") continue;
                    FieldInfo f = FindField(target.GetType(), p.Name);
                    if (f != null) { f.SetValue(target, Value(f.FieldType, p.Value)); continue; }
                    PropertyInfo prop = target.GetType().GetProperty(p.Name);
                    if (prop == null || !prop.CanWrite) throw new InvalidOperationException(target.GetType().Name + " has no field " + p.Name);
                    prop.SetValue(target, Value(prop.PropertyType, p.Value));
                }
            }

            static FieldInfo FindField(Type type, string name)
            {
                for (Type t = type; t != null; t = t.BaseType)
                {
                    FieldInfo f = t.GetField(name, Fields | BindingFlags.DeclaredOnly);
                    if (f != null) return f;
                }
                return null;
            }

            // Unity never leaves a serialized reference, array or list empty in a prefab's
            // objects: arrays and lists start empty, [Serializable] classes new, and, as this
            // stand-in's generic fill, objects get a blank inactive child.
            void FillBlanks(object target, int depth)
            {
                Component owner = target as Component;
                for (Type t = target.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(Fields | BindingFlags.DeclaredOnly))
                    {
                        // Empty GameObject and component fields are handled differently from
                        // Unity, where an unassigned field in a prefab stays null. Here, within
                        // three levels of nesting, such a field is filled with a new child of the
                        // owner named after the field. Beyond that depth it stays null.
                        if (!Engine.IsSerialized(f) || f.GetValue(target) != null || f.FieldType == typeof(string)) continue;
                        Type ft = f.FieldType;
                        if (ft.IsArray) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                        else if (ft.IsGenericType) f.SetValue(target, Activator.CreateInstance(ft));
                        else if (ft == typeof(GameObject) && owner != null && depth < 3) f.SetValue(target, Blank(owner, f.Name, null));
                        else if (Fillable(ft) && owner != null && depth < 3)
                        {
                            Component c = Blank(owner, f.Name, ft).GetComponent(ft);
                            f.SetValue(target, c);
                            FillBlanks(c, depth + 1);
                        }
                        else if (IsArt(ft))
                            f.SetValue(target, Placeholder(ft, f.Name));
                        else if (!typeof(Object).IsAssignableFrom(ft) && ft.IsClass && !ft.IsAbstract && ft.GetConstructor(Type.EmptyTypes) != null)
                            f.SetValue(target, Activator.CreateInstance(ft));
                    }
            }

            static readonly Type[] s_fillable = { typeof(UIRect), typeof(UIButtonColor), typeof(UIToggle), typeof(UIScrollView),
                typeof(UIGrid), typeof(UIProgressBar), typeof(UIRoot), typeof(UISpriteAnimation), typeof(UITweener), typeof(SpringPosition) };

            static bool Fillable(Type t)
            {
                if (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract) return false;
                if (!typeof(MonoBehaviour).IsAssignableFrom(t)) return true;
                foreach (Type f in s_fillable)
                    if (f.IsAssignableFrom(t)) return true;
                return false;
            }

            static GameObject Blank(Component owner, string name, Type component)
            {
                GameObject go = new GameObject(name, false);
                go.m_activeSelf = component != null;
                go.layer = owner.gameObject.layer;
                go.transform.SetParent(owner.transform, false);
                if (component != null && component != typeof(Transform)) go.Attach((Component)Activator.CreateInstance(component, true));
                return go;
            }

            // Sprites, clips, textures, materials, fonts: assets that stand for art, made blank.
            static bool IsArt(Type t)
            {
                return typeof(Object).IsAssignableFrom(t) && t != typeof(Object) && t != typeof(GameObject) && !t.IsAbstract
                       && !typeof(Component).IsAssignableFrom(t) && !typeof(ScriptableObject).IsAssignableFrom(t);
            }

            static Object Placeholder(Type type, string name)
            {
                Object o = (Object)Activator.CreateInstance(type, true);
                o.name = name;
                return o;
            }

            object Value(Type type, JsonElement v)
            {
                if (v.ValueKind == JsonValueKind.Null) return null;
                if (type == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
                if (type == typeof(bool)) return v.GetBoolean();
                if (type.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString()) : Enum.ToObject(type, v.GetInt64());
                if (type.IsPrimitive) return Convert.ChangeType(v.GetDouble(), type, CultureInfo.InvariantCulture);
                if (type == typeof(Vector3) || type == typeof(Vector2) || type == typeof(Color) || type == typeof(Rect))
                {
                    List<float> n = new List<float>();
                    foreach (JsonElement x in v.EnumerateArray()) n.Add(x.GetSingle());
                    while (n.Count < 4) n.Add(type == typeof(Color) ? 1f : 0f);
                    if (type == typeof(Vector3)) return new Vector3(n[0], n[1], n[2]);
                    if (type == typeof(Vector2)) return new Vector2(n[0], n[1]);
                    if (type == typeof(Rect)) return new Rect(n[0], n[1], n[2], n[3]);
                    return new Color(n[0], n[1], n[2], n[3]);
                }
                if (type.IsArray)
                {
                    List<object> items = new List<object>();
                    foreach (JsonElement x in v.EnumerateArray()) items.Add(Value(type.GetElementType(), x));
                    Array a = Array.CreateInstance(type.GetElementType(), items.Count);
                    for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                    return a;
                }
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    IList list = (IList)Activator.CreateInstance(type);
                    foreach (JsonElement x in v.EnumerateArray()) list.Add(Value(type.GetGenericArguments()[0], x));
                    return list;
                }
                if (typeof(Object).IsAssignableFrom(type)) return Reference(type, v.GetString());
                object obj = Engine.New(type);
                Fill(obj, v);
                return obj;
            }

            Object Reference(Type type, string r)
            {
                if (r.StartsWith("res:"))
                {
                    Object asset = Resources.Load(r.Substring(4));
                    return asset is GameObject && typeof(Component).IsAssignableFrom(type) ? ((GameObject)asset).GetComponent(type) : asset;
                }
                // A named sprite, clip, texture, material or font loads no asset, unlike Unity's
                // serialized reference to the real one. It yields a new blank object that carries
                // only the name, and a different one on each reference.
                if (IsArt(type)) return Placeholder(type, r);
                string path = r, typeName = null;
                int hash = r.IndexOf('#'), nth = 0;
                if (hash >= 0) { path = r.Substring(0, hash); typeName = r.Substring(hash + 1); }
                if (typeName != null && typeName.Contains(":"))
                {
                    nth = int.Parse(typeName.Substring(typeName.IndexOf(':') + 1));
                    typeName = typeName.Substring(0, typeName.IndexOf(':'));
                }
                Transform t = path == "" || path == "." ? Root.transform : Root.transform.Find(path);
                if (t == null) throw new InvalidOperationException("view " + Root.name + " has no object " + path);
                Type want = typeName != null ? FindType(typeName) : type == typeof(Object) ? typeof(GameObject) : type;
                if (want == typeof(GameObject)) return t.gameObject;
                Component c = null;
                foreach (Component each in t.gameObject.m_components)
                    if (want.IsInstanceOfType(each) && nth-- == 0) { c = each; break; }
                if (c == null) throw new InvalidOperationException("view object " + path + " has no " + want.Name);
                return c;
            }
        }
    }
}
