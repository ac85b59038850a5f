/*
 * Abstract base of the JSON tree. Parse hands text to JsonParser. Each subclass writes itself into
 * a shared StringBuilder, either compactly or pretty-printed with a growing indentation prefix,
 * and supplies its own size, deep copy and clear. Escape is the string escaper shared by the
 * subclasses.
 */
using System;
using System.Text;

namespace TORLATIA.Net.JsonBase {
    public abstract class Json {
        protected static readonly String LINESEP = "\n";

        /// <summary>
        /// Subclasses set their kind in the constructor; one that doesn't stays VALUE.
        /// </summary>
        public JsonType Type { get; protected set; } = JsonType.VALUE;

        public static Json Parse(String text) {
            return JsonParser.Parse(text);
        }

        public String ToJsonString() {
            return ToJsonString(new StringBuilder()).ToString();
        }
        public abstract StringBuilder ToJsonString(StringBuilder sb);

        public String ToJsonStringPretty() {
            return ToJsonStringPretty(new StringBuilder(), "").ToString();
        }
        internal abstract StringBuilder ToJsonStringPretty(StringBuilder sb, String prefix);

        public abstract int Size();
        public abstract Json Duplicate();
        public abstract void Clear();

        protected static void Escape(String s, StringBuilder sb) {
            // A null string appends nothing.
            if (s == null) {
                return;
            }
            foreach (char c in s) {
                switch (c) {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < 0x20) {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        } else {
                            sb.Append(c);
                        }
                        break;
                }
            }
        }
    }
}
