// Stand-in for the game's JSON library (SimpleJson, namespace SimpleJsonLibrary), written from the
// game's calls: the text reader and writer, and the JsonObject / JsonArray values they use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJsonLibrary {

	/// <summary>
	/// Reads JSON text into plain values and writes values as JSON text.
	/// Reading gives: null, string, bool, long (a whole number that fits), ulong (a larger whole
	/// number), double (any other number), JsonObject, JsonArray.
	/// Writing takes those, every .NET number type, char, dictionaries and sequences directly; any
	/// other value (enums, DateTime, classes, structs) goes through CurrentJsonSerializerStrategy.
	/// </summary>
	public static class SimpleJson {
		private const int MaxDepth = 64;
		private static IJsonSerializerStrategy currentStrategy;

		/// <summary>
		/// The strategy used by SerializeObject and DeserializeObject&lt;T&gt;. Until something is
		/// assigned (or after null is assigned) it is a plain DataContractJsonSerializerStrategy.
		/// </summary>
		internal static IJsonSerializerStrategy CurrentJsonSerializerStrategy {
			get { return currentStrategy ?? (currentStrategy = new DataContractJsonSerializerStrategy()); }
			set { currentStrategy = value; }
		}

		public static string SerializeObject(object json) {
			var builder = new StringBuilder();
			WriteValue(builder, json, CurrentJsonSerializerStrategy, 0);
			return builder.ToString();
		}

		/// <summary>
		/// Parses the text into plain values. Malformed text throws FormatException.
		/// </summary>
		public static object DeserializeObject(string json) {
			if (json == null) {
				throw new ArgumentNullException("json");
			}
			// Malformed text throws FormatException in this stub, unlike SimpleJson, which throws
			// SerializationException.
			var reader = new Reader(json);
			return reader.ReadDocument();
		}

		/// <summary>
		/// Parses the text, then converts it with CurrentJsonSerializerStrategy.DeserializeObject.
		/// </summary>
		public static T DeserializeObject<T>(string json) {
			return (T)CurrentJsonSerializerStrategy.DeserializeObject(DeserializeObject(json), typeof(T));
		}

		#region Writing
		private static void WriteValue(StringBuilder builder, object value, IJsonSerializerStrategy strategy, int depth) {
			if (depth > MaxDepth) {
				throw new InvalidOperationException("JSON nesting too deep (a reference cycle?) while writing " + value.GetType());
			}
			if (value == null) {
				builder.Append("null");
				return;
			}
			var text = value as string;
			if (text != null) {
				WriteString(builder, text);
				return;
			}
			if (value is bool) {
				builder.Append((bool)value ? "true" : "false");
				return;
			}
			if (value is char) {
				WriteString(builder, value.ToString());
				return;
			}
			if (!(value is Enum) && WriteNumber(builder, value)) {
				return;
			}
			var dictionary = value as IDictionary<string, object>;
			if (dictionary != null) {
				builder.Append('{');
				var first = true;
				foreach (var pair in dictionary) {
					if (!first) builder.Append(',');
					first = false;
					WriteString(builder, pair.Key);
					builder.Append(':');
					WriteValue(builder, pair.Value, strategy, depth + 1);
				}
				builder.Append('}');
				return;
			}
			var otherDictionary = value as IDictionary;
			if (otherDictionary != null) {
				builder.Append('{');
				var first = true;
				foreach (DictionaryEntry entry in otherDictionary) {
					if (!first) builder.Append(',');
					first = false;
					WriteString(builder, Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
					builder.Append(':');
					WriteValue(builder, entry.Value, strategy, depth + 1);
				}
				builder.Append('}');
				return;
			}
			var sequence = value as IEnumerable;
			if (sequence != null) {
				builder.Append('[');
				var first = true;
				foreach (var item in sequence) {
					if (!first) builder.Append(',');
					first = false;
					WriteValue(builder, item, strategy, depth + 1);
				}
				builder.Append(']');
				return;
			}
			object converted;
			if (strategy == null || !strategy.TrySerializeNonPrimitiveObject(value, out converted)) {
				throw new InvalidOperationException("Cannot write a " + value.GetType() + " as JSON");
			}
			WriteValue(builder, converted, strategy, depth + 1);
		}

		/// <summary>
		/// Writes any .NET number. NaN and infinities have no JSON form and are written as null.
		/// </summary>
		private static bool WriteNumber(StringBuilder builder, object value) {
			var culture = CultureInfo.InvariantCulture;
			switch (Type.GetTypeCode(value.GetType())) {
			case TypeCode.SByte:
			case TypeCode.Byte:
			case TypeCode.Int16:
			case TypeCode.UInt16:
			case TypeCode.Int32:
			case TypeCode.UInt32:
			case TypeCode.Int64:
			case TypeCode.UInt64:
				builder.Append(((IFormattable)value).ToString(null, culture));
				return true;
			case TypeCode.Decimal:
				builder.Append(((decimal)value).ToString(culture));
				return true;
			case TypeCode.Single:
				var single = (float)value;
				builder.Append(float.IsNaN(single) || float.IsInfinity(single) ? "null" : single.ToString("R", culture));
				return true;
			case TypeCode.Double:
				var number = (double)value;
				builder.Append(double.IsNaN(number) || double.IsInfinity(number) ? "null" : number.ToString("R", culture));
				return true;
			default:
				return false;
			}
		}

		private static void WriteString(StringBuilder builder, string text) {
			builder.Append('"');
			foreach (var c in text) {
				switch (c) {
				case '"': builder.Append("\\\""); break;
				case '\\': builder.Append("\\\\"); break;
				case '\b': builder.Append("\\b"); break;
				case '\f': builder.Append("\\f"); break;
				case '\n': builder.Append("\\n"); break;
				case '\r': builder.Append("\\r"); break;
				case '\t': builder.Append("\\t"); break;
				default:
					// Other control characters, and the two line separators JavaScript rejects in
					// string literals, are written as \u escapes; all other characters as they are.
					if (c < ' ' || c == '\u2028' || c == '\u2029') {
						builder.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
					} else {
						builder.Append(c);
					}
					break;
				}
			}
			builder.Append('"');
		}
		#endregion

		#region Reading
		private class Reader {
			private readonly string text;
			private int position;

			public Reader(string text) {
				this.text = text;
			}

			public object ReadDocument() {
				var value = ReadValue(0);
				SkipWhitespace();
				if (position < text.Length) {
					throw Error("unexpected text after the value");
				}
				return value;
			}

			private object ReadValue(int depth) {
				if (depth > MaxDepth) {
					throw Error("nesting too deep");
				}
				SkipWhitespace();
				if (position >= text.Length) {
					throw Error("unexpected end of text");
				}
				var c = text[position];
				switch (c) {
				case '{': return ReadObject(depth);
				case '[': return ReadArray(depth);
				case '"': return ReadString();
				case 't': ReadWord("true"); return true;
				case 'f': ReadWord("false"); return false;
				case 'n': ReadWord("null"); return null;
				default:
					if (c == '-' || (c >= '0' && c <= '9')) {
						return ReadNumber();
					}
					throw Error("unexpected character '" + c + "'");
				}
			}

			private JsonObject ReadObject(int depth) {
				var result = new JsonObject();
				position++;
				SkipWhitespace();
				if (Peek() == '}') {
					position++;
					return result;
				}
				while (true) {
					SkipWhitespace();
					if (Peek() != '"') {
						throw Error("expected a member name");
					}
					var key = ReadString();
					SkipWhitespace();
					Expect(':');
					result[key] = ReadValue(depth + 1);
					SkipWhitespace();
					if (Peek() == ',') {
						position++;
						continue;
					}
					Expect('}');
					return result;
				}
			}

			private JsonArray ReadArray(int depth) {
				var result = new JsonArray();
				position++;
				SkipWhitespace();
				if (Peek() == ']') {
					position++;
					return result;
				}
				while (true) {
					result.Add(ReadValue(depth + 1));
					SkipWhitespace();
					if (Peek() == ',') {
						position++;
						continue;
					}
					Expect(']');
					return result;
				}
			}

			private string ReadString() {
				position++;
				var builder = new StringBuilder();
				while (true) {
					if (position >= text.Length) {
						throw Error("unterminated string");
					}
					var c = text[position++];
					if (c == '"') {
						return builder.ToString();
					}
					if (c != '\\') {
						builder.Append(c);
						continue;
					}
					if (position >= text.Length) {
						throw Error("unterminated string");
					}
					var escape = text[position++];
					switch (escape) {
					case '"': builder.Append('"'); break;
					case '\\': builder.Append('\\'); break;
					case '/': builder.Append('/'); break;
					case 'b': builder.Append('\b'); break;
					case 'f': builder.Append('\f'); break;
					case 'n': builder.Append('\n'); break;
					case 'r': builder.Append('\r'); break;
					case 't': builder.Append('\t'); break;
					case 'u':
						int code;
						if (position + 4 > text.Length || !int.TryParse(text.Substring(position, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code)) {
							throw Error("bad \\u escape");
						}
						// A surrogate pair arrives as two escapes and is rebuilt by appending both.
						builder.Append((char)code);
						position += 4;
						break;
					default:
						throw Error("bad escape \\" + escape);
					}
				}
			}

			private object ReadNumber() {
				var start = position;
				var isWhole = true;
				if (Peek() == '-') position++;
				while (position < text.Length) {
					var c = text[position];
					if (c >= '0' && c <= '9') {
						position++;
					} else if (c == '.' || c == 'e' || c == 'E' || c == '+' || c == '-') {
						isWhole = false;
						position++;
					} else {
						break;
					}
				}
				var number = text.Substring(start, position - start);
				var culture = CultureInfo.InvariantCulture;
				if (isWhole) {
					long whole;
					if (long.TryParse(number, NumberStyles.AllowLeadingSign, culture, out whole)) {
						return whole;
					}
					ulong big;
					if (ulong.TryParse(number, NumberStyles.None, culture, out big)) {
						return big;
					}
				}
				double result;
				if (!double.TryParse(number, NumberStyles.Float, culture, out result)) {
					position = start;
					throw Error("bad number '" + number + "'");
				}
				return result;
			}

			private void ReadWord(string word) {
				if (string.CompareOrdinal(text, position, word, 0, word.Length) != 0) {
					throw Error("unexpected word");
				}
				position += word.Length;
			}

			private void Expect(char c) {
				if (Peek() != c) {
					throw Error("expected '" + c + "'");
				}
				position++;
			}

			private char Peek() {
				return position < text.Length ? text[position] : '\0';
			}

			private void SkipWhitespace() {
				while (position < text.Length && (text[position] == ' ' || text[position] == '\t' || text[position] == '\n' || text[position] == '\r')) {
					position++;
				}
			}

			private FormatException Error(string what) {
				return new FormatException("Invalid JSON at position " + position + ": " + what);
			}
		}
		#endregion
	}

	/// <summary>
	/// A JSON object. Keys keep the order they were added in. Reading a missing key with the
	/// indexer gives null rather than throwing (ContainsKey and TryGetValue tell the two apart).
	/// ToString gives the JSON text.
	/// </summary>
	public class JsonObject : IDictionary<string, object> {
		private readonly Dictionary<string, object> values = new Dictionary<string, object>();
		private readonly List<string> order = new List<string>();

		public object this[string key] {
			// A missing key gives null in this stub, unlike SimpleJson's JsonObject, whose indexer
			// throws KeyNotFoundException.
			get {
				object value;
				values.TryGetValue(key, out value);
				return value;
			}
			set {
				if (!values.ContainsKey(key)) {
					order.Add(key);
				}
				values[key] = value;
			}
		}

		public ICollection<string> Keys {
			get { return order.AsReadOnly(); }
		}

		public ICollection<object> Values {
			get { return order.ConvertAll(key => values[key]).AsReadOnly(); }
		}

		public int Count {
			get { return order.Count; }
		}

		bool ICollection<KeyValuePair<string, object>>.IsReadOnly {
			get { return false; }
		}

		public void Add(string key, object value) {
			values.Add(key, value);
			order.Add(key);
		}

		public bool ContainsKey(string key) {
			return values.ContainsKey(key);
		}

		public bool Remove(string key) {
			if (!values.Remove(key)) {
				return false;
			}
			order.Remove(key);
			return true;
		}

		public bool TryGetValue(string key, out object value) {
			return values.TryGetValue(key, out value);
		}

		public void Clear() {
			values.Clear();
			order.Clear();
		}

		void ICollection<KeyValuePair<string, object>>.Add(KeyValuePair<string, object> item) {
			Add(item.Key, item.Value);
		}

		bool ICollection<KeyValuePair<string, object>>.Contains(KeyValuePair<string, object> item) {
			return ((ICollection<KeyValuePair<string, object>>)values).Contains(item);
		}

		void ICollection<KeyValuePair<string, object>>.CopyTo(KeyValuePair<string, object>[] array, int arrayIndex) {
			foreach (var pair in this) {
				array[arrayIndex++] = pair;
			}
		}

		bool ICollection<KeyValuePair<string, object>>.Remove(KeyValuePair<string, object> item) {
			return ((ICollection<KeyValuePair<string, object>>)this).Contains(item) && Remove(item.Key);
		}

		public IEnumerator<KeyValuePair<string, object>> GetEnumerator() {
			foreach (var key in order) {
				yield return new KeyValuePair<string, object>(key, values[key]);
			}
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}

		public override string ToString() {
			return SimpleJson.SerializeObject(this);
		}
	}

	/// <summary>
	/// A JSON array. ToString gives the JSON text.
	/// </summary>
	public class JsonArray : List<object> {
		public JsonArray() {
		}

		public override string ToString() {
			return SimpleJson.SerializeObject(this);
		}
	}
}
