// Unity engine stand-in: UnityEngine.Resources (assets from Assets/Resources by path without extension) and TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine {

	public class TextAsset : Object {
		readonly byte[] m_Bytes;

		internal TextAsset(string name, byte[] bytes) {
			m_Name = name;
			m_Bytes = bytes;
		}

		public string text {
			get { return new UTF8Encoding(false).GetString(m_Bytes).TrimStart('\uFEFF'); }
		}
	}

	public static class Resources {
		static readonly string[] s_TextExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv" };
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
		static string s_Root;

		internal static void Reset(string root) {
			s_Root = root;
			s_Cache.Clear();
		}

		public static Object Load(string path) {
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object {
			return Load(path, typeof(T)) as T;
		}

		// The file in that folder named so (without its extension) whose asset is of the type.
		public static Object Load(string path, Type systemTypeInstance) {
			string dir = FindFolder(Path.GetDirectoryName(path));
			if (dir == null)
				return null;
			string name = Path.GetFileName(path);
			foreach (string file in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
				if (string.Equals(Path.GetFileNameWithoutExtension(file), name, StringComparison.OrdinalIgnoreCase)) {
					Object asset = OfType(LoadFile(file), systemTypeInstance);
					if (asset != null)
						return asset;
				}
			return null;
		}

		// Every asset of the type in the folder and its subfolders.
		public static Object[] LoadAll(string path, Type systemTypeInstance) {
			string dir = FindFolder(path);
			if (dir == null)
				return new Object[0];
			List<Object> result = new List<Object>();
			foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)) {
				Object asset = OfType(LoadFile(file), systemTypeInstance);
				if (asset != null)
					result.Add(asset);
			}
			return result.ToArray();
		}

		/// <summary>
		/// The asset is loaded before this returns in this stub, while Unity loads it over later
		/// frames.
		/// </summary>
		public static ResourceRequest LoadAsync(string path) {
			return new ResourceRequest(Load(path));
		}

		/// <summary>
		/// The body is empty here, so nothing is freed and the cache keeps the asset; Unity frees
		/// the asset and loads it again from disk when it is next used.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) {
		}

		/// <summary>
		/// The operation is finished at once and nothing is freed or dropped from the cache in this
		/// stub, while Unity unloads every asset that nothing references.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() {
			AsyncOperation done = new AsyncOperation();
			done.progress = 1;
			done.isDone = true;
			return done;
		}

		public static Object[] FindObjectsOfTypeAll(Type type) {
			List<Object> result = new List<Object>();
			lock (Object.s_All) {
				Object.PruneAll();
				foreach (WeakReference<Object> w in Object.s_All) {
					Object o;
					if (w.TryGetTarget(out o) && o && type.IsInstanceOfType(o))
						result.Add(o);
				}
			}
			return result.ToArray();
		}

		// A prefab stands for the component of the type on its root too.
		static Object OfType(Object asset, Type type) {
			if (asset is GameObject && typeof(Component).IsAssignableFrom(type))
				return ((GameObject)asset).GetComponent(type);
			return asset != null && type.IsInstanceOfType(asset) ? asset : null;
		}

		static Object LoadFile(string file) {
			Object asset;
			if (s_Cache.TryGetValue(file, out asset) && asset)
				return asset;
			string extension = Path.GetExtension(file).ToLowerInvariant();
			string name = Path.GetFileNameWithoutExtension(file);
			if (Array.IndexOf(s_TextExtensions, extension) >= 0) {
				asset = new TextAsset(name, File.ReadAllBytes(file));
			} else if (extension == ".prefab") {
				List<GameObject> roots = SceneLoader.LoadPrefabs(File.ReadAllText(file));
				asset = roots.Count > 0 ? roots[0] : null;
				if (asset != null)
					asset.name = name;
			} else {
				asset = AssetFiles.Load(file);
			}
			s_Cache[file] = asset;
			return asset;
		}

		// The folder under Assets/Resources, its names matched without regard to case as Unity does.
		static string FindFolder(string path) {
			string dir = s_Root;
			foreach (string part in (path ?? "").Split(new char[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries)) {
				if (!Directory.Exists(dir))
					return null;
				dir = Directory.GetDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase));
				if (dir == null)
					return null;
			}
			return Directory.Exists(dir) ? dir : null;
		}
	}
}
