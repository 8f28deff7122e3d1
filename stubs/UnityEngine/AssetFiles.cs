// Unity engine stand-in: the importer of Resources assets that are not text (.png/.jpg textures, .mat materials, .mesh meshes, .wav/.ogg/.mp3 clips,
// .anim animation clips).
//
// A .mat, .mesh or .anim file is plain text, one `name = value` a line ('#' at the start makes a comment line):
//   shader = "Telrotro/BlitTextureNoAlpha"       the material's shader
//   _Color = #ff8000ff                           a colour (#rrggbb or #rrggbbaa)
//   _Intensity = 0.5                             a float
//   _Params = (1, 2, 3, 4)                       a vector (2 to 4 numbers)
//   _MainTex = @Textures/Logo                    a texture under Assets/Resources
//   vertices = [(0, 0, 0), (1, 0, 0), (0, 1, 0)] a mesh's vertices
//   triangles = [0, 1, 2]                        a mesh's triangle indices
//   length = 4                                   an animation clip's seconds (its curves are not kept)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	internal static class AssetFiles
	{
		// The asset in the file, named after it; null for a kind this does not read.
		internal static Object Load(string file)
		{
			Object asset;
			switch (Path.GetExtension(file).ToLowerInvariant())
			{
			case ".png":
			case ".jpg":
				Texture2D texture = new Texture2D(2, 2);
				asset = texture.LoadImage(File.ReadAllBytes(file)) ? texture : null;
				break;
			case ".mat":
				asset = LoadMaterial(file);
				break;
			case ".mesh":
				asset = LoadMesh(file);
				break;
			case ".anim":
				AnimationClip clip = new AnimationClip();
				foreach (KeyValuePair<string, string> line in Lines(file))
					if (line.Key == "length")
						clip.length = ParseFloat(line.Value);
				asset = clip;
				break;
			case ".wav":
			case ".ogg":
			case ".mp3":
				asset = new AudioClip { length = WavLength(File.ReadAllBytes(file)) };
				break;
			default:
				return null;
			}
			if (asset != null)
				asset.name = Path.GetFileNameWithoutExtension(file);
			return asset;
		}

		static IEnumerable<KeyValuePair<string, string>> Lines(string file)
		{
			foreach (string line in File.ReadAllLines(file))
			{
				int eq = line.IndexOf('=');
				if (line.TrimStart().StartsWith("#") || eq < 0)
					continue;
				yield return new KeyValuePair<string, string>(line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim());
			}
		}

		static Material LoadMaterial(string file)
		{
			Material material = new Material((Shader)null);
			foreach (KeyValuePair<string, string> line in Lines(file))
			{
				string value = line.Value;
				if (line.Key == "shader")
					material.shader = Shader.Find(value.Trim('"'));
				else if (value.StartsWith("#"))
					material.SetColor(line.Key, ParseColor(value));
				else if (value.StartsWith("("))
					material.SetVector(line.Key, ParseVector(value));
				else if (value.StartsWith("@"))
					material.SetTexture(line.Key, Resources.Load(value.Substring(1), typeof(Texture)) as Texture);
				else
					material.SetFloat(line.Key, ParseFloat(value));
			}
			return material;
		}

		static Mesh LoadMesh(string file)
		{
			Mesh mesh = new Mesh();
			foreach (KeyValuePair<string, string> line in Lines(file))
			{
				List<string> items = SplitList(line.Value);
				if (line.Key == "vertices")
					mesh.vertices = items.ConvertAll(item => (Vector3)ParseVector(item)).ToArray();
				else if (line.Key == "triangles")
					mesh.triangles = items.ConvertAll(item => int.Parse(item, CultureInfo.InvariantCulture)).ToArray();
			}
			return mesh;
		}

		static float ParseFloat(string s)
		{
			return float.Parse(s.Trim(), CultureInfo.InvariantCulture);
		}

		// "(x, y[, z[, w]])"
		static Vector4 ParseVector(string s)
		{
			string[] parts = s.Trim().TrimStart('(').TrimEnd(')').Split(',');
			float[] v = new float[4];
			for (int i = 0; i < parts.Length && i < 4; i++)
				v[i] = ParseFloat(parts[i]);
			return new Vector4(v[0], v[1], v[2], v[3]);
		}

		// "#rrggbb" or "#rrggbbaa"
		static Color ParseColor(string s)
		{
			string hex = s.Trim().Substring(1);
			uint rgba = uint.Parse(hex.Length == 6 ? hex + "ff" : hex, NumberStyles.HexNumber);
			return new Color32((byte)(rgba >> 24), (byte)(rgba >> 16), (byte)(rgba >> 8), (byte)rgba);
		}

		// The items of "[a, b, (c, d)]", split at the commas outside parentheses.
		static List<string> SplitList(string s)
		{
			List<string> items = new List<string>();
			s = s.Trim().TrimStart('[').TrimEnd(']');
			int depth = 0, start = 0;
			for (int i = 0; i <= s.Length; i++)
			{
				if (i == s.Length || (s[i] == ',' && depth == 0))
				{
					if (s.Substring(start, i - start).Trim().Length > 0)
						items.Add(s.Substring(start, i - start).Trim());
					start = i + 1;
				}
				else if (s[i] == '(')
					depth++;
				else if (s[i] == ')')
					depth--;
			}
			return items;
		}

		// Seconds of sound in a RIFF/WAVE file: the data chunk's size over the format's bytes a second; 0 for other files.
		static float WavLength(byte[] b)
		{
			if (b.Length < 12 || Text(b, 0) != "RIFF" || Text(b, 8) != "WAVE")
				return 0f;
			int byteRate = 0;
			for (int at = 12; at + 8 <= b.Length; )
			{
				int size = BitConverter.ToInt32(b, at + 4);
				if (Text(b, at) == "fmt " && at + 20 <= b.Length)
					byteRate = BitConverter.ToInt32(b, at + 16);
				else if (Text(b, at) == "data")
					return byteRate > 0 ? (float)size / byteRate : 0f;
				at += 8 + size + (size & 1);
			}
			return 0f;
		}

		static string Text(byte[] b, int at)
		{
			return System.Text.Encoding.ASCII.GetString(b, at, 4);
		}
	}
}
