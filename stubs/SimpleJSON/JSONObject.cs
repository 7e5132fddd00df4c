// Stand-in for SimpleJSON's JSONObject (SimpleJSON): a JSON object built by key, written out by ToString.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    /// <summary>
    /// Keeps key and value pairs in the order they were first set and writes them as compact JSON,
    /// escaping strings and formatting numbers with the invariant culture. Unlike SimpleJSON, whose
    /// indexer is typed JSONNode and can be read back, this indexer takes plain objects and has
    /// only a setter.
    /// </summary>
    public class JSONObject
    {
        private readonly List<KeyValuePair<string, object>> items = new List<KeyValuePair<string, object>>();

        /// <summary>
        /// Values: strings, numbers, bools, null or nested JSONObjects; setting a key again replaces it.
        /// </summary>
        public object this[string key]
        {
            set
            {
                int i = items.FindIndex(p => p.Key == key);
                if (i < 0)
                {
                    items.Add(new KeyValuePair<string, object>(key, value));
                }
                else
                {
                    items[i] = new KeyValuePair<string, object>(key, value);
                }
            }
        }

        public override string ToString()
        {
            var sb = new StringBuilder("{");
            for (int i = 0; i < items.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                sb.Append(Quote(items[i].Key)).Append(':').Append(ValueText(items[i].Value));
            }
            return sb.Append('}').ToString();
        }

        private static string ValueText(object value)
        {
            if (value == null)
            {
                return "null";
            }
            if (value is bool b)
            {
                return b ? "true" : "false";
            }
            if (value is string s)
            {
                return Quote(s);
            }
            if (value is System.IFormattable f)
            {
                return f.ToString(null, CultureInfo.InvariantCulture);
            }
            return value.ToString();
        }

        private static string Quote(string s)
        {
            var sb = new StringBuilder("\"");
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default: sb.Append(c); break;
                }
            }
            return sb.Append('"').ToString();
        }
    }
}
