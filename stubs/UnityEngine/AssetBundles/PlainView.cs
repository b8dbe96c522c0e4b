// Stand-in for Unity's prefab assets: working replacement that builds a plain view (README.md, "Plain views") into a dormant GameObject hierarchy, written for this headless build.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class PlainView
    {
        static Dictionary<string, Type> types;
        static GameObject holder;
        static Transform viewRoot;
        static List<System.Action> pending = new List<System.Action>();

        // Each line "path/below/root: Comp1 Comp2(field=value, ...)"; the root line is ": ...".
        // The root is returned active under a hidden inactive holder: no message reaches it, and Instantiate gives a live clone.
        public static GameObject Build(string name, string text)
        {
            if (holder == null)
            {
                holder = new GameObject("(plain view prefabs)") { hideFlags = HideFlags.HideAndDontSave };
                holder.SetActive(false);
                Object.DontDestroyOnLoad(holder);
            }
            var root = new GameObject(name);
            root.transform.SetParent(holder.transform, false);
            foreach (var raw in text.Split('\n'))
            {
                string line = raw.Trim();
                int colon = line.IndexOf(':');
                if (colon < 0 || line.StartsWith("#")) continue;
                GameObject go = root;
                foreach (var part in line.Substring(0, colon).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var t = go.transform.Find(part.Trim());
                    if (t == null) { t = new GameObject(part.Trim()).transform; t.SetParent(go.transform, false); }
                    go = t.gameObject;
                }
                foreach (var comp in Tokens(line.Substring(colon + 1), ' ')) Add(go, comp);
            }
            viewRoot = root.transform;
            foreach (var a in pending) a();
            pending.Clear();
            return root;
        }

        // Splits on sep outside parentheses and quotes.
        static List<string> Tokens(string s, char sep)
        {
            var list = new List<string>();
            int depth = 0, start = 0;
            bool quoted = false;
            for (int i = 0; i <= s.Length; i++)
            {
                if (i == s.Length || s[i] == sep && depth == 0 && !quoted)
                {
                    string tok = s.Substring(start, i - start).Trim();
                    if (tok.Length > 0) list.Add(tok);
                    start = i + 1;
                }
                else if (s[i] == '"') quoted = !quoted;
                else if (!quoted && s[i] == '(') depth++;
                else if (!quoted && s[i] == ')') depth--;
            }
            return list;
        }

        static void Add(GameObject go, string token)
        {
            int p = token.IndexOf('(');
            string typeName = p < 0 ? token : token.Substring(0, p);
            Type type = typeName == "GameObject" ? null : Resolve(typeName);
            if (type == null && typeName != "GameObject") { Debug.LogWarning("Plain view: no component type " + typeName); return; }
            object c = type == null ? go : go.GetComponent(type) ?? go.AddComponent(type);
            if (p < 0) return;
            foreach (var assign in Tokens(token.Substring(p + 1, token.LastIndexOf(')') - p - 1), ','))
            {
                int eq = assign.IndexOf('=');
                string member = assign.Substring(0, eq).Trim(), value = assign.Substring(eq + 1).Trim();
                if (value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"') value = value.Substring(1, value.Length - 2);
                pending.Add(() => Set(c, member, value));
            }
        }

        static void Set(object c, string member, string value)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = c.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(member, all | BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(c, Convert(value, f.FieldType)); return; }
                var pr = t.GetProperty(member, all | BindingFlags.DeclaredOnly);
                if (pr != null && pr.CanWrite) { pr.SetValue(c, Convert(value, pr.PropertyType)); return; }
            }
            Debug.LogWarning("Plain view: " + c.GetType().Name + " has no member " + member);
        }

        static object Convert(string value, Type t)
        {
            if (t.IsEnum) return Enum.Parse(t, value, true);
            // In-game views: "@path" an object of this view ("@" the root), "a|b" an array, "x y z" a Vector3, "(f=v; g=w)" a struct.
            if (t.IsArray)
            {
                var parts = Tokens(value, '|');
                var arr = Array.CreateInstance(t.GetElementType(), parts.Count);
                for (int i = 0; i < parts.Count; i++) arr.SetValue(Convert(parts[i], t.GetElementType()), i);
                return arr;
            }
            if (value.StartsWith("@"))
            {
                Transform tr = value.Length == 1 ? viewRoot : viewRoot.Find(value.Substring(1));
                return t == typeof(GameObject) ? (object)tr.gameObject : tr.GetComponent(t);
            }
            if (t == typeof(Vector3)) { var v = value.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray(); return new Vector3(v[0], v[1], v[2]); }
            if (value.StartsWith("("))
            {
                object o = Activator.CreateInstance(t);
                foreach (var assign in Tokens(value.Substring(1, value.Length - 2), ';'))
                    Set(o, assign.Substring(0, assign.IndexOf('=')).Trim(), assign.Substring(assign.IndexOf('=') + 1).Trim());
                return o;
            }
            return System.Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
        }

        // Simple type name -> component type: the stand-in's UnityEngine types first, then any other loaded type.
        static Type Resolve(string name)
        {
            if (types == null)
            {
                types = new Dictionary<string, Type>();
                var comps = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
                    .Where(x => typeof(Component).IsAssignableFrom(x) && !x.IsAbstract)
                    .OrderBy(x => x.Namespace != null && x.Namespace.StartsWith("UnityEngine") ? 0 : 1);
                foreach (var x in comps)
                {
                    if (!types.ContainsKey(x.Name)) types[x.Name] = x;
                    if (x.FullName != null) types[x.FullName] = x;
                }
            }
            return types.TryGetValue(name, out var r) ? r : null;
        }
    }
}
