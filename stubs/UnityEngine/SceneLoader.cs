// Unity engine stand-in: the scene loader (scenes, prefabs and asset bundles in DESIGN.md's text form, instead of Unity's files).
//
//   # comment
//   Hub : Hub Options Jukebox              object path : its components, by class name
//     m_CameraTarget = Hub/CameraTarget    serialized field = value (tag = "..." and layer = N set the object's)
//   !Templates/ItemRenderer : GuiPaintsRenderer     ! = created inactive
//   Templates/ItemRenderer : GuiTransformInterpolator   a class listed again (here or on the line before) adds one more
//
// A line sets a serialized field of the object's components (the listed ones first, then the others and the
// Transform's m_LocalPosition, m_LocalRotation, m_LocalScale); on the engine's components also a public property.
// Values: numbers, true/false, "text" (for a Shader: the shader of that name), (x, y[, z[, w]]) (a constructor of
// that many floats: vectors, quaternions, rects), #rrggbb[aa] (Color, Color32), an object path (its GameObject,
// Transform or component of the field's type), @path (Resources.Load), [a, b] (arrays, List<T>), {Field = value, ...}
// (a new [Serializable] object), enum names (A|B for flags). A value may go on over the next lines while a bracket
// is open.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine {

	public static class SceneLoader {
		static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
		static bool s_AssembliesLoaded;

		// The roots of the text as prefabs: outside the scene, without messages, until Instantiate copies them.
		public static List<GameObject> LoadPrefabs(string text) {
			return new Reader(text).Read();
		}

		// All of the scene is there before the first Awake.
		internal static void LoadScene(string file) {
			List<GameObject> roots = new Reader(System.IO.File.ReadAllText(file)).Read();
			foreach (GameObject root in roots)
				root.Register();
			foreach (GameObject root in roots)
				Engine.Activate(root);
		}

		// --- Serialization rules, shared with Instantiate ---

		internal static bool IsSerialized(FieldInfo f) {
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
				return false;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
				return false;
			return IsSerializable(f.FieldType, true);
		}

		static bool IsSerializable(Type t, bool allowCollection) {
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
				return true;
			if (t.IsArray)
				return allowCollection && t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), false);
			if (t.IsGenericType)
				return allowCollection && t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(t.GetGenericArguments()[0], false);
			if (t.IsValueType && t.Assembly == typeof(Object).Assembly)
				return true;
			return !t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false);
		}

		// As Unity's deserializer leaves no serialized array, List<T> or [Serializable] object null: fills those
		// of the game's types in the object, its plain objects and their lists, to a depth of 10.
		internal static void FillNulls(object target, int depth) {
			if (depth > 10)
				return;
			for (Type t = target.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (!IsSerialized(f))
						continue;
					Type type = f.FieldType;
					object value = f.GetValue(target);
					if (value == null && type.IsArray)
						f.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
					else if (value == null && type.IsGenericType)
						f.SetValue(target, Activator.CreateInstance(type));
					else if (IsPlain(type)) {
						value = value ?? NewPlain(type);
						FillNulls(value, depth + 1);
						f.SetValue(target, value);
					} else if (value is IList && IsPlain(type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0])) {
						foreach (object item in (IList)value)
							if (item != null)
								FillNulls(item, depth + 1);
					}
				}
		}

		static bool IsPlain(Type t) {
			return !t.IsPrimitive && !t.IsEnum && !t.IsArray && !t.IsGenericType && t != typeof(string)
				&& !typeof(Object).IsAssignableFrom(t) && IsSerializable(t, false);
		}

		internal static object NewPlain(Type t) {
			if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(t, true);
			return RuntimeHelpers.GetUninitializedObject(t);
		}

		// What the loader may set: the serialized fields of the game's types; any field or public settable
		// property of the engine's own (Unity keeps their state as properties).
		static MemberInfo FindMember(Type type, string name) {
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType) {
				bool engine = t.Assembly == typeof(Object).Assembly;
				FieldInfo f = t.GetField(name, flags);
				// A game component's engine base classes (Object's m_Name...) offer their properties, not their fields.
				if (f != null && (engine && type.Assembly == t.Assembly || IsSerialized(f)))
					return f;
				PropertyInfo p = engine ? t.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly) : null;
				if (p != null && p.GetSetMethod() != null)
					return p;
			}
			return null;
		}

		static Type MemberType(MemberInfo m) {
			return m is FieldInfo ? ((FieldInfo)m).FieldType : ((PropertyInfo)m).PropertyType;
		}

		static void SetMember(MemberInfo m, object target, object value) {
			if (m is FieldInfo)
				((FieldInfo)m).SetValue(target, value);
			else
				((PropertyInfo)m).SetValue(target, value);
		}

		// A component class by its name or full name, from all loaded assemblies (the game's first).
		static Type FindComponentType(string name) {
			Type found;
			if (s_Types.TryGetValue(name, out found))
				return found;
			LoadAssemblies();
			List<Type> candidates = new List<Type>();
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies()) {
				Type[] types;
				try {
					types = assembly.GetTypes();
				} catch (ReflectionTypeLoadException e) {
					types = e.Types.Where(t => t != null).ToArray();
				}
				foreach (Type t in types)
					if ((t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition)
						candidates.Add(t);
			}
			found = candidates.FirstOrDefault(t => t.FullName == name) ?? candidates.FirstOrDefault(t => t.Namespace == null) ?? candidates.FirstOrDefault();
			s_Types[name] = found;
			return found;
		}

		static void LoadAssemblies() {
			if (s_AssembliesLoaded)
				return;
			s_AssembliesLoaded = true;
			HashSet<string> seen = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
			Queue<Assembly> queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
			while (queue.Count > 0)
				foreach (AssemblyName reference in queue.Dequeue().GetReferencedAssemblies()) {
					string n = reference.Name;
					if (n.StartsWith("System") || n.StartsWith("Microsoft") || n == "netstandard" || n == "mscorlib" || !seen.Add(n))
						continue;
					try {
						queue.Enqueue(Assembly.Load(reference));
					} catch (Exception) {
					}
				}
		}

		// --- The text ---

		sealed class Reader {
			sealed class Entry {
				public GameObject go;
				public List<Component> listed = new List<Component>();
				public List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
				public List<int> lines = new List<int>();
			}

			readonly string[] m_Lines;
			readonly Dictionary<string, GameObject> m_Objects = new Dictionary<string, GameObject>();
			readonly List<GameObject> m_Roots = new List<GameObject>();
			readonly List<Entry> m_Entries = new List<Entry>();
			readonly HashSet<Component> m_Listed = new HashSet<Component>();
			int m_Line;

			public Reader(string text) {
				m_Lines = text.Replace("\r", "").Split('\n');
			}

			public List<GameObject> Read() {
				Entry current = null;
				for (int i = 0; i < m_Lines.Length; i++) {
					string line = m_Lines[i];
					string trimmed = line.Trim();
					if (trimmed.Length == 0 || trimmed.StartsWith("#"))
						continue;
					m_Line = i + 1;
					if (char.IsWhiteSpace(line[0])) {
						int eq = trimmed.IndexOf('=');
						if (current == null || eq < 0) {
							Error("expected an object line or 'field = value'");
							continue;
						}
						int first = i;
						string value = trimmed.Substring(eq + 1).Trim();
						while (Depth(value) > 0 && i + 1 < m_Lines.Length)
							value += " " + m_Lines[++i].Trim();
						current.fields.Add(new KeyValuePair<string, string>(trimmed.Substring(0, eq).Trim(), value));
						current.lines.Add(first + 1);
					} else {
						current = ObjectLine(trimmed);
					}
				}
				foreach (Entry entry in m_Entries)
					for (int k = 0; k < entry.fields.Count; k++) {
						m_Line = entry.lines[k];
						SetField(entry, entry.fields[k].Key, entry.fields[k].Value);
					}
				foreach (GameObject go in m_Objects.Values)
					foreach (Component c in go.m_Components)
						FillNulls(c, 0);
				return m_Roots;
			}

			Entry ObjectLine(string text) {
				bool inactive = text.StartsWith("!");
				if (inactive)
					text = text.Substring(1);
				int colon = text.IndexOf(':');
				string path = (colon < 0 ? text : text.Substring(0, colon)).Trim().Trim('/');
				Entry entry = new Entry { go = GetOrCreate(path) };
				m_Entries.Add(entry);
				if (inactive)
					entry.go.SetActive(false);
				if (colon < 0)
					return entry;
				foreach (string name in text.Substring(colon + 1).Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)) {
					Type type = FindComponentType(name);
					if (type == null) {
						Error("no component class '" + name + "'");
						continue;
					}
					// One listed after another that requires it is the same component; one listed again, on this line
					// or another line of the object, is one more (GuiTransformInterpolators told apart by m_Name).
					Component c = entry.go.m_Components.FirstOrDefault(k => k.GetType() == type && !m_Listed.Contains(k))
						?? entry.go.AddComponent(type);
					entry.listed.Add(c);
					m_Listed.Add(c);
				}
				return entry;
			}

			GameObject GetOrCreate(string path) {
				GameObject go;
				if (m_Objects.TryGetValue(path, out go))
					return go;
				int slash = path.LastIndexOf('/');
				go = new GameObject(path.Substring(slash + 1), true);
				if (slash < 0)
					m_Roots.Add(go);
				else
					go.transform.Attach(GetOrCreate(path.Substring(0, slash)).transform);
				m_Objects[path] = go;
				return go;
			}

			void SetField(Entry entry, string name, string text) {
				if (name == "tag") {
					entry.go.tag = (string)Parse(typeof(string), text);
					return;
				}
				if (name == "layer") {
					entry.go.layer = (int)Parse(typeof(int), text);
					return;
				}
				foreach (Component c in entry.listed.Concat(entry.go.m_Components)) {
					MemberInfo m = FindMember(c.GetType(), name);
					if (m != null) {
						SetMember(m, c, Parse(MemberType(m), text));
						return;
					}
				}
				Error("no field '" + name + "' on " + entry.go.name);
			}

			void Error(string message) {
				Debug.LogError("Scene text, line " + m_Line + ": " + message);
			}

			static int Depth(string text) {
				int depth = 0;
				bool quoted = false;
				for (int i = 0; i < text.Length; i++) {
					char c = text[i];
					if (c == '\\' && quoted)
						i++;
					else if (c == '"')
						quoted = !quoted;
					else if (!quoted && (c == '[' || c == '{' || c == '('))
						depth++;
					else if (!quoted && (c == ']' || c == '}' || c == ')'))
						depth--;
				}
				return depth;
			}

			// --- Values ---

			string m_Text;
			int m_Pos;

			object Parse(Type type, string text) {
				m_Text = text;
				m_Pos = 0;
				try {
					object value = Value(type);
					SkipSpaces();
					if (m_Pos < m_Text.Length)
						Error("unexpected '" + m_Text.Substring(m_Pos) + "'");
					return value;
				} catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException || e is InvalidCastException || e is IndexOutOfRangeException) {
					Error("bad value '" + text + "' for " + type.Name + ": " + e.Message);
					return type.IsValueType ? Activator.CreateInstance(type) : null;
				}
			}

			void SkipSpaces() {
				while (m_Pos < m_Text.Length && char.IsWhiteSpace(m_Text[m_Pos]))
					m_Pos++;
			}

			void Expect(char c) {
				SkipSpaces();
				if (m_Pos >= m_Text.Length || m_Text[m_Pos] != c)
					throw new FormatException("'" + c + "' expected");
				m_Pos++;
			}

			bool Next(char c) {
				SkipSpaces();
				if (m_Pos < m_Text.Length && m_Text[m_Pos] == c) {
					m_Pos++;
					return true;
				}
				return false;
			}

			// Reads items up to the closing character, comma-separated.
			void Items(char close, Action item) {
				if (Next(close))
					return;
				do
					item();
				while (Next(','));
				Expect(close);
			}

			string Token() {
				SkipSpaces();
				int start = m_Pos;
				while (m_Pos < m_Text.Length && ",]})".IndexOf(m_Text[m_Pos]) < 0)
					m_Pos++;
				return m_Text.Substring(start, m_Pos - start).Trim();
			}

			object Value(Type type) {
				SkipSpaces();
				char c = m_Pos < m_Text.Length ? m_Text[m_Pos] : '\0';
				if (c == '"')
					return type == typeof(Shader) ? Shader.Find(Quoted()) : (object)Quoted();
				if (c == '[')
					return List(type);
				if (c == '{')
					return Plain(type);
				if (c == '(') {
					m_Pos++;
					List<object> numbers = new List<object>();
					Items(')', () => numbers.Add(float.Parse(Token(), CultureInfo.InvariantCulture)));
					ConstructorInfo ctor = type.GetConstructor(numbers.Select(n => typeof(float)).ToArray());
					if (ctor == null)
						throw new FormatException("no constructor of " + numbers.Count + " numbers");
					return ctor.Invoke(numbers.ToArray());
				}
				if (c == '#') {
					m_Pos++;
					string hex = Token();
					byte[] rgba = new byte[] { 0, 0, 0, 255 };
					for (int i = 0; i < hex.Length / 2; i++)
						rgba[i] = byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber);
					if (type == typeof(Color32))
						return new Color32(rgba[0], rgba[1], rgba[2], rgba[3]);
					return new Color(rgba[0] / 255f, rgba[1] / 255f, rgba[2] / 255f, rgba[3] / 255f);
				}
				if (c == '@') {
					m_Pos++;
					string path = Token();
					Object asset = Resources.Load(path, type);
					if (asset == null)
						Error("no asset '" + path + "' of type " + type.Name);
					return asset;
				}
				string token = Token();
				if (type == typeof(bool))
					return bool.Parse(token);
				if (type.IsEnum)
					return Enum.Parse(type, token.Replace('|', ','));
				if (type.IsPrimitive)
					return Convert.ChangeType(token, type, CultureInfo.InvariantCulture);
				if (typeof(Object).IsAssignableFrom(type) || type.IsInterface)
					return Reference(type, token);
				throw new FormatException("not a value of this type");
			}

			string Quoted() {
				m_Pos++;
				StringBuilder text = new StringBuilder();
				while (m_Pos < m_Text.Length && m_Text[m_Pos] != '"') {
					char c = m_Text[m_Pos++];
					if (c == '\\' && m_Pos < m_Text.Length) {
						c = m_Text[m_Pos++];
						c = c == 'n' ? '\n' : c == 't' ? '\t' : c;
					}
					text.Append(c);
				}
				Expect('"');
				return text.ToString();
			}

			object List(Type type) {
				m_Pos++;
				Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				IList items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
				Items(']', () => items.Add(Value(element)));
				if (!type.IsArray)
					return items;
				Array array = Array.CreateInstance(element, items.Count);
				items.CopyTo(array, 0);
				return array;
			}

			object Plain(Type type) {
				m_Pos++;
				object value = NewPlain(type);
				Items('}', () => {
					SkipSpaces();
					int start = m_Pos;
					while (m_Pos < m_Text.Length && (char.IsLetterOrDigit(m_Text[m_Pos]) || m_Text[m_Pos] == '_'))
						m_Pos++;
					string name = m_Text.Substring(start, m_Pos - start);
					Expect('=');
					MemberInfo m = FindMember(type, name);
					if (m == null)
						throw new FormatException("no field '" + name + "' in " + type.Name);
					SetMember(m, value, Value(MemberType(m)));
				});
				return value;
			}

			object Reference(Type type, string path) {
				GameObject go;
				if (!m_Objects.TryGetValue(path.Trim('/'), out go)) {
					Error("no object '" + path + "' in this text");
					return null;
				}
				if (type.IsInstanceOfType(go))
					return go;
				object c = go.GetComponent(type);
				if (c == null)
					Error("'" + path + "' has no " + type.Name);
				return c;
			}
		}
	}
}
