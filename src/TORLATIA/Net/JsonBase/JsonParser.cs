/*
 * Recursive-descent JSON parser with one cursor, pos, that each Parse method advances past what it
 * consumes. Strings are unescaped, while numbers and the words true and false are kept as their
 * source text in a JsonValue. Whitespace is skipped between tokens. Every failure is a
 * FormatException whose message carries the cursor position.
 */
using System;
using System.Globalization;
using System.Text;

namespace TORLATIA.Net.JsonBase {
    public class JsonParser {
        private String text;
        private int pos;

        private JsonParser(String text) {
            this.text = text;
        }

        // JSON null becomes C# null: skipped in objects, kept as a null item in arrays.
        public static Json Parse(String text) {
            if (text == null) {
                throw new ArgumentNullException("text");
            }
            JsonParser p = new JsonParser(text);
            p.SkipSpace();
            Json json = p.ParseValue();
            p.SkipSpace();
            // Only whitespace may follow the value: "01" parses 0, stops at the 1 and throws at
            // position 1.
            if (p.pos < text.Length) {
                throw p.Error("unexpected text after the JSON value");
            }
            return json;
        }

        private Json ParseValue() {
            // Reached when the text is empty or whitespace only, or ends right after ':', '[' or
            // an array's ','.
            if (pos >= text.Length) {
                throw Error("unexpected end of text");
            }
            char c = text[pos];
            switch (c) {
                case '{': return ParseObject();
                case '[': return ParseArray();
                case '"': return new JsonValue(ParseString());
                case 't': return ParseWord("true");
                case 'f': return ParseWord("false");
                // The full word is still checked, so "nul" throws.
                case 'n': ParseWord("null"); return null;
            }
            if (c == '-' || (c >= '0' && c <= '9')) {
                return new JsonValue(ParseNumber());
            }
            throw Error("unexpected character '" + c + "'");
        }

        private JsonObject ParseObject() {
            JsonObject obj = new JsonObject();
            pos++;
            SkipSpace();
            if (Peek() == '}') {
                pos++;
                return obj;
            }
            while (true) {
                if (Peek() != '"') {
                    throw Error("expected a string as object key");
                }
                String key = ParseString();
                SkipSpace();
                Expect(':');
                SkipSpace();
                Json value = ParseValue();
                if (value != null) {
                    obj.Put(key, value);
                }
                SkipSpace();
                char c = Peek();
                // The cursor passes the separator before the check and steps back on a bad one, so
                // the error names that character; at end of text Peek gives '\0' and the error
                // lands at text.Length.
                pos++;
                if (c == '}') {
                    break;
                }
                if (c != ',') {
                    pos--;
                    throw Error("expected ',' or '}'");
                }
                SkipSpace();
            }
            return obj;
        }

        private JsonArray ParseArray() {
            JsonArray arr = new JsonArray();
            pos++;
            SkipSpace();
            if (Peek() == ']') {
                pos++;
                return arr;
            }
            while (true) {
                // Trailing commas are refused: in "[1,]" this ParseValue meets ']' and throws an
                // unexpected-character error.
                arr.Add(ParseValue());
                SkipSpace();
                char c = Peek();
                // For "[1 2]" the cursor passes the '2', steps back, and the error reports
                // position 3.
                pos++;
                if (c == ']') {
                    break;
                }
                if (c != ',') {
                    pos--;
                    throw Error("expected ',' or ']'");
                }
                SkipSpace();
            }
            return arr;
        }

        private String ParseString() {
            StringBuilder sb = new StringBuilder();
            // Steps over the opening quote and returns with pos just past the closing one.
            pos++;
            while (true) {
                if (pos >= text.Length) {
                    throw Error("unterminated string");
                }
                char c = text[pos++];
                if (c == '"') {
                    return sb.ToString();
                }
                if (c < 0x20) {
                    pos--;
                    throw Error("control character in string");
                }
                if (c != '\\') {
                    sb.Append(c);
                    continue;
                }
                // A backslash at the very end becomes '\0', falls to the default case and is
                // reported at the backslash.
                char e = pos < text.Length ? text[pos++] : '\0';
                switch (e) {
                    case '"': sb.Append('"'); break;
                    case '\\': sb.Append('\\'); break;
                    case '/': sb.Append('/'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'u':
                        int code;
                        if (pos + 4 > text.Length || !int.TryParse(text.Substring(pos, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code)) {
                            throw Error("bad \\u escape");
                        }
                        sb.Append((char)code);
                        pos += 4;
                        break;
                    default:
                        pos--;
                        throw Error("bad escape in string");
                }
            }
        }

        /// <summary>
        /// Matches the JSON number grammar and returns the text unconverted: an optional minus, a
        /// single 0 or a run of digits, then an optional fraction and exponent. "-", "1." and "1e"
        /// each throw, and a leading + or . never gets here.
        /// </summary>
        private String ParseNumber() {
            int start = pos;
            if (Peek() == '-') {
                pos++;
            }
            if (Peek() == '0') {
                pos++;
            } else if (!Digits()) {
                throw Error("bad number");
            }
            if (Peek() == '.') {
                pos++;
                if (!Digits()) {
                    throw Error("bad number");
                }
            }
            if (Peek() == 'e' || Peek() == 'E') {
                pos++;
                if (Peek() == '+' || Peek() == '-') {
                    pos++;
                }
                if (!Digits()) {
                    throw Error("bad number");
                }
            }
            return text.Substring(start, pos - start);
        }

        private bool Digits() {
            int start = pos;
            while (Peek() >= '0' && Peek() <= '9') {
                pos++;
            }
            return pos > start;
        }

        private JsonValue ParseWord(String word) {
            // A shorter remainder, as in "tru", compares unequal and throws; letters after a full
            // word, as in "truex", are left for the caller to reject.
            if (String.CompareOrdinal(text, pos, word, 0, word.Length) != 0) {
                throw Error("unexpected word");
            }
            pos += word.Length;
            return new JsonValue(word);
        }

        private void Expect(char c) {
            if (Peek() != c) {
                throw Error("expected '" + c + "'");
            }
            pos++;
        }

        /// <summary>
        /// Returning '\0' at the end lets callers compare without a bounds check; those compares
        /// then fail and lead to an error.
        /// </summary>
        private char Peek() {
            return pos < text.Length ? text[pos] : '\0';
        }

        private void SkipSpace() {
            // Only the four JSON whitespace characters are skipped; a form feed, for example, ends
            // the skip and then fails as unexpected.
            while (pos < text.Length && (text[pos] == ' ' || text[pos] == '\t' || text[pos] == '\n' || text[pos] == '\r')) {
                pos++;
            }
        }

        private FormatException Error(String msg) {
            return new FormatException("JSON parse error at position " + pos + ": " + msg);
        }
    }
}
