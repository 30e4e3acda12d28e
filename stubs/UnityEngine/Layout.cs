// Stand-in of the game engine (UnityEngine) for running the scripts without the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    /// <summary>Reads a layout file (Scenes/*.scene, Resources/**/*.prefab) into GameObjects that are not live yet.
    /// One object a line, two spaces of indent per child level, '#' comment lines:
    ///   Name [pos=x,y,z rot=x,y,z scale=x,y,z layer=N tag=T active=false] [: Type Type(member=value, ...) ...]
    /// Values: numbers (x,y[,z[,w]] tuples by the member's type), true/false, null, "text", Enum member,
    /// @Resources/Path (asset), &amp;Root/Child (object in this file), [a, b] (array/List), {member=value} (new instance).
    /// A name, @ or &amp; path with spaces is written in quotes: "Ingame Menu", @"Resources/Menus/Ingame Menu".</summary>
    internal static class Layout
    {
        abstract class Value { }
        sealed class Numbers : Value { public List<double> items = new List<double>(); }
        sealed class Literal : Value { public object value; }                // bool, null or string
        sealed class Identifier : Value { public string name; }
        sealed class AssetPath : Value { public string path; }
        sealed class ObjectPath : Value { public string path; }
        sealed class ListValue : Value { public List<Value> items = new List<Value>(); }
        sealed class MemberList : Value { public List<(string name, Value value)> members = new List<(string, Value)>(); }

        sealed class Node
        {
            public string name;
            public int line;
            public readonly List<(string key, Value value)> settings = new List<(string, Value)>();
            public readonly List<(string type, MemberList members)> components = new List<(string, MemberList)>();
            public readonly List<Node> children = new List<Node>();
            public GameObject go;
        }

        /// <summary>The root objects of the file, with their children, components and member values set.</summary>
        internal static List<GameObject> Load(string file)
        {
            List<Node> roots = Parse(file);
            var built = new List<(Node node, Component component, MemberList members)>();
            foreach (Node root in roots) Build(root, null, file, built);
            foreach (var (node, component, members) in built)
                foreach (var (name, value) in members.members)
                    Try(file, node.line, () => SetMember(component, name, value, roots, file));
            return roots.ConvertAll(n => n.go);
        }

        static void Try(string file, int line, Action action)
        {
            try { action(); }
            catch (Exception e) when (!(e is FormatException)) { throw new FormatException(file + ":" + line + ": " + e.Message, e); }
        }

        // Building the objects

        static void Build(Node node, Transform parent, string file, List<(Node, Component, MemberList)> built)
        {
            GameObject go = GameObject.CreateDetached(node.name);
            node.go = go;
            go.transform.SetParentRaw(parent);
            foreach (var (key, value) in node.settings)
                Try(file, node.line, () =>
                {
                    switch (key)
                    {
                        case "pos": go.transform.localPosition = (Vector3)Convert(value, typeof(Vector3), null, file); break;
                        case "rot": go.transform.localRotation = (Quaternion)Convert(value, typeof(Quaternion), null, file); break;
                        case "scale": go.transform.localScale = (Vector3)Convert(value, typeof(Vector3), null, file); break;
                        case "layer": go.layer = (int)Convert(value, typeof(int), null, file); break;
                        case "tag": go.tag = value is Identifier id ? id.name : (string)Convert(value, typeof(string), null, file); break;
                        case "active": go.SetActive((bool)Convert(value, typeof(bool), null, file)); break;
                        default: throw new FormatException("unknown setting " + key);
                    }
                });
            foreach (var (typeName, members) in node.components)
            {
                Type type = FindComponentType(typeName);
                if (type == null) throw new FormatException(file + ":" + node.line + ": no component type " + typeName);
                Component component = type == typeof(Transform) ? go.transform : go.AddComponentInternal(type);
                built.Add((node, component, members));
            }
            foreach (Component c in go.components.ToArray()) go.AddRequiredComponents(c.GetType());
            foreach (Node child in node.children) Build(child, go.transform, file, built);
        }

        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        /// <summary>An engine type first, then a script type in the global namespace of any loaded assembly.</summary>
        static Type FindComponentType(string name)
        {
            if (types.TryGetValue(name, out Type found)) return found;
            found = typeof(Object).Assembly.GetType("UnityEngine." + name);
            if (found == null)
            {
                try
                {
                    // The scripts and the libraries they use (Plugins) may not be loaded yet.
                    foreach (AssemblyName reference in Assembly.Load("Assembly-CSharp").GetReferencedAssemblies()) Assembly.Load(reference);
                }
                catch (IOException) { }
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    found = assembly.GetType(name);
                    if (found != null) break;
                }
            }
            if (found != null && !typeof(Component).IsAssignableFrom(found)) found = null;
            types[name] = found;
            return found;
        }

        // Member values

        static void SetMember(object target, string name, Value value, List<Node> roots, string file)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, flags);
                if (field != null)
                {
                    field.SetValue(target, Convert(value, field.FieldType, roots, file));
                    return;
                }
                PropertyInfo property = t.GetProperty(name, flags);
                if (property != null && property.GetSetMethod(true) != null)
                {
                    property.SetValue(target, Convert(value, property.PropertyType, roots, file));
                    return;
                }
            }
            throw new FormatException(target.GetType().Name + " has no settable member " + name);
        }

        static object Convert(Value value, Type type, List<Node> roots, string file)
        {
            switch (value)
            {
                case Literal literal:
                    if (literal.value == null || type.IsInstanceOfType(literal.value)) return literal.value;
                    break;
                case Identifier id:
                    if (type.IsEnum) return Enum.Parse(type, id.name);
                    break;
                case Numbers numbers:
                    object converted = ConvertNumbers(numbers.items, type);
                    if (converted != null) return converted;
                    break;
                case AssetPath asset:
                    string path = asset.path.StartsWith("Resources/") ? asset.path.Substring("Resources/".Length) : asset.path;
                    Object loaded = Resources.Load(path);
                    if (loaded == null) throw new FormatException("no asset Resources/" + path);
                    return Fit(loaded, type);
                case ObjectPath objectPath:
                    return Fit(FindNode(roots, objectPath.path).go, type);
                case ListValue list:
                    Type element = type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
                    if (element == null) break;
                    Array array = Array.CreateInstance(element, list.items.Count);
                    for (int i = 0; i < list.items.Count; i++) array.SetValue(Convert(list.items[i], element, roots, file), i);
                    if (type.IsArray) return array;
                    var result = (IList)Activator.CreateInstance(type);
                    foreach (object item in array) result.Add(item);
                    return result;
                case MemberList members:
                    object instance = Activator.CreateInstance(type, true);
                    foreach (var (name, memberValue) in members.members) SetMember(instance, name, memberValue, roots, file);
                    return instance;
            }
            throw new FormatException("cannot make a " + type.Name + " of " + Describe(value));
        }

        static string Describe(Value value)
        {
            switch (value)
            {
                case Numbers n: return string.Join(",", n.items);
                case Literal l: return l.value == null ? "null" : l.value.ToString();
                case Identifier id: return id.name;
                default: return value.GetType().Name;
            }
        }

        static object Fit(Object obj, Type type)
        {
            if (type.IsInstanceOfType(obj)) return obj;
            if (obj is GameObject go && (type.IsInterface || typeof(Component).IsAssignableFrom(type)))
            {
                Component c = go.GetComponent(type);
                if (c == null) throw new FormatException(go.name + " has no " + type.Name);
                return c;
            }
            if (obj is Component component && type == typeof(GameObject)) return component.gameObject;
            throw new FormatException(obj.name + " is no " + type.Name);
        }

        static Node FindNode(List<Node> roots, string path)
        {
            List<Node> level = roots;
            Node found = null;
            foreach (string part in path.Split('/'))
            {
                found = level.Find(n => n.name == part);
                if (found == null) throw new FormatException("no object &" + path + " in this file");
                level = found.children;
            }
            return found;
        }

        static object ConvertNumbers(List<double> n, Type type)
        {
            float F(int i) { return (float)n[i]; }
            if (n.Count == 1)
            {
                if (type == typeof(float)) return F(0);
                if (type == typeof(double)) return n[0];
                if (type == typeof(int) || type == typeof(long) || type == typeof(short) || type == typeof(byte) || type == typeof(uint))
                    return System.Convert.ChangeType(n[0], type, CultureInfo.InvariantCulture);
                if (type.IsEnum) return Enum.ToObject(type, (long)n[0]);
                MethodInfo implicitInt = type.GetMethod("op_Implicit", new[] { typeof(int) });
                if (implicitInt != null && implicitInt.ReturnType == type) return implicitInt.Invoke(null, new object[] { (int)n[0] });
                MethodInfo implicitFloat = type.GetMethod("op_Implicit", new[] { typeof(float) });
                if (implicitFloat != null && implicitFloat.ReturnType == type) return implicitFloat.Invoke(null, new object[] { F(0) });
                return null;
            }
            if (type == typeof(Vector2) && n.Count == 2) return new Vector2(F(0), F(1));
            if (type == typeof(Vector3) && n.Count == 3) return new Vector3(F(0), F(1), F(2));
            if (type == typeof(Vector3) && n.Count == 2) return new Vector3(F(0), F(1), 0f);
            if (type == typeof(Color) && n.Count == 3) return new Color(F(0), F(1), F(2));
            if (type == typeof(Color) && n.Count == 4) return new Color(F(0), F(1), F(2), F(3));
            if (type == typeof(Quaternion) && n.Count == 3) return Quaternion.Euler(F(0), F(1), F(2));
            if (type == typeof(Quaternion) && n.Count == 4) return new Quaternion(F(0), F(1), F(2), F(3));
            if (type == typeof(Rect) && n.Count == 4) return new Rect(F(0), F(1), F(2), F(3));
            return null;
        }

        // Parsing

        static List<Node> Parse(string file)
        {
            var roots = new List<Node>();
            var open = new List<Node>();     // the last node of each indent level
            string[] lines = File.ReadAllLines(file);
            for (int number = 1; number <= lines.Length; number++)
            {
                string line = lines[number - 1].TrimEnd();
                string trimmed = line.TrimStart(' ');
                if (trimmed.Length == 0 || trimmed.StartsWith("#")) continue;
                int indent = line.Length - trimmed.Length;
                string where = file + ":" + number + ": ";
                if (indent % 2 != 0 || indent / 2 > open.Count || trimmed.StartsWith("\t"))
                    throw new FormatException(where + "indent must be two spaces per child level");
                var parser = new Parser(line, indent, where);
                Node node = parser.ParseObject();
                node.line = number;
                int level = indent / 2;
                open.RemoveRange(level, open.Count - level);
                if (level == 0) roots.Add(node); else open[level - 1].children.Add(node);
                open.Add(node);
            }
            return roots;
        }

        sealed class Parser
        {
            readonly string s, where;
            int i;

            public Parser(string text, int start, string where) { s = text; i = start; this.where = where; }

            FormatException Error(string message) { return new FormatException(where + message + " at column " + (i + 1)); }
            bool AtEnd { get { return i >= s.Length; } }
            char Peek { get { return i < s.Length ? s[i] : '\0'; } }
            void SkipSpace() { while (i < s.Length && (s[i] == ' ' || s[i] == '\t')) i++; }
            void SkipSeparators() { while (i < s.Length && (s[i] == ' ' || s[i] == '\t' || s[i] == ',')) i++; }

            void Expect(char c)
            {
                SkipSpace();
                if (Peek != c) throw Error("expected '" + c + "'");
                i++;
            }

            public Node ParseObject()
            {
                var node = new Node { name = Peek == '"' ? ParseString() : ReadUntilSpace() };
                while (true)
                {
                    SkipSpace();
                    if (AtEnd) return node;
                    if (Peek == ':') { i++; break; }
                    string key = ParseIdentifier();
                    Expect('=');
                    SkipSpace();
                    node.settings.Add((key, ParseValue()));
                }
                while (true)
                {
                    SkipSpace();
                    if (AtEnd) return node;
                    string type = ParseIdentifier();
                    var members = new MemberList();
                    if (Peek == '(') { i++; ParseMembers(members, ')'); }
                    node.components.Add((type, members));
                }
            }

            void ParseMembers(MemberList into, char close)
            {
                while (true)
                {
                    SkipSeparators();
                    if (AtEnd) throw Error("expected '" + close + "'");
                    if (Peek == close) { i++; return; }
                    string name = ParseIdentifier();
                    Expect('=');
                    SkipSpace();
                    into.members.Add((name, ParseValue()));
                }
            }

            Value ParseValue()
            {
                char c = Peek;
                if (c == '"') return new Literal { value = ParseString() };
                if (c == '@') { i++; return new AssetPath { path = Peek == '"' ? ParseString() : ReadPath() }; }
                if (c == '&') { i++; return new ObjectPath { path = Peek == '"' ? ParseString() : ReadPath() }; }
                if (c == '[')
                {
                    i++;
                    var list = new ListValue();
                    while (true)
                    {
                        SkipSeparators();
                        if (AtEnd) throw Error("expected ']'");
                        if (Peek == ']') { i++; return list; }
                        list.items.Add(ParseValue());
                    }
                }
                if (c == '{')
                {
                    i++;
                    var members = new MemberList();
                    ParseMembers(members, '}');
                    return members;
                }
                if (IsNumberStart(c))
                {
                    var numbers = new Numbers();
                    numbers.items.Add(ParseNumber());
                    while (Peek == ',' && i + 1 < s.Length && IsNumberStart(s[i + 1]))
                    {
                        i++;
                        numbers.items.Add(ParseNumber());
                    }
                    return numbers;
                }
                string word = ParseIdentifier();
                if (word == "true") return new Literal { value = true };
                if (word == "false") return new Literal { value = false };
                if (word == "null") return new Literal { value = null };
                return new Identifier { name = word };
            }

            static bool IsNumberStart(char c) { return char.IsDigit(c) || c == '-' || c == '+' || c == '.'; }

            double ParseNumber()
            {
                int start = i;
                if (Peek == '-' || Peek == '+') i++;
                while (i < s.Length && (char.IsDigit(s[i]) || s[i] == '.' || s[i] == 'e' || s[i] == 'E' ||
                       ((s[i] == '-' || s[i] == '+') && (s[i - 1] == 'e' || s[i - 1] == 'E')))) i++;
                if (double.TryParse(s.Substring(start, i - start), NumberStyles.Float, CultureInfo.InvariantCulture, out double value)) return value;
                throw Error("bad number '" + s.Substring(start, i - start) + "'");
            }

            string ParseIdentifier()
            {
                int start = i;
                while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '.')) i++;
                if (i == start) throw Error("expected a name");
                return s.Substring(start, i - start);
            }

            string ReadUntilSpace()
            {
                int start = i;
                while (i < s.Length && s[i] != ' ' && s[i] != '\t') i++;
                return s.Substring(start, i - start);
            }

            string ReadPath()
            {
                int start = i;
                while (i < s.Length && " \t,)]}".IndexOf(s[i]) < 0) i++;
                if (i == start) throw Error("expected a path");
                return s.Substring(start, i - start);
            }

            string ParseString()
            {
                i++;
                var text = new StringBuilder();
                while (true)
                {
                    if (AtEnd) throw Error("unterminated string");
                    char c = s[i++];
                    if (c == '"') return text.ToString();
                    if (c == '\\' && i < s.Length)
                    {
                        char e = s[i++];
                        text.Append(e == 'n' ? '\n' : e);
                    }
                    else text.Append(c);
                }
            }
        }
    }
}
