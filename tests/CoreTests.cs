using UnityEngine;
using Xunit;

public class CoreTests
{
	enum Gapped { A = 2, B = 5, C = 6 }

	[Fact]
	public void PlayerPrefsCryptoReadsBackOnlyOnTheSameDevice()
	{
		string data = Unity.Start();
		var prefs = new PlayerPrefsCrypto();
		prefs.SetInt("Coins", 42);
		prefs.SetFloat("Volume", 0.25f);
		prefs.SetString("Name", "Ada");
		prefs.Save();
		// Neither keys nor values are stored in plain text.
		string file = File.ReadAllText(Path.Combine(data, "PlayerPrefs.json"));
		Assert.DoesNotContain("Coins", file);
		Assert.DoesNotContain("Ada", file);

		// A restart on the same device reads everything back.
		Unity.Restart(Unity.Root, data);
		prefs = new PlayerPrefsCrypto();
		Assert.True(prefs.HasKey("Coins"));
		Assert.Equal(42, prefs.GetInt("Coins"));
		Assert.Equal(0.25f, prefs.GetFloat("Volume"));
		Assert.Equal("Ada", prefs.GetString("Name"));
		// A missing key gives the caller's default.
		Assert.False(prefs.HasKey("Gems"));
		Assert.Equal(7, prefs.GetInt("Gems", 7));
		Assert.Equal("none", prefs.GetString("Gems", "none"));
		prefs.DeleteKey("Coins");
		Assert.False(prefs.HasKey("Coins"));

		// The same file on another device (another ID) finds nothing.
		string other = Unity.Start();
		File.Copy(Path.Combine(data, "PlayerPrefs.json"), Path.Combine(other, "PlayerPrefs.json"));
		Unity.Restart(Unity.Root, other);
		Assert.False(new PlayerPrefsCrypto().HasKey("Name"));
	}

	[Fact]
	public void EncryptedValuesKeepOnlyTheirCipheredForm()
	{
		uint key = 3;
		var coins = new Encrypted.Int(() => key, 5);
		// With key 3 the value 5 is held as 6.
		Assert.Equal(6, Unity.Field<int>(coins, "m_EncValue"));
		coins.Value += 10;
		Assert.Equal(15, coins.Value);
		coins.Value -= 40;
		Assert.Equal(-25, coins.Value);
		coins.Value = int.MinValue;
		Assert.Equal(int.MinValue, coins.Value);

		var big = new Encrypted.UInt(uint.MaxValue - 1);
		big.Value++;
		Assert.Equal(uint.MaxValue, big.Value);

		var scale = new Encrypted.Float(() => 0xA5A5A5A5, 1.5f);
		scale.Value *= -2f;
		Assert.Equal(-3f, scale.Value);
		Assert.NotEqual(-3f, BitConverter.UInt32BitsToSingle(Unity.Field<uint>(scale, "m_EncValue")));
	}

	[Fact]
	public void ModelSavesSurviveAReloadAndShiftOnDelete()
	{
		Unity.Start();
		var tutorial = Unity.Spawn("Tutorial : Tutorial")[0].GetComponent<Tutorial>();
		int build = 0;

		// While the tutorial runs, every save goes to its own slot and counts as no player save.
		GameSave.SaveModel("Hammer", 2, "tutorial", 1);
		GameSave.GetModelSavesInfo("Hammer", out int current, out int count);
		Assert.Equal(0, count);
		Assert.Equal("tutorial", GameSave.LoadModel("Hammer", 0, ref build));

		tutorial.Skip();
		GameSave.SaveModel("Hammer", 0, "first", 3);
		GameSave.SaveModel("Hammer", 1, "second", 4);
		// A fresh load of the model's save file sees the slots.
		var file = new DictionaryFile("Models/Hammer/.saves");
		file.Load();
		Assert.Equal("first", file.GetString("save_0", null));
		Assert.Equal("second", file.GetString("save_1", null));
		Assert.Equal(4, file.GetInt("buildNum", 0));
		GameSave.GetModelSavesInfo("Hammer", out current, out count);
		Assert.Equal((1, 2), (current, count));
		Assert.Equal("second", GameSave.LoadModel("Hammer", ref build));
		Assert.Equal(4, build);
		Assert.Equal("first", GameSave.LoadModel("Hammer", 0, ref build));

		// Deleting slot 0 moves the later slots down and the current save with them.
		GameSave.SaveModel("Hammer", 2, "third", 5);
		GameSave.SetCurrentModelSave("Hammer", 1);
		GameSave.DeleteModel("Hammer", 0);
		GameSave.GetModelSavesInfo("Hammer", out current, out count);
		Assert.Equal((0, 2), (current, count));
		Assert.Equal("second", GameSave.LoadModel("Hammer", ref build));
		// Deleting the current save, not the last, leaves current on the next one.
		GameSave.DeleteModel("Hammer", 0);
		GameSave.GetModelSavesInfo("Hammer", out current, out count);
		Assert.Equal((0, 1), (current, count));
		Assert.Equal("third", GameSave.LoadModel("Hammer", ref build));
	}

	[Fact]
	public void SquareDistanceToRayStartsAtItsOriginAndToSegmentStopsAtItsEnds()
	{
		Vector3 a = Vector3.zero, b = new Vector3(2, 0, 0);
		Assert.Equal(9f, SquareDistance.PointSegment(new Vector3(1, 3, 0), a, b));
		Assert.Equal(25f, SquareDistance.PointSegment(new Vector3(5, 4, 0), a, b));
		Assert.Equal(1f, SquareDistance.PointSegment(new Vector3(-1, 0, 0), a, b));
		Assert.Equal(2f, SquareDistance.PointSegment(new Vector3(2, 1, 1), b, b));
		// A ray goes on past any length of its direction, but not behind its origin.
		Assert.Equal(4f, SquareDistance.PointRay(new Vector3(10, 2, 0), a, b));
		Assert.Equal(25f, SquareDistance.PointRay(new Vector3(-3, 4, 0), a, b));

		var rect = new Rect(0, 0, 4, 2);
		Assert.Equal(0f, SquareDistance.PointRectangle(new Vector2(1, 1), rect));
		Assert.Equal(13f, SquareDistance.PointRectangle(new Vector2(6, 5), rect));
		Assert.Equal(2f, SquareDistance.PointRectangle(new Vector2(-1, -1), rect));
	}

	[Fact]
	public void EnumMapKeepsSetKeysInOrderAndRefusesOthers()
	{
		var map = new EnumMap<Gapped, string>();
		map[Gapped.C] = "c";
		map[Gapped.A] = "a";
		map[Gapped.B] = "b";
		map[Gapped.B] = "b2";
		var seen = new List<string>();
		map.ForEach((key, value) => seen.Add(key + value));
		Assert.Equal(new[] { "Aa", "Bb2", "Cc" }, seen);

		// Removing the first and the last keeps the list joined; a removed key reads as unset.
		map.Remove(Gapped.A);
		map.Remove(Gapped.C);
		seen.Clear();
		map.ForEach((key, value) => seen.Add(key + value));
		Assert.Equal(new[] { "Bb2" }, seen);
		Assert.Null(map[Gapped.A]);
		map[Gapped.A] = "again";
		Assert.Equal("again", map.Get(Gapped.A));

		map.Clear();
		seen.Clear();
		map.ForEach((key, value) => seen.Add(key + value));
		Assert.Empty(seen);

		// A number inside the range that is no member, and a flags enum, are refused.
		Assert.Throws<IndexOutOfRangeException>(() => map[(Gapped)3] = "x");
		Assert.Throws<NotSupportedException>(() => new EnumMap<E_ProductType, int>());
	}
}
