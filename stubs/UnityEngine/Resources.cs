// Stand-in for the Unity engine: Resources.Load over the project's Resources folder, including the plain-text
// prefab format (one object a line, two spaces of indent per level, then its components and their fields).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		/// <summary>The folder assets are read from: Resources beside the program.</summary>
		static readonly string root = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static Object Load(string path) {
			Object asset;
			if (cache.TryGetValue(path, out asset)) return asset;
			string file = Path.Combine(root, path);
			// A .physicmaterial file gives a default PhysicMaterial without its contents being
			// read, whereas Unity loads the asset's own friction and bounce settings.
			if (File.Exists(file + ".prefab")) asset = ParsePrefab(File.ReadAllLines(file + ".prefab"));
			else if (File.Exists(file + ".xml")) asset = new TextAsset { text = File.ReadAllText(file + ".xml") };
			else if (File.Exists(file + ".txt")) asset = new TextAsset { text = File.ReadAllText(file + ".txt") };
			else if (File.Exists(file + ".obj")) asset = Mesh.FromObj(File.ReadAllText(file + ".obj"));
			else if (File.Exists(file + ".wav")) asset = AudioClip.FromWav(File.ReadAllBytes(file + ".wav"));
			else if (File.Exists(file + ".mat")) asset = Material.FromMat(File.ReadAllText(file + ".mat"));
			else if (File.Exists(file + ".physicmaterial")) asset = new PhysicMaterial();
			if ((object)asset != null && !(asset is GameObject)) asset.name = Path.GetFileName(path);
			cache[path] = asset;
			return asset;
		}

		static GameObject ParsePrefab(string[] lines) {
			List<GameObject> stack = new List<GameObject>();
			List<KeyValuePair<Component, string>> fields = new List<KeyValuePair<Component, string>>();
			GameObject root = null;
			foreach (string raw in lines) {
				string line = raw.TrimEnd();
				if (line.Trim().Length == 0 || line.Trim().StartsWith("//")) continue;
				int depth = (line.Length - line.TrimStart(' ').Length) / 2;
				List<string> tokens = Split(line.Trim(), ' ');
				GameObject go = new GameObject(Unquote(tokens[0]), true);
				if (depth == 0) root = go;
				else go.transform.SetParentRaw(stack[depth - 1].transform);
				if (stack.Count > depth) stack.RemoveRange(depth, stack.Count - depth);
				stack.Add(go);
				for (int i = 1; i < tokens.Count; i++) {
					string token = tokens[i];
					if (token.StartsWith("#")) go.tag = token.Substring(1);
					else if (token.StartsWith("@")) go.layer = int.Parse(token.Substring(1));
					else if (token == "!inactive") go.active = false;
					else {
						int paren = token.IndexOf('(');
						string typeName = paren < 0 ? token : token.Substring(0, paren);
						Component c = typeName == "Transform" ? go.transform : Engine.CreateComponent(go, Engine.FindType(typeName), true);
						if (paren >= 0) fields.Add(new KeyValuePair<Component, string>(c, token.Substring(paren + 1, token.Length - paren - 2)));
					}
				}
			}
			foreach (KeyValuePair<Component, string> entry in fields) {
				foreach (string assignment in Split(entry.Value, ';')) {
					int eq = assignment.IndexOf('=');
					SetMember(entry.Key, assignment.Substring(0, eq).Trim(), assignment.Substring(eq + 1).Trim(), root);
				}
			}
			return root;
		}

		/// <summary>Splits at the separator outside quotes, parentheses and brackets.</summary>
		static List<string> Split(string text, char separator) {
			List<string> parts = new List<string>();
			int depth = 0, start = 0;
			bool quoted = false;
			for (int i = 0; i <= text.Length; i++) {
				if (i == text.Length || (text[i] == separator && depth == 0 && !quoted)) {
					string part = text.Substring(start, i - start).Trim();
					if (part.Length > 0) parts.Add(part);
					start = i + 1;
				} else if (text[i] == '"') quoted = !quoted;
				else if (!quoted && (text[i] == '(' || text[i] == '[')) depth++;
				else if (!quoted && (text[i] == ')' || text[i] == ']')) depth--;
			}
			return parts;
		}

		static string Unquote(string s) { return s.StartsWith("\"") ? s.Substring(1, s.Length - 2) : s; }

		static void SetMember(Component target, string member, string value, GameObject root) {
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = target.GetType(); t != null; t = t.BaseType) {
				FieldInfo f = t.GetField(member, flags);
				if (f != null) { f.SetValue(target, Convert(value, f.FieldType, root)); return; }
				PropertyInfo p = t.GetProperty(member, flags);
				if (p != null && p.CanWrite) { p.SetValue(target, Convert(value, p.PropertyType, root)); return; }
			}
			throw new ArgumentException(target.GetType().Name + " has no member " + member);
		}

		static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

		static object Convert(string value, Type type, GameObject root) {
			if (value.StartsWith("res:")) return AsType(Load(value.Substring(4)), type);
			if (value.StartsWith("ref:")) {
				string path = value.Substring(4);
				return AsType(path.Length == 0 ? root : root.transform.Find(path).gameObject, type);
			}
			if (type == typeof(string)) return Unquote(value);
			if (type == typeof(bool)) return bool.Parse(value);
			if (type == typeof(int)) return int.Parse(value, CultureInfo.InvariantCulture);
			if (type == typeof(float)) return Number(value);
			if (type.IsEnum) return Enum.Parse(type, value);
			if (value.StartsWith("(")) {
				List<string> n = Split(value.Substring(1, value.Length - 2), ',');
				if (type == typeof(Vector3)) return new Vector3(Number(n[0]), Number(n[1]), Number(n[2]));
				if (type == typeof(Vector2)) return new Vector2(Number(n[0]), Number(n[1]));
				if (type == typeof(Color)) return new Color(Number(n[0]), Number(n[1]), Number(n[2]), n.Count > 3 ? Number(n[3]) : 1f);
				if (type == typeof(Quaternion)) return Quaternion.Euler(Number(n[0]), Number(n[1]), Number(n[2]));
			}
			if (value.StartsWith("[")) {
				List<string> items = Split(value.Substring(1, value.Length - 2), ',');
				Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				Array array = Array.CreateInstance(element, items.Count);
				for (int i = 0; i < items.Count; i++) array.SetValue(Convert(items[i], element, root), i);
				if (type.IsArray) return array;
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object item in array) list.Add(item);
				return list;
			}
			throw new ArgumentException("Cannot read " + value + " as " + type.Name);
		}

		static object AsType(Object asset, Type type) {
			GameObject go = asset as GameObject;
			if (go != null && type == typeof(Transform)) return go.transform;
			if (go != null && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			return asset;
		}
	}
}
