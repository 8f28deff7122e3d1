// Unity engine stand-in: UnityEngine.Material and Shader (a shader name and the properties set on it, kept and read back; nothing is drawn).
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

		Shader()
		{
		}

		public static int globalMaximumLOD { get; set; } = int.MaxValue;

		// Every name gives a shader: the same one for the same name.
		public static Shader Find(string name)
		{
			if (!s_Shaders.TryGetValue(name, out Shader shader))
			{
				shader = new Shader();
				shader.name = name;
				s_Shaders[name] = shader;
			}
			return shader;
		}

		// No shader reads the globals back: they are taken and dropped.
		public static void SetGlobalFloat(string name, float value)
		{
		}

		public static void SetGlobalVector(string name, Vector4 value)
		{
		}

		public static void SetGlobalMatrix(string name, Matrix4x4 value)
		{
		}
	}

	public sealed class Material : Object
	{
		// Colours are kept as Vector4, as Unity keeps them.
		Dictionary<string, object> m_Properties = new Dictionary<string, object>();

		// For Instantiate.
		Material()
		{
		}

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			m_Properties = new Dictionary<string, object>(source.m_Properties);
		}

		// A shader given as source text: its name is the quoted one after "Shader".
		public Material(string contents)
		{
			Match m = Regex.Match(contents, "Shader\\s*\"([^\"]*)\"");
			shader = Shader.Find(m.Success ? m.Groups[1].Value : "");
		}

		public Shader shader { get; set; }

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		// Without the shader's property list, a material has the properties set on it.
		public bool HasProperty(string name)
		{
			return m_Properties.ContainsKey(name);
		}

		T Get<T>(string name)
		{
			return m_Properties.TryGetValue(name, out object value) && value is T t ? t : default(T);
		}

		public void SetFloat(string name, float value)
		{
			m_Properties[name] = value;
		}

		public Color GetColor(string name)
		{
			return Get<Vector4>(name);
		}

		public void SetColor(string name, Color value)
		{
			m_Properties[name] = (Vector4)value;
		}

		public Vector4 GetVector(string name)
		{
			return Get<Vector4>(name);
		}

		public void SetVector(string name, Vector4 value)
		{
			m_Properties[name] = value;
		}

		public void SetMatrix(string name, Matrix4x4 value)
		{
			m_Properties[name] = value;
		}

		public Texture GetTexture(string name)
		{
			return Get<Texture>(name);
		}

		public void SetTexture(string name, Texture value)
		{
			m_Properties[name] = value;
		}

		// No shader variants here.
		public void EnableKeyword(string keyword)
		{
		}

		public void DisableKeyword(string keyword)
		{
		}

		public void SetPass(int pass)
		{
		}
	}
}
