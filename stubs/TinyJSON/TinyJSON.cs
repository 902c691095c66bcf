// Replacement for the TinyJSON library: the members this game calls, written from its callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace TinyJSON
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class Include : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class Exclude : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class TypeHint : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class AfterDecode : Attribute
    {
    }

    public static class JSON
    {
        internal const string TypeHintKey = "@type";
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>
        /// Writes objects with a type hint first, then their public fields and the non-public
        /// fields marked Include, leaving out fields marked Exclude.
        /// </summary>
        public static string Dump(object data)
        {
            StringBuilder sb = new StringBuilder();
            Encode(data, sb);
            return sb.ToString();
        }

        public static Variant Load(string json)
        {
            return new Variant(new Parser(json).ParseDocument());
        }

        /// <summary>
        /// Only fields are written and read here, so a property marked Include is skipped; TinyJSON
        /// also encodes and decodes properties marked Include.
        /// </summary>
        internal static IEnumerable<FieldInfo> SavedFields(Type type)
        {
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            foreach (Type t in chain)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsDefined(typeof(Exclude), true) && (f.IsPublic || f.IsDefined(typeof(Include), true)))
                    {
                        yield return f;
                    }
                }
            }
        }

        static void Encode(object value, StringBuilder sb)
        {
            if (value == null)
            {
                sb.Append("null");
            }
            else if (value is string || value is char)
            {
                EncodeString(value.ToString(), sb);
            }
            else if (value is bool)
            {
                sb.Append((bool)value ? "true" : "false");
            }
            else if (value is Enum)
            {
                sb.Append(Convert.ToInt64(value, Inv).ToString(Inv));
            }
            else if (value is float)
            {
                sb.Append(((float)value).ToString("R", Inv));
            }
            else if (value is double)
            {
                sb.Append(((double)value).ToString("R", Inv));
            }
            else if (value.GetType().IsPrimitive || value is decimal)
            {
                sb.Append(Convert.ToString(value, Inv));
            }
            else if (value is IDictionary)
            {
                sb.Append('{');
                bool first = true;
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    if (!first)
                    {
                        sb.Append(',');
                    }
                    first = false;
                    EncodeString(Convert.ToString(entry.Key, Inv), sb);
                    sb.Append(':');
                    Encode(entry.Value, sb);
                }
                sb.Append('}');
            }
            else if (value is IEnumerable)
            {
                sb.Append('[');
                bool first = true;
                foreach (object item in (IEnumerable)value)
                {
                    if (!first)
                    {
                        sb.Append(',');
                    }
                    first = false;
                    Encode(item, sb);
                }
                sb.Append(']');
            }
            else
            {
                sb.Append('{');
                EncodeString(TypeHintKey, sb);
                sb.Append(':');
                EncodeString(value.GetType().FullName, sb);
                foreach (FieldInfo f in SavedFields(value.GetType()))
                {
                    sb.Append(',');
                    EncodeString(f.Name, sb);
                    sb.Append(':');
                    Encode(f.GetValue(value), sb);
                }
                sb.Append('}');
            }
        }

        static void EncodeString(string s, StringBuilder sb)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ' || c > '~')
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4", Inv));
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
    }

    /// <summary>
    /// A decoded JSON value: objects are Dictionary&lt;string, object&gt;, arrays List&lt;object&gt;,
    /// whole numbers long, other numbers double.
    /// </summary>
    public sealed class Variant
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        /// <summary>
        /// Holds the parsed tree, which this Variant exposes only through Make; TinyJSON's Variant
        /// also has indexers and implicit conversions to numbers, strings and bools.
        /// </summary>
        readonly object node;

        internal Variant(object node)
        {
            this.node = node;
        }

        /// <summary>
        /// Builds T with its parameterless constructor, overwrites only the fields the JSON names,
        /// then runs its AfterDecode methods.
        /// </summary>
        public void Make<T>(out T item)
        {
            item = (T)Decode(node, typeof(T));
        }

        static object Decode(object node, Type type)
        {
            if (node == null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type.IsEnum)
            {
                return node is string ? Enum.Parse(type, (string)node) : Enum.ToObject(type, Convert.ToInt64(node, Inv));
            }
            if (type == typeof(float) && node is double)
            {
                return float.Parse(((double)node).ToString("R", Inv), Inv);
            }
            if (type.IsPrimitive || type == typeof(string) || type == typeof(decimal))
            {
                return Convert.ChangeType(node, type, Inv);
            }
            if (type.IsArray)
            {
                List<object> list = (List<object>)node;
                Array array = Array.CreateInstance(type.GetElementType(), list.Count);
                for (int i = 0; i < list.Count; i++)
                {
                    array.SetValue(Decode(list[i], type.GetElementType()), i);
                }
                return array;
            }
            if (typeof(IDictionary).IsAssignableFrom(type) && type.IsGenericType)
            {
                Type[] args = type.GetGenericArguments();
                IDictionary dict = (IDictionary)Activator.CreateInstance(type, true);
                foreach (KeyValuePair<string, object> pair in (Dictionary<string, object>)node)
                {
                    object key = args[0].IsEnum ? Enum.Parse(args[0], pair.Key) : Convert.ChangeType(pair.Key, args[0], Inv);
                    dict[key] = Decode(pair.Value, args[1]);
                }
                return dict;
            }
            if (typeof(IList).IsAssignableFrom(type) && type.IsGenericType)
            {
                Type elementType = type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(type, true);
                foreach (object element in (List<object>)node)
                {
                    list.Add(Decode(element, elementType));
                }
                return list;
            }
            return DecodeObject((Dictionary<string, object>)node, type);
        }

        static object DecodeObject(Dictionary<string, object> node, Type type)
        {
            object hint;
            if (node.TryGetValue(JSON.TypeHintKey, out hint) && (string)hint != type.FullName)
            {
                Type hinted = FindType((string)hint);
                if (hinted == null || !type.IsAssignableFrom(hinted))
                {
                    throw new InvalidCastException("Cannot decode type hint " + hint + " as " + type.FullName);
                }
                type = hinted;
            }
            object instance = Activator.CreateInstance(type, true);
            foreach (FieldInfo field in JSON.SavedFields(type))
            {
                object value;
                if (node.TryGetValue(field.Name, out value))
                {
                    field.SetValue(instance, Decode(value, field.FieldType));
                }
            }
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.IsDefined(typeof(AfterDecode), true) && method.GetParameters().Length == 0)
                    {
                        method.Invoke(instance, null);
                    }
                }
            }
            return instance;
        }

        static Type FindType(string fullName)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(fullName);
                if (type != null)
                {
                    return type;
                }
            }
            return null;
        }
    }

    sealed class Parser
    {
        readonly string json;
        int pos;

        public Parser(string json)
        {
            this.json = json;
        }

        public object ParseDocument()
        {
            object value = ParseValue();
            SkipWhite();
            if (pos != json.Length)
            {
                throw Error("Unexpected text after the value");
            }
            return value;
        }

        object ParseValue()
        {
            SkipWhite();
            if (pos >= json.Length)
            {
                throw Error("Unexpected end of input");
            }
            char c = json[pos];
            if (c == '{')
            {
                Dictionary<string, object> obj = new Dictionary<string, object>();
                pos++;
                if (!Consume('}'))
                {
                    do
                    {
                        SkipWhite();
                        string key = ParseString();
                        Expect(':');
                        obj[key] = ParseValue();
                    }
                    while (Consume(','));
                    Expect('}');
                }
                return obj;
            }
            if (c == '[')
            {
                List<object> list = new List<object>();
                pos++;
                if (!Consume(']'))
                {
                    do
                    {
                        list.Add(ParseValue());
                    }
                    while (Consume(','));
                    Expect(']');
                }
                return list;
            }
            if (c == '"')
            {
                return ParseString();
            }
            if (Word("true"))
            {
                return true;
            }
            if (Word("false"))
            {
                return false;
            }
            if (Word("null"))
            {
                return null;
            }
            return ParseNumber();
        }

        object ParseNumber()
        {
            int start = pos;
            bool whole = true;
            while (pos < json.Length && "+-0123456789.eE".IndexOf(json[pos]) >= 0)
            {
                whole &= "eE.".IndexOf(json[pos]) < 0;
                pos++;
            }
            string text = json.Substring(start, pos - start);
            long integer;
            double real;
            if (whole && long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out integer))
            {
                return integer;
            }
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out real))
            {
                return real;
            }
            throw Error("Bad value");
        }

        string ParseString()
        {
            if (pos >= json.Length || json[pos] != '"')
            {
                throw Error("Expected a string");
            }
            pos++;
            StringBuilder sb = new StringBuilder();
            while (true)
            {
                if (pos >= json.Length)
                {
                    throw Error("Unterminated string");
                }
                char c = json[pos++];
                if (c == '"')
                {
                    return sb.ToString();
                }
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                char e = json[pos++];
                switch (e)
                {
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'u':
                        sb.Append((char)int.Parse(json.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                        pos += 4;
                        break;
                    default: sb.Append(e); break;
                }
            }
        }

        void SkipWhite()
        {
            while (pos < json.Length && char.IsWhiteSpace(json[pos]))
            {
                pos++;
            }
        }

        bool Consume(char c)
        {
            SkipWhite();
            if (pos < json.Length && json[pos] == c)
            {
                pos++;
                return true;
            }
            return false;
        }

        void Expect(char c)
        {
            if (!Consume(c))
            {
                throw Error("Expected '" + c + "'");
            }
        }

        bool Word(string word)
        {
            if (string.CompareOrdinal(json, pos, word, 0, word.Length) == 0)
            {
                pos += word.Length;
                return true;
            }
            return false;
        }

        FormatException Error(string message)
        {
            return new FormatException("JSON: " + message + " at " + pos);
        }
    }
}
