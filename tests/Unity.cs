using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the engine stand-in for a test: a fresh data folder, the project's Assets, objects from scene text; feeds it
// touches and keys, and keeps what it logs.
static class Unity
{
	public static readonly string Root = FindRoot();

	// What the engine logged since Start: the text of each line; the errors and exceptions, and the warnings (and
	// failed asserts), with their stacks.
	public static readonly List<string> Logged = new List<string>();
	public static readonly List<string> Errors = new List<string>();
	public static readonly List<string> Warnings = new List<string>();

	static Unity()
	{
		Application.logMessageReceived += (text, stackTrace, type) =>
		{
			Logged.Add(text);
			if (type == LogType.Error || type == LogType.Exception)
				Errors.Add(type + ": " + text + "\n" + stackTrace);
			else if (type != LogType.Log)
				Warnings.Add(type + ": " + text + "\n" + stackTrace);
		};
	}

	static string FindRoot()
	{
		for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
			if (Directory.Exists(Path.Combine(dir.FullName, "Assets", "Scenes")))
				return dir.FullName;
		throw new DirectoryNotFoundException("Assets/Scenes");
	}

	// A fresh engine with an empty data folder; returns the folder.
	public static string Start()
	{
		string data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		// The settings that ship with the game, as the player installs them on a first start.
		Directory.CreateDirectory(Path.Combine(data, "Settings"));
		foreach (string file in Directory.GetFiles(Path.Combine(Root, "Assets", "Settings")))
			File.Copy(file, Path.Combine(data, "Settings", Path.GetFileName(file)));
		Restart(Root, data);
		Logged.Clear();
		Errors.Clear();
		Warnings.Clear();
		return data;
	}

	// Engine.Start on that project and data folder. Engine.Start destroys without messages; a frontend's views leave the
	// game's static events (DlcManager's downloads...) only when it is destroyed for real.
	public static void Restart(string root, string data)
	{
		foreach (var frontend in UnityEngine.Object.FindObjectsOfType(typeof(GuiFrontend)))
			UnityEngine.Object.DestroyImmediate(((Component)frontend).gameObject);
		Engine.Start(root, data);
	}

	// The job; it may log no error or exception (with warnings, no warning either).
	public static void WithLog(Action job, bool warnings = false)
	{
		job();
		List<string> failed = warnings ? Errors.Concat(Warnings).ToList() : Errors;
		Assert.True(failed.Count == 0, string.Join("\n", failed));
	}

	// The building scene's frontend.
	public static GuiFrontend Frontend
	{
		get { return (GuiFrontend)UnityEngine.Object.FindObjectOfType(typeof(GuiFrontendMain)); }
	}

	// A touch at the screen point (y up) or the widget's centre: down in one frame, up in the next, then the frames of
	// that many seconds.
	public static void Touch(Vector2 p, float seconds = 1f)
	{
		Engine.Touch(0, TouchPhase.Began, p.x, p.y);
		Engine.Frame();
		Engine.Touch(0, TouchPhase.Ended, p.x, p.y);
		Engine.Frame();
		Engine.Run(seconds);
	}

	public static void Tap(GuiBehaviour widget, float seconds = 1f)
	{
		Touch(widget.GuiTransform.ScreenPosition.center, seconds);
	}

	// A touch on the widget at the object path once it shows (within 3 s).
	public static void Tap(string path, float seconds = 1f)
	{
		Assert.True(Host.RunUntil(() => GameObject.Find("/" + path) != null, 3f), path);
		Touch(GameObject.Find("/" + path).GetComponent<GuiTransform>().ScreenPosition.center, seconds);
	}

	// A key pressed in one frame and let go in the next, then the frames of that many seconds.
	public static void Key(KeyCode key, float seconds = 1f)
	{
		Engine.Key(key, true);
		Engine.Frame();
		Engine.Key(key, false);
		Engine.Frame();
		Engine.Run(seconds);
	}

	// The roots of scene text, live in the scene (Awake and OnEnable have run; Start comes with the next frame).
	public static List<GameObject> Spawn(string sceneText)
	{
		return SceneLoader.LoadPrefabs(sceneText).Select(p => UnityEngine.Object.Instantiate(p)).ToList();
	}

	public static T Field<T>(object target, string name)
	{
		for (var t = target.GetType(); t != null; t = t.BaseType)
		{
			var f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
			if (f != null) return (T)f.GetValue(target);
		}
		throw new MissingFieldException(target.GetType().Name, name);
	}
}

// The game's frontend base with no scene of its own around it (the hub and building scenes' frontends need theirs).
public class TestFrontend : GuiFrontendTelrotro
{
	protected override void OnShowPhotoEditor(bool show, int modelNameId, string packageName) { }
	protected override void PushTutorial() { }
	protected override void OnAppFocus() { }
	protected override void OnAppPause() { }
}
