using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the engine stand-in for a test: a fresh data folder, the project's Assets, objects from scene text.
static class Unity
{
	public static readonly string Root = FindRoot();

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
		// Engine.Start destroys without messages; a frontend's views leave the game's static events
		// (DlcManager's downloads...) only when it is destroyed for real.
		foreach (var frontend in UnityEngine.Object.FindObjectsOfType(typeof(GuiFrontend)))
			UnityEngine.Object.DestroyImmediate(((Component)frontend).gameObject);
		string data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		// The settings that ship with the game, as the player installs them on a first start.
		Directory.CreateDirectory(Path.Combine(data, "Settings"));
		foreach (string file in Directory.GetFiles(Path.Combine(Root, "Assets", "Settings")))
			File.Copy(file, Path.Combine(data, "Settings", Path.GetFileName(file)));
		Engine.Start(Root, data);
		return data;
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
