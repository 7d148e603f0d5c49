/*
 * Shared static helpers with no state of their own: logging, a network check, a server clock taken
 * from response headers, reparenting and name lookups on transforms, chance rolls, and a save
 * format built on reflection. toString collects an object's own fields into a dictionary and
 * writes it with toMiniJson; fromString parses with fromMiniJson, which yields Dictionary, List,
 * long, double, bool, string or null, and fromJsonValue converts each value back to its field's
 * type. writeJson and readJson recurse through nested objects and arrays.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

/// <summary>
/// General helpers: logging, the network check, object lookups by name, chance rolls, and the
/// save text and JSON used by PlayerData, the ad settings and the analytics log.
/// </summary>
public static class Common
{
    public static void sysPrint(object msg)
    {
        Debug.Log(msg);
    }

    public static bool hasInternet()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    /// <summary>
    /// The time in a finished request's Date header; false when the request failed or the header
    /// is missing or unreadable (it is read in the invariant culture, whatever the device's).
    /// </summary>
    public static bool tryGetServerTime(WWW www, out DateTime time)
    {
        string dateStr;
        // The out value must be set on every path; when the request failed or the header is absent
        // it stays MinValue.
        time = DateTime.MinValue;
        return www.error == null && www.responseHeaders.TryGetValue("DATE", out dateStr) &&
            DateTime.TryParse(dateStr, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out time);
    }

    /// <summary>
    /// mm:ss, e.g. 125.4 seconds gives "02:05".
    /// </summary>
    public static string TimeStr(float seconds)
    {
        // Negative input clamps to zero, giving "00:00"; minutes are not capped, so 3600 seconds
        // gives "60:00".
        int total = Mathf.FloorToInt(Math.Max(0f, seconds));
        return string.Format("{0:00}:{1:00}", total / 60, total % 60);
    }

    /// <summary>
    /// Moves child under parent keeping its local offset, scale and rotation; resetPos and resetRot
    /// put the local position and rotation back to zero.
    /// </summary>
    public static void changGOParent(GameObject child, GameObject parent, bool resetPos = true, bool resetRot = true)
    {
        Transform trans = child.transform;
        Vector3 pos = trans.localPosition;
        Vector3 rot = trans.localEulerAngles;
        Vector3 scale = trans.localScale;
        // Setting parent keeps the world placement and so changes the local values; the ones saved
        // above are written back after it. A null parent moves the child to the scene root.
        trans.parent = parent == null ? null : parent.transform;
        trans.localPosition = resetPos ? Vector3.zero : pos;
        trans.localEulerAngles = resetRot ? Vector3.zero : rot;
        trans.localScale = scale;
    }

    public static void changeLayersRecursively(Transform trans, int layer)
    {
        trans.gameObject.layer = layer;
        foreach (Transform child in trans)
        {
            changeLayersRecursively(child, layer);
        }
    }

    public static bool compareFloat(float a, float b, float delta = 0.0001f)
    {
        return Mathf.Abs(a - b) <= delta;
    }

    public static bool compareVector3(Vector3 a, Vector3 b, float delta)
    {
        // Squared distance against squared delta avoids a square root: a delta of 0.1 accepts a
        // sqrMagnitude up to 0.01.
        return (a - b).sqrMagnitude <= delta * delta;
    }

    /// <summary>
    /// A direct child with this name, or null.
    /// </summary>
    public static GameObject find(GameObject root, string name)
    {
        // Enumerating a Transform yields its direct children, inactive ones included, in sibling
        // order.
        foreach (Transform child in root.transform)
        {
            if (child.name == name)
            {
                return child.gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// The first object below root, active or not, whose name contains this text ("head" finds
    /// "armor_head(Clone)"), or null.
    /// </summary>
    public static GameObject deepFind(GameObject root, string name)
    {
        return deepFind(root, name, false);
    }

    /// <summary>
    /// As deepFind, with the whole name matching.
    /// </summary>
    public static GameObject deepFindS(GameObject root, string name)
    {
        return deepFind(root, name, true);
    }

    private static GameObject deepFind(GameObject root, string name, bool same)
    {
        // Pre-order: each child is tested before its own subtree and before later siblings, so the
        // first match in tree order wins. The root itself is never tested, and Contains is
        // case-sensitive.
        foreach (Transform child in root.transform)
        {
            if (same ? child.name == name : child.name.Contains(name))
            {
                return child.gameObject;
            }
            GameObject found = deepFind(child.gameObject, name, same);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    public static void setActiveRecursively(GameObject go, bool active)
    {
        // Each descendant's own flag is set too, so after a false, activating only go leaves its
        // children hidden.
        go.SetActive(active);
        foreach (Transform child in go.transform)
        {
            setActiveRecursively(child.gameObject, active);
        }
    }

    public static void setChildActive(GameObject parent, string childName, bool active)
    {
        // Matching is by partial name anywhere below parent, so only the first object whose name
        // contains childName changes.
        GameObject child = deepFind(parent, childName);
        if (child != null)
        {
            child.SetActive(active);
        }
    }

    /// <summary>
    /// Shows the direct child with this name and hides its siblings.
    /// </summary>
    public static void setChildInaciveButThis(GameObject parent, string childName)
    {
        // Direct children only; when none has that name, all of them are hidden.
        foreach (Transform child in parent.transform)
        {
            child.gameObject.SetActive(child.name == childName);
        }
    }

    public static void setInaciveButThis(GameObject[] objs, string name)
    {
        foreach (GameObject go in objs)
        {
            go.SetActive(go.name == name);
        }
    }

    /// <summary>
    /// True with the chance n out of outOf.
    /// </summary>
    public static bool random(int n, int outOf)
    {
        // The integer Range excludes outOf, giving 0 to outOf - 1: random(1, 4) is true only on a
        // roll of 0. An n of outOf or more is always true, an n of 0 or less never.
        return UnityEngine.Random.Range(0, outOf) < n;
    }

    /// <summary>
    /// A random index, each drawn in proportion to its weight; {100, 0, 0} always gives 0.
    /// </summary>
    public static int randomGroup(float[] weights)
    {
        float total = 0;
        foreach (float w in weights)
        {
            total += w;
        }
        // The float Range can return total itself; then no weight catches the roll and the loop
        // falls through to the return below.
        float roll = UnityEngine.Random.Range(0f, total);
        int last = 0;
        for (int i = 0; i < weights.Length; i++)
        {
            // Zero and negative weights are skipped, so they can never be drawn or become the
            // fallback.
            if (weights[i] <= 0)
            {
                continue;
            }
            last = i;
            if (roll < weights[i])
            {
                return i;
            }
            roll -= weights[i];
        }
        // The last index with a positive weight; with weights {1, 2, 0} and a roll of exactly 3
        // this is 1. When every weight is zero or less the result is 0.
        return last;
    }

    // The save text holds every instance field that the object's own classes declare, backing
    // fields of auto-properties included, as a JSON object keyed by field name.
    static IEnumerable<FieldInfo> savedFields(object obj)
    {
        // The walk runs from the object's class up its base chain and stops at the first class in
        // the UnityEngine namespace or a generic one, so fields from there upward are never saved.
        for (Type t = obj.GetType(); t != null && t.Namespace != "UnityEngine" && !t.IsGenericType; t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Delegate fields, such as event callbacks, are left out of both writing and
                // reading.
                if (!typeof(Delegate).IsAssignableFrom(f.FieldType))
                {
                    yield return f;
                }
            }
        }
    }

    public static string toString(object obj)
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        foreach (FieldInfo f in savedFields(obj))
        {
            object value = f.GetValue(obj);
            // DateTime is stored as round-trip text and read back with RoundtripKind, so its Kind
            // survives.
            if (value is DateTime)
            {
                value = ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
            }
            else if (value != null && f.FieldType.IsEnum)
            {
                // Enums are stored as their numeric value, so renaming a member keeps old saves
                // readable.
                value = Convert.ToInt64(value);
            }
            // Fields are keyed by name alone; when a base class declares a field with a name
            // already seen lower in the chain, the base one's value overwrites the entry.
            dict[f.Name] = value;
        }
        return toMiniJson(dict);
    }

    /// <summary>
    /// Reads back what toString wrote; an empty text changes nothing.
    /// </summary>
    public static void fromString(object obj, string data)
    {
        // Text that is not a JSON object, empty or null leaves every field as it was.
        IDictionary dict = string.IsNullOrEmpty(data) ? null : fromMiniJson(data) as IDictionary;
        if (dict == null)
        {
            return;
        }
        foreach (FieldInfo f in savedFields(obj))
        {
            if (dict.Contains(f.Name))
            {
                // Only keys present in the text are applied; fields it lacks keep their current
                // values.
                f.SetValue(obj, fromJsonValue(dict[f.Name], f.FieldType));
            }
        }
    }

    static object fromJsonValue(object value, Type type)
    {
        if (value == null)
        {
            return null;
        }
        if (type == typeof(DateTime))
        {
            return DateTime.Parse((string)value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }
        if (type.IsEnum)
        {
            // The JSON reader gives numbers as long or double; Convert.ToInt64 accepts either.
            return Enum.ToObject(type, Convert.ToInt64(value));
        }
        if (type.IsArray)
        {
            // Arrays are rebuilt with the field's element type, each element converted by the same
            // rules.
            IList list = (IList)value;
            Array array = Array.CreateInstance(type.GetElementType(), list.Count);
            for (int i = 0; i < list.Count; i++)
            {
                array.SetValue(fromJsonValue(list[i], type.GetElementType()), i);
            }
            return array;
        }
        // Numbers and text are converted to the field's type, e.g. a long 3 read for an int field
        // gives 3, a double for a float field gives that float.
        return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }

    public static string toMiniJson(object obj)
    {
        StringBuilder sb = new StringBuilder();
        writeJson(sb, obj);
        return sb.ToString();
    }

    static void writeJson(StringBuilder sb, object obj)
    {
        if (obj == null)
        {
            sb.Append("null");
        }
        else if (obj is string)
        {
            // Strings are tested before IEnumerable, since a string is also an enumerable of
            // chars.
            sb.Append('"');
            foreach (char c in (string)obj)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ')
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            sb.Append('"');
        }
        else if (obj is bool)
        {
            sb.Append((bool)obj ? "true" : "false");
        }
        else if (obj is IDictionary)
        {
            IDictionary dict = (IDictionary)obj;
            sb.Append('{');
            bool first = true;
            // Dictionaries come before the IEnumerable test so they are written as objects, not as
            // lists of pairs; keys are written as strings via ToString.
            foreach (object key in dict.Keys)
            {
                if (!first)
                {
                    sb.Append(',');
                }
                first = false;
                writeJson(sb, key.ToString());
                sb.Append(':');
                writeJson(sb, dict[key]);
            }
            sb.Append('}');
        }
        else if (obj is IEnumerable)
        {
            sb.Append('[');
            bool first = true;
            foreach (object item in (IEnumerable)obj)
            {
                if (!first)
                {
                    sb.Append(',');
                }
                first = false;
                writeJson(sb, item);
            }
            sb.Append(']');
        }
        else if (obj is float)
        {
            // A float widened to double and written with "R" reads back as a double that converts
            // to the same float.
            sb.Append(((double)(float)obj).ToString("R", CultureInfo.InvariantCulture));
        }
        else if (obj is IConvertible && !(obj is char) && Type.GetTypeCode(obj.GetType()) >= TypeCode.SByte)
        {
            // Number types are written in the invariant culture, so a decimal point is never a
            // comma; char fails the test and is written through the string branch below.
            sb.Append(((IConvertible)obj).ToString(CultureInfo.InvariantCulture));
        }
        else
        {
            // Anything else is written as a quoted string of its ToString.
            writeJson(sb, obj.ToString());
        }
    }

    /// <summary>
    /// Objects become Dictionary&lt;string, object&gt;, arrays List&lt;object&gt;, whole numbers long and
    /// other numbers double; text that is not JSON gives null.
    /// </summary>
    public static object fromMiniJson(string json)
    {
        if (json == null)
        {
            return null;
        }
        int pos = 0;
        try
        {
            object value = readJson(json, ref pos);
            skipSpace(json, ref pos);
            // Only whitespace may follow the value: "1 2" reads 1, leaves pos on the 2, and gives
            // null.
            return pos == json.Length ? value : null;
        }
        catch (FormatException)
        {
            // Every syntax error throws FormatException inside readJson and surfaces here as null.
            return null;
        }
    }

    static void skipSpace(string s, ref int pos)
    {
        while (pos < s.Length && char.IsWhiteSpace(s[pos]))
        {
            pos++;
        }
    }

    static object readJson(string s, ref int pos)
    {
        skipSpace(s, ref pos);
        if (pos >= s.Length)
        {
            throw new FormatException();
        }
        char c = s[pos];
        if (c == '{')
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            pos++;
            skipSpace(s, ref pos);
            if (pos < s.Length && s[pos] == '}')
            {
                pos++;
                return dict;
            }
            while (true)
            {
                skipSpace(s, ref pos);
                // A key must parse as a string; {1:2} gives a non-string, so key is null and the
                // text is rejected.
                string key = readJson(s, ref pos) as string;
                skipSpace(s, ref pos);
                if (key == null || pos >= s.Length || s[pos] != ':')
                {
                    throw new FormatException();
                }
                pos++;
                // A repeated key keeps the value read last.
                dict[key] = readJson(s, ref pos);
                skipSpace(s, ref pos);
                if (pos < s.Length && s[pos] == ',')
                {
                    pos++;
                    continue;
                }
                if (pos < s.Length && s[pos] == '}')
                {
                    pos++;
                    return dict;
                }
                // A trailing comma such as {"a":1,} or [1,] fails here or below: the next read
                // meets '}' or ']', reads an empty word, and double.Parse of it throws
                // FormatException.
                throw new FormatException();
            }
        }
        if (c == '[')
        {
            List<object> list = new List<object>();
            pos++;
            skipSpace(s, ref pos);
            if (pos < s.Length && s[pos] == ']')
            {
                pos++;
                return list;
            }
            while (true)
            {
                list.Add(readJson(s, ref pos));
                skipSpace(s, ref pos);
                if (pos < s.Length && s[pos] == ',')
                {
                    pos++;
                    continue;
                }
                if (pos < s.Length && s[pos] == ']')
                {
                    pos++;
                    return list;
                }
                throw new FormatException();
            }
        }
        if (c == '"')
        {
            StringBuilder sb = new StringBuilder();
            pos++;
            while (pos < s.Length && s[pos] != '"')
            {
                char ch = s[pos++];
                if (ch != '\\')
                {
                    sb.Append(ch);
                    continue;
                }
                if (pos >= s.Length)
                {
                    throw new FormatException();
                }
                char esc = s[pos++];
                switch (esc)
                {
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u':
                        if (pos + 4 > s.Length)
                        {
                            throw new FormatException();
                        }
                        // Four hex digits give one UTF-16 unit; bad digits make int.Parse throw
                        // FormatException.
                        sb.Append((char)int.Parse(s.Substring(pos, 4), NumberStyles.HexNumber));
                        pos += 4;
                        break;
                    // Any other escaped character stands for itself, so \" gives a quote and \/ a
                    // slash.
                    default: sb.Append(esc); break;
                }
            }
            // Reaching the end without a closing quote is an error.
            if (pos >= s.Length)
            {
                throw new FormatException();
            }
            pos++;
            return sb.ToString();
        }
        int start = pos;
        // A bare word runs up to the next structural character, whitespace or quote.
        while (pos < s.Length && "{}[],: \t\r\n\"".IndexOf(s[pos]) < 0)
        {
            pos++;
        }
        string word = s.Substring(start, pos - start);
        if (word == "true")
        {
            return true;
        }
        if (word == "false")
        {
            return false;
        }
        if (word == "null")
        {
            return null;
        }
        long l;
        // Whole numbers come back as long; "3" gives 3L, while "2.5" and "1e3" fail here and
        // become the doubles 2.5 and 1000.
        if (long.TryParse(word, NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
        {
            return l;
        }
        return double.Parse(word, NumberStyles.Float, CultureInfo.InvariantCulture);
    }
}
