// Unity engine stand-in: UnityEngine.AssetBundle (a bundle file is either scene text, whose root objects and the assets their fields refer to are its assets, or a PNG, one texture named after the file).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		static readonly byte[] s_PngSignature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

		List<Object> m_Assets = new List<Object>();

		AssetBundle()
		{
		}

		// The bundle in the bytes downloaded from url; null when they hold none.
		internal static AssetBundle FromBytes(byte[] bytes, string url)
		{
			AssetBundle bundle = new AssetBundle();
			bundle.name = Path.GetFileNameWithoutExtension(url.Split('?')[0]);
			if (bytes.Length >= 8 && bytes.AsSpan(0, 8).SequenceEqual(s_PngSignature))
			{
				Texture2D texture = new Texture2D(2, 2);
				if (!texture.LoadImage(bytes))
					return null;
				texture.name = bundle.name;
				bundle.m_Assets.Add(texture);
			}
			else
			{
				List<GameObject> roots = SceneLoader.LoadPrefabs(new UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF'));
				bundle.m_Assets.AddRange(roots);
				foreach (GameObject root in roots)
					bundle.AddReferenced(root.transform);
			}
			return bundle.m_Assets.Count > 0 ? bundle : null;
		}

		// The assets the objects' fields refer to (textures, materials, texts ...) join the bundle, as
		// Unity builds the assets a prefab uses into its bundle.
		void AddReferenced(Transform t)
		{
			foreach (Component c in t.gameObject.m_Components)
				AddReferenced(c, 0);
			foreach (Transform child in t.m_Children)
				AddReferenced(child);
		}

		void AddReferenced(object holder, int depth)
		{
			for (Type t = holder.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (engine || SceneLoader.IsSerialized(f))
						AddValue(f.GetValue(holder), depth);
			}
		}

		void AddValue(object value, int depth)
		{
			if (value == null || value is GameObject || value is Component || value is string || depth > 8)
				return;
			if (value is Object asset)
			{
				if (!m_Assets.Contains(asset))
					m_Assets.Add(asset);
			}
			else if (value is IList list)
			{
				foreach (object item in list)
					AddValue(item, depth + 1);
			}
			else if (value.GetType().IsDefined(typeof(SerializableAttribute), false) && value.GetType().Assembly != typeof(object).Assembly)
			{
				AddReferenced(value, depth + 1);
			}
		}

		public Object mainAsset { get { return m_Assets.Count > 0 ? m_Assets[0] : null; } }

		// Asset names are matched without regard to case, as Unity does.
		public Object LoadAsset(string name)
		{
			return m_Assets.Find(a => string.Equals(a.name, name, StringComparison.OrdinalIgnoreCase));
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
				foreach (Object asset in m_Assets)
					DestroyImmediate(asset);
			m_Assets.Clear();
		}
	}
}
