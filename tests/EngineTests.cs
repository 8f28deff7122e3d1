using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class EngineTests
{
	[Fact]
	public void SceneTextRunsAwakeStartUpdateAndCoroutines()
	{
		Unity.Start();
		var roots = Unity.Spawn(@"
Counter : FpsCounter
  targetFrameRate = 25
  vSync = Disable
Menu : ChooseModel
");
		// Awake: the frame-rate settings apply before the first frame.
		Assert.Equal(25, Application.targetFrameRate);
		Assert.Equal(0, QualitySettings.vSyncCount);

		var menu = roots[1].GetComponent<ChooseModel>();
		menu.DelayedShow(true, 0.5f);
		Engine.Run(0.4f);
		Assert.False(menu.isShown);
		Engine.Run(0.2f);
		Assert.True(menu.isShown);
		// Start's coroutine has waited its two frames and listed the models under the root.
		Assert.NotNull(Unity.Field<object>(menu, "Models"));

		// Update: the counter averages the per-frame rates of 1/30 s frames.
		Engine.Run(1f);
		Assert.Equal(30f, roots[0].GetComponent<FpsCounter>().fps, 1);
	}

	// A fresh engine whose project holds only the given scenes (name, text, name, text, ...).
	static void StartWithScenes(params string[] scenes)
	{
		string root = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(root, "Assets", "Scenes"));
		for (int i = 0; i < scenes.Length; i += 2)
			File.WriteAllText(Path.Combine(root, "Assets", "Scenes", scenes[i] + ".txt"), scenes[i + 1]);
		Unity.Restart(root, Path.Combine(root, "data"));
	}

	[Fact]
	public void PersistentSingletonOutlivesSceneLoadsAndItsDuplicates()
	{
		StartWithScenes("first", "Camera\n", "second", "Products : BuiltInProducts\n  m_ProductNames = [\"Hammer\"]\n");
		Engine.LoadScene("first");
		// None in the scene: the first use makes one, with the names that ship with the app.
		BuiltInProducts products = BuiltInProducts.Instance;
		Assert.Equal("BuiltInProducts", products.name);
		Engine.LoadScene("second");
		Engine.Frame();
		Assert.Null(GameObject.Find("Camera"));
		// It survived the load; the next scene's own copy was destroyed and its list never took over.
		Assert.Same(products, BuiltInProducts.Instance);
		Assert.Single(Object.FindObjectsOfType(typeof(BuiltInProducts)));
		Assert.True(products.ContainsModel("stickers_BasicShapes_prefab"));
		Assert.False(products.ContainsModel("Hammer"));
		Assert.False(products.ContainsModel("Paints_basic_prefab"));
		Assert.False(products.ContainsModel(null));
	}

	[Fact]
	public void LruCacheDropsTheLeastRecentlyUsedEntry()
	{
		var cache = new LRUCache.LRUCache<string, int>(2);
		int value = -1;
		cache.add("a", 1);
		cache.add("b", 2);
		Assert.True(cache.get("a", ref value));
		cache.add("c", 3);
		// "a" was read after "b", so "b" went.
		Assert.False(cache.get("b", ref value));
		Assert.Equal(0, value);
		// Replacing a key of a full cache evicts nothing else.
		cache.add("a", 10);
		Assert.True(cache.get("c", ref value));
		Assert.Equal(3, value);
		Assert.True(cache.get("a", ref value));
		Assert.Equal(10, value);
	}

	[Fact]
	public void HslConversionsWrapTheHueAndRoundTrip()
	{
		// Red's sector goes negative and wraps: (1, 0, 0.5) is hue 330.
		HSLColor pink = new Color(1f, 0f, 0.5f, 0.25f);
		Assert.Equal(330f, pink.h, 3);
		Assert.Equal(1f, pink.s, 3);
		Assert.Equal(0.5f, pink.l, 3);
		float h, s, l;
		RenderUtils.RGBtoHSL(new Color(1f, 0f, 0.5f), out h, out s, out l);
		Assert.Equal((330f, 1f, 0.5f), (h, s, l));
		// Grey has no hue; dark, light and every hue sector come back as they were, alpha too.
		Assert.Equal(0f, new HSLColor(new Color(0.3f, 0.3f, 0.3f)).s);
		foreach (Color c in new[] { new Color(0.3f, 0.3f, 0.3f), new Color(0.2f, 0.6f, 0.1f, 0.5f), new Color(0.1f, 0.3f, 0.9f), new Color(0.9f, 0.7f, 0.8f), new Color(0.8f, 0.8f, 0.2f) })
		{
			Color back = new HSLColor(c);
			Assert.True(Mathf.Abs(back.r - c.r) < 1e-4f && Mathf.Abs(back.g - c.g) < 1e-4f && Mathf.Abs(back.b - c.b) < 1e-4f && back.a == c.a, c + " came back as " + back);
		}
		// A hue given out of range wraps: -30 is 330.
		Assert.Equal(new HSLColor(330f, 1f, 0.5f).ToRGBA(), new HSLColor(-30f, 1f, 0.5f).ToRGBA());
	}

	[Fact]
	public void SecretHashDependsOnEveryByteAndItsPlace()
	{
		byte[] data = System.Text.Encoding.UTF8.GetBytes("Hammer:1");
		long hash = SecretHash.Hash(data);
		Assert.Equal(hash, SecretHash.Hash((byte[])data.Clone()));
		Assert.NotEqual(hash, SecretHash.Hash(System.Text.Encoding.UTF8.GetBytes("Hammer:2")));
		Assert.NotEqual(hash, SecretHash.Hash(System.Text.Encoding.UTF8.GetBytes("1:Hammer")));
		Assert.NotEqual(SecretHash.Hash(new byte[] { 1, 2 }), SecretHash.Hash(new byte[] { 2, 1 }));
		Assert.NotEqual(SecretHash.Hash(new byte[0]), SecretHash.Hash(new byte[] { 0 }));
	}

	[Fact]
	public void RenderTextureReadsBackAsPngAndAsPixels()
	{
		Unity.Start();
		Texture2D picture = new Texture2D(4, 2, TextureFormat.ARGB32, false);
		var colors = new Color[8];
		for (int i = 0; i < colors.Length; i++)
			colors[i] = new Color32((byte)(i * 30), (byte)(255 - i * 20), (byte)(i * 7), (byte)(100 + i * 15));
		picture.SetPixels(colors);
		picture.Apply();
		RenderTexture target = new RenderTexture(4, 2, 24);
		Graphics.Blit(picture, target);
		RenderTexture screen = new RenderTexture(1, 1, 0);
		RenderTexture.active = screen;

		Texture2D loaded = new Texture2D(1, 1);
		Assert.True(loaded.LoadImage(RenderUtils.RenderTextureToPngImage(target)));
		Assert.Equal((4, 2), (loaded.width, loaded.height));
		Assert.Equal(colors, loaded.GetPixels());
		Assert.Same(screen, RenderTexture.active);
		// The part picker's samples: one pixel and a region, with alpha or opaque.
		Assert.Equal(colors[7], RenderUtils.GetPixel(target, 3, 1, true));
		Assert.Equal(new[] { colors[1], colors[2], colors[5], colors[6] }, RenderUtils.GetPixels(target, 1, 0, 2, 2, true));
		Assert.Equal(1f, RenderUtils.GetPixel(target, 2, 0).a);
		// The shared photo as JPEG.
		Assert.True(loaded.LoadImage(RenderUtils.RenderTextureToJpegImage(target, 90)));
		Assert.Equal((4, 2), (loaded.width, loaded.height));
	}

	[Fact]
	public void MeshCombinerJoinsAttachmentsOntoTheParentSkeleton()
	{
		Unity.Start();
		var errors = new List<string>();
		Application.LogCallback onLog = (text, stack, type) => { if (type == LogType.Error) errors.Add(text); };
		GameObject prefab = SceneLoader.LoadPrefabs(@"
Body : MeshCombiner SkinnedMeshRenderer
  bones = [Body/Root, Body/Root/Arm]
  m_Attachements = [{m_Mesh = Body/Hat}]
Body/Root
Body/Root/Arm
Body/Hat : SkinnedMeshRenderer
  bones = [Body/Root/Arm, Body/Hat/Loose]
Body/Hat/Loose
")[0];
		Mesh body = new Mesh();
		body.vertices = new[] { Vector3.zero, Vector3.right, Vector3.up, Vector3.one };
		body.triangles = new[] { 0, 1, 2, 1, 3, 2 };
		body.boneWeights = new[] { Weight(0, 1f, 0, 0f), Weight(1, 1f, 0, 0f), Weight(0, 1f, 0, 0f), Weight(1, 1f, 0, 0f) };
		Mesh hat = new Mesh();
		hat.vertices = new[] { Vector3.forward, Vector3.back, Vector3.down };
		hat.triangles = new[] { 0, 1, 2 };
		// The hat's bone 0 is the body's Arm; its bone 1 is not in the body.
		hat.boneWeights = new[] { Weight(0, 1f, 0, 0f), Weight(1, 0.5f, 0, 0.5f), Weight(0, 0.5f, 1, 0.5f) };
		prefab.GetComponent<SkinnedMeshRenderer>().sharedMesh = body;
		prefab.transform.Find("Hat").GetComponent<SkinnedMeshRenderer>().sharedMesh = hat;

		Application.logMessageReceived += onLog;
		Mesh combined = Object.Instantiate(prefab).GetComponent<SkinnedMeshRenderer>().sharedMesh;
		Application.logMessageReceived -= onLog;
		// The shared asset stays as it was; the renderer has its own joined copy.
		Assert.NotSame(body, combined);
		Assert.Equal(4, body.vertices.Length);
		Assert.Equal(7, combined.vertices.Length);
		Assert.Equal(new[] { 0, 1, 2, 1, 3, 2, 4, 5, 6 }, combined.triangles);
		Assert.Equal(1, combined.subMeshCount);
		BoneWeight[] weights = combined.boneWeights;
		Assert.Equal((1, 1f), (weights[4].boneIndex0, weights[4].weight0));
		// An influence of a bone the body lacks drops to bone 0 with no weight; the others stay.
		Assert.Equal((0, 0f, 1, 0.5f), (weights[5].boneIndex0, weights[5].weight0, weights[5].boneIndex1, weights[5].weight1));
		Assert.Equal((1, 0.5f, 0, 0f), (weights[6].boneIndex0, weights[6].weight0, weights[6].boneIndex1, weights[6].weight1));
		Assert.Contains("Bone Loose not found in parent mesh", errors);
	}

	static BoneWeight Weight(int bone0, float weight0, int bone1, float weight1)
	{
		return new BoneWeight { boneIndex0 = bone0, weight0 = weight0, boneIndex1 = bone1, weight1 = weight1 };
	}
}
