/*
 * List-backed JSON array that allows null items and writes them as the literal null, which fits
 * the parser keeping JSON null as a null item. Add returns the array itself so calls chain, and
 * Duplicate copies recursively.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace TORLATIA.Net.JsonBase {
    public class JsonArray : Json {
        private List<Json> data;

        public JsonArray() {
            Type = JsonType.ARRAY;
            data = new List<Json>();
        }

        /// <summary>
        /// An index outside 0..Size()-1 throws ArgumentOutOfRangeException from the list.
        /// </summary>
        public Json Get(int index) {
            return data[index];
        }
        public String GetString(int index) {
            // An object or array item throws InvalidCastException and a null item gives null;
            // otherwise surrounding whitespace is trimmed from the value.
            JsonValue j = (JsonValue)Get(index);
            return j != null ? j.GetString().Trim() : null;
        }
        public JsonArray Add(Json json) {
            data.Add(json);
            return this;
        }

        public override StringBuilder ToJsonString(StringBuilder sb) {
            sb.Append('[');
            for (int i = 0; i < data.Count; i++) {
                if (i > 0) {
                    sb.Append(',');
                }
                if (data[i] == null) {
                    sb.Append("null");
                } else {
                    data[i].ToJsonString(sb);
                }
            }
            sb.Append(']');
            return sb;
        }
        public override int Size() {
            return data.Count;
        }
        public override Json Duplicate() {
            JsonArray json = new JsonArray();
            foreach (Json j in data) {
                // Each non-null item is copied through its own Duplicate, so nested arrays are
                // copied rather than shared.
                json.Add(j != null ? j.Duplicate() : null);
            }
            return json;
        }
        public override void Clear() {
            data.Clear();
        }

        internal override StringBuilder ToJsonStringPretty(StringBuilder sb, String prefix) {
            // Items go on their own lines, two spaces deeper than prefix, and the closing bracket
            // returns to prefix; two null items with prefix "" give "[\n  null,\n  null\n]".
            String np = "  " + prefix;
            sb.Append('[');
            for (int i = 0; i < data.Count; i++) {
                if (i > 0) {
                    sb.Append(',');
                }
                sb.Append(LINESEP);
                sb.Append(np);
                if (data[i] == null) {
                    sb.Append("null");
                } else {
                    data[i].ToJsonStringPretty(sb, np);
                }
            }
            // An empty array prints as [] with no line break.
            if (data.Count > 0) {
                sb.Append(LINESEP);
                sb.Append(prefix);
            }
            sb.Append(']');
            return sb;
        }
    }
}
