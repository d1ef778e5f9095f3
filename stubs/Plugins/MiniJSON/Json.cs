// Stand-in for the MiniJSON helper (namespace MiniJSON, class Json): JSON text to and from Dictionary<string, object>,
// List<object>, int (long when it does not fit), double, string, bool and null, read with System.Text.Json; and
// ToObject / ToObjectArray, which copy such trees onto the public fields of the game's classes by field name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		/// <summary>
		/// Null for null or malformed text. Whole numbers come back as int (callers unbox them with (int)), as long
		/// past the int range, and other numbers as double.
		/// </summary>
		public static object Deserialize(string json)
		{
			if (json == null) {
				return null;
			}
			try {
				using (JsonDocument doc = JsonDocument.Parse(json)) {
					return Read(doc.RootElement);
				}
			} catch (JsonException) {
				return null;
			}
		}

		private static object Read(JsonElement e)
		{
			switch (e.ValueKind) {
			case JsonValueKind.Object:
				Dictionary<string, object> dict = new Dictionary<string, object>();
				foreach (JsonProperty p in e.EnumerateObject()) {
					dict[p.Name] = Read(p.Value);
				}
				return dict;
			case JsonValueKind.Array:
				List<object> list = new List<object>();
				foreach (JsonElement item in e.EnumerateArray()) {
					list.Add(Read(item));
				}
				return list;
			case JsonValueKind.String:
				return e.GetString();
			case JsonValueKind.Number:
				int i;
				long l;
				if (e.TryGetInt32(out i)) {
					return i;
				}
				if (e.TryGetInt64(out l)) {
					return l;
				}
				return e.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
			}
		}

		/// <summary>
		/// Writes dictionaries (keys as text), lists, strings, bools, numbers and enums (as their number); any
		/// other object as an object of its public fields.
		/// </summary>
		public static string Serialize(object obj)
		{
			using (MemoryStream stream = new MemoryStream()) {
				using (Utf8JsonWriter writer = new Utf8JsonWriter(stream)) {
					Write(writer, obj);
				}
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		private static void Write(Utf8JsonWriter w, object v)
		{
			switch (v) {
			case null:
				w.WriteNullValue();
				break;
			case string s:
				w.WriteStringValue(s);
				break;
			case char c:
				w.WriteStringValue(c.ToString());
				break;
			case bool b:
				w.WriteBooleanValue(b);
				break;
			case Enum _:
			case sbyte or byte or short or ushort or int or uint or long:
				w.WriteNumberValue(Convert.ToInt64(v, CultureInfo.InvariantCulture));
				break;
			case ulong u:
				w.WriteNumberValue(u);
				break;
			case float f:
				w.WriteNumberValue(f);
				break;
			case double d:
				w.WriteNumberValue(d);
				break;
			case decimal m:
				w.WriteNumberValue(m);
				break;
			case IDictionary dict:
				w.WriteStartObject();
				foreach (DictionaryEntry entry in dict) {
					w.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
					Write(w, entry.Value);
				}
				w.WriteEndObject();
				break;
			case IEnumerable list:
				w.WriteStartArray();
				foreach (object item in list) {
					Write(w, item);
				}
				w.WriteEndArray();
				break;
			default:
				w.WriteStartObject();
				foreach (FieldInfo field in v.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
					w.WritePropertyName(field.Name);
					Write(w, field.GetValue(v));
				}
				w.WriteEndObject();
				break;
			}
		}

		/// <summary>
		/// Sets each public field of obj named by a key of json (a Dictionary) to that value, converted to the
		/// field's type; fields the entry does not name keep their values, keys without a field are ignored.
		/// </summary>
		public static void ToObject(object obj, object json)
		{
			Dictionary<string, object> dict = json as Dictionary<string, object>;
			if (obj == null || dict == null) {
				return;
			}
			Type type = obj.GetType();
			foreach (KeyValuePair<string, object> pair in dict) {
				FieldInfo field = type.GetField(pair.Key, BindingFlags.Public | BindingFlags.Instance);
				if (field != null && !field.IsInitOnly && !field.IsLiteral) {
					field.SetValue(obj, ConvertTo(pair.Value, field.FieldType, field.GetValue(obj)));
				}
			}
		}

		/// <summary>
		/// T is an array type; each element of the list json becomes one element. Null when json is not a list.
		/// </summary>
		public static T ToObjectArray<T>(object json)
		{
			if (!(json is IList)) {
				return default(T);
			}
			return (T)ConvertTo(json, typeof(T), null);
		}

		private static object ConvertTo(object value, Type t, object current)
		{
			if (t == typeof(object)) {
				return value;
			}
			Type underlying = Nullable.GetUnderlyingType(t);
			if (value == null) {
				return (t.IsValueType && underlying == null) ? Activator.CreateInstance(t) : null;
			}
			if (underlying != null) {
				t = underlying;
			}
			if (t == typeof(string)) {
				return value as string ?? Convert.ToString(value, CultureInfo.InvariantCulture);
			}
			if (t.IsEnum) {
				string name = value as string;
				if (name != null && !long.TryParse(name, NumberStyles.Integer, CultureInfo.InvariantCulture, out _)) {
					return Enum.Parse(t, name, true);
				}
				return Enum.ToObject(t, Convert.ToInt64(value, CultureInfo.InvariantCulture));
			}
			if (t == typeof(bool)) {
				string s = value as string;
				if (s != null) {
					return s == "1" || (s != "0" && s.Length > 0 && bool.Parse(s));
				}
				return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
			}
			if (t.IsPrimitive || t == typeof(decimal)) {
				return Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
			}
			IList list = value as IList;
			if (t.IsArray) {
				if (list == null) {
					return current;
				}
				Type elem = t.GetElementType();
				Array array = Array.CreateInstance(elem, list.Count);
				for (int i = 0; i < list.Count; i++) {
					array.SetValue(ConvertTo(list[i], elem, null), i);
				}
				return array;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				if (list == null) {
					return current;
				}
				Type elem = t.GetGenericArguments()[0];
				IList result = (IList)Activator.CreateInstance(t);
				foreach (object item in list) {
					result.Add(ConvertTo(item, elem, null));
				}
				return result;
			}
			Dictionary<string, object> dict = value as Dictionary<string, object>;
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>)) {
				if (dict == null) {
					return current;
				}
				Type[] args = t.GetGenericArguments();
				IDictionary result = (IDictionary)Activator.CreateInstance(t);
				foreach (KeyValuePair<string, object> pair in dict) {
					result[ConvertTo(pair.Key, args[0], null)] = ConvertTo(pair.Value, args[1], null);
				}
				return result;
			}
			if (dict != null && !t.IsInterface && !t.IsAbstract) {
				object target = current ?? Activator.CreateInstance(t, true);
				ToObject(target, dict);
				return target;
			}
			return t.IsInstanceOfType(value) ? value : current;
		}
	}
}
