// Stand-in for the Unity player (the host program): starts the server stand-in on loopback, loads scene `hub`
// (or the one --scene names) and runs frames, driven by commands from --script FILE or standard input (see README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityPlayer
{
	public static class Program
	{
		const int DragSteps = 8;

		public static int Main(string[] args)
		{
			string data = ".player-data", script = null, scene = "hub";
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--data") data = args[i + 1];
				else if (args[i] == "--script") script = args[i + 1];
				else if (args[i] == "--scene") scene = args[i + 1];
			}
			using (Server.GameServer.Start())
			{
				string root = FindProjectRoot();
				InstallSettings(root, data);
				Engine.Start(root, data);
				Engine.LoadScene(scene);
				Engine.Frame();
				TextReader input = script != null ? new StreamReader(script) : Console.In;
				string line;
				while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
				{
					line = line.Trim();
					if (line.Length == 0 || line.StartsWith("#")) continue;
					Console.WriteLine("> " + line);
					if (!Run(line)) break;
				}
				Engine.Quit();
			}
			return 0;
		}

		static string FindProjectRoot()
		{
			foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
				for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
					if (Directory.Exists(Path.Combine(dir.FullName, "Assets", "Scenes")))
						return dir.FullName;
			throw new DirectoryNotFoundException("no Assets/Scenes above " + Directory.GetCurrentDirectory());
		}

		// A first start finds the settings that ship with the game (Assets/Settings: the download host and the
		// cloud service in use) where the game keeps its settings.
		static void InstallSettings(string root, string data)
		{
			string settings = Path.Combine(data, "Settings");
			Directory.CreateDirectory(settings);
			foreach (string file in Directory.GetFiles(Path.Combine(root, "Assets", "Settings")))
			{
				string target = Path.Combine(settings, Path.GetFileName(file));
				if (!File.Exists(target)) File.Copy(file, target);
			}
		}

		static bool Run(string line)
		{
			string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			string rest = line.Substring(w[0].Length).Trim();
			switch (w[0])
			{
				case "tap": Tap(rest); break;
				case "drag": Drag(Centre(w[1]), Centre(w[2])); break;
				case "touch": Touch(TouchPhase.Began, Points(w)); Touch(TouchPhase.Ended, Points(w)); break;
				case "down": Touch(TouchPhase.Began, Points(w)); break;
				case "move": Touch(TouchPhase.Moved, Points(w)); break;
				case "up": Touch(TouchPhase.Ended, Points(w)); break;
				case "key":
					KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), w[1], true);
					Engine.Key(key, true); Engine.Frame();
					Engine.Key(key, false); Engine.Frame();
					break;
				case "type":
					if (!TouchScreenKeyboard.Type(rest)) Debug.LogWarning("no keyboard is open");
					Engine.Run(0.2f);
					break;
				// The picture the user picks in the album at its prompts (none: the user backs out).
				case "album": EtceteraAndroid.AlbumPicture = rest.Length > 0 ? Path.GetFullPath(rest) : null; break;
				case "wait": Engine.Run(float.Parse(w[1], CultureInfo.InvariantCulture)); break;
				case "dump": Dump(rest); break;
				case "quit": return false;
				default: Debug.LogError("unknown command: " + line); break;
			}
			return true;
		}

		// X Y of finger 0, then X Y of finger 1 for a two-finger gesture (pinch, pan).
		static Vector2[] Points(string[] w)
		{
			Vector2[] points = new Vector2[(w.Length - 1) / 2];
			for (int i = 0; i < points.Length; i++)
				points[i] = new Vector2(float.Parse(w[1 + 2 * i], CultureInfo.InvariantCulture), float.Parse(w[2 + 2 * i], CultureInfo.InvariantCulture));
			return points;
		}

		// The fingers touch in the same frame.
		static void Touch(TouchPhase phase, params Vector2[] fingers)
		{
			for (int i = 0; i < fingers.Length; i++)
				Engine.Touch(i, phase, fingers[i].x, fingers[i].y);
			Engine.Frame();
		}

		static GameObject Find(string path)
		{
			GameObject go = GameObject.Find("/" + path.TrimStart('/'));
			if (go == null) Debug.LogError("no active object at " + path);
			return go;
		}

		// The centre of the widget's screen rect (the GUI's own GuiTransform), where a touch hits it.
		static Vector2 Centre(string path)
		{
			GameObject go = Find(path);
			GuiTransform t = go != null ? go.GetComponent<GuiTransform>() : null;
			if (t == null)
			{
				if (go != null) Debug.LogError(path + " has no GuiTransform");
				return new Vector2(-1, -1);
			}
			return t.ScreenPosition.center;
		}

		static void Tap(string path)
		{
			GameObject go = Find(path);
			if (go != null && go.GetComponent<GuiTransform>() == null)
			{
				// uGUI objects (the VR menus) take the tap through the event system.
				if (!PointerHost.Tap(go)) Debug.LogError(path + " takes no taps");
				Engine.Frame();
				return;
			}
			Vector2 p = Centre(path);
			Touch(TouchPhase.Began, p);
			Touch(TouchPhase.Ended, p);
		}

		static void Drag(Vector2 from, Vector2 to)
		{
			Touch(TouchPhase.Began, from);
			for (int i = 1; i <= DragSteps; i++)
				Touch(TouchPhase.Moved, from + (to - from) * (i / (float)DragSteps));
			Touch(TouchPhase.Ended, to);
		}

		static void Dump(string path)
		{
			IEnumerable<Transform> roots;
			if (path.Length > 0)
			{
				GameObject go = Find(path);
				if (go == null) return;
				roots = new[] { go.transform };
			}
			else
				roots = UnityEngine.Object.FindObjectsOfType(typeof(Transform)).Cast<Transform>().Where(t => t.parent == null).OrderBy(t => t.name);
			foreach (Transform t in roots)
				Dump(t, 0);
		}

		static void Dump(Transform t, int depth)
		{
			if (!t.gameObject.activeInHierarchy) return;
			string components = string.Join(" ", t.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c.GetType().Name));
			Console.WriteLine(new string(' ', 2 * depth) + t.name + (components.Length > 0 ? " : " + components : ""));
			for (int i = 0; i < t.childCount; i++)
				Dump(t.GetChild(i), depth + 1);
		}
	}
}
