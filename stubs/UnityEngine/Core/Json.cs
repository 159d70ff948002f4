// Stand-in for the Unity engine: JsonUtility over public and [SerializeField] fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		static IEnumerable<FieldInfo> Fields(Type t)
		{
			List<Type> chain = new List<Type>();
			for (Type b = t; b != null && b != typeof(object) && b != typeof(MonoBehaviour) && b != typeof(Behaviour) && b != typeof(Component) && b != typeof(Object); b = b.BaseType) chain.Insert(0, b);
			foreach (Type b in chain)
				foreach (FieldInfo f in b.GetFields(Flags | BindingFlags.DeclaredOnly))
					if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
						yield return f;
		}

		public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
				// Any type is created here, including MonoBehaviour and ScriptableObject
				// subclasses; Unity's FromJson throws for these and requires FromJsonOverwrite.
				object o = Activator.CreateInstance(type, true);
				Fill(o, doc.RootElement);
				return o;
			}
		}
		static void Fill(object o, JsonElement e)
		{
			foreach (FieldInfo f in Fields(o.GetType()))
				if (e.TryGetProperty(f.Name, out JsonElement v))
				{
					object val = Read(v, f.FieldType, f.GetValue(o));
					if (val != null || !f.FieldType.IsValueType) f.SetValue(o, val);
				}
		}
		static object Read(JsonElement v, Type t, object existing)
		{
			try
			{
				if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.ValueKind == JsonValueKind.Null ? null : v.GetRawText();
				if (t == typeof(bool)) return v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0);
				if (t.IsEnum) return Enum.ToObject(t, v.GetInt64());
				if (t.IsPrimitive) return Convert.ChangeType(v.ValueKind == JsonValueKind.String ? (object)v.GetString() : v.GetDouble(), t, CultureInfo.InvariantCulture);
				if (typeof(Object).IsAssignableFrom(t)) return existing;
				if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
				{
					if (v.ValueKind != JsonValueKind.Array) return null;
					Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
					IList l = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
					foreach (JsonElement x in v.EnumerateArray()) l.Add(Read(x, et, null));
					if (!t.IsArray) return l;
					Array a = Array.CreateInstance(et, l.Count);
					l.CopyTo(a, 0);
					return a;
				}
				if (v.ValueKind != JsonValueKind.Object) return existing;
				object o = existing ?? Activator.CreateInstance(t, true);
				Fill(o, v);
				return o;
			}
			catch (Exception) { return existing; }
		}

		public static string ToJson(object obj) => ToJson(obj, false);
		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			MemoryStream ms = new MemoryStream();
			using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				Write(w, obj, obj.GetType());
			return Encoding.UTF8.GetString(ms.ToArray());
		}
		static void Write(Utf8JsonWriter w, object v, Type t)
		{
			if (t == typeof(string)) { w.WriteStringValue((string)v ?? ""); return; }
			if (t == typeof(bool)) { w.WriteBooleanValue((bool)v); return; }
			if (t.IsEnum) { w.WriteNumberValue(Convert.ToInt64(v)); return; }
			if (t == typeof(float)) { w.WriteNumberValue((float)v); return; }
			if (t == typeof(double)) { w.WriteNumberValue((double)v); return; }
			if (t.IsPrimitive) { w.WriteNumberValue(Convert.ToInt64(v)); return; }
			if (typeof(Object).IsAssignableFrom(t) && !(v is Component)) { w.WriteStartObject(); w.WriteNumber("instanceID", v is Object uo && uo ? uo.GetInstanceID() : 0); w.WriteEndObject(); return; }
			if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
			{
				Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				w.WriteStartArray();
				if (v != null) foreach (object x in (IList)v) Write(w, x, x?.GetType() ?? et);
				w.WriteEndArray();
				return;
			}
			w.WriteStartObject();
			if (v != null)
				foreach (FieldInfo f in Fields(t))
				{
					w.WritePropertyName(f.Name);
					object fv = f.GetValue(v);
					Write(w, fv, fv == null ? f.FieldType : (f.FieldType.IsValueType || f.FieldType == typeof(string) ? f.FieldType : fv.GetType()));
				}
			w.WriteEndObject();
		}
	}
}
