/*
 * Holds one scalar JSON value as a string, turning numbers and booleans into text on Set and
 * parsing that text again on each typed get. Serialization always quotes the text, and the pretty
 * writer ignores the indent because a scalar fits on one line.
 */
using System;
using System.Text;

namespace TORLATIA.Net.JsonBase {
    public class JsonValue : Json {
        private String value;

        public JsonValue(String value) {
            this.value = value;
        }
        public JsonValue(int value) {
            Set(value);
        }
        public JsonValue(long value) {
            Set(value);
        }
        public JsonValue(float value) {
            Set(value);
        }
        public JsonValue(double value) {
            Set(value);
        }
        public JsonValue(bool value) {
            Set(value);
        }

        public int GetInt() {
            // Parses on every call; a non-numeric string throws FormatException, and a null value
            // gives 0 through Convert.
            return Convert.ToInt32(GetString());
        }
        public long GetLong() {
            return Convert.ToInt64(GetString());
        }
        public long GetI64() {
            return GetLong();
        }
        public float GetFloat() {
            return (float)Convert.ToDouble(GetString());
        }
        public double GetDouble() {
            return Convert.ToDouble(GetString());
        }
        public bool GetBool() {
            // Only the first character decides: "true", "yes" and "1" give true, while "false" and
            // "0" give false; an empty string throws IndexOutOfRangeException.
            char c = GetString()[0];
            return "TtYy1".IndexOf(c) > -1;
        }

        public void Set(int value) {
            // The text comes from the number's ToString, so 7 is stored as "7".
            Set(value + "");
        }
        public void Set(long value) {
            Set(value + "");
        }
        public void Set(float value) {
            Set(value + "");
        }
        public void Set(double value) {
            Set(value + "");
        }
        public void Set(bool value) {
            Set(value ? "true" : "false");
        }

        public String GetString() {
            return value;
        }
        public void Set(String value) {
            this.value = value;
        }

        public override StringBuilder ToJsonString(StringBuilder sb) {
            sb.Append('"');
            Escape(value, sb);
            sb.Append('"');
            return sb;
        }
        public override int Size() {
            // Reports the text length, so "true" has size 4, and 0 when the value is null.
            return value != null ? value.Length : 0;
        }
        public override Json Duplicate() {
            return new JsonValue(value);
        }
        public override void Clear() {
        }
        internal override StringBuilder ToJsonStringPretty(StringBuilder sb, String prefix) {
            return ToJsonString(sb);
        }
    }
}
