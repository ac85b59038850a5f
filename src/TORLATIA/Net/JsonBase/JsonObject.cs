/*
 * Holds a JSON object as a Hashtable of keys to Json nodes and writes it out as compact or
 * indented JSON text. Typed Put overloads turn numbers and booleans into strings inside a
 * JsonValue, and typed getters cast the node back to JsonValue and parse it, so every scalar is
 * kept and emitted as a quoted string. Both writers append to the caller's StringBuilder and
 * recurse into each child, as Duplicate does for a deep copy.
 */
using System;
using System.Collections;
using System.Text;

namespace TORLATIA.Net.JsonBase {
    public class JsonObject : Json {
        /// <summary>
        /// Enumeration follows the table's order, not insertion order, so serialized members can
        /// come out in a different order than the Put calls.
        /// </summary>
        private Hashtable data;

        public JsonObject() {
            Type = JsonType.OBJECT;
            data = new Hashtable();
        }

        public Json Get(object key) {
            return (Json)data[key];
        }
        public JsonObject Put(object key, Json json) {
            data[key] = json;
            return this;
        }

        public String GetString(object key) {
            // The cast throws InvalidCastException when the key holds a nested JsonObject; a
            // missing key returns null, and a present value is trimmed.
            JsonValue j = (JsonValue)Get(key);
            return j != null ? j.GetString().Trim() : null;
        }
        public int GetInt(object key) {
            // A missing key yields 0 instead of an exception; a non-numeric string still throws
            // from the parse.
            JsonValue j = (JsonValue)Get(key);
            return j != null ? j.GetInt() : 0;
        }
        public long GetLong(object key) {
            JsonValue j = (JsonValue)Get(key);
            return j != null ? j.GetLong() : 0;
        }
        public long GetI64(object key) {
            return GetLong(key);
        }
        public float GetFloat(object key) {
            JsonValue j = (JsonValue)Get(key);
            return j != null ? j.GetFloat() : 0.0f;
        }
        public double GetDouble(object key) {
            JsonValue j = (JsonValue)Get(key);
            return j != null ? j.GetDouble() : 0.0f;
        }
        public bool GetBoolean(object key) {
            JsonValue j = (JsonValue)Get(key);
            return j != null && j.GetBool();
        }

        public JsonObject Put(object key, String value) {
            return Put(key, new JsonValue(value));
        }
        public JsonObject Put(object key, int value) {
            // Stores decimal text, so Put("n", 5) later serializes as "n":"5", a quoted string
            // rather than a JSON number.
            return Put(key, value + "");
        }
        public JsonObject Put(object key, long value) {
            return Put(key, value + "");
        }
        public JsonObject Put(object key, float value) {
            return Put(key, value + "");
        }
        public JsonObject Put(object key, double value) {
            return Put(key, value + "");
        }
        public JsonObject Put(object key, bool value) {
            return Put(key, value ? "true" : "false");
        }

        public override StringBuilder ToJsonString(StringBuilder sb) {
            IDictionaryEnumerator enumerator = data.GetEnumerator();
            sb.Append('{');
            while (enumerator.MoveNext()) {
                DictionaryEntry entry = (DictionaryEntry)enumerator.Current;
                sb.Append('"');
                // Keys must be strings here: any other key type throws InvalidCastException when
                // written.
                Escape((String)entry.Key, sb);
                sb.Append('"');
                sb.Append(':');
                ((Json)entry.Value).ToJsonString(sb);
                sb.Append(',');
            }
            // Drops the comma after the last member; for an empty object the last character is the
            // opening brace, so nothing is removed and the output is {}.
            if (sb[sb.Length - 1] == ',') {
                sb.Remove(sb.Length - 1, 1);
            }
            sb.Append('}');
            return sb;
        }
        public Json Remove(object key) {
            Json t = (Json)data[key];
            data.Remove(key);
            return t;
        }
        public override int Size() {
            return data.Count;
        }
        public override Json Duplicate() {
            JsonObject json = new JsonObject();
            IDictionaryEnumerator enumerator = data.GetEnumerator();
            while (enumerator.MoveNext()) {
                DictionaryEntry entry = (DictionaryEntry)enumerator.Current;
                // Children are duplicated recursively, so the copy shares no nodes with this
                // object.
                json.Put(entry.Key, ((Json)entry.Value).Duplicate());
            }
            return json;
        }
        public override void Clear() {
            data.Clear();
        }

        internal override StringBuilder ToJsonStringPretty(StringBuilder sb, String prefix) {
            IDictionaryEnumerator enumerator = data.GetEnumerator();
            // Each nesting level adds two spaces: members sit on their own lines at np, and the
            // closing brace goes back to the caller's prefix.
            String np = "  " + prefix;
            sb.Append('{');
            while (enumerator.MoveNext()) {
                DictionaryEntry entry = (DictionaryEntry)enumerator.Current;
                sb.Append(LINESEP);
                sb.Append(np);
                sb.Append('"');
                Escape((String)entry.Key, sb);
                sb.Append('"');
                sb.Append(':');
                ((Json)entry.Value).ToJsonStringPretty(sb, np);
                sb.Append(',');
            }
            // Only a non-empty object gets the final newline and prefix, so an empty object still
            // prints as {} on one line.
            if (sb[sb.Length - 1] == ',') {
                sb.Remove(sb.Length - 1, 1);
                sb.Append(LINESEP);
                sb.Append(prefix);
            }
            sb.Append('}');
            return sb;
        }
    }
}
