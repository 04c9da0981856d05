// Replacement for SimpleJSON: a JSON node tree built from System.Text.Json's parser.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            if (string.IsNullOrWhiteSpace(aJSON))
            {
                return null;
            }
            JsonDocumentOptions options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
            using (JsonDocument doc = JsonDocument.Parse(aJSON, options))
            {
                return Build(doc.RootElement);
            }
        }

        private static JSONNode Build(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    JSONObject obj = new JSONObject();
                    foreach (JsonProperty p in e.EnumerateObject())
                    {
                        obj[p.Name] = Build(p.Value);
                    }
                    return obj;
                case JsonValueKind.Array:
                    JSONArray arr = new JSONArray();
                    foreach (JsonElement item in e.EnumerateArray())
                    {
                        arr.Add(Build(item));
                    }
                    return arr;
                case JsonValueKind.String:
                    return new JSONString(e.GetString());
                case JsonValueKind.Number:
                    return new JSONNumber(e.GetDouble());
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return new JSONBool(e.GetBoolean());
                default:
                    return new JSONNull();
            }
        }
    }

    public abstract class JSONNode
    {
        public virtual JSONNode this[int aIndex]
        {
            get { return new JSONLazy(); }
            set { }
        }

        public virtual JSONNode this[string aKey]
        {
            // Indexing a string, number, bool or null node gives a JSONLazy in this stub. In
            // SimpleJSON the base indexers return null, so chained lookups there can throw where
            // here they do not.
            get { return new JSONLazy(); }
            set { }
        }

        public virtual string Value
        {
            get { return string.Empty; }
            set { }
        }

        public virtual int Count
        {
            get { return 0; }
        }

        public virtual double AsDouble
        {
            get { return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double v) ? v : 0.0; }
        }

        public virtual float AsFloat
        {
            get { return (float)AsDouble; }
        }

        public virtual int AsInt
        {
            get { return (int)AsDouble; }
        }

        public virtual JSONArray AsArray
        {
            get { return this as JSONArray; }
        }

        // A missing key or index and a JSON null compare equal to null.
        internal virtual bool IsNullLike
        {
            get { return false; }
        }

        internal abstract void Write(StringBuilder sb);

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        public static implicit operator string(JSONNode d)
        {
            return d == null ? null : d.Value;
        }

        public static implicit operator float(JSONNode d)
        {
            return d == null ? 0f : d.AsFloat;
        }

        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            bool aNull = ReferenceEquals(a, null) || a.IsNullLike;
            bool bNull = b == null || (b is JSONNode n && n.IsNullLike);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return false;
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        internal static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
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
    }

    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> list = new List<JSONNode>();

        public override JSONNode this[int aIndex]
        {
            get { return aIndex >= 0 && aIndex < list.Count ? list[aIndex] : new JSONLazy(); }
            set
            {
                if (aIndex >= 0 && aIndex < list.Count)
                {
                    // A null value is stored as it is here. SimpleJSON's array setter replaces
                    // null with a JSON null first, as Add does in this stub.
                    list[aIndex] = value;
                }
                else
                {
                    list.Add(value);
                }
            }
        }

        public override int Count
        {
            get { return list.Count; }
        }

        public void Add(JSONNode aItem)
        {
            list.Add(aItem ?? new JSONNull());
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < list.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                list[i].Write(sb);
            }
            sb.Append(']');
        }
    }

    public class JSONObject : JSONNode
    {
        private readonly List<string> keys = new List<string>();
        private readonly Dictionary<string, JSONNode> dict = new Dictionary<string, JSONNode>();

        public override JSONNode this[string aKey]
        {
            get { return aKey != null && dict.TryGetValue(aKey, out JSONNode n) ? n : new JSONLazy(); }
            set
            {
                if (aKey == null)
                {
                    return;
                }
                if (!dict.ContainsKey(aKey))
                {
                    keys.Add(aKey);
                }
                dict[aKey] = value ?? new JSONNull();
            }
        }

        public override JSONNode this[int aIndex]
        {
            get { return aIndex >= 0 && aIndex < keys.Count ? dict[keys[aIndex]] : new JSONLazy(); }
            // Setting by position is ignored in this stub. In SimpleJSON it replaces the value
            // stored under the key at that position.
            set { }
        }

        public override int Count
        {
            get { return keys.Count; }
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            for (int i = 0; i < keys.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                WriteString(sb, keys[i]);
                sb.Append(':');
                dict[keys[i]].Write(sb);
            }
            sb.Append('}');
        }
    }

    public class JSONString : JSONNode
    {
        private string data;

        public JSONString(string aData)
        {
            data = aData ?? string.Empty;
        }

        public override string Value
        {
            get { return data; }
            set { data = value ?? string.Empty; }
        }

        internal override void Write(StringBuilder sb)
        {
            WriteString(sb, data);
        }
    }

    public class JSONNumber : JSONNode
    {
        private double data;

        public JSONNumber(double aData)
        {
            data = aData;
        }

        public override string Value
        {
            get { return data.ToString("R", CultureInfo.InvariantCulture); }
            set { double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out data); }
        }

        public override double AsDouble
        {
            get { return data; }
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append(Value);
        }
    }

    public class JSONBool : JSONNode
    {
        private bool data;

        public JSONBool(bool aData)
        {
            data = aData;
        }

        public override string Value
        {
            get { return data ? "true" : "false"; }
            set { bool.TryParse(value, out data); }
        }

        public override double AsDouble
        {
            get { return data ? 1.0 : 0.0; }
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append(Value);
        }
    }

    public class JSONNull : JSONNode
    {
        public override string Value
        {
            get { return "null"; }
            set { }
        }

        internal override bool IsNullLike
        {
            get { return true; }
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append("null");
        }
    }

    // What a missing key or index yields: reads as empty and compares equal to null.
    internal class JSONLazy : JSONNode
    {
        /// <summary>
        /// The array returned here is detached, and values set on a JSONLazy by key or index go to
        /// the base setters, which drop them. SimpleJSON's lazy creator instead inserts the new
        /// node into the object or array it came from.
        /// </summary>
        public override JSONArray AsArray
        {
            get { return new JSONArray(); }
        }

        internal override bool IsNullLike
        {
            get { return true; }
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append("null");
        }
    }
}
